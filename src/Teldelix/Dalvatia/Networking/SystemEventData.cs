/*
 * Key strings for NetworkEvent data: "state" holds a ClientState as an int, and "rp" holds a room
 * property table.
 */
namespace Teldelix.Dalvatia.Networking
{
	/// <summary>Defines the system event data keys.</summary>
	public static class SystemEventData
	{
		public static class ClientState
		{
			public static readonly string State = "state";
		}

		public static class RoomProperties
		{
			public static readonly string Properties = "rp";
		}
	}
}
