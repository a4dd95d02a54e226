namespace IXVEVO.Ralvidor.Common.Plugins
{
    /// <summary>
    /// Diagnostic info associated with the result of a config item operation.
    /// </summary>
    public class ConfigItemResultDiagnostic
    {
        /// <summary>
        /// Gets or sets the Eap Result code provided by the device.
        /// </summary>
        public string EapResultCode { get; set; }

        /// <summary>
        /// Gets or sets the Eap Result reason provided by the device.
        /// </summary>
        public string EapResultReason { get; set; }
    }
}
