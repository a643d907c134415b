using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using DalvatiaPlayer;
using ExitGames.Client.Photon;
using ExitGames.Client.Photon.LoadBalancing;
using PhotonRelay;
using Teldelix.Dalvatia;
using Teldelix.Dalvatia.Gameplay;
using Teldelix.Dalvatia.Managers;
using Teldelix.Dalvatia.Networking;
using Teldelix.Dalvatia.UI.Modals;
using UnityEngine;
using UnityEngine.UI;
using Xunit;
using ClientState = Teldelix.Dalvatia.Networking.ClientState;
using Host = Teldelix.Dalvatia.Defines.GameEvents.Host;
using PhotonState = ExitGames.Client.Photon.LoadBalancing.ClientState;

namespace Dalvatia.Tests
{
	/// <summary>Online play over the relay on loopback; the other phones are bare Photon clients, or the start in another process.</summary>
	public class OnlineTests : IDisposable
	{
		static readonly string RelayAddress = LoadBalancingClient.RelayAddress;
		readonly Relay _relay = Relay.Start(0);
		/// <summary>The second phone, whose frames run while this one waits.</summary>
		static Device _other;
		static bool _otherHosts;
		static float _otherRan;

		public OnlineTests()
		{
			_relay.Log = false;
			LoadBalancingClient.RelayAddress = "127.0.0.1:" + _relay.Port;
		}

		public void Dispose()
		{
			_other?.Dispose();
			_other = null;
			_otherHosts = false;
			_relay.Stop();
			LoadBalancingClient.RelayAddress = RelayAddress;
			Input.multiTouchEnabled = true;
		}

		/// <summary>Runs frames, with a little wall-clock time between them for the relay's answers, until done holds.</summary>
		static void Online(Func<bool> done, params LoadBalancingClient[] devices) => Engine.Wait(done, 60f, () =>
		{
			foreach (var device in devices)
				device.Service();
			// A typed line runs two seconds of the other's game time: it runs that often, or on every frame when it hosts.
			if (_other != null && (_otherHosts || Time.unscaledTime >= _otherRan + 2f))
			{
				_other.Do("wait 0");
				_otherRan = Time.unscaledTime;
			}
		});

		static void Settle(float seconds, params LoadBalancingClient[] devices)
		{
			double end = Time.unscaledTime + seconds;
			Online(() => Time.unscaledTime >= end, devices);
		}

		/// <summary>Another phone in the room: a bare Photon client that sends host events as the game's PhotonClient does.</summary>
		sealed class Phone : LoadBalancingClient
		{
			public readonly Guid Id = Guid.NewGuid();

			public Phone(string room, bool create = false) : base(ConnectionProtocol.Udp)
			{
				LocalPlayer.CustomProperties["_cid"] = Id.ToString();
				ConnectToRegionMaster("us");
				Online(() => State == PhotonState.JoinedLobby, this);
				if (create)
					OpCreateRoom(room, new RoomOptions { MaxPlayers = 4 }, TypedLobby.Default);
				else
					OpJoinRoom(room);
				Online(() => State == PhotonState.Joined, this);
			}

			public void Raise(Host id, IDictionary<string, object> data = null)
			{
				var e = new NetworkEvent(data) { EventType = NetworkEventType.Host, PlayerID = Id, EventID = (int)id };
				OpRaiseEvent(0, e.Serialize(), true, new RaiseEventOptions { Receivers = ReceiverGroup.MasterClient });
				Service();
			}
		}

		/// <summary>A second phone: the start (player/) in its own process on the relay, driven through its standard input.</summary>
		sealed class Device : IDisposable
		{
			readonly Process _process;
			readonly StringBuilder _output = new StringBuilder();
			readonly string _data = Path.Combine(Path.GetTempPath(), "dalvatia-device-" + Guid.NewGuid());
			int _marks;

			public Device(int port)
			{
				var start = new ProcessStartInfo("dotnet", Path.Combine(AppContext.BaseDirectory, "Player.dll"))
				{
					RedirectStandardInput = true,
					RedirectStandardOutput = true,
					UseShellExecute = false
				};
				start.Environment["DALVATIA_RELAY"] = "127.0.0.1:" + port;
				start.Environment["DALVATIA_DATA_PATH"] = _data;
				_process = Process.Start(start);
				_process.OutputDataReceived += (sender, e) => { lock (_output) _output.AppendLine(e.Data); };
				_process.BeginOutputReadLine();
			}

