using System;
using System.Net.Sockets;
using IXVEVO.Ralvidor.CommunicationLibrary.Utility;

namespace IXVEVO.Ralvidor.CommunicationLibrary
{
    /// <summary>
    /// Defines the device address object.
    /// </summary>
    public class DeviceAddress
    {
        /// <summary>
        /// Gets or sets the host address.
        /// </summary>
        public string HostAddress { get; set; }

        /// <summary>
        /// Gets the address family.
        /// </summary>
        public AddressFamily AddressFamily
        {
            get
            {
                // see if a IP4 or IP6 address
                AddressFamily family = AddressFamily.Unknown;
                // CheckHostName returns Dns or Unknown for host names, so a name that still needs
                // resolving reports Unknown here, not an IP family.
                UriHostNameType type = System.Uri.CheckHostName(HostAddress);
                if (type == UriHostNameType.IPv4)
                {
                    family = AddressFamily.InterNetwork;
                }
                else if (type == UriHostNameType.IPv6)
                {
                    family = AddressFamily.InterNetworkV6;
                }

                // Null or empty HostAddress also ends up as Unknown.
                return family;
            }
        }
    }
}
