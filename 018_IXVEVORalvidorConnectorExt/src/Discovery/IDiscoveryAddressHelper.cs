/*
 * Resolves a host name to the IP strings to use for discovery.
 */
using System.Collections.Generic;
using System.Threading.Tasks;

namespace IXVEVO.Ralvidor.Connector.Ext.Discovery
{
    public interface IDiscoveryAddressHelper
    {
        Task<List<string>> GetIPsForHostNameDiscoveryAsync(string hostName);
    }
}
