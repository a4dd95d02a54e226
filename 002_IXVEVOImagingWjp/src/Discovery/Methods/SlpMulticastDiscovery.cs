///////////////////////////////////////////////////////////
//  SlpMulticastDiscovery.cs
//  Implementation of the Class SlpMulticastDiscovery
//
///////////////////////////////////////////////////////////
using IXVEVO.Imaging.Wjp.Discovery.Client;
using IXVEVO.Imaging.Wjp.Discovery.Library;
using IXVEVO.Imaging.Wjp.Sdk.Core.Framework;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Net;
using System.Net.Sockets;
using System.Text;

namespace IXVEVO.Imaging.Wjp.Discovery.Methods
{

    /// <summary>
    /// Implements the functionality for screening the network for SLP Multicast enabled devices.
    /// </summary>
    public class SlpMulticastDiscovery
    {
        /// <summary>
        /// Default value for timeout
        /// </summary>
        const int TIMEOUT = 10000;

        /// <summary>
        /// Default value for TTL
        /// </summary>
        const int TTL = 4;

        /// <summary>
        /// Default value for RETRIES
        /// </summary>
        const int RETRIES = 1;

        /// <summary>
        /// Query all SLP Printing devices
        /// </summary>
        public static byte[] SLP_ATTR_REQ_DEFAULT = new byte[]
		 {
			 1,                                                     // VERSION 
			 6,                                                     // FUNCTION = SrvReq
			 0, 44, 	                                        // LENGTH
			 0, 0,  	                                        // FLAGS
			 101,110,                                               // LANG CODE   = (en)
			 0, 3,                                                  // CHAR ENCODE = 3(utf-8)
			 0, 162,                                                // XID         = Transaction ID 
			 0, 0,                                                  // PR list len = 0
			 0, 24,                                                 // Service URL len = 24
			 115, 101, 114, 118, 105, 99, 101, 58, 120, 45, 104, 112, 110, 112, 45, 100, 105, 115, 99, 111, 118, 101, 114, 58, // Service URL = service:x-hpnp-discover:
			 0, 0,                                                  // Scope string length = 0
			 0, 0                                                   // Predicate string length = 0
		 };

        /// <summary>
        /// Query Atlantis SLP Printing devices
        /// </summary>
        public static byte[] SLP_ATTR_REQ_ATLANTIS = new byte[]
		 {
			 1,                                                      // VERSION 
			 6,                                                      // FUNCTION = SrvReq
			 0, 44, 	                                             // LENGTH
			 0, 0,  	                                             // FLAGS
			 101,110,                                                // LANG CODE   = (en)
			 0, 3,                                                   // CHAR ENCODE = 3(utf-8)
			 11, 32,                                                 // XID         = Transaction ID 
			 0, 0,                                                   // PR list len = 0
			 0, 24,                                                  // Service URL len = 24
			 115, 101, 114, 118, 105, 99, 101, 58, 120, 45, 104, 112, 112, 115, 45, 100, 105, 115, 99, 111, 118, 101, 114, 58, // Service URL = service:x-hpps-discover:
			 0, 0,                                                   // Scope string length = 0
			 0, 0                                                    // Predicate string length = 0
		 };

     

        /// <summary>
        /// This must also implement IDiscoveryMethodPlus, because Start casts to it to report
        /// progress, and an InvalidCastException results if it does not.
        /// </summary>
        private IDiscoveryMethod discoveryMethod;
        private ITracer tracer;

        /// <summary>
        /// Constructor for SlpMulticastDiscovery. Default TTL, Retries, Timeout and ReceiveBuffer are used.
        /// </summary>
        /// <param name="discoveryMethod">IDiscoveryMethod object referencing the discovery method.</param>
        public SlpMulticastDiscovery(IDiscoveryMethod discoveryMethod)
            : this(TTL, TIMEOUT, RETRIES, 1024000, discoveryMethod)
        {
        }

        /// <summary>
        /// These initializers are overwritten in the constructor. The defaults only matter through
        /// the single-argument constructor.
        /// </summary>
        private int ttl = TTL;
        private int retries = RETRIES;
        private int timeout = TIMEOUT;
        private int receiveBuffer = 1024000;
		
        /// <summary>
        /// These are the query packets sent on each pass. Only the default query is added, so every
        /// pass sends just that one.
        /// </summary>
        List<byte[]> attrReqList = new List<byte[]>();

