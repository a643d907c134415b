using Teldelix.Combustion.Localization;
using Teldelix.Localization.Generated;
using Teldelix.Dalvatia.Clients;
using Teldelix.Dalvatia.Defines;
using Teldelix.Dalvatia.Gameplay;
using Teldelix.Dalvatia.Managers;
using Teldelix.Dalvatia.Models;
using Teldelix.Dalvatia.UI;
using Teldelix.Dalvatia.UI.Views;
using Teldelix.Combustion.Utilities;
using Teldelix.Dalvatia.Networking;
using System;
using System.Collections.Generic;
                
namespace Teldelix.Dalvatia.Commands
{
    /// <summary>
    /// Ends the match: marks the winner, shows the passport picker, plays the crown animation, then
    /// shows the end screen, stops network handling and switches to win music.
    /// </summary>
    public class EndGameCommand : ICommand
    {
        private GameClient _gameClient;
        private GameData _gameData;
        private GameEndView _gameEndView;
        private Player _winningPlayer;

        public EndGameCommand()
        {
        }

        public void Execute(GameClient gameClient, GameData gameData)
        {
            _gameClient = gameClient;
            _gameData = gameData;
            // The winner is taken from the player carried on the command data, while the podium
            // and analytics read "PODIUM_WINNER" separately.
            _winningPlayer = gameData.Player;
            _winningPlayer.isWinner = true;

            if (_gameData.ContainsData ("PLAYERS")) {
                IDictionary<string, object> players = _gameData.GetData<IDictionary<string, object>> ("PLAYERS");
                // The game will only send this data if it's different from what we've got, so deserialize and update
                Game.inst.playerManager.Deserialize(players, true);
            }

            // Game is over! Show the passport picker so that we can reconcile the win
            _gameClient.gameplayView.ShowPassportPicker(null, true, false, true, true, 1);
            // The lookup may find no passport for the winner, so the tray update is skipped rather
            // than assumed.
            PassportController winnerPassport = _gameClient.gameplayView.PassportView.GetPassportByPlayerID(_winningPlayer.id);
            if (winnerPassport != null)
            {
                winnerPassport.UpdatePassportTray(true, true);
            }

            // In case we are in jail, make sure the bars are not present
            if (Game.inst.player.inJail)
            {
                _gameClient.gameplayView.ShowJailBars(false);
            }

            // Animate the winning crown onto the winning passport icon, handy!
            if (_gameClient.gameplayView.GameplayView.PassportButtonIcon != null)
            {
                _gameClient.gameplayView.GameplayView.PassportButtonIcon.PlayWinAnimation(false);
                // Subscribed after PlayWinAnimation starts, so the handler only fires if the
                // completion event is raised later than this line.
                _gameClient.gameplayView.GameplayView.PassportButtonIcon.WinAnimationComplete += CueGameEndScreen;
            }
            else
            {
                // If there is no gameplayview icon anywhere, then just carry on the ending flow
                CueGameEndScreen();
            }
        }

