/*
 * Turns encoded SNMP v1 bytes into adapter request or response messages. It decodes them with the
 * library's SnmpVersion1 and copies the community, message ID and variables across. Variables go
 * through the shared base-class helper, and the PDU type is mapped to an operation through the
 * base-class dictionary.
 */
using NetToolWorks.Snmp;

namespace IXVEVO.Ralvidor.CommunicationLibrary.Snmp.NetToolWorksAdapter
{
    internal class NtwV1MessageDecoder : NtwV1V2CMessageDecoder
    {
        public override V1V2CRequestMessage CreateRequestMessage(byte[] bytes)
        {
            var message = new SnmpVersion1();
            message.Decode(bytes);

            // A decoded request always gets error index 0 and NoError, whatever the bytes carry; a
            // PDU type missing from the operation map throws KeyNotFoundException.
            var requestMessage = new NtwV1RequestMessage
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
            var message = new SnmpVersion1();
            message.Decode(bytes);

            // If the decoded PDU is not a CommonPduBase, the error stays at index 0 with NoError
            // instead of failing.
            var pdu = message.PDU as CommonPduBase;

            int errorIndex = 0;
            NetToolWorks.Snmp.SnmpErrorStatus errorStatus = NetToolWorks.Snmp.SnmpErrorStatus.NoError;
            if (pdu != null)
            {
                errorIndex = pdu.ErrorIndex;
                errorStatus = pdu.ErrorStatus;
            }

            // The response is built whatever the decoded PDU type is; an error status missing from
            // the mapping dictionary throws KeyNotFoundException.
            var responseMessage = new NtwV1ResponseMessage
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
