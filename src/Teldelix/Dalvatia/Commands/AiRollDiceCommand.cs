/*
 * Drives a computer-controlled player's turn by reading values from GameData and answering the
 * host with network events. AiStartTurnCommand may request one playable card, chosen from AiLogic
 * effectiveness scores and a random draw; if none is played, it pays out of jail or asks for a
 * dice roll. AiRollDiceCommand reads the roll result action and then moves, swaps with another
 * player, ends the turn, pays out of jail or hands off to AiGetOutOfJailCommand.
 * AiVisitorFeePaidCommand ends the owner's turn after a fee, waiting longer when a full-set
 * passport stamp was transferred. Each command stores its client, data and player in fields during
 * Execute and replies later through CoroutineUtils.WaitAndCallMethod, so the delayed callbacks
 * depend on Execute having run first.
 */
using System;
using UnityEngine;
using Teldelix.Dalvatia;
using Teldelix.Dalvatia.Clients;
using Teldelix.Dalvatia.Models;
using Teldelix.Dalvatia.Defines;
using Teldelix.Dalvatia.Managers;
using Teldelix.Dalvatia.Behaviours;
using Teldelix.Dalvatia.Gameplay;
using Teldelix.Dalvatia.Gameplay.Cards;
using Teldelix.Dalvatia.UI;
using Teldelix.Dalvatia.Networking;
using Teldelix.Combustion;
using Teldelix.Combustion.UI;
using Teldelix.Combustion.Utilities;
using Teldelix.Combustion.Localization;
using System.Collections.Generic;
using System.Linq;
using Teldelix.Dalvatia.UI.Views;

namespace Teldelix.Dalvatia.Commands {
 /// <summary>
 /// Decides the AI's reply after the host reports a dice roll. Execute stores the context and
 /// schedules OnDiceRolled; OnDiceRolled sends or schedules one reply for each of the four listed
 /// roll actions, and any other action value sends nothing.
 /// </summary>
 public class AiRollDiceCommand : IAiCommand {
    
        private AiClient _client;
        private GameData _gameData;
        private Player _player;

        /// <summary>
        /// Holds the DICE array; this class reads only element 0, as the step count scored against
        /// a swap.
        /// </summary>
        private int[] _diceRoll;
        /// <summary>
        /// Set from SWAPPER; true means the roll offered a Sneaky Swap choice, which is taken only
        /// when SWAPPER_ENABLED is also true.
        /// </summary>
        private bool _rolledSneakySwap;

        #region IGameCommand implementations

        /// <summary>
        /// The callbacks read the fields set here. The empty string is passed through as the
        /// callback's parameter, which is ignored, and the reply is sent 5.5 seconds later.
        /// </summary>
        public void Execute( AiClient gameClient , GameData gameData ) {

            _client = gameClient;
            _gameData = gameData;
            _player = gameData.Player;

            AiClient.Print("Waiting for Dice Roll");
            SingletonMonoBehaviour<CoroutineUtils>.Instance.WaitAndCallMethod(OnDiceRolled, string.Empty, 5.5f);
        }

        #endregion

