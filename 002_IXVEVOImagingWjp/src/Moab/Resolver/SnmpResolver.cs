using System;
using System.Collections.Specialized;
using System.Net.Sockets;
using System.Text.RegularExpressions;
using System.Net;
using HPImaging = IXVEVO.Imaging.Wjp.Communication;
using System.Threading.Tasks;
using IXVEVO.Imaging.Wjp.Communication;
using IXVEVO.Imaging.Wjp.Communication.Protocol.Snmp;
using IXVEVO.Imaging.Wjp.Core.Framework;
using IXVEVO.Imaging.Wjp.Discovery.Client;
using IXVEVO.Imaging.Wjp.Discovery.Manager;
using IXVEVO.Imaging.Wjp.Moabdevice.Client;
using IXVEVO.Imaging.Wjp.Sdk.Core.Framework;
using System.Collections.Generic;
using System.Linq;
using System.Collections.Concurrent;

namespace IXVEVO.Imaging.Wjp.Moab.Resolver
{
    /// <summary>
    /// This class resolves peripheral information found on the device node.
    /// It is primarily a wrapper around the HP.Imaging.Wjp.Communication.Protocol.Snmp library.  Couple
    /// this library with its Snmp counterpart class and you have a rather complete discovery library.
    /// </summary>
    public abstract class SnmpResolver : ISnmpResolver
    {
        /// <summary>
        /// Needed for do a 1 Watt sleep wake test in ResolveV1() if a datagram of a sleeping device has been received
        /// </summary>
        private bool _IsOneWattNeeded;
        /// <summary>
        /// Defines the default querry timeout for Snmp in milliseconds
        /// </summary>
        private const int DEFAULT_QUERY_TIMEOUT = 3000;
        protected int timeout = DEFAULT_QUERY_TIMEOUT;
        /// <summary>
        /// Defines the default port to use for Snmp
        /// </summary>
        private const int DEFAULT_SNMP_PORT = 161;
        protected int snmpPort = DEFAULT_SNMP_PORT;
        /// <summary>
        /// Defines the default number of Snmp retries
        /// </summary>
        private const int DEFAULT_SNMP_RETRIES = 0;
       protected int snmpRetries = DEFAULT_SNMP_RETRIES;

        protected IXVEVO.Imaging.Wjp.Communication.Protocol.Snmp.ISnmp snmp;
        protected IXVEVO.Imaging.Wjp.Sdk.Core.Framework.ITracer Tracer;
        private IXVEVO.Imaging.Wjp.Discovery.Manager.ProtocolHelper protocolHelper;

                /// <summary>
        /// A static list of Mac Address oids
        /// </summary>
        private static IList<string> macOidList = new List<string>() { "1.3.6.1.2.1.2.2.1.6.1", "1.3.6.1.2.1.2.2.1.6.2", "1.3.6.1.2.1.2.2.1.6.3", "1.3.6.1.2.1.2.2.1.6.4", "1.3.6.1.4.1.11.2.4.3.1.23.0","1.3.6.1.2.1.2.2.1.6.1.0" }; 

        /// <summary>
        /// Performs an snmp command at a device port using a multiplexing technology
        /// </summary>
        /// <param name="ipv4Addr">Address to query</param>
        /// <param name="snmpCred">Snmp credential</param>
        /// <param name="devicePort">Port on device to go to</param>
        /// <param name="oids">Oids to query</param>
        /// <param name="command">Snmp request type</param>
        /// <returns>Snmp response</returns>
        protected abstract SnmpResults SnmpCommandAtPort(AbstractIPAddress ipv4Addr, Credential snmpCred, int devicePort, StringCollection oids, SnmpRequestType command);

        /// <summary>
        /// Determines whether the device is supported by Moab
        /// </summary>
        /// <param name="dNode">The device node</param>
        /// <returns>true if the device is supported</returns>
        protected abstract bool IsMoabDevice(DeviceNode dNode);

        /// <summary>
        /// Constructor that takes the default input querry time and port values
        /// </summary>
        public SnmpResolver(IXVEVO.Imaging.Wjp.Communication.Protocol.Snmp.ISnmp iSnmp)
            : this(DEFAULT_QUERY_TIMEOUT, DEFAULT_SNMP_PORT, DEFAULT_SNMP_RETRIES, iSnmp)
        {
        }

        private const int NUM_RESOLVER_THREADS_FOR_MV = 5;

          /// <summary>
        /// Parameter construct
        /// </summary>
        /// <param name="timeout">Snmp Timeout in milliseconds</param>
        /// <param name="snmpPort">Snmp Port to use(1-65535)</param>
        public SnmpResolver(int snmpTimeout, int snmpPort, int snmpRetries, IXVEVO.Imaging.Wjp.Communication.Protocol.Snmp.ISnmp iSnmp)
        {
            Tracer = InstrumentationFactory.CreateTracer(typeof(SnmpResolver));
            timeout = snmpTimeout;
            this.snmpPort = snmpPort;
            this.snmpRetries = snmpRetries;
            this.snmp = iSnmp;
            protocolHelper = new ProtocolHelper();
        }

        /// <summary>
        /// Resolver for snmp v1
        /// </summary>
        /// <param name="node"></param>
        /// <param name="v1Cred"></param>
        /// <returns></returns>
        public NetworkNodeCollection ResolveNodeV1(NetworkNode node, SnmpV1GetCredential v1Cred)
        {
            return this.ResolveNodeV1(node, v1Cred, null, null);
        }

        /// <summary>
        /// Resolves a device node based upon the discovered node, an snmp v1 credential and 
        /// a list of Model Numbers of HP Supported devices
        /// </summary>
        /// <param name="node">Raw node</param>
        /// <param name="v1Cred"></param>
        /// <param name="oidCollection">OidCollection used for getting snmpResults of multivendor devices</param>
        /// <param name="hpSupportedDeviceModelCollection">List of Model Numbers of HP Supported devices</param>
        /// <returns></returns>
        public NetworkNodeCollection ResolveNodeV1(NetworkNode node, SnmpV1GetCredential v1Cred, IDictionary<string, OidType> oidCollection, IEnumerable<string> hpSupportedDeviceModelCollection)
        {
            // Sleeping devices are probed and woken before the first query, and only for SNMP v1.
            if (IsOneWattCheckNeeded)
            {
                OneWattHelper oneWattHelper = new OneWattHelper(this.snmp);
                oneWattHelper.ProbeAndWake(new IPV4Address(node.AddressIpv4), false);
            }
            
            NetworkNodeCollection nodes = this.ResolveNode(node, v1Cred, oidCollection, hpSupportedDeviceModelCollection);
            if (nodes != null)
            {
                foreach(NetworkNode thisNode in nodes)
                {
                    // The protocol is stamped on every node after resolution, including nodes
                    // returned from the multi-vendor path.
                    thisNode.Protocol = Protocol.SnmpV1.ToString();
                }
            }

            return nodes;
        }

        /// <summary>
        /// Resolver for snmp v3
        /// </summary>
        /// <param name="node"></param>
        /// <param name="v3Cred"></param>
        /// <returns></returns>
        public NetworkNodeCollection ResolveNodeV3(NetworkNode node, SnmpV3Credential v3Cred)
        {
            return this.ResolveNodeV3(node, v3Cred, null, null);
        }

        /// <summary>
        /// Resolves a device node based upon the discovered node, an snmp v3 credential and 
        /// a list of Model Numbers of HP Supported devices
        /// </summary>
        /// <param name="node">Raw node</param>
        /// <param name="v3Cred"></param>
        /// <param name="oidCollection">OidCollection used for getting snmpResults of multivendor devices</param>
        /// <param name="hpSupportedDeviceModelCollection">List of Model Numbers of HP Supported devices</param>
        /// <returns></returns>
        public NetworkNodeCollection ResolveNodeV3(NetworkNode node, SnmpV3Credential v3Cred, IDictionary<string, OidType> oidCollection, IEnumerable<string> hpSupportedDeviceModelCollection)
        {
            NetworkNodeCollection nodes = this.ResolveNode(node, v3Cred, oidCollection, hpSupportedDeviceModelCollection);
            if (nodes != null)
            {
                foreach (NetworkNode thisNode in nodes)
                {
                    thisNode.Protocol = Protocol.SnmpV3.ToString();
                }
            }

            return nodes;
        }

        /// <summary>
        /// Indicates whether further wire traffic is needed while resolving the node.
        /// Some devices have 1 Watt features or may be sleeping.  Setting this to true 
        /// will probe the device and wake it if needed.
        /// </summary>
        public bool IsOneWattCheckNeeded
        {
            get
            {
                return _IsOneWattNeeded;
            }
            set
            {
                _IsOneWattNeeded = value;
            }
        }

       
        /// <summary>
        /// Tries to get a Snmp variable using snmp version 1
        /// </summary>
        public bool TryGet(IXVEVO.Imaging.Wjp.Communication.IPV4Address address,string oid, string communityName, out SnmpResults snmpResults)
        {
            // This path uses a fixed port of 161, 3 retries and a 500 ms timeout, independent of
            // the constructor settings.
            Snmpv1Args args = new Snmpv1Args()
            {
                Port = DEFAULT_SNMP_PORT,
                Retries = 3,
                Timeout = 500,
                Type = SnmpRequestType.Get,
                Address = address,
                CommunityName = communityName
            };
            args.Add(new SnmpVar(oid));
            return TryGet(oid, args, "SnmpV1", out snmpResults);
        }

        /// <summary>
        /// Tries to get a Snmp variable using snmp version 3
        /// </summary>
        public bool TryGet(IXVEVO.Imaging.Wjp.Communication.IPV4Address address, string oid, SnmpV3Credential v3Credential, out SnmpResults snmpResults)
        {
            Snmpv3Args args = new Snmpv3Args()
            {
                Port = DEFAULT_SNMP_PORT,
                Retries = 3,
                Timeout = 500,
                Type = SnmpRequestType.Get,
                Address = address,
                Cred = v3Credential
            };
            args.Add(new SnmpVar(oid));
            return TryGet(oid, args, "SnmpV3", out snmpResults);
        }

        /// <summary>
        /// Tries to get a Snmp variable
        /// </summary>
        private bool TryGet(string oid, BaseSnmpArgs args, string version, out SnmpResults snmpResults)
        {
            snmpResults = null;

            try
            {
                SnmpResults results = snmp?.SnmpRequest(args);
                SnmpVar snmpVar = results?[oid];

                // Success requires the requested OID to be present with no error. A missing SNMP
                // client gives false.
                if (snmpVar != null && snmpVar.Error == SnmpErrorType.NoError)
                {
                    snmpResults = results;
                    return true;
                }
                else
                {
                    Tracer.Warning("TryGet failed {0} when attempting to retrieve oid={1} using {2}.", new object[] { snmpVar != null ? " with error=" + snmpVar.Error : "", oid, version });
                }
            }
            catch (Exception ex)
            {
                Tracer.Warning($"TryGet - Caught exception when attempting to retrieve oid={oid} using {version}.", new object[] { ex.Message });
                return false;
            }

            return false;
        }

        /// <summary>
        /// Gets the Base OIDs
        /// </summary>
        /// <param name="node">Node</param>
        /// <param name="oidCollection">Collection of oids</param>
        /// <returns>Base OIds</returns>
        private KeyValuePair<bool, StringCollection> GetOIDCollectionOrDefault(NetworkNode node, IDictionary<string, OidType> oidCollection)
        {
            StringCollection oidStrCol = new StringCollection();
            string ipaddrstr;

            if (node.AddressIpv4 != null)
                ipaddrstr = node.AddressIpv4.ToString();
            else if (node.AddressIpv6GlobalUnicast != null)
                ipaddrstr = node.AddressIpv6GlobalUnicast.ToString();
            else if (node.AddressIpv6UniqueLocal != null)
                ipaddrstr = node.AddressIpv6UniqueLocal.ToString();
            else if (node.AddressIpv6SiteLocal != null)
                ipaddrstr = node.AddressIpv6SiteLocal.ToString();
            else if (node.AddressIpv6LinkLocal != null)
                ipaddrstr = node.AddressIpv6LinkLocal.ToString();
            else
                ipaddrstr = node.AddressIpv6Other != null ? node.AddressIpv6Other.ToString() : null;

            if (oidCollection == null || oidCollection.Count == 0)
            {
                Tracer.Info("ResolveNode() - OidCollection is null- Use hardcoded HP oids" + ipaddrstr);
                oidStrCol = Oid.GetOidCollectionDevice();
                return new KeyValuePair<bool, StringCollection>(true, oidStrCol);
            }
            Tracer.Info("ResolveNode() - OidCollection is not null - Use passed oids" + ipaddrstr);
            // Only OIDs of type NotSet or Common take part in the first query. MultiVendor types
            // are queried later, one at a time.
            oidCollection.Where(z => z.Value == OidType.NotSet || z.Value == OidType.Common).ToList().ForEach(z => oidStrCol.Add(z.Key));

            return new KeyValuePair<bool, StringCollection>(false, oidStrCol);
        }
        #region Private Methods

        /// <summary>
        /// Resolves a device node based upon the discovered node, an snmp credential and a list of OIDs
        /// </summary>
        /// <param name="node">Raw node</param>
        /// <param name="snmpCred">Snmp credential</param>
        /// <param name="oidCollection">OidCollection used for getting snmpResults of multivendor devices</param>
        /// <param name="hpSupportedDeviceModelCollection">List of Model Numbers of HP Supported devices</param>
        /// <returns></returns>
        private NetworkNodeCollection ResolveNode(NetworkNode node, Credential snmpCred, IDictionary<string, OidType> oidCollection, IEnumerable<string> hpSupportedDeviceModelCollection)
        {
            Tracer.Debug("ResolveNode() - ENTRY");
            bool UseDefaultOids = true;
            NetworkNodeCollection devices = null;
            // AddressIpv6UniqueLocal alone does not pass this check, even though it is used for
            // logging above.
            if (node.AddressIpv4 == null && node.AddressIpv6LinkLocal == null
                && node.AddressIpv6GlobalUnicast == null && node.AddressIpv6SiteLocal == null &&
                node.AddressIpv6Other == null)
            {
                throw new ArgumentNullException("AddressIpv4, AddressIpv6GlobalUnicast, AddressIpv6LinkLocal, AddressIpv6SiteLocal, AddressIpv6Other ", "ResolveNode() - All IPv4/Ipv6 Address Types cannot be null at a time");
            }
            if (snmpCred == null)
            {
                throw new ArgumentNullException("snmpCred", "ResolveNode() - snmpCred cannot be null");
            }

            SnmpResults response = null;

            StringCollection oidStrCol = new StringCollection();

            try
            {
                // Key true means the built-in OID set is in use. False means the caller's OIDs of
                // type NotSet or Common are used instead. This flag picks ResolveDevice or
                // ResolveOidsValue below.
                var defaultResult = GetOIDCollectionOrDefault(node, oidCollection);
                UseDefaultOids = defaultResult.Key;
                oidStrCol = defaultResult.Value;

                IPAddress ipAddress;
                ipAddress = ResolverHelper.GetNodeAddress(node);
                // The port is -1 and no multiplexing is used, so the first query always goes to
                // the device itself.
                response = SnmpGetNextAtPort(ipAddress, snmpCred, -1, MultipleDeviceTechnology.None, oidStrCol);

                if (response == null)
                {
                    Tracer.Warning("ResolveNode() - COULD NOT RESOLVE USING HP OIDS - response is NULL" + node.AddressIpv4);
                    return null;
                }

                // TooBig and GeneralError end resolution with null. Every other error code
                // continues with whatever variables came back.
                switch (response.Error)
                {
                    case SnmpErrorType.TooBig:
                        Tracer.Warning("ResolveNode() - COULD NOT RESOLVE " + node.AddressIpv4 + " Error = " + response.Error);
                        return null;

                    case SnmpErrorType.GeneralError:
                        Tracer.Warning("ResolveNode() - COULD NOT RESOLVE " + node.AddressIpv4 + " Error = " + response.Error);
                        return null;

                    default:
                        break;
                }
            }
            catch (DiscoveryException discoveryException)
            {
                Tracer.Warning("ResolveNode() - caught DiscoveryException, rethrowing", discoveryException);
                // It was just thrown by snmpCommandAtPort.  Rethrow it.
                throw;
            }
            catch (SnmpNoSuchNameException)
            {
                Tracer.Info("ResolveNode() Caught SnmpNoSuchNameException- COULD NOT RESOLVE USING HP OIDS - Try with MV oids" + node.AddressIpv4);
            }
            catch (SnmpTimeoutException)
            {
                try
                {
                    devices = ResolveMultiVendorDevices(node, snmpCred, oidCollection, hpSupportedDeviceModelCollection, ref response);
                    return devices;
                }
                catch (SnmpTimeoutException alwaysNull)
                {
                    Tracer.Info("ResolveNode() Caught SnmpTimeoutException- COULD NOT RESOLVE USING HP OIDS" + node.AddressIpv4);
                    throw new DiscoveryException("Error in ResolveNode() ", alwaysNull);
                }

            }

            if (UseDefaultOids)
            {
                devices = ResolveDevice(response, node, snmpCred);
            }
            else
            {
                devices = ResolveOidsValue(response, node, snmpCred, oidCollection, hpSupportedDeviceModelCollection);
            }

            Tracer.Debug("ResolveNode() - EXIT");
            return devices;
        }

