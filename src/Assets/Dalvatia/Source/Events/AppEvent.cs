/*
 * Application-level event identifiers for network errors and turn starts after jail.
 */
namespace Assets.Dalvatia.Source.Events
{
    using UnityEngine;
    public enum AppEvent
    {
        NetworkError,
        StartTurnAfterJail,
    }
}
