// Stand-in for the Photon load-balancing client (ExitGames.Client.Photon.LoadBalancing): LoadBalancingClient, Player, Room and
// their options. It talks over TCP to the relay in Server/ (address: LoadBalancingClient.RelayAddress, env DALVATIA_RELAY).
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Net.Sockets;
using System.Threading;
using Newtonsoft.Json.Linq;

namespace ExitGames.Client.Photon.LoadBalancing
{
	public enum ClientState
	{
		Disconnected,
		ConnectingToMasterserver,
		JoinedLobby,
		Joining,
		Joined,
		Leaving,
		Left
	}

	public class RoomOptions
	{
		public byte MaxPlayers;
	}

	public class TypedLobby
	{
		public static readonly TypedLobby Default = new TypedLobby();
	}

	public class RaiseEventOptions
	{
		public ReceiverGroup Receivers;
	}

	public class Player
	{
		readonly LoadBalancingClient _client;

		internal Player(LoadBalancingClient client, int id)
		{
			_client = client;
			ID = id;
		}

		public int ID { get; internal set; }

		public Hashtable CustomProperties { get; } = new Hashtable();

		public bool IsMasterClient
		{
			get { return _client.CurrentRoom != null && _client.CurrentRoom.MasterClientId == ID; }
		}

		/// <summary>Kept locally; published to the room when the player is in one.</summary>
		public void SetCustomProperties(Hashtable properties)
		{
			Cache(properties);
			if (_client.CurrentRoom != null && _client.LocalPlayer == this)
				_client.OpSetProperties(ID, properties);
		}

		internal void Cache(Hashtable properties)
		{
			CustomProperties.MergeStringKeys(properties);
			CustomProperties.StripKeysWithNullValues();
		}
	}

	public class Room
	{
		readonly LoadBalancingClient _client;

		internal Room(LoadBalancingClient client, string name)
		{
			_client = client;
			Name = name;
		}

		public string Name { get; }

		public byte MaxPlayers { get; private set; }

		public Hashtable CustomProperties { get; } = new Hashtable();

		public Dictionary<int, Player> Players { get; } = new Dictionary<int, Player>();

		public int PlayerCount
		{
			get { return Players.Count; }
		}

		/// <summary>The relay makes the player with the lowest actor number the master client.</summary>
		public int MasterClientId
		{
			get { return Players.Count == 0 ? 0 : Players.Keys.Min(); }
		}

		public void SetCustomProperties(Hashtable properties)
		{
			Cache(properties);
			_client.OpSetProperties(0, properties);
		}

		internal void Cache(Hashtable properties)
		{
			if (properties[GamePropertyKey.MaxPlayers] is byte max)
				MaxPlayers = max;
			CustomProperties.MergeStringKeys(properties);
			CustomProperties.StripKeysWithNullValues();
		}
	}

	public class LoadBalancingClient
	{
		/// <summary>The relay's host:port, a setting: DALVATIA_RELAY, else 127.0.0.1:5055.</summary>
		public static string RelayAddress = Environment.GetEnvironmentVariable("DALVATIA_RELAY") ?? "127.0.0.1:5055";

		sealed class Link
		{
			public readonly TcpClient Tcp = new TcpClient { NoDelay = true };
			public volatile NetworkStream Stream;
		}

		Link _link;
		readonly ConcurrentQueue<KeyValuePair<Link, JObject>> _incoming = new ConcurrentQueue<KeyValuePair<Link, JObject>>();
		readonly Queue<JObject> _outgoing = new Queue<JObject>();

		public LoadBalancingClient(ConnectionProtocol protocol)
		{
			LocalPlayer = new Player(this, -1);
		}

		public string AppId { get; set; }

		public ClientState State { get; protected set; } = ClientState.Disconnected;

		public Player LocalPlayer { get; }

		public Room CurrentRoom { get; private set; }

