/*
 * Plays the AI-controlled seats of a networked board game from the host. It listens to game and
 * system network events, and for each one that concerns an AI player it runs an Ai command object
 * or raises a host event such as PLAYER_TURN_END. One AiAuctionCommand lives from AUCTION_START to
 * AUCTION_COMPLETE. Interruptible actions are stored so that delayed coroutine callbacks can later
 * play a card or decline. Kick events turn the player into an AI and, on the host, resume whatever
 * the game was waiting on. StartClient subscribes to the events and StopHosting removes them.
 */
using System;
using System.Collections;
using System.Collections.Generic;

using UnityEngine;

using Teldelix.Combustion;
using Teldelix.Combustion.Collections;
using Teldelix.Combustion.Utilities;
using Teldelix.Dalvatia;
using Teldelix.Dalvatia.Commands;
using Teldelix.Dalvatia.Defines;
using Teldelix.Dalvatia.Gameplay;
using Teldelix.Dalvatia.Gameplay.Cards;
using Teldelix.Dalvatia.Managers;
using Teldelix.Dalvatia.Models;
using Teldelix.Dalvatia.Networking;
using Teldelix.Dalvatia.UI;
using Teldelix.Dalvatia.ViewControllers;
using Object = UnityEngine.Object;


namespace Teldelix.Dalvatia.Clients
{

	public class AiClient
	{	

		private NetworkManager _network;
		private BoardManager _boardManager;
		private CardManager _cardManager;
		/// <summary>
		/// Set on each INTERRUPTIBLE_ACTION event and read later by the timer callbacks,
		/// RequestToPlayCard and the kick handling; this class does not clear it.
		/// </summary>
		private InteruptableAction _interuptableAction;
		private GameEvents.Game _currentGameEventId;
		/// <summary>
		/// Non-null only between AUCTION_START and AUCTION_COMPLETE; update and complete events
		/// arriving outside that window are ignored.
		/// </summary>
		private AiAuctionCommand _auctionCommand = null;
		private ConnectionLostCommand _connectionLostCommand = null;

		public NetworkManager network { get { return _network; } }
		public BoardManager boardManager { get { return _boardManager; } }
		public CardManager cardManager { get { return _cardManager; } }

		/// <summary>
		/// This client has no view or camera, so commands given this client get null from these.
		/// </summary>
		public GameplayViewController gameplayView { get { return null; } }
		public Camera gameplayCamera { get { return null; } }

		/// <summary>
		/// When true, OnSystemEvent ignores everything except what it has already filtered out;
		/// game events are unaffected.
		/// </summary>
		public bool IsNetworkListeningPaused { get; set; }

		public AiClient(NetworkManager network, BoardManager boardManager, CardManager cardManager)
		{
			_network = network;
			_boardManager = boardManager;
			_cardManager = cardManager;
		}


		/// <summary>
		/// Does nothing without a network. On the host, each AI player is reported ready right
		/// away, since no remote client will do it for them.
		/// </summary>
		public void StartClient()
		{
			if(_network != null)
			{
				Print("AI Client Started.");
				// Subscribe to all network events.
				_network.Subscribe(NetworkEventType.Game, OnGameEvent);
				_network.Subscribe(NetworkEventType.System, OnSystemEvent);

				if(_network.IsHost)
				{
					foreach(var player in Game.inst.playerManager.Players)
					{
						if(player.isAI == true)
						{
							_network.RaiseEvent(NetworkEventType.Host, (byte)GameEvents.Host.PLAYER_READY, player.id);
							Print("AI Player: " + player.name + " is ready - " + player.id.ToString());
						}
					}	
				}

				
			}
		}
		
		/// <summary>
		/// Removes the same two handlers StartClient added; it uses _network without a null check.
		/// </summary>
		public void StopHosting()
		{
			_network.Unsubscribe(NetworkEventType.Game, OnGameEvent);
			_network.Unsubscribe(NetworkEventType.System, OnSystemEvent);
			
		}

