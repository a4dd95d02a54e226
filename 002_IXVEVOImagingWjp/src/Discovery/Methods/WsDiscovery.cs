using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Net.Sockets;
using System.Xml;

using IXVEVO.Imaging.Wjp.Communication.Protocol.Web.Services;
using IXVEVO.Imaging.Wjp.Discovery.Client;
using IXVEVO.Imaging.Wjp.Discovery.Library;
using IXVEVO.Imaging.Wjp.Sdk.Core.Framework;

namespace IXVEVO.Imaging.Wjp.Discovery.Methods
{
    /// <summary>
    /// WSDiscovery class to send probe and receive responses
    /// </summary>    
    public class WsDiscovery
    {
        /// <summary>
        /// wsdiscovery provider object, to send probes and retrieve responses
        /// </summary>
        private IDiscovery discovery;

        /// <summary>
        /// discovery method object, for updating the progress and return result type
        /// </summary>
        private IDiscoveryMethod discoveryMethod;

        /// <summary>
        /// tracer
        /// </summary>
        private ITracer tracer;

        /// <summary>
        /// probe mandatory ttl
        /// </summary>
        private int ttl = NetMfp.Ttl;

        /// <summary>
        /// probe multicast number of transmissions
        /// </summary>
        private int numberProbeTransmissions = NetMfp.NumberProbeTransmissions;

        /// <summary>
        /// probe multicast number of transmissions retransmission delay
        /// </summary>
        private int retransmissionDelay = NetMfp.RetransmissionDelay;

        /// <summary>
        /// probe multicast response receive timeout
        /// </summary>
        private int receiveTimeout = NetMfp.ReceiveTimeout;

        /// <summary>
        /// info collection flag to get the CCC port
        /// </summary>
        private bool useNetworkConnectedWSPort = true;

        /// <summary>
        /// info collection flag to get PC port
        /// </summary>
        private bool usePCConnectedWSPort = true;

        /// <summary>
        /// constructor - sets discoveryMethod, discovery, tracer
        /// </summary>
        /// <param name="discovery">wsdiscovery provider object</param>
        /// <param name="discoveryMethod">discovery method provider object</param>
        public WsDiscovery(IDiscovery discovery, IDiscoveryMethod discoveryMethod)
            : this(discovery, discoveryMethod, NetMfp.Ttl, NetMfp.ReceiveTimeout, NetMfp.NumberProbeTransmissions, NetMfp.RetransmissionDelay, true, true)
        {
        } // End Constructor

        /// <summary>
        /// constructior - sets the mandatory options for discovery 
        /// </summary>
        /// <param name="discovery">object to send test connections</param>
        /// <param name="discoveryMethod">object to update the progress &amp; return result type</param>
        /// <param name="ttl">ttl for probe message</param>
        /// <param name="receiveTimeout">time alloted to receive wsd probe match</param>
        /// <param name="numberProbeTransmissions">number of times probe message should be sent over the network</param>
        /// <param name="retransmissionDelay">delay between each transmission</param>
        /// <param name="useNetworkConnectedWSPort">FLAG: if false don't search for printer's CCC port</param>
        /// <param name="usePCConnectedWSPort">FLAG: if false don't search for printer's PC port</param>
        public WsDiscovery(IDiscovery discovery, IDiscoveryMethod discoveryMethod, int ttl, int receiveTimeout, int numberProbeTransmissions, int retransmissionDelay, bool useNetworkConnectedWSPort, bool usePCConnectedWSPort)
        {
            this.ttl = ttl;
            this.receiveTimeout = receiveTimeout;
            this.numberProbeTransmissions = numberProbeTransmissions;
            this.retransmissionDelay = retransmissionDelay;

            this.discoveryMethod = discoveryMethod;
            this.discovery = discovery;

            this.useNetworkConnectedWSPort = useNetworkConnectedWSPort;
            this.usePCConnectedWSPort = usePCConnectedWSPort;

            this.tracer = InstrumentationFactory.CreateTracer(typeof(WsDiscovery));
        } // End Constructor       

