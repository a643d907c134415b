namespace Teldelix.Dalvatia.Models
{
	using System;
	using System.Collections.Generic;

	/// <summary>
	/// What the host answers to an event: the Game event id to raise, its subject player and its data.
	/// </summary>
	public class GameHostResponse
	{
		public int eventTypeId;
		public Guid playerId;
		public Dictionary<string, object> data;
	}
}
