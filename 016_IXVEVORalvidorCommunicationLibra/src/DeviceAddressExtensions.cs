using System.Net;
using System.Net.Sockets;
using IXVEVO.Ralvidor.CommunicationLibrary.Utility;

namespace IXVEVO.Ralvidor.CommunicationLibrary
{
    /// <summary>
    /// Defines extension methods for the DeviceAddress object.
    /// </summary>
    public static class DeviceAddressExtensions
    {
        /// <summary>
        /// Gets a local endpoint for the device.
        /// </summary>
        /// <param name="device">The device to get the local endpoint for.</param>
        /// <returns>The IPEndpoint to use for this device's UdpClient.</returns>
        public static IPEndPoint GetLocalEndpoint(this DeviceAddress device)
        {
            // make sure the value isn't null before trying to use the AddressFamily property 
            Guard.ArgumentNotNull(device, "device");

            // see what type of address to use
            if (device.AddressFamily == AddressFamily.InterNetworkV6)
            {
                // 0 lets the OS choose a port
                return new IPEndPoint(IPAddress.IPv6Any, 0);
            }

            // 0 lets the OS choose a port
            return new IPEndPoint(IPAddress.Any, 0);
        }
    }
}
