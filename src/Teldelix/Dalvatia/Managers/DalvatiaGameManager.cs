/*
 * Routes each client game event to a handler that changes player, board, card and dice state and
 * returns a GameHostResponse describing the result. ProcessGameEvent switches on the event, and
 * many handlers finish through EndPlayerTurn, which checks for a winner, picks who plays next and
 * sets that player's playable cards. Purchases, sneaky swaps and played cards first become entries
 * on an interruptible-action stack, held by an InterruptibleActionManager and mirrored in
 * Game.inst.StateData.InterruptibleActions. That stack is resolved only after every target player
 * has answered or timed out. Moves go through ResolveMoveToLocation or ResolveJumpToLocation,
 * which both call DetermineSpaceActions to decide what the landing space triggers.
 */
using Teldelix.Combustion;
using Teldelix.Combustion.Utilities;
using Teldelix.Dalvatia.Defines;
using Teldelix.Dalvatia.Gameplay;
using Teldelix.Dalvatia.Gameplay.Cards;
using Teldelix.Dalvatia.Models;
using System;
using System.Collections.Generic;
using System.Linq;

namespace Teldelix.Dalvatia.Managers
{
    /// <summary>
    /// Keeps the board, card and dice managers it is given, plus a CardResolver and an
    /// InterruptibleActionManager built from them. Players, the current turn holder, kicked players
    /// and pending actions are all read and written through Game.inst, so every handler assumes
    /// that singleton and its player manager are already set up.
    /// </summary>
    public class DalvatiaGameManager : IGameManager
    {
        public const int MIN_NUM_OF_PLAYERS_FOR_GAME_PLAY = 2;

        #region Private Variables

        private readonly DiceManager _diceManager;
        private readonly BoardManager _boardManager;
        private readonly CardManager _cardManager;
        /// <summary>
        /// Applies a played card's effect once the card's interruptible action comes off the stack
        /// with nobody blocking it.
        /// </summary>
        private readonly CardResolver _cardResolver;

        private bool _timerStarted;

        #region Timers

        private GameEvents.Host _preTimerEvent;
        private GameData _preTimerData;
        private Player _preTimerPlayer;

        #endregion

        /// <summary>
        /// Holds the stack of pending interruptible actions and, through UpdateWaitingPlayers, a
        /// count of players still to answer the latest one.
        /// Game.inst.StateData.InterruptibleActions is kept in step by hand, so resolution paths
        /// here clear both lists, and a change to one clearing step should be matched in the other.
        /// </summary>
        private readonly InterruptibleActionManager _interruptibleActionManager;

        #endregion

        #region Constructor

        /// <summary>
        /// Besides storing the managers, this assigns the card manager onto
        /// Game.inst.playerManager, so creating this class changes shared state. The CardResolver
        /// is given that same player manager, and the InterruptibleActionManager gets the card and
        /// board managers.
        /// </summary>
        public DalvatiaGameManager(BoardManager boardManager, CardManager cardManager, DiceManager diceManager)
        {
            _boardManager = boardManager;
            _cardManager = cardManager;
            _diceManager = diceManager;

            Game.inst.playerManager.cardManager = _cardManager;

            _cardResolver = new CardResolver(_cardManager, _boardManager, Game.inst.playerManager, _diceManager);

            _interruptibleActionManager = new InterruptibleActionManager(_cardManager, _boardManager);
        }

        #endregion

        #region IGameManger Implementation

        /// <summary>
        /// Populate the interruptible action list from an instantiated data
        /// </summary>
        /// <param name="actions"></param>
        public void PopulateInterruptibleActions(List<InteruptableAction> actions)
        {
            _interruptibleActionManager.PopulateActionList(actions);
        }

        /// <summary>
        /// Entry point for every client event. Except for START_GAME, each case does nothing when
        /// clientPlayer is null, and the response then stays null. Unlisted events also give null,
        /// and CAST_REQUESTED only updates casting flags and returns null. Any non-null response
        /// gets the requesting player's serialized state added under PLAYER before it is returned.
        /// </summary>
        public GameHostResponse ProcessGameEvent(GameEvents.Host gameEvent, GameData data, Player clientPlayer)
        {
            GameHostResponse response = null;

            switch (gameEvent)
            {
                case GameEvents.Host.START_GAME:
                    response = StartGame();
                    break;
                case GameEvents.Host.CAST_REQUESTED:
                    {
                        if (clientPlayer != null)
                            RequestCasting(clientPlayer, data);
                    }
                    break;
                case GameEvents.Host.ROLL_DICE:
                    {
                        if (clientPlayer != null)
                            response = RollDice(clientPlayer);
                    }
                    break;
                case GameEvents.Host.ROLL_DICE_CHOICE:
                    {
                        if (clientPlayer != null)
                        {
                            // Choosing the swapper does not move the player. It opens an
                            // interruptible action that other players may answer with cards, and
                            // the swap itself runs in SneakySwapperUsed once the stack resolves.
                            // Any other choice moves the player by the last roll's total.
                            RollDiceChoice choice = data.GetData<RollDiceChoice>("CHOICE");

                            if (choice == Teldelix.Dalvatia.Defines.RollDiceChoice.SneakySwapper)
                            {
                                response = CreateInterruptibleAction(gameEvent, data, clientPlayer);
                            }
                            else
                            {
                                response = RollDiceChoice(clientPlayer, data);
                            }
                        }
                    }
                    break;
                case GameEvents.Host.END_GAME:
                    {
                        if (clientPlayer != null)
                            response = EndGame(clientPlayer);
                    }
                    break;
                case GameEvents.Host.PLAYER_TURN_END:
                    {
                        if (clientPlayer != null)
                            response = EndPlayerTurn(clientPlayer, _diceManager, _cardManager, _boardManager, data);
                    }
                    break;
                case GameEvents.Host.INTERRUPTIBLE_ACTION_RESPONSE:
                    {
                        if (clientPlayer != null)
                            response = UpdateInterruptibleAction(gameEvent, data, clientPlayer);
                    }
                    break;
                case GameEvents.Host.PURCHASE_CHOICE:
                    {
                        if (clientPlayer != null)
                        {
                            // PURCHASED false means the player declined, and the auction starts at
                            // once. A purchase is first wrapped in an interruptible action, and
                            // PurchaseChoice only runs when that action resolves in
                            // UpdateInterruptibleAction. If the action has no target players,
                            // CreateInterruptibleAction clears the stack and ends the turn
                            // instead.
                            if (!data.GetData<bool>("PURCHASED"))
                                response = StartAuction(clientPlayer, data);
                            else
                                response = CreateInterruptibleAction(gameEvent, data, clientPlayer);
                        }    
                    }
                    break;
                case GameEvents.Host.PAY_VISITOR_FEE:
                    {
                        if (clientPlayer != null)
                            response = PayVisitorFee(clientPlayer, data);
                    }
                    break;
                // The voluntary payment sends a reroll flag and moves the player to the
                // just-visiting space. The forced variant below frees the player without either,
                // through PayToGetOutOfJailAndMove.
                case GameEvents.Host.Pay_TO_GET_OUT_OF_JAIL:
                    {
                        if (clientPlayer != null)
                            response = PayToGetOutOfJail(clientPlayer, data);
                    }
                    break;
                case GameEvents.Host.FORCED_TO_PAY_TO_GET_OUT_OF_JAIL:
                    {
                        if (clientPlayer != null)
                            response = PayToGetOutOfJailAndMove(clientPlayer, data);
                    }
                    break;
                case GameEvents.Host.AUCTION_UPDATE:
                    {
                        if (clientPlayer != null)
                            response = AuctionUpdate(clientPlayer, data);
                    }
                    break;
                case GameEvents.Host.AIRPORT_CHOICE:
                    {
                        if (clientPlayer != null)
                            response = AirportChoice(clientPlayer, data);
                    }
                    break;
                case GameEvents.Host.REQUEST_PLAY_CARD:
                    {
                        if (clientPlayer != null)
                        {
                            // determine if this card is intending to interrupt another card or interruptible action
                            if (data.ContainsData("INTERRUPTIBLE_ID"))
                            {
                                // new Guid throws FormatException on a string that is not a valid
                                // GUID, so a malformed INTERRUPTIBLE_ID ends the whole event with
                                // an exception.
                                Guid interruptId = new Guid(data.GetData<string>("INTERRUPTIBLE_ID"));

                                // does the ID match the latest stack, we have important changes to make
                                if (_interruptibleActionManager.LatestAction != null && _interruptibleActionManager.LatestAction.id == interruptId)
                                {
                                    // UpdateInterruptibleAction returns null unless the data also
                                    // carries INTERRUPTIBLE_RESPONSE. For a PLAY_CARD response it
                                    // stacks a new card action. An id that matches an older entry,
                                    // or no entry, is treated as a fresh card play.
                                    response = UpdateInterruptibleAction(gameEvent, data, clientPlayer);
                                }
                                else
                                {
                                    // create a new interruptable action with these changes
                                    response = CreateInteruptibleCardAction(gameEvent, data, clientPlayer);
                                }
                            }
                            else
                            {
                                // create an interruptible card action
                                response = CreateInteruptibleCardAction(gameEvent, data, clientPlayer);
                            }
                        }
                    }
                    break;
            }

            // A handler that returns null data gets an empty dictionary first. Dictionary.Add
            // throws when the key already exists, so no handler may put PLAYER into its own
            // response data.
            if ( response != null && clientPlayer != null )
            {
                if (response.data == null)
                    response.data = new Dictionary<string, object>();

                response.data.Add("PLAYER", clientPlayer.Serialize());
            }

            return response;
        }

