// Stand-in for UnityEngine.UI.ScrollRect (Unity UI): the scroll position (0..1 on each axis) and its
// event, and the velocity of a drag, which stays at rest headless as nothing drags.
using System;
using UnityEngine.Events;
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
	[RequireComponent(typeof(RectTransform))]
	public class ScrollRect : UIBehaviour
	{
		[Serializable] public class ScrollRectEvent : UnityEvent<Vector2> { }

		public ScrollRectEvent onValueChanged = new ScrollRectEvent();
		public Vector2 velocity;
		[SerializeField] private Vector2 _normalizedPosition;

		public float horizontalNormalizedPosition
		{
			get { return _normalizedPosition.x; }
			set
			{
				if (_normalizedPosition.x != value)
				{
					_normalizedPosition.x = value;
					onValueChanged.Invoke(_normalizedPosition);
				}
			}
		}

		public void StopMovement()
		{
			velocity = Vector2.zero;
		}
	}
}
