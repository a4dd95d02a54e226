/*
 * Discovers network nodes from Active Directory. StartDiscovery queries each configured search
 * container, first with each Active Directory credential in turn and, if none yields objects, with
 * a null credential. Each object found is queued on a worker thread pool. There DoADWorkItem
 * completes it through GetAttributeObject, resolves a missing print-queue address through DNS and
 * adds a NetworkNode to a shared collection under a lock. FilterPrintQueues then merges
 * print-queue nodes that share an IP address. syncRoot serialises runs on one instance, and
 * DiscoveryState is checked throughout so that, once it leaves Running, StartDiscovery returns
 * null.
 */
using System;
using System.Collections.Generic;
using System.DirectoryServices;
using System.Net;
using System.Threading;
using IXVEVO.Imaging.Wjp.Communication.Protocol.ActiveDirectory;
using IXVEVO.Imaging.Wjp.Communication.Protocol.Dns;
using IXVEVO.Imaging.Wjp.Core.Framework;
using IXVEVO.Imaging.Wjp.Core.Framework.Utility;
using IXVEVO.Imaging.Wjp.Discovery.Client;
using IXVEVO.Imaging.Wjp.Discovery.Library;
using IXVEVO.Imaging.Wjp.Discovery.Manager;
using IXVEVO.Imaging.Wjp.Sdk.Core.Framework;

namespace IXVEVO.Imaging.Wjp.Discovery.Methods
{
    public class DiscoveryMethodActiveDirectoryComponent : AbstractDiscoveryMethod
    {
        
        #region Private Variables

        /// <summary>
        /// Static, so every new instance reassigns the one tracer shared by all instances.
        /// </summary>
        private static ITracer Tracer;

        /// <summary>
        /// Locked for a whole StartDiscovery run, so overlapping calls on one instance run one
        /// after another.
        /// </summary>
        private readonly object syncRoot = new object();
        private DiscoverySettingsActiveDirectory defaultSettings;
        private IActiveDirectory iAD;
        private IDns dns;
        private PerformanceTuningSettings performanceSettings;
        /// <summary>
        /// nodesDiscovered and percentComplete are written by the discovery thread and read through
        /// the properties while a run is in progress.
        /// </summary>
        private int nodesDiscovered;
        private int percentComplete;
        /// <summary>
        /// Used as the configuration section name when reading the worker thread count from
        /// performanceSettings.
        /// </summary>
        private string name = COMPONENT_NAME;
        private ProtocolHelper protocolHelper;
        
        #endregion


        #region Constructor

        public DiscoveryMethodActiveDirectoryComponent(IActiveDirectory iAD,  IDns dns,
            IDiscoveryManagerPlus discoveryManagerPlus, IEventRouter eventRouter,
            PerformanceTuningSettings performanceSettings)
            : base(discoveryManagerPlus, eventRouter)
        {           
            Guard.ArgumentNotNull(iAD, "iAD");
            Guard.ArgumentNotNull(dns, "dns");
            Guard.ArgumentNotNull(discoveryManagerPlus, "discoveryManagerPlus");
            Guard.ArgumentNotNull(eventRouter, "eventRouter");
            Guard.ArgumentNotNull(performanceSettings, "performanceSettings");


            this.iAD = iAD;
            this.dns = dns;
            this.performanceSettings = performanceSettings;
            name = COMPONENT_NAME;
            // ProtocolHelper is only used by DoADWorkItem to tell IPv6 addresses from the rest.
            protocolHelper = new ProtocolHelper();

            Tracer = InstrumentationFactory.CreateTracer(typeof(DiscoveryMethodActiveDirectoryComponent));
            this.OnStart();
        }

        #endregion

        #region Public Override Methods and Properties

        public override string MethodName
        {
            get
            {
                return COMPONENT_NAME;
            }
        }

        /// <summary>
        /// All Read/Write access to an Active Directory DiscoverySettings object.
        /// </summary>
        public override DiscoverySettings DefaultDiscoverySettings
        {
            get
            {
                return this.defaultSettings;
            }
            set
            {
                // The cast throws InvalidCastException for settings of any other DiscoverySettings
                // type, while null is stored as is.
                this.defaultSettings = (DiscoverySettingsActiveDirectory)value;
            }
        }

        /// <summary>
        /// Number of nodes discovered at a certain point of time. Updated every 500ms.
        /// </summary>
        public override int NodesDiscovered
        {
            get
            {
                return this.nodesDiscovered;
                
            }
        }

