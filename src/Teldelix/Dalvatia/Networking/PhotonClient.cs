/*
 * Adapts the Photon load-balancing client to the game's IClient interface. It keeps its own
 * ClientState beside Photon's and moves it from Photon's state in operation responses, join and
 * leave events, and polling in Update. Every change of that state is raised to listeners as a
 * System NetworkEvent with EventID 0. Game events travel as serialized dictionaries on Photon
 * event code 0, and room property changes come back as System EventID 1. Remote players are
 * matched to their game GUIDs through a custom player property that each client publishes. Connect
 * must run before RaiseEvent, because it builds the event routing options, and Update must be
 * called regularly to pump the connection.
 */
using ExitGames.Client.Photon;
using ExitGames.Client.Photon.LoadBalancing;
using Teldelix.Dalvatia.Networking.Photon;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Text;
using UnityEngine;
using EventData = ExitGames.Client.Photon.EventData;
using OperationResponse = ExitGames.Client.Photon.OperationResponse;
using PhotonPlayer = ExitGames.Client.Photon.LoadBalancing.Player;
using GenericEqualityComparer = Teldelix.Combustion.Utilities.GenericEqualityComparer<int>;

namespace Teldelix.Dalvatia.Networking
{
    public class PhotonClient : LoadBalancingClient, IClient
    {
        #region Members
        /// <summary>
        /// The game-facing state, tracked apart from the base class State; it starts Disconnected
        /// and only changes through the CurrentState setter, which notifies listeners.
        /// </summary>
        private ClientState _currentState = ClientState.Disconnected;

        /// <summary>
        /// Built in Connect. Host events go to the master client only, and all other events go to
        /// every player in the room.
        /// </summary>
        private RaiseEventOptions _hostEventOptions;
        private RaiseEventOptions _clientEventOptions;

        /// <summary>
        /// A random id for this client. It is published in the local player's custom properties
        /// under CLIENT_ID_PROPERTY, so that peers can turn this client's actor number into this
        /// GUID.
        /// </summary>
        private Guid _clientId = Guid.NewGuid();

        private static readonly string CLIENT_ID_PROPERTY = "_cid";

        /// <summary>
        /// Maps Photon actor numbers of remote players to their published client GUIDs. It is
        /// filled from Join events, cleared when the local player joins a room, and an entry is
        /// removed when its player leaves. Actors without the id property are never added.
        /// </summary>
        private readonly IDictionary<int, Guid> _actorToPlayerIdMap = new Dictionary<int, Guid>(new GenericEqualityComparer());
        #endregion

        #region Constructors

        public PhotonClient() : base(ConnectionProtocol.Udp)
        {
        }
        #endregion

        #region IClient implementation

        public event Action<NetworkEvent> EventRaised;

        public Guid ID
        {
            get { return _clientId; }
            // Also republishes the new id to the local player's properties when a player exists;
            // otherwise the id is published on the first lobby join in OnOperationResponse.
            set
            {
                _clientId = value;
                if (LocalPlayer != null)
                {
                    var props = LocalPlayer.CustomProperties;
                    props[CLIENT_ID_PROPERTY] = _clientId.ToString();
                    LocalPlayer.SetCustomProperties(props);
                }
            }
        }

        public bool IsHost
        {
            // The host is whichever client Photon treats as master client; with no local player it
            // is never the host.
            get { return LocalPlayer == null ? false : LocalPlayer.IsMasterClient; }
        }

        public bool IsConnected
        {
            // A client that is still connecting counts as not connected, so Disconnect returns
            // false during that phase and LeaveRoom falls back to Disconnected.
            get { return CurrentState != ClientState.Disconnected && CurrentState != ClientState.Disconnecting && CurrentState != ClientState.Connecting; }
        }

        public bool IsLocal
        {
            // Always false: this client runs over the network.
            get { return false; }
        }

        public Hashtable RoomProperties
        {
            get { return CurrentRoom == null ? null : CurrentRoom.CustomProperties; }
            set
            {
                // A null value, or a call made outside a room, is ignored without error.
                if (CurrentRoom == null || value == null)
                    return;

                CurrentRoom.SetCustomProperties(value);
            }
        }

        public ClientState CurrentState
        {
            get { return _currentState; }
            private set
            {
                // Setting the same state again raises nothing, so listeners see only real
                // transitions. The event carries the new state as an int under the key "state".
                if (_currentState != value)
                {
                    _currentState = value;

                    var e = new NetworkEvent {
                        EventType = NetworkEventType.System,
                        PlayerID = _clientId,
                        EventID = 0
                    };
                    e.Data.Add(SystemEventData.ClientState.State, (int)_currentState);
                    if (EventRaised != null)
                        EventRaised(e);
                }
            }
        }

