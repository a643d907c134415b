namespace Teldelix.Dalvatia.Defines
{
    using Teldelix.Dalvatia.Gameplay;

    /// <summary>
    /// Defines a set of strongly-named constants used by the GameServer classes to raise events across the network.
    /// </summary>
    public static class GameEvents
    {
        /// <summary>
        /// Defines events raised by clients towards their host.
        /// </summary>
        public enum Host
        {
            /// <summary>
            /// Values follow declaration order, starting with this one at 0. Inserting a member
            /// renumbers everything after it.
            /// </summary>
            REQUEST_SELECT_TOKEN,
            REQUEST_DESELECT_TOKEN,
            REQUEST_SELECT_AI,
            REQUEST_DESELECT_AI,
            REQUEST_PLAY_CARD,
            REQUEST_START_GAME,

            LAUNCH_GAME,
            PLAYER_READY,

            INTERRUPTIBLE_ACTION_RESPONSE,
            ALL_TIMERS_EXPIRED,

            START_GAME,
            ROLL_DICE,
            PLAYER_TURN_END,
            ROLL_DICE_CHOICE,
            PURCHASE_CHOICE,
            PAY_VISITOR_FEE,
            Pay_TO_GET_OUT_OF_JAIL,
            FORCED_TO_PAY_TO_GET_OUT_OF_JAIL,
            AUCTION_UPDATE,
            AIRPORT_CHOICE,
            CAST_REQUESTED,

            END_GAME,
        
            REJOIN_REQUESTED,

            /// <summary>
            /// UNKNOWN ends at 23. Any member added before it shifts UNKNOWN as well.
            /// </summary>
            UNKNOWN,
        }

        /// <summary>
        /// Defines events transmitted by a host towards its clients.
        /// </summary>
        public enum Game
        {
            /// <summary>
            /// PLAYER_JOINED is 0 in both Game and Lobby, and START_GAME appears in all three
            /// enums. A number alone cannot tell them apart.
            /// </summary>
            PLAYER_JOINED,
            START_GAME,
            END_GAME,
            INTERRUPTIBLE_ACTION,
            PLAYER_TURN_START,
            DICE_ROLLED,
            MOVE_TO_LOCATION,
            PURCHASE_LOCATION,
            PURCHASE_PRICE_CHANGE,
            CARD_PLAYED,
            AUCTION_START,
            AUCTION_UPDATE,
            AUCTION_COMPLETE,
            VISITOR_FEE_PAID,
            GO_DIRECTLY_TO_JAIL,
            GET_OUT_OF_JAIL,
            SNEAKY_SWAPPER_USED,
            E_TRANSFER,
            CLIENT_LOST_CONNECTION,
            CLIENT_RESUMED_CONNECTION,
            CLIENT_KICKED,
            PAY_VISITOR_FEE,
            PLAYER_REJOIN,
        }
        
        /// <summary>
        /// Defines events raised by clients or host towards the lobby component of the game.
        /// </summary>
        public enum Lobby
        {
            PLAYER_JOINED,
            PLAYER_LEFT,
            TOKENS_UPDATED,
            START_GAME,
            ROOM_FULL
        }
    }
}
