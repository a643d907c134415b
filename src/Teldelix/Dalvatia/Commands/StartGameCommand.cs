/*
 * Implements the command interface for starting the game with an Execute whose body is empty, so
 * calling it changes neither the arguments nor the command's two fields.
 */
using UnityEngine;
using UnityEngine.UI;

using Teldelix.Combustion.UI;
using Teldelix.Combustion.Utilities;
using Teldelix.Combustion.Localization;

using Teldelix.Dalvatia.UI.Views;
using Teldelix.Dalvatia.UI;
using Teldelix.Dalvatia.Managers;
using Teldelix.Dalvatia.Models;
using Teldelix.Dalvatia.Clients;
using Teldelix.Dalvatia.Gameplay;

using Teldelix.Localization.Generated;

namespace Teldelix.Dalvatia.Commands
{
    sealed class StartGameCommand : ICommand
    {
        private GameClient _gameClient;
        private GameData _gameData;

        public StartGameCommand()
        {
        }

        public void Execute(GameClient gameClient, GameData gameData)
        {
            
        }
    }
}
