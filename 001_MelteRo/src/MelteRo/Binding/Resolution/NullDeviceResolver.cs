/*
 * Overrides every resolution step of DeviceResolver with a fixed failure or no-op, so the
 * inherited ResolveDevice adds no device or network identity. Every base method that builds a
 * pipeline is overridden or reached only through an override, so PipelineBuilder is never used and
 * the device is never queried.
 */
using System.ComponentModel;

namespace MelteRo.Binding.Resolution
{
    /// <summary>
    /// Default implementation of IDeviceResolver 
    /// that doesn't return any device information
    /// </summary>
    [EditorBrowsable(EditorBrowsableState.Never)]
    class NullDeviceResolver : DeviceResolver
    {
        protected override bool GetColorSupport(DeviceAccess access, RequestOptions options)
        {
            // Skips the color-support pipeline; nothing in this class calls it.
            return false;
        }

        protected override void ResolveOptionalDeviceModelInformation(ref DeviceInstanceIdentity deviceInstanceIdentity, DeviceAccess access, RequestOptions options)
        {
            return;
        }

        protected override bool TryResolveDiscreteDeviceModel(ref DeviceInstanceIdentity deviceInstanceIdentity, DeviceAccess access, RequestOptions options)
        {
            // Together with TryResolveMcidDeviceModel returning false, no device identity is
            // added.
            return false;
        }

        /// <summary>
        /// Only the base TryResolveDiscreteNetworkModel calls this, and that method is overridden
        /// below.
        /// </summary>
        protected override bool TryResolveDiscreteEmbeddedNetworkModel(ref DeviceInstanceIdentity networkInstanceIdentity, DeviceAccess access, RequestOptions options)
        {
            return false;
        }

        protected override bool TryResolveDiscreteNetworkModel(ref DeviceInstanceIdentity networkInstanceIdentity, DeviceAccess access, RequestOptions options)
        {
            return false;
        }

        protected override DeviceClassManagementContract TryResolveManagementContract(DeviceAccess access, RequestOptions options)
        {
            // Null is the base class's own result for a missing MCID.
            return null;
        }

        protected override bool TryResolveMcidDeviceModel(ref DeviceInstanceIdentity deviceInstanceIdentity, DeviceAccess access, RequestOptions options)
        {
            return false;
        }

        protected override bool TryResolveMcidNetworkModel(ref DeviceInstanceIdentity networkInstanceIdentity, DeviceAccess access, RequestOptions options)
        {
            // With TryResolveDiscreteNetworkModel also false, no network identity is added even if
            // the network branch runs.
            return false;
        }
    }
}
