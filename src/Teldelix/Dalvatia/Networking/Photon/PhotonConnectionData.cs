/*
 * Connection settings that PhotonClient.Connect reads: the application id and the server region,
 * serialized to XML under the element names appId and region.
 */
using System.Xml.Serialization;

namespace Teldelix.Dalvatia.Networking.Photon
{
    public sealed class PhotonConnectionData : INetworkConnectionData
    {
        #region Constructors

        public PhotonConnectionData()
        {
        }
        #endregion

        #region Properties

        [XmlElement("appId")]
        public string ApplicationId { get; set; }

        [XmlElement("region")]
        public string ServerRegion { get; set; }
        #endregion
    }
}
