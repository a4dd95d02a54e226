namespace IXVEVO.Ralvidor.Common.Api.Proxy
{
    /// <summary>
    /// The outcome of a restart the cloud asked for.
    /// </summary>
    public class ConnectorRestartResponse
    {
        public string OperationResult { get; set; }
    }
}
