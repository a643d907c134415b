/*
 * Holds one player's game state and converts it to and from a string-keyed dictionary whose keys
 * are the constants below. Serialize writes every synced field, with the three integer lists as
 * int arrays. Update(IDictionary) applies only the keys that are present, so a partial dictionary
 * changes only those fields, while Update(Player) copies every synced field from another instance.
 * The stamp methods treat passports as a stack whose top is the last element. The stamp mutators,
 * SetPlayableCards and both Update overloads raise PlayerUpdated(true) afterwards. passGoCount,
 * isTimerExpired, token and interruptibleCoroutine are never serialized or copied.
 */
using System;
using System.Collections.Generic;
using ExitGames.Client.Photon;
using Teldelix.Dalvatia.Gameplay;
using UnityEngine;

public class Player
{
    /// <summary>
    /// Keys shared by Serialize and Update(IDictionary). Changing a value means dictionaries
    /// written with the old key are no longer read back into that field.
    /// </summary>
    public const string ID = "id";
    public const string AI = "ai";
    public const string TURN_INDEX = "turnIndex";
    public const string NAME = "name";
    public const string TOKEN_INDEX = "tokenIndex";
    public const string MONEY = "money";
    public const string POSITION_INDEX = "positionIndex";
    public const string PREVIOUS_POSITION_INDEX = "previousPositionIndex";
    public const string DOUBLES_ROLLED = "doublesRolled";
    public const string IN_JAIL = "inJail";
    public const string IS_WINNER = "isWinner";
    public const string FAILED_JAIL_BREAKS = "failedJailBreaks";
    public const string PASSPORTS = "passports";
    public const string CARDS = "cards";
    public const string PLAYABLE_CARDS = "playableCards";
    public const string READY = "ready";
    public const string CASTING = "casting";
    public const string START_TURN_DALVATIA_CARD_INSTANCE = "START_TURN_DALVATIA_CARD_INSTANCE";

    /// <summary>
    /// Stays Guid.Empty unless the dictionary constructor finds ID. Neither Update overload touches
    /// it, so an existing player's id never changes after construction.
    /// </summary>
    public Guid id = Guid.Empty;
    public bool isAI = false;
    public int turnIndex = -1;
    public string name = string.Empty;
    public int tokenIndex = -1;
    /// <summary>
    /// Starting balance for a new player, replaced whenever MONEY is present in Update.
    /// </summary>
    public int money = 1500;
    public int passGoCount = 0;
    public int consecutiveDoublesRolled = 0;
    public bool inJail = false;
    public bool isWinner = false;
    public int failedJailBreakAttempts = 0;
    public bool inStartTurnDalvatiaCardInstance = false;
    public bool isTimerExpired = true;
	/// <summary>
	/// Backing fields for PositionId and PreviousPositionId. Serialize and both Update overloads
	/// read or write them directly, which bypasses the setter's shift of the current index into the
	/// previous one.
	/// </summary>
	private int _previousPositionIndex = 0;
	private int _positionIndex = 0;
	/// <summary>
	/// Stamp ids kept as a stack: the last element is the top.
	/// </summary>
	public List<int> passports = new List<int>();
	public List<int> cards = new List<int>();
	public List<int> playableCards = new List<int>();
	public bool isCasting = false;
	public bool isReady = false;
	/// <summary>
	/// Scene-side references that are never serialized and never copied by Update.
	/// </summary>
	public PlayerToken token;
	public UnityEngine.Coroutine interruptibleCoroutine;

    public Player() { }

    /// <summary>
    /// ID must hold a Guid string, because the value is cast to string before parsing. Every other
    /// key is then applied through Update.
    /// </summary>
    public Player(IDictionary<string, object> data)
    {
        if (data.ContainsKey(ID))
        {
            this.id = new Guid((string)data[ID]);
        }

        // No handler can be attached while the constructor runs, so the PlayerUpdated raised
        // inside Update reaches nobody here.
        this.Update(data);
    }

    public event Action<bool> PlayerUpdated;

