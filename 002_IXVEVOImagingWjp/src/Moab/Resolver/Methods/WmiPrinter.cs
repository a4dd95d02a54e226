/*
 * Wraps one Win32_Printer WMI object, keeping its name, its driver name and its port name cut at
 * the first colon, for matching against PnP devices in Computer.DiscoverPorts.
 */
using System;
using System.Management;

using IXVEVO.Imaging.Wjp.Discovery.Client;

namespace IXVEVO.Imaging.Wjp.Moab.Resolver.Methods
{
	public class WmiPrinter
	{
		private String name;
		private String driverName;
		private String portName;

		public WmiPrinter(ManagementBaseObject o)
		{
			if ( o == null )
			{
				throw new DiscoveryException ( "ManagementBaseObject cannot be NULL" );
			}

			// Objects of other classes raise Win32PrinterException, which DiscoverPorts catches to
			// skip them; a null object raises the base DiscoveryException instead.
			if ( (string)o["CreationClassName"] != "Win32_Printer" )
			{
				throw new Win32PrinterException( "Not a Win32_Printer Object");
			}
			name = (string)o["Name"];
			driverName = (string)o["DriverName"];
			// Keeps the text before the first colon, so "LPT1:" becomes "LPT1" and "USB001" stays
			// as is.
			String[] parts = ((string)o["PortName"]).Split(new Char[] { ':' } );
			if ( ( parts != null ) && ( parts.Length > 0 ) )
			{
				portName = parts[0];
			}
		}

		public String Name
		{
			get
			{
				return name;
			}
		}

		public String DriverName
		{
			get
			{
				return driverName;
			}
		}

		public String PortName
		{
			get
			{
				return portName;
			}
		}
	}
}
