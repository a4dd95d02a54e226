/*
 * Looks up a single device by IPv4 address or DNS name in one blocking call and reports the
 * outcome through a completion callback. Uri.CheckHostName picks the path: an IPv4 literal is
 * parsed and passed as an IPAddress, and a DNS name is passed as a string. Any other form, IPv6
 * literals included, is reported as a failure and then thrown as an exception. A non-null node
 * from QuickFind means Success with a count of one; otherwise the result is Failure with zero.
 * Only SNMPv1 community strings are used as credentials, and Cancel does nothing.
 */
using System;
using System.Net;

using IXVEVO.Imaging.Wjp.Sdk.Core.Framework;
using IXVEVO.Imaging.Wjp.Communication.Protocol.Snmp;
using IXVEVO.Imaging.Wjp.Discovery.Client;
using IXVEVO.Imaging.Wjp.Moabdevice.Client;


namespace IXVEVO.IndependentDiscovery
{
    /// <summary>
    /// This class encapsulates the Discovery API's that support the Quick find feature
    /// </summary>
    class QuickFindDiscoveryAgent : IDiscoveryBase
    {
        #region Private Member Variables

        private Guid _discoveryId;
        private DiscoveryAgent _discoveryAgent;
        private bool _isOneWattCheckNeeded;
        private DiscoveryCredentials _creds;
        private string _address;

        #endregion

        #region Constructors/ Destructor

        /// <summary>
        /// Constructor for QuickFindDiscoveryAgent
        /// </summary>
        /// <param name="discoveryId"></param>
        /// <param name="address"></param>
        /// <param name="dc"></param>
        public QuickFindDiscoveryAgent(Guid discoveryId, 
            string address, 
            DiscoveryCredentials dc, 
            IDiscoveryObject callbackObj, 
            bool isOneWattCheckNeeded)
        {
            _discoveryId    = discoveryId;
            _address        = address;
            _creds          = dc;
            _isOneWattCheckNeeded = isOneWattCheckNeeded;

            // A slicing value of 1 makes the agent hand each resolved ticket to the client as its
            // own batch.
            _discoveryAgent = new DiscoveryAgent(callbackObj, 1);
        }

        #endregion

        #region Public Methods
        /// <summary>
        /// Synchronous Discover function ( Blocking Call )
        /// </summary>
        public void Discover()
        {
            // Convert the Credentials to CredentialList
            CredentialList snmpCredentialList = GetDeviceCredentialList(_creds);

            // Applied before subscribing and before either QuickFind call.
            _discoveryAgent.DiscoveryInstance.SnmpResolver.IsOneWattCheckNeeded = _isOneWattCheckNeeded;

            // Subscribe to yellowjacket Events
            _discoveryAgent.StartListeningToEvents();

            // Start the QuickFind operation
            NetworkNode node    = null;

            // The default case is listed first but is taken only for host name types other than
            // IPv4 and Dns.
            switch (Uri.CheckHostName(_address))
            {
                default:
                    // Events are already subscribed at this point; completion is reported as a
                    // failure before throwing.
                    MultipleRequestsThreadSafe.OnComplete(_discoveryId);
                    _discoveryAgent.SendDiscoveryComplete(_discoveryId, DiscoveryResult.Failure, 0);
                    throw new EAPDiscoveryException("Invalid ip address or hostname: " + _address);

                case UriHostNameType.IPv4:
                    IPAddress address = IPAddress.Parse(_address);
                    node = _discoveryAgent.DiscoveryInstance.DiscoveryManager.QuickFind(address, snmpCredentialList, typeof(DeviceID), _discoveryId);
                    break;

                case UriHostNameType.Dns:
                    node = _discoveryAgent.DiscoveryInstance.DiscoveryManager.QuickFind(_address, snmpCredentialList, typeof(DeviceID), _discoveryId);
                    break;
            }
            // The result and count come from whether QuickFind returned a node, not from the
            // tickets the agent collected.
            DiscoveryResult result = DiscoveryResult.Success;
            int totalCount = 1;
            if (node == null)
            {
                result = DiscoveryResult.Failure;
                totalCount = 0;
            }

            // The id is marked complete before SendDiscoveryComplete fires the client's completion
            // callback.
            MultipleRequestsThreadSafe.OnComplete(_discoveryId);
            _discoveryAgent.SendDiscoveryComplete(_discoveryId, result, totalCount);
        }
        #endregion

        #region Private Methods
        /// <summary>
        /// To populate device credential list
        /// </summary>
        /// <param name="credentials"></param>
        /// <returns></returns>
        private CredentialList GetDeviceCredentialList(DiscoveryCredentials credentials)
        {
            CredentialList credentialList = new CredentialList();
            // Null credentials or a null community list give an empty list; SNMPv3 credentials are
            // not read here.
            if ((credentials != null) && (credentials.snmpV1credentials != null))
            {
                // attach credentials
                foreach (string community in credentials.snmpV1credentials)
                {
                    SnmpV1GetCredential credential = new SnmpV1GetCredential(community);
                    credentialList.Add(credential);
                }
            }

            return credentialList;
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

        public void Cancel()
        {
            // intentionally left empty as the discovery does not support canceling at this time
        }

        #endregion
    }
}