			/// <summary>Types a line and returns what the start printed for it, once it and its second of game time have run.</summary>
			public string Do(string line)
			{
				string mark = "> mark " + ++_marks;
				int from;
				lock (_output)
					from = _output.Length;
				_process.StandardInput.WriteLine(line);
				_process.StandardInput.WriteLine(mark.Substring(2));
				var clock = Stopwatch.StartNew();
				while (true)
				{
					lock (_output)
					{
						string said = _output.ToString(from, _output.Length - from);
						if (said.Contains(mark))
							return said.Substring(0, said.IndexOf(mark));
					}
					Assert.True(clock.Elapsed.TotalSeconds < 60, "the other phone did not answer '" + line + "'");
					Thread.Sleep(5);
				}
			}

			/// <summary>Lists until the list shows that text (frames run meanwhile), and returns the list.</summary>
			public string Until(string text)
			{
				for (int i = 0; i < 30; i++)
				{
					string list = Do("list");
					if (list.Contains(text))
						return list;
				}
				throw new Xunit.Sdk.XunitException("the other phone does not show " + text);
			}

			public void Dispose()
			{
				if (!_process.HasExited)
					_process.Kill();
				_process.WaitForExit();
				if (Directory.Exists(_data))
					Directory.Delete(_data, true);
			}
		}

		static void Join(string code, params LoadBalancingClient[] devices)
		{
			Taps.Type("JoinRoomView/Code", code);
			Taps.Click("JoinRoomView/Join");
			Online(() => (Start.Shows("JoinFailedModal/Ok") || Start.Shows("LobbyView")) && !Loading, devices);
		}

		static bool MyTurn => Game.inst.StateData.CurrentPlayersTurn == Game.inst.playerId;

		/// <summary>Whether that button is there to tap.</summary>
		static bool Can(string path)
		{
			try
			{
				Taps.Find<Button>(path);
				return true;
			}
			catch (InvalidOperationException)
			{
				return false;
			}
		}

		/// <summary>Whether the connection-lost modal shows its failure panel.</summary>
		static bool Failed => UnityEngine.Object.FindObjectOfType<ConnectionLostModal>()?.transform.Find("_failedPanel").gameObject.activeSelf == true;

		static bool Loading => GameController.Instance.LoadingTransitionManager.IsLoading;

		/// <summary>This phone's own network: a pass-through to the relay that can go down (connections cut, new ones refused) and come back.</summary>
		sealed class Line
		{
			readonly int _relay;
			readonly List<TcpClient> _open = new List<TcpClient>();
			TcpListener _listener;

			public Line(int relay)
			{
				_relay = relay;
				Up();
			}

			public int Port { get; private set; }

			public void Up()
			{
				_listener = new TcpListener(IPAddress.Loopback, Port);
				_listener.Start();
				Port = ((IPEndPoint)_listener.LocalEndpoint).Port;
				var listener = _listener;
				new Thread(() =>
				{
					try
					{
						while (true)
						{
							TcpClient phone = listener.AcceptTcpClient(), relay = new TcpClient("127.0.0.1", _relay);
							lock (_open)
								_open.AddRange(new[] { phone, relay });
							Pipe(phone, relay);
							Pipe(relay, phone);
						}
					}
					catch (SocketException)
					{
						// Down.
					}
				}) { IsBackground = true }.Start();
			}

			public void Down()
			{
				_listener.Stop();
				lock (_open)
				{
					_open.ForEach(c => c.Close());
					_open.Clear();
				}
			}

			static void Pipe(TcpClient from, TcpClient to) => new Thread(() =>
			{
				try
				{
					from.GetStream().CopyTo(to.GetStream());
				}
				catch (Exception)
				{
					// Cut.
				}
				to.Close();
			}) { IsBackground = true }.Start();
		}

		static void ToJoinRoom()
		{
			Start.Menu();
			Taps.Click("MainMenuView/Join");
			Online(() => Start.Shows("JoinRoomView/Code") && !Loading);
		}

