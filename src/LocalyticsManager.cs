using System;
using System.Collections.Generic;
using System.Linq;

/// <summary>
/// Static wrapper for the LocalyticsAnalytics singleton class.
/// Simplifies tagging events.
/// /// </summary>
public static class LocalyticsManager
{
    /// <summary>
    /// Dimension values are sent with every event in the order they were set. Nothing here clears
    /// them, so repeated calls keep growing the list.
    /// </summary>
    private static List<string> _dimensions = new List<string>();
    private static bool _enabled = true;
    private static Dictionary<string, DateTime> _timestamps = new Dictionary<string, DateTime>();

    /// <summary>
    /// Gets or sets a value indicating whether this <see cref="LocalyticsManager"/> is enabled.
    /// </summary>
    /// <value><c>true</c> if enabled; otherwise, <c>false</c>.</value>
    public static bool Enabled
    {
        set
        {
            _enabled = value;
        }
    }

    /// <summary>
    /// Initializes this instance.
    /// </summary>
    public static void Init()
    {
        LocalyticsAnalytics.Instance().Init("YOUR_LOCALYTICS_APP_KEY");
    }

    /// <summary>
    /// Tags the screen.
    /// </summary>
    /// <param name="screenName">Screen name.</param>
    public static void TagScreen(string screenName)
    {
        // While disabled, screens, events and dimensions are dropped. RecordTime and
        // GetMinutesSince keep working either way.
        if (!_enabled)
        {
            return;
        }

        LocalyticsAnalytics.Instance().TagScreen(screenName);
    }

    /// <summary>
    /// Sets the custom dimension.
    /// </summary>
    /// <param name="dimension">Dimension.</param>
    /// <param name="value">Value.</param>
    public static void SetCustomDimension(int dimension, string value)
    {
        if (!_enabled)
        {
            return;
        }

        _dimensions.Add(value);
    }

    /// <summary>
    /// Tags the event.
    /// </summary>
    /// <param name="eventName">Event name.</param>
    /// <param name="attributes">Attributes.</param>
    /// <param name="customerValueIncrease">Customer value increase.</param>
    public static void TagEvent(string eventName, Dictionary<string, string> attributes = null,
        long customerValueIncrease = 0)
    {
        if (!_enabled)
        {
            return;
        }

        string[] stringAttributes = null;
        if (attributes != null)
        {
            var attributesList = new List<string>();
            foreach (var att in attributes)
            {
                // Each pair is flattened to "key:value". For example, Platform with Android
                // becomes "Platform:Android".
                attributesList.Add(att.Key + ":" + att.Value);
            }
            stringAttributes = attributesList.ToArray();
        }
        LocalyticsAnalytics.Instance().TagEvent(eventName, stringAttributes, _dimensions.ToArray(), customerValueIncrease);
    }

    /// <summary>
    /// Records the time.
    /// </summary>
    /// <param name="id">Identifier.</param>
    public static void RecordTime(string id)
    {
        // Recording the same id again overwrites the earlier time.
        if (_timestamps.ContainsKey(id))
        {
            _timestamps[id] = System.DateTime.Now;
        }
        else
        {
            _timestamps.Add(id, System.DateTime.Now);
        }
    }

    /// <summary>
    /// Gets the minutes since.
    /// </summary>
    /// <returns>The minutes since.</returns>
    /// <param name="id">Identifier.</param>
    public static int GetMinutesSince(string id)
    {
        if (!_timestamps.ContainsKey(id))
        {
            // -1 means this id was never recorded.
            return -1;
        }

        System.DateTime now = System.DateTime.Now;
        System.DateTime then = _timestamps[id];

        TimeSpan span = now - then;

        // Truncated to whole minutes, so 90 seconds gives 1. Local time is used for both ends, so
        // clock changes affect the result.
        return (int)span.TotalMinutes;
    }
}
