using System;

using System.Net;
namespace IXVEVO.Ralvidor.Connector.Ext.Diagnostics.Dns
{
    /// <summary>
    /// Thin wrapper over System.Net.Dns so that the lookups can be replaced in tests.
    /// </summary>
    public class DnsResolver : IDnsResolver
    {
        public async System.Threading.Tasks.Task<IPAddress[]> GetHostAddressesAsync(string hostNameOrAddress)
        {
            IPAddress[] ipList = await System.Net.Dns.GetHostAddressesAsync(hostNameOrAddress);
            return ipList;
        }

        public async System.Threading.Tasks.Task<IPHostEntry> GetHostEntryAsync(System.Net.IPAddress address)
        {
            IPHostEntry hostEntry = await System.Net.Dns.GetHostEntryAsync(address);
            return hostEntry;
        }
    }
}
