namespace IXVEVO.Ralvidor.Common.Api.Proxy
{
    /// <summary>
    /// What a connection diagnostic checks.
    /// </summary>
    public enum ConnectionDiagnosisItem
    {
        ConfigurationFile,
        Config,
        Enroll,
        WebProxyConnecton
    }
}
