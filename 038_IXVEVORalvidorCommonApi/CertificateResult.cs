namespace IXVEVO.Ralvidor.Common.Api.Proxy
{
    /// <summary>
    /// The outcome of a certificate installation.
    /// </summary>
    public enum CertificateResult
    {
        InstallSuccess,
        InstallFailed
    }
}
