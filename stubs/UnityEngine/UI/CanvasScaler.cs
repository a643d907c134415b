// Stand-in for UnityEngine.UI's CanvasScaler, GraphicRaycaster and layout groups (Unity UI): settings
// only; headless nothing is scaled, hit or laid out.
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
	public class CanvasScaler : UIBehaviour
	{
		public enum ScaleMode { ConstantPixelSize, ScaleWithScreenSize }
		public enum ScreenMatchMode { MatchWidthOrHeight }

		public ScaleMode uiScaleMode;
		public Vector2 referenceResolution = new Vector2(800, 600);
		public ScreenMatchMode screenMatchMode;
		public float matchWidthOrHeight;
		public float scaleFactor = 1f;
		public float referencePixelsPerUnit = 100f;
	}

	public class GraphicRaycaster : UIBehaviour
	{
	}

	[RequireComponent(typeof(RectTransform))]
	public class LayoutGroup : UIBehaviour
	{
	}

	public class VerticalLayoutGroup : LayoutGroup
	{
	}
}
