/*
 * Lobby screen for the cast display. On wake it fills the join-code label and room code from the
 * network manager, and builds one player-piece selector with an instantiated token for each
 * configured container. On start it shows the current player count. UpdatePlayerPieceName and
 * UpdatePlayerCount are called later to refresh the tiles and the count.
 */
using UnityEngine;
using System.Collections.Generic;
using Teldelix.Dalvatia.UI.Controls;
using System;
using Teldelix.Dalvatia.Managers;
using UnityEngine.UI;
using Teldelix.Dalvatia.Networking;
using Teldelix.Combustion.Localization;
using Teldelix.Localization.Generated;
using Teldelix.Combustion.Utilities;

namespace Teldelix.Dalvatia.UI.Views
{
    public class LobbyCastView : AnimatedView
    {
        //SERIALIZED
        [SerializeField]
		private Text _joinCodeLabel;
		[SerializeField]
		private Text _roomCodeText;
		[SerializeField]
		private Text _playerCountLabel;
        [SerializeField]
        private Text _playerCountText;
        [SerializeField]
        Text _messageText;
        [SerializeField]
        PlayerPieceSelector _playerPieceSelectorPrefab;
        [SerializeField]
        List<GameObject> _playerPieceContainers;
		[SerializeField]
		float _tokenScale = 1f;

		//PRIVATE

        List<PlayerPieceSelector> _playerTokens;
		private NetworkManager _netManager;

		/// <summary>
		/// Write-only property; setting it only updates the room code text.
		/// </summary>
		public String RoomName { set { _roomCodeText.text = value; } }

        protected override void OnViewAwake()
        {
            base.OnViewAwake();

			_netManager = GameController.Instance.NetworkManager;

			// Filled in container order, so entry i sits in container i and has TokenIndex i.
			_playerTokens = new List<PlayerPieceSelector>();
			
			// A local session shows a dash placeholder instead of the localized join-code label.
			if (_netManager.IsLocal)
			{
				_joinCodeLabel.text = "----";
			}
			else
			{
				_joinCodeLabel.text = LocalizationService.GetText(LocaleStringNames.LOBBY_JOINCODE);
			}
			RoomName = _netManager.RoomName;


			// GetPlayerToken must supply a token for every container index; for example, four
			// containers read indices 0 to 3.
			for (int i = 0; i < _playerPieceContainers.Count; ++i)
 			{
 				PlayerPieceSelector instance = Instantiate(_playerPieceSelectorPrefab);
 				// Assigning parent keeps the world position, and the local position, scale and
 				// rotation set right after give the final placement.
 				instance.transform.parent = _playerPieceContainers[i].transform;
 				instance.transform.localPosition = Vector3.zero;
 				instance.transform.localScale = new Vector3(0.5f,0.5f,1);
 				instance.transform.localRotation = Quaternion.identity;
                instance.IsFromCastView = true;
 				_playerTokens.Add(instance);
                _playerTokens[i].TokenIndex = i;
                _playerTokens[i].Player = Guid.Empty;
 				_playerTokens[i].Init();

				TokenControl token = Instantiate(GameController.Instance.GetPlayerToken(i));
				// Passing false keeps the token's local transform relative to its new parent
				// before the scale is applied.
				token.transform.SetParent(_playerTokens[i].TokenContainer, false);
				token.transform.localScale = new Vector3(_tokenScale, _tokenScale, 1);
			}
        }

        protected override void OnViewStart()
        {
            base.OnViewStart();
            int playerCount = Teldelix.Dalvatia.Managers.Game.inst.playerManager.Count;
            string tempText;
            // Zero or one player uses the singular label and two or more use the plural one; for
            // example, 3 players show the plural text next to "3".
            if (playerCount <= 1)
            {
                tempText = LocalizationService.GetText(LocaleStringNames.LOBBY_PLAYER);
            }
            else
            {
                tempText = LocalizationService.GetText(LocaleStringNames.LOBBY_PLAYERS);
            }
            _playerCountLabel.text = tempText;
            _playerCountText.text = playerCount.ToString();
        }

        protected override void OnEnableInput(bool enable)
        {
            
        }

        /// <summary>
        /// Every tile is cleared first, so tiles of players who left or switched token are empty
        /// before the current owners are assigned again.
        /// </summary>
        public void UpdatePlayerPieceName()
        {
            foreach (PlayerPieceSelector tile in _playerTokens)
            {
                tile.UpdatePlayer(Guid.Empty, true);
            }
            foreach (Player player in Teldelix.Dalvatia.Managers.Game.inst.playerManager.Players)
            {
                // Players without a chosen token are skipped, and any other tokenIndex must be
                // below the number of tiles.
                if (player.tokenIndex == -1)
                {
                    continue;
                }
                _playerTokens[player.tokenIndex].UpdatePlayer(player.id, true);
            }

            foreach (PlayerPieceSelector tile in _playerTokens)
            {
                // After reassignment, any tile whose IsSelected is false but still glows has its
                // glow animation hidden.
                if (!tile.IsSelected && tile.IsGlowActive)
                {
                    tile.HideGlowAnimation();
                }
            }
        }
        
        public void UpdatePlayerCount(string count, string labelText)
        {
            // Both strings are used exactly as the caller passes them; unlike OnViewStart, no
            // localization or singular/plural choice happens here.
            _playerCountText.text = count;
            _playerCountLabel.text = labelText;
        }
    }
}
