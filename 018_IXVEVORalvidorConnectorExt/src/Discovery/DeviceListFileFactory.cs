namespace IXVEVO.Ralvidor.Connector.Ext.Discovery
{
    /// <summary>
    /// Creates the watched device-list file for a path.
    /// </summary>
    public class DeviceListFileFactory : IDeviceListFileFactory
    {
        public IDeviceListFile Create(string path)
        {
            return new DeviceListFile(path);
        }
    }
}
