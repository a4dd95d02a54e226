/*
 * Discovers SNMPv3-capable devices on one subnet by broadcasting an SNMPv3 Get request to UDP port
 * 161 and recording each host that replies before the socket read times out. Start repeats the
 * broadcast retries + 1 times and merges replies by IPv4 address, so a device that answers in
 * several rounds appears once. SendBroadcast carries out one send-and-collect round. The owning
 * discovery method's state is polled between steps, and once it reads Stopped, Start returns null.
 */
using System;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Collections;

using IXVEVO.Imaging.Wjp.Discovery.Library;
using IXVEVO.Imaging.Wjp.Discovery.Client;
using IXVEVO.Imaging.Wjp.Communication.Protocol.Snmp;
using IXVEVO.Imaging.Wjp.Sdk.Core.Framework;

namespace IXVEVO.Imaging.Wjp.Discovery.Methods
{
	public class BroadcastDiscoveryV3
	{
		#region data members
		private IDiscoveryMethod discoveryMethod;
		private ISnmp snmp;
		private IPAddress broadcastAddress = IPAddress.Broadcast;
		
		private ITracer tracer;
		/// <summary>
		/// Number of extra rounds after the first; with the default 2, Start sends three
		/// broadcasts.
		/// </summary>
		int retries = 2;
		/// <summary>
		/// Receive timeout in milliseconds; a round ends when no reply arrives within this window.
		/// </summary>
		int timeout = 3000;
		/// <summary>
		/// Size in bytes requested for the socket's receive buffer, separate from the 1500-byte
		/// array each datagram is read into.
		/// </summary>
		int receiveBuffer = 1024000;
		#endregion

		//Constructor
		public BroadcastDiscoveryV3(IDiscoveryMethod discoveryMethod, ISnmp snmp)
			:this(discoveryMethod, snmp, IPAddress.Broadcast, 2, 3000, 1024000)
		{
		}

		public BroadcastDiscoveryV3(IDiscoveryMethod discoveryMethod, ISnmp snmp, IPAddress broadcastAddress, int retries, int timeout, int receiveBuffer)
		{
			this.broadcastAddress = broadcastAddress;
			this.retries = retries;
			this.timeout = timeout;
			this.receiveBuffer = receiveBuffer;
			
			this.discoveryMethod = discoveryMethod;
			this.snmp = snmp;
			
			tracer = InstrumentationFactory.CreateTracer(typeof(BroadcastDiscovery));
		}
		
		public NetworkNodeCollection Start()
		{
			NetworkNodeCollection totalNodes = null;
			Hashtable discoveredNodes = new Hashtable();
			
			//we perform a method once and then retry the number of times
			//specified in the Retries property.
			for(int i = 0; i <= retries; i++)
			{
				int nodesFound = 0;
				NetworkNodeCollection nodes = SendBroadcast();
				// Until a round returns something, that round's result is adopted as the running
				// collection; a null round leaves it null, so the next round is treated as the
				// first.
				if(totalNodes == null)
				{
					totalNodes = nodes;
					if(totalNodes != null)
					{
						for(int j = 0; j < totalNodes.Count; j++)
						{
							if(DiscoveryStopped())
							{
								return null;
							}
							
							string hashKey = totalNodes[j].AddressIpv4.ToString();
							if(discoveredNodes[hashKey] == null)
							{
								discoveredNodes.Add(totalNodes[j].AddressIpv4.ToString(), totalNodes[j]);
								nodesFound++;
							}
						}
					}					
				}
				else
				{
					if(nodes == null)
					{
						continue;
					}

					for(int j = 0; j < nodes.Count; j++)
					{
						if(DiscoveryStopped())
						{
							return null;
						}

						string hashKey = nodes[j].AddressIpv4.ToString();
						if(discoveredNodes[hashKey] == null)
						{					
							totalNodes.Add(nodes[j]);
							discoveredNodes.Add(hashKey, nodes[j]);
							nodesFound++;
						}
					}
				}		
				tracer.Debug("Start() - Discovery Retry " + i.ToString() + ": " + nodesFound.ToString() + " new nodes discovered.");
			}
			
			// The result is rebuilt from the Hashtable, so duplicates within a single round are
			// dropped and the order follows Hashtable enumeration rather than arrival.
			NetworkNodeCollection noDupNodes = null;
			if(discoveredNodes != null)
			{
				IDictionaryEnumerator ide = discoveredNodes.GetEnumerator();
				while(ide.MoveNext())
				{
					if(DiscoveryStopped())
					{
						return null;
					}
					
					if(noDupNodes == null)
					{
						noDupNodes = new NetworkNodeCollection();
					}
					
					noDupNodes.Add((NetworkNode)ide.Value);
				}
			}
			
			return noDupNodes;
		}
		
