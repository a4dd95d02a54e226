/*
 * Finds a local IPv4 address by walking network interfaces in the order the system reports them,
 * returning the first InterNetwork unicast address on the first interface that is up and supports
 * IPv4, or null when none qualifies.
 */
using System.Net.Sockets;
using System.Net;
using System.Net.NetworkInformation;

namespace IXVEVO.Imaging.Wjp.Core.Framework
{
    /// <summary>
    /// create a utility to do the address resolution
    /// </summary>
    public class IPV4AddressResolver
    {
        public static IPAddress GetLocalIPv4Address()
        {
            NetworkInterface[] nis = NetworkInterface.GetAllNetworkInterfaces();
            if (nis == null || nis.Length == 0) 
            {
                return null;
            }
            
            foreach (NetworkInterface ni in nis)
            {
                // No interface kind is excluded here, so which address wins depends only on that
                // ordering.
                if (ni.OperationalStatus == OperationalStatus.Up && ni.Supports(NetworkInterfaceComponent.IPv4))
                {
                    IPInterfaceProperties ipProps = ni.GetIPProperties();
                    if (ipProps.UnicastAddresses != null)
                    {
                        foreach (UnicastIPAddressInformation ipInfo in ipProps.UnicastAddresses)
                        {
                            if (ipInfo.Address.AddressFamily == AddressFamily.InterNetwork)
                            {
                                return ipInfo.Address;
                            }
                        }
                    }
                }
            }

            return null;
        }
    }
}
