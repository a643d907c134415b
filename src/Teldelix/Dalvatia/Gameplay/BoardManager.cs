using System;
using System.Collections.Generic;
using Teldelix.Combustion.Utilities;
using Teldelix.Dalvatia.Behaviours;
using Teldelix.Dalvatia.Defines;
using Teldelix.Dalvatia.Managers;
using Teldelix.Dalvatia.Models;
using UnityEngine;

namespace Teldelix.Dalvatia.Gameplay {
	/// <summary>
	/// Owns the instantiated board and player tokens; Dispose destroys them, so callers must not
	/// keep references past it. Spaces are linked by NextId, and the walk helpers follow that
	/// chain.
	/// </summary>
	public sealed class BoardManager : IDisposable {
		public event Action<int> SpaceModified;
		public event Action BoardModified;

		public int FirstClassPassportCount {
			get { return _firstClassPassportCount; }
		}

		public BoardBehaviour BoardBehaviour {
			get { return _gameBoard; }
		}

		private bool _disposed;
		private BoardBehaviour _gameBoard;

		/// <summary>
		/// Keyed by player id; a player without an entry (e.g. a spectator) has no token on the
		/// board.
		/// </summary>
		private readonly IDictionary<Guid, PlayerToken> _tokens = new Dictionary<Guid, PlayerToken>(new GenericEqualityComparer<Guid>());

		// Index map of our spaces using the space's Id as the key.
		private readonly IDictionary<int, BoardSpace> _spaceMap = new Dictionary<int, BoardSpace>(new GenericEqualityComparer<int>());

		// Map of our property groups to their set info.
		private readonly IDictionary<PropertyGroup, PropertySetInfo> _propertySetMap = new Dictionary<PropertyGroup, PropertySetInfo>(new GenericEqualityComparer<PropertyGroup>());

		// Map of our property passports - the passport Id is the key; the passport is the value.
		private readonly IDictionary<int, PropertyPassport> _passportMap = new Dictionary<int, PropertyPassport>(new GenericEqualityComparer<int>());

		// The number of First Class passports intentionally left on the board (NOTE: There is no property relationship).
		private int _startingFirstClassPassportCount;

		// The number of remaining First Class passports (i.e. free inning passports).
		private int _firstClassPassportCount;

		// The id of the currently active player whose turn it is.
		private Guid _activePlayerId = Guid.Empty;

		public BoardManager() { }

		public void Dispose() {
			// Dispose is idempotent; a second call does nothing.
			if (_disposed) {
				return;
			}

			_firstClassPassportCount = 0;
			_spaceMap.Clear();
			_propertySetMap.Clear();
			_passportMap.Clear();

			if (_gameBoard != null) {
				UnityEngine.Object.Destroy(_gameBoard.gameObject);
				_gameBoard = null;
			}

			foreach (PlayerToken token in _tokens.Values) {
				if (token != null) {
					UnityEngine.Object.Destroy(token.gameObject);
				}
			}
			_tokens.Clear();

			_disposed = true;
		}

		/// <summary>
		/// Keys in boardData must be unique: Dictionary.Add throws on a duplicate space, group or
		/// passport id.
		/// </summary>
		public void Initialize(BoardSpaceData boardData, BoardBehaviour gameBoardPrefab, IEnumerable<Player> players, PlayerToken[] playerTokenPrefabs, CameraAnimation camera) {
			_startingFirstClassPassportCount = boardData.firstClassPassportCount;

			_gameBoard = UnityEngine.Object.Instantiate(gameBoardPrefab);
			foreach (BoardSpace space in boardData.spaces) {
				_spaceMap.Add(space.Id, space);
			}
			foreach (PropertySetInfo propertySet in boardData.propertySets) {
				_propertySetMap.Add(propertySet.Group, propertySet);
			}
			foreach (PropertyPassport passport in boardData.passports) {
				_passportMap.Add(passport.Id, passport);
			}

			// Tokens are assigned by player order, so playerTokenPrefabs needs at least as many
			// entries as players or indexing throws.
			int iter = 0;
			foreach (Player player in players) {
				PlayerToken playerToken = UnityEngine.Object.Instantiate(playerTokenPrefabs[iter++]);
				player.token = playerToken;
				_tokens.Add(player.id, playerToken);
			}

			// Runs last because it needs the board instance and every token registered.
			ResetBoard();
		}

