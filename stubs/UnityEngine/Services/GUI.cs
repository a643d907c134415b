// Stand-in for UnityEngine.GUI, GUIStyle, GUIStyleState, TextAnchor and GUILayer (Unity engine): immediate-mode GUI
// draws nothing headless; the styles just hold their values.
namespace UnityEngine
{
	public enum TextAnchor { LowerLeft = 6 }

	public class GUIStyleState
	{
		public Color textColor { get; set; }
	}

	public class GUIStyle
	{
		public int fontSize { get; set; }
		public TextAnchor alignment { get; set; }
		public GUIStyleState normal { get; set; } = new GUIStyleState();
	}

	public static class GUI
	{
		public static void Label(Rect position, string text, GUIStyle style) { }
		public static void DrawTexture(Rect position, Texture image) { }
	}

	public sealed class GUILayer : Behaviour { }
}
