namespace IXVEVO.Ralvidor.Connector.Base
{
    using Common.Api.Proxy;

    /// <summary>
    /// ConnectorHost provides a way for the ConnectorWebApi to get at the Connector and all its
    /// dependencies e.g the Connector might have a Cloud Proxy in it. etc.
    /// </summary>
    public interface IConnectorHost
    {
        /// <summary>
        /// Gets an Intrinsic Connector ID based on the type of Connector and the
        /// Connector owned by this Connector Host.
        /// </summary>
        /// <param name="connectorType">The type of the connector</param>
        /// <returns>A string value describing the intrinisc id</returns>
        string GetIntrinsicId(CloudProxyInformationCloudProxyType connectorType);
    }
}
