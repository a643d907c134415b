/*
 * Runs the multiplayer lobby screen. On awake it builds one token selector per container, fills in
 * the labels, and starts a lobby client on the network manager; when this device is host it first
 * starts a lobby host. Player actions (claiming a token, toggling an AI, casting, starting) are
 * sent to the host as network events and do not change local state. The UI changes only when the
 * client raises events back, such as token selections, player count, can-start and start-game.
 * Each exit path records a LobbyResult, and the back and network-error paths stop and null the
 * host and client before closing.
 */
namespace Teldelix.Dalvatia.UI.Views
{
    using Combustion.UI;
    using Combustion.Utilities;
    using Defines;
    using Managers;
    using Networking;
    using System;
    using System.Collections;
    using System.Collections.Generic;
    using UI.Controls;
    using UnityEngine;
    using UnityEngine.UI;

    public class LobbyView : CastableView
    {
        #region Event Handlers
        /// <summary>
        /// Raised by the settings button after popups are dismissed; the lobby neither opens
        /// settings nor closes itself here.
        /// </summary>
        public event Action ShowSettings;
        #endregion

        #region Variables (private)
        #pragma warning disable 0649 // variable declared but not used. (variables are set from the inspector)
        #region serialized
        [SerializeField]
        private Text _lobbyPromptText;

        [SerializeField]
        private Text _joinCodeLabel;

        [SerializeField]
        private Text _roomCodeText;

        [SerializeField]
        private Text _playerCountLabel;

        [SerializeField]
        private Text _playerCountText;

        [SerializeField]
        private Button _startGameButton;

        [SerializeField]
        private Button _backButton;

        [SerializeField]
        private Button _settingsButton;

        [SerializeField]
        private CastButton _castButton;

        [SerializeField]
        private Button _dismissPopupsButton;

        [SerializeField]
        private PlayerPieceSelector _playerPieceSelectorPrefab;

        /// <summary>
        /// One selector is created per container, and the container's position in this list becomes
        /// the token index sent in TOKEN packets and used to pick the token prefab and the
        /// selection sound.
        /// </summary>
        [SerializeField]
        private List<GameObject> _playerPieceContainers;

        /// <summary>
        /// Shown on non-host devices in place of the start button, and hidden again if
        /// DetermineHost promotes this device.
        /// </summary>
        [SerializeField]
        private Text _waitingForHostText;
        #endregion
        #pragma warning restore 0649

        private NetworkManager _netManager = null;
        private Combustion.Managers.LoadingTransitionManager _loadTransitionManager = null;
        /// <summary>
        /// Non-null only while this device runs the host; DetermineHost uses null to avoid starting
        /// a second host.
        /// </summary>
        private Clients.LobbyHost _lobbyHost = null;
        private Clients.LobbyClient _lobbyClient = null;
        /// <summary>
        /// Entry i always has TokenIndex i, because OnUpdateTokens indexes this list directly by a
        /// player's tokenIndex.
        /// </summary>
        private List<PlayerPieceSelector> _playerSelectors = null;
        /// <summary>
        /// Stays NONE until one of the closing paths sets it.
        /// </summary>
        private LobbyResult _result = LobbyResult.NONE;

        //tween variables
        float _maxTitleSize = 1.2f;
        /// <summary>
        /// With these values one pulse cycle takes 4.2 s: shrink for 0.6 s, wait 3 s, then grow for
        /// 0.6 s, since only the grow step carries the delay.
        /// </summary>
        float _titlePulseSpeed = 0.6f;
        float _delayBetweenPulses = 3f;
        LeanTweenType _easingIn = LeanTweenType.easeOutBack;
        LeanTweenType _easingOut = LeanTweenType.easeInBack;
        #endregion

        #region Variables (public)
        public LobbyResult Result
        {
            get { return _result; }
        }
        #endregion

