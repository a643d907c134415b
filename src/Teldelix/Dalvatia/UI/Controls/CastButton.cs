/*
 * Runs the button that starts or manages screen casting: a click picks one cast view from the cast
 * manager's state, opens it in the HUD or views layer, and tracks it in _view so it can be closed
 * when this client leaves the game. An icon animator mirrors connection state through three
 * triggers, fired from cast manager events and from the button's own requests. Casting passes the
 * selected action, or CastingEnded, on to listeners. Awake must run first because it caches the
 * button, the animator and the game controller that the other members use; Start subscribes to
 * manager events and OnDestroy removes them.
 */
using System;
using System.Collections.Generic;
using Teldelix.Combustion.Localization;
using Teldelix.Combustion.UI;
using Teldelix.Combustion.Utilities;
using Teldelix.Localization.Generated;
using Teldelix.Dalvatia.Defines;
using Teldelix.Dalvatia.Models;
using Teldelix.Dalvatia.Networking;
using Teldelix.Dalvatia.UI.Views;
using UnityEngine;
using UnityEngine.UI;
using Object = UnityEngine.Object;

namespace Teldelix.Dalvatia.UI.Controls
{
    [RequireComponent(typeof(Image))]
    [RequireComponent(typeof(Button))]
    public sealed class CastButton : MonoBehaviour
    {
#region private fields

        [SerializeField] private Text _textField;
        [SerializeField] private Image _iconImage;

        /// <summary>
        /// Animator trigger ids hashed once and shared by all instances, so SetTrigger does not
        /// hash a string on each state change.
        /// </summary>
        private static readonly int NOT_CONNECTED = Animator.StringToHash("not connected");
        private static readonly int CONNECTING = Animator.StringToHash("connecting");
        private static readonly int CONNECTED = Animator.StringToHash("connected");

        private Button _buttonComponent;
        private GameController _gameController;
        private Animator _iconAnimator;
        /// <summary>
        /// The cast view currently open from this button, or null; only one is tracked, and each
        /// open replaces it.
        /// </summary>
        private View _view;

#endregion

#region public fields

		public event Action<CastingAction> Casting;

#endregion

#region properties
        /// <summary>
        /// Valid only after Awake has cached the Button component.
        /// </summary>
        public bool interactable
		{
            get { return _buttonComponent.interactable; }
            set { _buttonComponent.interactable = value; }
        }

#endregion

#region teldelix engine builtin

        void Awake()
        {
            _iconAnimator = _iconImage.GetComponent<Animator>();
            _buttonComponent = GetComponent<Button>();
            _buttonComponent.onClick.AddListener(OnClicked);
            var text = _buttonComponent.GetComponentInChildren<Text>();
            if (text != null)
            {
                text.text = LocalizationService.GetText(LocaleStringNames.MISC_PLAYONTV);
            }

            _gameController = SingletonMonoBehaviour<GameController>.Instance;
        }
#endregion

#region Events

        public void OnClicked()
        {
            _gameController.AudioManager.Play(GameDefines.Audio.UiSfx.UiGreyButtonClick, GameDefines.Audio.Channels.SfxChannel);

            // During a game the views go on the HUD layer, otherwise on the general view layer.
            var viewLayer = (Managers.Game.inst.StateData.InGame) ? "UIHUD" : "UIViews";
            // Checks run in priority order: an active cast opens settings before any device check,
            // and only a supported device that meets requirements, has devices in range and needs
            // no warning reaches the selection list.
            if (_gameController.CastManager.IsCasting)
            {
                OpenCastSettings(viewLayer);
            }
            else if (!_gameController.CastManager.IsDeviceSupported())
            {
                OpenDeviceNotSupported(viewLayer);
            }
            else if (!_gameController.CastManager.DoesDeviceMeetRequirements())
            {
                // No view is opened in this branch, so _view keeps its previous value.
                _gameController.CastManager.ResolveRequirements();
            }
            else if (_gameController.CastManager.CastDevices.Count == 0)
            {
                OpenNoDeviceFound(viewLayer);
            }
            else if (_gameController.CastManager.DoesDeviceRequireWarning())
            {
                ShowDeviceWarningModal(viewLayer);
            }
            else
            {
                OpenCastSelection(viewLayer);
            }
        }

