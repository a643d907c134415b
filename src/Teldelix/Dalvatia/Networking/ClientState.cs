namespace Teldelix.Dalvatia.Networking
{
    /// <summary>
    /// Indicates the current state of a Photon client.
    /// </summary>
    public enum ClientState
    {
        /// <summary>
        /// Indicates that the client is not connected to a network.
        /// </summary>
        Disconnected,

        /// <summary>
        /// Indicates that the client is in the process of disconnecting from a network.
        /// </summary>
        Disconnecting,

        /// <summary>
        /// Indicates that the client is in the process of connecting to a network.
        /// </summary>
        Connecting,

        /// <summary>
        /// Indicates that the client is connected to a network.
        /// </summary>
        Connected,

        /// <summary>
        /// Indicates that the client is in the process of joining a game.
        /// </summary>
        JoiningGame,

        /// <summary>
        /// Indicates that the client is in the process of leaving a game.
        /// </summary>
        LeavingGame,

        /// <summary>
        /// Indicates that the client has succesfully joined a game.
        /// </summary>
        JoinedGame,

        /// <summary>
        /// Indicates that the client attempted to join a game but no game exists.
        /// </summary>
        JoinFailedNoGameExists,

        /// <summary>
        /// Indicates that the client attempted to join a game but the room is full.
        /// </summary>
        JoinFailedGameIsFull,

        /// <summary>
        /// Indicates that the client app has been minimized / sent to background.
        /// </summary>
        Minimized,

        /// <summary>
        /// This is value 10, after Minimized. Disconnected is 0, so a fresh ClientState starts as
        /// Disconnected. A switch that lists only the connection stages will miss both join
        /// failures, Minimized and this one.
        /// </summary>
        KickClient
    }
}