        #region Implementation Methods
        private void OnDiceRolled ( string param ) {

            // The result action is read when the delayed callback fires, not in Execute.
            GameEventData.DiceRoll.eRollResultAction rollResult = _gameData.GetData<GameEventData.DiceRoll.eRollResultAction>( "ROLL_RESULT_ACTION" );

            switch ( rollResult ) {
                case GameEventData.DiceRoll.eRollResultAction.MOVE:
  
                    // A MOVE result while still in jail ends the turn instead of moving the token.
                    if (_player.inJail) {
                        _client.network.RaiseEvent(NetworkEventType.Host, (int)GameEvents.Host.PLAYER_TURN_END, _player.id);
                    } else {

                        _diceRoll = _gameData.GetData<int[]>("DICE");
                        _rolledSneakySwap = _gameData.GetData<bool>("SWAPPER");

                        if (_rolledSneakySwap) {

                            bool swapEnabled = _gameData.GetData<bool>("SWAPPER_ENABLED");

                            AiClient.Print("Rolled Sneaky Swap, can swap: " + swapEnabled);

                            if (swapEnabled) {
                                // The space reached from the current position with _diceRoll[0]
                                // steps is scored, so moving can be compared with the best swap
                                // that AiLogic.SwapStamps finds.
                                int sumRollResult = _client.boardManager.GetDestinationIndex(_player.PositionId, _diceRoll[0]);

                                AiLogic.SwapResult bestSwapResult = AiLogic.SwapStamps(_client, _player.id);
                                float sumResultEffectiveness = AiLogic.GetSpaceEffectiveness(_client, _player.id, sumRollResult);

                                AiClient.Print("Move Effectiveness: " + sumResultEffectiveness);

                                // Ties favour moving. A move scoring 0.4 against a best swap of
                                // 0.4 calls MoveToken, while a move scoring 0.3 against a swap of
                                // 0.6 takes the swap.
                                if (sumResultEffectiveness >= bestSwapResult.effectiveness) {
                                    MoveToken();
                                } else {
                                    AiClient.Print("Swapping With: " + Game.inst.playerManager[bestSwapResult.player].name);

                                    // CHOICE 1 means swap. The partner's Guid is sent as a string
                                    // under SWAP_PLAYER_ID, paired with the CHOICE 0 that
                                    // MoveToken sends.
                                    _client.network.RaiseEvent(NetworkEventType.Host, (int)GameEvents.Host.ROLL_DICE_CHOICE, new Dictionary<string, object>() { 
                                    			{ "CHOICE", 1 }, 
                                        	  { "SWAP_PLAYER_ID", bestSwapResult.player.ToString() } 
                                    }, _player.id);
                                }
                            } else {
                                MoveToken();
                            }
                        } else {
                            MoveToken();
                        }
                    }

                    break;

                case GameEventData.DiceRoll.eRollResultAction.GOTO_JAIL:
                    // Going to jail ends the turn only after a 15 second wait, through
                    // OnJailAnimationComplete.
                    SingletonMonoBehaviour<CoroutineUtils>.Instance.WaitAndCallMethod(OnJailAnimationComplete, string.Empty, 15f);
                    break;

                case GameEventData.DiceRoll.eRollResultAction.FORCE_GET_OUT_OF_JAIL:
                    // USED_CARD false reports the exit from jail as paid rather than covered by a
                    // card.
                    _client.network.RaiseEvent(NetworkEventType.Host, (int)GameEvents.Host.FORCED_TO_PAY_TO_GET_OUT_OF_JAIL, new Dictionary<string, object>() { 
                                    		{ "USED_CARD", false } 
                                     }, _player.id); 
                    break;

                case GameEventData.DiceRoll.eRollResultAction.ESCAPED_FROM_JAIL:
                    // A jail escape is handed to a new AiGetOutOfJailCommand with the same client
                    // and data, and this command sends nothing more for that case.
                    IAiCommand command = new AiGetOutOfJailCommand();
                    command.Execute(_client, _gameData);
                    break;
            }
        }

        /// <summary>
        /// Runs after the 15 second jail wait and ignores its string parameter.
        /// </summary>
        private void OnJailAnimationComplete(string data) {
            _client.network.RaiseEvent(NetworkEventType.Host, (int)GameEvents.Host.PLAYER_TURN_END, _player.id);
        }

        /// <summary>
        /// Every path in the MOVE branch that leaves jail out of play and does not swap ends up
        /// here.
        /// </summary>
        private void MoveToken() {
            AiClient.Print("Moving Token");
            // A normal move is also sent as a ROLL_DICE_CHOICE event, with CHOICE 0 meaning "do
            // not swap".
            _client.network.RaiseEvent( NetworkEventType.Host, (int)GameEvents.Host.ROLL_DICE_CHOICE, new Dictionary<string, object>() { 
                                    		{ "CHOICE", 0 } 
                                	}, _player.id );
        }
        #endregion
    }