        private void OpenDeviceNotSupported(string viewLayer)
        {
            var uiView = _gameController.GetAsset<CastDeviceNotSupportedView>("Master", GameDefines.Assets.VIEW_CAST_DEVICE_NOT_SUPPORTED);
            _view = _gameController.ViewManager.AddView(uiView, viewLayer);
            _view.Closed += OnViewClosed;
        }

        private void OpenNoDeviceFound(string viewLayer)
        {
            var unfoundView = _gameController.GetAsset<CastNoDeviceFoundView>("Master", GameDefines.Assets.VIEW_CAST_NO_DEVICE_FOUND);
            var view = _gameController.ViewManager.AddView(unfoundView, viewLayer);
            // If devices appear while this view is open, it is removed and the selection view
            // opens on the same layer in its place.
            view.CastDevicesAvailable += () =>
            {
                _gameController.ViewManager.RemoveView(view.Layer.Name, view.Name);
                OpenCastSelection(viewLayer);
            };
            view.Closed += OnViewClosed;
            _view = view;
        }

        private void ShowDeviceWarningModal(string viewLayer)
        {
            // do the warning
            var modalView = _gameController.GetAsset<CastDeviceNotSupportedView>("Master", GameDefines.Assets.VIEW_CAST_DEVICE_NOT_SUPPORTED);
            _view = _gameController.ViewManager.AddView(modalView, viewLayer);
            // The anonymous handler reads _view when the warning closes: OnViewClosed removes the
            // warning and clears _view, then OpenCastSelection sets _view to the new view, so
            // these two calls must stay in this order.
            _view.Closed += delegate
            {
                OnViewClosed(_view.Layer, _view);
                OpenCastSelection(viewLayer);
            };
        }

        private void OpenCastSelection(string viewLayer)
        {
            var selectionViewPrb = _gameController.GetAsset<CastSelectionView>("Master", GameDefines.Assets.VIEW_CAST_SELECTION);
            var slide = _gameController.ViewManager.AddView(selectionViewPrb, viewLayer);
            slide.CastingRequest += OnCastingRequested;
            slide.Closed += OnViewClosed;
            _view = slide;
        }

        /// <summary>
        /// Shared close handler: it unsubscribes itself first so a later Closed on the same view
        /// does not call it again, removes the view by layer and name, and forgets the tracked
        /// view.
        /// </summary>
        private void OnViewClosed(Teldelix.Combustion.UI.Layer layer, Teldelix.Combustion.UI.View view)
        {
            view.Closed -= OnViewClosed;
            _gameController.ViewManager.RemoveView(layer.Name, view.Name);
            _view = null;
        }
		
		/// <summary>
		/// Only a ClientStateChanged event whose state is LeavingGame and whose player is this
		/// client matters; it calls Close on any cast view still tracked.
		/// </summary>
		private void OnSystemEvent(NetworkEvent e)
        {
            var eventId = (SystemEvent)e.EventID;
            switch ( eventId )
            {
                case SystemEvent.ClientStateChanged:
                    var eventData = new GameData(e.Data);
                    var clientState = eventData.GetData<ClientState>( SystemEventData.ClientState.State);
                    switch (clientState)
                    {
                        case ClientState.LeavingGame:
                        {
                            if ( _gameController.NetworkManager.IsThisMe( e.PlayerID ) && _view != null )
                            {
                                _view.Close();
                            }
                            break;
                        }
                    }
                    break;
            }
        }

