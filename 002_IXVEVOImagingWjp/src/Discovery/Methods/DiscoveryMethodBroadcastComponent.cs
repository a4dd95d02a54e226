/*
 * Runs IP broadcast discovery. For each broadcast address in the caller's settings, it sends one
 * SNMPv1 broadcast run per community name, plus an SNMPv3 run when the discovery manager has
 * SNMPv3 enabled, and merges the responders into one collection keyed by IPv4 address.
 * StartDiscovery drives the whole run under a lock: it moves the state to Running and then
 * Stopped, and publishes node count and percent complete as it goes. Defaults, retries and timeout
 * are read from and written back to a configuration store. Reading them also overwrites the
 * retries and timeout fields the broadcasts use. When no address is given, the subnet-directed
 * broadcast address of the local interface is used.
 */
using System;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using System.Xml.Serialization;
using System.Collections.Generic;

using IXVEVO.Imaging.Wjp.Sdk.Core.Framework;
using IXVEVO.Imaging.Wjp.Discovery.Client;
using IXVEVO.Imaging.Wjp.Discovery.Library;
using IXVEVO.Imaging.Wjp.Communication;
using IXVEVO.Imaging.Wjp.Communication.Library;
using IXVEVO.Imaging.Wjp.Communication.Protocol.Snmp;

namespace IXVEVO.Imaging.Wjp.Discovery.Methods
{
	public class DiscoveryMethodBroadcastComponent : AbstractDiscoveryMethod, IDiscoveryMethodPlus, IDiscoveryMethod
	{
			#region data members
			
			/// <summary>
			/// Also returned by MethodName, which the broadcast helpers record on each node they
			/// create.
			/// </summary>
			public static string COMPONENT_NAME = "IP Broadcast";
			
			private static ITracer Tracer = InstrumentationFactory.CreateTracer(typeof(DiscoveryMethodBroadcastComponent));
			
			int nodesDiscovered;
			int percentComplete;
			
			private DiscoverySettingsBroadcast defaultSettings;
			
			private ISnmp snmp;
			private object syncRoot = new object();
			/// <summary>
			/// These two communities are tried in every run; caller credentials with either name
			/// are skipped so they are not broadcast twice.
			/// </summary>
			private SnmpV1GetCredential defaultCredentialPublic = new SnmpV1GetCredential("public");
			private SnmpV1GetCredential defaultCredentialInternal = new SnmpV1GetCredential("internal");
			
			/// <summary>
			/// Defaults that stay in use until GetConfigDefaultSettings assigns configured values
			/// to these fields.
			/// </summary>
			int retries = 2;
			int timeout = 3000;
			int receiveBuffer = 1024000;
			#endregion

			public DiscoveryMethodBroadcastComponent(IDiscoveryManagerPlus discoveryManagerPlus, IEventRouter eventRouter, ISnmp snmp)
				:base(discoveryManagerPlus, eventRouter)
			{
				this.snmp = snmp;
				OnStart();
			}
			
			public override string MethodName
			{
				get{return COMPONENT_NAME;}
			}
			
			public IPAddress BroadcastAddress
			{
				get
				{
					return GetDirectedBroadcastAddress();
				}
			}
			
			public override DiscoverySettings DefaultDiscoverySettings
			{
				get{return defaultSettings;}
				// The value is written to configuration before it is stored, so a non-broadcast
				// settings object throws there and leaves the field unchanged.
				set
				{
					SetConfigDefaultSettings(value);
					defaultSettings = (DiscoverySettingsBroadcast)value;
				}
			}
			
			public override int NodesDiscovered
			{
				get{return nodesDiscovered;}
			}

			public override int PercentComplete
			{
				get{return percentComplete;}
			}
			
