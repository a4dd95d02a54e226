namespace IXVEVO.Ralvidor.Connector.Base
{
    using IXVEVO.Ralvidor.Common.Api.Proxy;

    /// <summary>
    /// Defines the Cloud Proxy Interface.
    /// </summary>
    public interface ICloudConnector
    {
        /// <summary>
        /// Gets ConnectorStatus - In order for proxy status to work all child modules must use this setter
        /// </summary>
        ConnectorStatus ConnectorStatus { get; }

        /// <summary>
        /// Gets The Proxy Configuration
        /// </summary>
        CloudProxyIdentification Configuration { get; }

        /// <summary>
        /// Gets or sets The Proxy WebProxy Information
        /// </summary>
        WebProxyInformation WebProxyInformation { get; set; }
    }
}
