/*
 * Space categories for the map control: generic, property, corner and jail variants.
 */
namespace Teldelix.Dalvatia.UI.Controls
{
    public enum MapSpaceType
    {
        GENERIC,
        PROPERTY,
        CORNER,
        JUST_VISITING,
        JAIL,
    }
}