		/// <summary>
		/// Every case reads data.Player, resolved from the event's PlayerID. Most cases act only
		/// when that player is an AI. VISITOR_FEE_PAID, interruptible actions and auction events
		/// run for any player, because AI players may respond even when they are not the acting
		/// player.
		/// </summary>
		void OnGameEvent(NetworkEvent e)
		{
			// Only the host drives the AI players.
			if(_network.IsHost == false) return;

			GameData data = new GameData(e.Data);
			data.Player = Game.inst.playerManager[e.PlayerID];

			switch((GameEvents.Game)e.EventID)
			{
				case GameEvents.Game.PLAYER_JOINED:
				case GameEvents.Game.CARD_PLAYED:
				case GameEvents.Game.PLAYER_REJOIN:
				case GameEvents.Game.CLIENT_KICKED:
					Print ("Doing Nothing for event: " + (GameEvents.Game)e.EventID);
					break;	
				case GameEvents.Game.START_GAME:
					//Wait for game to start before setting up cards... hacky, but it works
					SingletonMonoBehaviour<GameController>.Instance.CameraAnimator.IntroAnimationComplete += InitializeGameData;
					break;
				case GameEvents.Game.PLAYER_TURN_START:
					if(data.Player.isAI == true)
					{
						var cmd = new AiStartTurnCommand();
						cmd.Execute(this, data);
					}
					break;
				case GameEvents.Game.DICE_ROLLED:
					if(data.Player.isAI == true )
					{
						var cmd = new AiRollDiceCommand();
						cmd.Execute(this, data);
					}
					break;
				case GameEvents.Game.MOVE_TO_LOCATION:
					if(data.Player.isAI == true)
					{
						var cmd = new AiMoveToLocationCommand();
						cmd.Execute(this, data);
					}
					break;
				case GameEvents.Game.PAY_VISITOR_FEE:
					if(data.Player.isAI == true)
					{
						var cmd = new AiPayVisitorFeeCommand();
						cmd.Execute(this, data);
					}
					break;
				case GameEvents.Game.VISITOR_FEE_PAID:
					var visitorFeePaidCmd = new AiVisitorFeePaidCommand();
					visitorFeePaidCmd.Execute(this, data);
					break;
				case GameEvents.Game.INTERRUPTIBLE_ACTION:
					ProcessInterruptibleLogic(data);
					break;
				case GameEvents.Game.PURCHASE_LOCATION:
					if(data.Player.isAI == true)
					{
						var cmd = new AiLocationBoughtCommand();
						cmd.Execute(this, data);
					}
					break;
				case GameEvents.Game.GET_OUT_OF_JAIL:
					if(data.Player.isAI == true)
					{
						var cmd = new AiGetOutOfJailCommand();
						cmd.Execute(this, data);
					}
					break;
				case GameEvents.Game.AUCTION_START:
					_auctionCommand = new AiAuctionCommand();
					_auctionCommand.Execute(this, data);
					break;
				case GameEvents.Game.AUCTION_UPDATE:
					if(_auctionCommand != null)
					{
						_auctionCommand.UpdateAuction(data);
					}
					break;
				case GameEvents.Game.AUCTION_COMPLETE:
					if(_auctionCommand != null)
					{
						_auctionCommand.CompleteAuction(data);
						_auctionCommand = null;
					}
					break;
				default:
					// Any event not listed above ends the turn of an AI player it concerns.
					if(data.Player.isAI == true)
					{
						Print ("Ending Turn for event: " + (GameEvents.Game)e.EventID);
						_network.RaiseEvent(NetworkEventType.Host, (byte)GameEvents.Host.PLAYER_TURN_END , data.Player.id);
					}
					break;
			}
		}

		private void InitializeGameData(GameData gameData)
		{
			// Each missing or failed step returns silently, and the AI turn only starts once the
			// card piles were restored.
			if(!gameData.ContainsData("CARDPILES")) return;

			IDictionary<string, object> serializedData = gameData.GetData<IDictionary<string, object>>("CARDPILES");

			if(serializedData == null) return;

			if(!cardManager.Deserialize(serializedData)) return;

			if(gameData.Player.isAI == true)
			{
				var cmd = new AiStartTurnCommand();
				cmd.Execute(this, gameData);
			}
		}