        /// <summary>
        /// starts discovery with the mandatory settings
        /// sets method state and progress during the course of it
        /// returns result as an collection of network nodes containing IPv4 and/or IPv6 addresses
        /// </summary>
        /// <returns> returns result as an collection of network nodes containing IPv4 and/or IPv6 addresses</returns>
        public virtual NetworkNodeCollection Start()
        {
            NetworkNodeCollection discoveredNodes = new NetworkNodeCollection();
            
            // It is checked before and after the probes; a state of Stopped at either point gives
            // null, dropping any nodes already found.
            if (this.DiscoveryStopped())
            {
                return null;
            }
            ((IDiscoveryMethodPlus)discoveryMethod).SetNodesDiscovered(discoveredNodes.Count);
            ((IDiscoveryMethodPlus)discoveryMethod).SetPercentComplete(0);

            // send probe message to the netwrok
            discoveredNodes = SendProbe();
            // SendProbe returns null when nothing answered or discovery was stopped, so the count
            // is only updated for a real collection.
            if (discoveredNodes != null)
            {
                ((IDiscoveryMethodPlus)discoveryMethod).SetNodesDiscovered(discoveredNodes.Count);
            }
            ((IDiscoveryMethodPlus)discoveryMethod).SetPercentComplete(100);

            if (this.DiscoveryStopped())
            {
                return null;
            }

            return discoveredNodes;
        } // End Start

        /// <summary>
        /// sends ipv4 and/or ipv6 probe and receives the probe match for printers
        /// </summary>
        /// <returns>returns a network nodes collection containing ipv4 and/or ipv6 addresses</returns>
        private NetworkNodeCollection SendProbe()
        {
            // init return object
            NetworkNodeCollection discoveredNodes = null;

            if (this.DiscoveryStopped())
            {
                return null;
            }
            List<int> portsToProbe = new List<int>();

            // build up the list of ports to probe
            if (this.useNetworkConnectedWSPort)
            {
                // 3702 is the CCC (network connected) WS Discovery hard coded port.
                portsToProbe.Add(3702);
            }
            if (this.usePCConnectedWSPort)
            {
                int port = WSHelper.LedmProxyDiscoveryPort;
                // If the LEDM proxy port is also 3702 it is probed once, not twice.
                if (!portsToProbe.Contains(port))
                {
                    portsToProbe.Add(port);
                }
            }

            foreach (int port in portsToProbe)
            {
                
                // Each family's replies come keyed by AddressFamily; a family other than IPv4 or
                // IPv6 is skipped.
                foreach (KeyValuePair<AddressFamily,Collection<XmlDocument>> kvp in this.discovery.Probes(port, this.ttl))
                {
                    Collection<XmlDocument> xmlDocuments = kvp.Value;
                    
                    // the AddressFamily indicates if the response is on ipv4 or ipv6
                    if (kvp.Key.Equals(AddressFamily.InterNetwork))
                    {
                        // The collection is passed in and handed back, so nodes from every port
                        // and family collect in one list that is made on the first match.
                        discoveredNodes = WsDiscovery.GetIpv4Nodes(discoveredNodes, xmlDocuments);
                    }
                    else if (kvp.Key.Equals(AddressFamily.InterNetworkV6))
                    {
                        discoveredNodes = WsDiscovery.GetIpv6Nodes(discoveredNodes, xmlDocuments);
                    }
                }
            }

            // return the list of discoveredNodes. functions create the initial list if it is null
            return discoveredNodes;
        } // End SendProbe

        /// <summary>
        /// retrieve ipv6 printer info from wsd probe match
        /// </summary>
        /// <param name="discoveredNodes">initial list to add the printer info</param>
        /// <param name="xmlDocs">wsd probe match replies</param>
        /// <returns>returns discovered nodes along with ipv6 printer info</returns>
        private static NetworkNodeCollection GetIpv6Nodes(NetworkNodeCollection discoveredNodes, Collection<XmlDocument> xmlDocs)
        {
            if (xmlDocs != null)
            {
                foreach (XmlDocument xmlDoc in xmlDocs)
                {
                    NetworkNode nn = GetNetworkNodeFromIPv6(xmlDoc);

                    if (nn != null)
                    {
                        // The collection is made lazily, so a caller gets null, not an empty list,
                        // when no reply gave a node.
                        if (discoveredNodes == null)
                        {
                            discoveredNodes = new NetworkNodeCollection();
                        }
                        discoveredNodes.Add(nn);
                    }
                }
            }

            return discoveredNodes;
        } // End GetIpv6Nodes

