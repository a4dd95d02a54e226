/*
 * Runs discovery over one or more address ranges under a single discovery id. The constructor
 * stores the request and creates a dedicated DiscoveryAgent with the caller's callback object and
 * slicing value. Discover builds range settings and a credential list, configures the agent's
 * discovery instance, subscribes the agent and starts discovery; results and completion then
 * arrive through the agent's OnEvent. Cancel sets a flag and stops discovery by id. If the flag is
 * already set when Discover reaches the start, discovery is skipped and a Stopped completion with
 * a count of zero is sent directly.
 */
using System;
using System.Collections.Generic;

using IXVEVO.Imaging.Wjp.Sdk.Core.Framework;
using IXVEVO.Imaging.Wjp.Discovery.Client;
using IXVEVO.Imaging.Wjp.Moabdevice.Client;
using IXVEVO.Imaging.Wjp.Communication.Protocol.Snmp;

namespace IXVEVO.IndependentDiscovery
{
    /// <summary>
    /// This class encapsulates the Discovery API's that support the IP range discovery feature
    /// </summary>
    class IPRangeDiscoveryAgent : IDiscoveryBase
    {
        #region Private Member Variables

        private static ITracer _tracer = InstrumentationFactory.CreateTracer(typeof(IPRangeDiscoveryAgent));

        private Guid _guidOfOperation;
        private IPRangeCollection _ipRangeCollection;
        private DiscoveryCredentials _deviceCredentials;
        private DiscoveryAgent _discoveryAgent;
        private int _threadPoolSize;
        private bool _isOneWattCheckNeeded;
        private bool _enablePCConnectDiscovery;
        /// <summary>
        /// Converted by DiscoveryHelper into the framework's OidType dictionary when Discover runs.
        /// </summary>
        private IDictionary<string, OidType> _oidCollection;
        /// <summary>
        /// Device model names, passed through unchanged to StartDiscovery.
        /// </summary>
        private IEnumerable<string> _hpSupportedDeviceModelCollection;
        /// <summary>
        /// Set by Cancel and read only once, in Discover, just before discovery would start.
        /// </summary>
        private bool _canceled;

        #endregion

        #region Constructors/ Destructor

        /// <summary>
        /// Each request gets its own DiscoveryAgent, so its event subscription, batches and totals
        /// are kept apart from other requests.
        /// </summary>
        public IPRangeDiscoveryAgent(
            Guid disocveryId, 
            IPRangeCollection ipCollection, 
            DiscoveryCredentials dc,
            IDiscoveryObject callbackObject,
            int slicingInfo,
            int threadPoolSize,
            bool isOneWattCheckNeeded,
            bool enablePCConnectDiscovery,
            IDictionary<string, OidType> oidCollection,
            IEnumerable<string> hpSupportedDeviceModelCollection)
        {
            _guidOfOperation = disocveryId;
            _ipRangeCollection = ipCollection;
            _deviceCredentials = dc;
            _threadPoolSize = threadPoolSize;
            _isOneWattCheckNeeded = isOneWattCheckNeeded;
            _enablePCConnectDiscovery = enablePCConnectDiscovery;
            _discoveryAgent = new DiscoveryAgent(callbackObject, slicingInfo);
            _oidCollection = oidCollection;
            _hpSupportedDeviceModelCollection = hpSupportedDeviceModelCollection;
        }

        #region IDiscoveryBase Members

        public Guid DiscoveryId
        {
            get
            {
                return _guidOfOperation;   
            }
        }

        public DiscoveryAgent Agent
        {
            get
            {
                return _discoveryAgent;
            }
        }

        #endregion

        #endregion

        #region IDiscoveryBase Members

        /// <summary>
        /// Subscribes for Events
        /// Starts Discovery
        /// 
        /// </summary>
        public void Discover()
        {
            _tracer.Debug("Discover() - ENTRY");

            //  Add all the discovery settings into discoverysettingcollection 
            DiscoverySettingsCollection discoverySettingsCollection = new DiscoverySettingsCollection();
            // All ranges go into one DiscoverySettingsIpRange, which is the single entry of the
            // settings collection.
            discoverySettingsCollection.Add(GetDiscoverySettingsIpRange (_ipRangeCollection));

            CredentialList ipCredentials = GetDeviceCredentialList(_deviceCredentials);
            IDictionary<string, Imaging.Wjp.Sdk.Core.Framework.OidType> oidCollection = DiscoveryHelper.ConvertOidCollection(_oidCollection);

            // Thread pool size, IsOneWattCheckNeeded and EnablePCConnectDiscovery are set on the
            // discovery instance before subscribing and starting, so the run uses these values.
            _discoveryAgent.DiscoveryInstance.DiscoveryManager.ThreadPoolSize = _threadPoolSize;
            _discoveryAgent.DiscoveryInstance.SnmpResolver.IsOneWattCheckNeeded = _isOneWattCheckNeeded;

            _discoveryAgent.DiscoveryInstance.ResolverManager.EnablePCConnectDiscovery = _enablePCConnectDiscovery;

            // Subscribing before StartDiscovery means events raised once discovery begins already
            // reach the agent.
            _discoveryAgent.StartListeningToEvents();

            if (!_canceled)
            {
                _discoveryAgent.DiscoveryInstance.DiscoveryManager.StartDiscovery(discoverySettingsCollection, this._guidOfOperation, ipCredentials, oidCollection, _hpSupportedDeviceModelCollection);
            }
            else
            {
                _tracer.Debug("Discover() - Request was canceled before starting. Cleanup and start next one.");
                // StartDiscovery is not called, so the steps the completion branch of OnEvent
                // would take are done here: unsubscribe, report Stopped with zero devices, and
                // mark the id complete.
                _discoveryAgent.StopListeningToEvents();
                _discoveryAgent.SendDiscoveryComplete(_guidOfOperation, DiscoveryResult.Stopped, 0);

                MultipleRequestsThreadSafe.OnComplete(_guidOfOperation);
            }
            
            _tracer.Debug("Discover() - EXIT");
        }
    

