using System;

using UnityEngine;

namespace Teldelix.Dalvatia.Managers
{
	public static class LocalNotificationManager
	{
		public static bool IsFromLaunch = false;

		public static void Initialize()
		{
			AndroidJavaObject currentActivity = null;
			using (AndroidJavaClass player = new AndroidJavaClass("com.unity3d.player.UnityPlayer")) 
			{
				currentActivity = player.GetStatic<AndroidJavaObject>("currentActivity");
			}
			
			string extraData = string.Empty;
			using (AndroidJavaClass plugin = new AndroidJavaClass("com.teldelix.volumeutils.VolumeUtils")) 
			{
				extraData = plugin.CallStatic<string>("getExtraDataFromNotification", currentActivity);
			}
			
			if (!String.IsNullOrEmpty(extraData))
				OnNotificationReceived(extraData);
		}
		
		public static void QueryLocalNotifications()
		{
			AndroidJavaObject currentActivity = null;
			using (AndroidJavaClass player = new AndroidJavaClass("com.unity3d.player.UnityPlayer")) 
			{
				currentActivity = player.GetStatic<AndroidJavaObject>("currentActivity");
			}
			
			string extraData = string.Empty;
			using (AndroidJavaClass plugin = new AndroidJavaClass("com.teldelix.volumeutils.VolumeUtils")) 
			{
				extraData = plugin.CallStatic<string>("getExtraDataFromNotification", currentActivity);
			}
			
			if (!String.IsNullOrEmpty(extraData))
				OnNotificationReceived(extraData);
		}
		
		/// <summary>
		/// Schedules the local notification.
		/// </summary>
		/// <returns>An integer for checking if notifications were set.</returns>
		/// <param name="title">Title.</param>
		/// <param name="message">Message.</param>
		/// <param name="ticker">Ticker.</param>
		/// <param name="date">Date.</param>
		public static int ScheduleLocalNotification(string title, string message, string ticker, DateTime date)
		{
			// Get difference betwen date and now
			TimeSpan ts = new TimeSpan(date.Ticks - DateTime.Now.Ticks);
			long secondsWait = (long)ts.TotalSeconds;
			
			// Basically a -1 returns that nothing is set.
			int notificationIndex = -1;
			
#if UNITY_ANDROID
			notificationIndex = Prime31.EtceteraAndroid.scheduleNotification(new Prime31.AndroidNotificationConfiguration(secondsWait, title, message, ticker) {
				extraData = "extraData",
				smallIcon = "icon_small",
				largeIcon = "icon_large"
			});
#endif
			
			return notificationIndex;
		}
		
		public static void CancelNotification(int index)
		{
#if UNITY_ANDROID
			Prime31.EtceteraAndroid.cancelNotification(index);
#endif
		}
		
		public static void CancelAllNotifications()
		{
#if UNITY_ANDROID
			Prime31.EtceteraAndroid.cancelAllNotifications();
#endif
		}
		    
		private static void OnNotificationReceived(string extraData)
		{
			IsFromLaunch = true;
			
			// Track if the game was opened due to a notification
			LocalyticsManager.TagEvent("Notification_AppLaunch", new System.Collections.Generic.Dictionary<string, string>() { { "Platform", "Android" } });
		}
		
		private static void OnNotificationReceivedIOS()
		{
			IsFromLaunch = true;
			
			// Track if the game was opened due to a notification
			LocalyticsManager.TagEvent("Notification_AppLaunch", new System.Collections.Generic.Dictionary<string, string>() { { "Platform", "iOS" } });
		}
	}
}
