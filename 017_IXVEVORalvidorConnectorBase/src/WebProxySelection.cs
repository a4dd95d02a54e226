namespace IXVEVO.Ralvidor.Connector.Base
{
    /// <summary>
    /// WebProxy selection enumeration
    /// </summary>
    public enum WebProxySelection
    {
        /// <summary>
        /// A selection value indicating to use default web proxy settings
        /// </summary>
        UseDefault,

        /// <summary>
        /// A selection value to let the user enter configurations through FMSCP UI
        /// </summary>
        UseUserDefined,

        /// <summary>
        /// A selection value indicating to use an auto-config script
        /// </summary>
        UseAutoConfigScript,

        /// <summary>
        /// A selection value indicating that the user chose no web proxy
        /// </summary>
        UseNone
    }
}