        private void OpenCastSettings(string viewLayer)
        {
            var uiView = _gameController.GetAsset<CastSettingsView>("Master", GameDefines.Assets.VIEW_CAST_SETTINGS);
            var settingsView = _gameController.ViewManager.AddView(uiView, viewLayer);
            settingsView.StopCasting += OnStopCasting;
            // The device is passed only when one exists; otherwise CastDevice is left unset.
            if (_gameController.CastManager.CurrentCastDevice != null)
            {
                settingsView.CastDevice = _gameController.CastManager.CurrentCastDevice;
            }
            settingsView.Closed += OnViewClosed;
            _view = settingsView;
        }

		private void OnCastingTimedOut()
		{
			UpdateCastState(NOT_CONNECTED);
			// The request raised RequestToCast; the time-out takes it back.
			if (Casting != null) Casting(CastingAction.CastingEnded);
		}

        /// <summary>
        /// Stops the cast in the manager, then raises CastingEnded to listeners; the icon trigger
        /// is not changed here.
        /// </summary>
        private void OnStopCasting()
        {
            _gameController.CastManager.StopCasting();
            if (Casting != null)
            {
                Casting(CastingAction.CastingEnded);
            }
        }

		/// <summary>
		/// The icon shows connecting at once; connected or not connected follow from the manager's
		/// started, ended or timed-out events.
		/// </summary>
		private void OnCastingRequested(CastingAction castingAction)
        {
			UpdateCastState(CONNECTING);
            if (Casting != null)
            {
                Casting(castingAction);
            }
        }
#endregion

#region delegate handlers

        /// <summary>
        /// Runs each time the button is enabled, after Awake on the first time, so _gameController
        /// is already set. No devices gives not connected; devices plus an active cast give
        /// connected; devices without a cast keep the not connected default.
        /// </summary>
        private void OnEnable()
        {
            var elementId = NOT_CONNECTED;
            var castDevices = _gameController.CastManager.CastDevices;
            if (castDevices == null || castDevices.Count == 0)
            {
                elementId = NOT_CONNECTED;
            }
            else if (_gameController.CastManager.IsCasting)
            {
                elementId = CONNECTED;
            }
            UpdateCastState(elementId);
        }

        private void Start()
        {
            // Each subscription here is removed in OnDestroy with the same handler, which is what
            // lets it detach.
            _gameController.CastManager.DeviceListUpdated += OnDeviceListUpdated;
            _gameController.CastManager.CastingStarted += OnCastingStarted;
            _gameController.CastManager.CastingEnded += OnCastingEnded;
            _gameController.CastManager.CastingTimedOut += OnCastingTimedOut;
            _gameController.NetworkManager.Subscribe(NetworkEventType.System, OnSystemEvent );
        }

        private void OnDestroy()
        {
            _gameController.NetworkManager.Unsubscribe(NetworkEventType.System, OnSystemEvent );
            _gameController.CastManager.DeviceListUpdated -= OnDeviceListUpdated;
            _gameController.CastManager.CastingStarted -= OnCastingStarted;
            _gameController.CastManager.CastingEnded -= OnCastingEnded;
            _gameController.CastManager.CastingTimedOut -= OnCastingTimedOut;
            // Cleared only after unsubscribing, since the unsubscribe calls above still need it.
            _gameController = null;
        }

        private void OnDeviceListUpdated(IList<Google.Cast.RemoteDisplay.CastDevice> castDevices)
        {
            // An empty or null list overrides the casting state: casting with zero devices still
            // shows not connected.
            var elementId = _gameController.CastManager.IsCasting ? CONNECTED : NOT_CONNECTED;
            if (castDevices == null || castDevices.Count == 0)
            {
				elementId = NOT_CONNECTED;
            }
            UpdateCastState(elementId);
        }

        private void OnCastingStarted()
        {
			UpdateCastState(CONNECTED);
        }

        private void OnCastingEnded()
        {
			UpdateCastState(NOT_CONNECTED);
        }

        private void UpdateCastState(int triggerId)
        {
			_iconAnimator.SetTrigger(triggerId);
        }
#endregion
    }
}
