using System;

namespace Teldelix.Dalvatia
{
    /// <summary>
    /// Provides defines for Dalvatia games.
    /// </summary>
    public static class GameDefines
    {
        /// <summary>
        /// Contains game specific defines for Google Cast functionality.
        /// </summary>
        public static class Chromecast
        {
            /// <summary>
            /// Contains the amount of time that a cast session is allowed to run before being ended.
            /// </summary>
            public static readonly int CastTimeoutMilliseconds = 300000;
        }

        /// <summary>
        /// Contains game specific defines and constants.
        /// </summary>
        public static class Game
        {
            #region Timing

            /// <summary>
            /// The amount of time to wait for all players to load the game.
            /// </summary>
            public static readonly float GameLoadTimeoutSeconds = 60.0f;

            #endregion

            /// <summary>
            /// Teh maximum number of coins that a player can end up with.
            /// Also the initial number of coins.
            /// </summary>
            public static readonly int MAX_COIN_COUNT = 2;

            /// <summary>
            /// The amount of time to wait between coins.
            /// </summary>
            public static readonly int COIN_RECHARGE_DELAY = 12; // 12 hours


            /// <summary>
            /// The length of a room name.
            /// </summary>
            public static readonly int ROOM_NAME_LENGTH = 4;

            /// <summary>
            /// Gets the maximum number of players.
            /// </summary>
            public static readonly int MAX_NUMBER_PLAYERS = 4;

            /// <summary>
            /// Gets the number of chance and card spaces a player has to pass to receive a card.
            /// </summary>
            public static readonly int STARTING_CARD_COUNT = 2;

            /// <summary>
            /// Gets the amount of time that cards should remain on the screen when being shown.
            /// </summary>
            public static readonly float CARD_SHOW_TIME = 3.5f;

            /// <summary>
            /// The tag used to find the prime camera in Unity.
            /// </summary>
            public static readonly string DeviceUICameraTag = "MainCamera";

            /// <summary>
            /// The tag used to find the gameplay camera in Unity.
            /// </summary>
            public static readonly string NonCastCameraTag = "GameplayCamera";

            /// <summary>
            /// The tag used to find the cast's gameplay camera in Unity.
            /// </summary>
            public static readonly string CastCameraTag = "RemoteDisplayCamera";

            /// <summary>
            /// Contains the name of the loading view.
            /// </summary>
            public static readonly string LoadingViewName = "LoadingView";

            /// <summary>
            /// Server event key for current game event
            /// </summary>
            public static readonly string CurrentGameEvent = "CurrentGameEvent";
        }

        /// <summary>
        /// Contains reserved names for player preferences.
        /// </summary>
        public static class Connectivity
        {
            /// <summary>
            /// Contains the name used for the last successfully join room.
            /// </summary>
            public static String LastRoomName = "MHN.LastRoomName";

            /// <summary>
            /// Contains the name used for the client's user id.
            /// </summary>
            public static String ClientId = "MHN.ClientId";
        }

        /// <summary>
        /// Contains IAP game specific defines.
        /// </summary>
        public static class IAP
        {
            /// <summary>
            /// Contains the standard name that Unity IAP uses for the premium upgrade.
            /// </summary>
            public static string Premium = "unlock_full";

            /// <summary>
            /// Contains the suffix added to the Unity IAP string for items on sale. This combined with the returned 'priceable item' string creates the name of the asset bundle that houses the sale assets.
            /// </summary>
            public static string SaleSuffix = "_sale";
        }

        /// <summary>
        /// Provides costs related to Dalvatia
        /// </summary>
        public static class Costs
        {
            /// <summary>
            /// The cost to use the airport.
            /// </summary>
            public static readonly int AIRPORT_COST = 100;

            /// <summary>
            /// The cost to post bail from jail.
            /// </summary>
            public static readonly int JAIL_COST = 100;
        }

        /// <summary>
        /// Contains the game specific defines related to audio.
        /// </summary>
        public static class Audio
        {
            /// <summary>
            /// Channel definitions as used by FMODSharp.
            /// </summary>
            public static class Channels
            {
                /// <summary>
                /// Gets the sfx channel name.
                /// </summary>
                /// <value>The channel name.</value>
                public static readonly String SfxChannel = "Sfx";

