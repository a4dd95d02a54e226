namespace IXVEVO.Ralvidor.Common.Api.Proxy
{
    /// <summary>
    /// The network identity of the connector host.
    /// </summary>
    public class NetworkInformation
    {
        public string Hostname { get; set; }
        public string[] IPAddress { get; set; }
        public string Version { get; set; }
        public NetworkInformationWebProxy WebProxy { get; set; }
    }
}
