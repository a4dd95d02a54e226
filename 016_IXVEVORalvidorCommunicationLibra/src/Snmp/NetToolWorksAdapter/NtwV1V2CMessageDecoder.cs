/*
 * Holds what the v1 and v2c decoders share: the mapping from library PDU types to adapter
 * operations, and the conversion of decoded library variables into adapter variables. Subclasses
 * supply the version-specific decoding of requests and responses.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using NetToolWorks.Snmp;

namespace IXVEVO.Ralvidor.CommunicationLibrary.Snmp.NetToolWorksAdapter
{
    internal abstract class NtwV1V2CMessageDecoder
    {
        /// <summary>
        /// Only Get, GetNext and Set map to usable operations; the other listed types map to
        /// NotSupported, and an unlisted PduType throws KeyNotFoundException on lookup.
        /// </summary>
        internal static readonly Dictionary<PduType, SnmpOperation>
            NtwPduTypeToOperation = new Dictionary<PduType, SnmpOperation>
                                  {
                                      {PduType.Get, SnmpOperation.Get},
                                      {PduType.GetBulk, SnmpOperation.NotSupported},
                                      {PduType.GetNext, SnmpOperation.GetNext},
                                      {PduType.Inform, SnmpOperation.NotSupported},
                                      {PduType.V2Trap, SnmpOperation.NotSupported},
                                      {PduType.Report, SnmpOperation.NotSupported},
                                      {PduType.Response, SnmpOperation.NotSupported},
                                      {PduType.Set, SnmpOperation.Set},
                                      {PduType.Trap, SnmpOperation.NotSupported}
                                  };
        private static readonly INtwSnmpTypeConverter Converter = new NtwSnmpTypeConverter();

        public abstract V1V2CRequestMessage CreateRequestMessage(byte[] bytes);

        public abstract V1V2CResponseMessage CreateResponseMessage(byte[] bytes);

        internal static IEnumerable<ISnmpVariable> NtwPduVariablesToVariables(IEnumerable ntwVariables)
        {
            // ToList runs the conversion at once, so any exception from the converter surfaces
            // during decoding rather than later; an element that is not a SnmpVariable throws
            // InvalidCastException.
            return ntwVariables.Cast<SnmpVariable>().Select(ntwVariable => Converter.ConvertTo(ntwVariable)).ToList();
        }
    }
}