        private NetworkNodeCollection ResolveMultiVendorDevices(NetworkNode node, Credential snmpCred, IDictionary<string, OidType> oidCollection, IEnumerable<string> hpSupportedDeviceModelCollection, ref SnmpResults response)
        {
            NetworkNodeCollection deviceCollection = new NetworkNodeCollection();
            StringCollection oidStrCol = new StringCollection { "1.3.6.1.2.1.25.3.2.1.3" };
            // The timeout and retry count passed here replace the configured ones, because
            // useDefault is false.
            response = SnmpGetNextAtPort(node.AddressIpv4, snmpCred, -1, MultipleDeviceTechnology.None, oidStrCol, 1000, 1, false);
            string sysDescr = string.Empty;
            
            SnmpVar snmpVar = GetSnmpVar("1.3.6.1.2.1.25.3.2.1.3", response);
            if (snmpVar != null && snmpVar.Value != null)
            {
                sysDescr = snmpVar.Value.ToString().ToLower();
                // Devices whose model matches a supported model, ignoring case, return an empty
                // collection. Only other devices are resolved through the caller's OIDs. A null
                // model list throws here.
                if (!hpSupportedDeviceModelCollection.Select(deviceModel => deviceModel.ToLower()).Contains(sysDescr))
                {
                    deviceCollection = ResolveOidsValue(response, node, snmpCred, oidCollection, hpSupportedDeviceModelCollection);                    
                }

            }
            return deviceCollection;
        }

        private NetworkNodeCollection ResolveOidsValue(SnmpResults snmpResponse, NetworkNode node, Credential snmpCred, IDictionary<string, OidType> oidCollection, IEnumerable<string> hpSupportedDeviceModelCollection)
        {
            DeviceNode dNode = null;
            NetworkNodeCollection devices = new NetworkNodeCollection();

            string mac = "";

            //To skip 192.0.0.192 since its a proxy address which keeps returning HP results
            if (ResolverHelper.GetNodeAddress(node).ToString().Equals("192.0.0.192"))
            {
                return null;
            }

            try
            {
                dNode = new DeviceNode(node);
                //Set this flag to indicate enhanced discovery
                dNode.ResolvedOids = new Dictionary<string, string>();

                dNode.SnmpCredential = snmpCred;

                if (snmpResponse != null)
                {
                    mac = ResolveHardwareAddress(snmpResponse, node, snmpCred);
                    dNode.AddressMac = mac;

                    ResolveEssentialDeviceInfo(dNode, snmpResponse);
                }

                // For supported models, the results of the first query are copied as is. The MAC
                // entry is replaced by the resolved MAC string, or removed when no MAC was found.
                if (hpSupportedDeviceModelCollection != null && !String.IsNullOrEmpty(dNode.DeviceModel)
                    && hpSupportedDeviceModelCollection.Any(x => x.ToLower() == dNode.DeviceModel.ToLower()))
                {
                    BuildOidResponse(dNode.ResolvedOids, snmpResponse, OidType.HP);
                    if (dNode.ResolvedOids.ContainsKey("1.3.6.1.2.1.2.2.1.6"))
                    {
                        dNode.ResolvedOids.Remove("1.3.6.1.2.1.2.2.1.6");
                    }

                    if (!String.IsNullOrEmpty(mac))
                    {
                        dNode.ResolvedOids.Add("1.3.6.1.2.1.2.2.1.6", mac);
                    }
                }
                else
                {
                    // If Model Number does not belong to HP, try resolving other OIDs
                    if (IsSupportedMCID(dNode.BitronicsId))
                    {
                        BuildOidResponse(dNode.ResolvedOids, snmpResponse, OidType.HP);

                        if (dNode.ResolvedOids.ContainsKey("1.3.6.1.2.1.2.2.1.6"))
                        {
                            dNode.ResolvedOids.Remove("1.3.6.1.2.1.2.2.1.6");
                        }

                        if (!String.IsNullOrEmpty(mac))
                        {
                            dNode.ResolvedOids.Add("1.3.6.1.2.1.2.2.1.6", mac);
                        }
                    }
                    else
                    {

                        // A concurrent dictionary is used because the parallel workers write to it
                        // at the same time.
                        ConcurrentDictionary<string, string> snmpMVResponseDic = new ConcurrentDictionary<string, string>();

                        int numResolverThreads = GetNumResolverThreadsForMV();

                        // The degree of parallelism comes from the NumResolverThreadsForMV
                        // setting, and defaults to 5.
                        ParallelOptions po = new ParallelOptions();
                        po.MaxDegreeOfParallelism = numResolverThreads;

                        // Use parallel for loop and perform snmp operation for each OID
                        Parallel.ForEach(oidCollection.Where(x => x.Value == OidType.MultiVendor || x.Value == OidType.Common || x.Value == OidType.MuitiVendorHex).Select(x => x), po, (oid, loopState) =>
                        {
                            StringCollection oidStrCol = new StringCollection();
                            oidStrCol.Add(oid.Key);

                            SnmpResults snmpMVResponse = new SnmpResults();
                            try
                            {
                                snmpMVResponse = SnmpGetAtPort(node.AddressIpv4, snmpCred, -1, MultipleDeviceTechnology.None, oidStrCol);
                            }
                            catch (SnmpNoSuchNameException)
                            {
                                snmpMVResponse = null;
                            }
                            catch (SnmpTimeoutException)
                            {
                                Tracer.Info("ResolveOidsValue() Caught SnmpTimeoutException- COULD NOT RESOLVE DEVICE" + node.AddressIpv4);                                
                                snmpMVResponse = null;
                                
                                loopState.Stop();

                            }
                            catch(AggregateException aggregateException)
                            {
                                foreach (var exception in aggregateException.InnerExceptions)
                                    Tracer.Warning("ResolveOidsValue() Caught AggregateException- Threading Exception in ResolveOidsValue Parallel.Foreach", exception);
                            }

                            if (snmpMVResponse != null)
                            {
                                BuildOidResponse(snmpMVResponseDic, snmpMVResponse, oid.Value);
                            }
                        });

                        // The parallel results replace ResolvedOids entirely, so the MAC and the
                        // first-query values are not kept on this path.
                        dNode.ResolvedOids = snmpMVResponseDic.ToDictionary(kvp => kvp.Key, kvp => kvp.Value);
                    }
                }

                devices.Add(dNode);
            }
            catch (SocketException sEx)
            {
                Tracer.Warning("ResolveDevice() - SocketException caught,SocketErrorCode : " + sEx.SocketErrorCode, sEx);
            }
            catch (IXVEVO.Imaging.Wjp.Communication.CommunicationException cEx)
            {
                Tracer.Warning("ResolveDevice() - CommunicationException caught", cEx);
            }
            catch (Exception ex)
            {
                Tracer.Warning("ResolveDevice() - CommunicationException caught", ex);
            }

            return devices;
        }

        private static bool IsSupportedMCID(string bitronicsId)
        {
            if (!String.IsNullOrEmpty(bitronicsId))
            {
                // Match.Value includes the tag and the trailing ';', so an empty field such as
                // "MCT:;" still counts as present.
                var mct = Regex.Match(bitronicsId, @"MCT:([^;]*);").Value;
                var mcl = Regex.Match(bitronicsId, @"MCL:([^;]*);").Value;
                var mcv = Regex.Match(bitronicsId, @"MCV:([^;]*);").Value;

                //If any info is missing, response is not valid.
                if (String.IsNullOrEmpty(mct) || String.IsNullOrEmpty(mcl) || String.IsNullOrEmpty(mcv))
                    return false;
                else
                    return true;
            }
            return false;
        }


        private void BuildOidResponse(ConcurrentDictionary<string, string> snmpMVResponseDic, SnmpResults snmpMVResponse, OidType oidType)
        {
            string value = null;
            foreach (IXVEVO.Imaging.Wjp.Communication.Protocol.Snmp.SnmpVar snmpVar in snmpMVResponse)
            {
                if (oidType == OidType.MuitiVendorHex)
                {
                    value = ConvertToHexStringFromSnmpResponse(snmpVar);
                }
                else
                {
                    value = ConvertToStringFromSnmpResponse(snmpVar);
                }

                // When an OID appears more than once, the last value wins.
                snmpMVResponseDic.AddOrUpdate(snmpVar.Oid, value, (key, oldValue) => value);
            }
        }

        private void BuildOidResponse(Dictionary<string, string> results, SnmpResults snmpResponse, OidType oidType)
        {
            string value=null;
            foreach (SnmpVar snmpVar in snmpResponse)
            {
                if (oidType == OidType.MuitiVendorHex)
                {
                    value = ConvertToHexStringFromSnmpResponse(snmpVar);
                }
                else
                {
                    value = ConvertToStringFromSnmpResponse(snmpVar);
                }

                // Values of the listed MAC OIDs are normalised to the colon format unless they
                // already match it.
                if (macOidList.Contains(snmpVar.Oid)) 
                {
                    value = FixUpMacAddressOids(value, snmpVar);
                }

                // The remove-then-add sequence replaces existing entries instead of throwing on a
                // duplicate key.
                if (results.ContainsKey(snmpVar.Oid))
                {
                    results.Remove(snmpVar.Oid);
                }

                results.Add(snmpVar.Oid, value);                             
            }
        }

        /// <summary>
        /// Ensures that the value is formatted to a hex string if value is not in the 17-character format.
        /// </summary>
        /// <param name="value">The string value.</param>
        /// <param name="snmpVar">The snmp variable.</param>
        /// <returns>Hex formatted string representation</returns>
        private string FixUpMacAddressOids(string value, SnmpVar snmpVar)
        {
            if (string.IsNullOrWhiteSpace(value))
            {
                return value;
            }

            // Verify that this is already a mac address (nx:nx:nx:nx:nx:nx) if it is already formatted, return it.
            Match macIsValidMatch = Regex.Match(value, @"[0-9a-f:]{17}", RegexOptions.IgnoreCase);

            if (macIsValidMatch.Success)
            {
                return value;
            }

            // Any other non-blank value is re-read from the raw bytes. It comes back null when
            // there are fewer than six bytes or all bytes are zero.
            return ConvertToHexStringFromSnmpResponse(snmpVar);
        }

        private string ConvertToStringFromSnmpResponse(SnmpVar variable)
        {
            if (variable != null && variable.Oid != null && variable.Value != null)
            {
                return variable.Value.ToString();
            }
            return null;
        }

        private string ConvertToHexStringFromSnmpResponse(SnmpVar hwVar)
        {
            string mac = null;
            Byte[] hwBytes = null;
            int counter = 0;

            if (hwVar != null && hwVar.Value != null &&
                !hwVar.Value.ToString().Equals("") && !AllZeros(hwVar.ValueBytes))
            {
                try
                {
                    hwBytes = hwVar.ValueBytes;
                }
                catch (FormatException fEx)
                {
                    Tracer.Warning("ResolveHardwareAddress() - FormatException caught", fEx);
                }

                if (hwBytes != null && hwBytes.Length >= 6)
                {
                    mac = "";
                    foreach (Byte hwByte in hwBytes)
                    {
                        counter++;
                        // Each byte is written as two upper-case hex digits, with a colon between
                        // bytes but not after the last one. For example, 00 1B 78 0A 0B 0C becomes
                        // "00:1B:78:0A:0B:0C", which is 17 characters.
                        mac += hwByte.ToString("X2");
                        if (counter != hwBytes.Count())
                        {
                            mac += ":";
                        }
                    }
                }

            }

            return mac;
        }
        /// <summary>
        /// Read the numResolverThreadsForMV parameter
        /// </summary>
        /// <returns>Number of threads to create with this</returns>
        private int GetNumResolverThreadsForMV()
        {
            return PerformanceTuningSettings.Instance.GetIntConfigItem(DiscoveryManagerComponent.COMPONENT_NAME,
               "NumResolverThreadsForMV", NUM_RESOLVER_THREADS_FOR_MV);
        }

