namespace IXVEVO.Ralvidor.Common.Api.Proxy
{
    /// <summary>
    /// The answer to a settings request.
    /// </summary>
    public class ConnectorSettingsResponse
    {
        public State State { get; set; }
    }
}
