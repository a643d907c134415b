using System;
using System.IO;
using System.Reflection;
using DalvatiaPlayer;
using Teldelix.Combustion.Localization;
using Teldelix.Dalvatia;
using Teldelix.Dalvatia.Managers;
using UnityEngine;

namespace Dalvatia.Tests
{
	/// <summary>The game as the start (player/) makes it: prefs of an install, then a process start booted to the main menu.</summary>
	public static class Start
	{
		/// <summary>A new install holding only these prefs (a bool is kept as 1 or 0, as PrefsManager reads it).</summary>
		public static void Install(params (string key, object value)[] prefs)
		{
			PlayerPrefs.DeleteAll();
			foreach (var (key, value) in prefs)
			{
				if (value is string s)
					PlayerPrefs.SetString(key, s);
				else if (value is float f)
					PlayerPrefs.SetFloat(key, f);
				else
					PlayerPrefs.SetInt(key, value is bool b ? (b ? 1 : 0) : (int)value);
			}
		}

		/// <summary>An install whose first start is done: age given, cast introduction seen.</summary>
		public static void Returning(params (string key, object value)[] prefs)
		{
			Install(prefs);
			PlayerPrefs.SetInt(GameDefines.UserData.AGE_GATE, 2);
			PlayerPrefs.SetInt(GameDefines.UserData.HAS_SEEN_FTUX_GOOGLE_CAST, 1);
		}

		/// <summary>Starts the game as a new process would (fresh engine and static state), runs it to the menu and a second on.</summary>
		public static GameController Boot()
		{
			Engine.Fresh();
			typeof(Game).GetField("_gameManager", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, null);
			// The stamp table the first passport builds is static.
			typeof(PassportController).GetField("_stamps", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, null);
			LocalizationService.Shutdown();
			Xunit.Assert.True(Scene.Boot(), "the menu did not come up");
			EngineLoop.RunFor(1f);
			return GameController.Instance;
		}

		/// <summary>A returning install started to the menu, its upsell closed.</summary>
		public static GameController Menu()
		{
			Returning();
			GameController game = Boot();
			Tap("UpsellModal/Close");
			return game;
		}

		/// <summary>Hosts from the menu (no relay: local play), takes the Eiffel tower and adds an AI player on each other named slot.</summary>
		public static void Lobby(params string[] aiSlots)
		{
			Tap("MainMenuView/Host");
			Engine.Until(() => Shows("LobbyView/Start"));
			Tap("Eiffel/PlayerPieceSelector(Clone)/Token");
			Tap("Eiffel/PlayerPieceSelector(Clone)/Popup/SelectAsToken");
			foreach (string slot in aiSlots)
			{
				Tap(slot + "/PlayerPieceSelector(Clone)/Token");
				Tap(slot + "/PlayerPieceSelector(Clone)/Popup/AddComputer");
			}
		}

		/// <summary>Taps a button, then lets a second of game time pass, as the start does after each typed line.</summary>
		public static void Tap(string path)
		{
			Taps.Click(path);
			EngineLoop.RunFor(1f);
		}

		public static bool Shows(string path) => Taps.List().Contains(path);

		/// <summary>What the game prints to standard output while the action runs (OpenURL, Localytics, the store).</summary>
		public static string Output(Action action)
		{
			TextWriter was = Console.Out;
			var log = new StringWriter();
			Console.SetOut(log);
			try
			{
				action();
			}
			finally
			{
				Console.SetOut(was);
			}
			return log.ToString();
		}
	}
}
