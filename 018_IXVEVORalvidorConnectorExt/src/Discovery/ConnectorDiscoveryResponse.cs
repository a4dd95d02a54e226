using System;
using IXVEVO.Ralvidor.Common.Api.Proxy;

namespace IXVEVO.Ralvidor.Connector.Ext.Discovery
{
    /// <summary>
    ///     A discovery job the connector runs: when and how it started, and its latest response.
    /// </summary>
    public class ConnectorDiscoveryResponse
    {
        public Guid DiscoveryId { get; set; }

        public DateTime Initiated { get; set; }

        public DiscoveryType DiscoveryType { get; set; }

        public DiscoveryResponse Response { get; set; }
    }
}
