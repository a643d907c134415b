/*
 * Decides whether an AI player buys the space it stands on. After 1.5 seconds it either asks to
 * play a held card or sends the host its purchase choice. Execute reads the player's position,
 * looks up that board space, records its price and whether the player's money covers it, and
 * SendPurchaseEvent reads those fields later. When a card request is sent, this call sends no
 * purchase choice.
 */
using UnityEngine;
using System.Collections.Generic;
using Teldelix.Combustion.Utilities;
using Teldelix.Dalvatia.Commands;
using Teldelix.Dalvatia.Defines;
using Teldelix.Dalvatia.Gameplay;
using Teldelix.Dalvatia.Managers;
using Teldelix.Dalvatia.Networking;

namespace Teldelix.Dalvatia.Commands
{
	/// <summary>
	/// AI behavior for determining when to purchase.
	/// </summary>
	public class AiBuyLocationCommand : IAiCommand
	{
		private Teldelix.Dalvatia.Clients.AiClient _gameClient;
		private Teldelix.Dalvatia.Models.GameData _gameData;

		private int _location;
		private BoardSpace _boardSpace;
		private int _purchasePrice;
		
		/// <summary>
		/// Execute overwrites this before the delayed send, so the initial true never reaches the
		/// host.
		/// </summary>
		private bool _purchased = true;
		
		public AiBuyLocationCommand() { }
		
		public void Execute(Teldelix.Dalvatia.Clients.AiClient gameClient, Teldelix.Dalvatia.Models.GameData gameData)
		{
			_gameClient = gameClient;
			_gameData = gameData;
			
			_location = _gameData.Player.PositionId;
			_boardSpace = _gameClient.boardManager.GetSpaceAtIndex(_location);

			// Money equal to the price counts as affordable.
			bool canPurchase = _gameData.Player.money >= _boardSpace.PurchasePrice;
			
			_purchasePrice = _boardSpace.PurchasePrice;
			
			if (canPurchase)
			{
				_purchased = true;
			}
			else
			{
				_purchased = false;
			}
			
			Teldelix.Dalvatia.Clients.AiClient.Print("Ai buying location: " + _purchased);
			
			CoroutineUtils.Instance.WaitAndCallMethod(SendPurchaseEvent, string.Empty, 1.5f);
		}
		
		private void SendPurchaseEvent(string data)
		{
			// The loop returns right after the first card request, so at most one card is played
			// and PURCHASE_CHOICE is then skipped.
			if(_gameData.Player.playableCards.Count > 0)
			{
				foreach(int cardId in _gameData.Player.playableCards)
				{
					switch(cardId)
					{
						case 103: //Cheaper Travel Ticket
						{
							// Example: a price of 250 plays the card whatever the money. A price
							// of 150 plays it with money 120, but not with money 90 (not above
							// 100) or money 160 (not below the price).
							if(_purchasePrice > 200 || ( _gameData.Player.money < _purchasePrice && _gameData.Player.money > 100))
							{
								Dictionary<string,object> cardSelectionData = new Dictionary<string, object>();
								cardSelectionData.Add("CARD_ID", cardId);
								
								_gameClient.RequestToPlayCard(cardSelectionData, _gameData.Player.id);
								return;
							}
								
							// When the test fails, the loop moves on to the next card; any other
							// card id matches no case and is skipped the same way.
							continue;
						}
					}
				}
			}
			
			Dictionary<string,object> purchaseEventData = new Dictionary<string, object>()
			                                               {
	                                                  		  { "LOCATION", _location },
	                                                  		  { "PURCHASED", _purchased }
	                                               		    };
			
			// A refusal carries only LOCATION and PURCHASED false; PRICE is added only when
			// buying.
			if (_purchased)
			{
				purchaseEventData.Add("PRICE", _purchasePrice);
			}
			
			Teldelix.Dalvatia.Clients.AiClient.Print("Send a purchase event.");
			
			_gameClient.network.RaiseEvent(NetworkEventType.Host, (int)GameEvents.Host.PURCHASE_CHOICE, purchaseEventData, _gameData.Player.id);
		}
	}
}
