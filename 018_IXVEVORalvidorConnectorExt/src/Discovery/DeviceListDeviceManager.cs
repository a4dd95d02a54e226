using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using IXVEVO.Ralvidor.Common.Api.Proxy;

namespace IXVEVO.Ralvidor.Connector.Ext.Discovery
{
    /// <summary>
    /// Keeps, for the last discovery started, the addresses it asked for and has not found yet
    /// (missing) and the addresses its responses reported (found). The device results add both
    /// to the devices known to the cache.
    /// </summary>
    public class DeviceListDeviceManager : IDeviceListDeviceManager
    {
        private readonly object sync = new object();
        private List<string> missing = new List<string>();
        private List<string> found = new List<string>();

        public IReadOnlyCollection<string> GetMissing
        {
            get { lock (sync) { return missing.ToList().AsReadOnly(); } }
        }

        public IReadOnlyCollection<string> GetFound
        {
            get { lock (sync) { return found.ToList().AsReadOnly(); } }
        }

        /// <summary>
        /// Every address of the request's ranges, and its host names, start as missing.
        /// </summary>
        public void ResetFromDiscoveryRequest(DiscoveryRequest request)
        {
            var requested = new List<string>();
            if (request?.Ranges != null)
            {
                foreach (var range in request.Ranges.Where(r => r != null))
                {
                    requested.AddRange(ExpandRange(range.StartIP, range.EndIP));
                }
            }

            if (request?.HostNames != null)
            {
                requested.AddRange(request.HostNames.Where(h => !string.IsNullOrEmpty(h)));
            }

            lock (sync)
            {
                missing = requested.Distinct(StringComparer.OrdinalIgnoreCase).ToList();
                found = new List<string>();
            }
        }

        /// <summary>
        /// Each device reported moves its addresses from missing to found.
        /// </summary>
        public void UpdateFromDiscoveryResponse(DiscoveryResponse response)
        {
            if (response?.Devices == null)
            {
                return;
            }

            lock (sync)
            {
                foreach (var device in response.Devices.Where(d => d != null))
                {
                    foreach (var address in new[] { device.IPAddress, device.IPv6Address, device.HostName })
                    {
                        if (string.IsNullOrEmpty(address))
                        {
                            continue;
                        }

                        missing.RemoveAll(m => string.Equals(m, address, StringComparison.OrdinalIgnoreCase));
                        if (address != device.HostName && !found.Contains(address))
                        {
                            found.Add(address);
                        }
                    }
                }
            }
        }

        private static IEnumerable<string> ExpandRange(string startIP, string endIP)
        {
            if (!IPAddress.TryParse(startIP ?? string.Empty, out var start) ||
                !IPAddress.TryParse(endIP ?? string.Empty, out var end) ||
                start.AddressFamily != AddressFamily.InterNetwork ||
                end.AddressFamily != AddressFamily.InterNetwork)
            {
                // IPv6 discoveries are single addresses.
                return string.IsNullOrEmpty(startIP) ? Enumerable.Empty<string>() : new[] { startIP };
            }

            var first = ToUInt32(start);
            var last = ToUInt32(end);
            var addresses = new List<string>();
            for (var value = (ulong)first; value <= last; value++)
            {
                var bytes = BitConverter.GetBytes((uint)value);
                Array.Reverse(bytes);
                addresses.Add(new IPAddress(bytes).ToString());
            }

            return addresses;
        }

        private static uint ToUInt32(IPAddress address)
        {
            var bytes = address.GetAddressBytes();
            return ((uint)bytes[0] << 24) | ((uint)bytes[1] << 16) | ((uint)bytes[2] << 8) | bytes[3];
        }
    }
}
