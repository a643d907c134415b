using System;
using System.Collections.Generic;

using Teldelix.Combustion.Utilities;
using Teldelix.Dalvatia.Defines;
using Teldelix.Dalvatia.Gameplay;
using Teldelix.Dalvatia.Gameplay.Cards;
using Teldelix.Dalvatia.Models;
using UnityEngine;

namespace Teldelix.Dalvatia.Managers
{
	/// <summary>
	/// A stack of interruptible actions. Index 0 is the action that started the chain, and the last
	/// entry is the most recent response to it.
	/// </summary>
	public class InterruptibleActionManager
	{
		List<InteruptableAction> _actions = new List<InteruptableAction>();
	
		private readonly CardManager _cardManager;
		private readonly BoardManager _boardManager;
		
		public InterruptibleActionManager(CardManager cardManager, BoardManager boardManager)
		{
			_cardManager = cardManager;
			_boardManager = boardManager;
		}
		
		public InteruptableAction LatestAction
		{
			get
			{
				if (_actions.Count > 0)
					return _actions[_actions.Count - 1];
				return null;
			}
		}
	
		public InteruptableAction OriginatingAction
		{
			get
			{
				if (_actions.Count > 0)
					return _actions[0];
				return null;
			}
		}
		
		public void ClearActionList()
		{
			_actions.Clear();
		}

		/// <summary>
		/// Copies the items across, so later changes to actionsList do not alter this stack.
		/// </summary>
		public void PopulateActionList(List<InteruptableAction> actionsList)
		{
			_actions.Clear();
			
			for (int i = 0; (i < actionsList.Count); ++i)
				_actions.Add(actionsList[i]);
		}
		
