/*
 * Dialog with three buttons: one opens an external help page in the browser, one re-reads the cast
 * manager's device list and raises CastDevicesAvailable when that list is non-empty, and one
 * closes the view. Each press plays a click sound before acting, and an analytics event is tagged
 * when the view wakes. OnViewDestroy releases the button listeners, the event's subscribers and
 * the cached controller reference.
 */
using System;
using Teldelix.Combustion.Localization;
using Teldelix.Localization.Generated;
using Google.Cast.RemoteDisplay;
using UnityEngine;
using UnityEngine.UI;
using Teldelix.Combustion.Utilities;

namespace Teldelix.Dalvatia.UI
{
    internal sealed class CastNoDeviceFoundView : BlurredAnimatedView
    {
        [SerializeField]
        private Button _learnMoreButton;
        [SerializeField]
        private Button _resetButton;
        [SerializeField]
        private Button _closeButton;

        private GameController _gameController;
        /// <summary>
        /// Raised only from OnRetryClicked, and only when the device list holds at least one
        /// device; OnViewDestroy clears every subscriber.
        /// </summary>
        public event Action CastDevicesAvailable;

        protected override void OnViewAwake()
        {
            base.OnViewAwake();

            _gameController = GameController.Instance;

            _learnMoreButton.onClick.AddListener(OnLearnMoreClicked);
            _resetButton.onClick.AddListener(OnRetryClicked);
            _closeButton.onClick.AddListener(OnCloseClicked);
            LocalyticsManager.TagEvent("PlayonTV_NoDevice");
        }

        protected override void OnViewDestroy()
        {
            // Dropping the subscribers here means the destroyed view no longer holds references to
            // the objects that subscribed.
            CastDevicesAvailable = null;
            _learnMoreButton.onClick.RemoveAllListeners();
            _resetButton.onClick.RemoveAllListeners();
            _closeButton.onClick.RemoveAllListeners();
            _gameController = null;
            base.OnViewDestroy();
        }

        protected override void OnEnableInput(bool enable)
        {
            _learnMoreButton.interactable = enable;
            _resetButton.interactable = enable;
            _closeButton.interactable = enable;
        }

        private void OnCloseClicked()
        {
            _gameController.AudioManager.Play(GameDefines.Audio.UiSfx.UiGreyButtonClick, GameDefines.Audio.Channels.SfxChannel, false, 1);
            Close();
        }

        private void OnRetryClicked()
        {
            _gameController.AudioManager.Play(GameDefines.Audio.UiSfx.UiButtonClickGeneric, GameDefines.Audio.Channels.SfxChannel, false, 1);
            var devices = _gameController.CastManager.CastDevices;
            // A null or empty list does nothing, so the dialog stays open and interactive and
            // retry can be pressed again; with one or more devices, input is disabled before the
            // event is raised.
            if (devices != null && devices.Count > 0)
            {
                this.InputEnabled = false;
                if (CastDevicesAvailable != null)
                {
                    CastDevicesAvailable();
                }
            }
        }

        private void OnLearnMoreClicked()
        {
            _gameController.AudioManager.Play(GameDefines.Audio.UiSfx.UiButtonClickGeneric, GameDefines.Audio.Channels.SfxChannel, false, 1);
            Application.OpenURL("http://cast.google.com");
        }
    }
}