		[Fact]
		public void JoinByCodeFailsForAWrongCodeAFullGameAndAGameUnderWay()
		{
			ToJoinRoom();
			var phones = new List<Phone> { new Phone("FULL", true), new Phone("FULL"), new Phone("FULL"), new Phone("FULL"), new Phone("PLAY", true) };
			phones[4].CurrentRoom.SetCustomProperties(new GameStateData { InGame = true }.Serialize());
			phones[4].Service();
			Thread.Sleep(50);

			foreach (var (code, title) in new[] { ("zzzz", "INVALID GAME CODE"), ("FULL", "GAME IS FULL"), ("PLAY", "JOIN FAILED") })
			{
				Join(code, phones.ToArray());
				Assert.Contains("JoinFailedModal/Title  \"" + title + "\"", Taps.List());
				Start.Tap("JoinFailedModal/Ok");
				Assert.False(Start.Shows("JoinFailedModal"));
				Assert.True(Start.Shows("JoinRoomView/Back"));
			}
			Online(() => phones[4].CurrentRoom.PlayerCount == 1, phones.ToArray());
			Assert.Equal(4, phones[0].CurrentRoom.PlayerCount);
		}

		[Fact]
		public void TheRelayGoneTryingAgainFailsUntilQuit()
		{
			GameController game = Start.Menu();
			Taps.Click("MainMenuView/Host");
			Online(() => Start.Shows("LobbyView/Back") && !Loading);
			var phone = new Phone(game.NetworkManager.RoomName);
			Online(() => Start.Shows("LobbyView/Players/Count  \"2\""), phone);
			Start.Tap("Pieces/Eiffel/PlayerPieceSelector(Clone)/Token");
			Taps.Click("Eiffel/PlayerPieceSelector(Clone)/Popup/SelectAsToken");
			phone.Raise(Host.REQUEST_SELECT_TOKEN, new Dictionary<string, object> { { "TOKEN", 1 } });
			Online(() => Can("LobbyView/Start"), phone);
			Taps.Click("LobbyView/Start");
			Online(() => game.ModeManager.CurrentMode?.GetType().Name == "GameMode", phone);
			phone.Raise(Host.PLAYER_READY);
			Online(() => Can("IntroductionView/Close"), phone);

			// The relay goes away with the room: connection lost; trying again once it is back finds no game, until quit.
			int port = _relay.Port;
			_relay.Stop();
			Online(() => Can("ConnectionLostModal/TryAgain") && Failed);
			Relay relay = Relay.Start(port);
			relay.Log = false;
			try
			{
				Taps.Click("ConnectionLostModal/TryAgain");
				Online(() => game.NetworkManager.CurrentState == ClientState.JoinFailedNoGameExists);
				Settle(1f);
				Assert.True(Failed);
				Taps.Click("ConnectionLostModal/Quit");
				Online(() => Can("MainMenuView/Host") && !Loading);
			}
			finally
			{
				relay.Stop();
			}
		}

		/// <summary>The other phone (another process) hosts, this one joins with the code its lobby shows, then a bare phone straight on
		/// the relay; all take a token, the host starts.</summary>
		static Device InAGame(int port, out Phone third)
		{
			var other = new Device(port);
			other.Do("click Enter");
			other.Do("click PlayOnCastModal/Okay");
			other.Do("click MainMenuView/Host");
			string list = other.Until("JoinCode/Code  \"");
			string code = list.Substring(list.IndexOf("JoinCode/Code  \"") + 16, 4);
			_other = other;
			_otherHosts = true;

			ToJoinRoom();
			Join(code);
			string line = LoadBalancingClient.RelayAddress;
			LoadBalancingClient.RelayAddress = "127.0.0.1:" + port;
			third = new Phone(code);
			LoadBalancingClient.RelayAddress = line;
			Start.Tap("Pieces/Easter/PlayerPieceSelector(Clone)/Token");
			Taps.Click("Easter/PlayerPieceSelector(Clone)/Popup/SelectAsToken");
			third.Raise(Host.REQUEST_SELECT_TOKEN, new Dictionary<string, object> { { "TOKEN", 2 } });
			Settle(1f, third);
			other.Do("click Pieces/Eiffel/PlayerPieceSelector(Clone)/Token");
			other.Do("click Eiffel/PlayerPieceSelector(Clone)/Popup/SelectAsToken");
			other.Until("LobbyView/Start");
			other.Do("click LobbyView/Start");
			// The bare phone is ready when this one is, after the host is in the game.
			Online(() => Game.inst.sentReadyEvent, third);
			third.Raise(Host.PLAYER_READY);
			Online(() => Can("IntroductionView/Close"), third);
			Start.Tap("IntroductionView/Close");
			other.Do("click IntroductionView/Close");
			return other;
		}

