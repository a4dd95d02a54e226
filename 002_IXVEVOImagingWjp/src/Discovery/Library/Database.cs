namespace IXVEVO.Imaging.Wjp.Discovery.Library
{
    using System;
    using System.Net;
    using IXVEVO.Imaging.Wjp.Sdk.Core.Framework;
    using IXVEVO.Imaging.Wjp.Discovery.Client;
    using System.Collections.Generic;
    using IXVEVO.Imaging.Wjp.Core.Framework.Utility;

    /// <summary>
    /// A class to store discovery data in a runtime database.
    /// </summary>
    public class Database
    {
        // Keep a reference to the cache of network nodes with a valid ip address of type IpAddress
        private Dictionary<IPAddress, NetworkNode> ipAddress2NetworkNode;

        private volatile Object syncLock = new Object();

        /// <summary>
        /// Constructor for Database
        /// </summary>
        public Database()
        {
            lock (syncLock)
            {
                ipAddress2NetworkNode = new Dictionary<IPAddress, NetworkNode>();
            }
        }

        /// <summary>
        /// Upsert: a node already stored at the same address is replaced.
        /// </summary>
        private void AddNetworkNodePrivate(IPAddress ipAddr, NetworkNode node)
        {
            Guard.ArgumentNotNull(ipAddr, "ipAddr");
            Guard.ArgumentNotNull(node, "node");

            lock (syncLock)
            {
                if (ipAddress2NetworkNode.ContainsKey(ipAddr))
                {
                    ipAddress2NetworkNode.Remove(ipAddr);
                }
                ipAddress2NetworkNode.Add(ipAddr, node);
            }
        }

        /// <summary>
        /// Add a network node to the database
        /// </summary>
        /// <param name="node"></param>
        public void AddNetworkNode(NetworkNode node)
        {
            if (node == null)
            {
                throw new DiscoveryDatabaseException("NetworkNode cannot be null.");
            }

            // The key picks IPv4 first, then IPv6 global unicast, unique local, site local, link
            // local, then other. If none is set, the null key fails the guard.
            IPAddress ipAddress = AssignNodeIP(node);

            AddNetworkNodePrivate(ipAddress, node);

        }

        private IPAddress AssignNodeIP(NetworkNode node)
        {
            IPAddress ipAddress = null;
            if (node.AddressIpv4 != null)
            {
                ipAddress = node.AddressIpv4;
            }
            else if (node.AddressIpv6GlobalUnicast != null)
            {
                ipAddress = node.AddressIpv6GlobalUnicast;
            }
            else if (node.AddressIpv6UniqueLocal != null)
            {
                ipAddress = node.AddressIpv6UniqueLocal;
            }
            else if (node.AddressIpv6SiteLocal != null)
            {
                ipAddress = node.AddressIpv6SiteLocal;
            }
            else if (node.AddressIpv6LinkLocal != null)
            {
                ipAddress = node.AddressIpv6LinkLocal;
            }
            else if (node.AddressIpv6Other != null)
            {
                ipAddress = node.AddressIpv6Other;
            }

            return ipAddress;
        }

        /// <summary>
        /// Add a collection of network nodes to the database.
        /// </summary>
        /// <param name="nodes"></param>
        public void AddNetworkNodes(NetworkNodeCollection nodes)
        {
            if (nodes == null)
            {
                throw new DiscoveryDatabaseException("No NetworkNodeCollection was specified.");
            }

            foreach (NetworkNode node in nodes)
            {
                // Keys on the same address order as AddNetworkNode.
                AddNetworkNodePrivate(AssignNodeIP(node), node);
            }
        }

        /// <summary>
        /// Delete a discovered network node.
        /// </summary>
        public void DeleteNetworkNode(IPAddress ipv4Addr)
        {
            lock (syncLock)
            {
                if (ipAddress2NetworkNode.ContainsKey(ipv4Addr))
                {
                    ipAddress2NetworkNode.Remove(ipv4Addr);
                }
            }
        }

        private NetworkNode FindByIpv4AddressPrivate(IPAddress ipv4Addr)
        {
            lock (syncLock)
            {
                // Keys compare by value through IPAddress.Equals, so a newly parsed address finds
                // its stored node.
                if (ipAddress2NetworkNode.ContainsKey(ipv4Addr))
                {
                    return ipAddress2NetworkNode[ipv4Addr];
                }
            }
            return null;
        }

        /// <summary>
        /// Given the ip address, return the node, if exists, in the db.
        /// </summary>
        /// <param name="ipAddress"></param>
        /// <returns></returns>
        public NetworkNode FindByIpv4Address(IPAddress ipv4Address)
        {
            if (ipv4Address == null)
            {
                throw new DiscoveryDatabaseException("IPAddress cannot be null");
            }
            
            return FindByIpv4AddressPrivate(ipv4Address);
        }

        /// <summary>
        /// Given the host name, return the node, if exists, in the db.
        /// </summary>
        /// <param name="ipAddress"></param>
        /// <returns></returns>
        public NetworkNode FindByHostname(string hostname)
        {
            if (hostname == null)
            {
                throw new DiscoveryDatabaseException("Hostname cannot be null");
            }

            return FindByHostnamePrivate(hostname);
        }

        private NetworkNode FindByHostnamePrivate(string hostname)
        {
            lock (syncLock)
            {
                foreach (NetworkNode node in ipAddress2NetworkNode.Values)
                {
                    // The match ignores case, and the first match found is returned. The order of
                    // dictionary values is not defined, so with duplicate host names either node
                    // may come back.
                    if (node.Hostname != null && node.Hostname.ToUpperInvariant().Equals(hostname.ToUpperInvariant()))
                    {
                        return node;
                    }
                }
            }
            return null;
        }

        /// <summary>
        /// Returns the number of nodes in the database.
        /// </summary>
        /// <returns></returns>
        public int GetNumRows()
        {
            lock (syncLock)
            {
                return ipAddress2NetworkNode.Count;
            }
        }

        /// <summary>
        /// Returns the discovered nodes.
        /// </summary>
        /// <returns></returns>
        public NetworkNodeCollection GetNetworkNodes()
        {
            // Returns a snapshot. Later changes to the store do not affect it, although the node
            // objects themselves are shared.
            NetworkNodeCollection nodes = new NetworkNodeCollection();

            lock (syncLock)
            {
                foreach (NetworkNode node in ipAddress2NetworkNode.Values)
                {
                    nodes.Add(node);
                }
            }
            return nodes;
        }

        /// <summary>
        /// Delete all nodes in the database.
        /// </summary>
        public void DeleteAllRows()
        {
            // Replaces the map instead of clearing it, so any snapshot taken earlier is not
            // affected.
            lock(syncLock)
            {
                ipAddress2NetworkNode = new Dictionary<IPAddress, NetworkNode>();
            }
        }

        /// <summary>
        /// Delete tables in the database.
        /// </summary>
        public void DeleteTables()
        {
            lock (syncLock)
            {
                ipAddress2NetworkNode = new Dictionary<IPAddress, NetworkNode>();
            }
        }
    }
}