        /// <summary>
        /// Runs once, either from the crown animation event or directly when there is no passport
        /// icon; it unsubscribes itself first so a repeated event cannot show the end screen twice.
        /// </summary>
        private void CueGameEndScreen()
        {
            if (_gameClient.gameplayView.GameplayView.PassportButtonIcon != null)
            {
                _gameClient.gameplayView.GameplayView.PassportButtonIcon.WinAnimationComplete -= CueGameEndScreen;
            }

            // Game is over, reset room ID to empty. We're using the last game room name to easily be able to attach listeners
            Game.inst.ClientId = Guid.Empty;
            Game.inst.LastRoomName = null;

            // Element 0 is treated as the winner's Guid string; an empty or missing array throws
            // here before any analytics or end screen.
            string[] podium = _gameData.GetData<string[]> ("PODIUM_WINNER");

            Player podiumWinner = Game.inst.playerManager [new Guid (podium [0])];
            // Broadcast the game duration and the kind of winner to analytics
            int gameDurationToMinutes = LocalyticsManager.GetMinutesSince ("Game_Duration");
            string gameDurationGroup = string.Empty;
            // Buckets overlap at the edges: 5 minutes falls in "< 5", 10 in "5 - 10", 15 in "10 -
            // 15", and 21 or more in "> 20".
            if (gameDurationToMinutes < 6) {
                gameDurationGroup = "< 5";
            } else if (gameDurationToMinutes > 5 && gameDurationToMinutes < 11) {
                gameDurationGroup = "5 - 10";
            } else if (gameDurationToMinutes > 10 && gameDurationToMinutes < 16) {
                gameDurationGroup = "10 - 15";
            } else if (gameDurationToMinutes > 15 && gameDurationToMinutes < 21) {
                gameDurationGroup = "15 - 20";
            } else {
                gameDurationGroup = "> 20";
            }

            Dictionary<string, string> attributesGameDuration = new Dictionary<string, string> ();
            attributesGameDuration.Add ("Duration_Minutes", gameDurationGroup);

            // A winner Guid not known to the player manager gives null, and then no analytics
            // event is tagged.
            if (podiumWinner != null) {
                if (podiumWinner.isAI) {
                    LocalyticsManager.TagEvent ("GameOver_Winner_AI", attributesGameDuration, 0);
                } else {
                    LocalyticsManager.TagEvent ("GameOver_Winner_Human", attributesGameDuration, 0);
                }
            }

            string message = LocalizationService.GetText(LocaleStringNames.GAME_OVER);
            _gameClient.gameplayView.SetHudMessageText(message,Teldelix.Dalvatia.UI.GameplayHud.HudColour_Flag.DEFAULT_COLOUR);

            Player winningPlayer = _gameData.GetAsPlayer("WINNER");

            _gameClient.gameplayView.CloseCardsView();
            _gameClient.gameplayView.CloseMapPicker();
            _gameClient.gameplayView.ClosePassportPicker();

            // Now show overlay end screen

            GameEndView commandView = GameController.Instance.GetAsset<GameEndView>(GameDefines.AssetGroups.GAME_GROUP, GameDefines.Assets.VIEW_GAME_END);

            // Turn off the gameplay view since we are going to put over the top
            _gameClient.gameplayView.GameplayView.Visible = false;
            // The HUD stays visible while any player is casting.
            if (!Game.inst.playerManager.AreAnyPlayersCasting())
            {
                _gameClient.gameplayView.Hud.Visible = false;
            }

            // The end screen is drawn over the hidden gameplay view, and the cast assumes the
            // asset really is a GameEndView.
            _gameEndView = _gameClient.gameplayView.ShowCommandView(commandView, true, false) as GameEndView;
            _gameEndView.SetUpWinScreen(podium);

            _gameEndView.OkClick += OnGameEndConfirmed;
            _gameEndView.ShowSettings += OnShowSettings;

            GameController.Instance.PrefsManager.SetBool(GameDefines.UserData.HAS_COMPLETED_A_GAME, true);

            // Unsubscribe from network calls from now on
            _gameClient.UnsubscribeFromNetwork();

            GameController.Instance.backgroundMusicSource.Stop ();
            // The stopped music source is replaced by the looping win track, so later code
            // stopping background music stops the win music.
            GameController.Instance.backgroundMusicSource = GameController.Instance.AudioManager.Play (GameDefines.Audio.Music.Win, GameDefines.Audio.Channels.MusicChannel, true, 1.0f);
        }

        /// <summary>
        /// Detaches both end-screen handlers before leaving for the menu so the view cannot call
        /// back into this finished command.
        /// </summary>
        private void OnGameEndConfirmed()
        {
            _gameEndView.OkClick -= OnGameEndConfirmed;
            _gameEndView.ShowSettings -= OnShowSettings;

            GameController.Instance.ModeManager.ChangeMode<Modes.MenuMode>();
        }

        private void OnShowSettings()
        {
            _gameClient.gameplayView.ShowSettings ();
        }
    }
}
