namespace IXVEVO.Ralvidor.Connector.Ext.Diagnostics
{
    /// <summary>
    /// Picks one access method for each device under test.
    /// </summary>
    public interface IDeviceAccessSelector
    {
        /// <summary>
        /// Determines the access method to connect to the device.
        /// </summary>
        /// <param name="device"></param>
        /// <returns></returns>
        TestDeviceAccess ResolveAccess(DeviceUnderTest device);
    }
}
