/*
 * Wraps a network-library credential object and exposes its device passwords, user names, SNMP
 * community names, SNMP v3 settings and TLS options as public properties. Most properties read and
 * write straight through to that wrapped object. The fallback flag is kept only in this class. The
 * private converters translate the public SNMP v3 protocol enums to and from the library's enums.
 * Equality, hashing and the copy constructor all work from the same property values, while
 * SetSnmpAccessStatuses turns authentication responses into the library's per-channel credential
 * status values.
 */
using System;
using System.Collections.Generic;

namespace MelteRo
{
    public class DeviceCredentials
    {
        /// <summary>
        /// Held only here and never passed to the wrapped library object, so the copy constructor,
        /// Equals, == and GetHashCode each read it separately from the delegated properties.
        /// </summary>
        private bool bFallbackToPublic;
        /// <summary>
        /// Backing store for every property except EnablePublicFallback; readonly, so one instance
        /// lasts for this object's whole lifetime and setters change its contents rather than
        /// replace it.
        /// </summary>
        private readonly EapNetworkLib.NetLibDeviceCredentials deviceCredentials;

        #region SNMP v3 Convert Functions

        /// <summary>
        /// Maps by case name rather than numeric cast, so the two enums do not need matching
        /// numbers. A value outside the five named members, such as
        /// (SnmpV3AuthenticationProtocolType)7, falls to the default branch and becomes the
        /// library's SHA.
        /// </summary>
        private EapNetworkLib.NetLibDeviceCredentials.SnmpV3AuthenticationProtocolType SnmpV3AuthenticationToNetLib(
            DeviceCredentials.SnmpV3AuthenticationProtocolType protocol)
        {
            switch (protocol)
            {
                case SnmpV3AuthenticationProtocolType.MD5:
                    return EapNetworkLib.NetLibDeviceCredentials.SnmpV3AuthenticationProtocolType.MD5;
                case SnmpV3AuthenticationProtocolType.SHA:
                    return EapNetworkLib.NetLibDeviceCredentials.SnmpV3AuthenticationProtocolType.SHA;
                case SnmpV3AuthenticationProtocolType.SHA256:
                    return EapNetworkLib.NetLibDeviceCredentials.SnmpV3AuthenticationProtocolType.SHA256;
                case SnmpV3AuthenticationProtocolType.SHA384:
                    return EapNetworkLib.NetLibDeviceCredentials.SnmpV3AuthenticationProtocolType.SHA384;
                case SnmpV3AuthenticationProtocolType.SHA512:
                    return EapNetworkLib.NetLibDeviceCredentials.SnmpV3AuthenticationProtocolType.SHA512;
                default:
                    return EapNetworkLib.NetLibDeviceCredentials.SnmpV3AuthenticationProtocolType.SHA;
            }
        }

        /// <summary>
        /// Inverse of SnmpV3AuthenticationToNetLib; the five named values round-trip unchanged, and
        /// any library value not listed reads back as SHA.
        /// </summary>
        private SnmpV3AuthenticationProtocolType SnmpV3AuthenticationFromNetLib(
            EapNetworkLib.NetLibDeviceCredentials.SnmpV3AuthenticationProtocolType protocol)
        {
            switch (protocol)
            {
                case EapNetworkLib.NetLibDeviceCredentials.SnmpV3AuthenticationProtocolType.MD5:
                    return SnmpV3AuthenticationProtocolType.MD5;
                case EapNetworkLib.NetLibDeviceCredentials.SnmpV3AuthenticationProtocolType.SHA:
                    return SnmpV3AuthenticationProtocolType.SHA;
                case EapNetworkLib.NetLibDeviceCredentials.SnmpV3AuthenticationProtocolType.SHA256:
                    return SnmpV3AuthenticationProtocolType.SHA256;
                case EapNetworkLib.NetLibDeviceCredentials.SnmpV3AuthenticationProtocolType.SHA384:
                    return SnmpV3AuthenticationProtocolType.SHA384;
                case EapNetworkLib.NetLibDeviceCredentials.SnmpV3AuthenticationProtocolType.SHA512:
                    return SnmpV3AuthenticationProtocolType.SHA512;
                default:
                    return SnmpV3AuthenticationProtocolType.SHA;
            }
        }