        #region Methods (protected)
        /// <summary>
        /// Selectors are built first, then labels, then host and client, so every handler
        /// subscribed below finds the selectors already in place.
        /// </summary>
        protected override void OnViewAwake()
        {
            base.OnViewAwake();

            _playerSelectors = new List<PlayerPieceSelector>();
            for (int i = 0; i < _playerPieceContainers.Count; i++)
            {
                var playerSelector = Instantiate(_playerPieceSelectorPrefab);
                // Setting transform.parent keeps the world position, so the local position, scale
                // and rotation are reset so the selector sits at the container's origin.
                playerSelector.transform.parent = _playerPieceContainers[i].transform;
                playerSelector.transform.localPosition = Vector3.zero;
                playerSelector.transform.localScale = Vector3.one;
                playerSelector.transform.localRotation = Quaternion.identity;
                _playerSelectors.Add(playerSelector);
                _playerSelectors[i].TokenIndex = i;
                // Guid.Empty marks an unclaimed token; OnSelectorClicked treats it as claimable.
                _playerSelectors[i].Player = Guid.Empty;
                _playerSelectors[i].SelectionChanged += OnSelectorClicked;
                _playerSelectors[i].SelectionChangedAi += OnSelectorAiClicked;
                _playerSelectors[i].CloseAllOtherPopups += CloseAllOtherPopups;
                _playerSelectors[i].Init();

                // The token visual for index i is taken from GameController's token i; SetParent
                // keeps the world position, so only the local position is reset to centre it in
                // TokenContainer.
                TokenControl tokenControl = Instantiate(GameController.Instance.GetPlayerToken(i));
                tokenControl.transform.SetParent(_playerSelectors[i].TokenContainer);
                tokenControl.transform.localPosition = Vector3.zero;
            }

            _netManager = _gameController.NetworkManager;
            _loadTransitionManager = _gameController.LoadingTransitionManager;

            _joinCodeLabel.text = Combustion.Localization.LocalizationService.GetText(Localization.Generated.LocaleStringNames.LOBBY_JOINCODE);

            // Local games have no room name to share, so a placeholder code is shown.
            if (_netManager.IsLocal)
            {
                _roomCodeText.text = "----";
            }
            else
            {
                _roomCodeText.text = _netManager.RoomName;
            }

            int numPlayers = Game.inst.playerManager.Count;
            // The singular label is used for 0 or 1 players, so 1 gives the singular text and 3
            // gives the plural.
            string playersText = (numPlayers <= 1) ? Combustion.Localization.LocalizationService.GetText(Localization.Generated.LocaleStringNames.LOBBY_PLAYER) : Combustion.Localization.LocalizationService.GetText(Localization.Generated.LocaleStringNames.LOBBY_PLAYERS);
            _playerCountLabel.text = playersText;
            _playerCountText.text = numPlayers.ToString();
            _lobbyPromptText.text = Combustion.Localization.LocalizationService.GetText(Localization.Generated.LocaleStringNames.LOBBY_SELECTTOKEN);

            // Update localized text
            _castButton.GetComponentInChildren<Text>().text = Combustion.Localization.LocalizationService.GetText(Localization.Generated.LocaleStringNames.MISC_PLAYONTV);
            _startGameButton.GetComponentInChildren<Text>().text = Combustion.Localization.LocalizationService.GetText(Localization.Generated.LocaleStringNames.LOBBY_STARTGAME);

            // Start hosting if host
            if (_netManager.IsHost)
            {
                _lobbyHost = new Clients.LobbyHost(_netManager);
                _lobbyHost.StartHosting();

                _waitingForHostText.gameObject.SetActive(false);
            }
            else
            {
                // Disable this button if you're not the host
                _startGameButton.gameObject.SetActive(false);
                _waitingForHostText.gameObject.SetActive(true);
            }

            // Start client
            _lobbyClient = new Clients.LobbyClient(_netManager);
            // The client is started before its events are subscribed, so anything it raises during
            // StartClient itself reaches no handler here.
            _lobbyClient.StartClient(Game.inst.player, _gameController.CastManager);
            _lobbyClient.UpdateTokenSelections += OnUpdateTokens;
            _lobbyClient.UpdatePlayerCount += OnUpdatePlayerCount;
            _lobbyClient.CanStart += OnCanStartGame;
            _lobbyClient.StartGame += OnStartGameEvent;
            _lobbyClient.LeftGame += OnLeftGame;
            _lobbyClient.Disconnected += OnDisconnected;
            _lobbyClient.LobbyFull += OnRoomFull;

            // Each of these listeners is removed again in OnViewDestroy.
            _startGameButton.onClick.AddListener(OnStartGame);
            _backButton.onClick.AddListener(OnGoBack);
            _settingsButton.onClick.AddListener(OnSettingsPressed);
            _castButton.Casting += OnCastingRequested;
            _dismissPopupsButton.onClick.AddListener(DismissAllPopups);
        }