        /// <summary>
        /// Delegates to the same PopulateActionList call as PopulateInterruptibleActions, so the
        /// two interface members behave the same here.
        /// </summary>
        public void UpdateInterruptibleActions(List<InteruptableAction> actionsList)
        {
            _interruptibleActionManager.PopulateActionList(actionsList);
        }

        #endregion

        #region Interruptible Action Handlers

        /// <summary>
        /// Builds a non-card interruptible action; in this class it is called for a purchase and
        /// for a sneaky swap. If the action has at least one target player, it is pushed onto
        /// StateData and serialized into the request data, the targets get its playable cards, and
        /// the reply is INTERRUPTIBLE_ACTION carrying the whole request data. With no action, or
        /// nobody to target, the pending actions are cleared and the turn ends at once, with card
        /// piles attached.
        /// </summary>
        private GameHostResponse CreateInterruptibleAction(GameEvents.Host gameEvent, GameData data, Player clientPlayer)
        {
            GameHostResponse response = null; ;

            InteruptableAction interuptAction = _interruptibleActionManager.CreateInteruptibleAction(gameEvent, data, clientPlayer, null);

            if (interuptAction != null && interuptAction.targetPlayers.Count > 0)
            {
                Game.inst.StateData.InterruptibleActions.Add(interuptAction);

                data.SetData("INTERRUPTIBLE_DATA", interuptAction.Serialize());
                // This overload takes the list of target ids, while the turn-start calls elsewhere
                // pass a single player id.
                Game.inst.playerManager.SetPlayersPlayableCards(clientPlayer.id, interuptAction.targetPlayers, interuptAction.playableCards, true, _boardManager);

                // Players are serialized after their playable cards change, so the broadcast
                // includes the new options.
                data.SetData("PLAYERS", Game.inst.playerManager.Serialize());

                response = new GameHostResponse
                {
                    eventTypeId = (int)GameEvents.Game.INTERRUPTIBLE_ACTION,
                    playerId = clientPlayer.id,
                    data = data.AsDictionary as Dictionary<string, object>,
                };
            }

            if (response == null)
            {
                Game.inst.StateData.InterruptibleActions.Clear();
                response = EndPlayerTurn(clientPlayer, _diceManager, _cardManager, _boardManager, data);
                // Each non-null response from EndPlayerTurn comes with a new dictionary that has
                // no CARDPILES key, so this Add does not collide.
                response.data.Add("CARDPILES", _cardManager.Serialize());
            }

            return response;
        }

        /// <summary>
        /// Card counterpart of CreateInterruptibleAction. It returns null when no CARD_ID is
        /// supplied; otherwise it looks up the card and stacks an action for it. Unlike the
        /// non-card path, an action with zero targets is still stacked and answered with
        /// INTERRUPTIBLE_ACTION. The stack is cleared and the turn ended only when the manager
        /// returns no action at all.
        /// </summary>
        private GameHostResponse CreateInteruptibleCardAction(GameEvents.Host gameEvent, GameData data, Player clientPlayer)
        {
            GameHostResponse response = null;
            
            Card interruptibleCard = null;

            if (!data.ContainsData("CARD_ID"))
                return response;

            // get the card to use for the interrupt
            int cardId = data.GetData<int>("CARD_ID");
            // Card ids are the card's action type value, the same int stored in player.cards,
            // which is why the resolver later looks cards up by cardActionType.
            interruptibleCard = _cardManager.GetCardByID(cardId);

            InteruptableAction interuptAction = _interruptibleActionManager.CreateInteruptibleAction(gameEvent, data, clientPlayer, interruptibleCard);

            if (interuptAction != null)
            {
                Game.inst.StateData.InterruptibleActions.Add(interuptAction);

                data.SetData("INTERRUPTIBLE_DATA", interuptAction.Serialize());

                if (interruptibleCard != null && interruptibleCard.PlayableCards != null && interruptibleCard.PlayableCards.Length > 0 && interruptibleCard.Condition == CardCondition.StartOfTurn)
                {
                    // flag player if the card being played was a StartOfTurn card and the Action they were calling has a chain of dalvatia cards to play
                    clientPlayer.inStartTurnDalvatiaCardInstance = true;
                }

                Game.inst.playerManager.SetPlayersPlayableCards(clientPlayer.id, interuptAction.targetPlayers, interuptAction.playableCards, true, _boardManager);

                data.SetData("PLAYERS", Game.inst.playerManager.Serialize());

                response = new GameHostResponse
                {
                    eventTypeId = (int)GameEvents.Game.INTERRUPTIBLE_ACTION,
                    playerId = clientPlayer.id,
                    data = data.AsDictionary as Dictionary<string, object>,
                };
            }

            if (response == null)
            {
                Game.inst.StateData.InterruptibleActions.Clear();
                response = EndPlayerTurn(clientPlayer, _diceManager, _cardManager, _boardManager, data);
                response.data.Add("CARDPILES", _cardManager.Serialize());
            }

            return response;
        }