			/// <summary>
			/// Returns the merged nodes, or null when nothing answered or the address list is null.
			/// The lock makes concurrent calls run one after another, and a settings object that is
			/// not DiscoverySettingsBroadcast throws DiscoveryException.
			/// </summary>
			public override NetworkNodeCollection StartDiscovery(DiscoverySettings settings, CredentialList credentials)
			{
				Tracer.Debug("StartDiscovery - ENTRY");
				
				// Loading the defaults also refreshes retries and timeout. If any key is missing
				// or invalid, defaults built from the directed broadcast address are written back
				// to configuration.
				defaultSettings = GetConfigDefaultSettings();
				if(defaultSettings == null)
				{
					CredentialList csl = new CredentialList();
					csl.AddToHead(defaultCredentialPublic);	
					defaultSettings = new DiscoverySettingsBroadcast(BroadcastAddress, null);
					SetConfigDefaultSettings(defaultSettings);				
				}

				NetworkNodeCollection totalNodes = null;

				lock(this.syncRoot)
				{
                	SetDiscoveryState(MethodState.Running);
					
                	Tracer.Debug("StartDiscovery - "+DateTime.Now.ToString()+"Start Broadcast Discovery.");
                
					nodesDiscovered = 0;
					percentComplete = 0;

					DiscoverySettingsBroadcast broadSettings = settings as DiscoverySettingsBroadcast;
					if(broadSettings == null)
					{
						Tracer.Debug("StartDiscovery - settings must be Broadcast settings.");
						throw new DiscoveryException("settings must be Broadcast settings.");
					}
					
					if(broadSettings.BroadcastAddresses == null)
					{
						Tracer.Error("StartDiscovery - The List of Broadcast Addresses is NULL");
						return totalNodes;
					}
					
					// An empty list is filled in place, so the caller's settings object is
					// modified.
					if(broadSettings.BroadcastAddresses.Count == 0)
					{
						if(this.BroadcastAddress != null)	
						{
							broadSettings.BroadcastAddresses.Add(this.BroadcastAddress);
						}
						else
						{
							Tracer.Error("StartDiscovery - The directed broadcast address is NULL");
							return totalNodes;
						}
					}
					
                	// Computed once and reused for every address.
                	List<SnmpV1GetCredential> v1Creds = GetCredentialsBroadcastV1(credentials);
					
                	for(int i = 0; i < broadSettings.BroadcastAddresses.Count; i++)
                	{
                    	// State is checked before each address, after each community run and
                    	// before SNMPv3, so a stop request ends the run at the next check.
                    	if(DiscoveryState != MethodState.Running)
                    	{
                        	break;
                    	}
                    	
                    	try
                    	{
                        	foreach(SnmpV1GetCredential v1Cred in v1Creds)
                        	{
                        		DoV1Broadcast(broadSettings.BroadcastAddresses[i], ref totalNodes, v1Cred);
                        	
                        		if(DiscoveryState != MethodState.Running)
                        		{
                            		break;
                        		}

                        		SetNodesDiscovered(totalNodes == null? 0: totalNodes.Count);
                        	}
                        	
                        	if(DiscoveryState != MethodState.Running)
                        	{
                            	break;
                        	}
							
							// SNMPv3 runs after the v1 passes, so hosts already found by v1 can be
							// retagged as answering both versions.
							if(this.discoveryManagerPlus.GetProtocol(Protocol.SnmpV3))
							{
                            	DoV3Broadcast(broadSettings.BroadcastAddresses[i], ref totalNodes);
							}
						}
                    	catch(InvalidAddressException )
                    	{
                        	// An invalid address only skips the rest of that address; the loop
                        	// continues with the next one.
                        	Tracer.Warning("StartDiscovery: IP Address " + broadSettings.BroadcastAddresses[i].ToString() + " is invalid.");
                    	} 
                    	
                    	SetNodesDiscovered(totalNodes == null? 0: totalNodes.Count);
                    	
                    	// Progress counts finished addresses. With three addresses, after the
                    	// second i is 1, giving 2/3*100 = 66.67, which is truncated to 66.
                    	double brAddrCount = broadSettings.BroadcastAddresses.Count;
                    	double percentDouble = (double)(i+1)/(double)(brAddrCount);
                    	percentDouble = percentDouble * 100;
                    	if(percentDouble < 0 || percentDouble > 100)
                    	{
                        	percentDouble = 0;
                    	}
                    	
                    	SetPercentComplete((int)percentDouble);
                	}
					
					SetNodesDiscovered(totalNodes == null? 0: totalNodes.Count);
					// Reported as 100 even when the loop ended early on a stop request.
					SetPercentComplete(100);
					
					SetDiscoveryState(MethodState.Stopped);

					Tracer.Debug("StartDiscovery - "+DateTime.Now.ToString()+"End Broadcast Discovery.");             	
				}
				
				Tracer.Debug("StartDiscovery - EXIT");
				
				return totalNodes;
			}
			
			public void SetNodesDiscovered(int nodesDiscovered)
			{
				this.nodesDiscovered = nodesDiscovered;
			}
			
			public void SetPercentComplete(int percentComplete)
			{
				this.percentComplete = percentComplete;
			}
			
