/*
 * Picks WppDeviceResolver for accesses whose address is non-empty and that
 * DeviceAddress.IsWppDevice accepts. Create returns a new resolver on each call.
 */
using System.Diagnostics.CodeAnalysis;

namespace MelteRo.Binding.Resolution.WppDevice
{
  internal class WppDeviceResolverFactory : IDeviceResolverFactory
  {
    public bool CanResolve(DeviceAccess access)
    {
      // The empty check runs first, so a null access or address returns false before IsWppDevice
      // is called.
      return !string.IsNullOrEmpty(access?.Address) && EapNetworkLib.DeviceAddress.IsWppDevice(access.Address);
    }

    public IDeviceResolver Create()
    {
      return WppDeviceResolver.Create();
    }
  }
}
