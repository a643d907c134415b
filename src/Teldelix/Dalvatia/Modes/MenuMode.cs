/*
 * Runs the menu stage of the mode system. LoadAssets asks for the menu prefabs in one batch, and
 * OnAssetsLoaded shows the main menu, marks the mode ready and starts the music. Each screen view
 * (main menu, lobby, join room) goes on the UIScreens layer, and its Closed handler removes it and
 * picks the next screen from the view's Result. Settings, upsell, age gate, rate-app and
 * play-on-cast views are stacked on top, and they read or write flags through the prefs manager.
 * Starting a game switches to GameMode, and OnDispose empties the UI layers and disposes the menu
 * asset group.
 */
namespace Teldelix.Dalvatia.Modes
{
    using System;

    using Teldelix.Combustion;
    using Teldelix.Combustion.Managers;
    using Teldelix.Combustion.Modes;
    using Teldelix.Combustion.UI;
    using Teldelix.Combustion.Utilities;
    using Teldelix.Dalvatia.UI;
    using Teldelix.Dalvatia.UI.Modals;
    using Teldelix.Dalvatia.UI.Views;

    using UnityEngine;

    /// <summary>
    /// Menu mode.
    /// </summary>
    internal sealed class MenuMode : Mode
    {
        #region Private Fields

        /// <summary>
        /// The game controller
        /// </summary>
        private GameController _gameController;

        /// <summary>
        /// The main menu group
        /// </summary>
        private AssetGroup _mainMenuGroup;

        /// <summary>
        /// The view manager
        /// </summary>
        private ViewManager _viewManager;

        /// <summary>
        /// Used only by HideLoadingView, which dismisses the loading transition once a screen view
        /// reports it was added.
        /// </summary>
        private LoadingTransitionManager _loadingTransitionManager;

        /// <summary>
        /// The main menu view
        /// </summary>
        private MainMenuView _mainMenuView;

        /// <summary>
        /// The lobby view
        /// </summary>
        private LobbyView _lobbyView;

        /// <summary>
        /// The join room view
        /// </summary>
        private JoinRoomView _joinRoomView;

        /// <summary>
        /// The settings view
        /// </summary>
        private SettingsView _settingsView;

        /// <summary>
        /// The rate app view
        /// </summary>
        private RateAppView _rateAppView;

        /// <summary>
        /// The play on cast ftux modal view
        /// </summary>
        private PlayOnCastModal _playOnCastModal;

        /// <summary>
        /// Set while the upsell modal is shown and cleared to null in ClosePremium.
        /// </summary>
        private UpsellModal _upsellModal;

        /// <summary>
        /// Set while the age gate is shown and cleared to null in CloseAgeGate.
        /// </summary>
        private AgeGateModal _ageGateModal;

        /// <summary>
        /// The batch passed to OnAssetsLoaded. The Load methods read it by position, so the order
        /// of the list in LoadAssets fixes which prefab each index holds.
        /// </summary>
        private Asset[] _menuModeAssets;

        #endregion

        private enum MenuSection
        {
            MAIN_MENU, 
            LOBBY, 
            JOIN_ROOM, 
            SETTINGS
        }

        #region Public Methods and Operators

        /// <summary>
        /// Called on load assets.
        /// </summary>
        /// <param name="args">
        /// The args.
        /// </param>
        public override void LoadAssets(params object[] args)
        {
            // We load the things we need when the game starts
            this._gameController = SingletonMonoBehaviour<GameController>.Instance;
            // The menu group owns every asset this mode loads. UnloadAsset disposes single assets
            // from it, and OnDispose disposes the whole group.
            this._mainMenuGroup = this._gameController.AssetManager.GetAssetGroup(GameDefines.AssetGroups.MENU_GROUP);

            this._viewManager = this._gameController.ViewManager;

            this._loadingTransitionManager = this._gameController.LoadingTransitionManager;
            SingletonMonoBehaviour<GameController>.Instance.CameraAnimator.SetDollyWorldPosition(
                Vector3.zero, Vector3.zero); // reset camera to what we need.
            // Loading is asynchronous: nothing is shown until OnAssetsLoaded runs. VIEW_MAINMENU,
            // VIEW_LOBBY and VIEW_JOINROOM sit at positions 0, 1 and 2, which LoadMainMenu,
            // LoadLobby and LoadJoinRoom rely on.
            this._gameController.AssetManager.LoadResourceAssets(
                new[]
                    {
                        GameDefines.Assets.VIEW_MAINMENU, 
                        GameDefines.Assets.VIEW_LOBBY, 
                        GameDefines.Assets.VIEW_JOINROOM, 
                        GameDefines.Assets.MODAL_JOIN_FAILED, 
                        GameDefines.Assets.MAINMENU_BACKGROUND, 
                        GameDefines.Assets.MODAL_AGE_GATE, 
                        GameDefines.Assets.MODAL_UPSELL, 
                        GameDefines.Assets.MODAL_UPSELL_PD
                    }, 
                this._mainMenuGroup, 
                this.OnAssetsLoaded, 
                null);
        }

