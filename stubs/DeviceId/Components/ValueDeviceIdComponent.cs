// Stand-in for DeviceId's fixed-value component.
namespace DeviceId.Components
{
    public class ValueDeviceIdComponent : IDeviceIdComponent
    {
        private readonly string value;

        public ValueDeviceIdComponent(string name, string value)
        {
            Name = name;
            this.value = value;
        }

        public string Name { get; }

        public string GetValue()
        {
            return value;
        }
    }
}
