using System;
using System.Linq;

namespace IXVEVO.Ralvidor.Common.Api.Proxy
{
    /// <summary>
    /// Where a device is: its IPv4 and IPv6 addresses and host names. Host names of devices attached by USB
    /// (through the smart device agent) start with "usb." (or FMSDP/FMSSP), those of cloud-attached (WPP) devices with "wpp."
    /// (or FMWPP/FMWSP); all other devices are reached over the network.
    /// </summary>
    public class Addressing
    {
        public string IPAddress { get; set; }
        public string IPv6Address { get; set; }
        public string HostName { get; set; }
        public string VerifiedIPAddress { get; set; }
        public string VerifiedIPv6Address { get; set; }
        public string VerifiedHostName { get; set; }
        public bool? UseHostName { get; set; }
        /// <summary>Whether the addresses were checked against the device.</summary>
        public bool? AddressingVerified { get; set; }
        public AddressType AddressType { get; set; }

        private static readonly string[] UsbPrefixes = { "usb.", "FMSDP", "FMSSP" };
        private static readonly string[] WppPrefixes = { "wpp.", "FMWPP", "FMWSP" };

        /// <summary>
        /// Gets the address to use: the one AddressType names, or, when it is unspecified, the host name if
        /// UseHostName is set, else the first of IPv4 address, IPv6 address and host name that is present.
        /// </summary>
        public string Address
        {
            get
            {
                string hostName = string.IsNullOrWhiteSpace(this.VerifiedHostName) ? this.HostName : this.VerifiedHostName;
                switch (this.AddressType)
                {
                    case AddressType.IPv4:
                        return this.IPAddress;
                    case AddressType.IPv6:
                        return this.IPv6Address;
                    case AddressType.HostName:
                        return hostName;
                }

                if (this.UseHostName == true && !string.IsNullOrWhiteSpace(hostName))
                {
                    return hostName;
                }

                return new[] { this.IPAddress, this.IPv6Address, hostName }.FirstOrDefault(a => !string.IsNullOrWhiteSpace(a));
            }
        }

        /// <summary>
        /// Whether the host name is that of a device attached by USB.
        /// </summary>
        public static bool IsUsbConnectedDevice(string hostName)
        {
            return HasPrefix(hostName, UsbPrefixes);
        }

        /// <summary>
        /// Whether the host name is that of a cloud-attached (WPP) device.
        /// </summary>
        public static bool IsWppConnectedDevice(string hostName)
        {
            return HasPrefix(hostName, WppPrefixes);
        }

        /// <summary>
        /// Whether this device is attached by USB.
        /// </summary>
        public bool IsUsbConnectedDevice()
        {
            return IsUsbConnectedDevice(this.HostName) || IsUsbConnectedDevice(this.VerifiedHostName);
        }

        /// <summary>
        /// Whether this device is a cloud-attached (WPP) device.
        /// </summary>
        public bool IsWppConnectedDevice()
        {
            return IsWppConnectedDevice(this.HostName) || IsWppConnectedDevice(this.VerifiedHostName);
        }

        /// <summary>
        /// The cloud id of a cloud-attached (WPP) device: the part of its host name after "wpp.", or the whole host
        /// name when it has no such part. Null for other devices.
        /// </summary>
        public string CloudId()
        {
            if (!this.IsWppConnectedDevice())
            {
                return null;
            }

            string hostName = IsWppConnectedDevice(this.HostName) ? this.HostName : this.VerifiedHostName;
            int index = hostName.IndexOf(WppPrefixes[0], StringComparison.OrdinalIgnoreCase);
            return index < 0 ? hostName : hostName.Substring(index + WppPrefixes[0].Length);
        }

        /// <summary>
        /// Whether this device is reached over the network, that is neither by USB nor through the cloud.
        /// </summary>
        public bool IsNetworkConnectedDevice()
        {
            return !this.IsUsbConnectedDevice() && !this.IsWppConnectedDevice();
        }

        private static bool HasPrefix(string hostName, string[] prefixes)
        {
            return !string.IsNullOrEmpty(hostName) && prefixes.Any(p => hostName.StartsWith(p, StringComparison.OrdinalIgnoreCase));
        }
    }
}
