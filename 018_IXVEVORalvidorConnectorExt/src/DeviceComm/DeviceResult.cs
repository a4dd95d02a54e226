using System.Diagnostics.CodeAnalysis;

using IXVEVO.Ralvidor.Common.Api.Proxy;
using IXVEVO.Ralvidor.Common.Utility;

namespace IXVEVO.Ralvidor.Connector.Ext.DeviceComm
{
    /// <summary>
    /// This object encapsulates what is supplied in the DeviceResult class,
    /// except it is smaller and only contains what is called for to be written
    /// to JAMC_Troubleshooting.json output file.
    /// </summary>
    [ExcludeFromCodeCoverage]
    public class DeviceResult
    {
        /// <summary> Data Collection Genuine IXVEVO Supplies </summary>
        public string DataCollectionResult { get; set; }

        /// <summary> Genuine IXVEVO Supplies Last Updated </summary>
        public System.DateTime? DataCollectionLastUpdated { get; set; }

        /// <summary> Data Collection Genuine IXVEVO Supplies Last Success </summary>
        public System.DateTime? DataCollectionLastSuccess { get; set; }

        /// <summary> Discovery  Result </summary>
        public string DiscoveryResult { get; set; }

        /// <summary> Enhanced Access License Expiration </summary>
        public System.DateTime? EnhancedAccessAuthorizationExpiration { get; set; }

        /// <summary> Enhanced Access License - Licensed/Not Licensed </summary>
        public string EnhancedAccessAuthorizationResult { get; set; }

        /// <summary> Enhanced Access License Last Updated </summary>
        public System.DateTime? EnhancedAccessAuthorizationLastUpdated { get; set; }

        /// <summary> Device Genuine IXVEVO - Authenticated/Not Authenticated/Not Applicable </summary>
        public string GenuineHPCartridgeStatus { get; set; }

        /// <summary> Host Name </summary>
        public string HostName { get; set; }

        /// <summary> Managed Authorization License Expiration </summary>
        public System.DateTime? HPManagedAuthorizationExpiration { get; set; }

        /// <summary> Managed Authorization License - Licensed/Not Licensed </summary>
        public string HPManagedAuthorizationResult { get; set; }

        /// <summary> Managed Authorization License Last Updated </summary>
        public System.DateTime? HPManagedAuthorizationLastUpdated { get; set; }

        /// <summary> Managed Device - True/False </summary>
        public bool HPManagedDevice { get; set; }

        /// <summary> IP Address </summary>
        public string IPAddress { get; set; }

        /// <summary> IPv6 Address </summary>
        public string IPv6Address { get; set; }

        /// <summary> MAC Address </summary>
        public string MacAddress { get; set; }

        /// <summary> Device Model </summary>
        public string ModelName { get; set; }

        /// <summary> Product Number </summary>
        public string ProductNumber { get; set; }

        /// <summary> Serial Number </summary>
        public string SerialNumber { get; set; }

        /// <summary>
        /// provides a new instance of DeviceResult class.
        /// </summary>
        public DeviceResult()
        {
        }

        /// <summary>
        /// copy constructor that provides a new instance of DeviceResult class.
        /// </summary>
        /// <param name="cacheDevice"></param>
        public DeviceResult(CacheDevice cacheDevice)
        {
            // Every field below is read from the cache entry, so a null entry is rejected up front
            // instead of failing partway through the copy.
            Guard.ArgumentNotNull(cacheDevice, "cacheDevice");

            IPAddress = cacheDevice.Addressing.IPAddress;
            IPv6Address = cacheDevice.Addressing.IPv6Address;
            HostName = cacheDevice.Addressing.HostName;
            ModelName = cacheDevice.DeviceIdentity.ModelName;
            SerialNumber = cacheDevice.DeviceIdentity.SerialNumber;
            MacAddress = cacheDevice.MacAddress;
            // Devices flagged by IsAmvDevice always report "NotApplicable" for the genuine
            // cartridge status, whatever OcvStatus the cache holds.
            GenuineHPCartridgeStatus = cacheDevice.IsAmvDevice ? "NotApplicable" : cacheDevice.OcvStatus;
            DataCollectionResult = cacheDevice.DataCollectionResult;
            DataCollectionLastUpdated = cacheDevice.DataCollectionTimestamp;
            DataCollectionLastSuccess = cacheDevice.DataCollectionLastSuccess;
            // A device built from a cache entry was discovered, so it is always marked Found;
            // NotFound and FoundNotSupported entries are created elsewhere without this
            // constructor.
            DiscoveryResult = DeviceDiscoveryResult.Found.ToString();
            // A null IsMsku is written to the file as false, because HPManagedDevice is a plain
            // bool.
            HPManagedDevice = cacheDevice.IsMsku ?? false;
            HPManagedAuthorizationExpiration = cacheDevice.MskuExpiration;
            HPManagedAuthorizationLastUpdated = cacheDevice.MskuLicenseTimestamp;
            HPManagedAuthorizationResult = cacheDevice.MskuLicenseResult;
            EnhancedAccessAuthorizationExpiration = cacheDevice.EliteLicenseExpiration;
            EnhancedAccessAuthorizationLastUpdated = cacheDevice.EliteLicenseTimestamp;
            EnhancedAccessAuthorizationResult = cacheDevice.EliteLicenseResult;
        }
    }
}
