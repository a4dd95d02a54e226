namespace IXVEVO.Ralvidor.CommunicationLibrary.Snmp
{
    /// <summary>
    /// Defines the credentials for credentials.
    /// </summary>
    public class SnmpCredentials
    {
        /// <summary>
        /// Gets or sets the community.
        /// </summary>
        /// <value>
        /// The community.
        /// </value>
        public string Community
        {
            // The community string is used by the v1 and v2c managers.
            get;
            set;
        }

        /// <summary>
        /// Gets or sets the snmp v3 credential.
        /// </summary>
        /// <value>
        /// The snmp v3 credential.
        /// </value>
        public SnmpV3Credential V3Credential
        {
            // A separate credential kept for SNMP v3; the v1 and v2c managers take only a
            // community string.
            get;
            set;
        }
    }
}
