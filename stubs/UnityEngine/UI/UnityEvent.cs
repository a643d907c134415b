// Stand-in for UnityEngine.Events (Unity engine): UnityAction delegates and UnityEvent lists of listeners
// added from code, called in the order added (after a one-argument event's listeners wired in the prefab).
using System;
using System.Collections.Generic;

namespace UnityEngine.Events
{
	public delegate void UnityAction();
	public delegate void UnityAction<T0>(T0 arg0);

	[Serializable]
	public abstract class UnityEventBase
	{
		[NonSerialized] private List<Delegate> _calls;

		protected void Add(Delegate call)
		{
			if (call != null)
			{
				(_calls ?? (_calls = new List<Delegate>())).Add(call);
			}
		}

		protected void Remove(Delegate call)
		{
			if (_calls != null)
			{
				_calls.RemoveAll(c => c.Equals(call));
			}
		}

		public void RemoveAllListeners()
		{
			_calls = null;
		}

		// A listener added or removed while the event runs takes effect from the next Invoke.
		protected Delegate[] Calls()
		{
			return _calls == null ? new Delegate[0] : _calls.ToArray();
		}
	}

	[Serializable]
	public class UnityEvent : UnityEventBase
	{
		public void AddListener(UnityAction call) { Add(call); }
		public void RemoveListener(UnityAction call) { Remove(call); }

		public void Invoke()
		{
			foreach (Delegate call in Calls())
			{
				((UnityAction)call)();
			}
		}
	}

	[Serializable]
	public class UnityEvent<T0> : UnityEventBase
	{
		// A listener wired in the editor, as a prefab's file lists it: a method sent the argument on the target object.
		[Serializable] public class PersistentCall { public GameObject target; public string methodName; }
		public List<PersistentCall> persistentCalls = new List<PersistentCall>();

		public void AddListener(UnityAction<T0> call) { Add(call); }
		public void RemoveListener(UnityAction<T0> call) { Remove(call); }

		public void Invoke(T0 arg0)
		{
			foreach (PersistentCall call in persistentCalls)
			{
				call.target.SendMessage(call.methodName, arg0);
			}
			foreach (Delegate call in Calls())
			{
				((UnityAction<T0>)call)(arg0);
			}
		}
	}
}
