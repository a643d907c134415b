using UnityEngine;
using System;
using System.Diagnostics;
using System.Text;
using System.Collections.Generic;

using Teldelix.Combustion.Collections;
using Teldelix.Combustion.Utilities;
using static Teldelix.Dalvatia.Defines.GameEvents;

namespace Teldelix.Dalvatia.Networking
{		
	/// <summary>
	/// Holds at most one IClient at a time and routes the events it raises to observers keyed by
	/// NetworkEventType.
	/// </summary>
	public sealed class NetworkManager : Teldelix.Combustion.BaseManager
	{
		public string RoomName { get; set; }

		const int ROOM_NAME_LENGTH = 4;
		const int MAX_PLAYERS = 4;

		IClient _client = null;
		/// <summary>
		/// One observer per event type, created on first Subscribe and kept until UnsubscribeAll()
		/// removes them all.
		/// </summary>
		IDictionary<NetworkEventType, EventObserverArg1<NetworkEvent>> _eventListeners = 
			new Dictionary<NetworkEventType, EventObserverArg1<NetworkEvent>>(new GenericEqualityComparer<NetworkEventType>());

		public NetworkManager() {}

		public IClient Client
		{
			// The old client is disconnected and detached before the new one is attached, so a
			// replaced client's events never reach listeners. Assigning null leaves no client.
			set
			{
				if (_client == value)
				{
					// Same client, nothing to do.
					return;
				}

				if (_client != null)
				{
					// Make sure the old client is disconnected.
					_client.Disconnect();
					// Make sure the old client no long responds to network events.
					_client.EventRaised -= this.OnEventRaised;
				}

				// Set the new client.
				_client = value;
				if (_client != null)
				{
					// Register for client network events.
					_client.EventRaised += this.OnEventRaised;
				}
			}
		}

		public ExitGames.Client.Photon.Hashtable RoomProperties
		{ 
			// Null when there is no client; a set with no client is dropped.
			get { return (_client == null) ? null : _client.RoomProperties; }
			set 
			{ 
				if (_client == null) return;
				_client.RoomProperties = value;
			}
		}

		public bool IsHost { get { return (_client != null && _client.IsHost); } }

		public bool IsConnected { get { return (_client != null && _client.IsConnected); } }

		public bool IsLocal { get { return (_client != null && _client.IsLocal); } }

		public Guid ClientId
		{
			// Guid.Empty stands for "no client"; a set with no client is dropped.
			get { return (_client != null) ? _client.ID : Guid.Empty; }
			set { if (_client != null) _client.ID = value; }
		}

		public ClientState CurrentState
		{
			// Reports Disconnected when no client is set.
			get { return (_client != null) ? _client.CurrentState : ClientState.Disconnected; }
		}

		protected override void OnDispose ()
		{
			// Assumes a client has been set.
			if (_client.IsConnected)
			{
				_client.EventRaised -= this.OnEventRaised;
				_client.Disconnect();
			}
		}

		protected override void OnUpdate (ref float deltaTime)
		{
			// Requires a client; pumps it on each manager update.
			_client.Update();
		}

		private void OnEventRaised(NetworkEvent eventData)
		{
			EventObserverArg1<NetworkEvent> observer = null;
			// Events of a type nobody subscribed to are dropped.
			if (_eventListeners.TryGetValue(eventData.EventType, out observer))
			{
				observer.Call(eventData);
			}
		}

		public void SwitchClientType(NetworkFactory.ConnectionType connectionType)
		{
			// ID and room properties carry over to the new client, so the player keeps the same
			// identity when switching between local and online. With no previous client they start
			// as Guid.Empty and null.
			Guid clientId = Guid.Empty;
			ExitGames.Client.Photon.Hashtable roomProps = null;

			if (_client != null)
			{
				clientId = _client.ID;
				roomProps = _client.RoomProperties;

				// Disconnect from any network.
				_client.EventRaised -= this.OnEventRaised;
				_client.Disconnect();
			}

			_client = NetworkFactory.CreateNetworkClient(connectionType);
			_client.ID = clientId;
			_client.RoomProperties = roomProps;

			_client.EventRaised += this.OnEventRaised;
		}

		/// <summary>
		/// Subscribes to events of a specified type.
		/// </summary>
		/// <returns><c>true</c>, if subscription was successful, <c>false</c> otherwise.</returns>
		/// <param name="eventType">The event type to listen for.</param>
		/// <param name="listener">A listener that will handle the event.</param>
		public bool Subscribe(NetworkEventType eventType, EventObserverArg1<NetworkEvent>.Handler listener)
		{
			EventObserverArg1<NetworkEvent> observer = null;
			// Observers are created lazily, so subscribing to a type never fails for lack of an
			// entry.
			if (!_eventListeners.TryGetValue(eventType, out observer))
			{
				// This is a new event type, we need to create an observer.
				observer = new EventObserverArg1<NetworkEvent>();
				_eventListeners.Add(eventType, observer);
			}

			// Return whether we successfully subscribed to the event
			return observer.Subscribe(listener);
		}

