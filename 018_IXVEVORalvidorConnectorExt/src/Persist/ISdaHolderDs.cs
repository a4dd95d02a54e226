using IXVEVO.Ralvidor.Connector.Ext.Web.SDA.Models;
using System;

namespace IXVEVO.Ralvidor.Connector.Ext.Persist
{
    /// <summary>
    /// Store of devices found through announcements, keyed by the sda id string; there is at most
    /// one entry per id.
    /// </summary>
    public interface ISdaHolderDs : IDisposable
    {
        /// <summary>
        /// Adds a new device to the storage. Will override the old one if there is a device with the same id in the storage.
        /// </summary>
        /// <param name="sdaId">Id of the device</param>
        /// <param name="announcementData">Device announcement data</param>
        /// <returns>True if success</returns>
        bool AddSdaDevice(string sdaId, DeviceAnnouncement announcementData);
        /// <summary>
        /// Removes the devices with given sda id
        /// </summary>
        /// <param name="sdaId">Id of the device</param>
        void RemoveSdaDevice(string sdaId);
        /// <summary>
        /// Returns the information about the device with given sda id
        /// </summary>
        /// <param name="sdaId">Id of the device</param>
        /// <returns>Device model if there is a device with given sda id in the storage otherwise null</returns>
        DSSdaHolder RetrieveSdaDevice(string sdaId);
        /// <summary>
        /// Drop the sda holder data store
        /// </summary>
        void DropCollection();
    }
}
