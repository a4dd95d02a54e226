/*
 * Collects, over WMI, the printer ports of one Windows computer and the print queues attached to
 * them. DiscoverPorts connects through Connect and reads the first IP and MAC address reported by
 * the network adapters. It then builds a PnPCollection of parallel, USB and DOT4 devices, matches
 * each Win32_Printer to one of those devices by port name, and records it through SetPort.
 * portList, keyed by port name, is the state every reader shares: the indexer, the enumerator and
 * the PrinterCount, PrintQueues and Ports properties all walk it. It keeps growing across calls
 * until PurgeData replaces it.
 */
using System;
using System.Collections;
using System.Management;
using System.Net;

using IXVEVO.Imaging.Wjp.Communication.Protocol.Dns;
using IXVEVO.Imaging.Wjp.Discovery.Client;
using IXVEVO.Imaging.Wjp.Sdk.Core.Framework;

using IXVEVO.Imaging.Wjp.Moabdevice.Client.Pcconnect;

namespace IXVEVO.Imaging.Wjp.Moab.Resolver.Methods
{
	[Serializable]
	public class Computer : IEnumerable
	{
		private ITracer tracer = InstrumentationFactory.CreateTracer("WmiResolver");
		private String domainName;
		private String computerName;
		private String ipAddress;
		private String macAddress;
		/// <summary>
		/// Maps port name to Port; SetPort adds entries to it and PurgeData swaps it for an empty
		/// table.
		/// </summary>
		private Hashtable portList = new Hashtable();
		/// <summary>
		/// This default only holds until the constructor passes the caller's value through the
		/// clamping Retries setter.
		/// </summary>
		private Int32 retries = 3;
		private IDns iDns;
		private String username;
		private String password;

		public Computer(String domainName, String computerName, String username, String password, Int32 retries, IDns iDns)
		{
			// Both names are cut to their first dot-separated label, so "pc01.lab" becomes "pc01";
			// Connect compares against and builds the WMI path from these short forms.
			this.domainName = GetUnqualifiedName(domainName);
			this.computerName = GetUnqualifiedName(computerName);
			this.username = username;
			this.password = password;
			// Assigned through the property, not the field, so out-of-range values are clamped.
			this.Retries = retries;
			this.iDns = iDns;
		}

		public String DomainName
		{
			get
			{
				return domainName;
			}
		}

		public String Name
		{
			get
			{
				return computerName;
			}
		}

		public Port this[String name]
		{
			get
			{
				// Hashtable returns null for an unknown key, so an unknown port name yields null
				// rather than throwing.
				return (Port) portList[name];
			}
		}

		public Int32 PortCount
		{
			get
			{
				return portList.Count;
			}
		}

