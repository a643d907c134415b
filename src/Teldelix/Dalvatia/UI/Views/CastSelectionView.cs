/*
 * Shows one button per cast device reported by the game controller's CastManager and starts
 * casting on the device the player taps. OnViewAwake builds the first list from
 * CastManager.CastDevices, then subscribes to DeviceListUpdated, which rebuilds the buttons
 * whenever the device list changes. OnViewDestroy drops that subscription. Every build goes
 * through PopulateCastDeviceButtons, which parents the new buttons under the layout group and, at
 * the end of the frame, decides whether the list needs scrolling. Choosing a device locks input,
 * asks CastManager to cast, raises CastingRequest and closes the view.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Collections;
using UnityEngine.UI;
using Teldelix.Combustion.UI;
using Teldelix.Combustion.Utilities;
using Teldelix.Dalvatia.UI.Controls;
using Teldelix.Dalvatia.Defines;

namespace Teldelix.Dalvatia.UI.Views
{
    /// <summary>
    /// View that displays a list of cast devices the current platform it's being run on can cast to.
    /// </summary>
    /// <example>How to create a new <see cref="CastSelectionView"/>.
    /// <code>
    /// View viewInstance;
    /// gameController.ViewManager.CreateViewAsync<CastSelectionView>(viewPrefab, layer, delegate(View view){
    ///     viewInstance = view;
    /// });
    /// </code>
    /// </example>
    public sealed class CastSelectionView : BlurredAnimatedView
    {
        [SerializeField]
        private CastSelectionButton _selectButtonPrefab;

        [SerializeField]
        private VerticalLayoutGroup _layoutGroup;

        [SerializeField]
        private Button _closeButton;

        [SerializeField]
        private Scrollbar _scrollbar;

        [SerializeField]
        private ScrollRect _scrollRect;

        private GameController _gameController;

        /// <summary>
        /// Per-button data copied from a cast device before its button is built.
        /// </summary>
        private struct CastButtonInfo
        {
            public string castDeviceId;
            public string castDeviceName;
            public string status;
            public bool isDisconnect;
        }

        #region Public Events

        /// <summary>
        /// Event that is fired when the user requests to (dis)connect to a casting device.
        /// </summary>
        public System.Action<CastingAction> CastingRequest;

        #endregion

        protected override void OnViewAwake()
        {
            _gameController = SingletonMonoBehaviour<GameController>.Instance;

            _closeButton.onClick.AddListener(OnCloseClicked);
            _scrollRect.onValueChanged.AddListener(OnScrollValueChanged);

            IList<Google.Cast.RemoteDisplay.CastDevice> devices = _gameController.CastManager.CastDevices;
            CastButtonInfo[] castButtonInfos = new CastButtonInfo[devices.Count];

            // Reports how many devices were found as a string attribute, even when the count is
            // zero.
            Dictionary<string, string> CastCountAttribute =
                new Dictionary<string, string>() { { "Count", devices.Count.ToString() } };

            LocalyticsManager.TagEvent("nCast_Available", CastCountAttribute);

            for (int i = 0; i < devices.Count; ++i)
            {
                // A device with no status text is labelled "Chromecast", so every button gets a
                // description line.
                castButtonInfos[i] = new CastButtonInfo
                {
                    castDeviceId = devices[i].DeviceId,
                    castDeviceName = devices[i].DeviceName,
                    status = string.IsNullOrEmpty(devices[i].Status) ? "Chromecast" : devices[i].Status
                };
            }

            PopulateCastDeviceButtons(castButtonInfos);

            _gameController.CastManager.DeviceListUpdated += OnDeviceListUpdated;
            LocalyticsManager.TagScreen("Cast Selection");
            base.OnViewAwake();
        }

        private void OnScrollValueChanged(Vector2 values)
        {

        }

        protected override void OnViewDestroy()
        {
            base.OnViewDestroy();
            _closeButton.onClick.RemoveListener(OnCloseClicked);
            _scrollRect.onValueChanged.RemoveListener(OnScrollValueChanged);

            // The unsubscribe has to come before _gameController is set to null, since it reaches
            // CastManager through that field.
            _gameController.CastManager.DeviceListUpdated -= OnDeviceListUpdated;
            _gameController = null;
        }

        private void OnDeviceListUpdated(IList<Google.Cast.RemoteDisplay.CastDevice> castDevices)
        {
            // Removes the old buttons first, walking backwards by index. Unity's Destroy takes
            // effect at the end of the frame, so the old buttons are still children while the new
            // ones are appended after them.
            for (int i = _layoutGroup.transform.childCount - 1; i >= 0; --i)
            {
                Destroy(_layoutGroup.transform.GetChild(i).gameObject);
            }
            // Builds the same records as OnViewAwake, with the same "Chromecast" fallback for an
            // empty status.
            CastButtonInfo[] castButtonInfos = new CastButtonInfo[castDevices.Count];

            for (int i = 0; i < castDevices.Count; ++i)
            {
                castButtonInfos[i] = new CastButtonInfo
                {
                    castDeviceId = castDevices[i].DeviceId,
                    castDeviceName = castDevices[i].DeviceName,
                    status = string.IsNullOrEmpty(castDevices[i].Status) ? "Chromecast" : castDevices[i].Status
                };
            }

            PopulateCastDeviceButtons(castButtonInfos);
        }

        /// <summary>
        /// Toggles the close button and every child that carries a CastSelectionButton component.
        /// Children without one are skipped.
        /// </summary>
        protected override void OnEnableInput(bool enable)
        {
            _closeButton.interactable = enable;
            for (int i = 0, cnt = _layoutGroup.transform.childCount; i < cnt; ++i)
            {
                Transform t = _layoutGroup.transform.GetChild(i);
                CastSelectionButton castSelectionBtn = t.GetComponent<CastSelectionButton>();
                if (castSelectionBtn != null)
                {
                    castSelectionBtn.interactable = enable;
                }
            }
        }

        private void OnCloseClicked()
        {
            Close();
        }

        private void ResetScrollPosition(int numSteps)
        {
            // Scrolling is turned on only when the laid-out content is taller than the scroll
            // view. For example, a 900-unit list in a 600-unit viewport shows the scrollbar, while
            // a 400-unit list hides it and disables the ScrollRect.
            bool needScroll = (_layoutGroup.transform as RectTransform).rect.height > (_scrollRect.transform as RectTransform).rect.height;
            _scrollbar.gameObject.SetActive(needScroll);
            _scrollRect.enabled = needScroll;
        }

        private void OnCastSelectionClicked(CastSelectionButton button)
        {
            // Input is locked first so a second tap cannot start another cast request before the
            // view closes.
            OnEnableInput(false);
            _gameController.CastManager.StartCastingOnDevice(button.CastDeviceId);
            if (CastingRequest != null)
            {
                CastingRequest(CastingAction.RequestToCast);
            }

            OnCloseClicked();
        }

        private void PopulateCastDeviceButtons(CastButtonInfo[] castButtonInfos)
        {
            // With nothing to show, the method returns before starting the layout coroutine, so
            // the scrollbar keeps its current state.
            if (castButtonInfos == null || castButtonInfos.Length == 0)
            {
                return;
            }

            for (int i = 0, cnt = castButtonInfos.Length; i < cnt; ++i)
            {
                CastButtonInfo castButtonInfo = castButtonInfos[i];

                CastSelectionButton instance = Instantiate<CastSelectionButton>(_selectButtonPrefab);

                instance.gameObject.SetActive(true);

                instance.Clicked += OnCastSelectionClicked;
                instance.CastDeviceId = castButtonInfo.castDeviceId;
                instance.CastDeviceName = castButtonInfo.castDeviceName;
                instance.DeviceDescription = castButtonInfo.status;
                instance.IsDisconnect = castButtonInfo.isDisconnect;
                // Passing false to SetParent keeps the button's local layout values instead of its
                // world position.
                instance.transform.SetParent(_layoutGroup.transform, false);
            }

            StartCoroutine(WaitToResetRect(castButtonInfos.Length));
        }

        private IEnumerator WaitToResetRect(int length)
        {
            // Waits until the end of the frame so the layout group has sized itself around the new
            // buttons before its height is measured.
            yield return new WaitForEndOfFrame();
            ResetScrollPosition(length);
        }
    }
}
