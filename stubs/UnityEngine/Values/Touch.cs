// Stand-in for UnityEngine.Touch / TouchPhase / KeyCode (Unity engine): input values.
namespace UnityEngine
{
	public enum TouchPhase { Began, Moved, Stationary, Ended, Canceled }

	public struct Touch
	{
		public int fingerId { get; set; }
		public Vector2 position { get; set; }
		public Vector2 deltaPosition { get; set; }
		public TouchPhase phase { get; set; }
	}

	public enum KeyCode { RightControl = 305, LeftControl = 306 }
}
