using System;
using System.Net;
using System.Net.Sockets;
using IXVEVO.Imaging.Wjp.Sdk.Core.Framework;

namespace IXVEVO.Imaging.Wjp.Communication.Protocol.Dns
{
	/// <summary>
	/// This component exposes some methods of System.Net Dns class as DNS protocol functions.
	/// </summary>
	public class DnsComponent : IDns
	{
		private static ITracer tracer = InstrumentationFactory.CreateTracer(typeof(DnsComponent));
		private bool enabled = true;

		/// <summary>
		/// If the setting is missing or unreadable, the default true is written back so later reads
		/// find a value; a failed write escapes the constructor as DnsException.
		/// </summary>
		public DnsComponent()
		{
			tracer.Info("DnsComponent() - Constructor");

			try
			{
				enabled = GetConfigDnsEnabled();
			}
			catch (ConfigurationException ce)
			{
				tracer.Debug("DnsComponent() - Caught EXPECTED ConfigurationException", ce);
				this.SetConfigDnsEnabled(enabled);
			}
		}

		public bool Enabled
		{
			get
			{
				// Every read reloads the setting and refreshes the cached flag that the lookup
				// methods check, so a change made directly in the configuration takes effect only
				// after Enabled is read or set.
				enabled = GetConfigDnsEnabled();
				return enabled;
			}
			set
			{
				enabled = value;
				SetConfigDnsEnabled(enabled);
			}
		}

		#region IDns Members

		/// <summary>
		/// This method returns the host name of the local machine.
		/// </summary>
		/// <returns>The host name.</returns>
		/// <exception cref="Imaging.Wjp.Communication.Protocol.Dns.DnsException">Thrown when the Dns is not enabled or if
		/// a SocketException occurred in GetHostName(). The detailed reason can be obtained from the SocketException's SocketErrorCode.
		/// </exception>
		public string GetHostName()
		{
			// A disabled component throws with DnsEnabled false; lookup failures throw with true,
			// so callers can tell the two cases apart.
			if (!enabled)
			{
				throw new DnsException(false, "GetHostName() - DNS Not Enabled");
			}

			try
			{
				return System.Net.Dns.GetHostName();
			}
			catch (SocketException se)
			{
				throw new DnsException(true, "SocketException occurred in GetHostName()," +
					"SocketErrorCode : " + se.SocketErrorCode, se);
			}
		}

		/// <summary>
		/// This method returns network host information for the Ip address.
		/// </summary>
		/// <param name="ipAddr">The Ip address of the host.</param>
		/// <returns>The host entry for the specified Ip address.</returns>
		/// <exception cref="Imaging.Wjp.Communication.Protocol.Dns.DnsException">Thrown when the Dns is not enabled or if
		/// a SocketException/ArgumentNullException/ArgumentException occurred in GetHostEntry(). The detailed reason can be obtained 
		/// from the SocketException's SocketErrorCode.</exception>
		public IPHostEntry GetHostEntry(IPAddress ipAddr)
		{
			if (!enabled)
			{
				throw new DnsException(false, "GetHostEntry() - DNS Not Enabled");
			}

			try
			{
				return System.Net.Dns.GetHostByAddress(ipAddr);
			}
			catch (SocketException se)
			{
				throw new DnsException(true, "SocketException occurred in GetHostEntry()," +
					"SocketErrorCode : " + se.SocketErrorCode, se);
			}
			catch (ArgumentNullException e)
			{
				throw new DnsException(true, "ArgumentNullException occurred in GetHostEntry()", e);
			}
			catch (ArgumentException e)
			{
				throw new DnsException(true, "ArgumentException occurred in GetHostEntry()", e);
			}
		}

		/// <summary>
		/// This method retrieves the address of the server host by name or dotted decimal IP address.
		/// </summary>
		/// <param name="hostNameOrAddress">The host name or IP address to resolve.</param>
		/// <returns>The IPHostEntry for the specified host name or Ip address.</returns>
		/// <exception cref="Imaging.Wjp.Communication.Protocol.Dns.DnsException">Thrown when the Dns is not enabled or if
		/// a SocketException/ArgumentNullException/ArgumentOutOfRangeException/ArgumentException occurred in GetHostEntry(). The 
		/// detailed reason can be obtained from the SocketException's SocketErrorCode or the Exception/URI class in the other
		/// cases.</exception>
		public IPHostEntry GetHostEntry(string hostNameOrAddress)
		{
			if (!enabled)
			{
				throw new DnsException(false, "GetHostEntry() - DNS Not Enabled");
			}

			try
			{
				IPAddress ipAddr;

				// A literal IP address goes to a reverse lookup by address; anything else is
				// resolved as a host name.
				if (IPAddress.TryParse(hostNameOrAddress, out ipAddr))
				{
					return System.Net.Dns.GetHostByAddress(ipAddr);
				}
				else
				{
					return System.Net.Dns.GetHostEntry(hostNameOrAddress);
				}
			}
			catch (SocketException se)
			{
				throw new DnsException(true, "SocketException occurred in GetHostEntry()," +
					"SocketErrorCode : " + se.SocketErrorCode, se);
			}
			catch (ArgumentNullException e)
			{
				throw new DnsException(true, "ArgumentNullException occurred in GetHostEntry()", e);
			}
			catch (ArgumentOutOfRangeException e)
			{
				throw new DnsException(true, "ArgumentOutOfRangeException occurred in GetHostEntry()", e);
			}
			catch (ArgumentException e)
			{
				throw new DnsException(true, "ArgumentException occurred in GetHostEntry()", e);
			}
		}

