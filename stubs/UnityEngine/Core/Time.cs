// Stand-in for UnityEngine.Time (Unity engine): simulated time advanced by the player loop (EngineLoop).
namespace UnityEngine
{
	public static class Time
	{
		internal static float scaled, unscaled, fixedDone;
		internal static int frames;

		internal static float FrameLength => 1f / (Application.targetFrameRate > 0 ? Application.targetFrameRate : 30);

		public static float deltaTime => FrameLength * timeScale;
		public static float smoothDeltaTime => deltaTime;
		public static float unscaledDeltaTime => FrameLength;
		public static float time => scaled;
		public static float timeSinceLevelLoad => scaled;
		public static float unscaledTime => unscaled;
		public static float realtimeSinceStartup => unscaled;
		public static float fixedTime => fixedDone;
		public static float fixedDeltaTime { get; set; } = 0.02f;
		public static float maximumDeltaTime { get; set; } = 0.3333333f;
		public static float timeScale { get; set; } = 1f;
		public static int frameCount => frames;

		internal static void Advance()
		{
			frames++;
			unscaled += FrameLength;
			scaled += deltaTime;
		}

		internal static void Clear()
		{
			scaled = unscaled = fixedDone = 0f;
			frames = 0;
			timeScale = 1f;
			fixedDeltaTime = 0.02f;
		}
	}
}
