/*
 * A singleton MonoBehaviour that serves as the game's service hub. In OnBehaviourAwake it
 * registers every manager with AppController, keeps each one in a field, and exposes it through a
 * read-only property. It also prepares the load timeout timer, the Photon network client, the
 * handling of room-property events and the casting audio hooks. Start then switches to BootMode,
 * after the managers exist. Other code, such as the flow steps, reaches these managers through
 * SingletonMonoBehaviour<GameController>.Instance.
 */
using System;
using System.Collections.Generic;
using Assets.Dalvatia.Source.Events;
using ExitGames.Client.Photon;
using Teldelix.Combustion;
using Teldelix.Combustion.Collections;
using Teldelix.Combustion.Localization;
using Teldelix.Combustion.Managers;
using Teldelix.Combustion.UI;
using Teldelix.Combustion.Utilities;
using Teldelix.Localization.Generated;
using Teldelix.Dalvatia.Audio;
using Teldelix.Dalvatia.Cast;
using Teldelix.Dalvatia.Defines;
using Teldelix.Dalvatia.Modes;
using Teldelix.Dalvatia.Models;
using Teldelix.Dalvatia.Networking;
using Teldelix.Dalvatia.Networking.Photon;
using UnityEngine;

namespace Teldelix.Dalvatia
{
    /// <summary>
    /// Controls the game.
    /// </summary>
    public sealed class GameController : SingletonMonoBehaviour<GameController>
    {
        #region Instance Fields

        /// <summary>
        /// These fields are all filled in OnBehaviourAwake, and until then every property below
        /// returns null.
        /// </summary>
        private AppController _appController;
        private AssetManager _assetManager;
        private ViewManager _viewManager;
        private ModeManager _modeManager;
        private InputManager _inputManager;
        private PrefsManager _prefsManager;
        private NetworkManager _networkManager;
        private CastManager _castManager;
        private CountdownTimer _timeoutTimer;
        private AudioManager _audioManager;
        private LoadingTransitionManager _loadingTransitionManager;

        /// <summary>
        /// Created with the instance and exposed through EventObserver, so it exists even before
        /// OnBehaviourAwake runs.
        /// </summary>
        private readonly MultiEventObserver<AppEvent> _eventObserver = new MultiEventObserver<AppEvent>();

        private CameraAnimatorController _cameraAnimator;

        public AudioSource backgroundMusicSource;

        #endregion Instance Fields

        #region Public Methods, Events

        /// <summary>
        /// Raised when the load-into-game countdown finishes without StopLoadIntoGameTimer having
        /// been called.
        /// </summary>
        public event Action LoadIntoGameTimedOut;

        #endregion Public Methods, Events

        #region Public Properties

        public AudioManager AudioManager
        {
            get
            {
                return _audioManager;
            }
        }

        public AssetManager AssetManager
        {
            get
            {
                return _assetManager;
            }
        }

        public ViewManager ViewManager
        {
            get
            {
                return _viewManager;
            }
        }

        public ModeManager ModeManager
        {
            get
            {
                return _modeManager;
            }
        }

        public InputManager InputManager
        {
            get
            {
                return _inputManager;
            }
        }

        public NetworkManager NetworkManager
        {
            get
            {
                return _networkManager;
            }
        }

        public PrefsManager PrefsManager
        {
            get
            {
                return _prefsManager;
            }
        }

        public LoadingTransitionManager LoadingTransitionManager
        {
            get
            {
                return _loadingTransitionManager;
            }
        }

        public CameraAnimatorController CameraAnimator
        {
            get
            {
                return _cameraAnimator;
            }
        }

        public MultiEventObserver<AppEvent> EventObserver
        {
            get
            {
                return _eventObserver;
            }
        }

        public CastManager CastManager
        {
            get
            {
                return _castManager;
            }
        }

        /// <summary>
        /// Set to Photon connection data in OnBehaviourAwake, and replaceable by any caller through
        /// the setter.
        /// </summary>
        public INetworkConnectionData ConnectionData
        {
            get;
            set;
        }

        #endregion Public Properties

        #region Overridden Methods

