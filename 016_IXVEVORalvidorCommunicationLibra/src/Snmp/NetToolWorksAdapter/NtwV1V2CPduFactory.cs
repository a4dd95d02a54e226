/*
 * Converts adapter v1/v2c messages into library PDUs for encoding. Both entry points first turn
 * the message's variables into a library SnmpVariableCollection. They then copy the error index,
 * the error status mapped through NtwError's dictionary, and the message ID as RequestID. Requests
 * pick Get, GetNext or Set by Operation, and responses always get a ResponsePdu.
 */
using NetToolWorks.Snmp;
using System;
using System.Linq;

namespace IXVEVO.Ralvidor.CommunicationLibrary.Snmp.NetToolWorksAdapter
{
    internal static class NtwV1V2CPduFactory
    {
        public static CommonPduBase CreateRequestPdu(V1V2CRequestMessage message)
        {
            // Variables are converted before the operation is checked, so a conversion failure
            // surfaces before an unsupported operation would.
            SnmpVariableCollection ntwVariableCollection = CreateNtwVariableCollection(message);

            switch (message.Operation)
            {
                case SnmpOperation.Get:
                    {
                        return CreateGetPdu(message, ntwVariableCollection);
                    }
                case SnmpOperation.GetNext:
                    {
                        return CreateGetNextPdu(message, ntwVariableCollection);
                    }
                case SnmpOperation.Set:
                    {
                        return CreateSetPdu(message, ntwVariableCollection);
                    }
                // Any other operation, including NotSupported from decoding, throws
                // ArgumentException with the operation named in the message.
                default:
                    {
                        throw new ArgumentException("The SNMP request Message contains an unsupported operation type=" +
                                                    message.Operation);
                    }
            }
        }

        public static CommonPduBase CreateResponsePdu(V1V2CResponseMessage message)
        {
            SnmpVariableCollection ntwVariableCollection = CreateNtwVariableCollection(message);

            // An error status absent from ErrorStatusToNtwErrorStatus throws KeyNotFoundException
            // here; the same lookup is made in each request PDU builder.
            var responsePdu = new ResponsePdu
                              {
                                  Variables = ntwVariableCollection,
                                  ErrorIndex = message.Error.Index,
                                  ErrorStatus = NtwError.ErrorStatusToNtwErrorStatus[message.Error.Status],
                                  RequestID = message.MessageId
                              };

            return responsePdu;
        }

        /// <summary>
        /// Request PDUs carry the message's error fields too, so a request built with a non-zero
        /// error index sends that index unchanged.
        /// </summary>
        private static CommonPduBase CreateGetPdu(V1V2CMessage message, SnmpVariableCollection ntwVariableCollection)
        {
            var pdu = new GetPdu
            {
                Variables = ntwVariableCollection,
                ErrorIndex = message.Error.Index,
                ErrorStatus = NtwError.ErrorStatusToNtwErrorStatus[message.Error.Status],
                RequestID = message.MessageId
            };

            return pdu;
        }

        private static CommonPduBase CreateGetNextPdu(V1V2CMessage message,
                                                      SnmpVariableCollection ntwVariableCollection)
        {
            var pdu = new GetNextPdu
            {
                Variables = ntwVariableCollection,
                ErrorIndex = message.Error.Index,
                ErrorStatus = NtwError.ErrorStatusToNtwErrorStatus[message.Error.Status],
                RequestID = message.MessageId
            };
            return pdu;
        }

        private static SnmpVariableCollection CreateNtwVariableCollection(V1V2CMessage message)
        {
            var ntwVariableCollection = new SnmpVariableCollection();

            // The variable order is kept, and a fresh converter is made for each variable; a null
            // Variables sequence makes ToList throw ArgumentNullException.
            message.Variables.ToList().ForEach(v => ntwVariableCollection.Add(new NtwSnmpTypeConverter().ConvertFrom(v)));

            return ntwVariableCollection;
        }

        /// <summary>
        /// Matches the Get and GetNext builders except for the PDU class.
        /// </summary>
        private static CommonPduBase CreateSetPdu(V1V2CMessage message, SnmpVariableCollection ntwVariableCollection)
        {
            var pdu = new SetPdu
                      {
                          Variables = ntwVariableCollection,
                          ErrorIndex = message.Error.Index,
                          ErrorStatus = NtwError.ErrorStatusToNtwErrorStatus[message.Error.Status],
                          RequestID = message.MessageId
                      };
            return pdu;
        }
    }
}
