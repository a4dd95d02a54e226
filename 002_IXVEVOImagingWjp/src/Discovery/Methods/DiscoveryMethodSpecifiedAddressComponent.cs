/*
 * Discovers which of a given set of network addresses and host names answer ping, and returns the
 * ones that do as a node collection. StartDiscovery accepts either a direct node list or a list
 * built from address files and per-range node lists (ConvertToSpecifiedSettings and ReadFile). It
 * reloads its ping settings from configuration, then queues one DoIpValidationWorkItem per node on
 * a worker pool sized to the node count. Each work item pings its address and adds a node to the
 * shared result collection under a lock on that collection. While the pool drains, StartDiscovery
 * keeps NodesDiscovered and PercentComplete updated, and it only returns once the pool has
 * finished or discovery is stopped.
 */
using System;
using System.Collections.Generic;
using System.Net;
using System.Collections;
using System.Threading;
using IXVEVO.Imaging.Wjp.Core.Framework;
using IXVEVO.Imaging.Wjp.Core.Framework.Utility;
using IXVEVO.Imaging.Wjp.Discovery.Library;
using IXVEVO.Imaging.Wjp.Discovery.Client;
using IXVEVO.Imaging.Wjp.Discovery.Manager;
using IXVEVO.Imaging.Wjp.Sdk.Core.Framework;
using System.IO;
using IXVEVO.Imaging.Wjp.Communication;

namespace IXVEVO.Imaging.Wjp.Discovery.Methods
{
    /// <summary>
    /// Specified address discovery method
    /// </summary>
    public class DiscoveryMethodSpecifiedAddressComponent : AbstractDiscoveryMethod
    {
        /// <summary>
        /// Name of Discovery Method
        /// </summary>
        public static string COMPONENT_NAME = "Specified Address";
        public static ITracer Tracer = InstrumentationFactory.CreateTracer(typeof(DiscoveryMethodSpecifiedAddressComponent));

        /// <summary>
        /// Upper bound on ping threads when configuration does not supply PingThreadCount; the size
        /// actually used by StartDiscovery can be smaller.
        /// </summary>
        private const int DEFAULT_PING_THREAD_COUNT = 30;
        /// <summary>
        /// Default ping timeout in milliseconds. It is also the fixed sleep used while the work
        /// queue is throttled, whatever timeout is configured.
        /// </summary>
        private const int DEFAULT_PING_TIMEOUT = 1000;
        /// <summary>
        /// Once more than this many work items are waiting in the pool queue, StartDiscovery stops
        /// queuing until the queue drains below it.
        /// </summary>
        private const int MAX_THREADPOOL_Q_SIZE = 1024;
        /// <summary>
        /// Total number of ping attempts per address, not the number of extra attempts. The
        /// do-while in DoIpValidationWorkItem always makes at least one attempt, even when the
        /// value is zero.
        /// </summary>
        private const int DEFAULT_PING_RETRY_COUNT = 1;

        /// <summary>
        /// Held for the whole of StartDiscovery, so on one instance a second call blocks until the
        /// running discovery ends.
        /// </summary>
        private object syncRoot = new object();
        private int pingThreadCount = DEFAULT_PING_THREAD_COUNT;
        private int pingTimeout = DEFAULT_PING_TIMEOUT;
        private int pingRetryCount = DEFAULT_PING_RETRY_COUNT;
        private DiscoverySettingsSpecifiedAddress defaultSettings;
        /// <summary>
        /// Both progress fields are written only by the thread running StartDiscovery and are read
        /// through the NodesDiscovered and PercentComplete overrides.
        /// </summary>
        private int nodesDiscovered = 0;
        private int percentComplete = 0;
        private IFileStore fileStore;
        private PerformanceTuningSettings performanceTuningSettings;
        private ProtocolHelper protocolHelper;

