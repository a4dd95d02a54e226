// Stand-in for DeviceId's IDeviceIdFormatter: turns the components into the device id string.
using System.Collections.Generic;

namespace DeviceId
{
    public interface IDeviceIdFormatter
    {
        string GetDeviceId(IEnumerable<IDeviceIdComponent> components);
    }
}