        public bool Connect(INetworkConnectionData connectionData)
        {
            // Data of any other type is rejected with false, and the state and options stay
            // unchanged.
            var photonConnectionData = connectionData as PhotonConnectionData;
            if (photonConnectionData == null)
                return false;

            AppId = photonConnectionData.ApplicationId;

            _hostEventOptions = new RaiseEventOptions { Receivers = ReceiverGroup.MasterClient };
            _clientEventOptions = new RaiseEventOptions { Receivers = ReceiverGroup.All };
            
            CurrentState = ClientState.Connecting;
            // Returns whatever the region connect request returns; the move to Connected happens
            // later, when the lobby join is answered in OnOperationResponse.
            return ConnectToRegionMaster(photonConnectionData.ServerRegion);
        }

        public bool Disconnect()
        {
            if (!IsConnected)
                return false;

            // The state becomes Disconnected later, in Update or OnOperationResponse, once Photon
            // reports it.
            CurrentState = ClientState.Disconnecting;

            base.Disconnect();
            return true;
        }

        /// <summary>
        /// Creates the new room.
        /// </summary>
        /// <returns>
        /// <c>true</c>, if new room was created, <c>false</c> otherwise.
        /// </returns>
        /// <param name="name">Name.</param>
        public bool CreateRoom(string name, int maxPlayers)
        {
            // maxPlayers is narrowed to a byte, so values above 255 wrap (256 becomes 0).
            // JoinedGame is reached later through the Join event or the operation response.
            CurrentState = ClientState.JoiningGame;
            return OpCreateRoom(name, new RoomOptions { MaxPlayers = (byte)maxPlayers }, TypedLobby.Default);
        }

        public bool JoinRoom(string name)
        {
            CurrentState = ClientState.JoiningGame;

            var result = OpJoinRoom(name);
            if (!result)
            {
                // If we failed to join the game, immediately revert back to connected state.
                CurrentState = ClientState.LeavingGame;
                // Passing through LeavingGame gives listeners the same two transitions that
                // OnOperationResponse raises when a join attempt ends back in the lobby.
                CurrentState = ClientState.Connected;
            }

            return result;
        }

        public bool LeaveRoom()
        {
            // Outside a live connection the state is forced to Disconnected, which raises an event
            // if it was anything else.
            if (!IsConnected)
            {
                CurrentState = ClientState.Disconnected;
                return false;
            }

            CurrentState = ClientState.LeavingGame;
            return OpLeaveRoom();
        }

        public bool RaiseEvent(NetworkEvent eventData)
        {
            // Host events reach only the master client; Client and System events reach everyone,
            // the sender included. Before Connect both option objects are still null.
            var eventOptions = eventData.EventType == NetworkEventType.Host ? _hostEventOptions : _clientEventOptions;
            // Every game event shares Photon event code 0, sent reliably; OnEvent turns code 0
            // back into a NetworkEvent.
            var result = OpRaiseEvent((byte)0, eventData.Serialize(), true, eventOptions);

            return result;
        }

        public void Update()
        {
            Service();

            // Photon can drop the connection without an operation response, so each update
            // compares both states and reports Disconnected when only Photon's has changed.
            if (_currentState != ClientState.Disconnected && State == ExitGames.Client.Photon.LoadBalancing.ClientState.Disconnected)
            {
                // If Photon has nauturally timed us out.
                CurrentState = ClientState.Disconnected;
            }
        }

