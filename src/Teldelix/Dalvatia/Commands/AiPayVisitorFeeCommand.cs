/*
 * Handles an AI player landing on an owned space. After one second it either ends the turn or pays
 * the visitor fee, and if it holds card 110 it plays that card instead of paying. Execute reads
 * the owner id, fee type, fee and position from the game data and picks the callback.
 * DelayedPayFee forwards the whole game data dictionary to the host when no card is played.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using Teldelix.Combustion.Utilities;
using Teldelix.Dalvatia.Commands;
using Teldelix.Dalvatia.Defines;
using Teldelix.Dalvatia.Managers;
using Teldelix.Dalvatia.Networking;

namespace Teldelix.Dalvatia.Commands
{
	public class AiPayVisitorFeeCommand : IAiCommand
	{
		private Teldelix.Dalvatia.Clients.AiClient _gameClient;
		private Teldelix.Dalvatia.Models.GameData _gameData;
		
		private Guid _ownerId;
		private Guid _visitorId;
			
		private int _locationIndex;
		private VisitorFeeType _feeType;
		
		private int _visitorFee;
		
		public AiPayVisitorFeeCommand() { }
		
		public void Execute(Teldelix.Dalvatia.Clients.AiClient gameClient, Teldelix.Dalvatia.Models.GameData gameData)
		{
			_gameClient = gameClient;
			_gameData = gameData;
			
			// OWNER arrives as a string; the Guid constructor throws if that string is null or
			// badly formed.
			_ownerId = new Guid(_gameData.GetData<string>(GameEventData.MoveToLocation.OWNER));
			_visitorId = _gameData.Player.id;
			
			_feeType = _gameData.GetData<VisitorFeeType>(GameEventData.MoveToLocation.FEE_TYPE);
			
			_locationIndex = _gameData.Player.PositionId;
			_visitorFee = _gameData.GetData<int>(GameEventData.MoveToLocation.FEE);
			
			//Test if this player owns this property, or if theo wner is in jail.
			if(_visitorId == _ownerId ||  Game.inst.playerManager[_ownerId].inJail == true)
			{
				//the player owns the property, end turn.
				CoroutineUtils.Instance.WaitAndCallMethod(DelayedEndTurn, string.Empty, 1f);
			}
			else
			{
				// The fee path runs only when the visitor is not the owner and the owner is not in
				// jail; both paths wait one second.
				CoroutineUtils.Instance.WaitAndCallMethod(DelayedPayFee, string.Empty, 1f);
			}
		}
		
		private void DelayedEndTurn(string data)
		{
			_gameClient.network.RaiseEvent(NetworkEventType.Host, (int)GameEvents.Host.PLAYER_TURN_END, _visitorId);
		}
		
		private void DelayedPayFee(string data)
		{
			// The first card 110 found is requested and the method returns, so PAY_VISITOR_FEE is
			// not raised in that case; other card ids are ignored.
			if(_gameData.Player.playableCards.Count > 0)
			{
				foreach(int cardId in _gameData.Player.playableCards)
				{
					switch(cardId)
					{
						case 110: //Rent is too High
						{
				            Dictionary<string,object> cardSelectionData = new Dictionary<string, object>()
				                                                  		  {
	                                                                      		{ "CARD_ID", cardId }
				                                                  		  };
				            
				            _gameClient.RequestToPlayCard(cardSelectionData, _visitorId);
							
							return;
						}
					}
				}
			}
			
			//No cards played, Pay fee the normal way.
			_gameClient.network.RaiseEvent(NetworkEventType.Host, (int)GameEvents.Host.PAY_VISITOR_FEE, _gameData.AsDictionary, _visitorId);
		}
	}
}