		/// <summary>
		/// This method returns the Internet Protocol (IP) addresses associated with a host. 
		/// </summary>
		/// <param name="hostNameOrAddress">The host name or IP address.</param>
		/// <returns>The IP addreses that is associated with a host.</returns>
		/// <exception cref="Imaging.Wjp.Communication.Protocol.Dns.DnsException">Thrown when the Dns is not enabled or if
		/// a SocketException/ArgumentNullException/ArgumentOutOfRangeException/ArgumentException occurred in GetHostAddresses(). The 
		/// detailed reason can be obtained from the SocketException's SocketErrorCode or the Exception/URI class in the other
		/// cases.</exception>
		public IPAddress[] GetHostAddresses(string hostNameOrAddress)
		{
			if (!enabled)
			{
				throw new DnsException(false, "GetHostAddresses() - DNS Not Enabled");
			}

			try
			{
				return System.Net.Dns.GetHostAddresses(hostNameOrAddress);
			}
			catch (SocketException se)
			{
				throw new DnsException(true, "SocketException occurred in GetHostAddresses()," +
					"SocketErrorCode : " + se.SocketErrorCode, se);
			}
			catch (ArgumentNullException e)
			{
				throw new DnsException(true, "ArgumentNullException occurred in GetHostAddresses()", e);
			}
			catch (ArgumentOutOfRangeException e)
			{
				throw new DnsException(true, "ArgumentOutOfRangeException occurred in GetHostAddresses()", e);
			}
			catch (ArgumentException e)
			{
				throw new DnsException(true, "ArgumentException occurred in GetHostAddresses()", e);
			}
		}

		#endregion

		/// <summary>
		/// Gets the Dns configuration information from the config file.
		/// Throws ConfigurationException when incorrect or no information is available in the file.
		/// </summary>
		/// <returns>true if Dns is enabled, false otherwise.</returns>
		private bool GetConfigDnsEnabled()
		{
			// The key must match the one written by SetConfigDnsEnabled.
			ConfigurationItemString item = (ConfigurationItemString)ConfigurationHelper.Instance.GetConfigurationItem("Dns.IDns.DnsEnabled");
			bool enabled;

			if (item != null && item.StringValue != null)
			{
				try
				{
					// Convert.ToBoolean accepts "true" or "false" in any letter case; any other
					// text becomes a ConfigurationException.
					enabled = Convert.ToBoolean(item.StringValue);
				}
				catch (Exception)
				{
					throw (new ConfigurationException("GetConfigDnsEnabled() - Dns.IDns.DnsEnabled value expected from DiscoverySettings.config.xml are either true or false"));
				}
			}
			else
			{
				throw (new ConfigurationException("GetConfigDnsEnabled() - Could not retrieve listener enabled."));
			}

			return enabled;
		}

		/// <summary>
		/// Set the DnsEnabled setting in the configuration
		/// </summary>
		/// <exception cref="Imaging.Wjp.Communication.Protocol.Dns.DnsException">Thrown when the setting could not be stored.</exception>
		private void SetConfigDnsEnabled(bool dnsEnabled)
		{
			try
			{
				ConfigurationHelper configurationHelper = ConfigurationHelper.Instance;

				ConfigurationItemString item = new ConfigurationItemString("Dns.IDns.DnsEnabled", (string)null);
				// bool.ToString writes "True" or "False", which GetConfigDnsEnabled reads back.
				item.StringValue = dnsEnabled.ToString();
				configurationHelper.SetConfigurationItem(item);
			}
			catch (ConfigurationException ce)
			{
				// The requested value is carried in DnsEnabled.
				throw new DnsException(dnsEnabled, "SetConfigDnsEnabled() - Unable to Set DnsEnabled.", ce);
			}

		}
	}
}
