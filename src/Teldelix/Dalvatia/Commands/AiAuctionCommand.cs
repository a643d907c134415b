using UnityEngine;
using System.Collections.Generic;
using Teldelix.Combustion.Utilities;
using Teldelix.Dalvatia.Commands;
using Teldelix.Dalvatia.Networking;

using Teldelix.Dalvatia.Defines;
using eAuctionChoice = Teldelix.Dalvatia.Defines.GameEventData.Auction.eAuctionChoice;
using Teldelix.Dalvatia.Gameplay;
using Teldelix.Dalvatia.Managers;
using Teldelix.Dalvatia.Models;
using System;

namespace Teldelix.Dalvatia.Commands
{
	public class AiAuctionCommand : IAiCommand
	{
		private Teldelix.Dalvatia.Clients.AiClient _gameClient;
		
		private Dictionary<PropertyGroup, List<PropertyPassport>> _propertyGroups;
		
		/// <summary>
		/// Cached AuctionData for the current Auction in progress.
		/// </summary>
		private readonly AuctionData _auctionData = new AuctionData();
		
		/// <summary>
		/// The player that started the auction. If this is an AI, the AI will hold onto the stamp
		/// until it has either won the auction, or the auction is over, at which point it will add
		/// the stamp to its collection.
		/// </summary>
		private Player _auctionPlayer;
		
		
		public AiAuctionCommand() { }
		
		/// <summary>
		/// Execute one time when AI starts the Auction.
		/// </summary>
		/// <param name="gameClient"></param>
		/// <param name="gameData"></param>
		public void Execute(Teldelix.Dalvatia.Clients.AiClient gameClient, Teldelix.Dalvatia.Models.GameData gameData)
		{
			_gameClient = gameClient;
			
			// Property groups are cached once per auction and reused for every full-set check
			// while bidding.
			_propertyGroups = _gameClient.boardManager.GetAllPropertyGroups();
			
			//Who Started the Auction.
			_auctionPlayer = gameData.Player;
			Teldelix.Dalvatia.Clients.AiClient.Print("Auction Started by: " + _auctionPlayer.name);
			
			UpdateAuction(gameData);
		}
		

		/// <summary>
		/// Takes over the auction for a kicked player if it is that player's turn to bid.
		/// </summary>
		/// <param name="auctionData">Auction data.</param>
		/// <param name="kickedPlayer">Player the AI takes over for.</param>
		public void ResumeAsAI(Dictionary<string,object> auctionData, Player kickedPlayer)
		{
			Teldelix.Dalvatia.Models.GameData gameData = new Teldelix.Dalvatia.Models.GameData(auctionData);
			_auctionData.Update(gameData.GetAsAuctionData(GameEventData.Auction.AUCTION_DATA));
			
			Player activePlayer = Game.inst.playerManager[_auctionData.currentPlayerBidding];
			//Check if AI is up.
			if (kickedPlayer.id == activePlayer.id)
			{
				CoroutineUtils.Instance.WaitAndCallMethod(ProcessAuctionData, string.Empty, 0.5f);
			}
		}

		/// <summary>
		/// Updates the auction.
		/// </summary>
		/// <param name="gameData">Game data.</param>
		public void UpdateAuction(GameData gameData)
		{
			//Grab the 	Auction Data.
			_auctionData.Update(gameData.GetAsAuctionData(GameEventData.Auction.AUCTION_DATA));
			
			//Determine whether we should bid on the stamp, and what our bid should be.
			
			//Grab active player.
			Player activePlayer = Game.inst.playerManager[_auctionData.currentPlayerBidding];
			
			if(activePlayer.isAI)
			{
				//AI decides after a random delay of 1 to 4 seconds.
				//AI Triggers Next Step.
				
				float delay = UnityEngine.Random.value * 3 + 1;
				CoroutineUtils.Instance.WaitAndCallMethod(ProcessAuctionData, string.Empty, delay );	
			}
		}
		
