namespace IXVEVO.Ralvidor.Connector.Ext.DeviceAnnouncementListener
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Net;
    using System.Net.NetworkInformation;
    using System.Net.Sockets;
    using System.Threading.Tasks;
    using IXVEVO.Ralvidor.Common.Api.Proxy;
    using IXVEVO.Ralvidor.Common.Diagnostic;
    using IXVEVO.Ralvidor.Common.Plugins;
    using DeviceItemOperation = IXVEVO.Ralvidor.Common.Api.Proxy.DeviceItemOperation;
    using IXVEVO.Ralvidor.Common.Utility;

    /// <summary>
    /// Builds announcement config items and works out which local address of this connector a
    /// device should use to reach it.
    /// </summary>
    public class DeviceAnnouncementUtility : IDeviceAnnouncementUtility
    {
        /// <summary>
        /// The instantiated implementation of IDomainNameResolution.
        /// </summary>
        private readonly IDomainNameResolution domainNameResolution;

        /// <summary>
        /// Shared by all instances; the ITracer is created once per type.
        /// </summary>
        private static readonly ITracer Tracer = InstrumentationFactory.CreateTracer(typeof(DeviceAnnouncementUtility));

        /// <summary>
        /// The device announcement config server item name string
        /// </summary>
        public const string DeviceAnnouncementConfigServer = "DeviceAnnouncementConfigServer";

        public const string DeviceAnnouncementEnable = "DeviceAnnouncementEnable";

        /// <summary>
        /// Initializes a new instance of the DeviceAnnouncementUtility class, and sets the internal IDomainNameResolution
        /// to the value injected in the constructor.
        /// </summary>
        /// <param name="domainNameResolution">Instance of IDomainNameResolution to use internally.</param>
        public DeviceAnnouncementUtility(IDomainNameResolution domainNameResolution)
        {
            Guard.ArgumentNotNull(domainNameResolution, nameof(domainNameResolution));

            this.domainNameResolution = domainNameResolution;
        }

        /// <summary>
        /// creates the list of config items for instant on if the daConfigServer is available
        /// otherwise return null
        /// </summary>
        /// <param name="daConfigServer">daConfigServer is the value of daconfigserver to be set on device
        /// If parameter is NULL, then null is returned
        /// </param>
        /// <returns>a list of config items appropriate for setting the config on the device or null
        /// </returns>
        public IList<ConfigItem> CreateInstantOnSetConfigItems(string daConfigServer)
        {
            // Returns null when daConfigServer is null, so callers must handle a null list as well
            // as an empty one.
            return BuildSetConfigItems(daConfigServer);
        }

        /// <summary>
        /// creates the list of config items for instant on. If daConfigServer is passed as null, then this will return
        /// null. If daConfigServer is passed, this will return
        /// config items to set device setting configuration and device config server.
        /// </summary>
        /// <param name="daConfigServer">DA server url.
        /// If parameter is NULL, then null is returned
        /// </param>
        /// <returns>a list of config items appropriate for setting the config on the device
        /// </returns>
        private static List<ConfigItem> BuildSetConfigItems(string daConfigServer)
        {
            // The enable item is always first; when a server is supplied the list holds exactly
            // two items, enable then server.
            var configItemsList = new List<ConfigItem>() {
                BuildDaEnableConfigItem()
            };

            // Null means no server is known, so nothing is sent, not even the enable item. An
            // empty string is not null and still yields both items.
            if (daConfigServer == null)
            {
                return null;
            }

            configItemsList.Add(BuildDaConfigServerConfigItem(daConfigServer));

            return configItemsList;
        }
        /// <summary>
        /// returns full qualified domain name for active adapter of the system to which, the connector is deployed
        /// </summary>
        /// <returns>full qualified domain name
        /// </returns>
        private string GetFullyQualifiedDomainName()
        {
            string fQDN;

            try
            {
                // Comes from the machine's network settings and may be empty when the host has no
                // domain suffix.
                var domainName = IPGlobalProperties.GetIPGlobalProperties().DomainName;
                fQDN = this.domainNameResolution.RetrieveHostName();

                // With no domain or no host name there is nothing to join, so the host name is
                // returned as it is, possibly null or empty.
                if (string.IsNullOrEmpty(domainName) || string.IsNullOrEmpty(fQDN))
                {
                    return fQDN;
                }

                // Example: host "srv1" and domain "corp.local" give "srv1.corp.local";
                // "srv1.corp.local" is left unchanged because it already ends with ".corp.local"
                // (case ignored).
                domainName = "." + domainName;

                if (!fQDN.EndsWith(domainName, StringComparison.OrdinalIgnoreCase))
                {
                    fQDN += domainName;
                }
            }
            catch (SocketException)
            {
                fQDN = string.Empty;
            }
            catch (NetworkInformationException)
            {
                fQDN = string.Empty;
            }

            return fQDN;
        }

        /// <summary>
        /// Retrieves hostname IP(s) via the DomainNameResolution object
        /// </summary>
        /// <param name="hostName">hostname for which to retrieve IP</param>
        /// <returns>IP addresses of nested device, null if none found</returns>
        private async Task<IPAddress[]> RetrieveIpAddressesAsync(string hostName)
        {
            try
            {
                // Only SocketException is caught here; other failures from the resolver reach the
                // caller.
                var ipAddresses = await this.domainNameResolution.RetrieveIPAddressesAsync(hostName);
                return ipAddresses;
            }
            catch (SocketException socketException)
            {
                Tracer.InfoMsg("CheckDnsWorkHandler.RetrieveIpAddressesAsync SocketException for {0} ", socketException, hostName);
                // Null, not an empty array, signals failure; callers test with ?. before using the
                // result.
                return null;
            }
        }

        /// <summary>
        ///  builds config item to set DA to Enabled
        /// </summary>
        /// <returns>daUserEnableName configitem-update enabled</returns>
        private static ConfigItem BuildDaEnableConfigItem()
        {
            return new ConfigItem()
            {
                Name = DeviceAnnouncementEnable,
                Operation = DeviceItemOperation.Replace,
                Value = "Enabled"
            };
        }

        /// <summary>
        /// builds config item to set DA config server
        /// </summary>
        /// <param name="daConfigServer">daConfigServer is the DA server url to be set</param>
        /// <returns>daconfigserver configitem to set the value daConfigServer</returns>
        private static ConfigItem BuildDaConfigServerConfigItem(string daConfigServer)
        {
            return new ConfigItem()
            {
                Name = DeviceAnnouncementConfigServer,
                Operation = DeviceItemOperation.Replace,
                Value = daConfigServer
            };
        }

        /// <summary>
        /// Gets the closest jamc ip address to the device based whether the device is ip network connected or not.
        ///
        /// If the device is ip network connected, this method will try using finding the local IP
        /// Endpoint using IPv4 to the devices passed in address, followed by IPv6 if there is no ipv4 address. 
        /// </summary>
        /// <param name="addressing">The object holding the different addressing for a device</param>
        /// <returns></returns>
        public async Task<string> GetJamcIPAsync(Addressing addressing)
        {
            if (addressing == null)
            {
                return null;
            }

            string jamcIP = null;

            // A device that is not network connected cannot be routed to, so the connector's own
            // resolved address is used instead.
            if (!addressing.IsNetworkConnectedDevice())
            {
                var internalJamcIP = await GetJamcIPAsync();
                jamcIP = internalJamcIP;
            }
            else if (!string.IsNullOrEmpty(addressing.IPAddress))
            {
                // IPAddress.Parse throws FormatException on a malformed address, and nothing here
                // catches it.
                jamcIP = GetLocalIPEndpoint(IPAddress.Parse(addressing.IPAddress));
            }
            else if (!string.IsNullOrEmpty(addressing.IPv6Address))
            {
                jamcIP = GetLocalIPEndpoint(IPAddress.Parse(addressing.IPv6Address));
            }
            else if (!string.IsNullOrEmpty(addressing.HostName) && addressing.HostName.Contains("."))
            {
                var internalJamcIP = await GetJamcIP(addressing.HostName);
                jamcIP = internalJamcIP;
            }
            else
            {
                Tracer.InfoMsg("Device doesn't have fully qualified hostname Hostname = {0}", null, addressing.HostName);
            }

            return jamcIP;
        }

        private async Task<string> GetJamcIPAsync()
        {
            var ipAddresses = await RetrieveIpAddressesAsync(GetFullyQualifiedDomainName());
            // Takes the first resolved address of this host, whatever its family; null if the
            // lookup failed or returned none.
            return ipAddresses?.FirstOrDefault()?.ToString();
        }

        private async Task<string> GetJamcIP(string hostName)
        {
            string jamcIp = null;
            IPAddress[] ipAddresses;

            // Unlike RetrieveIpAddressesAsync, every exception is caught here, so a bad host name
            // yields null.
            try
            {
                ipAddresses = await this.domainNameResolution.RetrieveIPAddressesAsync(hostName);
            }
            catch (Exception ex)
            {
                Tracer.ErrorMsg("Exception retrieving IPs for hostname={0}", ex, hostName);
                return null;
            }

            if (ipAddresses == null || ipAddresses.Length == 0)
            {
                return null;
            }

            // Stops at the first resolved address that has a local route; for example, an
            // unroutable IPv6 entry is skipped in favour of a following IPv4 entry.
            foreach (var ipAddress in ipAddresses)
            {
                jamcIp = GetLocalIPEndpoint(ipAddress);
                if (!string.IsNullOrEmpty(jamcIp))
                {
                    break;
                }
            }

            return jamcIp;
        }

        /// <summary>
        /// Checks device status update triggered successfully or not.
        /// </summary>
        /// <param name="response">device response state</param>
        /// <returns>
        /// true if the event was successfully send to device ,else false
        /// </returns>
        public bool CheckDeviceResponse(DeviceResponse response)
        {
            try
            {
                // Throws ArgumentNullException for a null response, which the catch below turns
                // into false.
                Guard.ArgumentNotNull(response, nameof(response));

                if (response.State?.Result == null)
                {
                    return false;
                }
                string result = response.State.Result;
                var resultStatus = result.TryParse<DeviceResultStatus>();

                // Only a result that parses to Success counts; unknown or unparsable text gives
                // false.
                return resultStatus == DeviceResultStatus.Success;
            }
            catch (ArgumentNullException ex)
            {
                Tracer.InfoMsg("CheckDeviceResponse has response as Null ", ex);
            }

            return false;
        }

        /// <summary>
        /// Returns the near end of the point to device Or null if there is an issue.
        /// </summary>
        /// <param name="deviceIP"></param>
        /// <returns></returns>
        public string GetLocalIPEndpoint(IPAddress deviceIP)
        {
            if (deviceIP == null)
            {
                return null;
            }
            Socket socket = null;
            // The port is irrelevant to the route lookup, so 0 is used.
            var remoteEndPoint = new IPEndPoint(deviceIP, 0);
            try
            {
                // Raw ICMP sockets are opened only so the routing query has a socket of the right
                // family. Opening them can need elevated rights; a failure shows up as
                // SocketException and gives null.
                if (deviceIP.AddressFamily == AddressFamily.InterNetworkV6)
                {
                    socket = new Socket(deviceIP.AddressFamily, SocketType.Raw, ProtocolType.IcmpV6);
                    socket.Bind(new IPEndPoint(IPAddress.IPv6Any, 0));
                }
                else if (deviceIP.AddressFamily == AddressFamily.InterNetwork)
                {
                    socket = new Socket(deviceIP.AddressFamily, SocketType.Raw, ProtocolType.Icmp);
                    socket.Bind(new IPEndPoint(IPAddress.Any, 0));
                }
                else
                {
                    // Only IPv4 and IPv6 are supported; other families give null without opening a
                    // socket.
                    return null;
                }

                var remoteSocketBytes = GetSocketAddressBytes(remoteEndPoint);
                // The buffer must be big enough for the largest address returned (IPv6 sockaddr,
                // 28 bytes), and GetEndPoint reads up to offset 24.
                var result = new byte[28]; // result size is always 28 bytes as per http://www.docs.devinfo.net/APIwin32/frames/iphlpapi-iphlpapi/af816f23-b49f-4c83-925e-956bae6310eb-full.htm
                socket.IOControl(IOControlCode.RoutingInterfaceQuery, remoteSocketBytes, result);

                var localEndPoint = GetEndPoint(result); // will return null if no address could be determined

                return localEndPoint?.Address?.ToString();
            }
            catch (SocketException ex)
            {
                Tracer.ErrorMsg("Exception getting local endpoint, deviceIP={0}", ex, deviceIP);
                return null;
            }
            finally
            {
                // Closed on every path, including the early return for an unknown family, where
                // socket is still null.
                socket?.Close();
            }
        }

        /// <summary>
        /// Copies the serialized sockaddr (family, port, address) into a plain array, the input
        /// form IOControl expects.
        /// </summary>
        private static byte[] GetSocketAddressBytes(EndPoint endPoint)
        {
            var socketAddress = endPoint.Serialize();
            var socketAddressBytes = new byte[socketAddress.Size];
            for (var i = 0; i < socketAddress.Size; ++i)
            {
                socketAddressBytes[i] = socketAddress[i];
            }
            return socketAddressBytes;
        }

        /// <summary>
        /// Try to get the end point of a bute array.
        ///
        /// See the following documentation for the IOControl RoutingInterfaceQuery:
        /// http://www.docs.devinfo.net/APIwin32/frames/iphlpapi-iphlpapi/af816f23-b49f-4c83-925e-956bae6310eb-full.htm
        /// </summary>
        /// <param name="socketAddrBytes"></param>
        /// <returns></returns>
        private static IPEndPoint GetEndPoint(byte[] socketAddrBytes)
        {
            IPEndPoint endPoint = null;

            const ushort AF_INET = 2;
            const ushort AF_INET6 = 23;

            var addressFamily = BitConverter.ToUInt16(socketAddrBytes, 0);
            if (addressFamily == AF_INET)
            {
                // The port is read in host byte order and is not used by callers; only the address
                // is.
                var port = BitConverter.ToUInt16(socketAddrBytes, 2); // first 2 octets are for the port
                // The IPAddress(long) constructor takes the four bytes in network order, so the
                // little-endian read keeps the dotted order, e.g. bytes 10,0,0,5 give 10.0.0.5.
                var address = new IPAddress(BitConverter.ToUInt32(socketAddrBytes, 4)); // next 4 octets are for an IPv4 address
                endPoint = new IPEndPoint(address, port);
            }
            else if (addressFamily == AF_INET6)
            {
                var addrBytes = new byte[16];                     // 16 octets are for IPv6 address
                var port = BitConverter.ToUInt16(socketAddrBytes, 2);             // first 2 octets are for the port
                // Offsets 4 to 7 hold the IPv6 flow info and are skipped; the scope id at 24 is
                // not used.
                Array.Copy(socketAddrBytes, 8, addrBytes, 0, 16); // from the 8th octet to the 24th octet is the address, so copy them to an array
                var address = new IPAddress(addrBytes);
                endPoint = new IPEndPoint(address, port);
            }
            else
            {
                AddressFamily actualAddressFamily;
                if (Enum.TryParse(addressFamily.ToString(), true, out actualAddressFamily))
                {
                    Tracer.ErrorMsg("Unsupported address family in byte array, (ushort)AddressFamily={0}, AddressFamily={1}", null, addressFamily, actualAddressFamily);
                }

                // Logged for every other family, even when it also matched a named AddressFamily
                // above.
                Tracer.ErrorMsg("Unknown address family in byte array, (ushort)AddressFamily={0}", null, addressFamily);
            }

            return endPoint;
        }
    }
}