        /// <summary>
        /// retrieve ipv4 printer info from wsd probe match
        /// </summary>
        /// <param name="discoveredNodes">initial list to add the printer info</param>
        /// <param name="xmlDocs">wsd probe match replies</param>
        /// <returns>returns discovered nodes along with ipv4 printer info</returns>
        private static NetworkNodeCollection GetIpv4Nodes(NetworkNodeCollection discoveredNodes, Collection<XmlDocument> xmlDocs)
        {
            if (xmlDocs != null)
            {
                foreach (XmlDocument xmlDoc in xmlDocs)
                {
                    NetworkNode nn = GetNetworkNodeFromIpv4(xmlDoc);

                    if (nn != null)
                    {
                        if (discoveredNodes == null)
                        {
                            discoveredNodes = new NetworkNodeCollection();
                        }
                        discoveredNodes.Add(nn);
                    }
                }
            }

            return discoveredNodes;
        } // End GetIpv4Nodes

        /// <summary>
        /// retrieve printer info from the probe match{ipv4 address}
        /// </summary>
        /// <param name="xmlDoc">probe match containing printer info</param>
        /// <returns>printer info retrieved</returns>
        internal static NetworkNode GetNetworkNodeFromIpv4(XmlDocument xmlDoc)
        {
            if (xmlDoc == null)
            {
                return null;
            }

            NetworkNode nn = new NetworkNode();
            nn.TimeDiscoveredFirst = DateTime.Now;

            // Only the address from the probe match is stored; the node keeps the whole
            // XmlDocument in ProbeMatch for later parsing.
            System.Net.IPAddress ip = WSHelper.GetIpv4AddressFromProbeMatch(xmlDoc.DocumentElement);
            nn.AddressIpv4 = ip;

            nn.DiscoveryMethods.Add(DiscoveryMethodWsDiscoveryComponent.COMPONENT_NAME);
            nn.ProbeMatch = xmlDoc;

            nn.Protocol = Protocol.WsMan.ToString();

            return nn;
        } // End GetNetworkNodeFromIpv4

        /// <summary>
        /// retrieve printer info from the probe match{ipv6 address}
        /// </summary>
        /// <param name="xmlDoc">probe match containing printer info</param>
        /// <returns>printer info retrieved</returns>
        internal static NetworkNode GetNetworkNodeFromIPv6(XmlDocument xmlDoc)
        {
            if (xmlDoc == null)
            {
                return null;
            }

            NetworkNode nn = new NetworkNode();
            nn.TimeDiscoveredFirst = DateTime.Now;
            
            // get the network nodes
            List<System.Net.IPAddress> ipList = WSHelper.GetIpv6AddressFromProbeMatch(xmlDoc.DocumentElement);
            // One reply can carry several IPv6 addresses; all of them are put onto this one node.
            WSHelper.AddIpv6Address(nn, ipList);

            nn.DiscoveryMethods.Add(DiscoveryMethodWsDiscoveryComponent.COMPONENT_NAME);
            nn.ProbeMatch = xmlDoc;

            nn.Protocol = Protocol.WsMan.ToString();

            return nn;
        } // End GetNetworkNodeFromIPv6

        /// <summary>
        /// tests if discovery has been stopped
        /// </summary>
        /// <returns>true if discovery has been stopped</returns>
        private Boolean DiscoveryStopped()
        {
            // Only the Stopped state counts as stopped; any other state lets discovery go on.
            if (this.discoveryMethod.DiscoveryState == MethodState.Stopped)
            {
                tracer.Debug("Discovery has been Stopped.");
                return true;
            }

            return false;
        } // End DiscoveryStopped
    } // End WsDiscovery
}
