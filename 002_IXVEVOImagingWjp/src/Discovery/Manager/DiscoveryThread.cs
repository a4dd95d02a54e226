namespace IXVEVO.Imaging.Wjp.Discovery.Manager
{
    using System;
    using System.Collections.Generic;
    using System.Net.Sockets;
    using System.Security;
    using System.Threading;
    using IXVEVO.Imaging.Wjp.Core.Framework;
    using IXVEVO.Imaging.Wjp.Core.Framework.Utility;
    using IXVEVO.Imaging.Wjp.Discovery.Client;
    using IXVEVO.Imaging.Wjp.Discovery.Library;
    using IXVEVO.Imaging.Wjp.Sdk.Core.Framework;

    /// <summary>
    ///  Discovery Thread Class : Creates and Manages the Discovery Method Threads
    ///  and Discovery Node Threads
    /// </summary>
    public class DiscoveryThread : IDisposable
    {
        /// <summary>
        /// Syncronization Root for accessing the Node Database
        /// </summary>
        private static object syncRoot = new object();

        /// <summary>
        /// Configuration file name
        /// </summary>
        public static string CONFIG_FILE = DiscoveryManagerComponent.COMPONENT_NAME;

        /// <summary>
        /// Tracing instance
        /// </summary>
        private ITracer tracer;

        /// <summary>
        /// Discovery Settings
        /// </summary>
        private DiscoverySettingsCollection settings;

        /// <summary>
        /// Discovery Methods
        /// </summary>
        private List<IDiscoveryMethod> testMethods;

        /// <summary>
        /// Discovery Resovler Manager
        /// </summary>
        private IResolverManager rm;

        /// <summary>
        /// Discovery Id
        /// </summary>
        private Guid guidDiscovery;
        /// <summary>
        /// User Credentials
        /// </summary>
        internal CredentialList credentials;

        /// <summary>
        /// Performance Tuning Settings
        /// </summary>
        private PerformanceTuningSettings performanceTuningSettings;

        /// <summary>
        /// Number of Resolver Threads
        /// </summary>
        private const int NUM_RESOLVER_THREADS = 10;

        /// <summary>
        /// Number of IP Hostname Resolution Threads
        /// </summary>
        private const int NUM_HOSTNAME_RESOLVER_THREADS = 30;

        /// <summary>
        /// Thread class - executes the Runnable
        /// </summary>
        private Thread discoveryThread;

        /// <summary>
        /// This value indicates the number of available pool threads
        /// </summary>
        private int threadPoolSize = 512;

        /// <summary>
        /// Discovery thread state
        /// </summary>
        private DiscoveryState state = DiscoveryState.Stopped;

        /// <summary>
        /// Indicates whether this instance has been disposed
        /// </summary>
        private bool diposed;

        /// <summary>
        /// Instance of the Event Router
        /// </summary>
        private IEventRouter eventRouter;

        /// <summary>
        /// Instance of the Database
        /// </summary>
        private DbWrapper dbWrapper;

        /// <summary>
        /// Instance of the Dns Resolver
        /// </summary>
        private DnsResolver dnsResolver;

        /// <summary>
        /// OID collection used during resolution
        /// </summary>
        internal IDictionary<string, OidType> oidCollection;

        /// <summary>
        /// Supported device models used during resolution
        /// </summary>
        internal IEnumerable<string> hpSupportedDeviceModelCollection;

        /// <summary>
        /// Gets the discovery settings
        /// </summary>
        public DiscoverySettingsCollection DiscoverySettings
        {
            get
            {
                return this.settings;
            }
        }

        /// <summary>
        /// ThreadPool Size Property
        /// </summary>
        public int ThreadPoolSize
        {
            get { return this.threadPoolSize; }
            set { this.threadPoolSize = value; }
        }

        /// <summary>
        /// Discovery Id Property
        /// </summary>
        public Guid DiscoveryId
        {
            get
            {
                return this.guidDiscovery;
            }
        }

        /// <summary>
        /// Gets or sets the discovery thread state
        /// </summary>
        public DiscoveryState State
        {
            get { return this.state; }
            set { this.state = value; }
        }

        /// <summary>
        /// Object for passing relevent data to the Resovler Threads
        /// </summary>
        internal class ResolverData
        {
            /// <summary>
            /// Holds the List of Resolved Nodes
            /// </summary>
            private NetworkNodeCollection resolvedNodesList;
            /// <summary>
            /// Holds the Discovered Node
            /// </summary>
            private NetworkNode discoveredNode;
            /// <summary>
            /// Holds the User's Credentials
            /// </summary>
            private CredentialList credentials;

            /// <summary>
            /// Gets the ResolvedNodesList Property
            /// </summary>
            public NetworkNodeCollection ResolvedNodesList
            {
                get
                {
                    return this.resolvedNodesList;
                }
            }

            /// <summary>
            /// Gets the DiscoveredNode Property
            /// </summary>
            public NetworkNode DiscoveredNode
            {
                get
                {
                    return this.discoveredNode;
                }
            }

            /// <summary>
            /// Gets the Credentials Property
            /// </summary>
            public CredentialList Credentials
            {
                get
                {
                    return this.credentials;
                }
            }

            /// <summary>
            /// Constructor with Initializations
            /// </summary>
            /// <param name="resolvedNodesList">List of Resolved Nodes</param>
            /// <param name="discoveredNode">Node to Resolve</param>
            /// <param name="credentials">User's Credentials</param>
            public ResolverData(NetworkNodeCollection resolvedNodesList, NetworkNode discoveredNode, CredentialList credentials)
            {
                this.resolvedNodesList = resolvedNodesList;
                this.discoveredNode = discoveredNode;
                this.credentials = credentials;
            }
        }

        /// <summary>
        /// Object for passing relevent data to the IP Hostname Resovler Threads
        /// </summary>
        private class IpHostnameData
        {
            /// <summary>
            /// Holds the Ip Hostname Node
            /// </summary>
            private NetworkNode ipHostnameNode;

            /// <summary>
            /// Gets the Node to perform IP Hostname Resolution Property
            /// </summary>
            public NetworkNode IpHostnameNode
            {
                get
                {
                    return this.ipHostnameNode;
                }
            }

            /// <summary>
            /// Constructor with Initializations
            /// </summary>
            /// <param name="ipHostnameNode">Node to perform IP Hostname Resolution on</param>
            public IpHostnameData(NetworkNode ipHostnameNode)
            {
                this.ipHostnameNode = ipHostnameNode;
            }
        }

        /// <summary>
        /// Initializes a new instance of the DiscoveryThread class
        /// </summary>
        /// <param name="testMethods">List of Discovery Methods</param>
        /// <param name="settings">Discovery Settings</param>
        /// <param name="id">Discovery Id</param>
        /// <param name="credentials">User's Credentials</param>
        /// <param name="eventRouter">Event Router</param>
        /// <param name="resolverMgr">Discovery Resolver Manager</param>
        /// <param name="dnsResolver">Ip Hostname Resolver Instance</param>
        /// <param name="dbWrapper">Discovery Database Instance</param>
        /// <param name="performanceTuningSettings">Performance Tuning Settings</param>
        /// <param name="oidCollection">OID collection used during resolution</param>
        /// <param name="hpSupportedDeviceModelCollection">Supported device models used during resolution</param>
        public DiscoveryThread(List<IDiscoveryMethod> testMethods, DiscoverySettingsCollection settings, Guid id, CredentialList credentials, IEventRouter eventRouter, IResolverManager resolverMgr, DnsResolver dnsResolver, DbWrapper dbWrapper, PerformanceTuningSettings performanceTuningSettings, IDictionary<string, OidType> oidCollection, IEnumerable<string> hpSupportedDeviceModelCollection)
        {
            Guard.ArgumentNotNull(testMethods, "testMethods");
            Guard.ArgumentNotNull(settings, "settings");
            Guard.ArgumentNotNull(credentials, "credentials");
            Guard.ArgumentNotNull(eventRouter, "eventRouter");
            Guard.ArgumentNotNull(resolverMgr, "resolverMgr");
            Guard.ArgumentNotNull(performanceTuningSettings, "performanceTuningSettings");
            Guard.ArgumentNotNull(dbWrapper, "database");
            Guard.ArgumentNotNull(dnsResolver, "dnsResolver");

            this.eventRouter = eventRouter;
            this.rm = resolverMgr;
            this.testMethods = testMethods;
            this.tracer = InstrumentationFactory.CreateTracer(typeof(DiscoveryThread));
            // An empty Guid is rejected because the id tags every node and every event of this
            // discovery.
            if (id.Equals(Guid.Empty))
            {
                throw new DiscoveryException("Invalid Guid: " + id.ToString());
            }

            this.settings = settings;
            this.guidDiscovery = id;
            this.credentials = credentials;
            this.performanceTuningSettings = performanceTuningSettings;
            this.dbWrapper = dbWrapper;
            this.dnsResolver = dnsResolver;
            this.oidCollection = oidCollection;
            this.hpSupportedDeviceModelCollection = hpSupportedDeviceModelCollection;
        }

        /// <summary>
        /// destructor
        /// </summary>
        ~DiscoveryThread()
        {
            this.Dispose(true);
        }

        /// <summary>
        /// IDispose Interface Method. Releases the managed resources
        /// </summary>
        public void Dispose()
        {
            this.Dispose(true);
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// Called back by Dispose() and the destructor
        /// </summary>
        /// <param name="disposing">Indicates whether we are disposing or finalizing</param>
        private void Dispose(bool disposing)
        {
            if (disposing)
            {
                if (!this.diposed)
                {
                    //// Stop and join with discoveryThread so that we don't close the database before
                    //// shuting down the discoveryThread.
                    if (this.discoveryThread != null)
                    {
                        // The join is limited to 2 seconds so that disposing cannot hang on a run
                        // that does not stop.
                        this.State = DiscoveryState.Stopped;
                        if (this.discoveryThread.IsAlive)
                        {
                            this.discoveryThread.Join(2000);
                        }
                    }
                }

                this.diposed = true;
            }
        }

        /// <summary>
        /// Start the discovery thread, throws DiscoveryException if the thread could not be started
        /// </summary>
        public void Start()
        {
            if (this.discoveryThread == null)
            {
                this.discoveryThread = new Thread(this.Run);

                // The discovery id is appended to the thread name so that each run's thread can be
                // told apart in traces.
                this.discoveryThread.Name = typeof(DiscoveryThread).FullName + this.DiscoveryId.ToString();
            }

            // When State is already Running, Start does nothing.
            if (this.State != DiscoveryState.Running)
            {
                try
                {
                    this.discoveryThread.Start();
                }
                catch (ThreadStartException e)
                {
                    this.tracer.Error("ThreadStartException occurred in DiscoveryThread.Start()", e);
                    throw new DiscoveryException("ThreadStartException occurred in DiscoveryThread.Start()", e);
                }
                catch (SecurityException e)
                {
                    this.tracer.Error("SecurityException occurred in DiscoveryThread.Start()", e);
                    throw new DiscoveryException("SecurityException occurred in DiscoveryThread.Start()", e);
                }
                catch (OutOfMemoryException e)
                {
                    this.tracer.Error("OutOfMemoryException occurred in DiscoveryThread.Start()", e);
                    throw new DiscoveryException("OutOfMemoryException occurred in DiscoveryThread.Start()", e);
                }
            }
        }

        /// <summary>
        /// Counts the number of each type of credential in the Credential List
        /// </summary>
        /// <param name="creds">The Credential List</param>
        /// <returns>String representation of Credential Types and their Counts</returns>
        private static string CountNumCreds(CredentialList creds)
        {
            // Credentials are counted per concrete runtime type. The result has one line per type,
            // for example "Type.FullName: 2" followed by a newline. A null or empty list gives an
            // empty string.
            Dictionary<Type, int> CountByType = new Dictionary<Type, int>();
            string returnString;

            if (creds != null)
            {
                foreach (Credential cred in creds)
                {
                    if (CountByType.ContainsKey(cred.GetType()))
                    {
                        CountByType[cred.GetType()]++;
                    }
                    else
                    {
                        CountByType.Add(cred.GetType(), 1);
                    }
                }
            }

            returnString = "";
            foreach (KeyValuePair<Type, int> entry in CountByType)
            {
                returnString = returnString + entry.Key.FullName + ": " + 
                                entry.Value.ToString() + "\n";
            }

            return returnString;
        }

        /// <summary>
        /// This method executes the discovery methods and resolver methods, then notifies
        /// the listeners when discovery is complete.  The method is intended to
        /// run async in its own thread.
        /// </summary>
        private void Run()
        {
            try
            {
                // The lock is on a static object, so it serializes Run across every
                // DiscoveryThread instance. A second discovery blocks here until the first has
                // left the lock, and it keeps its earlier state until then.
                lock (DiscoveryThread.syncRoot)
                {
                    // Every phase below polls State and leaves as soon as it is no longer Running.
                    // Any other value written through the State setter is therefore the stop
                    // signal, so State must be set to Running before any phase starts.
                    this.state = DiscoveryState.Running;

                    this.eventRouter.PublishEvent(new EventDiscoveryStarted(this.guidDiscovery));

                    /////////////////////////////////////
                    // run the discovery methods
                    /////////////////////////////////////
                    NetworkNodeCollection discoveredNodesList = this.DoDiscoveryMethods(this.settings);
                    this.tracer.Debug("Run() - TOTAL nodes discovered with all discovery methods : " + discoveredNodesList.Count.ToString());

                    /////////////////////////////////////
                    // check if discovery was stopped
                    /////////////////////////////////////
                    if (this.State != DiscoveryState.Running || discoveredNodesList == null)
                    {
                        this.eventRouter.PublishEvent(new EventDiscoveryComplete(this.guidDiscovery, DiscoveryResult.Stopped));
                        return;
                    }

                    /////////////////////////////////////
                    // Check if any nodes were dicovered
                    /////////////////////////////////////
                    if (discoveredNodesList.Count == 0)
                    {
                        this.eventRouter.PublishEvent(new EventDiscoveryComplete(this.guidDiscovery, DiscoveryResult.Success));
                        return;
                    }

                    /////////////////////////////////////
                    // run the IP Hostname resolution
                    /////////////////////////////////////
                    this.DoIpHostnameResolution(discoveredNodesList);

                    ////////////////////////////////////////////////////////////////
                    // sync the discoverd nodes and add basic nodes to the database
                    ////////////////////////////////////////////////////////////////
                    int index = 0;
                    // The count is read once. The loop relies on the list not changing size while
                    // it walks it, and it checks for a stop before each node.
                    int nodesSize = discoveredNodesList.Count;
                    while (true)
                    {
                        /////////////////////////////////////
                        // check if discovery was stopped
                        /////////////////////////////////////
                        if (this.State != DiscoveryState.Running)
                        {
                            this.eventRouter.PublishEvent(new EventDiscoveryComplete(this.guidDiscovery, DiscoveryResult.Stopped));
                            return;
                        }

                        if (index >= nodesSize)
                        {
                            break;
                        }

                        NetworkNode tempNode = discoveredNodesList[index];
                        // Nodes without an IPv4 address are not written at this stage. They are
                        // still passed to the resolvers below.
                        if (tempNode.AddressIpv4 != null)
                        {
                            // Merging in DoDiscoveryMethods can append the same method name more
                            // than once. This rebuilds the list with each name only once, keeping
                            // the order of first appearance.
                            List<string> discoveryMethods = new List<string>();
                            // make sure list doesn't have duplicate entries
                            foreach (string discoveryMethod in discoveredNodesList[index].DiscoveryMethods)
                            {
                                if (!discoveryMethods.Contains(discoveryMethod))
                                {
                                    discoveryMethods.Add(discoveryMethod);
                                }
                            }

                            // The lookup takes the node by ref and may set its properties. The
                            // de-duplicated method list is built before the call and applied
                            // afterwards, so the stored node carries this run's methods whatever
                            // the lookup put there.
                            this.dbWrapper.FindNodeSetProperties(ref tempNode);
                            tempNode.DiscoveryMethods.Clear();
                            tempNode.DiscoveryMethods = discoveryMethods;
                            this.dbWrapper.AddNodeDatabase(tempNode);
                        }

                        index++;
                    }

                    /////////////////////////////////////
                    // Run the resolver methods
                    /////////////////////////////////////
                    NetworkNodeCollection resolvedNodesList = this.DoResolverMethods(discoveredNodesList);
                    this.tracer.Debug("Run() - TOTAL resolved nodes : " + resolvedNodesList.Count.ToString());

                    ////////////////////////////////////////////////////////////////
                    // sync the resolved nodes and add or update the database
                    ////////////////////////////////////////////////////////////////
                    
                    /////////////////////////////////////
                    // check if discovery was stopped
                    /////////////////////////////////////
                    if (this.State != DiscoveryState.Running)
                    {
                        this.eventRouter.PublishEvent(new EventDiscoveryComplete(this.guidDiscovery, DiscoveryResult.Stopped));
                        return;
                    }

                    // Each resolved node is written in turn, and a stop is checked after each
                    // write. Nodes that were written before a stop remain in the database.
                    foreach (NetworkNode node in resolvedNodesList)
                    {
                        this.dbWrapper.AddNodeDatabase(node);

                        /////////////////////////////////////
                        // check if discovery was stopped
                        /////////////////////////////////////
                        if (this.State != DiscoveryState.Running)
                        {
                            this.eventRouter.PublishEvent(new EventDiscoveryComplete(this.guidDiscovery, DiscoveryResult.Stopped));
                            return;
                        }
                    }

                    // give the event sinks 2 seconds to catch up (quit queuing events)
                    for (int i = 0; i < 8; i++)
                    {
                        /////////////////////////////////////
                        // check if discovery was killed
                        /////////////////////////////////////
                        if (this.State != DiscoveryState.Running)
                        {
                            this.eventRouter.PublishEvent(new EventDiscoveryComplete(this.guidDiscovery, DiscoveryResult.Stopped));
                            return;
                        }

                        Thread.Sleep(250);
                    }

                    // The state becomes Completed before the final event is published. This event
                    // is the only EventDiscoveryComplete that is raised without an explicit
                    // result.
                    this.state = DiscoveryState.Completed;
                    this.tracer.Debug("Run() - post EventDiscoveryComplete");
                    this.eventRouter.PublishEvent(new EventDiscoveryComplete(this.guidDiscovery));
                }
            }
            catch (DiscoveryException e)
            {
                this.tracer.Warning("Run() - DiscoveryException caught", e);
                this.eventRouter.PublishEvent(new EventDiscoveryComplete(this.guidDiscovery, DiscoveryResult.Failure));
            }
            catch (DiscoveryDatabaseException dde)
            {
                this.tracer.Warning("Run() - DiscoveryDatabaseException caught", dde);
                this.eventRouter.PublishEvent(new EventDiscoveryComplete(this.guidDiscovery, DiscoveryResult.Failure));
            }
            catch (Exception e)
            {
                this.tracer.Warning("Run() - Exception caught", e);
                this.eventRouter.PublishEvent(new EventDiscoveryComplete(this.guidDiscovery, DiscoveryResult.Failure));
            }
        }

        /// <summary>
        /// This method calls the Discovery Resolver Manager to do the required resolution of the Nodes
        /// </summary>
        /// <param name="newNodesToResolve">List of Nodes to Resolve</param>
        /// <returns>Resolved Devices List</returns>
        internal NetworkNodeCollection DoResolverMethods(NetworkNodeCollection newNodesToResolve)
        {
            // collection of detailed resolved nodes
            NetworkNodeCollection resolvedNodesList = new NetworkNodeCollection();

            // Note: the standard pc discovery method discovers many nodes ... this will
            // cause the resolver method to go nuts with hundreds of threads.  To prevent
            // this, once the number of threads grows to some arbitrary number, we will
            // wait untill some of them complete before continuing.
            int resolverThreads = this.GetNumResolverThreads();
            this.tracer.Debug("DoResolverMethods() - Number of Threads for Resolution = " + resolverThreads.ToString());
            using (WorkerThreadPool threadPool = new PerformanceWorkerThreadPool(resolverThreads, "ResolverMethodThread"))
            {
                double oldPercentComplete = -1;
                int oldNumNodesResolved = -1;
                int numNodesResolved = 0;
                int resolvedIndex = 0;
                foreach (NetworkNode tempNode in newNodesToResolve)
                {
                    /////////////////////////////////////
                    // check if discovery was stopped
                    /////////////////////////////////////
                    while (threadPool.NumWorkItemsInQueue > this.ThreadPoolSize)
                    {
                        if (this.State != DiscoveryState.Running)
                        {
                            break;
                        }

                        Thread.Sleep(1000);
                    }

                    if (this.State != DiscoveryState.Running)
                    {
                        break;
                    }

                    // Each work item gets its own CredentialList, filled from this.credentials.
                    // When the credentials are null, the list is empty.
                    CredentialList clone = new CredentialList();
                    if (this.credentials != null)
                    {
                        foreach (Credential cred in this.credentials)
                        {
                            clone.Add(cred);
                        }
                    }

                    ////////////////////////////////
                    // queue the discovery methods to run in its own thread
                    ////////////////////////////////
                    ResolverData data = new ResolverData(resolvedNodesList, tempNode, clone);
                    threadPool.QueueUserWorkItem(this.DoResolverMethodsWorkItem, data);

                    // update progress
                    resolvedIndex++;
                    // Resolved means queued so far, minus the items still waiting, minus the items
                    // still running. For example, with 40 queued, 15 waiting and 10 running, 15
                    // count as done.
                    numNodesResolved = resolvedIndex - threadPool.NumWorkItemsInQueue - threadPool.NumWorkItemsRunning;
                    double percentComplete = 0;
                    if (newNodesToResolve.Count > 0)
                    {
                        // With 15 of 200 done, this gives 15 / 200 * 99 = 7.425, which is reported
                        // as 7. The factor of 99 keeps this estimate below 100 so that only the
                        // final event reports completion.
                        percentComplete = (double)numNodesResolved / (double)newNodesToResolve.Count * 99; // cap it at 99%
                    }

                    // An event is published only when the count or the percentage has changed
                    // since the last event.
                    if (oldPercentComplete != percentComplete ||
                        oldNumNodesResolved != numNodesResolved)
                    {
                        this.eventRouter.PublishEvent(new EventResolutionProgress(
                            this.guidDiscovery,
                            newNodesToResolve.Count,
                            numNodesResolved,
                            (int)percentComplete));
                        oldPercentComplete = percentComplete;
                        oldNumNodesResolved = numNodesResolved;
                    }
                }

                this.tracer.Debug("DoResolverMethods() - Finished Queuing all Nodes to Resolve");

                // The wait is done in 500 ms slices so that a stop is noticed and progress keeps
                // being published while the workers finish.
                while (true) // wait till the discovery methods are done
                {
                    /////////////////////////////////////
                    // check if discovery was stopped
                    /////////////////////////////////////
                    if (this.State != DiscoveryState.Running)
                    {
                        break;
                    }

                    numNodesResolved = resolvedIndex - threadPool.NumWorkItemsInQueue - threadPool.NumWorkItemsRunning;
                    double percentComplete = 0;
                    if (newNodesToResolve.Count > 0)
                    {
                        percentComplete = (double)numNodesResolved / (double)newNodesToResolve.Count * 99; // cap it at 99%
                    }

                    if (oldPercentComplete != percentComplete ||
                        oldNumNodesResolved != numNodesResolved)
                    {
                        this.eventRouter.PublishEvent(new EventResolutionProgress(
                            this.guidDiscovery,
                            newNodesToResolve.Count,
                            numNodesResolved,
                            (int)percentComplete));
                        oldPercentComplete = percentComplete;
                        oldNumNodesResolved = numNodesResolved;
                    }

                    // try for 500 millisec
                    if (threadPool.WaitForAllItems(500))
                    {
                        break;
                    }
                }

                if (this.State != DiscoveryState.Running)
                {
                    this.tracer.Debug("DoResolverMethods() - Discovery Stopped for " + this.guidDiscovery.ToString() + ": Shutting down the pool..");
                    // The pool is shut down only when discovery was stopped. Work items that start
                    // after this check the static WorkerThreadPool.IsShuttingDown and return
                    // without resolving.
                    threadPool.ShutDown(1000);
                }

                // This 100 percent event is published even after a stop, with the processed count
                // set to the full node count.
                this.eventRouter.PublishEvent(new EventResolutionProgress(
                    this.guidDiscovery,
                    newNodesToResolve.Count,
                    newNodesToResolve.Count,
                    100));
            }

            // After a stop, this holds only the nodes whose workers had finished and added them.
            return resolvedNodesList;
        }

        /// <summary>
        /// This method perfoms the IP hostname resolution for the Nodes
        /// </summary>
        /// <param name="newNodesToResolve">Nodes to Resolve</param>
        private void DoIpHostnameResolution(NetworkNodeCollection newNodesToResolve)
        {
            this.tracer.Debug("DoIpHostnameResolution() - Starting IP Hostname Resolution");
            using (WorkerThreadPool threadPool = new PerformanceWorkerThreadPool(GetNumHostResolverThreads(), "ResolverMethodIpHostnameThread"))
            {
                foreach (NetworkNode tempNode in newNodesToResolve)
                {
                    /////////////////////////////////////
                    // check if discovery was stopped
                    /////////////////////////////////////
                    while (threadPool.NumWorkItemsInQueue > this.ThreadPoolSize)
                    {
                        if (this.State != DiscoveryState.Running)
                        {
                            break;
                        }

                        Thread.Sleep(1000);
                    }

                    if (this.State != DiscoveryState.Running)
                    {
                        break;
                    }

                    ////////////////////////////////
                    // queue the discovery methods to run in its own thread
                    ////////////////////////////////
                    DiscoveryThread.IpHostnameData data = new DiscoveryThread.IpHostnameData(tempNode);
                    threadPool.QueueUserWorkItem(this.DoIpHostnameResolverWorkItem, data);
                }

                this.tracer.Debug("DoIpHostnameResolution() - Finished Queuing all Nodes for IP Hostname Resolution");

                while (true) // wait till the discovery methods are done
                {
                    /////////////////////////////////////
                    // check if discovery was stopped
                    /////////////////////////////////////
                    if (this.State != DiscoveryState.Running)
                    {
                        break;
                    }

                    // try for 500 millisec
                    if (threadPool.WaitForAllItems(500))
                    {
                        break;
                    }
                }
            }

            this.tracer.Debug("DoIpHostnameResolution() - Finished IP Hostname Resolution");
        }

        /// <summary>
        /// Resolver Method to call in a new DiscoveryResolverWorkItem thread
        /// We pass in a thread because we want to add the nodes we found to the results
        /// as they are discovered, not wait semi-synchronously for all, for the sake of the UI
        /// </summary>
        /// <param name="data">Data Object that contains Discovered nodes, List of resolved Nodes and User Credentials</param>
        internal void DoResolverMethodsWorkItem(Object data)
        {
            try
            {
                ResolverData ResolverData = (ResolverData)data;
                NetworkNode discoveredNode = ResolverData.DiscoveredNode;
                NetworkNodeCollection resolvedNodesList = ResolverData.ResolvedNodesList;
                CredentialList credentials = ResolverData.Credentials;
                NetworkNode resolvedNode = null;

                if (WorkerThreadPool.IsShuttingDown)
                {
                    return;
                }

                resolvedNode = this.rm.ResolveNode(discoveredNode, credentials, this.oidCollection, this.hpSupportedDeviceModelCollection);

                if (resolvedNode != null)
                {
                    // Many pool threads add to the same collection, so every access made while
                    // workers may still be running has to lock on this collection.
                    lock (resolvedNodesList)
                    {
                        resolvedNodesList.Add(resolvedNode);
                    }
                }
            }
            catch (DiscoveryException e)
            {
                this.tracer.Warning("DoResolverMethodsWorkItem() - DiscoveryException caught", e);
            }
            catch (Exception e)
            {
                this.tracer.Warning("DoResolverMethodsWorkItem() - Exception caught", e);
            }
        }

        /// <summary>
        /// Ip Hostname Resolver Method to call in a new DoIpHostnameResolverWorkItem thread
        /// </summary>
        /// <param name="data">Data Object that contains IP Hostname nodes</param>
        private void DoIpHostnameResolverWorkItem(Object data)
        {
            try
            {
                DiscoveryThread.IpHostnameData IpHostnameData = (DiscoveryThread.IpHostnameData)data;

                if (WorkerThreadPool.IsShuttingDown)
                {
                    return;
                }

                // Just resolves and caches. Does not set hostname in network node.
                this.dnsResolver.ResolveNode(IpHostnameData.IpHostnameNode);
            }
            catch (DiscoveryException e)
            {
                this.tracer.Warning("DoIpHostnameResolverWorkItem() - DiscoveryException caught", e);
            }
            catch (Exception e)
            {
                this.tracer.Warning("DoIpHostnameResolverWorkItem() - Exception caught", e);
            }
        }

        /// <summary>
        /// This method finds the matching discovery method in the Discovery Methods list and then calls DoDiscoveryMethod
        /// </summary>
        /// <param name="settings">collection of settings</param>
        /// <returns>The network nodes returned by the discovery method</returns>
        internal NetworkNodeCollection DoDiscoveryMethods(DiscoverySettingsCollection settings)
        {
            NetworkNodeCollection discoveredNodesList = new NetworkNodeCollection();
            foreach (DiscoverySettings setting in settings)
            {
                NetworkNodeCollection tempDiscoveredNodesList = null;
                try
                {
                    tempDiscoveredNodesList = this.DoDiscoveryMethod(setting);
                }
                catch (DiscoveryException e)
                {
                    // swallow all exceptions while doing the disocvery method so that others may continue and the proper event can be fred
                    // the exception will be thrown if the discoveryMethod cannot be found or if the scope cannot be parsed
                    this.tracer.Warning(e.ToString(), e);

                    /////////////////////////////////////
                    // check if discovery was stopped
                    /////////////////////////////////////
                    if (this.State != DiscoveryState.Running)
                    {
                        break;
                    }

                    continue;
                }

                /////////////////////////////////////
                // check if discovery was stopped
                /////////////////////////////////////
                if (this.State != DiscoveryState.Running)
                {
                    break;
                }

                if (tempDiscoveredNodesList != null)
                {
                    this.tracer.Info("DoDiscoveryMethods() - TOTAL NUMBER of discovered nodes in method " + setting.DiscoveryMethodName + " = " + tempDiscoveredNodesList.Count.ToString());

                    foreach (NetworkNode tempNode in tempDiscoveredNodesList)
                    {
                        /////////////////////////////////////
                        // check if discovery was stopped
                        /////////////////////////////////////
                        if (this.State != DiscoveryState.Running)
                        {
                            break;
                        }

                        // These fields are stamped before the merge, so a node that is copied onto
                        // an existing entry brings this run's id, unit type and method name with
                        // it.
                        tempNode.GuidDiscovery = this.guidDiscovery;
                        tempNode.ManagedUnitType = setting.ManagedUnitType;
                        tempNode.LastDiscoveryMethod = setting.DiscoveryMethodName;
                        
                        // Nodes are merged by IP address across discovery methods, and the first
                        // node seen for an address is kept. If that node has no ProbeMatch but the
                        // new one does, the new node's data is copied over it. Otherwise only the
                        // discovery method names are appended, which can leave duplicates in the
                        // list.
                        NetworkNode discoveredNode = discoveredNodesList.NodeOfIPAddress(tempNode);
                        if (discoveredNode == null)
                        {
                            discoveredNodesList.Add(tempNode);
                        }
                        else
                        {
                            if (discoveredNode.ProbeMatch == null && tempNode.ProbeMatch != null)
                            {
                                discoveredNode.Copy(tempNode);
                            }
                            else
                            {
                                discoveredNode.AddDiscoveryMethods(tempNode.DiscoveryMethods);
                            }
                        }
                    }
                }
            }

            return discoveredNodesList;
        }

        /// <summary>
        /// This method runs a single discovery method in a discovery thread and then waits for it to complete execution or for discovery to stop
        /// </summary>
        /// <param name="setting">Discovery Setting</param>
        /// <returns>The nodes discovered by the method</returns>
        private NetworkNodeCollection DoDiscoveryMethod(DiscoverySettings setting)
        {
            Thread discoveryMethodThreadFW = null;  //// framework managed thread
            IDiscoveryMethod method = null;
            DiscoveryMethodThread discoveryMethodRunnable = null;

            ////////////////////////////////////
            // get the method by type string
            ////////////////////////////////////
            if (this.testMethods != null)
            {
                foreach (IDiscoveryMethod testMethod in this.testMethods)
                {
                    // The first method whose name matches exactly, using case-sensitive string
                    // equality, is used. Later methods with the same name are never reached.
                    if (testMethod.MethodName == setting.DiscoveryMethodName)
                    {
                        method = testMethod;
                        break;
                    }
                }
            }

            if (method == null)
            {
                throw new DiscoveryException("DoDiscoveryMethod() - Discovery Method was not found : " + setting.DiscoveryMethodName);
            }

            try
            {
                ////////////////////////////////////
                // Start the method in its own thread
                ////////////////////////////////////
                discoveryMethodRunnable = new DiscoveryMethodThread(method, setting, credentials);
                discoveryMethodThreadFW = new Thread(discoveryMethodRunnable.Start);

                // As a background thread, the method thread cannot keep the process alive if it is
                // still running after the join below times out.
                discoveryMethodThreadFW.IsBackground = true;
                discoveryMethodThreadFW.Name = typeof(DiscoveryMethodThread).FullName;

                discoveryMethodThreadFW.Start();

                /////////////////////////////////////
                // Wait for the Thread to stop or Finish
                /////////////////////////////////////
                int oldPercentComplete = -1;
                int oldNodesDiscovered = -1;
                // The loop polls every 250 ms and ends on a stop, on completion, or when the
                // method thread flags an exception.
                while (this.State == DiscoveryState.Running)
                {
                    Thread.Sleep(250);

                    if (discoveryMethodRunnable.Finished || discoveryMethodRunnable.Exception)
                    {
                        break;
                    }

                    // only publish when progress has changed
                    if (method.NodesDiscovered != oldNodesDiscovered ||
                        method.PercentComplete != oldPercentComplete)
                    {
                        this.eventRouter.PublishEvent(new EventDiscoveryProgress(
                            this.guidDiscovery,
                            setting.DiscoveryMethodName,
                            method.NodesDiscovered,
                            method.PercentComplete));
                    }

                    oldPercentComplete = method.PercentComplete;
                    oldNodesDiscovered = method.NodesDiscovered;
                }

                ////////////////////////////////////
                // check if discovery was stopped
                ////////////////////////////////////
                if (this.State != DiscoveryState.Running && discoveryMethodRunnable.Finished == false)
                {
                    method.StopDiscovery();
                }
                
                // A final progress event is always sent for the method, including after a stop.
                this.eventRouter.PublishEvent(new EventDiscoveryProgress(this.guidDiscovery, method.MethodName, method.NodesDiscovered, method.PercentComplete));
            }
            catch (SocketException ex)
            {
                throw new DiscoveryException("DoDiscoveryMethod() - Error received SocketException in DoDiscoveryMethod(),SocketErrorCode : " + ex.SocketErrorCode.ToString(), ex);
            }
            catch (DiscoveryException)
            {
                throw;
            }
            finally
            {
                ////////////////////////////////////
                // shutdown the method thread and wait
                ////////////////////////////////////
                if (discoveryMethodThreadFW != null)
                {
                    // The wait for the method thread is capped at 2 seconds. If the thread has not
                    // ended by then, it is logged and left running.
                    if (discoveryMethodThreadFW.IsAlive && !discoveryMethodThreadFW.Join(2000))
                    {
                        this.tracer.Warning("DoDiscoveryMethod() - DiscoveryMethodThread did not terminate on Join()");
                    }
                }
            }

            ////////////////////////////////////
            // return what was discovered
            ////////////////////////////////////
            if (discoveryMethodRunnable != null)
            {
                // The method's nodes are returned even when it was stopped or flagged an
                // exception, so the list may be partial.
                return discoveryMethodRunnable.DiscoveredNodes;
            }

            return null;
        }

        /// <summary>
        /// Gets the Number of Resolver Threads to use based on the machine's configuration
        /// </summary>
        /// <returns>Number of resolver threads</returns>
        private int GetNumResolverThreads()
        {
            // This reads "NumResolverThreads" from the component's performance tuning settings and
            // falls back to 10.
            return this.performanceTuningSettings.GetIntConfigItem(DiscoveryManagerComponent.COMPONENT_NAME, "NumResolverThreads", NUM_RESOLVER_THREADS);
        }

        /// <summary>
        /// Gets the Number of IP Hostname Resolver Threads to use based on the machine's configuration
        /// </summary>
        /// <returns>Number of IP hostname resolver threads</returns>
        private int GetNumHostResolverThreads()
        {
            // This reads "NumHostIpResolverThreads" from the component's performance tuning
            // settings and falls back to 30.
            return this.performanceTuningSettings.GetIntConfigItem(DiscoveryManagerComponent.COMPONENT_NAME, "NumHostIpResolverThreads", NUM_HOSTNAME_RESOLVER_THREADS);
        }
    }
}
