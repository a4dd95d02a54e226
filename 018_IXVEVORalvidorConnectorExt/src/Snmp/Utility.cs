using System;
using System.Globalization;

using IXVEVO.Ralvidor.Common.Diagnostic;
using IXVEVO.Ralvidor.Common.Api.Proxy;
using IXVEVO.Ralvidor.Connector.Base;

using Addressing = IXVEVO.Ralvidor.Common.Api.Proxy.Addressing;

namespace IXVEVO.Ralvidor.Connector.Ext.Snmp
{
	/// <summary>
	/// A set of helper methods for SNMP.
	/// </summary>
	internal static class Utility
	{
		#region PRIVATE DATA MEMBERS
		private static readonly ITracer Tracer = InstrumentationFactory.CreateTracer(typeof(Utility));
		#endregion // PRIVATE DATA MEMBERS

		#region INTERNAL METHODS

		/// <summary>
		/// Get the configured default community name.
		/// </summary>
		public const string DefaultCommunityName = "public";

		/// <summary>
		/// Gets the default timeout value in milliseconds
		/// </summary>
		private const int DefaultTimeout = 2000;
		/// <summary>
		/// Gets the default number of retries
		/// </summary>
		private const int DefaultRetries = 2;

		/// <summary>
		/// Gets the default use ping value
		/// </summary>

		private const string DefaultUsePing = "true";

		/// <summary>
		/// Gets the number of retries to be made for snmp in fsdpWeb.ini file. If the ini file is not found, the default value is returned.
		/// </summary>
		/// <returns>Number of retries specified in the ini file.</returns>
		public static int GetNumberOfRetries()
		{
			// Starts at the default of 2, which is kept unless the config holds a positive
			// integer.
			int retries = DefaultRetries;
			string val = ConfigFile.Instance.GetConfigItem("SnmpRetries", null, false);
			if (string.IsNullOrEmpty(val))
			{
				// A missing or empty setting is written back with the default, so the config file
				// afterwards shows the value in use.
				Tracer.VerboseMsg("GetNumberOfRetries, calling SetConfigItem SnmpRetries={0}", null, retries.ToString(CultureInfo.InvariantCulture));
				ConfigFile.Instance.SetConfigItem("SnmpRetries", retries.ToString(CultureInfo.InvariantCulture));
			}
			else
			{
				int tmp;
				// Zero, negative or unparseable values are ignored and the default is kept, but
				// they are not overwritten in the config.
				if (int.TryParse(val, out tmp) && tmp > 0)
				{
					retries = tmp;
				}
			}
			Tracer.DebugMsg("GetNumberOfRetries value={0}", null, retries);
			return retries;
		}

		/// <summary>
		/// Gets the number of Timeout to be made for SNMP from fsdpWeb.ini, If the ini file is not found, the default value is returned.
		/// </summary>
		/// <returns>time to end in milliseconds</returns>
		public static int GetNumberOfTimeout()
		{
			// Milliseconds; starts at 2000 and is kept unless the config holds a positive integer.
			int timeout = DefaultTimeout;
			string val = ConfigFile.Instance.GetConfigItem("SnmpTimeout", null, false);
			if (string.IsNullOrEmpty(val))
			{
				// A missing or empty setting is written back with the default value.
				ConfigFile.Instance.SetConfigItem("SnmpTimeout", timeout.ToString(CultureInfo.InvariantCulture));
			}
			else
			{
				int tmp;
				// Zero, negative or unparseable values fall back to 2000 ms without being
				// rewritten.
				if (int.TryParse(val, out tmp) && tmp > 0)
				{
					timeout = tmp;
				}
			}
			Tracer.DebugMsg(String.Format("GetNumberOfTimeout: timeout={0}", timeout));
			return timeout;
		}

		/// <summary>
		/// Gets flag whether to perform route check to device using ping.  
		/// </summary>
		/// <param name="hostname">Hostname passed in to peform route test on.  If null or empty the configured value is returned</param>
		/// <returns>If true, perform route check</returns>
		public static bool GetUsePingToCheckRouteToDevice(string hostname = null)
		{
			string val = ConfigFile.Instance.GetConfigItem("UsePingToCheckRouteToDevice", DefaultUsePing, true);
			bool result;
			if (!bool.TryParse(val, out result))
			{
				// An unparseable setting means ping is used.
				result = true;
			}

			// The hostname kind overrides the configured value: USB-connected devices never ping,
			// WPP-connected devices always do.
			if (!string.IsNullOrEmpty(hostname))
			{
				//If the hostname is FMSDP001122 or FMSSP001122, disable ping
				if (Addressing.IsUsbConnectedDevice(hostname))
				{
					result = false;
				}
				//If the hostname is FMWPP001122 or FMWSP001122, use ping
				else if (Addressing.IsWppConnectedDevice(hostname))
				{
					result = true;
				}
			}

			// Logs the raw configured value, which can differ from the returned result after a
			// hostname override.
			Tracer.InfoMsg("GetUsePing: usePing=" + val);
			return result;
		}

		/// <summary>
		/// Get the optimal number of retries and timeout for snmp request
		/// </summary>
		/// <param name="retries">Output number of retries</param>
		/// <param name="timeout">Output timeout</param>
		public static void GetTimeoutAndRetries(out int retries, out int timeout)
		{
			retries = GetNumberOfRetries();
			timeout = GetNumberOfTimeout();
		}
		#endregion // INTERNAL METHODS
	}
}
