namespace IXVEVO.Ralvidor.CommunicationLibrary.Snmp
{
    /// <summary>
    /// Object that defines an SNMP get request.
    /// </summary>
    public class SnmpGetRequest
    {
        /// <summary>
        /// Gets or sets the object identifier for the request.
        /// </summary>
        /// <value>
        /// The object identifier.
        /// </value>
        public string ObjectIdentifier { get; set; }

        /// <summary>
        /// Gets or sets the type of the object identifier.
        /// </summary>
        /// <value>
        /// The type of the object identifier.
        /// </value>
        public SnmpOidType ObjectIdentifierType { get; set; }
    }
}
