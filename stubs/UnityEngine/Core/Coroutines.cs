// Stand-in for the Unity engine's coroutines: yield instructions and the scheduler that resumes them each frame.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
	public class YieldInstruction { }

	public sealed class WaitForSeconds : YieldInstruction
	{
		internal readonly float seconds;
		public WaitForSeconds(float seconds) => this.seconds = seconds;
	}

	public sealed class WaitForEndOfFrame : YieldInstruction { }
	public sealed class WaitForFixedUpdate : YieldInstruction { }

	public abstract class CustomYieldInstruction : IEnumerator
	{
		public abstract bool keepWaiting { get; }
		public object Current => null;
		public bool MoveNext() => keepWaiting;
		public virtual void Reset() { }
	}

	public class AsyncOperation : YieldInstruction
	{
		float done;
		public bool isDone { get => done >= 1f; internal set => done = value ? 1f : 0f; }
		public float progress { get => done; internal set => done = value; }
	}

	public sealed class Coroutine : YieldInstruction
	{
		internal MonoBehaviour owner;
		internal IEnumerator root;
		internal string methodName;
		internal readonly Stack<IEnumerator> stack = new Stack<IEnumerator>();
		internal object waitOn;
		internal float resumeAt;
		internal int yieldFrame;
		internal bool endOfFrame, finished;
	}

	static class Coroutines
	{
		static readonly List<Coroutine> running = new List<Coroutine>();

		internal static Coroutine Start(MonoBehaviour owner, IEnumerator routine, string methodName)
		{
			if (routine == null)
				return null;
			if (!owner.gameObject.activeInHierarchy)
			{
				Debug.LogError("Coroutine couldn't be started because the the game object '" + owner.name + "' is inactive!");
				return null;
			}
			var co = new Coroutine { owner = owner, root = routine, methodName = methodName };
			co.stack.Push(routine);
			running.Add(co);
			Step(co);
			return co;
		}

		internal static void Stop(MonoBehaviour owner, Func<Coroutine, bool> match)
		{
			foreach (Coroutine co in running.Where(c => c.owner == owner && match(c)).ToArray())
				Finish(co);
		}

		internal static void StopAll(Component owner)
		{
			foreach (Coroutine co in running.Where(c => c.owner == owner).ToArray())
				Finish(co);
		}

		internal static void Clear() => running.Clear();

		static void Finish(Coroutine co)
		{
			co.finished = true;
			running.Remove(co);
		}

		/// <summary>Resumes the coroutines whose wait is over; endOfFrame selects those waiting for the frame's end.</summary>
		internal static void Resume(bool endOfFrame)
		{
			foreach (Coroutine co in running.ToArray())
				if (!co.finished && co.endOfFrame == endOfFrame && (endOfFrame || Time.frameCount > co.yieldFrame) && Ready(co))
					Step(co);
		}

		static bool Ready(Coroutine co)
		{
			switch (co.waitOn)
			{
				case null: return true;
				case WaitForSeconds _: return Time.Reached(co.resumeAt);
				case Coroutine c: return c.finished;
				case AsyncOperation op: return op.isDone;
				case CustomYieldInstruction cy: return !cy.keepWaiting;
				default:
					PropertyInfo done = co.waitOn.GetType().GetProperty("isDone");
					return done == null || (bool)done.GetValue(co.waitOn);
			}
		}

		static void Step(Coroutine co)
		{
			co.waitOn = null;
			co.endOfFrame = false;
			while (co.stack.Count > 0)
			{
				if (!co.owner || co.finished)
				{
					Finish(co);
					return;
				}
				IEnumerator top = co.stack.Peek();
				bool more;
				try
				{
					more = top.MoveNext();
				}
				catch (Exception e)
				{
					EngineLoop.Report(e);
					Finish(co);
					return;
				}
				if (!more)
				{
					co.stack.Pop();
					continue;
				}
				object y = top.Current;
				if (y is IEnumerator nested && !(y is CustomYieldInstruction))
				{
					co.stack.Push(nested);
					continue;
				}
				co.waitOn = y;
				co.yieldFrame = Time.frameCount;
				if (y is WaitForSeconds w)
					co.resumeAt = Time.time + w.seconds;
				co.endOfFrame = y is WaitForEndOfFrame;
				if (y is WaitForEndOfFrame || y is WaitForFixedUpdate)
					co.waitOn = null;
				return;
			}
			Finish(co);
		}
	}
}
