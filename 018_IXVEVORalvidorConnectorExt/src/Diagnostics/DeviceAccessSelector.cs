namespace IXVEVO.Ralvidor.Connector.Ext.Diagnostics
{
    using System;
    using System.Linq;
    using Common.Api.Proxy;
    using Common.Diagnostic;
    using DeviceComm;

    /// <summary>
    /// Model for the details of a single device access
    /// </summary>
    public class TestDeviceAccess
    {
        /// <summary>
        /// Ctor
        /// </summary>
        public TestDeviceAccess(DeviceAccessType mainAccessType, string deviceId, string ipv4Address, string ipv6Address,
            string hostName)
        {
            this.MainAccessType = mainAccessType;
            this.DeviceId = deviceId;
            this.IPv4Address = ipv4Address;
            this.IPv6Address = ipv6Address;
            this.HostName = hostName;
            // Only the field named by mainAccessType becomes MainAccess; for any other enum value
            // MainAccess stays null.
            switch (mainAccessType)
            {
                case DeviceAccessType.DeviceId:
                    this.MainAccess = deviceId;
                    break;
                case DeviceAccessType.HostName:
                    this.MainAccess = hostName;
                    break;
                case DeviceAccessType.IPv4Address:
                    this.MainAccess = ipv4Address;
                    break;
                case DeviceAccessType.IPv6Address:
                    this.MainAccess = ipv6Address;
                    break;
            }
        }

        /// <summary>
        /// Get the address/identifier that should be used for accessing the device
        /// </summary>
        public string MainAccess { get; }

        /// <summary>
        /// Get the type of the field that has been chosen as the main access method
        /// </summary>
        public DeviceAccessType MainAccessType { get; set; }

        /// <summary>
        /// Get the id of the device record in the device store
        /// </summary>
        public string DeviceId { get; }

        /// <summary>
        /// Get the IPv4 address of the device
        /// </summary>
        public string IPv4Address { get; }

        /// <summary>
        /// Get the IPv6 address of the device
        /// </summary>
        public string IPv6Address { get; }

        /// <summary>
        /// Get the hostname of the device
        /// </summary>
        public string HostName { get; }
    }

    /// <summary>
    /// Select how we access a device
    /// </summary>
    public class DeviceAccessSelector : IDeviceAccessSelector
    {
        /// <summary>
        /// Sentinel stored in the access field when the value is well formed but matches no cached
        /// device.
        /// </summary>
        public const string UnknownDeviceAccess = "UnknownDevice";
        /// <summary>
        /// Sentinel stored in the access field when the value is malformed or the device type
        /// cannot be used.
        /// </summary>
        public const string InvalidDeviceAccess = "InvalidDeviceAccess";
        private readonly IDeviceCache deviceCache;
        private static readonly ITracer Tracer = InstrumentationFactory.CreateTracer(typeof(DeviceAccessSelector));

        /// <summary>
        /// Ctor
        /// </summary>
        /// <param name="cache">The device cache</param>
        public DeviceAccessSelector(IDeviceCache cache)
        {
            this.deviceCache = cache;
        }

        /// <summary>
        /// Resolve the addressing info for the device
        /// </summary>
        /// <param name="device">The device</param>
        /// <returns>The resolved testDevicAccess</returns>
        public TestDeviceAccess ResolveAccess(DeviceUnderTest device)
        {
            var invalidAccess = new TestDeviceAccess(DeviceAccessType.DeviceId, InvalidDeviceAccess, null, null,
                null);
            string deviceId = null;
            string ipv4 = null;
            string ipv6 = null;
            string hostname = null;
            if (string.IsNullOrEmpty(device?.DeviceAccess))
            {
                return invalidAccess;
            }
            // The whole cache is snapshotted once so the host-name and IP checks below scan one
            // list.
            var cachedDevices = this.deviceCache.GetDevices().ToList();
            switch (device.AccessType)
            {
                case DeviceAccessType.DeviceId:
                    // In the DeviceId case only the sentinels replace this value; a resolved
                    // device keeps the caller's id while its cached addresses are copied alongside
                    // it.
                    deviceId = device.DeviceAccess;
                    var longId = 0L;
                    // Device ids must parse as a 64-bit integer; anything else, including
                    // overflow, is treated as invalid rather than unknown.
                    if (!long.TryParse(device.DeviceAccess, out longId))
                    {
                        deviceId = InvalidDeviceAccess;
                        Tracer.InfoMsg($"Passed DeviceId={device.DeviceAccess} was not a long");
                    }
                    else
                    {
                        var cachedDevice = this.deviceCache.GetDevice(longId);
                        if (cachedDevice == null)
                        {
                            deviceId = UnknownDeviceAccess;
                            Tracer.InfoMsg($"Passed DeviceId={device} could not be resolved to a cached device.");
                        }
                        else if (cachedDevice.Addressing == null)
                        {
                            deviceId = InvalidDeviceAccess;
                            Tracer.ErrorMsg($"Passed DeviceId={longId} resolved to a cached device with no stored addressing info.");
                        }
                        else
                        {
                            if (!string.IsNullOrEmpty(cachedDevice.Addressing.HostName))
                            {
                                hostname = cachedDevice.Addressing.HostName;
                            }

                            if (!string.IsNullOrEmpty(cachedDevice.Addressing.IPAddress))
                            {
                                ipv4 = cachedDevice.Addressing.IPAddress;
                            }

                            if (!string.IsNullOrEmpty(cachedDevice.Addressing.IPv6Address))
                            {
                                ipv6 = cachedDevice.Addressing.IPv6Address;
                            }
                        }
                    }
                    break;
                case DeviceAccessType.HostName:
                    // Only a syntactically valid DNS name is looked up. An IP literal passed as a
                    // host name is therefore invalid here, not unknown.
                    if (Uri.CheckHostName(device.DeviceAccess) == UriHostNameType.Dns)
                    {
                        // Host-name matching ignores case, unlike the IPv4 and IPv6 matches below,
                        // which compare exact strings.
                        if (cachedDevices.Any(d => d?.Addressing?.HostName?.ToUpperInvariant() == device.DeviceAccess.ToUpperInvariant()))
                        {
                            hostname = device.DeviceAccess;
                        }
                        else
                        {
                            hostname = UnknownDeviceAccess;
                            Tracer.InfoMsg($"Passed HostName={device.DeviceAccess} was not a known HostName.");
                        }
                    }
                    else
                    {
                        hostname = InvalidDeviceAccess;
                        Tracer.InfoMsg($"Passed HostName={device.DeviceAccess} was not a valid HostName.");
                    }
                    break;
                case DeviceAccessType.IPv4Address:
                    if (Uri.CheckHostName(device.DeviceAccess) == UriHostNameType.IPv4)
                    {
                        // Exact string match, so an equivalent address written differently, such
                        // as one with leading zeros, is reported as unknown.
                        if (cachedDevices.Any(d => d?.Addressing?.IPAddress == device.DeviceAccess))
                        {
                            ipv4 = device.DeviceAccess;
                        }
                        else
                        {
                            ipv4 = UnknownDeviceAccess;
                            Tracer.InfoMsg($"Passed IPv4Address={device.DeviceAccess} was not a known IPv4Address.");
                        }
                    }
                    else
                    {
                        ipv4 = InvalidDeviceAccess;
                        Tracer.InfoMsg($"Passed IPv4Address={device.DeviceAccess} was not a valid IPv4Address.");
                    }
                    break;
                case DeviceAccessType.IPv6Address:
                    if (Uri.CheckHostName(device.DeviceAccess) == UriHostNameType.IPv6)
                    {
                        if (cachedDevices.Any(d => d?.Addressing?.IPv6Address == device.DeviceAccess))
                        {
                            ipv6 = device.DeviceAccess;
                        }
                        else
                        {
                            ipv6 = UnknownDeviceAccess;
                            Tracer.InfoMsg($"Passed IPv6Address={device.DeviceAccess} was not a known IPv6Address.");
                        }
                    }
                    else
                    {
                        ipv6 = InvalidDeviceAccess;
                        Tracer.InfoMsg($"Passed IPv6Address={device.DeviceAccess} was not a valid IPv6Address.");
                    }
                    break;
                default:
                    Tracer.ErrorMsg($"Unknown AccessType={device.AccessType}");
                    return
                        new TestDeviceAccess(DeviceAccessType.DeviceId, InvalidDeviceAccess, null, null, null);
            }

            // Only the field for the requested access type is filled, unless access is by
            // DeviceId, where the cached addresses come along too.
            return new TestDeviceAccess(device.AccessType, deviceId, ipv4, ipv6, hostname);
        }
    }
}