		/// <summary>A seed whose first two dice are different and add up to sum (the host's dice come from UnityEngine.Random).</summary>
		static int Dice(int sum) => Enumerable.Range(0, 1000).First(seed =>
		{
			var rng = new System.Random(seed);
			int a = rng.Next(1, 7), b = rng.Next(1, 7);
			return a != b && a + b == sum;
		});

		[Fact]
		public void HostAndJoinByCodeThenEachPlaysATurnTheOtherSees()
		{
			// This phone hosts; the other (another process) joins with the code the lobby shows.
			GameController game = Start.Menu();
			Taps.Click("MainMenuView/Host");
			Online(() => Start.Shows("LobbyView/Back") && !Loading);
			string code = game.NetworkManager.RoomName;
			var other = new Device(_relay.Port);
			other.Do("click Enter");
			other.Do("click PlayOnCastModal/Okay");
			other.Do("click MainMenuView/Join");
			other.Until("JoinRoomView/Code");
			other.Do("type JoinRoomView/Code " + code.ToLowerInvariant());
			other.Do("click JoinRoomView/Join");
			_other = other;
			Assert.Contains("LobbyView/JoinCode/Code  \"" + code + "\"", other.Until("LobbyView/Waiting"));
			Online(() => Start.Shows("LobbyView/Players/Count  \"2\""));

			// Both take tokens; the host starts.
			other.Do("click Pieces/Easter/PlayerPieceSelector(Clone)/Token");
			other.Do("click Easter/PlayerPieceSelector(Clone)/Popup/SelectAsToken");
			Start.Tap("Pieces/Eiffel/PlayerPieceSelector(Clone)/Token");
			Taps.Click("Eiffel/PlayerPieceSelector(Clone)/Popup/SelectAsToken");
			Online(() => Can("LobbyView/Start"));
			// The other phone waits until this one, the host, is in the game: a phone whose ready comes first is not heard.
			_other = null;
			Taps.Click("LobbyView/Start");
			Online(() => game.ModeManager.CurrentMode?.GetType().Name == "GameMode");
			Settle(1f);
			_other = other;
			Online(() => Can("IntroductionView/Close"));
			Start.Tap("IntroductionView/Close");
			other.Until("IntroductionView/Close");
			other.Do("click IntroductionView/Close");
			Player mine = Game.inst.player, theirs = Game.inst.playerManager.Players.Single(p => p != mine);

			// The host's turn: 5 to the airport, no flight. The other phone sees it land, and its turn come.
			Assert.True(MyTurn);
			UnityEngine.Random.seed = Dice(5);
			Start.Tap("RollDiceView/Roll");
			Online(() => Can("AirportChoiceView/Pass"));
			Assert.Equal(5, mine.PositionId);
			Assert.Contains("Eiffel Tower landed on", other.Until("landed on"));
			Taps.Click("AirportChoiceView/Pass");
			Online(() => !MyTurn);

			// The other's turn: 10, just visiting. This phone sees it move, and its own turn come back.
			other.Until("RollDiceView/Roll");
			UnityEngine.Random.seed = Dice(10);
			other.Do("click RollDiceView/Roll");
			Online(() => MyTurn && Can("RollDiceView/Roll"));
			Assert.Equal(10, theirs.PositionId);
			Assert.Equal(5, mine.PositionId);
		}

