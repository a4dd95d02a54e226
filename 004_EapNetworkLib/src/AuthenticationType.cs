namespace EapNetworkLib
{
    /// <summary>
    /// Defines the different types of authentication used in EapWebClient to request the device.
    /// </summary>
    public enum AuthenticationType
    {
        /// <summary>
        /// Basic sends credentials, while Bearer sends a token.
        /// </summary>
        Basic,
        Bearer
    }

}