        public override void OnOperationResponse(OperationResponse operationResponse)
        {
            base.OnOperationResponse(operationResponse);

            // Both join failure codes are checked before the state switch, for any operation, and
            // end the handling here.
            if (operationResponse.ReturnCode == ErrorCode.GameDoesNotExist)
            {
                CurrentState = ClientState.JoinFailedNoGameExists;
                return;
            }

            if (operationResponse.ReturnCode == ErrorCode.GameFull)
            {
                CurrentState = ClientState.JoinFailedGameIsFull;
                return;
            }

            // Pairs Photon's state with the game state to choose the next game state. Pairings
            // that aren't listed leave the game state as it is.
            switch (State)
            {
                case ExitGames.Client.Photon.LoadBalancing.ClientState.JoinedLobby:
                    switch (_currentState)
                    {
                        case ClientState.Connecting:
                            // On the first lobby join the client GUID is published, unless a value
                            // is already there from the ID setter.
                            var props = LocalPlayer.CustomProperties;

                            // When we connect for the first time, add the client guid to the players custom properties.
                            if (!props.ContainsKey(CLIENT_ID_PROPERTY))
                            {
                                props.Add(CLIENT_ID_PROPERTY, _clientId.ToString());
                                LocalPlayer.SetCustomProperties(props);
                            }

                            CurrentState = ClientState.Connected;
                            break;

                        case ClientState.JoiningGame:
                            // Back in the lobby while joining means the join didn't complete, so
                            // the client reports leaving and then Connected, as JoinRoom does when
                            // the request fails.
                            CurrentState = ClientState.LeavingGame;
                            CurrentState = ClientState.Connected;
                            break;

                        case ClientState.LeavingGame:
                            CurrentState = ClientState.Connected;
                            break;
                    }
                    break;

                case ExitGames.Client.Photon.LoadBalancing.ClientState.Joined:
                    switch (_currentState)
                    {
                        case ClientState.JoiningGame:
                            CurrentState = ClientState.JoinedGame;
                            break;
                    }
                    break;

                case ExitGames.Client.Photon.LoadBalancing.ClientState.Leaving:
                    switch (_currentState)
                    {
                        case ClientState.JoinedGame:
                            CurrentState = ClientState.LeavingGame;
                            break;
                    }
                    break;

                case ExitGames.Client.Photon.LoadBalancing.ClientState.Disconnected:
                    // Photon may have just naturally disconnected us here.
                    CurrentState = ClientState.Disconnected;
                    break;

                case ExitGames.Client.Photon.LoadBalancing.ClientState.Left:
                    switch (operationResponse.OperationCode)
                    {
                        // Only a Leave operation answered in the Left state counts as a
                        // disconnect.
                        case OperationCode.Leave:
                            // Photon may have just naturally disconnected us here.
                            CurrentState = ClientState.Disconnected;
                            break;
                    }
                    break;
            }
        }