    /// <summary>
    /// Starts the AI's turn one second after Execute. At most one card request is sent per start,
    /// because ProcessPlayableCards returns at the first card it plays. A played card replaces the
    /// roll or jail step in this call.
    /// </summary>
    public class AiStartTurnCommand : IAiCommand {

        private AiClient _client;
        private GameData _gameData;
        private Player _player;

        #region IGameCommand implementations

        public void Execute( AiClient gameClient , GameData gameData ) {

            _client = gameClient;
            _gameData = gameData;
            _player = gameData.Player;

            SingletonMonoBehaviour<CoroutineUtils>.Instance.WaitAndCallMethod(StartTurn, string.Empty, 1f);
        }

        #endregion

        #region Implementation Methods
        private void StartTurn (string data) {

            AiClient.Print("\n ___________________________________ \n AI Client Start Turn: " + _gameData.Player.name);
            
            // When a card request is sent, neither a jail payment nor a roll request follows in
            // this call.
            bool cardPlayed = false; 

            if (_player.playableCards.Count > 0) {
                cardPlayed = ProcessPlayableCards();
            }

            if (!cardPlayed) {

                if (_player.inJail) {

                    // The AI pays only with money strictly above JAIL_COST. With money exactly
                    // equal to the cost, it asks for a dice roll instead.
                    if (_player.money > GameDefines.Costs.JAIL_COST) {
                        _client.network.RaiseEvent(NetworkEventType.Host, (int)GameEvents.Host.Pay_TO_GET_OUT_OF_JAIL, new Dictionary<string, object>() { 
                                		{ "USED_CARD", false } 
                            	}, _player.id); 
                    } else {
                        _client.network.RaiseEvent(NetworkEventType.Host, (int)GameEvents.Host.ROLL_DICE, _gameData.Player.id);
                    }
                } else {
                    _client.network.RaiseEvent(NetworkEventType.Host, (int)GameEvents.Host.ROLL_DICE, _gameData.Player.id);
                }
            }
        }

