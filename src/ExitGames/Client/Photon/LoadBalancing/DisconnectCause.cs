#region Using Directives

using System;

using ExitGames.Client.Photon;

#endregion

namespace ExitGames.Client.Photon.LoadBalancing
{
    /// <summary>
    /// Summarizes the cause for a disconnect. Used in: LoadBalancingClient.DisconnectedCause.
    /// </summary>
    public enum DisconnectCause
    {
        /// <summary>No error was tracked.</summary>
        None,

        /// <summary>OnStatusChanged: The server disconnected this client because its user limit was reached.</summary>
        DisconnectByServerUserLimit,

        /// <summary>OnStatusChanged: The server is not available or the address is wrong. Make sure the port is provided and the server is up.</summary>
        ExceptionOnConnect,

        /// <summary>OnStatusChanged: The server disconnected this client. Maybe the avatar is banned. Check if the server is ok.</summary>
        DisconnectByServer,

        /// <summary>OnStatusChanged: A timeout disconnect means, the server didn't send anything needed to keep the connection. The client should reconnect when this happens.</summary>
        TimeoutDisconnect,

        /// <summary>OnStatusChanged: This usually means this client could not send data at all. The functions reconnectAndRejoin or reconnect might help, depending on the actual PlayerTTL and EmptyRoomTTL.</summary>
        Exception,

        /// <summary>OnOperationReponse: Authentication failed. Possible cause: AppId is unknown to Photon (in cloud service).</summary>
        InvalidAuthentication,

        /// <summary>OnOperationReponse: The Max-CCU has been reached, so Photon is denying this client to connect. Possible cause: Your CCU limited was reached (in cloud service).</summary>
        MaxCcuReached,

        /// <summary>OnOperationReponse: Authentication failed. Possible cause: Region does not exist (in cloud service).</summary>
        InvalidRegion,

        /// <summary>OnOperationReponse: Operation that's (currently) not available for this client (not authorized usually). Only tracked for op RaiseEvent and SetProperties. Possible cause: This op could be capped or wrong configured (check: Cap RaiseEvent, Cap SetProperties).</summary>
        OperationNotAllowedInCurrentState,

        /// <summary>OnStatusChanged: The authentication provider failed with the given debug message. This is equal to any create but with a different debug message. Check your Auth provider.</summary>
        CustomAuthenticationFailed
    }
}
