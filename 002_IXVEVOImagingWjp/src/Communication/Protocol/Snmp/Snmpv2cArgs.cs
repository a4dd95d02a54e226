using System;

namespace IXVEVO.Imaging.Wjp.Communication.Protocol.Snmp
{
    //======================================================================================
    // Snmpv2cArgs
    //
    /// <summary>
    /// The arguments of an SNMP version 2c request: the base settings and the community name.
    /// </summary>
    //======================================================================================
    public class Snmpv2cArgs : BaseSnmpArgs
    {
        private string communityName;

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
            Snmpv2cArgs clone = new Snmpv2cArgs();
            clone.communityName = this.communityName;
            return this.Clone(clone, item);
        }
    }
}