                /// <summary>
                /// Gets the gameplay sfx channel name.
                /// </summary>
                /// <value>The channel name.</value>
                public static readonly String GameplaySfxChannel = "GameplaySfx";

                /// <summary>
                /// Gets the music channel name.
                /// </summary>
                /// <value>The channel name.</value>
                public static readonly String MusicChannel = "Music";
            }

            /// <summary>
            /// Defines the size of the audio FX pools used by the game.
            /// </summary>
            public static class Pools
            {
                /// <summary>
                /// Gets the size of the SFX pool.
                /// </summary>
                /// <value>The sfx pool size.</value>
                public static readonly int SfxPoolSize = 5;

                /// <summary>
                /// Gets the size of the Gameplay sfx pool.
                /// </summary>
                /// <value>The sfx pool size.</value>
                public static readonly int GameplaySfxPoolSize = 15;

                /// <summary>
                /// Gets the music pool size.
                /// </summary>
                /// <value>The music pool size.</value>
                public static readonly int MusicPoolSize = 2;
            }

            /// <summary>
            /// Defines the SFX file paths for UI sounds.
            /// </summary>
            public static class UiSfx
            {
                /// <summary>
                /// Sound when adding a new player to the game.
                /// </summary>
                public static readonly string Lobby_AddPlayer = "Audio/UI/Lobby/Player_Additional";

                /// <summary>
                /// Sound when animating lobby screen in
                /// </summary>
                public static readonly string Lobby_AnimateIn = "Audio/UI/Lobby/TokenSelectPage_APPEAR";

                /// <summary>
                /// Sound when selecting Easter Head token
                /// </summary>
                public static readonly string Lobby_Select_Easter = "Audio/UI/Lobby/UI_TokenSelect_Easter";

                /// <summary>
                /// Sound when selecting Eifel Paris token
                /// </summary>
                public static readonly string Lobby_Select_Paris = "Audio/UI/Lobby/UI_TokenSelect_Paris";

                /// <summary>
                /// Sound when selecting Liberty New York token
                /// </summary>
                public static readonly string Lobby_Select_Liberty = "Audio/UI/Lobby/UI_TokenSelect_NewYork";

                /// <summary>
                /// Sound when selecting Sphinx Cairo token
                /// </summary>
                public static readonly string Lobby_Select_Sphynx = "Audio/UI/Lobby/UI_TokenSelect_Sphynx";

                /// <summary>
                /// First bit of jail sound
                /// </summary>
                public static readonly string Jail_Part1 = "Audio/UI/Jail/GoToJailAnimation";

                /// <summary>
                /// Second part of jail sound while sliding in
                /// </summary>
                public static readonly string Jail_Part2 = "Audio/UI/Jail/JailCellAnimation_Pt1_ARRIVE";

                /// <summary>
                /// Jail sound third second with token arriving
                /// </summary>
                public static readonly string Jail_Part3 = "Audio/UI/Jail/JailCellAnimation_Pt2_JAIL"; 

                /// <summary>
                /// Jail sound with jail bars dropping
                /// </summary>
                public static readonly string Jail_Part4 = "Audio/UI/Jail/Jail_Bars_Dropping";

                /// <summary>
                /// First half of sound when money is appearing.
                /// </summary>
                public static readonly string Money_Appear_1 = "Audio/UI/Money/Money_APPEAR_ManyBills_pt1";

                /// <summary>
                /// Second half of sound when money is appearing
                /// </summary>
                public static readonly string Money_Appear_2 = "Audio/UI/Money/Money_APPEAR_ManyBills_pt2"; 

                /// <summary>
                /// Fisrt half of sound when money is disappearing
                /// </summary>
                public static readonly string Money_Disappear_1 = "Audio/UI/Money/Money_DISAPPEAR_ManyBills_pt1"; 

                /// <summary>
                /// Second half of sound when money is disappearing
                /// </summary>
                public static readonly string Money_Disappear_2 = "Audio/UI/Money/Money_DISAPPEAR_ManyBills_pt2";