        /// <summary>
        /// Called when dispose.
        /// </summary>
        protected override void OnDispose()
        {
            // Dispose of all views added to layers
            string[] layerNames = new[]
                { "UIScreens", "UIHUD", "UIModals", "UIViews", "CastHUD", "CastScreens", "CastModals" };

            // Layers that GetLayer does not return are skipped by the null check, so missing
            // layers are not an error.
            for (int i = 0; i < layerNames.Length; i++)
            {
                Layer layer = this._gameController.ViewManager.GetLayer(layerNames[i]);
                if (layer != null)
                {
                    layer.RemoveAllViews();
                }
            }

            // Views are removed from every listed layer before the group holding the menu assets
            // is disposed.
            this._mainMenuGroup.Dispose();
            this._mainMenuGroup = null;
            this._gameController = null;
        }

        #endregion

        #region Methods

        /// <summary>
        /// Load the lobby view
        /// </summary>
        private void LoadLobby()
        {
            // Index 1 matches VIEW_LOBBY's position in the list requested by LoadAssets.
            GameObject view = this._menuModeAssets[1].CastTo<GameObject>();
            this._lobbyView =
                this._gameController.ViewManager.AddView<LobbyView>(
                    view.GetComponent<LobbyView>(), 
                    "UIScreens", 
                    false, 
                    string.Empty);
            // Added hides any loading overlay, and Closed hands control to OnLobbyViewComplete,
            // which routes on the lobby's Result.
            this._lobbyView.ShowSettings += this.LoadSettings;
            this._lobbyView.Added += this.HideLoadingView;
            this._lobbyView.Closed += this.OnLobbyViewComplete;
        }

        /// <summary>
        /// Load the main menu.
        /// </summary>
        private void LoadMainMenu()
        {
            // Index 0 matches VIEW_MAINMENU's position in the list requested by LoadAssets.
            GameObject view = this._menuModeAssets[0].CastTo<GameObject>();
            this._mainMenuView =
                this._gameController.ViewManager.AddView<MainMenuView>(
                    view.GetComponent<MainMenuView>(), 
                    "UIScreens", 
                    false, 
                    string.Empty);
            this._mainMenuView.ShowSettings += this.LoadSettings;
            // ShowPremium and ShowFTUXGoogleCast open modals on top of the main menu without
            // closing it.
            this._mainMenuView.ShowPremium += this.ShowPremium;
            this._mainMenuView.ShowFTUXGoogleCast += this.ShowFTUXGoogleCast;
            this._mainMenuView.Added += this.HideLoadingView;
            this._mainMenuView.Closed += this.OnMainMenuComplete;
            // This handler unsubscribes itself when it runs, so the rate-app check happens once
            // per main menu instance.
            this._mainMenuView.AnimatedIn += this.OnMainMenuAnimateInCompleted;
        }

        private void LoadJoinRoom()
        {
            // Index 2 matches VIEW_JOINROOM's position in the list requested by LoadAssets.
            GameObject view = this._menuModeAssets[2].CastTo<GameObject>();
            this._joinRoomView =
                this._gameController.ViewManager.AddView<JoinRoomView>(
                    view.GetComponent<JoinRoomView>(), 
                    "UIScreens", 
                    false, 
                    string.Empty);
            this._joinRoomView.ShowSettings += this.LoadSettings;
            this._joinRoomView.Added += this.HideLoadingView;
            this._joinRoomView.Closed += this.OnJoinRoomViewComplete;

        }