        /// <summary>
        /// The start button stays non-interactable until the client raises CanStart with true.
        /// </summary>
        protected override void OnViewStart()
        {
            base.OnViewStart();

            // Set the start button as enabled/disabled
            SetStartEnabled(false);

            SetStartEnabled(false);

            // The first grow has no delay; after that ShrinkText and GrowText hand off to each
            // other through completion callbacks, so the pulse repeats for as long as the object
            // lives.
            LeanTween.scale(_lobbyPromptText.gameObject, new Vector3(_maxTitleSize, _maxTitleSize), _titlePulseSpeed).setOnComplete(ShrinkText).setEase(_easingOut);

            LocalyticsManager.TagScreen("Lobby");
            // Custom dimension 0 is given the room name.
            LocalyticsManager.SetCustomDimension(0, _netManager.RoomName);

            Combustion.Utilities.SingletonMonoBehaviour<GameController>.Instance.AudioManager.Play(GameDefines.Audio.UiSfx.Lobby_AnimateIn, GameDefines.Audio.Channels.GameplaySfxChannel);
        }

        /// <summary>
        /// The host and client are stopped here only if they are still non-null; OnGoBack and
        /// OnNetworkErrorModalClosed stop them and set them to null first.
        /// </summary>
        protected override void OnViewDestroy()
        {
            base.OnViewDestroy();

            foreach (PlayerPieceSelector selector in _playerSelectors)
            {
                selector.SelectionChanged -= OnSelectorClicked;
                selector.SelectionChangedAi -= OnSelectorAiClicked;
                selector.CloseAllOtherPopups -= CloseAllOtherPopups;
            }

            _startGameButton.onClick.RemoveListener(OnStartGame);
            _backButton.onClick.RemoveListener(OnGoBack);
            _settingsButton.onClick.RemoveListener(OnSettingsPressed);
            _castButton.Casting -= OnCastingRequested;
            _dismissPopupsButton.onClick.RemoveListener(DismissAllPopups);

            // This reads _netManager, so it must run before _netManager is cleared at the end of
            // the method.
            if (_netManager.IsHost && _lobbyHost != null)
            {
                _lobbyHost.StopHosting();
                _lobbyHost = null;
            }

            if (_lobbyClient != null)
            {
                _lobbyClient.Disconnected -= OnDisconnected;
                _lobbyClient.LeftGame -= OnLeftGame;
                _lobbyClient.UpdateTokenSelections -= OnUpdateTokens;
                _lobbyClient.CanStart -= OnCanStartGame;
                _lobbyClient.StartGame -= OnStartGameEvent;
                _lobbyClient.LobbyFull -= OnRoomFull;

                _lobbyClient.StopHosting();
                _lobbyClient = null;
            }

            _netManager = null;
        }

        /// <summary>
        /// The start button's interactable state follows enable directly and overrides the last
        /// CanStart value until the client raises CanStart again.
        /// </summary>
        protected override void OnEnableInput(bool enable)
        {
            // Update the state of all the buttons
            SetStartEnabled(enable);

            _backButton.interactable = enable;
            _settingsButton.interactable = enable;
            _castButton.interactable = enable;
        }
        #endregion