			// Returns the 'directed' broadcast address for the subnet of the system's NIC
			private IPAddress GetDirectedBroadcastAddress()
			{
                    IPAddress directedBrAddr = null;
					try
					{
						IPTools ipTools = new IPTools();
						IPAddress mask = ipTools.SubnetMask;
						IPAddress hostAddr = ipTools.IPAddress;
						IPAddress netAddr = GetNetworkAddress(hostAddr, mask);
						directedBrAddr = GetDirectedBroadcastAddress(netAddr, mask);
					}
					catch(Exception e)
					{	
						Tracer.Error("Exception in GetDirectedBroadcastAddress():", e);
					}
					finally
					{
						if(directedBrAddr == null)
						{
							directedBrAddr = IPAddress.Broadcast;
						}
					}
					
					return directedBrAddr;
			}
			
			//Returns the directed broadcast address for the given network (netAddr) and subnet (mask)
			private IPAddress GetDirectedBroadcastAddress(IPAddress netAddr, IPAddress mask)
			{
				if(netAddr == null || mask == null)
				{
					return null;
				}
				
				IPAddress directedBroadcast = null;
				
				try
				{
    				// Assumes IPv4 (exactly four octets); the exceptions caught below are logged
    				// and give a null result.
    				byte[] octs = new byte[4];
    				byte[] netOcts= netAddr.GetAddressBytes();
    				byte[] maskOcts = mask.GetAddressBytes();
    				
    				for (int i = 0 ; i < 4 ; i++)
    				{
                        int t = netOcts[i] | (~(maskOcts[i])); 
                        octs[i] = (byte)t;
                    }
				
    				directedBroadcast= new IPAddress(octs);
                }
                catch(ArgumentException e)
                {
                    Tracer.Error("GetDirectedBroadcastAddress() - caught ArgumentException", e);
                }
                catch(NullReferenceException e)
                {
					Tracer.Error("GetDirectedBroadcastAddress() - caught NullReferenceException", e);
                }
                catch(InvalidCastException e)
                {
                    Tracer.Error("GetDirectedBroadcastAddress() - caught InvalidCastException", e);
                }
                
				return directedBroadcast;
			}
			
			//Returns the network address for a given host IP address and subnet
			private IPAddress GetNetworkAddress(IPAddress hostAddr, IPAddress mask)
			{
				if(hostAddr == null || mask == null)
				{
					return null;
				}
				
				IPAddress network = null;
				
				try
				{
					byte[] octs = new byte[4];
					byte[] hostsOcts = hostAddr.GetAddressBytes();
					byte[] maskOcts = mask.GetAddressBytes();
					
					for (int i = 0 ; i < 4 ; i++)
					{
                        int t = hostsOcts[i] & maskOcts[i];
                        octs[i] = (byte)t;
                    }
					
					network = new IPAddress(octs);
				}
                catch(ArgumentException e)
                {
                    Tracer.Error("GetNetworkAddress() - caught ArgumentException", e);
                }
                catch(NullReferenceException e)
                {
					Tracer.Error("GetNetworkAddress() - caught NullReferenceException", e);
                }
                catch(InvalidCastException e)
                {
                    Tracer.Error("GetNetworkAddress() - caught InvalidCastException", e);
                }
				
				return network;
			}
			
			/// <summary>
			/// Order is public, then internal, then extra copies of public while the list is
			/// shorter than retries, then each SNMPv1 caller credential whose community is neither
			/// default. Retries 4 with a caller community x gives public, internal, public, public,
			/// x. Each entry costs a full broadcast run, and credentials of other types are
			/// ignored.
			/// </summary>
			private List<SnmpV1GetCredential> GetCredentialsBroadcastV1(CredentialList creds)
			{
				List<SnmpV1GetCredential> v1Creds = new List<SnmpV1GetCredential>();
					
				v1Creds.Add(defaultCredentialPublic);
				v1Creds.Add(defaultCredentialInternal);
				if(this.retries > v1Creds.Count)
				{
					int countDiff = this.retries - v1Creds.Count;
					for(int i = 0; i < countDiff; i++)
					{
						v1Creds.Add(defaultCredentialPublic);
					}
				}
					
				if(creds == null)
				{
					return v1Creds;
				}
					
				foreach(Credential cred in creds)
				{
					SnmpV1GetCredential v1Cred = cred as SnmpV1GetCredential;
					if(v1Cred != null
						&& !v1Cred.CommunityName.Equals(defaultCredentialPublic.CommunityName)
						&& !v1Cred.CommunityName.Equals(defaultCredentialInternal.CommunityName))
					{	
						v1Creds.Add(v1Cred);
					}
				}
				return v1Creds;
			}
			
