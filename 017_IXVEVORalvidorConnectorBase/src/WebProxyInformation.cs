namespace IXVEVO.Ralvidor.Connector.Base
{
    using System.Xml.Serialization;
    using IXVEVO.Ralvidor.Common.Api.Proxy;

    /// <summary>
    /// The connector's web proxy settings. They are kept in the configuration as XML, without the
    /// user name and password, which are kept encrypted under their own keys.
    /// </summary>
    public class WebProxyInformation
    {
        public WebProxySelection WebProxySelection { get; set; }

        public string UserDefinedServer { get; set; }

        public int UserDefinedPort { get; set; }

        public string AutoConfigServer { get; set; }

        public string[] BypassList { get; set; }

        public bool UseCredentials { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether a user name or password is stored for the proxy.
        /// </summary>
        public bool IsUserStored { get; set; }

        public string UserName { get; set; }

        public string Password { get; set; }

        /// <summary>
        /// Gets the settings as the cloud receives them in the connector's network information,
        /// credentials left out.
        /// </summary>
        [XmlIgnore]
        public NetworkInformationWebProxy NetworkInformationWebProxy
        {
            get
            {
                return new NetworkInformationWebProxy
                {
                    WebProxySelection = this.WebProxySelection.ToString(),
                    UserDefinedServer = this.UserDefinedServer,
                    UserDefinedPort = this.UserDefinedPort,
                    AutoConfigServer = this.AutoConfigServer,
                    BypassList = this.BypassList,
                    UseCredentials = this.UseCredentials
                };
            }
        }
    }
}
