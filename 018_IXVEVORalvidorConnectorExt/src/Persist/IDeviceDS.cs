using IXVEVO.Ralvidor.Common.Api.Proxy;
using System;
using System.Collections.Generic;

namespace IXVEVO.Ralvidor.Connector.Ext.Persist
{
    public interface IDeviceDS
    {
        /// <summary>
        /// Retrieve a device based on the specified document id
        /// </summary>
        DSDevice GetDeviceByDocumentId(int id);

        /// <summary>
        /// Retrieve a device based on the specified model name and intrinsic id
        /// </summary>
        DSDevice GetDevice(string modelName, string intrinsicId);

        /// <summary>
        /// Retrieve a device based on the specified device id
        /// </summary>
        DSDevice GetDeviceByDeviceId(long? id);

        /// <summary>
        /// Retrieve a device based on the specified cloud id
        /// </summary>
        DSDevice GetDeviceByCloudId(long id);

        /// <summary>
        /// Retrieve a device based on the specified Wpp Device Cloud id
        /// </summary>
        /// <param name="id">This will be a GUID, but since the data type is our database
        /// is a string, we will treat the id as a string.</param>
        DSDevice GetDeviceByWppDeviceCloudId(string id);

        /// <summary>
        /// Insert or update (if exists) the device store for the device
        /// </summary>
        bool UpsertDevice(DSDevice device);

        /// <summary>
        /// Insert or update (if exists) the device store for the device
        /// </summary>
        /// <param name="device">Device to upsert</param>
        /// <param name="useExistingCredentials">Flag indicating if existing/stored credentials should
        /// be used when submitting work</param>
        /// <param name="isDeleteCredentialsRequest">Flag indicating if this is a response to an MOS
        /// request to delete credentials.</param>
        bool UpsertDevice(DSDevice device, bool useExistingCredentials, bool isDeleteCredentialsRequest);

        /// <summary>
        /// Insert or update (if exists) the device store for the device
        /// </summary>
        /// <param name="device">Device to upsert</param>
        /// <param name="useExistingCredentials">Flag indicating if existing/stored credentials should
        /// be used when submitting work</param>
        /// <param name="isDeleteCredentialsRequest">Flag indicating if this is a response to an MOS
        /// request to delete credentials.</param>
        /// <param name="resetLastGood">Flag indicating whether the last good store should be set to null.</param>
        bool UpsertDevice(DSDevice device, bool useExistingCredentials, bool isDeleteCredentialsRequest, bool resetLastGood);

        /// <summary>
        /// Retrieve all of the device stores in the data store
        /// </summary>
        IReadOnlyCollection<DSDevice> RetrieveDevices();

        /// <summary>
        /// Retrieve a collection of Device Ids with the IdcCredentials used to access that device
        /// </summary>
        /// <returns>Collection of Device Ids with IdcCredentials</returns>
        Dictionary<long, DeviceCredentials> RetrieveDevicesWithCloudCredentials();

        /// <summary>
        /// Drop the data store
        /// </summary>
        void DropCollection();

        /// <summary>
        /// Remove the device from the data store
        /// </summary>
        void RemoveDevice(DSDevice device);

        /// <summary>
        /// Insert polling instruction for reboot monitor
        /// </summary>
        bool InsertRebootMonitor(DeviceIdentifier deviceIdentifier,
                                               IDictionary<string, string> correlationData,
                                               TimeSpan interval,
                                               TimeSpan timeout,
                                               WorkType monitorType);

        /// <summary>
        /// Insert polling instruction for P9100 value retrieval monitor
        /// </summary>
        bool InsertP9100EnabledValue(DeviceIdentifier deviceIdentifier, string value);

        /// <summary>
        /// Insert polling instruction for RFU value retrieval monitor
        /// </summary>
        bool InsertRFUEnabledValue(DeviceIdentifier deviceIdentifier, string value);

        /// <summary>
        /// Insert polling instruction for lost device monitor
        /// </summary>
        bool SetupLostDevice(DeviceIdentifier deviceIdentifier);

        /// <summary>
        /// Remove the pollers monitoring a device
        /// </summary>
        bool RemoveDeviceMonitor(DeviceIdentifier deviceIdentifier);

        /// <summary>
        /// Remove the lost device pollers for a device
        /// </summary>
        bool RemoveLostDeviceWatcher(DeviceIdentifier deviceIdentifier);

        /// <summary>
        /// Retreive a collection of devices.
        /// </summary>
        /// <returns>Collection of devices</returns>
        IReadOnlyCollection<DSDevice> GetCachedDevices(bool forceFreshData);

        /// <summary>
        /// Resets all Last good.
        /// </summary>
        void ResetAllLastGood();

        /// <summary>
        /// Stores the device's current credential store as its last good one; ResetAllLastGood
        /// clears these records.
        /// </summary>
        void UpsertLastGoodCredStore(DSDevice device);
    }
}
