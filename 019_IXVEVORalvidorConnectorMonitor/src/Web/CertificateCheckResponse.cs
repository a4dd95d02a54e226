namespace IXVEVO.Ralvidor.Connector.Monitor.Web
{
    /// <summary>
    /// Status CertificateNeeded response carrying the PEM CSR.
    /// </summary>
    public sealed class CertificateCheckResponse : CorrelatedStatusData
    {
        /// <summary>
        /// Gets or sets the PEM encoded certificate signing request.
        /// </summary>
        /// <value>
        /// The csr.
        /// </value>
        public string Csr { get; set; }
    }
}