		public void CompleteAuction(GameData gameData)
		{
			Teldelix.Dalvatia.Clients.AiClient.Print("Auction Complete");
			//Update data one last time to get an accurate read on the results.
			_auctionData.Update(gameData.GetAsAuctionData(GameEventData.Auction.AUCTION_DATA));
			
			// An empty highest bidder means nobody bid.
			if(_auctionData.highestBidder != Guid.Empty)
			{
				Player winner = gameData.GetAsPlayer("WINNING_PLAYER");
				
				Teldelix.Dalvatia.Clients.AiClient.Print("Auction Winner: " + winner.name);
				
				//If the auction was started by an AI player, force the AI end turn now that the passport awarded.
				if(_auctionPlayer.isAI)
				{			
					Teldelix.Dalvatia.Clients.AiClient.Print("Auction started an won by AI, starting AiLocationBoughtCommand.");
					AiLocationBoughtCommand lbc = new AiLocationBoughtCommand();
					lbc.Execute(_gameClient, gameData);
				}
			}
			else
			{
				//No bids made, auction processing complete.
				//Tell the Host we are done.
				if(gameData.Player.isAI)
				{
					_gameClient.network.RaiseEvent(NetworkEventType.Host, (int)GameEvents.Host.PLAYER_TURN_END, gameData.Player.id);
				}
			} 
			
		}
		
		private void ProcessAuctionData(string param)
		{
			Player bidder = Game.inst.playerManager[_auctionData.currentPlayerBidding];
			Player highestBidder = null;
			//double-check
			if(_auctionData.highestBidder != Guid.Empty)
			{
				highestBidder = Game.inst.playerManager[_auctionData.highestBidder];	
			}
			int highestOffer = _auctionData.highestBid;
			
			int passportId = _auctionData.passportId;
			
			PropertyPassport pGroup = _gameClient.boardManager.GetPropertyPassport(passportId);		
			PropertySetInfo info = _gameClient.boardManager.GetPropertySetInfo(pGroup.PropertyGroup);
			
			BoardSpace space = _gameClient.boardManager.GetSpaceAtIndex(pGroup.BoardSpaceId);
			
			int currentMoney = bidder.money;
			
			// Whether winning this stamp completes the bidder's set feeds both the win check and
			// the bid weighting below.
			bool willAIGetFullSet = AiLogic.WillPlayerGetFullSet(_gameClient, bidder.id, passportId, false, _propertyGroups);
			bool willAIWin = PassportController.WillPlayerWinWithStamp(bidder, pGroup.StampSize, willAIGetFullSet);
			
			if(willAIWin)
			{
				//Will Player win the game with his bet. Set bet to player max.
				Teldelix.Dalvatia.Clients.AiClient.Print("AI Player " + bidder.name + " about to win, bidding all my money: " + currentMoney);
				OnBid(bidder.id, currentMoney);			
			}
			else
			{		
				//How much are we willing to offer for this stamp?
				//Buy the stamp if we don't already have the highest bid
				if(highestOffer < space.PurchasePrice)
				{
					// Caps the budget at the purchase price while the price is still above the
					// current high bid.
					if(space.PurchasePrice < currentMoney)
					{
						//Bid up to this cost to purchase space. Modifier based on stamp size.
						currentMoney = space.PurchasePrice;
					}
					
					// Bids move in steps of 20; for example a budget of 300 over a high bid of 100
					// gives 10 steps, and a 30% pick bids 3*20+100 = 160.
					int maxIncrement = (currentMoney - highestOffer) / 20;
					int bidTotal = CalculateBet( maxIncrement ) * 20 + highestOffer;
					
					Teldelix.Dalvatia.Clients.AiClient.Print("AI Player " + bidder.name + " bidding: " + bidTotal);
					
					OnBid(bidder.id, bidTotal);
				}
				else
				{
					//Highest bid already meets the purchase price of the space
					
					bool willHighestBidderGetFullSet = AiLogic.WillPlayerGetFullSet(_gameClient, highestBidder.id, passportId, false, _propertyGroups);
					bool willHighestBidderWin = PassportController.WillPlayerWinWithStamp(highestBidder, pGroup.StampSize, willHighestBidderGetFullSet);
					
					//Figure about about how much we should pay, are we willing to wait?
					
					float msAuctionEffectiveness = 0.0f;
					
					// The weight grows with stamp size, 0.2 per size step, plus 0.05 per step for
					// each side that would complete a set.
					msAuctionEffectiveness = (int)pGroup.StampSize * 0.2f;
					
					if(willAIGetFullSet)
					{
						msAuctionEffectiveness += (int)pGroup.StampSize * 0.05f;
					}
					
					if(willHighestBidderGetFullSet)
					{
						msAuctionEffectiveness += (int)pGroup.StampSize * 0.05f;
					}
					
					if(willHighestBidderWin)
					{
						// Replaces the weight instead of adding to it, so a threatened loss always
						// overrides the stamp-size weighting.
						msAuctionEffectiveness = 1.5f; //highest value 150%. Player is close to winning, an AI will bid if it wants to win.
					}
					
					Teldelix.Dalvatia.Clients.AiClient.Print("Highest Bid is more than the Stamp cost, auction effectiveness: " + msAuctionEffectiveness + " for Player: " + bidder.name );
					
					// A weight of 1 or more makes this branch certain, so the AI then always
					// considers bidding.
					if(UnityEngine.Random.value < msAuctionEffectiveness)
					{
						//We think it's too expensive. Base it on a percentage of the stamps cost.
						int maxSpend = Mathf.CeilToInt(((space.PurchasePrice / 20) * msAuctionEffectiveness));
						
						int maxAuctionCost = space.PurchasePrice + (maxSpend * 20);
						
						//test if maxSpend is more than we want to go
						if(maxAuctionCost < currentMoney)
						{
							currentMoney = maxAuctionCost;
						}
						
						//Test if we've exceeded our bid limit.
						if(highestOffer >= currentMoney)
						{
							//Exceeded bid, pass.
							Teldelix.Dalvatia.Clients.AiClient.Print("AI Player " + bidder.name + " passing.");
							OnPass( bidder.id );
							return;
						}					
						
						int maxIncrement = (currentMoney - highestOffer) / 20;
						int bidTotal = CalculateBet(maxIncrement) * 20 + highestOffer;
						
						Teldelix.Dalvatia.Clients.AiClient.Print("AI Player " + bidder.name + " bidding: " + bidTotal);
						OnBid(bidder.id, bidTotal);
					}
					else
					{
						//Pass
						Teldelix.Dalvatia.Clients.AiClient.Print("AI Player " + bidder.name + " passing.");
						OnPass( bidder.id );
					}				
				}
			}	
		}
		