		/// <summary>
		/// Builds the action for the event, removes kicked players from its target and waiting
		/// lists, pushes it on the stack and returns it. Returns null only when a card play ends
		/// with a null target list.
		/// </summary>
		public InteruptableAction CreateInteruptibleAction(GameEvents.Host gameEvent, Models.GameData data, Player clientPlayer, Card card)
		{
			InteruptableAction newAction = new InteruptableAction()
			{
				id = Guid.NewGuid(), 
				sourcePlayerId = clientPlayer.id, 
				waitTime = GameUtils.GetTimerDuration(gameEvent), 
				gameData = new Models.GameData(data.AsDictionary),
				gameEvent = gameEvent
			};
			
			if (gameEvent == GameEvents.Host.PURCHASE_CHOICE)
			{
				newAction.actionType = InteruptableAction.eInteruptableActionType.BuyStamp;
				// Every player except the buyer may respond, and the action waits on all of them.
				newAction.targetPlayers = Game.inst.playerManager.GetAllPlayerIds(clientPlayer.id);
				newAction.waitingOnPlayers = Game.inst.playerManager.GetAllPlayerIds(clientPlayer.id);
				
				List<int> playableCards = new List<int>();
				
				if (data.ContainsData("LOCATION"))
				{
					int location = data.GetData<int>("LOCATION");
					BoardSpace space = _boardManager.GetSpaceAtIndex(location);
					
					if (space != null)
					{
						// Reaction cards are offered only when another player exists to use them.
						if (Game.inst.playerManager.Count > 1)
						{
							switch (space.Type)
							{
								case SpaceType.CITY:
									playableCards.AddRange(_cardManager.GetPlayableCards(CardCondition.OtherPlayerBuysStamp));
									break;
									
								case SpaceType.FIRST_CLASS:
									playableCards.AddRange(_cardManager.GetPlayableCards(CardCondition.BuyFirstClassStamp));
									break;
							}
						}
					}
				}
				
				newAction.playableCards = playableCards;
			}
			else if (gameEvent == GameEvents.Host.ROLL_DICE_CHOICE)
			{
				//Convert to string then to guid
				string swapPlayerId = data.GetData<string>("SWAP_PLAYER_ID");
				newAction.actionType = InteruptableAction.eInteruptableActionType.SneakySwapper;
				newAction.targetPlayers = new List<Guid>() { new Guid(swapPlayerId) };
				// Only the swap target can respond to a dice choice.
				newAction.waitingOnPlayers = new List<Guid>() { new Guid(swapPlayerId) };
				newAction.playableCards = _cardManager.GetPlayableCards(CardCondition.StopAction);
			}
			else if (gameEvent == GameEvents.Host.REQUEST_PLAY_CARD && card != null)
			{
				newAction.actionType = InteruptableAction.eInteruptableActionType.CardPlayed;
				newAction.cardActionType = card.ActionType;
				
				List<Guid> targetPlayers = new List<Guid>();
				// By default the action waits on every player, including the one playing the card.
				// Cases replace this list only where they set waitingPlayers.
				List<Guid> waitingPlayers = Game.inst.playerManager.GetAllPlayerIds();
				List<int> playableCards = new List<int>();
				
				switch (card.ActionType)
				{
					case Card.eActionType.C_SwapTwoPlayersPassports:
					{
						// When both ids are present and non-empty, both players are targets. If
						// either id is empty, the card player becomes the only target, but the
						// action still waits on all players.
						if (data.ContainsData("FIRST_PID") && data.ContainsData("SECOND_PID"))
						{
							List<Guid> validTargetPlayers = new List<Guid>();
							List<Guid> waitingOnPlayers = new List<Guid>();
							
							Guid firstPlayerId = new Guid(data.GetData<string>("FIRST_PID"));
							Guid secondPlayerId = new Guid(data.GetData<string>("SECOND_PID"));
							
							// valid swap
							if (firstPlayerId != Guid.Empty && secondPlayerId != Guid.Empty)
							{
								validTargetPlayers.Add(firstPlayerId);
								validTargetPlayers.Add(secondPlayerId);
								waitingOnPlayers.Add(firstPlayerId);
								waitingOnPlayers.Add(secondPlayerId);
								
								targetPlayers = validTargetPlayers;
								playableCards = _cardManager.GetPlayableCards(CardCondition.StopAction);
							}
							else
							{
								// automatically succeed if can't select a target
								targetPlayers = new List<Guid>() { clientPlayer.id };
							}
						}
						else
						{
							// automatically succeed if can't select a target
							targetPlayers = new List<Guid>() { clientPlayer.id };
							// If the ids are missing, only the card player is targeted and waited
							// on, so the card resolves without opposition.
							waitingPlayers = new List<Guid>() { clientPlayer.id };
						}
						break;
					}
						
					case Card.eActionType.M_SwapTopStampsWithOtherPlayer:
					case Card.eActionType.M_TakeTopStampFromOtherPlayer:
					case Card.eActionType.C_BuyTopPassportFromPlayer:
					case Card.eActionType.C_HighestRollerGetsMoney:
					{
						if (data.ContainsData("FIRST_PID"))
						{
							List<Guid> validTargetPlayers = new List<Guid>() { new Guid(data.GetData<string>("FIRST_PID")) };
							List<Guid> waitingOnPlayers = new List<Guid>() { new Guid(data.GetData<string>("FIRST_PID")) };
							
							if (validTargetPlayers[0] != Guid.Empty && waitingOnPlayers[0] != Guid.Empty) 
							{
								targetPlayers = validTargetPlayers;
								playableCards = _cardManager.GetPlayableCards(CardCondition.StopAction);
							}
							else
							{
								// automatically succeed if can't select a target
								targetPlayers = new List<Guid>() { clientPlayer.id };
							}
						}
						else
						{
							// automatically succeed if can't select a target
							targetPlayers = new List<Guid>() { clientPlayer.id };
						}
						break;
					}
		
					case Card.eActionType.M_StealFirstClassPassport:
					{
						// Targets whoever's turn it is, read from the shared state data.
						targetPlayers = new List<Guid>() { Game.inst.StateData.CurrentPlayersTurn };
						playableCards = _cardManager.GetPlayableCards(CardCondition.StopAction);
						break;
					}
						
					case Card.eActionType.C_GetMoneyFromAllPlayers:
					{
						targetPlayers = Game.inst.playerManager.GetAllPlayerIds(clientPlayer.id);
						playableCards = _cardManager.GetPlayableCards(CardCondition.StopAction);
						break;
					}
		
					case Card.eActionType.M_PurchasePropertyForLess:
					{
						targetPlayers = Game.inst.playerManager.GetAllPlayerIds(clientPlayer.id);
						playableCards = _cardManager.GetPlayableCards(CardCondition.OtherPlayerBuysStamp);
						break;
					}
						
					case Card.eActionType.M_PurchaseStampInsteadOfOtherPlayer:
					{
						Guid playerId = Game.inst.StateData.CurrentPlayersTurn;
						targetPlayers = new List<Guid>() { playerId };
						playableCards = _cardManager.GetPlayableCards(CardCondition.StopAction);
						break;
					}
		
					case Card.eActionType.M_ReturnTopStampsToBoard:
					{
						targetPlayers = Game.inst.playerManager.GetAllPlayerIds();
						playableCards = _cardManager.GetPlayableCards(CardCondition.StopAction);
						break;
					}
						
					case Card.eActionType.M_MostPassportsPaysYou:
					{
						// The card player is passed in, so they are excluded from the count of
						// most stamps.
						targetPlayers = Game.inst.playerManager.GetPlayerIdsWithMostStamps(clientPlayer.id);
						playableCards = _cardManager.GetPlayableCards(CardCondition.StopAction);
						break;
					}
					
					case Card.eActionType.M_ReverseVisitorFee:
					{
						int passportId = _boardManager.GetPassportIdByPropertyIndex(clientPlayer.PositionId); 
						Player passportHolder = _boardManager.GetOwnerByPassportId(passportId);
						
						// Targets the owner of the passport for the space the card player stands
						// on.
						targetPlayers = new List<Guid>() { passportHolder.id };
						playableCards = _cardManager.GetPlayableCards(CardCondition.StopAction);
						break;
					}
								
					// Needed for only stop action against you cards
					case Card.eActionType.M_StopActionAgainstYou:
					case Card.eActionType.M_StopActionAgainstYouToronto:
					case Card.eActionType.M_StopActionAgainstYouBarcelona:
					{
						// Targets the source of the action being stopped, which is the current top
						// of the stack before this action is pushed. On an empty stack the target
						// list stays empty, so the 3-second wait below applies.
						if (_actions != null && _actions.Count > 0)
						{
							targetPlayers = new List<Guid>(){ _actions[_actions.Count - 1].sourcePlayerId };
						}
						break;
					}
					
					default:
						targetPlayers = new List<Guid>() { clientPlayer.id };
						waitingPlayers = new List<Guid>() { clientPlayer.id };
						break;
				}
				
				if (targetPlayers != null)
				{
					newAction.targetPlayers = targetPlayers;
					newAction.waitingOnPlayers = waitingPlayers;
					newAction.playableCards = playableCards;
					
					// Automatically succeed, since there is no available targets
					if (targetPlayers.Count == 0)
						newAction.waitTime = 3f;
					
					Game.inst.playerManager.SetPlayersPlayableCards(
						clientPlayer.id,
						targetPlayers,
						playableCards,
						false,
						_boardManager
					);
				}
				else
				{
					newAction = null;
				}
			}
			
			if (newAction != null)
			{
				// Strip out any kicked out ids. 
				newAction.targetPlayers.RemoveAll(playerId => Game.inst.StateData.KickedPlayers.Contains(playerId));
				newAction.waitingOnPlayers.RemoveAll(playerId => Game.inst.StateData.KickedPlayers.Contains(playerId));
				
				// Add to action stack
				_actions.Add(newAction);
			}
			return newAction;
		}
	
