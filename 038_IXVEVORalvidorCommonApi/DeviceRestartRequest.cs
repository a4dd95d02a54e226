namespace IXVEVO.Ralvidor.Common.Api.Proxy
{
    /// <summary>
    /// Work asking the connector to restart a device.
    /// </summary>
    public class DeviceRestartRequest
    {
        public string CustomerId { get; set; }
        public DeviceIdentifier DeviceId { get; set; }
    }
}