        /// <summary>
        /// Name-based mapping like the authentication converter; any value other than DES, AES or
        /// AES256 is sent to the library as AES.
        /// </summary>
        private EapNetworkLib.NetLibDeviceCredentials.SnmpV3PrivacyProtocolType SnmpV3PrivacyToNetLib(
            DeviceCredentials.SnmpV3PrivacyProtocolType protocol)
        {
            switch (protocol)
            {
                case SnmpV3PrivacyProtocolType.DES:
                    return EapNetworkLib.NetLibDeviceCredentials.SnmpV3PrivacyProtocolType.DES;
                case SnmpV3PrivacyProtocolType.AES:
                    return EapNetworkLib.NetLibDeviceCredentials.SnmpV3PrivacyProtocolType.AES;
                case SnmpV3PrivacyProtocolType.AES256:
                    return EapNetworkLib.NetLibDeviceCredentials.SnmpV3PrivacyProtocolType.AES256;
                default:
                    return EapNetworkLib.NetLibDeviceCredentials.SnmpV3PrivacyProtocolType.AES;
            }
        }

        /// <summary>
        /// Inverse of SnmpV3PrivacyToNetLib; an unlisted library value reads back as AES.
        /// </summary>
        private SnmpV3PrivacyProtocolType SnmpV3PrivacyFromNetLib(
            EapNetworkLib.NetLibDeviceCredentials.SnmpV3PrivacyProtocolType protocol)
        {
            switch (protocol)
            {
                case EapNetworkLib.NetLibDeviceCredentials.SnmpV3PrivacyProtocolType.DES:
                    return SnmpV3PrivacyProtocolType.DES;
                case EapNetworkLib.NetLibDeviceCredentials.SnmpV3PrivacyProtocolType.AES:
                    return SnmpV3PrivacyProtocolType.AES;
                case EapNetworkLib.NetLibDeviceCredentials.SnmpV3PrivacyProtocolType.AES256:
                    return SnmpV3PrivacyProtocolType.AES256;
                default:
                    return SnmpV3PrivacyProtocolType.AES;
            }
        }

        #endregion

        /// <summary>
        /// Starts with a fresh library object and the fallback flag at its default of false.
        /// </summary>
        public DeviceCredentials()
        {
            deviceCredentials = new EapNetworkLib.NetLibDeviceCredentials();
        }

        /// <summary>
        /// A null source gives the same state as the parameterless constructor. Otherwise the
        /// fallback flag is copied and a new library object is built from the source's library
        /// object, so the new instance never holds the source's wrapped reference.
        /// </summary>
        public DeviceCredentials(DeviceCredentials creds)
        {
            if (creds == null)
            {
                deviceCredentials = new EapNetworkLib.NetLibDeviceCredentials();
            }
            else
            {
                bFallbackToPublic = creds.bFallbackToPublic;
                deviceCredentials = new EapNetworkLib.NetLibDeviceCredentials(creds.deviceCredentials);
            }
        }

        /// <summary>
        /// Returns the wrapped instance itself, so changes made through it show up in this object's
        /// properties and equality.
        /// </summary>
        internal EapNetworkLib.NetLibDeviceCredentials NetworkLibraryCredentials
        {
            get { return deviceCredentials; }
        }

        #region DeviceCredentials properties
        public string BootLoaderPassword
        {
            get { return deviceCredentials.BootLoaderPassword; }
            set { deviceCredentials.BootLoaderPassword = value; }
        }

        public string CryptoDiskPassword
        {
            get { return deviceCredentials.CryptoDiskPassword; }
            set { deviceCredentials.CryptoDiskPassword = value; }
        }

        public string FileSystemPassword
        {
            get { return deviceCredentials.FileSystemPassword; }
            set { deviceCredentials.FileSystemPassword = value; }
        }

        public string OAuthToken
        {
            get { return deviceCredentials.OAuthToken; }
            set { deviceCredentials.OAuthToken = value; }
        }

        public string PjlPassword
        {
            get { return deviceCredentials.PjlPassword; }
            set { deviceCredentials.PjlPassword = value; }
        }

        public string RemoteConfigPassword
        {
            get { return deviceCredentials.RemoteConfigPassword; }
            set { deviceCredentials.RemoteConfigPassword = value; }
        }