        /// <summary>
        /// Constructs the discovery method
        /// </summary>
        public DiscoveryMethodSpecifiedAddressComponent(IDiscoveryManagerPlus discoveryManagerPlus, IEventRouter eventRouter, IFileStore fileStore, PerformanceTuningSettings perfSettings)
            : base(discoveryManagerPlus, eventRouter)
        {
            // Only fileStore is checked here; perfSettings is stored as given and is first used
            // when GetConfigSettings runs.
            Guard.ArgumentNotNull(fileStore, "fileStore");
            this.fileStore = fileStore;
            performanceTuningSettings = perfSettings;
            protocolHelper = new ProtocolHelper();
            OnStart();
        }

        #region Base Member Overrides

        /// <summary>
        /// Gets Method Name
        /// </summary>
        public override string MethodName
        {
            get { return COMPONENT_NAME; }
        }

        /// <summary>
        /// Gets Default Settings
        /// </summary>
        public override DiscoverySettings DefaultDiscoverySettings
        {
            get { return defaultSettings; }
            // The cast throws InvalidCastException for any settings object that is not
            // DiscoverySettingsSpecifiedAddress.
            set { defaultSettings = (DiscoverySettingsSpecifiedAddress)value; }
        }

        /// <summary>
        /// Gets Number of Nodes Discovered
        /// </summary>
        public override int NodesDiscovered
        {
            get { return nodesDiscovered; }
        }

        /// <summary>
        /// Percentage complete
        /// </summary>
        public override int PercentComplete
        {
            get { return percentComplete; }
        }

