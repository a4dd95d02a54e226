namespace IXVEVO.Ralvidor.Common.Api.Proxy
{
    /// <summary>
    /// The registration the cloud answers with: the connector's id, its authentication key and its API key.
    /// The local API key is kept only as a hash (see <see cref="ProxyApiKey"/>).
    /// </summary>
    public class CloudProxyConfiguration
    {
        public string CloudProxyID { get; set; }
        public byte[] AuthenticationKey { get; set; }
        public string ProxyApiKey { get; set; }
    }
}
