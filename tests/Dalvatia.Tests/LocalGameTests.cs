using System.Linq;
using DalvatiaPlayer;
using Teldelix.Dalvatia;
using Teldelix.Dalvatia.Managers;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace Dalvatia.Tests
{
	/// <summary>A local game against AI players, from the menu with no relay, driven by taps as the start does.</summary>
	public class LocalGameTests
	{
		/// <summary>Hosts a local game with AI players on these slots, starts it and runs until the first turn's roll button is up.</summary>
		static GameController Game(params string[] aiSlots)
		{
			GameController game = Start.Menu();
			Start.Lobby(aiSlots);
			Start.Tap("LobbyView/Start");
			Engine.Until(() => Start.Shows("button  MainCamera/UICanvas/UIScreens/RollDiceView/Roll"), 60f);
			return game;
		}

		/// <summary>Closes the introduction and rolls with the random source at seed (the dice of seed N are known: see each test).</summary>
		static Player Roll(int seed)
		{
			Engine.Until(() => Start.Shows("button  MainCamera/UICanvas/UIViews/IntroductionView/Close"), 20f);
			Start.Tap("IntroductionView/Close");
			Random.seed = seed;
			Start.Tap("RollDiceView/Roll");
			return Teldelix.Dalvatia.Managers.Game.inst.player;
		}

		static bool Button(string path) => Start.Shows("button  MainCamera/UICanvas/" + path + "\n") || Taps.List().EndsWith("button  MainCamera/UICanvas/" + path);

		/// <summary>Opens the cards screen, scrolls its carousel to x if given (a typed line), and plays the centred card.</summary>
		static void PlayCard(string scroll = null)
		{
			Start.Tap("GameplayView/Cards");
			Engine.Until(() => Button("UIViews/CardsView/Scroll/Content/CardsViewCard(Clone)/Select"), 20f);
			if (scroll != null)
				Taps.Run("scroll CardsView/Scroll " + scroll);
			Start.Tap("CardsView/Scroll/Content/CardsViewCard(Clone)/Select");
		}

		[Fact]
		public void LobbyTakesATokenAndAddsAiPlayers()
		{
			Start.Menu();
			Start.Lobby("Easter", "Sphinx");
			PlayerManager players = Teldelix.Dalvatia.Managers.Game.inst.playerManager;
			Assert.Equal(3, players.Count);
			Assert.Equal(2, players.Players.Count(p => p.isAI));
			Assert.Equal(0, Teldelix.Dalvatia.Managers.Game.inst.player.tokenIndex);
			Assert.Equal("3", Taps.Find<Button>("LobbyView/Start").transform.parent.Find("Players/Count").GetComponent<Text>().text);
			Assert.Contains("\"Computer\"", Taps.List());
		}

		[Fact]
		public void StartLoadsTheGameAndAFirstTurnRollsAndMoves()
		{
			GameController game = Game("Easter", "Sphinx");
			Assert.Equal("GameMode", game.ModeManager.CurrentMode.GetType().Name);
			foreach (string view in new[] { "UIHUD/GameplayHud", "UIViews/GameplayView", "UIScreens/RollDiceView", "UIScreens/DeviceBackgroundCastView" })
				Assert.Contains("MainCamera/UICanvas/" + view, Taps.List() + string.Join("\n", Object.FindObjectsOfType<Transform>().Select(Taps.Path)));
			Player me = Teldelix.Dalvatia.Managers.Game.inst.player;
			Assert.Equal(0, me.PositionId);

			Engine.Until(() => Start.Shows("button  MainCamera/UICanvas/UIViews/IntroductionView/Close"), 20f);
			Random.seed = 3;
			Start.Tap("IntroductionView/Close");
			Start.Tap("RollDiceView/Roll");
			Engine.Until(() => me.PositionId != 0 || Start.Shows("RollChoiceView"), 30f);
			if (Start.Shows("RollChoiceView"))
				Start.Tap("RollChoiceView/Move");
			Engine.Until(() => Start.Shows("button  MainCamera/UICanvas/UIScreens/ShowCardView/OK"), 30f);
			Assert.Equal(7, me.PositionId);
			Assert.Contains("EIFFEL TOWER LANDED ON CHANCE", Taps.List());
			// The chance card drawn is accepted and played out.
			Start.Tap("ShowCardView/OK");
			Engine.Until(() => !Start.Shows("ShowCardView/OK"), 30f);
		}

		[Fact]
		public void TheBoardMapPassportsAndCardsScreensOpenAndClose()
		{
			Game("Easter");
			// Neither of the two dealt cards is playable at the start.
			Teldelix.Dalvatia.Managers.Game.inst.player.playableCards.Clear();
			Engine.Until(() => Button("UIViews/IntroductionView/Close"), 20f);
			Start.Tap("IntroductionView/Close");
			foreach (string screen in new[] { "Board:BoardMapView", "Passports:PassportView", "Cards:CardsView" })
			{
				string[] buttonView = screen.Split(':');
				Start.Tap("GameplayView/" + buttonView[0]);
				Engine.Until(() => Button("UIViews/" + buttonView[1] + "/Close"), 20f);
				if (buttonView[1] == "CardsView")
				{
					Assert.Equal(2, Object.FindObjectsOfType<CardsViewCardControl>().Length);
					// Neither dealt card is playable yet, so the centred one shows no Play.
					Engine.Frames(2);
					Assert.DoesNotContain("CardsViewCard(Clone)/Select", Taps.List());
				}
				Start.Tap(buttonView[1] + "/Close");
				Engine.Until(() => !Start.Shows(buttonView[1] + "/Close"), 20f);
			}
			Assert.True(Button("UIScreens/RollDiceView/Roll"));
		}
	
		[Fact]
		public void BuyingALocationStampsThePassportAndTheAiPlayersTakeTheirTurns()
		{
			Game("Easter", "Sphinx");
			// The AI players are dealt no card that takes or stops the purchase.
			Teldelix.Dalvatia.Managers.Game.inst.playerManager.Players.Where(p => p.isAI).ToList().ForEach(p => p.cards.Clear());
			Player me = Roll(15); // 4 + 2: London, space 6, passport 3
			Engine.Until(() => Button("UIScreens/BuyLocationView/Buy"), 30f);
			Start.Tap("BuyLocationView/Buy");
			Engine.Until(() => me.passports.Contains(3), 30f);
			Assert.Equal(1500 - 100, me.money);
			// Both AI players roll, move and end their turns; then it is this player's turn again.
			Engine.Until(() => Button("UIScreens/RollDiceView/Roll"), 180f);
			Assert.All(Teldelix.Dalvatia.Managers.Game.inst.playerManager.Players.Where(p => p.isAI), p => Assert.NotEqual(0, p.PositionId));
		}
	
		[Fact]
		public void DoublesMoveTwiceAndALapPassesGoOnce()
		{
			Game("Easter");
			Player me = Teldelix.Dalvatia.Managers.Game.inst.player;
			me.PositionId = 31; // as if moved there on earlier turns
			Roll(9); // 3 + 3: space 37
			Engine.Until(() => Button("UIScreens/BuyLocationView/Buy"), 30f);
			Start.Tap("BuyLocationView/Buy");
			Engine.Until(() => Button("UIScreens/RollDiceView/Roll"), 60f);
			Random.seed = 9; // 3 + 3 again: past GO to space 3
			Start.Tap("RollDiceView/Roll");
			Engine.Until(() => me.PositionId == 3 && Button("UIScreens/BuyLocationView/Buy"), 60f);
			Assert.Equal(1, me.passGoCount);
		}

		[Fact]
		public void AnAirportFlightIsPickedOnTheBoardMap()
		{
			Game("Easter");
			Player me = Roll(5); // 3 + 2: the airport, space 5
			Engine.Until(() => Button("UIScreens/AirportChoiceView/Fly"), 30f);
			Start.Tap("AirportChoiceView/Fly");
			Engine.Until(() => Button("UIViews/BoardMapView/Map/Space13"), 30f);
			Start.Tap("BoardMapView/Map/Space13");
			Engine.Until(() => Button("UIScreens/FlyConfirmView/Yes"), 30f);
			Start.Tap("FlyConfirmView/Yes");
			Engine.Until(() => me.PositionId == 13, 30f);
			Assert.Equal(1500 - GameDefines.Costs.AIRPORT_COST, me.money);
		}

		[Fact]
		public void AFullPassportWinsThePodiumLeadsBackToTheMenu()
		{
			GameController game = Game("Easter", "Sphinx");
			Player me = Teldelix.Dalvatia.Managers.Game.inst.player;
			me.passports.AddRange(Enumerable.Range(1, 14)); // as if bought over the game
			Roll(6); // 6 + 4: just visiting, and the turn ends
			Engine.Until(() => Button("UIScreens/GameEndView/Menu"), 60f);
			Assert.True(me.isWinner);
			Assert.Contains("GameEndView/Tokens/P1/EiffelToken(Clone)", string.Join("\n", Object.FindObjectsOfType<Transform>().Select(Taps.Path)));
			Start.Tap("GameEndView/Menu");
			Engine.Until(() => game.ModeManager.CurrentMode?.GetType().Name == "MenuMode" && Start.Shows("button  MainCamera/UICanvas/UIScreens/MainMenuView/Host"), 30f);
		}
	
		[Fact]
		public void AnAuctionRunsWithBidsAndPassesToItsEndAndNamesItsWinner()
		{
			Game("Easter", "Sphinx");
			Player[] ai = Teldelix.Dalvatia.Managers.Game.inst.playerManager.Players.Where(p => p.isAI).ToArray();
			ai[0].money = 10;
			ai[1].money = 90; // both short of London's price: an AI that can't beat the top bid passes
			Roll(15); // London again
			Engine.Until(() => Button("UIScreens/BuyLocationView/Auction"), 30f);
			Start.Tap("BuyLocationView/Auction");
			Engine.Until(() => Button("UIScreens/AuctionBidView/Bid"), 30f);
			Start.Tap("AuctionBidView/Bid");
			Engine.Until(() => Button("UIScreens/AuctionBidView/Pass") || !Start.Shows("AuctionBidView"), 60f);
			if (Start.Shows("AuctionBidView"))
				Start.Tap("AuctionBidView/Pass");
			Engine.Until(() => !Start.Shows("AuctionBidView") && ai[1].passports.Contains(3), 60f);
			Assert.True(ai[1].money < 90); // the top bid is paid
			Assert.Contains("GameplayHud/Message  \"Sphinx won the auction\"", Taps.List());
		}
	
		[Fact]
		public void GoToJailThenPayToGetOut()
		{
			Game("Easter");
			Player me = Teldelix.Dalvatia.Managers.Game.inst.player;
			me.PositionId = 25; // as if moved there on earlier turns
			Roll(5); // 3 + 2: go to jail, space 30
			Engine.Until(() => me.inJail, 60f);
			// The AI plays its turn; then the jail choices are offered.
			Engine.Until(() => Button("UIScreens/RollDiceView/Jail/Pay"), 120f);
			Start.Tap("RollDiceView/Jail/Pay");
			Engine.Until(() => !me.inJail, 30f);
			Assert.Equal(1500 - GameDefines.Costs.JAIL_COST, me.money);
		}
	
		[Fact]
		public void ASwapperRollSwapsStampsWithAPlayerPickedFromThePassportsOrMovesAndEndsTheTurn()
		{
			Game("Easter");
			Player me = Teldelix.Dalvatia.Managers.Game.inst.player;
			Player ai = Teldelix.Dalvatia.Managers.Game.inst.playerManager.Players.First(p => p.isAI);
			me.passports.Add(1);
			ai.passports.AddRange(new[] { 100, 3 }); // a First class stamp and London, as if bought on earlier turns
			me.PositionId = 10; // the roll points at space 12, First class, owned by the AI
			Roll(1); // 2 and the swapper
			Engine.Until(() => Button("UIScreens/RollChoiceView/Swap"), 30f);
			Start.Tap("RollChoiceView/Swap");
			Engine.Until(() => Button("UIViews/PassportView/Slots/P2/PassportSpace(Clone)"), 30f);
			Start.Tap("PassportView/Slots/P2/PassportSpace(Clone)");
			Start.Tap("PassportView/Swap");
			Engine.Until(() => me.passports.Contains(3) && ai.passports.Contains(1), 60f);
			// Next turn, the same roll moved instead: the player buys First class and the turn ends.
			Engine.Until(() => Button("UIScreens/RollDiceView/Roll"), 120f);
			Random.seed = 1;
			Start.Tap("RollDiceView/Roll");
			Engine.Until(() => Button("UIScreens/RollChoiceView/Move"), 30f);
			Start.Tap("RollChoiceView/Move");
			Engine.Until(() => Button("UIScreens/BuyLocationView/Buy"), 30f);
			Assert.Equal(12, me.PositionId);
			Start.Tap("BuyLocationView/Buy");
			Engine.Until(() => Button("UIScreens/RollDiceView/Roll"), 120f);
		}
	
		[Fact]
		public void AVisitorPaysTheFullSetFeeToTheOwner()
		{
			Game("Easter");
			Player me = Teldelix.Dalvatia.Managers.Game.inst.player;
			Player ai = Teldelix.Dalvatia.Managers.Game.inst.playerManager.Players.First(p => p.isAI);
			ai.passports.AddRange(new[] { 3, 4, 5 }); // the whole of London's set, as if bought earlier
			Roll(15); // London
			Engine.Until(() => Button("UIScreens/PayVisitorFeeView/Pay"), 30f);
			Start.Tap("PayVisitorFeeView/Pay");
			Engine.Until(() => me.money < 1500, 30f);
			Assert.Equal(1500 - 60, me.money);
			Assert.Equal(1500 + 60, ai.money);
		}
	
		[Fact]
		public void BuyingTheLastOfASetShowsTheFullSetAndGivesAFirstClassStamp()
		{
			Game("Easter");
			Player me = Teldelix.Dalvatia.Managers.Game.inst.player;
			me.passports.AddRange(new[] { 3, 4 }); // two of the set, as if bought earlier
			Roll(17); // 4 + 5: space 9, the set's last location
			Engine.Until(() => Button("UIScreens/BuyLocationView/Buy"), 30f);
			Start.Tap("BuyLocationView/Buy");
			Engine.Until(() => Start.Shows("UIViews/FullSetView"), 60f);
			// The view's rent rises from the base rent (15) to the set's.
			Assert.Contains("FullSetView/Rents/Set3/Value  \"15\"", Taps.List());
			Engine.Until(() => Start.Shows("FullSetView/Rents/Set3/Value  \"60\""), 5f);
			Engine.Until(() => me.passports.Contains(5) && me.passports.Contains(100), 60f);
		}
	
		[Fact]
		public void ACardPlayedFromTheCardsScreenOpensAReactionWindowThenMoves()
		{
			Game("Easter");
			Player me = Teldelix.Dalvatia.Managers.Game.inst.player;
			me.cards.Clear();
			me.cards.AddRange(new[] { 106, 101 }); // move up to 5 spaces, and the most passports pays you, as if dealt
			me.playableCards.AddRange(new[] { 101, 106 });
			Engine.Until(() => Button("UIViews/IntroductionView/Close"), 20f);
			Start.Tap("IntroductionView/Close");
			PlayCard("0"); // the carousel opens on the first playable card; scrolled to the start, it shows the other
			Engine.Until(() => Button("UIViews/BoardMapView/Map/Space3"), 20f);
			Start.Tap("BoardMapView/Map/Space3");
			// The other players get a timed window to answer the card before it moves the player.
			Engine.Until(() => Start.Shows("UIScreens/TimerView"), 20f);
			Engine.Until(() => me.PositionId == 3, 60f);
		}

		/// <summary>Goes to jail from space 25 (3 + 2) and runs until the AI has played and the jail choices are up.</summary>
		static Player InJail()
		{
			Game("Easter");
			Player me = Teldelix.Dalvatia.Managers.Game.inst.player;
			me.PositionId = 25; // as if moved there on earlier turns
			Roll(5);
			Engine.Until(() => me.inJail, 60f);
			Engine.Until(() => Button("UIScreens/RollDiceView/Jail/Roll"), 120f);
			return me;
		}

		[Fact]
		public void InJailRollingDoublesGetsOut()
		{
			Player me = InJail();
			Random.seed = 9; // 3 + 3
			Start.Tap("RollDiceView/Jail/Roll");
			Engine.Until(() => !me.inJail && me.PositionId == 16, 60f);
			Assert.Equal(1500, me.money);
		}

		[Fact]
		public void InJailThreeFailedRollsForceThePlayerOutForAFee()
		{
			Player me = InJail();
			for (int i = 0; i < 3; i++)
			{
				Engine.Until(() => Button("UIScreens/RollDiceView/Jail/Roll"), 120f);
				Random.seed = 5; // 3 + 2
				Start.Tap("RollDiceView/Jail/Roll");
				Engine.Until(() => !Button("UIScreens/RollDiceView/Jail/Roll"), 20f);
				Assert.Equal(i < 2, me.inJail);
			}
			// The third failed try pays the jail fee and moves by the roll.
			Engine.Until(() => me.money < 1500, 60f);
			Assert.False(me.inJail);
		}

		[Fact]
		public void InJailAGetOutOfJailCardFromTheCardsScreenGetsOut()
		{
			Player me = InJail();
			me.cards.Insert(0, 102); // get out of jail free, as if dealt; the carousel opens on it, the one card playable
			me.playableCards.Add(102);
			PlayCard();
			Engine.Until(() => !me.inJail && !me.cards.Contains(102), 60f);
			Assert.Equal(1500, me.money);
		}

		[Fact]
		public void AnAiPlaysAStopCardAgainstTheHumansCard()
		{
			Game("Easter");
			Player me = Teldelix.Dalvatia.Managers.Game.inst.player;
			Player ai = Teldelix.Dalvatia.Managers.Game.inst.playerManager.Players.First(p => p.isAI);
			ai.passports.Add(3);
			me.passports.AddRange(new[] { 6, 7 }); // the card's player holds the most stamps: the AI is still the one it asks
			ai.money = 150; // the 200 the card asks would be more than it has: the AI stops it (AiLogic.GetMoneyEffectiveness)
			ai.cards.Add(100); // a stop card, as if dealt
			me.cards.Clear();
			me.cards.Add(101); // the player with the most passports pays you 200
			me.playableCards.Add(101);
			Engine.Until(() => Button("UIViews/IntroductionView/Close"), 20f);
			Start.Tap("IntroductionView/Close");
			PlayCard();
			Engine.Until(() => Start.Shows("UIScreens/TimerView"), 20f);
			Engine.Until(() => !ai.cards.Contains(100), 60f);
			EngineLoop.RunFor(5f);
			Assert.Equal(150, ai.money);
			Assert.Equal(1500, me.money);
		}

		[Fact]
		public void PinchingTheBoardMapZoomsIt()
		{
			Game("Easter");
			Engine.Until(() => Button("UIViews/IntroductionView/Close"), 20f);
			Start.Tap("IntroductionView/Close");
			Start.Tap("GameplayView/Board");
			Engine.Until(() => Button("UIViews/BoardMapView/Close"), 20f);
			Transform map = Taps.Find<Button>("BoardMapView/Close").transform.parent.Find("Map");
			Touch Finger(int id, float x, TouchPhase phase) => new Touch { fingerId = id, position = new Vector2(x, 0), phase = phase };
			Input.SetTouches(Finger(0, 100, TouchPhase.Began), Finger(1, 300, TouchPhase.Began));
			Engine.Frames();
			Input.SetTouches(Finger(0, 50, TouchPhase.Moved), Finger(1, 350, TouchPhase.Moved));
			Engine.Frames();
			Input.SetTouches(Finger(0, 0, TouchPhase.Moved), Finger(1, 400, TouchPhase.Moved));
			Engine.Frames();
			Input.SetTouches(Finger(0, 0, TouchPhase.Ended), Finger(1, 400, TouchPhase.Ended));
			Engine.Frames();
			Input.SetTouches();
			Assert.True(map.localScale.x > 1f, map.localScale.ToString());
		}

		/// <summary>A turn as typed to the start: every choice a turn may offer, in order; a line whose control is not up just prints an error.</summary>
		static readonly string[] TypedTurn =
		{
			"click RollDiceView/Roll", "click RollDiceView/Jail/Pay", "wait 8", "click RollChoiceView/Move", "wait 6", "click BuyLocationView/Buy",
			"click PayVisitorFeeView/Pay", "click ShowCardView/OK", "click AirportChoiceView/Pass", "click AuctionBidView/Pass",
			"click PassportView/Slots/P2/PassportSpace(Clone)", "click PassportView/Slots/P3/PassportSpace(Clone)", "click PassportView/Swap", "wait 10",
		};

		[Fact]
		public void ATypedSessionPlaysAGameWithTwoAiPlayersToThePodiumAndBackToTheMenu()
		{
			GameController game = Start.Menu();
			Start.Lobby("Easter", "Sphinx");
			Random.seed = 7;
			Start.Tap("LobbyView/Start");
			EngineLoop.RunFor(5f);
			Taps.Run("click IntroductionView/Close");
			for (int turn = 0; turn < 150 && !Button("UIScreens/GameEndView/Menu"); turn++)
				foreach (string line in TypedTurn)
				{
					Taps.Run(line);
					EngineLoop.RunFor(1f);
				}
			Assert.True(Teldelix.Dalvatia.Managers.Game.inst.playerManager.Players.Count(p => p.isWinner) == 1, Taps.List());
			Start.Tap("GameEndView/Menu");
			Engine.Until(() => game.ModeManager.CurrentMode?.GetType().Name == "MenuMode" && Start.Shows("MainMenuView/Host"), 30f);
		}
	}
}
