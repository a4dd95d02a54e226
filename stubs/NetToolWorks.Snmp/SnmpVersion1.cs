// Stand-in for NetToolWorks.Snmp: the community-based SNMPv1 (RFC 1157) message.
namespace NetToolWorks.Snmp
{
    /// <summary>
    /// An SNMPv1 (RFC 1157) message: version, community and PDU.
    /// </summary>
    public class SnmpVersion1 : SnmpProtocolBase
    {
        private const int VersionField = 0;

        public SnmpVersion1()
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