                /// <summary>
                /// Sound when stamp is disappearing
                /// </summary>
                public static readonly string Stamp_Disappear = "Audio/UI/PassportToken_DISAPPEAR";

                /// <summary>
                /// Sound when stamp is appearing
                /// </summary>
                public static readonly string Stamp_Appear = "Audio/UI/PassportToken_APPEAR";

                /// <summary>
                /// Sound when clicking on generic button
                /// </summary>
                public static readonly string UiButtonClickGeneric = "Audio/UI/Interaction/UI_ButtonClick_Generic";

                /// <summary>
                /// Sound when clicking on grey button
                /// </summary>
                public static readonly string UiGreyButtonClick = "Audio/UI/Interaction/UI_Click_GreyButton";

                /// <summary>
                /// Sound when clicking on side menu
                /// </summary>
                public static readonly string UiSideMenuCLick = "Audio/UI/Interaction/UI_Click_SideMenu";

                /// <summary>
                /// Sound when screen appears
                /// </summary>
                public static readonly string ScreenChange_APPEAR = "Audio/UI/ScreenChange_APPEAR";

                /// <summary>
                /// Sound when screen disappears
                /// </summary>
                public static readonly string ScreenChange_DISAPPEAR = "Audio/UI/ScreenChange_DISAPPEAR";

                /// <summary>
                /// Sound when HUD appears
                /// </summary>
                public static readonly string Player_HUD_Intro = "Audio/Gameboard/Assets_Player_APPEAR";

                /// <summary>
                /// Sound when players card alert is animating in
                /// </summary>
                public static readonly string MyCards_Alert = "Audio/UI/MyCards_Alert_pt1";

                /// <summary>
                /// Sound when purchasing property
                /// </summary>
                public static readonly string UI_PurchaseStamp = "Audio/UI/UI_PropertyPurchase";

                /// <summary>
                /// Sound when money is changing
                /// </summary>
                public static readonly string HUD_Money_Change = "Audio/UI/Money_Total_Count_LOOP";

                /// <summary>
                /// Sound when changing passport pages
                /// </summary>
                public static readonly string Passport_Select = "Audio/UI/SneakySwapPage_TokenSwap_pt1";

                /// <summary>
                /// Sound when winner page is animating in
                /// </summary>
                public static readonly string WinPage_AnimateIn = "Audio/UI/WinnerPage_APPEAR";

                /// <summary>
                /// Sound when text is appearing
                /// </summary>
                public static readonly string TopText = "Audio/UI/TopText_All_Other-Messages_APPPEAR";

                /// <summary>
                /// Sound when paying pays
                /// </summary>
                public static readonly string PayPay = "Audio/UI/Pay_PAY";
            }

            /// <summary>
            /// Defines the SFX file paths for music.
            /// </summary>
            public static class Music
            {
                /// <summary>
                /// Music that plays during intro
                /// </summary>
                public static readonly String Intro = "Audio/Music/MUS_Intro_LOOP";

                /// <summary>
                /// Sound that goes along with intro
                /// </summary>
                public static readonly String Swoosh = "Audio/Music/AMB_GameStart_Swoosh";

                /// <summary>
                /// Music after intro ends
                /// </summary>
                public static readonly String Main = "Audio/Music/MUS_Main_LOOP";

                /// <summary>
                /// Music when someones wins
                /// </summary>
                public static readonly String Win = "Audio/Music/MUS_Outro_LOOP";

                /// <summary>
                /// Music when we first before we get into intro.
                /// </summary>
                public static readonly String AMB_SplashPage_pt1 = "Audio/Music/AMB_SplashPage_pt1_APPEAR";
            }

            /// <summary>
            /// Defines the file paths for sfx related to gameplay
            /// </summary>
            public static class GameplaySfx
            {
                /// <summary>
                /// Background noise on the gameboard
                /// </summary>
                public static readonly String AMB_GameBoard_LOOP = "Audio/Gameboard/AMB_GameBoard_LOOP";

                /// <summary>
                /// Sound for camera intro
                /// </summary>
                public static readonly String CameraIntro = "Audio/Gameboard/AMB_StartGame_WorldTurn";

