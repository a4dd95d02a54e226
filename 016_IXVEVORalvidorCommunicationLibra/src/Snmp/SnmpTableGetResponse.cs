using System.Collections.Generic;

namespace IXVEVO.Ralvidor.CommunicationLibrary.Snmp
{
    /// <summary>
    /// Defines the response to an SNMP table get.
    /// </summary>
    public class SnmpTableGetResponse
    {
        /// <summary>
        /// The responses.
        /// </summary>
        private readonly IList<SnmpGetResponse> responses = new List<SnmpGetResponse>();

        /// <summary>
        /// Gets or sets the table object id for the table.
        /// </summary>
        /// <value>
        /// The table object id.
        /// </value>
        public TableObjectIdentifier TableObjectId
        {
            get;
            set;
        }

        /// <summary>
        /// Gets the snmp get responses.
        /// </summary>
        /// <value>
        /// The snmp get responses.
        /// </value>
        public IEnumerable<SnmpGetResponse> SnmpGetResponses
        {
            get
            {
                // The live internal list is returned, so callers see later Add calls; the
                // IEnumerable type only discourages changing it from outside.
                return responses;
            }
        }

        /// <summary>
        /// Adds the specified get response.
        /// </summary>
        /// <param name="getResponse">The get response.</param>
        public void Add(SnmpGetResponse getResponse)
        {
            // Null entries are not rejected and are stored as given.
            responses.Add(getResponse);
        }
    }
}
