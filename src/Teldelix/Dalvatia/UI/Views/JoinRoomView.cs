/*
 * Lets the player type a room code and join a networked room, and records in Result how the screen
 * ended. The join button is enabled only while the code has exactly the required length, and typed
 * text is forced to upper case. Network system events drive the flow: JoiningGame locks input, and
 * JoinedGame closes the view unless the room state shows a game already running, in which case the
 * client leaves and a failure modal appears. Join failures show the same modal, and Disconnected
 * closes the view unless that leave was requested here.
 */
using System;
using Teldelix.Combustion.Localization;
using Teldelix.Combustion.Managers;
using Teldelix.Combustion.UI;
using Teldelix.Localization.Generated;
using Teldelix.Dalvatia;
using Teldelix.Dalvatia.Gameplay;
using Teldelix.Dalvatia.Managers;
using Teldelix.Dalvatia.Models;
using Teldelix.Dalvatia.Networking;
using Teldelix.Dalvatia.UI;
using Teldelix.Dalvatia.UI.Modals;
using UnityEngine;
using UnityEngine.UI;

namespace Teldelix.Dalvatia.UI.Views
{
    public class JoinRoomView : CastableView
    {
        [SerializeField] private Text _titleText;
        [SerializeField] private Text _descriptionText;
        [SerializeField] private InputField _roomNameField;
        [SerializeField] private Text _placeholderText;
        [SerializeField] private Button _joinGameButton;
        [SerializeField] private Button _backButton;
        [SerializeField] private Button _settingsButton;
        [SerializeField] private Button _castButton;

        private NetworkManager _netManager;
        private LoadingTransitionManager _loadingTransitionManager;
        /// <summary>
        /// Set when the client leaves a room it joined because a game was already in progress;
        /// while set, Disconnected events are ignored.
        /// </summary>
        private bool _rejoinAttempted;
        /// <summary>
        /// Starts as NONE and is set by each exit path; JoinedGame closes the view only when it is
        /// JOIN.
        /// </summary>
        private JoinResult _result;

        public enum JoinResult
        {
            NONE,
            JOIN,
            BACK,
            SETTINGS,
            CAST,
            DISCONNECTED
        }

        public event Action ShowSettings;

        public JoinResult Result
        {
            get { return _result; }
        }

        protected override void OnViewAwake()
        {
            base.OnViewAwake();

            _netManager = _gameController.NetworkManager;
            _loadingTransitionManager = _gameController.LoadingTransitionManager;
            // The closing paths unsubscribe first, while JoinFailed and the rejoin branch
            // subscribe again to keep listening.
            _netManager.Subscribe(NetworkEventType.System, OnSystemEvent);

            _titleText.text = LocalizationService.GetText(LocaleStringNames.JOINROOM_TITLE);
            _descriptionText.text = LocalizationService.GetText(LocaleStringNames.JOINROOM_INSTRUCTIONS);
            _placeholderText.text = LocalizationService.GetText(LocaleStringNames.JOINROOM_ENTERCODE);
            _joinGameButton.GetComponentInChildren<Text>().text = LocalizationService.GetText(LocaleStringNames.JOINROOM_JOIN);
            _castButton.GetComponentInChildren<Text>().text = LocalizationService.GetText(LocaleStringNames.MISC_PLAYONTV);

            //Button listeners
            _joinGameButton.onClick.AddListener(OnJoinGame);
            _backButton.onClick.AddListener(OnGoBack);
            _settingsButton.onClick.AddListener(OnGoToSettings);
            _roomNameField.onValueChange.AddListener(OnRoomNameValueChanged);
            _roomNameField.onEndEdit.AddListener(OnRoomNameEntered);

            UpdateJoinGameButton();

            LocalyticsManager.TagScreen("Join Room");
        }

        private void UpdateJoinGameButton()
        {
            // Example: a code of exactly the required length enables the button; a code one
            // character short, or an empty field, leaves it disabled.
            _joinGameButton.interactable = (!string.IsNullOrEmpty(_roomNameField.text)) && (_roomNameField.text.Length == GameDefines.Game.ROOM_NAME_LENGTH);
        }

        void OnRoomNameValueChanged(string roomName)
        {
            // Upper-casing on every change means the code passed to JoinRoom is in upper case.
            _roomNameField.text = _roomNameField.text.ToUpper();
            UpdateJoinGameButton();
        }