                /// <summary>
                /// Sound when starting token movement
                /// </summary>
                public static readonly String PLAYER_START_MOVE = "Audio/Gameboard/PlayerMove_pt1_Start";

                /// <summary>
                /// Sound while token is moving
                /// </summary>
                public static readonly String PLAYER_LOOP_MOVE = "Audio/Gameboard/PlayerMove_pt2a_LOOP";

                /// <summary>
                /// Sound when token is done moving
                /// </summary>
                public static readonly String PLAYER_END_MOVE = "Audio/Gameboard/PlayerMove_pt3_Arrive";

                /// <summary>
                /// Sound when token is flying or passing by
                /// </summary>
                public static readonly String PLAYER_MOVE_PASSBY = "Audio/Gameboard/PlayerMove_pt4_PanelMove";

                /// <summary>
                /// Sound when buying Cairo property
                /// </summary>
                public static readonly String PurchaseProperty_Cairo = "Audio/Gameboard/PurchaseProperty_Cairo";

                /// <summary>
                /// Sound when buying Easters property
                /// </summary>
                public static readonly String PurchaseProperty_EasterIsland = "Audio/Gameboard/PurchaseProperty_EasterIsland";

                /// <summary>
                /// Sound when buying New York property
                /// </summary>
                public static readonly String PurchaseProperty_NewYork = "Audio/Gameboard/PurchaseProperty_NewYork";

                /// <summary>
                /// Sound when buying Paris property
                /// </summary>
                public static readonly String PurchaseProperty_Paris = "Audio/Gameboard/PurchaseProperty_Paris";

                /// <summary>
                /// Sound when dice roll button is appearing
                /// </summary>
                public static readonly String RollDice_Appear = "Audio/UI/UI_RollDice_APPEAR";

                /// <summary>
                /// Sound when clicking on roll dice button
                /// </summary>
                public static readonly String RollDice_Click = "Audio/UI/UI_RollDice_DISAPPEAR";

                /// <summary>
                /// First bit in dice roll
                /// </summary>
                public static readonly String RollDice_1 = "Audio/UI/RollDice01";

                /// <summary>
                /// Second bit in dice roll
                /// </summary>
                public static readonly String RollDice_2 = "Audio/UI/RollDice02";

                /// <summary>
                /// End of dice roll sound
                /// </summary>
                public static readonly String RollDice_3 = "Audio/UI/RollDice03";

                /// <summary>
                /// Sound when rolling doubles and getting to pick someone for sneaky swap
                /// </summary>
                public static readonly String DiceResults_DoublesSneaky = "Audio/UI/DiceResult_Doubles_SneakySwap";

                /// <summary>
                /// Sound when normal dice roll
                /// </summary>
                public static readonly String DiceResults_NormalRoll = "Audio/UI/DIceResult_NormalRoll";

                /// <summary>
                /// Sound when buy stamp UI animates in
                /// </summary>
                public static readonly String BuyStampUI_Appear = "Audio/UI/BuyStampPage_APPEAR";

                /// <summary>
                /// Sound when buy stamp UI disappears
                /// </summary>
                public static readonly String Buy_StampDisappear = "Audio/Gameboard/Tokens_On_Property_DISAPPEAR";

                /// <summary>
                /// Sound when auction starts
                /// </summary>
                public static readonly String StartStopWatch = "Audio/UI/Stopwatch_pt1_APPEAR";

                /// <summary>
                /// Sound during Auction
                /// </summary>
                public static readonly String LoopStopWatch = "Audio/UI/Stopwatch_pt2_Ticking_LOOP";

                /// <summary>
                /// Sound when auctions ends
                /// </summary>
                public static readonly String EndStopWatch = "Audio/UI/Stopwatch_pt3_Ending";

                /// <summary>
                /// Sound when plane is flying by
                /// </summary>
                public static readonly String Plane_Flyby = "Audio/Gameboard/PlaneFlyingAnimation";

                /// <summary>
                /// Sound when token teleports
                /// </summary>
                public static readonly string Token_Teleport = "Audio/Gameboard/Token_TELEPORT";

                /// <summary>
                /// Sound when cards are animating
                /// </summary>
                public static readonly string Cards_Select = "Audio/UI/UI_Cards_Select";

