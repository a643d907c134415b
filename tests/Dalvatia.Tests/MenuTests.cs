using System;
using DalvatiaPlayer;
using ExitGames.Client.Photon.LoadBalancing;
using PhotonRelay;
using Teldelix.Combustion.Localization;
using Teldelix.Dalvatia;
using Teldelix.Dalvatia.UI.Views;
using Teldelix.Localization.Generated;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace Dalvatia.Tests
{
	/// <summary>The boot, the menu and its screens, through GameController as the start makes it.</summary>
	public class MenuTests : IDisposable
	{
		// The game turns multi-touch off for the rest of the process; the next test starts as a new process would.
		public void Dispose() => Input.multiTouchEnabled = true;

		static string Pref(string key) => PlayerPrefs.GetInt(key, -1).ToString();

		/// <summary>Runs the test with the Photon stand-in on an in-process relay, or, when up is false, on a port nothing listens on.</summary>
		static void Relayed(bool up, Action test)
		{
			Relay relay = Relay.Start(0);
			relay.Log = false;
			string was = LoadBalancingClient.RelayAddress;
			LoadBalancingClient.RelayAddress = "127.0.0.1:" + relay.Port;
			if (!up)
				relay.Stop();
			try
			{
				test();
			}
			finally
			{
				LoadBalancingClient.RelayAddress = was;
				relay.Stop();
			}
		}

		/// <summary>The main menu's buttons are on the screen.</summary>
		static bool MenuButtons => Start.Shows("button  MainCamera/UICanvas/UIScreens/MainMenuView/Host");

		[Fact]
		public void BootReachesTheMainMenu()
		{
			Start.Returning();
			GameController game = Start.Boot();
			Assert.Equal("MenuMode", game.ModeManager.CurrentMode.GetType().Name);
			Assert.NotNull(game.ViewManager.GetLayer("UIScreens").GetView("MainMenuView"));
			Assert.NotNull(game.ViewManager.GetCanvas("CastCanvas"));
			Assert.False(game.LoadingTransitionManager.IsLoading);
			Assert.Equal(0, game.ViewManager.GetLayer("UILoading").ViewCount);
			Assert.Equal("Join", LocalizationService.GetText(LocaleStringNames.MAINMENU_JOIN));
			Assert.Equal("unlock_full", StoreManager.GetOffer(GameDefines.IAP.Premium).ProductId);
			Assert.NotNull(game.AudioManager.Play(GameDefines.Audio.UiSfx.UiButtonClickGeneric, GameDefines.Audio.Channels.SfxChannel));
			foreach (string control in new[] { "Host", "Join", "HowToPlay", "Settings", "Cast", "Premium/Unlock" })
				Assert.Contains("button  MainCamera/UICanvas/UIScreens/MainMenuView/" + control + "\n", Taps.List() + "\n");
		}

		[Fact]
		public void SettingsKeepVolumesAcrossARestart()
		{
			Start.Menu();
			Start.Tap("MainMenuView/Settings");
			Taps.Slide("Music", -20f);
			Taps.Slide("Effects", -10f);
			Assert.False(Taps.Find<Button>("SettingsView/Back").GetComponentInParent<SettingsView>().transform.Find("Quit").GetComponent<Button>().interactable);
			Start.Tap("SettingsView/Back");
			Assert.False(Start.Shows("SettingsView"));

			GameController game = Start.Boot();
			Assert.Equal(-20f, game.AudioManager.GetFloatValue("musicVolume"));
			Assert.Equal(-10f, game.AudioManager.GetFloatValue("sfxVolume"));
			Start.Tap("MainMenuView/Settings");
			Assert.Equal(-20f, Taps.Find<Slider>("Music").value);
			Assert.Equal(-10f, Taps.Find<Slider>("Effects").value);
		}

		[Fact]
		public void SettingsScreensOpenAndClose()
		{
			Start.Menu();
			Start.Tap("MainMenuView/Settings");
			Start.Tap("Help");
			Assert.True(Start.Shows("TutorialModal"));
			Start.Tap("TutorialModal/Close");
			Start.Tap("Legal");
			string web = Start.Output(() =>
			{
				Start.Tap("FullPolicy");
				Assert.True(Start.Shows("GenericConfirmModal/Ok"));
				Start.Tap("GenericConfirmModal/Ok");
			});
			Assert.Contains("OpenURL: http://www.toymaker.example/en-us/privacy-connectedtv#ADS", web);
			Start.Tap("LegalModal/Close");
			Start.Tap("Terms");
			Start.Tap("TermsModal/Close");
			Start.Tap("AboutAds");
			Assert.DoesNotContain("OpenURL", Start.Output(() => { Start.Tap("Privacy"); Start.Tap("GenericConfirmModal/Cancel"); }));
			Start.Tap("AboutAddsModal/Ok");
			Assert.Equal(0, GameController.Instance.ViewManager.GetLayer("UIModals").ViewCount);
			Start.Tap("SettingsView/Back");
			Assert.Equal(0, GameController.Instance.ViewManager.GetLayer("UIViews").ViewCount);
		}

		[Fact]
		public void PremiumUpsellStaysUnpaid()
		{
			Start.Returning();
			Start.Boot();
			Assert.True(Start.Shows("UIModals/UpsellModal"));
			Assert.Contains("not paid", Start.Output(() => Start.Tap("BuyNow")));
			Start.Tap("Restore");
			Assert.True(Start.Shows("UIModals/UpsellModal"));
			Assert.Equal("-1", Pref(GameDefines.UserData.PREMIUM));
			Start.Tap("UpsellModal/Close");
			Assert.False(Start.Shows("UpsellModal"));
			Start.Tap("Premium/Unlock");
			Assert.True(Start.Shows("UIModals/UpsellModal"));
		}

		[Fact]
		public void HostingNeedsACoinThatRechargesIn12Hours()
		{
			Start.Returning((GameDefines.UserData.COIN_COUNT, 0), (GameDefines.UserData.COIN_TIMESTAMP, DateTime.Now.AddHours(12).ToString()));
			Start.Boot();
			Start.Tap("UpsellModal/Close");
			Assert.Matches("\"1[12]:[0-5][0-9]:[0-5][0-9]\"", Taps.List());
			Start.Tap("MainMenuView/Host");
			Assert.True(Start.Shows("UIModals/UpsellModal"));

			Start.Returning((GameDefines.UserData.COIN_COUNT, 1), (GameDefines.UserData.COIN_TIMESTAMP, DateTime.Now.AddHours(-13).ToString()));
			Start.Boot();
			Assert.Equal("2", Pref(GameDefines.UserData.COIN_COUNT));
			Assert.True(Start.Shows("Premium/Coins/Count  \"2\"") && !Start.Shows("Premium/Timer"));

			// The saved time is when the next coin is earned: one due 5 hours ago counts, the next is 7 hours away.
			Start.Returning((GameDefines.UserData.COIN_COUNT, 0), (GameDefines.UserData.COIN_TIMESTAMP, DateTime.Now.AddHours(-5).ToString()));
			Start.Boot();
			Assert.Equal("1", Pref(GameDefines.UserData.COIN_COUNT));
			Assert.Matches("\"(06:59|07:00):[0-5][0-9]\"", Taps.List());

			// The countdown reads the wall clock each second of game time; the coin it grants is not counted again.
			Start.Returning((GameDefines.UserData.COIN_COUNT, 0), (GameDefines.UserData.COIN_TIMESTAMP, DateTime.Now.AddSeconds(2).ToString()));
			Start.Boot();
			Start.Tap("UpsellModal/Close");
			Assert.True(Start.Shows("Premium/Timer/Time"));
			System.Threading.Thread.Sleep(2000);
			EngineLoop.RunFor(2f);
			Assert.Equal("1", Pref(GameDefines.UserData.COIN_COUNT));
			Assert.Matches("\"1[12]:[0-5][0-9]:[0-5][0-9]\"", Taps.List());
			Start.Tap("MainMenuView/Host");
			Assert.False(Start.Shows("UIModals/UpsellModal"));
		}

		[Fact]
		public void BackFromAnOnlineLobbyReachesTheMainMenu() => Relayed(true, () =>
		{
			GameController game = Start.Menu();
			Taps.Click("MainMenuView/Host");
			Engine.Wait(() => Start.Shows("LobbyView/Back") && !game.LoadingTransitionManager.IsLoading);
			Assert.False(game.NetworkManager.IsLocal);
			Start.Tap("LobbyView/Back");
			Start.Tap("UpsellModal/Close");
			Assert.True(MenuButtons);
		});

		[Fact]
		public void JoinWithoutTheRelayEndsOnTheMenu() => Relayed(false, () =>
		{
			GameController game = Start.Menu();
			Taps.Click("MainMenuView/Join");
			Engine.Wait(() => !game.LoadingTransitionManager.IsLoading);
			EngineLoop.RunFor(20f);
			Assert.True(MenuButtons);
		});

		[Theory]
		[InlineData("Okay", "0", "market://details?id=com.example.boardgame")]
		[InlineData("RemindMeLater", "1", null)]
		[InlineData("NoThanks", "0", null)]
		public void RatePromptAfterAGameTakesEachAnswer(string answer, string showAgain, string url)
		{
			Start.Returning((GameDefines.UserData.HAS_COMPLETED_A_GAME, true), (GameDefines.UserData.COIN_COUNT, 1),
				(GameDefines.UserData.COIN_TIMESTAMP, DateTime.Now.AddHours(6).ToString()));
			Start.Boot();
			Assert.True(Start.Shows("UIScreens/RateAppView"));
			string output = Start.Output(() => Start.Tap("RateAppView/" + answer));
			Assert.False(Start.Shows("RateAppView"));
			Assert.Equal(showAgain, Pref(GameDefines.UserData.SHOW_RATE_VIEW_AGAIN));
			Assert.Equal("0", Pref(GameDefines.UserData.HAS_COMPLETED_A_GAME));
			Assert.Equal(url != null ? "2" : "1", Pref(GameDefines.UserData.COIN_COUNT));
			if (url != null)
				Assert.Contains("OpenURL: " + url, output);
		}

		[Fact]
		public void FirstStartAsksTheAgeThenIntroducesCasting()
		{
			Start.Install();
			Start.Boot();
			Assert.True(Start.Shows("UIModals/AgeGateModal"));
			Assert.False(Start.Shows("PlayOnCastModal"));
			for (int i = 0; i < 10; i++)
				Taps.Click("Year/Down");
			Start.Tap("AgeGateModal/Enter");
			Assert.Equal(DateTime.Now.Year - 2020 < 13 ? "1" : "2", Pref(GameDefines.UserData.AGE_GATE));
			Assert.False(Start.Shows("AgeGateModal"));
			Assert.True(Start.Shows("UIModals/PlayOnCastModal"));
			Start.Tap("PlayOnCastModal/Cast");
			Assert.True(Start.Shows("UIViews/CastNoDeviceFoundView"));
			Start.Tap("CastNoDeviceFoundView/Close");

			Start.Boot();
			Assert.False(Start.Shows("AgeGateModal"));
			Assert.False(Start.Shows("PlayOnCastModal"));
			Assert.True(Start.Shows("UIModals/UpsellModal"));
		}
	}
}
