using System;
using System.Linq;
using Teldelix.Dalvatia;
using Teldelix.Dalvatia.Defines;
using Teldelix.Dalvatia.Gameplay;
using Teldelix.Dalvatia.Gameplay.Cards;
using Teldelix.Dalvatia.Managers;
using Teldelix.Dalvatia.Networking;
using Xunit;
using static Dalvatia.Tests.HostHarness;
using GameEvent = Teldelix.Dalvatia.Defines.GameEvents.Game;
using Host = Teldelix.Dalvatia.Defines.GameEvents.Host;
using Roll = Teldelix.Dalvatia.Defines.GameEventData.DiceRoll.eRollResultAction;

namespace Dalvatia.Tests
{
	/// <summary>The host's rules (J5 to J11) through GameHost over the LocalClient, with the game's board and card data.</summary>
	public class HostRulesTests
	{
		static void Is(GameEvent expected, NetworkEvent e) => Assert.Equal((int)expected, e.EventID);

		[Fact]
		public void FirstTurnStartsWithTheFirstPlayerOnTheWholeBoardAndDecks()
		{
			var h = new HostHarness();
			var start = h.Events.Single();
			Is(GameEvent.START_GAME, start);
			Assert.Equal(h.P[0].id, start.PlayerID);
			Assert.Equal(h.P[0].id, Game.inst.StateData.CurrentPlayersTurn);
			Assert.All(h.P, p => Assert.Equal(2, p.cards.Count));
			// The data: every space type, location1..22 in eight sets, a 40-space loop, a card for every action.
			Assert.All(Enum.GetValues<SpaceType>(), t => Assert.Contains(h.Data.spaces, s => s.Type == t));
			var cities = h.Data.spaces.Where(s => s.Type == SpaceType.CITY).ToArray();
			Assert.Equal(Enumerable.Range(1, 22).Select(i => "location" + i), cities.Select(s => s.LocaleKey));
			Assert.Equal(8, cities.Select(s => s.Group).Distinct().Count());
			Assert.Equal(0, h.Board.GetDestinationIndex(0, 40));
			Assert.All(Enum.GetValues<Card.eActionType>().Where(a => a != Card.eActionType.Unknown), a => Assert.NotNull(h.Cards.GetCardByID(a)));
		}

		[Fact]
		public void ARollMovesAndPaysGoDoublesRollAgainThreeSendToJailAndTheTurnPasses()
		{
			var h = new HostHarness();
			var p = h.P[0];
			Assert.Equal(new[] { 1, 1 }, G(h.Roll(p, 1, true)).GetData<int[]>("DICE"));
			var moved = h.Send(Host.ROLL_DICE_CHOICE, p, D("CHOICE", 0));
			Is(GameEvent.MOVE_TO_LOCATION, moved);
			Assert.Equal(2, p.PositionId);
			Assert.Equal(p.id, h.Send(Host.PLAYER_TURN_END, p).PlayerID);
			h.Roll(p, 4, true);
			h.Send(Host.ROLL_DICE_CHOICE, p, D("CHOICE", 0));
			Assert.Equal(p.id, h.Send(Host.PLAYER_TURN_END, p).PlayerID);
			Assert.Equal(Roll.GOTO_JAIL, G(h.Roll(p, 2, true)).GetData<Roll>("ROLL_RESULT_ACTION"));
			Assert.True(p.inJail);
			Assert.Equal(h.SpaceOf(SpaceType.JAIL), p.PositionId);
			var next = h.Send(Host.PLAYER_TURN_END, p);
			Is(GameEvent.PLAYER_TURN_START, next);
			Assert.Equal(h.P[1].id, next.PlayerID);
			// Passing GO pays the GO space's price.
			h.P[1].PositionId = 38;
			var passed = h.Land(h.P[1], 4);
			Assert.True(G(passed).GetData<bool>("PASSED_GO"));
			Assert.Equal(2, h.P[1].PositionId);
			Assert.Equal(1500 + h.Data.spaces[0].PurchasePrice, h.P[1].money);
		}

		[Fact]
		public void BuyingTakesThePriceAndGivesTheStampAndAFullSetGivesFirstClass()
		{
			var h = new HostHarness();
			var p = h.P[0];
			p.passports.Add(1);
			Assert.Equal((int)BoardSpaceAction.Purchase, G(h.Land(p, 3)).GetData<int>("ACTION"));
			var window = h.Send(Host.PURCHASE_CHOICE, p, D("LOCATION", 3, "PURCHASED", true, "PRICE", 60));
			Is(GameEvent.INTERRUPTIBLE_ACTION, window);
			Assert.Null(h.Pass(h.P[1], window));
			var bought = h.Pass(h.P[2], window);
			Is(GameEvent.PURCHASE_LOCATION, bought);
			Assert.Equal(1440, p.money);
			Assert.Equal(new[] { 1, 2, 100 }, p.passports);
			Assert.Equal(new[] { p.id.ToString() }, G(bought).GetData<string[]>("FullSetPlayers"));
			Assert.Equal(h.Data.firstClassPassportCount - 1, h.Board.FirstClassPassportCount);
		}

