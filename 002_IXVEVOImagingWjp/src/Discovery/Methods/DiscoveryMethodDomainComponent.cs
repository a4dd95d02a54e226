using System;
using System.Collections.Generic;
using IXVEVO.Imaging.Wjp.Discovery.Client;
using IXVEVO.Imaging.Wjp.Core.Framework;
using IXVEVO.Imaging.Wjp.Core.Framework.Utility;
using IXVEVO.Imaging.Wjp.Communication.Protocol.NetApi;
using IXVEVO.Imaging.Wjp.Sdk.Core.Framework;
using IXVEVO.Imaging.Wjp.Discovery.Library;
using IXVEVO.Imaging.Wjp.Communication.Protocol.ActiveDirectory;

namespace IXVEVO.Imaging.Wjp.Discovery.Methods
{
    /// <summary>
    /// Discovery method that enumerates the domains of Windows machines on the network.
    /// </summary>
    public class DiscoveryMethodDomainComponent : AbstractDiscoveryMethod
    {
        /// <summary>
        /// Friendly name of this discovery method.
        /// </summary>
        public static string COMPONENT_NAME = "Domain";

        static ITracer Tracer = InstrumentationFactory.CreateTracer(typeof(DiscoveryMethodDomainComponent));

        /// <summary>
        /// Discovery settings for this discovery method instance.
        /// </summary>
        private DiscoverySettingsDomain defaultSettings = null;

        /// <summary>
        /// Value for property NodesDiscovered
        /// </summary>
        private int nodesDiscovered = 0;

        /// <summary>
        /// Value for property PercentComplete
        /// </summary>
        private int percentComplete = 0;

        /// <summary>
        /// Synchronization object.
        /// </summary>
        private object syncRoot = new object();

        /// <summary>
        /// Reference to the NetApi component registered by the discovery manager.
        /// </summary>
        private INetApi netApi;

        /// <summary>
        /// Initializes new instance of DiscoveryMethodDomainComponent.
        /// </summary>
        /// <param name="discoveryManagerPlus">Internal copy of the discovery manager that registers this protocol.</param>
        /// <param name="eventRouter">Used to route events to all prties that have subscribed to them.</param>
        /// <param name="netApi">Service to get domains for Windows machines on a network</param>
        public DiscoveryMethodDomainComponent(IDiscoveryManagerPlus discoveryManagerPlus, IEventRouter eventRouter, INetApi netApi)
            : base(discoveryManagerPlus, eventRouter)
        {
            // A null service is rejected here so that StartDiscovery never has to check netApi
            // before calling NetServerEnum.
            Guard.ArgumentNotNull(netApi, "netApi");
            this.netApi = netApi;

            // Runs last, after netApi is assigned, so that anything OnStart triggers already sees
            // a complete instance.
            OnStart();
        }

        /// <summary>
        /// This discovery method's user-readable name.
        /// Invariant - must not be null.
        /// </summary>
        public override string MethodName
        {
            get { return COMPONENT_NAME; }
        }

        /// <summary>
        /// User's default settings or the method's recommended settings.
        /// </summary>
        public override DiscoverySettings DefaultDiscoverySettings
        {
            get
            {
                return this.defaultSettings;
            }
            set
            {
                // The cast throws InvalidCastException for settings of any other type, and a null
                // value is stored as null.
                defaultSettings = (DiscoverySettingsDomain)value;
            }
        }

        /// <summary>
        /// Number of nodes discovered thus far.
        /// </summary>
        public override int NodesDiscovered
        {
            get
            {
                return nodesDiscovered;
            }
        }

        /// <summary>
        /// Percentage 0-100 of overall discovery task complete.
        /// </summary>
        public override int PercentComplete
        {
            get
            {
                return percentComplete;
            }
        }

