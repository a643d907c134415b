/*
 * Offers the player a choice to buy a board space or put it up for auction, showing the space's
 * location card. Initialize must run before input is enabled, since OnEnableInput reads _player
 * and _boardSpace. It also sets _adjustedPrice to the purchase price, which ChangePurchasePrice
 * can replace and the BuyClicked event reports. Either button plays a click, turns input off and
 * raises its event. StartFadingButtons and StartStampBoughtAnimation let the caller run the
 * follow-up steps, each ending by raising its completion event.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

using Teldelix.Combustion.Localization;
using Teldelix.Localization.Generated;

using Teldelix.Dalvatia.Gameplay;
using Teldelix.Dalvatia.Clients;
using Teldelix.Dalvatia.UI.Controls;


namespace Teldelix.Dalvatia.UI.Views
{
    public sealed class BuyLocationView : BlurredAnimatedView
    {
        #region Events

        public event Action<int> BuyClicked;
        public event Action AuctionClicked;
        public event Action ButtonFadeOutComplete;
        public event Action StampAnimationComplete;

        #endregion

        #region Editor Fields

        [SerializeField] private Button _buyButton = null;
        [SerializeField] private Button _auctionButton = null;
        [SerializeField] private Transform _locationCardContainer = null;
        [SerializeField] private LocationCard _locationCardPrefab = null;
        [SerializeField] private CanvasGroup _faderContainer = null;

        #endregion

        #region Private/Protected Fields

        private Player _player;
        private BoardSpace _boardSpace;
        private LocationCard _locationCard;
        /// <summary>
        /// −1 until Initialize copies the space's purchase price in.
        /// </summary>
        private int _adjustedPrice = -1;

        #endregion

        #region Main Methods

        protected override void OnViewAwake()
        {
            // Resets the button container to fully visible, since StartFadingButtons fades it to
            // zero.
            _faderContainer.alpha = 1f;
            
            _buyButton.onClick.AddListener(OnBuyClicked);
            _auctionButton.onClick.AddListener(OnAuctionClicked);

            Text buyText = _buyButton.GetComponentInChildren<Text>();
            buyText.text = LocalizationService.GetText(LocaleStringNames.PROPERTY_BUYLOCATION);
            
            Text auctionText = _auctionButton.GetComponentInChildren<Text>();
            auctionText.text = LocalizationService.GetText(LocaleStringNames.PROPERTY_AUCTIONLOCATION);
            
            LocalyticsManager.TagScreen ("Buy Location");

            base.OnViewAwake();
        }

        protected override void OnViewDestroy()
        {
            _buyButton.onClick.RemoveAllListeners();
            _auctionButton.onClick.RemoveAllListeners();

            base.OnViewDestroy();
        }

        #endregion

        #region Action Methods

        public void Initialize(Player player, GameClient gameClient, BoardSpace location)
        {
            _player = player;
            _boardSpace = location;
            // The price starts at the space's own purchase price until ChangePurchasePrice
            // replaces it.
            _adjustedPrice = _boardSpace.PurchasePrice;

            LocationCard card = GameObject.Instantiate<LocationCard>(_locationCardPrefab);
            card.transform.SetParent(_locationCardContainer);
            card.transform.localScale = Vector3.one;
            card.transform.localPosition = Vector3.zero;
            card.Initialize(gameClient, location, false, 0, true, true);
            _locationCard = card;

            // Input is turned on only after the player and space are stored, because OnEnableInput
            // reads both.
            InputEnabled = true;
        }
        
        public void ChangePurchasePrice(int price)
        {
            _adjustedPrice = price;
            // The card is updated too, so the shown price matches the one BuyClicked will report.
            _locationCard.ChangePurchasePrice(_adjustedPrice);
        }

        public void StartFadingButtons()
        {
            // Use a value tween to update the alpha of our container
            LeanTween
				.value(_faderContainer.gameObject, OnFaderUpdate, 1f, 0f, 0.5f)
				.setOnComplete(OnFaderComplete);
        }

        public void StartStampBoughtAnimation()
        {
            if (_locationCard.Stamp != null)
            {
                GameController.Instance.AudioManager.Play(
                    GameDefines.Audio.UiSfx.Stamp_Disappear,
                    GameDefines.Audio.Channels.GameplaySfxChannel);

                _locationCard.Stamp.PlayAnimation(StampAnimation.MAIN);
                // The handler removes itself when it runs, so each call to this method reports
                // completion once.
                _locationCard.Stamp.AnimationComplete += OnStampBoughtAnimationComplete;
            }
            else
            {
                // With no stamp on the card, completion is reported at once so listeners are not
                // left waiting.
                if (StampAnimationComplete != null)
                {
                    StampAnimationComplete();
                }
            }
        }

        #endregion

		#region Base Class Overrides

        protected override void OnEnableInput(bool enable)
        {
			// Affordability is checked against the space's base price, not _adjustedPrice; with
			// money 150 and a price of 200, Buy is disabled while Auction stays enabled.
			bool canBuyProperty = enable ? _player.money >= _boardSpace.PurchasePrice : false;
			_buyButton.interactable = canBuyProperty;
            _auctionButton.interactable = enable;
        }

		#endregion
		#region Callbacks

		private void OnFaderUpdate(float newValue)
		{
			_faderContainer.alpha = newValue;
		}

		private void OnFaderComplete()
		{
			if (ButtonFadeOutComplete != null)
			{
				ButtonFadeOutComplete();
			}
		}

		private void OnStampBoughtAnimationComplete(StampAnimation stampAnimation)
        {
            _locationCard.Stamp.AnimationComplete -= OnStampBoughtAnimationComplete;

            if (StampAnimationComplete != null)
            {
                StampAnimationComplete();
            }
        }

		#endregion
		#region Local

        private void OnBuyClicked()
        {
            GameController.Instance.AudioManager.Play(GameDefines.Audio.UiSfx.UiButtonClickGeneric, GameDefines.Audio.Channels.SfxChannel);
            // Input is turned off before the event is raised, so both buttons are disabled while
            // the choice is handled.
            InputEnabled = false;
            
            if (BuyClicked != null)
            {
                BuyClicked(_adjustedPrice); 
            }
        }
        
        private void OnAuctionClicked()
        {
            GameController.Instance.AudioManager.Play(GameDefines.Audio.UiSfx.UiButtonClickGeneric, GameDefines.Audio.Channels.SfxChannel);
            InputEnabled = false;
            
            if (AuctionClicked != null)
            {
                AuctionClicked();
            }
        }   

		#endregion
    }
}