			/// <summary>
			/// Falls back to public when no credential is given, and wraps communication and socket
			/// errors in DiscoveryException.
			/// </summary>
			private void DoV1Broadcast(IPAddress broadcastAddr, ref NetworkNodeCollection totalNodes, SnmpV1GetCredential v1Cred)
			{
				Tracer.Debug("DoV1Broadcast() - Broadcast Address = " + broadcastAddr);
				Tracer.Debug("DoV1Broadcast() - Timeout = " + timeout.ToString());
				Tracer.Debug("DoV1Broadcast() - Retries = " + retries.ToString());
					
				string communityName = defaultCredentialPublic.CommunityName;
				if(v1Cred != null)
				{
					communityName = v1Cred.CommunityName;
				}
				
                BroadcastDiscovery br = new BroadcastDiscovery(this, snmp, broadcastAddr, communityName, retries, timeout, receiveBuffer);
                NetworkNodeCollection recvNodes = null;
                
                Tracer.Debug("DoV1Broadcast() - " + DateTime.Now.ToString() + "Start SnmpV1 Broadcast Discovery");
                try
                {
                    recvNodes = br.Start();
                }
                catch(CommunicationException ce)
                {
                    throw new DiscoveryException("DoV1Broadcast() - Communication Exception caught", ce);
                }
                catch(SocketException se)
                {
					throw new DiscoveryException("DoV1Broadcast() - Socket Exception caught,SocketErrorCode : " + se.SocketErrorCode.ToString(), se);
                }

				// The first non-null result becomes the running collection. Later nodes are
				// appended only if a linear scan finds no existing node with the same IPv4
				// address.
				if(recvNodes != null)
				{
					if(totalNodes == null)
					{
						totalNodes = recvNodes;
					}
					else
					{
						foreach(NetworkNode recvNode in recvNodes)
						{
							bool foundIt = false;
							foreach(NetworkNode totalNode in totalNodes)
							{
								if(totalNode.AddressIpv4.Equals(recvNode.AddressIpv4))
								{
									foundIt = true;
									break;
								}
							}
							
							if(foundIt == false)
							{
								totalNodes.Add(recvNode);
							}
						}
					}
				}
					
				Tracer.Debug("DoV1Broadcast() - " + DateTime.Now.ToString() + "End SnmpV1 Broadcast Discovery.");
			}
			
			private void DoV3Broadcast(IPAddress broadcastAddress, ref NetworkNodeCollection totalNodes)
			{
				BroadcastDiscoveryV3 bd = new BroadcastDiscoveryV3(this, snmp, broadcastAddress, retries, timeout, receiveBuffer);
                    
                Tracer.Debug("DoV3Broadcast() - " + DateTime.Now.ToString() + "Start SnmpV3 Broadcast Discovery.");
                try
                {        				
					NetworkNodeCollection recvNodes = bd.Start();
					if(recvNodes != null)
					{
						if(totalNodes != null)
						{
							foreach(NetworkNode recvNode in recvNodes)
							{
								bool foundIt = false;
								foreach(NetworkNode totalNode in totalNodes)
								{
									if(recvNode.AddressIpv4.Equals(totalNode.AddressIpv4))
									{
										foundIt = true;
										// A node first found by SNMPv1 is retagged as answering
										// both versions; nodes first seen here keep the SnmpV3 tag
										// set by the helper.
										if(totalNode.Protocol.Equals(Protocol.SnmpV1.ToString()))
										{
											totalNode.Protocol = Protocol.SnmpV1AndV3.ToString();
										}
										break;
									}
								}
								
								if(foundIt == false)
								{
									totalNodes.Add(recvNode);
								}
							}
						}
						else
						{
							totalNodes = recvNodes;
						}
					}
				}
				catch (CommunicationException ex)
				{
					throw new DiscoveryException("DoV3Broadcast() - Communication Exception caught", ex);
				}
				catch(SocketException se)
				{
					throw new DiscoveryException("DoV3Broadcast() - Socket Exception caught,SocketErrorCode : " + se.SocketErrorCode.ToString(), se);
				}
				
				Tracer.Debug("DoV3Broadcast() - " + DateTime.Now.ToString() + "End SnmpV3 Broadcast Discovery.");
			}

