namespace IXVEVO.Ralvidor.Common.Api.Proxy
{
    /// <summary>
    /// Work asking the connector to fetch its settings again.
    /// </summary>
    public class ConnectorSettingsRequest
    {
        public string RequestUrl { get; set; }
    }
}