		/// <summary>Connects to the relay, then reads it on a background thread; the outcome arrives through Service.</summary>
		public bool ConnectToRegionMaster(string region)
		{
			if (_link != null)
				return false;

			int colon = RelayAddress.LastIndexOf(':');
			string host = RelayAddress.Substring(0, colon);
			int port = int.Parse(RelayAddress.Substring(colon + 1));

			var link = _link = new Link();
			lock (_outgoing)
				_outgoing.Clear();
			State = ClientState.ConnectingToMasterserver;
			Send(OperationCode.Authenticate, new Dictionary<byte, object> { { ParameterCode.AppId, AppId }, { ParameterCode.Region, region } });
			// The relay is on this machine, so a refusal answers at once: the outcome is known by the next Service, however busy the machine.
			try
			{
				link.Tcp.Connect(host, port);
				link.Stream = link.Tcp.GetStream();
			}
			catch (Exception)
			{
				_incoming.Enqueue(new KeyValuePair<Link, JObject>(link, null));
				return true;
			}
			new Thread(() => Receive(link)) { IsBackground = true, Name = "Photon relay reader" }.Start();
			return true;
		}

		void Receive(Link link)
		{
			try
			{
				while (true)
					_incoming.Enqueue(new KeyValuePair<Link, JObject>(link, Wire.Read(link.Stream)));
			}
			catch (Exception)
			{
				// A null message tells Service that this link is gone (refused, closed or broken).
				_incoming.Enqueue(new KeyValuePair<Link, JObject>(link, null));
			}
		}

		public void Disconnect()
		{
			if (_link == null)
				return;
			SendOutgoingCommands();
			Drop();
		}

		void Drop()
		{
			_link.Tcp.Close();
			_link = null;
			lock (_outgoing)
				_outgoing.Clear();
			CurrentRoom = null;
			LocalPlayer.ID = -1;
			State = ClientState.Disconnected;
		}

		/// <summary>Dispatches what the relay sent, on the caller's thread, then sends what is queued.</summary>
		public void Service()
		{
			KeyValuePair<Link, JObject> item;
			while (_incoming.TryDequeue(out item))
			{
				if (item.Key != _link)
					continue;
				if (item.Value == null)
				{
					Drop();
					continue;
				}

				var parameters = Wire.Parameters(item.Value);
				if ((string)item.Value["k"] == "ev")
				{
					OnEvent(new EventData { Code = (byte)item.Value["c"], Parameters = parameters });
				}
				else
				{
					OnOperationResponse(new OperationResponse
					{
						OperationCode = (byte)item.Value["c"],
						ReturnCode = (short)item.Value["rc"],
						Parameters = parameters
					});
				}
			}
			SendOutgoingCommands();
		}

		/// <summary>Writes the queued operations once the connection is up; false when nothing is left to send. Safe from any
		/// thread: one sender at a time takes from the queue and writes each message whole.</summary>
		public bool SendOutgoingCommands()
		{
			lock (_outgoing)
			{
				var link = _link;
				if (link == null || link.Stream == null)
					return _outgoing.Count > 0;
				try
				{
					while (_outgoing.Count > 0)
						Wire.Write(link.Stream, _outgoing.Dequeue());
				}
				catch (Exception)
				{
					link.Tcp.Close();
				}
				return false;
			}
		}

		bool Send(byte operationCode, Dictionary<byte, object> parameters)
		{
			lock (_outgoing)
				_outgoing.Enqueue(Wire.Message("op", operationCode, parameters));
			return true;
		}

		public bool OpCreateRoom(string roomName, RoomOptions options, TypedLobby lobby)
		{
			if (State != ClientState.JoinedLobby)
				return false;
			State = ClientState.Joining;
			var gameProperties = new Hashtable { { GamePropertyKey.MaxPlayers, options == null ? (byte)0 : options.MaxPlayers } };
			return Send(OperationCode.CreateGame, new Dictionary<byte, object>
			{
				{ ParameterCode.RoomName, roomName },
				{ ParameterCode.GameProperties, gameProperties },
				{ ParameterCode.PlayerProperties, LocalPlayer.CustomProperties }
			});
		}

