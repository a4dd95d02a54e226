namespace IXVEVO.Ralvidor.Connector.Base.Web.External
{
    /// <summary>
    /// Settings of the external web API, read from the connector's configuration.
    /// </summary>
    public class WebApiConfig : IWebApiConfig
    {
        private readonly ICloudProxyData cloudProxyData;

        public WebApiConfig(ICloudProxyData cloudProxyData)
        {
            this.cloudProxyData = cloudProxyData;
        }

        public Common.DependencyInjection.IContainer Container { get; set; }

        public string UdpPort => this.cloudProxyData.UdpPort;

        public string WebApiPort => this.cloudProxyData.WebApiPort;
    }
}
