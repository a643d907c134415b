/*
 * Plays out a location purchase on every client. Execute removes the bought passport from the
 * board, posts a HUD message for a first-class or city purchase worded for the local or another
 * player, starts the money transfer and records whether the buyer now holds a full set. When the
 * money view finishes and a buy view is open, its stamp animation runs before the command view
 * closes and the stamp sound plays. With no buy view, a full set goes straight to the full-set
 * view and any other purchase goes to the close-and-sound step. Whichever step ends the chain
 * raises PLAYER_TURN_END, and only on the client that is GameData's player.
 */
using Teldelix.Combustion.Localization;
using Teldelix.Combustion.Utilities;
using Teldelix.Dalvatia.Behaviours;
using Teldelix.Dalvatia.Clients;
using Teldelix.Dalvatia.Gameplay;
using Teldelix.Dalvatia.Managers;
using Teldelix.Dalvatia.Models;
using Teldelix.Dalvatia.Networking;
using Teldelix.Dalvatia.UI;
using Teldelix.Dalvatia.UI.Views;
using System.Collections.Generic;

namespace Teldelix.Dalvatia.Commands
{
    internal sealed class LocationBoughtCommand : ICommand
    {
        private GameClient _gameClient;
        private GameData _gameData;
        private BoardSpace _location;
        private BuyLocationView _buyView;
        private Player _player;
        private bool _isFullSet;

        /// <summary>
        /// When set before Execute, this player replaces GameData's player for the HUD messages and
        /// the full-set check, while the board position and the turn-end checks still use
        /// GameData's player.
        /// </summary>
        public Player overridePlayer;

        public LocationBoughtCommand() { }

        public void Execute(GameClient gameClient, GameData gameData)
        {
            _gameClient = gameClient;
            _gameData = gameData;

            int index = _gameData.Player.PositionId;
            _location = _gameClient.boardManager.GetSpaceAtIndex(index);

            // A result of -1 means no property passport at this index; a first-class space then
            // maps to FIRST_CLASS_ID, and any other space removes nothing.
            int passportId = _gameClient.boardManager.GetPassportIdByPropertyIndex(index);
            if (passportId == -1 && _location.Type == SpaceType.FIRST_CLASS)
            {
                passportId = PropertyPassport.FIRST_CLASS_ID;
            }
            if (passportId != -1)
            {
                _gameClient.boardManager.RemovePassport(passportId);
            }
            _player = overridePlayer ?? _gameData.Player;
            // First Class Ticket HUD messages
            if (_location.Type == SpaceType.FIRST_CLASS)
            {
                if (Game.inst.player.id != _player.id)
                {
                    string message = LocalizationService.GetText(Teldelix.Localization.Generated.LocaleStringNames.MESSAGE_FIRSTCLASS_BUY_PARTY, new Token("player", _player.name));
                    _gameClient.gameplayView.SetHudMessageText(message, Teldelix.Dalvatia.UI.GameplayHud.HudColour_Flag.DEFAULT_COLOUR);
                }
                else
                {
                    string message = LocalizationService.GetText(Teldelix.Localization.Generated.LocaleStringNames.MESSAGE_FIRSTCLASS_BUY_SELF);
                    _gameClient.gameplayView.SetHudMessageText(message, Teldelix.Dalvatia.UI.GameplayHud.HudColour_Flag.POSITIVE_COLOUR);
                }
            }
            // Standart Passport HUD messages
            else
            {
                if (Game.inst.player.id != _player.id)
                {
                    string message = LocalizationService.GetText(Teldelix.Localization.Generated.LocaleStringNames.MESSAGE_PASSPORT_BUY_PARTY, new Token("player", _player.name), new Token("city", LocalizationService.GetText(_gameClient.boardManager.GetSpaceAtIndex(index).LocaleKey)));
                    _gameClient.gameplayView.SetHudMessageText(message, Teldelix.Dalvatia.UI.GameplayHud.HudColour_Flag.DEFAULT_COLOUR);
                }
                else
                {
                    string message = LocalizationService.GetText(Teldelix.Localization.Generated.LocaleStringNames.MESSAGE_PASSPORT_BUY_SELF, new Token("city", LocalizationService.GetText(_gameClient.boardManager.GetSpaceAtIndex(index).LocaleKey)));
                    _gameClient.gameplayView.SetHudMessageText(message, Teldelix.Dalvatia.UI.GameplayHud.HudColour_Flag.POSITIVE_COLOUR);
                }
            }

            // The buy view is kept only when it is the open command view; a non-null _buyView
            // later selects the stamp animation path.
            if (_gameClient.gameplayView.CommandView && _gameClient.gameplayView.CommandView is BuyLocationView)
            {
                _buyView = _gameClient.gameplayView.CommandView as BuyLocationView;
            }
            ETransferData transferData = gameData.GetAsETransferData("ETransferData");

            _gameClient.gameplayView.ShowMoney(transferData);
            _gameClient.gameplayView.MoneyView.OnMoneyDone += OnMoneyTransitionComplete;

            // FullSetPlayers holds player ids as strings; each is parsed with the Guid
            // constructor, which throws FormatException on a string it cannot read.
            string[] checkForFullSet = _gameData.GetData<string[]>("FullSetPlayers");

            List<System.Guid> fullIds = new List<System.Guid>();
            foreach (string s in checkForFullSet)
            {
                fullIds.Add(new System.Guid(s));
            }

            // For example, with two ids in FullSetPlayers where one equals the buyer's id,
            // _isFullSet becomes true; an empty array leaves it false.
            if (fullIds.Contains(_player.id))
            {
                _isFullSet = true;
            }
        }

