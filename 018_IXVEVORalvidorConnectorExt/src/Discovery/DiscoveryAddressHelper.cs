using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Threading.Tasks;
using IXVEVO.Ralvidor.Common.Diagnostic;

namespace IXVEVO.Ralvidor.Connector.Ext.Discovery
{
    /// <summary>
    /// Resolves a host name through DNS to its IPv4 and IPv6 addresses. A name that does not
    /// resolve gives an empty list, which the callers report as a failed resolution.
    /// </summary>
    public class DiscoveryAddressHelper : IDiscoveryAddressHelper
    {
        private static readonly ITracer tracer = InstrumentationFactory.CreateTracer(typeof(DiscoveryAddressHelper));

        public async Task<List<string>> GetIPsForHostNameDiscoveryAsync(string hostName)
        {
            try
            {
                var addresses = await Dns.GetHostAddressesAsync(hostName).ConfigureAwait(false);
                return addresses
                    .Where(a => a.AddressFamily == AddressFamily.InterNetwork || a.AddressFamily == AddressFamily.InterNetworkV6)
                    .Select(a => a.ToString())
                    .Distinct()
                    .ToList();
            }
            catch (SocketException e)
            {
                tracer.InfoMsg("Host name {0} did not resolve: {1}", null, hostName, e.Message);
                return new List<string>();
            }
        }
    }
}
