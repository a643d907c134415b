namespace ExitGames.Client.Photon.LoadBalancing
{
    /// <summary>
    /// Defines the possible values for the Photon initial connection process.
    /// </summary>
    /// <remarks>
    /// For long-term commitment of a service or for details on support, 
    /// let's ask your sales rep.
    /// </remarks>
    public enum CustomAuthenticationType : byte
    {
        /// <summary>Use a custom authentification service. Currently the only implemented option.</summary>
        Custom = 0,

        /// <summary>Authenticates users by their Steam Account. Set auth values accordingly!</summary>
        Steam = 1,

        /// <summary>Authenticates users by their Facebook Account. Set auth values accordingly!</summary>
        Facebook = 2,

        /// <summary>Disables custom authentification. Same as not providing any AuthenticationValues for connect (more precisely for OpSetCustomAuthentication).</summary>
        None = byte.MaxValue,
    }
}
