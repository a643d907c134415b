using System;
using System.Collections.Generic;
using Teldelix.Dalvatia.Defines;
using Teldelix.Dalvatia.Managers;
using Teldelix.Dalvatia.Models;
using Teldelix.Dalvatia.Networking;
using RejoinResult = Teldelix.Dalvatia.Defines.GameEventData.RejoinGame.RejoinResult;



namespace Teldelix.Dalvatia.Clients
{
	/// <summary>
	/// Client responsible for rejoining a game in session.
	/// </summary>
	internal sealed class RejoinClient : IDisposable
	{
		private NetworkManager _networkManager;
		private Guid _clientId;
		private string _roomName;
		/// <summary>
		/// Each request flag is set once so a repeated Connected or JoinedGame state change does
		/// not send the same request twice; both are cleared again when the host rejects the
		/// rejoin.
		/// </summary>
		private bool _sentRejoinRequest;
		private bool _sentJoinRoomRequest;

		private INetworkConnectionData _connectionData;

		/// <summary>
		/// Result of the Rejoin attempt.
		/// </summary>
		public event Action<RejoinResult> ResultReceived;

		/// <summary>
		/// Subscribes at construction, so Dispose must be called to unhook these handlers from the
		/// network manager.
		/// </summary>
		public RejoinClient( NetworkManager networkManagerManager)
		{
			_networkManager = networkManagerManager;
			_networkManager.Subscribe( NetworkEventType.Game, OnGameEvent);
			_networkManager.Subscribe( NetworkEventType.System, OnSystemEvent );
		}


		/// <summary>
		/// Cleans up data.
		/// </summary>
		public void Dispose()
		{
			// Clearing listeners first means no result can reach a caller after disposal, even if
			// an event is already in flight.
			ResultReceived = null;

			if (_networkManager != null)
			{
				_networkManager.Unsubscribe(NetworkEventType.Game,  OnGameEvent);
				_networkManager.Unsubscribe(NetworkEventType.System,  OnSystemEvent );
				_networkManager = null;
			}
		
		}

		/// <summary>
		/// Attempts to connect to the specified room as the player
		/// with the specified client id.
		/// </summary>
		/// <param name="roomName">Room name to join.</param>
		/// <param name="clientId">Client Id to use when rejoining game</param>
		/// <param name="connectionData">player being used to join</param>
		public void AttemptConnection( INetworkConnectionData connectionData, Guid clientId, string roomName )
		{
			// Each invalid argument reports a result and returns before any state is stored, so no
			// connection is ever opened with bad input.
			if (connectionData == null)
			{
				if (ResultReceived != null)
				{
					ResultReceived.Invoke(RejoinResult.Unknown);
				}

				return;
			}

			Guid emptyId = Guid.Empty;
			if (emptyId.Equals(clientId))
			{
				if (ResultReceived != null)
				{
					ResultReceived.Invoke(RejoinResult.InvalidClientId);
				}

				return;
			}

			// A room name shorter than the fixed room-name length is rejected the same way as a
			// null or empty one.
			if (string.IsNullOrEmpty(roomName) || roomName.Length < GameDefines.Game.ROOM_NAME_LENGTH)
			{
				if (ResultReceived != null)
				{
					ResultReceived.Invoke(RejoinResult.Unknown);
				}

				return;
			}

			_connectionData = connectionData;
			_clientId = clientId;
			_roomName = roomName;

			// When not yet connected, joining the room is deferred until the Connected state
			// arrives in OnSystemEvent.
			if (!_networkManager.IsConnected)
			{
				_networkManager.Connect(_connectionData);
			}
			else
			{
				_networkManager.JoinRoom(_roomName);
			}
		}

		#region Event Handlers
		private void OnSystemEvent(NetworkEvent e)
		{
			switch ((SystemEvent)e.EventID)
			{
				case SystemEvent.ClientStateChanged:
				{
					IDictionary<string, object> data = e.Data;
					// The state arrives boxed, so it is unboxed to int before the enum cast; any
					// other boxed type would throw here.
					ClientState state = (ClientState)(int)data[ SystemEventData.ClientState.State ];

					switch (state)
					{
						case ClientState.Disconnected:
						{
							if (ResultReceived != null)
							{
								ResultReceived.Invoke(RejoinResult.Unknown);
							}
						}
							break;
						case ClientState.JoinFailedNoGameExists:
						case ClientState.Connected:
						{
							if (_sentJoinRoomRequest)
							{
								//We sent a request to join the room once already.
								//If we got this event again it's likely because the host room
								//could not be found. This should not happen as room names
								//are alphanumerical strings. To be safe, send a post event to notify the
								//UI to show something went wrong and return to the main menu.
								if (ResultReceived != null)
								{
									ResultReceived.Invoke(RejoinResult.Unknown);
								}
							}
							else
							{
								_sentJoinRoomRequest = true;
								_networkManager.JoinRoom( _roomName);
							}

						}
							break;
						case ClientState.JoiningGame:
						{
							//nothing to do here
						}
							break;
						case ClientState.JoinedGame:
						{
							if (_sentRejoinRequest)
							{
								//Request sent, just waiting on the result
							}
							else
							{
								//Joined room - verify client id with host to rejoin session
								_sentRejoinRequest = true;
								// The client id goes to the host only once per room join; the
								// result comes back as PLAYER_REJOIN in OnGameEvent.
								_networkManager.RaiseEvent( NetworkEventType.Host, (int)GameEvents.Host.REJOIN_REQUESTED, _clientId );
							}
						}
							break;
					}
				}
					break;
			}

		}

		private void OnGameEvent(NetworkEvent e)
		{
			GameData gameData = new GameData(e.Data);

			switch ((GameEvents.Game)e.EventID)
			{
				case GameEvents.Game.PLAYER_REJOIN:
				{
					//the rejoin attempt has completed, the data for this event
					//will contain information for the result of the rejoin
					RejoinResult rejoinResult = gameData.GetData<RejoinResult>("REJOIN_RESULT");

					switch (rejoinResult)
					{
						case RejoinResult.InvalidClientId:
						case RejoinResult.GameIsOver:
						case RejoinResult.Unknown:
						case RejoinResult.PlayerAlreadyRejoined:
						{
							//Rejoin attempt failed, determine reason why
							//and disconnect.
							_sentRejoinRequest = false;
							_sentJoinRoomRequest = false;
							// Disconnecting here raises a Disconnected state, which reports
							// Unknown to listeners in addition to the specific reason reported
							// below.
							_networkManager.Disconnect();
						}
							break;
						case RejoinResult.Successful:
						{
							// After success no further game events are handled by this client, so
							// later PLAYER_REJOIN events are ignored.
							_networkManager.Unsubscribe( NetworkEventType.Game, OnGameEvent);

							//get players dictionary from the event data and de-serialize it
							IDictionary<string, object> players = gameData.GetData<IDictionary<string, object>>("PLAYERS");
							Game.inst.playerManager.Deserialize(players, true);
							Game.inst.playerId = _networkManager.ClientId;
						}
							break;
					}

					if (ResultReceived != null)
					{
						ResultReceived.Invoke(rejoinResult);
					}
				}
					break;
			}

		}

		#endregion
	}
}
