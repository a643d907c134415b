/*
 * Asks the player to confirm a flight to a board location, showing a localized prompt and a card
 * for that location. The owner calls Initialize after creation to build the card and turn input
 * on, then listens to Yes and No. The view raises those events but does not close itself; that is
 * left to the listeners.
 */
using Teldelix.Combustion.UI;
using Teldelix.Dalvatia.Clients;
using Teldelix.Dalvatia.Gameplay;
using Teldelix.Dalvatia.UI.Controls;
using UnityEngine;
using System;
using Teldelix.Localization.Generated;
using Teldelix.Combustion.Localization;

namespace Teldelix.Dalvatia.UI.Views
{
    public sealed class FlyConfirmView : BlurredAnimatedView
    {
        #region Private Fields

        [SerializeField]
        private UnityEngine.UI.Text _messageText;

        [SerializeField]
        private UnityEngine.UI.Button _yesButton;

        [SerializeField]
        private UnityEngine.UI.Button _noButton;

        [SerializeField]
        private Transform _locationCardContainer;

        [SerializeField]
        private LocationCard _locationCardPrefab;

        #endregion

        #region Public Events

        public event System.Action Yes;
        public event System.Action No;

        #endregion

        protected override void OnViewAwake()
        {
            base.OnViewAwake();
            _messageText.text = LocalizationService.GetText(LocaleStringNames.AIRPORT_CONFIRMMESSAGE);

            _yesButton.onClick.AddListener(OnYesButtonPressed);
            _noButton.onClick.AddListener(OnNoButtonPressed);

            LocalyticsManager.TagScreen("Take Flight Confirm");
        }

        protected override void OnViewDestroy()
        {
            base.OnViewDestroy();

            _yesButton.onClick.RemoveListener(OnYesButtonPressed);
            _noButton.onClick.RemoveListener(OnNoButtonPressed);
        }

        public void Initialize(GameClient gameClient, BoardSpace location)
        {
            // The card is parented with its world transform kept, so its scale and position are
            // reset afterwards to put it at the container's origin at unit size.
            LocationCard locationCard = Instantiate<LocationCard>(_locationCardPrefab);

            locationCard.transform.SetParent(_locationCardContainer);
            locationCard.transform.localScale = Vector3.one;
            locationCard.transform.localPosition = Vector3.zero;

            locationCard.Initialize(gameClient, location, false, 0, true, false);

            // Input is enabled only after the card exists, through the inherited InputEnabled
            // property. OnEnableInput below is what maps an input state onto the two buttons.
            InputEnabled = true;
        }

        protected override void OnEnableInput(bool enable)
        {
            _yesButton.interactable = enable;
            _noButton.interactable = enable;
        }

        private void OnYesButtonPressed()
        {
            // The null check keeps a press with no subscribers from throwing; the same holds for
            // No below.
            if (Yes != null)
            {
                Yes();
            }
        }

        private void OnNoButtonPressed()
        {
            if (No != null)
            {
                No();
            }
        }
    }
}
