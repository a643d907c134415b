/*
 * Stores the game client, then returns early if the acting player's id is Guid.Empty; otherwise
 * Execute ends after that check with no further action.
 */
using System;
using Teldelix.Dalvatia.Clients;
using Teldelix.Dalvatia.Managers;
using Teldelix.Dalvatia.Models;

namespace Teldelix.Dalvatia.Commands {

    public class CheaperStampCardCommand : ICommand {
        
        private GameClient _gameClient;

        #region IGameCommand implementations

        public void Execute( GameClient gameClient , GameData gameData ) {

            _gameClient = gameClient;

            Player player = gameData.Player;
            if (player.id == Guid.Empty) {
        		return;
        	}
        }

        #endregion

    }
}
