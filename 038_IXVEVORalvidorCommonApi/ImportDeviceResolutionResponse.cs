namespace IXVEVO.Ralvidor.Common.Api.Proxy
{
    /// <summary>
    /// The outcome of resolving an imported device.
    /// </summary>
    public class ImportDeviceResolutionResponse
    {
        public DiscoveryResponse DiscoveryResponse { get; set; }
        public ResolutionType DiscoveryType { get; set; }
        public bool HostnameResolutionFailed { get; set; }
        public string ReverseDNShostname { get; set; }

        /// <summary>
        /// How the device was resolved.
        /// </summary>
        public enum ResolutionType
        {
            IP,
            Hostname,
            Wpp
        }
    }
}
