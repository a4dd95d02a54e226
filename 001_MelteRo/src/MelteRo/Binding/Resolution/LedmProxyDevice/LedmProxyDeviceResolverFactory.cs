namespace MelteRo.Binding.Resolution.LedmProxyDevice
{
    /// <summary>
    /// IMPORTANT: This class is executed by the <type cref="SoDeviceInstanceResolver" /> The combination of
    /// both of these classes duplicates the work of determining the bestResolver, and therefore care
    /// needs to be exercised when enhancing the bestResolver selection rules to maintain parity
    /// between these classes.
    /// </summary>
    internal class LedmProxyDeviceResolverFactory : IDeviceResolverFactory
    {
        public bool CanResolve(DeviceAccess access)
        {
            // Unlike the SNMP proxy factory, no address is required here.
            return access != null && access.IsPcConnected && access.PcConnectedAccess != null && access.PcConnectedAccess.IsLedmProxy;
        }

        public IDeviceResolver Create()
        {
            return new LedmProxyDeviceResolver();
        }
    }
}
