/*
 * Discovers devices at a caller-given list of addresses under one discovery id. Discover wraps
 * each address string in a NetworkNode inside a DiscoverySettingsSpecifiedAddress for DeviceID and
 * builds an SNMPv1 credential list. It then sets the thread pool size and IsOneWattCheckNeeded on
 * the agent's discovery instance, subscribes the agent and starts discovery. Results, batching by
 * the slicing value and completion are all handled afterwards by the agent's OnEvent. Cancel asks
 * the discovery manager to stop this id.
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
    /// This class encapsulates the Discovery API's that support the SpecifiedIPAddress feature
    /// </summary>
    class SpecifiedAddressAgent : IDiscoveryBase
    {
        #region Private Member Variables

        private Guid _discoveryId;
        private List<String> _ipCollection;
        private DiscoveryAgent _discoveryAgent;
        private DiscoveryCredentials _credentials;
        private int _threadPoolSize;
        private bool _isOneWattCheckNeeded;

        #endregion

        #region Constructors/ Destructor

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="discoveryId"></param>
        /// <param name="ipCollection"></param>
        /// <param name="dc"></param>
        public SpecifiedAddressAgent(
            Guid discoveryId, 
            List<String> ipCollection, 
            DiscoveryCredentials dc,
            IDiscoveryObject callbackObject,
            int slicingInfo,
            int threadPoolSize,
            bool isOneWattCheckNeeded)
        {
            _discoveryId = discoveryId;
            _ipCollection = ipCollection;
            _credentials = dc;
            _threadPoolSize = threadPoolSize;
            _isOneWattCheckNeeded = isOneWattCheckNeeded;

            // Each request gets its own DiscoveryAgent, created with the caller's callback object
            // and slicing value.
            _discoveryAgent = new DiscoveryAgent(callbackObject, slicingInfo);
        }
        #endregion

        #region IDiscoveryBase Members

        public Guid DiscoveryId
        {
            get
            {
                return _discoveryId;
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

        #region IDiscoveryBase Members

        /// <summary>
        /// It will subscribe for all the events
        /// Starts the Discovery process for the IPs provided by the Client
        /// 
        /// </summary>
        public void Discover()
        {
            DiscoverySettingsCollection discoverySettingsCollection = new DiscoverySettingsCollection();
            discoverySettingsCollection.Add(GetSettingsForSpecifiedAddress());
            CredentialList ipCredentials   = GetDeviceCredentialList();

            // Set before subscribing and starting, as in the range agent.
            _discoveryAgent.DiscoveryInstance.DiscoveryManager.ThreadPoolSize = _threadPoolSize;
            _discoveryAgent.DiscoveryInstance.SnmpResolver.IsOneWattCheckNeeded = _isOneWattCheckNeeded;

            // Subscription comes before StartDiscovery so that events raised once the run begins
            // already reach the agent; unlike the range agent, there is no cancel check in
            // between.
            _discoveryAgent.StartListeningToEvents();
            _discoveryAgent.DiscoveryInstance.DiscoveryManager.StartDiscovery(discoverySettingsCollection,this._discoveryId, ipCredentials);
        }

        /// <summary>
        /// Function used to Cancel the Discovery operation
        /// 
        /// 
        /// </summary>
        public void Cancel()
        {
            // Stops the run by its discovery id. No completion is sent here, unlike the range
            // agent's cancel-before-start path.
            if (_discoveryAgent != null)
            {
                _discoveryAgent.DiscoveryInstance.DiscoveryManager.StopDiscovery(_discoveryId);
            }
        }

        #endregion

        #region Private Methods
        /// <summary>
        /// Prepares discovery settings with specified address
        /// 
        /// </summary>
        /// <returns></returns>
        private DiscoverySettings GetSettingsForSpecifiedAddress()
        {
            NetworkNodeCollection nodeCollection = new NetworkNodeCollection();
            // Address strings are used as given, in list order, with no checks here. The list must
            // not be null, and an empty list gives settings with no nodes.
            foreach (string ip in _ipCollection)
            {
                nodeCollection.Add(new NetworkNode(ip));
            }

            DiscoverySettingsSpecifiedAddress discoverySettingsSpecificAddress = new DiscoverySettingsSpecifiedAddress(nodeCollection, typeof(DeviceID));

            return discoverySettingsSpecificAddress;
        }

        /// <summary>
        /// To populate device credential list
        /// 
        /// </summary>
        /// <returns></returns>
        private CredentialList GetDeviceCredentialList()
        {
            CredentialList credentialList = new CredentialList();
            // Null credentials or a null community list give an empty list; only SNMPv1 community
            // strings are used.
            if ((_credentials != null) && (_credentials.snmpV1credentials != null))
            {
                // attach credentials
                foreach (string community in _credentials.snmpV1credentials)
                {
                    SnmpV1GetCredential credential = new SnmpV1GetCredential(community);
                    credentialList.Add(credential);
                }
            }

            return credentialList;
        }
        #endregion
    }
}
