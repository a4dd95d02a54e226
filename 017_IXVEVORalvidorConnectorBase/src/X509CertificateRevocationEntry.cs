namespace IXVEVO.Ralvidor.Connector.Base
{
    /// <summary>
    /// Represents the data expected from the RALVIDOR rest service for certificate revocation.
    /// </summary>
    public class X509CertificateRevocationEntry
    {
        /// <summary>
        /// Gets or sets the certificate serial number
        /// </summary>
        public string SerialNumber { get; set; }
    }
}