        #region Methods (private)

        /// <summary>
        /// Returns the prompt to normal scale over _titlePulseSpeed, then chains into GrowText.
        /// </summary>
        private void ShrinkText()
        {
            LeanTween.scale(_lobbyPromptText.gameObject, new Vector3(1, 1), _titlePulseSpeed).setOnComplete(GrowText).setEase(_easingIn);
        }

        /// <summary>
        /// Scales the prompt back up after waiting _delayBetweenPulses, then chains into
        /// ShrinkText.
        /// </summary>
        private void GrowText()
        {
            LeanTween.scale(_lobbyPromptText.gameObject, new Vector3(_maxTitleSize, _maxTitleSize), _titlePulseSpeed).setOnComplete(ShrinkText).setEase(_easingOut).setDelay(_delayBetweenPulses);
        }

        /// <summary>
        /// Cast choices go to the host as an event carrying the action as an int under CAST_ACTION;
        /// nothing is changed locally.
        /// </summary>
        private void OnCastingRequested(CastingAction castingAction)
        {
            _netManager.RaiseEvent(NetworkEventType.Host, (int)GameEvents.Host.CAST_REQUESTED, new Dictionary<string, object>() { { "CAST_ACTION", (int)castingAction } });
        }

        /// <summary>
        /// For another player leaving, a loading overlay still showing is hidden and this device
        /// checks whether it has become host. For this player, the result becomes DISCONNECTED and
        /// a modal is shown, and closing the modal runs the teardown.
        /// </summary>
        private void OnDisconnected(Guid playerId)
        {
            // Handle someone else leaving
            if(!_netManager.IsThisMe(playerId))
            {
                if(_loadTransitionManager.IsLoading)
                {
                    _loadTransitionManager.HideLoading();
                }

                // Only has an effect if the network manager now reports this device as host.
                DetermineHost();
            }
            // Handle self disconnecting
            else
            {
                _result = LobbyResult.DISCONNECTED;

                Modals.JoinFailedModal m = _gameController.GetAsset<Modals.JoinFailedModal>(GameDefines.AssetGroups.MENU_GROUP, GameDefines.Assets.MODAL_JOIN_FAILED);
                // AddView's return value, not the asset fetched above, is the modal that receives
                // the texts and the Closed handler.
                m = _gameController.ViewManager.AddView(m, "UIModals") as Modals.JoinFailedModal;
                m.Title = Combustion.Localization.LocalizationService.GetText(Localization.Generated.LocaleStringNames.CONNECTION_LOST);
                m.Description = Combustion.Localization.LocalizationService.GetText(Localization.Generated.LocaleStringNames.CONNECTION_LOST_DESCRIPTION);

                m.Closed += OnNetworkErrorModalClosed;
            }
        }

        /// <summary>
        /// Closes only when the departing player is this one; Result is left as it was, so it can
        /// still be NONE.
        /// </summary>
        private void OnLeftGame(Guid playerId)
        {
            if(_netManager.IsThisMe(playerId))
            {
                Close();
            }
            //else, ignore
        }

        /// <summary>
        /// Follows the same teardown as OnGoBack but does not call Disconnect; the result was
        /// already set to DISCONNECTED when the modal opened.
        /// </summary>
        private void OnNetworkErrorModalClosed(Layer layer, View view)
        {
            view.Closed -= OnNetworkErrorModalClosed;
            _gameController.ViewManager.RemoveView(layer.name, view.name);

            _loadTransitionManager.ShowLoading(GameDefines.Game.LoadingViewName, "UILoading");
            OnEnableInput(false);

            Game.inst.ClearGameData();

            if (_lobbyHost != null)
            {
                _lobbyHost.StopHosting();
                _lobbyHost = null;
            }

            if (_lobbyClient != null)
            {
                _lobbyClient.UpdateTokenSelections -= OnUpdateTokens;
                _lobbyClient.CanStart -= OnCanStartGame;
                _lobbyClient.StartGame -= OnStartGameEvent;
                _lobbyClient.LeftGame -= OnLeftGame;
                _lobbyClient.Disconnected -= OnDisconnected;
                _lobbyClient.LobbyFull -= OnRoomFull;

                _lobbyClient.StopHosting();
                _lobbyClient = null;
            }

            Close();
        }

