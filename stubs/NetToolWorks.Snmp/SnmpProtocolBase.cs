// Stand-in for NetToolWorks.Snmp: base of the SNMP messages (a PDU plus the version's wrapping).
namespace NetToolWorks.Snmp
{
    /// <summary>
    /// Base of SNMP messages.
    /// </summary>
    public abstract class SnmpProtocolBase
    {
        public CommonPduBase PDU { get; set; }

        public abstract byte[] Encode();

        public abstract void Decode(byte[] data);

        /// <summary>Reads the version field of an encoded message (0 = v1, 1 = v2c, 3 = v3).</summary>
        internal static int PeekVersion(byte[] data)
        {
            return (int)new BerReader(data).ReadSequence(Ber.Sequence).ReadInteger();
        }

        /// <summary>Encodes the community-based message of RFC 1157 / RFC 1901.</summary>
        internal static byte[] EncodeCommunityMessage(int version, string community, CommonPduBase pdu)
        {
            if (pdu == null)
            {
                throw new SnmpException("The message has no PDU.");
            }

            return Ber.Tlv(
                Ber.Sequence,
                Ber.EncodeInteger(Ber.Integer, version),
                Ber.Tlv(Ber.OctetString, SnmpVariable.ToBytes(community)),
                pdu.Encode());
        }

        /// <summary>Decodes a community-based message; returns the community and sets the PDU.</summary>
        internal string DecodeCommunityMessage(int version, byte[] data)
        {
            BerReader message = new BerReader(data).ReadSequence(Ber.Sequence);
            long received = message.ReadInteger();
            if (received != version)
            {
                throw new SnmpException(string.Format("Expected SNMP version field {0} but found {1}.", version, received));
            }

            string community = SnmpVariable.FromBytes(message.ReadOctetString());
            this.PDU = CommonPduBase.Decode(message);
            return community;
        }
    }
}
