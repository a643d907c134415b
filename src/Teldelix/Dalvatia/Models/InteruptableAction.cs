namespace Teldelix.Dalvatia.Models
{
	using System;
	using System.Collections.Generic;
	using Teldelix.Dalvatia.Defines;
	using Teldelix.Dalvatia.Gameplay.Cards;

	/// <summary>
	/// A reaction window: an action other players may answer with a card before it takes effect.
	/// </summary>
	public class InteruptableAction
	{
		public enum eInteruptableActionType
		{
			BuyStamp,
			SneakySwapper,
			CardPlayed
		}

		private const string ID = "id";
		private const string SOURCE = "sourcePlayerId";
		private const string WAIT_TIME = "waitTime";
		private const string GAME_DATA = "gameData";
		private const string GAME_EVENT = "gameEvent";
		private const string ACTION_TYPE = "actionType";
		private const string CARD_ACTION_TYPE = "cardActionType";
		private const string TARGETS = "targetPlayers";
		private const string WAITING = "waitingOnPlayers";
		private const string PLAYABLE_CARDS = "playableCards";

		public Guid id;
		public Guid sourcePlayerId;
		public float waitTime;
		public GameData gameData;
		public GameEvents.Host gameEvent;
		public eInteruptableActionType actionType;
		public Card.eActionType cardActionType = Card.eActionType.Unknown;
		public List<Guid> targetPlayers = new List<Guid>();
		public List<Guid> waitingOnPlayers = new List<Guid>();
		public List<int> playableCards = new List<int>();

		public InteruptableAction()
		{
		}

		public InteruptableAction(IDictionary<string, object> source)
		{
			var data = new GameData(source);
			id = data.GetAsGuid(ID);
			sourcePlayerId = data.GetAsGuid(SOURCE);
			waitTime = data.GetData<float>(WAIT_TIME);
			gameData = new GameData(data.GetData<IDictionary<string, object>>(GAME_DATA));
			gameEvent = data.GetData<GameEvents.Host>(GAME_EVENT);
			actionType = data.GetData<eInteruptableActionType>(ACTION_TYPE);
			cardActionType = data.GetData<Card.eActionType>(CARD_ACTION_TYPE);
			targetPlayers = GameData.ToGuids(data.GetData<string[]>(TARGETS));
			waitingOnPlayers = GameData.ToGuids(data.GetData<string[]>(WAITING));
			playableCards = new List<int>(data.GetData<int[]>(PLAYABLE_CARDS) ?? new int[0]);
		}

		public IDictionary<string, object> Serialize()
		{
			return new Dictionary<string, object>
			{
				{ ID, id.ToString() },
				{ SOURCE, sourcePlayerId.ToString() },
				{ WAIT_TIME, waitTime },
				{ GAME_DATA, gameData != null ? new Dictionary<string, object>(gameData.AsDictionary) : new Dictionary<string, object>() },
				{ GAME_EVENT, (int)gameEvent },
				{ ACTION_TYPE, (int)actionType },
				{ CARD_ACTION_TYPE, (int)cardActionType },
				{ TARGETS, GameData.ToStrings(targetPlayers) },
				{ WAITING, GameData.ToStrings(waitingOnPlayers) },
				{ PLAYABLE_CARDS, playableCards.ToArray() }
			};
		}
	}
}
