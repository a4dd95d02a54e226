namespace IXVEVO.Ralvidor.CommunicationLibrary.Snmp
{
    /// <summary>
    /// Defines SNMP table get request.
    /// </summary>
    public class SnmpTableGetRequest
    {
        /// <summary>
        /// Gets or sets the table object id.
        /// </summary>
        /// <value>
        /// The table object id.
        /// </value>
        public string TableObjectId
        {
            // This is a table OID string, while the response carries a TableObjectIdentifier.
            get;
            set;
        }
    }
}
