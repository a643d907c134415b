/*
 * Keeps shared game state: whether a game is running, whose turn it is, whether someone is
 * casting, auction data, interruptible actions and kicked players. Most of it converts to and from
 * a Photon Hashtable under short string keys. The turn and casting setters raise change events
 * only on real changes, so Deserialize can apply a full snapshot and listeners hear only what
 * differs. Collection setters store copies, and the getters recreate a null field on demand.
 */
namespace Teldelix.Dalvatia.Gameplay
{
    using System;
    using System.Collections.Generic;
    using ExitGames.Client.Photon;
    using Models;

    public sealed class GameStateData
    {
        private static readonly string IN_GAME = "_ig";
        private static readonly string PLAYER_TURN = "_cpt";
        private static readonly string AUCTION_DATA = "_ad";
        private static readonly string INTERRUPTIBLE_ACTIONS = "_ia";
        private static readonly string KICKED_PLAYER_LIST = "_kpl";
        private static readonly string CASTING = "_cst";
        
        private List<Guid> _kickedPlayers;
        private List<InteruptableAction> _interruptibleActions;
        private Dictionary<string, object> _auctionData;
        private Guid _currentPlayersTurn;
        private bool _isSomeoneCasting;

        public event Action<Guid> PlayersTurnChanged;
        public event Action<bool> CastingStateChanged;

        public GameStateData()
        {
            _interruptibleActions = new List<InteruptableAction>();
            _auctionData = new Dictionary<string, object>();
        }

        public bool InGame { get; set; }

        public bool IsSomeoneCasting
        {
            get
            {
                return _isSomeoneCasting;
            }
            set
            {
                // Equal values return early, so repeated sets, or Deserialize of an unchanged
                // flag, raise no CastingStateChanged.
                if (value == _isSomeoneCasting)
                {
                    return;
                }
                _isSomeoneCasting = value;
                if (CastingStateChanged != null)
                {
                    CastingStateChanged(_isSomeoneCasting);
                }
            }
        }

        public Guid CurrentPlayersTurn
        {
            get
            {
                return _currentPlayersTurn;
            }
            set
            {
                if (_currentPlayersTurn.Equals(value))
                {
                    return;
                }
                _currentPlayersTurn = value;
                // A change to Guid.Empty is stored without raising the event.
                if (!_currentPlayersTurn.Equals(Guid.Empty) && PlayersTurnChanged != null)
                {
                    PlayersTurnChanged(_currentPlayersTurn);
                }
            }
        }

        public List<Guid> KickedPlayers
        {
            get
            {
                // Created lazily and has no setter, so callers add and remove entries on the
                // returned list. Serialize does not write it.
                return _kickedPlayers ?? (_kickedPlayers = new List<Guid>());
            }
        }

        public Dictionary<string, object> AuctionData
        {
            get { return _auctionData ?? (_auctionData = new Dictionary<string, object>()); }
            set
            {
                // Stores a shallow copy, so later changes to the passed dictionary do not reach
                // this object. Null clears the field, and the getter then builds an empty one.
                _auctionData = value != null ? new Dictionary<string, object>(value) : null;
            }
        }

        public List<InteruptableAction> InterruptibleActions
        {
            get
            {
                return _interruptibleActions ?? (_interruptibleActions = new List<InteruptableAction>());
            }
            set
            {
                _interruptibleActions = value != null ? new List<InteruptableAction>(value) : null;
            }
        }

        public Hashtable Serialize()
        {
            var data = new Hashtable();
            data.Add(IN_GAME, InGame);
            data.Add(CASTING, IsSomeoneCasting);
            data.Add(PLAYER_TURN, CurrentPlayersTurn.ToString());
            // The auction dictionary itself, not a copy, goes into the table.
            if (_auctionData != null)
            {
                data[AUCTION_DATA] = _auctionData;
            }
            if (_interruptibleActions != null)
            {
                // Actions go under the string keys "0", "1" and so on in list order, each as a
                // copy of its serialized dictionary.
                var actions = new Dictionary<string, object>(_interruptibleActions.Count);
                for (var i = 0; i < _interruptibleActions.Count; i++)
                {
                    var action = _interruptibleActions[i].Serialize();
                    actions.Add(i.ToString(), new Dictionary<string, object>(action));
                }
                data[INTERRUPTIBLE_ACTIONS] = actions;
            }
            return data;
        }

        public void Deserialize(Hashtable source)
        {
            // These call Clear through the properties, which recreate either field if it is null.
            AuctionData.Clear();
            InterruptibleActions.Clear();
            if (source.ContainsKey(IN_GAME))
            {
                // These are direct casts, so a value of another type throws InvalidCastException.
                InGame = (bool)source[IN_GAME];
            }
            if (source.ContainsKey(CASTING))
            {
                IsSomeoneCasting = (bool)source[CASTING];
            }
            if (source.ContainsKey(PLAYER_TURN))
            {
                var rawGuid = (string)source[PLAYER_TURN];
                var newGuid = new Guid(rawGuid);
                if (!newGuid.Equals(CurrentPlayersTurn))
                {
                    // The setter already raises PlayersTurnChanged for a nonempty Guid, so the
                    // explicit call below raises it only for an empty Guid.
                    CurrentPlayersTurn = newGuid;
                    if (newGuid.Equals(Guid.Empty) && PlayersTurnChanged != null)
                    {
                        PlayersTurnChanged(CurrentPlayersTurn);
                    }
                }
            }
            if (source.ContainsKey(AUCTION_DATA))
            {
                // A value that is not a Dictionary<string, object> becomes null here, so
                // AuctionData reads as empty next time.
                AuctionData = source[AUCTION_DATA] as Dictionary<string, object>;
            }
            if (source.ContainsKey(INTERRUPTIBLE_ACTIONS))
            {
                var actions = source[INTERRUPTIBLE_ACTIONS] as Dictionary<string, object>;
                if (actions != null)
                {
                    foreach (var action in actions)
                    {
                        // Writes to the field directly; it is non-null because
                        // InterruptibleActions.Clear above recreated it. Entries are taken in the
                        // dictionary's enumeration order, and the numeric keys are not parsed.
                        _interruptibleActions.Add(new InteruptableAction(action.Value as Dictionary<string, object>));
                    }
                }
            }
        }
    }
}
