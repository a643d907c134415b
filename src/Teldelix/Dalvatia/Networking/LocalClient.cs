namespace Teldelix.Dalvatia.Networking
{
    using System;
    using Teldelix.Combustion.Utilities;

    /// <summary>
    /// The local client.
    /// </summary>
    public sealed class LocalClient : IClient
    {
        /// <summary>
        /// The client id.
        /// </summary>
        private Guid _id = Guid.NewGuid();
        
        /// <summary>
        /// Initializes a new instance of the <see cref="LocalClient"/> class.
        /// </summary>
        public LocalClient()
        {
            // A new client starts disconnected, with a fresh random id.
            this.CurrentState = ClientState.Disconnected;
        }

        /// <summary>
        /// Occurs when event raised.
        /// </summary>
        public event Action<NetworkEvent> EventRaised;

        /// <summary>
        /// Gets or sets id.
        /// </summary>
        public Guid ID
        {
            get
            {
                return this._id;
            }

            set
            {
                this._id = value;
            }
        }

        /// <summary>
        /// Gets a value indicating whether is host.
        /// </summary>
        public bool IsHost
        {
            get
            {
                return true;
            }
        }

        /// <summary>
        /// Gets a value indicating whether is connected.
        /// </summary>
        public bool IsConnected
        {
            get
            {
                // Any state other than these three counts as connected, including JoinedGame and
                // LeavingGame.
                return this.CurrentState != ClientState.Disconnected && this.CurrentState != ClientState.Disconnecting
                       && this.CurrentState != ClientState.Connecting;
            }
        }

        /// <summary>
        /// Gets a value indicating whether is local.
        /// </summary>
        public bool IsLocal
        {
            get
            {
                return true;
            }
        }

        /// <summary>
        /// Gets or sets current state.
        /// </summary>
        public ClientState CurrentState { get; set; }

        /// <summary>
        /// Gets or sets room properties.
        /// </summary>
        public ExitGames.Client.Photon.Hashtable RoomProperties { get; set; }

        /// <summary>
        /// The connect.
        /// </summary>
        /// <param name="connectionData">
        /// The connection data.
        /// </param>
        /// <returns>
        /// The connect.
        /// </returns>
        public bool Connect(INetworkConnectionData connectionData)
        {
            // Stepping through Connecting and then Connected raises one system event per state, so
            // listeners see the same sequence a networked client would produce.
            this.ApplyState(ClientState.Connecting);
            this.ApplyState(ClientState.Connected);
            return true;
        }

        /// <summary>
        /// The disconnect.
        /// </summary>
        /// <returns>
        /// The disconnect.
        /// </returns>
        public bool Disconnect()
        {
            // Unlike the other transitions, disconnecting sets the state directly and raises no
            // events.
            this.CurrentState = ClientState.Disconnecting;
            this.CurrentState = ClientState.Disconnected;
            return true;
        }

        /// <summary>
        /// The update.
        /// </summary>
        public void Update()
        {
            // Do nothing
        }

        /// <summary>
        /// The create room.
        /// </summary>
        /// <param name="name">
        /// The name.
        /// </param>
        /// <param name="maxPlayers">
        /// The max players.
        /// </param>
        /// <returns>
        /// The create room.
        /// </returns>
        public bool CreateRoom(string name, int maxPlayers)
        {
            // The name and player limit are ignored; the room is always joined immediately.
            this.ApplyState(ClientState.JoiningGame);
            this.ApplyState(ClientState.JoinedGame);
            return true;
        }

        /// <summary>
        /// The join room.
        /// </summary>
        /// <param name="name">
        /// The name.
        /// </param>
        /// <returns>
        /// The join room.
        /// </returns>
        public bool JoinRoom(string name)
        {
            this.ApplyState(ClientState.JoiningGame);
            this.ApplyState(ClientState.JoinedGame);
            return true;
        }

        /// <summary>
        /// The leave room.
        /// </summary>
        /// <returns>
        /// The leave room.
        /// </returns>
        public bool LeaveRoom()
        {
            // Leaving a room returns the client to Connected, not Disconnected.
            this.ApplyState(ClientState.LeavingGame);
            this.ApplyState(ClientState.Connected);
            return true;
        }

        /// <summary>
        /// The raise event.
        /// </summary>
        /// <param name="eventData">
        /// The event data.
        /// </param>
        /// <returns>
        /// The raise event.
        /// </returns>
        public bool RaiseEvent(NetworkEvent eventData)
        {
            // Delivery is delayed by 0.1 seconds, so EventRaised always fires after this method
            // has returned and never re-entrantly from the caller.
            SingletonMonoBehaviour<CoroutineUtils>.Instance.WaitAndCallMethod<NetworkEvent>(this.OnDelayedEventRaised, eventData, .1f);
            return true;
        }

        private void OnDelayedEventRaised(NetworkEvent eventData)
        {
            if (this.EventRaised != null)
            {
                this.EventRaised(eventData);
            }
        }

        /// <summary>
        /// The apply state.
        /// </summary>
        /// <param name="state">
        /// The state.
        /// </param>
        private void ApplyState(ClientState state)
        {
            // The state changes immediately, while its notification event arrives 0.1 seconds
            // later.
            this.CurrentState = state;

            NetworkEvent data = new NetworkEvent
            {
                EventType = NetworkEventType.System,
                PlayerID = this._id,
                EventID = 0
            };

            data.Data.Add(SystemEventData.ClientState.State, (int)state);
            
            this.RaiseEvent(data);
        }

        public bool SendOutgoingCommands()
        {
            // Nothing is ever queued, so there is never anything to send.
            return false;
        }

        public void Service()
        {
            
        }
    }
}
