namespace IXVEVO.Ralvidor.Common.Api.Proxy
{
    /// <summary>
    /// Work asking the connector to open a remote session to a device's web server.
    /// </summary>
    public class RemoteEwsRequest
    {
        public long DeviceId { get; set; }
        public string RemoteEwsHost { get; set; }
    }
}
