/*
 * Extends IProcessor with the config item request, device access and device instance a processor
 * works on.
 */
using MelteRo.Binding;
using McoCommonLib.MCObjectModel;

namespace MelteRo.CustomProcessors
{
    public interface IEapProcessor : IProcessor
    {
        ConfigItemRequest ConfigItemRequest { get; }

        DeviceAccess DeviceAccess { get; }

        DeviceInstance DeviceInstance { get; }
    }
}