                /// <summary>
                /// Sound when panel is lighting up
                /// </summary>
                public static readonly string PanelGlitterLanding = "Audio/Gameboard/Panel_GlitterLanding";

                /// <summary>
                /// Sound when zooming in
                /// </summary>
                public static readonly string ZoomCamera = "Audio/Gameboard/ZoomIn_Quick_In_or_Out";
            }

            /// <summary>
            /// Volumes.
            /// </summary>
            public static class Volumes
            {
                /// <summary>
                /// The name of the master volume one.
                /// </summary>
                public const string MasterVolume = "masterVolume";

                /// <summary>
                /// The name of the music volume one.
                /// </summary>
                public const string MusicVolume = "musicVolume";

                /// <summary>
                /// The name of the SFX volume one.
                /// </summary>
                public const string SfxVolume = "sfxVolume";

                /// <summary>
                /// The name of the gameplay sfx volume one.
                /// </summary>
                public const string GameplaySfxVolume = "gameplaySfxVolume";
            }
        }

        /// <summary>
        /// Provides unity layers that need to be accessable programatically.
        /// </summary>
        public static class UnityLayers
        {
            /// <summary>
            /// The name of the layer that device side UI lives on.
            /// </summary>
            public static readonly string DeviceUI = "UI";

            /// <summary>
            /// The name of the layer that Cast side UI lives on.
            /// </summary>
            public static readonly string CastUI = "CastUI";
        }

        /// <summary>
        /// Contains the timer defines related to the game.
        /// </summary>
        public static class Timer
        {
            /// <summary>
            /// The default amount of time on the turn timer.
            /// </summary>
            public static readonly float DEFAULT_TIMER_LENGTH = 6.0f;
        }

        /// <summary>
        /// Contains the game defines related to auctions.
        /// </summary>
        public static class Auction
        {
            /// <summary>
            /// The amount of seconds between bidding intervals
            /// </summary>
            public static readonly int TIME_LIMIT_TO_BID = 10;

            /// <summary>
            /// The currently an incremental bid is $20.
            /// </summary>
            public static readonly int BIDDING_INCREMENT_INTERVAL = 20;
        }

        /// <summary>
        /// Provides a set of constants that define where to locate data in Unity's local storage.
        /// </summary>
        public static class UserData
        {
            #region Unity Prefs

            /// <summary>
            /// The unity prefs key where any user premium data is stored.
            /// </summary>
            public static readonly string PREMIUM = "PREMIUM";

            /// <summary>
            /// The unity prefs key where any stored coin timer data is stored.
            /// </summary>
            public static readonly string COIN_TIMESTAMP = "COIN_TIMESTAMP";

            /// <summary>
            /// The unity prefs key where any available coin count is cached.
            /// </summary>
            public static readonly string COIN_COUNT = "COIN_AVAILABLE";

            /// <summary>
            /// The value indicating the users age.
            /// </summary>
            public static readonly string AGE_GATE = "AGE_GATE";

            /// <summary>
            /// The value indicating what the user has played.
            /// </summary>
            public static readonly string HAS_COMPLETED_A_GAME = "HAS_COMPLETED_A_GAME";

            /// <summary>
            /// The value indicating when the user should be shown the rate view again.
            /// </summary>
            public static readonly string SHOW_RATE_VIEW_AGAIN = "SHOW_RATE_VIEW_AGAIN";

            /// <summary>
            /// The value indicating whether or not a google cast session has been made.
            /// </summary>
            public static readonly string HAS_SEEN_FTUX_GOOGLE_CAST = "HAS_SEEN_FTUX_GOOGLE_CAST";

            /// <summary>
            /// The value indicating whether or not the google cast safe zone should be active.
            /// </summary>
            public static readonly string CAST_SAFE_ZONE = "SAFE_ZONE";

            /// <summary>
            /// Whether or not to show the gameplay tutorial
            /// </summary>
            public static readonly string SHOW_GAMEPLAY_TUTORIAL = "GAMEPLAY_TUTORIAL";

            /// <summary>
            /// Whether or not to show the auction tutorial
            /// </summary>
            public static readonly string SHOW_AUCTION_TUTORIAL = "AUCTION_TUTORIAL";