			/// <summary>
			/// Returns null if the address, retries or timeout key is missing, the address is not
			/// an IPv4 literal, or a number does not parse. Parsed retries and timeout are assigned
			/// to the fields at once, so they stay set even when a later key makes the method
			/// return null.
			/// </summary>
			private DiscoverySettingsBroadcast GetConfigDefaultSettings()
			{
				CredentialList credentials = new CredentialList();
				credentials.AddToHead(defaultCredentialPublic);				
				DiscoverySettingsBroadcast defaultSettings = new DiscoverySettingsBroadcast(this.BroadcastAddress, null);
				
				try
				{
					ConfigurationHelper config = ConfigurationHelper.Instance;
					
					ConfigurationItemString item = (ConfigurationItemString)config.GetConfigurationItem("IPBroadcast.DefaultBroadcastAddress");
					if(item != null && item.StringValue != null)
					{
						try
						{
							IPAddress ip = IPAddress.Parse(item.StringValue);
							// An IPv6 literal takes the same FormatException path as unparsable
							// text.
							if(ip.AddressFamily != AddressFamily.InterNetwork)
							{
								throw new FormatException("Not IPv4 address.");
							}
							defaultSettings.BroadcastAddress = ip.ToString();
						}
						catch(FormatException fe)
						{
							Tracer.Warning("GetConfigDefaultSettings() - Error in GetConfigDefaultSettings", fe);
							return null;
						}
					}
					else
					{
						Tracer.Debug("GetConfigDefaultSettings() - DefaultBroadcastAddress not found in config file: " + COMPONENT_NAME + ".config.xml");
						return null;
					}
					
					item = (ConfigurationItemString)config.GetConfigurationItem("IPBroadcast.Retries");
					if(item != null && item.StringValue != null)
					{
						try
						{
							retries = Convert.ToInt32(item.StringValue);
						}
						catch(System.Exception)
						{
							// Thrown inside the outer try and caught below, so a non-integer value
							// ends in a null result rather than an exception.
							throw new ConfigurationException("GetConfigDefaultSettings() - IPBroadcast.Retries value expected from DiscoverySettings.config.xml is integer");
						}
					}
					else
					{
						Tracer.Debug("GetConfigDefaultSettings() - Retries not found in config file: " + COMPONENT_NAME + ".config.xml");
						return null;
					}

					item = (ConfigurationItemString)config.GetConfigurationItem("IPBroadcast.Timeout");
					if(item != null && item.StringValue != null)
					{
						try
						{
							timeout = Convert.ToInt32(item.StringValue);
						}
						catch(System.Exception)
						{
							throw new ConfigurationException("GetConfigDefaultSettings() - IPBroadcast.Timeout value expected from DiscoverySettings.config.xml is integer");
						}
					}
					else
					{
						Tracer.Debug("GetConfigDefaultSettings() - Timeout not found in config file: " + COMPONENT_NAME + ".config.xml");
						return null;
					}

				}
				catch(ConfigurationException ce)
				{
					Tracer.Warning("GetConfigDefaultSettings() - ConfigurationException caught", ce);
					return null;
				}
				
				return defaultSettings;
			}
			
			//Set the settings values in the config file
			private void SetConfigDefaultSettings(DiscoverySettings settings)
			{
				// Writes the settings' address together with the current retries and timeout
				// fields. Configuration failures become DiscoveryException.
				DiscoverySettingsBroadcast bSettings = settings as DiscoverySettingsBroadcast;
				if(bSettings == null)
				{
					throw new DiscoveryException("SetConfigDefaultSettings() - Not valid DiscoverySettingsBroadcast type.");
				}
				
				try
				{
					ConfigurationHelper config = ConfigurationHelper.Instance;
					
					ConfigurationItemString dbaConfig = new ConfigurationItemString("IPBroadcast.DefaultBroadcastAddress", null);
					dbaConfig.StringValue = bSettings.BroadcastAddress.ToString();
					
					ConfigurationItemString riConfig = new ConfigurationItemString("IPBroadcast.Retries", null);
					riConfig.StringValue = retries.ToString();
					
					ConfigurationItemString toConfig = new ConfigurationItemString("IPBroadcast.Timeout", null);
					toConfig.StringValue = timeout.ToString();
					
					config.SetConfigurationItem(dbaConfig);
					config.SetConfigurationItem(riConfig);
					config.SetConfigurationItem(toConfig);
				}
				catch(ConfigurationException ce)
				{
					throw new DiscoveryException("SetConfigDefaultSettings() - Unable to Set Default Settings.", ce);
				}
			}	
	}
}