        private void ShowPremium()
        {
            bool isPremium = false;
            SingletonMonoBehaviour<GameController>.Instance.PrefsManager.GetBool(GameDefines.UserData.PREMIUM, out isPremium);

            // The upsell modal is added only while the stored premium flag reads false, so premium
            // users get no response here.
            if (isPremium == false)
            {
                var asset = this._gameController.GetAsset<UpsellModal>(GameDefines.AssetGroups.MENU_GROUP, GameDefines.Assets.MODAL_UPSELL);
                this._upsellModal = this._viewManager.AddView<UpsellModal>(asset, "UIModals", true);
                this._upsellModal.Closed += this.ClosePremium;
            }

        }

        private void ClosePremium(Layer layer, View view)
        {
            // The modal is removed before the premium flag is read again, so a flag changed while
            // the modal was open is the one seen.
            this._viewManager.RemoveView(layer.Name, view.Name, true);
            this._upsellModal.Closed -= this.ClosePremium;
            this._upsellModal = null;

            // If the user has entered codes it goes here
            bool isPremium = false;
            // The default of false means a missing key counts as not premium. Only a true value
            // switches the main menu to its premium state.
            SingletonMonoBehaviour<GameController>.Instance.PrefsManager.GetBool(GameDefines.UserData.PREMIUM, out isPremium, false);
            if (isPremium == true)
            {
                this._mainMenuView.SetPremium();
            }

        }

        private void ShowAgeGate()
        {
            // Reached only from ShowFTUXGoogleCast, when no age answer has been stored yet.
            var asset = this._gameController.GetAsset<AgeGateModal>(GameDefines.AssetGroups.MENU_GROUP, GameDefines.Assets.MODAL_AGE_GATE);
            this._ageGateModal = this._viewManager.AddView<AgeGateModal>(asset, "UIModals", true);
            this._ageGateModal.AgeGateValue += this.OnAgeGateValueChange;
            this._ageGateModal.Closed += this.CloseAgeGate;
        }

        /// <summary>
        /// Turns the age entered into a stored code: below 13 gives 1, and 13 or more gives 2. For
        /// example, 12 stores 1 and 13 stores 2. The code 0 is never written.
        /// </summary>
        private void OnAgeGateValueChange(int value)
        {
            int ageGateValue = 0;

            if (value < 13)
            {
                // not 13 yet
                ageGateValue = 1;
            }
            else
            {
                // old enough
                ageGateValue = 2;
            }

            SingletonMonoBehaviour<GameController>.Instance.PrefsManager.SetInt(GameDefines.UserData.AGE_GATE, ageGateValue);
            this._mainMenuView.EvaluateAgeGate();
        }

        private void CloseAgeGate(Layer layer, View view)
        {
            // Both handlers are detached and the field is cleared, so the next ShowAgeGate builds
            // and wires a fresh modal.
            this._viewManager.RemoveView(layer.Name, view.Name, true);
            this._ageGateModal.AgeGateValue -= this.OnAgeGateValueChange;
            this._ageGateModal.Closed -= this.CloseAgeGate;
            this._ageGateModal = null;
        }

        /// <summary>
        /// Load the settings.
        /// </summary>
        private void LoadSettings()
        {
            // Taken from the "Master" group rather than the menu group, which is the group this
            // mode disposes and unloads from.
            SettingsView view = this._gameController.GetAsset<SettingsView>("Master", GameDefines.Assets.VIEW_SETTINGS);
            // Added to UIViews, the same layer that OnSettingsViewComplete removes it from.
            this._settingsView = this._viewManager.AddView<SettingsView>(view, "UIViews", true);
            this._settingsView.Closed += this.OnSettingsViewComplete;
        }

