/*
 * Finds SNMP-capable devices on a local network by sending one SNMP version 1 Get request to a
 * broadcast address and treating every host that answers as a network node. Start calls
 * SendBroadcast retries + 1 times and merges each round's answers by IPv4 address.
 * GetSnmpBroadcastMsgEncoded builds the request bytes through the injected ISnmp. Every loop calls
 * DiscoveryStopped, which reads the owning discovery method's state, so a stop from outside makes
 * Start or SendBroadcast return null part-way through. Each node is tagged with the owning
 * method's MethodName.
 */
using System;
using System.Collections;
using System.Net;
using System.Net.Sockets;
using IXVEVO.Imaging.Wjp.Discovery.Client;
using IXVEVO.Imaging.Wjp.Communication.Protocol.Snmp;
using IXVEVO.Imaging.Wjp.Sdk.Core.Framework;

namespace IXVEVO.Imaging.Wjp.Discovery.Methods
{
    public class BroadcastDiscovery
    {     
        #region Construcotr

        /// <summary>
        /// Defaults are the limited broadcast address, community "public", 2 retries (three
        /// broadcasts in all), a 3000 ms receive timeout and a 1024000-byte socket receive buffer.
        /// </summary>
        public BroadcastDiscovery(IDiscoveryMethod discoveryMethod, ISnmp snmp)
            : this(discoveryMethod, snmp, IPAddress.Broadcast, "public", 2, 3000, 1024000)
        {
        }

        /// <summary>
        /// timeout is in milliseconds because it is passed straight to the socket ReceiveTimeout
        /// option. retries counts extra rounds, so 0 still sends one broadcast. discoveryMethod is
        /// read for its state and name on every check, so it must be set.
        /// </summary>
        public BroadcastDiscovery(IDiscoveryMethod discoveryMethod, ISnmp snmp, IPAddress broadcastAddress, string community, int retries, int timeout, int receiveBuffer)
        {
            this.broadcastAddress = broadcastAddress;
            this.community = community;
            this.retries = retries;
            this.timeout = timeout;
            this.receiveBuffer = receiveBuffer;
            this.discoveryMethod = discoveryMethod;
            this.snmp = snmp;

            this.tracer = InstrumentationFactory.CreateTracer(typeof(BroadcastDiscovery));
        }

        #endregion

        #region Public Methods
        /// <summary>
        /// This method will send out a broadcast and listen to see who responds.
        /// </summary>
        /// 
        /// <returns>An NetworkNodeCollection object. Null will be returned in the event that no devices respond to the broadcast.</returns>
        public NetworkNodeCollection Start()
        {
            // Holds the first non-null round's collection, and later rounds append to it. The
            // value actually returned is rebuilt from ipHash.
            NetworkNodeCollection nodesReturned = null;
            // Keyed by the dotted IPv4 string. A device that answers in several rounds, or twice
            // in one round, is kept once, as the node from its first answer.
            Hashtable ipHash = new Hashtable();
            
            // try for x number of retries
            for (int i = 0; i <= this.retries; i++)
            {
                int newNodesDiscovered = 0;
                NetworkNodeCollection newNodes = SendBroadcast();
                
                // By the first time through, just grab the first response and use it by default.
                if (nodesReturned == null)
                {
                    nodesReturned = newNodes;   
                    
                    // Insert node IP into the hash table
                    if (nodesReturned != null)
                    {
                        foreach (NetworkNode node in nodesReturned)
                        {
                            if (DiscoveryStopped())
                            {
                                return null;
                            }
                            string ip = node.AddressIpv4.ToString();
                            if (ipHash[ip] == null)
                            {
                                ipHash.Add(node.AddressIpv4.ToString(), node);
                                newNodesDiscovered++;
                            }
                        }
                    }
                }
                else if (newNodes != null)
                {
                    // Check to see if the IP already exists in the NetworkNodeCollection. If it doesn't,
                    // add it to the collection of nodes.
                    foreach (NetworkNode node in newNodes)
                    {
                        if (DiscoveryStopped())
                        {
                            return null;
                        }
                        string ip = node.AddressIpv4.ToString();
                        if (ipHash[ip] == null)
                        {
                            nodesReturned.Add(node);
                            ipHash.Add(ip, node);
                            newNodesDiscovered++;
                        }
                    }
                }
                this.tracer.Debug("Start() - Discovery Retry " + i + ": " + newNodesDiscovered + " new nodes discovered.");
            }
            
            // Stays null when ipHash is empty, so a run in which no device answered returns null
            // rather than an empty collection.
            NetworkNodeCollection uniqueNodes = null;
            
            // Place the unique nodes into the NetworkNodeCollection
            if (ipHash != null)
            {
                // The order of the result follows Hashtable enumeration, not the order in which
                // devices answered.
                IDictionaryEnumerator myEnumerator = ipHash.GetEnumerator();
                while (myEnumerator.MoveNext())
                {
                    if (DiscoveryStopped())
                    {
                        return null;
                    }
                    if (uniqueNodes == null)
                    {
                        uniqueNodes = new NetworkNodeCollection();
                    }
                    uniqueNodes.Add((NetworkNode) myEnumerator.Value);
                    
                }
            }

            return uniqueNodes;
        }
        #endregion

        #region Private Methods
        
