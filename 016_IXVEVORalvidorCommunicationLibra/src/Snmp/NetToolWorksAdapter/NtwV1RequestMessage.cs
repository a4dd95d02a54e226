/*
 * Encodes an SNMP v1 request: ToBytes wraps the community and a PDU chosen by Operation into the
 * library's v1 message, while Execute always throws NotSupportedException.
 */
using NetToolWorks.Snmp;
using System;

namespace IXVEVO.Ralvidor.CommunicationLibrary.Snmp.NetToolWorksAdapter
{
    internal class NtwV1RequestMessage : V1RequestMessage
    {
        public override V1V2CResponseMessage Execute()
        {
            throw new NotSupportedException();
        }

        public override byte[] ToBytes()
        {
            var message = new SnmpVersion1();
            message.Community = Community;
            message.PDU = NtwV1V2CPduFactory.CreateRequestPdu(this);

            return message.Encode();
        }
    }
}
