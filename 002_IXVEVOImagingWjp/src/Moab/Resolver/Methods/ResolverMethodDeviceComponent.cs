/*
 * Resolves a network node into device nodes by trying up to three protocols in a fixed order: web
 * services (only when no OID collection is given), then SNMP v3 when discovery has it enabled,
 * then SNMP v1, stopping at the first one that returns a collection. Each stage can be turned off
 * by a "yes" skip flag kept in the shared ConfigurationHelper, and SNMP timeout, port and retries
 * are read from and written back to that same store. Resolved DeviceNodes are stamped with this
 * method's name and type and checked for LPDWW support, and each node with a known value is
 * published to the event router. Between stages the WorkerThreadPool shutdown flag is checked, so
 * a stopped discovery returns null without publishing. Credential lists are passed by ref, so the
 * SNMP and web services stages can replace a null list and add entries that later stages and the
 * published events then see.
 */
namespace IXVEVO.Imaging.Wjp.Moab.Resolver.Methods
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Text.RegularExpressions;
    using IXVEVO.Imaging.Wjp.Communication;
    using IXVEVO.Imaging.Wjp.Communication.Protocol.Snmp;
    using IXVEVO.Imaging.Wjp.Communication.Protocol.Web.Services;
    using IXVEVO.Imaging.Wjp.Discovery.Client;
    using IXVEVO.Imaging.Wjp.Discovery.Library;
    using IXVEVO.Imaging.Wjp.Moabdevice.Client;
    using IXVEVO.Imaging.Wjp.Sdk.Core.Framework;

    /// <summary>
    /// Implements an <strong>IResolverMethod</strong> that can SNMP resolve a 
    /// <see cref="System.Net.IPAddress"/> document network device nodes.
    /// </summary>
    /// <remarks>The ResolverMethodDevice is used by the <see cref="ResolverManager"/>.</remarks>
    public class ResolverMethodDeviceComponent : AbstractMoabResolverMethod
    {
        #region Constants

        /// <summary>
        /// ResolverMethodDevice name.
        /// </summary>
        public static string COMPONENT_NAME = "ResolverMethodDevice";

        /// <summary>
        /// Device resolve type.
        /// </summary>
        private enum DeviceResolveType
        {
            /// <summary>
            /// No values available.
            /// </summary>
            None,

            /// <summary>
            /// SNMP v1 resolved.
            /// </summary>
            SnmpV1,

            /// <summary>
            /// SNMP v3 resolved.
            /// </summary>
            SnmpV3,
            /// <summary>
            /// WS- Man resolved
            /// </summary>
            WSMan,
            /// <summary>
            /// WSManAdapted
            /// </summary>
            WSManAdapted   
        }

        /// <summary>
        /// Suffix appended to a node's LastDiscoveryMethod to build MoeNameLastDiscoverTime; for
        /// example, a method value of "SnmpV1" gives "SnmpV1_LASTDISCOVERTIME".
        /// </summary>
        private const string LASTDISCOVERTIME = "_LASTDISCOVERTIME";

        #endregion

        #region Members

        /// <summary>
        /// SNMP timeout, port and retries; every read of DefaultSettings refreshes these from
        /// configuration, and the setter replaces the whole object.
        /// </summary>
        private ResolverSettingsDevice defSettings = new ResolverSettingsDevice();

        /// <summary>
        /// Web Services resolver.
        /// </summary>
        private WSResolver wsResolver;

        /// <summary>
        /// Consulted by V3Enabled before each SNMP v3 attempt.
        /// </summary>
        private IDiscoveryManager discoveryManager;
        /// <summary>
        /// Receives one EventDiscoveryDeviceResolved per resolved node that has a known LPDWW
        /// value.
        /// </summary>
        private IEventRouter eventRouter;

        /// <summary>
        /// SNMP resolver interface.
        /// </summary>
        private ISnmpResolver snmpResolver;
        /// <summary>
        /// Passed unchanged to the WSResolver constructor and not read anywhere else here.
        /// </summary>
        private bool skipDSSCallforAdaptedProbeMatch;

        /// <summary>
        /// Type stamped on every resolved node and returned by ManagedUnitType, so both always
        /// agree.
        /// </summary>
        private Type mut = typeof(NetworkConnectedDeviceID);

        /// <summary>
        /// Configuration keys for the three skip flags; a stored value of "yes", in any letter
        /// case, means skip that stage, and any other text means run it.
        /// </summary>
        private const string SkipSnmpV1String = "ResolverMethodDevice.SkipSnmpV1";
        private const string SkipSnmpV3String = "ResolverMethodDevice.SkipSnmpV3";
        private const string SkipWSString = "ResolverMethodDevice.SkipWS";

        #endregion

        #region IResolverMethod Members

        /// <summary>
        /// Create an instance of the ResolverMethodDeviceComponent.
        /// </summary>
        /// <param name="resolverManagerPlus">Resolver Manager used to auto register the resolver method</param>
        /// <param name="iSnmpResolver">ISnmpResolver</param>
        /// <param name="iDiscovery">IDiscovery Interface</param>
        /// <param name="iTransfer">ITransfer Interface</param>
        /// <param name="iDiscoveryManager">IDiscoveryManager Interface</param>
        /// <param name="iEventRouter">IEventRouter Interface</param>
        /// <param name="skipDSSCallforAdaptedProbeMatch">Flag to skip the WS-Man call for adapted probe match</param>
        public ResolverMethodDeviceComponent(
            IResolverManagerPlus resolverManagerPlus,
            ISnmpResolver iSnmpResolver,
            IDiscovery iDiscovery,
            ITransfer iTransfer,
            IDiscoveryManager iDiscoveryManager,
            IEventRouter iEventRouter,
            bool skipDSSCallforAdaptedProbeMatch) : base(resolverManagerPlus)
        {
            // Must be assigned before Initialize runs, because Initialize hands this field to the
            // WSResolver constructor; otherwise the resolver would always get false.
            this.skipDSSCallforAdaptedProbeMatch = skipDSSCallforAdaptedProbeMatch;
            // Loads the configuration defaults, registers with the resolver manager and builds the
            // web services resolver, in that order.
            Initialize(
                resolverManagerPlus,
                iSnmpResolver,
                iDiscovery,
                iTransfer,
                iDiscoveryManager,
                iEventRouter);
            // Sets the tracer again after Initialize; the resulting instance is of the same type
            // as the one Initialize created.
            Tracer = InstrumentationFactory.CreateTracer(typeof(ResolverMethodDeviceComponent));
        }

        /// <summary>
        /// Sets the tracer first so that the later steps can log, then loads the SNMP defaults,
        /// which throws ConfigurationException on a non-integer value and so stops construction,
        /// then registers through the base class. It stores the SNMP resolver, discovery manager
        /// and event router last and creates the WSResolver from the discovery and transfer
        /// interfaces.
        /// </summary>
        private void Initialize(
            IResolverManagerPlus iResolverManagerPlus,
            ISnmpResolver iSnmpResolver,
            IDiscovery iDiscovery,
            ITransfer iTransfer,
            IDiscoveryManager iDiscoveryManager,      
            IEventRouter iEventRouter)
        {
            Tracer = InstrumentationFactory.CreateTracer(typeof(ResolverMethodDeviceComponent));
            GetConfigDefaults();
            Initialize(iResolverManagerPlus);

            // Save the Snmp resolver reference
            snmpResolver = iSnmpResolver;
            discoveryManager = iDiscoveryManager;
            eventRouter = iEventRouter;

            // Create Web Services resolver
            wsResolver = new WSResolver(iDiscovery, iTransfer, true, false, skipDSSCallforAdaptedProbeMatch);
        }

        /// <summary>
        /// Compare two resolver methods for sorting.
        /// </summary>
        /// <param name="obj">Resolver method being compared.</param>
        /// <returns>
        /// IComparable standard implementation.
        /// </returns>
        public override int CompareTo(object obj)
        {
            // Returns 1 whatever obj is, including null, so this method always reports itself as
            // greater than the object it is compared with.
            return 1;
        }

        /// <summary>
        /// Gets the IManagedUnit type.
        /// </summary>
        public override Type ManagedUnitType
        {
            get
            {
                // Same Type instance that ResolveNode assigns to each resolved DeviceNode.
                return mut;
            }
        }

        /// <summary>
        /// Gets the protocol resolver method.
        /// </summary>
        /// <value>
        /// The protocol.
        /// </value>
        public override string Protocol
        {
            get
            {
                // Names the three protocols that ResolveNode can try.
                return "SnmpV1/SnmpV3/WS";
            }
        }
        #endregion

        #region IMoabResolverMethod

        /// <summary>
        /// Gets or sets the default settings.
        /// </summary>
        /// <value>
        /// The default settings.
        /// </value>
        public override ResolverSettings DefaultSettings
        {
            get
            {
                // Re-reads timeout, port and retries from configuration on every get, so callers
                // see the current stored values. A stored non-integer makes this getter throw
                // ConfigurationException.
                GetConfigDefaults();
                return defSettings;
            }

            set
            {
                // The as-cast yields null both for a null value and for any other ResolverSettings
                // subtype, so both are rejected with DiscoveryException.
                var setting = value as ResolverSettingsDevice;
                if (setting == null)
                {
                    throw new DiscoveryException("DefaultSettings - Not of Type " + typeof(ResolverSettingsDevice).FullName);
                }

                defSettings = setting;
                // Writes the three SNMP values of the new settings to configuration, so the next
                // get, which re-reads configuration, returns them instead of older stored ones.
                SetConfigResolverSettings();
            }
        }

        /// <summary>
        /// Gets the name of the method.
        /// </summary>
        /// <value>
        /// The name of the method.
        /// </value>
        public override string MethodName
        {
            get { return COMPONENT_NAME; }
        }

        /// <summary>
        /// Resolves the node.
        /// </summary>
        /// <param name="node">The node.</param>
        /// <param name="credentials">The credentials.</param>
        /// <returns>
        /// Value of the NetworkNode or null.
        /// </returns>
        public override NetworkNode ResolveNode(NetworkNode node, CredentialList credentials)
        {
            // Passes null for both the OID collection and the model collection, so the web
            // services stage is eligible.
            return ResolveNode(node, credentials, null, null);
        }

        /// <summary>
        /// Runs the staged resolution and returns the first node of the collection when at least
        /// one DeviceNode has a known LPDWW value, or null otherwise. It also returns null when
        /// node is null, when every stage fails or is skipped, or when shutdown is seen at any
        /// checkpoint.
        /// </summary>
        public override NetworkNode ResolveNode(NetworkNode node, CredentialList credentials, IDictionary<string, OidType> oidCollection, IEnumerable<string> hpSupportedDeviceModelCollection)
        {
            this.Tracer.Debug("ResolveNode() - ENTRY");

            // Only used in the final trace message; it records which stage produced the
            // collection.
            DeviceResolveType resolveType = DeviceResolveType.None;
            NetworkNodeCollection nodeCollection = null;

            // A null node is rejected before any tracing that would dereference it.
            if (node == null)
            {
                this.Tracer.Debug(string.Format("ResolveNode() - node is null"));
                return null;
            }

            this.Tracer.Debug("ResolveNode() - Trying to ResolveNode " + node);

            // First shutdown checkpoint; no network call has been made yet.
            if (WorkerThreadPool.IsShuttingDown)
            {
                this.Tracer.Debug("ResolveNode() - Discovery was stopped for GUID : " + node.GuidDiscovery.ToString() + ". Return without resolving and posting event (stage-1).");
                return null;
            }

            // Web services is only tried when no OIDs were requested, so a call with OIDs always
            // goes straight to SNMP.
            if (oidCollection == null || oidCollection.Count == 0)
            {
                // try anonymous access using HTTP get first
                if (!this.SkipWS && node.ProbeMatch != null)
                {
                    // The credentials variable is passed by ref, so the web services resolver can
                    // replace it, and the SNMP stages and published events then use that value.
                    nodeCollection = wsResolver.ResolveNode(node, ref credentials);
                    if (nodeCollection != null)
                    {
                        // The probe match document chooses the adapted WS-Man type or the plain
                        // WS-Man type; the choice only affects logging.
                        resolveType = WSHelper.IsHPLedmDevice(node.ProbeMatch.DocumentElement) ? DeviceResolveType.WSManAdapted : DeviceResolveType.WSMan;
                        // Only the first node gets a BitronicsId here. If it is not a DeviceNode,
                        // the as-cast gives null and both TryResolveBitronics methods return false
                        // without touching it.
                        ResolveBitronicsId(nodeCollection[0] as DeviceNode, credentials);
                    }
                    else
                    {
                        this.Tracer.Debug("ResolveNode() - WS Resolution failed for " + node.AddressIpv4);
                    }
                }

                // Second checkpoint, only reached when the web services block was entered.
                if (WorkerThreadPool.IsShuttingDown)
                {
                    this.Tracer.Debug("ResolveNode() - Discovery was stopped for GUID : " + node.GuidDiscovery.ToString() + ". Return without resolving and posting event (stage-2).");
                    return null;
                }
            }

            // try SNMP v3 if WS query failed
            if (nodeCollection == null && !this.SkipSnmpV3 && V3Enabled())
            {
                nodeCollection = ResolveNodeV3(node, ref credentials, oidCollection, hpSupportedDeviceModelCollection);
                if (nodeCollection != null)
                {
                    resolveType = DeviceResolveType.SnmpV3;
                }
            }

            if (WorkerThreadPool.IsShuttingDown)
            {
                this.Tracer.Debug("ResolveNode() - Discovery was stopped for GUID : " + node.GuidDiscovery.ToString() + ". Return without resolving and posting event (stage-3).");
                return null;
            }

            // try SNMP v1 if SNMP v3 query failed
            if (nodeCollection == null && !this.SkipSnmpV1)
            {
                // Tried last. ResolveNodeV1 may add the default community credential to
                // credentials, which then appears in the published events.
                nodeCollection = ResolveNodeV1(node, ref credentials, oidCollection, hpSupportedDeviceModelCollection);
                if (nodeCollection != null)
                {
                    resolveType = DeviceResolveType.SnmpV1;
                }
            }

            if (WorkerThreadPool.IsShuttingDown)
            {
                this.Tracer.Debug("ResolveNode() - Discovery was stopped for GUID : " + node.GuidDiscovery.ToString() + ". Return without resolving and posting event (stage-4).");
                return null;
            }

            // An empty, non-null collection is treated like a failure and ends at the "without
            // finding anything" trace.
            if ((nodeCollection != null) && (nodeCollection.Count > 0))
            {
                // The foreach casts each element to DeviceNode, so the collection must hold only
                // DeviceNodes or the loop throws InvalidCastException.
                foreach (DeviceNode deviceNode in nodeCollection)
                {
                    deviceNode.ManagedUnitType = mut;
                    // Records this method's name on the node, next to any other resolvers that
                    // have handled it.
                    deviceNode.AddResolverMethod(COMPONENT_NAME);
                    deviceNode.MoeNameLastDiscoverTime = deviceNode.LastDiscoveryMethod + LASTDISCOVERTIME;

                    // Nodes that are not Gemstone get false at once; only Gemstone nodes query the
                    // web services resolver, which can return an unknown value. For example,
                    // BitronicsId "MCL:EN;MCV:8;" is Gemstone and triggers the query, while a null
                    // BitronicsId gives false with no query.
                    deviceNode.IsLPDWWSupport = IsGemstoneDevice(deviceNode.BitronicsId) ? this.wsResolver.ResolveNodeForLPDWW(node, ref credentials) : false;

                    // Anonymous resolution... send the device resolved event to everyone
                    EventDiscoveryDeviceResolved deviceResolveEvent;

                    // A node whose LPDWW support stays unknown is logged and gets no event;
                    // GetValidDevices also leaves it out of the validity count.
                    if (!deviceNode.IsLPDWWSupport.HasValue)
                    {
                        Tracer.Info("ResolveNode() - ipV4address=" + GetTraceString(deviceNode.AddressIpv4?.ToString()) + 
                                                    ", model=" + GetTraceString(deviceNode.DeviceModel) +
                                                    ", serial=" + GetTraceString(deviceNode.SerialNum) +
                                                    ", bitronics=" + GetTraceString(deviceNode.BitronicsId) +
                                                    " msg=Excluding device from results because a required property (IsLPDWWSupport) could not be determined.");
                    }
                    else
                    {
                        // The event carries the credentials as they are at this point, including
                        // any entries added by the SNMP v1 stage.
                        deviceResolveEvent = new EventDiscoveryDeviceResolved(deviceNode, credentials);
                        Tracer.Debug("ResolveNode() - Device Resolved: " + deviceNode);

                        // Checked for each node right before publishing, so a stop during the loop
                        // keeps the events already sent and returns null.
                        if (WorkerThreadPool.IsShuttingDown)
                        {
                            this.Tracer.Debug("ResolveNode() - Discovery was stopped for GUID : " + node.GuidDiscovery.ToString() + ". Return without resolving and posting event (stage-6).");
                            return null;
                        }

                        try
                        {
                            // Publishes with true first. If the router is paused and throws
                            // EventRouterPausedException, the same event is published again with
                            // false.
                            eventRouter.PublishEvent(deviceResolveEvent, true);
                        }
                        catch (EventRouterPausedException)
                        {
                            eventRouter.PublishEvent(deviceResolveEvent, false);
                        }
                    }
                }

                Tracer.Debug("ResolveNode() - Completed successfully " + node.AddressIpv4 + " with resolution type " + resolveType);
                // The returned node is the collection's first element itself, chosen once at least
                // one element passes the LPDWW check.
                return GetValidDevices(nodeCollection);
            }

            Tracer.Debug("ResolveNode() - Completed without finding anything - " + node.AddressIpv4);
            return null;
        }

        /// <summary>
        /// Returns a trace string for the string passed if it's null or empty
        /// </summary>
        /// <param name="candidateValue">the string that could be null or empty</param>
        /// <returns>returns either "None" or the original value passed in</returns>
        private static string GetTraceString(string candidateValue)
        {
            // Substitutes "None" for null or empty values so the exclusion log shows a visible
            // placeholder.
            if (string.IsNullOrEmpty(candidateValue))
            {
                return "None";
            }

            return candidateValue;
        }

        /// <summary>
        /// Checks the device collection to verify if the device resolution has all the required 
        /// property values, if so, returns a NetworkNode object as the device to be returned
        /// from device resolution
        /// </summary>
        /// <param name="devices">the list of devices whose resolution has been attempted</param>
        /// <returns>the first device or null, if no device could be resolved properly</returns>
        private static NetworkNode GetValidDevices(NetworkNodeCollection devices)
        {
            // Keeps only DeviceNodes whose IsLPDWWSupport is known; nodes of any other type never
            // count.
            IEnumerable<NetworkNode> resolvedDevices = devices.Where(n =>
                                                          {
                                                              DeviceNode mn = n as DeviceNode;

                                                              return (mn != null && mn.IsLPDWWSupport != null);
                                                          });

            // Count() runs the filter over the whole collection; a single passing node is enough.
            if (resolvedDevices != null && resolvedDevices.Count() >= 1)
            {
                return devices[0];
            }
            else
            {
                return null;
            }
        }

        /// <summary>
        /// Checks the device support language to find if it is GemStone device or not
        /// </summary>
        /// <param name="bitronicsId">If the device is LEDM device, then a not null bitronicsId is passed else null</param>
        /// <returns>return false for non-Ledm device, else returns the IsGemStone flag</returns>
        private static bool IsGemstoneDevice(string bitronicsId)
        {
            // Null or empty ids return false before either regex runs.
            if (string.IsNullOrEmpty(bitronicsId))
            {
                return false;
            }

            double minDesignation = 0;
            // Lazy match of the text after the first "MCL:" up to the next ";". For
            // "MCL:EN;MCV:9;" this gives "EN". If there is no match, Value is an empty string,
            // which never equals "EN".
            string matchValue = Regex.Match(bitronicsId, "(?<=MCL:).*?(?=;)").Value;
            // Reads the text between "MCV:" and the next ";" as a double. If there is no match or
            // the text does not parse, TryParse leaves minDesignation at 0, so the threshold check
            // below fails.
            double.TryParse(Regex.Match(bitronicsId, "(?<=MCV:).*?(?=;)").Value, out minDesignation);

            // hard code gemstone language
            if (string.Equals("EN", matchValue) && (minDesignation >= 8))
            {
                // Both conditions must hold: exactly "EN", case-sensitive, and a value of at least
                // 8. For example, "MCL:EN;MCV:7.5;" returns false.
                return true;
            }

            return false;
        }

        /// <summary>
        /// Tries every v3 credential first and uses v1 community names only when all of them fail.
        /// If both fail, the existing BitronicsId is left unchanged.
        /// </summary>
        private void ResolveBitronicsId(DeviceNode deviceNode, CredentialList credentials)
        {
            // Filled by whichever Try method succeeds; only read after a true return.
            SnmpResults bitronicsSnmpResults;

            // if v3 isn't enabled or this fails, fall back onto v1
            if (TryResolveBitronicsV3(deviceNode, credentials, out bitronicsSnmpResults))
            {
                deviceNode.BitronicsId = GetBitronicsResult(bitronicsSnmpResults);
            }
            else if (TryResolveBitronicsV1(deviceNode, credentials, out bitronicsSnmpResults))
            {
                deviceNode.BitronicsId = GetBitronicsResult(bitronicsSnmpResults);
            }
        }

        /// <summary>
        /// Returns the value stored under that OID key only when it is a string; a missing key,
        /// null results or any other value type gives null.
        /// </summary>
        private static string GetBitronicsResult(SnmpResults snmpResults)
        {
            string bitronicsId = null;

            if (snmpResults != null && snmpResults.ContainsKey("1.3.6.1.4.1.11.2.3.9.1.1.7.0"))
            {
                string id = snmpResults["1.3.6.1.4.1.11.2.3.9.1.1.7.0"].Value as string;
                if (id != null)
                {
                    bitronicsId = id;
                }
            }

            return bitronicsId;
        }

        /// <summary>
        /// Tries each community name in order and stops at the first TryGet that returns true.
        /// Success is judged by whether the last out value is non-null, not by TryGet's return
        /// value.
        /// </summary>
        private bool TryResolveBitronicsV1(NetworkNode deviceNode, CredentialList credentials, out SnmpResults snmpResults)
        {
            snmpResults = null;

            // Without an IPv4 address no IPV4Address can be built, so the query is skipped.
            if (deviceNode == null || deviceNode.AddressIpv4 == null)
            {
                return false;
            }

            // Always contains at least "public".
            IEnumerable<string> communityNames = GetCommunityNames(credentials);

            foreach (string communityName in communityNames)
            {
                if (this.snmpResolver.TryGet(new IPV4Address(deviceNode.AddressIpv4), "1.3.6.1.4.1.11.2.3.9.1.1.7.0", communityName, out snmpResults))
                {
                    break;
                }
            }

            return snmpResults != null;
        }

        /// <summary>
        /// With null credentials the list is just "public". Otherwise it holds the community names
        /// of all SnmpV1GetCredentials in order, with "public" appended if it is absent, and
        /// Distinct removes repeats. For example, credentials with "a", "a" and a v3 entry give
        /// "a", "public".
        /// </summary>
        private static IEnumerable<string> GetCommunityNames(CredentialList credentials)
        {
            List<string> communityNames = new List<string>();

            if (credentials == null)
            {
                communityNames.Add("public");
            }
            else
            {
                credentials.ToList().ForEach(
                    c =>
                    {
                        SnmpV1GetCredential snmpV1Credential = c as SnmpV1GetCredential;
                        if (snmpV1Credential != null)
                        {
                            communityNames.Add(snmpV1Credential.CommunityName);
                        }
                    });

                if (!communityNames.Contains("public"))
                {
                    communityNames.Add("public");
                }
            }

            return communityNames.Distinct();
        }

        /// <summary>
        /// Same pattern as the v1 version, but it iterates over v3 credentials. An empty credential
        /// list makes it return false at once, which sends ResolveBitronicsId to v1.
        /// </summary>
        private bool TryResolveBitronicsV3(NetworkNode deviceNode, CredentialList credentials, out SnmpResults snmpResults)
        {
            snmpResults = null;

            if (deviceNode == null || deviceNode.AddressIpv4 == null)
            {
                return false;
            }

            IEnumerable<SnmpV3Credential> v3Credentials = GetV3Credentials(credentials);

            foreach (SnmpV3Credential v3Credential in v3Credentials)
            {
                if (this.snmpResolver.TryGet(new IPV4Address(deviceNode.AddressIpv4), "1.3.6.1.4.1.11.2.3.9.1.1.7.0", v3Credential, out snmpResults))
                {
                    break;
                }
            }

            return snmpResults != null;
        }

        /// <summary>
        /// Collects the SnmpV3Credentials in list order; a null list gives an empty result, not
        /// "public" or any other default.
        /// </summary>
        private static IEnumerable<SnmpV3Credential> GetV3Credentials(CredentialList credentials)
        {
            List<SnmpV3Credential> v3Credentials = new List<SnmpV3Credential>();

            if (credentials != null)
            {
                credentials.ToList().ForEach(
                    c =>
                    {
                        SnmpV3Credential snmpV3Credential = c as SnmpV3Credential;
                        if (snmpV3Credential != null)
                        {
                            v3Credentials.Add(snmpV3Credential);
                        }
                    });
            }

            return v3Credentials;
        }

        /// <summary>
        /// Makes sure the default community from DefaultSettings is in the list, then tries each v1
        /// credential in order. The first one that yields a collection is marked Worked and ends
        /// the loop. Since creds is by ref, the caller's list gains the default credential, and a
        /// null list is replaced by a new one.
        /// </summary>
        private NetworkNodeCollection ResolveNodeV1(NetworkNode node, ref CredentialList creds, IDictionary<string, OidType> oidCollection, IEnumerable<string> hpSupportedDeviceModelCollection)
        {
            NetworkNodeCollection nodeColl = null;
            bool add = false;

            // A null list is replaced so the default credential can still be added and tried; the
            // new list reaches the caller through ref.
            if (creds == null)
            {
                creds = new CredentialList();
            }

            // Check if defsetting got override by any cluster creds
            foreach (Credential credential in creds)
            {
                SnmpV1GetCredential snmpCredential = credential as SnmpV1GetCredential;
                if (snmpCredential != null)
                {
                    // Each read of DefaultSettings re-reads configuration, so a stored non-integer
                    // SNMP value makes this comparison throw ConfigurationException.
                    if (snmpCredential.CommunityName == ((ResolverSettingsDevice)DefaultSettings).DeviceCredential.CommunityName)
                    {
                        add = true;
                        break;
                    }
                }
            }

            // Else set defsetting value to CredentialList 
            if (!add)
            {
                // Appended at the end of the list, so any credentials already given are tried
                // before the default one.
                SnmpV1GetCredential newSnmpCredential = new SnmpV1GetCredential(((ResolverSettingsDevice)DefaultSettings).DeviceCredential.CommunityName);
                creds.Add(newSnmpCredential);
            }

            foreach (Credential credential in creds)
            {
                SnmpV1GetCredential snmpV1Credential = credential as SnmpV1GetCredential;
                if (snmpV1Credential != null)
                {
                    try
                    {
                        // ArgumentNullException and DiscoveryException are logged and the loop
                        // moves on to the next credential. Any other exception type propagates out
                        // of ResolveNode.
                        nodeColl = this.snmpResolver.ResolveNodeV1(node, snmpV1Credential, oidCollection, hpSupportedDeviceModelCollection);
                    }
                    catch (ArgumentNullException ae)
                    {
                        Tracer.Warning("ArgumentNullException was caught in ResolveNodeV1()", ae);
                    }
                    catch (DiscoveryException ex)
                    {
                        Tracer.Warning("DiscoveryException was caught in ResolveNodeV1()", ex);
                    }

                    if (nodeColl != null)
                    {
                        // Records on the credential object that it succeeded; because the list is
                        // shared through ref, the published event's credential list shows this
                        // state.
                        credential.State = CredentialState.Worked;
                        break;
                    }
                }
            }

            return nodeColl;
        }

        /// <summary>
        /// Same loop as ResolveNodeV1 but with no default credential, so a list without any
        /// SnmpV3Credential returns null at once.
        /// </summary>
        private NetworkNodeCollection ResolveNodeV3(NetworkNode node, ref CredentialList creds, IDictionary<string, OidType> oidCollection, IEnumerable<string> hpSupportedDeviceModelCollection)
        {
            NetworkNodeCollection nodeColl = null;

            // Replaces a null list; the v1 stage then receives this list through the caller's ref
            // variable.
            if (creds == null)
            {
                creds = new CredentialList();
            }

            foreach (Credential credential in creds)
            {
                SnmpV3Credential snmpV3Credential = credential as SnmpV3Credential;
                if (snmpV3Credential != null)
                {
                    try
                    {
                        nodeColl = this.snmpResolver.ResolveNodeV3(node, snmpV3Credential, oidCollection, hpSupportedDeviceModelCollection);
                    }
                    catch (ArgumentNullException ae)
                    {
                        Tracer.Warning("ArgumentNullException was caught in ResolveNodeV3()", ae);
                    }
                    catch (DiscoveryException ex)
                    {
                        Tracer.Warning("DiscoveryException was caught in ResolveNodeV3()", ex);
                    }

                    if (nodeColl != null)
                    {
                        // Marks the successful v3 credential Worked on the shared list before the
                        // loop stops.
                        credential.State = CredentialState.Worked;
                        break;
                    }
                }
            }

            return nodeColl;
        }

        private bool V3Enabled()
        {
            // Asks the discovery manager whether the SnmpV3 protocol is switched on, so this can
            // change between calls.
            return this.discoveryManager.GetProtocol(IXVEVO.Imaging.Wjp.Discovery.Client.Protocol.SnmpV3);
        }

        /// <summary>
        /// Wraps the value in a ConfigurationItemString under the given name and stores it through
        /// the IConfigurable interface of the ConfigurationHelper singleton.
        /// </summary>
        private void SetConfigurationItem(string itemName, string value)
        {
            ConfigurationHelper configurationHelper = ConfigurationHelper.Instance;
            ConfigurationItemString configurationItemString = new ConfigurationItemString(itemName, null);
            configurationItemString.StringValue = value;
            ((IConfigurable)configurationHelper).SetConfigurationItem(configurationItemString);
        }

        /// <summary>
        /// Returns true only for a stored "yes" in any letter case. If the item is missing, is not
        /// a string item or has a null value, the default is written back as "yes" or "no" and
        /// returned. If the helper instance is null, the default is returned without being stored.
        /// </summary>
        private bool GetConfigurationSkipItem(string itemName, bool defaultValue)
        {
            IConfigurable Iconfig = ConfigurationHelper.Instance;
            if (Iconfig != null)
            {
                ConfigurationItemString configItem = Iconfig.GetConfigurationItem(itemName, null) as ConfigurationItemString;

                if (configItem != null && configItem.StringValue != null)
                {
                    return "yes".Equals(configItem.StringValue.ToLowerInvariant());
                }
                else
                {
                    this.SetConfigurationItem(itemName, defaultValue ? "yes" : "no");
                }
            }

            return defaultValue;
        }

        /// <summary>
        /// Gets or sets a value indicating whether [skip SNMP v1].
        /// </summary>
        /// <value>
        /// <c>true</c> if [skip SNMP v1]; otherwise, <c>false</c>.
        /// </value>
        public bool SkipSnmpV1
        {
            get
            {
                return this.GetConfigurationSkipItem(SkipSnmpV1String, false);
            }

            set 
            {
                this.SetConfigurationItem(SkipSnmpV1String, value ? "yes" : "no");
            }
        }

        /// <summary>
        /// Gets or sets a value indicating whether [skip SNMP v3].
        /// </summary>
        /// <value>
        /// <c>true</c> if [skip SNMP v3]; otherwise, <c>false</c>.
        /// </value>
        public bool SkipSnmpV3
        {
            get
            {
                return this.GetConfigurationSkipItem(SkipSnmpV3String, false);
            }

            set
            {
                this.SetConfigurationItem(SkipSnmpV3String, value ? "yes" : "no");
            }
        }

        /// <summary>
        /// Gets or sets a value indicating whether [skip WS].
        /// </summary>
        /// <value>
        /// <c>true</c> if [skip WS]; otherwise, <c>false</c>.
        /// </value>
        public bool SkipWS
        {
            get
            {
                return this.GetConfigurationSkipItem(SkipWSString, false);
            }

            set
            {
                this.SetConfigurationItem(SkipWSString, value ? "yes" : "no");
            }
        }

        /// <summary>
        /// For each of timeout, port and retries: a stored value is parsed into defSettings, and a
        /// missing one is written back from defSettings' current value so the configuration holds
        /// it next time. A stored non-integer throws ConfigurationException. The explicit cast
        /// throws InvalidCastException for a non-string item.
        /// </summary>
        private bool GetConfigDefaults()
        {
            IConfigurable Iconfig = ConfigurationHelper.Instance;

            ConfigurationItemString timeOut = (ConfigurationItemString)Iconfig.GetConfigurationItem("ResolverMethodDevice.DefaultSnmpTimeout");
            if (timeOut != null)
            {
                try
                {
                    // Convert.ToInt32 rejects non-numeric text and values outside the Int32 range,
                    // and both cases become the ConfigurationException below.
                    defSettings.SnmpTimeout = Convert.ToInt32(timeOut.StringValue);
                }
                catch (Exception)
                {
                    throw new ConfigurationException("GetConfigDefaults() - ResolverMethodDevice.DefaultSnmpTimeout value expected from DiscoverySettings.config.xml is integer");
                }
            }
            else
            {
                SetConfigurationItem("ResolverMethodDevice.DefaultSnmpTimeout", defSettings.SnmpTimeout.ToString());
            }

            // Default Port for SNMP
            ConfigurationItemString port = (ConfigurationItemString)Iconfig.GetConfigurationItem("ResolverMethodDevice.DefaultSnmpPort");
            if (port != null)
            {
                try
                {
                    defSettings.SnmpPort = Convert.ToInt32(port.StringValue);
                }
                catch (Exception)
                {
                    throw new ConfigurationException("GetConfigDefaults() - ResolverMethodDevice.DefaultSnmpPort value expected from DiscoverySettings.config.xml is integer");
                }
            }
            else
            {
                SetConfigurationItem("ResolverMethodDevice.DefaultSnmpPort", defSettings.SnmpPort.ToString());
            }

            // Default Retries for SNMP
            ConfigurationItemString retries = (ConfigurationItemString)Iconfig.GetConfigurationItem("ResolverMethodDevice.DefaultSnmpRetries");
            if (retries != null)
            {
                try
                {
                    defSettings.SnmpRetries = Convert.ToInt32(retries.StringValue);
                }
                catch (Exception)
                {
                    throw new ConfigurationException("GetConfigDefaults() - ResolverMethodDevice.DefaultSnmpRetries value expected from DiscoverySettings.config.xml is integer");
                }
            }
            else
            {
                SetConfigurationItem("ResolverMethodDevice.DefaultSnmpRetries", defSettings.SnmpRetries.ToString());
            }

            // Always returns true; failures surface only as exceptions.
            return true;
        }

        /// <summary>
        /// Stores all three current values together, so the config store matches defSettings after
        /// the DefaultSettings setter runs.
        /// </summary>
        private void SetConfigResolverSettings()
        {
            SetConfigurationItem("ResolverMethodDevice.DefaultSnmpTimeout", defSettings.SnmpTimeout.ToString());
            SetConfigurationItem("ResolverMethodDevice.DefaultSnmpPort", defSettings.SnmpPort.ToString());
            SetConfigurationItem("ResolverMethodDevice.DefaultSnmpRetries", defSettings.SnmpRetries.ToString());
        }

        #endregion
    }
}
