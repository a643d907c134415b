/*
 * Offers the landed-on property to the player who landed there. Other clients only show who landed
 * where, while the landing player's client shows the buy view with a HUD prompt that depends on
 * whether they can afford it. A buy or auction click records the choice and starts the button
 * fade. When the fade finishes, the handlers are detached and the choice goes to the host as
 * PURCHASE_CHOICE, with a price only for a purchase.
 */
using System.Collections.Generic;
using Teldelix.Combustion.Localization;
using Teldelix.Combustion.Utilities;
using Teldelix.Localization.Generated;
using Teldelix.Dalvatia.Clients;
using Teldelix.Dalvatia.Gameplay;
using Teldelix.Dalvatia.Managers;
using Teldelix.Dalvatia.Models;
using Teldelix.Dalvatia.Networking;
using Teldelix.Dalvatia.UI;
using Teldelix.Dalvatia.UI.Views;

namespace Teldelix.Dalvatia.Commands
{
    public sealed class BuyLocationCommand : ICommand
    {
        /// <summary>
        /// The board index comes from the landing player's PositionId and is sent back to the host
        /// as LOCATION.
        /// </summary>
        private int _location;
        private GameClient _gameClient;
        private GameData _gameData;
        private GameController _gameController;
        private BuyLocationView _buyView;
        /// <summary>
        /// Set by the click handlers and read when the fade ends, so it carries the choice across
        /// the fade.
        /// </summary>
        private bool _wasPurchased;
        private int _purchasePrice;
        private BoardSpace _boardSpace;

        public BuyLocationCommand()
        {
        }

        public void Execute(GameClient gameClient, GameData gameData)
        {
            _gameClient = gameClient;
            _gameData = gameData;

            _gameController = SingletonMonoBehaviour<GameController>.Instance;
            _location = _gameData.Player.PositionId;
            _boardSpace = _gameClient.boardManager.GetSpaceAtIndex(_location);
            PropertySetInfo propertySetInfo = _gameClient.boardManager.GetPropertySetInfo(_boardSpace.Group);
            // Compares the local player with the landing player. Only the landing player's client
            // opens the view and can answer the host.
            if (Game.inst.player.id != _gameData.Player.id)
            {
                string hudMessageText = LocalizationService.GetText(
                    LocaleStringNames.MESSAGE_PASSPORT_LANDED,
                    new Token("player", _gameData.Player.name),
                    new Token("location", LocalizationService.GetText(_gameClient.boardManager.GetSpaceAtIndex(_location).LocaleKey)));

                _gameClient.gameplayView.SetHudMessageText(hudMessageText, GameplayHud.HudColour_Flag.DEFAULT_COLOUR);
            }
            else
            {
                // Equal money is enough: 200 money buys a space priced 200. The view still opens
                // when this is false, so the player can send the space to auction.
                bool hasEnoughMoney = Game.inst.player.money >= _boardSpace.PurchasePrice;

                if (hasEnoughMoney)
                {
                    string hudMessageText = LocalizationService.GetText(LocaleStringNames.MESSAGE_PASSPORT_PROMPT_SELF);
                    _gameClient.gameplayView.SetHudMessageText(hudMessageText, GameplayHud.HudColour_Flag.POSITIVE_COLOUR);
                }
                else
                {
                    string hudMessageText = LocalizationService.GetText(LocaleStringNames.MESSAGE_PASSPORT_NOMONEYTOBUY_SELF);
                    _gameClient.gameplayView.SetHudMessageText(hudMessageText, GameplayHud.HudColour_Flag.NEGATIVE_COLOUR);
                }

                BuyLocationView buyView = _gameController.GetAsset<BuyLocationView>(
                    GameDefines.AssetGroups.GAME_GROUP,
                    GameDefines.Assets.VIEW_BUY_LOCATION);
                
                SingletonMonoBehaviour<GameController>.Instance.AudioManager.Play(
                    GameDefines.Audio.GameplaySfx.BuyStampUI_Appear,
                    GameDefines.Audio.Channels.SfxChannel);

                // Shown as the gameplay command view, the same view that CloseCommandView closes.
                _buyView = _gameClient.gameplayView.ShowCommandView(buyView, true) as BuyLocationView;
                _buyView.Initialize(Game.inst.player, _gameClient, _boardSpace);
                _buyView.BuyClicked += OnBought;
                _buyView.AuctionClicked += OnAuctionPressed;
            }
        }

        /// <summary>
        /// Buy handler. The price comes from the view and is stored for SendPurchaseEvent; nothing
        /// is sent until the fade ends.
        /// </summary>
        private void OnBought(int price)
        {
            if (_boardSpace.Type == SpaceType.FIRST_CLASS)
            {
                LocalyticsManager.TagEvent("FirstClass_Buy");
            }
            else
            {
                LocalyticsManager.TagEvent("Stamp_Buy");
            }

            StartFadingButtons();
            
            _wasPurchased = true;
            _purchasePrice = price;
        }
        
        /// <summary>
        /// Auction handler. It marks the choice as not purchased, which reaches the host as
        /// PURCHASED false.
        /// </summary>
        private void OnAuctionPressed()
        {
            if (_boardSpace.Type == SpaceType.FIRST_CLASS)
            {
                LocalyticsManager.TagEvent("FirstClass_Auction");
            }
            else
            {
                LocalyticsManager.TagEvent("Stamp_Auction");
            }

            StartFadingButtons();

            _wasPurchased = false;
        }

        private void StartFadingButtons()
        {
            _buyView.StartFadingButtons();
            // Hooked after the fade starts. The completion handler unhooks it again, so each fade
            // sends one event.
            _buyView.ButtonFadeOutComplete += BuyViewOnButtonFadeOutComplete;
        }

        private void BuyViewOnButtonFadeOutComplete()
        {
            CloseBuyView();
            SendPurchaseEvent(_wasPurchased);
        }

        /// <summary>
        /// Detaches all three handlers and drops the reference, so further view events reach no
        /// handler of this command.
        /// </summary>
        private void CloseBuyView()
        {
            _buyView.BuyClicked -= OnBought;
            _buyView.AuctionClicked -= OnAuctionPressed;
            _buyView.ButtonFadeOutComplete -= BuyViewOnButtonFadeOutComplete;

            _buyView = null;
        }

        /// <summary>
        /// PRICE is added only for a purchase. An auction choice carries just LOCATION and
        /// PURCHASED.
        /// </summary>
        private void SendPurchaseEvent(bool purchased)
        {
            Dictionary<string, object> eventStuff = new Dictionary<string, object>
            {
                { "LOCATION", _location },
                { "PURCHASED", purchased }
            };

            if (purchased)
            {
                eventStuff.Add("PRICE", _purchasePrice);
            }
            
            _gameClient.network.RaiseEvent(NetworkEventType.Host, (int)Defines.GameEvents.Host.PURCHASE_CHOICE, eventStuff);
        }
    }
}
