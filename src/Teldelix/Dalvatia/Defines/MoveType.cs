/*
 * Kinds of token move: regular, airport travel or leaving jail.
 */
namespace Teldelix.Dalvatia.Defines
{
    using Teldelix.Dalvatia.Gameplay;

    public enum MoveType
    {
        Regular,
        Airport,
        GetOutOfJail
    }
}