        /// <summary>
        /// Promotes this device once the network manager reports it as host: it starts a host and
        /// shows the start button, whose interactable state is left unchanged.
        /// </summary>
        private void DetermineHost()
        {
            if(!_netManager.IsHost)
            {
                //Not host
                return;
            }

            if(_lobbyHost != null)
            {
                //Already host
                return;
            }

            _lobbyHost = new Clients.LobbyHost(_netManager);
            _lobbyHost.StartHosting();

            _startGameButton.gameObject.SetActive(true);
            _waitingForHostText.gameObject.SetActive(false);
        }

        private void SetStartEnabled(bool enabled)
        {
            _startGameButton.interactable = enabled;
        }

        private void OnCanStartGame(bool canStart)
        {
            SetStartEnabled(canStart);
        }

        /// <summary>
        /// Runs three passes: clear every selector, assign owners from the player manager, then
        /// hide glow on unselected selectors. Clearing first empties tokens that were released
        /// since the last update.
        /// </summary>
        private void OnUpdateTokens()
        {
            foreach(PlayerPieceSelector selector in _playerSelectors)
            {
                selector.UpdatePlayer(Guid.Empty, false);
            }

            foreach(Player p in Game.inst.playerManager.Players)
            {
                // A tokenIndex of -1 means the player has no token; any other value must be a
                // valid index into _playerSelectors.
                if(p.tokenIndex != -1)
                {
                    _playerSelectors[p.tokenIndex].UpdatePlayer(p.id, false);
                }
            }

            foreach (PlayerPieceSelector selector in _playerSelectors)
            {
                if (!selector.IsSelected && selector.IsGlowActive)
                {
                    selector.HideGlowAnimation();
                }
            }

            (CastView as LobbyCastView).UpdatePlayerPieceName();
        }

        /// <summary>
        /// Every selector whose TokenIndex differs from tokenIndex closes its popup, so the
        /// selector that was clicked keeps its own popup open.
        /// </summary>
        private void CloseAllOtherPopups(int tokenIndex)
        {
            foreach(PlayerPieceSelector selector in _playerSelectors)
            {
                if (selector.TokenIndex != tokenIndex)
                    selector.ClosePopup();
            }
        }

        /// <summary>
        /// Passes -1, which matches no TokenIndex, so every popup is closed.
        /// </summary>
        public void DismissAllPopups()
        {
            // Close all other popups
            CloseAllOtherPopups(-1);
        }

        /// <summary>
        /// Refreshes the count and label, plays the add-player sound on every update (including
        /// drops), sets whether AI buttons are available, and mirrors the count to the cast view.
        /// </summary>
        private void OnUpdatePlayerCount(int count)
        {
            //Update count text
            _playerCountText.text = count.ToString();

            // Only exactly 1 gives the singular label here; a count of 0 shows the plural.
            string playersText = (count == 1) ? Combustion.Localization.LocalizationService.GetText(Localization.Generated.LocaleStringNames.LOBBY_PLAYER) : Combustion.Localization.LocalizationService.GetText(Localization.Generated.LocaleStringNames.LOBBY_PLAYERS);
            
            _playerCountLabel.text = playersText;

            GameController.Instance.AudioManager.Play(GameDefines.Audio.UiSfx.Lobby_AddPlayer, GameDefines.Audio.Channels.GameplaySfxChannel);

            // AI buttons are enabled for counts up to 3: a count of 3 gives true and 4 gives
            // false.
            bool toggleAI = count > 3 ? false : true;

            // Notify PlayerPieceSelectors in case you left
            foreach(PlayerPieceSelector selector in _playerSelectors)
            {
                selector.ToggleAIButton(toggleAI);
            }

            (CastView as LobbyCastView).UpdatePlayerCount(count.ToString(), playersText);
        }

