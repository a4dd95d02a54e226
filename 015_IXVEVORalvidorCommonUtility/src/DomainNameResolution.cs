namespace IXVEVO.Ralvidor.Common.Utility {
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Net;
    using System.Net.Sockets;
    using System.Threading.Tasks;

    /// <summary>
    /// A wrapper class to handle Domain name resolution
    /// </summary>
    public class DomainNameResolution : IDomainNameResolution {

        /// <summary>
        /// Get Host Name.
        /// </summary>
        /// <returns>Host name of the machine</returns>
        public String RetrieveHostName() {
            // Returns the local machine's name as the OS reports it, with no DNS lookup.
            return Dns.GetHostName();
        }

        /// <summary>
        /// Resolve the host name for a host name or an IP address.
        /// </summary>
        /// <param name="address">Host address or an IP address</param>
        /// <returns>The resolved host name, or null if it cannot be resolved.</returns>
        public async Task<String> RetrieveHostNameAsync(String address) {
            // A name that cannot be resolved gives null instead of throwing; other exceptions,
            // such as one for a null address, still reach the caller.
            try {
                return (await Dns.GetHostEntryAsync(address)).HostName;
            } catch(SocketException) { return null; }
        }

        /// <summary>
        /// Returns only the first IP address in the list of addresses
        /// </summary>
        /// <param name="hostName">the name of the host you want to determine an IP address for</param>
        /// <returns>the first IP address in the list of addresses associated with the host</returns>
        public async Task<String> RetrieveIPAddressAsync(String hostName) {
            try {
                IPAddress[] addresses = await Dns.GetHostAddressesAsync(hostName);
                // Only IPv4 and IPv6 entries count, in resolver order, so an IPv6 address can come
                // back before an IPv4 one. Null when neither family is present.
                return addresses.FirstOrDefault(a => a.AddressFamily == AddressFamily.InterNetwork ||
                                                     a.AddressFamily == AddressFamily.InterNetworkV6)?.ToString();
            } catch (SocketException) { return null; }
        }

        /// <summary>
        /// Returns the list of IP addresses for that host name
        /// </summary>
        /// <param name="hostName">Value of the machine's hostname for which we want to find the associated IP addresses</param>
        /// <returns>List of IP addresses associated with a host</returns>
        public async Task<IPAddress[]> RetrieveIPAddressesAsync(String hostName) {
            List<IPAddress> retval = new List<IPAddress>();
            // Unlike the single-address lookup, a SocketException here is not caught and reaches
            // the caller.
            IPAddress[] addresses = await Dns.GetHostAddressesAsync(hostName);
            foreach (IPAddress ipAddress in addresses) {
                if (ipAddress.AddressFamily == AddressFamily.InterNetwork || ipAddress.AddressFamily == AddressFamily.InterNetworkV6 ) {
                    retval.Add(ipAddress);
                }
            }

            // Keeps resolver order; empty array when no IPv4 or IPv6 address exists.
            return retval.ToArray();
        }
    }
}
