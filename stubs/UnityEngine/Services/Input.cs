// Stand-in for UnityEngine.Input and TouchScreenKeyboard (Unity engine): a headless touch-screen phone with no pressed
// keys or buttons (the start drives the UI by name instead); its fingers are what SetTouches last put down, and its soft
// keyboard is typed into by setting the opened keyboard's text, done and wasCanceled.
namespace UnityEngine
{
	public static class Input
	{
		static Touch[] _touches = new Touch[0];

		/// <summary>The fingers on the screen from the next frame on, as the device reports them.</summary>
		public static void SetTouches(params Touch[] touches) => _touches = touches;

		public static bool touchSupported => true;
		public static bool multiTouchEnabled { get; set; } = true;
		public static int touchCount => _touches.Length;
		public static Touch[] touches => (Touch[])_touches.Clone();
		public static Touch GetTouch(int index) => _touches[index];

		public static Vector3 mousePosition => Vector3.zero;
		public static bool GetMouseButton(int button) => false;
		public static bool GetMouseButtonDown(int button) => false;
		public static bool GetMouseButtonUp(int button) => false;
		public static bool GetKey(KeyCode key) => false;
	}

	public enum TouchScreenKeyboardType { Default = 0 }

	public class TouchScreenKeyboard
	{
		public static bool isSupported => true;

		public string text { get; set; }
		public bool active { get; set; }
		public bool done { get; set; }
		public bool wasCanceled { get; set; }

		public static TouchScreenKeyboard Open(string text, TouchScreenKeyboardType keyboardType, bool autocorrection, bool multiline, bool secure, bool alert, string textPlaceholder) =>
			new TouchScreenKeyboard { text = text ?? "", active = true };
	}
}
