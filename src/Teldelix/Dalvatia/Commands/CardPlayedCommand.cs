/*
 * A command type whose Execute accepts a game client and game data and performs no steps when
 * called.
 */
using Teldelix.Combustion.Managers;
using Teldelix.Dalvatia.Clients;
using Teldelix.Dalvatia.Models;
using Teldelix.Dalvatia.UI;

namespace Teldelix.Dalvatia.Commands
{
    public class CardPlayedCommand : ICommand
    {
        private ViewManager _viewManager;
        private ShowCardView _cardView;
        
        public CardPlayedCommand()
        {
        }

        public void Execute(GameClient gameClient, GameData gameData)
        {
        }
    }
}