        /// <summary>
        /// Despite the "Get" name, this reads and writes the library's read-only community name.
        /// </summary>
        public string SnmpGetCommunityName
        {
            get { return deviceCredentials.SnmpReadCommunityName; }
            set { deviceCredentials.SnmpReadCommunityName = value; }
        }

        /// <summary>
        /// Backed by the library's read-write community name.
        /// </summary>
        public string SnmpSetCommunityName
        {
            get { return deviceCredentials.SnmpReadWriteCommunityName; }
            set { deviceCredentials.SnmpReadWriteCommunityName = value; }
        }

        public string AdminUserName
        {
            get { return deviceCredentials.AdminUserName; }
            set { deviceCredentials.AdminUserName = value; }
        }

        public string AdminPassword
        {
            get { return deviceCredentials.AdminPassword; }
            set { deviceCredentials.AdminPassword = value; }
        }

        public string WebServicesUserName
        {
            get { return deviceCredentials.WebServicesUserName; }
            set { deviceCredentials.WebServicesUserName = value; }
        }

        public string WebServicesPassword
        {
            get { return deviceCredentials.WebServicesPassword; }
            set { deviceCredentials.WebServicesPassword = value; }
        }

        public string SnmpV3Username
        {
            get { return deviceCredentials.SnmpV3Username; }
            set { deviceCredentials.SnmpV3Username = value; }
        }

        /// <summary>
        /// Read-only; the library object works out the value from its own SNMP v3 fields.
        /// </summary>
        public bool HasSnmpV3Credentials
        {
            get { return deviceCredentials.HasSnmpV3Credentials; }
        }

        /// <summary>
        /// Only this property lives in bFallbackToPublic instead of the library object.
        /// </summary>
        public bool EnablePublicFallback
        {
            get { return bFallbackToPublic; }
            set { bFallbackToPublic = value; }
        }

        public string SnmpV3AuthenticationPassword
        {
            get { return deviceCredentials.SnmpV3AuthenticationPassword; }
            set { deviceCredentials.SnmpV3AuthenticationPassword = value; }
        }

        /// <summary>
        /// Both directions go through the converters, so storing an unnamed enum value stores SHA,
        /// and reading back gives SHA.
        /// </summary>
        public SnmpV3AuthenticationProtocolType SnmpV3AuthenticationProtocol
        {
            get { return SnmpV3AuthenticationFromNetLib(deviceCredentials.SnmpV3AuthenticationProtocol); }
            set { deviceCredentials.SnmpV3AuthenticationProtocol = SnmpV3AuthenticationToNetLib(value); }
        }
        public string SnmpV3PrivacyPassword
        {
            get { return deviceCredentials.SnmpV3PrivacyPassword; }
            set { deviceCredentials.SnmpV3PrivacyPassword = value; }
        }

        /// <summary>
        /// Same converter round trip as the authentication protocol; an unnamed value is stored and
        /// read back as AES.
        /// </summary>
        public SnmpV3PrivacyProtocolType SnmpV3PrivacyProtocol
        {
            get { return SnmpV3PrivacyFromNetLib(deviceCredentials.SnmpV3PrivacyProtocol); }
            set { deviceCredentials.SnmpV3PrivacyProtocol = SnmpV3PrivacyToNetLib(value); }
        }

        public string SnmpV3ContextName
        {
            get { return deviceCredentials.SnmpV3ContextName; }
            set { deviceCredentials.SnmpV3ContextName = value; }
        }

        public bool RequireValidTLSCertificate
        {
            get { return deviceCredentials.RequireValidTLSCertificate; }
            set { deviceCredentials.RequireValidTLSCertificate = value; }
        }

        /// <summary>
        /// The setter stores a new list copied from the argument, so later changes to the caller's
        /// list are not seen; null is stored as an empty list.
        /// </summary>
        public List<string> SubjectAlternativeNames
        {
            get { return deviceCredentials.SubjectAlternativeNames; }
            set { deviceCredentials.SubjectAlternativeNames = value != null ? new List<string>(value) : new List<string>();}
        }
        #endregion