	/// <summary>
	/// Setting first moves the current index into the previous one. For example, at 5, setting 12
	/// leaves PositionId 12 and PreviousPositionId 5. Setting the same value twice makes both
	/// equal. No PlayerUpdated is raised.
	/// </summary>
	public int PositionId 
	{
		get { 
			return _positionIndex;
		}

		set {
			_previousPositionIndex = _positionIndex;
			_positionIndex = value;
		}
	}
	/// <summary>
	/// Write-only. Stores the caller's list reference instead of copying its items, so later
	/// changes to that list show up in playableCards, and then notifies listeners.
	/// </summary>
	public List<int> SetPlayableCards 
	{
		set {
			playableCards = value;
			if (PlayerUpdated != null)
			{
				PlayerUpdated(true);
			}
		}
	}


	/// <summary>
	/// Setting this changes only the previous index and leaves PositionId alone.
	/// </summary>
	public int PreviousPositionId 
	{
		get { 
			return _previousPositionIndex;
		}

		set {
			_previousPositionIndex = value;
		}
	}

	/// <summary>
	/// Removes and returns the top stamp. On an empty stack it returns -1 and raises nothing.
	/// Because only values &gt;= 0 are removed, a negative id at the top is returned but stays in
	/// the list.
	/// </summary>
	public int PopTopStamp()
	{
		int stampId = this.PeekTopStamp();
		if (stampId >= 0)
		{
			this.passports.RemoveAt(this.passports.Count - 1);
			if (this.PlayerUpdated != null)
			{
				this.PlayerUpdated(true);
			}
		}
		return stampId;
	}

	/// <summary>
	/// Returns the last element without removing it, e.g. [4, 9] gives 9. It returns -1 when
	/// passports is null or empty.
	/// </summary>
	public int PeekTopStamp()
	{
		int stampId = -1;
		if (this.passports != null && this.passports.Count > 0)
		{
			stampId = this.passports[this.passports.Count-1];
		}
		return stampId;
	}

	/// <summary>
	/// Pushes onto the top of the stack. With updatePlayer false the stamp is added without raising
	/// PlayerUpdated. When passports is null nothing is added and no event is raised.
	/// </summary>
	public void AddStamp(int stampId, bool updatePlayer = true)
    {
		if (this.passports != null) {
			this.passports.Add(stampId);
			if (updatePlayer && PlayerUpdated != null)
			{
				PlayerUpdated(true);
			}
		}
    }

    /// <summary>
    /// Builds a new dictionary on each call. Lists go out as int[] snapshots via ToArray, which is
    /// the type Update(IDictionary) expects when it reads them back with 'as'.
    /// </summary>
    public Dictionary<string, object> Serialize()
    {
        var data = new Dictionary<string, object>();

        data.Add(ID, this.id.ToString());
        data.Add(AI, this.isAI);
        data.Add(TURN_INDEX, this.turnIndex);
        data.Add(NAME, this.name);
        data.Add(TOKEN_INDEX, this.tokenIndex);
        data.Add(MONEY, this.money);
        data.Add(POSITION_INDEX, this._positionIndex);
        data.Add(PREVIOUS_POSITION_INDEX, this._previousPositionIndex);
        data.Add(DOUBLES_ROLLED, this.consecutiveDoublesRolled);
        data.Add(IN_JAIL, this.inJail);
        data.Add(IS_WINNER, this.isWinner);
        data.Add(FAILED_JAIL_BREAKS, this.failedJailBreakAttempts);
        data.Add(PASSPORTS, this.passports.ToArray());
        data.Add(CARDS, this.cards.ToArray());
        data.Add(PLAYABLE_CARDS, this.playableCards.ToArray());
        data.Add(READY, this.isReady);
        data.Add(CASTING, this.isCasting);
        data.Add(START_TURN_DALVATIA_CARD_INSTANCE, this.inStartTurnDalvatiaCardInstance);
        return data;
    }

