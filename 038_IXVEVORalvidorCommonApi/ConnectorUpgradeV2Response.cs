namespace IXVEVO.Ralvidor.Common.Api.Proxy
{
    /// <summary>
    /// The outcome of an upgrade the cloud asked for.
    /// </summary>
    public class ConnectorUpgradeV2Response
    {
        public string OperationResult { get; set; }
        public ErrorDetails Details { get; set; }
    }
}
