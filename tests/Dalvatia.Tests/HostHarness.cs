using System;
using System.Collections.Generic;
using System.Reflection;
using Google.Cast.RemoteDisplay;
using Teldelix.Dalvatia;
using Teldelix.Dalvatia.Behaviours;
using Teldelix.Dalvatia.Clients;
using Teldelix.Dalvatia.Defines;
using Teldelix.Dalvatia.Gameplay;
using Teldelix.Dalvatia.Gameplay.Cards;
using Teldelix.Dalvatia.Managers;
using Teldelix.Dalvatia.Models;
using Teldelix.Dalvatia.Networking;
using UnityEngine;
using Xunit;
using Host = Teldelix.Dalvatia.Defines.GameEvents.Host;

namespace Dalvatia.Tests
{
	/// <summary>
	/// The host side of a local game as MenuMode and GameMode join it, without the screens: the GameController's
	/// managers, the LocalClient, a lobby of one human and AI players, GameHost with the board and card data,
	/// every player ready. Tests feed Host events through the NetworkManager and read the Game events back.
	/// </summary>
	public sealed class HostHarness
	{
		static readonly List<Exception> errors = new List<Exception>();
		static HostHarness() => EngineLoop.ScriptException += errors.Add;

		public readonly NetworkManager Net;
		public readonly BoardManager Board = new BoardManager();
		public readonly CardManager Cards = new CardManager();
		public readonly BoardSpaceData Data;
		public readonly List<NetworkEvent> Events = new List<NetworkEvent>();
		public readonly Player[] P;

		public HostHarness(int players = 3)
		{
			Engine.Fresh();
			errors.Clear();
			Game.inst.ClearGameData();
			// The scene objects the GameController finds, and the GameController; its Start (BootMode, the menu) is not
			// part of the host side.
			new GameObject("CastRemoteDisplayManager").AddComponent<CastRemoteDisplayManager>();
			GameController gc = new GameObject("GameController").AddComponent<GameController>();
			gc.enabled = false;
			Input.multiTouchEnabled = true; // process-wide, and EngineLoop.Reset leaves it as GameController's Awake set it
			Net = gc.NetworkManager;
			Net.Subscribe(NetworkEventType.Game, Events.Add);
			// Local play, as MainMenuView falls back to it, and a lobby as LobbyHost fills it.
			Net.SwitchClientType(NetworkFactory.ConnectionType.LOCAL);
			Net.Connect(gc.ConnectionData);
			Net.CreateRoom();
			P = new Player[players];
			for (int i = 0; i < players; i++)
			{
				P[i] = new Player { id = i == 0 ? Net.ClientId : Guid.NewGuid(), isAI = i > 0, tokenIndex = i, name = "P" + i };
				P[i].turnIndex = Game.inst.playerManager.GetNextAvailableTurnIndex();
				Game.inst.playerManager.AddPlayer(P[i]);
			}
			Game.inst.playerId = Net.ClientId;
			// GameMode.LoadAssets and OnAssetsLoaded, host part.
			Game.inst.StateData.InGame = true;
			Net.RoomProperties = Game.inst.StateData.Serialize();
			new GameHost(Net, Board, Cards).StartHosting();
			string group = GameDefines.AssetGroups.GAME_GROUP;
			bool loaded = false;
			gc.AssetManager.LoadResourceAssets(new[] { GameDefines.Assets.DEFAULT_CARD_DATA, GameDefines.Assets.GAME_BOARD_DATA },
				gc.AssetManager.GetAssetGroup(group), a => loaded = true);
			Engine.Until(() => loaded);
			Data = gc.GetAsset<BoardSpaceData>(group, GameDefines.Assets.GAME_BOARD_DATA);
			Board.Initialize(Data, BareBoard(Data), new Player[0], new PlayerToken[0], null);
			Cards.Initialize(gc.GetAsset<CardData>(group, GameDefines.Assets.DEFAULT_CARD_DATA));
			StampTable(Data);
			foreach (Player p in P)
				Send(Host.PLAYER_READY, p);
		}

