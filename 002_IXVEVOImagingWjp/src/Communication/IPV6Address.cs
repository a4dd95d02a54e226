/*
 * Represents an IPv6 address. Both constructors end in the second one, which throws
 * FormatException unless the address is of the InterNetworkV6 family.
 */
using System;
using System.Net;
using System.Net.Sockets;

namespace IXVEVO.Imaging.Wjp.Communication
{
	public class IPV6Address : AbstractIPAddress
	{
        public IPV6Address(string address)
            : this(IPAddress.Parse(address), JetDirectPort.NO_PORT)
        {
        }

        public IPV6Address(IPAddress ipAddress, JetDirectPort jetDirectPort)
            : base(ipAddress, jetDirectPort)
		{
            if (ipAddress.AddressFamily != AddressFamily.InterNetworkV6)
				throw new FormatException ("Not a valid IPv6 Address");
		}
	}
}