            /// <summary>
            /// Whether or not to show the card tutorial
            /// </summary>
            public static readonly string SHOW_CARD_TUTORIAL = "CARD_TUTORIAL";

            /// <summary>
            /// Whether or not to show the map tutoral.
            /// </summary>
            public static readonly string SHOW_MAP_TUTORIAL = "MAP_TUTORIAL";

            /// <summary>
            /// The position in the notification stack that the PD notification resides.
            /// </summary>
            public static readonly string PD_NOTIFICATION_SCHEDULED = "PD_NOTIFICATED";

            /// <summary>
            /// A notification that holds the index of how many times the player has received a coin notification.
            /// </summary>
            public static readonly string COIN_NOTIFICATION_INDEX = "COIN_NOTIFICATION_INDEX";

            /// <summary>
            /// The value indicating that the app was launched from a notification.
            /// </summary>
            public static readonly string NOTIFICATION_DEEPLINK = "NOTIFICATION_LAUNCH";

            #endregion
        }

        /// <summary>
        /// Provides strings that identify groups of asset bundles.
        /// </summary>
        public static class AssetGroups
        {
            #region Constants

            /// <summary>
            /// The main menu group.
            /// </summary>
            public static readonly String MENU_GROUP = "Menu";

            /// <summary>
            /// The Game group.
            /// </summary>
            public static readonly String GAME_GROUP = "Game";

            #endregion
        }

        /// <summary>
        /// Provides paths to Assets that live in Unity's resource registry.
        /// </summary>
        public static class Assets
        {
            /// <summary>
            /// The path to the generic confirmation modal.
            /// </summary>
            public static readonly String MODAL_GENERIC_CONFIRM = "UI/Modals/GenericConfirmModal";

            /// <summary>
            /// The path to the about ads modal.
            /// </summary>
            public static readonly String MODAL_ABOUT_ADS = "UI/Modals/AboutAddsModal";

            /// <summary>
            /// The path to the join failed modal.
            /// </summary>
            public static readonly String MODAL_JOIN_FAILED = "UI/Modals/JoinFailedModal";

            /// <summary>
            /// The path to the connection lost modal.
            /// </summary>
            public static readonly String MODAL_CONNECTION_LOST = "UI/Modals/ConnectionLostModal";

            /// <summary>
            /// The path to the player disconnected modal.
            /// </summary>
            public static readonly String MODAL_PLAYER_DISCONNECTED = "UI/Modals/PlayerDisconnectedModal";

            /// <summary>
            /// The path to the play on cast modal.
            /// </summary>
            public static readonly String MODAL_PLAY_ON_CAST_FTUX = "UI/Modals/PlayOnCastModal";

            /// <summary>
            /// The path to the legal modal.
            /// </summary>
            public static readonly string MODAL_LEGAL = "UI/Modals/LegalModal";

            /// <summary>
            /// The path to the upsell modal.
            /// </summary>
            public static readonly string MODAL_UPSELL = "UI/Modals/UpsellModal";

            /// <summary>
            /// The path to the terms modal.
            /// </summary>
            public static readonly String MODAL_TERMS = "UI/Modals/TermsModal";

            /// <summary>
            /// The path to the age gate modal.
            /// </summary>
            public static readonly String MODAL_AGE_GATE = "UI/Modals/AgeGateModal";

            /// <summary>
            /// The path to the president's day upsell modal.
            /// </summary>
            public static readonly String MODAL_UPSELL_PD = "UI/PremiumSales/PresidentsDayUpsellModal";

            /// <summary>
            /// The path to the initial loading view.
            /// </summary>
            public static readonly string VIEW_INITIAL_LOADING = "UI/InitialLoadingView";

            /// <summary>
            /// The path to the casting selection view.
            /// </summary>
            public static readonly string VIEW_CAST_SELECTION = "UI/CastSelectionView";

            /// <summary>
            /// Indicates to the user that their device doesn't support googlecast.
            /// </summary>
            public static readonly string VIEW_CAST_DEVICE_NOT_SUPPORTED = "UI/CastDeviceNotSupportedView";