		public void DispatchBoardUpdated() {
			if (BoardModified != null) {
				BoardModified();
			}
		}

		/*
		 * This method sets up the local game board after kicks, etc. Before updating, it removes kicked players tokens and 
		 * and ensures passports that have been purchased are returned.
		 */
		public void SyncBoardWithPlayerData() {

			// -----------------------
			// Remove kicked players.
			List<Guid> kicked = Game.inst.StateData.KickedPlayers;
			// Each kicked player is handled once here: their token is destroyed and removed from
			// _tokens, so the ContainsKey check skips them on later syncs.
			for (int i = 0; i < kicked.Count; i++) {

				// Player didn't have a token. This may mean they are a spectator.
				if (!_tokens.ContainsKey(kicked[i])) {
					continue;
				}

				Player player = Game.inst.playerManager[kicked[i]];
				if (player == null) {
					continue;
				}

				PlayerToken token = _tokens[kicked[i]];
				BoardSpace space = GetSpaceAtIndex(player.PositionId);
				SpaceBehaviour spaceBehaviour = GetSpaceBehaviourAtIndex(player.PositionId);

				if (space == null) {
					continue;
				}

				if (spaceBehaviour == null) {
					continue;
				}

				switch (space.Type) {

				// If city space occupied by kicked member, check the ownership of the space that was kicked from.
				case SpaceType.CITY:

					// A city space's passport is still on the board only when no player owns it;
					// the space animation is stopped only in that case.
					int passportId = GetPassportIdByPropertyIndex(player.PositionId);
					Guid result = Game.inst.playerManager.GetOwnerIdForPassport(passportId);

					// Kicked players space Origin is set as the token spot. Stop animation since they are no longer here.
					if (Guid.Empty.Equals(result)) {
						spaceBehaviour.StopAnimation();
					}
					break;

				case SpaceType.CHANCE:
				case SpaceType.DALVATIA:
				case SpaceType.AIRPORT:
				case SpaceType.FIRST_CLASS:
					spaceBehaviour.StopAnimation();
					break;

				case SpaceType.JAIL:
					JailSpaceBehaviour jail = spaceBehaviour as JailSpaceBehaviour;
					bool playersInJail = false;

					// Check for another player that currently occupies the space. If found, they should 
					// not incur the favors animation since they are still there.
					foreach (Guid id in spaceBehaviour._tokenSpots) {
						// Empty spots and the kicked player's own spot do not count as occupants.
						if (id.Equals(Guid.Empty) || id.Equals(kicked[i])) {
							continue;
						}
						playersInJail = true;
						break;
					}

					if (!playersInJail) {
						jail.PerformEffectAnimation(false);
					}

					break;
				}

				// Remove kicked player from the occupants collection and destroy their token.
				for (int j = 0; j < spaceBehaviour._tokenSpots.Length; j++) {
					if (spaceBehaviour._tokenSpots[j].Equals(kicked[i])) {
						spaceBehaviour._tokenSpots[j] = Guid.Empty;
					}
				}
				UnityEngine.Object.Destroy(token.gameObject);
				_tokens.Remove(kicked[i]);
			}

			// -------------------
			// Sync passport info
			foreach (BoardSpace space in _spaceMap.Values) {

				if (space.Type != SpaceType.CITY)
					continue;

				// Cities with no linked passport (-1) have nothing to show or hide.
				int passportId = GetPassportIdByPropertyIndex(space.Id);
				if (passportId == -1)
					continue;

				PassportSpaceBehaviour passportSpace = _gameBoard.GetSpaceById(space.Id) as PassportSpaceBehaviour;
				if (passportSpace == null) {
					continue;
				}

				Guid result = Game.inst.playerManager.GetOwnerIdForPassport(passportId);
				// True when the passport is unowned, which is when it should be visible on the
				// board.
				bool hasOwner = Guid.Empty.Equals(result);

				// If there is no owner then this passport is available and needs to show.
				if (passportSpace.PassportVisible != hasOwner)
					passportSpace.PassportVisible = hasOwner;
			}
		}