        /// <summary>
        /// Starts Blocking Discover, Returns List of Discovered 
        /// </summary>
        /// <param name="settings"></param>
        /// <returns></returns>
        public override NetworkNodeCollection StartDiscovery(DiscoverySettings settings, CredentialList credentials)
        {
            Tracer.Debug("StartDiscovery - ENTRY");
            // Reloads thread count, timeout and retry count on every run, so configuration changes
            // apply to the next discovery without rebuilding the component. The bool result is not
            // checked: on a bad value the fields keep whatever they held before.
            GetConfigSettings();
            DiscoverySettingsSpecifiedAddress specifiedAddressSettings = null;
            // Two settings shapes are accepted. A list of files and ranges is flattened into a
            // single node list first, and any other type is rejected before any state changes.
            if (settings is DiscoverySettingsSpecifiedAddress)
            {
                specifiedAddressSettings = (DiscoverySettingsSpecifiedAddress)settings;
            }
            else if (settings is DiscoverySettingsSpecifiedAddressList)
            {
                specifiedAddressSettings = ConvertToSpecifiedSettings((DiscoverySettingsSpecifiedAddressList)settings);
            }
            else
            {
                Tracer.Debug("StartDiscovery - Settings must be Specified Address settings.");
                throw new DiscoveryException("Settings must be Specified Address settings.");
            }
            NetworkNodeCollection list = new NetworkNodeCollection() ;
            lock (syncRoot)
            {
                WorkerThreadPool workerPool = null;
                // Use 5 ping threads per 256 addresses, where 256 is the number of addresses in the
                // smallest I.P. v4 subnet that can be specified.
                Int64 threadCount = Math.Max(specifiedAddressSettings.SpecifiedNodes.Count / 256, 1) * 5;
                // Don't use more threads than were requested.
                if (threadCount > pingThreadCount)
                {
                    // With the default cap of 30: 100 nodes gives max(0,1)*5 = 5 threads, 600
                    // nodes gives 2*5 = 10 threads, and 10000 nodes gives 39*5 = 195 threads, cut
                    // to 30.
                    threadCount = pingThreadCount;
                }
                // The pool is disposed by the using block only after the finally below has called
                // ShutDown on it.
                using (workerPool = new PerformanceWorkerThreadPool((int)threadCount, "SpecifiedAddressPingThreadPool"))
                {
                    try
                    {
                        #region Start Discovery
                        // Progress is reset only after the state becomes Running, so a caller
                        // polling NodesDiscovered during a new run never sees the previous run's
                        // totals mixed with a Running state.
                        SetDiscoveryState(MethodState.Running);
                        nodesDiscovered = 0;
                        percentComplete = 0;
                        // Number of addresses to process
                        long numAddresses = (long)specifiedAddressSettings.SpecifiedNodes.Count;
                        long numAddressesSent = 0;
                        foreach (NetworkNode node in specifiedAddressSettings.SpecifiedNodes)
                        {
                            #region Start Worker Item
                            // DiscoveryState can be changed from another thread (for example by a
                            // stop request), and it is checked before each node so that a stop
                            // prevents any further work from being queued.
                            if (DiscoveryState != MethodState.Running)
                            {
                                break;
                            }
                            try
                            {
                                #region Do some queue throttling
                                // Blocks the producer while the queue holds more than
                                // MAX_THREADPOOL_Q_SIZE items, sleeping 1000 ms per check. The
                                // loop also exits as soon as the state leaves Running, and the
                                // check after it then leaves the foreach.
                                while (DiscoveryState == MethodState.Running)
                                {
                                    if (workerPool.NumWorkItemsInQueue > MAX_THREADPOOL_Q_SIZE)
                                    {
                                        if (DiscoveryState != MethodState.Running)
                                        {
                                            break;
                                        }
                                        System.Threading.Thread.Sleep(DEFAULT_PING_TIMEOUT);
                                    }
                                    else
                                    {
                                        break;
                                    }
                                }
                                if (DiscoveryState != MethodState.Running)
                                {
                                    break;
                                }
                                #endregion
                                #region Queue Work Item
                                SpecifiedAddressData specifiedAddressData = null;
                                // A host name takes priority over any address. Otherwise the first
                                // non-null address is used in this order: IPv4, IPv6 global
                                // unicast, unique local, site local, link local, other.
                                if (node.Hostname != null)
                                {
                                    specifiedAddressData = new SpecifiedAddressData(list, node.Hostname, settings);
                                }
                                else
                                {
                                    string addressString = String.Empty;
                                    if (node.AddressIpv4 != null)
                                    {
                                        addressString = node.AddressIpv4.ToString();
                                    }
                                    else if (node.AddressIpv6GlobalUnicast != null)
                                    {
                                        addressString = node.AddressIpv6GlobalUnicast.ToString();
                                    }
                                    else if (node.AddressIpv6UniqueLocal != null)
                                    {
                                        addressString = node.AddressIpv6UniqueLocal.ToString();
                                    }
                                    else if (node.AddressIpv6SiteLocal != null)
                                    {
                                        addressString = node.AddressIpv6SiteLocal.ToString();
                                    }
                                    else if (node.AddressIpv6LinkLocal != null)
                                    {
                                        addressString = node.AddressIpv6LinkLocal.ToString();
                                    }
                                    else
                                    {
                                        // Yields null when the node has no host name and no
                                        // address of any kind; that null is still queued as the
                                        // item's address.
                                        addressString = node.AddressIpv6Other?.ToString();
                                    }
                                    specifiedAddressData = new SpecifiedAddressData(list, addressString, settings);
                                }
                                // Each work item shares the same list, so all results accumulate
                                // in the collection that StartDiscovery returns. The settings
                                // passed to the work item are the caller's original object, not
                                // the converted one.
                                workerPool.QueueUserWorkItem(new WaitCallback(DoIpValidationWorkItem), specifiedAddressData);
                                #endregion
                                numAddressesSent++;
                                nodesDiscovered = list.Count;
                                // Counts an address as done once it has been queued and is neither
                                // running nor waiting. For example, 100 sent, 5 running, 20
                                // queued, 400 total gives (100-5-20)/400*100 = 18.75, which
                                // becomes 18.
                                double workPercentage = ((double)(numAddressesSent - workerPool.NumWorkItemsRunning - workerPool.NumWorkItemsInQueue) / numAddresses) * 100;
                                percentComplete = (int)workPercentage;
                            }
                            catch (Exception ex)
                            {
                                SetDiscoveryState(MethodState.Stopped);
                                Tracer.Debug("StartDiscovery - caught exception : " + ex.ToString());
                                throw;
                            }
                            #endregion
                        }
                        // Polls every 500 ms until WaitForAllItems reports the pool is idle,
                        // refreshing the progress figures between polls. A state change out of
                        // Running ends the wait early.
                        do
                        {
                            if (DiscoveryState != MethodState.Running)
                            {
                                break;
                            }
                            #region Wait until the worker pool is empty
                            nodesDiscovered = list.Count;
                            double workPercentage = ((double)(numAddressesSent - workerPool.NumWorkItemsRunning - workerPool.NumWorkItemsInQueue) / numAddresses) * 100;
                            percentComplete = (int)workPercentage;
                            #endregion
                        }
                        while (!workerPool.WaitForAllItems(500));
                        #endregion
                    }
                    catch (Exception ex)
                    {
                        SetDiscoveryState(MethodState.Stopped);
                        Tracer.Debug("StartDiscovery - caught exception : " + ex.ToString());
                        throw;
                    }
                    finally
                    {
                        // Runs on success, on stop and on exception alike. It gives in-flight
                        // pings up to twice the ping timeout (2000 ms with the default) to finish.
                        workerPool.ShutDown(pingTimeout * 2);
                    }
                }
                #region state finally
                // Reached both on completion and after a stop, so PercentComplete reads 100 even
                // when discovery was cut short.
                nodesDiscovered = list.Count;
                percentComplete = 100;
                #endregion
                SetDiscoveryState(MethodState.Stopped);
            }
            Tracer.Debug("StartDiscovery - EXIT");
            return list;
        }
        #endregion 

