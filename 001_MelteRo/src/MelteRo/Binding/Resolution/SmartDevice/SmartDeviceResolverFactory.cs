/*
 * Accepts accesses whose address DeviceAddress.IsSmartDevice recognizes, and creates a new
 * SmartDeviceResolver per call.
 */
using EapNetworkLib;

namespace MelteRo.Binding.Resolution.SmartDevice
{
    internal class SmartDeviceResolverFactory : IDeviceResolverFactory
    {
        public bool CanResolve(DeviceAccess access)
        {
            // The null-conditional makes a null access or empty address return false rather than
            // throw.
            return !string.IsNullOrEmpty(access?.Address) && DeviceAddress.IsSmartDevice(access.Address);
        }

        public IDeviceResolver Create()
        {
            return SmartDeviceResolver.Create();
        }
    }
}
