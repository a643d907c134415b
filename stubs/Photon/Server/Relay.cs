// Stand-in for the Photon cloud (Photon load-balancing servers): a relay on 127.0.0.1 for the Photon client stand-in in ../.
// Rooms by name with a player limit, join and leave notices, events to others / all / the master client (the lowest actor
// number), room and player properties. Wire format: see ../Wire.cs; values stay encoded, the relay reads only what it needs.
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Text.Json.Nodes;

namespace PhotonRelay
{
	public sealed class Relay
	{
		const int Ok = 0, GameIdAlreadyExists = 32766, GameFull = 32765, GameDoesNotExist = 32758;
		const byte OpAuthenticate = 230, OpCreateGame = 227, OpJoinGame = 226, OpLeave = 254, OpRaiseEvent = 253, OpSetProperties = 252;
		const byte EvJoin = 255, EvLeave = 254, EvPropertiesChanged = 253;
		const string RoomName = "255", ActorNr = "254", TargetActorNr = "253", ActorList = "252", Properties = "251",
			PlayerProperties = "249", GameProperties = "248", ReceiverGroup = "246", Data = "245", Code = "244";

		sealed class Peer
		{
			public NetworkStream Stream;
			public Room Room;
			public int Nr;
			public Dictionary<string, JsonNode[]> Props = new Dictionary<string, JsonNode[]>();
		}

		sealed class Room
		{
			public string Name;
			public int MaxPlayers, LastNr;
			public List<Peer> Actors = new List<Peer>();
			public Dictionary<string, JsonNode[]> Props = new Dictionary<string, JsonNode[]>();
			public Peer Master => Actors.OrderBy(a => a.Nr).FirstOrDefault();
		}

		readonly TcpListener _listener;
		readonly Dictionary<string, Room> _rooms = new Dictionary<string, Room>();
		readonly List<TcpClient> _clients = new List<TcpClient>();
		readonly object _gate = new object();

		public bool Log = true;

		public int Port => ((IPEndPoint)_listener.LocalEndpoint).Port;

		Relay(int port)
		{
			_listener = new TcpListener(IPAddress.Loopback, port);
		}

		/// <summary>Starts listening on 127.0.0.1:port (0 picks a free port) and serves clients on background threads.</summary>
		public static Relay Start(int port)
		{
			var relay = new Relay(port);
			relay._listener.Start();
			new Thread(relay.Accept) { IsBackground = true }.Start();
			return relay;
		}

		/// <summary>Stops listening and drops every client, as if the cloud went away.</summary>
		public void Stop()
		{
			_listener.Stop();
			lock (_gate)
				_clients.ForEach(c => c.Close());
		}

		public static void Main(string[] args)
		{
			string address = args.Length > 0 ? args[0] : Environment.GetEnvironmentVariable("DALVATIA_RELAY") ?? "127.0.0.1:5055";
			var relay = Start(int.Parse(address.Substring(address.LastIndexOf(':') + 1)));
			Console.WriteLine("Photon relay listening on 127.0.0.1:" + relay.Port);
			Thread.Sleep(Timeout.Infinite);
		}

		void Accept()
		{
			try
			{
				while (true)
				{
					var tcp = _listener.AcceptTcpClient();
					tcp.NoDelay = true;
					lock (_gate)
						_clients.Add(tcp);
					new Thread(() => Serve(tcp)) { IsBackground = true }.Start();
				}
			}
			catch (Exception e) when (e is SocketException || e is ObjectDisposedException)
			{
				// Stopped (a wait that is under way when the listener stops can end either way).
			}
		}

		void Serve(TcpClient tcp)
		{
			var peer = new Peer { Stream = tcp.GetStream() };
			try
			{
				while (true)
				{
					var msg = Read(peer.Stream);
					lock (_gate)
						Handle(peer, (byte)msg["c"], msg["p"].AsObject());
				}
			}
			catch (Exception e)
			{
				// The client closed or lost its connection, or sent what the relay cannot read.
				if (!(e is IOException || e is ObjectDisposedException))
					Print("dropped a client: {0}", e.Message);
			}
			finally
			{
				lock (_gate)
				{
					Leave(peer);
					_clients.Remove(tcp);
				}
				tcp.Close();
			}
		}