        /// <summary>
        /// Loads the rate app view.
        /// </summary>
        private void LoadRateApp()
        {
            // Loaded on demand into the menu group, so CloseRateApp can later dispose it with
            // UnloadAsset.
            this._gameController.AssetManager.LoadResourceAsset(
                GameDefines.Assets.VIEW_RATE_APP, 
                this._mainMenuGroup, 
                asset =>
                    {
                        RateAppView rateAppView = asset.CastTo<RateAppView>();
                        this._rateAppView = this._viewManager.AddView<RateAppView>(
                            rateAppView, 
                            "UIScreens", 
                            true);
                        this._rateAppView.OkayPressed += this.RatingTheApp;
                        this._rateAppView.RemindMeLaterPressed += this.RemindToShowRateAppAgain;
                        this._rateAppView.NoThanksPressed += this.StopShowingRateApp;

                        // Clearing this flag when the prompt appears means
                        // OnMainMenuAnimateInCompleted will not show it again until another game
                        // is completed and the flag is set again.
                        this._gameController.PrefsManager.SetBool(GameDefines.UserData.HAS_COMPLETED_A_GAME, false);
                    }, 
                null);
        }

        /// <summary>
        /// Loads the play on cast ftux.
        /// </summary>
        private void LoadFTUXGoogleCast()
        {
            // Loaded on demand into the menu group. Both close paths dispose it through
            // UnloadAsset.
            this._gameController.AssetManager.LoadResourceAsset(
                GameDefines.Assets.MODAL_PLAY_ON_CAST_FTUX, 
                this._mainMenuGroup, 
                asset =>
                {
                    PlayOnCastModal playOnCastModal = asset.CastTo<PlayOnCastModal>();
                    this._playOnCastModal = this._viewManager.AddView<PlayOnCastModal>(
                        playOnCastModal, 
                        "UIModals", 
                        true);
                    // Both paths out of the modal, pressing cast or closing it, detach both
                    // handlers and remove the modal.
                    this._playOnCastModal.CastButtonPressed += this.OnFTUXCastButtonPressed;
                    this._playOnCastModal.Closed += this.OnFTUXGoogleCastClosed;
                }, 
                null);
        }

        /// <summary>
        /// Called when the main menu is done animating in and we can show the 
        /// rate view, now that the user knows they have an opinion.
        /// </summary>
        /// <param name="layer">
        /// The layer.
        /// </param>
        /// <param name="view">
        /// The view.
        /// </param>      
        private void OnMainMenuAnimateInCompleted(Layer layer, View view)
        {
            // Unsubscribed first so the prompt check runs only once for this main menu.
            this._mainMenuView.AnimatedIn -= this.OnMainMenuAnimateInCompleted;

            // Only show rate view if the rest of the modals aren't up
            bool hasSeenGoogleCast;

            // The rate prompt waits until the play-on-cast intro has been seen. A missing key
            // counts as not seen, so on a first run with no stored keys nothing is shown.
            SingletonMonoBehaviour<GameController>.Instance.PrefsManager.GetBool(
                GameDefines.UserData.HAS_SEEN_FTUX_GOOGLE_CAST,
                out hasSeenGoogleCast,
                false);

            if (hasSeenGoogleCast == true)
            {
                bool showRateViewAgain;
                // The two defaults differ. If the rate choice was never stored, it counts as "show
                // again", but a game must have been completed. For example, intro seen, no rate
                // choice stored and a completed game gives true && true, so LoadRateApp runs.
                this._gameController.PrefsManager.GetBool(
                    GameDefines.UserData.SHOW_RATE_VIEW_AGAIN, 
                    out showRateViewAgain, 
                    true);

                bool hasCompletedAGame;

                this._gameController.PrefsManager.GetBool(
                    GameDefines.UserData.HAS_COMPLETED_A_GAME, 
                    out hasCompletedAGame,
                    false);

                if (showRateViewAgain && hasCompletedAGame)
                {
                    this.LoadRateApp();
                }
            }


        }

