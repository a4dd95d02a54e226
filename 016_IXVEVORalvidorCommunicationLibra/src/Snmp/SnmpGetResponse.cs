namespace IXVEVO.Ralvidor.CommunicationLibrary.Snmp
{
    /// <summary>
    /// Object that defines the response from a SNMP Get.
    /// </summary>
    public class SnmpGetResponse
    {
        /// <summary>
        /// Gets or sets the type of the object identifier.
        /// </summary>
        /// <value>
        /// The type of the object identifier.
        /// </value>
        public SnmpOidType ObjectIdentifierType { get; set; }

        /// <summary>
        /// Gets or sets the snmp variable.
        /// </summary>
        /// <value>
        /// The snmp variable.
        /// </value>
        public ISnmpVariable SnmpVariable { get; set; }
    }
}
