using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;

using UnityEngine;

using Teldelix.Dalvatia.Gameplay.Cards;

namespace Teldelix.Dalvatia.Managers
{
    /// <summary>
    /// Holds the players sorted by turnIndex and a cursor for whose turn it is. Players are matched
    /// by Guid, and callers get the live list, not a copy.
    /// </summary>
    public class PlayerManager
    {
        #region Member Variables

        private List<Player> _players;
        private int _currentPlayerIndex;
        public CardManager cardManager;

        #endregion

        #region Properties

        /// <summary>
        /// Returns a player given its id if it exists
        /// </summary>
        public Player this [Guid id] {
            get {
                if (_players != null) {
                    return _players.Find (p => p.id == id);
                }
                return null;
            }
        }

        public int Count
        {
            get { return _players.Count; }
        }

        /// <summary>
        /// Returns the list of players in the manager
        /// </summary>
        public List<Player> Players
        {
            get { return _players; }
        }

        #endregion

        #region Events

        public event Action<Player> PlayerUpdated;

        #endregion

        public PlayerManager ()
        {
            _currentPlayerIndex = 0;
            _players = new List<Player> ();
        }

        /// <summary>
        /// Checks if one or more of the players is casting
        /// </summary>
        public bool AreAnyPlayersCasting ()
        {
            for (int i = 0; i < _players.Count; i++) {
                if (_players [i].isCasting) {
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// Returns a list of ids from all players currently in the player manager 
        /// </summary>
        /// <returns>The player ids.</returns>
        public List<Guid> GetAllPlayerIds ()
        {
            var ids = new List<Guid> ();
            foreach (Player player in _players) {
                ids.Add (player.id);
            }

            return ids;
        }

        public List<Guid> GetAllPlayerIds (Guid excludingGuid)
        {
            var ids = new List<Guid> ();
            foreach (Player player in _players) {
                if (player.id != excludingGuid) {
                    ids.Add (player.id);
                }
            }

            return ids;
        }

        /// <summary>
        /// Returns the id of the player who owns the given stamp id
        /// </summary>
        public Guid GetOwnerIdForPassport (int passportId)
        {
            for (int i = 0; i < _players.Count; i++) {
                foreach (int passport in _players[i].passports) {
                    if (passport == passportId) {
                        return _players [i].id;
                    }
                }
            }

            return Guid.Empty;
        }

        /// <summary>
        /// Add a new player to the manager.
        /// Will return false if the player already exists
        /// </summary>
        public bool AddPlayer (Player player)
        {
            bool playerAdded = false;
            if (player != null && !_players.Exists (p => p.id == player.id)) {
                _players.Add (player);
                // Re-sorting on every add keeps list order equal to turn order, which
                // GetNextPlayer and GetPreviousPlayer depend on.
                _players.Sort ((Player p1, Player p2) => p1.turnIndex.CompareTo (p2.turnIndex));
                playerAdded = true;
            }

            return playerAdded;
        }

        //Method to idenfity whether the player is present in the list
        public bool Exists(Guid playerId)
        {
            if (_players != null)
            {
                return _players.Exists(x => x.id == playerId);
            }
            return false;
        }

        /// <summary>
        /// Remove the player with the given id. Will return false if player was not found
        /// </summary>
        public bool RemovePlayer (Guid playerId)
        {
            // An id that is not found passes null to Remove, which returns false.
            return _players.Remove (_players.Find (p => p.id == playerId));
        }

        /// <summary>
        /// Gets the first player in the manager
        /// </summary>
        public Player GetFirstPlayer ()
        {
            Player player = null;

            if (_players != null && _players.Count > 0) {
                player = _players [0];
            }

            return player;
        }

        /// <summary>
        /// Determines the current turn based on turn indices
        /// returns the starting player for the host game
        /// </summary>
        public Player GetStartingPlayer ()
        {
            Player startingPlayer = null;
            foreach (Player p in Players) {
                if (startingPlayer == null) {
                    startingPlayer = p;
                } else if (p.turnIndex < startingPlayer.turnIndex) {
                    startingPlayer = p;
                }
            }
            return startingPlayer;
        }

        /// <summary>
        /// Gets a random player from the list of players
        /// </summary>
        public Player GetRandomPlayer ()
        {
            Player playerId = null;
            if (_players != null && _players.Count > 0) {
                // This also moves the turn cursor, so the next turn follows on from the randomly
                // picked player.
                _currentPlayerIndex = UnityEngine.Random.Range (0, _players.Count);
                playerId = _players [_currentPlayerIndex];
            }

            return playerId;
        }

        /// <summary>
        /// Gets the first human player from the manager
        /// </summary>
        public Player GetFirstHumanPlayer ()
        {
            Player player = null;

            // Reads the global game's manager rather than this instance, and sets this instance's
            // cursor from its index.
            foreach (var p in Game.inst.playerManager.Players) {
                if (p.isAI == false) {
                    _currentPlayerIndex = Game.inst.playerManager.Players.IndexOf (p);
                    player = p;
                    break;
                }
            }

            return player;
        }

        /// <summary>
        /// Iterate to the next player in the sequence.
        /// </summary>
        public Player GetNextPlayer ()
        {
            Player player = null;
            if (_players != null) {
                // Wraps to 0 at the end. With an empty list this indexes 0 and throws.
                _currentPlayerIndex++;
                if (_currentPlayerIndex >= _players.Count) {
                    _currentPlayerIndex = 0;
                }
                player = _players [_currentPlayerIndex];
            }

            return player;
        }


        //Method that returns player order, starting from playerId

        public List<Player> GetPlayerOrderStartingFrom(Guid playerId)
        {
            List<Player> playerOrder = new List<Player>();

            if(_players != null)
            {
                //First checking if the player is present
                Player player = _players.Find(p => p.id == playerId);

                if (player != null)
                {
                    //First add the initial player, as, he has to be the first one to roll cast
                    playerOrder.Add(player);

                    // Gives a full cycle in turn order that starts at the given player and wraps,
                    // for example indices 2,3,0,1 when starting from 2.
                    List<Player> playersAfterPlayer = _players.FindAll(p => p.turnIndex > player.turnIndex);
                    playersAfterPlayer.Sort((Player p1, Player p2) => p1.turnIndex.CompareTo(p2.turnIndex));

                    List<Player> playersBeforePlayer = _players.FindAll(p => p.turnIndex < player.turnIndex);
                    playersBeforePlayer.Sort((Player p1, Player p2) => p1.turnIndex.CompareTo(p2.turnIndex));

                    playerOrder.AddRange(playersAfterPlayer);
                    playerOrder.AddRange(playersBeforePlayer);
                }
                
            }
            return playerOrder;
        }


        // Method to get players in win order, the person with the MOST amount of stamps wins the game
        public List<Player> GetPlayersInWinOrder()
        {
            List<Player> sortdList= new List<Player>();
            if (_players != null)
            {
                // This sorts and reverses a copy, so the manager's list keeps following turn order.
                sortdList = new List<Player>(_players);
                sortdList.Sort((Player p1, Player p2) => p1.passports.Count.CompareTo(p2.passports.Count));
            }

            // Reversing the list to make sure that people with least passports come last
            sortdList.Reverse();
            return sortdList;
        }


        /// <summary>
        /// Get the previous player in the sequence
        /// </summary>
        public Player GetPreviousPlayer ()
        {
            Player player = null;
            if (_players != null) {

                // Were stepping back - check for wrapping
                if (_currentPlayerIndex == 0) {
                    // Only looks back; unlike GetNextPlayer it leaves the cursor where it is.
                    player = _players [_players.Count - 1];
                } else {
                    player = _players [_currentPlayerIndex - 1];
                }
            }

            return player;
        }

        /// <summary>
        /// Safely look at the next player without changing the current index
        /// </summary>
        public Player PeekAtNextPlayer (Guid playerId)
        {
            Player player = null;
            if (_players != null) {
                // An id that is not found gives -1, which becomes 0, so this returns the first
                // player.
                int index = _players.FindIndex (p => p.id == playerId);
                index++;
                if (index >= _players.Count) {
                    index = 0;
                }
                player = _players [index];
            }

            return player;
        }

        public bool AreAllPlayersReady ()
        {
            // All() is true for an empty list, so no players counts as all ready.
            return _players.All (player=> player.isReady);
        }

        public bool AreAllPlayerTimersExpired ()
        {
            return _players.All (player => player.isTimerExpired);
        }

        public void ResetPlayerTimers ()
        {
            foreach (var player in _players) {
                player.isTimerExpired = false;
            }
        }

        /// <summary>
        /// Organize the players in preparation to face-off to determine who goes first
        /// Done by host before sending out to all clients
        /// </summary>
        public void OrganizePlayerTurns ()
        {
            // Shuffle the humans and the AIs separately
            var human = new List<Player>();
            var ai = new List<Player>();
            foreach (var p in Players)
            {
                if (p.isAI)
                {
                    ai.Add(p);
                }
                else
                {
                    human.Add(p);
                }
            }

            human.Shuffle();
            ai.Shuffle();

            // Put the AIs at the end of the list and set the turn index
            human.AddRange(ai);
            for (int i = 0; i < human.Count; i++)
            {
                human[i].turnIndex = i;
            }
        }

        public Dictionary<string, object> Serialize ()
        {
            Dictionary<string, object> data = new Dictionary<string, object> ();

            foreach (Player player in _players) {
                // Keyed by the Guid string; Deserialize reads the key back into a Guid and uses it
                // to find the player.
                data.Add (player.id.ToString (), player.Serialize ());
            }

            return data;
        }

        public void Deserialize (IDictionary<string, object> data, bool notifyPlayerUpdated = false)
        {
            foreach (var kvp in data) {
                var playerId = new Guid (kvp.Key);
                var player = this [playerId];

                if (player == null) {
                    // New players are appended without sorting, so list order may no longer follow
                    // turnIndex until the next AddPlayer.
                    Players.Add (new Player (kvp.Value as IDictionary<string, object>));
                } else {
                    player.Update (kvp.Value as IDictionary<string, object>);
                }
            }

            // Any player whose id is absent from the data is dropped, so the data has to list
            // every player.
            Players.RemoveAll (p => !data.Keys.Contains (p.id.ToString ()));

            if (notifyPlayerUpdated && PlayerUpdated != null) {
                foreach (var p in Players) {
                    PlayerUpdated (p);
                }
            }
        }

        public Player UpdatePlayer (IDictionary<string, object> data, bool notifyPlayerUpdated = false)
        {
            Player player = null;
            if (data != null && data.ContainsKey ("id")) {
                player = this [new Guid ((string)data ["id"])];
                if (player != null) {
                    player.Update (data);

                    if (notifyPlayerUpdated && PlayerUpdated != null) {
                        PlayerUpdated (player);
                    }
                }
            }

            return player;
        }

        public Player UpdatePlayer (Player data, bool notifyPlayerUpdated = false)
        {
            Player player = null;
            if (data != null) {
                player = this [data.id];
                if (player != null) {
                    player.Update (data);
                }
            }

            // This event is raised even when no player matched, and then passes null.
            if (notifyPlayerUpdated && PlayerUpdated != null) {
                PlayerUpdated (player);
            }

            return player;
        }

        /// <summary>
        /// Fire off an update notification for all the players
        /// </summary>
        public void ForceNotifyUpdateAllPlayers ()
        {
            if (PlayerUpdated != null) {
                foreach (Player player in _players) {
                    PlayerUpdated (player);
                }
            }
        }

        public int GetNextAvailableTurnIndex ()
        {
            //There is a scenario where the count is equal to max # players
            //We should NOT add to turn #7 eg (when we have only 6 players) because the 
            //turn index will go from 0-5 and will go out of bounds, crashing the game

            if (this._players.Count == GameDefines.Game.MAX_NUMBER_PLAYERS)
            {
                return -1;
            }

            for (int i = 0; i < GameDefines.Game.MAX_NUMBER_PLAYERS; i++) {
                // Returns the lowest unused index, so a gap left by a removed player is filled
                // before higher slots.
                if (!_players.Exists (p => p.turnIndex == i)) {
                    return i;
                }
            }

            return -1;
        }


        /// <summary>
        /// Calls to this are compiled out unless FY_LOGGING is defined.
        /// </summary>
        [ConditionalAttribute ("FY_LOGGING")]
        public void PrintCollection ()
        {
            foreach (Player player in _players) {
                string passportStr = string.Empty;
                foreach (int passport in player.passports) {
                    passportStr += passport.ToString () + ", ";
                }

                string cardStr = string.Empty;
                foreach (int card in player.cards) {
                    cardStr += card.ToString () + ", ";
                }

                string playableCardStr = string.Empty;
                foreach (int card in player.playableCards) {
                    playableCardStr += card.ToString () + ", ";
                }

                UnityEngine.Debug.LogFormat (
                    "Player [{0}] inJail={1} money={2} passports=[{3}] cards=[{4}] playableCards=[{5}] id={6}",
                    player.name,
                    player.inJail,
                    player.money,
                    passportStr,
                    cardStr,
                    playableCardStr,
                    player.id);
            }
        }

        /// <summary>
        /// Returns the ids of the players with the most stamps.
        /// </summary>
        public List<Guid> GetPlayerIdsWithMostStamps (Guid excludePlayer)
        {
            List<Guid> guids = new List<Guid> ();

            // Find out what the max value is
            int maxPassports = 0;
            foreach (var p in _players) {
                if (p.id != excludePlayer && p.passports.Count > maxPassports) {
                    maxPassports = p.passports.Count;
                }
            }

            // When no one has stamps the list comes back empty rather than holding every player.
            if (maxPassports > 0) {
                foreach (var p in _players) {
                    if (p.id != excludePlayer && p.passports.Count == maxPassports) {
                        guids.Add (p.id);
                    }
                }
            }

            return guids;
        }

        /// <summary>
        /// Loops through the playable cards in the action request and checks each player, updating their PlayableCards list if needed
        /// </summary>
        public void SetPlayersPlayableCards (Guid activePlayerId, List<Guid> playerIds, List<int> playableCards, bool excludePlayerInJail = false, Gameplay.BoardManager boardManager = null)
        {
            // Reset players
            foreach (var player in _players) {
                // Every player's list is cleared, including players not being checked, so only the
                // players in playerIds can end up with playable cards.
                player.playableCards.Clear ();

                if (!excludePlayerInJail || !player.inJail) {
                    // Playable cards only matter if one of the players we are checking, owns one of the cards
                    if (playerIds.Contains (player.id)) {

                        // Run through the cards we could playing
                        foreach (int cardId in playableCards) {
                            if (player.cards.Contains (cardId)) {
                            
                                var card = cardManager.GetCardByID (cardId);
                                if (card != null) {

                                    // Check if it's a special card and the condition is met
                                    bool checkAdditionalCondition = true;
                                    // OtherPlayerBuysStamp cards depend only on being able to pay
                                    // the active player's space price. They skip the general
                                    // conditions below and are never added when there is no
                                    // boardManager.
                                    switch (card.Condition) {
                                    case CardCondition.OtherPlayerBuysStamp:
                                        checkAdditionalCondition = false;
                                        if (boardManager != null) {
                                            // The active player must be in the list; otherwise
                                            // reading its PositionId throws.
                                            var activePlayer = _players.Find ((player1) => player1.id.Equals (activePlayerId));
                                            var boardSpace = boardManager.GetSpaceAtIndex (activePlayer.PositionId);

                                            // Slick Swipe should not be playable by players that do not have the money
                                            if (player.money >= boardSpace.PurchasePrice) {
                                                player.playableCards.Add (cardId);
                                            }
                                        }
                                        break;
                                    }

                                    // Check if card was one of the special cards above, if not, since the player has the card, add it to PlayableCards
                                    if (player.playableCards.Contains (cardId) == false && checkAdditionalCondition) {
                                        switch (card.AdditionalCondition) {
                                        case Card.eAddictionalCondition.None:
                                            player.playableCards.Add (cardId);
                                            break;
                                        case Card.eAddictionalCondition.AtLeastOneStampPurchased:
                                            for (int i = 0; i < _players.Count; i++) {
                                                if (_players [i].passports.Count > 0) {
                                                    player.playableCards.Add (cardId);
                                                    break;
                                                }
                                            }
                                            break;
                                        case Card.eAddictionalCondition.TwoPlayersHaveStamps:
                                            int numPlayersWithStamps = 0;
                                            for (int i = 0; i < _players.Count; i++) {
                                                if (_players [i].passports.Count > 0) {
                                                    numPlayersWithStamps++;
                                                }

                                                // Sits inside the loop so the search can stop as
                                                // soon as a second player with stamps turns up.
                                                if (numPlayersWithStamps > 1) {
                                                    player.playableCards.Add (cardId);
                                                    break;
                                                }
                                            }
                                            break;
                                        case Card.eAddictionalCondition.OtherPlayersHaveStamps:
                                            for (int i = 0; i < _players.Count; i++) {
                                                if (_players [i].id != activePlayerId) {
                                                    if (_players [i].passports.Count > 0) {
                                                        player.playableCards.Add (cardId);
                                                        break;
                                                    }
                                                }
                                            }
                                            break;
                                        }
                                    }
                                }
                            }
                        }
                    }

                }
            }
        }

        public void SetPlayersPlayableCards (Guid activePlayerId, Guid playerId, List<int> playableCards, Gameplay.BoardManager boardManager)
        {
            SetPlayersPlayableCards (activePlayerId, new List<Guid> (new Guid[] { playerId }), playableCards, false, boardManager);
        }

        public void ClearPlayerPlayableCards (Guid playerId, bool notify = false)
        {
            var player = this [playerId];
            if (player == null) {
                return;
            }

            player.playableCards.Clear ();

            if (notify && PlayerUpdated != null) {
                PlayerUpdated (player);
            }
        }

        public void ClearAllPlayableCards ()
        {
            foreach (var player in _players) {
                player.playableCards.Clear ();
            }
        }

        /// <summary>
        /// Returns false if the passed in player doesn't have any stamps or there is no one else to steal from
        /// </summary>
        public bool CanPlayerPerformSneakySwap (Guid playerId)
        {
            bool canSteal = false;
            // Throws if the id is not a player, because the indexer returns null.
            if (this [playerId].passports.Count > 0) {
                // The player has stamps, see if anyone else does
                foreach (var player in _players) {
                    if (player.id != playerId) {
                        if (player.passports.Count > 0) {
                            canSteal = true;
                            break;
                        }
                    }
                }
            }

            return canSteal;
        }
    }
}
