using DeviceId;
using DeviceId.Components;



namespace IXVEVO.Ralvidor.Connector.Base
{
    /// <summary>
    /// Adds device ID components that are not part of the DeviceId builder used here.
    /// </summary>
    static class ConnectorHostDeviceIdBuilderExtensions
    {

 

        /// <summary>
        /// Gets a value indicating whether this instance is windows.
        /// </summary>
        /// <value>
        /// <c>true</c> if this instance is windows; otherwise, <c>false</c>.
        /// </value>
        public static bool IsWindows { get; } = true;


        /// <summary>
        /// Adds the BIOS serial number
        /// </summary>
        /// <seealso cref="DeviceId.Components.WmiDeviceIdComponent" />
        /// <param name="builder">The builder.</param>
        /// <returns></returns>
        public static DeviceIdBuilder AddBiosSerialNumber(this DeviceIdBuilder builder)
        {
            if (IsWindows)
            {
                return builder.AddComponent(new WmiDeviceIdComponent("Bios", "Win32_BIOS", "SerialNumber"));
            }
            return builder.AddComponent(new UnsupportedDeviceIdComponent("BiosSerialNumber"));
        }
    }

    //
    // Summary:
    //     Represents a ID component that is unsupported.
    sealed class UnsupportedDeviceIdComponent : IDeviceIdComponent
    {
        //
        // Summary:
        //     Gets the name of this component. This is a constant value that identifies this
        //     component. This name is how this component is identified in code using names.
        //
        // Returns:
        //     Name of the component.
        public string Name { get; }

        public UnsupportedDeviceIdComponent(string name)
        {
            Name = name;
        }
        //
        // Summary:
        //     Gets the current value of this component.
        //
        // Returns:
        //     Component value. If component is not found, this method returns null. Returns
        //     empty string if the component is found - but it doesn't have a value.
        public string GetValue()
        {
            return null;
        }
    }
}
