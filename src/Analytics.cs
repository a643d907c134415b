/*
 * Holds every analytics string as a compile-time constant, grouped by region into screen names,
 * event names, data keys and one timer name. Callers write the constant names, but the quoted
 * values are what gets recorded, and several values differ noticeably from their names. Because
 * these are const fields, C# copies each value into the calling code when that code is compiled,
 * so a changed value takes effect only where callers are rebuilt. No two constants here share a
 * value, so each recorded string maps back to exactly one constant; keep it that way when adding
 * new ones.
 */
using System.Collections.Generic;
/// <summary>
/// List of constants to avoid string errors with anlalytics source.
/// </summary>
public static class Analytics
{
    #region Screen Constants
	// Screens
    public const string SCREEN_SETTINGS  = "Settings";
    /// <summary>
    /// Cast Settings and Cast Selection are separate screen names; keep them distinct when
    /// reporting on the cast flow.
    /// </summary>
    public const string SCREEN_CAST      = "Cast Settings";
    public const string SCREEN_CAST_SELECT = "Cast Selection";
    public const string SCREEN_MAIN_MENU = "Main Menu";
    public const string SCREEN_JOIN_ROOM = "Join Room";
    public const string SCREEN_LOBBY     = "Lobby";
    public const string SCREEN_HOWTOPLAY = "How To Play";
    public const string SCREEN_GAMEPLAY  = "Gameplay";
    public const string SCREEN_MAP       = "2D Map";
    public const string SCREEN_PASSPORTS = "Passports";
    public const string SCREEN_CARDS     = "Cards";
    public const string SCREEN_AIRPORT   = "Airport Choice";
    public const string SCREEN_AUCTION   = "Auction";
    public const string SCREEN_BUY_LOCATION = "Buy Location";
    public const string SCREEN_FLY_CONFIRM = "Take Flight Confirm";
    public const string SCREEN_FULL_SET  = "Full Set";
    /// <summary>
    /// The recorded value is Win Screen, not a game-end name, so reports list this screen under
    /// that text.
    /// </summary>
    public const string SCREEN_GAME_END  = "Win Screen";
    public const string SCREEN_VISITOR_FEE="Visitor Fee";
    public const string SCREEN_RATE_APP  = "Rate App";
    /// <summary>
    /// The value includes the question mark, so any report matching on this screen must use the
    /// exact text, punctuation included.
    /// </summary>
    public const string SCREEN_ROLL_CHOICE = "Sneaky Swap?";
    public const string SCREEN_ROLL_DICE = "Roll Dice";
    public const string SCREEN_SHOW_CARD = "Pickup Card";
    public const string SCREEN_PLAY_CARD = "Play Card";
	#endregion

