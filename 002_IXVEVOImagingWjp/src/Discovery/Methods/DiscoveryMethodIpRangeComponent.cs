using System;
using System.Net;
using System.Collections;
using System.Threading;
using IXVEVO.Imaging.Wjp.Discovery.Client;
using IXVEVO.Imaging.Wjp.Core.Framework;
using IXVEVO.Imaging.Wjp.Sdk.Core.Framework;
using IXVEVO.Imaging.Wjp.Communication;
using IXVEVO.Imaging.Wjp.Communication.Protocol.Snmp;
using IXVEVO.Imaging.Wjp.Discovery.Library;
using NetToolWorks.Snmp;

namespace IXVEVO.Imaging.Wjp.Discovery.Methods
{
    /// <summary>
    /// Discovery method for testing IP ranges for existence of a target address.
    /// </summary>
    public class DiscoveryMethodIpRangeComponent : AbstractDiscoveryMethod
    {
        /// <summary>
        /// Friendly name of this discovery method.
        /// </summary>
        public static string COMPONENT_NAME = "IP Range";

        private static ITracer Tracer;

        /// <summary>
        /// Discovery settings for this discovery method instance.
        /// </summary>
        private DiscoverySettingsIpRange defaultSettings = null;

        /// <summary>
        /// Default SNMP credential.
        /// </summary>
        private SnmpV1GetCredential DEFAULT_CREDENTIAL = new SnmpV1GetCredential("public");

        /// <summary>
        /// Credential in use.
        /// </summary>
        private SnmpV1GetCredential defaultCredential;

        /// <summary>
        /// Default ping thread count.
        /// </summary>
        private const int DEFAULT_PING_THREAD_COUNT = 30;

        /// <summary>
        /// Ping thread count in use.
        /// </summary>
        private int defaultPingThreadCount = DEFAULT_PING_THREAD_COUNT;

        /// <summary>
        /// Default ping timeout.
        /// </summary>
        private const int DEFAULT_PING_TIMEOUT = 1000;

        /// <summary>
        /// Ping timeout in use.
        /// </summary>
        private int defaultPingTimeout = DEFAULT_PING_TIMEOUT;

        private const int MAX_THREADPOOL_Q_SIZE = 1024;

        /// <summary>
        /// Ping retry count in use.
        /// </summary>
        private int pingRetryCount = DEFAULT_PING_RETRY_COUNT;

        private const int DEFAULT_PING_RETRY_COUNT = 1;

        /// <summary>
        /// Value for property NodesDiscovered
        /// </summary>
        private int nodesDiscovered = 0;

        /// <summary>
        /// Value for property PercentComplete
        /// </summary>
        private int percentComplete = 0;

        /// <summary>
        /// Performance tuning settings.
        /// </summary>
        private PerformanceTuningSettings performanceTuningSettings;

        /// <summary>
        /// Synchronization object.
        /// </summary>
        private object syncRoot = new object();

