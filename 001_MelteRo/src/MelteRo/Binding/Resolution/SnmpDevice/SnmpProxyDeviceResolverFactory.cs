namespace MelteRo.Binding.Resolution.SnmpDevice
{
    /// <summary>
    /// IMPORTANT: This class is executed <type cref="SoDeviceInstanceResolver" /> The combination of
    /// both of these classes duplicates the work of determining the bestResolver, and therefore care
    /// needs to be exercised when enhancing the bestResolver selection rules to maintain parity
    /// between these classes.
    /// </summary>
    internal class SnmpProxyDeviceResolverFactory : IDeviceResolverFactory
    {
        public bool CanResolve(DeviceAccess access)
        {
            // Matches only PC-connected accesses whose proxy is SNMP; a null access or null proxy
            // info is rejected.
            return !string.IsNullOrEmpty(access?.Address) && access.IsPcConnected && access.PcConnectedAccess != null && access.PcConnectedAccess.IsSnmpProxy;
        }

        public IDeviceResolver Create()
        {
            return new SnmpProxyDeviceResolver();
        }
    }
}
