namespace IXVEVO.Ralvidor.Common.Api.Proxy
{
    /// <summary>
    /// The answer to a certificate signing request.
    /// </summary>
    public class CsrResponse
    {
        public string CorrelationId { get; set; }
        public CertificateResult Result { get; set; }
        public string CertificateData { get; set; }
    }
}
