using NetToolWorks.Snmp;
using System;

namespace EapNetworkLib
{
    /// <summary>
    /// This class represents the UDP SNMP Version 1 protocol manager.  This class works in concert with the
    /// protocol independent SnmpUdpGenericProtocolManager and SnmpUdpManagerBase classes to implement a fully
    /// functional Snmp V1 protocol manager via the UDP communications protocol.
    /// </summary>
    public class SnmpUdpV1Manager : SnmpUdpManagerBase, IEapSnmpProtocolManager
    {
        private string CommunityName { get; }

        public SnmpUdpV1Manager(string community)
        {
            CommunityName = community;
        }

        protected override SnmpVariableCollection GetSnmpVariableCollection(
            SnmpCommunicationOptions snmpCommunicationOptions,
            CommonPduBase pdu)
        {
            SnmpVariableCollection result = null;
            // The cast requires a v1-compatible PDU and throws InvalidCastException for any other
            // kind.
            var query = new SnmpVersion1 { Community = CommunityName, PDU = (PduBase)pdu };
            var response = ExecuteSnmpRequest(snmpCommunicationOptions, query.Encode());
            // A null response returns a null collection instead of throwing.
            if (response != null)
            {
                query.Decode(response);
                ValidatePdu((CommonPduBase)query.PDU);
                result = query.PDU.Variables;
            }
            return result;
        }

        /// <summary>
        /// Throws a SNMP Version 1 specific authentiation failed exception.
        /// </summary>
        /// <param name="e">Exception which triggered that the authentication failure.</param>
        protected override void ThrowAuthenticationFailureException(Exception e)
        {
            // A v1 authentication failure is reported as a timeout exception, with the original
            // exception kept as the inner one.
            throw new EapSnmpTimeoutException(e.Message, e);
        }
    }
}
