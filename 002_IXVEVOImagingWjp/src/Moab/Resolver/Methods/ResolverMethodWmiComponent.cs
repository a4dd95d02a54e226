/*
 * Resolves a network node into PC-connected device nodes by asking the host, over WMI, which
 * printer ports it drives. ResolveNode reads the retry count from configuration, then tries each
 * WmiCredential in turn by building a Computer and calling DiscoverPorts. For every port found it
 * creates a child node and publishes a resolved event on the event router. It stops at the first
 * credential that yields at least one port.
 */
using System;
using IXVEVO.Imaging.Wjp.Communication.Protocol.Dns;
using IXVEVO.Imaging.Wjp.Discovery.Client;
using IXVEVO.Imaging.Wjp.Moabdevice.Client;
using IXVEVO.Imaging.Wjp.Moabdevice.Client.Pcconnect;
using IXVEVO.Imaging.Wjp.Sdk.Core.Framework;

using EventDiscoveryWmiPcConnectedDeviceResolved = IXVEVO.Imaging.Wjp.Moabdevice.Client.EventDiscoveryWmiPcConnectedDeviceResolved;

namespace IXVEVO.Imaging.Wjp.Moab.Resolver.Methods
{
	public class ResolverMethodWmiComponent
	{
		private IDns iDns;
		private IEventRouter iEventRouter;
		public static string COMPONENT_NAME = "ResolverMethodWmi";
		/// <summary>
		/// Static, but each constructor reassigns it; ResolveNode traces through it, so an instance
		/// must have been constructed first.
		/// </summary>
		private static ITracer Tracer = null;

		/// <summary>
		/// Stored on each child node as its ManagedUnitType.
		/// </summary>
		private Type mut =  typeof(PCConnectedDeviceID); 

		public ResolverMethodWmiComponent( IDns iDns, IEventRouter iEventRouter)
		{
			this.iDns = iDns;
			this.iEventRouter = iEventRouter;
			Tracer = InstrumentationFactory.CreateTracer( typeof(ResolverMethodWmiComponent));
		}

		public string Protocol
		{
			get
			{
				return "WMI";
			}
		}

		public ResolverSettings DefaultSettings
		{
			get
			{
				return null;
			}
		}

		public NetworkNode ResolveNode( NetworkNode node, CredentialList credentials)
		{
			Tracer.Debug("ResolveNode() - ENTRY");

			// Each of these guards returns null without trying any credential; a node that is
			// already a PcConnectedDeviceNode is not resolved again.
			if ( credentials == null )
			{
				Tracer.Debug("ResolveNode() - credentials are NULL"); 
				return null;
			}

			if ( node == null)
			{
				Tracer.Debug("ResolveNode() - node is NULL");
				return null;
			}

			if ( node is PcConnectedDeviceNode )
			{
				Tracer.Debug("ResolveNode() - node is PcConnectedDeviceNode");
				return null;
			}

			if ( ( node.AddressIpv4 == null) && ( node.Hostname == null ) )
			{
				Tracer.Debug("ResolveNode() - both AddressIPv4 and hostname are null in node");
				return null; 
			}

			// Used when configuration holds no value, and in that case also written back so the
			// setting appears there.
			int retries = 3;

			ConfigurationHelper configHelper = ConfigurationHelper.Instance;
			if (configHelper != null)
			{
				ConfigurationItemString retriesTemp = configHelper.GetConfigurationItem("WmiComputerRetries", null) as ConfigurationItemString;
				if (retriesTemp != null && retriesTemp.StringValue != null)
				{
					// A non-numeric value makes TryParse set retries to 0, which the Retries
					// setter in Computer raises to 1.
					int.TryParse(retriesTemp.StringValue, out retries);
				}
				else
				{
					retriesTemp = new ConfigurationItemString("WmiComputerRetries", null);
					retriesTemp.StringValue = retries.ToString();
					configHelper.SetConfigurationItem(retriesTemp);
				}
			}

			PcConnectedDeviceNode child = null;
			foreach ( Credential baseCredential in credentials )
			{
				// Credentials of any other type are skipped.
				WmiCredential snmpCredential = baseCredential as WmiCredential;
				if ( snmpCredential != null)
				{
					String target = null;
					// The IPv4 address is preferred over the hostname as the WMI target.
					if ( node.AddressIpv4 != null )
					{
						target = node.AddressIpv4.ToString();
					}
					else
					{
						if ( node.Hostname == null )
						{
							continue;
						}
						target = node.Hostname;
					}
					Computer computer = new Computer(snmpCredential.Domain, target, snmpCredential.Username, snmpCredential.Password, retries, iDns);
					PortCollection ports = new PortCollection();
					try
					{
						// A DiscoveryException leaves ports as the empty collection created above,
						// so this credential yields nothing and the loop moves on to the next one.
						ports = computer.DiscoverPorts();  
					}
					catch ( DiscoveryException de )
					{
						Exception innerException = de.InnerException;
						while ( innerException != null )
						{
							innerException = innerException.InnerException;
						}
					}

					if ( ports == null )
					{
						Tracer.Debug("ResolveNode() - Ports is null");
					}
					else
					{
						foreach ( Port port in ports )
						{
							// A new child is built for each port, so child ends up as the node for
							// the last port.
							DeviceNode dNode = node as DeviceNode;
							if ( dNode != null )
							{
								child = new PcConnectedDeviceNode ( dNode);
							}
							else
							{
								child = new PcConnectedDeviceNode ( node );
							}

							child.DirectConnectPort = port;
							child.ManagedUnitType = mut;
							child.Protocol = Protocol;
							child.AddResolverMethod ( COMPONENT_NAME );
							// Stores the MAC address with colons removed, e.g. "0A:1B" becomes
							// "0A1B".
							child.AddressMac = computer.MacAddress.Replace( ":", "" );
                            
							EventDiscoveryWmiPcConnectedDeviceResolved discoveryEvent = new EventDiscoveryWmiPcConnectedDeviceResolved ( child, credentials );
 
							String debugString = "ResolveNode() - PC Connected Device Node Resolved: ";
							Tracer.Debug(debugString + child.ToString()); 

							if ( ( child.DirectConnectPort != null ) && ( child.DirectConnectPort.DeviceName != null ) )
							{
								debugString = debugString + child.DirectConnectPort.DeviceName;
							}

							try
							{
								// On EventRouterPausedException the same event is published again
								// with the second argument set to false.
								iEventRouter.PublishEvent( discoveryEvent, true );
							}
							catch ( EventRouterPausedException )
							{
								iEventRouter.PublishEvent( discoveryEvent, false );
							}
						}

						// Stops after the first credential that found ports; otherwise the next
						// credential is tried.
						if ( ( ports != null ) && ( ports.Count > 0 ) )
						{
							break;
						}
					}
				}
			}
			Tracer.Debug("ResolveNode() - EXIT");
			// Null when no credential found any port.
			return child;
		}
	}
}
