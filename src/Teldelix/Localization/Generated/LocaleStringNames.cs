/*
 * Holds a fixed table of string keys as public static readonly fields of a single static class, so
 * other code can name a key by a compiler-checked identifier instead of a raw literal. Each value
 * is simply its field's name in lower case. Related keys share a name prefix, and many keys come
 * in families with variant suffixes. There is no logic, no shared mutable state and no call order:
 * every value is set when the type initializes and only read after that.
 */
namespace Teldelix.Localization.Generated
{
    /// <summary>
    /// A static class cannot be instantiated or inherited, so every key is read as
    /// LocaleStringNames.NAME. Static readonly fields, unlike const, are read at run time, so a
    /// changed value reaches callers built against an earlier build without recompiling them. The
    /// cost is that these fields cannot be used as switch case labels, attribute arguments or
    /// default parameter values.
    /// </summary>
    public static class LocaleStringNames
    {
        /// <summary>
        /// Every value equals its field name in lower case; for example, MAINMENU_JOIN holds
        /// "mainmenu_join". A new entry should keep this rule so either spelling leads to the
        /// other. Because field names are unique, the rule keeps all values distinct, except for
        /// two names that differ only in letter case, such as KEY and Key, which would both become
        /// "key".
        /// </summary>
        public static readonly string KEY = "key";
        public static readonly string PLAYERID = "playerid";
        public static readonly string MAINMENU_JOIN = "mainmenu_join";
        public static readonly string MAINMENU_AGAME = "mainmenu_agame";
        public static readonly string MAINMENU_START = "mainmenu_start";
        public static readonly string MAINMENU_HOW = "mainmenu_how";
        public static readonly string MAINMENU_TOPLAY = "mainmenu_toplay";
        public static readonly string MAINMENU_UNLOCKPREMIUM = "mainmenu_unlockpremium";
        public static readonly string MAINMENU_MOREGAMES = "mainmenu_moregames";
        /// <summary>
        /// A longer key that extends a shorter one, as "connection_lost_description" extends
        /// "connection_lost", is a separate entry of its own. Matching on a prefix instead of the
        /// whole value would find both.
        /// </summary>
        public static readonly string CONNECTION_LOST = "connection_lost";
        public static readonly string CONNECTION_ERROR = "connection_error";
        public static readonly string CONNECTION_PLAYER = "connection_player";
        public static readonly string CONNECTION_RECONNECTING = "connection_reconnecting";
        public static readonly string CONNECTION_RECONNECT_FAILURE = "connection_reconnect_failure";
        public static readonly string CONNECTION_LOST_DESCRIPTION = "connection_lost_description";
        /// <summary>
        /// DISCONNECT_PLAYER is both a key and the prefix of its _WAIT and _REMOVE siblings.
        /// REMOVE_PLAYER_BUTTON starts with a different prefix, so a search for "disconnect_" will
        /// not find it.
        /// </summary>
        public static readonly string DISCONNECT_PLAYER = "disconnect_player";
        public static readonly string DISCONNECT_PLAYER_WAIT = "disconnect_player_wait";
        public static readonly string DISCONNECT_PLAYER_REMOVE = "disconnect_player_remove";
        public static readonly string REMOVE_PLAYER_BUTTON = "remove_player_button";
        /// <summary>
        /// LOBBY_PLAYER and LOBBY_PLAYERS differ by one trailing letter and are separate keys.
        /// Choosing between them for a given count is left to the caller, as with MISC_SPACE and
        /// MISC_SPACES further down.
        /// </summary>
        public static readonly string LOBBY_PLAYER = "lobby_player";
        public static readonly string LOBBY_PLAYERS = "lobby_players";
        public static readonly string LOBBY_PLAYER_COUNT = "lobby_player_count";
        public static readonly string LOBBY_SELECTTOKEN = "lobby_selecttoken";
        public static readonly string LOBBY_JOINCODE = "lobby_joincode";
        public static readonly string LOBBY_STARTGAME = "lobby_startgame";
        public static readonly string LOBBY_COMPUTEAIPLAYER = "lobby_computeaiplayer";
        public static readonly string LOBBY_ADDCOMPUTERPLAYER = "lobby_addcomputerplayer";
        public static readonly string LOBBY_SELECTASTOKEN = "lobby_selectastoken";
        public static readonly string LOBBY_WAITING = "lobby_waiting";
        public static readonly string LOBBY_WAITINGTOSTART = "lobby_waitingtostart";
        /// <summary>
        /// The four JOINROOM_ entries use a different prefix from the MAINMENU_ and LOBBY_ keys, so
        /// no single prefix search returns all the keys tied to joining.
        /// </summary>
        public static readonly string JOINROOM_TITLE = "joinroom_title";
        public static readonly string JOINROOM_INSTRUCTIONS = "joinroom_instructions";
        public static readonly string JOINROOM_ENTERCODE = "joinroom_entercode";
        public static readonly string JOINROOM_JOIN = "joinroom_join";
        public static readonly string GAMEPLAY_ROLL = "gameplay_roll";
        public static readonly string GAMEPLAY_THEDICE = "gameplay_thedice";
        public static readonly string GAMEPLAY_PAYWITHSTAMP = "gameplay_paywithstamp";
        public static readonly string PROPERTY_BUYLOCATION = "property_buylocation";
        public static readonly string PROPERTY_AUCTIONLOCATION = "property_auctionlocation";
        /// <summary>
        /// Names with three or more parts, such as VISITORFEE_TRAY_PAYWITHSTAMP, keep every
        /// underscore in the value. Splitting a value at its first underscore gives the group, but
        /// the remainder may still hold further underscores.
        /// </summary>
        public static readonly string VISITORFEE_VISITORFEE = "visitorfee_visitorfee";
        public static readonly string VISITORFEE_PAY = "visitorfee_pay";
        public static readonly string VISITORFEE_FREEPASS = "visitorfee_freepass";
        public static readonly string VISITORFEE_PAYWITHPASSPORT = "visitorfee_paywithpassport";
        public static readonly string VISITORFEE_TRAY_PAYWITHSTAMP = "visitorfee_tray_paywithstamp";
        public static readonly string VISITORFEE_TRAY_NOTENOUGHMONEY = "visitorfee_tray_notenoughmoney";
        public static readonly string VISITORFEE_TRAY_FREEPASS = "visitorfee_tray_freepass";
        /// <summary>
        /// The MISC_ group holds 18 unrelated entries. Near-synonyms such as MISC_RETRY and
        /// MISC_TRY_AGAIN, or MISC_WAITING, MISC_PLEASE_WAIT and LOBBY_WAITING, are distinct keys,
        /// so each must be looked up by its exact value.
        /// </summary>
        public static readonly string MISC_OKAY = "misc_okay";
        public static readonly string MISC_TRY_AGAIN = "misc_try_again";
        public static readonly string MISC_PLEASE_WAIT = "misc_please_wait";
        public static readonly string MISC_PRICETAG = "misc_pricetag";
        public static readonly string MISC_WAITING = "misc_waiting";
        public static readonly string MISC_CASTONDEVICE = "misc_castondevice";
        public static readonly string MISC_PLAYONTV = "misc_playontv";
        public static readonly string MISC_STOPCASTING = "misc_stopcasting";
        public static readonly string MISC_STOPCASTING_BUTTON = "misc_stopcasting_button";
        public static readonly string MISC_MOVE = "misc_move";
        public static readonly string MISC_SPACES = "misc_spaces";
        public static readonly string MISC_SPACE = "misc_space";
        public static readonly string MISC_OR = "misc_or";
        public static readonly string MISC_SNEAKYSWAPPER = "misc_sneakyswapper";
        public static readonly string MISC_LEARNMORE = "misc_learnmore";
        public static readonly string MISC_RETRY = "misc_retry";
        public static readonly string MISC_QUIT = "misc_quit";
        public static readonly string MISC_CAST_YOURTURN = "misc_cast_yourturn";
        /// <summary>
        /// SNEAKYSWAPPER_SWAP and MISC_SNEAKYSWAPPER both contain "sneakyswapper" but start with
        /// different prefixes. A search by either prefix returns only one of them.
        /// </summary>
        public static readonly string SNEAKYSWAPPER_SWAP = "sneakyswapper_swap";
        /// <summary>
        /// Most MESSAGE_ keys come in families that differ only in the last segment: _SELF, _PARTY,
        /// and in some cases _OWNER or _TARGET. Not every _SELF key has a partner;
        /// MESSAGE_PASSPORT_PROMPT_SELF and MESSAGE_AIRPORT_START_SELF stand alone. Swapping the
        /// suffix of such a value would therefore produce a string that matches no field here.
        /// </summary>
        public static readonly string MESSAGE_WELCOME = "message_welcome";
        public static readonly string MESSAGE_ROLL_PROMPT = "message_roll_prompt";
        public static readonly string MESSAGE_ROLL_WAITING = "message_roll_waiting";
        /// <summary>
        /// MESSAGE_ROLL_RESULT and MESSAGE_ROLL_RESULT_SELF are separate keys. Here the form
        /// without a suffix sits beside the _SELF form, where other families use _PARTY.
        /// </summary>
        public static readonly string MESSAGE_ROLL_RESULT_SELF = "message_roll_result_self";
        public static readonly string MESSAGE_ROLL_RESULT = "message_roll_result";
        public static readonly string MESSAGE_PASSPORT_PROMPT_SELF = "message_passport_prompt_self";
        public static readonly string MESSAGE_PASSPORT_LANDED = "message_passport_landed";
        public static readonly string MESSAGE_PASSPORT_LANDED_OWNED = "message_passport_landed_owned";
        public static readonly string MESSAGE_PASSPORT_BUY_SELF = "message_passport_buy_self";
        public static readonly string MESSAGE_AIRPORT_START_SELF = "message_airport_start_self";
        public static readonly string MESSAGE_AIRPORT_USED_SELF = "message_airport_used_self";
        public static readonly string MESSAGE_AIRPORT_USED_PARTY = "message_airport_used_party";
        public static readonly string MESSAGE_FULL_SET_SELF = "message_full_set_self";
        public static readonly string MESSAGE_FULL_SET_PARTY = "message_full_set_party";
        public static readonly string MESSAGE_PASSPORT_NOMONEYTOBUY_SELF = "message_passport_nomoneytobuy_self";
        public static readonly string MESSAGE_PASSPORT_BUY_PARTY = "message_passport_buy_party";
        public static readonly string MESSAGE_PASSPORT_AUCTION = "message_passport_auction";
        public static readonly string MESSAGE_PASSPORT_AUCTION_SELF = "message_passport_auction_self";
        public static readonly string MESSAGE_PASSPORT_AUCTION_PARTY = "message_passport_auction_party";
        public static readonly string MESSAGE_FIRSTCLASS_BUY_SELF = "message_firstclass_buy_self";
        public static readonly string MESSAGE_FIRSTCLASS_BUY_PARTY = "message_firstclass_buy_party";
        public static readonly string MESSAGE_FIRSTCLASS_AUCTION_PARTY = "message_firstclass_auction_party";
        public static readonly string MESSAGE_FREE_PARKING = "message_free_parking";
        /// <summary>
        /// These twelve entries form four complete triples: prompt, paidfee, nomoney and cantpay,
        /// each with _SELF, _PARTY and _OWNER. The injail pair that follows has only _SELF and
        /// _PARTY, so "message_visitorfee_injail_owner" matches no field.
        /// </summary>
        public static readonly string MESSAGE_VISITORFEE_PROMPT_SELF = "message_visitorfee_prompt_self";
        public static readonly string MESSAGE_VISITORFEE_PROMPT_PARTY = "message_visitorfee_prompt_party";
        public static readonly string MESSAGE_VISITORFEE_PROMPT_OWNER = "message_visitorfee_prompt_owner";
        public static readonly string MESSAGE_VISITORFEE_PAIDFEE_SELF = "message_visitorfee_paidfee_self";
        public static readonly string MESSAGE_VISITORFEE_PAIDFEE_PARTY = "message_visitorfee_paidfee_party";
        public static readonly string MESSAGE_VISITORFEE_PAIDFEE_OWNER = "message_visitorfee_paidfee_owner";
        public static readonly string MESSAGE_VISITORFEE_NOMONEY_SELF = "message_visitorfee_nomoney_self";
        public static readonly string MESSAGE_VISITORFEE_NOMONEY_PARTY = "message_visitorfee_nomoney_party";
        public static readonly string MESSAGE_VISITORFEE_NOMONEY_OWNER = "message_visitorfee_nomoney_owner";
        public static readonly string MESSAGE_VISITORFEE_CANTPAY_SELF = "message_visitorfee_cantpay_self";
        public static readonly string MESSAGE_VISITORFEE_CANTPAY_PARTY = "message_visitorfee_cantpay_party";
        public static readonly string MESSAGE_VISITORFEE_CANTPAY_OWNER = "message_visitorfee_cantpay_owner";
        public static readonly string MESSAGE_VISITORFEE_INJAIL_SELF = "message_visitorfee_injail_self";
        public static readonly string MESSAGE_VISITORFEE_INJAIL_PARTY = "message_visitorfee_injail_party";
        /// <summary>
        /// The fourteen jail entries form seven _SELF/_PARTY pairs: gotojail, gotojail_doubles,
        /// stay, leave, getout_rolled, getout_paid and getout_card. The gotojail_doubles values
        /// start with the gotojail ones, so only whole-value comparison tells them apart.
        /// </summary>
        public static readonly string MESSAGE_JAIL_GOTOJAIL_SELF = "message_jail_gotojail_self";
        public static readonly string MESSAGE_JAIL_GOTOJAIL_PARTY = "message_jail_gotojail_party";
        public static readonly string MESSAGE_JAIL_GOTOJAIL_DOUBLES_SELF = "message_jail_gotojail_doubles_self";
        public static readonly string MESSAGE_JAIL_GOTOJAIL_DOUBLES_PARTY = "message_jail_gotojail_doubles_party";
        public static readonly string MESSAGE_JAIL_STAY_SELF = "message_jail_stay_self";
        public static readonly string MESSAGE_JAIL_STAY_PARTY = "message_jail_stay_party";
        public static readonly string MESSAGE_JAIL_LEAVE_SELF = "message_jail_leave_self";
        public static readonly string MESSAGE_JAIL_LEAVE_PARTY = "message_jail_leave_party";
        public static readonly string MESSAGE_JAIL_GETOUT_ROLLED_SELF = "message_jail_getout_rolled_self";
        public static readonly string MESSAGE_JAIL_GETOUT_ROLLED_PARTY = "message_jail_getout_rolled_party";
        public static readonly string MESSAGE_JAIL_GETOUT_PAID_SELF = "message_jail_getout_paid_self";
        public static readonly string MESSAGE_JAIL_GETOUT_PAID_PARTY = "message_jail_getout_paid_party";
        public static readonly string MESSAGE_JAIL_GETOUT_CARD_SELF = "message_jail_getout_card_self";
        public static readonly string MESSAGE_JAIL_GETOUT_CARD_PARTY = "message_jail_getout_card_party";
        /// <summary>
        /// MESSAGE_CARD_PAY_WITH_STAMP puts underscores between words, while GAMEPLAY_PAYWITHSTAMP
        /// and VISITORFEE_TRAY_PAYWITHSTAMP do not. The values keep each spelling exactly, so
        /// "pay_with_stamp" and "paywithstamp" never match each other.
        /// </summary>
        public static readonly string MESSAGE_CARD_PAY_WITH_STAMP = "message_card_pay_with_stamp";
        public static readonly string MESSAGE_CARD_PROMPT_SELF = "message_card_prompt_self";
        public static readonly string MESSAGE_CARD_PLAYED_SELF = "message_card_played_self";
        public static readonly string MESSAGE_CARD_PLAYED_TARGET = "message_card_played_target";
        public static readonly string MESSAGE_CARD_PLAYED_PARTY = "message_card_played_party";
        /// <summary>
        /// MESSAGE_START_SNEAKYSWAPPER has no variants, while the USE family below it has three:
        /// _SELF, _TARGET and _PARTY, matching the card-played family above.
        /// </summary>
        public static readonly string MESSAGE_START_SNEAKYSWAPPER = "message_start_sneakyswapper";
        public static readonly string MESSAGE_USE_SNEAKYSWAPPER_SELF = "message_use_sneakyswapper_self";
        public static readonly string MESSAGE_USE_SNEAKYSWAPPER_TARGET = "message_use_sneakyswapper_target";
        public static readonly string MESSAGE_USE_SNEAKYSWAPPER_PARTY = "message_use_sneakyswapper_party";
        public static readonly string MESSAGE_SWAP_STAMPS = "message_swap_stamps";
        public static readonly string MESSAGE_SWAP_STAMPS_NO_PLAYERS = "message_swap_stamps_no_players";
        /// <summary>
        /// Eight named spaces come first, then LOCATION1 to LOCATION22. A caller that builds a
        /// value as "location" followed by n gets an existing key only for n from 1 to 22; n = 0 or
        /// n = 23 matches nothing here. LOCATIONAIRPORT1 and LOCATIONAIRPORT2 appear much further
        /// down, away from this block.
        /// </summary>
        public static readonly string LOCATIONGO = "locationgo";
        public static readonly string LOCATIONCHANCE = "locationchance";
        public static readonly string LOCATIONDALVATIA = "locationdalvatia";
        public static readonly string LOCATIONGOTOJAIL = "locationgotojail";
        public static readonly string LOCATIONJAIL = "locationjail";
        public static readonly string LOCATIONAIRPORT = "locationairport";
        public static readonly string LOCATIONFIRSTCLASS = "locationfirstclass";
        public static readonly string LOCATIONFREEPARKING = "locationfreeparking";
        public static readonly string LOCATION1 = "location1";
        public static readonly string LOCATION2 = "location2";
        public static readonly string LOCATION3 = "location3";
        public static readonly string LOCATION4 = "location4";
        public static readonly string LOCATION5 = "location5";
        public static readonly string LOCATION6 = "location6";
        public static readonly string LOCATION7 = "location7";
        public static readonly string LOCATION8 = "location8";
        public static readonly string LOCATION9 = "location9";
        public static readonly string LOCATION10 = "location10";
        public static readonly string LOCATION11 = "location11";
        public static readonly string LOCATION12 = "location12";
        public static readonly string LOCATION13 = "location13";
        public static readonly string LOCATION14 = "location14";
        public static readonly string LOCATION15 = "location15";
        public static readonly string LOCATION16 = "location16";
        public static readonly string LOCATION17 = "location17";
        public static readonly string LOCATION18 = "location18";
        public static readonly string LOCATION19 = "location19";
        public static readonly string LOCATION20 = "location20";
        public static readonly string LOCATION21 = "location21";
        public static readonly string LOCATION22 = "location22";
        /// <summary>
        /// The fifteen AUCTION_ entries mix several forms. AUCTION_PASSED exists without a suffix
        /// and with _SELF and _PARTY. AUCTION_WINNER stands beside a separate
        /// AUCTION_WIN_SELF/_PARTY pair, so "auction_win" alone is not a key.
        /// </summary>
        public static readonly string AUCTION_UP_FOR_AUCTION = "auction_up_for_auction";
        public static readonly string AUCTION_TOPBID = "auction_topbid";
        public static readonly string AUCTION_BUTTON_PASS = "auction_button_pass";
        public static readonly string AUCTION_BUTTON_BID = "auction_button_bid";
        public static readonly string AUCTION_NOMONEY = "auction_nomoney";
        public static readonly string AUCTION_WAITTURN = "auction_waitturn";
        public static readonly string AUCTION_YOUR_LAST_BID = "auction_your_last_bid";
        public static readonly string AUCTION_PASSED_PARTY = "auction_passed_party";
        public static readonly string AUCTION_PASSED_SELF = "auction_passed_self";
        public static readonly string AUCTION_PASSED = "auction_passed";
        public static readonly string AUCTION_WINNER = "auction_winner";
        public static readonly string AUCTION_YOUR_BID = "auction_your_bid";
        public static readonly string AUCTION_PLAYER_BIDDING = "auction_player_bidding";
        public static readonly string AUCTION_WIN_SELF = "auction_win_self";
        public static readonly string AUCTION_WIN_PARTY = "auction_win_party";
        /// <summary>
        /// These AIRPORT_ keys are separate from LOCATIONAIRPORT and its numbered forms. Their
        /// values start with "airport_", not "locationairport".
        /// </summary>
        public static readonly string AIRPORT_TAKEAFLIGHT = "airport_takeaflight";
        public static readonly string AIRPORT_CONFIRMMESSAGE = "airport_confirmmessage";
        public static readonly string AIRPORT_FLY = "airport_fly";
        public static readonly string AIRPORT_PASS = "airport_pass";
        public static readonly string GAME_QUITTITLE = "game_quittitle";
        public static readonly string GAME_QUITDESCRIPTION = "game_quitdescription";
        /// <summary>
        /// CHANCECARD_LANDEDON and DALVATIACARD_PLAYED join their first two words without an
        /// underscore. CHANCE_CARD and DALVATIA_CARD further down separate them, so "chance_card"
        /// is not a prefix of "chancecard_landedon".
        /// </summary>
        public static readonly string CHANCECARD_LANDEDON = "chancecard_landedon";
        public static readonly string DALVATIACARD_PLAYED = "dalvatiacard_played";
        /// <summary>
        /// The class is not strictly grouped by prefix: SETTINGS_SAFEZONE and SETTINGS_ABOUTADDS
        /// sit far below this block. Finding every member of a group takes a search of the whole
        /// class.
        /// </summary>
        public static readonly string SETTINGS_MUSIC = "settings_music";
        public static readonly string SETTINGS_SOUNDFX = "settings_soundfx";
        public static readonly string SETTINGS_VOLUME = "settings_volume";
        public static readonly string SETTINGS_QUIT = "settings_quit";
        public static readonly string SETTINGS_HELP = "settings_help";
        public static readonly string SETTINGS_LEGAL = "settings_legal";
        /// <summary>
        /// The four RATE_APP_ entries share a three-part prefix. Their last segments are whole
        /// words joined together, following the same rule as the other keys.
        /// </summary>
        public static readonly string RATE_APP_LIKE_GAME = "rate_app_like_game";
        public static readonly string RATE_APP_FIVE_STARS = "rate_app_five_stars";
        public static readonly string RATE_APP_REMIND_ME = "rate_app_remind_me";
        public static readonly string RATE_APP_NO_THANKS = "rate_app_no_thanks";
        /// <summary>
        /// DRAW_CARD_SELF and DRAW_CARD_PARTY form one pair. CHANCE_CARD and DALVATIA_CARD follow
        /// as standalone keys without a suffix.
        /// </summary>
        public static readonly string DRAW_CARD_SELF = "draw_card_self";
        public static readonly string DRAW_CARD_PARTY = "draw_card_party";
        public static readonly string CHANCE_CARD = "chance_card";
        public static readonly string DALVATIA_CARD = "dalvatia_card";
        /// <summary>
        /// Thirty-six C_ entries form twelve triples, each a base name with _TITLE, _SUBTITLE and
        /// _DESC. A caller that builds a value from a base and one of these suffixes finds a key
        /// only for the twelve bases listed here.
        /// </summary>
        public static readonly string C_REROLLONEDIE_TITLE = "c_rerollonedie_title";
        public static readonly string C_REROLLONEDIE_SUBTITLE = "c_rerollonedie_subtitle";
        public static readonly string C_REROLLONEDIE_DESC = "c_rerollonedie_desc";
        public static readonly string C_FIRSTCLASSBONUS_TITLE = "c_firstclassbonus_title";
        public static readonly string C_FIRSTCLASSBONUS_SUBTITLE = "c_firstclassbonus_subtitle";
        public static readonly string C_FIRSTCLASSBONUS_DESC = "c_firstclassbonus_desc";
        public static readonly string C_SWAPTWOPLAYERSPASSPORTS_TITLE = "c_swaptwoplayerspassports_title";
        public static readonly string C_SWAPTWOPLAYERSPASSPORTS_SUBTITLE = "c_swaptwoplayerspassports_subtitle";
        public static readonly string C_SWAPTWOPLAYERSPASSPORTS_DESC = "c_swaptwoplayerspassports_desc";
        public static readonly string C_BUYTOPPASSPORTFROMPLAYER_TITLE = "c_buytoppassportfromplayer_title";
        public static readonly string C_BUYTOPPASSPORTFROMPLAYER_SUBTITLE = "c_buytoppassportfromplayer_subtitle";
        public static readonly string C_BUYTOPPASSPORTFROMPLAYER_DESC = "c_buytoppassportfromplayer_desc";
        public static readonly string C_GETMONEYFROMALLPLAYERS_TITLE = "c_getmoneyfromallplayers_title";
        public static readonly string C_GETMONEYFROMALLPLAYERS_SUBTITLE = "c_getmoneyfromallplayers_subtitle";
        public static readonly string C_GETMONEYFROMALLPLAYERS_DESC = "c_getmoneyfromallplayers_desc";
        public static readonly string C_COLLECTFROMTHEBANK_TITLE = "c_collectfromthebank_title";
        public static readonly string C_COLLECTFROMTHEBANK_SUBTITLE = "c_collectfromthebank_subtitle";
        public static readonly string C_COLLECTFROMTHEBANK_DESC = "c_collectfromthebank_desc";
        public static readonly string C_MOVEUPTOXSPACES_TITLE = "c_moveuptoxspaces_title";
        public static readonly string C_MOVEUPTOXSPACES_SUBTITLE = "c_moveuptoxspaces_subtitle";
        public static readonly string C_MOVEUPTOXSPACES_DESC = "c_moveuptoxspaces_desc";
        public static readonly string C_GETOUTOFJAILFREE_TITLE = "c_getoutofjailfree_title";
        public static readonly string C_GETOUTOFJAILFREE_SUBTITLE = "c_getoutofjailfree_subtitle";
        public static readonly string C_GETOUTOFJAILFREE_DESC = "c_getoutofjailfree_desc";
        public static readonly string C_GOTOJAIL_TITLE = "c_gotojail_title";
        public static readonly string C_GOTOJAIL_SUBTITLE = "c_gotojail_subtitle";
        public static readonly string C_GOTOJAIL_DESC = "c_gotojail_desc";
        public static readonly string C_ADVANCETOGO_TITLE = "c_advancetogo_title";
        public static readonly string C_ADVANCETOGO_SUBTITLE = "c_advancetogo_subtitle";
        public static readonly string C_ADVANCETOGO_DESC = "c_advancetogo_desc";
        public static readonly string C_PAYHOSPITALFEE_TITLE = "c_payhospitalfee_title";
        public static readonly string C_PAYHOSPITALFEE_SUBTITLE = "c_payhospitalfee_subtitle";
        public static readonly string C_PAYHOSPITALFEE_DESC = "c_payhospitalfee_desc";
        public static readonly string C_HIGHESTROLLERGETSMONEY_TITLE = "c_highestrollergetsmoney_title";
        public static readonly string C_HIGHESTROLLERGETSMONEY_SUBTITLE = "c_highestrollergetsmoney_subtitle";
        public static readonly string C_HIGHESTROLLERGETSMONEY_DESC = "c_highestrollergetsmoney_desc";
        /// <summary>
        /// Forty-two M_ entries form fourteen triples with the same _TITLE, _SUBTITLE and _DESC
        /// suffixes. Some bases, such as MOVEUPTOXSPACES and GETOUTOFJAILFREE, appear under both C_
        /// and M_, so only the leading letter tells those values apart.
        /// </summary>
        public static readonly string M_STOPACTIONAGAINSTYOU_TITLE = "m_stopactionagainstyou_title";
        public static readonly string M_STOPACTIONAGAINSTYOU_SUBTITLE = "m_stopactionagainstyou_subtitle";
        public static readonly string M_STOPACTIONAGAINSTYOU_DESC = "m_stopactionagainstyou_desc";
        /// <summary>
        /// The two longer STOPACTIONAGAINSTYOU bases add a word directly after
        /// "stopactionagainstyou", so that text is a prefix of their values too. Each variant has
        /// its own full triple of keys.
        /// </summary>
        public static readonly string M_STOPACTIONAGAINSTYOUTORONTO_TITLE = "m_stopactionagainstyoutoronto_title";
        public static readonly string M_STOPACTIONAGAINSTYOUTORONTO_SUBTITLE = "m_stopactionagainstyoutoronto_subtitle";
        public static readonly string M_STOPACTIONAGAINSTYOUTORONTO_DESC = "m_stopactionagainstyoutoronto_desc";
        public static readonly string M_STOPACTIONAGAINSTYOUBARCELONA_TITLE = "m_stopactionagainstyoubarcelona_title";
        public static readonly string M_STOPACTIONAGAINSTYOUBARCELONA_SUBTITLE = "m_stopactionagainstyoubarcelona_subtitle";
        public static readonly string M_STOPACTIONAGAINSTYOUBARCELONA_DESC = "m_stopactionagainstyoubarcelona_desc";
        public static readonly string M_MOSTPASSPORTSPAYSYOU_TITLE = "m_mostpassportspaysyou_title";
        public static readonly string M_MOSTPASSPORTSPAYSYOU_SUBTITLE = "m_mostpassportspaysyou_subtitle";
        public static readonly string M_MOSTPASSPORTSPAYSYOU_DESC = "m_mostpassportspaysyou_desc";
        public static readonly string M_GETOUTOFJAILFREE_TITLE = "m_getoutofjailfree_title";
        public static readonly string M_GETOUTOFJAILFREE_SUBTITLE = "m_getoutofjailfree_subtitle";
        public static readonly string M_GETOUTOFJAILFREE_DESC = "m_getoutofjailfree_desc";
        public static readonly string M_PURCHASEPROPERTYFORLESS_TITLE = "m_purchasepropertyforless_title";
        public static readonly string M_PURCHASEPROPERTYFORLESS_SUBTITLE = "m_purchasepropertyforless_subtitle";
        public static readonly string M_PURCHASEPROPERTYFORLESS_DESC = "m_purchasepropertyforless_desc";
        public static readonly string M_STEALFIRSTCLASSPASSPORT_TITLE = "m_stealfirstclasspassport_title";
        public static readonly string M_STEALFIRSTCLASSPASSPORT_SUBTITLE = "m_stealfirstclasspassport_subtitle";
        public static readonly string M_STEALFIRSTCLASSPASSPORT_DESC = "m_stealfirstclasspassport_desc";
        public static readonly string M_PURCHASESTAMPINSTEADOFOTHERPLAYER_TITLE = "m_purchasestampinsteadofotherplayer_title";
        public static readonly string M_PURCHASESTAMPINSTEADOFOTHERPLAYER_SUBTITLE = "m_purchasestampinsteadofotherplayer_subtitle";
        public static readonly string M_PURCHASESTAMPINSTEADOFOTHERPLAYER_DESC = "m_purchasestampinsteadofotherplayer_desc";
        public static readonly string M_MOVEUPTOXSPACES_TITLE = "m_moveuptoxspaces_title";
        public static readonly string M_MOVEUPTOXSPACES_SUBTITLE = "m_moveuptoxspaces_subtitle";
        public static readonly string M_MOVEUPTOXSPACES_DESC = "m_moveuptoxspaces_desc";
        public static readonly string M_GOTOANYLOCATION_TITLE = "m_gotoanylocation_title";
        public static readonly string M_GOTOANYLOCATION_SUBTITLE = "m_gotoanylocation_subtitle";
        public static readonly string M_GOTOANYLOCATION_DESC = "m_gotoanylocation_desc";
        public static readonly string M_SWAPTOPSTAMPSWITHOTHERPLAYER_TITLE = "m_swaptopstampswithotherplayer_title";
        public static readonly string M_SWAPTOPSTAMPSWITHOTHERPLAYER_SUBTITLE = "m_swaptopstampswithotherplayer_subtitle";
        public static readonly string M_SWAPTOPSTAMPSWITHOTHERPLAYER_DESC = "m_swaptopstampswithotherplayer_desc";
        public static readonly string M_RETURNTOPSTAMPSTOBOARD_TITLE = "m_returntopstampstoboard_title";
        public static readonly string M_RETURNTOPSTAMPSTOBOARD_SUBTITLE = "m_returntopstampstoboard_subtitle";
        public static readonly string M_RETURNTOPSTAMPSTOBOARD_DESC = "m_returntopstampstoboard_desc";
        public static readonly string M_REVERSEVISITORFEE_TITLE = "m_reversevisitorfee_title";
        public static readonly string M_REVERSEVISITORFEE_SUBTITLE = "m_reversevisitorfee_subtitle";
        public static readonly string M_REVERSEVISITORFEE_DESC = "m_reversevisitorfee_desc";
        public static readonly string M_TAKETOPSTAMPFROMOTHERPLAYER_TITLE = "m_taketopstampfromotherplayer_title";
        public static readonly string M_TAKETOPSTAMPFROMOTHERPLAYER_SUBTITLE = "m_taketopstampfromotherplayer_subtitle";
        public static readonly string M_TAKETOPSTAMPFROMOTHERPLAYER_DESC = "m_taketopstampfromotherplayer_desc";
        /// <summary>
        /// "locationairport" is a prefix of both numbered values. Only an exact match separates
        /// LOCATIONAIRPORT from LOCATIONAIRPORT1 and LOCATIONAIRPORT2.
        /// </summary>
        public static readonly string LOCATIONAIRPORT1 = "locationairport1";
        public static readonly string LOCATIONAIRPORT2 = "locationairport2";
        /// <summary>
        /// These two pairs use _TITLE and _TEXT, where the card triples use _TITLE, _SUBTITLE and
        /// _DESC. Code that forms keys from a suffix must pick the scheme that matches the family.
        /// </summary>
        public static readonly string DEVICE_NOT_SUPPORTED_TITLE = "device_not_supported_title";
        public static readonly string DEVICE_NOT_SUPPORTED_TEXT = "device_not_supported_text";
        public static readonly string NO_DEVICE_FOUND_TITLE = "no_device_found_title";
        public static readonly string NO_DEVICE_FOUND_TEXT = "no_device_found_text";
        public static readonly string GAME_OVER = "game_over";
        /// <summary>
        /// Unlike LOCATION1 to LOCATION22, these numbers start at zero. "token_name" followed by n
        /// is a key only for n from 0 to 3, so four entries in all.
        /// </summary>
        public static readonly string TOKEN_NAME0 = "token_name0";
        public static readonly string TOKEN_NAME1 = "token_name1";
        public static readonly string TOKEN_NAME2 = "token_name2";
        public static readonly string TOKEN_NAME3 = "token_name3";
        /// <summary>
        /// FTUX_PLAYCAST is a prefix of FTUX_PLAYCAST_ENJOYWITHFRIENDS, and both are separate keys.
        /// </summary>
        public static readonly string FTUX_PLAYCAST = "ftux_playcast";
        public static readonly string FTUX_PLAYCAST_ENJOYWITHFRIENDS = "ftux_playcast_enjoywithfriends";
        public static readonly string SETTINGS_SAFEZONE = "settings_safezone";
        public static readonly string LEGAL_TEXT = "legal_text";
        public static readonly string TERMS_OF_USE = "terms_of_use";
        public static readonly string DIALOG_ATTENTION = "dialog_attention";
        public static readonly string DIALOG_APP_STORE = "dialog_app_store";
        /// <summary>
        /// These three keys share "aboutadds" as their last segment instead of a common first
        /// segment. A prefix search does not gather them; searching for "_aboutadds" does.
        /// </summary>
        public static readonly string SETTINGS_ABOUTADDS = "settings_aboutadds";
        public static readonly string TITLE_ABOUTADDS = "title_aboutadds";
        public static readonly string CONTENT_ABOUTADDS = "content_aboutadds";
        /// <summary>
        /// A new key follows the same pattern: a public static readonly string whose value is the
        /// lower-case form of its name, with a name not already used in the class.
        /// </summary>
        public static readonly string REJOINING_GAME = "rejoining_game";
    }
}
