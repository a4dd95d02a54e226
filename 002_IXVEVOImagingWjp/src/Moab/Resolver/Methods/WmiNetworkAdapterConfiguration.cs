/*
 * Reads the first IP address and the MAC address from one Win32_NetworkAdapterConfiguration WMI
 * object for Computer.DiscoverPorts.
 */
using System;
using System.Management;
using IXVEVO.Imaging.Wjp.Discovery.Client;

namespace IXVEVO.Imaging.Wjp.Moab.Resolver.Methods
{
	public class WmiNetworkAdapterConfiguration
	{
		private String ipAddress;
		private String macAddress;

		public WmiNetworkAdapterConfiguration(ManagementBaseObject o)
		{
			if ( o == null )
			{
				throw new DiscoveryException("ManagementBaseObject cannot be NULL");
			}

			// IPAddress is a string array and only its first entry is kept; an adapter with none
			// leaves IpAddress null, just as a missing MACAddress leaves MacAddress null.
			String[] ipAddressList = (String[])o["IPAddress"];
			if ( ( ipAddressList != null ) && ( ipAddressList.Length > 0 ) )
			{
				ipAddress = ipAddressList[0];
			}
			macAddress = (String)o["MACAddress"];
		}

		public String IpAddress
		{
			get
			{
				return ipAddress;
			}
		}

		public String MacAddress
		{
			get
			{
				return macAddress;
			}
		}
	}
}