		/// <summary>
		/// Only PassportStamp transfers touch the board; a transfer where neither side is the bank
		/// changes nothing here.
		/// </summary>
		public void UpdateBoardWithETransferData(ETransferData data) {
			// Update the board with any relevant passport transfers.
			for (int i = 0; i < data.Count; i++) {
				if (data[i].transferType == ETransferData.TransferType.PassportStamp) {
					// Id of Guid.Empty for receiver means the passport goes back to the bank.
					if (data[i].receiver.Equals(Guid.Empty)) {
						ReturnPassport(data[i].value);
					}
					// Id of Guid.Empty for sender means the bank is paying the player.
					else if (data[i].sender.Equals(Guid.Empty)) {
						RemovePassport(data[i].value);
					}
				}
			}
		}

		public void ReturnPassport(int passportId) {

			// Handle first class passports separately since they are not tethered to a specific property.
			if (passportId == PropertyPassport.FIRST_CLASS_ID) {
				_firstClassPassportCount++;

				// Ensure FC passport count does not exceed starting value.
				_firstClassPassportCount = Mathf.Min(_firstClassPassportCount, _startingFirstClassPassportCount);
			}

			// All other Passports are tied to a certain property on the board.
			else {
				int propertyPosition = GetPropertyIndexByPassportId(passportId);

				PassportSpaceBehaviour pfSpaceBehaviour = _gameBoard.GetSpaceById(propertyPosition) as PassportSpaceBehaviour;
				if (pfSpaceBehaviour != null) {
					pfSpaceBehaviour.PassportVisible = true;
				}

				if (BoardModified != null) {
					BoardModified();
				}
			}
		}

		/// <summary>
		/// Returns false only when no First Class passport is left; property passports always
		/// report true, even if no space matches.
		/// </summary>
		public bool RemovePassport(int passportId) {

			// Handle first class passports separately since they are not tethered to a specific property.
			if (passportId == PropertyPassport.FIRST_CLASS_ID) {
				if (_firstClassPassportCount == 0) {
					return false; // no more First Class passports available on board.
				}

				_firstClassPassportCount--;

				// Ensure passport count remains above 0.
				_firstClassPassportCount = Mathf.Max(0, _firstClassPassportCount);
			}

			// All other Passports are tied to a certain property on the board.
			else {
				int propertyPosition = GetPropertyIndexByPassportId(passportId);

				PassportSpaceBehaviour pfSpaceBehaviour = _gameBoard.GetSpaceById(propertyPosition) as PassportSpaceBehaviour;
				if (pfSpaceBehaviour != null) {
					pfSpaceBehaviour.PassportVisible = false;
				}

				if (BoardModified != null) {
					BoardModified();
				}
			}

			return true;
		}

		public void PlayerTurnStarted(Guid player) {

			// don't proceed if the player has not changed.
			if (player != _activePlayerId) {

				// stop animation on previous player token.
				if (_activePlayerId != Guid.Empty) {
					Player activePlayer = Game.inst.playerManager[_activePlayerId];

					if (activePlayer != null) {
						int previousPositionId = Game.inst.playerManager[_activePlayerId].PositionId;

						if (_gameBoard.ParkingAvailable(previousPositionId)) {
							// Parking happens before the new player is placed so the previous
							// token leaves its active spot first.
							_gameBoard.ParkPlacedPlayer(previousPositionId); //always check to see if player is on corner space or in jail before stopping their animation state.
						}

					}
				}

				int positionId = Game.inst.playerManager[player].PositionId;
				_gameBoard.PlacePlayer(positionId, player);
				_activePlayerId = player;

				if (BoardModified != null) {
					BoardModified();
				}
			}
		}

