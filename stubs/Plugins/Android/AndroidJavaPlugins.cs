// Stand-in for the Android Java classes the game reaches through AndroidJavaClass (UnityPlayer, VolumeUtils,
// GPSUpdater): the engine stand-in finds these by full name and calls their static members. They answer as a
// device with Google Play services up to date, launched without a notification unless DALVATIA_LAUNCH_NOTIFICATION
// gives the extra data of one.
namespace com.unity3d.player
{
	public static class UnityPlayer
	{
		public static readonly object currentActivity = new object();
	}
}

namespace com.teldelix.volumeutils
{
	public static class VolumeUtils
	{
		// The extra data of the notification that launched the app, from DALVATIA_LAUNCH_NOTIFICATION; none if unset.
		public static string getExtraDataFromNotification(object activity)
		{
			return System.Environment.GetEnvironmentVariable("DALVATIA_LAUNCH_NOTIFICATION") ?? string.Empty;
		}
	}
}

namespace com.teldelix.googleplayservicesupdater
{
	public static class GPSUpdater
	{
		public static bool checkGooglePlayServicesAvailable()
		{
			return true;
		}

		public static void updateGooglePlayServices()
		{
		}
	}
}