        /// <summary>
        /// Sends one broadcast and collects answers until a receive times out or fails. Each
        /// datagram received becomes a new NetworkNode, with no de-duplication here, and null is
        /// returned when nothing arrived. A bind or send failure with socket error code 10049 is
        /// rethrown as InvalidAddressException; any other one is rethrown as DiscoveryException.
        /// </summary>
        public NetworkNodeCollection SendBroadcast()
        {
            NetworkNodeCollection networkNodes = null;

            byte[] data = GetSnmpBroadcastMsgEncoded();

            // A null packet means the ISnmp encoder threw SnmpException, which
            // GetSnmpBroadcastMsgEncoded logs and swallows.
            if (data == null)
            {
                throw new DiscoveryException("SendBroadcast() - Could not form Snmp Broadcast Message.");
            }

            // Replies are read into this 1500-byte buffer, but their contents are never parsed.
            // Only the sender's address is used.
            byte[] receiveData = new byte[1500];
            IPEndPoint sender = new IPEndPoint(IPAddress.Any, 0);
            EndPoint EPsender = new IPEndPoint(IPAddress.Any, 0);

            Socket socket = null;
            using (socket = new Socket(AddressFamily.InterNetwork, SocketType.Dgram, ProtocolType.Udp))
            {
                try // create socket, bind to endPoint, set socket options, send message and return list of responses
                {
                    // Binding to port 0 on any address lets the system pick the local port, and
                    // the same socket then receives the replies sent back to it.
                    socket.Bind(sender);
                    socket.SetSocketOption(SocketOptionLevel.Socket, SocketOptionName.ReceiveBuffer, this.receiveBuffer);
                    socket.SetSocketOption(SocketOptionLevel.Socket, SocketOptionName.ReceiveTimeout, this.timeout);
                    // The Broadcast option has to be set before SendTo, because sending to a
                    // broadcast address is refused without it.
                    socket.SetSocketOption(SocketOptionLevel.Socket, SocketOptionName.Broadcast, 1);
                    // 161 is the standard SNMP agent port.
                    socket.SendTo(data, new IPEndPoint(this.broadcastAddress, 161));
                    if (DiscoveryStopped())
                    {
                        return null;
                    }
                }
                catch (SocketException e)
                {
                    if (e.ErrorCode == 10049)
                    {
                        tracer.Warning("SendBroadcast() - SocketErrorCode : " + e.SocketErrorCode, e);
                        throw new InvalidAddressException(e.Message, e);
                    }

                    tracer.Warning( "SendBroadcast() - An error occurred binding or sending the socket,SocketErrorCode : " + e.SocketErrorCode, e);
                    throw new DiscoveryException("SendBroadcast() - An error occurred binding or sending the socket", e);
                    
                }

                // No count limits this loop. It ends when ReceiveFrom throws, which includes the
                // receive timeout set above expiring after a quiet period, or when discovery is
                // stopped. Each reply restarts the wait, so steady replies keep it running.
                while (true)
                {
                    try
                    {
                        socket.ReceiveFrom(receiveData, ref EPsender);

                        if (DiscoveryStopped())
                        {
                            break;
                        }

                        if (EPsender != null)
                        {
                            var senderIPEndPoint = (IPEndPoint) EPsender;

                            var node = new NetworkNode();
                            node.TimeDiscoveredFirst = DateTime.Now;
                            // Only the sender's address is kept; its port is dropped.
                            node.AddressIpv4 = IPAddress.Parse(senderIPEndPoint.Address.ToString());
                            node.Protocol = Protocol.SnmpV1.ToString();
                            node.DiscoveryMethods.Add(discoveryMethod.MethodName);
                            if (networkNodes == null)
                            {
                                networkNodes = new NetworkNodeCollection();
                            }
                            networkNodes.Add(node);
                            
                        }

                    }

                    catch (SocketException e)
                    {
                        // A receive timeout arrives here too, so this is the normal exit, and the
                        // nodes collected so far are still returned.
                        tracer.Warning("SendBroadcast() - Socket Exception while receiving,SocketErrorCode : " + e.SocketErrorCode, e);
                        break;
                    }
                }
            }
            return networkNodes;
        }

        /// <summary>
        /// Uses the Snmp class to create an Snmp message packet using the SnmpVar object passed in.
        /// </summary>
        /// <returns>The message packet.</returns>
        private byte[] GetSnmpBroadcastMsgEncoded()
        {
            // The request names BROADCAST_OID with a null value, since a Get request carries no
            // value.
            var snmpVar = new SnmpVar(BROADCAST_OID, SnmpValueType.OctetString, null);
            byte[] messagePacket = null;

            try
            {
                // Create a data packet from each variable
                messagePacket = snmp.CreateEncodedSnmpPacket(snmpVar, SnmpRequestType.Get, SnmpVersionType.Version1, community);
            }
            catch (SnmpException e)
            {
                tracer.Warning("GetSnmpBroadcastMsgEncoded() - Caught SnmpException", e);
            }
            return messagePacket;
        }

        /// <summary>
        /// Polled between steps rather than waited on, so a stop only takes effect at the next
        /// check. Inside SendBroadcast that can be up to one receive timeout later.
        /// </summary>
        private bool DiscoveryStopped()
        {
            if (discoveryMethod.DiscoveryState == MethodState.Stopped)
            {
                tracer.Debug("DiscoveryStopped() - Discovery has been Stopped.");
                return true;
            }
            return false;
        }
        #endregion

        #region Private Variables
        private const string BROADCAST_OID = "1.3.6.1.2.1.1.1.0";
        private IPAddress broadcastAddress = IPAddress.Broadcast;
        private int retries = 2;
        private int timeout = 3000;
        private int receiveBuffer = 1024000;
        private string community = "public";
        private IDiscoveryMethod discoveryMethod;
        private ISnmp snmp;
        private ITracer tracer;
        #endregion
    }
}
