// Stand-in for the Unity player loop: runs frames headless (as fast as it computes, or paced to the wall clock),
// sending the per-frame messages, resuming coroutines, running Invoke and end-of-frame destroys.
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Reflection;
using System.Threading;

namespace UnityEngine
{
	public static class EngineLoop
	{
		internal class Invocation
		{
			public MonoBehaviour target;
			public string method;
			public float at;
		}

		internal static readonly List<Invocation> invokes = new List<Invocation>();
		static readonly List<KeyValuePair<Object, float>> destroys = new List<KeyValuePair<Object, float>>();
		static readonly Stopwatch wall = Stopwatch.StartNew();
		static readonly object[] noArgs = new object[0];

		/// <summary>Pace frames to the wall clock (a person at the console) instead of running as fast as possible.</summary>
		public static bool RealTime { get; set; }
		public static event Action TweenUpdate;
		public static event Action BeforeFrame;
		/// <summary>Raised for every exception a script throws inside a message, coroutine or Invoke (it is also logged).</summary>
		public static event Action<Exception> ScriptException;

		public static void Frame()
		{
			double started = wall.Elapsed.TotalSeconds;
			Time.BeginFrame();
			Guard(BeforeFrame);
			Resources.FinishPending();
			for (int i = 0; i < 10 && StartPending(); i++) { }
			while (Time.Reached((float)Time.fixedDone))
			{
				Broadcast("FixedUpdate");
				Time.fixedDone += Math.Max(Time.fixedDeltaTime, 0.001f);
			}
			Broadcast("Update");
			RunInvokes();
			Coroutines.Resume(false);
			Guard(TweenUpdate);
			Broadcast("LateUpdate");
			Coroutines.Resume(true);
			RunDestroys();
			if (RealTime)
			{
				double wait = Time.unscaledDeltaTime - (wall.Elapsed.TotalSeconds - started);
				if (wait > 0)
					Thread.Sleep(TimeSpan.FromSeconds(wait));
			}
		}

		public static void RunFor(float seconds)
		{
			double end = Time.unscaled + seconds - 1e-4;
			while (Time.unscaled < end)
				Frame();
		}

		/// <summary>Runs frames until done() holds (true) or maxSeconds of game time have passed (false).</summary>
		public static bool RunUntil(Func<bool> done, float maxSeconds)
		{
			double end = Time.unscaled + maxSeconds;
			while (!done())
			{
				if (Time.unscaled >= end)
					return false;
				Frame();
			}
			return true;
		}

		/// <summary>Sends OnApplicationPause(paused) to the active scripts, as the device does when the app goes to the background.</summary>
		public static void Pause(bool paused) => Broadcast("OnApplicationPause", paused);
		public static void Quit() => Broadcast("OnApplicationQuit");

		/// <summary>
		/// For tests: every object (scene, kept and loaded) is destroyed quietly, without OnDisable/OnDestroy (so the
		/// game's singletons do not take it for the application quitting); pending work is dropped, the clock goes to zero.
		/// </summary>
		public static void Reset()
		{
			foreach (GameObject go in GameObject.live)
				go.destroyed = go.transform.destroyed = true;
			foreach (Component c in Component.live)
				c.destroyed = true;
			GameObject.live.Clear();
			Component.live.Clear();
			invokes.Clear();
			destroys.Clear();
			Coroutines.Clear();
			Resources.Clear();
			Time.Clear();
		}

		internal static void Report(Exception e)
		{
			Debug.LogError(e);
			ScriptException?.Invoke(e);
		}

		internal static void QueueDestroy(Object obj, float delay) => destroys.Add(new KeyValuePair<Object, float>(obj, Time.time + delay));

		static void Guard(Action a)
		{
			if (a == null)
				return;
			try
			{
				a();
			}
			catch (Exception e)
			{
				Report(e);
			}
		}

		static bool Runs(Component c) => !c.destroyed && c.awoken && c.go.activeInHierarchy && (!(c is Behaviour b) || b.enabled);

		static bool StartPending()
		{
			bool any = false;
			foreach (Component c in Component.live.ToArray())
			{
				if (c.started || !Runs(c))
					continue;
				c.started = any = true;
				Messages.Call(c, "Start");
			}
			return any;
		}

		static void Broadcast(string message, params object[] args)
		{
			foreach (Component c in Component.live.ToArray())
			{
				if (!Runs(c) || (!c.started && args.Length == 0))
					continue;
				MethodInfo m = Messages.Find(c.GetType(), message, args.Length);
				if (m != null)
					Messages.Invoke(c, m, args.Length == 0 ? noArgs : args);
			}
		}

		static void RunInvokes()
		{
			foreach (Invocation i in invokes.Where(i => Time.Reached(i.at)).OrderBy(i => i.at).ToArray())
			{
				invokes.Remove(i);
				if (!i.target)
					continue;
				MethodInfo m = Messages.Find(i.target.GetType(), i.method, 0);
				if (m == null)
					Debug.LogError("Trying to Invoke method: " + i.target.GetType().Name + "." + i.method + " couldn't be called.");
				else
					Messages.Invoke(i.target, m, noArgs);
			}
		}

		static void RunDestroys()
		{
			foreach (var d in destroys.Where(d => Time.Reached(d.Value)).ToArray())
			{
				destroys.Remove(d);
				Object.DestroyImmediate(d.Key);
			}
		}
	}
}
