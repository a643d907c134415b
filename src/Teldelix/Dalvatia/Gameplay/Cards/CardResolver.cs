/*
 * Applies the effect of a played card to the game state and builds the response for it.
 * CardResolver holds four manager references, set once by its constructor. ResolveCard first takes
 * the card out of the player's hand and discards it, then switches on the card's action type.
 * Movement and jail cards hand off to helpers on DalvatiaGameManager. Money and passport-stamp
 * cards change Player objects directly, record the changes as ETransferData entries, and return an
 * E_TRANSFER response whose data dictionary may carry ETransferData, FullSetPlayers and PLAYERS.
 * Depending on the case, a failed lookup either ends the turn through
 * DalvatiaGameManager.EndPlayerTurn or returns the partly filled response.
 */
namespace Teldelix.Dalvatia.Gameplay.Cards
{
    using Teldelix.Combustion.Logging;
    using Teldelix.Dalvatia.Defines;
    using Teldelix.Dalvatia.Managers;
    using Teldelix.Dalvatia.Models;
    using System;
    using System.Collections.Generic;

    /// <summary>
    /// Apart from the four readonly manager references, it keeps no state of its own between calls,
    /// so one instance can resolve many cards in a row; all game changes go through the managers
    /// and the Player objects passed in.
    /// </summary>
    internal struct CardResolver
    {
        /// <summary>
        /// The card manager instance.
        /// </summary>
        readonly CardManager _cardManager;

        /// <summary>
        /// The board manager instance.
        /// </summary>
        readonly BoardManager _boardManager;

        /// <summary>
        /// The player manager instance.
        /// </summary>
        readonly PlayerManager _playerManager;

        /// <summary>
        /// The dice manager instance.
        /// </summary>
        readonly DiceManager _diceManager;

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="cardManager">The card manager instance.</param>
        /// <param name="boardManager">The board manager instance.</param>
        /// <param name="playerManager">The player manager instance.</param>
        /// <param name="diceManager">The dice manager instance.</param>
        public CardResolver(CardManager cardManager, BoardManager boardManager, PlayerManager playerManager, DiceManager diceManager)
        {
            // Each reference is stored as given, with no null check. _cardManager serves discards
            // and playable-card lookups, _boardManager answers space and passport lookups,
            // _playerManager resolves players by Guid and serializes them, and _diceManager rolls.
            // All four are also passed through to the static DalvatiaGameManager helpers. A
            // default(CardResolver) leaves all four null, so instances need to come from this
            // constructor.
            _cardManager = cardManager;
            _boardManager = boardManager;
            _playerManager = playerManager;
            _diceManager = diceManager;
        }

