using Diag = IXVEVO.Ralvidor.Common.Diagnostic;
using IXVEVO.Ralvidor.Common.Diagnostic;
using IXVEVO.Ralvidor.Common.Api.Proxy;
using EapCommon = IXVEVO.Ralvidor.Common;
using IXVEVO.Ralvidor.Common.Utility;
using MelteRo;
using System.Net;
using DeviceRequest = IXVEVO.Ralvidor.Common.Api.Proxy.DeviceRequest;

namespace IXVEVO.Ralvidor.Connector.Ext.DeviceComm
{
    /// <summary>
    /// Builds DeviceAccess objects for the device library from a request and optional stored
    /// credentials, and rejects devices without a usable address.
    /// </summary>
    public class EapDeviceUtility : IEapDeviceUtility
    {
        private static readonly EapCommon.Diagnostic.ITracer Tracer = Diag.InstrumentationFactory.CreateTracer(typeof(EapDeviceUtility));

        /// <summary>
        /// Without stored credentials the device is reached with only an SNMP read community of
        /// "public"; every other credential stays at the library default.
        /// </summary>
        public DeviceAccess CreateDeviceAccess(DeviceRequest request)
        {
            Guard.ArgumentNotNull(request, nameof(request));

            var eapCredentials = new MelteRo.DeviceCredentials
            {
                SnmpGetCommunityName = "public"
            };

            return CreateDeviceAccess(request, eapCredentials);
        }

        public DeviceAccess CreateDeviceAccess(DeviceRequest request, Ralvidor.Common.Api.Proxy.DeviceCredentials credentials)
        {
            // The guard reports the parameter as "requestData", not "request".
            Guard.ArgumentNotNull(request, "requestData");
            Guard.ArgumentNotNull(credentials, nameof(credentials));

            var eapCredentials = CreateCredentials(credentials);
            return CreateDeviceAccess(request, eapCredentials);
        }

        /// <summary>
        /// Both public overloads end here, so address validation and the cookie rule apply whatever
        /// credentials were used.
        /// </summary>
        private static DeviceAccess CreateDeviceAccess(DeviceRequest request, MelteRo.DeviceCredentials eapCredentials)
        {
            Guard.ArgumentNotNull(request, nameof(request));
            Guard.ArgumentNotNull(request.DeviceIdentifier, nameof(request.DeviceIdentifier));

            Tracer.DebugMsg("CreateDeviceAccess: Creating device access, addressType=" + request?.DeviceIdentifier?.Addressing?.AddressType + ", address=" + request?.DeviceIdentifier?.Addressing?.Address);

            // Throws EapDeviceException before a DeviceAccess is built, so a device with no usable
            // address never reaches the library.
            ValidateNetworkAddress(request?.DeviceIdentifier?.Addressing);

            var deviceAccess = new DeviceAccess(request?.DeviceIdentifier?.Addressing?.Address, eapCredentials);

            // The cookie carries the device id only when an identity is known; otherwise it is
            // left unset.
            if (request?.DeviceIdentifier?.DeviceIdentity != null)
            {
                deviceAccess.Cookie = request.DeviceIdentifier.DeviceIdentity.DeviceId;
            }

            return deviceAccess;
        }