        /// <summary>
        /// Called when the behaviour instantiates. 
        /// Use this to initialize variables that should keep their values between scene loads.
        /// </summary>
        protected override void OnBehaviourAwake()
        {
            // Caps the frame rate at 30, keeps the screen from dimming and accepts a single touch
            // at a time.
            Application.targetFrameRate = 30;
            Screen.sleepTimeout = SleepTimeout.NeverSleep;
            Input.multiTouchEnabled = false;

            _appController = AppController.Instance;
            // Each RegisterManager call returns the manager that the matching property exposes for
            // the rest of the session.
            _audioManager = _appController.RegisterManager<AudioManager>();
            _assetManager = _appController.RegisterManager<AssetManager>();
            _viewManager = _appController.RegisterManager<ViewManager>();
            _modeManager = _appController.RegisterManager<ModeManager>();
            _inputManager = _appController.RegisterManager<InputManager>();
            _networkManager = _appController.RegisterManager<NetworkManager>();
            _prefsManager = _appController.RegisterManager<PrefsManager>();
            _loadingTransitionManager = _appController.RegisterManager<LoadingTransitionManager>();
            _castManager = _appController.RegisterManager<CastManager>();

            // Restore only sets the duration. The timer does not run until StartLoadIntoGameTimer
            // starts it.
            _timeoutTimer = _appController.CreateTimer(Timer.CountdownTimer) as CountdownTimer;
            _timeoutTimer.Completed += OnTimeoutTimerCompleted;
            _timeoutTimer.Restore(GameDefines.Game.GameLoadTimeoutSeconds);

            // This comes after the view manager is registered, because the loading transitions are
            // built on it.
            _loadingTransitionManager.Initialize(_viewManager);

            // The client is assigned before the subscription, so system events from this client
            // reach OnSystemEvent.
            _networkManager.Client = NetworkFactory.CreateNetworkClient(NetworkFactory.ConnectionType.PHOTON);
            _networkManager.Subscribe(NetworkEventType.System, OnSystemEvent);

            // Unity returns null here when the scene has no CameraAnimatorController, so
            // CameraAnimator can be null.
            _cameraAnimator = FindObjectOfType<CameraAnimatorController>();

            _castManager.CastingStarted += OnCastingStarted;
            _castManager.CastingEnded += OnCastingEnded;
            // A casting timeout takes the same path as a normal end, so the SFX volume is restored
            // in both cases.
            _castManager.CastingTimedOut += OnCastingEnded;

            ConnectionData = new PhotonConnectionData
            {
                ApplicationId = "YOUR_PHOTON_APP_ID",
                ServerRegion = "us"
            };
        }

        /// <summary>
        /// The null check covers the case of no subscribers.
        /// </summary>
        private void OnTimeoutTimerCompleted(CountdownTimer countdownTimer)
        {
            if (LoadIntoGameTimedOut != null)
            {
                LoadIntoGameTimedOut();
            }
        }

        /// <summary>
        /// Only RoomPropertiesChanged is handled. The room's properties are deserialised into the shared game
        /// state, so a joining player adopts the room's state.
        /// </summary>
        private static void OnSystemEvent(NetworkEvent evt)
        {
            // Every system event other than RoomPropertiesChanged is ignored.
            if (evt.EventID != (int)SystemEvent.RoomPropertiesChanged)
            {
                return;
            }

            // The event payload is wrapped so the room property table can be read by key and then
            // loaded into the shared game state.
            GameData gameData = new GameData(evt.Data);
            Hashtable roomProperties = gameData.GetData<Hashtable>(SystemEventData.RoomProperties.Properties);

            Managers.Game.inst.StateData.Deserialize(roomProperties);
        }

        private void OnCastingStarted()
        {
            // SFX stays muted for as long as casting lasts. OnCastingEnded restores it.
            _audioManager.MuteValue("sfxVolume");

            if (_networkManager.IsConnected)
            {
                // The host is told only while connected. The payload's CAST_ACTION entry carries
                // the casting action as an int.
                _networkManager.RaiseEvent(NetworkEventType.Host, (int)GameEvents.Host.CAST_REQUESTED, new Dictionary<string, object>
                {
                    { "CAST_ACTION", (int)CastingAction.CastingStarted }
                });
            }
        }