		public IEnumerator GetEnumerator()
		{
			// The enumerator yields Port objects, not keys, which is why the loops below cast each
			// item to Port.
			return new ComputerEnumerator(this);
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

		public Int32 PrinterCount
		{
			get
			{
				Int32 count = 0;
				Port port;
				// Sums the per-port counts; a computer with no ports gives 0.
				foreach ( Object key in this )
				{
					port = (Port)key;
					count += port.PrinterCount;
				}
				return count;
			}
		}

		public PrintQueueCollection PrintQueues
		{
			get
			{
				// A new collection is built on each read, holding the same PrintQueue objects that
				// the ports hold.
				PrintQueueCollection pqList = new PrintQueueCollection();
				Port port;
				PrintQueue pq;
				foreach ( Object key in this )
				{
					port = (Port) key;
					foreach ( Object pqKey in port )
					{
						pq = (PrintQueue) pqKey;
						pqList.Add(pq);
					}
				}
				return pqList;
			}
		}

		public PortCollection Ports
		{
			get
			{
				// A new collection is built on each read; DiscoverPorts returns this, so its
				// result also includes ports found by earlier calls.
				PortCollection ports = new PortCollection();
				Port port;
				foreach ( Object key in this )
				{
					port = (Port) key;
					ports.Add(port);
				}
				return ports;
			}
		}

		public String Username
		{
			get
			{
				return username;
			}
			set
			{
				username = value;
			}
		}

		public String Password
		{
			get
			{
				return password;
			}
			set
			{
				password = value;
			}
		}

		public Int32 Retries
		{
			get
			{
				return retries;
			}
			// Clamps to the range 1 to 20 and traces an error whenever it clamps: 0 becomes 1, 25
			// becomes 20, and 7 stays 7.
			set
			{
				// Do some validation here
				if ( value < 1 )
				{
					tracer.Error("Attempt to set Retries less than 1: " + value + ".  Retries set to 1.");
					retries = 1;
				}
				else if ( value > 20 )
				{
					tracer.Error("Attempt to set Retries greater than 20: " + value + ".  Retries set to 20.");
					retries = 20;
				}
				else
				{
					retries = value;
				}
			}
		}

		/// <summary>
		/// Makes at most Retries attempts. Only COMException is retried, after a 2-second pause.
		/// ManagementException and UnauthorizedAccessException end the loop at once as
		/// DiscoveryException. With Retries 3 and three COM failures, attemptsRemaining goes 3, 2,
		/// 1, and the third failure throws.
		/// </summary>
		public PortCollection DiscoverPorts()
		{
			Int32 attemptsRemaining = Retries;
			bool success = false;

			bool continueTries = true;

			do
			{
				try
				{
					// Connect returns a connected scope or throws, so connection errors land in
					// the catch blocks below.
					ManagementScope scope = Connect();
					if ( scope != null )
					{
						String query = "SELECT IPAddress, MACAddress FROM Win32_NetworkAdapterConfiguration";
						using ( ManagementObjectCollection wmiNisList = GetWmiQuery(scope, query) )
						{
							foreach ( ManagementBaseObject wmiNis in wmiNisList )
							{
								WmiNetworkAdapterConfiguration wmiNic = new WmiNetworkAdapterConfiguration(wmiNis);
								// Only the first adapter that reports each value is kept, and both
								// fields keep their values on later calls because nothing resets
								// them.
								if ( wmiNic.IpAddress != null && ipAddress == null )
								{
									ipAddress = wmiNic.IpAddress;
								}
								if ( wmiNic.MacAddress != null && macAddress == null )
								{
									macAddress = wmiNic.MacAddress;
								}
							}
						}

						query = "SELECT CreationClassName, Name, DeviceID FROM Win32_PnPEntity";
						using ( ManagementObjectSearcher pnpSearcher = new ManagementObjectSearcher(scope, new SelectQuery(query)) )
						{
							PnPCollection pnpPortList = new PnPCollection(this, pnpSearcher);
							// Printers are read only when at least one parsed PnP device exists;
							// otherwise no port is recorded, but the attempt still counts as a
							// success.
							if ( pnpPortList.Count > 0 )
							{
								query = "SELECT CreationClassName, Name, DriverName, PortName FROM Win32_Printer";
								using ( ManagementObjectCollection printerList = GetWmiQuery(scope, query) )
								{
									foreach ( ManagementBaseObject printerBase in printerList )
									{
										WmiPrinter printer = null;
										try
										{
											printer = new WmiPrinter(printerBase);
										}
										catch ( Win32PrinterException )	//ignore printers not local to this computer (in this domain)
										{
											// A Win32PrinterException means the object is not a
											// Win32_Printer, so that printer is skipped.
											continue;
										}
										try
										{
											// GetPnPEntity throws EntityNotFound when no device
											// uses this port, and SetPort throws on a null port
											// name; both are DiscoveryException, so such a printer
											// is skipped silently.
											WmiPnpEntity pnpEntity = pnpPortList.GetPnPEntity(printer.PortName);
											Port port = SetPort(pnpEntity.PortName, pnpEntity.PortType, pnpEntity.DeviceId, pnpEntity.DeviceName);
											port.SetPrintQueue(printer.Name, printer.DriverName);
										}
										catch ( DiscoveryException )
										{
										}
									}
								}
							}
						}

						// Reached only when the whole attempt ran without an exception, which ends
						// the loop.
						success = true;
					}
				}
				catch ( System.Runtime.InteropServices.COMException e )
				{
					continueTries = false;

					String errorType = "";
					// Maps three known HRESULTs to labels, used only in the trace message.
					switch( e.ErrorCode )
					{
						case unchecked((int)0x800706BA):
							errorType = "RPC Unavailable";
							break;
						case unchecked((int)0x8007051F):
							errorType = "No logon servers available";
							break;
						case unchecked((int)0x80040154):
							errorType = "Class not registered";
							break;
						default:
							errorType = "Unknown";
							break;
					}
					tracer.Info ( "DiscoverPorts() - could not connect to {0}, error code: {1} ({2})", computerName, e.ErrorCode.ToString(), errorType, e );

					// On the last allowed attempt the failure is reported to the caller.
					if ( attemptsRemaining <= 1 )
					{
						throw new DiscoveryException("DiscoverPorts() - discoverRetries is zero", e);
					}
					try
					{
						// Every retry waits 2 seconds, so Retries 20 can add up to 38 seconds of
						// sleep on top of the connection attempts.
						System.Threading.Thread.Sleep(2000);
					}
					catch
					{
					}
				}
				catch (ManagementException me)
				{
					continueTries = false;
					throw new DiscoveryException("DiscoverPorts() - ManagementException caught", me);
				}
				catch (UnauthorizedAccessException auth)
				{
					continueTries = false;
					throw new DiscoveryException("DiscoverPorts() - UnauthorizedAccessException caught", auth);
				}
				// Each failed attempt counts down; the last one throws in the COM handler above.
				attemptsRemaining--;
				// Stops the loop once the attempt count is used up.
				if ( attemptsRemaining == 0 )
				{
					success = true;
				}
			} while ( success == false );
			return Ports;
		}

		public void PurgeData()
		{
			// Drops all ports; the IP and MAC address stay as they were.
			portList = new Hashtable();
		}

		/// <summary>
		/// Creates the Port the first time a name is seen and otherwise updates its device and type
		/// in place, so two printers on the same port share one Port and both queues end up on it.
		/// </summary>
		private Port SetPort(String portName, PortType portType, String deviceId, String deviceName)
		{
			if ( portName == null )
			{
				throw new DiscoveryException("SetPort() - PortName cannot be null");
			}
			Port port = (Port) portList[portName];
			if ( port == null )
			{
				port = new Port(portName, portType, deviceId, deviceName);
				portList[portName] = port;
			}
			else
			{
				port.SetDevice(deviceId, deviceName);
				port.PortType = portType;
			}
			return port;
		}

		private ManagementObjectCollection GetWmiQuery(ManagementScope scope, String query)
		{
			ManagementObjectCollection moList = null;
			using ( ManagementObjectSearcher moSearcher = new ManagementObjectSearcher(scope, new SelectQuery(query)) )
			{
				// The returned collection outlives the disposed searcher; callers dispose of it
				// with using.
				moList = moSearcher.Get();
			}
			return moList;
		}

		public ManagementScope Connect()
		{
			ConnectionOptions opts = new ConnectionOptions();
			// If computerName is this computer then use the current user context
			String localName = iDns.GetHostName();
			if ( !GetUnqualifiedName(localName).Equals(computerName, StringComparison.OrdinalIgnoreCase) )
			{
				if ( String.IsNullOrEmpty(domainName) )
				{
					opts.Username = computerName + @"\" + username;
				}
				else
				{
					opts.Username = domainName + @"\" + username;
				}
				opts.Password = password;
			}
			// Sets impersonation, packet privacy and a 5-second timeout on the connection options.
			opts.Impersonation = ImpersonationLevel.Impersonate;
			opts.Authentication = AuthenticationLevel.PacketPrivacy;
			opts.Timeout = TimeSpan.FromSeconds(5);
			// try short timeout
			ManagementScope scope = new ManagementScope(@"\\" + computerName + @"\root\cimv2", opts);
			scope.Connect();
			return scope;
		}

		// Return the name without its domain part (IP addresses are returned unchanged)
		private String GetUnqualifiedName(String name)
		{
			if ( name == null )
			{
				return name;
			}
			IPAddress addr;
			if ( IPAddress.TryParse(name, out addr) )
			{
				return name;
			}
			// Keeps the text before the first dot; a name with no dot is returned whole.
			String[] parts = name.Split(new char[] { '.' });
			return parts[0];
		}

		/// <summary>
		/// Copies the keys on Reset and looks each value up in portList on every Current, so the
		/// order follows Hashtable key order, not insertion order.
		/// </summary>
		private class ComputerEnumerator : IEnumerator
		{
			readonly Computer c;
			int index;
			ArrayList keys;

			public ComputerEnumerator(Computer c)
			{
				this.c = c;
				Reset();
			}

			public bool MoveNext()
			{
				// The index starts at -1, so the first MoveNext moves to index 0; an empty table
				// gives false at once.
				return ( ++index < keys.Count );
			}

			public void Reset()
			{
				index = -1;
				keys = new ArrayList(c.portList.Keys);
			}

			public Object Current
			{
				get
				{
					return c.portList[keys[index]];
				}
			}
		}
	}
}
