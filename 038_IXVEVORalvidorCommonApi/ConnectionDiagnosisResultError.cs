namespace IXVEVO.Ralvidor.Common.Api.Proxy
{
    /// <summary>
    /// Why a connection diagnostic did not pass.
    /// </summary>
    public enum ConnectionDiagnosisResultError
    {
        None,
        Unknown,
        NotFound,
        ConfigurationFileNotFound,
        CantLoad,
        CantParse,
        EnrollNeeded,
        CommunicationFailure,
        WebProxyConnectionFailure,
        WebproxyAuthenticationFailure
    }
}
