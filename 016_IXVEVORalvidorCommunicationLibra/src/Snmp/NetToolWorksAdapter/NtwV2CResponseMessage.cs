/*
 * Encodes an SNMP v2c response by putting the community and a response PDU holding the error and
 * message ID into a library v2c message.
 */
using NetToolWorks.Snmp;

namespace IXVEVO.Ralvidor.CommunicationLibrary.Snmp.NetToolWorksAdapter
{
    internal class NtwV2CResponseMessage : V2CResponseMessage
    {
        public override byte[] ToBytes()
        {
            var message = new SnmpVersion2C();
            message.Community = Community;
            message.PDU = NtwV1V2CPduFactory.CreateResponsePdu(this);

            return message.Encode();
        }
    }
}
