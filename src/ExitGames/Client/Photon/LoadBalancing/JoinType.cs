#region Using Directives


using ExitGames.Client.Photon;

#endregion

namespace ExitGames.Client.Photon.LoadBalancing
{
    /// <summary>
    /// Lists the available variants of Join Room operation. Defines, which variant of op Join is called by JoinRoom.
    /// </summary>
    public enum JoinType
    {
        /// <summary>Uses OpCreateRoom to join, which fails if the room already exists.</summary>
        CreateRoom,

        /// <summary>Uses OpJoinRoom to join, which fails of the room is not existing or full or closed.</summary>
        JoinRoom,

        /// <summary>Uses OpJoinRandomRoom to join a random, open and non-full room.</summary>
        JoinRandomRoom,

        /// <summary>Uses OpJoin with createIfNotExists = true, which means it creates a room if it's not existing.</summary>
        JoinOrCreateRoom,
    }
}
