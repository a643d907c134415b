/*
 * Shows the roll control for a normal turn and, when the player is in jail, a jail panel with
 * roll, pay and stamp options, turning presses into RollDice, PayJailFee and PayWithStamp events.
 * A normal roll is reported only after the roll control finishes animating out. The jail roll
 * button reports it right away, with a click sound. EnablePlayerInJailView and SetPaymentMethod
 * configure the jail panel.
 */
using Teldelix.Combustion.Localization;
using Teldelix.Localization.Generated;
using System;
using UnityEngine;
using UnityEngine.UI;
using Teldelix.Combustion.Utilities;

namespace Teldelix.Dalvatia.UI.Views
{
    public class RollDiceView : AnimatedView
    {
        /// <summary>
        /// Triggered when player press the roll dice button
        /// </summary>
        public event Action RollDice;

        /// <summary>
        /// Triggered when the player pressed the pay button for jail
        /// </summary>
        public event Action PayJailFee;

        /// <summary>
        /// Triggered when the player presses the 'pay with stamp' if there's no available stamp to use.
        /// </summary>
        public event Action PayWithStamp;

        [SerializeField]
        private Button _rollButton;
        [SerializeField]
        private RollDiceButton _rollControl;
        [SerializeField]
        private GameObject _jailModeObject;
        [SerializeField]
        private Button _jailPayButton;
        [SerializeField]
        private Button _jailStampButton;
        [SerializeField]
        private Button _jailRollButton;
        [SerializeField]
        private Text _rollCount;
        [SerializeField]
        private Text _payCost;

        protected override void OnViewAwake()
        {
            base.OnViewAwake();
            // Only the jail buttons get click listeners here; the normal roll goes through the
            // roll control's animate-out event.
            _jailRollButton.onClick.AddListener(OnRollDice);
            _jailPayButton.onClick.AddListener(OnPayButtonPressed);
            _jailStampButton.onClick.AddListener(OnStampButtonPressed);
            _rollControl.AnimateOutComplete += OnRollButtonAnimated;
            LocalyticsManager.TagScreen("Roll Dice");
        }

        protected override void OnViewDestroy()
        {
            _jailRollButton.onClick.RemoveListener(OnRollDice);
            _jailPayButton.onClick.RemoveListener(OnPayButtonPressed);
            _jailStampButton.onClick.RemoveListener(OnStampButtonPressed);
            _rollControl.AnimateOutComplete -= OnRollButtonAnimated;
        }

        /// <summary>
        /// Input toggling has no effect on this view's buttons.
        /// </summary>
        protected override void OnEnableInput(bool enable)
        {
        }

        public void EnablePlayerInJailView(int attempts, int max)
        {
            _jailModeObject.SetActive(true);
            _rollButton.gameObject.SetActive(false);
            string roll = LocalizationService.GetText(LocaleStringNames.GAMEPLAY_ROLL);
            // attempts is zero-based, so the display adds one: attempts 0 with max 3 shows the
            // roll label followed by 1/3.
            _rollCount.text = string.Format("{0} {1}/{2}", roll, attempts + 1, max);

            // Once attempts equals max, the jail roll button is turned off, leaving the pay or
            // stamp button.
            if (attempts == max)
            {
                _jailRollButton.interactable = false;
            }
        }

        public void SetPaymentMethod(int cost, int money, int topStamp)
        {
            _payCost.text = string.Format("¢{0}", cost);

            // Money must strictly exceed the cost: with a cost of 50, money of 60 shows the pay
            // button, while money of 50 shows the stamp button instead.
            bool hasMonetaryOption = money > cost;
            _jailPayButton.gameObject.SetActive(hasMonetaryOption);
            _jailStampButton.gameObject.SetActive(!hasMonetaryOption);
            // With no money option and a topStamp of -1, PayWithStamp is raised immediately
            // without any press, so subscribers must be attached before this call.
            if (!hasMonetaryOption && topStamp == -1)
            {
                if (PayWithStamp != null)
                {
                    PayWithStamp();
                }
            }
        }

        private void OnRollDice()
        {
            SingletonMonoBehaviour<GameController>.Instance.AudioManager.Play(GameDefines.Audio.GameplaySfx.RollDice_Click,
                GameDefines.Audio.Channels.SfxChannel, false);
            if (RollDice != null)
            {
                RollDice();
            }
        }

        private void OnPayButtonPressed()
        {
            SingletonMonoBehaviour<GameController>.Instance.AudioManager.Play(GameDefines.Audio.UiSfx.UiButtonClickGeneric,
                GameDefines.Audio.Channels.SfxChannel, false);
            if (PayJailFee != null)
            {
                PayJailFee();
            }
        }

        private void OnStampButtonPressed()
        {
            SingletonMonoBehaviour<GameController>.Instance.AudioManager.Play(GameDefines.Audio.UiSfx.UiButtonClickGeneric,
                GameDefines.Audio.Channels.SfxChannel, false);
            if (PayWithStamp != null)
            {
                PayWithStamp();
            }
        }

        /// <summary>
        /// Runs when the roll control finishes animating out; unlike OnRollDice it plays no click
        /// sound.
        /// </summary>
        public void OnRollButtonAnimated()
        {
            if (RollDice != null)
            {
                RollDice();
            }
        }
    }
}