        /// <summary>
        /// Returns null for null input. Each field is copied only when non-empty, so blank stored
        /// values leave the library defaults in place instead of overwriting them with empty
        /// strings.
        /// </summary>
        public MelteRo.DeviceCredentials CreateCredentials(Ralvidor.Common.Api.Proxy.DeviceCredentials commonCredentials)
        {
            if (commonCredentials == null)
            {
                return null;
            }

            var eapCredentials = new MelteRo.DeviceCredentials();

            if (!string.IsNullOrEmpty(commonCredentials.OAuthCredentials?.Token))
            {
                eapCredentials.OAuthToken = commonCredentials.OAuthCredentials.Token;
            }

            if (!string.IsNullOrEmpty(commonCredentials.SnmpV1V2Read?.Password))
            {
                eapCredentials.SnmpGetCommunityName = commonCredentials.SnmpV1V2Read.Password;
            }

            if (!string.IsNullOrEmpty(commonCredentials.SnmpV1V2ReadWrite?.Password))
            {
                eapCredentials.SnmpSetCommunityName = commonCredentials.SnmpV1V2ReadWrite.Password;
            }

            if (!string.IsNullOrEmpty(commonCredentials.Admin?.UserName))
            {
                eapCredentials.AdminUserName = commonCredentials.Admin.UserName;
            }

            if (!string.IsNullOrEmpty(commonCredentials?.PjlPassword?.Password))
            {
                eapCredentials.PjlPassword = commonCredentials.PjlPassword.Password;
            }

            if (!string.IsNullOrEmpty(commonCredentials?.FileSystemPassword?.Password))
            {
                eapCredentials.FileSystemPassword = commonCredentials.FileSystemPassword.Password;
            }

            if (!string.IsNullOrEmpty(commonCredentials?.BootloaderPassword?.Password))
            {
                eapCredentials.BootLoaderPassword = commonCredentials.BootloaderPassword.Password;
            }

            if (!string.IsNullOrEmpty(commonCredentials.Admin?.Password))
            {
                eapCredentials.AdminPassword = commonCredentials.Admin.Password;
            }

            // The protocol types and the context name are always set once SnmpV3 is present, even
            // when the user name and passwords are empty; a null context becomes an empty string.
            if (commonCredentials.SnmpV3 != null)
            {
                if (!string.IsNullOrEmpty(commonCredentials.SnmpV3.UserName))
                {
                    eapCredentials.SnmpV3Username = commonCredentials.SnmpV3.UserName;
                }

                if (!string.IsNullOrEmpty(commonCredentials.SnmpV3.PrivacyPassword))
                {
                    eapCredentials.SnmpV3PrivacyPassword = commonCredentials.SnmpV3.PrivacyPassword;
                }

                if (!string.IsNullOrEmpty(commonCredentials.SnmpV3.AuthenticationPassword))
                {
                    eapCredentials.SnmpV3AuthenticationPassword = commonCredentials.SnmpV3.AuthenticationPassword;
                }

                eapCredentials.SnmpV3AuthenticationProtocol = EapTypeConvert.ConvertToEapAuthenticationProtocolType(commonCredentials.SnmpV3.AuthenticationProtocol);
                eapCredentials.SnmpV3PrivacyProtocol = EapTypeConvert.ConvertToEapPrivacyProtocolType(commonCredentials.SnmpV3.PrivacyProtocol);
                eapCredentials.SnmpV3ContextName = commonCredentials.SnmpV3.Context ?? "";
            }

            // Repeats the file system password copy above with the same value, so the result is
            // unchanged.
            if (!string.IsNullOrEmpty(commonCredentials.FileSystemPassword?.Password))
            {
                eapCredentials.FileSystemPassword = commonCredentials.FileSystemPassword.Password;
            }

            return eapCredentials;
        }

        /// <summary>
        /// An address must be non-blank. AddressType.Unspecified accepts any non-blank address.
        /// IPv4 and IPv6 check the separate IPAddress or IPv6Address field, not Address itself.
        /// Every other case logs all addressing fields and throws.
        /// </summary>
        public static void ValidateNetworkAddress(Addressing addressing)
        {
            Guard.ArgumentNotNull(addressing, nameof(addressing));

            AddressType addressType = addressing.AddressType;
            string address = addressing.Address;

            if (!string.IsNullOrWhiteSpace(address))
            {
                if (addressType == AddressType.Unspecified)
                {
                    return;
                }

                if (addressType == AddressType.IPv6 && IsValidIPv6Address(addressing.IPv6Address))
                {
                    return;
                }

                if (addressType == AddressType.IPv4 && IsValidIPv4Address(addressing.IPAddress))
                {
                    return;
                }
            }

            // Nulls are written out as "null" so that an empty field and a missing one look
            // different in the warning.
            string hostName = addressing.HostName == null ? "null" : addressing.HostName;
            string verifiedHostName = addressing.VerifiedHostName == null ? "null" : addressing.VerifiedHostName;
            string ipv6Address = addressing.IPv6Address == null ? "null" : addressing.IPv6Address;
            string ipAddress = addressing.IPAddress == null ? "null" : addressing.IPAddress;
            string useHostName = !addressing.UseHostName.HasValue ? "null" : addressing.UseHostName.ToString();

            Tracer.WarningMsg("No address found for device. HostName=" + hostName + ", VerifiedHostName=" + verifiedHostName + ", IPv6Address=" + ipv6Address + ", IPAddress=" + ipAddress + ", UseHostName=" + useHostName);
            throw new EapDeviceException("No IP address or hostname available for specified device.");
        }

        private static bool IsValidIPv4Address(string address)
        {
            // TryParse accepts both families, so the family check is what rejects an IPv6 string
            // here, and the check below rejects IPv4.
            return IPAddress.TryParse(address, out IPAddress ip) && ip.AddressFamily == System.Net.Sockets.AddressFamily.InterNetwork;
        }

        private static bool IsValidIPv6Address(string address)
        {
            return IPAddress.TryParse(address, out IPAddress ip) && ip.AddressFamily == System.Net.Sockets.AddressFamily.InterNetworkV6;
        }
    }
}
