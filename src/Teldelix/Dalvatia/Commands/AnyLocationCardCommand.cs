/*
 * Starts an any-location card for the acting player. If the player's id is Guid.Empty, nothing
 * happens. For a remote player, nothing is opened. For the local player, the board map picker
 * opens and both map handlers are subscribed; closing the map removes both handlers from the same
 * board map.
 */
using System;
using UnityEngine;
using Teldelix.Combustion;
using Teldelix.Dalvatia.Clients;
using Teldelix.Dalvatia.Managers;
using Teldelix.Dalvatia.Behaviours;
using Teldelix.Dalvatia.Gameplay;
using Teldelix.Dalvatia.Models;
using Teldelix.Dalvatia.Networking;
using Teldelix.Dalvatia.UI;
using Teldelix.Dalvatia.UI.Views;
using Teldelix.Combustion.Localization;
using Teldelix.Combustion.UI;
using Teldelix.Combustion.Utilities;
using Teldelix.Localization.Generated;

namespace Teldelix.Dalvatia.Commands {

    public class AnyLocationCardCommand : ICommand {

        private GameClient _gameClient;

        #region IGameCommand implementations

        public void Execute( GameClient gameClient , GameData gameData ) {

            _gameClient = gameClient;

            Player player = gameData.Player;
            if (player.id == Guid.Empty) {
        		return;
        	}

            if (player.id == Game.inst.player.id) {
        		gameClient.gameplayView.ShowMapPicker();
                gameClient.gameplayView.BoardMap.MapSpacePressed += OnLocationPicked;
                gameClient.gameplayView.BoardMap.Closed += OnMapClosed;
        	}
        }

        #endregion

        #region Command Implementation

        private void OnLocationPicked (int id) {
        }

        /// <summary>
        /// Ends the subscription made in Execute by detaching both handlers from
        /// gameplayView.BoardMap.
        /// </summary>
        private void OnMapClosed (Layer layer, View view) {
            _gameClient.gameplayView.BoardMap.MapSpacePressed -= OnLocationPicked;
            _gameClient.gameplayView.BoardMap.Closed -= OnMapClosed;
        }
        #endregion
    }
}
