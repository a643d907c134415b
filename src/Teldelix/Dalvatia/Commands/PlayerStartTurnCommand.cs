/*
 * Starts a player's turn on this client. It closes the message tray and timer, plays the zoom
 * sound, moves the camera to the lane of the player's board space and makes the token glow. When
 * the turn belongs to the local player, it vibrates the device and opens the roll-dice view with a
 * roll handler, plus two pay handlers while the player is jailed. Otherwise it shows a waiting
 * message naming the player. Each handler sends a host event and closes the view, while a forced
 * close only detaches the handlers. The board manager is told about the turn and synced last, in
 * both branches.
 */
using System;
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
using Teldelix.Dalvatia.Defines;

using Teldelix.Localization.Generated;
using Assets.Dalvatia.Source.Events;


namespace Teldelix.Dalvatia.Commands
{
    public class PlayerStartTurnCommand : ICommand
    {
    	private GameClient _gameClient;
        private GameData _gameData;
        /// <summary>
        /// Non-null only while the local player's roll view is open; both close paths set it back
        /// to null.
        /// </summary>
        private RollDiceView _rollDiceView;
        private GameController _gameController;
        private Player _player;
        private Player _previousPlayer;

        public PlayerStartTurnCommand(){}

        //
        // ICommand
        //
        public void Execute(GameClient gameClient, GameData gameData)
        {
            _gameClient = gameClient;
            _gameData = gameData;
            _gameController = GameController.Instance;
            _player = gameData.Player;

            _gameClient.gameplayView.CloseGameplayMessageTray();

            // An empty id ends the command after only the tray has closed, so the timer, camera,
            // token and view are left as they were.
            if (_player.id == Guid.Empty)
                return;

            _gameClient.gameplayView.CloseTimer();

            GameController.Instance.AudioManager.Play(GameDefines.Audio.GameplaySfx.ZoomCamera, GameDefines.Audio.Channels.GameplaySfxChannel);

            // Zoom camera into new player
            BoardSpace nextSpace = _gameClient.boardManager.GetSpaceAtIndex(_player.PositionId);
            // The camera lane comes from the lane anchor of the space at the player's stored
            // position id.
            GameController.Instance.CameraAnimator.SetDollyLane((int)nextSpace.LaneAnchor);

            _player.token.Glow();

            // Raised at every turn start, on every client, whether or not the turn is local.
            GameController.Instance.EventObserver.Call(AppEvent.StartTurnAfterJail, this, System.EventArgs.Empty);

            // Comparing the turn player's id with the local player's id decides which client gets
            // the interactive view; every other client only sees the waiting text.
            if (_player.id == Game.inst.player.id)
            {

                Handheld.Vibrate();

                Teldelix.Dalvatia.UI.Views.RollDiceView rollDiceViewPrefab = _gameController.GetAsset<Teldelix.Dalvatia.UI.Views.RollDiceView>( GameDefines.AssetGroups.GAME_GROUP, GameDefines.Assets.VIEW_ROLL_DICE);
                GameController.Instance.AudioManager.Play(GameDefines.Audio.GameplaySfx.RollDice_Appear, GameDefines.Audio.Channels.SfxChannel);
                _rollDiceView = _gameController.ViewManager.AddView<Teldelix.Dalvatia.UI.Views.RollDiceView>(rollDiceViewPrefab, "UIScreens", false);
                // If the view is closed by something other than this command, this handler drops
                // the command's subscriptions and reference.
                _rollDiceView.Closed += OnRollDiceViewForceClose;

                if (_rollDiceView != null)
                {
                    _rollDiceView.RollDice += OnRollDice;

                    // The jail state is read from the local player, whose id matched the turn
                    // player's id in this branch.
                    if(Game.inst.player.inJail)
                    {
                        _rollDiceView.PayJailFee += OnPayJailFee;
                        _rollDiceView.PayWithStamp += OnPayWithStamp;

                        _rollDiceView.EnablePlayerInJailView(Game.inst.player.failedJailBreakAttempts, 3);
                        // The view receives the jail cost, the local player's money and the stamp
                        // returned by PeekTopStamp.
                        _rollDiceView.SetPaymentMethod(GameDefines.Costs.JAIL_COST, Game.inst.player.money, Game.inst.player.PeekTopStamp() );
                    }
                }

                string message = LocalizationService.GetText(LocaleStringNames.MESSAGE_ROLL_PROMPT);
                _gameClient.gameplayView.SetHudMessageText(message, GameplayHud.HudColour_Flag.POSITIVE_COLOUR, false);
            }
            else
            {
                string message = LocalizationService.GetText(LocaleStringNames.MESSAGE_ROLL_WAITING, new Token("player", _player.name));
                _gameClient.gameplayView.SetHudMessageText(message, GameplayHud.HudColour_Flag.DEFAULT_COLOUR, false);
            }

            // Runs after the HUD text in both branches, so the board reflects the new turn for
            // local and remote turns alike.
            _gameClient.boardManager.PlayerTurnStarted(_player.id);
            _gameClient.boardManager.SyncBoardWithPlayerData();
        }

        /** When the player rolls the dice, inform the host so that it can evaluate the dice roll result
         **/ 
        private void OnRollDice()
        {
            _gameClient.network.RaiseEvent(NetworkEventType.Host, (int)GameEvents.Host.ROLL_DICE);
            CloseRollDiceView();
        }

        private void OnPayJailFee()
        {
            // Playable cards are cleared on the HUD and in the player manager before the host is
            // asked to release the player.
            _gameClient.gameplayView.HasPlayableCard = false;
            
            Game.inst.playerManager.ClearPlayerPlayableCards(_player.id, true);

            _gameClient.network.RaiseEvent(NetworkEventType.Host, (int)GameEvents.Host.Pay_TO_GET_OUT_OF_JAIL, new Dictionary<string, object> { { "USED_CARD", false } } );
            CloseRollDiceView();
        }

        private void OnPayWithStamp()
        {
            _gameClient.gameplayView.HasPlayableCard = false;
            
            Game.inst.playerManager.ClearPlayerPlayableCards(_player.id, true);

            _gameClient.network.RaiseEvent(NetworkEventType.Host, (int)GameEvents.Host.Pay_TO_GET_OUT_OF_JAIL, new Dictionary<string, object> { { "USED_CARD", false } } );
            CloseRollDiceView();
        }

        /// <summary>
        /// Unlike CloseRollDiceView, this does not call RemoveView; it only detaches all four
        /// handlers, including Closed, and clears the field.
        /// </summary>
        private void OnRollDiceViewForceClose( Layer layer, Teldelix.Combustion.UI.View view )
        {
            _rollDiceView.Closed -= this.OnRollDiceViewForceClose;
            _rollDiceView.RollDice -= OnRollDice;
            _rollDiceView.PayJailFee -= OnPayJailFee;
            _rollDiceView.PayWithStamp -= OnPayWithStamp;
            _rollDiceView = null;
        }

        /// <summary>
        /// May only run while a view is open, because it dereferences _rollDiceView; after it runs,
        /// the field is null.
        /// </summary>
        private void CloseRollDiceView()
        {
            _rollDiceView.RollDice -= OnRollDice;
            _rollDiceView.PayJailFee -= OnPayJailFee;
            _rollDiceView.PayWithStamp -= OnPayWithStamp;

            // The view is removed by its own layer's name, which is the UIScreens layer it was
            // added to in Execute.
            _gameController.ViewManager.RemoveView(_rollDiceView.Layer.Name, _rollDiceView.Name, false);
            _rollDiceView = null;
        }

        
    }
}
