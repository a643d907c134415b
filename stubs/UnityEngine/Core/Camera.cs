// Stand-in for UnityEngine.Camera, Canvas, RenderMode and LayerMask (Unity engine): nothing is drawn; cameras keep
// their settings and are found by tag, canvases keep their render settings.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
	public sealed class Camera : Behaviour
	{
		float? fixedAspect;
		Matrix4x4? projection;

		public static Camera main => allCameras.FirstOrDefault(c => c.CompareTag("MainCamera"));
		public static Camera[] allCameras => FindObjectsOfType<Camera>().Where(c => c.enabled).ToArray();

		public float aspect { get => fixedAspect ?? (Screen.height > 0 ? (float)Screen.width / Screen.height : 1f); set => fixedAspect = value; }
		public float nearClipPlane { get; set; } = 0.3f;
		public float farClipPlane { get; set; } = 1000f;
		public RenderTexture targetTexture { get; set; }

		public Matrix4x4 projectionMatrix
		{
			get
			{
				if (projection.HasValue)
					return projection.Value;
				// Perspective with Unity's default 60 degree vertical field of view.
				var m = new Matrix4x4();
				float n = nearClipPlane, f = farClipPlane, cot = 1f / (float)Math.Tan(Math.PI / 6.0);
				m[0, 0] = cot / aspect;
				m[1, 1] = cot;
				m[2, 2] = -(f + n) / (f - n);
				m[2, 3] = -2f * f * n / (f - n);
				m[3, 2] = -1f;
				return m;
			}
			set => projection = value;
		}
		public void ResetProjectionMatrix() => projection = null;
	}

	public enum RenderMode { ScreenSpaceOverlay, ScreenSpaceCamera, WorldSpace }

	[RequireComponent(typeof(RectTransform))]
	public sealed class Canvas : Behaviour
	{
		public RenderMode renderMode { get; set; }
		public Camera worldCamera { get; set; }
		public bool pixelPerfect { get; set; }
		public float planeDistance { get; set; } = 100f;
		public float scaleFactor { get; set; } = 1f;
	}

	public struct LayerMask
	{
		static readonly List<string> names = new List<string> { "Default", "TransparentFX", "Ignore Raycast", null, "Water", "UI", null, null };

		/// <summary>Built-in layers keep Unity's numbers; any other name gets the next user layer (8 and up), as if the project defined it.</summary>
		public static int NameToLayer(string layerName)
		{
			if (string.IsNullOrEmpty(layerName))
				return -1;
			int i = names.IndexOf(layerName);
			if (i < 0 && names.Count < 32)
			{
				names.Add(layerName);
				i = names.Count - 1;
			}
			return i;
		}
	}
}
