// Stand-in for UnityEngine.Time (Unity engine): simulated time advanced by the player loop (EngineLoop).
namespace UnityEngine
{
	public static class Time
	{
		internal static double scaled, unscaled, fixedDone;
		internal static int frames;

		internal static float FrameLength => 1f / (Application.targetFrameRate > 0 ? Application.targetFrameRate : 30);

		public static float deltaTime => FrameLength * timeScale;
		public static float unscaledDeltaTime => FrameLength;
		public static float time => (float)scaled;
		public static float unscaledTime => (float)unscaled;
		public static float fixedDeltaTime { get; set; } = 0.02f;
		public static float timeScale { get; set; } = 1f;
		public static int frameCount => frames;

		/// <summary>A new frame: the clock moves on by the last frame's length (frame 1 starts at 0).</summary>
		internal static void BeginFrame()
		{
			if (frames++ > 0)
			{
				unscaled += FrameLength;
				scaled += deltaTime;
			}
		}

		/// <summary>Whether game time t has come (with slack for rounding of the frame length).</summary>
		internal static bool Reached(float t) => scaled + 1e-4 >= t;

		internal static void Clear()
		{
			scaled = unscaled = fixedDone = 0;
			frames = 0;
			timeScale = 1f;
			fixedDeltaTime = 0.02f;
		}
	}
}