		/// <summary>Raises a Host event as player p (as its client does), lets the LocalClient deliver it and the answer; returns the answer, if any.</summary>
		public NetworkEvent Send(Host id, Player p, IDictionary<string, object> data = null)
		{
			int seen = Events.Count;
			Net.RaiseEvent(NetworkEventType.Host, (int)id, data, p.id);
			EngineLoop.RunFor(0.3f);
			Assert.Empty(errors);
			return Events.Count > seen ? Events[Events.Count - 1] : null;
		}

		/// <summary>A roll with the dice forced as Game.forcedDieRoll forces them: die and die, or die and the swapper symbol.</summary>
		public NetworkEvent Roll(Player p, int die, bool doubles = false)
		{
			Game.inst.forcedDieRoll = die;
			Game.inst.forceDiceDoubles = doubles;
			return Send(Host.ROLL_DICE, p);
		}

		/// <summary>Rolls steps (and the symbol) and moves, as RollDiceCommand answers a plain roll.</summary>
		public NetworkEvent Land(Player p, int steps)
		{
			Roll(p, steps);
			return Send(Host.ROLL_DICE_CHOICE, p, D("CHOICE", (int)RollDiceChoice.Move));
		}

		public NetworkEvent Pass(Player p, NetworkEvent window) =>
			Send(Host.INTERRUPTIBLE_ACTION_RESPONSE, p, D("INTERRUPTIBLE_ID", Window(window).id.ToString(), "INTERRUPTIBLE_RESPONSE", 0));

		/// <summary>Plays a card as GameClient.RequestToPlayCard does, inside the given reaction window if any.</summary>
		public NetworkEvent Play(Player p, Card.eActionType card, NetworkEvent window = null, params object[] kv)
		{
			var data = D(kv);
			data["CARD_ID"] = (int)card;
			if (window != null)
			{
				data["INTERRUPTIBLE_ID"] = Window(window).id.ToString();
				data["INTERRUPTIBLE_RESPONSE"] = 1;
			}
			return Send(Host.REQUEST_PLAY_CARD, p, data);
		}

		public static Dictionary<string, object> D(params object[] kv)
		{
			var d = new Dictionary<string, object>();
			for (int i = 0; i < kv.Length; i += 2)
				d.Add((string)kv[i], kv[i + 1]);
			return d;
		}

		public static GameData G(NetworkEvent e) => new GameData(e.Data);
		public static InteruptableAction Window(NetworkEvent e) => G(e).GetAsInteruptableAction("INTERRUPTIBLE_DATA");

		public int SpaceOf(SpaceType type) => Array.Find(Data.spaces, s => s.Type == type).Id;

		/// <summary>The board prefab's part the host touches: a SpaceBehaviour per space id.</summary>
		static BoardBehaviour BareBoard(BoardSpaceData data)
		{
			BoardBehaviour board = new GameObject("game_board").AddComponent<BoardBehaviour>();
			var spaces = (List<SpaceBehaviour>)typeof(BoardBehaviour).GetField("_spaces", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(board);
			foreach (BoardSpace s in data.spaces)
			{
				SpaceBehaviour space = new GameObject("Space" + s.Id).AddComponent<SpaceBehaviour>();
				space.id = s.Id;
				space.transform.SetParent(board.transform);
				spaces.Add(space);
			}
			return board;
		}

		/// <summary>PassportController's static stamp table, built as the first passport view's Initialize builds it.</summary>
		static void StampTable(BoardSpaceData data)
		{
			var go = new GameObject("Passport");
			go.SetActive(false);
			PassportController passport = go.AddComponent<PassportController>();
			foreach (PropertyPassport p in data.passports)
			{
				StampBehaviour stamp = new GameObject("Stamp" + p.Id).AddComponent<StampBehaviour>();
				stamp.id = p.Id;
				stamp.size = p.StampSize;
				passport.stamps.Add(stamp.gameObject);
			}
			passport.Initialize(null);
		}
	}
}
