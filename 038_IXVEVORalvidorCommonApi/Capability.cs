namespace IXVEVO.Ralvidor.Common.Api.Proxy
{
    /// <summary>
    /// A capability a connector offers the cloud.
    /// </summary>
    public enum Capability
    {
        Discovery,
        DeviceCredentials,
        FirmwareUpgrade,
        DeviceResults,
        DeviceMonitoring,
        ModelandVendor,
        DeviceAnnouncements
    }
}