        /// <summary>
        /// Resolve the card logic.
        /// </summary>
        /// <param name="player">The player using the card.</param>
        /// <param name="card">The card being used.</param>
        /// <param name="gameData">The data from the play card request event</param>
        /// <param name="dalvatiaGameManager">The DalvatiaGameManager instance.</param>
        /// <returns>A GameHostResponse instance that may contain the result of the card action.</returns>
        public GameHostResponse ResolveCard(Player player, Card card, GameData gameData, DalvatiaGameManager dalvatiaGameManager)
        {
            // remove the card from the users stack, and discard it.
            player.cards.Remove((int)card.ActionType);
            // Together with the Remove above, this runs before the switch. The card therefore
            // leaves the hand and reaches the discard on every path, including those that fail a
            // lookup, end the turn early or reach the unhandled-type fallback at the bottom. The
            // hand entry removed is the one equal to the action type's integer value, not a card
            // instance.
            _cardManager.Discard(card);

            // Each case returns its own response, so only action types without a case fall out of
            // the switch. C_ and M_ variants of the same effect sometimes share one case body, as
            // with MoveUpToXSpaces and GetOutOfJailFree.
            switch (card.ActionType)
            {
                // Advance-to-GO moves by jumping, not by counting spaces: the GO space's board
                // index is looked up first, then turned into its BoardSpace for the jump.
                case Card.eActionType.C_AdvanceToGo:
                    {
                        int airportIndex = _boardManager.GetSpaceIdForSpaceType(SpaceType.GO);
                        BoardSpace airportSpace = _boardManager.GetSpaceAtIndex(airportIndex);
                        // The jump uses MoveType.Airport with allowedToPassGo true, in contrast
                        // with M_GoToAnyLocation further down, which passes false.
                        GameHostResponse result = DalvatiaGameManager.ResolveJumpToLocation(_boardManager, _cardManager, player,
                            airportSpace, MoveType.Airport, allowedToPassGo: true);

                        return result;
                    }

                // Rolls a single die; the second Roll argument is false here, as in every Roll
                // call in this method. The roll is then used as the space count for
                // ResolveMoveToLocation, with fromDalvatiaCard false.
                case Card.eActionType.C_RerollOneDie:
                    {
                        int roll = _diceManager.Roll(1, false);
                        GameHostResponse result = DalvatiaGameManager.ResolveMoveToLocation(_boardManager, _cardManager, player,
                            roll, fromDalvatiaCard: false);

                        return result;
                    }

                // The C_ and M_ variants share this body and differ only in the fromDalvatiaCard
                // flag, which is true just for M_MoveUpToXSpaces.
                case Card.eActionType.C_MoveUpToXSpaces:
                case Card.eActionType.M_MoveUpToXSpaces:
                    {
                        // clamp the spaces between the min (1) and the card's value.
                        int spaces = UnityEngine.Mathf.Clamp(gameData.GetData<int>("MOVE_SPACE_COUNT"), 1, card.Value);
                        // MOVE_SPACE_COUNT from the request is the number of spaces asked for, and
                        // Clamp keeps it between 1 and card.Value. With card.Value 3, a request of
                        // 5 moves 3 spaces, a request of 0 or less moves 1, and a request of 2
                        // moves 2.
                        GameHostResponse result = DalvatiaGameManager.ResolveMoveToLocation(
                            _boardManager, _cardManager, player, spaces, fromDalvatiaCard: card.ActionType == Card.eActionType.M_MoveUpToXSpaces);

                        return result;
                    }

                // Both players come from the request, under FIRST_PID and SECOND_PID, and neither
                // has to be the card player. The response is built for the card player's id, while
                // only the two named players' stamps change.
                case Card.eActionType.C_SwapTwoPlayersPassports:
                    {
                        ETransferData transactionData = new ETransferData();
                        // The response is created up front so the non-failure paths can return it
                        // with whatever keys were added. The lookup failures below drop it and
                        // return EndPlayerTurn's response instead.
                        GameHostResponse result = new GameHostResponse()
                        {
                            eventTypeId = (int)GameEvents.Game.E_TRANSFER, // send back the ETransferData and the FullSetPlayers if applicable.
                            playerId = player.id,
                            data = new Dictionary<string, object>()
                        };

                        Guid firstPlayerId = gameData.GetAsGuid("FIRST_PID");
                        Guid secondPlayerId = gameData.GetAsGuid("SECOND_PID");

                        // An empty Guid under either key counts as a missing selection. No player
                        // has changed at this point, so ending the turn leaves all stamps as they
                        // were.
                        if (firstPlayerId.Equals(Guid.Empty) || secondPlayerId.Equals(Guid.Empty))
                        {
                            LogMessageForCard(LogLevel.Error, card.ActionType, "The first and/or second player IDs were not valid or included in the play card request event.");

                            // no players selected? if we are resolving events then we could have an issue...
                            return DalvatiaGameManager.EndPlayerTurn(player, _diceManager, _cardManager, _boardManager);
                        }
                        else
                        {
                            // Each player lookup is checked for null on its own, so the error
                            // names which of the two ids failed.
                            Player firstPlayer = _playerManager[firstPlayerId];
                            if (firstPlayer == null)
                            {
                                LogMessageForCard(LogLevel.Error, card.ActionType, "The player represented by first player ID could not be found in the player manager.");
                                return DalvatiaGameManager.EndPlayerTurn(player, _diceManager, _cardManager, _boardManager);
                            }

                            Player secondPlayer = _playerManager[secondPlayerId];
                            if (secondPlayer == null)
                            {
                                LogMessageForCard(LogLevel.Error, card.ActionType, "The player represented by second player ID could not be found in the player manager.");
                                return DalvatiaGameManager.EndPlayerTurn(player, _diceManager, _cardManager, _boardManager);
                            }

                            // The swap happens only when both players hold at least one stamp; -1
                            // from PeekTopStamp means an empty stack. If either stack is empty,
                            // nothing moves, and the response carries just an empty ETransferData
                            // with no FullSetPlayers or PLAYERS key.
                            if (firstPlayer.PeekTopStamp() != -1 && secondPlayer.PeekTopStamp() != -1)
                            {
                                // now save the first stamps from each player, and then add/remove appropriately.
                                int firstPlayerTopStamp = firstPlayer.PeekTopStamp();
                                // Each top stamp is read before it is popped, so both values
                                // survive the pops, and each then goes to the other player through
                                // AddStamp. Example: if first holds 7 on top and second holds 12,
                                // afterwards first has gained 12 and second has gained 7.
                                firstPlayer.PopTopStamp();
                                int secondPlayerTopStamp = secondPlayer.PeekTopStamp();
                                secondPlayer.PopTopStamp();

                                // give the 2nd the first's top stamp and vice-versa.
                                firstPlayer.AddStamp(secondPlayerTopStamp);
                                secondPlayer.AddStamp(firstPlayerTopStamp);

                                // log the transaction...
                                transactionData.AddTransaction(new ETransferData.Entry()
                                {
                                    sender = firstPlayer.id,
                                    receiver = secondPlayer.id,
                                    transferType = ETransferData.TransferType.PassportStamp,
                                    value = secondPlayerTopStamp
                                });

                                // Two PassportStamp entries are recorded, one for each direction
                                // of the exchange.
                                transactionData.AddTransaction(new ETransferData.Entry()
                                {
                                    sender = secondPlayer.id,
                                    receiver = firstPlayer.id,
                                    transferType = ETransferData.TransferType.PassportStamp,
                                    value = firstPlayerTopStamp
                                });

                                // check if a player has each passport when continuing.
                                int firstPlayerIndex = _boardManager.GetPropertyIndexByPassportId(firstPlayerTopStamp);
                                // Each stamp ID is mapped to its property's board index and then
                                // to a BoardSpace, so the full-set checks below can use the
                                // space's group. These lookups run after the swap, so if one fails
                                // and the turn ends, the two stamps stay exchanged.
                                int secondPlayerIndex = _boardManager.GetPropertyIndexByPassportId(secondPlayerTopStamp);
                                BoardSpace firstPlayerSpace = _boardManager.GetSpaceAtIndex(firstPlayerIndex);
                                BoardSpace secondPlayerSpace = _boardManager.GetSpaceAtIndex(secondPlayerIndex);

                                if(firstPlayerSpace == null)
                                {
                                    LogMessageForCard(LogLevel.Error, card.ActionType, $"Could not locate the BoardSpace for passport ID '{firstPlayerIndex}'.");
                                    return DalvatiaGameManager.EndPlayerTurn(player, _diceManager, _cardManager, _boardManager);
                                }

                                if (secondPlayerSpace == null)
                                {
                                    LogMessageForCard(LogLevel.Error, card.ActionType, $"Could not locate the BoardSpace for passport ID '{secondPlayerIndex}'.");
                                    return DalvatiaGameManager.EndPlayerTurn(player, _diceManager, _cardManager, _boardManager);
                                }

                                // The spaces are crossed because firstPlayer now owns
                                // secondPlayerTopStamp, so its full-set check uses
                                // secondPlayerSpace, and secondPlayer is checked against
                                // firstPlayerSpace. Both calls share transactionData, and each
                                // returns a bool that decides whether that player's id goes into
                                // FullSetPlayers.
                                bool awardedFirstClassStampToFirstPlayer = DalvatiaGameManager.AwardFirstClassStampOnFullSet(
                                    secondPlayerSpace, _boardManager, firstPlayer, transactionData);

                                bool awardedFirstClassStampToSecondPlayer = DalvatiaGameManager.AwardFirstClassStampOnFullSet(
                                    firstPlayerSpace, _boardManager, secondPlayer, transactionData);

                                // send the full set players before the PLAYERS key of the data collection.
                                List<string> fullSetPlayers = new List<string>();
                                // FullSetPlayers lists, as strings, the ids whose check returned
                                // true, the first player before the second. It can hold zero, one
                                // or two ids and is added even when empty.
                                if (awardedFirstClassStampToFirstPlayer)
                                {
                                    fullSetPlayers.Add(firstPlayer.id.ToString());
                                }
                                if (awardedFirstClassStampToSecondPlayer)
                                {
                                    fullSetPlayers.Add(secondPlayer.id.ToString());
                                }
                                result.data.Add("FullSetPlayers", fullSetPlayers.ToArray());
                                // PLAYERS carries the player manager's serialized data, because
                                // two players' stamp stacks changed.
                                result.data.Add("PLAYERS", _playerManager.Serialize());
                            }
                        }

                        // Reached both after a completed swap and when either stack was empty; in
                        // the second case ETransferData holds no entries.
                        result.data.Add("ETransferData", transactionData.Serialize());
                        return result;
                    }

                // The fee is card.Value taken as an absolute value, so a card stored with -50 or
                // 50 costs 50 either way.
                case Card.eActionType.C_PayHospitalFee:
                    {
                        int unsignedValue = UnityEngine.Mathf.Abs(card.Value);
                        ETransferData transactionData = new ETransferData();

                        // Cash is used only if the balance covers the whole fee; otherwise the top
                        // stamp is taken. If the player has neither, nothing changes and the
                        // ETransferData is empty. Example with fee 50: money 80 drops to 30, while
                        // money 30 plus a stamp loses the stamp.
                        if (player.money >= unsignedValue)
                        {
                            player.money -= UnityEngine.Mathf.Abs(card.Value);

                            // The entry has a sender and no receiver, because no player is
                            // credited with the fee.
                            transactionData.AddTransaction(new ETransferData.Entry()
                            {
                                sender = player.id,
                                value = UnityEngine.Mathf.Abs(card.Value),
                            });
                        }
                        else if (player.PeekTopStamp() != -1)
                        {
                            // PopTopStamp returns the removed stamp ID, which goes to no player.
                            // No full-set check follows, since the card player only loses a stamp
                            // here.
                            int passportId = player.PopTopStamp();

                            transactionData.AddTransaction(new ETransferData.Entry()
                            {
                                sender = player.id,
                                transferType = ETransferData.TransferType.PassportStamp,
                                value = passportId,
                            });
                        }

                        // This card sends only the transfer log, with no PLAYERS or FullSetPlayers
                        // key.
                        return new GameHostResponse()
                        {
                            eventTypeId = (int)GameEvents.Game.E_TRANSFER,
                            playerId = player.id,
                            data = new Dictionary<string, object>()
                            {
                                { "ETransferData", transactionData.Serialize() },
                            }
                        };
                    }

                case Card.eActionType.C_CollectFromTheBank:
                    {
                        // The absolute card value is credited with no paying player, so the entry
                        // has only a receiver. A card value of -100 still credits 100.
                        player.money += UnityEngine.Mathf.Abs(card.Value);
                        ETransferData transactionData = new ETransferData();

                        transactionData.AddTransaction(new ETransferData.Entry()
                        {
                            receiver = player.id,
                            value = UnityEngine.Mathf.Abs(card.Value),
                        });

                        return new GameHostResponse()
                        {
                            eventTypeId = (int)GameEvents.Game.E_TRANSFER,
                            playerId = player.id,
                            data = new Dictionary<string, object>()
                            {
                                { "ETransferData", transactionData.Serialize() }
                            }
                        };
                    }

                // The C_ and M_ variants share this body. The player leaves jail by being placed,
                // not by moving, so no space on the way is resolved here.
                case Card.eActionType.C_GetOutOfJailFree:
                case Card.eActionType.M_GetOutOfJailFree:
                    {
                        // The old position is saved before it is overwritten, and the player then
                        // lands on the JUST_VISITING space wherever the jail sits.
                        player.PreviousPositionId = player.PositionId;

                        // always just send them to just visiting
                        player.PositionId = _boardManager.GetSpaceIdForSpaceType(SpaceType.JUST_VISITING);
                        // Both jail fields are reset together, so a later jail stay starts with a
                        // clean attempt count.
                        player.inJail = false;
                        player.failedJailBreakAttempts = 0;

                        // check for any other playable cards after they get out of jail free.
                        player.playableCards = _cardManager.GetPlayableCards(CardCondition.StartOfTurn);

                        // set this flag for the first card...
                        if (!gameData.ContainsData("USED_CARD"))
                        {
                            // USED_CARD is written only when the request lacks it, so a value
                            // already in gameData is kept. The flag travels in the same gameData
                            // that PayToGetOutOfJail receives.
                            gameData.SetData<bool>("USED_CARD", true);
                        }

                        // Unlike the other cases, this calls an instance method on the passed-in
                        // DalvatiaGameManager and returns its response unchanged, so the outcome
                        // after leaving jail is decided there.
                        return dalvatiaGameManager.PayToGetOutOfJail(player, gameData);
                    }

                case Card.eActionType.C_GoToJail:
                    {
                        // Sets the jail flag and places the player directly on the JAIL space with
                        // no movement helper, so nothing between the old and new spaces is
                        // resolved. The doubles counter is cleared as well, and PreviousPositionId
                        // is left as it was.
                        player.inJail = true;
                        player.failedJailBreakAttempts = 0;
                        player.consecutiveDoublesRolled = 0;
                        player.PositionId = _boardManager.GetSpaceIdForSpaceType(SpaceType.JAIL);

                        // The GO_DIRECTLY_TO_JAIL response sets only the event type and player id;
                        // no data dictionary is filled.
                        return new GameHostResponse()
                        {
                            eventTypeId = (int)GameEvents.Game.GO_DIRECTLY_TO_JAIL,
                            playerId = player.id
                        };
                    }

                // Every other player pays the absolute card value to the card player: in cash if
                // they have at least that much, otherwise with their top stamp, otherwise not at
                // all. Example with value 20: a player with 50 pays 20, one with 10 and a stamp
                // gives the stamp, and one with 10 and no stamps is skipped with no entry.
                case Card.eActionType.C_GetMoneyFromAllPlayers:
                    {
                        var players = _playerManager.Players;
                        int unsignedValue = UnityEngine.Mathf.Abs(card.Value);
                        ETransferData transactionData = new ETransferData();
                        // Holds one BoardSpace per property group among the stamps taken, so each
                        // group gets a single full-set check after the loop even when several of
                        // its stamps arrive.
                        var boardSpacesCollectedFrom = new List<BoardSpace>();

                        foreach (var otherPlayer in players)
                        {
                            // The card player is matched by id and skipped, so it never pays
                            // itself.
                            if (otherPlayer.id.Equals(player.id)) continue;

                            if (otherPlayer.money >= unsignedValue)
                            {
                                player.money += unsignedValue;
                                otherPlayer.money -= unsignedValue;

                                transactionData.AddTransaction(new ETransferData.Entry()
                                {
                                    sender = otherPlayer.id,
                                    receiver = player.id,
                                    value = unsignedValue
                                });
                            }
                            else if (otherPlayer.PeekTopStamp() != -1)
                            {
                                // The stamp moves to the card player before the group bookkeeping,
                                // so the full-set checks after the loop see it in the card
                                // player's set.
                                int topStampId = otherPlayer.PeekTopStamp();

                                player.AddStamp(topStampId);
                                otherPlayer.PopTopStamp();

                                int propertyIndex = _boardManager.GetPropertyIndexByPassportId(topStampId);
                                BoardSpace collectedFromSpace = _boardManager.GetSpaceAtIndex(propertyIndex);

                                // A stamp with no matching space is still transferred and logged;
                                // only its group is left out of the full-set checks.
                                if (collectedFromSpace == null)
                                {
                                    LogMessageForCard(LogLevel.Error, card.ActionType,
                                        $"Could not locate the BoardSpace for the passport ID '{topStampId}'.");
                                }
                                else if (boardSpacesCollectedFrom.FindIndex(s => s.Group == collectedFromSpace.Group) == -1)
                                {
                                    // FindIndex compares groups, so when two stamps from one group
                                    // arrive, only the first one's space is added.
                                    boardSpacesCollectedFrom.Add(collectedFromSpace);
                                }

                                transactionData.AddTransaction(new ETransferData.Entry()
                                {
                                    sender = otherPlayer.id,
                                    receiver = player.id,
                                    transferType = ETransferData.TransferType.PassportStamp,
                                    value = topStampId
                                });
                            }
                        }

                        // Runs the full-set check once per collected group. The flag turns true if
                        // any check returns true and stays true after later false results.
                        bool cardPlayerReceivedFirstClassStamp = false;
                        for (int i = 0; i < boardSpacesCollectedFrom.Count; i++)
                        {
                            BoardSpace collectedFromSpace = boardSpacesCollectedFrom[i];
                            if(DalvatiaGameManager.AwardFirstClassStampOnFullSet(collectedFromSpace, _boardManager, player, transactionData))
                            {
                                cardPlayerReceivedFirstClassStamp = true;
                            }
                        }

                        // FullSetPlayers is always present for this card, holding either the card
                        // player's id or an empty array. PLAYERS is sent every time, even when
                        // nobody paid.
                        return new GameHostResponse()
                        {
                            eventTypeId = (int)GameEvents.Game.E_TRANSFER,
                            playerId = player.id,
                            data = new Dictionary<string, object>()
                            {
                                { "ETransferData", transactionData.Serialize() },
                                { "FullSetPlayers", cardPlayerReceivedFirstClassStamp ? new string[] { player.id.ToString() } : new string[] { } },
                                { "PLAYERS", _playerManager.Serialize() }
                            }
                        };
                    }

                // Pays the card player for each first-class stamp it already holds; no other
                // player is involved.
                case Card.eActionType.C_FirstClassBonus:
                    {
                        int totalMoney = 0;
                        // Counts every occurrence of FIRST_CLASS_ID in the player's passports and
                        // adds the absolute card value for each. Example: value 25 with two
                        // first-class entries gives 50. With none the total is 0, and that zero
                        // entry is still logged.
                        foreach (int id in player.passports)
                        {
                            if (id == PropertyPassport.FIRST_CLASS_ID)
                            {
                                totalMoney += UnityEngine.Mathf.Abs(card.Value);
                            }
                        }
                        player.money += totalMoney;

                        ETransferData transactionData = new ETransferData();
                        transactionData.AddTransaction(new ETransferData.Entry()
                        {
                            receiver = player.id,
                            value = totalMoney
                        });

                        return new GameHostResponse()
                        {
                            eventTypeId = (int)GameEvents.Game.E_TRANSFER,
                            playerId = player.id,
                            data = new Dictionary<string, object>()
                            {
                                { "ETransferData", transactionData.Serialize() },
                            }
                        };
                    }

                // The opponent's id is read from the FIRST_PID key. The card player is always the
                // other roller, and firstPlayerRoll below belongs to the card player.
                case Card.eActionType.C_HighestRollerGetsMoney:
                    {
                        Guid secondPlayerId = gameData.GetAsGuid("FIRST_PID");
                        ETransferData transactionData = new ETransferData();
                        Player secondPlayer = _playerManager[secondPlayerId];

                        GameHostResponse result = new GameHostResponse()
                        {
                            eventTypeId = (int)GameEvents.Game.E_TRANSFER, // send back the ETransferData and the FullSetPlayers if applicable.
                            playerId = player.id,
                            data = new Dictionary<string, object>()
                        };

                        // An unknown opponent ends the turn before any roll or payment; the
                        // prepared result is dropped.
                        if (secondPlayer == null)
                        {
                            LogMessageForCard(LogLevel.Error, card.ActionType, $"The player represented by secondPlayerId could not be found in the player manager.");
                            return DalvatiaGameManager.EndPlayerTurn(player, _diceManager, _cardManager, _boardManager);
                        }

                        int firstPlayerRoll;
                        int secondPlayerRoll;

                        // can't be a tie...keep re-rolling, eventually it will work out.
                        do
                        {
                            // Each side rolls two dice, and the loop repeats both rolls until they
                            // differ, so there is always a winner. Example: 7 against 7 rolls
                            // again, then 9 against 5 gives the award to the card player.
                            firstPlayerRoll = _diceManager.Roll(2, false);
                            secondPlayerRoll = _diceManager.Roll(2, false);
                        } while (firstPlayerRoll == secondPlayerRoll);

                        // figure out who won...
                        Player playerToGiveAward = firstPlayerRoll > secondPlayerRoll ? player : secondPlayer;
                        // The winner receives the absolute card value from no other player, so the
                        // single entry has a receiver and no sender.
                        int unsignedValue = UnityEngine.Mathf.Abs(card.Value);

                        // give money to the highest roller.
                        playerToGiveAward.money += unsignedValue;

                        // transaction log.
                        transactionData.AddTransaction(new ETransferData.Entry()
                        {
                            receiver = playerToGiveAward.id,
                            value = unsignedValue,
                        });

                        // there are no full sets to update since no passports were exchanged.
                        result.data.Add("ETransferData", transactionData.Serialize());
                        result.data.Add("PLAYERS", _playerManager.Serialize());

                        return result;
                    }

                // Uses the same FIRST_PID opponent lookup and tie-free rolling as the previous
                // card, but here the higher roller pays the lower one.
                case Card.eActionType.C_HighestRollerPaysMoney:
                    {
                        Guid secondPlayerId = gameData.GetAsGuid("FIRST_PID");
                        ETransferData transactionData = new ETransferData();
                        Player secondPlayer = _playerManager[secondPlayerId];

                        GameHostResponse result = new GameHostResponse()
                        {
                            eventTypeId = (int)GameEvents.Game.E_TRANSFER, // send back the ETransferData and the FullSetPlayers if applicable.
                            playerId = player.id,
                            data = new Dictionary<string, object>()
                        };

                        if (secondPlayer == null)
                        {
                            LogMessageForCard(LogLevel.Error, card.ActionType, $"The player represented by secondPlayerId could not be found in the player manager.");
                            return DalvatiaGameManager.EndPlayerTurn(player, _diceManager, _cardManager, _boardManager);
                        }

                        int firstPlayerRoll;
                        int secondPlayerRoll;

                        // can't be a tie...keep re-rolling, eventually it will work out.
                        do
                        {
                            firstPlayerRoll = _diceManager.Roll(2, false);
                            secondPlayerRoll = _diceManager.Roll(2, false);
                        } while (firstPlayerRoll == secondPlayerRoll);

                        // figure out who won...
                        Player playerWithHighestRoll = firstPlayerRoll > secondPlayerRoll ? player : secondPlayer;
                        // After the loop the rolls can't be equal, so the two comparisons always
                        // pick different players: one is the card player and the other the
                        // opponent.
                        Player playerWithLowestRoll = firstPlayerRoll < secondPlayerRoll ? player : secondPlayer;
                        // Example with card value -30: a higher roller with 45 pays 30 in cash,
                        // one with 20 and a stamp hands over that stamp instead, and one with 20
                        // and no stamps pays nothing, which leaves the ETransferData empty.
                        int unsignedValue = UnityEngine.Mathf.Abs(card.Value);

                        // take money from the highest roller.
                        if (playerWithHighestRoll.money >= unsignedValue)
                        {
                            playerWithHighestRoll.money -= unsignedValue;
                            playerWithLowestRoll.money += unsignedValue;

                            // transaction log.
                            transactionData.AddTransaction(new ETransferData.Entry()
                            {
                                sender = playerWithHighestRoll.id,
                                receiver = playerWithLowestRoll.id,
                                value = unsignedValue,
                            });
                        }
                        else if (playerWithHighestRoll.PeekTopStamp() != -1)
                        {
                            // PopTopStamp returns the removed ID, which is added straight to the
                            // lower roller; this stamp gets no full-set check.
                            int stampId = playerWithHighestRoll.PopTopStamp();
                            playerWithLowestRoll.AddStamp(stampId);

                            transactionData.AddTransaction(new ETransferData.Entry()
                            {
                                sender = playerWithHighestRoll.id,
                                receiver = playerWithLowestRoll.id,
                                transferType = ETransferData.TransferType.PassportStamp,
                                value = stampId
                            });
                        }

                        // PLAYERS is sent even when nothing moved.
                        result.data.Add("ETransferData", transactionData.Serialize());
                        result.data.Add("PLAYERS", _playerManager.Serialize());

                        return result;
                    }

                // The card player buys the top stamp of the player named by FIRST_PID and pays the
                // purchase price of that stamp's space to its holder. All checks run before any
                // change, so every early EndPlayerTurn leaves both players as they were.
                case Card.eActionType.C_BuyTopPassportFromPlayer:
                    {
                        ETransferData transactionData = new ETransferData();
                        GameHostResponse result = new GameHostResponse()
                        {
                            eventTypeId = (int)GameEvents.Game.E_TRANSFER, // send back the ETransferData and the FullSetPlayers if applicable.
                            playerId = player.id,
                            data = new Dictionary<string, object>()
                        };

                        Guid firstPlayerId = gameData.GetAsGuid("FIRST_PID");
                        Player firstPlayer = _playerManager[firstPlayerId];

                        // An unknown id ends the turn without a log call, unlike the other
                        // failures in this case.
                        if(firstPlayer == null)
                        {
                            return DalvatiaGameManager.EndPlayerTurn(player, _diceManager, _cardManager, _boardManager);
                        }

                        int firstPlayerStampId = firstPlayer.PeekTopStamp();

                        if (firstPlayerStampId == -1)
                        {
                            LogMessageForCard(LogLevel.Warning, card.ActionType, "Other player does not have any stamps to steal.");
                            return DalvatiaGameManager.EndPlayerTurn(player, _diceManager, _cardManager, _boardManager);
                        }

                        // determine the price of the passport
                        PropertyPassport firstPlayerStamp = _boardManager.GetPropertyPassport(firstPlayerStampId);
                        // Here the space is found through the PropertyPassport's BoardSpaceId, and
                        // that space's PurchasePrice becomes the price.
                        if (firstPlayerStamp == null)
                        {
                            LogMessageForCard(LogLevel.Error, card.ActionType, $"Could not locate PropertyPassport for passport ID '{firstPlayerStampId}'");
                            return DalvatiaGameManager.EndPlayerTurn(player, _diceManager, _cardManager, _boardManager);
                        }

                        BoardSpace space = _boardManager.GetSpaceAtIndex(firstPlayerStamp.BoardSpaceId);

                        if (space == null)
                        {
                            LogMessageForCard(LogLevel.Error, card.ActionType, $"Could not locate BoardSpace for space index '{firstPlayerStamp.BoardSpaceId}'");
                            return DalvatiaGameManager.EndPlayerTurn(player, _diceManager, _cardManager, _boardManager);
                        }

                        // The buyer needs at least the full price, and exactly the price is
                        // enough, which leaves a balance of 0. Example: with price 60, money 59
                        // ends the turn and money 60 buys.
                        if (player.money < space.PurchasePrice)
                        {
                            LogMessageForCard(LogLevel.Warning, card.ActionType, $"Player does not have enough money to purchase location '{space.Id}' for price '{space.PurchasePrice}'");
                            return DalvatiaGameManager.EndPlayerTurn(player, _diceManager, _cardManager, _boardManager);
                        }

                        // remove the top passport from that player.
                        firstPlayer.PopTopStamp();

                        // get the first passport and add that to the user's set.
                        player.AddStamp(firstPlayerStampId);

                        // finally give them the money
                        player.money -= space.PurchasePrice;
                        // The full price moves from buyer to seller, so the two players' combined
                        // money is unchanged.
                        firstPlayer.money += space.PurchasePrice;
                        
                        // Logged as two entries: the stamp from seller to buyer and the cash from
                        // buyer to seller.
                        transactionData.AddTransaction(new ETransferData.Entry()
                        {
                            sender = firstPlayer.id,
                            receiver = player.id,
                            transferType = ETransferData.TransferType.PassportStamp,
                            value = firstPlayerStampId
                        });

                        transactionData.AddTransaction(new ETransferData.Entry()
                        {
                            sender = player.id,
                            receiver = firstPlayer.id,
                            value = space.PurchasePrice
                        });

                        // Only the buyer gained a stamp, so only the buyer is checked against the
                        // bought space's group. FullSetPlayers holds the buyer's id or is empty.
                        bool cardPlayerReceivedFirstClassStamp = DalvatiaGameManager.AwardFirstClassStampOnFullSet(
                            space, _boardManager, player, transactionData);

                        result.data.Add("FullSetPlayers", cardPlayerReceivedFirstClassStamp ? new string[] { player.id.ToString() } : new string[] { });
                        result.data.Add("ETransferData", transactionData.Serialize());
                        result.data.Add("PLAYERS", _playerManager.Serialize());

                        return result;
                    }

                // MOVE_SPACE_COUNT is read here as a target board index, not as a count.
                case Card.eActionType.M_GoToAnyLocation:
                    {
                        int locationIndex = gameData.GetData<int>("MOVE_SPACE_COUNT");
                        BoardSpace spaceToMove = _boardManager.GetSpaceAtIndex(locationIndex);
                        // Jumps with MoveType.Airport and allowedToPassGo false, unlike the
                        // advance-to-GO case, and returns the helper's response unchanged.
                        GameHostResponse getter = DalvatiaGameManager.ResolveJumpToLocation(
                            _boardManager, _cardManager, player, spaceToMove, MoveType.Airport, allowedToPassGo: false);

                        return getter;
                    }

                // Every player, the card player included, gives up their top stamp if they have
                // one.
                case Card.eActionType.M_ReturnTopStampsToBoard:
                    {
                        ETransferData transactionData = new ETransferData();
                        GameHostResponse result = new GameHostResponse()
                        {
                            eventTypeId = (int)GameEvents.Game.E_TRANSFER, // send back the ETransferData and the FullSetPlayers if applicable.
                            playerId = player.id,
                            data = new Dictionary<string, object>()
                        };

                        var players = _playerManager.Players;
                        // Players with an empty stack are skipped with no entry. Each removed
                        // stamp is logged with only a sender, since no player receives it.
                        foreach (var p in players)
                        {
                            int topStamp = p.PeekTopStamp();
                            if (topStamp != -1)
                            {
                                p.PopTopStamp();

                                transactionData.AddTransaction(new ETransferData.Entry()
                                {
                                    sender = p.id,
                                    transferType = ETransferData.TransferType.PassportStamp,
                                    value = topStamp
                                });

                                // ReturnPassport runs once for each popped stamp, after its entry
                                // has been added.
                                _boardManager.ReturnPassport(topStamp);
                            }
                        }

                        result.data.Add("ETransferData", transactionData.Serialize());
                        result.data.Add("PLAYERS", _playerManager.Serialize());

                        return result;
                    }

                // The owner of the property the card player stands on pays rent to the card
                // player, the opposite of the normal direction.
                case Card.eActionType.M_ReverseVisitorFee:
                    {
                        ETransferData transactionData = new ETransferData();
                        GameHostResponse result = new GameHostResponse()
                        {
                            eventTypeId = (int)GameEvents.Game.E_TRANSFER, // send back the ETransferData and the FullSetPlayers if applicable.
                            playerId = player.id,
                            data = new Dictionary<string, object>()
                        };

                        // pay the fee...
                        BoardSpace locationToPayRentFor = _boardManager.GetSpaceAtIndex(player.PositionId);
                        // Every lookup failure in this case returns the response with an empty
                        // ETransferData and no PLAYERS key, without ending the turn.
                        if (locationToPayRentFor == null)
                        {
                            LogMessageForCard(LogLevel.Error, card.ActionType, "Could not locate the BoardSpace for location " + player.PositionId);
                            result.data.Add("ETransferData", transactionData.Serialize());
                            return result;
                        }

                        // determine the passport at that board index
                        int passportId = _boardManager.GetPassportIdByPropertyIndex(player.PositionId);

                        // A result of -1 means no passport ID was found for that board index.
                        if (passportId == -1)
                        {
                            LogMessageForCard(LogLevel.Error, card.ActionType, "Could not retrieve the passport stamp ID for board location " + player.PositionId);
                            result.data.Add("ETransferData", transactionData.Serialize());
                            return result;
                        }

                        // now determine the owner of that stamp.
                        Guid ownerId = _playerManager.GetOwnerIdForPassport(passportId);

                        // An empty Guid from GetOwnerIdForPassport is taken to mean there is no
                        // owner, so no rent moves.
                        if (Guid.Empty.Equals(ownerId) == true)
                        {
                            LogMessageForCard(LogLevel.Error, card.ActionType, $"Could not retrieve the owner Guid for passport ID '{passportId}' at board location '{player.PositionId}'.");
                            result.data.Add("ETransferData", transactionData.Serialize());
                            return result;
                        }

                        Player owner = _playerManager[ownerId];
                        if (owner == null)
                        {
                            LogMessageForCard(LogLevel.Error, card.ActionType, "Could not retrieve the owner's Player instance.");
                            result.data.Add("ETransferData", transactionData.Serialize());
                            return result;
                        }

                        // now figure out the visitor's fee...
                        int rentAmount = locationToPayRentFor.BaseRentValue;

                        // Rent starts at BaseRentValue and is replaced by the group's
                        // FullOwnedRent when the owner holds the whole group. Example: with base
                        // 10 and full-set 40, an owner of the full group pays 40; otherwise 10.
                        if (_boardManager.DoesPlayerOwnPropertyGroup(locationToPayRentFor.Group, owner) == true)
                        {
                            // the owner has all stamps in that same group, so use the full set rent.
                            PropertySetInfo psi = _boardManager.GetPropertySetInfo(locationToPayRentFor.Group);

                            if (psi == null)
                            {
                                LogMessageForCard(LogLevel.Error, card.ActionType, "Could not retrieve the PropertySetInfo object for PropertyGroup " + locationToPayRentFor.Group);
                                result.data.Add("ETransferData", transactionData.Serialize());
                                return result;
                            }

                            rentAmount = psi.FullOwnedRent;
                        }

                        // now deduct their money. they have to pay regardless of whether or not
                        // they have enough money.
                        if (owner.money >= rentAmount)
                        {
                            // With enough cash the owner pays the rent amount, and no
                            // FullSetPlayers key is added on this branch.
                            owner.money -= rentAmount;
                            player.money += rentAmount;

                            transactionData.AddTransaction(new ETransferData.Entry()
                            {
                                sender = owner.id,
                                receiver = player.id,
                                value = rentAmount
                            });
                        }
                        else
                        {
                            // they do not have enough money, so they have to give you a passport instead.
                            int topStamp = owner.PopTopStamp();

                            // When cash is short, the owner's top stamp goes to the card player
                            // whatever its worth compared with the rent. The full-set check then
                            // uses the group of the space the card player stands on.
                            player.AddStamp(topStamp);

                            transactionData.AddTransaction(new ETransferData.Entry()
                            {
                                sender = owner.id,
                                receiver = player.id,
                                transferType = ETransferData.TransferType.PassportStamp,
                                value = topStamp
                            });

                            // check for a full set
                            bool awardedFirstClassStampToPlayer = DalvatiaGameManager.AwardFirstClassStampOnFullSet(
                                locationToPayRentFor, _boardManager, player, transactionData);

                            result.data.Add("FullSetPlayers", awardedFirstClassStampToPlayer ? new string[] { player.id.ToString() } : new string[] { });
                        }

                        result.data.Add("ETransferData", transactionData.Serialize());
                        // PLAYERS is sent on both payment branches once every lookup has
                        // succeeded.
                        result.data.Add("PLAYERS", _playerManager.Serialize());

                        return result;
                    }

                // The card player takes the top stamp of the player named by FIRST_PID. Failures
                // return the prepared response with an empty ETransferData, and the turn isn't
                // ended here.
                case Card.eActionType.M_TakeTopStampFromOtherPlayer:
                    {
                        ETransferData transactionData = new ETransferData();
                        GameHostResponse result = new GameHostResponse()
                        {
                            eventTypeId = (int)GameEvents.Game.E_TRANSFER, // send back the ETransferData and the FullSetPlayers if applicable.
                            playerId = player.id,
                            data = new Dictionary<string, object>()
                        };

                        // currentPlayer is the same Player reference as player; both names are
                        // used below.
                        Player currentPlayer = player;
                        Guid firstPlayerId = gameData.GetAsGuid("FIRST_PID");
                        Player firstPlayer = _playerManager[firstPlayerId];

                        if (firstPlayer == null)
                        {
                            LogMessageForCard(LogLevel.Error, card.ActionType, $"The player represented by the second player ID could not be found in the player manager.");
                            result.data.Add("ETransferData", transactionData.Serialize());
                            return result;
                        }

                        // If the other player has no stamp, only ETransferData is added, and
                        // control reaches the shared return without PLAYERS or FullSetPlayers.
                        if (firstPlayer.PeekTopStamp() == -1)
                        {
                            LogMessageForCard(LogLevel.Warning, card.ActionType, "Second player does not have any passports to send to the current player.");
                            result.data.Add("ETransferData", transactionData.Serialize());
                        }
                        else
                        {
                            int firstPlayerTopStamp = firstPlayer.PeekTopStamp();
                            int firstPlayerStampIndex = _boardManager.GetPropertyIndexByPassportId(firstPlayerTopStamp);
                            BoardSpace space = _boardManager.GetSpaceAtIndex(firstPlayerStampIndex);

                            // The space is checked before anything moves, so returning here leaves
                            // both players unchanged and sends a fresh empty ETransferData.
                            if (space == null)
                            {
                                LogMessageForCard(LogLevel.Error, card.ActionType, $"Could not locate board space for passport ID '{firstPlayerStampIndex}'.");
                                result.data.Add("ETransferData", (new ETransferData()).Serialize());
                                return result;
                            }

                            // The stamp is popped from the other player and added to the card
                            // player only after its space is found, and the full-set check then
                            // uses that space's group.
                            firstPlayer.PopTopStamp();
                            currentPlayer.AddStamp(firstPlayerTopStamp);

                            transactionData.AddTransaction(new ETransferData.Entry()
                            {
                                sender = firstPlayer.id,
                                receiver = currentPlayer.id,
                                transferType = ETransferData.TransferType.PassportStamp,
                                value = firstPlayerTopStamp
                            });

                            // award the first-class stamp to the card player on full set of the taken property.
                            bool awardedFirstClassStampToPlayer = DalvatiaGameManager.AwardFirstClassStampOnFullSet(
                                space, _boardManager, player, transactionData);

                            result.data.Add("FullSetPlayers", awardedFirstClassStampToPlayer ? new string[] { player.id.ToString() } : new string[] { });
                            result.data.Add("ETransferData", transactionData.Serialize());
                            result.data.Add("PLAYERS", _playerManager.Serialize());
                        }

                        return result;
                    }

                // The card player and the player named by FIRST_PID exchange top stamps.
                case Card.eActionType.M_SwapTopStampsWithOtherPlayer:
                    {
                        ETransferData transactionData = new ETransferData();
                        GameHostResponse result = new GameHostResponse()
                        {
                            eventTypeId = (int)GameEvents.Game.E_TRANSFER, // send back the ETransferData and the FullSetPlayers if applicable.
                            playerId = player.id,
                            data = new Dictionary<string, object>()
                        };

                        Player currentPlayer = player;
                        Guid firstPlayerId = gameData.GetAsGuid("FIRST_PID");
                        Player firstPlayer = _playerManager[firstPlayerId];

                        if (firstPlayer == null)
                        {
                            LogMessageForCard(LogLevel.Error, card.ActionType, "The player represented by the second player ID could not be found in the player manager.");
                            result.data.Add("ETransferData", transactionData.Serialize());
                            return result;
                        }

                        // If either stack is empty, nothing moves and the response holds just an
                        // empty ETransferData.
                        if (currentPlayer.PeekTopStamp() == -1 || firstPlayer.PeekTopStamp() == -1)
                        {
                            // no-op
                            result.data.Add("ETransferData", transactionData.Serialize());
                        }
                        else
                        {
                            // now save the first stamps from each player, and then add/remove appropriately.
                            int currentPlayerTopStamp = currentPlayer.PopTopStamp();
                            // Both pops happen before either add, so each side gets the other's
                            // former top stamp. Example: with the card player's top at 4 and the
                            // other's at 9, the card player gains 9 and the other gains 4.
                            int otherPlayerTopStamp = firstPlayer.PopTopStamp();

                            // give the 2nd the first's top stamp and vice-versa.
                            currentPlayer.AddStamp(otherPlayerTopStamp);
                            firstPlayer.AddStamp(currentPlayerTopStamp);

                            // log the transaction...
                            transactionData.AddTransaction(new ETransferData.Entry()
                            {
                                sender = currentPlayer.id,
                                receiver = firstPlayer.id,
                                transferType = ETransferData.TransferType.PassportStamp,
                                value = otherPlayerTopStamp
                            });

                            transactionData.AddTransaction(new ETransferData.Entry()
                            {
                                sender = firstPlayer.id,
                                receiver = currentPlayer.id,
                                transferType = ETransferData.TransferType.PassportStamp,
                                value = currentPlayerTopStamp
                            });

                            // check if a player has each passport when continuing.
                            int currentPlayerIndex = _boardManager.GetPropertyIndexByPassportId(currentPlayerTopStamp);
                            // The space lookups come after the exchange. If either fails, the
                            // exchanged stamps stay where they are, and the response carries a
                            // fresh empty ETransferData with no PLAYERS key.
                            int firstPlayerIndex = _boardManager.GetPropertyIndexByPassportId(otherPlayerTopStamp);
                            BoardSpace currentPlayerSpace = _boardManager.GetSpaceAtIndex(currentPlayerIndex);
                            BoardSpace firstPlayerSpace = _boardManager.GetSpaceAtIndex(firstPlayerIndex);

                            if (currentPlayerSpace == null || firstPlayerSpace == null)
                            {
                                LogMessageForCard(LogLevel.Error, card.ActionType, $"Could not locate board spaces for passport IDs '{currentPlayerTopStamp}' and '{otherPlayerTopStamp}'.");

                                result.data.Add("ETransferData", (new ETransferData()).Serialize());
                                return result;
                            }

                            // The checks are crossed as in the two-player swap above:
                            // currentPlayer now owns otherPlayerTopStamp, so it is checked against
                            // firstPlayerSpace, and firstPlayer is checked against
                            // currentPlayerSpace.
                            bool secondPlayerGotFirstClass = DalvatiaGameManager.AwardFirstClassStampOnFullSet(
                                firstPlayerSpace, _boardManager, currentPlayer, transactionData);

                            bool firstPlayerGotFirstClass = DalvatiaGameManager.AwardFirstClassStampOnFullSet(
                                currentPlayerSpace, _boardManager, firstPlayer, transactionData);

                            // Ids go into the list card player first, then the other player, each
                            // only when its check returned true.
                            List<string> fullSetPlayers = new List<string>();

                            if (secondPlayerGotFirstClass)
                            {
                                fullSetPlayers.Add(currentPlayer.id.ToString());
                            }

                            if (firstPlayerGotFirstClass)
                            {
                                fullSetPlayers.Add(firstPlayer.id.ToString());
                            }

                            result.data.Add("FullSetPlayers", fullSetPlayers.ToArray());
                            result.data.Add("ETransferData", transactionData.Serialize());
                            result.data.Add("PLAYERS", _playerManager.Serialize());
                        }

                        return result;
                    }

                case Card.eActionType.M_PurchasePropertyForLess:
                    {
                        // The card player is offered the space it stands on at a reduced price,
                        // and a missing space ends the turn.
                        BoardSpace space = _boardManager.GetSpaceAtIndex(player.PositionId);
                        if (space == null)
                        {
                            LogMessageForCard(LogLevel.Error, card.ActionType, "Could not locate the BoardSpace at index " + player.PositionId);
                            return DalvatiaGameManager.EndPlayerTurn(player, _diceManager, _cardManager, _boardManager);
                        }
                        
                        // PRICE is the smaller of the absolute card value and the space's purchase
                        // price, so the card never raises the cost. Example: value 40 with price
                        // 60 gives 40, and value 100 with price 60 gives 60. PurchaseChoice then
                        // receives the same gameData with PRICE set and builds the response.
                        gameData.SetData<int>("PRICE", UnityEngine.Mathf.Min(UnityEngine.Mathf.Abs(card.Value), space.PurchasePrice));
                        return DalvatiaGameManager.PurchaseChoice(player, gameData, _boardManager, _diceManager, _cardManager);
                    }

                // The players with the most passports, not counting the card player, each pay the
                // card player.
                case Card.eActionType.M_MostPassportsPaysYou:
                    {
                        ETransferData transactionData = new ETransferData();
                        GameHostResponse result = new GameHostResponse()
                        {
                            eventTypeId = (int)GameEvents.Game.E_TRANSFER, // send back the ETransferData and the FullSetPlayers if applicable.
                            playerId = player.id,
                            data = new Dictionary<string, object>()
                        };
                        // The players are copied into a new list before sorting, so the manager's
                        // own collection keeps its order.
                        List<Player> players = new List<Player>(_playerManager.Players);
                        // The comparison sorts by passport count, highest first: it returns 1 when
                        // the left player has fewer, -1 when it has more, and 0 when the counts
                        // are equal. List.Sort isn't stable, so players with equal counts may end
                        // up in any order; this doesn't change the outcome, because all tied
                        // players are collected below.
                        players.Sort((Player l, Player r) =>
                        {
                            if (l.passports.Count < r.passports.Count)
                            {
                                return 1;
                            }
                            if (l.passports.Count > r.passports.Count)
                            {
                                return -1;
                            }
                            return 0;
                        });
                        List<Player> winners = new List<Player>();

                        // Walks the sorted list and collects every non-card player who shares the
                        // highest passport count, skipping the card player and anyone with zero
                        // passports; the first lower count stops the loop. Example: card player 6,
                        // A 3, B 3, C 1 gives winners A and B, since the card player's own 6 is
                        // skipped.
                        for (int i = 0; i < players.Count; i++)
                        {
                            Player p = players[i];
                            if (p.id.Equals(player.id))
                            {
                                continue;
                            }

                            // players without passports are skipped.
                            if (p.passports.Count == 0)
                            {
                                continue;
                            }

                            if (winners.Count == 0)
                            {
                                winners.Add(p);
                            }
                            else if (winners[0].passports.Count == p.passports.Count)
                            {
                                winners.Add(p);
                            }
                            else
                            {
                                break;
                            }
                        }

                        // only make an update if somebody would be able to pay out the player.
                        if (winners.Count > 0)
                        {
                            // Each winner is compared against card.Value directly, with no Abs. A
                            // winner who has at least that much pays cash; any other winner hands
                            // over their top stamp.
                            for (int i = 0; i < winners.Count; i++)
                            {
                                Player p = winners[i];
                                if(p.money >= card.Value)
                                {
                                    // they can cover the full amount, so take their cash.
                                    player.money += card.Value;
                                    p.money -= card.Value;

                                    transactionData.AddTransaction(new ETransferData.Entry()
                                    {
                                        sender = p.id,
                                        receiver = player.id,
                                        value = card.Value
                                    });
                                }
                                else
                                {
                                    // they cannot cover the full amount, so take their top stamp.
                                    int passportId = p.PopTopStamp();
                                    // The stamp goes to the card player and is checked for a full
                                    // set against the group of that stamp's own board space.
                                    player.AddStamp(passportId);

                                    transactionData.AddTransaction(new ETransferData.Entry()
                                    {
                                        sender = p.id,
                                        receiver = player.id,
                                        transferType = ETransferData.TransferType.PassportStamp,
                                        value = passportId
                                    });

                                    int propertyIndex = _boardManager.GetPropertyIndexByPassportId(passportId);
                                    BoardSpace space = _boardManager.GetSpaceAtIndex(propertyIndex);

                                    // If the space can't be found, the method returns at once with
                                    // a fresh empty ETransferData. Payments from earlier winners,
                                    // and this winner's stamp move, have already been applied.
                                    if (space == null)
                                    {
                                        LogMessageForCard(LogLevel.Error, card.ActionType, $"Could not locate board space for passport ID '{passportId}'.");
                                        result.data.Add("ETransferData", (new ETransferData()).Serialize());
                                        return result;
                                    }

                                    bool awardedFirstClassStampToPlayer = DalvatiaGameManager.AwardFirstClassStampOnFullSet(
                                        space, _boardManager, player, transactionData);

                                    // Dictionary.Add throws on a duplicate key, so only the first
                                    // stamp-paying winner's check sets FullSetPlayers, and later
                                    // results don't change it.
                                    if (!result.data.ContainsKey("FullSetPlayers"))
                                    {
                                        result.data.Add("FullSetPlayers", awardedFirstClassStampToPlayer ? new string[] { player.id.ToString() } : new string[] { });
                                    }
                                }
                            }
                            // only if we changed somebody's assets, do we bother sending back all of 
                            // the player data.
                            result.data.Add("PLAYERS", _playerManager.Serialize());
                        }

                        // ETransferData is added last on this path, and it holds entries only when
                        // at least one winner existed.
                        result.data.Add("ETransferData", transactionData.Serialize());
                        return result;
                    }

                case Card.eActionType.M_StealFirstClassPassport:
                    {
                        // The card player receives a FIRST_CLASS_ID stamp that is taken from
                        // nobody. The player whose turn it is pays the purchase price of the space
                        // under them, with no receiver.
                        ETransferData transactionData = new ETransferData();
                        GameHostResponse result = new GameHostResponse()
                        {
                            eventTypeId = (int)GameEvents.Game.E_TRANSFER, // send back the ETransferData and the FullSetPlayers if applicable.
                            playerId = player.id,
                            data = new Dictionary<string, object>()
                        };

                        // The current turn is read from the global Game.inst state data, not from
                        // gameData, so this card acts on whoever that state names, who need not be
                        // the card player.
                        Guid playersTurn = Teldelix.Dalvatia.Managers.Game.inst.StateData.CurrentPlayersTurn;
                        Player nextPlayer = _playerManager[playersTurn];

                        if (nextPlayer == null)
                        {
                            LogMessageForCard(LogLevel.Error, card.ActionType, $"Could not retrieve the Player object for player with ID: {playersTurn}");
                            result.data.Add("ETransferData", transactionData.Serialize());
                            return result;
                        }

                        // get the space the player is about to land on...
                        BoardSpace space = _boardManager.GetSpaceAtIndex(nextPlayer.PositionId);

                        if (space == null)
                        {
                            LogMessageForCard(LogLevel.Error, card.ActionType, $"Could not retrieve the BoardSpace object for index: " + nextPlayer.PositionId);
                            result.data.Add("ETransferData", transactionData.Serialize());
                            return result;
                        }

                        // add the first class passport to the current player's set
                        player.AddStamp(PropertyPassport.FIRST_CLASS_ID);

                        // remove money from next player.
                        nextPlayer.money -= space.PurchasePrice;

                        // The deduction doesn't depend on the turn player's balance, and its entry
                        // has only a sender.
                        transactionData.AddTransaction(new ETransferData.Entry()
                        {
                            sender = nextPlayer.id,
                            value = space.PurchasePrice
                        });

                        // The first-class stamp entry has only a receiver, since the stamp had no
                        // previous holder. No FullSetPlayers key is sent for this card.
                        transactionData.AddTransaction(new ETransferData.Entry()
                        {
                            receiver = player.id,
                            transferType = ETransferData.TransferType.PassportStamp,                         
                            value = PropertyPassport.FIRST_CLASS_ID,
                        });

                        result.data.Add("PLAYERS", _playerManager.Serialize());
                        result.data.Add("ETransferData", transactionData.Serialize());
                        return result;
                    }

                case Card.eActionType.M_PurchaseStampInsteadOfOtherPlayer:
                    {
                        ETransferData transactionData = new ETransferData();
                        GameHostResponse result = new GameHostResponse()
                        {
                            eventTypeId = (int)GameEvents.Game.E_TRANSFER, // send back the ETransferData and the FullSetPlayers if applicable.
                            playerId = player.id,
                            data = new Dictionary<string, object>()
                        };

                        // The card player buys the space that the player whose turn it is stands
                        // on. It pays that space's PurchasePrice to no one and takes the space's
                        // passport.
                        Guid playersTurn = Teldelix.Dalvatia.Managers.Game.inst.StateData.CurrentPlayersTurn;
                        Player nextPlayer = _playerManager[playersTurn];

                        if (nextPlayer == null)
                        {
                            LogMessageForCard(LogLevel.Error, card.ActionType, "Could not locate the Player object for the player whose turn it is. Guid value is: " + playersTurn);
                            result.data.Add("ETransferData", transactionData.Serialize());
                            return result;
                        }

                        // get the space the player is about to land on...
                        BoardSpace space = _boardManager.GetSpaceAtIndex(nextPlayer.PositionId);

                        if (space == null)
                        {
                            LogMessageForCard(LogLevel.Error, card.ActionType, $"Could not locate the BoardSpace object for the location index: " + nextPlayer.PositionId);
                            result.data.Add("ETransferData", transactionData.Serialize());
                            return result;
                        }

                        // A card player short of the price gets only a warning; the shared return
                        // then sends an empty ETransferData and no FullSetPlayers.
                        if(player.money < space.PurchasePrice)
                        {
                            // can't afford it, don't complete the transactions.
                            LogMessageForCard(LogLevel.Warning, card.ActionType, "The card player does not have enough money to purchase the location.");
                        }
                        else
                        {
                            // now get the passport ID and award that...
                            int passportId = _boardManager.GetPassportIdByPropertyIndex(nextPlayer.PositionId);
                            // The passport lookup comes before any money is taken, so a failure
                            // here leaves the card player's balance unchanged.
                            if (passportId == -1)
                            {
                                LogMessageForCard(LogLevel.Error, card.ActionType, $"Could not locate the passport ID for the location index: " + nextPlayer.PositionId);
                                result.data.Add("ETransferData", transactionData.Serialize());
                                return result;
                            }

                            // remove the money from the player first
                            player.money -= space.PurchasePrice;

                            // add the new stamp.
                            player.AddStamp(passportId);

                            // Recorded as two entries: cash leaving with no receiver, and the
                            // stamp arriving with no sender.
                            transactionData.AddTransaction(new ETransferData.Entry()
                            {
                                sender = player.id,
                                value = space.PurchasePrice
                            });

                            transactionData.AddTransaction(new ETransferData.Entry()
                            {
                                receiver = player.id,
                                transferType = ETransferData.TransferType.PassportStamp,
                                value = passportId,
                            });

                            // The full-set check uses the bought space's group. No PLAYERS key is
                            // sent for this card.
                            bool receivedFirstClassPassport = DalvatiaGameManager.AwardFirstClassStampOnFullSet(
                                space, _boardManager, player, transactionData);

                            result.data.Add("FullSetPlayers", receivedFirstClassPassport ? new string[] { player.id.ToString() } : new string[] { });
                        }

                        result.data.Add("ETransferData", transactionData.Serialize());
                        return result;
                    }
            }

            // Reached only for action types that have no case. The card has already been removed
            // and discarded above, and the caller receives null instead of a response.
            LogMessageForCard(LogLevel.Error, card.ActionType, "Unhandled card action type encountered");
            return null;
        }

        /// <summary>
        /// Takes a severity, the action type of the card being resolved and a message; ResolveCard
        /// calls it on its failure and warning paths.
        /// </summary>
        static void LogMessageForCard(LogLevel level, Card.eActionType card, string message)
        {
        }
    }
}