        /// <summary>
        /// Constructor for SlpMulticastDiscovery. TTL, Retries, Timeout and ReceiveBuffer are specified in the argument list.
        /// </summary>
        /// <param name="discoveryMethod">IDiscoveryMethod object referencing the discovery method.</param>
        public SlpMulticastDiscovery(int ttl, int timeout, int retries, int receiveBuffer, IDiscoveryMethod discoveryMethod)
        {
            this.ttl = ttl;
            this.retries = retries;
            this.receiveBuffer = receiveBuffer;
            this.timeout = timeout;

            // assigned to 0, recv will block.  That is not desired.
            if (timeout <= 0)
            {
                // A zero ReceiveTimeout would block ReceiveFrom indefinitely. The fields are
                // assigned before this check, but the object is never returned when it fails.
                throw new DiscoveryException("SlpMulticastDiscovery() - Timeout must be greater than zero.");
            }

            attrReqList.Add(SLP_ATTR_REQ_DEFAULT);

            this.discoveryMethod = discoveryMethod;

            tracer = InstrumentationFactory.CreateTracer(typeof(SlpMulticastDiscovery));
            // A buffer below 128 bytes is replaced with 1024000 and a warning is logged, so the
            // discovery still runs.
            if (this.receiveBuffer < 128)
            {
                tracer.Warning("SlpMulticastDiscovery() - Receive Buffer size of " + this.receiveBuffer.ToString() +
                    " Bytes is too small reset to default value of " + 1024000.ToString() + " Bytes");
                this.receiveBuffer = 1024000;
            }
        }

        /// <summary>
        /// Executes the discovery method.
        /// </summary>
        /// <returns>NetworkNodeCollection containing discovered nodes.</returns>
        public NetworkNodeCollection Start()
        {
            NetworkNodeCollection foundNodes = null;
            // This is keyed by the IPv4 address string, so a device that answers several queries
            // or passes is counted once, and the first node seen for it is the one kept.
            Hashtable hash = new Hashtable();

            // The loop makes retries + 1 passes in total, because it is inclusive. With retries =
            // 1, the query is sent twice.
            for (int i = 0; i <= retries; i++)
            {
                // Currently, this list only contains SLP Printers.
                foreach (byte[] attrReq in attrReqList)
                {
                    // A stop request returns null rather than a partial result, even when nodes
                    // have already been found.
                    if (DiscoveryStopped()) return null;

                    int newNodes = 0;
                    NetworkNodeCollection foundMulticastNodes = null;

                    // This blocks until the receive timeout, a socket error, or a stop request. It
                    // returns null if no device replied.
                    foundMulticastNodes = SendMulticast(attrReq); //this is the real multicast send command

                    if (foundMulticastNodes != null)
                    {
                        if (foundNodes == null)
                        {
                            // The first non-null result becomes foundNodes itself. Any duplicates
                            // inside it are skipped only in the hash.
                            foundNodes = foundMulticastNodes;

                            foreach (NetworkNode foundNode in foundNodes)
                            {
                                if (DiscoveryStopped()) return null;
                                string address = foundNode.AddressIpv4.ToString();

                                if (hash[address] == null)
                                {
                                    hash.Add(foundNode.AddressIpv4.ToString(), foundNode);
                                    newNodes++;
                                }
                            }//foreach(NetworkNode foundNode in foundNodes)
                        }
                        else
                        {
                            if (foundMulticastNodes != null)
                            {
                                foreach (NetworkNode foundNode in foundMulticastNodes)
                                {
                                    if (DiscoveryStopped()) return null;
                                    string address = foundNode.AddressIpv4.ToString();
                                    if (hash[address] == null)
                                    {
                                        foundNodes.Add(foundNode);
                                        hash.Add(address, foundNode);
                                        newNodes++;
                                    }
                                }
                            }
                        }

                        // Progress is reported only after a pass in which something replied. A
                        // pass with no replies leaves the percentage unchanged. Example: with
                        // retries = 1, the first pass reports 1/2, which is 50.
                        tracer.Debug("Start() - Discovery Retry " + i.ToString() + ": " + newNodes.ToString() + " new nodes discovered.");
                        // update status
                        ((IDiscoveryMethodPlus)discoveryMethod).SetNodesDiscovered(hash.Count);
                        double numerator = (double)(i + 1);
                        double denominator = (double)(retries + 1);
                        double percentDone = numerator / denominator;
                        ((IDiscoveryMethodPlus)discoveryMethod).SetPercentComplete((int)(percentDone * 100.0));

                    }//if(foundMulticastNodes != null)

                }//foreach(byte[] attrReq in attrReqList)

            }//for(int i=0;i<=retries;i++)

            // convert the found IP node hash to a NetworkNodeCollection.
            NetworkNodeCollection foundIpNodes = null;
            // The returned collection is built from the hash rather than from foundNodes, so every
            // address appears once. The result is null if nothing was found.
            if (hash != null)
            {
                IDictionaryEnumerator e = hash.GetEnumerator();
                while (e.MoveNext())
                {
                    if (DiscoveryStopped()) return null;
                    if (foundIpNodes == null) foundIpNodes = new NetworkNodeCollection();

                    foundIpNodes.Add((NetworkNode)(e.Value));
                }
            }

            // The final count and 100% are reported whether or not any nodes were found.
            if (hash != null)
            {
                ((IDiscoveryMethodPlus)this.discoveryMethod).SetNodesDiscovered(hash.Count);
            }

            ((IDiscoveryMethodPlus)this.discoveryMethod).SetPercentComplete(100);

            return (foundIpNodes);
        }

