namespace IXVEVO.Ralvidor.Common.Api.Proxy
{
    /// <summary>
    /// The outcome of a device restart.
    /// </summary>
    public class DeviceRestartResponse
    {
        public string CustomerId { get; set; }
        public DeviceIdentifier DeviceId { get; set; }
        public State State { get; set; }
    }
}
