namespace Teldelix.Dalvatia.Networking
{
    /// <summary>
    /// The network factory.
    /// </summary>
    public static class NetworkFactory
    {
        /// <summary>
        /// The connection type.
        /// </summary>
        public enum ConnectionType
        {
            /// <summary>
            /// The photon.
            /// </summary>
            PHOTON, 

            /// <summary>
            /// The local.
            /// </summary>
            LOCAL
        }

        /// <summary>
        /// The create network client.
        /// </summary>
        /// <param name="connectionType">
        /// The connection type.
        /// </param>
        /// <returns>
        /// The create network client.
        /// </returns>
        public static IClient CreateNetworkClient(ConnectionType connectionType)
        {
            switch (connectionType)
            {
                case ConnectionType.PHOTON:
                    return new PhotonClient();
                case ConnectionType.LOCAL:
                    return new LocalClient();
                // An unrecognized connection type yields null rather than throwing.
                default:
                    return null;
            }
        }
    }
}