		/// <summary>
		/// Decides how each waiting AI player answers an interruptible action by scheduling a
		/// coroutine per player.
		/// </summary>
		void ProcessInterruptibleLogic(GameData gameData)
		{

			// Pending coroutines from an earlier action are stopped first, so stale answers cannot
			// fire for the new one.
			foreach(var player in Game.inst.playerManager.Players)
			{
				if(player.interruptibleCoroutine != null)
				{
					SingletonMonoBehaviour<CoroutineUtils>.Instance.StopNonBehaviour(player.interruptibleCoroutine);
				}
			}

			_interuptableAction = gameData.GetAsInteruptableAction("INTERRUPTIBLE_DATA");
			Print("Interruptible Action " + _interuptableAction.actionType + " from player: " + gameData.Player.name);

			foreach(var playerId in _interuptableAction.waitingOnPlayers)
			{
				var player = Game.inst.playerManager[playerId];
				if(player.isAI == false)
				{
					continue;
				}

				// The player that raised the action never answers its own action with a card.
				if(player.playableCards.Count > 0 && _interuptableAction.sourcePlayerId != player.id)
				{
					bool playCard = false;
					float playEffectiveness = 0f;
					switch(_interuptableAction.actionType)
					{
						case InteruptableAction.eInteruptableActionType.BuyStamp:
							playEffectiveness = ProcessInterruptibleBuyStamp(player.id, _interuptableAction);
							// For stamp purchases a positive value is the chance to play; 0.7
							// gives a 70% chance.
							if(playEffectiveness > 0 && UnityEngine.Random.value < playEffectiveness)
							{
								playCard = true;
							}
							break;
						case InteruptableAction.eInteruptableActionType.SneakySwapper:
							playEffectiveness = AiLogic.GetSwapEffectiveness(this, player.id, _interuptableAction.sourcePlayerId);
							// Here and for played cards the sign is reversed: a value of -0.3
							// gives a 30% chance to respond.
							if(playEffectiveness < 0 && UnityEngine.Random.value < (-playEffectiveness))
							{
								playCard = true;
							}
							break;
						case InteruptableAction.eInteruptableActionType.CardPlayed:
							playEffectiveness = ProcessInterruptibleCards(player.id, _interuptableAction);
							if(playEffectiveness < 0 && UnityEngine.Random.value < (-playEffectiveness))
							{
								playCard = true;
							}
							break;
					}

					// We chose to play a card, raise the event and set the coroutine.
					if(playCard == true)
					{
						Print("Responding to an interrupt event with a playable card.");
						// Uniform between 20% and 80% of the wait window. Example: waitTime 10 and
						// Random.value 0.5 give 10 × 0.6 × 0.5 + 2 = 5.
						float timer = _interuptableAction.waitTime * 0.6f * UnityEngine.Random.value + (_interuptableAction.waitTime * 0.2f); 
						// The Guid travels as a string because the callback takes a string
						// parameter; the callbacks parse it back.
						player.interruptibleCoroutine = SingletonMonoBehaviour<CoroutineUtils>.Instance.WaitAndCallMethod(OnInterruptTimer, player.id.ToString(), timer);
					}
					else // We chose not to play a card, set a timer and respond with empty at timer complete.
					{
						// Declining still waits the full window before answering with an empty
						// response.
						player.interruptibleCoroutine = SingletonMonoBehaviour<CoroutineUtils>.Instance.WaitAndCallMethod(OnInterruptibleTimerComplete, player.id.ToString(), _interuptableAction.waitTime);
					}
				}
				else
				{
					// AI players without playable cards, or the source player itself, also answer
					// empty after the full wait.
					player.interruptibleCoroutine = SingletonMonoBehaviour<CoroutineUtils>.Instance.WaitAndCallMethod(OnInterruptibleTimerComplete, player.id.ToString(), _interuptableAction.waitTime);
				}
			}
		}


		/// <summary>
		/// Loops over every playable card, so the last matching ID decides the value. IDs other
		/// than 104 and 105 leave it unchanged, so with neither in hand the result is 0 and no card
		/// is played.
		/// </summary>
		float ProcessInterruptibleBuyStamp(Guid aiPlayer, InteruptableAction interruptibleAction)
		{
			float playEffectiveness = 0f;

			var player = Game.inst.playerManager[aiPlayer];
			foreach(var id in player.playableCards)
			{
				switch(id)
				{
				case 104: 
					// Can't lose stamps at this time so buy it!
					playEffectiveness = 1f;
					break;
				case 105: 
					// Calculate the loss of the visitor fee.
					Player currentPlayer = Game.inst.playerManager[interruptibleAction.sourcePlayerId];
					int locationPassportId = boardManager.GetPassportIdByPropertyIndex(currentPlayer.PositionId);
					var propertyGroups = boardManager.GetAllPropertyGroups();

					playEffectiveness = AiLogic.CalculateStealStamp(this, aiPlayer, currentPlayer, locationPassportId, false, propertyGroups);
					playEffectiveness = 1f;
					break;
				}
			}

			Print("Buy Stamp play card effectiveness: " + playEffectiveness + " for player: " + player.name);
			return playEffectiveness;
		}