        /// <summary>
        /// Handles one player's answer to the latest interruptible action. A PLAY_CARD answer
        /// stacks another card action on top. TIMER_EXPIRED counts as that player passing, and the
        /// stack is resolved only once nobody is left to answer. Any other response value falls
        /// through the switch and yields null.
        /// </summary>
        private GameHostResponse UpdateInterruptibleAction(GameEvents.Host gameEvent, GameData data, Player clientPlayer)
        {
            GameHostResponse response = null;

            // can't even process this if they didn't provide an action id
            if (!data.ContainsData("INTERRUPTIBLE_ID"))
                return null;

            // can't process this if they didn't provide a response
            if(!data.ContainsData("INTERRUPTIBLE_RESPONSE"))
                return null;

            Guid actionId = new Guid(data.GetData<string>("INTERRUPTIBLE_ID"));
            // The int is cast straight to the enum, so a value with no matching name is accepted
            // here and simply matches no case below.
            GameEventData.Interuptable.eResponse responseType = (GameEventData.Interuptable.eResponse) data.GetData<int>("INTERRUPTIBLE_RESPONSE");

            // process the playable response action (passing && using a card)
            switch ( responseType )
            {
                case GameEventData.Interuptable.eResponse.TIMER_EXPIRED:
                    {
                        // don't need to process this unless its the final player. Otherwise, just give them their hand updates.
                        int remainingPlayers = _interruptibleActionManager.UpdateWaitingPlayers(actionId, clientPlayer);

                        // While other players are still to answer, response stays null, so a pass
                        // that is not the last one produces no event.
                        if(remainingPlayers == 0)
                        {
                            // determine if the action they are responding to is a buy stamp or a card
                            InteruptableAction topStackAction = _interruptibleActionManager.ResolveActionStack();

                            if ( topStackAction == null)
                            {
                                // top action is null because all interruptible actions passed. 
                                // Use the originating action to determine how to respond normally. 
                                InteruptableAction originatingAction = _interruptibleActionManager.OriginatingAction;

                                if(originatingAction == null )
                                {
                                    response = EndPlayerTurn(clientPlayer, _diceManager, _cardManager, _boardManager);
                                }
                                else
                                {
                                    Player sourcePlayer = Game.inst.playerManager[originatingAction.sourcePlayerId];
                                    GameData gameData = originatingAction.gameData;

                                    // A BuyStamp origin that nobody blocked completes the
                                    // purchase, using the game data stored when the action was
                                    // created. A reversed-visitor-fee card turns back into a
                                    // PAY_VISITOR_FEE prompt for the card player. Any other origin
                                    // just ends the turn.
                                    switch (originatingAction.actionType)
                                    {
                                        case InteruptableAction.eInteruptableActionType.BuyStamp:
                                            Game.inst.playerManager.ClearAllPlayableCards();
                                            _interruptibleActionManager.ClearActionList();
                                            response = PurchaseChoice(sourcePlayer, gameData, _boardManager, _diceManager, _cardManager);
                                            break;
                                        default:
                                            {
                                                if( sourcePlayer != null )
                                                {
                                                    // take the visitor fee data / play card and adjust it to be set to the originating action value
                                                    if( originatingAction.cardActionType == Card.eActionType.M_ReverseVisitorFee )
                                                    {
                                                        // In this case the card player is the visitor
                                                        // standing on someone's city, so the fee prompt is
                                                        // rebuilt from that space's BaseRentValue and the
                                                        // passport's current owner.
                                                        response = new GameHostResponse()
                                                        {
                                                            eventTypeId = (int)GameEvents.Game.PAY_VISITOR_FEE,
                                                            playerId = sourcePlayer.id,
                                                            data = new Dictionary<string, object>(),
                                                        };

                                                        // the originating action in this case is the card interruptible action, the player happens to be the visitor
                                                        BoardSpace currentSpace = _boardManager.GetSpaceAtIndex(sourcePlayer.PositionId);
                                                        int passportId = _boardManager.GetPassportIdByPropertyIndex(currentSpace.Id);

                                                        // Determine the owner and payload of the visitor fee from the current space/passport
                                                        Guid ownerId = Game.inst.playerManager.GetOwnerIdForPassport(passportId);
                                                        VisitorFeeType visitorFeeType = VisitorFeeType.Money;

                                                        // Example: with a base rent of 200, money of 150 and
                                                        // two stamps, FEE_TYPE is Passport and PASSPORT_ID
                                                        // holds the top stamp, with no FEE key. With no
                                                        // stamps, FEE_TYPE becomes Nothing but FEE is still
                                                        // 200.
                                                        if (sourcePlayer.money >= currentSpace.BaseRentValue)
                                                        {
                                                            response.data.Add("FEE", currentSpace.BaseRentValue);
                                                        }
                                                        else
                                                        {
                                                            if (sourcePlayer.passports.Count == 0)
                                                            {
                                                                visitorFeeType = VisitorFeeType.Nothing;
                                                                response.data.Add("FEE", currentSpace.BaseRentValue);
                                                            }
                                                            else
                                                            {
                                                                response.data.Add("PASSPORT_ID", sourcePlayer.PeekTopStamp());
                                                                visitorFeeType = VisitorFeeType.Passport;
                                                            }
                                                        }

                                                        response.data.Add("FEE_TYPE", (int)visitorFeeType);
                                                        response.data.Add("OWNER", ownerId.ToString());

                                                    }
                                                    else
                                                        response = EndPlayerTurn(sourcePlayer, _diceManager, _cardManager, _boardManager, gameData );
                                                }
                                            }
                                            break;
                                    }
                                }

                                // clean up the the list
                                Game.inst.StateData.InterruptibleActions.Clear();
                                _interruptibleActionManager.ClearActionList();
                            }
                            else
                            {
                                // action will be non null depending if the product of the interruptable action is another interruptable action
                                Player targetPlayer = Game.inst.playerManager[topStackAction.sourcePlayerId];

                                switch (topStackAction.actionType)
                                {
                                    case InteruptableAction.eInteruptableActionType.BuyStamp:
                                        {
                                            // this case because of the stack needing to be validated before creating the purchase choice action
                                            // essentially, create an interruptable action for a purchase choice with the game data stored in the interruptable action
                                            Game.inst.playerManager.ClearAllPlayableCards();
                                            _interruptibleActionManager.ClearActionList();
                                            Game.inst.StateData.InterruptibleActions.Clear();

                                            response = PurchaseChoice(targetPlayer, topStackAction.gameData, _boardManager, _diceManager, _cardManager);
                                        }
                                        break;
                                    // The swap partner is the first entry in the action's target
                                    // list. The stacks and playable cards are cleared before the
                                    // swap, so the stamp exchange runs with nothing pending.
                                    case InteruptableAction.eInteruptableActionType.SneakySwapper:
                                        {
                                            Game.inst.playerManager.ClearAllPlayableCards();
                                            _interruptibleActionManager.ClearActionList();
                                            Game.inst.StateData.InterruptibleActions.Clear();

                                            Player otherPlayer = Game.inst.playerManager[topStackAction.targetPlayers[0]];

                                            response = SneakySwapperUsed(targetPlayer, otherPlayer);
                                        }
                                        break;
                                    case InteruptableAction.eInteruptableActionType.CardPlayed:
                                        {
                                            // play the card then clear the stacks before continuing
                                            Card playedCard = _cardManager.GetCardByID(topStackAction.cardActionType);
                                            Player sourcePlayer = Game.inst.playerManager[topStackAction.sourcePlayerId];

                                            // With one target, both keys name that player; with
                                            // two, they name each in order; any other count leaves
                                            // them unset. They are written into this request's
                                            // data, while ResolveCard receives
                                            // topStackAction.gameData.
                                            if(topStackAction.targetPlayers.Count == 1)
                                            {
                                                data.SetData("FIRST_PID", topStackAction.targetPlayers[0].ToString());
                                                data.SetData("SECOND_PID", topStackAction.targetPlayers[0].ToString());
                                            }
                                            else if (topStackAction.targetPlayers.Count == 2)
                                            {
                                                data.SetData("FIRST_PID", topStackAction.targetPlayers[0].ToString());
                                                data.SetData("SECOND_PID", topStackAction.targetPlayers[1].ToString());
                                            }

                                            // Playable cards are cleared before ResolveCard runs,
                                            // and the action lists only after it returns. The
                                            // resolver is also handed this manager.
                                            Game.inst.playerManager.ClearAllPlayableCards();
                                            response = _cardResolver.ResolveCard(sourcePlayer, playedCard, topStackAction.gameData, this);
                                            _interruptibleActionManager.ClearActionList();
                                            Game.inst.StateData.InterruptibleActions.Clear();

                                            if(playedCard.Condition == CardCondition.StartOfTurn)
                                            {
                                                // flag player if the card being played was a StartOfTurn card and the Action they were calling has a chain of dalvatia cards to play
                                                sourcePlayer.inStartTurnDalvatiaCardInstance = true;
                                            }

                                            // A null result from the resolver means the card
                                            // produced no event of its own. Because the
                                            // StartOfTurn flag was just set, EndPlayerTurn keeps
                                            // the turn with the card player when that player holds
                                            // the turn, rather than advancing it.
                                            if (response == null)
                                                return EndPlayerTurn(sourcePlayer, _diceManager, _cardManager, _boardManager, data);
                                        }
                                        break;
                                }
                            }
                        }
                    }
                    break;
                case GameEventData.Interuptable.eResponse.PLAY_CARD:
                    {
                        // action stacked should have already been validated during the request card action
                        response = CreateInteruptibleCardAction(gameEvent, data, clientPlayer);
                    }
                    break;
            }

            

            return response;
        }

        #endregion

        #region Game Actions

        /// <summary>
        /// Sends no response and only updates casting flags. RequestToCast, CastingStarted and
        /// IsCasting all turn the player's flag on, and CastingEnded turns it off. Any other value
        /// leaves the flag as it was, but the shared IsSomeoneCasting is still recomputed from all
        /// players.
        /// </summary>
        public static void RequestCasting(Player player, GameData data)
        {
            CastingAction castingAction = data.GetData<CastingAction>("CAST_ACTION");

            switch (castingAction)
            {
                case CastingAction.RequestToCast:
                case CastingAction.CastingStarted:
                case CastingAction.IsCasting:
                    player.isCasting = true;
                    break;
                case CastingAction.CastingEnded:
                    player.isCasting = false;
                    break;
            }

            Game.inst.StateData.IsSomeoneCasting = Game.inst.playerManager.AreAnyPlayersCasting();
        }

        /// <summary>
        /// Returns null without dealing when there is no human player. Cards are drawn from the
        /// shared Dalvatia pile in player order, and each one is stored in the hand as its action
        /// type value.
        /// </summary>
        private GameHostResponse StartGame()
        {
            // Give each player the stipulated amount of dalvatia/chance cards.
            // Set the current player's turn and default first position.

            var firstPlayer = Game.inst.playerManager.GetFirstHumanPlayer();

            if (firstPlayer == null)
                return null;

            foreach (Player player in Game.inst.playerManager.Players)
            {
                for (int i = 0; i < GameDefines.Game.STARTING_CARD_COUNT; ++i)
                {
                    var card = _cardManager.Draw(Card.eCardType.Dalvatia);

                    player.cards.Add((int)card.ActionType);
                }
            }

            var playerCardPilesData = _cardManager.Serialize();
            var playableCards = _cardManager.GetPlayableCards(CardCondition.StartOfTurn);

            // Only the first human player is offered StartOfTurn cards here. Other players get
            // theirs when EndPlayerTurn starts their turn.
            Game.inst.playerManager.SetPlayersPlayableCards(firstPlayer.id, firstPlayer.id, playableCards, _boardManager);

            var playersData = Game.inst.playerManager.Serialize();

            Game.inst.StateData.CurrentPlayersTurn = firstPlayer.id;

            var response = new GameHostResponse
            {
                eventTypeId = (int)GameEvents.Game.START_GAME,
                playerId = firstPlayer.id,
                data = new Dictionary<string, object>
                {
                    { "CARDPILES", playerCardPilesData },
                    { "PLAYERS", playersData },
                }
            };

            return response;
        }