		public void PlayerTokenMoved(Guid player) {
			// Relies on PreviousPositionId already being updated for this move before this is
			// called.
			int oldPositionId = Game.inst.playerManager[player].PreviousPositionId;
			int newPositionId = Game.inst.playerManager[player].PositionId;

			_gameBoard.RemovePlayer(oldPositionId, player);
			_gameBoard.PlacePlayer(newPositionId, player);

			if (BoardModified != null) {
				BoardModified();
			}
		}

		/// <summary>
		/// Returns true for a group that has no spaces or passports; any unowned or differently
		/// owned passport makes it false.
		/// </summary>
		public bool DoesPlayerOwnPropertyGroup(PropertyGroup group, Player player) {
			foreach (BoardSpace space in _spaceMap.Values) {
				if (space.Group != group) {
					continue;
				}

				foreach (PropertyPassport passport in _passportMap.Values) {
					if (passport.BoardSpaceId != space.Id) {
						continue;
					}

					Player passportOwner = GetOwnerByPassportId(passport.Id);
					if (object.ReferenceEquals(passportOwner, null) || !passportOwner.id.Equals(player.id)) {
						return false; // not owned by this player.
					}
				}
			}
			return true;
		}

		public BoardSpace[] GetBoardSpacesInGroup(PropertyGroup group) {
			List<BoardSpace> spaces = new List<BoardSpace>();
			foreach (BoardSpace space in _spaceMap.Values) {
				if (space.Group == group) {
					spaces.Add(space);
				}
			}
			return spaces.ToArray();
		}

		/// <summary>
		/// First Class passports are excluded since they belong to no property group.
		/// </summary>
		public Dictionary<PropertyGroup, List<PropertyPassport>> GetAllPropertyGroups() {
			Dictionary<PropertyGroup, List<PropertyPassport>> allGroups = new Dictionary<PropertyGroup, List<PropertyPassport>>();

			foreach (PropertyPassport passport in _passportMap.Values) {
				if (passport.PropertyGroup == PropertyGroup.FirstClass) {
					continue;
				}

				if (!allGroups.ContainsKey(passport.PropertyGroup)) {
					allGroups.Add(passport.PropertyGroup, new List<PropertyPassport>());
				}
				allGroups[passport.PropertyGroup].Add(passport);
			}
			return allGroups;
		}

		/// <summary>
		/// Returns -1 when the passport id is unknown.
		/// </summary>
		public int GetPropertyIndexByPassportId(int passportId) {
			PropertyPassport spaceId = null;
			_passportMap.TryGetValue(passportId, out spaceId);
			if (spaceId == null) {
				return -1;
			}
			return spaceId.BoardSpaceId;
		}

		/// <summary>
		/// Any space of type FIRST_CLASS maps to the shared FIRST_CLASS_ID; otherwise -1 when no
		/// passport sits on the space.
		/// </summary>
		public int GetPassportIdByPropertyIndex(int propertyIndex) {
			BoardSpace space = GetSpaceAtIndex(propertyIndex);

			// first class passports are special and not tied to property
			if (space.Type == SpaceType.FIRST_CLASS) {
				return PropertyPassport.FIRST_CLASS_ID;
			}

			foreach (PropertyPassport passport in _passportMap.Values) {
				if (passport.BoardSpaceId == propertyIndex) {
					return passport.Id;
				}
			}

			return -1;
		}

		public PropertySetInfo GetPropertySetInfo(PropertyGroup propertyGroup) {
			if (_propertySetMap.ContainsKey(propertyGroup)) {
				return _propertySetMap[propertyGroup];
			}
			return null;
		}