		/// <summary>
		/// Only negative results lead to a card being played. Action types not listed, and
		/// M_StealFirstClassPassport, return 0, so the AI never responds to them.
		/// </summary>
		float ProcessInterruptibleCards(Guid aiPlayer, InteruptableAction interruptibleAction)
		{
			var player = Game.inst.playerManager[aiPlayer];
			var targetPlayer = Game.inst.playerManager[interruptibleAction.sourcePlayerId];
			var cardActionType = interruptibleAction.cardActionType;

			float playEffectiveness = 0f;

			Print("Calculating effectiveness for a Card Interruptible Action: " + cardActionType);

			switch(cardActionType )
			{
				case Card.eActionType.M_StealFirstClassPassport:
					// At first class passport level we should never get stolen from as this card does not
					// block itself.
					break;
				case Card.eActionType.C_SwapTwoPlayersPassports:
					// Reads the first two target entries, so the action must list at least two
					// players. The AI compares itself against whichever of the two is not itself.
					Guid playerOneId = interruptibleAction.targetPlayers[0];
					Guid playerTwoId = interruptibleAction.targetPlayers[1];
					if(playerOneId == aiPlayer)
					{
						playEffectiveness = AiLogic.GetSwapEffectiveness(this, aiPlayer, playerTwoId);
					}
					else
					{
						playEffectiveness = AiLogic.GetSwapEffectiveness(this, aiPlayer, playerOneId);
					}
					break;
				case Card.eActionType.M_SwapTopStampsWithOtherPlayer:
					playEffectiveness = AiLogic.GetSwapEffectiveness(this, aiPlayer, targetPlayer.id);
					break;
				case Card.eActionType.M_PurchaseStampInsteadOfOtherPlayer:
					// Uses the AI player's own position, while M_PurchasePropertyForLess uses the
					// source player's position.
					int locationPositionId = player.PositionId;
					int locationPassportId = boardManager.GetPassportIdByPropertyIndex(locationPositionId);
					playEffectiveness = AiLogic.CalculateStampLoss(this, aiPlayer, targetPlayer, locationPassportId);
					break;
				case Card.eActionType.M_ReturnTopStampsToBoard:
				case Card.eActionType.M_TakeTopStampFromOtherPlayer:
				case Card.eActionType.C_BuyTopPassportFromPlayer:
					playEffectiveness = AiLogic.CalculateStampLoss(this, aiPlayer, targetPlayer, -1);
					break;
				case Card.eActionType.M_PurchasePropertyForLess:
					Player currentPlayer = Game.inst.playerManager[interruptibleAction.sourcePlayerId];
					int locationPassportId2 = boardManager.GetPassportIdByPropertyIndex(currentPlayer.PositionId);
					var propertyGroups = boardManager.GetAllPropertyGroups();
					
					playEffectiveness = AiLogic.CalculateStealStamp(this, aiPlayer, currentPlayer, locationPassportId2, false, propertyGroups);
					break;
				case Card.eActionType.C_GetMoneyFromAllPlayers:
					playEffectiveness = AiLogic.GetMoneyEffectiveness(this, aiPlayer, 40);
					break;
				case Card.eActionType.M_MostPassportsPaysYou:
					playEffectiveness = AiLogic.GetMoneyEffectiveness(this, aiPlayer, 200);
					break;
				case Card.eActionType.M_ReverseVisitorFee:
					var space = boardManager.GetSpaceAtIndex(targetPlayer.PositionId);
					bool AiOwnsGroup = boardManager.DoesPlayerOwnPropertyGroup(space.Group, player);
					int fullAmount = 0;
					// The fee in question is the full-group rent when the group is complete and
					// the base rent otherwise.
					if(AiOwnsGroup )
					{
						PropertySetInfo setInfo = boardManager.GetPropertySetInfo(space.Group);
						fullAmount = setInfo.FullOwnedRent;
					}
					else
					{
						fullAmount = space.BaseRentValue;
					}

					playEffectiveness = AiLogic.GetMoneyEffectiveness(this, aiPlayer, fullAmount);
					break;
			}

			Print("Effectiveness: " + playEffectiveness);

			return playEffectiveness;
		}


