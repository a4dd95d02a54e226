using System;

namespace IXVEVO.Imaging.Wjp.Communication.Protocol.Snmp
{
    //======================================================================================
    // Snmpv1Args
    //
    /// <summary>
    /// The arguments of an SNMP version 1 request: the base settings and the community name.
    /// </summary>
    //======================================================================================
    public class Snmpv1Args : BaseSnmpArgs
    {
        private string communityName;

        public Snmpv1Args()
        {
        }

        public Snmpv1Args(AbstractIPAddress address, int port, SnmpRequestType type, string communityName)
        {
            this.Address = address;
            this.Port = port;
            this.Type = type;
            this.communityName = communityName;
        }

        /// <summary>
        /// Gets or sets the community name sent with the request.
        /// </summary>
        public string CommunityName
        {
            get { return this.communityName; }
            set { this.communityName = value; }
        }

        public override BaseSnmpArgs Clone(SnmpVar item)
        {
            Snmpv1Args clone = new Snmpv1Args();
            clone.communityName = this.communityName;
            return this.Clone(clone, item);
        }
    }
}
