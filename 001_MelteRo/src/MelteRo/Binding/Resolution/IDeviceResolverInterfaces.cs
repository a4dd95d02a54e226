/*
 * A factory tests whether it can handle an access and creates a resolver, the selector picks among
 * factories, and the resolver turns an access and options into a DeviceInstance.
 */
namespace MelteRo.Binding.Resolution
{
    internal interface IDeviceResolver
    {
        DeviceInstance ResolveDevice(DeviceAccess access, RequestOptions options);
    }

    internal interface IDeviceResolverFactory
    {
        bool CanResolve(DeviceAccess access);

        IDeviceResolver Create();
    }

    internal interface IDeviceResolverSelector
    {
        IDeviceResolver SelectDeviceResolver(DeviceAccess access);
    }
}
