/*
 * Anchor lanes on a board space: four lanes plus a jail anchor.
 */
namespace Teldelix.Dalvatia.Defines
{
    public enum eBoardSpaceLaneAnchor
    {
        LANE_1,
        LANE_2,
        LANE_3,
        LANE_4,
        JAIL
    }
}
