#region Using Directives

using System;

using ExitGames.Client.Photon;

#endregion

namespace ExitGames.Client.Photon.LoadBalancing
{
    /// <summary>
    /// Optional Operation: Enum for all optional operations.
    /// </summary>
    public enum JoinMode : byte
    {
        /// <summary>Used for random matchmaking.</summary>
        Default = 0,

        /// <summary>This will create the room if it's not existing.</summary>
        CreateIfNotExists = 1,

        /// <summary>Used when rejoining a room. Works only with ticket.</summary>
        Rejoin = 2,
    }
}
