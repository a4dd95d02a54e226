namespace IXVEVO.Ralvidor.Common.Api.Proxy
{
    /// <summary>
    /// A device the cloud holds as invalid.
    /// </summary>
    public class ProxyInvalidDevice
    {
        public long DeviceId { get; set; }
        public string SerialNumber { get; set; }
        public string ModelName { get; set; }
    }
}
