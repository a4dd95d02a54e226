namespace IXVEVO.Ralvidor.Connector.Base
{
    /// <summary>
    /// The keys to be used for an event handler.  To kick off an eventHandler, simply
    /// trigger the event with a Dictionary
    ///
    /// this.Result = new Dictionary{string,string}() {{ "Descriptor", Descriptors.ServerLogMessage }};
    /// this.PostResult(this.Result);
    /// </summary>
    public static class Descriptors
    {
        /// <summary>
        /// The descriptor to use when logging to the server.
        /// </summary>
        public const string ServerLogMessage = "wr.server_log_msg.default";

        /// <summary>
        /// discovery result for DI
        /// </summary>
        public const string ImplicitDiscovery = "wr.connector.op.discovery.implicit";

        /// <summary>
        /// discovery result for EAP
        /// </summary>
        public const string EapDiscovery = "wr.connector.op.discovery.eap";

        /// <summary>
        /// discovery result for hostname.
        /// </summary>
        public const string HostNameDiscovery = "wr.connector.op.discovery.hostname";

        /// <summary>
        /// firmware upgrade result for a device.
        /// </summary>
        public const string DeviceFWUpdate = "wr.device.op.firmware_upgrade";
    }
}
