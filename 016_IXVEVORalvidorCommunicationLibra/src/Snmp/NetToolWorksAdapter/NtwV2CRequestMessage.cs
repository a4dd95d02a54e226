/*
 * Encodes an SNMP v2c request: ToBytes puts the community and a Get, GetNext or Set PDU chosen by
 * Operation into a library v2c message, while Execute always throws NotSupportedException.
 */
using System;
using NetToolWorks.Snmp;

namespace IXVEVO.Ralvidor.CommunicationLibrary.Snmp.NetToolWorksAdapter
{
    internal class NtwV2CRequestMessage : V2CRequestMessage
    {
        public override V1V2CResponseMessage Execute()
        {
            throw new NotSupportedException();
        }

        public override byte[] ToBytes()
        {
            var message = new SnmpVersion2C();
            message.Community = Community;
            message.PDU = NtwV1V2CPduFactory.CreateRequestPdu(this);

            return message.Encode();
        }
    }
}