        private void ShowFTUXGoogleCast()
        {
            bool hasSeenGoogleCast;
            SingletonMonoBehaviour<GameController>.Instance.PrefsManager.GetBool(GameDefines.UserData.HAS_SEEN_FTUX_GOOGLE_CAST, out hasSeenGoogleCast, false);

            // Already-seen users get nothing here, so the intro modal cannot appear twice when the
            // flag is set.
            if(hasSeenGoogleCast == false)
            {
                // On a first start the age is asked first; its answer evaluates the main menu again.
                int age;
                // A false return from GetInt means no age code is stored, so the age gate goes
                // first and the intro is not loaded during this call.
                if (this._gameController.PrefsManager.GetInt(GameDefines.UserData.AGE_GATE, out age) == false)
                {
                    this.ShowAgeGate();
                    return;
                }
                this.LoadFTUXGoogleCast();
            }
        }

        /// <summary>
        /// Called when main menu view is complete.
        /// </summary>
        /// <param name="layer">
        /// The layer.
        /// </param>
        /// <param name="view">
        /// The view.
        /// </param>
        private void OnMainMenuComplete(Layer layer, View view)
        {
            // The view is removed and its handlers detached before routing. A Result not listed in
            // the switch loads no further screen.
            this._gameController.ViewManager.RemoveView("UIScreens", view.Name);

            this._mainMenuView.ShowSettings -= this.LoadSettings;
            this._mainMenuView.ShowPremium -= this.ShowPremium;
            this._mainMenuView.Added -= this.HideLoadingView;
            this._mainMenuView.Closed -= this.OnMainMenuComplete;
            this._mainMenuView.AnimatedIn -= this.OnMainMenuAnimateInCompleted;

            switch (this._mainMenuView.Result)
            {
                case MainMenuView.MainMenuResult.HOST:
                    this.LoadLobby();
                    break;
                case MainMenuView.MainMenuResult.JOIN:
                    this.LoadJoinRoom();
                    break;
                case MainMenuView.MainMenuResult.SETTINGS:
                    this.LoadSettings();
                    break;
            }

            // Cleared after the switch. RatingTheApp and the premium and age-gate paths read this
            // field, and RatingTheApp guards against it being null.
            this._mainMenuView = null;
        }

        /// <summary>
        /// Called when lobby view is complete.
        /// </summary>
        /// <param name="layer">The layer.</param>
        /// <param name="view">The view.</param>
        private void OnLobbyViewComplete(Layer layer, View view)
        {
            // The lobby view is removed from UIScreens first, and the next screen is then chosen
            // from its Result.
            this._gameController.ViewManager.RemoveView("UIScreens", view.Name);

            switch (this._lobbyView.Result)
            {
                case LobbyView.LobbyResult.START_GAME:
                    this.StartGame();
                    break;
                case LobbyView.LobbyResult.SETTINGS:
                    this.LoadSettings();
                    break;
                case LobbyView.LobbyResult.DISCONNECTED:
                    this.LoadMainMenu();
                    break;
                // A full room sends the user to the join room screen instead of the main menu.
                case LobbyView.LobbyResult.ROOMFULL:
                    this.LoadJoinRoom();
                    break;
                case LobbyView.LobbyResult.BACK:
                    // BACK forgets the client id and last room name before showing the main menu.
                    // DISCONNECTED returns to the main menu without clearing them.
                    Teldelix.Dalvatia.Managers.Game.inst.ClientId = System.Guid.Empty;
                    Teldelix.Dalvatia.Managers.Game.inst.LastRoomName = null;
                    this.LoadMainMenu();
                    break;
            }

            this._lobbyView = null;
        }

        /// <summary>
        /// Called when join room view is complete.
        /// </summary>
        /// <param name="layer">The layer.</param>
        /// <param name="view">The view.</param>
        private void OnJoinRoomViewComplete(Layer layer, View view)
        {
            // The join room view is removed first, and the next screen is then chosen from its
            // Result.
            this._gameController.ViewManager.RemoveView("UIScreens", view.Name);
            switch (this._joinRoomView.Result)
            {
                case JoinRoomView.JoinResult.JOIN:
                    // A successful join moves on to the same lobby view that hosting uses.
                    this.LoadLobby();
                    break;
                case JoinRoomView.JoinResult.DISCONNECTED:
                    this.LoadMainMenu();
                    break;
                case JoinRoomView.JoinResult.BACK:
                    // Same reset as the lobby's BACK path: the client id and last room name are
                    // cleared before the main menu is shown.
                    Teldelix.Dalvatia.Managers.Game.inst.ClientId = System.Guid.Empty;
                    Teldelix.Dalvatia.Managers.Game.inst.LastRoomName = null;
                    this.LoadMainMenu();
                    break;
                case JoinRoomView.JoinResult.SETTINGS:
                    this.LoadSettings();
                    break;
                case JoinRoomView.JoinResult.CAST:
                break;
            }

            // Cleared after routing, so a later LoadJoinRoom sets a new instance.
            this._joinRoomView = null;
        }