		// Scans the board between (StartPos + 1) and (StartPos + length) and returns the world positions
		// of the corner spaces and the destination space as an array.
		public List<Vector3> GetSpacePositions(int startPos, int length) {
			List<Vector3> spacePositions = new List<Vector3>();

			BoardSpace currSpace = _spaceMap[startPos];

			// Iterate and track all the positions.
			for (int i = 0; i < length; i++) {
				currSpace = _spaceMap[currSpace.NextId];
				if (currSpace.IsCornerSpace || i == length - 1) {
					SpaceBehaviour spaceBehav = _gameBoard.GetSpaceById(currSpace.Id);
					spacePositions.Add(spaceBehav.GetSpotPosition(TokenSpot.VISIT));
				}
			}

			return spacePositions;
		}

		public List<SpaceBehaviour> GetSpacePositionsBetween(int startPos, int endPos) {
			// Scans the board between StartPos and EndPos and returns the space behaviours
			// of the spaces as a list.
			List<SpaceBehaviour> spacePositions = new List<SpaceBehaviour>();

			// Begin building the path from the start space.
			if (startPos < 0 || endPos < 0 || endPos > _spaceMap.Count - 1) {
				return spacePositions;
			}

			BoardSpace currSpace = _spaceMap[startPos];
			spacePositions.Add(_gameBoard.GetSpaceById(currSpace.Id));

			if (currSpace != null) {
				BoardSpace nextSpace = _spaceMap[currSpace.NextId];
				// Stops at endPos, or when a space links to itself; the start space is always
				// included.
				while (nextSpace != null && (currSpace.Id != nextSpace.Id && currSpace.Id != endPos)) {
					currSpace = nextSpace;
					SpaceBehaviour behav = _gameBoard.GetSpaceById(currSpace.Id);
					behav.isCornerSpace = currSpace.IsCornerSpace;
					behav.laneAnchor = currSpace.LaneAnchor;
					spacePositions.Add(behav);

					nextSpace = _spaceMap[currSpace.NextId];
				}
			}

			return spacePositions;
		}

		/// <summary>
		/// Requires posId to exist in the space map; a non-passport space is ignored.
		/// </summary>
		public void UpdateRentTag(int posId, int visitorFee) {
			BoardSpace spaceBehav = _spaceMap[posId];
			PassportSpaceBehaviour passport = _gameBoard.GetSpaceById(spaceBehav.Id) as PassportSpaceBehaviour;
			if (passport != null) {
				passport.RentTagValue = visitorFee.ToString();
			}
		}

		public List<int> GetSpaceIdsBetween(int startPos, int length) {
			List<int> spaceIds = new List<int>();

			BoardSpace currSpace = _spaceMap[startPos];

			// Iterate and track all the spaces.
			for (int i = 0; i < length; i++) {
				currSpace = _spaceMap[currSpace.NextId];
				spaceIds.Add(currSpace.Id);
			}

			return spaceIds;
		}

		/// <summary>
		/// Counts steps forward along NextId, wrapping past the last space, so start 38 to end 2 on
		/// a 40-space loop gives 4. Returns -1 when either end is out of range.
		/// </summary>
		public int GetLengthBetweenIds(int startPos, int endPos) {
			int num = 0;
			if (startPos < 0 || endPos < 0 || endPos > _spaceMap.Count - 1) {
				return -1;
			}

			BoardSpace currSpace = _spaceMap[startPos];
			while (currSpace.Id != endPos) {
				currSpace = _spaceMap[currSpace.NextId];
				num++;
			}
			return num;
		}

		// Places every token on its player's current space.
		public void ResetBoard() {
			_firstClassPassportCount = _startingFirstClassPassportCount;

			// Does a "start at" animation play for each token.
			SpaceBehaviour startingSpace = _gameBoard.GetSpaceById(0);
			foreach (KeyValuePair<Guid, PlayerToken> pair in _tokens) {
				// turnIndex is cast to a TokenSpot so each player gets a distinct spot on the
				// space.
				_gameBoard.PlacePlayer(Game.inst.playerManager[pair.Key].PositionId, pair.Key, (TokenSpot)Game.inst.playerManager[pair.Key].turnIndex);
				pair.Value.InitializeStartingSpace(startingSpace);
			}

            //Also trigger the board updated event
		    if (BoardModified != null)
		        BoardModified();
		}