        /// <summary>
        /// Merges nodes from every listed file and then from every per-range collection into one
        /// list. A node already present, as judged by the collection's Contains, is skipped, so
        /// duplicates across files and ranges appear once, in first-seen order.
        /// </summary>
        private DiscoverySettingsSpecifiedAddress ConvertToSpecifiedSettings(DiscoverySettingsSpecifiedAddressList settings)
        {
            NetworkNodeCollection networkNodeList = new NetworkNodeCollection();
            foreach (string currentFile in settings.Files)
            {
                // The combined path is split apart again in ReadFile, because the file store takes
                // the name and the directory separately.
                string fullFilePath = Path.Combine(settings.FileSubDirectory, currentFile);
                foreach (NetworkNode node in ReadFile(fullFilePath))
                {
                    if (!networkNodeList.Contains(node))
                        networkNodeList.Add(node);
                }
            }
            foreach (NetworkNodeCollection perRangeList in settings.NodeLists.Values)
            {
                foreach (NetworkNode node in perRangeList)
                {
                    if (!networkNodeList.Contains(node))
                        networkNodeList.Add(node);
                }
            }

            // Keeps the ManagedUnitType from the list settings, so the converted settings describe
            // the same unit type.
            DiscoverySettingsSpecifiedAddress discoverySettings = new DiscoverySettingsSpecifiedAddress(networkNodeList, settings.ManagedUnitType);
            return discoverySettings;
        }

        private NetworkNodeCollection ReadFile(string filePath)
        {
            NetworkNodeCollection networkNodeList = new NetworkNodeCollection();
            // The file is read through the injected file store rather than the local file system,
            // so filePath only has to be meaningful to that store.
            string specifiedAddessFileName = Path.GetFileName(filePath);
            string directory = Path.GetDirectoryName(filePath);
            using (StreamReader readerObject = new StreamReader(fileStore.ReadFile(specifiedAddessFileName, directory)))
            {
                while (!readerObject.EndOfStream)
                {
                    string buffer = readerObject.ReadLine().Trim();
                    // Lines are trimmed first. Blank lines and lines starting with ';' or '#' are
                    // ignored.
                    if (!buffer.StartsWith(";") && !buffer.StartsWith("#") && !String.IsNullOrEmpty(buffer))
                    {
                        string[] tokens = buffer.Split(new char[] { ' ', '\t' });
                        UriHostNameType type = Uri.CheckHostName(tokens[0]);
                        if (type == UriHostNameType.IPv4 || type == UriHostNameType.Dns)
                        {
                            networkNodeList.Add(new NetworkNode(tokens[0]));
                        }
                        else //Unsupported Node Type
                        {
                            Tracer.Debug("ReadFile() - Address {0} is not a supported netType {1}", new object[] { tokens[0], type });
                        }
                    }
                }
            }
            return networkNodeList;
        }

