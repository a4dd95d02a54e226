using System;

namespace MelteRo.Binding.Resolution.SnmpDevice
{
    /// <summary>
    /// IMPORTANT: This class is executed  by the <type cref="DeviceResolverSelector" /> OR by the
    /// <type cref="SoDeviceInstanceResolver" /> The combination of both of these classes duplicates the work of
    /// determining the best resolver, and therefore care needs to be exercised when enhancing the
    /// best resolver selection rules to maintain parity between these classes.
    /// </summary>
    internal class SnmpProxyDeviceResolver : SnmpDeviceResolver
    {
        #region Constants

        /// <summary>
        /// Attribute name added so device class rules can tell PC-connected devices apart.
        /// </summary>
        private const string PCConnected = "PCConnected";

        #endregion

        #region Protected Methods

        protected override void ResolveOptionalDeviceModelInformation(ref DeviceInstanceIdentity deviceInstanceIdentity, DeviceAccess access, RequestOptions options)
        {
            // Set PCConnected and the proxy type that we are using
            deviceInstanceIdentity.DeviceReference.DeviceClassSpec.AddDeviceAttribute(PCConnected);
            // Adds the enum name as text, so renaming SnmpProxy changes the attribute value seen
            // downstream.
            deviceInstanceIdentity.DeviceReference.DeviceClassSpec.AddDeviceAttribute(Enum.GetName(typeof(PCConnectedAccess.Proxy), PCConnectedAccess.Proxy.SnmpProxy));

            // Attributes are added before the base call, so base logic already sees them.
            base.ResolveOptionalDeviceModelInformation(ref deviceInstanceIdentity, access, options);
        }

        #endregion
    }
}
