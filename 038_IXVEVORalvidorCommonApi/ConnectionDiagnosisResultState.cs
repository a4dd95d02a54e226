namespace IXVEVO.Ralvidor.Common.Api.Proxy
{
    /// <summary>
    /// How a connection diagnostic went.
    /// </summary>
    public enum ConnectionDiagnosisResultState
    {
        Passed,
        Warning,
        ActionNeeded,
        Failed,
        Failure,
        CantConnect
    }
}
