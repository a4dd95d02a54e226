using System.Net;
using System.Net.NetworkInformation;
using System.Net.Sockets;

namespace Core
{
    public class IPV6AddressResolver
    {
        /// <summary>
        /// Get local IPv6 address
        /// </summary>
        /// <returns>Return first non-loopback, non-random local IPv6 address, or null if none is found</returns>
        public static IPAddress GetLocalIPv6Address()
        {
            // Every adapter is scanned in the order the platform reports them, so which address
            // wins depends on that order, not on scope or preference.
            NetworkInterface[] networkInterfaces = NetworkInterface.GetAllNetworkInterfaces();

            // sanity check
            if (networkInterfaces == null || networkInterfaces.Length == 0)
            {
                return null;
            }

            //find IPv6 interface and all its address, include Link-Local
            foreach (NetworkInterface adapter in networkInterfaces)
            {
                // Down adapters and ones without IPv6 are skipped; link-local addresses are not
                // filtered, so one can be returned.
                if (adapter.OperationalStatus == OperationalStatus.Up && adapter.Supports(NetworkInterfaceComponent.IPv6))
                {
                    IPInterfaceProperties properties = adapter.GetIPProperties();
                    if (properties.UnicastAddresses != null)
                    {
                        foreach (UnicastIPAddressInformation ipinfo in properties.UnicastAddresses)
                        {
                            // IPv6
                            // filter out: random (temporary) suffix and loopback addresses
                            // point test: EAPO-2294
                            if (ipinfo.Address.AddressFamily == AddressFamily.InterNetworkV6 &&
                                ipinfo.SuffixOrigin != SuffixOrigin.Random && !IPAddress.IsLoopback(ipinfo.Address))
                            {
                                // The first qualifying address is returned at once, so later
                                // adapters are never examined.
                                return ipinfo.Address;
                            }
                        }
                    }
                }
            }

            return null;
        }
    }
}