	#region Event Constants
    /// <summary>
    /// Event values are underscore-separated words, mostly an area followed by an action, unlike
    /// the spaced screen names above.
    /// </summary>
    public const string EVENT_GAME_JOIN             = "MainMenu_JoinGame";
    public const string EVENT_GAME_HOST             = "MainMenu_HostGame";
    public const string EVENT_APP_START             = "App_Start";
    public const string EVENT_GAME_STARTED          = "Game_Started";
    public const string EVENT_GAME_STARTED_AI       = "Game_Started_AI";
    public const string EVENT_GAME_STARTED_HUMAN    = "Game_Started_Human";
    public const string EVENT_GAME_COMPLETE_TIME    = "GameComplete_Time";
    public const string EVENT_GAME_OVER_AI          = "GameOver_Winner_AI";
    public const string EVENT_GAME_OVER_HUMAN       = "GameOver_Winner_Human";
    public const string EVENT_GAME_OVER_LOSER_AI    = "GameOver_Loser_AI";
    /// <summary>
    /// Recorded as MainMenu_GoPremium, which groups it with the other MainMenu_ events rather than
    /// the GoPremium_ and PremiumUpsell_ ones.
    /// </summary>
    public const string EVENT_PREMIUM               = "MainMenu_GoPremium";
	public const string EVENT_PREMIUM_WARNING       = "GoPremium_WarningDisplayed";
	public const string EVENT_PREMIUM_UPSELL_CLOSED = "PremiumUpsell_Closed";
	public const string EVENT_PREMIUM_UPSELL_SUCCESS= "PremiumUpsell_Success";
    /// <summary>
    /// The SALE_ prefix keeps these four sale events apart from the plain premium upsell events
    /// just above.
    /// </summary>
    public const string EVENT_SALE_PREMIUM          = "SALE_PremiumUpsell_Show";
    public const string EVENT_SALE_PREMIUM_CLOSED   = "SALE_PremiumUpsell_Close";
    public const string EVENT_SALE_PREMIUM_SUCCESS  = "SALE_PremiumUpsell_Success";
    public const string EVENT_SALE_PREMIUM_SUCCESS_NOTIFICATION= "SALE_PremiumUpsell_Success_Notification";
    public const string EVENT_NOTIFICATION_APPLAUNCH = "Notification_AppLaunch";
    public const string EVENT_RATED_GAME            = "Rated_Game";
    /// <summary>
    /// Despite the constant's name, the recorded value is nCast_Available.
    /// </summary>
    public const string EVENT_TV_CAST_COUNT         = "nCast_Available";
    public const string EVENT_TV_REQFAIL            = "PlayonTV_ReqFail";
    public const string EVENT_TV_NODEVICE           = "PlayonTV_NoDevice";
    public const string EVENT_TV_SUCCESS            = "PlayonTV_Success";
    public const string EVENT_SETTINGS_HELP         = "SettingsMenu_Help";
    /// <summary>
    /// Named LEGAL but recorded as SettingsMenu_Privacy.
    /// </summary>
    public const string EVENT_SETTINGS_LEGAL        = "SettingsMenu_Privacy";
    public const string EVENT_SETTINGS_TERMS        = "SettingsMenu_Terms";
    public const string EVENT_SETTINGS_QUIT         = "SettingsMenu_Quit";
    public const string EVENT_JOIN_SUCCESS          = "JoinMenu_Success";
    public const string EVENT_JOIN_ERROR            = "JoinMenu_Error";
    public const string EVENT_LOBBY_TOKEN_SELECT    = "Lobby_TokenSelected";
    /// <summary>
    /// Note the capital S in DeSelected; any match elsewhere must use this exact casing.
    /// </summary>
    public const string EVENT_LOBBY_TOKEN_DESELECT  = "Lobby_TokenDeSelected";
    public const string EVENT_LOBBY_GAME_START      = "Lobby_StartGame";
    public const string EVENT_PLAY_CARD             = "MyCards_CardPlay";
    public const string EVENT_ROLL_RESULT           = "DiceRolled_Result";
    public const string EVENT_LAND_LOCATION         = "SpaceLand_Location";
    public const string EVENT_LAND_RESULT           = "SpaceLand_Result";
    public const string EVENT_STAMP_BUY             = "Stamp_Buy";
    public const string EVENT_STAMP_AUCTION         = "Stamp_Auction";
    public const string EVENT_SNEAKY_MOVE           = "Sneaky_MOVE";
    public const string EVENT_SNEAKY_SWAP           = "Sneaky_SWAP";
    public const string EVENT_VISITOR_FEE_MONEY     = "VisitorFee_MoneyCollected";
    public const string EVENT_VISITOR_FEE_STAMP     = "VisitorFee_StampCollected";
    public const string EVENT_VISITOR_FEE_VOID      = "VisitorFee_NoCollection";
    public const string EVENT_FIRSTCALSS_BUY        = "FirstClass_Buy";
    public const string EVENT_FIRSTCALSS_AUCTION    = "FirstClass_Auction";
    public const string EVENT_AUCTION_START         = "Auction_Start";
    public const string EVENT_AUCTION_COMPLETE      = "Auction_Complete";
    public const string EVENT_FLIGHT_TAKE           = "Flight_Take";
    public const string EVENT_FLIGHT_PASS           = "Flight_Pass";
    /// <summary>
    /// The value begins with the whole text of EVENT_FLIGHT_TAKE, so a prefix match on Flight_Take
    /// also catches this event.
    /// </summary>
    public const string EVENT_FLIGHT_BACK           = "Flight_Take_BACK";
    public const string EVENT_CARD_DRAW_HN          = "HereNowCard_Draw";
    public const string EVENT_CARD_DRAW_CHANCE      = "ChanceCard_Draw";
    public const string EVENT_JAIL_SPACE            = "GoToJail_Space";
    public const string EVENT_JAIL_CHANCE           = "GoToJail_Chance";
    public const string EVENT_JAIL_DOUBLES          = "GoToJail_Doubles";
    public const string EVENT_FULL_SET              = "Stamp_FullSetCollected";
    public const string EVENT_PASS_GO               = "PassGo";
    /// <summary>
    /// These four events share the Error_ prefix, so they can be grouped by that text.
    /// </summary>
    public const string EVENT_ERROR_PLAYER_DISCONNECT= "Error_PlayerDisconnected";
    public const string EVENT_ERROR_PLAYER_RECONNECT= "Error_PlayerReconnected";  
    public const string EVENT_ERROR_PLAYER_KICKED   = "Error_PlayerKicked"; 
    public const string EVENT_ERROR_HOST_MIGRATED   = "Error_HostMigrated"; 
    public const string EVENT_MORE_GAMES            = "More_Games_Ad";
	#endregion

	#region Data Constants
    /// <summary>
    /// Data values are a separate set of keys; none of them repeats any screen, event or timer
    /// value in this class.
    /// </summary>
    public const string DATA_TOKEN_ID       = "Token_ID";
    public const string DATA_STAMP_ID       = "Stamp_ID";
    public const string DATA_CARD           = "Card";
    public const string DATA_ROLL_RESULT    = "Roll_Result";
    public const string DATA_LOCATION       = "Location_Name";
    public const string DATA_LAND_RESULT    = "Land_Result";
    public const string DATA_AMOUNT         = "Amount";
    public const string DATA_COUNT          = "Count";
    /// <summary>
    /// Named for a game ad, but recorded under the key AppID.
    /// </summary>
    public const string DATA_GAME_AD        = "AppID";
    public const string DATA_PODIUM         = "Podium_Place";
    /// <summary>
    /// The key text states minutes, so whatever value is sent under it should be in minutes to read
    /// correctly.
    /// </summary>
    public const string DATA_DURATION       = "Duration_Minutes";
    public const string DATA_PLATFORM       = "Platform";  
	#endregion

	#region Timer Constants
    /// <summary>
    /// This is the only timer name; its value Game_Duration is distinct from the Duration_Minutes
    /// data key.
    /// </summary>
    public const string TIMER_GAME_DURATION = "Game_Duration";
	#endregion


}