        /// <summary>
        /// Returns the percent complete of the discovery operation.
        /// </summary>
        public override int PercentComplete
        {
            get
            {
                return percentComplete;
                
            }
        }

        /// <summary>
        /// This method will start an Active Directory discovery operation.
        /// </summary>
        /// 
        /// <param name="settings">Settings to use during the discovery.</param>
        /// 
        /// <returns>A collection of NetworkNode objects. Null will be returned in the event that the discovery was stopped.</returns>
        /// 
        /// <remarks> At the end of a discovery operation, the PercentComplete member will be set to 100.</remarks>
        public override NetworkNodeCollection StartDiscovery(DiscoverySettings settings, CredentialList credentials)
        {
            #region Guard Clauses

            Tracer.Debug("StartDiscovery - ENTRY");

            if (settings == null)
            {
                const string message = "Discovery Settings cannot be null";
                Tracer.Debug("StartDiscovery - Discovery Settings cannot be null");
                throw new DiscoveryException(message);
            }

            // Only DiscoverySettingsActiveDirectory is accepted, because its Containers and
            // ManagedUnitType drive the search and the node type.
            var discoverySettingsActiveDirectory = settings as DiscoverySettingsActiveDirectory;
            if (discoverySettingsActiveDirectory == null)
            {
                const string message = "settings is not of Type DiscoverySettingsActiveDirectory";
                Tracer.Debug("StartDiscovery - settings is not of Type DiscoverySettingsActiveDirectory");
                throw new DiscoveryException(message);
            }

            #endregion

            // Running is set inside the lock, so a second caller waits here and then starts over
            // with both counters reset to zero. Every early null return below leaves the lock
            // without setting Stopped or 100 percent; only a completed run does that.
            lock (this.syncRoot)
            {
                SetDiscoveryState(MethodState.Running);

                this.nodesDiscovered = 0;
                this.percentComplete = 0;

                // Stays null until some search returns a collection. That null is what triggers
                // the null-credential pass below.
                ADObjectCollection adObjects = null;

                // Credentials are tried in list order, and non-Active-Directory credentials are
                // skipped. The first credential that produces objects ends the search, so later
                // credentials are not used.
                if (credentials != null)
                {
                    foreach (Credential credential in credentials)
                    {
                        var adCreds = credential as ActiveDirectoryCredential;
                        if (adCreds != null)
                        {
                            #region DiscoveryState != MethodState.Running   -   Count containers in SearchSettings

                            // Stop checks sit before each credential, each container and each
                            // object found, so a stop is noticed within about one directory query.
                            if (DiscoveryState != MethodState.Running)
                            {
                                Tracer.Debug("StartDiscovery - Discovery stopped - return 1");
                                return null;
                            }
                            #endregion
                            foreach (
                                ADSearchContainer searchContainer in discoverySettingsActiveDirectory.Containers)
                            {                             
                                try
                                {
                                    #region DiscoveryState != MethodState.Running   -   each container in SearchSettings

                                    if (DiscoveryState != MethodState.Running)
                                    {
                                        Tracer.Debug("StartDiscovery - Discovery stopped - return 2");
                                        return null;
                                    }
                                    #endregion
                                    // Computer searches get a UserAccountControlDisabled attribute
                                    // with value "2" on the container's own filter. The caller's
                                    // settings are therefore changed in place, and SetAttribute
                                    // runs again on each pass.
                                    if (searchContainer.ClassType == ADClassType.Computer)
                                    {
                                        searchContainer.SearchFilter.Attributes.SetAttribute(new ADAttribute(ADAttributeType.UserAccountControlDisabled, "2"));
                                    }

                                    // When one container's search fails, whether by authentication
                                    // or another AD error, the catches below log it and the next
                                    // container is tried with the same credential.
                                    ADObjectCollection tempAdObjects = this.iAD.GetObjects(searchContainer.ClassType, searchContainer.SearchFilter, adCreds, searchContainer.Scope);
                                 
                                    if (tempAdObjects != null)
                                    {
                                        if (adObjects == null)
                                        {
                                            adObjects = new ADObjectCollection();
                                        }

                                        #region DiscoveryState != MethodState.Running   -   each temporary AdObject

                                        foreach (ADObject adObject in tempAdObjects)
                                        {
                                            if (DiscoveryState != MethodState.Running)
                                            {
                                                Tracer.Debug("StartDiscovery - Discovery stopped - return 3");
                                                return null;
                                            }
                                            #endregion
                                            // Recording the credential lets GetAttributeObject
                                            // re-read this object later with the same account.
                                            adObject.ADCred = adCreds;
                                            if (adObject.ObjectClass == null)
                                            {
                                                // Objects without a class take the container's class
                                                // type name. DoADWorkItem and FilterPrintQueues
                                                // later compare that name, lower-cased, against
                                                // "computer" and "printqueue".
                                                adObject.ObjectClass = searchContainer.ClassType.ToString();
                                            }
                                            adObjects.Add(adObject);
                                        }

                                    }
                                }
                                catch (ActiveDirectoryAuthenticationException e)
                                {
                                    //do nothing - search is being done by all credentials. some are expected to fail
                                    Tracer.Warning("StartDiscovery - caught ActiveDirectoryAuthenticationException", e);
                                }
                                catch (ADException e)
                                {
                                    //do nothing - search is being done by all credentials. some are expected to fail
                                    Tracer.Warning("StartDiscovery - caught ADException",e);
                                }
                            }
                            // Breaks on the first credential that produced a collection, even an
                            // empty one, since adObjects is created whenever GetObjects returns
                            // non-null.
                            if (adObjects != null)
                            {
                                break;
                            }
                        }
                    }
                }

                // The second pass repeats the container loop with a null credential. It runs when
                // there were no credentials, none was an ActiveDirectoryCredential, or all their
                // searches returned null or failed. Objects found here keep whatever ADCred they
                // already carry.
                if (adObjects == null)
                {
                    Tracer.Debug("StartDiscovery - Credentials failed or no AD Objects Found. Try Default Credentials");

                    #region DiscoveryState != MethodState.Running   -   Count containers in SearchSettings

                    if (DiscoveryState != MethodState.Running)
                    {
                        Tracer.Debug("StartDiscovery - Discovery stopped - return 4");
                        return null;
                    }
                    #endregion
                    foreach (ADSearchContainer searchContainer in discoverySettingsActiveDirectory.Containers)
                    {
                        try
                        {
                            #region DiscoveryState != MethodState.Running   -   each container in SearchSettings

                            if (DiscoveryState != MethodState.Running)
                            {
                                Tracer.Debug("StartDiscovery - Discovery stopped - return 5");
                                return null;
                            }
                            #endregion
                            if (searchContainer.ClassType == ADClassType.Computer)
                            {
                                searchContainer.SearchFilter.Attributes.SetAttribute(new ADAttribute(ADAttributeType.UserAccountControlDisabled, "2"));
                            }

                            ADObjectCollection tempAdObjects = this.iAD.GetObjects(searchContainer.ClassType, searchContainer.SearchFilter, null, searchContainer.Scope);
                            if (tempAdObjects != null)
                            {
                                if (adObjects == null)
                                {
                                    adObjects = new ADObjectCollection();
                                }

                                #region DiscoveryState != MethodState.Running   -   each temporary AdObject

                                foreach (ADObject adObject in tempAdObjects)
                                {
                                    if (DiscoveryState != MethodState.Running)
                                    {
                                        Tracer.Debug("StartDiscovery - Discovery stopped - return 6");
                                        return null;
                                    }
                                    #endregion
                                    if (adObject.ObjectClass == null)
                                    {
                                        adObject.ObjectClass = searchContainer.ClassType.ToString();
                                    }
                                    adObjects.Add(adObject);
                                }
                            }
                        }
                        catch (ActiveDirectoryAuthenticationException e)
                        {
                            //do nothing - search is being done by all credentials. some are expected to fail
                            Tracer.Warning("StartDiscovery - caught ActiveDirectoryAuthenticationException", e);
                        }
                        catch (ADException e)
                        {
                            //do nothing - search is being done by all credentials. some are expected to fail
                            Tracer.Warning("StartDiscovery - caught ADException", e);
                        }
                    }
                }

                // Returned as an empty collection, not null, when no objects were found.
                NetworkNodeCollection nodes = new NetworkNodeCollection();
                if (adObjects != null && adObjects.Count > 0)
                {
                    // The thread count comes from the ActiveDirectoryResolutionThread item of this
                    // component's performance settings, defaulting to 100. The pool is disposed
                    // once the wait loop below ends, whether it finished or was broken by a stop.
                    using (
                        var workerPool =
                            new PerformanceWorkerThreadPool(
                                performanceSettings.GetIntConfigItem(this.name, "ActiveDirectoryResolutionThread", 100),
                                "ActiveDirectoryResolutionThread"))
                    {
                        foreach (ADObject adObject in adObjects)
                        {
                            #region DiscoveryState != MethodState.Running   -   each AdObject

                            if (DiscoveryState != MethodState.Running)
                            {
                                Tracer.Debug("StartDiscovery - Discovery stopped - return 7");
                                return null;
                            }
                            #endregion
                            // Queuing pauses in 1-second steps while more than 2048 items are
                            // waiting, so the queue stays near that size for large directories.
                            while (workerPool.NumWorkItemsInQueue > 2048)
                            {
                                #region DiscoveryState != MethodState.Running   -   while thread queue count high

                                if (DiscoveryState != MethodState.Running)
                                {
                                    Tracer.Debug("StartDiscovery - Discovery stopped - return 8");
                                    return null;
                                }
                                #endregion
                                Thread.Sleep(1000);
                            }

                            // All work items share the one nodes collection, which DoADWorkItem
                            // adds to under a lock on that collection.
                            var resolutionData = new ADResolutionData(nodes, adObject,
                                                                      discoverySettingsActiveDirectory.ManagedUnitType);
                            workerPool.QueueUserWorkItem(this.DoADWorkItem, resolutionData);
                            // Progress is nodes finished over objects found. With 50 nodes added
                            // out of 200 objects, x is 25.0 and percentComplete is 25. Objects
                            // whose work item fails add no node, so the figure can stay below 100
                            // until the end of the run sets it.
                            double x = (((double)nodes.Count) / ((double)adObjects.Count)) * 100.0;
                            this.percentComplete = (int)x;
                            this.nodesDiscovered = nodes.Count;
                        }

                        // Polls every 500 ms until WaitForAllItems reports completion, refreshing
                        // progress each time. A stop breaks out here and becomes a null return
                        // once the pool is disposed.
                        do
                        {
                            #region DiscoveryState != MethodState.Running   -   while waiting for all items

                            if (DiscoveryState != MethodState.Running)
                            {
                                break;
                            }
                            #endregion
                            double x = (((double)nodes.Count) / ((double)adObjects.Count)) * 100.0;
                            this.percentComplete = (int)x;
                            nodesDiscovered = nodes.Count;
                        } while (!workerPool.WaitForAllItems(500));
                    }
                    if (DiscoveryState != MethodState.Running)
                    {
                        Tracer.Debug("StartDiscovery - Discovery stopped - return 9");
                        return null;
                    }
                    // A null result means a stop was seen inside the filter.
                    nodes = FilterPrintQueues(nodes);
                    if (nodes == null)
                    {
                        Tracer.Debug("StartDiscovery - Discovery stopped - return 10");
                        return null;
                    }
                    // Recounted after filtering, because merged print queues and dropped nodes
                    // shrink the list.
                    nodesDiscovered = nodes.Count;
                }

                percentComplete = 100;
                SetDiscoveryState(MethodState.Stopped);

                Tracer.Debug("StartDiscovery - EXIT");

                return nodes;
            }
        }
        #endregion