        void OnRoomNameEntered(string roomName)
        {
            // The button ends in the state UpdateJoinGameButton computes from the field text.
            _joinGameButton.interactable = roomName.Length == GameDefines.Game.ROOM_NAME_LENGTH;
            UpdateJoinGameButton();
        }
        protected override void OnViewDestroy()
        {
            base.OnViewDestroy();


            //Button listeners
            _joinGameButton.onClick.RemoveListener(OnJoinGame);
            _backButton.onClick.RemoveListener(OnGoBack);
            _settingsButton.onClick.RemoveListener(OnGoToSettings);
            _roomNameField.onValueChange.RemoveListener(OnRoomNameValueChanged);
            _roomNameField.onEndEdit.RemoveListener(OnRoomNameEntered);
            _netManager = null;
        }
        #region Button Callbacks
        /// <summary>
        /// The join button follows the code length rather than enable, through
        /// UpdateJoinGameButton.
        /// </summary>
        protected override void OnEnableInput(bool enable)
        {
            _roomNameField.interactable = enable;
            _backButton.interactable = enable;
            _settingsButton.interactable = enable;
            _castButton.interactable = enable;
            UpdateJoinGameButton();
        }
        private void OnJoinGame()
        {
            _gameController.AudioManager.Play(
                GameDefines.Audio.UiSfx.UiButtonClickGeneric,
                GameDefines.Audio.Channels.SfxChannel,
                false,
                1.0f
               );
            // Shows the loading view on the UILoading layer while the join is in progress; the
            // failure paths hide it again.
            _loadingTransitionManager.ShowLoading(GameDefines.Game.LoadingViewName, "UILoading", true);

            _rejoinAttempted = false;
            // Result is set before JoinRoom so that the JoinedGame handler sees JOIN.
            _result = JoinResult.JOIN;
            _netManager.JoinRoom(_roomNameField.text);
        }
        private void OnGoBack()
        {
            _gameController.AudioManager.Play(
                GameDefines.Audio.UiSfx.UiGreyButtonClick,
                GameDefines.Audio.Channels.SfxChannel,
                false,
                1.0f
               );
            Game.inst.ClearGameData();

            // Unsubscribing before Disconnect keeps a Disconnected event from reaching
            // OnSystemEvent and replacing BACK with DISCONNECTED.
            _netManager.Unsubscribe(NetworkEventType.System, OnSystemEvent);
            _netManager.Disconnect();
            _result = JoinResult.BACK;
            Close();
        }
        private void OnGoToSettings()
        {
            _gameController.AudioManager.Play(
                GameDefines.Audio.UiSfx.UiGreyButtonClick,
                GameDefines.Audio.Channels.SfxChannel,
                false,
                1.0f
               );

            if (ShowSettings != null)
            {
                ShowSettings();
            }
        }
        private void JoinFailed(ClientState state)
        {
            // Subscribes again so that the events of the next join attempt are heard.
            _netManager.Subscribe(NetworkEventType.System, OnSystemEvent);

            JoinFailedModal modal = _gameController.GetAsset<JoinFailedModal>(GameDefines.AssetGroups.MENU_GROUP, GameDefines.Assets.MODAL_JOIN_FAILED);
            modal = _gameController.ViewManager.AddView(modal, "UIModals", true);
            // Only the two join-failure states set any text; LeavingGame, the other caller, sets
            // none.
            switch (state)
            {
                case ClientState.JoinFailedNoGameExists:
                    modal.Title = "INVALID GAME CODE";
                    modal.Description = "PLEASE TRY AGAIN!";
                    break;
                case ClientState.JoinFailedGameIsFull:
                    modal.Title = "GAME IS FULL";
                    modal.Description = "PLEASE TRY A DIFFERENT CODE!";
                    break;
            }

            modal.Closed += OnFailClosed;
        }
        /// <summary>
        /// Re-enables the inputs locked on JoiningGame, unhooks itself and removes the modal from
        /// its layer.
        /// </summary>
        private void OnFailClosed(Layer layer, View view)
        {
            OnEnableInput(true);
            view.Closed -= OnFailClosed;
            _gameController.ViewManager.RemoveView(layer.name, view.name);
        }
        private void OnSystemEvent(NetworkEvent e)
        {
            GameData data = new GameData(e.Data);
            var state = data.GetData<ClientState>(SystemEventData.ClientState.State);

            switch (state)
            {
                case ClientState.Disconnected:
                    // A disconnect that follows a deliberate rejoin leave is ignored; any other
                    // disconnect closes the view with DISCONNECTED.
                    if (!_rejoinAttempted)
                    {
                        _netManager.Unsubscribe(NetworkEventType.System, OnSystemEvent);
                        _result = JoinResult.DISCONNECTED;
                        Close();
                    }
                    break;
                case ClientState.JoiningGame:
                    OnEnableInput(false);
                    break;
                case ClientState.JoinedGame:
                    // Unsubscribes first; when Result is not JOIN, nothing else happens.
                    _netManager.Unsubscribe(NetworkEventType.System, OnSystemEvent);
                    switch (_result)
                    {
                        case JoinResult.JOIN:
                            {
                                ExitGames.Client.Photon.Hashtable properties = _netManager.RoomProperties;
                                if (properties != null)
                                {
                                    GameStateData stateData = new GameStateData();
                                    // The room properties are deserialized into game state; if
                                    // InGame is set, the client leaves instead of closing, and the
                                    // LeavingGame event that follows shows the failure modal.
                                    stateData.Deserialize(properties);

                                    if (stateData.InGame)
                                    {
                                        _rejoinAttempted = true;
                                        _netManager.Subscribe(NetworkEventType.System, OnSystemEvent);
                                        _netManager.LeaveRoom();
                                        break;
                                    }
                                }

                                LocalyticsManager.TagEvent("JoinMenu_Success");
                                Close();
                            }
                            break;
                    }
                    break;
                case ClientState.LeavingGame:
                    // Hides the loading view if it is still up, then shows the failure modal.
                    if (_loadingTransitionManager.IsLoading)
                    {
                        _loadingTransitionManager.HideLoading(false);
                    }

                    JoinFailed(state);
                    break;
                case ClientState.JoinFailedNoGameExists:
                case ClientState.JoinFailedGameIsFull:
                    if (_loadingTransitionManager.IsLoading)
                    {
                        _loadingTransitionManager.HideLoading(false);
                    }

                    JoinFailed(state);
                    break;
            }
        }
        #endregion
    }
}
