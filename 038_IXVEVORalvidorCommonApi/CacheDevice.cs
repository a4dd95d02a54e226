using System;

namespace IXVEVO.Ralvidor.Common.Api.Proxy
{
    /// <summary>
    /// A device of the connector's device cache, as the cloud lists it.
    /// </summary>
    public class CacheDevice
    {
        public DeviceIdentity DeviceIdentity { get; set; } = new DeviceIdentity();
        public Addressing Addressing { get; set; }
        public DeviceCredentials DeviceCredentials { get; set; }
        public string MacAddress { get; set; }
        public string Manufacturer { get; set; }
        public string MakeAndModelName { get; set; }
        public string FamilyName { get; set; }
        public string ModelNumber { get; set; }
        public string Mcid { get; set; }
        public Guid? DeviceIntrinsicUuid { get; set; }
        public string FirmwareVersion { get; set; }
        public DateTime? FirmwareDateCode { get; set; }
        public string NicModel { get; set; }
        public string NicVersion { get; set; }
        public string SnmpVersionSupport { get; set; }
        public string CurrentLinkPlatformVersion { get; set; }
        public string OcvStatus { get; set; }
        public bool IsActiveDevice { get; set; }
        public bool IsAmvDevice { get; set; }
        public bool? IsMsku { get; set; }
        public bool IsLpdwwSupported { get; set; }
        public bool IsLinkForDeviceSupported { get; set; }
        public bool? IsLinkForDeviceEnabled { get; set; }
        public bool? IsLinkForWebEnabled { get; set; }
        public string DataCollectionResult { get; set; }
        public DateTime? DataCollectionTimestamp { get; set; }
        public DateTime? DataCollectionLastSuccess { get; set; }
        public string EliteLicenseResult { get; set; }
        public DateTime? EliteLicenseTimestamp { get; set; }
        public DateTime? EliteLicenseExpiration { get; set; }
        public string MskuLicenseResult { get; set; }
        public DateTime? MskuLicenseTimestamp { get; set; }
        public DateTime? MskuExpiration { get; set; }
        public DateTime? LastCommTime { get; set; }
        public string EnhancedTelemetryDataLicenseResult { get; set; }
        public DateTime? EnhancedTelemetryDataLicenseTimestamp { get; set; }
        public DateTime? EnhancedTelemetryDataLicenseExpiration { get; set; }
        public string EnhancedServiceMessagingLicenseResult { get; set; }
        public DateTime? EnhancedServiceMessagingLicenseTimestamp { get; set; }
        public DateTime? EnhancedServiceMessagingLicenseExpiration { get; set; }

        /// <summary>
        /// Initializes an empty instance.
        /// </summary>
        public CacheDevice()
        {
        }

        /// <summary>
        /// Initializes a copy of the given device; a null device gives an empty one.
        /// </summary>
        public CacheDevice(CacheDevice device)
        {
            if (device == null)
            {
                return;
            }

            foreach (var property in typeof(CacheDevice).GetProperties())
            {
                if (property.CanRead && property.CanWrite)
                {
                    property.SetValue(this, property.GetValue(device));
                }
            }
        }

        /// <summary>
        /// Initializes a device from its identifier and what discovery read from it.
        /// </summary>
        public CacheDevice(DeviceIdentifier identifier, DiscoveredDevice discoveredDevice)
        {
            this.DeviceIdentity = identifier?.DeviceIdentity;
            this.Addressing = identifier?.Addressing;
            this.DeviceCredentials = identifier?.DeviceCredentials;
            if (discoveredDevice == null)
            {
                return;
            }

            this.MacAddress = discoveredDevice.MacAddress;
            this.Manufacturer = discoveredDevice.Manufacturer;
            this.MakeAndModelName = discoveredDevice.MakeAndModelName;
            this.FamilyName = discoveredDevice.FamilyName;
            this.ModelNumber = discoveredDevice.ModelNumber;
            this.Mcid = discoveredDevice.Mcid;
            this.DeviceIntrinsicUuid = discoveredDevice.DeviceIntrinsicUuid;
            this.FirmwareVersion = discoveredDevice.FirmwareVersion;
            this.FirmwareDateCode = discoveredDevice.FirmwareDateCode;
            this.NicModel = discoveredDevice.NicModel;
            this.NicVersion = discoveredDevice.NicVersion;
            this.SnmpVersionSupport = discoveredDevice.SnmpVersionSupport;
            this.CurrentLinkPlatformVersion = discoveredDevice.CurrentLinkPlatformVersion;
            this.IsMsku = discoveredDevice.IsMsku;
            this.IsLpdwwSupported = discoveredDevice.IsLpdwwSupported;
            this.IsLinkForDeviceSupported = discoveredDevice.IsLinkForDeviceSupported;
            this.IsLinkForDeviceEnabled = discoveredDevice.IsLinkForDeviceEnabled;
            this.IsLinkForWebEnabled = discoveredDevice.IsLinkForWebEnabled;
        }

        /// <summary>
        /// The identifier of this device, to address work to it.
        /// </summary>
        public DeviceIdentifier ToDeviceIdentifier()
        {
            return new DeviceIdentifier
            {
                DeviceIdentity = this.DeviceIdentity,
                Addressing = this.Addressing,
                DeviceCredentials = this.DeviceCredentials
            };
        }
    }
}
