// Stand-in for UnityEngine.Application, Screen, SleepTimeout, SystemInfo and Handheld (Unity engine): an Android phone's
// paths, screen and device facts. The data folder comes from the DALVATIA_DATA_PATH environment variable
// (default: "dalvatia" under the system temp folder); the phone's model and system from DALVATIA_DEVICE_MODEL and
// DALVATIA_DEVICE_OS.
using System;
using System.IO;

namespace UnityEngine
{
	public enum RuntimePlatform { Android = 11 }

	public static class Application
	{
		static string Folder(params string[] parts)
		{
			string root = Environment.GetEnvironmentVariable("DALVATIA_DATA_PATH");
			if (string.IsNullOrEmpty(root))
				root = Path.Combine(Path.GetTempPath(), "dalvatia");
			string path = Path.Combine(root, Path.Combine(parts));
			Directory.CreateDirectory(path);
			return path;
		}

		public static string persistentDataPath => Folder("persistent");
		public static string temporaryCachePath => Folder("cache");
		public static string streamingAssetsPath => Folder("StreamingAssets");

		public static RuntimePlatform platform => RuntimePlatform.Android;
		public static bool isEditor => false;
		public static bool isWebPlayer => false;
		public static int targetFrameRate { get; set; } = 30;

		public static string loadedLevelName { get; private set; } = "";

		// Scenes are not loaded (the start makes the scene objects): a load records the level name and completes at once.
		public static AsyncOperation LoadLevelAsync(string levelName)
		{
			loadedLevelName = levelName;
			return new AsyncOperation { isDone = true };
		}

		public static AsyncOperation LoadLevelAdditiveAsync(string levelName) => new AsyncOperation { isDone = true };

		public static void OpenURL(string url) => Console.Out.WriteLine("OpenURL: " + url);

		// Set when an OnApplicationQuit handler asks to stay open.
		internal static bool quitCancelled;
		public static void CancelQuit() => quitCancelled = true;
	}

	public static class Screen
	{
		public static int width => 1920;
		public static int height => 1080;
		public static int sleepTimeout { get; set; } = SleepTimeout.SystemSetting;
	}

	public static class SleepTimeout
	{
		public const int NeverSleep = -1;
		public const int SystemSetting = -2;
	}

	public static class SystemInfo
	{
		public static string deviceModel => Environment.GetEnvironmentVariable("DALVATIA_DEVICE_MODEL") ?? "Dalvatia Headless Phone";
		public static string operatingSystem => Environment.GetEnvironmentVariable("DALVATIA_DEVICE_OS") ?? "Android OS 7.0 / API-24";
	}

	public static class Handheld
	{
		public static void Vibrate() => Console.Out.WriteLine("Handheld.Vibrate");
	}
}