		/// <summary>
		/// Plays the first playable card. The list had at least one entry when this timer was
		/// scheduled, and nothing here checks it again.
		/// </summary>
		public void OnInterruptTimer(string param)
		{
			Guid playerId = new Guid(param);
			var player = Game.inst.playerManager[playerId];
			Dictionary<string, object> data = new Dictionary<string, object>();
			data["CARD_ID"] = player.playableCards[0];
			RequestToPlayCard(data, playerId);
		}

		/// <summary>
		/// Response 0 declines the stored action. The kick handler also calls this to answer at
		/// once for a newly AI player.
		/// </summary>
		public void OnInterruptibleTimerComplete(string param)
		{
			Guid playerId = new Guid(param);
			Dictionary<string, object> parms;
			var responseData = new Dictionary<string, object>()
			{
				{"INTERRUPTIBLE_ID", _interuptableAction.id.ToString()},
				{"INTERRUPTIBLE_RESPONSE", 0}
			};
			parms = responseData;

			Print("AI Timer Expired: " + Game.inst.playerManager[playerId].name);
			network.RaiseEvent(NetworkEventType.Host, (byte)GameEvents.Host.INTERRUPTIBLE_ACTION_RESPONSE, parms, playerId);
		}

		/// <summary>
		/// When an action is stored, the request is tagged as an accepting response to it.
		/// Dictionary.Add throws if the caller's dictionary already holds any of these keys.
		/// </summary>
		public void RequestToPlayCard(Dictionary<string, object> data, Guid playerId)
		{
			if(_interuptableAction != null)
			{
				data.Add("INTERRUPTIBLE_ID", _interuptableAction.id.ToString());
				data.Add("INTERRUPTIBLE_RESPONSE", 1);
			}

			data.Add(GameDefines.Game.CurrentGameEvent, _currentGameEventId);

			// Sent through the GameController's NetworkManager rather than the _network field.
			SingletonMonoBehaviour<GameController>.Instance.NetworkManager.RaiseEvent(NetworkEventType.Host, (byte)GameEvents.Host.REQUEST_PLAY_CARD, data, playerId);
		}

		void OnSystemEvent(NetworkEvent evt)
		{
			// Don't need to care about room property changes.
			if(evt.EventID == (System.Byte)SystemEvent.RoomPropertiesChanged)
				return;

			// The payload is parsed before the pause check, but nothing is done with it while
			// paused.
			GameData data = new GameData(evt.Data);
			
			if(IsNetworkListeningPaused)
			{
				return;
			}
			
			var state = data.GetData<ClientState>(SystemEventData.ClientState.State);
			if(state == ClientState.KickClient)
			{
				var player = Game.inst.playerManager[evt.PlayerID];
				var stateData = Game.inst.StateData;

				Print ("Switching a player to be AI: " + player.name);

				// Set on every client before the host check, so all of them treat the player as AI
				// from now on.
				player.isAI = true;

				if(!_network.IsHost) return;
				
				_network.RaiseEvent(NetworkEventType.Game, (byte)GameEvents.Game.CLIENT_KICKED, player.id);
				
				// Only the first match is resumed: a running auction wins over a pending
				// interruptible action, which wins over the kicked player's own turn.
				if(stateData.AuctionData.Count > 0)
				{
					if(_auctionCommand != null)
					{
						Print ("Resuming an auction with the kicked player as AI.");
						// We were in the middle of an auction, resume the auction as an AI player.
						_auctionCommand.ResumeAsAI(stateData.AuctionData, player);
					}
					else
					{
						Print ("Tried to resume an auction when no auction was started, did something go wrong?");
					}
				}
				else if(stateData.InterruptibleActions.Count > 0)
				{
					if(_interuptableAction != null)
					{
						Print("Ending a timer for an interruptible action as AI.");
						OnInterruptibleTimerComplete(player.id.ToString());
					}
					else
					{
						Print ("Tried to resume an interruptible action when no action was present, did something go wrong?");
					}
				}
				else if(stateData.CurrentPlayersTurn == player.id)
				{
					Print ("Kicked player is now AI, ending his turn: " + player.name);
					//Just jump to ending his turn.
					_network.RaiseEvent(NetworkEventType.Host, (byte)GameEvents.Host.PLAYER_TURN_END, player.id);
				}

			}
		}
		
		/// <summary>
		/// Searches the scene for an AiDebugView on every call and silently drops the text when
		/// none exists.
		/// </summary>
		static public void Print(string text)
		{
			AiDebugView view = Object.FindObjectOfType<AiDebugView>();
			if (view != null)
				view.Print(text);
		}
	}
}
