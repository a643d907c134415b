namespace Teldelix.Dalvatia.Gameplay.Cards
{
    using System.Linq;

    /// <summary>
    /// Defines strongly-named constants used to define conditions in which cards can be played.
    /// </summary>
    /// <remarks>
    /// These identify when cards can be "played" from the perspective of the game logic. 
    /// The actual card UI handles this conditional availability by themselves and invoke the 
    /// Card.CanBePlayed() method to determine if they are a valid selection.
    /// </remarks>
    public enum CardCondition
    {
        /// <summary>
        /// Immediate is zero, so a card with no condition set counts as Immediate.
        /// </summary>
        Immediate,
        StartOfTurn,
        InJail,
        BuyStamp,
        PayRent,
        SneakySwapper,
        StopAction,
        BuyFirstClassStamp,
        /// <summary>
        /// This member is last, at 8. Appending after it keeps earlier values stable.
        /// </summary>
        OtherPlayerBuysStamp
    }
}