        /// <summary>
        /// Updates four library status fields in one call. The two read responses and the SNMP v3
        /// response use the read mapping (Reading, NotReading or Untried), and only the read-write
        /// "write" response uses the write mapping (Writing, NotWriting or Untried).
        /// </summary>
        public void SetSnmpAccessStatuses(DeviceAuthenticationResponse authenticationResponse)
        {
            deviceCredentials.SnmpV1V2ReadStatus = GetFromReadAccessAuthResponse(authenticationResponse.SnmpV1ReadResponse);
            deviceCredentials.SnmpV1V2ReadWriteReadStatus = GetFromReadAccessAuthResponse(authenticationResponse.SnmpV1ReadWriteReadResponse);
            deviceCredentials.SnmpV1V2ReadWriteWriteStatus = GetFromWriteAccessAuthResponse(authenticationResponse.SnmpV1ReadWriteWriteResponse);
            deviceCredentials.SnmpV3Status = GetFromReadAccessAuthResponse(authenticationResponse.SnmpV3Response);
        }

        /// <summary>
        /// Updates only the read-write write status, leaving the other three status fields as they
        /// were.
        /// </summary>
        public void SetSnmpReadWriteWriteStatus(CredentialAuthenticationResponse authenticationResponse)
        {
            deviceCredentials.SnmpV1V2ReadWriteWriteStatus = GetFromWriteAccessAuthResponse(authenticationResponse);
        }

        /// <summary>
        /// Success gives Reading; Failed, TimedOut and Disabled all give NotReading; None and any
        /// other value fall out of the switch to Untried.
        /// </summary>
        private EapNetworkLib.NetLibDeviceCredentials.NetLibCredentialStatus GetFromReadAccessAuthResponse(
            CredentialAuthenticationResponse authenticationResponse)
        {
            switch (authenticationResponse)
            {
                case CredentialAuthenticationResponse.Success:
                    return EapNetworkLib.NetLibDeviceCredentials.NetLibCredentialStatus.Reading;
                case CredentialAuthenticationResponse.Failed:
                case CredentialAuthenticationResponse.TimedOut:
                case CredentialAuthenticationResponse.Disabled:
                    return EapNetworkLib.NetLibDeviceCredentials.NetLibCredentialStatus.NotReading;
                case CredentialAuthenticationResponse.None:
                default:
                    break;
            }

            return EapNetworkLib.NetLibDeviceCredentials.NetLibCredentialStatus.Untried;
        }

        /// <summary>
        /// Same shape as the read mapping but gives the write statuses: Success gives Writing, the
        /// three failure kinds give NotWriting, and everything else gives Untried.
        /// </summary>
        private EapNetworkLib.NetLibDeviceCredentials.NetLibCredentialStatus GetFromWriteAccessAuthResponse(
            CredentialAuthenticationResponse authenticationResponse)
        {
            switch (authenticationResponse)
            {
                case CredentialAuthenticationResponse.Success:
                    return EapNetworkLib.NetLibDeviceCredentials.NetLibCredentialStatus.Writing;
                case CredentialAuthenticationResponse.Failed:
                case CredentialAuthenticationResponse.TimedOut:
                case CredentialAuthenticationResponse.Disabled:
                    return EapNetworkLib.NetLibDeviceCredentials.NetLibCredentialStatus.NotWriting;
                case CredentialAuthenticationResponse.None:
                default:
                    break;
            }

            return EapNetworkLib.NetLibDeviceCredentials.NetLibCredentialStatus.Untried;
        }

        /// <summary>
        /// MD5 is explicitly 0, so default(SnmpV3AuthenticationProtocolType) is MD5 and the rest
        /// run 1 to 4 in order.
        /// </summary>
        public enum SnmpV3AuthenticationProtocolType
        {
            MD5 = 0,
            SHA,
            SHA256,
            SHA384,
            SHA512
        }

        /// <summary>
        /// DES is 0, so an uninitialised value of this type is DES, followed by AES = 1 and AES256
        /// = 2.
        /// </summary>
        public enum SnmpV3PrivacyProtocolType
        {
            DES = 0,
            AES,
            AES256
        }