		[Fact]
		public void ConnectionLostRejoinsThenTheHostLeavesAndTheOtherTakesOverAndRemovesIt()
		{
			var line = new Line(_relay.Port);
			LoadBalancingClient.RelayAddress = "127.0.0.1:" + line.Port;
			Device other = InAGame(_relay.Port, out Phone third);
			NetworkManager network = GameController.Instance.NetworkManager;
			Guid me = network.ClientId;
			Assert.Equal(me, Game.inst.ClientId);
			Assert.False(network.IsHost);

			// This phone loses its connection: it sees connection lost, and its first try fails while the line is down.
			line.Down();
			Online(() => Can("ConnectionLostModal/TryAgain") && Failed, third);
			Assert.Contains("ConnectionLostModal/_failedPanel/Text  \"Could not reconnect.\"", Taps.List());
			Assert.Contains("PlayerDisconnectedModal/_waitingPlayerText  \"Waiting for Easter Island head to come back...\"", other.Until("Remove"));

			// The others play on: the host's turn ends (through the third phone, as the host ends the current turn whoever asks; the
			// host's dice are its own process's), and this phone's starts while it is away.
			third.Raise(Host.PLAYER_TURN_END);
			other.Do("wait 1");

			// The line is back: trying again rejoins the room with the stored client id, both modals close, and the turn is this phone's.
			line.Up();
			Taps.Click("ConnectionLostModal/TryAgain");
			Online(() => !Start.Shows("ConnectionLostModal") && network.CurrentState == ClientState.JoinedGame, third);
			Online(() => MyTurn && Can("RollDiceView/Roll"), third);
			Assert.Equal(new[] { me, me }, new[] { network.ClientId, Game.inst.playerId });
			Assert.DoesNotContain("PlayerDisconnectedModal", other.Do("list"));

			// The third phone goes: this phone, not the host, is told so without a Remove; the host removes it.
			third.Disconnect();
			Online(() => Start.Shows("PlayerDisconnectedModal/_waitingPlayerText"));
			Settle(1f); // its modal is in before the removal closes it
			Assert.DoesNotContain("button  MainCamera/UICanvas/UIModals/PlayerDisconnectedModal", Taps.List());
			other.Until("Remove");
			other.Do("click Remove");
			Online(() => !Start.Shows("PlayerDisconnectedModal"));

			// The host quits: this phone takes over hosting, sees it disconnected, removes it, and it plays on as an AI.
			Player host = Game.inst.playerManager.Players.Single(p => p.turnIndex == 0);
			other.Do("click GameplayHud/Settings");
			other.Do("click SettingsView/Quit");
			other.Do("click GenericConfirmModal/Ok");
			other.Until("MainMenuView/Host");
			other.Dispose();
			_other = null;
			Online(() => Can("Remove"));
			Assert.True(network.IsHost);
			string list = Taps.List();
			Assert.Contains("PlayerDisconnectedModal/_waitingPlayerText  \"Waiting for Eiffel Tower to come back...\"", list);
			Assert.Contains("PlayerDisconnectedModal/_hostMode/Description  \"Remove the player from the game?\"", list);
			Taps.Click("Remove");
			Online(() => Can("RollDiceView/Roll") && !Start.Shows("PlayerDisconnectedModal"));
			Assert.True(host.isAI);

			// This phone's 5 to the airport, no flight; then the next in order, the third phone, and the old host, both AIs now.
			UnityEngine.Random.seed = Dice(5);
			Start.Tap("RollDiceView/Roll");
			Online(() => Can("AirportChoiceView/Pass"));
			Taps.Click("AirportChoiceView/Pass");
			Online(() => !MyTurn);
			Assert.Equal(third.Id, Game.inst.StateData.CurrentPlayersTurn);
			// Its dice follow frames that the relay's timing decides, so where it goes is not known (a card may send it back to GO):
			// it is seen to move, and an auction it starts is passed.
			bool moved = false;
			Online(() =>
			{
				moved |= Game.inst.playerManager[third.Id].PositionId != 0;
				if (Can("AuctionBidView/Pass"))
					Taps.Click("AuctionBidView/Pass");
				return Game.inst.StateData.CurrentPlayersTurn == host.id;
			});
			Assert.Equal(5, Game.inst.player.PositionId);
			Assert.True(moved);
		}
	}
}
