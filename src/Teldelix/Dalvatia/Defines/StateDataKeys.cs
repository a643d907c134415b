namespace Teldelix.Dalvatia.Defines
{
    /// <summary>
    /// Keys of the shared game state sent by the lobby and the host (the same strings as the event keys).
    /// </summary>
    public static class StateDataKeys
    {
        public const string PLAYERS_KEY = "PLAYERS";
        public const string CARD_PILES_KEY = "CARDPILES";
        public const string AUCTION_DATA_KEY = "AUCTION_DATA";
        public const string CAST_ACTION_KEY = "CAST_ACTION";
    }
}
