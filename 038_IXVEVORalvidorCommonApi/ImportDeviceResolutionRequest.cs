namespace IXVEVO.Ralvidor.Common.Api.Proxy
{
    /// <summary>
    /// Work asking the connector to resolve an imported device.
    /// </summary>
    public class ImportDeviceResolutionRequest
    {
        public DeviceIdentifier DeviceIdentifier { get; set; }
        public bool IsWppDevice { get; set; }
    }
}