		public bool OpJoinRoom(string roomName)
		{
			if (State != ClientState.JoinedLobby)
				return false;
			State = ClientState.Joining;
			return Send(OperationCode.JoinGame, new Dictionary<byte, object>
			{
				{ ParameterCode.RoomName, roomName },
				{ ParameterCode.PlayerProperties, LocalPlayer.CustomProperties }
			});
		}

		public bool OpLeaveRoom()
		{
			if (State != ClientState.Joined)
				return false;
			State = ClientState.Leaving;
			return Send(OperationCode.Leave, new Dictionary<byte, object>());
		}

		public bool OpRaiseEvent(byte eventCode, object customEventContent, bool sendReliable, RaiseEventOptions options)
		{
			if (State != ClientState.Joined)
				return false;
			return Send(OperationCode.RaiseEvent, new Dictionary<byte, object>
			{
				{ ParameterCode.Code, eventCode },
				{ ParameterCode.Data, customEventContent },
				{ ParameterCode.ReceiverGroup, (byte)(options == null ? ReceiverGroup.Others : options.Receivers) }
			});
		}

		/// <summary>Actor 0 means the room's properties.</summary>
		internal bool OpSetProperties(int actorNr, Hashtable properties)
		{
			if (State != ClientState.Joined)
				return false;
			return Send(OperationCode.SetProperties, new Dictionary<byte, object>
			{
				{ ParameterCode.ActorNr, actorNr },
				{ ParameterCode.Properties, properties }
			});
		}

		public virtual void OnOperationResponse(OperationResponse response)
		{
			switch (response.OperationCode)
			{
				case OperationCode.Authenticate:
					if (response.ReturnCode == ErrorCode.Ok)
						State = ClientState.JoinedLobby;
					else
						Drop();
					break;

				case OperationCode.CreateGame:
				case OperationCode.JoinGame:
					if (response.ReturnCode != ErrorCode.Ok)
					{
						State = ClientState.JoinedLobby;
						break;
					}
					var room = new Room(this, (string)response[ParameterCode.RoomName]);
					room.Cache((Hashtable)response[ParameterCode.GameProperties]);
					LocalPlayer.ID = (int)response[ParameterCode.ActorNr];
					foreach (var pair in (Hashtable)response[ParameterCode.PlayerProperties])
						room.Players[(int)pair.Key] = (int)pair.Key == LocalPlayer.ID ? LocalPlayer : NewPlayer((int)pair.Key, (Hashtable)pair.Value);
					CurrentRoom = room;
					State = ClientState.Joined;
					break;

				case OperationCode.Leave:
					CurrentRoom = null;
					LocalPlayer.ID = -1;
					State = ClientState.JoinedLobby;
					break;
			}
		}

		public virtual void OnEvent(EventData photonEvent)
		{
			if (CurrentRoom == null)
				return;
			switch (photonEvent.Code)
			{
				case EventCode.Join:
					int joined = (int)photonEvent[ParameterCode.ActorNr];
					if (joined != LocalPlayer.ID)
						CurrentRoom.Players[joined] = NewPlayer(joined, photonEvent[ParameterCode.PlayerProperties] as Hashtable);
					break;

				case EventCode.Leave:
					CurrentRoom.Players.Remove((int)photonEvent[ParameterCode.ActorNr]);
					break;

				case EventCode.PropertiesChanged:
					int target = (int)photonEvent[ParameterCode.TargetActorNr];
					var properties = (Hashtable)photonEvent[ParameterCode.Properties];
					Player player;
					if (target == 0)
						CurrentRoom.Cache(properties);
					else if (CurrentRoom.Players.TryGetValue(target, out player))
						player.Cache(properties);
					break;
			}
		}

		Player NewPlayer(int actorNr, Hashtable properties)
		{
			var player = new Player(this, actorNr);
			player.Cache(properties);
			return player;
		}
	}
}