        private NetworkNodeCollection ResolveDevice(SnmpResults snmpResponse, NetworkNode node, Credential snmpCred)
        {
            DeviceNode dNode = null;
            NetworkNodeCollection devices = new NetworkNodeCollection();

            string mac = "";
            int numPorts = -1;
            //To skip 192.0.0.192 since its a proxy address which keeps returning HP results
            if (ResolverHelper.GetNodeAddress(node).ToString().Equals("192.0.0.192"))
            {
                return null;
            }

            //Now ResolveDevice Discovers the MAC address first.  This is to support Sniffer's version 7.0.4 needs.
            //Sniffer was getting multiple devices for one network adapter.  This is because of our getting 
            //information from proxies.  So we wrapped the peripheral port element to include the mac address attributes

            // This only works for HP Devices.  Another method or way of looking up the peripheral port would be if we
            // can look at the Entity MIBs.  I am not sure how they correlate, but I am pretty confident that we should
            // we able to do them.  There are some queries you have to make to get the relational view.
            // SNMPTable relations showing mac and ports for multiple machines
            // Ifnumber + ipaddr
            // ifnumber + macandpeport
            // indexnumber + peripheral
            try
            {
                mac = ResolveHardwareAddress(snmpResponse, node, snmpCred);
                SnmpVar snmpVar = GetSnmpVar("1.3.6.1.4.1.11.2.4.3.13.1", snmpResponse);
                // Only an integer port count enables the per-port path. A missing value, or 0,
                // falls through to a single node with Port left unset.
                if (snmpVar != null && (snmpVar.Value is int))
                {
                    numPorts = (int)snmpVar.Value;
                }
                else
                {
                    numPorts = -1;
                }

                if (snmpVar != null && numPorts > 0)
                {
                    // Port 1 is resolved from the initial response already in hand. Further ports
                    // need one request each.
                    dNode = new DeviceNode(node);
                    dNode.AddressMac = mac;

                    dNode.SnmpCredential = snmpCred;
                    dNode.SnmpPort = this.snmpPort;
                    dNode.Port = 1;
                    ResolveAll(dNode, snmpResponse);

                    // The proxy check depends on the device type that ResolveAll has just set, so
                    // it must come after that call.
                    bool isProxy = (dNode.DeviceType == DeviceType.DEV_HP_PROXY.ToString());
                    bool isProxyMultiportCapable = (isProxy && numPorts > 1);

                    dNode.DownloadImageState = ResolveShortStack(dNode, snmpCred);

                    // For proxies that can serve several ports, port 1 is queried again through
                    // the proxy and only added if it is connected. Otherwise port 1 is added now
                    // and the loop starts at port 2.
                    int firstPortToTry = 2;
                    if (!isProxyMultiportCapable)
                    {
                        devices.Add(dNode);
                        firstPortToTry = 2;
                    }
                    else // == true
                    {
                        // Do not add the node yet until we see if port 1 is PCconnect
                        firstPortToTry = 1;
                    }

                    for (int curPort = firstPortToTry; curPort <= numPorts; curPort++)
                    {
                        if (isProxy)
                        {
                            snmpResponse = this.TrySnmpGetNextAtPort(node.AddressIpv4, snmpCred, curPort, MultipleDeviceTechnology.Proxied, Oid.GetOidCollectionDevice());
                            // Proxied ports that report "unknown-disconnected" are skipped without
                            // adding a node.
                            if (DeviceIsUnknownOrDisconnected(snmpResponse)) { continue; }
                        }
                        else
                        {
                            // Use Jetdirect Extended SNMP multiplexing
                            snmpResponse = this.TrySnmpGetNextAtPort(node.AddressIpv4, snmpCred, curPort, MultipleDeviceTechnology.JetDirectEx, Oid.GetOidCollectionDevice());
                        }

                        
                        // A port that failed or gave no variables is silently left out, and the
                        // loop moves on to the next port.
                        if (snmpResponse != null && snmpResponse.Count > 0)
                        {
                            // Every port node shares the MAC of the network card, and only Port
                            // tells the ports apart.
                            dNode = new DeviceNode(node);
                            dNode.AddressMac = mac;

                            dNode.SnmpCredential = snmpCred;
                            dNode.SnmpPort = this.snmpPort;
                            dNode.Port = curPort;
                            ResolveAll(dNode, snmpResponse);

                            dNode.DownloadImageState = ResolveShortStack(dNode, snmpCred);

                            devices.Add(dNode);
                        }
                    }
                }
                else
                {
                    dNode = new DeviceNode(node);
                    dNode.AddressMac = mac;

                    dNode.SnmpCredential = snmpCred;
                    dNode.SnmpPort = this.snmpPort;
                    ResolveAll(dNode, snmpResponse);
                    dNode.DownloadImageState = ResolveShortStack(dNode, snmpCred);

                    devices.Add(dNode);
                }

            } 
            catch (SocketException sEx)
            {
                Tracer.Warning("ResolveDevice() - SocketException caught,SocketErrorCode : " + sEx.SocketErrorCode, sEx);
            }
            catch (IXVEVO.Imaging.Wjp.Communication.CommunicationException cEx)
            {
                Tracer.Warning("ResolveDevice() - CommunicationException caught", cEx);
            }

            // This eliminates all devices not supported by Moab (i.e., non-HP devices).
            NetworkNodeCollection supportedDevices = new NetworkNodeCollection();
            // Only nodes accepted by IsMoabDevice are returned. When every node is rejected, or an
            // exception stops resolution early, the result is empty rather than null.
            foreach (DeviceNode curDevice in devices)
            {
                if (this.IsMoabDevice(curDevice))
                {
                    supportedDevices.Add(curDevice);
                }
            }

            return supportedDevices;
        }

        /// <summary>
        /// This method resolves all properties of a device from an initial discovery.  Notice is made of the
        /// peripheral oid types to qualify the derived class of the resulting DeviceNode.  
        /// </summary>
        /// <param name="dNode">The device node:  This node is filled in by reference by this method</param>
        /// <param name="snmpResponse">The snmp response from the discovery</param>
        private void ResolveAll(DeviceNode dNode, SnmpResults snmpResponse)
        {
            ResolveEssentialDeviceInfo(dNode, snmpResponse);

            ResolveNpPortNumPorts(dNode, snmpResponse);
            ResolveDeviceManufacturer(dNode, snmpResponse);
            ResolvePrinterFirmwareVer(dNode, snmpResponse);
            ResolveJetDirectVer(dNode, snmpResponse);
            ResolveNicModel(dNode, snmpResponse);
            ResolveNicManufacturer(dNode);
            ResolveStdPrinterMibCompliant(dNode, snmpResponse);
            ResolveModelNumber(dNode, snmpResponse);
            ResolveSerialNum(dNode, snmpResponse);
            ResolveSnmpState(dNode, snmpResponse);
            ResolveSysUpTime(dNode, snmpResponse);
            ResolveSysName(dNode, snmpResponse);
            ResolveNpNpiPaeClass(dNode, snmpResponse);
        }

        /// <summary>
        /// This method gets the essential properties for discovery
        /// </summary>
        /// <param name="dNode">The device node:  This node is filled in by reference by this method</param>
        /// <param name="snmpResponse">The Snmp Response that has the snmp oids for the device</param>
        private void ResolveEssentialDeviceInfo(DeviceNode dNode, SnmpResults snmpResponse)
        {
            ResolveDeviceType(dNode, snmpResponse);
            ResolveDeviceClass(dNode, snmpResponse);
            ResolveDeviceId(dNode, snmpResponse);
            ResolveModelString(dNode, snmpResponse);
            ResolveSerialNumberForCanon(dNode,snmpResponse);
        }

        private void ResolveSerialNumberForCanon(DeviceNode dNode, SnmpResults snmpResponse)
        { 
            //Additionally query for serial number in Canon Devices

            if (DeviceIsCanon(dNode.SysDesc))
            {
                String serialNumber = GetOidValue(dNode, "1.3.6.1.4.1.1602.1.2.1.4");
                if (!String.IsNullOrEmpty(serialNumber))
                {
                    dNode.SerialNum = serialNumber;
                }
            }
        }

        #region Resolve Helpers

        /// <summary>
        /// Gets the MAC address for a device node based upon what we know of Node architecture.
        /// </summary>
        /// <param name="response">Previous Snmp response of preliminary data</param>
        /// <param name="node">The discovered network node</param>
        /// <returns>String of a MAC address or null</returns>
        internal string ResolveHardwareAddress(SnmpResults response, NetworkNode node, Credential snmpCred)
        {
            // The first choice is a MAC already carried in the initial response. Only when that is
            // missing or unusable are extra requests sent.
            SnmpVar hwVar = GetSnmpVar("1.3.6.1.2.1.2.2.1.6", response);
            string mac = null;
            if(TryConvertMacAddressBytesToString(hwVar, out mac))
            {
                return mac;
            }

            IPAddress ipAddress = ResolverHelper.GetNodeAddress(node);
            // IPv4 nodes look the MAC up through the interface that owns their address. Other
            // address families walk a fixed list of OIDs instead.
            if (ipAddress.AddressFamily == AddressFamily.InterNetwork)
            {
                return ResolveMacAddressUsingIfIndex(ipAddress, snmpCred);
            }
            else
            {
                return ResolveMacAddressUsingMacAddressOidCollection(ipAddress, snmpCred);
            }
        }

        /// <summary>
        /// Given an IP address, this function queries the ipAdEntIfIndex oid + ipAddr,
        /// which is the IF INDEX for the interface using the IP address in question.  It then queries
        /// the ifPhysAddress oid + ifIndex which gives the mac address of the interface
        /// using that IF INDEX.  This implementation has been adopted from the C++ implementation in
        /// OIDExtractorOf100Mbps.cpp in the DiscoveryCensusChain project.
        /// </summary>
        /// <param name="ipAddress">IPAddress of interface</param>
        /// <param name="snmpCred">Snmp Credential</param>
        /// <returns>Mac address for interface using this IP address or null on failure.</returns>
        private string ResolveMacAddressUsingIfIndex(IPAddress ipAddress, Credential snmpCred)
         {
            SnmpResults ifIndexResult = TrySnmpGetAtPort(ipAddress, snmpCred, -1, MultipleDeviceTechnology.None, new StringCollection { "1.3.6.1.2.1.4.20.1.2." + ipAddress });
            if (ifIndexResult == null)
            {
                return null;
            }

            // The interface index read from the first query is appended to the physical-address
            // column. For example, an index of 2 gives "1.3.6.1.2.1.2.2.1.6.2". The value is cast
            // to int, so a non-integer index throws here.
            SnmpResults macResult = TrySnmpGetAtPort(ipAddress, snmpCred, -1, MultipleDeviceTechnology.None, new StringCollection { "1.3.6.1.2.1.2.2.1.6." + (int)ifIndexResult[0].Value });
            if (macResult == null || macResult.Count != 1)
            {
                return null;
            }

            string mac = null;
            if (TryConvertMacAddressBytesToString(macResult[0], out mac))
            {
                return mac;
            }

            return null;
        }

        /// <summary>
        /// This function queries for the MAC address of an IPV6 interface using the Oid Collection in Oid.GetOidCollectionHwAddr().
        /// This collection contains:
        ///   UCDSNMP-MIB::extDataVariable."1.3.6.1.2.1.2.2.1.6.1"
        ///   UCDSNMP-MIB::extDataVariable."1.3.6.1.2.1.2.2.1.6.2"
        ///   UCDSNMP-MIB::extDataVariable."1.3.6.1.2.1.2.2.1.6.3"
        ///   UCDSNMP-MIB::extDataVariable."1.3.6.1.2.1.2.2.1.6.4"
        ///   HP-CCI-PRINTER-MIB::geminiNetworkMACAddress.0
        /// 
        /// This implementation is taken from the C++ implementation in OIDExtractorOfIPv6Interface.cpp in
        /// the DiscoveryCensusChain project.
        /// </summary>
        /// <param name="ipAddress">IPAddress of interface</param>
        /// <param name="snmpCred">Snmp Credential</param>
        /// <returns>Mac address for interface using this IP address or null on failure.</returns>
        private string ResolveMacAddressUsingMacAddressOidCollection(IPAddress ipAddress, Credential snmpCred)
        {
            SnmpResults macResults = TrySnmpGetNextAtPort(ipAddress, snmpCred, -1, MultipleDeviceTechnology.None, Oid.GetOidCollectionHwAddr());
            if (macResults == null)
            {
                return null;
            }

            for (int i=0;i < macResults.Count; i++ )
            {
                SnmpVar macResult = macResults[i];
                // GetNext can run past the interface physical-address subtree into unrelated OIDs.
                // The first result outside it ends the search.
                if (macResult.Oid.IndexOf("1.3.6.1.2.1.2.2.1.6") <= -1)
                {
                    break;
                }

                string mac = null;
                if (TryConvertMacAddressBytesToString(macResult, out mac))
                {
                    return mac;
                }

                //If the last mac string in macResult is null then stop looking for a good one
                if (i == macResults.Count - 1)
                    return null;
            }
            return null;
        }

