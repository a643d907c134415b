using System.Linq;
using DalvatiaPlayer;
using Prime31;
using Teldelix.Combustion.UI;
using Teldelix.DebugList.HierarchyList;
using Teldelix.Dalvatia;
using Teldelix.Dalvatia.Managers;
using Teldelix.Dalvatia.UI.Views;
using UnityEngine;
using UnityEngine.UI;
using Xunit;
using Object = UnityEngine.Object;

namespace Dalvatia.Tests
{
	/// <summary>Notifications and analytics, the debug object list and the tutorial video, the money test scene.</summary>
	public class ToolsTests
	{
		static LocalyticsAnalytics Analytics => LocalyticsAnalytics.Instance();

		[Fact]
		public void NotificationsScheduledAfterAGameAndCancelledByPremiumAreTagged()
		{
			EtceteraAndroid.cancelAllNotifications();
			int events = Analytics.Events.Count, screens = Analytics.Screens.Count;
			Start.Returning();
			GameController game = Start.Boot();

			// Boot asked the plug-in for a launching notification (none) and the sale days are past: nothing scheduled.
			Assert.False(LocalNotificationManager.IsFromLaunch);
			Assert.Empty(EtceteraAndroid.scheduledNotifications);
			Assert.Equal("YOUR_LOCALYTICS_APP_KEY", Analytics.AppKey);
			Assert.Contains("App_Start", Analytics.Events.Skip(events).Select(e => e.Name));
			Assert.Contains("Main Menu", Analytics.Screens.Skip(screens));

			// The upsell a non-premium player meets on the menu; closing it is tagged.
			Start.Tap("UpsellModal/Close");
			Assert.Contains("PremiumUpsell_Closed", Analytics.Events.Skip(events).Select(e => e.Name));

			// A game ends: the end screen (shown as EndGameCommand shows it) spends a coin and schedules its recharge.
			View end = game.ViewManager.AddView<View>(Resources.Load<GameEndView>(GameDefines.Assets.VIEW_GAME_END), "UIScreens", true, string.Empty);
			EngineLoop.RunFor(1f);
			var recharge = Assert.Single(EtceteraAndroid.scheduledNotifications);
			Assert.Equal("DALVATIA HERE & NOW", recharge.Value.title);
			Assert.InRange(recharge.Value.secondsFromNow, 12 * 3600 - 60, 12 * 3600);
			game.PrefsManager.GetInt(GameDefines.UserData.COIN_NOTIFICATION_INDEX, out int index, -1);
			Assert.Equal(recharge.Key, index);
			game.PrefsManager.GetInt(GameDefines.UserData.COIN_COUNT, out int coins, 2);
			Assert.Equal(1, coins);
			Assert.Contains("Win Screen", Analytics.Screens.Skip(screens));

			// Premium bought from the menu's upsell: every notification is cancelled.
			game.ViewManager.RemoveView("UIScreens", end.Name, false);
			StoreManager.SetPaidForTests(true);
			try
			{
				Start.Tap("MainMenuView/Premium/Unlock");
				Start.Tap("UpsellModal/BuyNow");
			}
			finally
			{
				StoreManager.SetPaidForTests(false);
			}
			Assert.Empty(EtceteraAndroid.scheduledNotifications);
			game.PrefsManager.GetBool(GameDefines.UserData.PREMIUM, out bool premium);
			Assert.True(premium);
			Assert.Contains("PremiumUpsell_Success", Analytics.Events.Skip(events).Select(e => e.Name));
		}

		[Fact]
		public void AStartFromANotificationIsTagged()
		{
			int events = Analytics.Events.Count;
			Start.Returning();
			System.Environment.SetEnvironmentVariable("DALVATIA_LAUNCH_NOTIFICATION", "extraData");
			try
			{
				Start.Boot();
				Assert.True(LocalNotificationManager.IsFromLaunch);
				Assert.Contains("Notification_AppLaunch", Analytics.Events.Skip(events).Select(e => e.Name));
			}
			finally
			{
				System.Environment.SetEnvironmentVariable("DALVATIA_LAUNCH_NOTIFICATION", null);
				LocalNotificationManager.IsFromLaunch = false;
			}
		}

