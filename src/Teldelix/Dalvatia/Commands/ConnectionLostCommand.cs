/*
 * Shows a connection-lost modal and waits for the player. A reconnect resumes network listening
 * and tells the host the player is ready. A quit closes the modal and switches to the menu mode.
 * The fields are protected and Execute and CloseDialog are virtual, so derived commands can reuse
 * this modal handling.
 */
using Teldelix.Dalvatia.Clients;
using Teldelix.Dalvatia.Models;
using Teldelix.Dalvatia.Modes;
using Teldelix.Dalvatia.Networking;
using Teldelix.Dalvatia.UI.Modals;
using UnityEngine;

namespace Teldelix.Dalvatia.Commands
{
    internal class ConnectionLostCommand : ICommand
    {
        protected Combustion.UI.View _modalView;
        protected GameData _gameData;
        protected GameController _gameController;
        protected GameClient _gameClient;

        public ConnectionLostCommand()
        {
            // The controller is fetched once here and used later for assets, views and mode
            // changes.
            _gameController = Combustion.Utilities.SingletonMonoBehaviour<GameController>.Instance;
        }
        
        public virtual void Execute(GameClient client, GameData gameData)
        {
            _gameData = gameData;
            _gameClient = client;
            
            ConnectionLostModal modalPrefab = _gameController.GetAsset<ConnectionLostModal>(
                GameDefines.AssetGroups.GAME_GROUP,
                GameDefines.Assets.MODAL_CONNECTION_LOST);
            
            ConnectionLostModal modal = _gameController.ViewManager.AddView(modalPrefab, "UIModals", true, string.Empty) as ConnectionLostModal;
            modal.Reconnected += OnReconnected;
            modal.QuitRequested += OnQuitRequested;

            this._modalView = modal;
            
        }

        private void OnQuitRequested()
        {
            this.CloseDialog();
            _gameController.ModeManager.ChangeMode<MenuMode>();
        }

        private void OnReconnected()
        {
            _gameClient.IsNetworkListeningPaused = false;

            _gameClient.network.RaiseEvent(NetworkEventType.Host, (int)Defines.GameEvents.Host.PLAYER_READY);
        }

        public virtual void CloseDialog()
        {
            // Unhooks both handlers before closing, then removes the view using the layer and name
            // the modal reports for itself.
            ConnectionLostModal modal = this._modalView as ConnectionLostModal;
            modal.Reconnected -= OnReconnected;
            modal.QuitRequested -= OnQuitRequested;
            
            modal.Close();
            _gameController.ViewManager.RemoveView(modal.Layer.Name, modal.Name, true);
        }
    }
}
