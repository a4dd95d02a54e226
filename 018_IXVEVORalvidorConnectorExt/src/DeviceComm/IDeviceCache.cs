using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using IXVEVO.Ralvidor.Common.Api.Proxy;
using IXVEVO.Ralvidor.Connector.Ext.Persist;

namespace IXVEVO.Ralvidor.Connector.Ext.DeviceComm
{
    /// <summary>
    /// Resolves devices by identifier or cloud id, and keeps a local cache that GetDevices and
    /// GetDevice read without making external calls.
    /// </summary>
    public interface IDeviceCache
    {
        /// <summary>
        /// Get a device record given a DeviceIdentifier
        /// </summary>
        /// <param name="identifier"></param>
        /// <param name="cancelToken"></param>
        /// <returns></returns>
        Task<DSDeviceResponseResult> ResolveDeviceAsync(DeviceIdentifier identifier, CancellationToken cancelToken);

        /// <summary>
        /// Get a device record given a DeviceIdentifier
        /// </summary>
        /// <param name="identifier"></param>
        /// <param name="entitle"></param>
        /// <param name="cancelToken"></param>
        /// <returns></returns>
        Task<DSDeviceResponseResult> ResolveDeviceAsync(DeviceIdentifier identifier, bool entitle, CancellationToken cancelToken);

        /// <summary>
        /// Get a device record given a cloud identifier
        /// </summary>
        /// <param name="deviceId"></param>
        /// <param name="cancelToken"></param>
        /// <returns></returns>
        Task<DSDeviceResponseResult> ResolveDeviceAsync(long deviceId, CancellationToken cancelToken);

        /// <summary>
        /// Refresh the device cache from either the Device Cache service or Inventory.Printers.
        /// </summary>
        /// <returns>A task.</returns>
        Task UpdateDevicesAsync();

        /// <summary>
        /// Update the device cache for a single device
        /// </summary>
        /// <param name="device"></param>
        void UpdateDevice(CacheDevice device);

        /// <summary>
        /// Update the device cache for a single device based on a stored credentials request
        /// </summary>
        /// <param name="updateRequest"></param>
        /// <param name="dsDevice"></param>
        /// <returns>True if the cache is updated for the device</returns>
        bool UpdateDevice(DeviceCredentialsRequest updateRequest, DSDevice dsDevice);

        /// <summary>
        /// Get all devices from the device cache without making external calls
        /// </summary>
        /// <returns></returns>
        IEnumerable<CacheDevice> GetDevices();

        /// <summary>
        /// Publish and update device cache event to all connectors
        /// </summary>
        void PublishUpdateDeviceCacheEvent();

        /// <summary>
        /// Posts a discovered device that was cloud discovered to SDA
        /// </summary>
        /// <param name="device"></param>
        /// <param name="sdaId"></param>
        void PostSdaDevice(DiscoveredDevice device, string sdaId);

        /// <summary>
        /// Get a device record given a device ID from the local cache
        /// </summary>
        /// <param name="deviceId"></param>
        /// <returns></returns>
        CacheDevice GetDevice(long deviceId);

        /// <summary>
        /// Get a device record given a device ID from the local cache that has addressing verified
        /// </summary>
        /// <param name="deviceId"></param>
        /// <returns></returns>
        CacheDevice GetAddressingVerifiedDevice(long deviceId);

        /// <summary>
        /// Clears the device cache. Used to reduce memory usage when device cache TTL is reached.
        /// </summary>
        void ClearDeviceCache();
    }
}
