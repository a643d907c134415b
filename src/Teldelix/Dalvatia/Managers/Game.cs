/*
 * Lazily creates one shared Game that holds session state: the player manager, game state data,
 * the local player's id, dice overrides and the game-over and ready flags. LastRoomName and
 * ClientId are cached in fields and mirrored to the GameController's PrefsManager, so they outlive
 * ClearGameData, which only resets per-match data.
 */
using System;

using Teldelix.Combustion;
using Teldelix.Combustion.Collections;
using Teldelix.Combustion.Utilities;
using Teldelix.Dalvatia.Gameplay;

namespace Teldelix.Dalvatia.Managers
{
	public class Game
	{
		#region Singleton
		private static Game _gameManager;
		private Player _player;
		
		public readonly EventObserverArg1<bool> Paused = new EventObserverArg1<bool>();

		public Guid playerId;
		public int forcedDieRoll;
		public bool forceDiceDoubles;
		public bool isGameOver;
		public bool sentReadyEvent;
		
		/// <summary>
		/// The instance is created on first access, and the private constructor makes this the only
		/// way to get one.
		/// </summary>
		public static Game inst { get { return _gameManager ?? (_gameManager = new Game()); } }
		#endregion
		
		private GameStateData _gameStateData;

		private string _lastRoomName;
		private Guid _clientId;
		
		private Game()
		{
			playerManager = new PlayerManager();
			_gameStateData = new GameStateData();
		}
		
		public GameStateData StateData
		{
			get { return _gameStateData; }
			set { _gameStateData = value; }
		}
		
		public string LastRoomName
		{
			get
			{
				// While the cache is empty, each get reads prefs again, and the out parameter
				// writes straight into the field.
				if (string.IsNullOrEmpty(_lastRoomName))
					SingletonMonoBehaviour<GameController>.Instance.PrefsManager.GetString(GameDefines.Connectivity.LastRoomName, out _lastRoomName);
				return _lastRoomName;
			}
			set
			{
				_lastRoomName = value;
				// A null or empty name removes the stored key instead of saving an empty string.
				if (string.IsNullOrEmpty(_lastRoomName))
					SingletonMonoBehaviour<GameController>.Instance.PrefsManager.Remove(GameDefines.Connectivity.LastRoomName);
				else
					SingletonMonoBehaviour<GameController>.Instance.PrefsManager.SetString(GameDefines.Connectivity.LastRoomName, _lastRoomName);
			}
		}

		public Guid ClientId
		{
			get
			{
				// Guid.Empty means not loaded yet; a stored string is parsed with new Guid, which
				// throws on a malformed value.
				if (!_clientId.Equals(Guid.Empty))
					return _clientId;

				string clientId;
				if (SingletonMonoBehaviour<GameController>.Instance.PrefsManager.GetString(GameDefines.Connectivity.ClientId, out clientId))
					_clientId = new Guid(clientId);

				return _clientId;
			}
			set
			{
				_clientId = value;
				if (_clientId.Equals(Guid.Empty))
					SingletonMonoBehaviour<GameController>.Instance.PrefsManager.Remove(GameDefines.Connectivity.ClientId);
				else
					SingletonMonoBehaviour<GameController>.Instance.PrefsManager.SetString(GameDefines.Connectivity.ClientId, _clientId.ToString());
			}
		}

		public PlayerManager playerManager
		{
			get;
			private set;
		}

		public Player player
		{
			// The result is cached after the first lookup, so changing playerId has no effect
			// until ClearGameData nulls _player.
			get { return _player ?? (_player = playerManager[playerId]); }
		}
		
		public void ClearGameData()
		{
			isGameOver			= false;
			playerId			= Guid.Empty;
			forcedDieRoll		= 0;
			forceDiceDoubles	= false;
			_gameStateData		= new GameStateData();
			_player				= null;

			// The PlayerManager object is kept and only its Players collection is emptied;
			// ClientId and LastRoomName are left untouched.
			playerManager.Players.Clear();
		}
	}
}
