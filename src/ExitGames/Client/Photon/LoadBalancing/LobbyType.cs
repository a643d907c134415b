namespace ExitGames.Client.Photon.LoadBalancing
{
    /// <summary>
    /// Types of lobbies available. Set in OnOperationRequest:OpJoinLobby
    /// </summary>
    public enum LobbyType : byte
    {
        /// <summary>
        /// The default lobby that is always there for matchmaking.
        /// </summary>
        Default = 0,

        /// <summary>
        /// The SqlLobby allows filtered matchmaking.
        /// </summary>
        SqlLobby = 2,

        /// <summary>
        /// The AsyncRandomLobby might become deprecated. It is used internally to do fast, random matches.
        /// </summary>
        AsyncRandomLobby = 3
    }
}