		/// <summary>
		/// Picks a random share of the available bid increments.
		/// </summary>
		/// <param name="maxIncrement">Largest number of increments the AI may bid.</param>
		private int CalculateBet(int maxIncrement)
		{
			float cialdini = UnityEngine.Random.value;
			
			float percentage = 0.0f; 
			
			// Below 0.05 the percentage stays 0, so the bid equals the current highest offer: a pass.
			if(cialdini > 0.6f)
			{
				percentage = 0.1f; //10%
			}
			else if(cialdini > 0.3f)
			{
				percentage = 0.3f; //30%
			}
			else if(cialdini > 0.15f)
			{
				percentage = 0.5f; //50%
			}
			else if(cialdini > 0.05f)
			{
				percentage = 1.0f;
			}
			
			// Rounds up, so any non-zero share of at least one step bids at least one step.
			return Mathf.CeilToInt(maxIncrement * percentage);
		}
		
		private void OnBid( Guid playerId, int bid )
		{
			// A bid that does not beat the current high bid is a pass.
			if(bid <= _auctionData.highestBid)
			{
				OnPass(playerId);
				return;
			}
			
			//Update Autioneer Bid.
			Dictionary<string,object> eventData = new Dictionary<string, object>();
			
			_auctionData.highestBid = bid;
			_auctionData.highestBidder = playerId;
			
			eventData.Add(GameEventData.Auction.AUCTION_DATA, _auctionData.Serialize());
			eventData.Add(GameEventData.Auction.PLAYER_CHOICE, eAuctionChoice.BID);
			eventData.Add(GameEventData.Auction.PLAYER_BID, bid);
			
			//post the event, on callback, update everyone and wait for next player choice.
			_gameClient.network.RaiseEvent( NetworkEventType.Host, (int)GameEvents.Host.AUCTION_UPDATE, eventData, playerId);
		}
		
		private void OnPass( Guid playerId )
		{
			Dictionary<string,object> eventData = new Dictionary<string, object>();
			eventData.Add(GameEventData.Auction.AUCTION_DATA, _auctionData.Serialize());
			eventData.Add(GameEventData.Auction.PLAYER_CHOICE, eAuctionChoice.PASS);
			
			//post the event, on callback, update everyone and wait for next player choice.
			_gameClient.network.RaiseEvent( NetworkEventType.Host, (int)GameEvents.Host.AUCTION_UPDATE, eventData, playerId);
		}
	}
}