        /// <summary>
        /// To Cancel the Discovery process
        /// </summary>
        public void Cancel()
        {
            // The flag is set before StopDiscovery, so a Discover that has not yet reached its
            // start check skips StartDiscovery and reports Stopped instead.
            if (_discoveryAgent != null)
            {
                _tracer.Debug("Cancel() - Stopping the ip range discovery");
                _canceled = true;
                _discoveryAgent.DiscoveryInstance.DiscoveryManager.StopDiscovery(_guidOfOperation);
                _tracer.Debug("Cancel() - Stopped the ip range discovery");
            }
        }


        #endregion

        #region Private methods
        /// <summary>
        /// Prepares discovery settings with Ip range discovery type 
        /// </summary>
        /// <returns></returns>
        private DiscoverySettingsIpRange GetDiscoverySettingsIpRange(IPRangeCollection ipRangeCollection)
        {
            DiscoverySettingsIpRange discoverySettingsIpRange = new DiscoverySettingsIpRange();
            // Each range's start and end addresses are copied as they are, in collection order. An
            // empty collection gives settings with no ranges, and the collection must not be null.
            foreach (IPRange ipRange in ipRangeCollection)
            {
                IpRange range = new IpRange();
                range.StartAddress = ipRange.StartIpAddress;
                range.EndAddress = ipRange.EndIpAddress;

                discoverySettingsIpRange.IpRanges.Add(range);

            }
            return discoverySettingsIpRange;
        }

        /// <summary>
        /// To populate device credential list 
        /// </summary>
        /// <param name="credentials"></param>
        /// <returns></returns>
        private CredentialList GetDeviceCredentialList(DiscoveryCredentials credentials)
        {
            CredentialList credentialList = new CredentialList();
            // Null credentials give an empty list. Otherwise community strings are added first,
            // then SNMPv3 users, each group in input order.
            if (credentials != null)
            {
                // attach credentials
                if (credentials.snmpV1credentials != null)
                {
                    foreach (string community in credentials.snmpV1credentials)
                    {
                        SnmpV1GetCredential credential = new SnmpV1GetCredential(community);

                        credentialList.Add(credential);
                    }
                }

                if (credentials.snmpV3credentials != null)
                {
                    // Each SNMPv3 entry is rebuilt as the protocol library's credential type, with
                    // its protocol enums converted by the two helpers below.
                    foreach(SnmpV3Credential snmpv3Credential in credentials.snmpV3credentials)
                    {
                        Imaging.Wjp.Communication.Protocol.Snmp.SnmpV3Credential credential = 
                            new Imaging.Wjp.Communication.Protocol.Snmp.SnmpV3Credential(
                                snmpv3Credential.userName, 
                                snmpv3Credential.authPassword, 
                                snmpv3Credential.privPassword,
                                ConvertSNMPAuthenticationProtocolType(snmpv3Credential.snmpV3AuthenticationProtocolType),
                                ConvertSNMPV3PrivacyProtocolType(snmpv3Credential.snmpV3PrivacyProtocolType), 
                                snmpv3Credential.contextstring);

                        credentialList.Add(credential);                        
                    }
                }
                    
                
            }
           
            return credentialList;
        }

        private Imaging.Wjp.Communication.Protocol.Snmp.SnmpV3AuthenticationProtocolType ConvertSNMPAuthenticationProtocolType(SnmpV3AuthenticationProtocolType value)
        {
            // Maps MD5 and SHA by name; any other value falls back to MD5.
            switch (value)
            {
                case SnmpV3AuthenticationProtocolType.MD5:
                    return Imaging.Wjp.Communication.Protocol.Snmp.SnmpV3AuthenticationProtocolType.MD5;
                    
                case SnmpV3AuthenticationProtocolType.SHA:
                    return Imaging.Wjp.Communication.Protocol.Snmp.SnmpV3AuthenticationProtocolType.SHA;
                    
                default:
                    return Imaging.Wjp.Communication.Protocol.Snmp.SnmpV3AuthenticationProtocolType.MD5;
                    
            }
        }

        private Imaging.Wjp.Communication.Protocol.Snmp.SnmpV3PrivacyProtocolType ConvertSNMPV3PrivacyProtocolType(SnmpV3PrivacyProtocolType value)
        {
            // Maps DES and AES by name; any other value falls back to DES.
            switch (value)
            {
                case SnmpV3PrivacyProtocolType.DES:
                    return Imaging.Wjp.Communication.Protocol.Snmp.SnmpV3PrivacyProtocolType.DES;
                    
                case SnmpV3PrivacyProtocolType.AES:
                    return Imaging.Wjp.Communication.Protocol.Snmp.SnmpV3PrivacyProtocolType.AES;
                default:
                    return Imaging.Wjp.Communication.Protocol.Snmp.SnmpV3PrivacyProtocolType.DES;
                    
            }
        }

        #endregion
    }
}