        /// <summary>
        /// Marks the game over and the given player as the winner, then ranks every player by total
        /// stamp height. WINNER holds all players serialized after isWinner is set, so the flag is
        /// included. An ascending sort followed by Reverse puts the highest total first, and
        /// List.Sort is unstable, so tied players have no fixed order. Example: heights 3, 7 and 5
        /// give the ids of the players with 7, 5 and 3.
        /// </summary>
        private static GameHostResponse EndGame(Player player)
        {
            Game.inst.isGameOver = true;

            // Clear any cards that the player might have
            Game.inst.playerManager.ClearAllPlayableCards();

            player.isWinner = true;

            var playersData = Game.inst.playerManager.Serialize();
            Dictionary<Guid, float> playerPassportTotals = new Dictionary<Guid, float>();

            foreach (Player _player in Game.inst.playerManager.Players)
            {
                playerPassportTotals.Add(_player.id, PassportController.CalculateTotalStampHeight(_player));
            }

            List<KeyValuePair<Guid, float>> sortedList = playerPassportTotals.ToList();
            sortedList.Sort((firstPair, nextPair) =>
            {
                return firstPair.Value.CompareTo(nextPair.Value);
            });

            List<string> sortedStampIds = new List<string>();

            foreach (KeyValuePair<Guid, float> pair in sortedList)
            {
                sortedStampIds.Add(pair.Key.ToString());
            }

            sortedStampIds.Reverse();

            GameHostResponse response = new GameHostResponse
            {
                eventTypeId = (int)GameEvents.Game.END_GAME,
                playerId = player.id,
                data = new Dictionary<string, object>
                {
                    { "WINNER", playersData },
                    { "PODIUM_WINNER", sortedStampIds.ToArray() },
                }
            };

            return response;
        }

        /// <summary>
        /// Rolls two dice, or uses a forced value set on Game.inst, then applies the doubles and
        /// jail rules. Out of jail, a third double in a row sends the player to jail. In jail, any
        /// double frees them to the just-visiting space, and a third failed attempt frees them with
        /// FORCE_GET_OUT_OF_JAIL. Apart from jail moves, the player is not moved here;
        /// RollDiceChoice moves them later using TotalRolled.
        /// </summary>
        private GameHostResponse RollDice(Player player)
        {
            GameEventData.DiceRoll.eRollResultAction rollResult = GameEventData.DiceRoll.eRollResultAction.MOVE;
            // The forced value and the doubles flag are reset after use, so they affect only the
            // next roll.
            if (Game.inst.forcedDieRoll > 0)
            {
                _diceManager.DebugForceDiceRoll(Game.inst.forcedDieRoll, Game.inst.forceDiceDoubles);
                Game.inst.forcedDieRoll = 0;
                Game.inst.forceDiceDoubles = false;
            }
            else
            {
                _diceManager.Roll(2, true);
            }

            // The doubles counter is updated before the jail check, so a jailed player who rolls a
            // double has it raised and then reset to 0 when freed. Example: out of jail with the
            // counter at 2, a double makes it 3 and triggers GOTO_JAIL.
            if (_diceManager.DoublesRolled)
            {
                player.consecutiveDoublesRolled++;
            }
            else
            {
                player.consecutiveDoublesRolled = 0;
            }

            if (player.inJail)
            {
                if (_diceManager.DoublesRolled)
                {
                    player.inJail = false;
                    player.consecutiveDoublesRolled = 0;
                    player.failedJailBreakAttempts = 0;
                    player.PositionId = _boardManager.GetSpaceIdForSpaceType(SpaceType.JUST_VISITING);
                    rollResult = GameEventData.DiceRoll.eRollResultAction.ESCAPED_FROM_JAIL;
                }
                else
                {
                    player.failedJailBreakAttempts++;
                    // Example: failed attempts count 1, 2, 3; on the third the player is released
                    // with both counters reset, even without paying.
                    if (player.failedJailBreakAttempts >= 3)
                    {
                        player.inJail = false;
                        player.failedJailBreakAttempts = 0;
                        player.consecutiveDoublesRolled = 0;
                        player.PositionId = _boardManager.GetSpaceIdForSpaceType(SpaceType.JUST_VISITING);
                        rollResult = GameEventData.DiceRoll.eRollResultAction.FORCE_GET_OUT_OF_JAIL;
                    }
                }
            }
            else
            {
                if (player.consecutiveDoublesRolled >= 3)
                {
                    player.inJail = true;
                    player.consecutiveDoublesRolled = 0;
                    player.failedJailBreakAttempts = 0;
                    player.PositionId = _boardManager.GetSpaceIdForSpaceType(SpaceType.JAIL);
                    rollResult = GameEventData.DiceRoll.eRollResultAction.GOTO_JAIL;
                }
            }

            bool sneakySwapperCanBeUsed = false;
            // The swapper check only runs when the dice show the symbol. SWAPPER reports whether
            // the symbol was rolled, and SWAPPER_ENABLED whether this player may actually use it.
            if (_diceManager.SymbolRolled)
            {
                sneakySwapperCanBeUsed = Game.inst.playerManager.CanPlayerPerformSneakySwap(player.id);
            }

            // Playable cards are cleared for everyone once the dice are rolled, so start-of-turn
            // options are no longer offered.
            Game.inst.playerManager.ClearAllPlayableCards();

            return new GameHostResponse
            {
                eventTypeId = (int)GameEvents.Game.DICE_ROLLED,
                playerId = player.id,
                data = new Dictionary<string, object>
                {
                     { "DICE", _diceManager.Dice },
                     { "SWAPPER", _diceManager.SymbolRolled },
                     { "SWAPPER_ENABLED", sneakySwapperCanBeUsed },
                     { "ROLL_RESULT_ACTION", rollResult },
                     { "PLAYERS", Game.inst.playerManager.Serialize() } }

            };
        }

        /// <summary>
        /// In this class the dice are reset only in EndPlayerTurn, so TotalRolled still holds the
        /// total from the preceding RollDice.
        /// </summary>
        private GameHostResponse RollDiceChoice(Player player, GameData data)
        {
            int length = _diceManager.TotalRolled;

            return ResolveMoveToLocation(_boardManager, _cardManager, player, length, false);
        }

        /// <summary>
        /// Exchanges the top stamp of two players. Both players must exist and hold at least one
        /// stamp; otherwise nothing changes and the turn ends. Each stamp received is then checked
        /// for completing a city set, and every player who completes one is listed in
        /// FullSetPlayers.
        /// </summary>
        private GameHostResponse SneakySwapperUsed(Player player, Player swapPlayer)
        {
            if (player != null && swapPlayer != null && player.passports.Count > 0 && swapPlayer.passports.Count > 0)
            {
                // Get the player's last passport stamp.
                int stamp1 = player.PopTopStamp();

                // Get the second player's last passport stamp.
                int stamp2 = swapPlayer.PopTopStamp();

                // Add the stamp2 to the first player.
                player.AddStamp(stamp2, true);

                // Add the stamp1 to the second player.
                swapPlayer.AddStamp(stamp1, true);

                // Records both stamp moves as sender-to-receiver entries, in the order the stamps
                // were taken.
                ETransferData transferData = new ETransferData();

                transferData.AddTransaction(new ETransferData.Entry() { sender = player.id, receiver = swapPlayer.id, transferType = ETransferData.TransferType.PassportStamp, value = stamp1 });
                transferData.AddTransaction(new ETransferData.Entry() { sender = swapPlayer.id, receiver = player.id, transferType = ETransferData.TransferType.PassportStamp, value = stamp2 });

                // Determine if the purchase results in a full set for the current player
                bool player1FullSet = false;
                bool player2FullSet = false;
                // Neither -1 nor the first-class stamp is tested for a set. stamp2 is tested for
                // player and stamp1 for swapPlayer, matching who received each stamp.
                if (stamp2 != -1 && stamp2 != PropertyPassport.FIRST_CLASS_ID)
                {
                    int propertyIndex = _boardManager.GetPropertyIndexByPassportId(stamp2);
                    BoardSpace boardSpace = _boardManager.GetSpaceAtIndex(propertyIndex);

                    if (boardSpace != null)
                        player1FullSet = AwardFirstClassStampOnFullSet(boardSpace, _boardManager, player, transferData);
                }

                if (stamp1 != -1 && stamp1 != PropertyPassport.FIRST_CLASS_ID)
                {
                    int propertyIndex = _boardManager.GetPropertyIndexByPassportId(stamp1);
                    BoardSpace boardSpace = _boardManager.GetSpaceAtIndex(propertyIndex);

                    if (boardSpace != null)
                        player2FullSet = AwardFirstClassStampOnFullSet(boardSpace, _boardManager, swapPlayer, transferData);
                }

                List<string> fullSetPlayers = new List<string>();

                if (player1FullSet)
                    fullSetPlayers.Add(player.id.ToString());

                if (player2FullSet)
                    fullSetPlayers.Add(swapPlayer.id.ToString());

                // Return the event along with the new passports for each player.
                GameHostResponse response = new GameHostResponse
                {
                    eventTypeId = (int)GameEvents.Game.SNEAKY_SWAPPER_USED,
                    playerId = player.id,
                    data = new Dictionary<string, object>
                {
                    { "SWAP_PLAYER_1", player.Serialize() },
                    { "SWAP_PLAYER_2", swapPlayer.Serialize() },
                    { "SWAP_PLAYER_1_STAMP", stamp1 },
                    { "SWAP_PLAYER_2_STAMP", stamp2 },
                    { "ETransferData", transferData.Serialize() },
                    { "FullSetPlayers", fullSetPlayers.ToArray() }
                }
                };

                return response;
            }

            return EndPlayerTurn(player, _diceManager, _cardManager, _boardManager); ;
        }

        #region Purcahse