        private void OnCastingEnded()
        {
            // The SFX level is restored from gameplaySfxVolume, not from the value it had before
            // the mute. For example, if gameplaySfxVolume is -10, sfxVolume becomes -10.
            float volumeValue = _audioManager.GetFloatValue("gameplaySfxVolume");
            _audioManager.SetFloatValue("sfxVolume", volumeValue);

            if (_networkManager.IsConnected)
            {
                _networkManager.RaiseEvent(NetworkEventType.Host, (int)GameEvents.Host.CAST_REQUESTED, new Dictionary<string, object>
                {
                    { "CAST_ACTION", (int)CastingAction.CastingEnded }
                });
            }
        }

        /// <summary>
        /// Called once, before the first frame update, if the MonoBehaviour is enabled.
        /// </summary> 
        private void Start()
        {
            // Start runs after OnBehaviourAwake, so BootMode begins with every manager already
            // registered.
            _modeManager.ChangeMode<BootMode>();
        }

        /// <summary>
        /// Called when the behaviour is destroyed.
        /// </summary>
        protected override void OnBehaviourDestroy()
        {
        }

        private void OnApplicationQuit()
        {
            // Any active cast is stopped when the app quits.
            if (_castManager.IsCasting)
            {
                _castManager.StopCasting();
            }
        }

        private void OnApplicationPause(bool pauseStatus)
        {
            // Pause listeners are told of both pausing and resuming, before any disconnect.
            Managers.Game.inst.Paused.Call(pauseStatus);

            if (pauseStatus && _networkManager.IsConnected)
            {
                // Queued commands are flushed first so that they are sent before the connection
                // closes. Resuming does not reconnect here.
                _networkManager.SendOutgoingCommands();
                _networkManager.Disconnect();
            }
        }

        #endregion Overridden Methods

        #region Public Methods

        public void StartLoadIntoGameTimer()
        {
            // The countdown is reset to the full timeout before it starts, so each call restarts
            // it from the beginning.
            _timeoutTimer.Restore(GameDefines.Game.GameLoadTimeoutSeconds);
            _timeoutTimer.Start();
        }

        public void StopLoadIntoGameTimer()
        {
            _timeoutTimer.Stop();
        }

        /// <summary>
        /// Indices 0 to 3 map to the four token assets. Any other index leaves the name empty, and
        /// that empty name is still passed to GetAsset.
        /// </summary>
        public TokenControl GetPlayerToken(int index)
        {
            string name = string.Empty;

            switch (index)
            {
                case 0:
                    name = GameDefines.Assets.UI_PLAYER_TOKEN_EIFFEL;
                    break;
                case 1:
                    name = GameDefines.Assets.UI_PLAYER_TOKEN_EASTER;
                    break;
                case 2:
                    name = GameDefines.Assets.UI_PLAYER_TOKEN_SPHINX;
                    break;
                case 3:
                    name = GameDefines.Assets.UI_PLAYER_TOKEN_LIBERTY;
                    break;
                default:
                    break;
            }

            return GetAsset<TokenControl>("Master", name);
        }

        public Sprite GetPlayerTokenImage(int index)
        {
            // The token's image is read without a null check, so the index must resolve to a
            // token.
            var token = GetPlayerToken(index);
            return token.TokenImage.sprite;
        }

        /// <summary>
        /// Indices 0 to 3 return the localized token names. Any other index returns an empty
        /// string.
        /// </summary>
        public string GetPlayerName(int tokenIndex)
        {
            string name = string.Empty;
            switch (tokenIndex)
            {
                case 0:
                    name = LocalizationService.GetText(LocaleStringNames.TOKEN_NAME0);
                    break;
                case 1:
                    name = LocalizationService.GetText(LocaleStringNames.TOKEN_NAME1);
                    break;
                case 2:
                    name = LocalizationService.GetText(LocaleStringNames.TOKEN_NAME2);
                    break;
                case 3:
                    name = LocalizationService.GetText(LocaleStringNames.TOKEN_NAME3);
                    break;
                default:
                    break;
            }
            return name;
        }

        /// <summary>
        /// Looks up the group, then the asset, then casts it, with no null checks between the
        /// steps. Both the group and the asset must exist.
        /// </summary>
        public T GetAsset<T>(string groupName, string assetName) where T : class
        {
            AssetGroup group = _assetManager.GetAssetGroup(groupName);
            Asset asset = group.GetAsset(assetName);

            return asset.CastTo<T>();
        }
        #endregion Public Methods
    }

} // namespace Teldelix.Dalvatia
