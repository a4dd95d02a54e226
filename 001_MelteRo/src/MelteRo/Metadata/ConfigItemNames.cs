/*
 * Gathers the names of configuration items as public string constants, so callers name an item
 * through a checked field instead of retyping its literal. Most values repeat their field name
 * exactly. Where one setting exists in several variants, the value adds a hyphenated suffix such
 * as -Alerts, -DigitalSend, -Windows, -AddressBook or -Authentication, and the field name carries
 * that suffix without the hyphen. The class holds no state or behaviour. Because the members are
 * const, each value is fixed at compile time in every assembly that reads it.
 */
namespace MelteRo.Metadata
{
    /// <summary>
    /// Static and made only of const members, so it cannot be instantiated and its values can serve
    /// as switch case labels or attribute arguments. A value changed here reaches another assembly
    /// only after that assembly is rebuilt, since the compiler copies const values into their
    /// callers. Entries follow a rough alphabetical order with several out-of-place blocks. Before
    /// adding an entry, search for its value rather than relying on position, or two fields could
    /// end up holding the same string.
    /// </summary>
    public static class ConfigItemNames
    {
        public const string Acl = "Acl";
        public const string AclHttpBypassEnabled = "AclHttpBypassEnabled";
        public const string AdminPassword = "AdminPassword";
        public const string AppletalkEnabled = "AppletalkEnabled";
        /// <summary>
        /// AssetNumber sits ahead of the Access block, one sign that the ordering here is only
        /// approximate.
        /// </summary>
        public const string AssetNumber = "AssetNumber";
        /// <summary>
        /// All 23 Access-prefixed items sit together from here through AccessTrayStatus, each value
        /// equal to its field name. AccessDssSecondaryEmail and AccessDssWorkflow keep Dss inside
        /// the same prefix rather than forming a group of their own.
        /// </summary>
        public const string AccessAddressBook = "AccessAddressBook";
        public const string AccessAvailableMethods = "AccessAvailableMethods";
        public const string AccessAdministration = "AccessAdministration";
        public const string AccessColorCopy = "AccessColorCopy";
        public const string AccessCopy = "AccessCopy";
        public const string AccessControlPanel = "AccessControlPanel";
        public const string AccessDeviceMaintenance = "AccessDeviceMaintenance";
        public const string AccessDssSecondaryEmail = "AccessDssSecondaryEmail";
        public const string AccessDssWorkflow = "AccessDssWorkflow";
        public const string AccessEmail = "AccessEmail";
        public const string AccessFax = "AccessFax";
        public const string AccessJobStatus = "AccessJobStatus";
        public const string AccessJobStorage = "AccessJobStorage";
        public const string AccessNetworkFolder = "AccessNetworkFolder";
        public const string AccessNewlyInstalledFunctions = "AccessNewlyInstalledFunctions";
        public const string AccessOpenFromDeviceMemory = "AccessOpenFromDeviceMemory";
        public const string AccessOpenFromUsbStorage = "AccessOpenFromUsbStorage";
        public const string AccessPrinting = "AccessPrinting";
        public const string AccessSaveToDeviceMemory = "AccessSaveToDeviceMemory";
        public const string AccessSaveToUsbStorage = "AccessSaveToUsbStorage";
        public const string AccessSimplexCopy = "AccessSimplexCopy";
        public const string AccessSupplyStatus = "AccessSupplyStatus";
        public const string AccessTrayStatus = "AccessTrayStatus";
        /// <summary>
        /// AdministrationLock and AdministrationTimeout mirror ControlPanelLock and
        /// ControlPanelTimeout further down. The two pairs are distinct strings, so code handling
        /// both must name each one.
        /// </summary>
        public const string AdministrationLock = "AdministrationLock";
        public const string AdministrationTimeout = "AdministrationTimeout";
        public const string AirPrintEnabled = "AirPrintEnabled";
        public const string AutoSettingsResetEnabled = "AutoSettingsResetEnabled";
        public const string BonjourEnabled = "BonjourEnabled";
        public const string BootloaderPassword = "BootloaderPassword";
        public const string CancelButtonEnabled = "CancelButtonEnabled";
        public const string CccLoggingEnabled = "CccLoggingEnabled";
        /// <summary>
        /// The Cert entries include near-twins that differ only by a trailing s: CertDeleteDeviceCA
        /// against CertDeleteDeviceCAs, and CertDeviceCA against CertDeviceCAs. A wrong pick still
        /// compiles and names the other item.
        /// </summary>
        public const string CertCreateCSR = "CertCreateCSR";
        public const string CertDeleteDeviceCA = "CertDeleteDeviceCA";
        public const string CertDeleteDeviceCAs = "CertDeleteDeviceCAs";
        /// <summary>
        /// CertDeviceCAFingerprints is plural while CertDeviceIdentityFingerprint below is
        /// singular; each value follows its own field name exactly.
        /// </summary>
        public const string CertDeviceCAFingerprints = "CertDeviceCAFingerprints";
        public const string CertDeviceCA = "CertDeviceCA";
        public const string CertDeviceCAs = "CertDeviceCAs";
        public const string CertDeviceCASupport = "CertDeviceCASupport";
        public const string CertDeviceIdentity = "CertDeviceIdentity";
        public const string CertDeviceIdentityFingerprint = "CertDeviceIdentityFingerprint";
        public const string CertDeviceIdentityUsage = "CertDeviceIdentityUsage";
        public const string CertInstallFromCSR = "CertInstallFromCSR";
        public const string CertMgmtServiceEnabled = "CertMgmtServiceEnabled";
        public const string ChaiAppsSwVersion = "ChaiAppsSwVersion";
        public const string CommandLoadExecuteEnabled = "CommandLoadExecuteEnabled";
        public const string ContinueButtonEnabled = "ContinueButtonEnabled";
        public const string ControlPanelLock = "ControlPanelLock";
        public const string ControlPanelTimeout = "ControlPanelTimeout";
        public const string CorsEnabled = "CorsEnabled";
        /// <summary>
        /// The three DeviceAnnouncement items differ in form. DeviceAnnouncementEnable ends in
        /// Enable rather than the Enabled used across most of the class, and its value is spelled
        /// the same way, so a name built from the usual Enabled pattern would not match it.
        /// </summary>
        public const string DeviceAnnouncementConfigServer = "DeviceAnnouncementConfigServer";
        public const string DeviceAnnouncementEnable = "DeviceAnnouncementEnable";
        public const string DeviceAnnouncementRequireMutualAuth = "DeviceAnnouncementRequireMutualAuth";
        public const string DeviceAutosendTicket = "DeviceAutosendTicket";
        /// <summary>
        /// The Bitronics ending appears on three separate items: DeviceBitronics,
        /// DeviceManagementContractVersionBitronics and DeviceModelBitronics. DeviceModelBitronics
        /// and DeviceModel are different strings.
        /// </summary>
        public const string DeviceBitronics = "DeviceBitronics";
        public const string DeviceFirmwareDateCode = "DeviceFirmwareDateCode";
        public const string DeviceFirmwareVersion = "DeviceFirmwareVersion";
        /// <summary>
        /// This value abbreviates Firmware to Fw, as NetworkFwVersionAssessment does, while
        /// DeviceFirmwareVersion above spells it out; each string must be used exactly as written.
        /// </summary>
        public const string DeviceFwVersionAssessment = "DeviceFwVersionAssessment";
        public const string DeviceGuestPermissionsEnabled = "DeviceGuestPermissionsEnabled";
        public const string DeviceLicense = "DeviceLicense";
        public const string DeviceManagementContractVersionBitronics = "DeviceManagementContractVersionBitronics";
        public const string DeviceModel = "DeviceModel";
        public const string DeviceModelBitronics = "DeviceModelBitronics";
        public const string DeviceModelNumber = "DeviceModelNumber";
        public const string DeviceName = "DeviceName";
        public const string DeviceUsageCounters = "DeviceUsageCounters";
        public const string DirectConnectPortsEnabled = "DirectConnectPortsEnabled";
        public const string DiskEncryptionStatus = "DiskEncryptionStatus";
        public const string DimmAvailable = "DimmAvailable";
        public const string DisplayJobLogEnabled = "DisplayJobLogEnabled";
        public const string DlcLlcEnabled = "DlcLlcEnabled";
        public const string DomainName4or6 = "DomainName4or6";
        /// <summary>
        /// The nine Dot1x items run consecutively. Dot1xEncryptionStrength is a different item from
        /// the unprefixed EncryptionStrength further down.
        /// </summary>
        public const string Dot1xEncryptionStrength = "Dot1xEncryptionStrength";
        public const string Dot1xForceReauthenticate = "Dot1xForceReauthenticate";
        public const string Dot1xLeapEnabled = "Dot1xLeapEnabled";
        public const string Dot1xPassword = "Dot1xPassword";
        public const string Dot1xPeapEnabled = "Dot1xPeapEnabled";
        public const string Dot1xRequireExactMatch = "Dot1xRequireExactMatch";
        public const string Dot1xServerId = "Dot1xServerId";
        public const string Dot1xTlsEnabled = "Dot1xTlsEnabled";
        public const string Dot1xUser = "Dot1xUser";
        public const string EapDllEngineVersion = "EapDllEngineVersion";
        public const string EapXmlDataVersion = "EapXmlDataVersion";
        /// <summary>
        /// From here the email items come in variant pairs whose field names drop the hyphen that
        /// the value keeps. For example, EmailEnabledAlerts holds "EmailEnabled-Alerts" and
        /// EmailEnabledDigitalSend holds "EmailEnabled-DigitalSend", so one base name with -Alerts
        /// or -DigitalSend selects one of two separate items.
        /// </summary>
        public const string EmailAuthenticationEnabledAlerts = "EmailAuthenticationEnabled-Alerts";
        public const string EmailAuthenticationEnabledDigitalSend = "EmailAuthenticationEnabled-DigitalSend";
        public const string EmailDeviceUserCredentialsEnabledAlerts = "EmailDeviceUserCredentialsEnabled-Alerts";
        public const string EmailDeviceUserCredentialsEnabledDigitalSend = "EmailDeviceUserCredentialsEnabled-DigitalSend";
        /// <summary>
        /// Unlike the hyphenated -Alerts entries around it, this value is the field name unchanged
        /// with no hyphen, so it cannot be produced by appending -Alerts to a base name.
        /// </summary>
        public const string EmailDomainNameAlerts = "EmailDomainNameAlerts";
        public const string EmailEnabledAlerts = "EmailEnabled-Alerts";
        public const string EmailEnabledDigitalSend = "EmailEnabled-DigitalSend";
        public const string EmailFromAddressAlerts = "EmailFromAddress-Alerts";
        public const string EmailFromAddressDigitalSend = "EmailFromAddress-DigitalSend";
        public const string EmailFromAddressReadOnlyEnabledAlerts = "EmailFromAddressReadOnlyEnabled-Alerts";
        public const string EmailFromAddressReadOnlyEnabledDigitalSend = "EmailFromAddressReadOnlyEnabled-DigitalSend";
        public const string EmailMaxAttachmentSizeAlerts = "EmailMaxAttachmentSize-Alerts";
        public const string EmailMaxAttachmentSizeDigitalSend = "EmailMaxAttachmentSize-DigitalSend";
        public const string EmailPasswordAlerts = "EmailPassword-Alerts";
        public const string EmailPasswordDigitalSend = "EmailPassword-DigitalSend";
        /// <summary>
        /// Each of the three Pop entries inserts a word into its value that the field name lacks:
        /// EmailPasswordPop holds "EmailDevicePasswordPop", and EmailServerPop and EmailUsernamePop
        /// follow the same form. EmailPopEnabled keeps its field name as its value.
        /// </summary>
        public const string EmailPasswordPop = "EmailDevicePasswordPop";
        public const string EmailPortAlerts = "EmailPort-Alerts";
        public const string EmailPortDigitalSend = "EmailPort-DigitalSend";
        public const string EmailPopEnabled = "EmailPopEnabled";
        public const string EmailRestrictToAddressBookEnabled = "EmailRestrictToAddressBookEnabled";
        public const string EmailServerAlerts = "EmailServer-Alerts";
        public const string EmailServerDigitalSend = "EmailServer-DigitalSend";
        public const string EmailServerPop = "EmailDeviceServerPop";
        public const string EmailUsernameAlerts = "EmailUsername-Alerts";
        public const string EmailUsernameDigitalSend = "EmailUsername-DigitalSend";
        public const string EmailUsernamePop = "EmailDeviceUsernamePop";
        public const string EncryptionStrength = "EncryptionStrength";
        public const string EraseDataEnabled = "EraseDataEnabled";
        public const string EwsEnabled = "EwsEnabled";
        public const string EwsInfoTabRequiresAdminAccess = "EwsInfoTabRequiresAdminAccess";
        public const string FaxSecurityPin = "FaxSecurityPin";
        /// <summary>
        /// The five FileSystemAccess items each put a different word between that prefix and
        /// Enabled. FileSystemPassword shares the FileSystem start but is a separate item.
        /// </summary>
        public const string FileSystemAccessEwsEnabled = "FileSystemAccessEwsEnabled";
        public const string FileSystemAccessNfsEnabled = "FileSystemAccessNfsEnabled";
        public const string FileSystemAccessPjlEnabled = "FileSystemAccessPjlEnabled";
        public const string FileSystemAccessPmlEnabled = "FileSystemAccessPmlEnabled";
        public const string FileSystemAccessPsEnabled = "FileSystemAccessPsEnabled";
        public const string FileSystemPassword = "FileSystemPassword";
        public const string Fips140Enabled = "Fips140Enabled";
        public const string FirewallEnabled = "FirewallEnabled";
        public const string FirmwareDowngradeDisable = "FirmwareDowngradeDisable";
        /// <summary>
        /// Values keep their capitals as written, as in FSStats, HWConfig, IOFiltersSwVersion and
        /// MCID, so any case-sensitive comparison has to use these exact forms.
        /// </summary>
        public const string FSStats = "FSStats";
        public const string FtpEnabled = "FtpEnabled";
        public const string FtpFirmwareUpdate = "FtpFirmwareUpdate";
        /// <summary>
        /// The leading Get and Set in GetCommunityName, GetCommunityNameEnabled and
        /// SetCommunityName are part of the item strings themselves; these are three distinct
        /// items, each with its own value.
        /// </summary>
        public const string GetCommunityName = "GetCommunityName";
        public const string GetCommunityNameEnabled = "GetCommunityNameEnabled";
        public const string GoButtonEnabled = "GoButtonEnabled";
        /// <summary>
        /// GroupOnePin and GroupTwoPin spell their numbers as words in both the field name and the
        /// value.
        /// </summary>
        public const string GroupOnePin = "GroupOnePin";
        public const string GroupTwoPin = "GroupTwoPin";
        public const string HostName = "HostName";
        public const string HostUsbEnabled = "HostUsbEnabled";
        public const string HpXmlServiceEnabled = "HpXmlServiceEnabled";
        public const string HttpsRedirectEnabled = "HttpsRedirectEnabled";
        public const string HWConfig = "HWConfig";
        public const string IntrusionDetection = "IntrusionDetection";
        public const string IOFiltersSwVersion = "IOFiltersSwVersion";
        public const string IOTimeout = "IOTimeout";
        public const string IppPrintEnabled = "IppPrintEnabled";
        public const string IppsPrintEnabled = "IppsPrintEnabled";
        public const string Ipv4Address = "Ipv4Address";
        public const string IpxSpxEnabled = "IpxSpxEnabled";
        public const string IsManagedByDss = "IsManagedByDss";
        public const string IsCertUnified = "IsCertUnified";
        public const string FimSolutionsSwVersion = "FimSolutionsSwVersion";
        public const string JobRetentionEnabled = "JobRetentionEnabled";
        public const string JobStatusEnabled = "JobStatusEnabled";
        public const string JobStorageLimit = "JobStorageLimit";
        /// <summary>
        /// The six Keno items run together. KenoSupplies and KenoSuppliesWarningEnabled are
        /// separate strings, as are KenoLongLife and KenoLowPercentLife.
        /// </summary>
        public const string KenoEnabled = "KenoEnabled";
        public const string KenoLongLife = "KenoLongLife";
        public const string KenoLowPercentLife = "KenoLowPercentLife";
        public const string KenoPageCountLimit = "KenoPageCountLimit";
        public const string KenoSupplies = "KenoSupplies";
        public const string KenoSuppliesWarningEnabled = "KenoSuppliesWarningEnabled";
        /// <summary>
        /// The block from here mixes Windows, Ldap and Kerberos items. WindowsDefaultDomain,
        /// WindowsEnabled, WindowsReverseDnsEnabled, KerberosPort and KerberosServer have no
        /// hyphenated suffix, while every other item in the block carries -Windows, -AddressBook or
        /// -Authentication.
        /// </summary>
        public const string WindowsDefaultDomain = "WindowsDefaultDomain";
        /// <summary>
        /// Windows appears twice here because the base name WindowsDomain takes the -Windows
        /// suffix, giving "WindowsDomain-Windows". The same base with -AddressBook is a separate
        /// item further down.
        /// </summary>
        public const string WindowsDomainWindows = "WindowsDomain-Windows";
        public const string WindowsPasswordWindows = "WindowsPassword-Windows";
        public const string WindowsEnabled = "WindowsEnabled";
        /// <summary>
        /// One base name can appear under up to three suffixes: LdapServer gives
        /// "LdapServer-Windows", "LdapServer-AddressBook" and "LdapServer-Authentication", three
        /// separate items. The three sets are not identical, so a name built by joining a base and
        /// a suffix may not exist here.
        /// </summary>
        public const string LdapBindMethodWindows = "LdapBindMethod-Windows";
        public const string LdapBindPrefixWindows = "LdapBindPrefix-Windows";
        public const string LdapBindRootWindows = "LdapBindRoot-Windows";
        public const string LdapAttributeEmailWindows = "LdapAttributeEmail-Windows";
        public const string LdapAttributeUsernameMatchWindows = "LdapAttributeUsernameMatch-Windows";
        /// <summary>
        /// LdapAttributeDisplayName exists with -Windows and -Authentication but has no
        /// -AddressBook entry.
        /// </summary>
        public const string LdapAttributeDisplayNameWindows = "LdapAttributeDisplayName-Windows";
        public const string LdapPasswordWindows = "LdapPassword-Windows";
        public const string LdapPortWindows = "LdapPort-Windows";
        public const string LdapSearchRootWindows = "LdapSearchRoot-Windows";
        public const string LdapServerWindows = "LdapServer-Windows";
        public const string LdapUsernameWindows = "LdapUsername-Windows";
        public const string LdapDeviceUserCredentialsEnabledWindows = "LdapDeviceUserCredentialsEnabled-Windows";
        /// <summary>
        /// KerberosPort and KerberosServer sit inside the run of -Windows items but take no suffix.
        /// </summary>
        public const string KerberosPort = "KerberosPort";
        public const string WindowsReverseDnsEnabled = "WindowsReverseDnsEnabled";
        public const string KerberosServer = "KerberosServer";
        /// <summary>
        /// LdapEnabled has only -AddressBook and -Authentication forms; no "LdapEnabled-Windows"
        /// value is defined.
        /// </summary>
        public const string LdapEnabledAddressBook = "LdapEnabled-AddressBook";
        public const string LdapBindMethodAddressBook = "LdapBindMethod-AddressBook";
        public const string LdapServerAddressBook = "LdapServer-AddressBook";
        public const string LdapPortAddressBook = "LdapPort-AddressBook";
        public const string LdapDeviceUserCredentialsEnabledAddressBook = "LdapDeviceUserCredentialsEnabled-AddressBook";
        public const string LdapUsernameAddressBook = "LdapUsername-AddressBook";
        public const string LdapPasswordAddressBook = "LdapPassword-AddressBook";
        public const string LdapBindPrefixAddressBook = "LdapBindPrefix-AddressBook";
        public const string LdapBindRootAddressBook = "LdapBindRoot-AddressBook";
        public const string LdapSearchRootAddressBook = "LdapSearchRoot-AddressBook";
        public const string LdapAttributeEmailAddressBook = "LdapAttributeEmail-AddressBook";
        /// <summary>
        /// LdapLookupMethod exists only with the -AddressBook suffix.
        /// </summary>
        public const string LdapLookupMethodAddressBook = "LdapLookupMethod-AddressBook";
        public const string LdapAttributeUsernameMatchAddressBook = "LdapAttributeUsernameMatch-AddressBook";
        /// <summary>
        /// LdapClear appears only with the -Authentication suffix and has no counterpart under the
        /// other two.
        /// </summary>
        public const string LdapClearAuthentication = "LdapClear-Authentication";
        public const string LdapEnabledAuthentication = "LdapEnabled-Authentication";
        public const string LdapBindMethodAuthentication = "LdapBindMethod-Authentication";
        public const string LdapServerAuthentication = "LdapServer-Authentication";
        public const string LdapPortAuthentication = "LdapPort-Authentication";
        public const string LdapDeviceUserCredentialsEnabledAuthentication = "LdapDeviceUserCredentialsEnabled-Authentication";
        public const string LdapUsernameAuthentication = "LdapUsername-Authentication";
        public const string LdapPasswordAuthentication = "LdapPassword-Authentication";
        public const string LdapBindPrefixAuthentication = "LdapBindPrefix-Authentication";
        public const string LdapBindRootAuthentication = "LdapBindRoot-Authentication";
        public const string LdapAttributeUsernameMatchAuthentication = "LdapAttributeUsernameMatch-Authentication";
        public const string LdapAttributeEmailAuthentication = "LdapAttributeEmail-Authentication";
        public const string LdapAttributeDisplayNameAuthentication = "LdapAttributeDisplayName-Authentication";
        /// <summary>
        /// WindowsDomain, WindowsUsername and WindowsPassword take the -AddressBook suffix here.
        /// WindowsUsername has no -Windows form, while the other two do.
        /// </summary>
        public const string WindowsDomainAddressBook = "WindowsDomain-AddressBook";
        public const string WindowsUsernameAddressBook = "WindowsUsername-AddressBook";
        public const string WindowsPasswordAddressBook = "WindowsPassword-AddressBook";
        public const string LegacyFwSigningEnabled = "LegacyFwSigningEnabled";
        public const string LlmnrEnabled = "LlmnrEnabled";
        public const string LockSpeedDial = "LockSpeedDial";
        public const string LpdEnabled = "LpdEnabled";
        public const string MacAddress = "MacAddress";
        public const string MCID = "MCID";
        public const string MulticastEnabled = "MulticastEnabled";
        /// <summary>
        /// NetworkFirmwareVersion, NetworkModelNumber and NetworkSerialNumber sit beside
        /// DeviceFirmwareVersion, DeviceModelNumber and SerialNumber by name but are distinct
        /// strings.
        /// </summary>
        public const string NetworkFirmwareVersion = "NetworkFirmwareVersion";
        public const string NetworkFwVersionAssessment = "NetworkFwVersionAssessment";
        public const string NetworkModelNumber = "NetworkModelNumber";
        public const string NetworkSerialNumber = "NetworkSerialNumber";
        public const string NfcEnabled = "NfcEnabled";
        public const string NfcShowPassPhrase = "NfcShowPassPhrase";
        /// <summary>
        /// The five Oxpd items differ in the digits and words between the prefix and SwVersion;
        /// each is its own literal, and none is built from another.
        /// </summary>
        public const string Oxpd14WorkflowSwVersion = "Oxpd14WorkflowSwVersion";
        public const string Oxpd15SolutionsSwVersion = "Oxpd15SolutionsSwVersion";
        public const string Oxpd16AccessoryRecordsOwnedSwVersion = "Oxpd16AccessoryRecordsOwnedSwVersion";
        public const string Oxpd16AccessoryRecordsSharedSwVersion = "Oxpd16AccessoryRecordsSharedSwVersion";
        public const string Oxpd16DeviceFunctionsSwVersion = "Oxpd16DeviceFunctionsSwVersion";
        public const string P9100Enabled = "P9100Enabled";
        public const string PinRequiredForPrinting = "PinRequiredForPrinting";
        public const string PjlDeviceAccessCommandsEnabled = "PjlDeviceAccessCommandsEnabled";
        public const string PjlPassword = "PjlPassword";
        public const string PowerSaveTimeout = "PowerSaveTimeout";
        public const string PrintDriverStoredJobsPinRequired = "PrintDriverStoredJobsPinRequired";
        public const string PrintPageEnabled = "PrintPageEnabled";
        public const string PrivacySendInfoEnabled = "PrivacySendInfoEnabled";
        public const string Pse1 = "Pse1";
        public const string Pse2 = "Pse2";
        public const string RcfgEnabled = "RcfgEnabled";
        public const string RemoteConfigPassword = "RemoteConfigPassword";
        public const string RemoveLicense = "RemoveLicense";
        public const string ResetTimeoutSeconds = "ResetTimeoutSeconds";
        public const string RestrictColorAccess = "RestrictColorAccess";
        public const string RetainJobsAfterReboot = "RetainJobsAfterReboot";
        public const string RetrieveFromUsbEnabled = "RetrieveFromUsbEnabled";
        public const string RfuEnabled = "RfuEnabled";
        public const string SaveToDeviceMemoryJobsPinRequired = "SaveToDeviceMemoryJobsPinRequired";
        public const string SaveToUsbEnabled = "SaveToUsbEnabled";
        public const string SecureBoot = "SecureBoot";
        public const string SecureDiskPassword = "SecureDiskPassword";
        /// <summary>
        /// The eight SecureEmail items split into Encryption and Signing sets.
        /// SecureEmailEncryptionUserEditable and SecureEmailSigningUserEditable are separate items.
        /// </summary>
        public const string SecureEmailEncryptionAlgorithm = "SecureEmailEncryptionAlgorithm";
        public const string SecureEmailEncryptionEnabled = "SecureEmailEncryptionEnabled";
        public const string SecureEmailEncryptionPublicKeyAttribute = "SecureEmailEncryptionPublicKeyAttribute";
        public const string SecureEmailEncryptionPublicKeyVerifyEnabled = "SecureEmailEncryptionPublicKeyVerifyEnabled";
        public const string SecureEmailEncryptionUserEditable = "SecureEmailEncryptionUserEditable";
        public const string SecureEmailSigningEnabled = "SecureEmailSigningEnabled";
        public const string SecureEmailSigningHashAlgorithm = "SecureEmailSigningHashAlgorithm";
        public const string SecureEmailSigningUserEditable = "SecureEmailSigningUserEditable";
        public const string SecureFileEraseMode = "SecureFileEraseMode";
        public const string SendToFaxEnabled = "SendToFaxEnabled";
        public const string SendToFolderEnabled = "SendToFolderEnabled";
        public const string SerialNumber = "SerialNumber";
        public const string SetCommunityName = "SetCommunityName";
        public const string SlpEnabled = "SlpEnabled";
        public const string SnmpRwAccessType = "SnmpRwAccessType";
        public const string SnmpV3Credentials = "SnmpV3Credentials";
        public const string SnmpV3Enabled = "SnmpV3Enabled";
        public const string SnmpWriteVerification = "SnmpWriteVerification";
        public const string SoftwareInstallationFromUsbEnabled = "SoftwareInstallationFromUsbEnabled";
        public const string Ssl30Enabled = "Ssl30Enabled";
        /// <summary>
        /// StandardStoredJobTimeout and StoredJobTimeout are separate items despite the shared
        /// words, with StoredJobsRequireFourDigitPin between them.
        /// </summary>
        public const string StandardStoredJobTimeout = "StandardStoredJobTimeout";
        public const string StoredJobsRequireFourDigitPin = "StoredJobsRequireFourDigitPin";
        public const string StoredJobTimeout = "StoredJobTimeout";
        /// <summary>
        /// The same string "SubjectAlternativeName" is also held by
        /// ParameterNames.CertSubjectAlternativeName. The two fields are independent, so changing
        /// one leaves the other untouched.
        /// </summary>
        public const string SubjectAlternativeName = "SubjectAlternativeName";
        public const string SupportsWizardBasedIDCertImportAndFingerprints = "SupportsWizardBasedIDCertImportAndFingerprints";
        public const string SupportsWizardBasedSecureCertificateManagement = "SupportsWizardBasedSecureCertificateManagement";
        public const string SupportKey = "SupportKey";
        public const string SupportsSanInCsr = "SupportsSanInCsr";
        public const string SwSolnUsbInfo = "SwSolnUsbInfo";
        public const string SyslogEnabled = "SyslogEnabled";
        public const string SyslogFacility = "SyslogFacility";
        public const string SyslogMax = "SyslogMax";
        public const string SyslogPort = "SyslogPort";
        public const string SyslogPriority = "SyslogPriority";
        public const string SyslogProtocol = "SyslogProtocol";
        public const string SyslogServer = "SyslogServer";
        public const string TelnetEnabled = "TelnetEnabled";
        /// <summary>
        /// The five Test items form their own run, each value equal to its field name.
        /// TestDictionaryForeach and TestListForeach differ from TestDictionary and TestList only
        /// by the Foreach ending.
        /// </summary>
        public const string TestDictionary = "TestDictionary";
        public const string TestDictionaryForeach = "TestDictionaryForeach";
        public const string TestLabelBranching = "TestLabelBranching";
        public const string TestList = "TestList";
        public const string TestListForeach = "TestListForeach";
        public const string TftpConfigFileEnabled = "TftpConfigFileEnabled";
        public const string Tls10Enabled = "Tls10Enabled";
        public const string Tls11Enabled = "Tls11Enabled";
        public const string Tls12Enabled = "Tls12Enabled";
        public const string TpmModelName = "TpmModelName";
        public const string TpmStatus = "TpmStatus";
        public const string TpmVersion = "TpmVersion";
        /// <summary>
        /// Verify items are spread out: three here, VerifyDeviceIdentity after the W entries, and
        /// the rest at the end of the class, so search the whole class when adding one.
        /// </summary>
        public const string VerifyCredentials = "VerifyCredentials";
        public const string VerifyLocksmithSupport = "VerifyLocksmithSupport";
        public const string VerifyNetworkSupport = "VerifyNetworkSupport";
        public const string WirelessDirectPrintEnabled = "WirelessDirectPrintEnabled";
        public const string WsDiscoveryEnabled = "WsDiscoveryEnabled";
        public const string WsPrintEnabled = "WsPrintEnabled";
        /// <summary>
        /// VerifyDeviceIdentity follows the W entries instead of the other Verify items above it.
        /// </summary>
        public const string VerifyDeviceIdentity = "VerifyDeviceIdentity";
        /// <summary>
        /// WiFiDirectEncryptionPublicKeyAttribute and RegistrationStateReasonAttribute end in
        /// Attribute in both value and name, like SecureEmailEncryptionPublicKeyAttribute earlier.
        /// </summary>
        public const string WiFiDirectEncryptionPublicKeyAttribute = "WiFiDirectEncryptionPublicKeyAttribute";
        public const string RegistrationStateReasonAttribute = "RegistrationStateReasonAttribute";
        public const string UIInactivityTimeoutInSeconds = "UIInactivityTimeoutInSeconds";
        /// <summary>
        /// SnmpVersionSupport is kept apart from the Snmp items earlier in the class and is a
        /// separate string from all of them.
        /// </summary>
        public const string SnmpVersionSupport = "SnmpVersionSupport";
        /// <summary>
        /// The five UsingRequestCredential items have shorter counterparts only in part.
        /// VerifyAdmin below has a UsingRequestCredential twin, but no plain VerifyWindows,
        /// VerifySnmpV3 or VerifySnmpV1V2Read value is defined.
        /// </summary>
        public const string VerifyAdminUsingRequestCredential = "VerifyAdminUsingRequestCredential";
        public const string VerifyWindowsUsingRequestCredential = "VerifyWindowsUsingRequestCredential";
        public const string VerifySnmpV1V2ReadUsingRequestCredential = "VerifySnmpV1V2ReadUsingRequestCredential";
        public const string VerifySnmpV1V2ReadWriteUsingRequestCredential = "VerifySnmpV1V2ReadWriteUsingRequestCredential";
        public const string VerifySnmpV3UsingRequestCredential = "VerifySnmpV3UsingRequestCredential";
        /// <summary>
        /// VerifyAdmin closes the class; it and VerifyAdminUsingRequestCredential are two different
        /// strings.
        /// </summary>
        public const string VerifyAdmin = "VerifyAdmin";
    }
}