        /// <summary>
        /// Grants the stamp for the player's current space and charges them for it. A space whose
        /// passport id is -1 ends the turn with nothing charged. The price is the space's
        /// PurchasePrice unless the data carries PRICE. A player who already holds the city stamp
        /// is still charged but gets no second copy, while first-class stamps are always added. A
        /// completed set is reported in FullSetPlayers.
        /// </summary>
        public static GameHostResponse PurchaseChoice(Player player, GameData data, BoardManager _boardManager, DiceManager _diceManager, CardManager _cardManager)
        {
            int boardSpaceId = player.PositionId;
            BoardSpace boardSpace = _boardManager.GetSpaceAtIndex(boardSpaceId);

            if (boardSpace == null)
                return null;

            // Plays a purchase sound chosen by token index 0 to 3; any other index plays none.
            switch (player.tokenIndex)
            {
                case 0:
                    SingletonMonoBehaviour<GameController>.Instance.AudioManager.Play(GameDefines.Audio.GameplaySfx.PurchaseProperty_Paris, GameDefines.Audio.Channels.GameplaySfxChannel, false, 1f);
                    break;
                case 1:
                    SingletonMonoBehaviour<GameController>.Instance.AudioManager.Play(GameDefines.Audio.GameplaySfx.PurchaseProperty_EasterIsland, GameDefines.Audio.Channels.GameplaySfxChannel, false, 1f);
                    break;
                case 2:
                    SingletonMonoBehaviour<GameController>.Instance.AudioManager.Play(GameDefines.Audio.GameplaySfx.PurchaseProperty_Cairo, GameDefines.Audio.Channels.GameplaySfxChannel, false, 1f);
                    break;
                case 3:
                    SingletonMonoBehaviour<GameController>.Instance.AudioManager.Play(GameDefines.Audio.GameplaySfx.PurchaseProperty_NewYork, GameDefines.Audio.Channels.GameplaySfxChannel, false, 1f);
                    break;
            }

            // Get the passport for the space and add it to the player if they don't already have it.
            var firstClassId = PropertyPassport.FIRST_CLASS_ID;
            var passportId = _boardManager.GetPassportIdByPropertyIndex(boardSpaceId);

            if (passportId == -1)
            {
                // we have an invalid passport ID, likely from a space that doesn't have a set passport, if this is the case, end turn, and continue
                return EndPlayerTurn(player, _diceManager, _cardManager, _boardManager);
            }
            else
           if (passportId == firstClassId || !player.passports.Contains(passportId))
            {
                player.AddStamp(passportId, false);
            }

            int purchasePrice = boardSpace.PurchasePrice;

            if (data.ContainsData("PRICE"))
            {
                purchasePrice = data.GetData<int>("PRICE");
            }

            // subtract purchase amount
            player.money -= purchasePrice;

            // Add purchase transaction to transfer data
            ETransferData transferData = new ETransferData();

            // Payments that go to no player leave receiver unset, as do the jail, airport and
            // auction charges in this class. The stamp entry is logged even when no stamp was
            // added because the player already held it.
            transferData.AddTransaction(new ETransferData.Entry() { sender = player.id, value = purchasePrice });
            transferData.AddTransaction(new ETransferData.Entry() { receiver = player.id, transferType = ETransferData.TransferType.PassportStamp, value = passportId });

            // Determine if the purchase results in a full set
            bool fullSet = AwardFirstClassStampOnFullSet(boardSpace, _boardManager, player, transferData);

            GameHostResponse response = new GameHostResponse
            {
                eventTypeId = (int)GameEvents.Game.PURCHASE_LOCATION,
                playerId = player.id,
                data = new Dictionary<string, object>()
                {
                    { "FullSetPlayers", fullSet ? new string[] {player.id.ToString() } : new string[0] },
                    { "PRICE", purchasePrice },
                    { "ETransferData", transferData.Serialize() }
                }
            };

            return response;
        }

        #endregion
        #region VisitorFee

        /// <summary>
        /// Settles a visitor fee using the OWNER, FEE_TYPE and FEE chosen earlier. Money moves from
        /// visitor to owner, or a passport fee moves the visitor's top stamp to the owner and may
        /// complete the owner's set. VISITOR_FEE_PAID is sent with both players' new state.
        /// </summary>
        private GameHostResponse PayVisitorFee(Player player, GameData data)
        {
            int amount = 0;
            string strOwnerId = data.GetData<string>("OWNER");
            int feeType = data.GetData<int>("FEE_TYPE");
            bool fullSet = false;

            // Determine who to pay based on players available in game that are left
            Guid ownerId = new Guid(strOwnerId);
            Player owner = Game.inst.playerManager[ownerId];

            // Kicked owners are checked before any transfer, so the fee for a departed owner is
            // waived and the turn just ends.
            if (Game.inst.StateData.KickedPlayers.Contains(ownerId))
                return EndPlayerTurn(player, _diceManager, _cardManager, _boardManager);

            ETransferData transferData = new ETransferData();

            int stampId = -1;
            // feeType arrives as an int and is cast; Nothing and any unlisted value move nothing,
            // but the paid event is still sent with FEE 0.
            switch ((VisitorFeeType)feeType)
            {
                case VisitorFeeType.Money:
                    amount = data.GetData<int>("FEE");
                    player.money -= amount;
                    owner.money += amount;

                    transferData.AddTransaction(new ETransferData.Entry() { sender = player.id, receiver = owner.id, value = amount });
                    break;
                case VisitorFeeType.Passport:
                    stampId = player.PopTopStamp();
                    owner.AddStamp(stampId, true);

                    transferData.AddTransaction(new ETransferData.Entry() { sender = player.id, receiver = owner.id, transferType = ETransferData.TransferType.PassportStamp, value = stampId });

                    // Determine if the purchase results in a full set for the owner
                    int propertyIndex = _boardManager.GetPropertyIndexByPassportId(stampId);
                    BoardSpace boardSpace = _boardManager.GetSpaceAtIndex(propertyIndex);

                    // Leaving here keeps the stamp transfer already made, with fullSet still
                    // false.
                    if (boardSpace == null)
                        break;

                    if (AwardFirstClassStampOnFullSet(boardSpace, _boardManager, owner, transferData))
                    {
                        fullSet = true;
                    }
                    break;
                default:
                    break;
            }

            // End the move and deliver the result.
            GameHostResponse response = new GameHostResponse
            {
                eventTypeId = (int)GameEvents.Game.VISITOR_FEE_PAID,
                playerId = player.id,
                data = new Dictionary<string, object>
                {
                    { "FEE_TYPE", feeType },
                    { "FEE", amount },
                    { "PASSPORT_ID", stampId },
                    { "VISITOR", player.Serialize() },
                    { "OWNER", owner.Serialize() },
                    { "ETransferData", transferData.Serialize() },
                    { "FullSetPlayers", fullSet ? new string[] {owner.id.ToString() } : new string[0] }
                }
            };

            return response;
        }

        #endregion
        #region Get out of Jail

        /// <summary>
        /// Frees the player without a reroll and without moving them; PAID_AND_SHOULD_REROLL is
        /// sent as false.
        /// </summary>
        public GameHostResponse PayToGetOutOfJailAndMove(Player player, GameData data)
        {
            player.inJail = false;

            ETransferData transferData = new ETransferData();

            // USED_CARD must be present and true to waive the fee; a missing key is treated as
            // paying. On the waived path the jail counters are not reset.
            if (data.ContainsData("USED_CARD") && data.GetData<bool>("USED_CARD"))
            {
                // do nothing as card was used instead of a jail fee
            }
            else
            {
                // The player pays JAIL_COST if they can afford it. Otherwise they lose their top
                // stamp, and a player with neither leaves jail for free.
                if (player.money >= GameDefines.Costs.JAIL_COST)
                {
                    player.money -= GameDefines.Costs.JAIL_COST;
                    transferData.AddTransaction(new ETransferData.Entry() { sender = player.id, value = GameDefines.Costs.JAIL_COST });
                }
                else if (player.passports.Count > 0)
                {
                    int passport = player.PopTopStamp();
                    transferData.AddTransaction(new ETransferData.Entry() { sender = player.id, transferType = ETransferData.TransferType.PassportStamp, value = passport });
                }

                player.inJail = false;
                player.failedJailBreakAttempts = 0;
                player.consecutiveDoublesRolled = 0;
            }

            // send the result.
            GameHostResponse response = new GameHostResponse
            {
                eventTypeId = (int)GameEvents.Game.GET_OUT_OF_JAIL,
                playerId = player.id,
                data = new Dictionary<string, object>
                {
                    { "PAID_AND_SHOULD_REROLL", false },
                    { "ETransferData", transferData.Serialize() }
                }
            };

            return response;
        }