        /// <summary>
        /// Walks the playable cards in list order and sends a request for the first card whose
        /// check passes. Most checks play with a chance equal to the effectiveness score: a score
        /// of 0.3 passes the Random.value test about 30% of the time. Card types with no case here
        /// are skipped. Returns true once a request is sent, otherwise false.
        /// </summary>
        private bool ProcessPlayableCards() {

            Card card;
            
            foreach (int cardID in _player.playableCards) {
                card = _client.cardManager.GetCardByID(cardID);

                AiClient.Print("Checking if AI should play card: " + card.ActionType);

                float effectiveness = 0f;

                switch (card.ActionType) {
                    case Card.eActionType.M_TakeTopStampFromOtherPlayer: {
                        AiLogic.SwapResult result = AiLogic.BuyTopStamp(_client, _player.id);

                        // Requires a real target (a non-empty Guid) and a positive score. The
                        // target is sent under FIRST_PID as a string.
                        if (result.player != Guid.Empty && result.effectiveness > 0 && UnityEngine.Random.value < result.effectiveness) {

                            Dictionary<string, object> data = new Dictionary<string, object>();
                            data.Add("CARD_ID", cardID);
                            data.Add("FIRST_PID", result.player.ToString());
                            _client.RequestToPlayCard(data, _player.id);
                            return true;
                        }

                        break;
                    }
                    case Card.eActionType.M_ReturnTopStampsToBoard: {

                        effectiveness = AiLogic.ReturnTopStamps(_client, _player.id);

                        if (effectiveness > 0 && UnityEngine.Random.value < effectiveness) {

                            Dictionary<string, object> data = new Dictionary<string, object>();
                            data.Add("CARD_ID", cardID);
                            _client.RequestToPlayCard(data, _player.id);
                            return true;
                        }

                        break;
                    }

                    case Card.eActionType.M_MostPassportsPaysYou: {
                        
                        // Finds the passport leader. Starting at -1 and requiring Count > 0 means
                        // players with no passports never count, and on a tie the first player in
                        // Players order keeps the lead. If nobody holds a passport, the count test
                        // below fails.
                        int passportMostCount = -1;
                        Guid passportMostPID = Guid.Empty;

                        foreach (var player in Game.inst.playerManager.Players) {
                            if (player.passports.Count > 0 && player.passports.Count > passportMostCount) {
                                passportMostCount = player.passports.Count;
                                passportMostPID = player.id;
                            }
                        }

                        // Plays at a fixed 25% chance, and only when the AI has strictly fewer
                        // passports than the leader and is not the leader itself.
                        if (_player.id != passportMostPID && _player.passports.Count < passportMostCount && UnityEngine.Random.value < 0.25f) {

                            Dictionary<string, object> data = new Dictionary<string, object>();
                            data.Add("CARD_ID", cardID);
                            _client.RequestToPlayCard(data, _player.id);
                            return true;
                        }
                        break;

                    }

                    // No score or random draw is used here: a get-out-of-jail card is requested as
                    // soon as the loop reaches it.
                    case Card.eActionType.M_GetOutOfJailFree:
                    case Card.eActionType.C_GetOutOfJailFree: {

                        Dictionary<string, object> data = new Dictionary<string, object>();
                        data.Add("CARD_ID", cardID);
                        _client.RequestToPlayCard(data, _player.id);
                        return true;
                    }


                    case Card.eActionType.M_SwapTopStampsWithOtherPlayer: {

                        AiLogic.SwapResult result = AiLogic.SwapStamps(_client, _player.id);
                
                        if (result.player != Guid.Empty && result.effectiveness > 0 && UnityEngine.Random.value < result.effectiveness) {

                            AiClient.Print("Chose to play a card: " + card.ActionType + ", effectiveness: " + result.effectiveness);

                            Dictionary<string, object> data = new Dictionary<string, object>();
                            data.Add("CARD_ID", cardID);
                            data.Add("FIRST_PID", result.player.ToString());
                            _client.RequestToPlayCard(data, _player.id);
                            return true;
                        }

                        break;
                    }

                    case Card.eActionType.M_GoToAnyLocation: {

                        // The space id chosen by AiLogic.AirportChoice (called with 0) is scored.
                        // If the card is played, that id is sent under the MOVE_SPACE_COUNT key.
                        int spaceID = AiLogic.AirportChoice(_client, _player.id, 0);
                        effectiveness = AiLogic.GetSpaceEffectiveness(_client, _player.id, spaceID);

                        if (effectiveness > 0 && UnityEngine.Random.value < effectiveness) {

                            AiClient.Print("Chose to play a card: " + card.ActionType + ", Space ID: " + spaceID + ", effectiveness: " + effectiveness);

                            Dictionary<string, object> data = new Dictionary<string, object>();
                            data.Add("CARD_ID", cardID);
                            data.Add("MOVE_SPACE_COUNT", spaceID);
                            _client.RequestToPlayCard(data, _player.id);
                            return true;
                        }

                        break;
                    }

                    case Card.eActionType.M_MoveUpToXSpaces: {
                        
                        // Passes 5 as the step limit. The call returns the chosen step count and
                        // writes its score into effectiveness through the out parameter.
                        int spaceLength = AiLogic.GetMoveUpToSpaces(_client, _player.id, 5, out effectiveness);

                        if (effectiveness > 0 && UnityEngine.Random.value < effectiveness) {

                            AiClient.Print("Chose to play a card: " + card.ActionType + ", Space Length: " + spaceLength + ", effectiveness: " + effectiveness);

                            Dictionary<string, object> data = new Dictionary<string, object>();
                            data.Add("CARD_ID", cardID);
                            data.Add("MOVE_SPACE_COUNT", spaceLength);
                            _client.RequestToPlayCard(data, _player.id);
                            return true;
                        }

                        break;
                    }
                }
            }
		
            // Reached when no card passed its check. The method is only called when the playable
            // list has at least one card.
            AiClient.Print("No cards were played.");
            
            return false;
        }
        #endregion
    }    

