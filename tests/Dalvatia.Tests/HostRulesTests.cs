using System;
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
	/// <summary>The host's rules that no local game reaches, through GameHost over the LocalClient, with the game's board and card data.</summary>
	public class HostRulesTests
	{
		static void Is(GameEvent expected, NetworkEvent e) => Assert.Equal((int)expected, e.EventID);

		[Fact]
		public void ARollPassingGoPaysTheGoSpacesPriceAndThreeDoublesSendToJailAndTheTurnPasses()
		{
			var h = new HostHarness();
			var p = h.P[0];
			h.Roll(p, 1, true);
			h.Send(Host.ROLL_DICE_CHOICE, p, D("CHOICE", 0));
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
		public void AStampIsPaidWhenMoneyIsShortForAVisitorFeeOrToLeaveJail()
		{
			var h = new HostHarness();
			var (p, owner) = (h.P[0], h.P[1]);
			owner.passports.AddRange(new[] { 3, 4, 5 });
			p.money = 10;
			p.passports.Add(1);
			var landed = h.Land(p, 6);
			Assert.Equal(60, G(landed).GetData<int>("FEE"));
			Assert.Equal((int)VisitorFeeType.Passport, G(landed).GetData<int>("FEE_TYPE"));
			h.Send(Host.PAY_VISITOR_FEE, p, landed.Data);
			Assert.Empty(p.passports);
			Assert.Equal(new[] { 3, 4, 5, 1 }, owner.passports);
			// Short of the jail fee, the top stamp pays it.
			p.inJail = true;
			p.PositionId = h.SpaceOf(SpaceType.JAIL);
			p.passports.Add(2);
			h.Send(Host.Pay_TO_GET_OUT_OF_JAIL, p, D("USED_CARD", false));
			Assert.Equal((false, 10), (p.inJail, p.money));
			Assert.Empty(p.passports);
		}

		[Fact]
		public void AStopCardCancelsTheActionUnderItAndALateAnswerEndsNothing()
		{
			var h = new HostHarness();
			var (p0, p1, p2) = (h.P[0], h.P[1], h.P[2]);
			Array.ForEach(h.P, p => p.cards.Clear());
			// [Buy, buy-instead card, stop card] resolves to the buy: both cards are spent.
			p1.cards.Add((int)Card.eActionType.M_PurchaseStampInsteadOfOtherPlayer);
			p0.cards.Add((int)Card.eActionType.M_StopActionAgainstYou);
			h.Land(p0, 6);
			var buy = h.Send(Host.PURCHASE_CHOICE, p0, D("LOCATION", 6, "PURCHASED", true, "PRICE", 100));
			var steal = h.Play(p1, Card.eActionType.M_PurchaseStampInsteadOfOtherPlayer, buy);
			var stop = h.Play(p0, Card.eActionType.M_StopActionAgainstYou, steal);
			Assert.Null(h.Pass(p0, stop));
			Assert.Null(h.Pass(p1, stop));
			Is(GameEvent.PURCHASE_LOCATION, h.Pass(p2, stop));
			Assert.Equal(new[] { 3 }, p0.passports);
			Assert.DoesNotContain((int)Card.eActionType.M_StopActionAgainstYou, p0.cards);
			Assert.DoesNotContain((int)Card.eActionType.M_PurchaseStampInsteadOfOtherPlayer, p1.cards);
			// A late answer to a window already closed ends nothing.
			Assert.Null(h.Pass(p2, buy));
			// A stop card played on no action cancels nothing: it is spent when its window closes, and the turn passes.
			p0.cards.Add((int)Card.eActionType.M_StopActionAgainstYou);
			var alone = h.Play(p0, Card.eActionType.M_StopActionAgainstYou);
			Assert.Null(h.Pass(p0, alone));
			Assert.Null(h.Pass(p1, alone));
			Is(GameEvent.PLAYER_TURN_START, h.Pass(p2, alone));
			Assert.DoesNotContain((int)Card.eActionType.M_StopActionAgainstYou, p0.cards);
		}

		[Fact]
		public void ARejoinRequestDuringAnAuctionLeavesTheAuctionRunning()
		{
			var h = new HostHarness();
			h.Land(h.P[0], 6);
			Is(GameEvent.AUCTION_START, h.Send(Host.PURCHASE_CHOICE, h.P[0], D("LOCATION", 6, "PURCHASED", false)));
			Is(GameEvent.PLAYER_REJOIN, h.Send(Host.REJOIN_REQUESTED, h.P[1]));
			Assert.NotEmpty(Game.inst.StateData.AuctionData);
		}
	}
}