        /// <summary>
        /// Sets the IAD Component.
        /// </summary>
        /// <param name="adComponent">Active Directory Component to set.</param>
        public void SetADComponent(IActiveDirectory adComponent)
        {
            // A null argument is ignored and the current component kept.
            if (adComponent != null)
            {
                this.iAD = adComponent;
            }
        }

        /// <summary>
        /// Splits nodes into print queues that have an IP address and everything else, merges print
        /// queues that share an IP, and returns the other nodes followed by the merged queues.
        /// Nodes with null AdObjects, and print queues without an IP, are dropped. Only the first
        /// ADObject of each node is inspected; DoADWorkItem creates each node with exactly one.
        /// </summary>
        private NetworkNodeCollection FilterPrintQueues(NetworkNodeCollection nodes)
        {
            NetworkNodeCollection filteredList = new NetworkNodeCollection();
            NetworkNodeCollection printQueues = new NetworkNodeCollection();

            foreach (NetworkNode node in nodes)
            {
                #region DiscoveryState != MethodState.Running   -   each node

                if (DiscoveryState != MethodState.Running)
                {
                    // Null signals a stop to the caller, which then returns null itself.
                    return null;
                }
                #endregion
                if (node.AdObjects != null)
                {
                    ADObject attributeObject = node.AdObjects[0];
                    
                    // Class names are lower-cased first, so any casing of printqueue matches.
                    if (attributeObject.ObjectClass.ToLower().Equals("printqueue"))
                    {
                        if (attributeObject.IpAddress != null)
                        {
                            printQueues.Add(node);
                        }
                    }
                    else
                    {
                        filteredList.Add(node);
                    }
                }
            }

            // get list of GUIDs for each IP address in Print Queues list
            bool printQueuesAllChecked = false;
            // Each pass stops at the first matching pair, because printQueues cannot be modified
            // while it is being enumerated. The outer loop then rescans from the start until a
            // full pass finds no pair. For queues A, B and C on one IP, pass 1 moves B's object
            // into A and removes B, pass 2 does the same with C, and pass 3 finds nothing and
            // ends.
            while (!printQueuesAllChecked)
            {
                printQueuesAllChecked = true;
                #region Loop through Print Queues

                foreach (NetworkNode pqNode in printQueues)
                {
                    #region DiscoveryState != MethodState.Running   -   each print queue node

                    if (DiscoveryState != MethodState.Running)
                    {
                        return null;
                    }
                    #endregion
                    ADObject tempAdObjectFirst = pqNode.AdObjects[0];
                    bool moveToNextNode = false;
                    foreach (NetworkNode pqNodeNested in printQueues) // look for matching IP addresses
                    {
                        #region DiscoveryState != MethodState.Running   -   each print queue nested node

                        if (DiscoveryState != MethodState.Running)
                        {
                            return null;
                        }
                        #endregion
                        ADObject tempAdObjectSecond = pqNodeNested.AdObjects[0];
                        // The inner loop also meets pqNode itself, and the ADObject Equals check
                        // keeps a node from matching itself. Only the first object of each node is
                        // compared, so objects already merged are carried along but not compared
                        // again.
                        if (tempAdObjectFirst.IpAddress.Equals(tempAdObjectSecond.IpAddress) &&
                            !tempAdObjectFirst.Equals(tempAdObjectSecond))
                        {
                            moveToNextNode = true;
                            printQueuesAllChecked = false;
                            pqNode.AdObjects.Add(tempAdObjectSecond); // add adObjectGuid
                            printQueues.Remove(pqNodeNested);
                            break;
                        }
                    }
                    if (moveToNextNode)
                        break;
                }
                #endregion
            }

            // Merged print queues are placed after all other nodes in the result.
            foreach (NetworkNode pqNode in printQueues)
            {
                #region DiscoveryState != MethodState.Running   -   each print queue node in final list

                if (DiscoveryState != MethodState.Running)
                {
                    return null;
                }
                #endregion
                filteredList.Add(pqNode);
            }

            return filteredList;
        }