		/// <summary>
		/// Unsubscribe a listener from an event.
		/// </summary>
		/// <returns><c>true</c>, if the event was found and the listener unsubscribed successfully, <c>false</c> otherwise.</returns>
		/// <param name="eventType">The event type the listener subscribed to.</param>
		/// <param name="listener">The listener to unsubscribe.</param>
		public bool Unsubscribe(NetworkEventType eventType, EventObserverArg1<NetworkEvent>.Handler listener)
		{
			EventObserverArg1<NetworkEvent> observer = null;
			if (!_eventListeners.TryGetValue(eventType, out observer))
			{
				// This is a new event type, we need to create an observer.
				observer = new EventObserverArg1<NetworkEvent>();
				_eventListeners.Add(eventType, observer);
			}

			// Finally, we unsubscribe the listener reference from the observer for this type of event.
			return observer.Unsubscribe(listener);
		}

		/// <summary>
		/// Unsubscribes all listeners from events of a specified type.
		/// </summary>
		/// <param name="eventType">The type of event to unsubscribe all listeners from.</param>
		public void UnsubscribeAll(NetworkEventType eventType)
		{
			EventObserverArg1<NetworkEvent> observer = null;
			if (_eventListeners.TryGetValue(eventType, out observer))
			{
				// Keeps the observer registered; only its listeners go.
				observer.Clear();
			}
		}

		/// <summary>
		/// Unsubscribes all listeners from all events. This is good to call in testing code.
		/// </summary>
		public void UnsubscribeAll()
		{
			foreach (EventObserverArg1<NetworkEvent> observer in _eventListeners.Values)
			{
				// Each observer is disposed before the map is cleared; later Subscribe calls
				// create fresh ones.
				observer.Dispose();
			}
			_eventListeners.Clear();
		}

		public bool IsThisMe(Guid playerId) {
			return _client.ID.Equals(playerId);
		}

		public void Connect(INetworkConnectionData connectionData)
		{
			bool result = _client.Connect(connectionData);
		}

		public bool Disconnect()
		{
			bool result = _client.Disconnect();
			
			return result;
		}

		public bool RaiseEvent(NetworkEvent theEvent)
		{
			bool result = _client.RaiseEvent(theEvent);
			return result;
		}

		public bool RaiseEvent(NetworkEventType eventType, int eventID, IDictionary<string, object> eventData = null)
		{
			return RaiseEvent(eventType, eventID, eventData, Guid.Empty);
		}

		public bool RaiseEvent(NetworkEventType eventType, int eventID, Guid playerId)
		{
			return RaiseEvent(eventType, eventID, null, playerId);
		}
		
		public bool RaiseEvent(NetworkEventType type, int eventID, IDictionary<string, object> eventData, Guid playerId)
		{
			// Guid.Empty means "send as this client"; the overloads without a player ID rely on
			// this.
			Guid id = playerId.Equals(Guid.Empty) ? _client.ID : playerId;
			NetworkEvent networkEvent = new NetworkEvent(eventData) { EventType = type, PlayerID = id, EventID = eventID };
			return RaiseEvent(networkEvent);
		}

		/// <summary>
		/// Calls to this method are compiled out unless FY_LOGNETEVENTS is defined.
		/// </summary>
		[Conditional("FY_LOGNETEVENTS")]
		static void LogNetworkEvent(NetworkEvent e)
		{
			StringBuilder sb = new StringBuilder();
			sb.AppendLine("===> RaiseEvent()");
			sb.AppendLine("EventType: " + e.EventType);
			sb.AppendLine("Player Id: " + e.PlayerID);
			sb.Append("Event Id: ");
			switch (e.EventType)
			{
			case NetworkEventType.Host:
				// EventID is narrowed to a byte before the enum cast, so only its low 8 bits pick
				// the name; for example, 258 prints as the value for 2.
				sb.AppendLine(((Host)(byte)e.EventID).ToString());
				break;
			case NetworkEventType.Game:
				sb.AppendLine(((Game)(byte)e.EventID).ToString());
				break;
			case NetworkEventType.System:
				sb.AppendLine(((SystemEvent)(byte)e.EventID).ToString());
				break;
			case NetworkEventType.Lobby:
				sb.AppendLine(((Lobby)(byte)e.EventID).ToString());
				break;
			}
			
			if (e.Data != null)
			{
				foreach (string k in e.Data.Keys)
				{
					sb.AppendLine("\t[" + k + "]");
				}
			}
			
			UnityEngine.Debug.Log(sb.ToString());
		}

		public bool CreateRoom()
		{
			// RoomName is set before the create call, so it holds the code even if creation fails.
			this.RoomName = GameUtils.RandomString(ROOM_NAME_LENGTH);
			bool result = _client.CreateRoom(this.RoomName, MAX_PLAYERS);
			
			return result;
		}
		
		public bool JoinRoom(string name)
		{
			// Normalised to upper case so a code typed in lower case matches one built from
			// upper-case characters. RoomName is stored whether or not the join succeeds.
			name = name.ToUpperInvariant();
			bool result = _client.JoinRoom(name);
			this.RoomName = name;
			return result;
		}
		
		public bool LeaveRoom()
		{
			bool result = _client.LeaveRoom();
			// Cleared whatever the result of leaving.
			this.RoomName = null;
			return result;
		}

		public bool SendOutgoingCommands()
		{
			return _client.SendOutgoingCommands();
		}

		public void Service() 
		{
			_client.Service();
		}
	}
}