        /// <summary>
        /// ReferenceEquals is used instead of == for the null checks because == on
        /// DeviceCredentials would call this operator again and recurse. Two nulls are equal, and
        /// exactly one null is unequal.
        /// </summary>
        public static bool operator ==(DeviceCredentials credentials, DeviceCredentials otherCredentials)
        {
            if (ReferenceEquals(credentials, otherCredentials))
            {
                return true;
            }
            if (ReferenceEquals(credentials, null) || ReferenceEquals(otherCredentials, null))
            {
                return false;
            }
            // Compares the five bool and enum members first, then fifteen string credentials
            // through CompareStringCredential, and && stops at the first mismatch.
            // SubjectAlternativeNames and the SNMP status fields do not take part. The enum
            // members are compared after conversion, so two library values that both read back as
            // SHA count as equal.
            return credentials.EnablePublicFallback == otherCredentials.EnablePublicFallback &&
                credentials.HasSnmpV3Credentials == otherCredentials.HasSnmpV3Credentials &&
                credentials.RequireValidTLSCertificate == otherCredentials.RequireValidTLSCertificate &&
                credentials.SnmpV3AuthenticationProtocol == otherCredentials.SnmpV3AuthenticationProtocol &&
                credentials.SnmpV3PrivacyProtocol == otherCredentials.SnmpV3PrivacyProtocol &&
                CompareStringCredential(credentials.AdminPassword, otherCredentials.AdminPassword) &&
                CompareStringCredential(credentials.AdminUserName, otherCredentials.AdminUserName) &&
                CompareStringCredential(credentials.WebServicesUserName, otherCredentials.WebServicesUserName) &&
                CompareStringCredential(credentials.WebServicesPassword, otherCredentials.WebServicesPassword) &&
                CompareStringCredential(credentials.BootLoaderPassword, otherCredentials.BootLoaderPassword) &&
                CompareStringCredential(credentials.CryptoDiskPassword, otherCredentials.CryptoDiskPassword) &&
                CompareStringCredential(credentials.FileSystemPassword, otherCredentials.FileSystemPassword) &&
                CompareStringCredential(credentials.PjlPassword, otherCredentials.PjlPassword) &&
                CompareStringCredential(credentials.RemoteConfigPassword, otherCredentials.RemoteConfigPassword) &&
                CompareStringCredential(credentials.SnmpGetCommunityName, otherCredentials.SnmpGetCommunityName) &&
                CompareStringCredential(credentials.SnmpSetCommunityName, otherCredentials.SnmpSetCommunityName) &&
                CompareStringCredential(credentials.SnmpV3AuthenticationPassword, otherCredentials.SnmpV3AuthenticationPassword) &&
                CompareStringCredential(credentials.SnmpV3ContextName, otherCredentials.SnmpV3ContextName) &&
                CompareStringCredential(credentials.SnmpV3PrivacyPassword, otherCredentials.SnmpV3PrivacyPassword) &&
                CompareStringCredential(credentials.SnmpV3Username, otherCredentials.SnmpV3Username);
        }

        /// <summary>
        /// Defined through == so the two operators cannot disagree.
        /// </summary>
        public static bool operator !=(DeviceCredentials credentials, DeviceCredentials otherCredentials)
        {
            return !(credentials == otherCredentials);
        }

        public override bool Equals(object obj)
        {
            DeviceCredentials other = obj as DeviceCredentials;
            // other != null goes through the overloaded operator, which returns at its
            // ReferenceEquals checks without comparing members. The member list matches ==, so
            // Equals and == give the same answer for two non-null instances.
            return other != null &&
                EnablePublicFallback == other.EnablePublicFallback &&
                HasSnmpV3Credentials == other.HasSnmpV3Credentials &&
                RequireValidTLSCertificate == other.RequireValidTLSCertificate &&
                SnmpV3AuthenticationProtocol == other.SnmpV3AuthenticationProtocol &&
                SnmpV3PrivacyProtocol == other.SnmpV3PrivacyProtocol &&
                CompareStringCredential(AdminPassword, other.AdminPassword) &&
                CompareStringCredential(AdminUserName, other.AdminUserName) &&
                CompareStringCredential(WebServicesPassword, other.WebServicesPassword) &&
                CompareStringCredential(WebServicesUserName, other.WebServicesUserName) &&
                CompareStringCredential(BootLoaderPassword, other.BootLoaderPassword) &&
                CompareStringCredential(CryptoDiskPassword, other.CryptoDiskPassword) &&
                CompareStringCredential(FileSystemPassword, other.FileSystemPassword) &&
                CompareStringCredential(PjlPassword, other.PjlPassword) &&
                CompareStringCredential(RemoteConfigPassword, other.RemoteConfigPassword) &&
                CompareStringCredential(SnmpGetCommunityName, other.SnmpGetCommunityName) &&
                CompareStringCredential(SnmpSetCommunityName, other.SnmpSetCommunityName) &&
                CompareStringCredential(SnmpV3AuthenticationPassword, other.SnmpV3AuthenticationPassword) &&
                CompareStringCredential(SnmpV3ContextName, other.SnmpV3ContextName) &&
                CompareStringCredential(SnmpV3PrivacyPassword, other.SnmpV3PrivacyPassword) &&
                CompareStringCredential(SnmpV3Username, other.SnmpV3Username);
        }

