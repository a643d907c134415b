/*
 * Presents the visitor-fee prompt: a location card for the visited space, plus a button whose
 * label and companion art depend on how the fee is paid. Initialize builds the card and picks the
 * texts. OnPayClicked disables the button and raises PayClicked. The caller can then run
 * StartFadeOutAnimation, which fades the container out and raises ButtonFadeOutComplete when it
 * finishes.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using Teldelix.Dalvatia.Gameplay;
using Teldelix.Dalvatia.UI.Controls;
using Teldelix.Dalvatia.Defines;
using Teldelix.Dalvatia.UI.Modals;
using Teldelix.Combustion.Localization;
using Teldelix.Localization.Generated;
using Teldelix.Dalvatia.Clients;
using Teldelix.Dalvatia.Managers;
using Teldelix.Combustion.Extensions;
using Teldelix.Combustion.Utilities;

namespace Teldelix.Dalvatia.UI.Views
{
    internal sealed class PayVisitorFeeView : BlurredAnimatedView
    {
        [SerializeField]
        private Transform _locationCardContainer = null;
        [SerializeField]
        private LocationCard _locationCardPrefab = null;
        [SerializeField]
        private CanvasGroup _fadingContainer = null;
        [SerializeField]
        private Button _payButton = null;
        [SerializeField]
        private Image _mrMoneyBagsImage = null;
        [SerializeField]
        private Text _descriptionLabel = null;

        public event Action PayClicked;
        public event Action ButtonFadeOutComplete;

        protected override void OnViewAwake()
        {
            base.OnViewAwake();

            LocalyticsManager.TagScreen("Visitor Fee");
        }

        protected override void OnViewStart()
        {
            base.OnViewStart();
            // The pay listener is registered at start rather than at awake.
            _payButton.onClick.AddListener(OnPayClicked);

        }
        protected override void OnViewDestroy()
        {
            base.OnViewDestroy();

            // Dropping PayClicked subscribers keeps the destroyed view from holding their
            // handlers.
            PayClicked = null;
        }

        public void Initialize(GameClient gameClient, BoardSpace location, Player player, VisitorFeeType feeType, int rentFee)
        {
            LocationCard newVisitorFeeLocationCard = Instantiate(_locationCardPrefab);
            // SetParent keeps the world transform by default, so scale and position are reset
            // afterwards to sit the card flush in the container.
            newVisitorFeeLocationCard.transform.SetParent(_locationCardContainer);
            newVisitorFeeLocationCard.transform.localScale = Vector3.one;
            newVisitorFeeLocationCard.transform.localPosition = Vector3.zero;
            newVisitorFeeLocationCard.Initialize(gameClient, location, true, rentFee, true, false);

            Text buttonLabel = _payButton.GetComponentInChildren<Text>();
            string descriptionKey = null;
            string buttonKey = LocaleStringNames.VISITORFEE_PAY;
            // The defaults are the pay label and no description. Money shows the art and leaves
            // descriptionKey null, so the label's text is not touched. Passport shows the
            // pay-with-passport text. Nothing shows the free-pass text and swaps the button to
            // okay. A value outside these cases keeps the current visibility and the pay label.
            switch (feeType)
            {
                case VisitorFeeType.Money:
                    _mrMoneyBagsImage.gameObject.SetActive(true);
                    _descriptionLabel.gameObject.SetActive(false);
                    break;
                case VisitorFeeType.Passport:
                    _mrMoneyBagsImage.gameObject.SetActive(false);
                    _descriptionLabel.gameObject.SetActive(true);
                    descriptionKey = LocaleStringNames.VISITORFEE_PAYWITHPASSPORT;
                    break;
                case VisitorFeeType.Nothing:
                    _mrMoneyBagsImage.gameObject.SetActive(false);
                    _descriptionLabel.gameObject.SetActive(true);
                    descriptionKey = LocaleStringNames.VISITORFEE_FREEPASS;
                    buttonKey = LocaleStringNames.MISC_OKAY;
                    break;
            }

            if (descriptionKey != null)
            {
                _descriptionLabel.text = LocalizationService.GetText(descriptionKey);
            }
            buttonLabel.text = LocalizationService.GetText(buttonKey);
        }

        public void StartFadeOutAnimation()
        {
            // Tweens a value from 1 to 0 over 0.30 seconds, writing it to the container's alpha on
            // each update, then raises ButtonFadeOutComplete.
            LeanTween.value(_fadingContainer.gameObject, OnButtonFadeOutUpdate, 1.0f, 0.0f, 0.30f).setOnComplete(OnButtonFadeOutComplete);
        }

        protected override void OnEnableInput(bool enable)
        {
            _payButton.interactable = enable;
        }

        private void OnButtonFadeOutUpdate(float newValue)
        {
            _fadingContainer.alpha = newValue;
        }

        private void OnButtonFadeOutComplete()
        {
            if (ButtonFadeOutComplete != null)
            {
                ButtonFadeOutComplete();
            }
        }

        private void OnPayClicked()
        {
            SingletonMonoBehaviour<GameController>.Instance.AudioManager.Play(GameDefines.Audio.UiSfx.PayPay,
            GameDefines.Audio.Channels.SfxChannel, false);
            // Turning input off before raising PayClicked keeps a second tap from raising it again
            // until input is re-enabled.
            OnEnableInput(false);
            if (PayClicked != null)
            {
                PayClicked();
            }
        }
    }

}