        /// <summary>
        /// Called when settings view is complete.
        /// </summary>
        /// <param name="layer">The layer.</param>
        /// <param name="view">The view.</param>
        private void OnSettingsViewComplete(Layer layer, View view)
        {
            // Detached before removal so the handler is not left attached to the removed view.
            this._settingsView.Closed -= this.OnSettingsViewComplete;

            this._viewManager.RemoveView("UIViews", view.Name, true);
            this._settingsView = null;
        }

        private void RatingTheApp()
        {
            int currentCoinCount = -1;
            // The default of 2 applies when no coin count is stored. The count goes up by one only
            // while it is below MAX_COIN_COUNT. For example, with nothing stored and a maximum
            // above 2, the value 3 is written.
            SingletonMonoBehaviour<GameController>.Instance.PrefsManager.GetInt(GameDefines.UserData.COIN_COUNT, out currentCoinCount, 2);

            if (currentCoinCount < GameDefines.Game.MAX_COIN_COUNT)
            {
                currentCoinCount += 1;
            }

            SingletonMonoBehaviour<GameController>.Instance.PrefsManager.SetInt(
                    GameDefines.UserData.COIN_COUNT, 
                    currentCoinCount);


            // Record that users rated the game at least once to use to see how game ratings / likes changed during time.. 
            // ie. is it going up or down and try to improve game play if it's going down.
            LocalyticsManager.TagEvent("Rated_Game");

            SingletonMonoBehaviour<GameController>.Instance.PrefsManager.SetInt(GameDefines.UserData.COIN_NOTIFICATION_INDEX, -1);

            // The main menu field is null once OnMainMenuComplete has run, so the coin display is
            // refreshed only if the menu is still up.
            if (this._mainMenuView != null)
            {
                this._mainMenuView.EvaluateCoin();
            }

            // Closing the view and turning off future prompts happen in LinkToAppStore, after the
            // reward is saved.
            this.LinkToAppStore();
        }

        private void LinkToAppStore()
        {
            // The view is closed before the flag is written and the URL is opened.
            this.CloseRateApp();

            // A false value stops the prompt from appearing again.
            this._gameController.PrefsManager.SetBool(GameDefines.UserData.SHOW_RATE_VIEW_AGAIN, false);
            Application.OpenURL("market://details?id=com.example.boardgame");
        }

        private void RemindToShowRateAppAgain()
        {
            this.CloseRateApp();

            // Keeps the prompt eligible. It can reappear after the next completed game, because
            // showing it clears HAS_COMPLETED_A_GAME.
            this._gameController.PrefsManager.SetBool(GameDefines.UserData.SHOW_RATE_VIEW_AGAIN, true);
        }

        private void StopShowingRateApp()
        {
            this.CloseRateApp();

            // A false value stops the prompt from appearing again, the same as rating does.
            this._gameController.PrefsManager.SetBool(GameDefines.UserData.SHOW_RATE_VIEW_AGAIN, false);
        }

        /// <summary>
        /// Closes the rate app view.
        /// </summary>
        private void CloseRateApp()
        {
            // Requires a live _rateAppView. All three button handlers come here, and each one
            // detaches all three so none can fire twice.
            this._rateAppView.OkayPressed -= this.RatingTheApp;
            this._rateAppView.RemindMeLaterPressed -= this.RemindToShowRateAppAgain;
            this._rateAppView.NoThanksPressed -= this.StopShowingRateApp;

            this._viewManager.RemoveView("UIScreens", this._rateAppView.Name, true);

            // Disposes the asset LoadRateApp put into the menu group, if it is still there.
            this.UnloadAsset(GameDefines.Assets.VIEW_RATE_APP);

            this._rateAppView = null;
        }

