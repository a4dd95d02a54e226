// Stand-in for NetToolWorks.Snmp: the common PDU layout (request-id, error-status, error-index, bindings).
using System.Globalization;
using System.Linq;

namespace NetToolWorks.Snmp
{
    /// <summary>
    /// Base of every PDU.
    /// </summary>
    public abstract class CommonPduBase
    {
        protected CommonPduBase(PduType type)
        {
            this.Type = type;
            this.Variables = new SnmpVariableCollection();
        }

        public PduType Type { get; }

        public int RequestID { get; set; }

        public SnmpErrorStatus ErrorStatus { get; set; }

        public int ErrorIndex { get; set; }

        public SnmpVariableCollection Variables { get; set; }

        internal virtual byte[] Encode()
        {
            return Ber.Tlv(
                (byte)this.Type,
                Ber.EncodeInteger(Ber.Integer, this.RequestID),
                Ber.EncodeInteger(Ber.Integer, (int)this.ErrorStatus),
                Ber.EncodeInteger(Ber.Integer, this.ErrorIndex),
                this.EncodeVariables());
        }

        internal byte[] EncodeVariables()
        {
            return Ber.Tlv(Ber.Sequence, (this.Variables ?? new SnmpVariableCollection()).Select(v => v.Encode()).ToArray());
        }

        internal virtual void DecodeContent(BerReader reader)
        {
            this.RequestID = (int)reader.ReadInteger();
            this.ErrorStatus = (SnmpErrorStatus)reader.ReadInteger();
            this.ErrorIndex = (int)reader.ReadInteger();
            this.DecodeVariables(reader);
        }

        internal void DecodeVariables(BerReader reader)
        {
            BerReader list = reader.ReadSequence(Ber.Sequence);
            this.Variables = new SnmpVariableCollection();
            while (list.HasMore)
            {
                this.Variables.Add(SnmpVariable.Decode(list.ReadSequence(Ber.Sequence)));
            }
        }

        /// <summary>Decodes one PDU element of any type.</summary>
        internal static CommonPduBase Decode(BerReader reader)
        {
            CommonPduBase pdu = Create((PduType)reader.PeekTag());
            pdu.DecodeContent(reader.ReadSequence(reader.PeekTag()));
            return pdu;
        }

        private static CommonPduBase Create(PduType type)
        {
            switch (type)
            {
                case PduType.Get:
                    return new GetPdu();
                case PduType.GetNext:
                    return new GetNextPdu();
                case PduType.Response:
                    return new ResponsePdu();
                case PduType.Set:
                    return new SetPdu();
                case PduType.Trap:
                    return new TrapPdu();
                case PduType.GetBulk:
                    return new GetBulkPdu();
                case PduType.Inform:
                    return new InformPdu();
                case PduType.V2Trap:
                    return new V2TrapPdu();
                case PduType.Report:
                    return new ReportPdu();
                default:
                    throw new SnmpException(string.Format(CultureInfo.InvariantCulture, "Unknown PDU type 0x{0:X2}.", (int)type));
            }
        }
    }
}
