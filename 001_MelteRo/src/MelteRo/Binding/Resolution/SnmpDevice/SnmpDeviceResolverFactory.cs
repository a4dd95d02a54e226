namespace MelteRo.Binding.Resolution.SnmpDevice
{
    /// <summary>
    /// IMPORTANT: This class is executed <type cref="SoDeviceInstanceResolver" /> The combination of
    /// both of these classes duplicates the work of determining the bestResolver, and therefore care
    /// needs to be exercised when enhancing the bestResolver selection rules to maintain parity
    /// between these classes.
    /// </summary>
    internal class SnmpDeviceResolverFactory : IDeviceResolverFactory
    {
        public bool CanResolve(DeviceAccess access)
        {
            // Access is dereferenced without a null check, so a null access throws here.
            // Localhost-prefixed and PC-connected addresses are left to other factories.
            return !string.IsNullOrEmpty(access.Address) && !access.Address.StartsWith("localhost.") && !access.IsPcConnected;
        }

        public IDeviceResolver Create()
        {
            return new SnmpDeviceResolver();
        }
    }
}