        //implements multicast send packets and get replies from devices.
        /// <summary>
        /// Performs the actual SLP Multicast sending and receiving with the list of devices specified.
        /// </summary>
        /// <param name="slpAttrReq"></param>
        /// <returns></returns>
        public NetworkNodeCollection SendMulticast(byte[] slpAttrReq)
        {
            NetworkNodeCollection foundNodes = null;
            Socket socket;

            // Socket needs to be disposed to release native resource used by this object.
            using (socket = new Socket(AddressFamily.InterNetwork, SocketType.Dgram, ProtocolType.Udp))
            {
            
                // Port 0 with IPAddress.Any lets the system choose an ephemeral port and
                // interface. Replies come back to that port.
                IPEndPoint localIpEp = new IPEndPoint(IPAddress.Any, 0);
                EndPoint remoteIpEp = localIpEp;

                try
                {
                    socket.Bind(localIpEp);
                    // The TTL limits how many router hops the multicast query travels.
                    socket.SetSocketOption(SocketOptionLevel.IP, SocketOptionName.MulticastTimeToLive, ttl);
                    // The receive timeout makes ReceiveFrom throw a SocketException once the
                    // period passes, which is the normal way the receive loop below ends.
                    socket.SetSocketOption(SocketOptionLevel.Socket, SocketOptionName.ReceiveTimeout, timeout);
                    socket.SetSocketOption(SocketOptionLevel.Socket, SocketOptionName.ReceiveBuffer, receiveBuffer);
                    // The query is sent to the SLP multicast group on port 427, the standard SLP
                    // port.
                    socket.SendTo(slpAttrReq, new IPEndPoint(IPAddress.Parse(@"224.0.1.60"), 427));

                }
                catch (SocketException ex)
                {
                    tracer.Warning("SendMulticast() - An error occurred binding or sending the socket,SocketErrorCode : " +
                        ex.SocketErrorCode.ToString(), ex);
                    throw new DiscoveryException("SendMulticast() - An error occurred binding or sending the socket", ex);
                }

                if (DiscoveryStopped()) return null;

                DateTime startOfRead = System.DateTime.Now;
                // timeOfRead is not used. The loop compares elapsed milliseconds against timeout
                // directly.
                TimeSpan timeOfRead = new TimeSpan(0, 0, timeout / 1000);

                // implements blocking recv.
                while (true)
                {
                    try
                    {
                        // Replies over 1400 bytes are truncated or raise a SocketException,
                        // depending on the platform. Either way, only the sender address is used.
                        byte[] bufferIn = new byte[1400];
                        socket.ReceiveFrom(bufferIn, ref remoteIpEp);
                        // This check runs only after a datagram arrives, so a stop request during
                        // a quiet network waits for the receive timeout.
                        if (DiscoveryStopped())
                        {
                            break;
                        }

                        TimeSpan endOfRead = DateTime.Now.Subtract(startOfRead);
                        // Each reply resets the socket timeout, so steady traffic could keep
                        // ReceiveFrom returning indefinitely. This wall-clock check limits the
                        // total receive time to roughly timeout ms. A reply that arrives after the
                        // limit is dropped.
                        if (endOfRead.TotalMilliseconds >= timeout)
                        {
                            tracer.Debug("SendMulticast() - Exceeded timeout, ending multicast.");
                            break;
                        }
                        else if (remoteIpEp != null)
                        {
                            string sockethost = ((IPEndPoint)remoteIpEp).Address.ToString();
                            // This code is included to grab the SLP string reply
                            string content = null;
                            if (bufferIn != null)
                            {
                                // content is decoded but never stored on the node. The node
                                // records only the sender address.
                                content = Encoding.ASCII.GetString(bufferIn);

                                // pare down string
                                if (content != null)
                                {
                                    content = content.Replace('\0', ' ');
                                }
                            }
                            NetworkNode slpNode = new NetworkNode();
                            slpNode.TimeDiscoveredFirst = System.DateTime.Now;
                            slpNode.AddressIpv4 = IPAddress.Parse(sockethost);
                            slpNode.DiscoveryMethods.Add(discoveryMethod.MethodName);

                            if (foundNodes == null)
                            {
                                foundNodes = new NetworkNodeCollection();
                            }

                            // The same device can be added more than once if it replies
                            // repeatedly. Start removes these duplicates by address.
                            foundNodes.Add(slpNode);

                        }//if (remoteIpEp != null) 
                    }
                    catch (SocketException ex)
                    {
                        tracer.Warning("SendMulticast() - Socket Exception caught,SocketErrorCode : " + ex.SocketErrorCode.ToString(), ex);
                        // The expected exit is a receive timeout. Any socket error returns
                        // whatever was collected so far, rather than throwing.
                        break; //Catching a socket exception forces us to exit the loop, otherwise we end up in an infinite while loop
                    }

                }//while (true)

                return foundNodes;
            }

        }

        /// <summary>
        /// The stop signal is the owning method's state being set to Stopped. The component sets it
        /// to Running before calling Start.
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

    }//public class SlpMulticastDiscovery

}//namespace IXVEVO.Imaging.Wjp.Discovery.Methods