		/// <summary>
		/// Encodes the request, binds an ephemeral UDP port on all interfaces, enables broadcast
		/// and sends, then reads until a SocketException (normally the timeout) ends the loop. It
		/// returns one node per reply datagram, so a host may appear more than once, or null when
		/// nothing arrived.
		/// </summary>
		public NetworkNodeCollection SendBroadcast()
		{
			NetworkNodeCollection recvNodes = null;
			
			byte[] encodedSnmpPacket = GetSnmpV3BroadcastMsgEncoded();
			if(encodedSnmpPacket == null)
			{
				throw new DiscoveryException("SendBroadcast() - Could not form Snmp Broadcast Message.");
			}
			
			byte[] receiveBuffer = new byte[1500];
			IPEndPoint ipEndPoint = new IPEndPoint(IPAddress.Any, 0 );
            EndPoint endPoint = new IPEndPoint (IPAddress.Any, 0);
			
			Socket s = null;
			using ( s = new Socket(AddressFamily.InterNetwork, SocketType.Dgram, ProtocolType.Udp) )
			{	
				try
				{
					s.Bind(ipEndPoint);
					s.SetSocketOption(SocketOptionLevel.Socket, SocketOptionName.ReceiveBuffer, this.receiveBuffer);
					s.SetSocketOption(SocketOptionLevel.Socket, SocketOptionName.ReceiveTimeout, this.timeout);
					// Without this option, sending to a broadcast address fails with a
					// SocketException.
					s.SetSocketOption(SocketOptionLevel.Socket, SocketOptionName.Broadcast, 1);    
					s.SendTo(encodedSnmpPacket, new IPEndPoint(this.broadcastAddress, 161));
					
					if(DiscoveryStopped())
					{
						return null;
					}
				}
				catch(SocketException se)
				{
					tracer.Warning("SendBroadcast() - An error occurred binding or sending the socket,SocketErrorCode : " + se.SocketErrorCode.ToString(), se);
					throw new DiscoveryException("SendBroadcast() - An error occurred binding or sending the socket", se);
				}
				
				while(true)
				{
					try
					{
						//the ByRef type will receive the sender who sends us the message	
						s.ReceiveFrom(receiveBuffer, ref endPoint);
						
						if(DiscoveryStopped())
						{
							break;
						}
						
						if(endPoint != null)
						{
							IPEndPoint discoveredIpEP = (IPEndPoint)endPoint;
							if(receiveBuffer != null)
					        {
					            string foundDevice = Encoding.ASCII.GetString(receiveBuffer);
					            
					            if(foundDevice != null)
					            {
					                string convertedStr = " ";
					                for(int j =0; j < foundDevice.Length;j++)
					                {
					                    char c = foundDevice[j];
					                    if( Char.IsLetterOrDigit(c) || Char.IsPunctuation(c) )
					                    {
					                        convertedStr += c.ToString();
					                    }
					                }
					                foundDevice = convertedStr;
					            }
					        }
					        
							// Only the sender's address is used; the node gets that IPv4 address,
							// the SnmpV3 tag and this method's name, and the payload is not
							// parsed.
							NetworkNode node = new NetworkNode();
							node.TimeDiscoveredFirst =DateTime.Now;
							node.AddressIpv4 = IPAddress.Parse(discoveredIpEP.Address.ToString()); 						
							node.Protocol = Protocol.SnmpV3.ToString();
							node.DiscoveryMethods.Add(discoveryMethod.MethodName);
							
							if(recvNodes == null)
							{
								recvNodes = new NetworkNodeCollection();
							}
							
							recvNodes.Add(node);
						}
					}
					catch(SocketException se)
					{
						// The receive timeout surfaces here and is the normal way out of the loop,
						// so it is logged and not rethrown.
						tracer.Warning("SendBroadcast() - Socket Exception while receiving,SocketErrorCode : " + se.SocketErrorCode.ToString(), se);
						break;
					}
				}	
			}			
			return recvNodes;
		}
		
		/// <summary>
		/// Builds an SNMPv3 Get for sysDescr.0. An SnmpException is logged and yields null, which
		/// SendBroadcast turns into a DiscoveryException.
		/// </summary>
		private byte[] GetSnmpV3BroadcastMsgEncoded()
		{
			SnmpVar snmpVar = new SnmpVar("1.3.6.1.2.1.1.1.0", SnmpValueType.OctetString, null);

            byte[] encodedSnmpPacket = null;
            
            try
            {
				encodedSnmpPacket = snmp.CreateEncodedSnmpPacket(snmpVar, SnmpRequestType.Get, SnmpVersionType.Version3, String.Empty);
            }
            catch(SnmpException e)
            {
				tracer.Warning("GetSnmpBroadcastMsgEncoded() - Caught SnmpException", e);
            }
            
            return encodedSnmpPacket;
		}
		
		private bool DiscoveryStopped()
		{
			if(discoveryMethod.DiscoveryState == MethodState.Stopped)
			{
				tracer.Debug("DiscoveryStopped() - Discovery has been Stopped.");
				return true;
			}
			return false;
		}
	}
}
