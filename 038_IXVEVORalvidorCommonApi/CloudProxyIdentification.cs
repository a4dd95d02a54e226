namespace IXVEVO.Ralvidor.Common.Api.Proxy
{
    /// <summary>
    /// What the connector sends to register with the cloud (POST /ProxyAPI/Proxies).
    /// </summary>
    public class CloudProxyIdentification
    {
        public string CloudProxyID { get; set; }
        public CloudProxyIdentificationAssociatedCloudProxyID AssociatedCloudProxyID { get; set; }
        public string RegistrationKey { get; set; }
        public string IsvApiKey { get; set; }
        public string Version { get; set; }
        public CloudProxyInformation CloudProxyInformation { get; set; }
    }
}