        /// <summary>
        /// Browsing AD on Object Level to Read all Attributes
        /// </summary>
        private ADObject GetAttributeObject(ADObject adObj)
        {
            // Any class other than computer or printqueue maps to TrustedDomain, which never
            // triggers the re-read below, so such objects come back unchanged.
            ADClassType type = ADClassType.TrustedDomain;
            if (adObj.ObjectClass.ToLower().Equals("computer"))
            {
                type = ADClassType.Computer;
            }
            else if (adObj.ObjectClass.ToLower().Equals("printqueue"))
            {
                type = ADClassType.PrintQueue;
            }

            ADObject retObject = adObj;

            // A re-read happens only when the attribute DoADWorkItem needs is missing: PortName
            // for print queues, Name for computers.
            if ((type == ADClassType.PrintQueue && adObj.Attributes.GetAttribute(ADAttributeType.PortName) == null)
                || (type == ADClassType.Computer && adObj.Attributes.GetAttribute(ADAttributeType.Name) == null))
            {
                // Only global catalog paths are re-read, by switching the prefix to LDAP: and
                // fetching the object itself at base scope with referral chasing. The rewritten
                // AdsPath stays on the original object even if the fetch fails. Any fetch error
                // leaves the original object as the result.
                if (adObj.AdsPath.Contains("GC:"))
                {
                    adObj.AdsPath = adObj.AdsPath.Replace("GC:", "LDAP:");

                    try
                    {
                        retObject = this.iAD.GetObject(type,
                                            new ADSearchFilter(adObj.AdsPath),
                                            adObj.ADCred,
                                            SearchScope.Base,
                                            ReferralChasingOption.All);
                    }
                    catch (Exception)
                    {
                    }
                }
            }

            return retObject;
        }