    /// <summary>
    /// Every scalar read is a direct cast, so a value stored as another type, such as a long for an
    /// int field, throws InvalidCastException.
    /// </summary>
    public void Update(IDictionary<string, object> data)
    {
        // A null dictionary is ignored and raises no event.
        if (data != null)
        {
            if (data.ContainsKey(AI))
            {
                this.isAI = (bool)data[AI];
            }

            if (data.ContainsKey(TURN_INDEX))
            {
                this.turnIndex = (int)data[TURN_INDEX];
            }

            if (data.ContainsKey(NAME))
            {
                this.name = (string)data[NAME];
            }

            if (data.ContainsKey(TOKEN_INDEX))
            {
                this.tokenIndex = (int)data[TOKEN_INDEX];
            }

            if (data.ContainsKey(MONEY))
            {
                this.money = (int)data[MONEY];
            }

            if (data.ContainsKey(POSITION_INDEX))
            {
                this._positionIndex = (int)data[POSITION_INDEX];
            }

            if (data.ContainsKey(PREVIOUS_POSITION_INDEX))
            {
                this._previousPositionIndex = (int)data[PREVIOUS_POSITION_INDEX];
            }

            if (data.ContainsKey(DOUBLES_ROLLED))
            {
                this.consecutiveDoublesRolled = (int)data[DOUBLES_ROLLED];
            }

            if (data.ContainsKey(IN_JAIL))
            {
                this.inJail = (bool)data[IN_JAIL];
            }

            if (data.ContainsKey(IS_WINNER))
            {
                this.isWinner = (bool)data[IS_WINNER];
            }

            if (data.ContainsKey(START_TURN_DALVATIA_CARD_INSTANCE))
            {
                this.inStartTurnDalvatiaCardInstance = (bool)data[START_TURN_DALVATIA_CARD_INSTANCE];
            }

            if (data.ContainsKey(FAILED_JAIL_BREAKS))
            {
                this.failedJailBreakAttempts = (int)data[FAILED_JAIL_BREAKS];
            }

            if (data.ContainsKey(PASSPORTS))
            {
                // Each list is cleared and refilled in place, so references other code holds to it
                // stay valid. A value that is not an int[] becomes null through 'as', and AddRange
                // then throws after the list has already been cleared.
                this.passports.Clear();
                this.passports.AddRange((data[PASSPORTS] as int[]));
            }

            if (data.ContainsKey(CARDS))
            {
                this.cards.Clear();
                this.cards.AddRange((data[CARDS] as int[]));
            }

            if (data.ContainsKey(PLAYABLE_CARDS))
            {
                this.playableCards.Clear();
                this.playableCards.AddRange((data[PLAYABLE_CARDS] as int[]));
            }

            if (data.ContainsKey(READY))
            {
                this.isReady = (bool)data[READY];
            }

            if (data.ContainsKey(CASTING))
            {
                this.isCasting = (bool)data[CASTING];
            }

            // Raised once after all keys are processed, whether or not any key was present.
            if (this.PlayerUpdated != null)
            {
                this.PlayerUpdated(true);
            }
        }
    }

    /// <summary>
    /// Copies list contents rather than references, so later changes to the source's lists do not
    /// affect this player. Both position fields are set directly, which keeps the source's position
    /// history exactly. The id is not copied, and null input is ignored.
    /// </summary>
    public void Update(Player data)
    {
        if (data != null)
        {
            this.isAI = data.isAI;

            this.turnIndex = data.turnIndex;
            this.name = data.name;

            this.tokenIndex = data.tokenIndex;

            this.money = data.money;

            this._positionIndex = data.PositionId;
            this._previousPositionIndex = data.PreviousPositionId;

            this.consecutiveDoublesRolled = data.consecutiveDoublesRolled;

            this.inJail = data.inJail;

            this.isWinner = data.isWinner;

            this.failedJailBreakAttempts = data.failedJailBreakAttempts;

            this.isReady = data.isReady;

            this.isCasting = data.isCasting;

            this.inStartTurnDalvatiaCardInstance = data.inStartTurnDalvatiaCardInstance;

            this.cards.Clear();
            this.cards.AddRange(data.cards);

            this.playableCards.Clear();
            this.playableCards.AddRange(data.playableCards);

            this.passports.Clear();
            this.passports.AddRange(data.passports);

            if (this.PlayerUpdated != null)
            {
                this.PlayerUpdated(true);
            }
        }
    }
}
