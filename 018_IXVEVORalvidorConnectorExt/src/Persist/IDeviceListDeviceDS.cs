using System.Collections.Generic;

namespace IXVEVO.Ralvidor.Connector.Ext.Persist
{
    /// <summary>
    /// Store for device list entries; the upsert and remove calls take a whole collection per call.
    /// </summary>
    public interface IDeviceListDeviceDS : System.IDisposable
    {
        /// <summary>
        /// Upsert collection of devices to data store
        /// </summary>
        void UpsertDevices(IReadOnlyCollection<DSDeviceListDevice> devices);

        /// <summary>
        /// Remove collection of devices from data store
        /// </summary>
        void RemoveDevices(IReadOnlyCollection<DSDeviceListDevice> devices);

        /// <summary>
        /// Retrieve devices from data store
        /// </summary>
        IReadOnlyCollection<DSDeviceListDevice> RetrieveDevices();

        /// <summary>
        /// Drop the device list device data store
        /// </summary>
        void DropCollection();
    }
}