        /// <summary>
        /// Like PayToGetOutOfJailAndMove, but it sets PAID_AND_SHOULD_REROLL true; EndPlayerTurn
        /// reads that same key to keep the turn with this player. On the paid path it also offers
        /// StartOfTurn cards again and moves the player to the just-visiting space. When a card was
        /// used, neither of these happens.
        /// </summary>
        public GameHostResponse PayToGetOutOfJail(Player player, GameData data)
        {
            player.inJail = false;

            ETransferData transferData = new ETransferData();

            if (data.ContainsData("USED_CARD") && data.GetData<bool>("USED_CARD"))
            {
                // do nothing as card was used instead of a jail fee
            }
            else
            {
                if (player.money >= GameDefines.Costs.JAIL_COST)
                {
                    player.money -= GameDefines.Costs.JAIL_COST;
                    transferData.AddTransaction(new ETransferData.Entry() { sender = player.id, value = GameDefines.Costs.JAIL_COST });
                }
                else if (player.passports.Count > 0)
                {
                    int passport = player.PopTopStamp();
                    transferData.AddTransaction(new ETransferData.Entry() { sender = player.id, transferType = ETransferData.TransferType.PassportStamp, value = passport });
                }

                Game.inst.playerManager.SetPlayersPlayableCards(player.id, player.id, _cardManager.GetPlayableCards(CardCondition.StartOfTurn), _boardManager);

                player.inJail = false;
                player.failedJailBreakAttempts = 0;
                player.consecutiveDoublesRolled = 0;
                player.PositionId = _boardManager.GetSpaceIdForSpaceType(SpaceType.JUST_VISITING);
            }

            // send the result.
            GameHostResponse response = new GameHostResponse
            {
                eventTypeId = (int)GameEvents.Game.GET_OUT_OF_JAIL,
                playerId = player.id,
                data = new Dictionary<string, object>
                {
                    { "PAID_AND_SHOULD_REROLL", true },
                    { "ETransferData", transferData.Serialize() }
                }
            };

            return response;
        }

        #endregion
        /// <summary>
        /// Decides who plays next and starts their turn. A win by any player ends the game at once,
        /// and players are checked in list order. If the turn holder was kicked, the turn passes to
        /// the next player who was not. Otherwise the same player continues while a StartOfTurn
        /// card chain is active, after a double, or when PAID_AND_SHOULD_REROLL is set. Returns
        /// null if no next player is found.
        /// </summary>
        public static GameHostResponse EndPlayerTurn(Player player, DiceManager diceManager, CardManager cardManager, BoardManager boardManager, GameData data = null)
        {
            // First check if anyone has won this round
            foreach (Player _player in Game.inst.playerManager.Players)
            {
                if (PassportController.CheckIfPlayerWon(_player))
                {
                    return EndGame(_player);
                }
            }
            Player nextPlayer = null;

            Guid status = Game.inst.StateData.CurrentPlayersTurn;
            // The player whose turn StateData records is the one whose turn ends, whoever made the
            // call.
            if (player.id != status)
            {
                player = Game.inst.playerManager[status];
            }

            if (Game.inst.StateData.KickedPlayers.Contains(player.id))
            {
                // Dice are reset before the turn is handed on, as on the normal advance below.
                diceManager.Reset();

                do
                {
                    // (nextPlayer ?? player) starts the walk at the kicked player and then
                    // continues from each candidate that is rejected; a null from PeekAtNextPlayer
                    // ends it with a null response.
                    nextPlayer = Game.inst.playerManager.PeekAtNextPlayer((nextPlayer ?? player).id);
                    if (nextPlayer == null)
                        return null;
                }
                while (Game.inst.StateData.KickedPlayers.Contains(nextPlayer.id));

                nextPlayer.inStartTurnDalvatiaCardInstance = false;

                Game.inst.playerManager.SetPlayersPlayableCards(nextPlayer.id, nextPlayer.id, cardManager.GetPlayableCards(nextPlayer.inJail ? CardCondition.InJail : CardCondition.StartOfTurn), boardManager);

                Game.inst.StateData.CurrentPlayersTurn = nextPlayer.id;

                // Ok we are ready to start the next player's turn.
                return new GameHostResponse
                {
                    eventTypeId = (int)GameEvents.Game.PLAYER_TURN_START,
                    playerId = nextPlayer.id,
                    data = new Dictionary<string, object>
                    {
                        { "PLAYERS", Game.inst.playerManager.Serialize() }
                    }
                };
            }

            // A StartOfTurn card chain keeps the same player, and it is checked before the dice.
            // The flag is cleared below once the next player is chosen, and card handling in this
            // class sets it again when a chain continues.
            if (player.inStartTurnDalvatiaCardInstance)     // needed to switch here to false, so back in the game manager for the card set it true
            {
                nextPlayer = player;
            }
            else
            {
                bool forceReroll = false;
                if (data != null && data.ContainsData("PAID_AND_SHOULD_REROLL"))
                {
                    forceReroll = data.GetData<bool>("PAID_AND_SHOULD_REROLL");
                }

                // A counter above 0 means the last roll was a double, because RollDice resets it
                // on any other roll and a move into jail clears it. Example: a counter of 1 keeps
                // the turn, while 0 passes it to the next player.
                if (player.consecutiveDoublesRolled > 0 || forceReroll)
                {
                    nextPlayer = player;
                }
                else
                {
                    player.consecutiveDoublesRolled = 0;
                    diceManager.Reset();

                    nextPlayer = Game.inst.playerManager.PeekAtNextPlayer(player.id);
                    if (nextPlayer == null)
                        return null;
                }
            }

            // Cleared even for a player kept for a card chain, so a further chain has to be
            // flagged again to hold the turn.
            nextPlayer.inStartTurnDalvatiaCardInstance = false;

            // Jailed players are offered InJail cards, and all others StartOfTurn cards.
            Game.inst.playerManager.SetPlayersPlayableCards(nextPlayer.id, nextPlayer.id, cardManager.GetPlayableCards(nextPlayer.inJail ? CardCondition.InJail : CardCondition.StartOfTurn), boardManager);

            Game.inst.StateData.CurrentPlayersTurn = nextPlayer.id;

            // Ok we are ready to start the next player's turn.
            return new GameHostResponse
            {
                eventTypeId = (int)GameEvents.Game.PLAYER_TURN_START,
                playerId = nextPlayer.id,
                data = new Dictionary<string, object>
            {
                { "PLAYERS", Game.inst.playerManager.Serialize() }
            }
            };
        }

        #region Auction

        /// <summary>
        /// Opens an auction for the stamp of the space the player declined. Bidding starts with the
        /// first non-jailed player after them in turn order, and falls back to the player when
        /// every other player is jailed. Every non-jailed player, including the one who declined,
        /// is entered in the auction.
        /// </summary>
        private GameHostResponse StartAuction(Player player, GameData data)
        {
            int passportId = _boardManager.GetPassportIdByPropertyIndex(player.PositionId);

            // it's the next player's turn to start bidding to show how it's done
            Guid nextPlayerId = player.id; // fallback
            // The search starts at index 1, skipping the first entry of the order that starts from
            // this player.
            List<Player> players = Game.inst.playerManager.GetPlayerOrderStartingFrom(player.id);
            for (int i = 1; i < players.Count; ++i )
            {
                if (!players[i].inJail)
                {
                    nextPlayerId = players[i].id;
                    break;
                }
            }

            AuctionData aucData = new AuctionData
            {
                passportId = passportId,
                highestBidder = Guid.Empty,
                currentPlayerBidding = nextPlayerId,
                previousPlayerBidding = Guid.Empty,
            };

            List<Player> remainingPlayers = Game.inst.playerManager.Players; // Because eventually some will be kicked
            for (int i = 0; i < remainingPlayers.Count; ++i)
            {
                Player remainingPlayer = remainingPlayers[i];

                // shouldn't even be getting jailed players here but just to be safe
                if (!remainingPlayer.inJail)
                    aucData.playersStillInAuction.Add(remainingPlayer.id);
            }

            GameHostResponse response = new GameHostResponse
            {
                eventTypeId = (int)GameEvents.Game.AUCTION_START,
                playerId = player.id,
                data = new Dictionary<string, object>()
                {
                    { "AUCTION_STATE", (int)GameEvents.Game.AUCTION_START },
                    { "AUCTION_DATA", aucData.Serialize() }
                }
            };

            return response;

        }