		[Fact]
		public void DecliningStartsAnAuctionThatTheTopBidWinsAndPays()
		{
			var h = new HostHarness();
			h.Land(h.P[0], 6);
			var auction = h.Send(Host.PURCHASE_CHOICE, h.P[0], D("LOCATION", 6, "PURCHASED", false));
			Is(GameEvent.AUCTION_START, auction);
			Assert.Equal(h.P[1].id, Auction(auction).currentPlayerBidding);
			auction = h.Bid(h.P[1], auction, 20);
			Assert.Equal(h.P[2].id, Auction(auction).currentPlayerBidding);
			auction = h.Bid(h.P[0], h.Bid(h.P[2], auction, 0), 40);
			var done = h.Bid(h.P[1], auction, 0);
			Is(GameEvent.AUCTION_COMPLETE, done);
			Assert.Equal(1460, h.P[0].money);
			Assert.Equal(new[] { 3 }, h.P[0].passports);
		}

		[Fact]
		public void AVisitorFeeGoesToTheOwnerAtFullSetRentAndAsAStampWhenMoneyIsShort()
		{
			var h = new HostHarness();
			var owner = h.P[1];
			owner.passports.Add(3);
			var landed = h.Land(h.P[0], 6);
			Assert.Equal(15, G(landed).GetData<int>("FEE"));
			Is(GameEvent.VISITOR_FEE_PAID, h.Send(Host.PAY_VISITOR_FEE, h.P[0], landed.Data));
			Assert.Equal((1485, 1515), (h.P[0].money, owner.money));
			// A whole group raises the fee to the set's full rent; short of it, the visitor's top stamp is paid.
			owner.passports.AddRange(new[] { 4, 5 });
			h.P[2].money = 10;
			h.P[2].passports.Add(1);
			landed = h.Land(h.P[2], 6);
			Assert.Equal(60, G(landed).GetData<int>("FEE"));
			Assert.Equal((int)VisitorFeeType.Passport, G(landed).GetData<int>("FEE_TYPE"));
			h.Send(Host.PAY_VISITOR_FEE, h.P[2], landed.Data);
			Assert.Empty(h.P[2].passports);
			Assert.Equal(new[] { 3, 4, 5, 1 }, owner.passports);
		}

		[Fact]
		public void JailIsLeftByPayingByAStampByDoublesAndByForceAfterThreeTries()
		{
			var h = new HostHarness();
			var p = h.P[0];
			void Jail() { p.inJail = true; p.PositionId = h.SpaceOf(SpaceType.JAIL); }
			Jail();
			var freed = h.Send(Host.Pay_TO_GET_OUT_OF_JAIL, p, D("USED_CARD", false));
			Is(GameEvent.GET_OUT_OF_JAIL, freed);
			Assert.True(G(freed).GetData<bool>("PAID_AND_SHOULD_REROLL"));
			Assert.Equal((false, 1400, h.SpaceOf(SpaceType.JUST_VISITING)), (p.inJail, p.money, p.PositionId));
			Assert.Equal(p.id, h.Send(Host.PLAYER_TURN_END, p, freed.Data).PlayerID); // paid: rolls again
			Jail();
			p.money = 50;
			p.passports.Add(1);
			h.Send(Host.Pay_TO_GET_OUT_OF_JAIL, p, D("USED_CARD", false));
			Assert.Equal((false, 50), (p.inJail, p.money));
			Assert.Empty(p.passports);
			Jail();
			Assert.Equal(Roll.ESCAPED_FROM_JAIL, G(h.Roll(p, 2, true)).GetData<Roll>("ROLL_RESULT_ACTION"));
			Assert.False(p.inJail);
			Jail();
			p.money = 500;
			Assert.Equal(new[] { Roll.MOVE, Roll.MOVE, Roll.FORCE_GET_OUT_OF_JAIL },
				new[] { 2, 3, 4 }.Select(d => G(h.Roll(p, d)).GetData<Roll>("ROLL_RESULT_ACTION")));
			var forced = h.Send(Host.FORCED_TO_PAY_TO_GET_OUT_OF_JAIL, p, D("USED_CARD", false));
			Assert.False(G(forced).GetData<bool>("PAID_AND_SHOULD_REROLL"));
			Assert.Equal((false, 400), (p.inJail, p.money));
			h.Send(Host.ROLL_DICE_CHOICE, p, D("CHOICE", 0));
			Assert.Equal(h.SpaceOf(SpaceType.JUST_VISITING) + 4, p.PositionId); // then moves by the last roll
		}

