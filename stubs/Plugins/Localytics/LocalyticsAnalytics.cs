// Stand-in for the Localytics analytics SDK (LocalyticsAnalytics, LocalyticsAnalyticsAgent): records the
// tagged screens and events in memory and prints them instead of sending them.
using System.Collections.Generic;
using UnityEngine;

public class LocalyticsAnalytics
{
	public sealed class TaggedEvent
	{
		public string Name;
		public string[] Attributes;
	}

	static LocalyticsAnalytics _instance;

	public readonly List<string> Screens = new List<string>();
	public readonly List<TaggedEvent> Events = new List<TaggedEvent>();
	public string AppKey { get; private set; }

	public static LocalyticsAnalytics Instance()
	{
		return _instance ?? (_instance = new LocalyticsAnalytics());
	}

	public void Init(string appKey)
	{
		AppKey = appKey;
		Debug.Log("Localytics: init " + appKey);
	}

	public void TagScreen(string screenName)
	{
		Screens.Add(screenName);
		Debug.Log("Localytics: screen " + screenName);
	}

	public void TagEvent(string eventName, string[] attributes, string[] dimensions, long customerValueIncrease)
	{
		Events.Add(new TaggedEvent { Name = eventName, Attributes = attributes });
		Debug.Log("Localytics: event " + eventName
			+ (attributes != null && attributes.Length > 0 ? " [" + string.Join(", ", attributes) + "]" : string.Empty)
			+ (dimensions != null && dimensions.Length > 0 ? " dimensions [" + string.Join(", ", dimensions) + "]" : string.Empty)
			+ (customerValueIncrease != 0 ? " value " + customerValueIncrease : string.Empty));
	}
}

public static class LocalyticsAnalyticsAgent
{
	// Keeps the first listener object alive across scenes under the given name; later duplicates are destroyed.
	public static void RetainGameObject(ref bool instanceFound, GameObject gameObject, string name)
	{
		if (instanceFound)
		{
			Object.Destroy(gameObject);
			return;
		}
		instanceFound = true;
		gameObject.name = name;
		Object.DontDestroyOnLoad(gameObject);
	}
}