        /// <summary>
        /// Raised through the client when the game starts. The client id and room name are saved,
        /// input is disabled, the load timer starts, and the view closes after the current frame.
        /// </summary>
        private void OnStartGameEvent()
        {
            _gameController.AudioManager.Play(GameDefines.Audio.UiSfx.UiGreyButtonClick, GameDefines.Audio.Channels.SfxChannel);

            _loadTransitionManager.ShowLoading(GameDefines.Game.LoadingViewName, "UILoading");

            //Save this for if we disconnect later and go to the browser
            Game.inst.ClientId = _netManager.ClientId;
            Game.inst.LastRoomName = _netManager.RoomName;

            _result = LobbyResult.START_GAME;
            //leave lobby
            OnEnableInput(false);

            _gameController.StartLoadIntoGameTimer();

            StartCoroutine(DelayedClose());
        }

        /// <summary>
        /// Only asks the client to request a start; the screen changes when the StartGame event
        /// comes back.
        /// </summary>
        private void OnStartGame()
        {
            DismissAllPopups();

            _gameController.AudioManager.Play(GameDefines.Audio.UiSfx.UiButtonClickGeneric, GameDefines.Audio.Channels.SfxChannel);

            LocalyticsManager.TagEvent("Lobby_StartGame");

            _lobbyClient.RequestStartGame();
        }

        /// <summary>
        /// Shows the join-failed modal with room-full text; the result, disconnect and close all
        /// wait until the modal closes.
        /// </summary>
        private void OnRoomFull()
        {
            Modals.JoinFailedModal m = _gameController.GetAsset<Modals.JoinFailedModal>(GameDefines.AssetGroups.MENU_GROUP, GameDefines.Assets.MODAL_JOIN_FAILED);
            m = _gameController.ViewManager.AddView(m, "UIModals") as Modals.JoinFailedModal;
            m.Title = "GAME IS FULL";
            m.Description = "PLEASE TRY A DIFFERENT CODE!";

            m.Closed += OnModalRoomFullClose;
        }

        /// <summary>
        /// The result is set before Close so that whatever reads Result after closing sees
        /// ROOMFULL.
        /// </summary>
        private void OnModalRoomFullClose(Layer layer, View view)
        {
            _result = LobbyResult.ROOMFULL;

            view.Closed -= OnModalRoomFullClose;
            _gameController.ViewManager.RemoveView(layer.name, view.name);

            _netManager.Disconnect();

            Close();
        }

        /// <summary>
        /// Shows loading, sets the result to BACK, blocks input, and clears game data. It then
        /// stops and nulls the host and client so OnViewDestroy skips them, disconnects and closes.
        /// </summary>
        private void OnGoBack()
        {
            DismissAllPopups();

            _gameController.AudioManager.Play(GameDefines.Audio.UiSfx.UiGreyButtonClick, GameDefines.Audio.Channels.SfxChannel);

            // Start loading animation
            _loadTransitionManager.ShowLoading(GameDefines.Game.LoadingViewName, "UILoading");

            _result = LobbyResult.BACK;

            OnEnableInput(false);

            Game.inst.ClearGameData();

            if (_lobbyHost != null)
            {
                _lobbyHost.StopHosting();
                _lobbyHost = null;
            }

            if(_lobbyClient != null)
            {
                _lobbyClient.UpdateTokenSelections -= OnUpdateTokens;
                _lobbyClient.CanStart -= OnCanStartGame;
                _lobbyClient.StartGame -= OnStartGameEvent;
                _lobbyClient.LeftGame -= OnLeftGame;
                _lobbyClient.Disconnected -= OnDisconnected;
                _lobbyClient.LobbyFull -= OnRoomFull;

                _lobbyClient.StopHosting();
                _lobbyClient = null;
            }

            _netManager.Disconnect();

            Close();
        }

