namespace IXVEVO.Ralvidor.Common.Api.Proxy
{
    /// <summary>
    /// The outcome of one connection diagnostic: what was checked, how it went, and why.
    /// </summary>
    public class ConnectionDiagnosisResult
    {
        public ConnectionDiagnosisItem Item { get; set; }
        public ConnectionDiagnosisResultState State { get; set; }
        public ConnectionDiagnosisResultError Error { get; set; }
    }
}
