// Stand-in for NetToolWorks.Snmp: the community-based SNMPv2c (RFC 1901) message.
namespace NetToolWorks.Snmp
{
    /// <summary>
    /// An SNMPv2c (RFC 1901) message: version, community and PDU.
    /// </summary>
    public class SnmpVersion2C : SnmpProtocolBase
    {
        private const int VersionField = 1;

        public SnmpVersion2C()
        {
            this.Community = "public";
        }

        public string Community { get; set; }

        /// <summary>Gets the request id of the PDU, which identifies the message in this version.</summary>
        public int MessageID
        {
            get { return this.PDU == null ? 0 : this.PDU.RequestID; }
        }

        public override byte[] Encode()
        {
            return EncodeCommunityMessage(VersionField, this.Community, this.PDU);
        }

        public override void Decode(byte[] data)
        {
            this.Community = this.DecodeCommunityMessage(VersionField, data);
        }
    }
}
