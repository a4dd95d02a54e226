/*
 * SNMP resolver for IP-connected network devices: it sends SNMPv1 requests and decides which
 * device nodes count as supported. SnmpCommandAtPort builds one request per call from the base
 * class's port, timeout and retry settings. IsMoabDevice accepts a node by its printer MIB flag,
 * device class or device type. It then requires a MAC address, building one from the IPv4 address
 * when the device is in short stack mode.
 */
using System;
using System.Collections;
using System.Collections.Specialized;
using System.Text;

using IXVEVO.Imaging.Wjp.Communication;
using IXVEVO.Imaging.Wjp.Communication.Protocol.Snmp;

using IXVEVO.Imaging.Wjp.Discovery.Client;
using IXVEVO.Imaging.Wjp.Moabdevice.Client;

using IXVEVO.Imaging.Wjp.Sdk.Core.Framework;

namespace IXVEVO.Imaging.Wjp.Moab.Resolver.Methods
{
	public class SnmpNetworkDeviceResolver : SnmpResolver
	{
		/// <summary>
		/// The settings go to SnmpResolver, whose fields snmpPort, timeout, snmpRetries and snmp
		/// are used below.
		/// </summary>
		public SnmpNetworkDeviceResolver ( int snmpTimeout, int snmpPort, int snmpRetries, ISnmp iSnmp ) : base ( snmpTimeout, snmpPort, snmpRetries, iSnmp )
		{
		}


		protected override SnmpResults SnmpCommandAtPort( AbstractIPAddress ipAddr, Credential snmpCred, int devicePort, StringCollection oids, SnmpRequestType command )
		{
			// Only SNMPv1 get credentials are handled; any other credential gives null rather than
			// an exception.
			SnmpV1GetCredential sGetCred = snmpCred as SnmpV1GetCredential;
			if ( sGetCred == null )
			{
				return null;
			}

			String targetCommunity = sGetCred.CommunityName;
			BaseSnmpArgs request = null;
			/*
			 * Don't append a -1 to the community name for normal resolution.
			 */
			if ( devicePort != -1 )
			{
				// Appends a dot and the port to the community, so community "abc" with devicePort
				// 2 becomes "abc.2".
				targetCommunity = targetCommunity + "." + devicePort.ToString();
			}

			request = new Snmpv1Args( ipAddr, this.snmpPort, command, targetCommunity );
			request.Timeout = this.timeout;
			request.Retries = this.snmpRetries;
			// Every OID goes into the same request, so they are all sent together.
			foreach ( String oidString in oids )
			{
				request.Add(oidString);
			}
			return snmp.SnmpRequest(request);
		}

		#region IS_MOAB_DEVICE