		/// <summary>
		/// Records that the client has responded to the latest action and returns how many players
		/// are still pending, or -1 when id is not the latest action (a stale answer).
		/// </summary>
		public int UpdateWaitingPlayers(Guid id, Player clientPlayer)
		{
			int waitingOnCount = -1;
			if (LatestAction != null && LatestAction.id == id)
			{
				LatestAction.waitingOnPlayers.Remove(clientPlayer.id);
				waitingOnCount = LatestAction.waitingOnPlayers.Count;
			}
			return waitingOnCount;
		}
		
		/// <summary>
		/// Walks from the top of the stack down and returns the first action that still takes
		/// effect. A stop card cancels the action directly beneath it. Both cards are removed from
		/// their owners and discarded, and the walk skips past them. Example: the stack [Buy,
		/// CardA, Stop] resolves to Buy.
		/// </summary>
		public InteruptableAction ResolveActionStack() 
		{
			InteruptableAction outAction = null;
			if (_actions != null && _actions.Count > 0)
			{
				List<Guid> kickedPlayerIds = Game.inst.StateData.KickedPlayers;
	
				// If the player who triggered the action was removed, then just forget the whole thing
				for (int i = 0; i < kickedPlayerIds.Count; ++i)
				{
					// If the player who started the chain was kicked, the whole chain is dropped,
					// both here and in the shared state data.
					if (_actions[0].sourcePlayerId.Equals(kickedPlayerIds[i]))
					{
						Game.inst.StateData.InterruptibleActions.Clear();
						_actions.Clear();
						break;
					}
				}
				
				// start at the end of the stack of actions
				for (int i = _actions.Count - 1; i >= 0; --i)
				{
					// If that player has been kicked, remove them.
					if (kickedPlayerIds.Contains(_actions[i].sourcePlayerId))
					{
						int itemsToRemove = _actions.Count - i;
						_actions.RemoveRange(i, itemsToRemove);
						
						// The stack from here up is gone; go on with the entry below it.
						continue;
					}
	
					switch (_actions[i].actionType)
					{
						case InteruptableAction.eInteruptableActionType.BuyStamp:
						case InteruptableAction.eInteruptableActionType.SneakySwapper:
							outAction = _actions[i];
							break;
	
						case InteruptableAction.eInteruptableActionType.CardPlayed:
							if (_actions[i].cardActionType == Card.eActionType.M_StopActionAgainstYou || 
								_actions[i].cardActionType == Card.eActionType.M_StopActionAgainstYouBarcelona || 
								_actions[i].cardActionType == Card.eActionType.M_StopActionAgainstYouToronto)
							{
								// x = 0 is the stop card and x = 1 is the action it cancels, if any:
								// a stop card at the bottom of the stack cancels nothing.
								for (int x = 0; x < 2 && x <= i; ++x)
								{
									Player curPlayer = Game.inst.playerManager[_actions[i - x].sourcePlayerId];
									if (curPlayer != null)
									{
										curPlayer.cards.Remove((int)_actions[i - x].cardActionType);
										_cardManager.Discard((int)_actions[i - x].cardActionType);
									}
								}
								
								--i; // with the loop's --i, this steps past the cancelled action
							}
							else
							{
								outAction = _actions[i];
							}
							break;
					}
					
					if (outAction != null)
						break;
				}
			}
			return outAction;
		}
	}
}
