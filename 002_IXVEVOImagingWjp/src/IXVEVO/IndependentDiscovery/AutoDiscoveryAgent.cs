namespace IXVEVO.IndependentDiscovery
{
    using System;
    using System.Collections.Generic;
    using IXVEVO.Imaging.Wjp.Communication.Protocol.ActiveDirectory;   // for ADSearchContainerCollection, ADSearchContainer, ADSearchFilter
    using IXVEVO.Imaging.Wjp.Discovery.Client;
    using IXVEVO.Imaging.Wjp.Moabdevice.Client;
    using IXVEVO.Imaging.Wjp.Sdk.Core.Framework;   // for ITracer, CredentialList, OidType
    using System.DirectoryServices; // for SearchScope

    /// <summary>
    /// AutoDiscoveryAgent is responsible for initializing the discovery client
    /// w.r.t discovery settings, ip ranges and snmpv1/v3 credentials. Once initialized
    /// this component can be asked to run a discovery of the network to list the devices
    /// satisfying the discovery settings and snmpv1/v3 credentials 
    /// </summary>
    internal class AutoDiscoveryAgent : IDiscoveryBase
    {
        private DiscoveryAgent              _discoAgent;            // wrapper around the actual disocve instance
        private string                      _ldapTree;              // used to do an active directory search, if needed
        private bool                        _skipAD;                // if this is true we skip the AD protocol
        private DiscoveryCredentials        _creds;                 // represents snmpV1, snmpV3 and domain credentials
        private int                         _numberOfRouterHops;    // hops add-on-parameters by which to reach the network.
        private Guid                        _discoGuid;             // correlationId of running discovery request
        private int                         _threadPoolSize;        // size of the thread pool that would be preallocated for discovery
        private bool                        _isOneWattCheckNeeded;  // Flag to indicate if certificate collect must be performed
        private bool                        _enablePCConnectDiscovery;  // Flag to indicate if PC Connect Security must be performed

        private bool                        _canceled;              // this flags the device listing (only), not the security operation
        private IDictionary<string, OidType> _oidCollection;        // user oids to be supported in addition to the configured ones
        private IEnumerable<string>         _hpSupportedDeviceModelCollection;

        /// <summary>
        /// Gets or sets a value that indicates whether use mock for ActiveDirectory.
        /// </summary>
        public bool EnableADMock { get; set; }

        /// <summary>
        /// constructor of AutoDiscoveryAgent
        /// </summary>
        /// <param name="discoGuid">this identifies the running discovery request</param>
        /// <param name="ldapTree">Active Directory tree, for doing active directory search</param>
        /// <param name="skipAd">flag to indicate if we should do AD Lookup</param>
        /// <param name="numberOfRouterHops">number of router hops to make at the network layer to discover devices</param>
        /// <param name="creds">snmp v1 and v3 passphrases</param>
        /// <param name="callbackObject">an interface to tell the consumer about discovery updates/completion/failure</param>
        /// <param name="slicingInfo">
        /// There could be the same callback invoked in parallel from different subnets.
        /// In order to reduce merge latency blocks should be cut on subnet-boundaries.
        /// </param>
        /// <param name="threadPoolSize">
        /// This thread pool size will be used during DeviceEInformation (refered as Security to indicate discovery of security) and BOOTP thread poools
        /// </param>
        /// <param name="isOneWattCheckNeeded">Flag to indicate if certificate collect must be performed</param>
        /// <param name="enablePCConnectDiscovery">Flag to indicate if PC Connect Security must be performed</param>        
        /// <param name="oidCollection">User oids to be supported by the client in addition of those specified in the config file.</param>
        public AutoDiscoveryAgent(Guid discoGuid,
                                  string ldapTree,
                                  bool skipAd,
                                  int numberOfRouterHops,
                                  DiscoveryCredentials creds,
                                  IDiscoveryObject callbackObject,
                                  int slicingInfo,
                                  int threadPoolSize,
                                  bool isOneWattCheckNeeded,
                                  bool enablePCConnectDiscovery,
                                  IDictionary<string, OidType> oidCollection,
                                  IEnumerable<string> hpSupportedDeviceModelCollection)
        {
            // Only stores settings; no network work happens until Discover is called.
            _discoGuid = discoGuid;
            _ldapTree = ldapTree;
            _skipAD = skipAd;
            _numberOfRouterHops = numberOfRouterHops;
            _creds = creds;
            _threadPoolSize = threadPoolSize;
            _isOneWattCheckNeeded = isOneWattCheckNeeded;
            _enablePCConnectDiscovery = enablePCConnectDiscovery;

            // this is the wrapper around the actual disoce instance
            _discoAgent = new DiscoveryAgent(callbackObject, slicingInfo);
            // A Cancel arriving before Discover sets this, and Discover then reports Stopped
            // instead of starting.
            _canceled = false;
            _oidCollection = oidCollection;
            _hpSupportedDeviceModelCollection = hpSupportedDeviceModelCollection;
        }

        /// <summary>
        /// get the discovery Id of the current operation
        /// </summary>
        public Guid DiscoveryId
        {
            get
            {
                return _discoGuid;
            }
        }

        /// <summary>
        /// get the discovery agent, a wrapper around the actual disoce instance
        /// </summary>
        public DiscoveryAgent Agent
        {
            get
            {
                return _discoAgent;
            }
        }

        /// <summary>
        /// do the discovery. This step ensures that the list of objects that need to be
        /// returned from the network has been determined based on discovery settings.
        /// Next we identify the ip ranges present in the subnet associated with each settings
        /// and initialize the discovery instance. The discovery instance is used to run the
        /// actual discovery based on discovery settings, ip ranges and snmp v1/v3 credentials 
        /// </summary>
        public void Discover()
        {
            // The order below matters: settings and credentials are built, then managers are
            // configured, then listeners start, and only then is discovery started.
            _tracer.Debug("Discover() - ENTRY");

            // first determine what types of discovery settings are configured for doing the discovery
            DiscoverySettingsCollection discoSettings = GetDiscoverySettings();
            CredentialList              credentialList = GetCredentialList(_creds);

            IDictionary<string, Imaging.Wjp.Sdk.Core.Framework.OidType> convertedOidCollection = DiscoveryHelper.ConvertOidCollection(_oidCollection);

            // set the thread pool size
            _discoAgent.DiscoveryInstance.DiscoveryManager.ThreadPoolSize = _threadPoolSize;

            // set whether we need to collect the one watt certificates.
            _discoAgent.DiscoveryInstance.SnmpResolver.IsOneWattCheckNeeded = _isOneWattCheckNeeded;

            // set whether we need to collect PC Connect certificates.
            _discoAgent.DiscoveryInstance.ResolverManager.EnablePCConnectDiscovery = _enablePCConnectDiscovery;

            // Setup event listeners before performing discovery, so 
            // we can catch events raised in fast execution path
            _discoAgent.StartListeningToEvents();

            // setup the default AD object for ADDeviceListProtocol
            if (!this.EnableADMock)
            {
                // The directory component must be set before StartDiscovery, because the AD
                // protocol uses it.
                _discoAgent.DiscoveryInstance.SetADComponent(new ActiveDirectoryComponent());
            }
            else
            {
                _discoAgent.DiscoveryInstance.SetADComponent(new ActiveDirectoryComponentMock());
            }

            // _canceled is read without locking, so a Cancel racing with this check may still let
            // discovery start; Cancel also calls StopDiscovery for that case.
            if (!_canceled)
            {
                // start the discovery
                _discoAgent.DiscoveryInstance.DiscoveryManager.StartDiscovery(discoSettings, _discoGuid, credentialList, convertedOidCollection, _hpSupportedDeviceModelCollection);
            }
            else
            {
                _tracer.Debug("Discover() - Request was canceled before starting. Cleanup and start next one.");

                // Clean up and start the next one
                _discoAgent.StopListeningToEvents();
                // Reports completion with result Stopped and count 0, so the consumer still sees
                // this request finish.
                _discoAgent.SendDiscoveryComplete(_discoGuid, DiscoveryResult.Stopped, 0);

                // Releases this request's slot so the next queued request can run.
                MultipleRequestsThreadSafe.OnComplete(_discoGuid);
            }

            _tracer.Debug("Discover() - EXIT");
        }

        /// <summary>
        /// Cancels the auto discovery, flags the device listing (only), not the security operation
        /// </summary>
        public void Cancel()
        {
            _tracer.Debug("Cancel() - Stopping the auto discovery");

            // Set before StopDiscovery so a Discover that hasn't started yet takes the cancelled
            // path.
            _canceled = true;
            _discoAgent.DiscoveryInstance.DiscoveryManager.StopDiscovery(_discoGuid);

            _tracer.Debug("Cancel() - Stopped the auto discovery");
        }

        /// <summary>
        /// identify the types of discovery settings, possibly made up of
        /// 1) active directory settings - AD Tree
        /// 2) SLP multicast settings - number of hops
        /// 3) WSD - number of hops
        /// 4) SSDP (every subnet automatically)
        /// </summary>
        /// <returns></returns>
        private DiscoverySettingsCollection GetDiscoverySettings() 
        {
            // AD Settings, only if the AD tree was provided, and skipAD was not specified

            // object classes that may need to be contacted during discovery
            DiscoverySettingsActiveDirectory adset = null;
            DiscoverySettingsSlpMulticast slpset = null;
            DiscoverySettingsWsDiscovery wsd = null;
            DiscoverySettingsCollection settings = new DiscoverySettingsCollection();
            // An empty or null tree means no directory search, even when skipAD is false.
            if (!_skipAD && !string.IsNullOrEmpty(_ldapTree))
            {
                ADSearchContainerCollection collection = new ADSearchContainerCollection();
                SearchScope searchScope = SearchScope.Subtree;
                collection.Add(new ADSearchContainer(new ADSearchFilter(_ldapTree), ADClassType.PrintQueue, searchScope));

                // Define the DiscoverySettingsActiveDirectory AD settings.
                // for the AD settings the type of object returned by this endpoint is a DeviceId (Moab)
                adset = new DiscoverySettingsActiveDirectory(collection, typeof(DeviceID));
                settings.Add(adset);
            }

            // SLP & WSD settings, only if hop count is > 0
            if (_numberOfRouterHops > 0)
            {
                // slp multicast can take router hop as a parameter in order to reach beyond its subnet
                // for the slp settings the type of object returned by this endpoint is a DeviceId (Moab)
                slpset = new DiscoverySettingsSlpMulticast(typeof(DeviceID), _numberOfRouterHops);
                settings.Add(slpset);

                // WSD over multicast has multiple layers of hops
                wsd = new DiscoverySettingsWsDiscovery(typeof(DeviceID), _numberOfRouterHops, true, false);
                settings.Add(wsd);
            }

            // SSDP setting , always added
            DiscoverySettingsBroadcast ssdpset = new DiscoverySettingsBroadcast();
            settings.Add(ssdpset);

            return settings;
        }

        private static ITracer _tracer = InstrumentationFactory.CreateTracer(typeof(AutoDiscoveryAgent));

        private CredentialList GetCredentialList(DiscoveryCredentials dc)
        {
            CredentialList credList = new CredentialList();
            if (dc != null)
            {
                // If user name or password is not set, ignore the credentials, so we don't end up lock user out of domain 
                if (!String.IsNullOrEmpty(dc.domainName) &&
                    !String.IsNullOrEmpty(dc.userName) &&
                    !String.IsNullOrEmpty(dc.password))
                {
                    // cite the domain user credential
                    ActiveDirectoryCredential adC = new ActiveDirectoryCredential();
                    adC.Domain = dc.domainName;
                    adC.DomainUser = dc.userName;
                    adC.Password = dc.password;
                    credList.Add(adC);
                }

                // cite the V1 snmp cred
                if (dc.snmpV1credentials != null)
                {
                    foreach (string item in dc.snmpV1credentials)
                    {
                        // One SNMPv1 credential per community string, in the order given.
                        IXVEVO.Imaging.Wjp.Communication.Protocol.Snmp.SnmpV1GetCredential v1 = new IXVEVO.Imaging.Wjp.Communication.Protocol.Snmp.SnmpV1GetCredential(item);
                        credList.Add(v1);
                    }
                }

                // cite the V3 snmp cred
                if (dc.snmpV3credentials != null)
                {
                    foreach (var snmpv3Cred in dc.snmpV3credentials)
                    {
                        IXVEVO.Imaging.Wjp.Communication.Protocol.Snmp.SnmpV3Credential v3 = new IXVEVO.Imaging.Wjp.Communication.Protocol.Snmp.SnmpV3Credential(snmpv3Cred.userName, snmpv3Cred.authPassword, snmpv3Cred.privPassword,
                            ConvertSNMPAuthenticationProtocolType(snmpv3Cred.snmpV3AuthenticationProtocolType), ConvertSNMPV3PrivacyProtocolType(snmpv3Cred.snmpV3PrivacyProtocolType), snmpv3Cred.contextstring);

                        credList.Add(v3);
                    }
                }
            }

            return credList;
        }

        private IXVEVO.Imaging.Wjp.Communication.Protocol.Snmp.SnmpV3AuthenticationProtocolType ConvertSNMPAuthenticationProtocolType(SnmpV3AuthenticationProtocolType value)
        {
            switch (value)
            {
                case SnmpV3AuthenticationProtocolType.MD5:
                    return IXVEVO.Imaging.Wjp.Communication.Protocol.Snmp.SnmpV3AuthenticationProtocolType.MD5;

                case SnmpV3AuthenticationProtocolType.SHA:
                    return IXVEVO.Imaging.Wjp.Communication.Protocol.Snmp.SnmpV3AuthenticationProtocolType.SHA;

                // Unknown authentication values fall back to MD5.
                default:
                    return IXVEVO.Imaging.Wjp.Communication.Protocol.Snmp.SnmpV3AuthenticationProtocolType.MD5;
            }
        }

        private IXVEVO.Imaging.Wjp.Communication.Protocol.Snmp.SnmpV3PrivacyProtocolType ConvertSNMPV3PrivacyProtocolType(SnmpV3PrivacyProtocolType value)
        {
            switch (value)
            {
                case SnmpV3PrivacyProtocolType.DES:
                    return IXVEVO.Imaging.Wjp.Communication.Protocol.Snmp.SnmpV3PrivacyProtocolType.DES;

                case SnmpV3PrivacyProtocolType.AES:
                    return IXVEVO.Imaging.Wjp.Communication.Protocol.Snmp.SnmpV3PrivacyProtocolType.AES;

                // Unknown privacy values fall back to DES.
                default:
                    return IXVEVO.Imaging.Wjp.Communication.Protocol.Snmp.SnmpV3PrivacyProtocolType.DES;
            }
        }
    }
}
