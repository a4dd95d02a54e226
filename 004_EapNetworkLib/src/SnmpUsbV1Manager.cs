namespace EapNetworkLib
{
    using System;
    using NetToolWorks.Snmp;

    /// <summary>
    /// Class providing some of the Snmp functionality described in Request For Comments 1157(Version 1).
    /// </summary>
    public class SnmpUsbV1Manager : SnmpUsbManagerBase, IEapSnmpProtocolManager
    {
        private string CommunityName { get; }

        public SnmpUsbV1Manager(string community)
        {
            this.CommunityName = community;
        }

        protected override SnmpVariableCollection GetSnmpVariableCollection(SnmpCommunicationOptions snmpCommunicationOptions, CommonPduBase pdu)
        {
            SnmpVariableCollection result = null;
            var request = new SnmpVersion1 { Community = this.CommunityName, PDU = pdu };
            // A null response skips decoding and the method returns null rather than an empty
            // collection.
            byte[] response = this.ExecuteSnmpRequest(snmpCommunicationOptions, request.Encode());
            if (response != null)
            {
                // If the received request is not legal an exception will be thrown during decoding. Otherwise, the retreived 
                // data will be avaiable in SnmpVersion1.
                request.Decode(response);
                // A nonzero error status in the decoded PDU becomes an SnmpSettingException before
                // any variables are returned.
                ValidatePdu(request.PDU);
                result = request.PDU.Variables;
            }

            return result;
        }

        /// <summary>
        /// A version 1 agent has no user credentials, so a 403 is reported as a timeout.
        /// </summary>
        protected override void ThrowAuthenticationFailureException(Exception e)
        {
            throw new EapSnmpTimeoutException(e.Message, e);
        }
    }
}
