/*
 * Turns encoded SNMP v2c bytes into adapter request or response messages with the library's
 * SnmpVersion2C, following the same steps as the v1 decoder. Community, message ID and converted
 * variables are copied across. Requests also get an operation from the shared PDU type map, and
 * responses take their error fields from the decoded PDU.
 */
using NetToolWorks.Snmp;

namespace IXVEVO.Ralvidor.CommunicationLibrary.Snmp.NetToolWorksAdapter
{
    internal class NtwV2CMessageDecoder : NtwV1V2CMessageDecoder
    {
        public override V1V2CRequestMessage CreateRequestMessage(byte[] bytes)
        {
            // NtwV1V2CMessageFactory picks this decoder when the version byte is 1.
            var message = new SnmpVersion2C();
            message.Decode(bytes);

            // The error is fixed at index 0 with NoError for every decoded request, and a PduType
            // missing from the map throws KeyNotFoundException.
            var requestMessage = new NtwV2CRequestMessage
                                 {
                                     Community = message.Community,
                                     Error = new NtwError
                                             {
                                                 Index = 0,
                                                 Status = SnmpErrorStatus.NoError
                                             },
                                     MessageId = message.MessageID,
                                     Operation = NtwPduTypeToOperation[message.PDU.Type],
                                     Variables = NtwPduVariablesToVariables(message.PDU.Variables)
                                 };

            return requestMessage;
        }

        public override V1V2CResponseMessage CreateResponseMessage(byte[] bytes)
        {
            var message = new SnmpVersion2C();
            message.Decode(bytes);

            // As in the v1 decoder, the PDU's error index and status are carried over.
            var pdu = message.PDU as CommonPduBase;

            // These defaults stay in place when the PDU is not a CommonPduBase.
            int errorIndex = 0;
            NetToolWorks.Snmp.SnmpErrorStatus errorStatus = NetToolWorks.Snmp.SnmpErrorStatus.NoError;
            if (pdu != null)
            {
                errorIndex = pdu.ErrorIndex;
                errorStatus = pdu.ErrorStatus;
            }

            // An error status not found in NtwErrorStatusToErrorStatus throws KeyNotFoundException
            // while the response is built.
            var responseMessage = new NtwV2CResponseMessage
                                  {
                                      Community = message.Community,
                                      Error = new NtwError
                                              {
                                                  Index = errorIndex,
                                                  Status = NtwError.NtwErrorStatusToErrorStatus[errorStatus]
                                              },
                                      MessageId = message.MessageID,
                                      Variables = NtwPduVariablesToVariables(message.PDU.Variables)
                                  };

            return responseMessage;
        }
    }
}