        /// <summary>
        /// Begin the discovery of Windows resources. 
        /// Preconditions - settings must be DiscoverySettingsDomain type.
        /// Postconditions - returns null when nothing was found or discovery was stopped.
        /// </summary>
        /// <param name="settings">Must be DiscoverySettingsDomain type to initiate the discovery.</param>
        /// <param name="credentials">User-specified credentials to use in setting up the discovery. Can be null.</param>
        /// <returns>Collection of NetworkNode objects, or null.</returns>
        public override NetworkNodeCollection StartDiscovery(DiscoverySettings settings, CredentialList credentials)
        {
            Tracer.Debug("StartDiscovery - ENTRY");
            DiscoverySettingsDomain discoverySettings = settings as DiscoverySettingsDomain;
            if (discoverySettings == null)
            {
                Tracer.Debug("StartDiscovery - Settings must be Domain settings.");
                throw new DiscoveryException("Settings must be Domain settings.");
            }

            // A null container list yields null rather than an empty collection, and the discovery
            // state is never set to Running.
            if (discoverySettings.Containers == null)
            {
                Tracer.Debug("StartDiscovery - DiscoverySettingsDomain.Contains was NULL. Returning NULL.");
                return null;
            }

            // Stays null unless at least one domain name is found, so callers must treat null as
            // "nothing found" as well as "stopped".
            NetworkNodeCollection nodes = null;
            //we will synchronize the next entire block of code.
            lock (syncRoot)
            {
                //min required set here for our current implementation
                SetDiscoveryState(MethodState.Running);
                nodesDiscovered = 0;
                percentComplete = 0;

                int domainCount = 0;
                List<string> foundDomains = new List<string>();

                foreach (ADSearchContainer container in discoverySettings.Containers)
                {
                    // Stop checks sit at the top of every loop, so a stop request takes effect
                    // between containers, servers and domains. Each of them returns null and
                    // discards any partial results.
                    if (DiscoveryState != MethodState.Running)
                    {
                        Tracer.Debug("StartDiscovery - Discovery stopped - return 1");
                        return null;
                    }

                    domainCount++;

                    string searchRoot = container.SearchFilter.SearchRoot;
                    //if a fully-qualified path was handed to us, extract the server name or just use it
                    searchRoot = GetUnqualifiedName(GetDomainString(searchRoot));


                    ServerInfo101[] info = null;
                    try
                    {
                        // A failure is logged and treated like an empty result, so one unreachable
                        // domain does not end the scan of the other containers.
                        info = netApi.NetServerEnum(ServerType.SV_TYPE_ALL, searchRoot);
                    }
                    catch (Exception e)
                    {
                        Tracer.Error("StartDiscovery - NetServerEnum threw an Exception", e);
                    }

                    // With a single container the percentage stays at 0 until the final assignment
                    // of 100. With 4 containers it goes 25, 50, 75, 100.
                    if (discoverySettings.Containers.Count > 1)
                    {
                        double percentCompleted = ((double)domainCount / (double)discoverySettings.Containers.Count) * 100;
                        percentComplete = (int)percentCompleted;
                    }

                    if (info != null)
                    {
                        foreach (ServerInfo101 server in info)
                        {
                            if (DiscoveryState != MethodState.Running)
                            {
                                Tracer.Debug("StartDiscovery - Discovery stopped - return 2");
                                return null;
                            }

                            if (server.Sv101Name != null)
                            {
                                // The comparison is exact and case-sensitive, so names that differ
                                // only in case are both kept.
                                if (!foundDomains.Contains(server.Sv101Name))
                                {
                                    foundDomains.Add(server.Sv101Name);
                                }
                            }
                            // Reports the number of distinct names so far, not the number of
                            // servers returned.
                            nodesDiscovered = foundDomains.Count;
                        }
                    }
                }
                //finally, fetch each domain and save to our nodes list
                if (foundDomains.Count > 0)
                {
                    foreach (string domain in foundDomains)
                    {
                        if (DiscoveryState != MethodState.Running)
                        {
                            Tracer.Debug("StartDiscovery - Discovery stopped - return 3");
                            return null;
                        }

                        NetworkNode node = new NetworkNode();

                        node.Hostname = domain;
                        // Local time, set when the node is built after all enumeration has
                        // finished, not when the name was first seen.
                        node.TimeDiscoveredFirst = System.DateTime.Now;
                        node.DiscoveryMethods.Add(this.MethodName);
                        node.ManagedUnitType = discoverySettings.ManagedUnitType;

                        if (nodes == null)
                        {
                            nodes = new NetworkNodeCollection();
                        }
                        nodes.Add(node);
                    }
                }
            }

            //we're done
            percentComplete = 100;

            // These steps run outside the lock, so a concurrent run could observe or overwrite the
            // counters.
            if (nodes != null)
            {
                nodesDiscovered = nodes.Count;
            }
            else
            {
                nodesDiscovered = 0;
            }

            Tracer.Debug("StartDiscovery - EXIT");
            return nodes;
        }

