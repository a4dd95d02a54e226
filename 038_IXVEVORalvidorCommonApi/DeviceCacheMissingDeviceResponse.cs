namespace IXVEVO.Ralvidor.Common.Api.Proxy
{
    /// <summary>
    /// Tells the cloud that a device is missing from the device cache.
    /// </summary>
    public class DeviceCacheMissingDeviceResponse
    {
        public long DeviceId { get; set; }
    }
}