        /// <summary>
        /// Called when the cast button of the play on cast ftux is pressed.
        /// </summary>
        private void OnFTUXCastButtonPressed()
        {
            // Same teardown as OnFTUXGoogleCastClosed, followed by pressing the main menu's cast
            // button for the user.
            this._playOnCastModal.CastButtonPressed -= this.OnFTUXCastButtonPressed;
            this._playOnCastModal.Closed -= this.OnFTUXGoogleCastClosed;
            this._viewManager.RemoveView(this._playOnCastModal.Layer.name, this._playOnCastModal.Name, true);
            this.UnloadAsset(GameDefines.Assets.MODAL_PLAY_ON_CAST_FTUX);
            this._mainMenuView.ForceCastButtonPressed();
        }

        private void OnFTUXGoogleCastClosed(Layer layer, View view)
        {
            this._playOnCastModal.CastButtonPressed -= this.OnFTUXCastButtonPressed;
            this._playOnCastModal.Closed -= this.OnFTUXGoogleCastClosed;
            this._viewManager.RemoveView(this._playOnCastModal.Layer.name, this._playOnCastModal.Name, true);
            this.UnloadAsset(GameDefines.Assets.MODAL_PLAY_ON_CAST_FTUX);
        }

        /// <summary>
        /// The assets are stored before LoadMainMenu runs, because LoadMainMenu reads index 0 from
        /// this array.
        /// </summary>
        private void OnAssetsLoaded(Asset[] assets)
        {
            this._menuModeAssets = assets;
            SingletonMonoBehaviour<GameController>.Instance.CameraAnimator.SetDollyWorldPosition(
                Vector3.zero, Vector3.zero); // reset camera to what we need.
            this.LoadMainMenu();

            // The mode is marked ready only after the main menu view has been added.
            this.MarkAsReady();

            // Any source still playing from earlier is stopped before the field is overwritten, so
            // the old track cannot keep playing untracked.
            if (this._gameController.backgroundMusicSource != null)
            {
                this._gameController.backgroundMusicSource.Stop();
            }

            // The new source is kept on the controller so a later mode can stop it the same way.
            this._gameController.backgroundMusicSource = this._gameController.AudioManager.Play(
                GameDefines.Audio.Music.Intro, 
                GameDefines.Audio.Channels.MusicChannel, 
                true, 
                1.0f);
            this._gameController.AudioManager.Play(
                GameDefines.Audio.Music.AMB_SplashPage_pt1, 
                GameDefines.Audio.Channels.SfxChannel, 
                false, 
                1.0f);
        }

        /// <summary>
        /// Hides the loading view.
        /// </summary>
        /// <param name="layer">The layer.</param>
        /// <param name="view">The view.</param>
        private void HideLoadingView(Layer layer, View view)
        {
            // Both steps are guarded, so this can run for every screen view's Added event without
            // failing once the loading views are gone.
            if (this._loadingTransitionManager.IsLoading)
            {
                this._loadingTransitionManager.HideLoading(false);
            }

            InitialLoadingView loadingView = GameObject.FindObjectOfType<InitialLoadingView>();

            if (loadingView != null)
            {
                loadingView.Remove();
            }
        }

        /// <summary>
        /// Starts the game.
        /// </summary>
        private void StartGame()
        {
            // The camera dolly is moved before the mode change, unlike the zero position used
            // while the menu is showing.
            SingletonMonoBehaviour<GameController>.Instance.CameraAnimator.SetDollyWorldPosition(new Vector3(1000, 0, 0), Vector3.zero);
            this._modeManager.ChangeMode<GameMode>();
        }

        private void UnloadAsset(string assetPath)
        {
            // Returns without doing anything when the path is not in the menu group, so closing a
            // view whose asset is already gone does not fail.
            if (this._mainMenuGroup.Contains(assetPath) == false)
            {
                return;
            }

            Asset asset = this._mainMenuGroup.GetAsset(assetPath);
            asset.Dispose();
        }

        #endregion
    }
}