		[Fact]
		public void AnAirportFlightCostsItsFareAndLandsOnTheChosenSpace()
		{
			var h = new HostHarness();
			var p = h.P[0];
			Assert.Equal((int)BoardSpaceAction.TravelOnAirport, G(h.Land(p, h.SpaceOf(SpaceType.AIRPORT))).GetData<int>("ACTION"));
			var flown = h.Send(Host.AIRPORT_CHOICE, p, D("TAKE_PLANE", true, "LOCATION", 21));
			Is(GameEvent.MOVE_TO_LOCATION, flown);
			Assert.Equal((int)MoveType.Airport, G(flown).GetData<int>("MOVE_TYPE"));
			Assert.Equal((21, 1500 - GameDefines.Costs.AIRPORT_COST), (p.PositionId, p.money));
		}

		[Fact]
		public void TheSneakySwapperExchangesTopStamps()
		{
			var h = new HostHarness();
			var (p, other) = (h.P[0], h.P[1]);
			p.passports.Add(1);
			other.passports.Add(3);
			Assert.True(G(h.Roll(p, 4)).GetData<bool>("SWAPPER_ENABLED"));
			var window = h.Send(Host.ROLL_DICE_CHOICE, p, D("CHOICE", (int)RollDiceChoice.SneakySwapper, "SWAP_PLAYER_ID", other.id.ToString()));
			Assert.Equal(new[] { other.id }, Window(window).waitingOnPlayers);
			Is(GameEvent.SNEAKY_SWAPPER_USED, h.Pass(other, window));
			Assert.Equal((3, 1), (p.passports.Single(), other.passports.Single()));
		}

		[Fact]
		public void ACardFromEachDeckResolvesAndAStopCardCancelsTheActionUnderIt()
		{
			var h = new HostHarness();
			var (p0, p1, p2) = (h.P[0], h.P[1], h.P[2]);
			Array.ForEach(h.P, p => p.cards.Clear());
			// A Dalvatia card played at the start of a turn waits for every player, then takes the target's top stamp.
			p0.cards.Add((int)Card.eActionType.M_TakeTopStampFromOtherPlayer);
			p1.passports.Add(1);
			var window = h.Play(p0, Card.eActionType.M_TakeTopStampFromOtherPlayer, null, "FIRST_PID", p1.id.ToString());
			Assert.Null(h.Pass(p0, window));
			Assert.Null(h.Pass(p1, window));
			Is(GameEvent.E_TRANSFER, h.Pass(p2, window));
			Assert.Equal((1, 0), (p0.passports.Single(), p1.passports.Count));
			// A chance space draws the top chance card; playing it resolves it.
			h.Cards.Deserialize(D("0", D("__ap", new[] { (int)Card.eActionType.C_CollectFromTheBank }, "__dp", new int[0])));
			Assert.Equal((int)Card.eActionType.C_CollectFromTheBank, G(h.Land(p0, 4)).GetData<int>("CARD_ID"));
			Is(GameEvent.E_TRANSFER, h.Pass(p0, h.Play(p0, Card.eActionType.C_CollectFromTheBank)));
			Assert.Equal(1650, p0.money);
			// [Buy, buy-instead card, stop card] resolves to the buy: both cards are spent.
			p1.cards.Add((int)Card.eActionType.M_PurchaseStampInsteadOfOtherPlayer);
			p0.cards.Add((int)Card.eActionType.M_StopActionAgainstYou);
			h.Land(p0, 2);
			var buy = h.Send(Host.PURCHASE_CHOICE, p0, D("LOCATION", 6, "PURCHASED", true, "PRICE", 100));
			var steal = h.Play(p1, Card.eActionType.M_PurchaseStampInsteadOfOtherPlayer, buy);
			var stop = h.Play(p0, Card.eActionType.M_StopActionAgainstYou, steal);
			Assert.Null(h.Pass(p0, stop));
			Assert.Null(h.Pass(p1, stop));
			Is(GameEvent.PURCHASE_LOCATION, h.Pass(p2, stop));
			Assert.Equal(new[] { 1, 3 }, p0.passports);
			Assert.DoesNotContain((int)Card.eActionType.M_StopActionAgainstYou, p0.cards);
			Assert.DoesNotContain((int)Card.eActionType.M_PurchaseStampInsteadOfOtherPlayer, p1.cards);
			// A late answer to a window already closed ends nothing.
			Assert.Null(h.Pass(p2, buy));
		}

		[Fact]
		public void APassportTallEnoughEndsTheGameWithAPodium()
		{
			var h = new HostHarness();
			h.P[1].passports.AddRange(Enumerable.Range(13, 10));
			h.P[2].passports.Add(1);
			var end = h.Send(Host.PLAYER_TURN_END, h.P[0]);
			Is(GameEvent.END_GAME, end);
			Assert.Equal(h.P[1].id, end.PlayerID);
			Assert.Equal(new[] { h.P[1], h.P[2], h.P[0] }.Select(p => p.id.ToString()), G(end).GetData<string[]>("PODIUM_WINNER"));
			Assert.True(Game.inst.isGameOver && h.P[1].isWinner);
			Assert.Null(h.Send(Host.ROLL_DICE, h.P[0]));
		}
	}
}