            /// <summary>
            /// Indicates to the user that there are no local cast devices available.
            /// </summary>
            public static readonly string VIEW_CAST_NO_DEVICE_FOUND = "UI/CastNoDeviceFoundView";

            /// <summary>
            /// The path to the device ui only background view.
            /// </summary>
            public static readonly string VIEW_DEVICE_BACKGROUND = "UI/DeviceBackgroundCastView";

            /// <summary>
            /// The path to the mid-game view.
            /// </summary>
            public static readonly string VIEW_GAMEPLAY_HUD = "UI/GameplayHud";

            /// <summary>
            /// The path to the gameplay message tray view.
            /// </summary>
            public static readonly string VIEW_GAMEPLAY_MESSAGE_TRAY = "UI/GameplayMessageTray";

            /// <summary>
            /// The path to the gameplay view.
            /// </summary>
            public static readonly string VIEW_GAMEPLAY = "UI/GameplayView";

            /// <summary>
            /// The path to the timer view.
            /// </summary>
            public static readonly string VIEW_TIMER = "UI/TimerView";

            /// <summary>
            /// The path to the board map view.
            /// </summary>
            public static readonly string VIEW_BOARDMAP = "UI/BoardMapView";

            /// <summary>
            /// The path to the cards view.
            /// </summary>
            public static readonly string VIEW_CARDS = "UI/CardsView";

            /// <summary>
            /// The path to the main menu view.
            /// </summary>
            public static readonly string VIEW_MAINMENU = "UI/MainMenuView";

            /// <summary>
            /// The path to the lobby view.
            /// </summary>
            public static readonly string VIEW_LOBBY = "UI/LobbyView";

            /// <summary>
            /// The path to the join Room view.
            /// </summary>
            public static readonly string VIEW_JOINROOM = "UI/JoinRoomView";

            /// <summary>
            /// The path to the settings view.
            /// </summary>
            public static readonly string VIEW_SETTINGS = "UI/SettingsView";

            /// <summary>
            /// The path to the rate app view.
            /// </summary>
            public static readonly string VIEW_RATE_APP = "UI/RateAppView";

            /// <summary>
            /// The path to the cast settings view.
            /// </summary>
            public static readonly string VIEW_CAST_SETTINGS = "UI/CastSettingsView";

            /// <summary>
            /// The path to the introduction view.
            /// </summary>
            public static readonly string VIEW_INTRODUCTION = "UI/IntroductionView";


            /// <summary>
            /// The Path to the passport view.
            /// </summary>
            public static readonly string VIEW_PASSPORT_VIEW = "UI/PassportView";

            /// <summary>
            /// The path to the roll dice view.
            /// </summary>
            public static readonly string VIEW_ROLL_DICE = "UI/RollDiceView";

            /// <summary>
            /// The path to the roll choice view.
            /// </summary>
            public static readonly string VIEW_ROLL_CHOICE = "UI/RollChoiceView";

            /// <summary>
            /// The path to the buy location view.
            /// </summary>
            public static readonly string VIEW_BUY_LOCATION = "UI/BuyLocationView";

            /// <summary>
            /// The path to the pay visitor fee view.
            /// </summary>
            public static readonly string VIEW_PAY_VISITOR_FEE = "UI/PayVisitorFeeView";

            /// <summary>
            /// The path to the Auction view.
            /// </summary>
            public static readonly string VIEW_AUCTION_BID = "UI/AuctionBidView";

            /// <summary>
            /// The path to the airport choice view.
            /// </summary>
            public static readonly string VIEW_AIRPORT_CHOICE = "UI/AirportChoiceView";

            /// <summary>
            /// The path to the show card view.
            /// </summary>
            public static readonly string VIEW_SHOWCARD = "UI/ShowCardView";

            /// <summary>
            /// The path to the fly confirm view.
            /// </summary>
            public static readonly string VIEW_FLY_CONFIRM = "UI/FlyConfirmView";

            /// <summary>
            /// The path to the game end view.
            /// </summary>
            public static readonly string VIEW_GAME_END = "UI/GameEndView";

            /// <summary>
            /// The path to the loading view.
            /// </summary>
            public static readonly string VIEW_LOADING = "UI/LoadingView";

