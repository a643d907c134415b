// Stand-in for UnityEngine.UI's HorizontalLayoutGroup and ContentSizeFitter (Unity UI): the layout pass, run
// each frame before the end of the frame as Unity rebuilds layouts before rendering, sets the group's width to
// its children's when a fitter asks for the preferred size, and lays the active children side by side from
// its left edge, each as wide as its rect.
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
	public class HorizontalLayoutGroup : LayoutGroup
	{
		void LateUpdate()
		{
			RectTransform group = (RectTransform)transform;
			float width = 0f;
			for (int i = 0; i < transform.childCount; i++)
				if (transform.GetChild(i).gameObject.activeSelf)
					width += ((RectTransform)transform.GetChild(i)).rect.width;
			ContentSizeFitter fitter = GetComponent<ContentSizeFitter>();
			if (fitter != null && fitter.horizontalFit == ContentSizeFitter.FitMode.PreferredSize)
				group.sizeDelta = new Vector2(width, group.sizeDelta.y);
			float x = group.rect.x;
			for (int i = 0; i < transform.childCount; i++)
			{
				RectTransform child = (RectTransform)transform.GetChild(i);
				if (child.gameObject.activeSelf)
				{
					child.localPosition = new Vector3(x + child.rect.width * child.pivot.x, child.localPosition.y, child.localPosition.z);
					x += child.rect.width;
				}
			}
		}
	}

	public class ContentSizeFitter : UIBehaviour
	{
		public enum FitMode { Unconstrained, PreferredSize }

		public FitMode horizontalFit;
	}
}