		void Handle(Peer peer, byte op, JsonObject p)
		{
			switch (op)
			{
				case OpAuthenticate:
					Respond(peer, op, Ok, null);
					break;

				case OpCreateGame:
				case OpJoinGame:
					string name = (string)p[RoomName]["v"];
					Room room;
					if (op == OpCreateGame)
					{
						if (_rooms.ContainsKey(name))
						{
							Respond(peer, op, GameIdAlreadyExists, null);
							return;
						}
						room = _rooms[name] = new Room { Name = name };
						Merge(room.Props, p[GameProperties]);
						room.Props.TryGetValue(Key("y", 255), out var max);
						room.MaxPlayers = max == null ? 0 : (int)max[1]["v"];
					}
					else if (!_rooms.TryGetValue(name, out room))
					{
						Respond(peer, op, GameDoesNotExist, null);
						return;
					}
					else if (room.MaxPlayers > 0 && room.Actors.Count >= room.MaxPlayers)
					{
						Respond(peer, op, GameFull, null);
						return;
					}
					Leave(peer);
					peer.Room = room;
					peer.Nr = ++room.LastNr;
					peer.Props.Clear();
					Merge(peer.Props, p[PlayerProperties]);
					room.Actors.Add(peer);
					Print("{0} actor {1} in room {2} ({3} players)", op == OpCreateGame ? "created by" : "joined:", peer.Nr, name, room.Actors.Count);

					var players = new JsonArray(room.Actors.Select(a => (JsonNode)new JsonArray(V("i", a.Nr), Table(a.Props))).ToArray());
					Respond(peer, op, Ok, new JsonObject
					{
						[RoomName] = V("s", name),
						[ActorNr] = V("i", peer.Nr),
						[GameProperties] = Table(room.Props),
						[PlayerProperties] = V("H", players)
					});
					Send(room.Actors, EvJoin, new JsonObject
					{
						[ActorNr] = V("i", peer.Nr),
						[ActorList] = Actors(room),
						[PlayerProperties] = Table(peer.Props)
					});
					break;

				case OpLeave:
					Leave(peer);
					Respond(peer, op, Ok, null);
					break;

				case OpRaiseEvent:
					if (peer.Room == null)
						return;
					var receivers = (int)p[ReceiverGroup]["v"] switch
					{
						1 => peer.Room.Actors,
						2 => new List<Peer> { peer.Room.Master },
						_ => peer.Room.Actors.Where(a => a != peer)
					};
					Send(receivers, (byte)(int)p[Code]["v"], new JsonObject { [Data] = p[Data].DeepClone(), [ActorNr] = V("i", peer.Nr) });
					break;

				case OpSetProperties:
					if (peer.Room == null)
						return;
					int target = (int)p[ActorNr]["v"];
					var owner = target == 0 ? null : peer.Room.Actors.FirstOrDefault(a => a.Nr == target);
					if (target != 0 && owner == null)
						return;
					Merge(owner == null ? peer.Room.Props : owner.Props, p[Properties]);
					Send(peer.Room.Actors.Where(a => a != peer), EvPropertiesChanged, new JsonObject
					{
						[TargetActorNr] = V("i", target),
						[Properties] = p[Properties].DeepClone(),
						[ActorNr] = V("i", peer.Nr)
					});
					break;
			}
		}

		void Leave(Peer peer)
		{
			var room = peer.Room;
			if (room == null)
				return;
			room.Actors.Remove(peer);
			peer.Room = null;
			Print("actor {0} left room {1} ({2} players)", peer.Nr, room.Name, room.Actors.Count);
			if (room.Actors.Count == 0)
				_rooms.Remove(room.Name);
			else
				Send(room.Actors, EvLeave, new JsonObject { [ActorNr] = V("i", peer.Nr), [ActorList] = Actors(room) });
		}

		void Print(string format, params object[] args)
		{
			if (Log)
				Console.WriteLine("[relay] " + string.Format(format, args));
		}

		static JsonObject V(string type, JsonNode value) => new JsonObject { ["t"] = type, ["v"] = value };

		static string Key(string type, int value) => V(type, value).ToJsonString();

		static JsonNode Actors(Room room) => V("ai", new JsonArray(room.Actors.Select(a => (JsonNode)a.Nr).ToArray()));

		/// <summary>Merges an encoded Hashtable ({"t":"H","v":[[key,value],...]}) into a table; a null value removes its key.</summary>
		static void Merge(Dictionary<string, JsonNode[]> table, JsonNode hashtable)
		{
			if (hashtable == null || (string)hashtable["t"] != "H")
				return;
			foreach (var pair in hashtable["v"].AsArray())
			{
				string key = pair[0].ToJsonString();
				if ((string)pair[1]["t"] == "n")
					table.Remove(key);
				else
					table[key] = new[] { pair[0].DeepClone(), pair[1].DeepClone() };
			}
		}

		static JsonNode Table(Dictionary<string, JsonNode[]> table) =>
			V("H", new JsonArray(table.Values.Select(kv => (JsonNode)new JsonArray(kv[0].DeepClone(), kv[1].DeepClone())).ToArray()));

		static void Respond(Peer peer, byte op, int returnCode, JsonObject parameters) =>
			Write(peer, Frame(new JsonObject { ["k"] = "re", ["c"] = op, ["rc"] = returnCode, ["p"] = parameters ?? new JsonObject() }));

		static void Send(IEnumerable<Peer> peers, byte code, JsonObject parameters)
		{
			byte[] frame = Frame(new JsonObject { ["k"] = "ev", ["c"] = code, ["p"] = parameters });
			foreach (var peer in peers.ToList())
				Write(peer, frame);
		}

		static byte[] Frame(JsonObject msg)
		{
			byte[] body = Encoding.UTF8.GetBytes(msg.ToJsonString());
			int n = body.Length;
			return new[] { (byte)(n >> 24), (byte)(n >> 16), (byte)(n >> 8), (byte)n }.Concat(body).ToArray();
		}

		static void Write(Peer peer, byte[] frame)
		{
			try
			{
				peer.Stream.Write(frame);
			}
			catch (Exception)
			{
				// Its reader notices the broken connection and removes it.
			}
		}

		static JsonObject Read(NetworkStream s)
		{
			var head = new byte[4];
			s.ReadExactly(head);
			var body = new byte[(head[0] << 24) | (head[1] << 16) | (head[2] << 8) | head[3]];
			s.ReadExactly(body);
			return JsonNode.Parse(body).AsObject();
		}
	}
}