        /// <summary>
        /// Runs on a pool thread once per queued node. It adds a node to the shared result list
        /// only if the address answers ping within the configured number of attempts.
        /// </summary>
        private void DoIpValidationWorkItem(object data)
        {
            SpecifiedAddressData specifiedAddessData = data as SpecifiedAddressData;
            if (specifiedAddessData == null)
            {
                throw new DiscoveryException("DoIpValidationWorkItem() - passed an invalid object.  Must be of type SpecifiedAddressData");
            }

            // IsShuttingDown is a static member of WorkerThreadPool, so it is checked on the type
            // rather than on the pool that queued this item. While it is set, work items return
            // without pinging or adding anything.
            bool isValid = true;

            // check if we are shutting down'
            if (WorkerThreadPool.IsShuttingDown)
            {
                return;
            }
            try
            {
                // Check to see if the device failed and needs to be ping'd agian.
                int currPingCount = 1;
                // With pingRetryCount 3, an address that never answers is pinged 3 times; the
                // first successful reply stops the loop.
                do
                {
                    isValid = ICMP.Ping(specifiedAddessData.Address, pingTimeout);
                    if (isValid)
                    {
                        break;
                    }
                    currPingCount++;
                }
                while (currPingCount <= pingRetryCount);
            }
            catch (System.Net.NetworkInformation.PingException)
            {
                // A PingException counts as no answer. Other exceptions from ICMP.Ping are not
                // caught here.
                isValid = false;
            }

            if (isValid)
            {
                NetworkNode nn = new NetworkNode();
                IPAddress ip;
                // A string that parses as an IP address is stored in an address field. Anything
                // else (a host name) goes to Hostname, so the returned node keeps the same form
                // the caller supplied.
                if (IPAddress.TryParse(specifiedAddessData.Address, out ip))
                {
                    // IPv6 addresses are filed under the field matching their IPTypes category.
                    // Every other parsed address is treated as IPv4.
                    if (protocolHelper.IsValidIPv6Address(specifiedAddessData.Address))
                    {
                        switch (IPTypes.QueryIPv6Type(ip))
                        {
                            case IPTypes.IPType.IPv6UniqueLocal:
                                nn.AddressIpv6UniqueLocal = ip;
                                break;
                            case IPTypes.IPType.IPv6SiteLocal:
                                nn.AddressIpv6SiteLocal = ip;
                                break;
                            case IPTypes.IPType.IPv6LinkLocal:
                                nn.AddressIpv6LinkLocal = ip;
                                break;
                            case IPTypes.IPType.IPv6GlobalUnicast:
                                nn.AddressIpv6GlobalUnicast = ip;
                                break;
                            case IPTypes.IPType.Ipv6Other:
                                nn.AddressIpv6Other = ip;
                                break;
                        }
                    }
                    else
                    {
                        nn.AddressIpv4 = ip;
                    }
                }
                else
                {
                    nn.Hostname = specifiedAddessData.Address;
                }
                nn.TimeDiscoveredFirst = DateTime.Now;
                // The method name comes from the settings given to StartDiscovery, which for the
                // list variant are the list settings themselves.
                nn.DiscoveryMethods.Add(specifiedAddessData.Settings.DiscoveryMethodName);
                // Several pool threads add to the same collection at once, and locking on the
                // collection itself serializes those adds.
                lock (specifiedAddessData.ValidNodes)
                {
                    specifiedAddessData.ValidNodes.Add(nn);
                    Tracer.Debug("DoIpValidationWorkItem() - Valid Node : " + specifiedAddessData.Address);
                }
            }
            else
            {
                Tracer.Debug("DoIpValidationWorkItem() - Invalid Node (ping failed) : " + specifiedAddessData.Address);
            }
        }

