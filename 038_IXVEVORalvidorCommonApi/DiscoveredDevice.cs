using System;
using System.Collections.Generic;

namespace IXVEVO.Ralvidor.Common.Api.Proxy
{
    /// <summary>
    /// A device found by discovery, with what was read from it.
    /// </summary>
    public class DiscoveredDevice
    {
        public string IPAddress { get; set; }
        public string IPv6Address { get; set; }
        public string HostName { get; set; }
        public string VerifiedIPAddress { get; set; }
        public string VerifiedIPv6Address { get; set; }
        public string VerifiedHostName { get; set; }
        public string MacAddress { get; set; }
        public string Manufacturer { get; set; }
        public string ModelName { get; set; }
        public string ModelNumber { get; set; }
        public string MakeAndModelName { get; set; }
        public string FamilyName { get; set; }
        public string SerialNumber { get; set; }
        public string Mcid { get; set; }
        public string BitronicsId { get; set; }
        public string DeviceClass { get; set; }
        public Guid? DeviceIntrinsicUuid { get; set; }
        public string FirmwareVersion { get; set; }
        public DateTime? FirmwareDateCode { get; set; }
        public string NicModel { get; set; }
        public string NicVersion { get; set; }
        public string SnmpVersionSupport { get; set; }
        public string CurrentLinkPlatformVersion { get; set; }
        public bool IsColor { get; set; }
        public bool IsMsku { get; set; }
        public bool IsLpdwwSupported { get; set; }
        public bool IsLinkForDeviceSupported { get; set; }
        public bool? IsLinkForDeviceEnabled { get; set; }
        public bool? IsLinkForWebEnabled { get; set; }
        public List<string> FailedImplicitDiscoveryConfigItemNames { get; set; }
        public Dictionary<string, string> Oids { get; set; }

        /// <summary>
        /// A copy of this device without its IP addresses.
        /// </summary>
        internal DiscoveredDevice WithoutIPAddresses()
        {
            var copy = (DiscoveredDevice)this.MemberwiseClone();
            copy.IPAddress = null;
            copy.IPv6Address = null;
            copy.VerifiedIPAddress = null;
            copy.VerifiedIPv6Address = null;
            return copy;
        }
    }
}
