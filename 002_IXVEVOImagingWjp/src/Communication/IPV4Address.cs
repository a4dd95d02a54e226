/*
 * Represents an IPv4 address with an optional JetDirectPort value. Every constructor funnels into
 * the last one, which rejects any address that is not of the InterNetwork family.
 */
using System;
using System.Net;
using System.Net.Sockets;

namespace IXVEVO.Imaging.Wjp.Communication
{
    public class IPV4Address : AbstractIPAddress
    {
        /// <summary>
        /// IPAddress.Parse throws FormatException on text that is not an address.
        /// </summary>
        public IPV4Address(string address)
            : this(IPAddress.Parse(address), JetDirectPort.NO_PORT)
        {
        }

        public IPV4Address(IPAddress address)
            : this(address, JetDirectPort.NO_PORT)
        {
        }

        public IPV4Address(string address, JetDirectPort jetDirectPort)
            : this(IPAddress.Parse(address), jetDirectPort)
        {
        }

        public IPV4Address(string address, int jetDirectPortNumber)
            : this(IPAddress.Parse(address), (JetDirectPort)Enum.ToObject(typeof(JetDirectPort), jetDirectPortNumber))
        {
        }

        public IPV4Address(IPAddress ipAddress, JetDirectPort jetDirectPort)
            : base(ipAddress, jetDirectPort)
        {
            // The check runs after the base constructor has stored the values. For example, "::1"
            // parses, but it is an IPv6 address and is rejected here.
            if (ipAddress.AddressFamily != AddressFamily.InterNetwork)
                throw new FormatException("Not a valid IPv4 Address");
        }
    }
}
