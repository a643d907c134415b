// Stand-in for UnityEngine.EventSystems (Unity engine): UIBehaviour, EventSystem and the input modules.
// Headless there is no pointer: taps come from the start, which calls the controls' events itself.
using System.Collections.Generic;

namespace UnityEngine.EventSystems
{
	public class UIBehaviour : MonoBehaviour
	{
	}

	public class EventSystem : UIBehaviour
	{
		private static readonly List<EventSystem> _enabled = new List<EventSystem>();

		// The first enabled EventSystem, as in Unity.
		public static EventSystem current
		{
			get
			{
				_enabled.RemoveAll(e => e == null);
				return _enabled.Count > 0 ? _enabled[0] : null;
			}
		}

		// No pointer ever rests on the headless UI.
		public bool IsPointerOverGameObject()
		{
			return false;
		}

		private void OnEnable()
		{
			_enabled.Add(this);
		}

		private void OnDisable()
		{
			_enabled.Remove(this);
		}
	}

	public class BaseInputModule : UIBehaviour
	{
	}

	public class StandaloneInputModule : BaseInputModule
	{
	}

	public class TouchInputModule : BaseInputModule
	{
	}
}
