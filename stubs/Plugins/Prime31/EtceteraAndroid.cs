// Stand-in for the Prime31 Etcetera Android plug-in (local notifications): keeps the scheduled notifications
// under new ids instead of handing them to the device.
using System.Collections.Generic;
using UnityEngine;

namespace Prime31
{
	public class AndroidNotificationConfiguration
	{
		public long secondsFromNow;
		public string title, subtitle, tickerText;
		public string extraData, smallIcon, largeIcon;

		public AndroidNotificationConfiguration(long secondsFromNow, string title, string subtitle, string tickerText)
		{
			this.secondsFromNow = secondsFromNow;
			this.title = title;
			this.subtitle = subtitle;
			this.tickerText = tickerText;
		}
	}

	public static class EtceteraAndroid
	{
		public static readonly Dictionary<int, AndroidNotificationConfiguration> scheduledNotifications = new Dictionary<int, AndroidNotificationConfiguration>();
		static int _lastId;

		public static int scheduleNotification(AndroidNotificationConfiguration config)
		{
			int id = ++_lastId;
			scheduledNotifications[id] = config;
			Debug.Log("Notifications: #" + id + " \"" + config.title + "\" in " + config.secondsFromNow + " s");
			return id;
		}

		public static void cancelNotification(int id)
		{
			scheduledNotifications.Remove(id);
		}

		public static void cancelAllNotifications()
		{
			scheduledNotifications.Clear();
		}
	}
}
