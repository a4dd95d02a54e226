namespace IXVEVO.Ralvidor.Common.Api.Proxy
{
    /// <summary>
    /// The web proxy the connector host goes through, as told to the cloud (no credentials).
    /// </summary>
    public class NetworkInformationWebProxy
    {
        public string WebProxySelection { get; set; }
        public string UserDefinedServer { get; set; }
        public int UserDefinedPort { get; set; }
        public string AutoConfigServer { get; set; }
        public string[] BypassList { get; set; }
        public bool UseCredentials { get; set; }
    }
}
