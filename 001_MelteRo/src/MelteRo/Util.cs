/*
 * Gathers shared constants: config item names, password-state markers, separators for flattened
 * list and dictionary values, certificate text markers, profiling, license and vendor strings. It
 * also defines a DeviceCredentials subclass with one method that changes a single SNMP credential
 * status.
 */
using MelteRo.Metadata;
using EapNetworkLib;
using Microsoft.IdentityModel.Tokens;

namespace MelteRo
{
	/// <summary>
	/// Constant definitions used to exposed ConfigItem names
	/// </summary>
	internal class Constants
	{
		/// <summary>
		/// Each name constant's value is its own name, so code that keys on these strings matches
		/// the config item ID text exactly.
		/// </summary>
		internal const string AdminPassword = "AdminPassword";
		internal const string AdminUsername = "AdminUsername";
		internal const string WebServicesPassword = "WebServicesPassword";
		internal const string WebServicesUserName = "WebServicesUserName";
		internal const string BootLoaderPassword = "BootLoaderPassword";
		internal const string CryptoDiskPassword = "CryptoDiskPassword";
		internal const string Disable = "disable";
		internal const string FileSystemPassword = "FileSystemPassword";
		internal const string HasSnmpV3Credentials = "HasSnmpV3Credentials";
		internal const string NotSet = "NOT_SET";
		/// <summary>
		/// This holds the same string as NotSet, so a NOT_SET value equals both constants.
		/// </summary>
		internal const string PasswordNotSet = "NOT_SET";
		internal const string PasswordSetUnknownMatch = "SET_UnknownMatch";
		internal const string PasswordSetMatch = "SET_Match";
		internal const string PasswordSetNoMatch = "SET_NoMatch";
		internal const string PjlPassword = "PjlPassword";
		internal const string RemoteConfigPassword = "RemoteConfigPassword";
		internal const string SnmpReadCommunityName = "SnmpReadCommunityName";
		internal const string SnmpReadWriteCommunityName = "SnmpReadWriteCommunityName";
		internal const string SnmpV3AuthenticationPassword = "SnmpV3AuthenticationPassword";
		internal const string SnmpV3AuthenticationAlgorithm = "SnmpV3AuthenticationAlgorithm";
		internal const string SnmpV3PrivacyPassword = "SnmpV3PrivacyPassword";
		internal const string SnmpV3PrivacyAlgorithm = "SnmpV3PrivacyAlgorithm";
		internal const string SnmpV3Username = "SnmpV3Username";
		internal const string SnmpV3ContextName = "SnmpV3ContextName";
		internal const string Read = "read";
		internal const string PjlNotSupported = "PjlNotSupported";
		internal const string SnmpReadWriteWriteCommunityName = "SnmpReadWriteWriteCommunityName";

		/// <summary>
		/// ConfigItem.TypedValue's setter splits any non-list value on this character before
		/// conversion. For example, "a|b|c" becomes a List&lt;object&gt; of three strings.
		/// </summary>
		internal const char StringListItemSeparator = '|';
		internal const char StringDictionaryKeyValueSeparator = ':';
		internal const char StringListCommaValueSeparator = ',';

		// used for certificate parsing
		internal const int TlsPort = 443;
		internal const string CertBeginHeader = "-----BEGIN CERTIFICATE-----";
		internal const string CertEndFooter = "-----END CERTIFICATE-----";

		// eAP Profiling Tool Parameter Constants:
		internal const string ErrorNullInput = "ERROR_NULL_INPUT";
		internal const string ErrorMissingParameter = "ERROR_MISSING_PARAMETER";

		internal const string GrantDate = "GrantDate";
		internal const string DurationInDays = "DurationInDays";
		internal const string Expired = "Expired";
		internal const string Active = "Active";

		internal const string ExpiryDate = "ExpiryDate";
		internal const string Status = "Status";
		internal const string DaysRemaining = "DaysRemaining";
		internal const string License = "License";
		internal const string DeviceDate = "deviceDate";

		// direct license keys
		internal const string LicenseId = "LicenseId";
		internal const string LicenseData = "LicenseData";
		internal const string LicenseType = "LicenseType";

		// vendor IDs
		internal const string Zebra = "Zebra";
		internal const string Canon = "Canon";
	}

	/// <summary>
	/// Because it is internal, it can still be reached from the Tests assembly through the
	/// InternalsVisibleTo attribute.
	/// </summary>
	internal class TestCredentials : DeviceCredentials
	{
		public void SetSnmpV1V2ReadWriteReadAccessStatus()
		{
			// This only sets the SNMP v1/v2 read-write read status on the inherited network
			// library credentials to Reading. No other credential field changes.
			NetworkLibraryCredentials.SnmpV1V2ReadWriteReadStatus = NetLibDeviceCredentials.NetLibCredentialStatus.Reading;
		}
	}
}
