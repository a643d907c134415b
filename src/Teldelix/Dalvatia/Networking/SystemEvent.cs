namespace Teldelix.Dalvatia.Networking
{
    /// <summary>
    /// Defines the various events that can be raised by components of the system.
    /// </summary>
    public enum SystemEvent
    {
        /// <summary>
        /// Occurs when the state of the local client has changed.
        /// </summary>
        ClientStateChanged,

        /// <summary>
        /// Occurs when the game or lobby properties have been updated.
        /// </summary>
        RoomPropertiesChanged
    }
}
