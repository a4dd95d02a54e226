namespace IXVEVO.Ralvidor.Common.Api.Proxy
{
    /// <summary>
    /// The state of the connector towards the cloud.
    /// </summary>
    public enum ConnectorStatus
    {
        Starting,
        Running,
        Ready,
        Registering,
        Registered,
        Online,
        Offline,
        Paused,
        NotRegistered,
        RegistrationFailed,
        ConnectionError,
        InvalidCertificate,
        CertificateDownloadError,
        CertificateRevoked,
        Unavailable
    }
}
