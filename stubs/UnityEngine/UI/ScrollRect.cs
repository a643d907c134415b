// Stand-in for UnityEngine.UI.ScrollRect (Unity UI): the scroll position (0..1 on each axis), which moves
// the content as Unity does, and its event, and the velocity of a drag, which stays at rest headless.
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
		public RectTransform content { get; set; }
		[SerializeField] private Vector2 _normalizedPosition;

		public float horizontalNormalizedPosition
		{
			get { return _normalizedPosition.x; }
			set
			{
				bool moved = _normalizedPosition.x != value;
				_normalizedPosition.x = value;
				if (content != null)
				{
					// At 0 the content's left edge meets the view's (this rect's), at 1 its right edge meets the view's.
					Rect view = ((RectTransform)transform).rect;
					float dx = view.x - value * (content.rect.width - view.width) - content.localPosition.x - content.rect.x;
					content.localPosition += new Vector3(dx, 0f, 0f);
					moved = dx != 0f;
				}
				if (moved)
				{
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