            /// <summary>
            /// The path to the money view.
            /// </summary>
            public static readonly string VIEW_MONEY = "UI/MoneyView";

            /// <summary>
            /// The path to the full set view.
            /// </summary>
            public static readonly string VIEW_FULL_SET = "UI/FullSetView";

            /// <summary>
            /// The path to the tutorial modal
            /// </summary>
            public static readonly string VIEW_TUTORIAL = "UI/Modals/TutorialModal";

            /// <summary>
            /// Path to the AI debug view.
            /// </summary>
            public static readonly string VIEW_AI_DEBUG = "UI/AiDebugView";

            /// <summary>
            /// Path to the Cast version of the gameplay hud
            /// </summary>
            public static readonly string CAST_VIEW_GAMEPLAY_HUD = "UI/Cast/GameplayCastView";

            /// <summary>
            /// Path to the caste version of the money view.
            /// </summary>
            public static readonly string CAST_VIEW_MONEY = "UI/Cast/MoneyCastView";

            /// <summary>
            /// Path to the cast version of the game end view.
            /// </summary>
            public static readonly string CAST_VIEW_GAME_END = "UI/Cast/GameEndCastView";

            /// <summary>
            /// Path the the cast version of the full set view.
            /// </summary>
            public static readonly string CAST_VIEW_FULL_SET = "UI/Cast/FullSetCastView";

            /// <summary>
            /// Path to the master audio source.
            /// </summary>
            public static readonly string MASTER_AUDIO_MIXER = "Audio/MasterAudioMixer";

            /// <summary>
            /// Path to the default card data.
            /// </summary>
            public static readonly String DEFAULT_CARD_DATA = "Gameplay/DefaultCardData";

            /// <summary>
            /// Path to the board space data.
            /// </summary>
            public static readonly String GAME_BOARD_DATA = "Gameplay/BoardSpaceData";

            /// <summary>
            /// The path to the game board.
            /// </summary>
            public static readonly String GAME_BOARD = "Gameplay/game_board";

            /// <summary>
            /// The path to the Dice rolling animation.
            /// </summary>
            public static readonly String DICE_ROLL = "Gameplay/DiceRoll";

            /// <summary>
            /// The path to the main menu background.
            /// </summary>
            public static readonly String MAINMENU_BACKGROUND = "3D/prefab_mainMenuBackground";

            /// <summary>
            /// The path to the win background.
            /// </summary>
            public static readonly String WIN_BACKGROUND = "3D/prefab_winningBackground";

            /// <summary>
            /// The path to the Easter Island Head.
            /// </summary>
            public static readonly String TOKEN_HEAD = "Gameplay/Tokens/prefab_tokenEasterIslandHead";

            /// <summary>
            /// The path to the Eiffel Tower.
            /// </summary>
            public static readonly String TOKEN_TOWER = "Gameplay/Tokens/prefab_tokenEifelTower";

            /// <summary>
            /// The path to the Sphinx.
            /// </summary>
            public static readonly String TOKEN_SPHINX = "Gameplay/Tokens/prefab_tokenSphinx";

            /// <summary>
            /// The path to the Liberator.
            /// </summary>
            public static readonly String TOKEN_STATUE = "Gameplay/Tokens/prefab_tokenStatueOfLiberty";

            /// <summary>
            /// The path to teh UI token.
            /// </summary>
            public static readonly String UI_PLAYER_TOKEN_EIFFEL = "UI/Tokens/EiffelToken";

            /// <summary>
            /// The path for the UI token.
            /// </summary>
            public static readonly String UI_PLAYER_TOKEN_EASTER = "UI/Tokens/EasterToken";

            /// <summary>
            /// The path for the spinx UI token.
            /// </summary>
            public static readonly String UI_PLAYER_TOKEN_SPHINX = "UI/Tokens/SphinxToken";

            /// <summary>
            /// The paht to the statute of Liberty token.
            /// </summary>
            public static readonly String UI_PLAYER_TOKEN_LIBERTY = "UI/Tokens/LibertyToken";


            /// <summary>
            /// The path to the local client helper.
            /// </summary>
            public static readonly string LOCAL_CLIENT_HELPER = "LocalClientCoroutineHelper";
        }
    }
}
