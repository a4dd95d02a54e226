/*
 * Encodes an SNMP v1 response by putting the community and a response PDU, which carries the error
 * and message ID, into a library v1 message.
 */
using NetToolWorks.Snmp;

namespace IXVEVO.Ralvidor.CommunicationLibrary.Snmp.NetToolWorksAdapter
{
    internal class NtwV1ResponseMessage : V1ResponseMessage
    {
        public override byte[] ToBytes()
        {
            var message = new SnmpVersion1();
            message.Community = Community;
            message.PDU = NtwV1V2CPduFactory.CreateResponsePdu(this);

            return message.Encode();
        }
    }
}
