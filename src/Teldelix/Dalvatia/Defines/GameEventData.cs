/*
 * Collects the string keys and small enums that make up event payloads, one nested class per kind
 * of event. Keys are unique only within one nested class: LOCATION, CARD_ID, FEE, FEE_TYPE, OWNER
 * and PASSPORT_ID each recur in several classes with identical text. Two payloads therefore cannot
 * be merged into one table without one key overwriting another.
 */
namespace Teldelix.Dalvatia.Defines
{
    using Teldelix.Dalvatia.Gameplay;

    /// <summary>
    /// Defines common data that may be passed in when raising various events in the game.
    /// </summary>
    public static class GameEventData
    {
        /// <summary>
        /// Both lobby keys are short uppercase tags, TOKEN and AI, rather than repeating the
        /// constant names.
        /// </summary>
        public static class Lobby
        {
            public const string PLAYER_TOKEN = "TOKEN";
            public const string IS_AI = "AI";
        }

        public static class MoveToLocation
        {
            public const string CHOICE = "CHOICE";
            public const string LOCATION = "LOCATION";
            public const string MOVE_LENGTH = "MOVE_LENGTH";
            public const string PASSED_GO = "PASSED_GO";
            /// <summary>
            /// FEE, FEE_TYPE, OWNER and PASSPORT_ID have the same text as the VisitorFeePaid keys,
            /// so the constant from either class reads the same entry.
            /// </summary>
            public const string FEE = "FEE";
            public const string PASSPORT_ID = "PASSPORT_ID";
            public const string FEE_TYPE = "FEE_TYPE";
            public const string OWNER = "OWNER";
            public const string MOVE_TYPE = "MOVE_TYPE";
            public const string ACTION = "ACTION";
            public const string CARD_ID = "CARD_ID";
            public const string SWAP_PLAYER_ID = "SWAP_PLAYER_ID";
            public const string FROM_DALVATIA_CARD = "FROM_DALVATIA_CARD";
        }

        public static class Casting
        {
            public const string CAST_ACTION = "CAST_ACTION";
            public const string CASTING_PLAYER = "CASTING_PLAYER";
        }

        public static class VisitorFeePaid
        {
            public const string FEE_TYPE = "FEE_TYPE";
            public const string FEE = "FEE";
            public const string VISITOR = "VISITOR";
            public const string OWNER = "OWNER";
            public const string PASSPORT_ID = "PASSPORT_ID";
        }

        public static class ETransfer
        {
            /// <summary>
            /// Unlike the uppercase keys elsewhere, both ETransfer values are camel case:
            /// ETransferData and FullSetPlayers.
            /// </summary>
            public const string DATA = "ETransferData";
            public const string FULL_SET_PLAYERS = "FullSetPlayers";
        }

        public static class SneakySwapper
        {
            /// <summary>
            /// The player and stamp keys are numbered 1 and 2 to tell apart the two sides of a
            /// single swap.
            /// </summary>
            public const string SWAP_PLAYER_1 = "SWAP_PLAYER_1";
            public const string SWAP_PLAYER_2 = "SWAP_PLAYER_2";
            public const string SWAP_PLAYER_1_STAMP = "SWAP_PLAYER_1_STAMP";
            public const string SWAP_PLAYER_2_STAMP = "SWAP_PLAYER_2_STAMP";
        }

        public static class AirportChoice
        {
            /// <summary>
            /// Shares the LOCATION text with MoveToLocation, PurchaseStamp and PlayCard.
            /// </summary>
            public const string TAKE_PLANE = "TAKE_PLANE";
            public const string LOCATION = "LOCATION";
        }

        public static class DiceRoll
        {
            /// <summary>
            /// Values are implicit and start at 0, so MOVE is 0 and ESCAPED_FROM_JAIL is 3;
            /// anything holding these as numbers depends on this order.
            /// </summary>
            public enum eRollResultAction
            {
                MOVE,
                GOTO_JAIL,
                FORCE_GET_OUT_OF_JAIL,
                ESCAPED_FROM_JAIL
            }

            public const string DICE = "DICE";
            public const string SWAPPER = "SWAPPER";
            public const string SWAPPER_ENABLED = "SWAPPER_ENABLED";
            public const string ROLL_RESULT_ACTION = "ROLL_RESULT_ACTION";
        }

        public static class PurchaseStamp
        {
            public const string LOCATION = "LOCATION";
            public const string PURCHASED = "PURCHASED";
            public const string PRICE = "PRICE";
        }

        public static class EndGame
        {
            public const string WINNER = "WINNER";
            /// <summary>
            /// The constant is named PODIUM_ORDER, but its text is PODIUM_WINNER.
            /// </summary>
            public const string PODIUM_ORDER = "PODIUM_WINNER";
        }

        public static class Interuptable
        {
            /// <summary>
            /// In declaration order, TIMER_EXPIRED is 0 and PLAY_CARD is 1.
            /// </summary>
            public enum eResponse
            {
                TIMER_EXPIRED,
                PLAY_CARD
            }

            /// <summary>
            /// These keys carry an INTERRUPTIBLE_ prefix, so CARD_ID here does not collide with the
            /// plain CARD_ID key used by MoveToLocation and PlayCard.
            /// </summary>
            public const string RESPONSE = "INTERRUPTIBLE_RESPONSE";
            public const string CARD_ID = "INTERRUPTIBLE_CARD_ID";
            public const string DATA = "INTERRUPTIBLE_DATA";
            public const string ID = "INTERRUPTIBLE_ID";
        }

        public static class Auction
        {
            /// <summary>
            /// BID is 0 and PASS is 1.
            /// </summary>
            public enum eAuctionChoice
            {
                BID,
                PASS
            }

            public const string AUCTION_STATE = "AUCTION_STATE";
            public const string AUCTION_DATA = "AUCTION_DATA";
            public const string PLAYER_CHOICE = "PLAYER_CHOICE";
            public const string PLAYER_BID = "PLAYER_BID";
            public const string WINNING_PLAYER = "WINNING_PLAYER";
        }

        public static class GetOutOfJail
        {
            public const string USED_CARD = "USED_CARD";
            public const string  PAID_AND_SHOULD_REROLL = "PAID_AND_SHOULD_REROLL";
        }

        public static class PlayCard
        {
            public const string CARD_ID = "CARD_ID";
            public const string CARD_QUEUE = "CARD_QUEUE";
            public const string MOVE_SPACE_COUNT = "MOVE_SPACE_COUNT";
            public const string LOCATION = "LOCATION";
            /// <summary>
            /// The text of the two player keys is abbreviated to FIRST_PID and SECOND_PID.
            /// </summary>
            public const string FIRST_PLAYER_ID = "FIRST_PID";
            public const string SECOND_PLAYER_ID = "SECOND_PID";
            public const string PLAYABLE_PLAYERS = "PLAYABLE_PLAYERS";
        }

        public static class Game
        {
            public const string PLAYER = "PLAYER";
            public const string PLAYERS = "PLAYERS";
            /// <summary>
            /// The value is CARDPILES, with no underscore.
            /// </summary>
            public const string CARD_PILES = "CARDPILES";
        }

        public static class RejoinGame
        {
            /// <summary>
            /// Successful is 0, so a default-initialized RejoinResult reads as success.
            /// </summary>
            public enum RejoinResult
            {
                Successful,
                InvalidClientId,
                GameIsOver,
                Unknown,
                PlayerAlreadyRejoined
            }

            public const string RESULT="REJOIN_RESULT";
        }

    }
}