        /// <summary>
        /// Collects ADObject, matches them to an IP and adds IP and ADObject to NetworkNOde
        /// The IP Address is determined from DNS if necessary ADDR is not found in the AD Object Attibutes.
        /// </summary>
        private void DoADWorkItem(object data)
        {
            // Runs on a pool thread for one ADObject and adds at most one node. Any exception is
            // logged and the object is skipped, so the pool never sees it.
            try
            {
                var adResolutionData = (ADResolutionData)data;
                var nodeList = adResolutionData.NodeList;
                var adObject = adResolutionData.AdObject;
                // Items still queued when the pool shuts down return without adding a node.
                if (WorkerThreadPool.IsShuttingDown)
                {
                    return;
                }

                // get info for AD object
                ADObject attributeObject = GetAttributeObject(adObject);

                var networkNode = new NetworkNode();
                if (attributeObject.ObjectClass != null)
                {
                    // Print queues without an address get one from a DNS lookup of their
                    // DnsHostName attribute. Only the first address returned is used, and a lookup
                    // error leaves the address null.
                    if (attributeObject.ObjectClass.ToLower().Equals(ADClassType.PrintQueue.ToString().ToLower()) &&
                        attributeObject.IpAddress == null)
                    {
                        ADAttribute attribute = attributeObject.Attributes.GetAttribute(ADAttributeType.DnsHostName);
                        if (attribute != null)
                        {
                            string dnsName = attribute.Value;
                            IPHostEntry entry = null;
                            try
                            {
                                entry = this.dns.GetHostEntry(dnsName);
                                if (entry != null)
                                {
                                    attributeObject.IpAddress = entry.AddressList[0];
                                }
                            }
                            catch (Exception)
                            {
                            }
                        }
                    }
                }

                IPAddress addr = attributeObject.IpAddress;
                // IPv6 addresses go to AddressIpv6Other. Anything else, including a null address,
                // goes to AddressIpv4, so an object without an address still yields a node, with a
                // null IPv4 address.
                if (addr != null && protocolHelper.IsValidIPv6Address(addr.ToString()))
                {
                    networkNode.AddressIpv6Other = addr;
                }
                else 
                {
                    networkNode.AddressIpv4 = addr;
                }
                
                if (attributeObject.ObjectClass != null)
                {
                    if (attributeObject.ObjectClass.ToLower().Equals(ADClassType.Computer.ToString().ToLower()))
                    {
                        ADAttribute attribute = attributeObject.Attributes.GetAttribute(ADAttributeType.Name);
                        if (attribute != null)
                        {
                            networkNode.Hostname = attribute.Value;
                        }
                    }
                }

                networkNode.TimeDiscoveredFirst = DateTime.Now;
                networkNode.DiscoveryMethods.Add(this.MethodName);
                networkNode.ManagedUnitType = adResolutionData.ManagedUnitType;
                // The AD path and a one-element AdObjects collection are stored here, and
                // FilterPrintQueues later reads that element through index 0.
                networkNode.Data = attributeObject.AdsPath;
                var adObjects = new ADObjectCollection();
                adObjects.Add(attributeObject);
                networkNode.AdObjects = adObjects;

                // Many workers add to the same collection, so each Add is done under a lock on
                // that collection.
                lock (nodeList)
                {
                    nodeList.Add(networkNode);
                }

            }
            catch (Exception e)
            {
                Tracer.Warning("DoADWorkItem() - An error occurred in DoADWorkItem", e);
            }
        }

        /// <summary>
        /// Also returned by MethodName, so every node this component creates names it with this
        /// text in DiscoveryMethods.
        /// </summary>
        public static String COMPONENT_NAME = "Active Directory";

        /// <summary>
        /// Bundles the shared node list, the object to resolve and the managed unit type into the
        /// single state object that QueueUserWorkItem passes to DoADWorkItem.
        /// </summary>
        private class ADResolutionData
        {
            public ADResolutionData(NetworkNodeCollection nodeList, ADObject adObject, Type managedUnitType)
            {
                this.nodeList = nodeList;
                this.adObject = adObject;
                this.managedUnitType = managedUnitType;
            }

            public NetworkNodeCollection NodeList
            {
                get { return this.nodeList; }
            }

            public ADObject AdObject
            {
                get { return this.adObject; }
            }

            public Type ManagedUnitType
            {
                get { return this.managedUnitType; }
            }

            private NetworkNodeCollection nodeList;
            private ADObject adObject;
            private Type managedUnitType;
        }
    }

}