        private void OnSettingsPressed()
        {
            DismissAllPopups();

            _gameController.AudioManager.Play(GameDefines.Audio.UiSfx.UiGreyButtonClick, GameDefines.Audio.Channels.SfxChannel);

            if (ShowSettings != null)
            {
                ShowSettings.Invoke();
            }
        }

        /// <summary>
        /// The index is the selector's position in _playerSelectors. An empty token sends a claim
        /// and plays its sound at once, before the host answers. A token held by this player sends
        /// an unclaim, and a token held by another player does nothing.
        /// </summary>
        private void OnSelectorClicked(PlayerPieceSelector selector)
        {
            int index = _playerSelectors.FindIndex(x => x == selector);

            Dictionary<string, object> pktData = new Dictionary<string, object> { { "TOKEN", index } };

            if(selector.Player == Guid.Empty)
            {
                //Send claim
                _netManager.RaiseEvent(NetworkEventType.Host, (int)GameEvents.Host.REQUEST_SELECT_TOKEN, pktData);
                PlayTokenSelectSound(index);
            }
            else if(selector.Player == Game.inst.player.id)
            {
                //Send unclaim
                _netManager.RaiseEvent(NetworkEventType.Host, (int)GameEvents.Host.REQUEST_DESELECT_TOKEN, pktData);
            }
            //Else do nothing
        }

        /// <summary>
        /// IsAI being true sends a request to add an AI on that token; false sends a removal
        /// request.
        /// </summary>
        private void OnSelectorAiClicked(PlayerPieceSelector selector)
        {
            int index = _playerSelectors.FindIndex(x => x == selector);

            Dictionary<string, object> pktData = new Dictionary<string, object> { { "TOKEN", index } };

            if (selector.IsAI)
            {
                // add AI player
                _netManager.RaiseEvent(NetworkEventType.Host, (int)GameEvents.Host.REQUEST_SELECT_AI, pktData);
                PlayTokenSelectSound(index);
            }
            else
            {
                // remove AI player
                _netManager.RaiseEvent(NetworkEventType.Host, (int)GameEvents.Host.REQUEST_DESELECT_AI, pktData);
            }
        }

        /// <summary>
        /// Only indices 0 to 3 have a sound; any other index plays nothing.
        /// </summary>
        private void PlayTokenSelectSound(int index)
        {
            switch(index)
            {
                case 0:
                    GameController.Instance.AudioManager.Play(GameDefines.Audio.UiSfx.Lobby_Select_Paris, GameDefines.Audio.Channels.GameplaySfxChannel);
                    break;
                case 1:
                    GameController.Instance.AudioManager.Play(GameDefines.Audio.UiSfx.Lobby_Select_Easter, GameDefines.Audio.Channels.GameplaySfxChannel);
                    break;
                case 2:
                    GameController.Instance.AudioManager.Play(GameDefines.Audio.UiSfx.Lobby_Select_Sphynx, GameDefines.Audio.Channels.GameplaySfxChannel);
                    break;
                case 3:
                    GameController.Instance.AudioManager.Play(GameDefines.Audio.UiSfx.Lobby_Select_Liberty, GameDefines.Audio.Channels.GameplaySfxChannel);
                    break;
            }
        }

        /// <summary>
        /// Waits for WaitForEndOfFrame, so Close runs after the current frame is rendered.
        /// </summary>
        private IEnumerator DelayedClose()
        {
            yield return new WaitForEndOfFrame();
            Close();
        }
        #endregion

        /// <summary>
        /// Read through Result once the lobby has closed to tell why it closed.
        /// </summary>
        public enum LobbyResult
        {
            NONE,
            START_GAME,
            BACK,
            DISCONNECTED,
            SETTINGS,
            ROOMFULL
        }
    }
}
