/*
 * Board property groups; None is 0, so PropertySet1 is 3, Chance is 11 and Dalvatia is 12.
 */
namespace Teldelix.Dalvatia.Gameplay
{
    public enum PropertyGroup
    {
        None = 0,
        FirstClass,
        Airport,
        PropertySet1,
        PropertySet2,
        PropertySet3,
        PropertySet4,
        PropertySet5,
        PropertySet6,
        PropertySet7,
        PropertySet8,
        Chance,
        Dalvatia,
    }
}
