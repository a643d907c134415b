// Stand-in for the Photon client's basic types (ExitGames.Client.Photon): Hashtable, EventData, OperationResponse, ConnectionProtocol.
using System.Collections.Generic;

namespace ExitGames.Client.Photon
{
	public enum ConnectionProtocol
	{
		Udp,
		Tcp
	}

	/// <summary>Photon's Hashtable: any keys, and a missing key reads as null.</summary>
	public class Hashtable : Dictionary<object, object>
	{
		public new object this[object key]
		{
			get { object v; return TryGetValue(key, out v) ? v : null; }
			set { base[key] = value; }
		}
	}

	public class EventData
	{
		public byte Code;
		public Dictionary<byte, object> Parameters = new Dictionary<byte, object>();

		public object this[byte key]
		{
			get { object v; return Parameters.TryGetValue(key, out v) ? v : null; }
		}
	}

	public class OperationResponse
	{
		public byte OperationCode;
		public short ReturnCode;
		public Dictionary<byte, object> Parameters = new Dictionary<byte, object>();

		public object this[byte key]
		{
			get { object v; return Parameters.TryGetValue(key, out v) ? v : null; }
		}
	}
}