        public override void OnEvent(EventData photonEvent)
        {            
            base.OnEvent(photonEvent);

            switch (photonEvent.Code)
            {
                case 0:
                    // Code 0 carries a dictionary made by NetworkEvent.Serialize in RaiseEvent; it
                    // is rebuilt and passed on as received.
                    var eventData = ((Dictionary<byte, object>)photonEvent.Parameters)[(byte)ParameterCode.CustomEventContent] as IDictionary<string, object>;

                    var incomingEvent = new NetworkEvent();
                    incomingEvent.Deserialize(eventData);

                    if (EventRaised != null)
                        EventRaised(incomingEvent);

                    break;

                case (byte)EventCode.PropertiesChanged:
                    // Property changes without a Properties parameter are skipped; otherwise the
                    // table is sent out as a System event with EventID 1 under the key "rp".
                    if (((Dictionary<byte, object>)photonEvent.Parameters).ContainsKey((byte)ParameterCode.Properties))
                    {
                        var properties = ((Dictionary<byte, object>)photonEvent.Parameters)[(byte)ParameterCode.Properties] as Hashtable;

                        var data = new Dictionary<string, object>();
                        data.Add(SystemEventData.RoomProperties.Properties, properties);

                        var systemEvent = new NetworkEvent(data) {
                            PlayerID = _clientId,
                            EventType = NetworkEventType.System,
                            EventID = 1
                        };

                        if (EventRaised != null)
                            EventRaised(systemEvent);
                    }
                    break;

                case (byte)EventCode.Join:
                    {
                        // A new player joined.
                        var actorNr = (int)photonEvent[(byte)(ParameterCode.ActorNr)];

                        // The local player's own Join event resets the actor map and marks the
                        // game joined, so no mappings from a previous room survive.
                        var localPlayer = this.LocalPlayer.ID == actorNr;
                        if (localPlayer)
                        {
                            CurrentState = ClientState.JoinedGame;
                            _actorToPlayerIdMap.Clear();
                        }

                        // Because this call is called before actual room properties replicate, we cannot retrieve
                        // the custom player properties that have been set.
                        var actorList = (int[])photonEvent[(byte)ParameterCode.ActorList];

                        // Iterate over every actor currently in the room.
                        foreach (var actorId in actorList)
                        {
                            // Skip over the local player that has just joined (and was added by this call).
                            if (this.LocalPlayer.ID == actorId)
                                continue;

                            if (!CurrentRoom.Players.ContainsKey(actorId))
                                continue;

                            PhotonPlayer player;
                            if (!CurrentRoom.Players.TryGetValue(actorId, out player))
                                continue;

                            // The property may not exist for older clients (or clients who haven't registeed it).
                            var remoteProperties = player.CustomProperties;
                            // Actors that haven't published the id property are skipped and get no
                            // join notification.
                            if (!remoteProperties.ContainsKey(CLIENT_ID_PROPERTY))
                                continue;

                            // Throws if the property holds something other than a GUID string.
                            var remoteClientGuid = new Guid(remoteProperties[CLIENT_ID_PROPERTY] as string);

                            // Add this node to our actor ID map.
                            if (_actorToPlayerIdMap.ContainsKey(actorId))
                                continue;
                            // Each Join event lists every actor in the room, so already mapped
                            // actors are skipped above. Each remote player therefore raises
                            // JoinedGame only once per room.
                            _actorToPlayerIdMap.Add(actorId, remoteClientGuid);

                            // Notify any listeners that a remote player has joined.
                            var joinEvent = new NetworkEvent
                            {
                                EventType = NetworkEventType.System,
                                PlayerID = remoteClientGuid,
                                EventID = 0
                            };
                            joinEvent.Data.Add(SystemEventData.ClientState.State, (int)ClientState.JoinedGame);

                            if (!ReferenceEquals(EventRaised, null))
                                EventRaised(joinEvent);
                        }
                    }
                    break;

                case (byte)EventCode.Leave:
                    {
                        // Check to see what player left.
                        var actorNomber = (int)photonEvent[(byte)ParameterCode.ActorNr];

                        // The local player's leave is reported with this client's id as
                        // Disconnected, but CurrentState isn't changed here.
                        var localPlayer = this.LocalPlayer.ID == actorNomber;
                        if (localPlayer)
                        {
                            // Notify any listeners that the local player has left.
                            var leaveEvent = new NetworkEvent
                            {
                                EventType = NetworkEventType.System,
                                PlayerID = _clientId,
                                EventID = 0
                            };
                            leaveEvent.Data.Add(SystemEventData.ClientState.State, (int)ClientState.Disconnected);

                            if (!ReferenceEquals(EventRaised, null))
                                EventRaised(leaveEvent);
                        }
                        else
                        {
                            // Only remote players that were mapped on join get a leave event;
                            // unmapped actors leave silently.
                            if (_actorToPlayerIdMap.ContainsKey(actorNomber))
                            {
                                var clientId = _actorToPlayerIdMap[actorNomber];
                                _actorToPlayerIdMap.Remove(actorNomber);

                                // Notify any listeners that a remote player has left.
                                var leaveEvent = new NetworkEvent
                                {
                                    EventType = NetworkEventType.System,
                                    PlayerID = clientId,
                                    EventID = 0
                                };
                                leaveEvent.Data.Add(SystemEventData.ClientState.State, (int)ClientState.Disconnected);

                                if (!ReferenceEquals(EventRaised, null))
                                    EventRaised(leaveEvent);
                            }
                        }
                    }
                    break;
            }
        }

        /// <summary>
        /// Calls are compiled only when the FY_LOGNETEVENTS symbol is defined. The method writes
        /// one multi-line log with the event's type, id, player and each data pair.
        /// </summary>
        [Conditional("FY_LOGNETEVENTS")]
        private static void LogEvent(NetworkEvent e, bool incoming)
        {
            StringBuilder sb = new StringBuilder();
            
            sb.Append("[PhotonClient] ");

            if (incoming) sb.AppendLine("INCOMING EVENT ===================");
            else sb.AppendLine("OUTGOING EVENT ===================");
            
            sb.AppendFormat("Event Type: {0}, Event ID: {1}", e.EventType, e.EventID);
            sb.AppendLine();
            sb.AppendFormat("Player ID: {0}", e.PlayerID);
            sb.AppendLine();
            
            if (e.Data != null)
            {
                foreach (KeyValuePair<string, object> pair in e.Data)
                {
                    sb.AppendFormat("\t[{0}] = {1}", pair.Key, pair.Value);
                    sb.AppendLine();
                }
            }

            UnityEngine.Debug.Log(sb.ToString());
        }

        #endregion

        #region IClient explicit implementation

        /// <summary>
        /// Forwards the interface calls to the base Photon client.
        /// </summary>
        bool IClient.SendOutgoingCommands()
        {
            return base.SendOutgoingCommands();
        }

        void IClient.Service()
        {
            base.Service();
        }
        #endregion
    }
}
