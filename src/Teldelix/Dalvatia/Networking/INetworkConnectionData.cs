namespace Teldelix.Dalvatia.Networking
{
	/// <summary>
	/// Marks the settings a client needs to connect (see PhotonConnectionData).
	/// </summary>
	public interface INetworkConnectionData
	{
	}
}