		/// <summary>
		/// Decides in three stages: the printer MIB flag, then the device class, then the device
		/// type, followed by a MAC address check that can reject the node. Any one match in the
		/// first three stages is enough, except where the device type block below overrides it.
		/// </summary>
		protected override bool IsMoabDevice(DeviceNode dNode)
		{
			bool isMoabDevice = false;

			/*********************
			 * 
			 * Snmp resolver for IP based network devices
			 * 
			 * Will resolve any printers with a stdPrinterMib, 
			 * or a supported dNode.DeviceClass or dNode.DeviceType
			 * 
			 **********************/
			// Test for printers with a standard printer MIB
			if ( ( isMoabDevice == false ) && ( dNode.StdPrinterMib == true ) )
			{
				isMoabDevice = true;
			}

			// The device class is checked only when the MIB test failed, and must equal one of
			// four printer-class strings exactly.
			if ( isMoabDevice == false && dNode.DeviceClass != null )
			{
				if ( dNode.DeviceClass == DeviceClass.PTR_CLASS_PRINTER.ToString() )
				{
					isMoabDevice = true;
				}
				else if ( dNode.DeviceClass == DeviceClass.PTR_CLASS_PLOTTER.ToString() )
				{
					isMoabDevice = true;
				}
				else if ( dNode.DeviceClass == DeviceClass.PTR_CLASS_COPIER.ToString() )
				{
					isMoabDevice = true;
				}
				else if ( dNode.DeviceClass == DeviceClass.PTR_CLASS_HP_PROJECTOR.ToString() )
				{
					isMoabDevice = true;
				}
			}
			// The device type is checked even when an earlier stage already matched, so
			// DEV_HP_PROXY forces false; e.g. StdPrinterMib true with type DEV_HP_PROXY gives
			// false.
			if ( dNode.DeviceType != null )
			{
				if ( dNode.DeviceType == DeviceType.DEV_HP_JETDIRECT.ToString() )
				{
					isMoabDevice = true;
				}
				else if ( dNode.DeviceType == DeviceType.DEV_TEK_PRINTER.ToString() )
				{
					isMoabDevice = true;
				}
				else if ( dNode.DeviceType == DeviceType.DEV_LEX_PRINTER.ToString() )
				{
					isMoabDevice = true;
				}
				else if ( dNode.DeviceType == DeviceType.DEV_IBM_PRINTER.ToString() )
				{
					isMoabDevice = true;
				}
				else if ( dNode.DeviceType == DeviceType.DEV_KYO_PRINTER.ToString() )
				{
					isMoabDevice = true;
				}
				else if ( dNode.DeviceType == DeviceType.DEV_XER_PRINTER.ToString() )
				{
					isMoabDevice = true;
				}
				else if ( dNode.DeviceType == DeviceType.DEV_CANON_PRINTER.ToString() )
				{
					isMoabDevice = true;
				}
				else if ( dNode.DeviceType == DeviceType.DEV_HP_WIRELESS_PS.ToString() )
				{
					isMoabDevice = true;
				}
				else if ( dNode.DeviceType == DeviceType.DEV_RICOH.ToString() )
				{
					isMoabDevice = true;
				}
				else if ( dNode.DeviceType == DeviceType.DEV_KONICA.ToString() )
				{
					isMoabDevice = true;
				}
				else if ( dNode.DeviceType == DeviceType.DEV_HP_SCANNER.ToString() )
				{
					isMoabDevice = true;
				}
				else if ( dNode.DeviceType == DeviceType.DEV_HP_PROXY.ToString() )
				{
					isMoabDevice = false;
				}
			}
			/*
			 * Make sure the device has a valid MAC address; if the device is in short stack mode
			 * then we create one via the CreateShortStackAddressMac method
			 */
			if ( isMoabDevice == true ) 
			{
				// An accepted node with no MAC is kept only if it is in short stack mode and a MAC
				// can be built from its IPv4 address; otherwise it is rejected.
				if ( ( dNode.AddressMac == null ) || ( dNode.AddressMac.Length == 0  ) )
				{
					if ( deviceInShortStack( dNode )==true )
					{
						CreateShortStackAddressMac(dNode);

						// Still empty here means the node had no IPv4 address.
						if ( ( dNode.AddressMac == null ) || ( dNode.AddressMac.Length == 0  ) )
						{
							isMoabDevice= false;
						}
					}
					else
					{
						isMoabDevice= false;
					}
				}
			}

			if ( isMoabDevice == false )
			{
				Tracer.Debug("IsMoabDevice() - NOT MOAB DEVICE : " + dNode.ToString());
			}

			return isMoabDevice;
		}
		#endregion


		#region Short Stack Related

		/* Determines whether the device is in short stack mode, in which it provides
		 * no MAC address. A temporary MAC is then generated from its IPv4 address.
		 */
		private bool deviceInShortStack(DeviceNode dNode)
		{
			// True only when DownloadImageState equals 1.
			return ( dNode.DownloadImageState == 1 )
				? true
				: false;
		}

		/// <summary>
		/// Builds 12 hex digits: "0000" followed by each IPv4 byte as two uppercase hex digits, so
		/// bytes 10, 1, 2, 255 give "00000A0102FF". Without an IPv4 address the MAC is left
		/// unchanged.
		/// </summary>
		private void CreateShortStackAddressMac ( DeviceNode dNode )
		{
			if ( dNode.AddressIpv4 != null )
			{
				StringBuilder sb = new StringBuilder();

				sb.Append("0000");

				Byte[] ipBytes = dNode.AddressIpv4.GetAddressBytes();
				sb.Append(ipBytes[0].ToString("X2"));
				sb.Append(ipBytes[1].ToString("X2"));
				sb.Append(ipBytes[2].ToString("X2"));
				sb.Append(ipBytes[3].ToString("X2"));

				dNode.AddressMac = sb.ToString();
			}
		}
		#endregion

	}
}
