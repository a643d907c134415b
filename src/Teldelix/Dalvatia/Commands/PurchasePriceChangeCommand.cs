/*
 * Updates the price on an open buy-location command view with the PRICE integer from the game
 * data. When no command view is open, or the open one is another kind, the value is read and
 * nothing changes.
 */
using UnityEngine;

using Teldelix.Combustion.Utilities;
using Teldelix.Combustion.UI;

using Teldelix.Dalvatia.Gameplay;
using Teldelix.Dalvatia.Managers;
using Teldelix.Dalvatia.Models;
using Teldelix.Dalvatia.UI;
using Teldelix.Dalvatia.UI.Views;
using Teldelix.Dalvatia.Clients;

namespace Teldelix.Dalvatia.Commands
{
    sealed class PurchasePriceChangeCommand : ICommand
    {
        public PurchasePriceChangeCommand() { }

        public void Execute(GameClient gameClient, GameData gameData)
        {
            int dataPrice = gameData.GetData<int>("PRICE");

            if(gameClient.gameplayView.CommandView != null)
            {
                if(gameClient.gameplayView.CommandView is BuyLocationView)
                {
                    (gameClient.gameplayView.CommandView as BuyLocationView).ChangePurchasePrice(dataPrice);
                }
            }
        }
    }
}