        public override int GetHashCode()
        {
            // Each step multiplies by 691 and adds one member's hash inside unchecked, so overflow
            // wraps instead of throwing. Example: the first step with fallback true gives 2111 *
            // 691 + 1 = 1,458,702. Null strings add 0, and the order of the steps changes the
            // result.
            var hash = 2111;
            unchecked
            {
                hash = (hash * 691) + EnablePublicFallback.GetHashCode();
                hash = (hash * 691) + HasSnmpV3Credentials.GetHashCode();
                hash = (hash * 691) + RequireValidTLSCertificate.GetHashCode();
                hash = (hash * 691) + (AdminPassword?.GetHashCode() ?? 0);
                hash = (hash * 691) + (AdminUserName?.GetHashCode() ?? 0);
                hash = (hash * 691) + (WebServicesPassword?.GetHashCode() ?? 0);
                hash = (hash * 691) + (WebServicesUserName?.GetHashCode() ?? 0);
                hash = (hash * 691) + (BootLoaderPassword?.GetHashCode() ?? 0);
                hash = (hash * 691) + (CryptoDiskPassword?.GetHashCode() ?? 0);
                hash = (hash * 691) + (FileSystemPassword?.GetHashCode() ?? 0);
                hash = (hash * 691) + (PjlPassword?.GetHashCode() ?? 0);
                hash = (hash * 691) + (RemoteConfigPassword?.GetHashCode() ?? 0);
                hash = (hash * 691) + (SnmpGetCommunityName?.GetHashCode() ?? 0);
                hash = (hash * 691) + (SnmpSetCommunityName?.GetHashCode() ?? 0);
                hash = (hash * 691) + (SnmpV3AuthenticationPassword?.GetHashCode() ?? 0);
                hash = (hash * 691) + SnmpV3AuthenticationProtocol.GetHashCode();
                hash = (hash * 691) + (SnmpV3ContextName?.GetHashCode() ?? 0);
                hash = (hash * 691) + (SnmpV3PrivacyPassword?.GetHashCode() ?? 0);
                hash = (hash * 691) + SnmpV3PrivacyProtocol.GetHashCode();
                hash = (hash * 691) + (SnmpV3Username?.GetHashCode() ?? 0);
            }

            return hash;
        }

        /// <summary>
        /// Lists only the three bool flags. No password, user name or community string appears in
        /// the output.
        /// </summary>
        public override string ToString()
        {
            return "DeviceCredentials: " +
                $"EnabledPublicFallback={EnablePublicFallback}, " +
                $"{nameof(HasSnmpV3Credentials)}={HasSnmpV3Credentials}, " +
                $"{nameof(RequireValidTLSCertificate)}={RequireValidTLSCertificate}";
        }

        /// <summary>
        /// Culture-invariant, case-sensitive match. Two null values match, a null first value never
        /// matches a non-null second value, and a non-null first value never matches a null second value.
        /// </summary>
        private static bool CompareStringCredential(string thisCredential, string otherCredential)
        {
            // Covers the case where thisCredential is null: the result is true only if the other
            // value is also null. For a non-null first value, the next branch replaces it, so
            // ("a", null) ends up false from string.Equals.
            bool credentialsAreEqual = otherCredential == null;
            if (thisCredential != null)
            {
                credentialsAreEqual = thisCredential.Equals(otherCredential, StringComparison.InvariantCulture);
            }
            return credentialsAreEqual;
        }
    }
}