    /// <summary>
    /// Handles the moment after a visitor fee is paid. It schedules PLAYER_TURN_END when the
    /// visitor is AI, or when the owner is AI and a full-set passport stamp was transferred. In
    /// every other case it schedules nothing.
    /// </summary>
    public class AiVisitorFeePaidCommand : IAiCommand {

        private AiClient _gameClient;
        private GameData _gameData;

        private bool _isFullSet;

        private BoardSpace _location;

        private Player _owner;
        private Player _visitor;

        #region IGameCommand implementations

        public void Execute( AiClient gameClient , GameData gameData ) {

            _gameClient = gameClient;
            _gameData = gameData;

            VisitorFeeType type = _gameData.GetData<VisitorFeeType>("FEE_TYPE");

            ETransferData etData = gameData.GetAsETransferData("ETransferData");

            float waitTime = 1f;
        
        	// Owner and visitor are assigned only when both keys exist. The full-set check and the
        	// final condition below read them.
        	if ( _gameData.ContainsData( "OWNER" ) && _gameData.ContainsData( "VISITOR" ) ) {
        		_visitor = _gameData.GetAsPlayer( "VISITOR" );
        		_owner = _gameData.GetAsPlayer( "OWNER" );
        	}

            // Full-set handling applies only to passport fees that carry FullSetPlayers. That
            // entry is an array of Guid strings, and a null array leaves the list empty.
            if (type == VisitorFeeType.Passport && gameData.ContainsData("FullSetPlayers")) {
                
                string[] stringArray = _gameData.GetData<string[]>("FullSetPlayers");
                List<Guid> playerList = new List<Guid>();

                if (stringArray != null) {
                    foreach(string pid in stringArray) {
                        playerList.Add(new Guid(pid));
                    }
                }

                // Transfer entries are scanned only when the owner is one of the full-set players.
                if (playerList.Contains(_owner.id)) {

                    for (int i=0 ; i<etData.Count ; i++) {

                        ETransferData.Entry entry = etData[i];

                        if (entry.transferType == ETransferData.TransferType.PassportStamp) {

                            int stampID = entry.value;

                            // First-class stamps and stamps with a negative property index are
                            // skipped and never set the full-set flag.
                            if (stampID == PropertyPassport.FIRST_CLASS_ID) {
                                continue;
                            }

                            int propIndex = gameClient.boardManager.GetPropertyIndexByPassportId(stampID);

                            if (propIndex < 0) {
                                continue;
                            }

                            BoardSpace space = gameClient.boardManager.GetSpaceAtIndex(propIndex);

                            // The stamp's space is recorded when the owner holds its whole
                            // property group; a later matching entry overwrites an earlier one.
                            if (gameClient.boardManager.DoesPlayerOwnPropertyGroup(space.Group, Game.inst.playerManager[_owner.id])) {
                                 _location = space;
                            }

                            // Any passport-stamp entry that passes both skips sets the flag, and
                            // the wait grows from 1 to 5 seconds.
                            _isFullSet = true;
                            waitTime = 5f;   // if it's a full-set passport, wait some time before ending turn
                        }
                    }    
                }
            }

            // For example, an AI visitor gets the turn end after 1 second, or 5 seconds with a
            // full set. An AI owner paired with a human visitor and no full set gets nothing
            // scheduled.
            if ( _visitor.isAI || (_owner.isAI && _isFullSet) ) {
                SingletonMonoBehaviour<CoroutineUtils>.Instance.WaitAndCallMethod( OnVisitorFeePaid, string.Empty, waitTime);
            }
        }

        #endregion

        private void OnVisitorFeePaid(string data) {
            // PLAYER_TURN_END is raised for the owner's id, not the visitor's.
            _gameClient.network.RaiseEvent(NetworkEventType.Host, (int)GameEvents.Host.PLAYER_TURN_END, _owner.id);
        }
    }
}
