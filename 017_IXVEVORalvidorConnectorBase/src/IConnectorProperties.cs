namespace IXVEVO.Ralvidor.Connector.Base
{
    using System;

    /// <summary>
    /// IConnectorProperties allows you to query the connector properties.
    /// </summary>
    public interface IConnectorProperties
    {
        /// <summary>
        /// Gets the ConnectorId
        /// </summary>
        Guid ConnectorId { get; }
    }
}