		[Fact]
		public void DebugObjectListListsCollapsesAndSwitchesObjects()
		{
			Engine.Fresh();
			var board = new GameObject("Board");
			new GameObject("Space1").transform.SetParent(board.transform, false);
			new GameObject("Space2").transform.SetParent(board.transform, false);
			var lamp = new GameObject("Lamp");
			new GameObject("Camera").AddComponent<Camera>();
			Object.Instantiate(Resources.Load<GameObject>("DebugList/ObjectListHelper"));
			Engine.Frames(2);

			Assert.Empty(Object.FindObjectsOfType<ObjectListUIController>());
			Taps.Toggle("ObjectListCanvas/ObjectListToggle(Clone)", true);
			ObjectListUIController panel = Object.FindObjectsOfType<ObjectListUIController>().Single();
			Engine.Until(() => panel.transform.parent != null);
			Engine.Frames(1);
			Assert.Equal("ObjectListCanvas", panel.transform.parent.name);
			Assert.Equal(new[] { "Board", "Lamp" }, Rows().Select(r => r.GO.name).OrderBy(n => n));

			// A group's rows start collapsed; its button shows them and hides them again.
			var group = (ObjectListGroup)Row("Board");
			Assert.Equal(new[] { "Space1", "Space2" }, group.Items.Select(r => r.GO.name));
			Assert.All(group.Items, r => Assert.False(r.gameObject.activeSelf));
			Button collapse = group.GetComponentInChildren<Button>();
			collapse.onClick.Invoke();
			Assert.All(group.Items, r => Assert.True(r.gameObject.activeSelf));
			Assert.Equal("v", collapse.GetComponentInChildren<Text>().text);
			collapse.onClick.Invoke();
			Assert.All(group.Items, r => Assert.False(r.gameObject.activeSelf));

			// Switching an object off from its row; closed and opened again, the list still has it.
			Row("Lamp").GetComponentInChildren<Toggle>().isOn = false;
			Assert.False(lamp.activeSelf);
			Taps.Toggle("ObjectListToggle(Clone)", false);
			Engine.Frames(1);
			Assert.Empty(Rows());
			Taps.Toggle("ObjectListToggle(Clone)", true);
			Engine.Until(() => Rows().Length == 2);
			Engine.Frames(1);
			Toggle lampToggle = Row("Lamp").GetComponentInChildren<Toggle>();
			Assert.False(lampToggle.isOn);
			lampToggle.isOn = true;
			Assert.True(lamp.activeSelf);
		}

		static ObjectListComponent[] Rows() => Object.FindObjectsOfType<ObjectListComponent>().Where(r => r.Parent == null).ToArray();
		static ObjectListComponent Row(string name) => Rows().Single(r => r.GO.name == name);

		[Fact]
		public void AiDebugConsoleOnceShownHoldsTheComputersLines()
		{
			Start.Menu();
			Start.Lobby("Easter");
			CastTests.Play();
			Assert.DoesNotContain("AiDebugView/Console", Taps.List());
			Start.Tap("AiDebugView/ShowHide");
			string ai = Game.inst.playerManager.Players.Single(p => p.isAI).name;
			Assert.Contains("UIDebug/AiDebugView/Console/Text  \"AI Client Started. / AI Player: " + ai + " is ready", Taps.List());
		}

		[Fact]
		public void MoneyTestSceneMovesTheBillsToTheReceiverOnTheCastView()
		{
			Engine.Fresh();
			GameObject scene = Object.Instantiate(Resources.Load<GameObject>("Tools/LorvezaMoneyUnitTest"));
			var cast = scene.GetComponentInChildren<MoneyCastView>();
			bool done = false;
			cast.OnMoneyDone += () => done = true;
			Engine.Until(() => done, 10f);

			// 360, 620 and 140 from players 0, 2 and 3 to player 1: 1 bill of 500, 5 of 100 and 6 of 20, all at player 1.
			Money[] bills = cast.GetComponentsInChildren<Money>();
			Assert.Equal(new[] { 5, 1, 6 }, new[] { "Bill100", "Bill500", "Bill20" }.Select(b => bills.Count(m => m.name == b + "(Clone)")));
			Vector2 receiver = ((RectTransform)scene.transform.Find("GameplayCastView/Passport2")).anchoredPosition;
			Assert.All(bills, m => Assert.Equal(receiver, ((RectTransform)m.transform).anchoredPosition));
			Assert.True(scene.transform.Find("GameplayCastView").gameObject.activeSelf);
		}

		[Fact]
		public void HowToPlayVideoPlaysTheCodesVideoAndCloses()
		{
			Start.Returning();
			Start.Boot();
			Start.Tap("UpsellModal/Close");
			Start.Tap("MainMenuView/HowToPlay");
			string output = Start.Output(() => Start.Tap("TutorialModal/PlayVideo"));
			Assert.Contains("YouTube: playing http://www.youtube.com/watch?v=" + Object.FindObjectOfType<IYoutube>().m_youtubeVideoId + " (medium)", output);
			Assert.Contains("YouTube: player closed", output);
		}
	}
}
