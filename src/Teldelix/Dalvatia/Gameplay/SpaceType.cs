/*
 * Kinds of board space, from GO and cities to the jail corners.
 */
namespace Teldelix.Dalvatia.Gameplay
{
    public enum SpaceType
    {
        GO,
        CITY,
        CHANCE,
        DALVATIA,
        AIRPORT,
        JAIL,
        FIRST_CLASS,
        FREE_PARKING,
        GOTO_JAIL,
        JUST_VISITING
    }
}
