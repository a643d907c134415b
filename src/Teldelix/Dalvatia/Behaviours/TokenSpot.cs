/*
 * Token positions: DEFAULT is -1, VISIT is 0, and SPOT_1 through SPOT_3 are 1 to 3.
 */
namespace Teldelix.Dalvatia.Behaviours{
	public enum TokenSpot
	{
		DEFAULT = -1,
		VISIT = 0,
		SPOT_1,
		SPOT_2,
		SPOT_3
	}
}
