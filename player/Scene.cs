// The start's scene: the objects the game finds by type or tag, made as the Unity scene held them.
using System;
using System.Collections.Generic;
using System.Reflection;
using Google.Cast.RemoteDisplay;
using Teldelix.Dalvatia;
using Teldelix.Dalvatia.Cast;
using Teldelix.Dalvatia.Defines;
using UnityEngine;

namespace DalvatiaPlayer
{
	public static class Scene
	{
		/// <summary>
		/// Makes the cameras, the camera rig, the cast display manager and its listener, then the GameController
		/// (its Awake finds the others; its Start, on the first frame, boots the game).
		/// </summary>
		public static GameController Create()
		{
			Camera remote = NewCamera("RemoteDisplayCamera", "RemoteDisplayCamera", null, false);
			NewCamera("MainCamera", "MainCamera", null, true);

			var rig = new GameObject("CameraRig").AddComponent<CameraAnimatorController>();
			rig.rootPivot = Child("RootPivot", rig.transform);
			rig.cameraDolly = Child("CameraDolly", rig.transform);
			rig.rootPivot.gameObject.AddComponent<Animation>();
			rig.cameraDolly.gameObject.AddComponent<Animation>();
			rig.introCameraAnimationClip = new AnimationClip { name = "CameraIntro", length = 2f };
			int lanes = Enum.GetValues(typeof(eBoardSpaceLaneAnchor)).Length;
			rig.pivotLanes = new Transform[lanes];
			rig.pivotLanes4x3 = new Transform[lanes];
			for (int i = 0; i < lanes; i++)
			{
				rig.pivotLanes[i] = rig.pivotLanes4x3[i] = Child("Lane" + (i + 1), rig.transform);
			}
			// One segment per step along the board (a move's segment is its start's place on a side plus its steps).
			rig.animationSegments = new List<CameraAnimationSegment>();
			for (int i = 0; i < 40; i++)
			{
				rig.animationSegments.Add(new CameraAnimationSegment { target = rig.pivotLanes[i / 10], easeCurve = AnimationCurve.Linear(0f, 0f, 1f, 1f) });
			}

			Camera gameplay = NewCamera("GameplayCamera", "GameplayCamera", rig.cameraDolly, true);
			CameraAnimation follow = gameplay.gameObject.AddComponent<CameraAnimation>();
			typeof(CameraAnimation).GetField("_cameraPivot", BindingFlags.Instance | BindingFlags.NonPublic).SetValue(follow, rig.cameraDolly.gameObject);

			new GameObject("CastRemoteDisplayManager").AddComponent<CastRemoteDisplayManager>();
			var listener = new GameObject("CastConnectivityListener").AddComponent<CastConnectivityListener>();
			listener.gameplayCamera = gameplay;
			listener.remoteDisplayCamera = remote;

			// The scene's debug object list and the analytics SDK's listener.
			UnityEngine.Object.Instantiate(Resources.Load<GameObject>("DebugList/ObjectListHelper"));
			new GameObject("LocalyticsAnalyticsListener").AddComponent<LocalyticsAnalyticsListener>();

			return new GameObject("GameController").AddComponent<GameController>();
		}

		/// <summary>Makes the scene and runs frames until the menu is up (false if it is not within a minute of game time).</summary>
		public static bool Boot()
		{
			GameController game = Create();
			return EngineLoop.RunUntil(() => game.ModeManager.CurrentMode?.GetType().Name == "MenuMode", 60f);
		}

		static Camera NewCamera(string name, string tag, Transform parent, bool enabled)
		{
			var go = new GameObject(name) { tag = tag };
			go.transform.SetParent(parent, false);
			Camera camera = go.AddComponent<Camera>();
			camera.enabled = enabled;
			return camera;
		}

		static Transform Child(string name, Transform parent)
		{
			Transform t = new GameObject(name).transform;
			t.SetParent(parent, false);
			return t;
		}
	}
}
