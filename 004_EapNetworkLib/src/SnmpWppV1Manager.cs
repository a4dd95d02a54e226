namespace EapNetworkLib
{
    using NetToolWorks.Snmp;

    /// <summary>
    /// WPP-based implementation of a V1-specific <see cref="IEapSnmpProtocolManager"/>
    /// </summary>
    public class SnmpWppV1Manager : SnmpWppManagerBase, IEapSnmpProtocolManager
    {
        /// <summary>
        /// Gets the name of the community.
        /// </summary>
        /// <value>The name of the community.</value>
        private string CommunityName { get; }

        /// <summary>
        /// Initializes a new instance of the <see cref="SnmpWppV1Manager"/> class.
        /// </summary>
        /// <param name="community">The community.</param>
        /// <param name="oauthToken">The oauth token.</param>
        public SnmpWppV1Manager(string community, string oauthToken)
        {
            this.CommunityName = community;
            this.OAuthToken = oauthToken;
        }

        /// <summary>
        /// Performs the specified SNMP request with error handling.
        /// </summary>
        /// <param name="snmpCommunicationOptions">The snmp communication options.</param>
        /// <param name="pdu">The PDU.</param>
        /// <returns>SnmpVariableCollection.</returns>
        protected override SnmpVariableCollection GetSnmpVariableCollection(SnmpCommunicationOptions snmpCommunicationOptions, CommonPduBase pdu)
        {
            SnmpVariableCollection variables = null;
            // The community string travels in clear inside the request body.
            var request = new SnmpVersion1 { Community = this.CommunityName, PDU = pdu };
            var response = this.ExecuteSnmpRequest(snmpCommunicationOptions, request.Encode());

            // A null response yields a null collection instead of an exception.
            if (response != null)
            {
                request.Decode(response);
                // Error status is checked before the variables are exposed, so callers never see a
                // partially failed reply.
                ValidatePdu(request.PDU);
                variables = request.PDU.Variables;
            }

            return variables;
        }
    }
}
