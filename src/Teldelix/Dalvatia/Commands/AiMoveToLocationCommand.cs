/*
 * Waits for an AI player's token to arrive, then acts on the board space action that Execute read
 * from the game data. Execute only subscribes to the token's Arrived event. OnTokenMoved
 * unsubscribes first, so each instance reacts to one arrival. It then either starts the matching
 * AI command with the same client and game data, or raises a host event itself.
 */
using UnityEngine;
using System.Collections.Generic;
using Teldelix.Combustion.Utilities;
using Teldelix.Dalvatia.Commands;
using Teldelix.Dalvatia.Defines;
using Teldelix.Dalvatia.Gameplay;
using Teldelix.Dalvatia.Networking;

namespace Teldelix.Dalvatia.Commands
{
	public class AiMoveToLocationCommand : IAiCommand
	{
		private Teldelix.Dalvatia.Clients.AiClient _client;
		private Teldelix.Dalvatia.Models.GameData _gameData;
		
		private Player _player;
		
		private MoveType _moveType;
		private BoardSpaceAction _action;
		
		private PlayerToken _playerToken;
		
		public AiMoveToLocationCommand() { }
		
		public void Execute(Teldelix.Dalvatia.Clients.AiClient gameClient, Teldelix.Dalvatia.Models.GameData gameData)
		{
			_client = gameClient;
			_gameData = gameData;
			
			_player = gameData.Player;

			
			_action = _gameData.GetData<BoardSpaceAction>(GameEventData.MoveToLocation.ACTION);
			_moveType = _gameData.GetData<MoveType>(GameEventData.MoveToLocation.MOVE_TYPE);
			
			_playerToken = _player.token;
			
			// The action is copied into a field before subscribing, so a later change to ACTION in
			// the shared game data does not change which branch runs on arrival.
			_playerToken.Arrived += OnTokenMoved;
		}
		
		private void OnTokenMoved()
		{
			_playerToken.Arrived -= OnTokenMoved;
			
			Teldelix.Dalvatia.Clients.AiClient.Print("Ai Token Arrived: " + _action);
					
			switch(_action)
			{
			case BoardSpaceAction.Purchase:
				new AiBuyLocationCommand().Execute(_client, _gameData);
				break;
				
			case BoardSpaceAction.PayRent:
				new AiPayVisitorFeeCommand().Execute(_client, _gameData);
				break;
				
			case BoardSpaceAction.GoToJail:
				// The turn ends 15 seconds later through OnJailAnimationComplete, with no other
				// host exchange.
				CoroutineUtils.Instance.WaitAndCallMethod(OnJailAnimationComplete, string.Empty, 15f);
				break;
				
			case BoardSpaceAction.GetOutOfJail:
				// ContainsData is checked first, so a missing flag takes the CHOICE 0 branch
				// instead of being read.
				if(_gameData.ContainsData("PAID_AND_SHOULD_REROLL") && _gameData.GetData<bool>("PAID_AND_SHOULD_REROLL"))
				{
					_client.network.RaiseEvent(NetworkEventType.Host, (int)GameEvents.Host.ROLL_DICE, _player.id);
				}
				else
				{
					_client.network.RaiseEvent(NetworkEventType.Host, (int)GameEvents.Host.ROLL_DICE_CHOICE, new Dictionary<string, object>() {{"CHOICE", 0}}, _player.id);
				}
				break;
				
			case BoardSpaceAction.PickUpChance:
			case BoardSpaceAction.PickUpDalvatia:
				
				new AiPickUpCardCommand().Execute(_client, _gameData);
				break;
				
			case BoardSpaceAction.TravelOnAirport:
				new AiAirportCommand().Execute(_client, _gameData);
				break;
				
			// Any action without its own case ends the turn immediately, with no delay.
			default:
				Teldelix.Dalvatia.Clients.AiClient.Print("AI Token Moved Ending Turn");
				_client.network.RaiseEvent(NetworkEventType.Host, (int)GameEvents.Host.PLAYER_TURN_END, _player.id);
				break;
			}
		}
		
		private void OnJailAnimationComplete(string data)
		{
			_client.network.RaiseEvent(NetworkEventType.Host, (int)GameEvents.Host.PLAYER_TURN_END, _player.id);
		}
	}
}
