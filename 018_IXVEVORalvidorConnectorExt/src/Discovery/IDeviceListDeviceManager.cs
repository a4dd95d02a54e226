/*
 * Tracks which listed devices were found and which are missing: a discovery request resets that
 * state, and each discovery response updates it.
 */
using IXVEVO.Ralvidor.Common.Api.Proxy;
using System.Collections.Generic;

namespace IXVEVO.Ralvidor.Connector.Ext.Discovery
{
    public interface IDeviceListDeviceManager
    {
        IReadOnlyCollection<string> GetMissing { get; }

        IReadOnlyCollection<string> GetFound { get; }

        void ResetFromDiscoveryRequest(DiscoveryRequest request);

        void UpdateFromDiscoveryResponse(DiscoveryResponse response);
    }
}