        /// <summary>
        /// Applies one bid or pass to the auction state the client sends back in AUCTION_DATA; this
        /// class keeps no auction state between calls. A pass, or any action by a kicked player,
        /// removes that player from the auction. The auction completes when one player remains and
        /// a bid exists, or when nobody remains; otherwise bidding moves on.
        /// </summary>
        private GameHostResponse AuctionUpdate(Player player, GameData data)
        {
            GameEventData.Auction.eAuctionChoice userChoice = data.GetData<GameEventData.Auction.eAuctionChoice>("PLAYER_CHOICE");
            AuctionData auctionData = new AuctionData(data.GetData<IDictionary<string, object>>("AUCTION_DATA"));
            
            if (userChoice == GameEventData.Auction.eAuctionChoice.PASS || Game.inst.StateData.KickedPlayers.Contains( player.id ) )
            {
                if (auctionData.playersStillInAuction.Contains(player.id))
                    auctionData.playersStillInAuction.Remove(player.id);
            }
            else
            {
                int playerBid = data.GetData<int>("PLAYER_BID");
                // Only a higher bid replaces the leader. Example: with a highest bid of 100, a new
                // bid of 100 is ignored and 120 takes the lead.
                if (playerBid > auctionData.highestBid)
                {
                    auctionData.highestBidder = player.id;
                    auctionData.highestBid = playerBid;
                }
            }

            // response
            if (auctionData.playersStillInAuction.Count > 0)
            {
                // One player left with a recorded bidder ends the auction, even when that last
                // player is not the leader. With one player left and no bid yet, bidding goes on.
                if (auctionData.playersStillInAuction.Count == 1 && auctionData.highestBidder != Guid.Empty)
                {
                    // Assign stamp based on playerId and bid
                    Player highestBidder = null;
                    ETransferData transferData = new ETransferData();

                    bool fullSet = false;

                    if (auctionData.highestBidder != Guid.Empty)
                    {
                        highestBidder = Game.inst.playerManager[auctionData.highestBidder];

                        if (highestBidder == null)
                        {
                            // the player that is supposed to be the highest bidder is not actually in the game
                            auctionData.highestBidder = Guid.Empty;
                            auctionData.highestBid = 0;
                        }
                        else
                        {
                            int passportId = auctionData.passportId;
                            int finalBid = auctionData.highestBid;

                            // A city stamp the bidder already holds is not granted again, but the
                            // bid is still charged below; first-class stamps can be held more than
                            // once.
                            if (passportId == PropertyPassport.FIRST_CLASS_ID || !highestBidder.passports.Contains(passportId))
                            {
                                highestBidder.AddStamp(passportId, true);

                                transferData.AddTransaction(new ETransferData.Entry() { receiver = highestBidder.id, transferType = ETransferData.TransferType.PassportStamp, value = passportId });

                                int propertyIndex = _boardManager.GetPropertyIndexByPassportId(passportId);
                                BoardSpace boardSpace = _boardManager.GetSpaceAtIndex(propertyIndex);

                                if (boardSpace != null && AwardFirstClassStampOnFullSet(boardSpace, _boardManager, highestBidder, transferData))
                                {
                                    fullSet = true;
                                }
                            }
                            //purchase transfers a sum from the first player
                            transferData.AddTransaction(new ETransferData.Entry() { sender = highestBidder.id, value = finalBid });

                            highestBidder.money -= finalBid;
                        }
                    }

                    // The completion event is addressed to the player whose turn it is, not to the
                    // winning bidder.
                    return new GameHostResponse()
                    {
                        eventTypeId = (int)GameEvents.Game.AUCTION_COMPLETE,
                        playerId = Game.inst.StateData.CurrentPlayersTurn,
                        data = new Dictionary<string, object>()
                        {
                            { "AUCTION_STATE", (int)GameEvents.Game.AUCTION_COMPLETE },
                            { "AUCTION_DATA", auctionData.Serialize() },
                            { "WINNING_PLAYER", highestBidder == null ? null : highestBidder.Serialize() },
                            { "ETransferData", transferData.Serialize() },
                            { "FullSetPlayers", fullSet ? new string[] {highestBidder.id.ToString() } : new string[0] }
                        }
                    };
                }

                // otherwise try giving it to the next player
                Player nextPlayer = Game.inst.playerManager.PeekAtNextPlayer(player.id);
                // Walks the turn order from the acting player until it finds someone still in the
                // auction. If nobody else is left, the walk stops back at the actor and the
                // current bidder stays unchanged.
                while ( nextPlayer.id != player.id )
                {
                    if (auctionData.playersStillInAuction.Contains(nextPlayer.id))
                    {
                        auctionData.previousPlayerBidding = auctionData.currentPlayerBidding;
                        auctionData.currentPlayerBidding = nextPlayer.id;
                        break;
                    }
                    nextPlayer = Game.inst.playerManager.PeekAtNextPlayer(nextPlayer.id);
                }

                return new GameHostResponse()
                {
                    eventTypeId = (int)GameEvents.Game.AUCTION_UPDATE,
                    playerId = auctionData.currentPlayerBidding,
                    data = new Dictionary<string, object>()
                    {
                        { "PLAYER_CHOICE", userChoice },
                        { "AUCTION_STATE", (int)GameEvents.Game.AUCTION_UPDATE },
                        { "AUCTION_DATA", auctionData.Serialize() }
                    }
                };
            }

            // Reached only when everyone has passed: nobody gets the stamp and an empty transfer
            // log is sent.
            return new GameHostResponse()
            {
                eventTypeId = (int)GameEvents.Game.AUCTION_COMPLETE,
                playerId = Game.inst.StateData.CurrentPlayersTurn,
                data = new Dictionary<string, object>()
                {
                    { "AUCTION_STATE", (int)GameEvents.Game.AUCTION_COMPLETE },
                    { "AUCTION_DATA", auctionData.Serialize() },
                    { "ETransferData", new ETransferData().Serialize()}
                }
            };
        }

        #endregion

        #region Airport

        /// <summary>
        /// Declining the flight ends the turn. Accepting it charges AIRPORT_COST and jumps to the
        /// space index in LOCATION, with no reward for passing the start space. The charge is then
        /// attached to the move response.
        /// </summary>
        private GameHostResponse AirportChoice(Player player, GameData data)
        {
            bool payToTravel = data.GetData<bool>("TAKE_PLANE");

            if (!payToTravel)
            {
                return EndPlayerTurn(player, _diceManager, _cardManager, _boardManager);
            }

            player.money -= GameDefines.Costs.AIRPORT_COST;

            // Add purchase transaction to transfer data
            ETransferData transferData = new ETransferData();

            transferData.AddTransaction(new ETransferData.Entry() { sender = player.id, value = GameDefines.Costs.AIRPORT_COST });

            int location = data.GetData<int>("LOCATION");

            BoardSpace boardSpace = _boardManager.GetSpaceAtIndex(location);

            GameHostResponse response = ResolveJumpToLocation(_boardManager, _cardManager, player, boardSpace, MoveType.Airport, false);

            // ResolveJumpToLocation adds its own ETransferData key only when passing the start
            // space is allowed, which is false here, so this Add does not collide.
            response.data.Add("ETransferData", transferData.Serialize());

            return response;
        }
        #endregion

        #endregion

        #region Resolve Functions
        /// <summary>
        /// Moves the player straight to a given space instead of counting steps, then applies that
        /// space's effect. PASSED_GO is set false; allowedToPassGo alone decides whether the start
        /// space's PurchasePrice is paid. Unlike ResolveMoveToLocation, a jump into jail does not
        /// clear the doubles counter.
        /// </summary>
        public static GameHostResponse ResolveJumpToLocation(BoardManager boardManager, CardManager cardManager, Player player, BoardSpace boardSpace, MoveType moveType, bool allowedToPassGo)
        {
            Dictionary<string, object> responseData = new Dictionary<string, object>
            {
                { "MOVE_TYPE", (int)moveType },
                { "PASSED_GO", false },
            };
            ETransferData transferData = new ETransferData();

            if (allowedToPassGo)
            {
                BoardSpace startingLocation = boardManager.GetSpaceAtIndex(0);
                player.money += startingLocation.PurchasePrice;

                transferData.AddTransaction(new ETransferData.Entry() { receiver = player.id, value = startingLocation.PurchasePrice });

                responseData.Add("ETransferData", transferData.Serialize());
            }

            var card = DetermineSpaceActions(player, boardSpace, boardManager, cardManager, responseData);

            // PreviousPositionId is set only on the jail path, and it records the space the player
            // left, not the go-to-jail space.
            if (card == BoardSpaceAction.GoToJail)
            {
                int position = player.PositionId;
                player.PositionId = boardManager.GetSpaceIdForSpaceType(SpaceType.JAIL);
                player.PreviousPositionId = position;
            }
            else
                player.PositionId = boardSpace.Id;

            return new GameHostResponse
            {
                eventTypeId = (int)GameEvents.Game.MOVE_TO_LOCATION,
                playerId = player.id,
                data = responseData
            };
        }

        /// <summary>
        /// Returns true when a city space's group is fully owned by the player, and in that case
        /// also moves one first-class stamp from the board to the player if the board still has
        /// one. The result is still true when no first-class stamp is left, so callers report a
        /// full set without any stamp given. Non-city spaces always return false.
        /// </summary>
        public static bool AwardFirstClassStampOnFullSet(BoardSpace boardSpace, BoardManager boardManager, Player player, ETransferData transferData)
        {
            // Determine if the property is a full set
            if (boardSpace.Type == SpaceType.CITY && boardManager.DoesPlayerOwnPropertyGroup(boardSpace.Group, player))
            {
                if (boardManager.RemovePassport(PropertyPassport.FIRST_CLASS_ID))
                {
                    player.AddStamp(PropertyPassport.FIRST_CLASS_ID, true);
                    transferData.AddTransaction(new ETransferData.Entry() { receiver = player.id, transferType = ETransferData.TransferType.PassportStamp, value = PropertyPassport.FIRST_CLASS_ID });
                }

                return true;
            }

            return false;
        }

        #region Card space resolvers