		/// <summary>
		/// Follows NextId length times, so it wraps around the board; length 0 returns startPos.
		/// </summary>
		public int GetDestinationIndex(int startPos, int length) {
			BoardSpace currSpace = _spaceMap[startPos];

			// Iterate to find the destination.
			for (int i = 0; i < length; i++) {
				currSpace = _spaceMap[currSpace.NextId];
			}

			return currSpace.Id;
		}

		public BoardSpace GetSpaceAtIndex(int index) {
			BoardSpace space = null;
			_spaceMap.TryGetValue(index, out space);
			return space;
		}

		public SpaceBehaviour GetSpaceBehaviourAtIndex(int index) {
			SpaceBehaviour space = null;
			space = _gameBoard.GetSpaceById(index);
			// Copies corner and lane data onto the behaviour so callers see current board data.
			BoardSpace boardSpace = _spaceMap[space.id];
			space.isCornerSpace = boardSpace.IsCornerSpace;
			space.laneAnchor = boardSpace.LaneAnchor;
			return space;
		}

		/// <summary>
		/// Only spaces passed or landed on count; the start space is never checked.
		/// </summary>
		public bool WillPassGo(int startPos, int length) {
			if (length < 1) {
				return false;
			}
			bool change = false;
			BoardSpace currSpace = _spaceMap[startPos];
			for (int i = 0; i < length; i++) {
				currSpace = _spaceMap[currSpace.NextId];
				if (currSpace == null) {
					break;
				}
				if (currSpace.Type == SpaceType.GO) {
					change = true;
					break;
				}
			}
			return change;
		}

		public void RedistributePlayerPassports(Player player) {

			if (player != null) {
				// Add all the player's properties back into the available pool.
				foreach (int foundId in player.passports) {
					ReturnPassport(foundId);
				}

				if (BoardModified != null) {
					BoardModified();
				}
			}
		}

		public int GetSpaceIdForSpaceType(SpaceType spaceType) {
			int found = -1;

			foreach (KeyValuePair<int, BoardSpace> pair in _spaceMap) {
				// Returns the first match by dictionary order, or -1 when no space has that type.
				if (pair.Value.Type == spaceType) {
					found = pair.Value.Id;
					break;
				}
			}

			return found;
		}

		public SpaceBehaviour GetSpaceBehaviourForType(SpaceType spaceType) {
			SpaceBehaviour found = null;

			foreach (KeyValuePair<int, BoardSpace> pair in _spaceMap) {
				if (pair.Value.Type == spaceType) {
					found = GetSpaceBehaviourAtIndex(pair.Value.Id);
					break;
				}
			}

			return found;
		}

		public Player GetOwnerByPassportId(int passportId) {
			Player foundPlayer = null;

			// Returns the first player holding the passport, or null when it is unowned.
			foreach (Player candidate in Game.inst.playerManager.Players) {
				if (candidate.passports.Contains(passportId)) {
					foundPlayer = candidate;
					break;
				}
			}
			return foundPlayer;
		}

		public PropertyPassport GetPropertyPassport(int passportId) {
			if (_passportMap == null) {
				return null;
			}
			if (!_passportMap.ContainsKey(passportId)) {
				return null;
			}
			return _passportMap[passportId];
		}

		public List<PropertyPassport> GetPropertyPassports(List<int> passportIds) {
			List<PropertyPassport> passports = new List<PropertyPassport>();
			if (_passportMap != null) {
				foreach (int id in passportIds) {
					foreach (KeyValuePair<int, PropertyPassport> pair in _passportMap) {
						if (pair.Value.Id == id) {
							passports.Add(pair.Value);
							break;
						}
					}
				}
			}
			return passports;
		}
	}
}
