/*
 * The choice on a roll: move, or use the Sneaky Swapper.
 */
namespace Teldelix.Dalvatia.Defines
{
    public enum RollDiceChoice
    {
        Move,
        SneakySwapper
    }
}
