/*
 * Shows a modal naming the player who dropped from the game. On the host, the modal can also
 * remove that player: this tags an analytics event, sends a system network event with the
 * kick-client state and the player's id, and then closes the modal. Non-host clients get the same
 * modal without the removal handler. Execute must run before CloseDialog or OnRemovePlayer,
 * because it stores the game data and the modal view that both of them read.
 */
using System.Collections.Generic;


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
using Teldelix.Dalvatia.Networking;
using Teldelix.Dalvatia.Gameplay;

namespace Teldelix.Dalvatia.Commands
{
    sealed class PlayerDisconnectedCommand : ConnectionLostCommand
    {
        public PlayerDisconnectedCommand() { }

        override public void Execute(GameClient client, GameData gameData)
        {
            _gameData = gameData;

        	Teldelix.Dalvatia.UI.Modals.PlayerDisconnectedModal modalPrefab = _gameController.GetAsset<Teldelix.Dalvatia.UI.Modals.PlayerDisconnectedModal>(GameDefines.AssetGroups.GAME_GROUP, GameDefines.Assets.MODAL_PLAYER_DISCONNECTED);
            Teldelix.Dalvatia.UI.Modals.PlayerDisconnectedModal newView = GameController.Instance.ViewManager.AddView<Teldelix.Dalvatia.UI.Modals.PlayerDisconnectedModal>(modalPrefab, "UIModals", true);

            // Only the host passes true and subscribes to RemovePlayer, so only the host's modal
            // can trigger a kick; every other client gets the view-only form.
            if(GameController.Instance.NetworkManager.IsHost)
            {
                LocalyticsManager.TagEvent("Error_PlayerDisconnected");

                newView.SetDisconnectedPlayer(gameData.Player.name, true);
                newView.RemovePlayer += OnRemovePlayer;
            }
            else
            {
                newView.SetDisconnectedPlayer(gameData.Player.name, false);
            }

            // Kept so that CloseDialog detaches the handler from, and removes, this same modal
            // instance.
            _modalView = newView;
        }

        override public void CloseDialog()
        {
            (_modalView as Teldelix.Dalvatia.UI.Modals.PlayerDisconnectedModal).RemovePlayer -= OnRemovePlayer;
              
            // CloseDialog also runs on non-host clients; removing a handler that was never added
            // leaves a C# event unchanged, so the unsubscribe before this line is harmless there.
            _gameController.ViewManager.RemoveView("UIModals", _modalView.Name, true);
            _modalView.Close();
        }

        private void OnRemovePlayer(UI.Modals.PlayerDisconnectedModal modal)
        {
            LocalyticsManager.TagEvent("Error_PlayerKicked");

            var networkManager = _gameController.NetworkManager;
            // The disconnected player's id, taken from the data stored by Execute, goes with the
            // kick-client state as the event's final argument.
            networkManager.RaiseEvent(NetworkEventType.System, 0, new Dictionary<string, object> { { SystemEventData.ClientState.State, ClientState.KickClient } }, _gameData.Player.id );

            // The modal is closed only after the kick event has been raised.
            CloseDialog();
        }
    }
}