        /// <summary>
        /// Initializes new instance of DiscoveryMethodIpRangeComponent.
        /// </summary>
        /// <param name="discoveryManagerPlus">Internal copy of the discovery manager that registers this protocol.</param>
        /// <param name="eventRouter">Used to route events to all prties that have subscribed to them.</param>
        /// <param name="performanceSettings">Performance tuning settings.</param>
        public DiscoveryMethodIpRangeComponent(IDiscoveryManagerPlus discoveryManagerPlus, IEventRouter eventRouter, PerformanceTuningSettings performanceSettings)
            : base(discoveryManagerPlus, eventRouter)
        {
            // The static tracer is reassigned by every constructed instance. All of them share the
            // same type, so they get an equivalent tracer.
            Tracer = InstrumentationFactory.CreateTracer(typeof(DiscoveryMethodIpRangeComponent));

            performanceTuningSettings = performanceSettings;
            CredentialList credentials = new CredentialList();
            // This list is local and never used after this line. Only DEFAULT_CREDENTIAL itself is
            // reused later.
            credentials.AddToHead(DEFAULT_CREDENTIAL);
            defaultSettings = new DiscoverySettingsIpRange(null, null);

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
                defaultSettings = (DiscoverySettingsIpRange)value;
                // Assigning settings writes the current timeout and retry values back to the
                // config store. A ConfigurationException there surfaces as a DiscoveryException.
                SetConfigDefaultSettings();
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
        /// Begin the discovery of the addresses in the IP ranges. 
        /// Preconditions - settings must be DiscoverySettingsIpRange type.
        /// Postconditions - returns a possibly empty collection.
        /// </summary>
        /// <param name="settings">Must be DiscoverySettingsIpRange type to initiate the discovery.</param>
        /// <param name="credentials">User-specified credentials to use in setting up the discovery. Can be null.</param>
        /// <returns>Possibly empty collection of NetworkNode objects.</returns>
        public override NetworkNodeCollection StartDiscovery(DiscoverySettings settings, CredentialList credentials)
        {
            Tracer.Debug("StartDiscovery - ENTRY");

            //If not able to get values from config file, assign hardcoded default.
            if (!GetConfigDefaultSettings())
            {
                defaultSettings = new DiscoverySettingsIpRange(null, null);
                defaultCredential = DEFAULT_CREDENTIAL;
                defaultPingThreadCount = DEFAULT_PING_THREAD_COUNT;
                defaultPingTimeout = DEFAULT_PING_TIMEOUT;
                pingRetryCount = DEFAULT_PING_RETRY_COUNT;
                SetConfigDefaultSettings();
            }

            DiscoverySettingsIpRange ipSettings = settings as DiscoverySettingsIpRange;
            DiscoverySettingsSpecifiedAddress specifiedSettings = settings as DiscoverySettingsSpecifiedAddress;
            // DiscoverySettingsSpecifiedAddress is rejected explicitly. The as-cast succeeding
            // means it can be used as DiscoverySettingsIpRange, but it must not be handled by this
            // method.
            if (ipSettings == null || specifiedSettings != null)
            {
                Tracer.Debug("StartDiscovery - Settings must be IP Range.");
                throw new DiscoveryException("Settings must be IP Range.");
            }

            //fetch the in-use settings for LSD protocol
            bool isLargeSubnetDiscovery = discoveryManagerPlus.GetProtocol(Protocol.LargeSubnetDiscovery);

            //create a collection of IP nodes and hand back if we find questionable nodes.
            NetworkNodeCollection nodes = new NetworkNodeCollection();

            //we will synchronize the next entire block of code.
            lock (syncRoot)
            {
                SetDiscoveryState(MethodState.Running);
                nodesDiscovered = 0;
                percentComplete = 0;

                long totalTasks = 0;
                long doneTasks = 0;




                //add up the total addresses over all ranges.
                foreach (IpRange range in ipSettings.IpRanges)
                {
                    // The total counts every address, including those in large ranges that will be
                    // skipped. With a skipped range the percentage never reaches 100 before the
                    // final assignment.
                    totalTasks += range.Count;
                }

                //adding range loop
                int iThreadpoolCnt = 0;
                foreach (IpRange ipRange in ipSettings.IpRanges)
                {

                    if (DiscoveryState != MethodState.Running)
                    {
                        break;
                    }

                    // When large subnet discovery is off, large ranges are not pinged. Only a
                    // warning event is published for them.
                    if (isLargeSubnetDiscovery.Equals(false) && ipRange.IsLargeRange)
                    {
                        //we need to let the client know we skipped this range
                        EventDiscoveryIgnoreLargeSubnetRangeWarning eventSubnetWarning = new EventDiscoveryIgnoreLargeSubnetRangeWarning(ipRange);
                        eventRouter.PublishEvent(eventSubnetWarning);
                    }
                    else
                    {
                        iThreadpoolCnt++;


                        //declare thread pool workerthread
                        long poolSize = DetermineThreadPoolSize(ipRange);
                        WorkerThreadPool threadPool = null;
                        try
                        {
                            if (DiscoveryState != MethodState.Running)
                            {
                                // This break inside the try still runs the finally block, but with
                                // threadPool still null there is nothing to shut down.
                                break;
                            }
                            //create a thread pool sized for this range
                            threadPool = new PerformanceWorkerThreadPool((int)poolSize, "IpRangePingThreadPool" + iThreadpoolCnt.ToString());
                            IEnumerator ipEnumerator = ipRange;
                            while (ipEnumerator.MoveNext())
                            {
                                IPAddress ipAddr = (IPAddress)ipEnumerator.Current;

                                //don't just let the pool thread request queue grow forever, we'll get banged 
                                //up against OutOfMemoryException issues in the framework
                                while (threadPool.NumWorkItemsInQueue > MAX_THREADPOOL_Q_SIZE)
                                {
                                    if (DiscoveryState != MethodState.Running)
                                    {
                                        // This only leaves the wait loop. The check right after it
                                        // then leaves the address loop.
                                        break;
                                    }
                                    System.Threading.Thread.Sleep(DEFAULT_PING_TIMEOUT);
                                }

                                if (DiscoveryState != MethodState.Running)
                                {
                                    break;
                                }

                                //add a queued user thread request to the pool thread with a "ping/validate" callback
                                IpRangeData ipRangeData = new IpRangeData(nodes, ipAddr, settings);
                                threadPool.QueueUserWorkItem(new WaitCallback(DoIpValidationWorkItem), ipRangeData);
                                doneTasks++;

                                nodesDiscovered = nodes.Count;
                                // Counts queued items minus those still running or waiting. For
                                // example, 100 queued with 10 running and 20 waiting out of 200
                                // total gives 35%.
                                double donePercento = ((doneTasks - threadPool.NumWorkItemsRunning - threadPool.NumWorkItemsInQueue) / (double)totalTasks) * 100;
                                percentComplete = (int)donePercento;
                            }

                            //once we've queued all the requests into the thread pool, loop until we can close out shop.
                            while (true)
                            {
                                //if the manager called cancel, we need to abort this thread as graceful as possible
                                if (DiscoveryState != MethodState.Running)
                                {
                                    break;
                                }

                                nodesDiscovered = nodes.Count;

                                double curPercento = ((doneTasks - threadPool.NumWorkItemsRunning - threadPool.NumWorkItemsInQueue) / (double)totalTasks) * 100;
                                percentComplete = (int)curPercento;

                                // Polls every 500 ms so that progress updates and a stop request
                                // are noticed while the pool finishes.
                                if (threadPool.WaitForAllItems(500))
                                {
                                    break;
                                }
                            }
                        }
                        catch (Exception e)
                        {
                            // Any failure marks the method as stopped before rethrowing. The
                            // finally block still shuts the pool down.
                            SetDiscoveryState(MethodState.Stopped);
                            Tracer.Debug("StartDiscovery - caught exception : " + e.ToString());
                            throw;
                        }
                        finally
                        {
                            if (threadPool != null)
                            {
                                // Allows twice the ping timeout for running pings to finish, so
                                // that a worker does not outlive the pool.
                                threadPool.ShutDown(defaultPingTimeout * 2);
                                threadPool.Dispose();
                                threadPool = null;
                            }
                        }
                    }
                }

                nodesDiscovered = nodes.Count;
                percentComplete = 100;

                // After a normal finish or a stop, the state ends as Stopped while the lock is
                // still held, and the collected nodes are returned.
                SetDiscoveryState(MethodState.Stopped);
            }

            Tracer.Debug("StartDiscovery - EXIT");
            return nodes;
        }


        /// <summary>
        /// Determines the thread pool size for a range: the ping thread count,
        /// or the number of addresses in the range if that is smaller.
        /// </summary>
        /// <param name="range">IP range to size the pool for</param>
        private long DetermineThreadPoolSize(IpRange range)
        {
            long poolSize = defaultPingThreadCount;
            // The count is a long while the thread count is an int. The cast to int for the pool
            // constructor is lossless because the result never exceeds defaultPingThreadCount.
            if (range.Count < defaultPingThreadCount)
            {
                poolSize = range.Count;
            }

            return poolSize;
        }

        /// <summary>
        /// Main executable for discovery of IP addresses.
        /// </summary>
        /// <param name="data">Object of type IpRangeData</param>
        private void DoIpValidationWorkItem(object data)
        {
            //if the CLR is trying to shut down, we need to stop processing this optional thread pool
            IpRangeData ipRangeData = (IpRangeData)data;

            // Items still queued when the pool shuts down are dropped without pinging, and no node
            // is added for them.
            if (WorkerThreadPool.IsShuttingDown)
            {
                return;
            }

            // Assume failure until a ping succeeds
            bool validationFailed = true;
            try
            {
                int counter = 1;
                // Always makes at least one attempt. Retry count 3 means up to 3 pings in total,
                // and zero or a negative value still means one ping.
                do
                {
                    validationFailed = !ICMP.Ping(ipRangeData.IpAddress, defaultPingTimeout);
                    if (!validationFailed) break;
                    counter++;
                } while (counter <= pingRetryCount);
            }
            catch (System.Net.NetworkInformation.PingException)
            {
                validationFailed = true;
            }

            // if the IP successfully pinged  
            if (!validationFailed)
            {
                //we've can finally create a node
                NetworkNode node = new NetworkNode(ipRangeData.IpAddress.ToString());

                node.TimeDiscoveredFirst = System.DateTime.Now;
                node.DiscoveryMethods.Add(ipRangeData.Settings.DiscoveryMethodName);
                //finally, this node goes back
                lock (ipRangeData.ValidNodes)
                {
                    ipRangeData.ValidNodes.Add(node);
                    Tracer.Debug("DoIpValidationWorkItem() - Valid Node : " + ipRangeData.IpAddress?.ToString());

                }
            }
            else
            {
                Tracer.Debug("DoIpValidationWorkItem() - Invalid Node (ping failed) : " + ipRangeData.IpAddress?.ToString());
            }
        }

        /// <summary>
        /// We've found the following to be reserved network addresses.
        /// </summary>
        /// <param name="ipAddr">IP Address to test</param>
        private bool IsReservedAddress(IPAddress ipAddr)
        {
            if (ipAddr == null)
            {
                return false;
            }

            // Assumes an IPv4 address. A 16-byte IPv6 address would be tested on its fourth byte
            // instead of its last.
            byte finalOctet = ipAddr.GetAddressBytes()[3];
            byte broadcastAddress = System.Convert.ToByte(255);
            byte networkAddress = System.Convert.ToByte(0);

            if (finalOctet.Equals(broadcastAddress) || finalOctet.Equals(networkAddress))
            {
                return true;
            }

            return false;
        }

        /// <summary>
        /// Set the class member variables with the values received from config store.
        /// </summary>
        /// <returns>False in case ping timeout or ping retry count value does not exist in the config store else returns true.</returns>
        private bool GetConfigDefaultSettings()
        {
            try
            {
                //Get config settings
                ConfigurationHelper configHelper = ConfigurationHelper.Instance;

                //Get ping thread count from PerformanceTuningSettings, which falls back to the given default
                //if the config setting is not available already.
                defaultPingThreadCount = performanceTuningSettings.GetIntConfigItem(COMPONENT_NAME, "PingThreadCount", DEFAULT_PING_THREAD_COUNT);

                //Retrieving ping timeout from config store
                ConfigurationItemString pingTimeout = (ConfigurationItemString)configHelper.GetConfigurationItem("IPRange.PingTimeout");
                if (pingTimeout != null && pingTimeout.StringValue != null)
                {
                    try
                    {
                        // A value that does not parse as an integer becomes a
                        // ConfigurationException. The catch below turns it into a false return,
                        // which triggers the reset to defaults.
                        defaultPingTimeout = Convert.ToInt32(pingTimeout.StringValue);
                    }
                    catch (Exception)
                    {
                        throw new ConfigurationException("GetConfigDefaultSettings() - IPRange.PingTimeout value expected from DiscoverySettings.config.xml is integer");
                    }
                }
                else
                {
                    Tracer.Debug("GetConfigDefaultSettings() - PingTimeout not found in config file: " + COMPONENT_NAME + ".config.xml");
                    // Returning here leaves the thread count already updated from performance
                    // tuning, but the caller overwrites it with the default anyway.
                    return false;
                }

                //Retrieving ping retry count from config store
                ConfigurationItemString pingRetryCountStr = (ConfigurationItemString)configHelper.GetConfigurationItem("IPRange.PingRetryCount");
                if (pingRetryCountStr != null && pingRetryCountStr.StringValue != null)
                {
                    try
                    {
                        // Accepts any integer. A value below 1 still gives one ping attempt
                        // because of the do/while loop.
                        pingRetryCount = Convert.ToInt32(pingRetryCountStr.StringValue);
                    }
                    catch (Exception)
                    {
                        throw new ConfigurationException("GetConfigDefaultSettings() - IPRange.PingRetryCount value expected from DiscoverySettings.config.xml is integer");
                    }
                }
                else
                {

                    Tracer.Debug("GetConfigDefaultSettings() - PingRetryCount not found in config file: " + COMPONENT_NAME + ".config.xml.");
                    return false;
                }
            }
            catch (ConfigurationException e)
            {
                Tracer.Warning("GetConfigDefaultSettings() - Error occurred in GetConfigDefaultSettings", e);
                return false;
            }
            return true;
        }

        /// <summary>
        /// Set the config store items with the default setting values.
        /// </summary>
        private void SetConfigDefaultSettings()
        {
            try
            {
                ConfigurationHelper configHelper = ConfigurationHelper.Instance;

                // Both items are built fresh, each holding the current field value as a string, so
                // the next read sees exactly what this instance uses.
                ConfigurationItemString pingTimeout = new ConfigurationItemString("IPRange.PingTimeout", null);
                pingTimeout.StringValue = defaultPingTimeout.ToString();

                ConfigurationItemString pingRetryCountStr = new ConfigurationItemString("IPRange.PingRetryCount", null);
                pingRetryCountStr.StringValue = pingRetryCount.ToString();

                configHelper.SetConfigurationItem(pingTimeout);
                configHelper.SetConfigurationItem(pingRetryCountStr);

            }
            catch (ConfigurationException e)
            {
                throw new DiscoveryException("SetConfigDefaultSettings() - Unable to Set Config Settings.", e);
            }
        }

        /// <summary>
        /// Internal class used to avoid queuing a datapacket issue.
        /// </summary>
        private class IpRangeData
        {
            /// <summary>
            /// Value of property ValidNodes
            /// </summary>
            private NetworkNodeCollection validNodes;

            /// <summary>
            /// Value of property IpAddress
            /// </summary>
            private IPAddress ipAddress;

            /// <summary>
            /// Value for property Settings
            /// </summary>
            private DiscoverySettings settings;

            public NetworkNodeCollection ValidNodes
            {
                get { return validNodes; }
            }

            public IPAddress IpAddress
            {
                get { return ipAddress; }
            }

            public DiscoverySettings Settings
            {
                get { return settings; }
            }

            public IpRangeData(NetworkNodeCollection validNodes, IPAddress ipAddress, DiscoverySettings settings)
            {
                this.validNodes = validNodes;
                this.ipAddress = ipAddress;
                this.settings = settings;
            }
        }
    }
}