        /// <summary>
        /// Carries what one work item needs: the shared result collection, the address or host name
        /// to ping, and the caller's settings. It is immutable after construction.
        /// </summary>
        private class SpecifiedAddressData
        {
            private NetworkNodeCollection validNodes;
            private string ipAddressOrHostname;
            private DiscoverySettings settings;

            public NetworkNodeCollection ValidNodes
            {
                get { return validNodes; }
            }

            public string Address
            {
                get { return ipAddressOrHostname; }
            }
            public DiscoverySettings Settings
            {
                get { return settings; }
            }
            public SpecifiedAddressData(NetworkNodeCollection validNodes, string ipAddressOrHostname, DiscoverySettings settings)
            {
                this.validNodes = validNodes;
                this.ipAddressOrHostname = ipAddressOrHostname;
                this.settings = settings;
            }
        }

        /// <summary>
        /// Returns false when a configured value is not an integer. Values read before the failure
        /// are kept; for example, a bad PingTimeout leaves pingRetryCount at its previous value,
        /// which is 1 on a first run.
        /// </summary>
        private bool GetConfigSettings()
        {
            try
            {
                ConfigurationHelper ch = ConfigurationHelper.Instance;
                // The thread count comes from performance tuning settings, while timeout and retry
                // count come from ConfigurationHelper below.
                pingThreadCount = performanceTuningSettings.GetIntConfigItem(DiscoveryMethodSpecifiedAddressComponent.COMPONENT_NAME, "PingThreadCount", DEFAULT_PING_THREAD_COUNT);

                ConfigurationItemString item = (ConfigurationItemString)ch.GetConfigurationItem("SpecifiedAddress.PingTimeout");
                if (item != null && item.StringValue != null)
                {
                    try
                    {
                        // Convert.ToInt32 failures, such as "abc" or a value too large for Int32,
                        // are rethrown as ConfigurationException and end up in the outer catch.
                        pingTimeout = Convert.ToInt32(item.StringValue);
                    }
                    catch (Exception)
                    {
                        throw new ConfigurationException("GetConfigSettings() - SpecifiedAddress.PingTimeout value expected from DiscoverySettings.config.xml is integer");
                    }
                }
                else
                {
                    Tracer.Debug("GetConfigSettings() - PingTimeout not found in config file: " + DiscoveryMethodSpecifiedAddressComponent.COMPONENT_NAME + ".config.xml.  Setting default");
                    // When the key is absent, the default is both applied and written back to
                    // configuration, so later reads find an explicit value.
                    pingTimeout = DEFAULT_PING_TIMEOUT;
                    item = new ConfigurationItemString("SpecifiedAddress.PingTimeout", null);
                    item.StringValue = pingTimeout.ToString();
                    ch.SetConfigurationItem(item);
                }

                item = (ConfigurationItemString)ch.GetConfigurationItem("SpecifiedAddress.PingRetryCount");
                if (item != null && item.StringValue != null)
                {
                    try
                    {
                        pingRetryCount = Convert.ToInt32(item.StringValue);
                    }
                    catch (Exception)
                    {
                        throw new ConfigurationException("GetConfigSettings() - SpecifiedAddress.PingRetryCount value expected from DiscoverySettings.config.xml is integer");
                    }
                }
                else
                {
                    Tracer.Debug("GetConfigSettings() - PingRetryCount not found in config file: " + DiscoveryMethodSpecifiedAddressComponent.COMPONENT_NAME + ".config.xml.  Setting default");
                    pingRetryCount = DEFAULT_PING_RETRY_COUNT;
                    item = new ConfigurationItemString("SpecifiedAddress.PingRetryCount", null);
                    item.StringValue = pingRetryCount.ToString();
                    ch.SetConfigurationItem(item);
                }
            }
            catch (ConfigurationException ex)
            {
                Tracer.Warning("GetConfigSettings() - ConfigurationException caught", ex);
                return false;
            }
            return true;
        }
    }
}
