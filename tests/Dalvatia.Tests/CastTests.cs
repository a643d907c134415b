using System;
using System.Linq;
using DalvatiaPlayer;
using ExitGames.Client.Photon.LoadBalancing;
using PhotonRelay;
using Teldelix.Combustion.UI;
using Teldelix.Dalvatia;
using Teldelix.Dalvatia.Managers;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace Dalvatia.Tests
{
	/// <summary>The cast button's paths through the Google Cast stand-in, with the devices and phone a test sets.</summary>
	public class CastTests : IDisposable
	{
		public void Dispose() => Input.multiTouchEnabled = true;

		/// <summary>Boots a returning install to the menu, its upsell closed, with these cast devices and this phone.</summary>
		internal static GameController Boot(string devices, string model = null, string os = null)
		{
			var settings = new[] { ("DALVATIA_CAST_DEVICES", devices), ("DALVATIA_DEVICE_MODEL", model), ("DALVATIA_DEVICE_OS", os) };
			var was = Array.ConvertAll(settings, s => Environment.GetEnvironmentVariable(s.Item1));
			try
			{
				foreach (var (name, value) in settings)
					Environment.SetEnvironmentVariable(name, value);
				return Start.Menu();
			}
			finally
			{
				for (int i = 0; i < settings.Length; i++)
					Environment.SetEnvironmentVariable(settings[i].Item1, was[i]);
			}
		}

		static string Icon(string button) => new[] { "not connected", "connecting", "connected" }.Single(s =>
			Taps.Find<Button>(button).transform.Find("Icon").GetComponent<Animator>().GetCurrentAnimatorStateInfo(0).IsName(s));

		static Camera Camera(string tag) => GameObject.FindGameObjectWithTag(tag).GetComponent<Camera>();

		/// <summary>Starts the game from the lobby and runs until the first turn's roll button is up, the introduction closed.</summary>
		internal static void Play()
		{
			Start.Tap("LobbyView/Start");
			Engine.Until(() => Start.Shows("button  MainCamera/UICanvas/UIViews/IntroductionView/Close"), 60f);
			Start.Tap("IntroductionView/Close");
			Engine.Until(() => Start.Shows("button  MainCamera/UICanvas/UIScreens/RollDiceView/Roll"), 60f);
		}

		/// <summary>A local game cast from its lobby, at its first roll.</summary>
		static GameController CastGame()
		{
			GameController game = Boot("tv1=Living Room TV");
			Start.Lobby("Easter");
			Start.Tap("LobbyView/Cast");
			Start.Tap("CastSelectionButton(Clone)/Select");
			Play();
			return game;
		}

		static bool DeviceBackground(GameController game) =>
			game.ViewManager.GetLayer("UIScreens").GetView("DeviceBackgroundCastView").transform.Find("_backgroundImage").gameObject.activeSelf;

		/// <summary>Casts to the first device from the main menu.</summary>
		static void CastFromTheMenu()
		{
			Start.Tap("MainMenuView/Cast");
			Start.Tap("CastSelectionButton(Clone)/Select");
		}

		[Fact]
		public void NoDeviceFound()
		{
			Boot(null);
			Start.Tap("MainMenuView/Cast");
			Assert.True(Start.Shows("UIViews/CastNoDeviceFoundView"));
			Assert.Contains("OpenURL: http://cast.google.com", Start.Output(() => Start.Tap("CastNoDeviceFoundView/LearnMore")));
			Start.Tap("CastNoDeviceFoundView/Retry");
			Assert.True(Start.Shows("UIViews/CastNoDeviceFoundView"));
			Start.Tap("CastNoDeviceFoundView/Close");
			Assert.False(Start.Shows("CastNoDeviceFoundView"));
		}

		[Theory]
		[InlineData("LG-D820", "Android OS 5.0.1 / API-21")]
		[InlineData("Nexus 7", "Android OS 6.0 / API-23")]
		public void DeviceNotSupported(string model, string os)
		{
			Boot("tv1=Living Room TV", model, os);
			Start.Tap("MainMenuView/Cast");
			Assert.True(Start.Shows("UIViews/CastDeviceNotSupportedView"));
			Start.Tap("CastDeviceNotSupportedView/Ok");
			Assert.False(Start.Shows("CastDeviceNotSupportedView"));
			Assert.False(Start.Shows("CastSelectionView"));
		}

		[Fact]
		public void ProblemDeviceIsWarnedThenSelects()
		{
			Boot("tv1=Living Room TV", "SM-T310", "Android OS 6.0 / API-23");
			Start.Tap("MainMenuView/Cast");
			Assert.True(Start.Shows("UIViews/CastDeviceNotSupportedView"));
			Start.Tap("CastDeviceNotSupportedView/Ok");
			Assert.False(Start.Shows("CastDeviceNotSupportedView"));
			Assert.True(Start.Shows("UIViews/CastSelectionView"));
		}

		[Fact]
		public void SelectionListsTheDevices()
		{
			Boot("tv1=Living Room TV;tv2=Kitchen=Busy");
			Start.Tap("MainMenuView/Settings");
			Start.Tap("SettingsView/Cast");
			string list = Taps.List();
			Assert.Contains("\"LIVING ROOM TV\"", list);
			Assert.Contains("\"CHROMECAST\"", list);
			Assert.Contains("\"KITCHEN\"", list);
			Assert.Contains("\"BUSY\"", list);
			Start.Tap("CastSelectionView/Close");
			Assert.False(Start.Shows("CastSelectionView"));
			Assert.False(GameController.Instance.CastManager.IsCasting);
		}

		[Fact]
		public void CastingStarts()
		{
			GameController game = Boot("tv1=Living Room TV");
			float effects = game.AudioManager.GetFloatValue("sfxVolume");
			string output = Start.Output(CastFromTheMenu);
			Assert.Contains("PlayonTV_Success", output);
			Assert.True(game.CastManager.IsCasting);
			Assert.Equal("Living Room TV", game.CastManager.CurrentCastDevice.DeviceName);
			Assert.Equal("connected", Icon("MainMenuView/Cast"));
			Assert.True(Game.inst.StateData.IsSomeoneCasting);
			Assert.True(Camera("RemoteDisplayCamera").enabled);
			Assert.False(Camera("GameplayCamera").enabled);
			Assert.True(game.AudioManager.GetFloatValue("sfxVolume") < effects);
		}

		[Fact]
		public void CastSettingsSetVolumeAndSafeZone()
		{
			GameController game = Boot("tv1=Living Room TV");
			CastFromTheMenu();
			// Opening the view leaves two different volumes as they are.
			game.AudioManager.SetFloatValue("musicVolume", -20f);
			Start.Tap("MainMenuView/Cast");
			Assert.Contains("CastSettingsView/DeviceName  \"Living Room TV\"", Taps.List());
			Assert.Equal((-20f, 0f), (game.AudioManager.GetFloatValue("musicVolume"), game.AudioManager.GetFloatValue("gameplaySfxVolume")));
			Taps.Slide("CastSettingsView/Volume", -30f);
			Assert.Equal(-30f, game.AudioManager.GetFloatValue("musicVolume"));
			Assert.Equal(-30f, game.AudioManager.GetFloatValue("gameplaySfxVolume"));
			Taps.Slide("CastSettingsView/SafeZone", 0.9f);
			foreach (string layer in new[] { "CastHUD", "CastLoading", "CastModals", "CastScreens" })
				Assert.Equal(0.9f, game.ViewManager.GetLayer(layer).transform.localScale.x);
			Start.Tap("CastSettingsView/Close");
			Assert.False(Start.Shows("CastSettingsView"));
			Assert.Equal(0.9f, PlayerPrefs.GetFloat(GameDefines.UserData.CAST_SAFE_ZONE));
			Assert.True(game.CastManager.IsCasting);
		}

		[Fact]
		public void CastingStops()
		{
			GameController game = Boot("tv1=Living Room TV");
			CastFromTheMenu();
			Start.Tap("MainMenuView/Cast");
			Assert.Contains("session ended", Start.Output(() => Start.Tap("CastSettingsView/Stop")));
			Assert.False(game.CastManager.IsCasting);
			Assert.False(Start.Shows("CastSettingsView"));
			Assert.Equal("not connected", Icon("MainMenuView/Cast"));
			Assert.False(Game.inst.StateData.IsSomeoneCasting);
			Assert.False(Camera("RemoteDisplayCamera").enabled);
			Assert.Equal(game.AudioManager.GetFloatValue("gameplaySfxVolume"), game.AudioManager.GetFloatValue("sfxVolume"));
		}

		[Fact]
		public void CastingTimesOut()
		{
			GameController game = Boot("tv1=Old TV=offline");
			CastFromTheMenu();
			Assert.Equal("connecting", Icon("MainMenuView/Cast"));
			Assert.True(Game.inst.StateData.IsSomeoneCasting);
			EngineLoop.RunFor(10f);
			Assert.False(game.CastManager.IsCasting);
			Assert.Equal("not connected", Icon("MainMenuView/Cast"));
			Assert.False(Game.inst.StateData.IsSomeoneCasting);
			Assert.False(Camera("RemoteDisplayCamera").enabled);
			Start.Tap("MainMenuView/Cast");
			Assert.True(Start.Shows("UIViews/CastSelectionView"));
		}

		[Fact]
		public void LoadingShowsOnTheTV()
		{
			GameController game = Boot("tv1=Living Room TV");
			CastFromTheMenu();
			Taps.Click("MainMenuView/Host");
			Assert.NotNull(game.ViewManager.GetLayer("UILoading").GetView("LoadingView"));
			Assert.Contains("RemoteDisplayCamera/CastCanvas/CastLoading/LoadingCastView/Message  \"Loading...\"", Taps.List());
		}

		[Fact]
		public void CastingFromTheLobbyReachesTheHostAndTheRoom()
		{
			GameController game = Boot("tv1=Living Room TV");
			Start.Lobby("Easter");
			Start.Tap("LobbyView/Cast");
			Start.Tap("CastSelectionButton(Clone)/Select");
			Assert.True(Game.inst.playerManager.AreAnyPlayersCasting());
			Assert.True(Game.inst.StateData.IsSomeoneCasting);
			Assert.Equal(true, game.NetworkManager.RoomProperties["_cst"]);
			Assert.Contains("RemoteDisplayCamera/CastCanvas/CastScreens/LobbyCastView/", Taps.List());
			Start.Tap("LobbyView/Cast");
			Start.Tap("CastSettingsView/Stop");
			Assert.False(Game.inst.playerManager.AreAnyPlayersCasting());
			Assert.Equal(false, game.NetworkManager.RoomProperties["_cst"]);
		}

		[Fact]
		public void ACastGameShowsOnTheTV()
		{
			GameController game = CastGame();
			string tv = "RemoteDisplayCamera/CastCanvas/CastScreens/GameplayCastView/";
			Assert.Contains(tv + "Tokens/P1/EiffelToken(Clone)/Name  \"Eiffel Tower\"", Taps.List());
			Assert.Contains(tv + "Tokens/P2/EasterToken(Clone)/AiBadge/Label  \"AI\"", Taps.List());
			// Only the player whose turn it is has the flag (the others' go out in half a second).
			EngineLoop.RunFor(1f);
			Assert.Contains(tv + "Flags/P1  \"Your turn!\"", Taps.List());
			Assert.DoesNotContain(tv + "Flags/P2", Taps.List());
			// No banner stands on the TV, nor on the phone, before one is cued.
			foreach (View view in new[] { game.ViewManager.GetLayer("CastScreens").GetView("GameplayCastView"), game.ViewManager.GetLayer("UIViews").GetView("GameplayView") })
				Assert.All(view.transform.Find("Banners").Cast<Transform>(), banner => Assert.False(banner.gameObject.activeSelf));
			Assert.True(DeviceBackground(game));
			Assert.True(Camera("RemoteDisplayCamera").enabled);
			Assert.False(Camera("GameplayCamera").enabled);

			Start.Tap("GameplayHud/Settings");
			Start.Tap("SettingsView/Cast");
			Assert.True(Start.Shows("UIHUD/CastSettingsView"));
			Start.Tap("CastSettingsView/Stop");
			Assert.False(Game.inst.StateData.IsSomeoneCasting);
			Assert.False(DeviceBackground(game));
			Assert.True(Camera("GameplayCamera").enabled);
			Assert.False(Camera("RemoteDisplayCamera").enabled);
		}

		[Fact]
		public void CastingStartsInGame()
		{
			GameController game = Boot("tv1=Living Room TV");
			Start.Lobby("Easter");
			Play();
			Assert.False(DeviceBackground(game));
			Start.Tap("GameplayHud/Settings");
			Start.Tap("SettingsView/Cast");
			Assert.True(Start.Shows("UIHUD/CastSelectionView"));
			Start.Tap("CastSelectionButton(Clone)/Select");
			Assert.True(game.CastManager.IsCasting);
			Assert.True(Game.inst.playerManager.AreAnyPlayersCasting());
			Assert.Equal(true, game.NetworkManager.RoomProperties["_cst"]);
			Assert.True(DeviceBackground(game));
			Assert.False(Camera("GameplayCamera").enabled);
		}

		[Fact]
		public void TheTVShowsTheDrawnCard()
		{
			GameController game = CastGame();
			Layer tv = game.ViewManager.GetLayer("CastScreens");
			UnityEngine.Random.seed = 3;
			Start.Tap("RollDiceView/Roll");
			Engine.Until(() => tv.GetView("ShowCardCastView") != null, 30f);
			Assert.True(tv.GetView("ShowCardCastView").gameObject.activeInHierarchy);
			Engine.Until(() => Start.Shows("button  MainCamera/UICanvas/UIScreens/ShowCardView/OK"), 30f);
			Start.Tap("ShowCardView/OK");
			Assert.Null(tv.GetView("ShowCardCastView"));
		}

		/// <summary>Rolls at seed 15 in a cast game (4 + 2: London, for sale), answers with that button, and gives the views the TV showed until this player's next roll.</summary>
		static System.Collections.Generic.HashSet<string> OnTheTVAfter(string answer)
		{
			GameController game = CastGame();
			var seen = new System.Collections.Generic.HashSet<string>();
			Func<string, bool> watch = button =>
			{
				foreach (string layer in new[] { "CastScreens", "CastHUD", "CastModals" })
					foreach (Transform view in game.ViewManager.GetLayer(layer).transform)
						if (view.gameObject.activeInHierarchy)
							seen.Add(view.name);
				return Start.Shows("button  MainCamera/UICanvas/UIScreens/" + button);
			};
			UnityEngine.Random.seed = 15;
			Start.Tap("RollDiceView/Roll");
			Engine.Until(() => watch("BuyLocationView/" + answer), 30f);
			Taps.Click("BuyLocationView/" + answer);
			Engine.Until(() => watch("RollDiceView/Roll"), 180f);
			return seen;
		}

		[Fact]
		public void TheTVShowsTheMoneyOfABuy() => Assert.Contains("MoneyCastView", OnTheTVAfter("Buy"));

		[Fact]
		public void TheTVShowsTheMessagesOfAnAuction() => Assert.Contains("GameplayMessageCastTray", OnTheTVAfter("Auction"));

		[Fact]
		public void TheTVShowsThePodium()
		{
			GameController game = CastGame();
			// A passport all but full: the buy at the end of this turn ends the game.
			Game.inst.player.passports.AddRange(Enumerable.Range(13, 10));
			UnityEngine.Random.seed = 15;
			Start.Tap("RollDiceView/Roll");
			Engine.Until(() => Start.Shows("button  MainCamera/UICanvas/UIScreens/BuyLocationView/Buy"), 30f);
			Taps.Click("BuyLocationView/Buy");
			Engine.Until(() => Start.Shows("button  MainCamera/UICanvas/UIScreens/GameEndView/Menu"), 60f);
			string list = Taps.List();
			Assert.Contains("RemoteDisplayCamera/CastCanvas/CastScreens/GameEndCastView/Tokens/P1/EiffelToken(Clone)/Name  \"Eiffel Tower\"", list);
			Assert.Contains("RemoteDisplayCamera/CastCanvas/CastScreens/GameEndCastView/Tokens/P2/EasterToken(Clone)/Name", list);
			// The phone shows only its own place, and keeps its HUD.
			Assert.Contains("UIScreens/GameEndView/Tokens/CastFirst/EiffelToken(Clone)/Name", list);
			Assert.Contains("button  MainCamera/UICanvas/UIHUD/GameplayHud/Settings", list);
			Start.Tap("GameEndView/Menu");
			Engine.Until(() => game.ModeManager.CurrentMode.GetType().Name == "MenuMode" && Start.Shows("MainMenuView/Host"), 30f);
			// Still casting; the next lobby tells its host so.
			Assert.True(game.CastManager.IsCasting);
			Start.Tap("MainMenuView/Host");
			Engine.Until(() => Start.Shows("LobbyView/Start"));
			Assert.True(Game.inst.StateData.IsSomeoneCasting);
			Assert.True(Game.inst.playerManager.AreAnyPlayersCasting());
		}

		[Fact]
		public void TheTVShowsAFullSet()
		{
			GameController game = CastGame();
			// Two stamps of PropertySet3 (7 and 8): buying space 11 (passport 6) completes it.
			Game.inst.player.passports.AddRange(new[] { 7, 8 });
			Game.inst.playerManager.Players.First(p => p.isAI).cards.Clear(); // no card of the AI's takes the purchase
			UnityEngine.Random.seed = 4; // 5 + 6
			Start.Tap("RollDiceView/Roll");
			Engine.Until(() => Start.Shows("button  MainCamera/UICanvas/UIScreens/BuyLocationView/Buy"), 30f);
			Taps.Click("BuyLocationView/Buy");
			Layer tv = game.ViewManager.GetLayer("CastScreens");
			Engine.Until(() => tv.GetView("FullSetCastView") != null, 30f);
			Assert.True(tv.GetView("FullSetCastView").gameObject.activeInHierarchy);
			Assert.NotNull(game.ViewManager.GetLayer("UIViews").GetView("FullSetView"));
			// The rent on both rises from the base (20) to the set's rent, which a visitor pays (DalvatiaGameManager.DetermineSpaceActions).
			Assert.Contains("FullSetCastView/Rents/Set3/Value  \"20\"", Taps.List());
			var board = (Teldelix.Dalvatia.Gameplay.BoardManager)game.ModeManager.CurrentMode.GetType().GetField("_boardManager", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance).GetValue(game.ModeManager.CurrentMode);
			string rent = "/Rents/Set3/Value  \"" + board.GetPropertySetInfo(Teldelix.Dalvatia.Gameplay.PropertyGroup.PropertySet3).FullOwnedRent + "\"";
			Engine.Until(() => Start.Shows("FullSetCastView" + rent) && Start.Shows("FullSetView" + rent), 5f);
		}

		[Fact]
		public void TheTVShowsADisconnectedPlayer()
		{
			GameController game = CastGame();
			// What the network says when another player's connection is gone for good.
			Player ai = Game.inst.playerManager.Players.First(p => p.isAI);
			game.NetworkManager.RaiseEvent(Teldelix.Dalvatia.Networking.NetworkEventType.Game, (int)Teldelix.Dalvatia.Defines.GameEvents.Game.CLIENT_LOST_CONNECTION, null, ai.id);
			Engine.Frames(30);
			Layer tv = game.ViewManager.GetLayer("CastModals");
			Assert.True(tv.GetView("PlayerDisconnectedCastView").gameObject.activeInHierarchy);
			Start.Tap("PlayerDisconnectedModal/_hostMode/Remove");
			Assert.False(Start.Shows("PlayerDisconnectedModal"));
			Assert.Null(tv.GetView("PlayerDisconnectedCastView"));
			// The TV's board is drawn again for the players left, each with one token.
			Engine.Frames(1);
			Transform tokens = game.ViewManager.GetLayer("CastScreens").GetView("GameplayCastView").transform.Find("Tokens");
			Assert.All(tokens.GetComponentsInChildren<TokenControl>(true).GroupBy(t => t.transform.parent), g => Assert.Single(g));
		}

		[Fact]
		public void CastingTimesOutInGame()
		{
			GameController game = Boot("tv1=Old TV=offline");
			Start.Lobby("Easter");
			Play();
			Start.Tap("GameplayHud/Settings");
			Start.Tap("SettingsView/Cast");
			Start.Tap("CastSelectionButton(Clone)/Select");
			Assert.True(Game.inst.StateData.IsSomeoneCasting);
			Start.Tap("SettingsView/Back");
			EngineLoop.RunFor(10f);
			Assert.False(game.CastManager.IsCasting);
			Assert.False(Game.inst.playerManager.AreAnyPlayersCasting());
			Assert.False(Game.inst.StateData.IsSomeoneCasting);
			Assert.False(DeviceBackground(game));
			Assert.True(Camera("GameplayCamera").enabled);
		}

		[Fact]
		public void CastingReachesTheOtherPlayersOverTheRelay()
		{
			Relay relay = Relay.Start(0);
			string was = LoadBalancingClient.RelayAddress;
			try
			{
				relay.Log = false;
				LoadBalancingClient.RelayAddress = "127.0.0.1:" + relay.Port;
				GameController game = Boot("tv1=Living Room TV");
				Taps.Click("MainMenuView/Host");
				Engine.Wait(() => Start.Shows("LobbyView/Back") && !game.LoadingTransitionManager.IsLoading);
				var phone = new LoadBalancingClient(ExitGames.Client.Photon.ConnectionProtocol.Udp);
				Guid id = Guid.NewGuid();
				phone.LocalPlayer.CustomProperties["_cid"] = id.ToString();
				phone.ConnectToRegionMaster("us");
				Engine.Wait(() => phone.State == ExitGames.Client.Photon.LoadBalancing.ClientState.JoinedLobby, each: phone.Service);
				phone.OpJoinRoom(game.NetworkManager.RoomName);
				Engine.Wait(() => phone.State == ExitGames.Client.Photon.LoadBalancing.ClientState.Joined, each: phone.Service);

				Taps.Click("LobbyView/Cast");
				Taps.Click("CastSelectionButton(Clone)/Select");
				Engine.Wait(() => Equals(phone.CurrentRoom.CustomProperties["_cst"], true), each: phone.Service);
				Assert.True(Game.inst.playerManager[Game.inst.playerId].isCasting);
				Taps.Click("LobbyView/Cast");
				Taps.Click("CastSettingsView/Stop");
				Engine.Wait(() => Equals(phone.CurrentRoom.CustomProperties["_cst"], false), each: phone.Service);

				// The other phone casts from its lobby: its request goes to the host, whose room tells everyone.
				var request = new Teldelix.Dalvatia.Networking.NetworkEvent(new System.Collections.Generic.Dictionary<string, object> { { "CAST_ACTION", (int)Teldelix.Dalvatia.Defines.CastingAction.RequestToCast } })
				{
					EventType = Teldelix.Dalvatia.Networking.NetworkEventType.Host, PlayerID = id, EventID = (int)Teldelix.Dalvatia.Defines.GameEvents.Host.CAST_REQUESTED
				};
				phone.OpRaiseEvent(0, request.Serialize(), true, new RaiseEventOptions { Receivers = ReceiverGroup.MasterClient });
				Engine.Wait(() => Equals(phone.CurrentRoom.CustomProperties["_cst"], true), each: phone.Service);
				Assert.True(Game.inst.playerManager[id].isCasting);
				Assert.True(Game.inst.StateData.IsSomeoneCasting);
			}
			finally
			{
				LoadBalancingClient.RelayAddress = was;
				relay.Stop();
			}
		}
	}
}
