/*
 * Holds the WMI plug-and-play entries that parse as printer-port devices and finds one by port
 * name. Each constructor wraps every search result in a WmiPnpEntity and silently drops any entry
 * whose constructor throws. As a result, only Win32_PnPEntity objects with an LPTENUM, USBPRINT or
 * DOT4PRT device ID remain.
 */
using System;
using System.Collections;
using System.Management;
using System.Text;
using IXVEVO.Imaging.Wjp.Discovery.Client;
using IXVEVO.Imaging.Wjp.Moabdevice.Client.Pcconnect;

namespace IXVEVO.Imaging.Wjp.Moab.Resolver.Methods
{
	public class PnPCollection
	{
		private ArrayList list = new ArrayList();

		/// <summary>
		/// Passes a null scope, so each DOT4 entity opens its own root\default connection with the
		/// computer's credentials.
		/// </summary>
		public PnPCollection(Computer computer, ManagementObjectSearcher pnpList)
		{
			foreach ( ManagementBaseObject pnpMovie in pnpList.Get() )
			{
				try
				{
					list.Add(new WmiPnpEntity(computer, pnpMovie, null));
				}
				catch ( DiscoveryException )
				{
				}
				catch ( Exception )
				{
				}
			}
		}

		/// <summary>
		/// Reuses the given scope for the DOT4 registry lookup instead of reconnecting.
		/// </summary>
		public PnPCollection(Computer computer, ManagementObjectSearcher pnpList, ManagementScope scope)
		{
			foreach ( ManagementBaseObject pnpMovie in pnpList.Get() )
			{
				try
				{
					list.Add(new WmiPnpEntity(computer, pnpMovie, scope));
				}
				catch ( DiscoveryException )
				{
				}
				catch ( Exception )
				{
				}
			}
		}

		/// <summary>
		/// Linear search using case-sensitive string equality; returns the first match and throws
		/// EntityNotFound when none matches.
		/// </summary>
		public WmiPnpEntity GetPnPEntity(String portName)
		{
			foreach ( WmiPnpEntity pnpMovie in list )
			{
				if ( pnpMovie.PortName == portName )
				{
					return pnpMovie;
				}
			}
			throw new EntityNotFound();
		}

		public Int32 Count
		{
			get
			{
				return list.Count;
			}
		}

		public override String ToString()
		{
			StringBuilder toString = new StringBuilder();
			foreach ( WmiPnpEntity eMovie in list )
			{
				// Produces entries like "Name(LPT1) - ", including the trailing separator.
				toString.Append(eMovie.DeviceName + "(" + eMovie.PortName + ") - ");
			}
			return toString.ToString();
		}
	}
}
