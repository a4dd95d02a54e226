namespace IXVEVO.Ralvidor.Common.Api.Proxy.Firmware
{
    /// <summary>
    /// Work asking the connector to upgrade a device's firmware.
    /// </summary>
    public class FirmwareUpgradeRequest
    {
        public DeviceIdentifier DeviceIdentifier { get; set; }
        public FirmwareImageInfo FirmwareInfo { get; set; }
    }
}
