namespace IXVEVO.Ralvidor.Connector.Monitor.Web
{
    /// <summary>
    /// Provides correlation data for communicating with the monitor service.
    /// </summary>
    public class CorrelatedData
    {
        /// <summary>
        /// Gets or sets the correlation identifier.  A unique GUID to be used for following a request in
        /// cases where error recovery requires multiple monitor service requests.
        /// </summary>
        public string CorrelationId { get; set; }
    }
}
