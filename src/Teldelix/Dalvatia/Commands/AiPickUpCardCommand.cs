/*
 * Handles an AI player who drew a card. Execute reads the board action and card id, looks up the
 * card, and after four seconds either ends the turn or resolves a chance card. Chance cards are
 * handled by action type. Swap and buy-top actions pick target players through AiLogic and send
 * their ids with the card id. GetOutOfJailFree ends the turn. Every other action sends only the
 * card id. Each path ends in one host event or one card request.
 */
using UnityEngine;
using System.Collections.Generic;
using Teldelix.Combustion.Utilities;
using Teldelix.Dalvatia.Commands;
using Teldelix.Dalvatia.Defines;
using Teldelix.Dalvatia.Gameplay.Cards;
using Teldelix.Dalvatia.Networking;

namespace Teldelix.Dalvatia.Commands
{
	/// <summary>
	/// When an AI picks up a card, animations need to finish before ending the turn.
	/// For chance cards, more logic is needed.
	/// </summary>
	public class AiPickUpCardCommand : IAiCommand
	{
		private Player _player;
		
		private Teldelix.Dalvatia.Models.GameData _gameData;
		
		private Teldelix.Dalvatia.Clients.AiClient _client;
		
		private int _cardId;
		private Card _card;
		private Card.eCardType _cardType;
		
		public AiPickUpCardCommand() { }
		
		public void Execute(Teldelix.Dalvatia.Clients.AiClient gameClient, Teldelix.Dalvatia.Models.GameData gameData)
		{
			_client = gameClient;
			_gameData = gameData;
			_player = gameData.Player;
		 	BoardSpaceAction action = _gameData.GetData<BoardSpaceAction>(GameEventData.MoveToLocation.ACTION);
			_cardId = _gameData.GetData<int>(GameEventData.MoveToLocation.CARD_ID);

			// The card is looked up for every draw, but only the chance path reads it.
			_card = _client.cardManager.GetCardByID(_cardId);
			
			// Any action other than PickUpChance is treated as a Dalvatia card.
			_cardType = action == BoardSpaceAction.PickUpChance 
				? Card.eCardType.Chance 
				: Card.eCardType.Dalvatia;
			
			// The callback ignores the empty string; OnCardShown uses only the fields set above.
			CoroutineUtils.Instance.WaitAndCallMethod(OnCardShown, string.Empty, 4f);
		}
		
		private void OnCardShown(string data)
		{
			switch(_cardType)
			{
			case Card.eCardType.Dalvatia:
				_client.network.RaiseEvent(NetworkEventType.Host, (int)GameEvents.Host.PLAYER_TURN_END, _player.id);
				break;
			case Card.eCardType.Chance:
				ProcessChanceCard();
				break;
			}
		}
		
		private void ProcessChanceCard()
		{
			Dictionary<string,object> eventData = new Dictionary<string, object>();

			switch(_card.ActionType)
			{
			case Card.eActionType.C_SwapTwoPlayersPassports:
	            System.Guid firstPlayer;
	            System.Guid secondPlayer;
				// AiLogic fills both out ids; they are sent as strings under FIRST_PID and
				// SECOND_PID along with the card id.
				AiLogic.SwapTwoStamps(_client, _player.id, out firstPlayer, out secondPlayer);

				eventData.Add("CARD_ID", _card.id);
				eventData.Add("FIRST_PID", firstPlayer.ToString());
				eventData.Add("SECOND_PID", secondPlayer.ToString());
				_client.RequestToPlayCard( eventData, _player.id);
				break;
			case Card.eActionType.C_BuyTopPassportFromPlayer:
				Teldelix.Dalvatia.Clients.AiClient.Print("Process BuyTopStamp chance card:");
				// Only the result's player is sent, under FIRST_PID; this request carries no
				// second id.
				AiLogic.SwapResult swap = AiLogic.BuyTopStamp(_client, _player.id);

				eventData.Add("CARD_ID", _card.id);
				eventData.Add("FIRST_PID", swap.player.ToString());
				_client.RequestToPlayCard( eventData, _player.id);
				break;
			case Card.eActionType.C_GetOutOfJailFree:
				// No card request is sent for this action; the turn ends directly.
				_client.network.RaiseEvent(NetworkEventType.Host, (int)GameEvents.Host.PLAYER_TURN_END, _player.id);
				break;
			
			//Default action. AI will send play card request with just the Card_Id, instead of the player.
			case Card.eActionType.C_FirstClassBonus:
			case Card.eActionType.C_GoToJail:
			case Card.eActionType.C_AdvanceToGo:
			case Card.eActionType.C_PayHospitalFee:
			// Any action type not listed joins this branch, so a new chance action gets the
			// card-id-only request unless it is given its own case.
			default:
				eventData.Add("CARD_ID", _card.id);
				_client.RequestToPlayCard( eventData, _player.id);
				break;
			}
		}
	}
}
