/*
 * Network client contract covering connection, room management, event raising and per-frame
 * servicing, with state exposed as properties and an EventRaised callback.
 */
namespace Teldelix.Dalvatia.Networking
{
    using System;
    using ExitGames.Client.Photon;

    public interface IClient
    {
        event Action<NetworkEvent> EventRaised;

        Guid ID { get; set; }

        bool IsHost { get; }

        bool IsConnected { get; }

        bool IsLocal { get; }

        ClientState CurrentState { get; }

        /// <summary>
        /// Hashtable here resolves to the ExitGames.Client.Photon type, because System.Collections
        /// is not imported.
        /// </summary>
        Hashtable RoomProperties { get; set; }

        bool Connect(INetworkConnectionData connectionData);

        bool Disconnect();

        void Update();

        bool CreateRoom(string name, int maxPlayers);

        bool JoinRoom(string name);

        bool LeaveRoom();

        bool RaiseEvent(NetworkEvent eventData);

        bool SendOutgoingCommands();

        void Service();

    }
}
