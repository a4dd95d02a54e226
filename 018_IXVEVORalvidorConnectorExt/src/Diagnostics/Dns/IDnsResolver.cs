using System.Net;
using System.Threading.Tasks;

namespace IXVEVO.Ralvidor.Connector.Ext.Diagnostics.Dns
{
    /// <summary>
    /// The forward lookup may return several addresses. The reverse lookup takes an IPAddress, not
    /// a string.
    /// </summary>
    public interface IDnsResolver
    {
        /// <summary>
        /// Gets the IP address(es) for a host name.
        /// </summary>
        /// <param name="hostNameOrAddress"></param>
        /// <returns></returns>
        Task<IPAddress[]> GetHostAddressesAsync(string hostNameOrAddress);

        /// <summary>
        /// Gets the DNS host entry for an IP address.
        /// </summary>
        /// <param name="address">Input IP address.</param>
        /// <returns>Task object which can be awaited.</returns>
        Task<IPHostEntry> GetHostEntryAsync(IPAddress address);
    }
}