        /// <summary>
        /// Moves the player moveLength spaces and applies the landing space's effect. Landing on
        /// go-to-jail puts the player in jail and clears their doubles counter, so EndPlayerTurn
        /// will not grant a reroll for that double. fromDalvatiaCard is only passed on to the
        /// client in the response.
        /// </summary>
        public static GameHostResponse ResolveMoveToLocation(BoardManager boardManager, CardManager cardManager, Player player, int moveLength, bool fromDalvatiaCard)
        {
            int destination = boardManager.GetDestinationIndex(player.PositionId, moveLength);
            // WillPassGo is computed from the position before the move, so it must run before
            // PositionId is updated below.
            bool passGo = boardManager.WillPassGo(player.PositionId, moveLength);
            BoardSpace boardSpace = boardManager.GetSpaceAtIndex(destination);

            Dictionary<string, object> responseData = new Dictionary<string, object>
            {
                { "MOVE_LENGTH", moveLength },
                { "PASSED_GO", passGo },
                { "MOVE_TYPE", (int)MoveType.Regular },
                { "FROM_DALVATIA_CARD", fromDalvatiaCard }
            };
            ETransferData transferData = new ETransferData();

            if (passGo)
            {
                // Space 0 is treated as the start space, and its PurchasePrice is the amount paid
                // for passing it.
                BoardSpace startingLocation = boardManager.GetSpaceAtIndex(0);
                player.money += startingLocation.PurchasePrice;

                transferData.AddTransaction(new ETransferData.Entry() { receiver = player.id, value = startingLocation.PurchasePrice });

                responseData.Add("ETransferData", transferData.Serialize());
            }

            var action = DetermineSpaceActions(player, boardSpace, boardManager, cardManager, responseData);

            if (action == BoardSpaceAction.GoToJail)
            {
                int position = player.PositionId;
                player.PositionId = boardManager.GetSpaceIdForSpaceType(SpaceType.JAIL);
                player.PreviousPositionId = position;
                player.consecutiveDoublesRolled = 0;
            }
            else
                player.PositionId = destination;

            return new GameHostResponse
            {
                eventTypeId = (int)GameEvents.Game.MOVE_TO_LOCATION,
                playerId = player.id,
                data = responseData
            };
        }

        #endregion

        // DetermineSpaceActions is where all the resulting spaces place the player ending on it would trigger.
        public static BoardSpaceAction DetermineSpaceActions(Player player, BoardSpace location, BoardManager boardManager, CardManager cardManager,
            Dictionary<string, object> responseData)
        {
            // Writes ACTION and any keys specific to the space into responseData and returns the
            // action. Only the go-to-jail case changes the jail flag here, and the callers move
            // the player. Landing on an unowned city offers a purchase, someone else's city
            // charges rent, and chance or Dalvatia spaces put the drawn card in the player's hand
            // at once.
            var action = BoardSpaceAction.Nothing;
            switch (location.Type)
            {
                case SpaceType.CITY:
                    int passportId = boardManager.GetPassportIdByPropertyIndex(location.Id);
                    Guid passportOwnerId = Game.inst.playerManager.GetOwnerIdForPassport(passportId);

                    // On the player's own city this empty list is the one passed to
                    // SetPlayersPlayableCards below.
                    List<int> playableCards = new List<int>();

                    if (passportOwnerId.Equals(Guid.Empty))
                    {
                        action = BoardSpaceAction.Purchase;
                        playableCards = cardManager.GetPlayableCards(CardCondition.BuyStamp);
                        // Example: a purchase-for-less card with a Value of 100 is removed when
                        // the player has 80 money, and kept at 100 or more.
                        playableCards.RemoveAll((cardId) =>
                        {
                            switch ((Card.eActionType)cardId)
                            {
                                case Card.eActionType.M_PurchasePropertyForLess:
                                    {
                                        Card purchaseCard = cardManager.GetCardByID(cardId);
                                        return player.money < purchaseCard.Value;
                                    }
                                default:
                                    return false;
                            }
                        });
                    }
                    else if (!passportOwnerId.Equals(player.id))
                    {
                        action = BoardSpaceAction.PayRent;
                        VisitorFeeType visitorFeeType = VisitorFeeType.Money;
                        int baseRent = location.BaseRentValue;
                        Player owner;

                        // if this player can't be found because they left the game, only the base rent applies
                        if ((owner = Game.inst.playerManager[passportOwnerId]) != null)
                        {
                            // check if owner has the full set and determine the correct amount
                            if (boardManager.DoesPlayerOwnPropertyGroup(location.Group, owner ))
                            {
                                PropertySetInfo info = boardManager.GetPropertySetInfo(location.Group);

                                if (info != null)
                                    baseRent = info.FullOwnedRent;
                            }
                        }

                        // player doesn't have enough to pay rent, give them the other options
                        if (player.money < baseRent)
                        {
                            // Example: with a rent of 300, money of 250 and some stamps, the fee
                            // type is Passport with the top stamp in PASSPORT_ID; with no stamps
                            // it is Nothing. FEE still carries the full rent in both cases.
                            if (player.passports.Count == 0)
                            {
                                visitorFeeType = VisitorFeeType.Nothing;
                            }
                            else
                            {
                                responseData.Add("PASSPORT_ID", player.PeekTopStamp());
                                visitorFeeType = VisitorFeeType.Passport;
                            }
                        }

                        #region VisitorFeeCards

                        // PayRent cards are offered whichever fee type was chosen.
                        playableCards = cardManager.GetPlayableCards(CardCondition.PayRent);

                        #endregion


                        responseData.Add("FEE_TYPE", (int)visitorFeeType);
                        responseData.Add("FEE", baseRent);
                        responseData.Add("OWNER", passportOwnerId.ToString());
                    }

                    Game.inst.playerManager.SetPlayersPlayableCards(player.id, player.id, playableCards, boardManager);

                    break;
                case SpaceType.FIRST_CLASS:
                    // Can always purchase
                    action = BoardSpaceAction.Purchase;
                    break;
                // Travel is offered only when the player's money covers the airport space's
                // PurchasePrice; otherwise the action stays Nothing.
                case SpaceType.AIRPORT:
                    if (player.money >= location.PurchasePrice)
                        action = BoardSpaceAction.TravelOnAirport;

                    break;
                case SpaceType.CHANCE:
                    action = BoardSpaceAction.PickUpChance;

                    // When Draw returns null, CARD_ID is sent as Unknown and the hand is
                    // unchanged.
                    Card card = cardManager.Draw(Card.eCardType.Chance);
                    Card.eActionType actionType = Card.eActionType.Unknown;
                    if (card != null)
                    {
                        player.cards.Add((int)card.ActionType);
                        actionType = card.ActionType;
                    }

                    responseData.Add("CARD_ID", actionType);

                    // Cards that must target players come with the ids
                    // DetermineCardPlayablePlayers allows for them.
                    if (card != null && (card.AdditionalRequiredData == Card.eAdditionalRequiredData.Pick_Player || card.AdditionalRequiredData == Card.eAdditionalRequiredData.Pick_Players))
                    {
                        List<string> playablePlayers = DetermineCardPlayablePlayers(player, card);

                        responseData.Add("PLAYABLE_PLAYERS", playablePlayers.ToArray());
                    }
                    

                    break;
                case SpaceType.DALVATIA:
                    action = BoardSpaceAction.PickUpDalvatia;

                    Card dalvatiaCard = cardManager.Draw(Card.eCardType.Dalvatia);
                    Card.eActionType dalvatiaActionType = Card.eActionType.Unknown;
                    if (dalvatiaCard != null)
                    {
                        player.cards.Add((int)dalvatiaCard.ActionType);
                        dalvatiaActionType = dalvatiaCard.ActionType;
                    }

                    responseData.Add("CARD_ID", dalvatiaActionType);
                    break;
                // Only the jail flag is set here; the callers move the player to the jail space
                // and record where they came from.
                case SpaceType.GOTO_JAIL:
                    action = BoardSpaceAction.GoToJail;
                    player.inJail = true;
                    break;
            }

            // ACTION is added last, and Dictionary.Add throws on a duplicate key, so callers must
            // not put ACTION into responseData beforehand.
            responseData.Add("ACTION", (int)action);

            return action;
        }

        /// <summary>
        /// Lists the ids of players a card may target. ExcludeCardPlayer switches to the
        /// GetAllPlayerIds overload that takes the card player's id. Cards that exchange passports
        /// need targets with at least one stamp, and all others need targets with money of at least
        /// card.Value. Example: with a Value of 200, a player with 200 is kept and one with 150 is
        /// dropped.
        /// </summary>
        public static List<string> DetermineCardPlayablePlayers(Player player, Card card)
        {
            PlayerManager playerManager = Game.inst.playerManager;
            List<string> playablePlayers = new List<string>();

            List<Guid> remainingPlayerIds = card.ExcludeCardPlayer ? playerManager.GetAllPlayerIds(player.id) : Game.inst.playerManager.GetAllPlayerIds();
            if (card.ExchangesPassports)
            {
                foreach (Guid playerId in remainingPlayerIds)
                {
                    Player p = playerManager[playerId];

                    if (p.passports.Count > 0)
                    {
                        playablePlayers.Add(p.id.ToString());
                    }
                }
            }
            else
            {
                foreach (Guid playerId in remainingPlayerIds)
                {
                    Player p = playerManager[playerId];

                    if (p.money >= card.Value)
                    {
                        playablePlayers.Add(p.id.ToString());
                    }
                }
            }

            return playablePlayers;
        }
        #endregion
    }
}