        private void OnMoneyTransitionComplete()
        {
            _gameClient.gameplayView.MoneyView.OnMoneyDone -= OnMoneyTransitionComplete;

            // With a buy view, the stamp animation's completion re-enters
            // OnBuyViewTokenAnimationComplete, which then decides between the full-set view and
            // the turn end.
            if (_buyView)
            {
                // animate in the stamp for purchase
                _buyView.StampAnimationComplete += OnBuyViewTokenAnimationComplete;
                _buyView.StartStampBoughtAnimation();
            }
            // show the fullset view if we own a fullset
            else if (_isFullSet)
            {
                SetUpFirstSet();
            }
            else
            {
                OnBuyViewTokenAnimationComplete();
            }
        }

        private void OnBuyViewTokenAnimationComplete()
        {
            // If there is a buyview still available, go through this sequence
            if (_buyView)
            {
                // Unsubscribing and clearing _buyView here means the stamp path and the direct
                // call both reach the shared close, sound and turn-end steps once.
                _buyView.StampAnimationComplete -= OnBuyViewTokenAnimationComplete;
                _buyView = null;
            }

            _gameClient.gameplayView.CloseCommandView(true);
            GameController.Instance.AudioManager.Play(GameDefines.Audio.UiSfx.UI_PurchaseStamp, GameDefines.Audio.Channels.GameplaySfxChannel, false, 1f);

            // Show the fullset view if we own a fullset,
            // otherwise move on to the host events if this client is the buying player
            if (_isFullSet)
            {
                SetUpFirstSet();
            }
            else if (_gameClient.network.IsThisMe(_gameData.Player.id))
            {
                _gameClient.network.RaiseEvent(NetworkEventType.Host, (byte)Defines.GameEvents.Host.PLAYER_TURN_END);
            }
        }

        /// <summary>
        /// Reached from the money step or after the stamp step; the group shown comes from
        /// _location, the space at GameData's player position, and the turn end waits for the
        /// full-set view's Complete event.
        /// </summary>
        private void SetUpFirstSet()
        {
            if (Game.inst.player.id != _player.id)
            {
                string message = LocalizationService.GetText(Teldelix.Localization.Generated.LocaleStringNames.MESSAGE_FULL_SET_PARTY, new Token("player", _player.name));
                _gameClient.gameplayView.SetHudMessageText(message, Teldelix.Dalvatia.UI.GameplayHud.HudColour_Flag.DEFAULT_COLOUR);
            }
            else
            {
                string message = LocalizationService.GetText(Teldelix.Localization.Generated.LocaleStringNames.MESSAGE_FULL_SET_SELF);
                _gameClient.gameplayView.SetHudMessageText(message, Teldelix.Dalvatia.UI.GameplayHud.HudColour_Flag.POSITIVE_COLOUR);
            }

            // Give us our new set location so that the view can use it
            BoardSpace[] boardSpacesInGroup = _gameClient.boardManager.GetBoardSpacesInGroup(_location.Group);

            // You won a set!
            _gameClient.gameplayView.StartFullSetView(_gameClient, boardSpacesInGroup);

            _gameClient.gameplayView.FullSetView.Complete += OnFullSetComplete;
        }

        private void OnFullSetComplete()
        {
            _gameClient.gameplayView.FullSetView.Complete -= OnFullSetComplete;

            // If we are the buying player, daisy chain the next process (the purchase one was the last one)
            if (_gameClient.network.IsThisMe(_gameData.Player.id))
            {
                // IsThisMe checks GameData's player, not overridePlayer, so only the buying client
                // sends the turn end after the full-set view.
                _gameClient.network.RaiseEvent(NetworkEventType.Host, (byte)Defines.GameEvents.Host.PLAYER_TURN_END);
            }
        }
    }
}
