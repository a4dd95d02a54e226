// Stand-in for DeviceId's DeviceIdBuilder: gathers components and formats them into a device id.
using System.Collections.Generic;
using System.Linq;

namespace DeviceId
{
    public class DeviceIdBuilder
    {
        private readonly List<IDeviceIdComponent> components = new List<IDeviceIdComponent>();
        private IDeviceIdFormatter formatter = new Formatters.HashDeviceIdFormatter(System.Security.Cryptography.SHA256.Create, new Encoders.Base64UrlByteArrayEncoder());

        public DeviceIdBuilder AddComponent(IDeviceIdComponent component)
        {
            // A component of the same name replaces the earlier one.
            components.RemoveAll(c => c.Name == component.Name);
            components.Add(component);
            return this;
        }

        public DeviceIdBuilder UseFormatter(IDeviceIdFormatter formatter)
        {
            this.formatter = formatter;
            return this;
        }

        public override string ToString()
        {
            return formatter.GetDeviceId(components.ToList());
        }
    }
}