        private bool TryConvertMacAddressBytesToString(SnmpVar macAddressSnmpVar, out string macAddress)
        {
            macAddress = null;
            // Empty text and all-zero bytes are both rejected, so a reported 00:00:00:00:00:00
            // lets the caller fall through to the next lookup.
            if (macAddressSnmpVar != null &&
                macAddressSnmpVar.Value != null &&
                !macAddressSnmpVar.Value.ToString().Equals("") &&
                !AllZeros(macAddressSnmpVar.ValueBytes))
            {
                Byte[] hwBytes = null;

                try
                {
                    hwBytes = macAddressSnmpVar.ValueBytes;
                }
                catch (FormatException fEx)
                {
                    Tracer.Warning("ResolveHardwareAddress() - FormatException caught", fEx);
                }

                // Fewer than six bytes is treated as no MAC. Longer values are accepted and all of
                // their bytes are emitted.
                if (hwBytes != null && hwBytes.Length >= 6)
                {
                    macAddress = "";
                    foreach (Byte hwByte in hwBytes)
                    {
                        // Bytes are joined with no separator. For example, 00 1B 78 0A 0B 0C
                        // becomes "001B780A0B0C". This differs from
                        // ConvertToHexStringFromSnmpResponse, which inserts colons, so the two MAC
                        // formats must not be mixed when comparing.
                        macAddress += hwByte.ToString("X2");
                    }

                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// An empty array counts as all zeros, so an empty value is rejected too.
        /// </summary>
        private bool AllZeros(byte[] bytes)
        {
            foreach (Byte hwByte in bytes)
            {
                if (hwByte != 0)
                {
                    return false;
                }
            }

            return true;
        }

        private void ResolveSysUpTime(DeviceNode dNode, SnmpResults response)
        {
            SnmpVar snmpVar = GetSnmpVar("1.3.6.1.2.1.1.3.0", response);
            if (snmpVar != null)
            {
                dNode.SysUpTime = snmpVar.Value.ToString();
            }
        }

        private void ResolveSysName(DeviceNode dNode, SnmpResults response)
        {
            SnmpVar snmpVar = GetSnmpVar("1.3.6.1.2.1.1.5.0", response);
            if (snmpVar != null)
            {
                dNode.SysName = snmpVar.Value.ToString();
            }
        }

        private void ResolveResMibId(DeviceNode dNode, SnmpResults response)
        {
            SnmpVar snmpVar = GetSnmpVar("1.3.6.1.2.1.25.3.2.1.3.1", response);
            if (snmpVar != null)
            {
                dNode.ResMibId = snmpVar.Value.ToString();
            }
        }

        private void ResolveSysDescr(DeviceNode dNode, SnmpResults response)
        {
            SnmpVar snmpVar = GetSnmpVar("1.3.6.1.2.1.1.1.0", response);
            if (snmpVar != null)
            {
                dNode.SysDesc = snmpVar.Value.ToString();
            }
        }

        private void ResolveGdStatusId(DeviceNode dNode, SnmpResults response)
        {
            SnmpVar snmpVar = GetSnmpVar("1.3.6.1.4.1.11.2.3.9.1.1.7.0", response);
            if (snmpVar != null)
            {
                dNode.GdStatusId = snmpVar.Value.ToString();
            }
        }

        private void ResolveNpNpiPaeClass(DeviceNode dNode, SnmpResults response)
        {
            SnmpVar snmpVar = GetSnmpVar("1.3.6.1.4.1.11.2.4.3.8.3.2.0", response);
            if (snmpVar != null)
            {
                dNode.NpNpiPaeClass = snmpVar.Value.ToString();
            }
        }

        private void ResolveNpNpiPaeId(DeviceNode dNode, SnmpResults response)
        {
            SnmpVar snmpVar = GetSnmpVar("1.3.6.1.4.1.11.2.4.3.8.3.3.0", response);
            if (snmpVar != null)
            {
                dNode.NpNpiPaeId = snmpVar.Value.ToString();
            }
        }

        private void ResolveNpPortNumPorts(DeviceNode dNode, SnmpResults response)
        {
            SnmpVar snmpVar = GetSnmpVar("1.3.6.1.4.1.11.2.4.3.13.1.0", response);
            if (snmpVar != null && (snmpVar.Value is int))
            {
                dNode.NumPorts = (int)(snmpVar.Value);
            }
        }

        private void ResolveDeviceManufacturer(DeviceNode dNode, SnmpResults response)
        {
            ResolveGdStatusId(dNode, response);
            ResolveResMibId(dNode, response);
            ResolveSysDescr(dNode, response);
            ResolveNpNpiPaeId(dNode, response);

            string temp = null;
            // Manufacturer sources in order: the GD status ID, then the system description, then a
            // legacy lookup by the NPI PAE ID. An ID that does not parse is passed on as 0.
            if (dNode.GdStatusId != null && !dNode.GdStatusId.Equals(""))
            {
                temp = ResolverHelper.ExtractMfgString(dNode.GdStatusId);
            }
            if (String.IsNullOrEmpty(temp)
                && dNode.SysDesc != null && !dNode.SysDesc.Equals(""))
            {
                temp = ResolverHelper.ExtractMfgString(dNode.SysDesc);

                if (string.IsNullOrEmpty(temp))
                {
                    int id = 0;
                    int.TryParse(dNode.NpNpiPaeId, out id);

                    temp = LegacyDevice.GetManufacturer(id, dNode.SysDesc);
                }
            }

            dNode.DeviceManufacturer = temp;
        }

        private void ResolvePrinterFirmwareVer(DeviceNode dNode, SnmpResults response)
        {
            SnmpVar snmpVar = GetSnmpVar("1.3.6.1.4.1.11.2.3.9.4.2.1.1.3.6.0", response);
            if (snmpVar != null && snmpVar.Value != null)
            {
                dNode.PrinterFirmwareVersion = snmpVar.Value.ToString();
            }
        }

        private void ResolveJetDirectVer(DeviceNode dNode, SnmpResults response)
        {
            SnmpVar snmpVar = GetSnmpVar("1.3.6.1.2.1.1.1.0", response);
            if (snmpVar != null && snmpVar.Value != null)
            {
                string sysdescrString = snmpVar.Value.ToString();

                // The NIC version is the text after "EEPROM " in the first comma-separated part of
                // the system description that contains it.
                Regex myRegex = new Regex(@"(?<=EEPROM )(.+)");
                foreach (string t in Regex.Split(sysdescrString, ","))
                {
                    Match m = myRegex.Match(t);
                    if (m.Success)
                    {
                        dNode.NicVersion =  m.Value;
                        return;
                    }
                }
            }
        }

        private void ResolveNicModel(DeviceNode dNode, SnmpResults response)
        {
            SnmpVar snmpVar = GetSnmpVar("1.3.6.1.4.1.11.2.4.3.1.10", response);
            if (snmpVar != null && snmpVar.Value != null)
            {
                dNode.NicModel = snmpVar.Value.ToString();
            }

            // NIC model sources in order: the direct OID, the hardware version code, the
            // proprietary OIDs, and finally the device model in upper case followed by " NIC".
            if (String.IsNullOrEmpty(dNode.NicModel))
            {
                // get it from the hardware version
                // SNMPv2-SMI::enterprises.11.2.4.3.10.6 = STRING: "%0005JDV4.16g"
                snmpVar = GetSnmpVar("1.3.6.1.4.1.11.2.4.3.10.6", response);
                if (snmpVar != null && snmpVar.Value != null)
                {
                    string hw_version = snmpVar.Value.ToString();
                    // Characters 16 and 17 of the hardware version string are translated as a
                    // Jetdirect code. Shorter strings are ignored.
                    if (!String.IsNullOrEmpty(hw_version) && hw_version.Length >= 18)
                    {
                        hw_version = hw_version.Substring(16, 2);
                        dNode.NicModel = LegacyDevice.TranslateJetdirectCode(hw_version);
                    }
                }
            }

            if (String.IsNullOrEmpty(dNode.NicModel))
            {
                // try to get it from a proprietary OID
                ResolveProprietaryNicModel(dNode);
            }

            // As a last resort, make a guess, use device name plus the word "NIC" if possible
            // This happens to work for some non-FutureSmart devices
            if (string.IsNullOrEmpty(dNode.NicModel))
            {
                if (!String.IsNullOrEmpty(dNode.DeviceModel))
                {
                    dNode.NicModel = dNode.DeviceModel.ToUpper() + " NIC";
                }
            }
        }
        private void ResolveProprietaryNicModel(DeviceNode dNode)
        {
            SnmpResults response = null;
            try
            {
                response = this.SnmpGetNextAtPort(dNode.AddressIpv4, dNode.SnmpCredential, -1, MultipleDeviceTechnology.None, Oid.GetProprietaryNicModelOids());
            }
            catch (DiscoveryException)
            {
                // do nothing
            }

            if (response != null)
            {
                StringCollection nicModelOids = Oid.GetProprietaryNicModelOids();
                // The OIDs are checked in list order, and the first one with a value wins.
                foreach (string oid in nicModelOids)
                {
                    SnmpVar curOidResult = this.GetSnmpVar(oid, response);
                    if ((curOidResult != null) && (curOidResult.Value != null))
                    {
                        dNode.NicModel = curOidResult.Value.ToString();
                        return;
                    }
                }
            }
        }
        private void ResolveNicManufacturer(DeviceNode dNode)
        {
            //here DeviceManz string value(like HP) has been converted to Manufacturer Type = (HP)
            if (DeviceIsJetDirect(dNode.SysDesc))
            {
                dNode.NicManufacturer = Manufacturer.HP.ToString();
            }
        }

        private void ResolveStdPrinterMibCompliant(DeviceNode dNode, SnmpResults response)
        {
            SnmpVar snmpVar = GetSnmpVar("1.3.6.1.2.1.43", response);
            if (snmpVar != null)
            {
                // Any variable found under the printer MIB subtree with no error marks the device
                // as compliant with the standard printer MIB. The flag is never cleared here.
                if (snmpVar.Error == SnmpErrorType.NoError)
                {
                    dNode.StdPrinterMib = true;
                }
            }
        }

        private void ResolveSerialNum(DeviceNode dNode, SnmpResults response)
        {
            SnmpVar snmpVar = GetSnmpVar("1.3.6.1.4.1.11.2.3.9.4.2.1.1.3.3", response);
            if (snmpVar != null && snmpVar.Value != null)
            {
                dNode.SerialNum = snmpVar.Value.ToString();
            }
            else 
            {
                // Serial number sources in order: the IXVEVO OID, then the standard printer MIB
                // OID, then a separate request for proprietary OIDs.
                snmpVar = GetSnmpVar("1.3.6.1.2.1.43.5.1.1.17", response);
                if (snmpVar != null && snmpVar.Value != null)
                {
                    dNode.SerialNum = snmpVar.Value.ToString();
                }
                else
                {                    
                    ResolveProprietarySerialNumber(dNode);
                }
            }

        }
        private void ResolveProprietarySerialNumber(DeviceNode dNode)
        {
            SnmpResults response = null;
            try
            {
                response = this.SnmpGetNextAtPort(dNode.AddressIpv4, dNode.SnmpCredential, -1, MultipleDeviceTechnology.None, Oid.GetProprietarySerialNumberOids());
            }
            catch (DiscoveryException)
            {
                // do nothing
            }

            if (response != null)
            {
                StringCollection serialNumberOids = Oid.GetProprietarySerialNumberOids();
                foreach (string oid in serialNumberOids)
                {
                    SnmpVar curOidResult = this.GetSnmpVar(oid, response);
                    if ((curOidResult != null) && (curOidResult.Value != null))
                    {
                       string serial = curOidResult.Value.ToString();
                        dNode.SerialNum = serial;
                        return;
                    }
                }
            }
        }

        private void ResolveModelNumber(DeviceNode dNode, SnmpResults response)
        {
            SnmpVar snmpVar = GetSnmpVar("1.3.6.1.4.1.11.2.3.9.4.2.1.1.3.1", response);
            if (snmpVar != null && snmpVar.Value != null)
            {
                dNode.ModellNum = snmpVar.Value.ToString();
            }
        }


        private void ResolveSnmpState(DeviceNode dNode, SnmpResults response)
        {
            SnmpVar snmpVar = GetSnmpVar("1.3.6.1.4.1.11.2.4.3.7.27", response);
            if (snmpVar != null && (snmpVar.Value is int))
            {
                // The value is already known to be an int, so it is parsed back from its string
                // form.
                dNode.SnmpState = Int32.Parse(snmpVar.Value.ToString());
            }
        }

        private void ResolveDeviceType(DeviceNode dNode, SnmpResults response)
        {
            bool hpPcConnectProxy = false;

            // If we had problems getting the data, lets not resolve the device type
            SnmpVar snmpVar = GetSnmpVar("1.3.6.1.2.1.1.1", response);
            if (snmpVar != null)
            {
                // A non-string value is stored as the literal text "NULL". Later checks compare
                // against that text rather than against a null reference.
                if (snmpVar.Value is string)
                {
                    dNode.SysDesc = (string)snmpVar.Value;
                }
                else
                {
                    // backwards compatibility issues regarding handling dynamic static node types.
                    dNode.SysDesc = "NULL";
                }
            }

            // A PC-connect proxy is only considered when the system description is usable. This
            // flag decides between proxy and scanner below.
            hpPcConnectProxy = (ResolverHelper.ValidStringValue(dNode.SysDesc)) ? DeviceIsHpPcConnectProxy(response, dNode.SysDesc) : false;
            // When the scanner OID answers, the device type and class are fixed here, and the
            // early return below skips the whole system-description cascade.
            if (GetSnmpVar("1.3.6.1.4.1.11.2.3.9.5.1.3.1.4.0", response) != null)
            {
                dNode.DeviceType = (hpPcConnectProxy) ? DeviceType.DEV_HP_PROXY.ToString() : DeviceType.DEV_HP_SCANNER.ToString();
                dNode.DeviceClass = DeviceClass.PTR_CLASS_SCANNER.ToString();
            }

            // At this point, device type should be resolved.  If it has not yet been resolved, check for
            // MS Workstation, then Netware server.
            // Always resolve a known workstation to a NODE_WKSTN unless it is explicitly identified as
            // one of these known properly resolved types.
            if (ResolverHelper.ValidStringValue(dNode.DeviceType) || !ResolverHelper.ValidStringValue(dNode.SysDesc))
            {
                return;
            }
            // The branches below are tried in order and the first match wins. Broad patterns such
            // as "Windows", "Linux", "Hub", "Wireless" or "SCO" would capture devices meant for
            // later, narrower checks, so new checks must be placed with care.
            if (DeviceIsJetDirect(dNode.SysDesc))
            {
                dNode.DeviceType = DeviceType.DEV_HP_JETDIRECT.ToString();
                // Each peripheral port maps to its own raw print port. Port 1 gives 9100, port 2
                // gives 9101 and port 3 gives 9102. A DeviceNode whose Port was never set yields
                // 9100 + (Port - 1) from its default value.
                dNode.IpPrintPort = 9100 + (dNode.Port - 1);
            }
            else if (DeviceIsDigitalProjector(dNode.SysDesc))
            {
                dNode.DeviceType = DeviceType.DEV_HP_JETDIRECT.ToString();
                dNode.DeviceClass = DeviceClass.PTR_CLASS_HP_PROJECTOR.ToString();
                dNode.NumPorts = 1;
            }
            else if (DeviceIsPrintServerAppliance(dNode.SysDesc))
            {
                dNode.DeviceType = DeviceType.DEV_HP_PSA.ToString();
                dNode.DeviceClass = DeviceClass.PTR_CLASS_APPLIANCE.ToString();

                // Appliances may not have a MODEL attribute in their system description
                // need this for test cases to run, do not know what impact this may have on
                // live code.
                if (dNode.SysDesc.IndexOf("MODEL:") == -1 && dNode.SysDesc.IndexOf("MDL:") == -1)
                {
                    // The prefix lets the model extraction that runs afterwards find a model in
                    // descriptions that carry neither "MODEL:" nor "MDL:".
                    dNode.SysDesc = "MDL:" + dNode.SysDesc;
                }
            }
            else if (DeviceIsHpWirelessPrintServer(dNode.SysDesc))
            {
                dNode.DeviceType = DeviceType.DEV_HP_WIRELESS_PS.ToString();
            }
            else if (DeviceIsHpPcConnectProxy(response, dNode.SysDesc))
            {
                dNode.DeviceType = DeviceType.DEV_HP_PROXY.ToString();
                dNode.DeviceClass = DeviceClass.PTR_CLASS_PRINTER.ToString();
            }
            else if (DeviceIsHpUxWorkstation(dNode.SysDesc))
            {
                dNode.DeviceType = DeviceType.DEV_HP_WKSTN.ToString();
                dNode.DeviceClass = DeviceClass.PTR_CLASS_WKSTN.ToString();
            }
            else if (DeviceIsScanJet(dNode.SysDesc))
            {
                dNode.DeviceType = DeviceType.DEV_HP_SCANNER.ToString();
                dNode.DeviceClass = DeviceClass.PTR_CLASS_SCANNER.ToString();
            }
            else if (DeviceIsMsWorkstation(dNode.SysDesc))
            {
                dNode.DeviceType = DeviceType.DEV_MS_WKSTN.ToString();
                dNode.DeviceClass = DeviceClass.PTR_CLASS_WKSTN.ToString();
            }
            else if (DeviceIsNetwareServer(dNode.SysDesc))
            {
                dNode.DeviceType = DeviceType.DEV_NW_SERVER.ToString();
                dNode.DeviceClass = DeviceClass.PTR_CLASS_WKSTN.ToString();
            }
            else if (DeviceIsTektronix(dNode.SysDesc))
            {
                dNode.DeviceType = DeviceType.DEV_TEK_PRINTER.ToString();
                dNode.IpPrintPort = 9100;
                dNode.DeviceClass = DeviceClass.PTR_CLASS_PRINTER.ToString();
            }
            else if (DeviceIsFastPortPrintServer(dNode.SysDesc))
            {
                dNode.DeviceType = DeviceType.DEV_FASTPORT_PRINT_SERVER.ToString();
                dNode.IpPrintPort = 9100;
            }
            else if (DeviceIsLexmark(dNode.SysDesc))
            {
                dNode.DeviceType = DeviceType.DEV_LEX_PRINTER.ToString();
                dNode.IpPrintPort = 9100;
                dNode.DeviceClass = DeviceClass.PTR_CLASS_PRINTER.ToString();
            }
            else if (DeviceIsBrother(dNode.SysDesc))
            {
                dNode.DeviceType = DeviceType.DEV_BROTHER.ToString();
                dNode.IpPrintPort = 9100;
                dNode.DeviceClass = DeviceClass.PTR_CLASS_PRINTER.ToString();
            }
            else if (DeviceIsIbmPrinter(dNode.SysDesc))
            {
                dNode.DeviceType = DeviceType.DEV_IBM_PRINTER.ToString();
                dNode.IpPrintPort = 2501;
                dNode.DeviceClass = DeviceClass.PTR_CLASS_PRINTER.ToString();
            }
            else if (DeviceIsCanon(dNode.SysDesc))
            {
                dNode.DeviceType = DeviceType.DEV_CANON_PRINTER.ToString();
                dNode.DeviceClass = DeviceClass.PTR_CLASS_PRINTER.ToString();
            }
            else if (DeviceIsXerox(dNode.SysDesc))
            {
                dNode.DeviceType = DeviceType.DEV_XER_PRINTER.ToString();
                dNode.IpPrintPort = 9100;
                dNode.DeviceClass = DeviceClass.PTR_CLASS_PRINTER.ToString();
            }
            else if (DeviceIsKyocera(dNode.SysDesc))
            {
                dNode.DeviceType = DeviceType.DEV_KYO_PRINTER.ToString();
                dNode.DeviceClass = DeviceClass.PTR_CLASS_PRINTER.ToString();
            }
            else if (DeviceIsRicoh(dNode.SysDesc))
            {
                dNode.DeviceType = DeviceType.DEV_RICOH.ToString();
                dNode.DeviceClass = DeviceClass.PTR_CLASS_PRINTER.ToString();
            }
            else if (DeviceIsKonica(dNode.SysDesc))
            {
                dNode.DeviceType = DeviceType.DEV_KONICA.ToString();
                dNode.DeviceClass = DeviceClass.PTR_CLASS_PRINTER.ToString();
            }
            else if (DeviceIsMinolta(dNode.SysDesc))
            {
                dNode.DeviceType = DeviceType.DEV_MINOLTA.ToString();
                dNode.DeviceClass = DeviceClass.PTR_CLASS_PRINTER.ToString();
            }
            else if (DeviceIsDell(dNode.SysDesc))
            {
                dNode.DeviceType = DeviceType.DEV_DELL.ToString();
                dNode.DeviceClass = DeviceClass.PTR_CLASS_PRINTER.ToString();
            }
            else if (DeviceIsEpson(dNode.SysDesc))
            {
                dNode.DeviceType = DeviceType.DEV_EPSON.ToString();
                dNode.DeviceClass = DeviceClass.PTR_CLASS_PRINTER.ToString();
            }
            else if (DeviceIsSunWorkstation(dNode.SysDesc))
            {
                dNode.DeviceType = DeviceType.DEV_SUN_WKSTN.ToString();
                dNode.DeviceClass = DeviceClass.PTR_CLASS_WKSTN.ToString();
            }
            else if (DeviceIsHpCdromServer(dNode.SysDesc))
            {
                dNode.DeviceType = DeviceType.DEV_HP_CDROM.ToString();
                dNode.DeviceClass = DeviceClass.PTR_CLASS_CDROM.ToString();
            }
            else if (DeviceIsCiscoInternetOs(dNode.SysDesc))
            {
                dNode.DeviceType = DeviceType.DEV_CISCO_OS.ToString();
            }
            else if (DeviceIsAix(dNode.SysDesc))
            {
                dNode.DeviceType = DeviceType.DEV_AIX_WKSTN.ToString();
                dNode.DeviceClass = DeviceClass.PTR_CLASS_WKSTN.ToString();
            }
            else if (DeviceIsLinuxWorkstation(dNode.SysDesc))
            {
                dNode.DeviceType = DeviceType.DEV_LINUX_WKSTN.ToString();
                dNode.DeviceClass = DeviceClass.PTR_CLASS_WKSTN.ToString();
            }
            else if (DeviceIsBridge(dNode.SysDesc))
            {
                dNode.DeviceType = DeviceType.DEV_BRIDGE.ToString();
                dNode.DeviceClass = DeviceClass.PTR_CLASS_BRIDGE.ToString();
            }
            else if (DeviceIsHub(dNode.SysDesc))
            {
                dNode.DeviceType = DeviceType.DEV_HUB.ToString();
                dNode.DeviceClass = DeviceClass.PTR_CLASS_HUB.ToString();
            }
            else if (DeviceIsSwitch(dNode.SysDesc))
            {
                dNode.DeviceType = DeviceType.DEV_SWITCH.ToString();
            }
            else if (DeviceIsRouter(dNode.SysDesc))
            {
                dNode.DeviceType = DeviceType.DEV_ROUTER.ToString();
            }
            else if (DeviceIsHpLanWanProbe(dNode.SysDesc))
            {
                dNode.DeviceType = DeviceType.DEV_HP_LANWAN_PROBE.ToString();
            }
            else if (DeviceIsSerial(dNode.SysDesc))
            {
                dNode.DeviceType = DeviceType.DEV_SERIAL.ToString();
            }
            else if (DeviceIsHpXterminal(dNode.SysDesc))
            {
                dNode.DeviceType = DeviceType.DEV_HP_XTERMINAL.ToString();
            }
            else if (DeviceIsSco(dNode.SysDesc))
            {
                dNode.DeviceType = DeviceType.DEV_SCO_WKSTN.ToString();
                dNode.DeviceClass = DeviceClass.PTR_CLASS_WKSTN.ToString();
            }
            else if (DeviceIsNetworkGeneralSniffer(dNode.SysDesc))
            {
                dNode.DeviceType = DeviceType.DEV_NETWORK_GENERAL_SNIFFER.ToString();
            }
            else if (DeviceIsWirelessNetwork(dNode.SysDesc))
            {
                dNode.DeviceType = DeviceType.DEV_WIRELESS_NETWORK.ToString();
            }
            else if (DeviceIsApcManagementCard(dNode.SysDesc))
            {
                dNode.DeviceType = DeviceType.DEV_POWER_MANAGEMENT.ToString();
            }
            else if (DeviceIsMac(dNode.SysDesc))
            {
                dNode.DeviceType = DeviceType.DEV_MACINTOSH_WKSTN.ToString();
                dNode.DeviceClass = DeviceClass.PTR_CLASS_WKSTN.ToString();
            }
            else if (DeviceIsTopToolsRemoteCard(dNode.SysDesc))
            {
                dNode.DeviceType = DeviceType.DEV_HP_TOPTOOLS_REMOTE_CARD.ToString();
            }
            else if (DeviceIsTapeLibRemoteCard(dNode.SysDesc))
            {
                dNode.DeviceType = DeviceType.DEV_HP_TAPELIB_REMOTE_CARD.ToString();
            }
            else if (DeviceIsOpticalLanJukebox(dNode.SysDesc))
            {
                dNode.DeviceType = DeviceType.DEV_HP_OPTICAL_LAN_JUKEBOX.ToString();
            }
        }

        private void ResolveDeviceId(DeviceNode dNode, SnmpResults response)
        {
            SnmpVar snmpVar = GetSnmpVar("1.3.6.1.4.1.11.2.4.3.8.3.3", response);
            if (snmpVar != null && snmpVar.Value != null &&
                snmpVar.Value is int)
            {
                string temp = snmpVar.Value.ToString();
                if (temp != null)
                {
                    // The value is an int, so it is parsed back from its string form.
                    int i = int.Parse(temp);
                    dNode.DeviceId = i;
                }
            }
        }

         /// <summary>
        /// This will resolve the model number for devices.  It is understood that this oid
        /// can be supported by 2 and 3 bytes, however, since these are the only devices that
        /// use HP Moab, we do not test for that edge case.
        /// </summary>
        /// <param name="dNode"></param>
        /// <param name="response"></param>
        private void ResolveModelString(DeviceNode dNode, SnmpResults response)
        {
            string tempDev = "";

            // First resolve the GD_STATUS_SYS_DESC and then the standard printer Id and the bitronics id
            SnmpVar snmpVar = GetSnmpVar("1.3.6.1.4.1.11.2.3.9.4.2.1.1.3.2", response);
            if (snmpVar != null && snmpVar.Value is string)
            {
                tempDev = snmpVar.Value.ToString();
            }

            // Resolve the model number based on the HP-STANDARD-PRINTER device
            snmpVar = GetSnmpVar("1.3.6.1.2.1.25.3.2.1.3", response);

            if (snmpVar != null)
            {
                if (snmpVar.Value is string)
                {
                    dNode.StandardPrinterId = (string)snmpVar.Value;
                }
                else
                {
                    // backwards compatibility issues regarding handling dynamic static node types.
                    dNode.StandardPrinterId = "NULL";
                }
            }

            // Resolve the model number based on the GD-STATUS-ID         
            snmpVar = GetSnmpVar("1.3.6.1.4.1.11.2.3.9.1.1.7", response);
            if (snmpVar != null)
            {
                if (snmpVar.Value is string)
                {
                    dNode.BitronicsId = snmpVar.Value.ToString();
                }
                else
                {
                    // backwards compatibility issues regarding handling dynamic static node types.
                    dNode.BitronicsId = "NULL";
                }
            }

            // Model sources are tried in order: the first OID, then the standard printer ID, then
            // the model extracted from the Bitronics ID, then the model extracted from the system
            // description. An empty string means not found yet.
            if (tempDev == string.Empty)
            {
                if (ResolverHelper.ValidStringValue(dNode.StandardPrinterId))
                {
                    tempDev = dNode.StandardPrinterId;
                }
                else
                {
                    tempDev = ResolverHelper.ExtractModelString(dNode.BitronicsId);
                }

                if (tempDev == string.Empty)
                {
                    tempDev = ResolverHelper.ExtractModelString(dNode.SysDesc);
                }
            }

            // For workstations the whole system description becomes the model, and everything
            // gathered above is ignored.
            if (dNode.DeviceClass == DeviceClass.PTR_CLASS_WKSTN.ToString())
            {
                dNode.DeviceModel = dNode.SysDesc;
            }
            else
            {
                if (ResolverHelper.ValidStringValue(dNode.StandardPrinterId))
                {
                    //Additional check for Canon devices.

                    if (DeviceIsCanon(dNode.StandardPrinterId))
                    {
                        // For Canon devices the model comes from a separate live request, with the
                        // standard printer ID as the fallback. This replaces whatever tempDev held
                        // before.
                        tempDev = GetOidValue(dNode, "1.3.6.1.4.1.1602.1.1.1.1");
                        if (String.IsNullOrEmpty(tempDev))
                        {
                            tempDev = dNode.StandardPrinterId;
                        }
                    }

                    if (dNode.DeviceType != null)
                    {
                        // For Brother devices the standard printer ID always wins over every other
                        // source.
                        if (dNode.DeviceType == DeviceType.DEV_BROTHER.ToString())
                        {
                            tempDev = dNode.StandardPrinterId;
                        }
                    }
                }

                if (tempDev != string.Empty)
                {
                    dNode.DeviceModel = tempDev;
                }
                else if (dNode.DeviceType == DeviceClass.PTR_CLASS_SCANNER.ToString()
                    || dNode.DeviceType == DeviceType.DEV_HP_PROXY.ToString() && dNode.DeviceClass == DeviceClass.PTR_CLASS_SCANNER.ToString())
                {
                    snmpVar = GetSnmpVar("1.3.6.1.4.1.11.2.3.9.5.1.3.1.4.0", response);
                    if (snmpVar != null && snmpVar.Value != null)
                    {
                        dNode.DeviceModel = snmpVar.Value.ToString();
                    }
                }
                else
                {
                    // Legacy lookup is only reached when no string source gave a model. It may
                    // issue a request and may rewrite DeviceId.
                    tempDev = GetLegacyModel(dNode);
                    if (tempDev != string.Empty)
                    {
                        dNode.DeviceModel = tempDev;
                    }
                }
            }

        }

        /// <summary>
        /// This method queries the device for the value of a single OID
        /// </summary>
        /// <param name="dNode">DeviceNode object</param>
        /// <param name="oidValue">The OID</param>
        /// <returns>The string value of the OID</returns>
        private string GetOidValue(DeviceNode dNode, string oidValue)
        {
            SnmpResults response = null;
            string tempString = string.Empty;
            StringCollection tempStringCol = new StringCollection();
            tempStringCol.Add(oidValue);

            try
            {
                // Errors come back as null from TrySnmpGetNextAtPort, and the result is an empty
                // string when the OID has no value.
                response = this.TrySnmpGetNextAtPort(dNode.AddressIpv4, dNode.SnmpCredential, -1, MultipleDeviceTechnology.None, tempStringCol);
            }
            catch (DiscoveryException)
            {
                // do nothing
            }

            if (response != null)
            {

                foreach (string oid in tempStringCol)
                {
                    SnmpVar curOidResult = this.GetSnmpVar(oid, response);
                    if ((curOidResult != null) && (curOidResult.Value != null))
                    {
                        tempString = curOidResult.Value.ToString();
                        break;
                    }
                }
            }

            return tempString;
        }

        //This function queries the device to determine the number of impressions
        //downloaded. Return value is 0..100, or -1 if not available.  It is need
        //to more times since it can be a parameter.
        public int ResolveShortStack(DeviceNode node, Credential snmpCred)
        {
            int percent = -1;

            StringCollection tempStringCol = new StringCollection();
            tempStringCol.Add("1.3.6.1.4.1.11.2.14.11.1.3.1.1.12");
            SnmpResults response = this.TrySnmpGetNextAtPort(node.AddressIpv4, snmpCred, -1, MultipleDeviceTechnology.None, tempStringCol);
            if (response == null)
            {
                return percent;
            }

            SnmpVar snmpVar = GetSnmpVar("1.3.6.1.4.1.11.2.14.11.1.3.1.1.12", response);
            // A directly reported integer is used as is. The fallback below runs only when it is
            // missing.
            if (snmpVar != null && (snmpVar.Value is int))
            {
                percent = (int)snmpVar.Value;
            }

            // See if the device supports the "is multi-environment bit", if so check this bit.
            // If this is a multi-environment device, download is probably not supported unless it is
            // from a third party as indicated by isNotThirdParty(). If it is not from a third party,
            // return -1 to show download is not supported
            // Before 2000, a multi-environment HP devices were PJL, PostScript, and PCL capable.
            if (percent == -1)
            {
                // A missing GdStatusId also enables the fallback, not only a multi-environment
                // device.
                if (node.GdStatusId == null || (node.GdStatusId.Contains("MULTI-ENVIRONMENT") && IsNotThirdPartyDeviceOrIsEpson(node)))
                {
                    StringCollection tmpStringCol = new StringCollection();
                    tmpStringCol.Add("1.3.6.1.4.1.11.2.14.11.1.3.1.1.8.1");
                    tmpStringCol.Add("1.3.6.1.4.1.11.2.14.11.1.3.1.1.9.1");

                    SnmpResults snmpResults = this.TrySnmpGetNextAtPort(node.AddressIpv4, snmpCred, -1, MultipleDeviceTechnology.None, tmpStringCol);

                    SnmpVar modelTypeVar = GetSnmpVar("1.3.6.1.4.1.11.2.14.11.1.3.1.1.9.1", snmpResults);

                    string modelType = "";
                    if (modelTypeVar != null)
                    {
                        modelType = modelTypeVar.Value as string;
                    }

                    // If this "is multi-environment bit" bit is checked, and device has one of the indicated models, 
                    // we can use the legacy way to identifying downloadable devices

                    if (modelType != null && modelType.Length > 0)
                    {
                        SnmpVar modelNumVar = GetSnmpVar("1.3.6.1.4.1.11.2.14.11.1.3.1.1.8.1", snmpResults); ;
                        if (modelNumVar != null && (modelNumVar.Value is int))
                        {
                            // Model codes 13 and 19 give 2, and every other integer gives 1. The
                            // listed cases 1 to 17 are equivalent to the default. The result
                            // therefore stays -1 only when the model type or model number is
                            // missing or not an integer.
                            switch ((int)modelNumVar.Value)
                            {
                                case 1:
                                case 2:
                                case 3:
                                case 4:
                                case 5:
                                case 6:
                                case 7:
                                case 8:
                                case 9:
                                case 10:
                                case 11:
                                case 12:
                                case 14: //To fix Downloadable column group in Multi-vendor devices as enabled.
                                case 15:
                                case 16:
                                case 17:
                                    percent = 1;
                                    break;

                                case 13:
                                    percent = 2;
                                    break;

                                case 19:
                                    percent = 2;
                                    break;

                                default:
                                    percent = 1;
                                    break;

                            }
                        }
                    }
                }


            }

            return percent;
        }

        private SnmpResults SnmpGetNextAtPort(IPAddress ipAddr, Credential snmpCred, int devicePort, MultipleDeviceTechnology multiDeviceMethod, StringCollection oids, int timeOut = 1000, int snmpRetries = DEFAULT_SNMP_RETRIES, bool useDefault = true)
        {
            return SnmpCommandAtPort(ipAddr, snmpCred, devicePort, multiDeviceMethod, oids, SnmpRequestType.GetNext, timeOut, snmpRetries, useDefault);
        }

        private SnmpResults TrySnmpGetNextAtPort(IPAddress ipAddr, Credential snmpCred, int devicePort, MultipleDeviceTechnology multiDeviceMethod, StringCollection oids)
        {
            SnmpResults snmpResults = null;

            // The Try variants map NoSuchName, timeout and discovery errors to null. Other
            // exceptions still propagate.
            try
            {
                snmpResults = SnmpCommandAtPort(ipAddr, snmpCred, devicePort, multiDeviceMethod, oids, SnmpRequestType.GetNext);
            }
            catch (SnmpNoSuchNameException)
            {
            }
            catch (SnmpTimeoutException)
            {
            }
            catch (DiscoveryException)
            {
            }

            return snmpResults;
        }

        private SnmpResults SnmpGetAtPort(IPAddress ipAddr, Credential snmpCred, int devicePort, MultipleDeviceTechnology multiDeviceMethod, StringCollection oids)
        {
            return SnmpCommandAtPort(ipAddr, snmpCred, devicePort, multiDeviceMethod, oids, SnmpRequestType.Get);
        }

        private SnmpResults TrySnmpGetAtPort(IPAddress ipAddr, Credential snmpCred, int devicePort, MultipleDeviceTechnology multiDeviceMethod, StringCollection oids)
        {
            SnmpResults snmpResults = null;

            try
            {
                snmpResults = SnmpCommandAtPort(ipAddr, snmpCred, devicePort, multiDeviceMethod, oids, SnmpRequestType.Get);
            }
            catch (SnmpNoSuchNameException)
            {
            }
            catch (SnmpTimeoutException)
            {
            }
            catch (DiscoveryException)
            {
            }

            return snmpResults;
        }


        /// <summary>
        /// This is the concrete implementation of the snmp command at port.
        /// </summary>
        /// <param name="ipv4Addr">Ip V4 address to query</param>
        /// <param name="snmpCred">Discriminated V1 or V3 Snmp credential</param>
        /// <param name="oids">Oids to query</param>
        /// <returns>Snmp reponse.  Implementor has to deal with return values</returns>
        private SnmpResults SnmpCommandAtPortNone(AbstractIPAddress ipv4Addr, Credential snmpCred, StringCollection oids, SnmpRequestType command, int timeOut = 1000, int snmpRetries = DEFAULT_SNMP_RETRIES, bool useDefault = true)
        {
            BaseSnmpArgs args = null;
            if (snmpCred == null)
            {
                return null;
            }

            if (snmpCred is SnmpV1GetCredential)
            {
                string communityName = ((SnmpV1GetCredential)snmpCred).CommunityName;
                args = new Snmpv1Args(ipv4Addr, snmpPort, command, communityName);

                // Only v1 honours the timeout and retries passed in. v3 always uses the configured
                // values.
                if (useDefault)
                {
                    args.Timeout = this.timeout;
                    args.Retries = this.snmpRetries;
                }
                else
                {
                    args.Timeout = timeOut;
                    args.Retries = snmpRetries;
                }

                foreach (string curOid in oids)
                {
                    // Duplicate OIDs are sent only once.
                    if (!args.Contains(curOid))
                    {
                        args.Add(curOid);
                    }
                }
            }
            else if (snmpCred is SnmpV3Credential)
            {
                SnmpV3Credential cred = (SnmpV3Credential)snmpCred;
                args = new Snmpv3Args();
                args.Address = ipv4Addr;
                args.Port = snmpPort;
                args.Type = command;
                ((Snmpv3Args)args).Cred = cred;
                args.Timeout = this.timeout;
                args.Retries = this.snmpRetries;

                foreach (string curOid in oids)
                {
                    if (!args.Contains(curOid))
                    {
                        args.Add(curOid);
                    }
                }
            }
            else
            {
                return null;
            }

            return this.snmp.SnmpRequest(args);
        }

        /// <summary>
        /// Wrapper to do snmp at port
        /// </summary>
        /// <param name="ipAddr">ipAddr address to query</param>
        /// <param name="snmpCred">Snmp get credentials</param>
        /// <param name="devicePort">Port on device to go to</param>
        /// <param name="multiplexor">whether or not to multiple sub devices, is jetdirect extended, or is proxied</param>
        /// <param name="oids">Oids to query</param>
        /// <returns>Snmp Response. Implementor has to deal with value</returns>
        private SnmpResults SnmpCommandAtPort(IPAddress ipAddr, Credential snmpCred, int devicePort, MultipleDeviceTechnology multiplexor, StringCollection oids, SnmpRequestType command, int timeOut = 1000, int snmpRetries = DEFAULT_SNMP_RETRIES, bool useDefault = true)
        {
            try
            {
                if (ipAddr == null)
                {
                    return null;
                }

                AbstractIPAddress ipv4Addr = null;
                // IPv6 text gives an IPv6 address, and everything else is parsed as IPv4.
                if (protocolHelper.IsValidIPv6Address(ipAddr.ToString()))
                {
                    ipv4Addr = new HPImaging.IPV6Address(ipAddr.ToString());
                }
                else
                {
                    ipv4Addr = new HPImaging.IPV4Address(ipAddr.ToString());
                }

                SnmpResults results = null;
                switch (multiplexor)
                {
                    // Multiplexed ports go through the abstract per-port command supplied by the
                    // subclass, and only the None method is built here.
                    case MultipleDeviceTechnology.JetDirectEx:
                    case MultipleDeviceTechnology.Proxied:
                        // If the device is pcConnect, don't do the port by port query for the peripheral ports.  This is because
                        // if it is a proxy we do not want to ignore the data that we received on the default port 
                        // (snmp oid is value 'ignore')
                        // The previous Moab implementation  using the JetDirect Ex SNMP OIDs.  This is much improved and
                        // adopted to use new Ip V6 addressing and Snmp net library.
                        results = this.SnmpCommandAtPort(ipv4Addr, snmpCred, devicePort, oids, command);
                        break;

                    case MultipleDeviceTechnology.None:
                    default:
                        results = this.SnmpCommandAtPortNone(ipv4Addr, snmpCred, oids, command, timeOut, snmpRetries, useDefault);
                        break;
                }

                return results;
            }
            catch (SnmpNoSuchNameException)
            {
                throw;
            }
            catch (SnmpTimeoutException)
            {
                throw;
            }
            catch (IXVEVO.Imaging.Wjp.Communication.CommunicationException communicationException)
            {
                Tracer.Warning("Error in SnmpCommandAtPort() " + ((ipAddr == null) ? null : ipAddr.ToString()) + " port=" + devicePort, communicationException);
                throw new DiscoveryException("Error in SnmpCommandAtPort() ", communicationException);
            }
            catch (FormatException formatException)
            {
                Tracer.Warning("Error in SnmpCommandAtPort() " + ((ipAddr == null) ? null : ipAddr.ToString()) + " port=" + devicePort, formatException);
                throw new DiscoveryException("Error in SnmpCommandAtPort() ", formatException);
            }
            catch (ArgumentException argumentException)
            {
                Tracer.Warning("Error in SnmpCommandAtPort() " + ((ipAddr == null) ? null : ipAddr.ToString()) + " port=" + devicePort, argumentException);
                throw new DiscoveryException("Error in SnmpCommandAtPort() ", argumentException);
            }
        }


        /// <summary>
        /// Returns snmvar of requested oid or null if not valid
        /// </summary>
        /// <param name="oid">objectid to search</param>
        /// <param name="results">the snmpresults to search</param>
        /// <returns>null if not an exact oid match or value could not be found</returns>
        private SnmpVar GetSnmpVar(string oid, SnmpResults results)
        {
            // Either argument may be null. The caller gets null back, so every resolver below can
            // run on a missing response and simply leave its field unset.
            if (oid == null || results == null)
            {
                return null;
            }

            SnmpVar var = null;
            foreach (SnmpVar v in results)
            {
                // The match is a substring test on the returned OID, not an exact comparison, and
                // the first hit in response order wins. A short request OID such as
                // "1.3.6.1.2.1.1.1" therefore also matches an instance like "1.3.6.1.2.1.1.1.0",
                // and "1.3.6.1.2.1.43" matches any variable under that subtree. This is what lets
                // GetNext results, which come back with the next instance suffix, be found by
                // their base OID.
                if (v.Oid.IndexOf(oid) != -1)
                {
                    var = v;
                    break;
                }
            }

            return var;
        }

        private StringCollection GetAppleTalkOids()
        {
            return new StringCollection { "1.3.6.1.4.1.11.2.4.3.8.3.3.0" };
        }

        /// <summary>
        /// Determines if the network node is an HP device (i.e., not a third party printer, workstation etc.)
        /// </summary>
        private bool DeviceIsJetDirect(string deviceSysDescr)
        {
            Regex regexCompactJetDirect = new Regex(".*JETDIRECT.*", RegexOptions.IgnoreCase);
            Regex regexOldJetDirect = new Regex(".*JETPS\\.NLM.*", RegexOptions.IgnoreCase);
            Regex regexHp = new Regex(".*HP .*", RegexOptions.IgnoreCase);
            Regex regexMultiEnvironment = new Regex(".*MULTI-ENVIRONMENT.*", RegexOptions.IgnoreCase);
            Regex regexSnmp = new Regex(".*SNMP.*", RegexOptions.IgnoreCase);
            Regex regexHpNpi = new Regex(".*HP-NPI.*", RegexOptions.IgnoreCase);
            // A match on "IXVEVO " needs the trailing space, while IXVEVO-NPI matches alone.
            if (regexCompactJetDirect.Match(deviceSysDescr).Success ||
                 regexOldJetDirect.Match(deviceSysDescr).Success ||
                 (regexHp.Match(deviceSysDescr).Success && regexMultiEnvironment.Match(deviceSysDescr).Success) ||
                 (regexHp.Match(deviceSysDescr).Success && regexSnmp.Match(deviceSysDescr).Success) ||
                 regexHpNpi.Match(deviceSysDescr).Success)
            {
                return true;
            }

            return false;
        }

        private bool DeviceIsDigitalProjector(string deviceSysDescr)
        {
            if (deviceSysDescr == null)
            {
                return false;
            }

            string sysDescr = deviceSysDescr.ToUpper();

            // Both of the following specs apply to HP Digital Light Projectors:
            // 1) Sys Desc = "HP Ethernet, Network Module, Firmware X.03.25"
            // 2) Sys Desc = "Linux NPI 4.16.19 with numerical dac presets (Linux
            //    Foundation Tiny Device cross-compiled with arm-linux-gcc-3.3.2 - April 2009) "armv4tl" #869 Thu Jul 10 17:21:48 CDT 2008. "
            string projectorLinuxNpiSpec = "Linux NPI";
            string projectorArm = "armv";
            string projectorHpEthernet = "HP ETHERNET,";
            string projectorNetworkModule = "NETWORK MODULE,";

            if (sysDescr.IndexOf(projectorLinuxNpiSpec.ToUpper()) > -1 && sysDescr.IndexOf(projectorArm.ToUpper()) > -1)
            {
                return true;
            }
            else if (sysDescr.IndexOf(projectorHpEthernet.ToUpper()) > -1 && sysDescr.IndexOf(projectorNetworkModule.ToUpper()) > -1)
            {
                return true;
            }

            return false;

        }

        private bool DeviceIsPrintServerAppliance(string deviceSysDescr)
        {
            Regex regexJetSpool = new Regex(".*JetSpool.*", RegexOptions.IgnoreCase);
            Regex regexJetDirectPrintSystem = new Regex(".*JetDirect Print System.*", RegexOptions.IgnoreCase);
            Regex regexJetDirect4000PrintAppliance = new Regex(".*JetDirect 4000 Print Appliance.*", RegexOptions.IgnoreCase);
            Regex regexHpPrintServerAppliance = new Regex(".*hp print server appliance.*", RegexOptions.IgnoreCase);
            Regex regexJetDirect4200PrintAppliance = new Regex(".*JetDirect 4200 Print Appliance.*", RegexOptions.IgnoreCase);
            if (regexJetSpool.Match(deviceSysDescr).Success ||
                 regexJetDirectPrintSystem.Match(deviceSysDescr).Success ||
                 regexJetDirect4000PrintAppliance.Match(deviceSysDescr).Success ||
                 regexHpPrintServerAppliance.Match(deviceSysDescr).Success ||
                 regexJetDirect4200PrintAppliance.Match(deviceSysDescr).Success)
            {

                return true;
            }

            return false;
        }

        private bool DeviceIsHpWirelessPrintServer(string deviceSysDescr)
        {
            Regex regexHpWirelessPrintServerWp110 = new Regex(".*HP wireless print server wp110.*", RegexOptions.IgnoreCase);
            Regex regexHp = new Regex(".*HP.*", RegexOptions.IgnoreCase);
            Regex regexWireless = new Regex(".*wireless.*", RegexOptions.IgnoreCase);
            Regex regexPrintServer = new Regex(".*print server.*", RegexOptions.IgnoreCase);
            if (regexHpWirelessPrintServerWp110.Match(deviceSysDescr).Success ||
                 (regexHp.Match(deviceSysDescr).Success && regexWireless.Match(deviceSysDescr).Success && regexPrintServer.Match(deviceSysDescr).Success))
            {
                return true;
            }

            return false;
        }

        private bool DeviceIsHpPcConnectProxy(SnmpResults response, string deviceSysDescr)
        {
            // A PC-connect proxy must look like a Windows workstation and report the port-count
            // OID. It must also not be the Jedi simulator.
            if (!DeviceIsMsWorkstation(deviceSysDescr))
            {
                return false;
            }

            SnmpVar snmpVar = GetSnmpVar("1.3.6.1.4.1.11.2.4.3.13.1", response);
            if ((snmpVar == null) || (snmpVar.Value == null))
            {
                return false;
            }

            // See if it is the PCL6 simulator
            Regex regexJediSimulator = new Regex(".*Jedi Simulator.*", RegexOptions.IgnoreCase);
            snmpVar = GetSnmpVar("1.3.6.1.4.1.11.2.4.3.1.10", response);
            if ((snmpVar != null) && (snmpVar.Value != null) && regexJediSimulator.Match(snmpVar.Value.ToString()).Success)
            {
                return false;
            }

            return true;
        }

        private bool DeviceIsHpUxWorkstation(string deviceSysDescr)
        {
            Regex regexHpUx = new Regex(".*Hp-Ux.*", RegexOptions.IgnoreCase);
            Regex regexHp700 = new Regex(".*HP700/.*", RegexOptions.IgnoreCase);
            Regex regexHp3000 = new Regex(".*HP3000 series.*", RegexOptions.IgnoreCase);
            Regex regexHpEnvizex = new Regex(".*MellaDor ENVIZEX.*", RegexOptions.IgnoreCase);
            Regex regexHpMellaDorHp700 = new Regex(".*MellaDor 700/.*", RegexOptions.IgnoreCase);
            Regex regexHp900Killer7 = new Regex(".*9000/7.*", RegexOptions.IgnoreCase);
            Regex regexHp900Killer8 = new Regex(".*9000/8.*", RegexOptions.IgnoreCase);
            Regex regexHpUxString = new Regex(".*hpux.*", RegexOptions.IgnoreCase);
            if (regexHpUx.Match(deviceSysDescr).Success ||
                 regexHp700.Match(deviceSysDescr).Success ||
                 regexHpEnvizex.Match(deviceSysDescr).Success ||
                 regexHp3000.Match(deviceSysDescr).Success ||
                 regexHpMellaDorHp700.Match(deviceSysDescr).Success ||
                 regexHp900Killer7.Match(deviceSysDescr).Success ||
                 regexHp900Killer8.Match(deviceSysDescr).Success ||
                 regexHpUxString.Match(deviceSysDescr).Success)
            {
                return true;
            }

            return false;
        }

        private bool DeviceIsScanJet(string deviceSysDescr)
        {
            Regex regexScanJet = new Regex(".*ScanJet.*", RegexOptions.IgnoreCase);
            if (regexScanJet.Match(deviceSysDescr).Success)
            {
                return true;
            }

            return false;
        }

        private bool DeviceIsMsWorkstation(string deviceSysDescr)
        {
            Regex regexMsWindows = new Regex(".*Windows.*", RegexOptions.IgnoreCase);
            if (regexMsWindows.Match(deviceSysDescr).Success)
            {
                return true;
            }

            return false;
        }

        /// <summary>
        /// Determines whether the device is a Novell Server.
        /// </summary>
        private bool DeviceIsNetwareServer(string deviceSysDescr)
        {
            Regex regexNetware = new Regex(".*Netware.*", RegexOptions.IgnoreCase);
            if (regexNetware.Match(deviceSysDescr).Success)
            {
                return true;
            }

            return false;
        }

        /// <summary>
        /// Determines whether the device is a Tektronix printer.
        /// </summary>
        private bool DeviceIsTektronix(string deviceSysDescr)
        {
            Regex regexTek = new Regex(".*Tektronix.*", RegexOptions.IgnoreCase);
            if (regexTek.Match(deviceSysDescr).Success)
            {
                return true;
            }

            return false;
        }

        /// <summary>
        /// Determines whether the device is a FastPort Print Server.
        /// </summary>
        private bool DeviceIsFastPortPrintServer(string deviceSysDescr)
        {
            Regex regexFastPortPrintServer = new Regex(".*FastPort Network Print Server.*", RegexOptions.IgnoreCase);
            Regex regexFastPortIiModel = new Regex(".*FastPort II Model MIL.*", RegexOptions.IgnoreCase);
            if (regexFastPortPrintServer.Match(deviceSysDescr).Success ||
                 regexFastPortIiModel.Match(deviceSysDescr).Success)
            {
                return true;
            }

            return false;
        }

        /// <summary>
        /// Determines whether the device is a Lexmark printer.
        /// </summary>
        private bool DeviceIsLexmark(string deviceSysDescr)
        {
            Regex regexLexmark = new Regex(".*Lexmark.*", RegexOptions.IgnoreCase);
            if (regexLexmark.Match(deviceSysDescr).Success)
            {
                return true;
            }

            return false;
        }

        /// <summary>
        /// Determines whether the device is a Brother printer.
        /// </summary>
        private bool DeviceIsBrother(string deviceSysDescr)
        {
            Regex regexBrother = new Regex(".*Brother.*", RegexOptions.IgnoreCase);
            if (regexBrother.Match(deviceSysDescr).Success)
            {
                return true;
            }

            return false;
        }

        /// <summary>
        /// Determines whether the device is an IBM printer.
        /// </summary>
        private bool DeviceIsIbmPrinter(string deviceSysDescr)
        {
            Regex regIbmNetworkPrinter = new Regex(".*IBM Network Printer.*", RegexOptions.IgnoreCase);
            if (regIbmNetworkPrinter.Match(deviceSysDescr).Success)
            {
                return true;
            }

            return false;
        }

        /// <summary>
        /// Determines whether the device is a A Canon printer.
        /// </summary>
        private bool DeviceIsCanon(string deviceSysDescr)
        {
            Regex regexCanon = new Regex(".*Canon.*", RegexOptions.IgnoreCase);
            if (regexCanon.Match(deviceSysDescr).Success)
            {
                return true;
            }

            return false;
        }

        /// <summary>
        /// Determines whether the device is a Xerox printer.
        /// </summary>
        private bool DeviceIsXerox(string deviceSysDescr)
        {
            Regex regexXerox = new Regex(".*Xerox.*", RegexOptions.IgnoreCase);
            if (regexXerox.Match(deviceSysDescr).Success)
            {
                return true;
            }

            return false;
        }

        /// <summary>
        /// Determines whether the device is a Kyocera printer.
        /// </summary>
        private bool DeviceIsKyocera(string deviceSysDescr)
        {
            Regex regexKyocera = new Regex(".*Kyocera.*", RegexOptions.IgnoreCase);
            if (regexKyocera.Match(deviceSysDescr).Success)
            {
                return true;
            }

            return false;
        }

        /// <summary>
        /// Determines whether the device is a A Ricoh printer.
        /// </summary>
        private bool DeviceIsRicoh(string deviceSysDescr)
        {
            Regex regexRicoh = new Regex(".*Ricoh.*", RegexOptions.IgnoreCase);
            if (regexRicoh.Match(deviceSysDescr).Success)
            {
                return true;
            }

            return false;
        }

        /// <summary>
        /// Determines whether the device is a A Konica printer.
        /// </summary>
        private bool DeviceIsKonica(string deviceSysDescr)
        {
            Regex regexKonica = new Regex(".*Konica.*", RegexOptions.IgnoreCase);
            if (regexKonica.Match(deviceSysDescr).Success)
            {
                return true;
            }

            return false;
        }

        /// <summary>
        /// Determines whether the device is a A Minolta printer.
        /// </summary>
        private bool DeviceIsMinolta(string deviceSysDescr)
        {
            Regex regexMinolta = new Regex(".*Minolta.*", RegexOptions.IgnoreCase);
            if (regexMinolta.Match(deviceSysDescr).Success)
            {
                return true;
            }

            return false;
        }

        /// <summary>
        /// Determines whether the device is a A Dell printer.
        /// </summary>
        private bool DeviceIsDell(string deviceSysDescr)
        {
            Regex regexDell = new Regex(".*Dell.*", RegexOptions.IgnoreCase);
            if (regexDell.Match(deviceSysDescr).Success)
            {
                return true;
            }

            return false;
        }

        /// <summary>
        /// Determines whether the device is a A Epson printer.
        /// </summary>
        private bool DeviceIsEpson(string deviceSysDescr)
        {
            Regex regexEpson = new Regex(".*Epson.*", RegexOptions.IgnoreCase);
            if (regexEpson.Match(deviceSysDescr).Success)
            {
                return true;
            }

            return false;
        }

        /// <summary>
        /// Determines whether the device is a Sun Microsystems workstation.
        /// </summary>
        private bool DeviceIsSunWorkstation(string deviceSysDescr)
        {
            Regex regexSunOs = new Regex(".*SunOs.*", RegexOptions.IgnoreCase);
            Regex regexSunSnmpAgent = new Regex(".*Sun SNMP Agent.*", RegexOptions.IgnoreCase);
            Regex regexSparcStation = new Regex(".*SPARCstation.*", RegexOptions.IgnoreCase);
            Regex regexSolaris = new Regex(".*Solaris.*", RegexOptions.IgnoreCase);
            if (regexSunOs.Match(deviceSysDescr).Success ||
                 regexSunSnmpAgent.Match(deviceSysDescr).Success ||
                 regexSparcStation.Match(deviceSysDescr).Success ||
                 regexSolaris.Match(deviceSysDescr).Success)
            {
                return true;
            }

            return false;
        }

        /// <summary>
        /// Determines whether the device is an HP CD ROM.
        /// </summary>
        private bool DeviceIsHpCdromServer(string deviceSysDescr)
        {
            Regex regexHp = new Regex(".*HP .*", RegexOptions.IgnoreCase);
            Regex regexCdRom = new Regex(".*CD-ROM.*", RegexOptions.IgnoreCase);
            if (regexHp.Match(deviceSysDescr).Success &&
                 regexCdRom.Match(deviceSysDescr).Success)
            {
                return true;
            }

            return false;
        }

        /// <summary>
        /// Determines whether the device is a Cisco internet operating system.
        /// </summary>
        private bool DeviceIsCiscoInternetOs(string deviceSysDescr)
        {
            Regex regexCisco = new Regex(".*Cisco.*", RegexOptions.IgnoreCase);
            Regex regexSoftware = new Regex(".*Software.*", RegexOptions.IgnoreCase);
            if (regexCisco.Match(deviceSysDescr).Success && regexSoftware.Match(deviceSysDescr).Success)
            {
                return true;
            }

            return false;
        }

        /// <summary>
        /// Determines whether the device is a IBM unit running IMB AIX operating system.
        /// </summary>
        private bool DeviceIsAix(string deviceSysDescr)
        {
            Regex regexIbmRsSystem6000 = new Regex(".*IBM RISC System/6000.*", RegexOptions.IgnoreCase);
            Regex regexRuntimeAix = new Regex(".*Runtime AIX version.*", RegexOptions.IgnoreCase);
            if (regexIbmRsSystem6000.Match(deviceSysDescr).Success ||
                 regexRuntimeAix.Match(deviceSysDescr).Success)
            {
                return true;
            }

            return false;
        }

        /// <summary>
        /// Determines whether the device is a Linux workstation.
        /// </summary>
        private bool DeviceIsLinuxWorkstation(string deviceSysDescr)
        {
            Regex regexLinux = new Regex(".*Linux.*", RegexOptions.IgnoreCase);
            if (regexLinux.Match(deviceSysDescr).Success)
            {
                return true;
            }

            return false;
        }

        /// <summary>
        /// Determines whether the device is a bridge.
        /// </summary>
        private bool DeviceIsBridge(string deviceSysDescr)
        {
            Regex regexBridge1 = new Regex(".* Bridge.*", RegexOptions.IgnoreCase);
            Regex regexBridge2 = new Regex(".*/Bridge.*", RegexOptions.IgnoreCase);
            if (regexBridge1.Match(deviceSysDescr).Success ||
                 regexBridge2.Match(deviceSysDescr).Success)
            {
                return true;
            }

            return false;
        }

        /// <summary>
        /// Determines whether the device is a hub.
        /// </summary>
        private bool DeviceIsHub(string deviceSysDescr)
        {
            Regex regexHub = new Regex(".*Hub.*", RegexOptions.IgnoreCase);
            Regex regexSuperStack = new Regex(".*3Com SuperStack II.*", RegexOptions.IgnoreCase);
            Regex regexSnmpModule = new Regex(".*SNMP Module.*", RegexOptions.IgnoreCase);
            Regex regexAdvanceslotEtMgmtModule = new Regex(".*HPJ2603A AdvanceSlot ET mgmt module.*", RegexOptions.IgnoreCase);
            if (regexHub.Match(deviceSysDescr).Success ||
                 regexSuperStack.Match(deviceSysDescr).Success ||
                 regexSnmpModule.Match(deviceSysDescr).Success ||
                 regexAdvanceslotEtMgmtModule.Match(deviceSysDescr).Success)
            {
                return true;
            }

            return false;
        }

        /// <summary>
        /// Determines whether the device is a switch.
        /// </summary>
        private bool DeviceIsSwitch(string deviceSysDescr)
        {
            Regex regexSwitch1 = new Regex(".* Switch.*", RegexOptions.IgnoreCase);
            Regex regexSwitch2 = new Regex(".*/Switch.*", RegexOptions.IgnoreCase);
            Regex regexTigerSwitch = new Regex(".*TigerSwitch.*", RegexOptions.IgnoreCase);
            if (regexSwitch1.Match(deviceSysDescr).Success ||
                 regexSwitch2.Match(deviceSysDescr).Success ||
                 regexTigerSwitch.Match(deviceSysDescr).Success)
            {
                return true;
            }

            return false;
        }

        /// <summary>
        /// Determines whether the device is a router.
        /// </summary>
        private bool DeviceIsRouter(string deviceSysDescr)
        {
            Regex regexRouter1 = new Regex(".* Router.*", RegexOptions.IgnoreCase);
            Regex regexRouter2 = new Regex(".*/Router.*", RegexOptions.IgnoreCase);
            if (regexRouter1.Match(deviceSysDescr).Success ||
                 regexRouter2.Match(deviceSysDescr).Success)
            {
                return true;
            }

            return false;
        }

        /// <summary>
        /// Determines whether the device is a serial line interface.
        /// </summary>
        private bool DeviceIsSerial(string deviceSysDescr)
        {
            // The alternation binds at the top level, so any description containing "70" also
            // matches. Lines 2568 and 2614 are built the same way.
            Regex regexHp2000600 = new Regex(".*HPJ20(6[0234])|(70).*", RegexOptions.IgnoreCase);
            Regex regexHp2344_45 = new Regex(".*HP234[45].*", RegexOptions.IgnoreCase);
            Regex regexEquinoxElsSeries = new Regex(".*Equinox ELS.*", RegexOptions.IgnoreCase);
            Regex regexLantronixModuleLrsSeries = new Regex(".*Lantronix (ET)|(MS)|(LR)S.*", RegexOptions.IgnoreCase);
            Regex regexTerminalServer = new Regex(".*Terminal Server.*", RegexOptions.IgnoreCase);
            Regex regexNortelMeridianSeries = new Regex(".*NORTEL Meridian.*", RegexOptions.IgnoreCase);
            Regex regexClearTrac = new Regex(".*ClearTrac.*", RegexOptions.IgnoreCase);
            if (regexHp2000600.Match(deviceSysDescr).Success ||
                 regexHp2344_45.Match(deviceSysDescr).Success ||
                 regexEquinoxElsSeries.Match(deviceSysDescr).Success ||
                 regexLantronixModuleLrsSeries.Match(deviceSysDescr).Success ||
                 regexTerminalServer.Match(deviceSysDescr).Success ||
                 regexNortelMeridianSeries.Match(deviceSysDescr).Success ||
                 regexClearTrac.Match(deviceSysDescr).Success)
            {
                return true;
            }

            return false;
        }

        /// <summary>
        /// Determines whether the device is an HP LAN or WAN probe.
        /// </summary>
        private bool DeviceIsHpLanWanProbe(string deviceSysDescr)
        {
            Regex regexHpLanProbe = new Regex(".*HP LanProbe.*", RegexOptions.IgnoreCase);
            Regex regexHpFastEthernetLanProbe = new Regex(".*HP Fast Ethernet LanProbe.*", RegexOptions.IgnoreCase);
            Regex regexHp = new Regex(".*HP.*", RegexOptions.IgnoreCase);
            Regex regexLanProbe = new Regex(".*LanProbe.*", RegexOptions.IgnoreCase);
            Regex regexWanProbe = new Regex(".*WanProbe.*", RegexOptions.IgnoreCase);
            Regex regexAgilent = new Regex(".*Agilent.*", RegexOptions.IgnoreCase);
            if (regexHpLanProbe.Match(deviceSysDescr).Success ||
                 regexHpFastEthernetLanProbe.Match(deviceSysDescr).Success ||
                 (regexHp.Match(deviceSysDescr).Success && regexLanProbe.Match(deviceSysDescr).Success) ||
                 (regexHp.Match(deviceSysDescr).Success && regexWanProbe.Match(deviceSysDescr).Success) ||
                 regexAgilent.Match(deviceSysDescr).Success)
            {
                return true;
            }

            return false;
        }

        /// <summary>
        /// Determines whether the device is an HP X terminal.
        /// </summary>
        private bool DeviceIsHpXterminal(string deviceSysDescr)
        {
            Regex regexXterminalHp2323 = new Regex(".*C32(3[024])|(6[24])A.*", RegexOptions.IgnoreCase);
            if (regexXterminalHp2323.Match(deviceSysDescr).Success)
            {
                return true;
            }

            return false;
        }

        /// <summary>
        /// Determines whether the device is a SCO workstation.
        /// </summary>
        private bool DeviceIsSco(string deviceSysDescr)
        {
            Regex regexSco = new Regex(".*SCO.*", RegexOptions.IgnoreCase);
            if (regexSco.Match(deviceSysDescr).Success)
            {
                return true;
            }

            return false;
        }

        /// <summary>
        /// Determines whether the device is a NetworkGeneral Corp. Sniffer.
        /// </summary>
        private bool DeviceIsNetworkGeneralSniffer(string deviceSysDescr)
        {
            Regex regexNetworkGeneralSniffer = new Regex(".*Network General Sniffer.*", RegexOptions.IgnoreCase);
            if (regexNetworkGeneralSniffer.Match(deviceSysDescr).Success)
            {
                return true;
            }

            return false;
        }

        /// <summary>
        /// Determines whether the device is a wireless network device.
        /// </summary>
        private bool DeviceIsWirelessNetwork(string deviceSysDescr)
        {
            Regex regexWireless = new Regex(".*Wireless.*", RegexOptions.IgnoreCase);
            Regex regexAironet = new Regex(".*Aironet.*", RegexOptions.IgnoreCase);
            Regex regexWavePoint = new Regex(".*WavePOINT.*", RegexOptions.IgnoreCase);
            Regex regexWaveLan = new Regex(".*WaveLAN.*", RegexOptions.IgnoreCase);
            Regex regexAp1000 = new Regex(".*AP-1000.*", RegexOptions.IgnoreCase);
            Regex regexBaseStation = new Regex(".*Base Station.*", RegexOptions.IgnoreCase);
            Regex regexAirIo = new Regex(".*AIR I/O.*", RegexOptions.IgnoreCase);
            Regex regexAirPort = new Regex(".*AirPort.*", RegexOptions.IgnoreCase);
            if (regexWireless.Match(deviceSysDescr).Success ||
                 regexAironet.Match(deviceSysDescr).Success ||
                 regexWavePoint.Match(deviceSysDescr).Success ||
                 regexWaveLan.Match(deviceSysDescr).Success ||
                 regexAp1000.Match(deviceSysDescr).Success ||
                 regexBaseStation.Match(deviceSysDescr).Success ||
                 regexAirIo.Match(deviceSysDescr).Success ||
                 regexAirPort.Match(deviceSysDescr).Success)
            {
                return true;
            }

            return false;
        }

        /// <summary>
        /// Determines whether the device is a APC Web/SNMP management card.
        /// </summary>
        private bool DeviceIsApcManagementCard(string deviceSysDescr)
        {
            Regex regexApcWebSnmpManagementCard = new Regex(".*APC Web/SNMP Management Card.*", RegexOptions.IgnoreCase);
            Regex regexApcMasterSwitchPdu = new Regex(".*APC MasterSwitch PDU.*", RegexOptions.IgnoreCase);
            Regex regexApcEmbeddedPowerNetSnmpAgent = new Regex(".*APC Embedded PowerNet SNMP Agent.*", RegexOptions.IgnoreCase);
            Regex regexPowerware = new Regex(".*Powerware.*", RegexOptions.IgnoreCase);
            Regex regexApc = new Regex(".*APC .*", RegexOptions.IgnoreCase);
            Regex regexSnmp = new Regex(".*SNMP.*", RegexOptions.IgnoreCase);
            if (regexApcWebSnmpManagementCard.Match(deviceSysDescr).Success ||
                 regexApcMasterSwitchPdu.Match(deviceSysDescr).Success ||
                 regexApcEmbeddedPowerNetSnmpAgent.Match(deviceSysDescr).Success ||
                 regexPowerware.Match(deviceSysDescr).Success ||
                 (regexApc.Match(deviceSysDescr).Success && regexSnmp.Match(deviceSysDescr).Success))
            {
                return true;
            }

            return false;
        }

        /// <summary>
        /// Determines whether the device is a Macintosh workstation.
        /// </summary>
        private bool DeviceIsMac(string deviceSysDescr)
        {
            Regex regexMacintosh = new Regex(".*Macintosh.*", RegexOptions.IgnoreCase);
            if (regexMacintosh.Match(deviceSysDescr).Success)
            {
                return true;
            }

            return false;
        }

        /// <summary>
        /// Determines whether the device is a Toptools remote card.
        /// </summary>
        private bool DeviceIsTopToolsRemoteCard(string deviceSysDescr)
        {
            Regex regexTopToolsCards = new Regex(".*D6028A.*", RegexOptions.IgnoreCase);
            if (regexTopToolsCards.Match(deviceSysDescr).Success)
            {
                return true;
            }

            return false;
        }

        /// <summary>
        /// Determines whether the device is a tape library remote card.
        /// </summary>
        private bool DeviceIsTapeLibRemoteCard(string deviceSysDescr)
        {
            Regex regexTapeLibRemoteCard = new Regex(".*HP Tape Library Remote.*", RegexOptions.IgnoreCase);
            if (regexTapeLibRemoteCard.Match(deviceSysDescr).Success)
            {
                return true;
            }

            return false;
        }

        /// <summary>
        /// Determines whether the device is a optical LAN jukebox.
        /// </summary>
        private bool DeviceIsOpticalLanJukebox(string deviceSysDescr)
        {
            Regex regexOpticalLanJukebox1 = new Regex(".*MellaDor SureStore Optical LAN Jukebox.*", RegexOptions.IgnoreCase);
            Regex regexOpticalLanJukebox2 = new Regex(".*MellaDor.*", RegexOptions.IgnoreCase);
            Regex regexOptical = new Regex(".*Optical.*", RegexOptions.IgnoreCase);
            Regex regexJukebox = new Regex(".*Jukebox.*", RegexOptions.IgnoreCase);
            if (regexOpticalLanJukebox1.Match(deviceSysDescr).Success ||
                 (regexOpticalLanJukebox2.Match(deviceSysDescr).Success &&
                    regexOptical.Match(deviceSysDescr).Success &&
                    regexJukebox.Match(deviceSysDescr).Success))
            {
                return true;
            }

            return false;
        }

        /// <summary>
        /// This method resolves the device class.  Device class is an indicator
        /// to what the device is.  It is a property of the device
        /// </summary>
        /// <param name="dNode">The device node</param>
        /// <param name="response">The snmp response</param>
        private void ResolveDeviceClass(DeviceNode dNode, SnmpResults response)
        {
            // A class already set, for example by ResolveDeviceType, is kept. The SNMP class OID
            // is only consulted when none is set yet.
            if (ResolverHelper.ValidStringValue(dNode.DeviceClass))
            {
                return;
            }

            string temp;
            SnmpVar snmpVar = GetSnmpVar("1.3.6.1.4.1.11.2.4.3.8.3.2.0", response);

            if (snmpVar != null)
            {
                // int.Parse throws on a value that is not numeric. Codes 1 to 10 map to fixed
                // classes, and any other number becomes UNDEF.
                switch (int.Parse(snmpVar.Value.ToString()))
                {
                    case 1:
                        temp = DeviceClass.PTR_CLASS_PRINTER.ToString();
                        break;

                    case 2:
                        temp = DeviceClass.PTR_CLASS_PLOTTER.ToString();
                        break;

                    case 3:
                        temp = DeviceClass.PTR_CLASS_INSTRUMENT.ToString();
                        break;

                    case 4:
                        temp = DeviceClass.PTR_CLASS_SCANNER.ToString();
                        break;

                    case 5:
                        temp = DeviceClass.PTR_CLASS_COPIER.ToString();
                        break;

                    case 6:
                        temp = DeviceClass.PTR_CLASS_CDROM.ToString();
                        break;

                    case 7: // hub
                        temp = DeviceClass.PTR_CLASS_HUB.ToString();
                        break;

                    case 8: // bridge
                        temp = DeviceClass.PTR_CLASS_BRIDGE.ToString();
                        break;

                    case 9: // computer
                        temp = DeviceClass.PTR_CLASS_WKSTN.ToString();
                        break;

                    case 10:
                        temp = DeviceClass.PTR_CLASS_HP_PROJECTOR.ToString();
                        break;

                    default:
                        temp = DeviceClass.PTR_CLASS_UNDEF.ToString();
                        break;
                }
            }
            else
            {
                // backwards compatibility issues regarding handling dynamic static node types.
                if (dNode.DeviceClass == null)
                {
                    temp = DeviceClass.PTR_CLASS_UNDEF.ToString();
                }
                else
                {
                    temp = dNode.DeviceClass.ToString();
                }
            }

            dNode.DeviceClass = temp;

            // A scanner class always forces the scanner device type, even when ResolveDeviceType
            // picked something else.
            if (temp == DeviceClass.PTR_CLASS_SCANNER.ToString())
            {
                if (dNode.DeviceType != DeviceType.DEV_HP_SCANNER.ToString())
                {
                    dNode.DeviceType = DeviceType.DEV_HP_SCANNER.ToString();
                }
            }
        }

        /// <summary>
        /// This will resolve the model number for devices that do NOT respond to both the standard
        /// printer and Bitronics MIBs.  It will attempt to engage the appletalk oid if needed.  
        /// </summary>
        /// <param name="dNode">The device node.  We need the device id from it</param>
        /// <returns>A string describing the model number.  null if invalid</returns>
        private string GetLegacyModel(DeviceNode dNode)
        {
            string result = null;
            SnmpResults response = null;

            try
            {
                // If the PERIPH_TYPE could not be found and we don't know what the device Id is
                // we cannot proceed any further.
                if (dNode.DeviceId == -1)
                {
                    return null;
                }

                // Logic is as follows: if the deviceID is resolved, but it is 1 (unknown)
                // we need some way to resolve the device another way, as there are flawed
                // MIBII resolution on certain devices.  In this case, the editors of the 
                // OIDs, file want to fall back on Appletalk stuff.  So if this is the case
                // do the appletalk stuff.  If the DeviceId has not been resolved, then lets
                // query the model using the NP_NPI_PAE_CLASS oid
                if (dNode.DeviceId == 1 && dNode.DeviceClass != null)
                {
                    if (dNode.DeviceClass.Equals(DeviceClass.PTR_CLASS_PLOTTER.ToString()))
                    {
                        response = this.TrySnmpGetNextAtPort(dNode.AddressIpv4, dNode.SnmpCredential, -1, MultipleDeviceTechnology.None, GetAppleTalkOids());
                        if (response != null)
                        {
                            int tempInt = -1;
                            // The first variable is read by position. With GetNext this is
                            // whatever OID follows the requested one.
                            SnmpVar tempVar = response[0];
                            if (tempVar.Value is int)
                            {
                                tempInt = (int)tempVar.Value;
                            }

                            if (tempInt != -1)
                            {
                                // Only the integer-or-not outcome of this reply decides the ID.
                                dNode.DeviceId = 10010;
                            }
                            else
                            {
                                dNode.DeviceId = 4;
                            }
                        }
                    }
                }

                if (dNode.DeviceId > -1)
                {
                    result = LegacyDevice.TranslateDeviceID(dNode.DeviceId);
                }
            }
            catch (SocketException sEx)
            {
                Tracer.Warning("Socket Exception in GetLegacyModel(),SocketErrorCode : " + sEx.SocketErrorCode, sEx);
                return null;
            }
            catch (HPImaging.CommunicationException cEx)
            {
                Tracer.Warning("CommunicationException in GetLegacyModel()", cEx);
                return null;
            }

            return result;
        }

        /// <summary>
        /// Determines if the device is not a third party printer, or is an Epson printer.
        /// </summary>
        private bool IsNotThirdPartyDeviceOrIsEpson(DeviceNode dNode)
        {
            bool isThirdParty = false;
            if (DeviceType.DEV_TEK_PRINTER.ToString().Equals(dNode.DeviceType) ||
                 DeviceType.DEV_LEX_PRINTER.ToString().Equals(dNode.DeviceType) ||
                 DeviceType.DEV_IBM_PRINTER.ToString().Equals(dNode.DeviceType) ||
                 DeviceType.DEV_CANON_PRINTER.ToString().Equals(dNode.DeviceType) ||
                 DeviceType.DEV_XER_PRINTER.ToString().Equals(dNode.DeviceType) ||
                 DeviceType.DEV_KYO_PRINTER.ToString().Equals(dNode.DeviceType) ||
                 DeviceType.DEV_RICOH.ToString().Equals(dNode.DeviceType) ||
                 DeviceType.DEV_KONICA.ToString().Equals(dNode.DeviceType) ||
                 DeviceType.DEV_MINOLTA.ToString().Equals(dNode.DeviceType) ||
                 DeviceType.DEV_DELL.ToString().Equals(dNode.DeviceType) ||
                 DeviceType.DEV_EPSON.ToString().Equals(dNode.DeviceType))
            {
                isThirdParty = true;
            }

            // Returns true for any device whose type is not in the third-party list, and also for
            // Epson, even though Epson is in that list.
            bool isEpson = (!isThirdParty) || DeviceType.DEV_EPSON.ToString().Equals(dNode.DeviceType);
            return isEpson;
        }

        /// <summary>
        /// Device will return an error using GD_STATUS_PRODUCT_STATUS_STRING if
        /// The indented device ID is unknown in a multi-environment (AKA multi-vendor) printer.
        /// This indicates to us it is unknown or disconnected
        /// </summary>
        /// <param name="response"></param>
        /// <returns>The discriminated false value if it is known</returns>
        private bool DeviceIsUnknownOrDisconnected(SnmpResults response)
        {
            SnmpVar prodStatusVar = GetSnmpVar("1.3.6.1.4.1.11.2.3.9.1.1.7", response);
            // The comparison ignores case, and any other value means the port is connected.
            if (prodStatusVar != null && (prodStatusVar.Value is string))
            {
                string prodStatus = prodStatusVar.Value as string;
                if (prodStatus != null && prodStatus.Equals("unknown-disconnected", StringComparison.InvariantCultureIgnoreCase))
                {
                    return true;
                }
            }

            return false;
        }

        #endregion

        private enum MultipleDeviceTechnology
        {
            None,
            JetDirectEx,
            Proxied
        }
        #endregion
    }
}
