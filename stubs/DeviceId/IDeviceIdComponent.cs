// Stand-in for DeviceId's IDeviceIdComponent: one named value that goes into a device id.
namespace DeviceId
{
    public interface IDeviceIdComponent
    {
        string Name { get; }

        /// <summary>
        /// The component's value, or null when the machine does not have it.
        /// </summary>
        string GetValue();
    }
}
