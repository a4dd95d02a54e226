/*
 * Wraps a device identifier with a resolved address and a rolling sequence number, so requests for
 * the same device can be recognised. CreateMatcherAsync resolves the address first, then the
 * private constructor takes the next number from a shared counter. Equals treats two identifiers
 * as matching when any one of IPv6 address, IPv4 address, host name, device id or serial number is
 * present on both and equal. It also accepts a bare DeviceIdentifier.
 */
namespace IXVEVO.Ralvidor.Connector.Ext.DeviceComm
{
    using IXVEVO.Ralvidor.Common.Api.Proxy;
    using System;
    using System.Net;
    using System.Threading.Tasks;

    public class DeviceIdentifierMatcher
    {
        /// <summary>
        /// Shared by all instances; locking on it serialises Increment calls from concurrent
        /// constructors.
        /// </summary>
        private static readonly Counter ItemCounter = new Counter();
        private readonly int position;

        private class Counter
        {
            private static int counter;

            public int Increment()
            {
                // Values run from 1 to 1001: at 1000 the next call returns 1001, and the call
                // after that resets to 0 and returns 1.
                if (Counter.counter > 1000)
                {
                    Counter.counter = 0;
                }

                Counter.counter++;

                return Counter.counter;
            }
        }

        public DeviceIdentifier DeviceIdentifier { get; private set; }

        public string Ip { get; private set; }

        /// <summary>
        /// DeviceIdentity and Addressing are read without null checks, so both must be set before
        /// this is used; cn shows the sequence number, not a device value.
        /// </summary>
        public string Identity => string.Format("id={0};sn={1};ipv6={2};ip={3};hn={4};cn={5}", this.DeviceIdentifier.DeviceIdentity.DeviceId, this.DeviceIdentifier.DeviceIdentity.SerialNumber, this.DeviceIdentifier.Addressing.IPv6Address, this.DeviceIdentifier.Addressing.IPAddress, this.DeviceIdentifier.Addressing.HostName, this.position);

        private DeviceIdentifierMatcher(DeviceIdentifier deviceIdentifier, string ip)
        {
            this.DeviceIdentifier = deviceIdentifier;
            this.Ip = ip;

            lock (ItemCounter)
            {
                this.position = ItemCounter.Increment();
            }
        }

        public static async Task<DeviceIdentifierMatcher> CreateMatcherAsync(DeviceIdentifier deviceIdentifier)
        {
            string ip;
            var ipAddress = await GetIpAddressAsync(deviceIdentifier);
            ip = ipAddress;

            return new DeviceIdentifierMatcher(deviceIdentifier, ip);
        }

        public override bool Equals(object obj)
        {
            var item = obj as DeviceIdentifierMatcher;
            if (item != null)
            {
                return this.IsMatch(item.DeviceIdentifier);
            }

            var id = obj as DeviceIdentifier;
            if (id != null)
            {
                return this.IsMatch(id);
            }

            return false;
        }

        /// <summary>
        /// Checks run in a fixed order and the first equal pair wins, so one shared host name is
        /// enough even if the device ids differ.
        /// </summary>
        private bool IsMatch(DeviceIdentifier identifier)
        {
            if (this.IsMatch(this.DeviceIdentifier?.Addressing?.IPv6Address, identifier?.Addressing?.IPv6Address))
            {
                return true;
            }

            if (this.IsMatch(this.DeviceIdentifier?.Addressing?.IPAddress, identifier?.Addressing?.IPAddress))
            {
                return true;
            }

            if (this.IsMatch(this.DeviceIdentifier?.Addressing?.HostName, identifier?.Addressing?.HostName))
            {
                return true;
            }

            if (this.IsMatch(this.DeviceIdentifier?.DeviceIdentity?.DeviceId, identifier?.DeviceIdentity?.DeviceId))
            {
                return true;
            }

            if (this.IsMatch(this.DeviceIdentifier?.DeviceIdentity?.SerialNumber, identifier?.DeviceIdentity?.SerialNumber))
            {
                return true;
            }

            return false;
        }

        /// <summary>
        /// Blank or whitespace-only values never match, not even each other, so two identifiers
        /// with no addresses compare unequal.
        /// </summary>
        private bool IsMatch(string id1, string id2)
        {
            if (string.IsNullOrWhiteSpace(id1))
            {
                return false;
            }

            if (string.IsNullOrWhiteSpace(id2))
            {
                return false;
            }

            return id1 == id2;
        }

        /// <summary>
        /// Null, zero and negative ids never match; for example 0 and 0 compare unequal, while 42
        /// and 42 compare equal.
        /// </summary>
        private bool IsMatch(long? id1, long? id2)
        {
            if (id1 == null)
            {
                return false;
            }

            if (id2 == null)
            {
                return false;
            }

            if (id1.Value <= 0)
            {
                return false;
            }

            if (id2.Value <= 0)
            {
                return false;
            }

            return id1 == id2;
        }

        public override int GetHashCode()
        {
            return base.GetHashCode();
        }

        /// <summary>
        /// Resolves the host name through DNS only when both IP fields are blank, a host name
        /// exists and the addressing reports a network connected device. The first returned address
        /// is used, and any lookup failure falls through to the stored fields.
        /// </summary>
        private static async Task<string> GetIpAddressAsync(DeviceIdentifier identifier)
        {
            if (string.IsNullOrWhiteSpace(identifier?.Addressing?.IPAddress)
                && string.IsNullOrWhiteSpace(identifier?.Addressing?.IPv6Address)
                && !string.IsNullOrWhiteSpace(identifier?.Addressing?.HostName)
                && identifier.Addressing.IsNetworkConnectedDevice())
            {
                try
                {
                    var hostEntry = await Dns.GetHostAddressesAsync(identifier.Addressing.HostName);
                    if (hostEntry?.Length > 0)
                    {
                        return hostEntry[0].ToString();
                    }
                }
                catch
                {
                    // Intentionally left blank
                }
            }

            // IPv6 is preferred over IPv4; the result is null when neither is set and no lookup
            // succeeded.
            if (!string.IsNullOrEmpty(identifier?.Addressing?.IPv6Address))
            {
                return identifier?.Addressing?.IPv6Address;
            }

            return identifier?.Addressing?.IPAddress;
        }
    }
}
