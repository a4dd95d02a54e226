using IXVEVO.Ralvidor.Common.DependencyInjection;
using IXVEVO.Ralvidor.Common.Plugins;
using System.Collections.Generic;

namespace IXVEVO.Ralvidor.Connector.Base.Web
{
    /// <summary>
    /// Each property reads through cloudProxyData on every access, so nothing is cached here. The
    /// values follow whatever cloudProxyData holds at the time.
    /// </summary>
    public class WebAppConfig : IWebAppConfig
    {
		private readonly ICloudProxyData cloudProxyData;

        public WebAppConfig(ICloudProxyData cloudProxyData)
        {
            this.cloudProxyData = cloudProxyData;
        }

        public IContainer Container { get; set; }

		/// <summary>
		/// Web-enabled Urls for internal connector API
		/// </summary>
		public IEnumerable<string> BaseUrls => cloudProxyData.WebUIUrls;

        public string ConnectorGuid => cloudProxyData.CloudProxyConfigurationData.CloudProxyID;
 
        public string HashedApiKey => cloudProxyData.CloudProxyConfigurationData.ProxyApiKey;
    }
}
