using UnityEngine;
using UnityEngine.UI;

namespace Teldelix.Dalvatia.UI.Controls
{
	/// <summary>
	/// A ScrollRect that stands still while two or more fingers are down, so a pinch zooms the map
	/// instead of dragging it.
	/// </summary>
	public class MultitouchScrollRect : ScrollRect
	{
		private void Update()
		{
			if (Input.touchCount > 1)
			{
				StopMovement();
			}
		}
	}
}