        /// <summary>
        /// Gets the domain string from an ADsPath.
        /// Ipv4\ADSPath: LDAP://DC=My-Domain,DC=net - returns My-Domain  
        /// Ipv6\ADSPath: LDAP://[2001:0db8:0a0b:12f0:0000:0000:0000:0001]/DC=My-Domain,DC=net - returns My-Domain as well.  
        /// </summary>
        /// <param name="adsPath">LDAP path to query</param>
        /// <returns>NULL value if error, otherwise the first domain component of the path</returns>
        private string GetDomainString(string adsPath)
        {
            if (adsPath == null)
            {
                return null;
            }

            string domain = null;

            try
            {
                // Input without an LDAP prefix, such as a bare domain name, is returned unchanged
                // for GetUnqualifiedName to shorten.
                if (!adsPath.ToUpper().StartsWith("LDAP"))
                {
                    return adsPath;
                }

                //IP V4 & v6

                //IP v4 example - LDAP://DC=My-Domain,DC=net
                int iDCLoc = adsPath.ToLower().IndexOf("dc=");
                if (iDCLoc != -1)
                {
                    // Skips past "dc=" to the value. The search is case-insensitive because the
                    // index is found on the lowercased copy, and the indices line up since ToLower
                    // keeps the length.
                    iDCLoc = iDCLoc + 3;
                    int iDotLoc = adsPath.IndexOf(',', iDCLoc);
                    if (iDotLoc == -1)
                    {
                        domain = adsPath.Substring(iDCLoc);
                    }
                    else
                    {
                        domain = adsPath.Substring(iDCLoc, iDotLoc - iDCLoc);
                    }
                }
                //no domain component: take the server part, e.g. LDAP://[2001:0db8:0a0b:12f0:0000:0000:0000:0001]/
                else
                {
                    // For a bracketed IPv6 host the slash search starts after "//", so colons
                    // inside the brackets do not matter. The whole bracketed host is returned.
                    int iDoubleSlashLoc = adsPath.IndexOf("//");
                    if (iDoubleSlashLoc != -1)
                    {
                        iDoubleSlashLoc = iDoubleSlashLoc + 2;
                        int iSlashLoc = adsPath.IndexOf("/", iDoubleSlashLoc);
                        if (iSlashLoc == -1)
                        {
                            domain = adsPath.Substring(iDoubleSlashLoc);
                        }
                        else
                        {
                            domain = adsPath.Substring(iDoubleSlashLoc, iSlashLoc - iDoubleSlashLoc);
                        }
                    }
                }

            }
            catch (Exception e)
            {
                Tracer.Error("GetDomainString() - Exception caught", e);
            }

            // Stays null for an "LDAP" path with neither "dc=" nor "//", and NetServerEnum is then
            // called with a null domain.
            return domain;
        }

        /// <summary>
        /// this is a simple routine, since we know we're operating on a Windows domain.
        /// </summary>
        /// <param name="name">Name of the domain</param>
        /// <returns>Short name for the domain</returns>
        private string GetUnqualifiedName(string name)
        {
            if (name == null)
            {
                return null;
            }

            string shortDomainName = null;
            try
            {
                int index = 0;
                // Takes only the first label, for example "sales.corp.net" gives "sales". A name
                // starting with a dot gives an empty string.
                index = name.IndexOf(".");
                if (index != -1)
                {
                    shortDomainName = name.Substring(0, index);
                }
                else
                {
                    shortDomainName = name;
                }
            }
            catch (Exception e)
            {
                Tracer.Error("GetUnqualifiedName() - Exception caught", e);
            }
            return shortDomainName;
        }
    }
}
