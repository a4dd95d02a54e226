/*
 * Sends SNMP v2c requests with the stored community string. GetSnmpVariableCollection wraps a PDU
 * in a version 2c message, encodes it and passes the bytes to ExecuteSnmpRequest. It then decodes
 * the reply into the same message object and returns that message's variables.
 */
namespace EapNetworkLib
{
    using System;
    using NetToolWorks.Snmp;

    /// <summary>
    /// Class providing some of the Snmp functionality described in Request For Comments 3416(Version 2).
    /// </summary>
    public class SnmpUdpV2CManager : SnmpUdpManagerBase, IEapSnmpProtocolManager
    {
        private string CommunityName { get; }

        public SnmpUdpV2CManager(string community)
        {
            this.CommunityName = community;
        }

        protected override SnmpVariableCollection GetSnmpVariableCollection(SnmpCommunicationOptions snmpCommunicationOptions, CommonPduBase pdu)
        {
            SnmpVariableCollection result = null;
            // The same message object is reused for decoding, so after Decode its PDU holds the
            // reply rather than the request.
            SnmpVersion2C request = new SnmpVersion2C { Community = this.CommunityName, PDU = pdu };
            byte[] response = this.ExecuteSnmpRequest(snmpCommunicationOptions, request.Encode());
            // With no response bytes the method returns null instead of throwing.
            if (response != null)
            {
                request.Decode(response);
                ValidatePdu(request.PDU);
                result = request.PDU.Variables;
            }

            return result;
        }

        protected override void ThrowAuthenticationFailureException(Exception e)
        {
            throw new EapSnmpTimeoutException(e.Message, e);
        }
    }
}
