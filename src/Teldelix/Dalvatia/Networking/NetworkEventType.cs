namespace Teldelix.Dalvatia.Networking
{
    /// <summary>
    /// Defines the common categories of network events that can be detected by dalvatia components.
    /// </summary>
    public enum NetworkEventType
    {
        /// <summary>
        /// Indicates that the event is a system event that should be forwarded to the game server.
        /// </summary>
        System,

        /// <summary>
        /// Indicates that the event is a game event that should be processed by game clients.
        /// </summary>
        Game,

        /// <summary>
        /// Indicates that the event is a host event that should be processed by hosts.
        /// </summary>
        Host,

        /// <summary>
        /// Indicates that the event is a lobby event that should be handled by the lobby.
        /// </summary>
        Lobby
    }
}
