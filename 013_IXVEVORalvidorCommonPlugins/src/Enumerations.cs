namespace IXVEVO.Ralvidor.Common.Plugins
{
    /// <summary>
    /// IoDevice Authentication Protocol Type for snmpv3.
    /// </summary>
    public enum AuthenticationProtocolType
    {
        /// <summary>
        /// MD5 is 0 and so the value of an unset field. Reordering the members changes any stored
        /// integer.
        /// </summary>
        MD5,
        Sha1
    }

    /// <summary>
    /// IoDevice Privacy Protocol Type for snmpv3.
    /// </summary>
    public enum PrivacyProtocolType
    {
        /// <summary>
        /// Des is 0 and so the value of an unset field.
        /// </summary>
        Des,
        Aes128
    }

    /// <summary>
    /// Communication type.
    /// </summary>
    public enum CommunicationType
    {
        /// <summary>
        /// Other is 0 and so the value of an unset field.
        /// </summary>
        Other,
        Stratus
    }

    /// <summary>
    /// ConfigItemResultStatus takes its values from these members (Pending 0 through Unknown 8).
    /// Reordering or inserting here renumbers that enum as well.
    /// </summary>
    public enum ConfigObjectResultStatus
    {
        /// <summary>
        /// Pending is 0 here and in both reason enums. A new ConfigItemResultState therefore starts
        /// as Pending/Pending, which ranks 10 in GetMostSevere.
        /// </summary>
        Pending,
        /// <summary>
        /// ConfigItemResultStatus.PendingRetry (1) has no entry in the severity map, so
        /// GetMostSevere logs such results and skips them.
        /// </summary>
        PendingRetry,
        InProgress,
        Success,
        NotSupported,
        Failed,
        AttemptingCancel,
        Canceled,
        /// <summary>
        /// ConfigItemResultStatus.ItemNotFound follows Unknown implicitly and is 9. A member added
        /// after Unknown here would also be 9 and would clash with it when casting between the two
        /// enums.
        /// </summary>
        Unknown,
    }

    /// <summary>
    /// ConfigItemResultReason copies values from Pending (0) through InvalidSerialNumber (54) and
    /// numbers its later members on its own. Inserting a member before InvalidSerialNumber shifts
    /// both enums; appending after ResourceAccessError shifts neither.
    /// </summary>
    public enum ConfigObjectResultReason
    {
        Pending,                                      // Work that we haven't started is listed as pending
        InProgress,                                   // Represents work that is in progress
        Applied,                                      // The result of successfully applying the policy.
        /// <summary>
        /// Value 3 is shared with ConfigItemResultReason.NotSupported. That is the reason
        /// GetReasonForNoneUsingResultCode gives for a NotSupported status.
        /// </summary>
        NotSupported,                                 // Policy not supported
        DeviceNotSupported,                           // Policy now supported because of a missing capability
        TimedOut,                                     // The operation did not complete within the configured time
        /// <summary>
        /// Value 6 is shared with ConfigItemResultReason.SnmpV1V2CredentialsNeeded, which still
        /// ranks 160 in GetMostSevere.
        /// </summary>
        SnmpV1V2CredentialsNeeded,                    // (Obsolete) User is required to authenticate to access the device with V1/V2 credential
        SnmpV3CredentialsNeeded,                      // User is required to authenticate to access the device with V3 credential
        HttpCredentialsNeeded,                        // User is required to authenticate to access the device with Http credential
        CredentialsNeeded,                            // Access credential to device is required
        NotAuthorized,                                // User is not authorized
        NotEntitled,                                  // User is not entitled for the feature
        DeviceIdentityMismatch,                       // The discovery serial number does not match the device
        CommunicationError,                           // Ambiguous communications error
        InvalidValue,                                 // Used to describe an error due to a policy value that is out of range or invalid
        InternalError,                                // Something unexpected went wrong
        UserCanceled,                                 // The configuration was canceled by the user
        SnmpV1V2ReadCredentialsNeeded,                // User is required to authenticate to access the device with V1/V2 READ credential
        SnmpV1V2WriteCredentialsNeeded,               // User is required to authenticate to access the device with V1/V2 READ and WRITE credential
        SetVerificationError,                         // The config was set and verified correctly, but comparing with device failed.
        SnmpV1V2ReadOnlyMode,                         // The device does not support SNMP V1/V2 access for all configuration options.  Using non-RW community or non supported V1/V2 operation
        CollectedDataForwardFailure,                  // Collected data forwarding failed
        CollectedDataSaveFailure,                     // Save collected data failed
        DeviceError,                                  // The apply of policy to device failed due to device error.
        ConnectorNotEnabled,                          // Connector is not enabled in WPS
        CredentialsInvalid,                           // Connector reported the credentials were invalid
        DeviceDeleted,                                // The result has been failed as device is already deleted from WPS
        UnsupportedNetworkModel,                      // Connector found the network model is not supported
        DeviceCommunicationError,                     // Connector reported device communication error
        ConnectorNameResolutionFailure,               // Connector's name failed during DNS lookup
        ConnectorUnavailable,                         // User policy requires connector, but connector is unavailable.
        SnmpHandlerTimeout,                           // request coordinator failed as SNMP Handler did not respond with in configured time interval.
        SnmpHandlerBadRequestFormat,                  // A bad request was sent to the SNMP Handler.  Most likely cause is an unsupported XPath
        ConnectorBadRequestFormat,                    // The underlying hydra endpoint indicated the  request body xml is not in  proper format
        ConnectorInternalError,                       // Connector sent back error indicating an internal impl error.
        ConnectorInvalidResponseFormat,               // Connector didnt send a valid response.
        NotImplemented,                               // Unimplemented Functionality is tried on server side.
        Unknown,                                      // operation has no hint to which category it belongs to (understandable, since we started with a new dictionary concept)
        InvalidDeviceData,                            // device data is invalid
        DeviceDateTimeNotInSync,                      // device and connector date time are not in sync
        LicenseSigningFailure,                        // The submission of license signing request failed
        NotSupportedByFirmware,                       // now supported because of an unsupported Firmware
        NotSupportedByModel,                          // Not supported by IXVEVO 
        QueueServiceUnavailable,                      // queuing services on the connector are not available/enabled
        ConsumableDataNotSupported,                   // Consumable data not supported
        UsageDataNotSupported,                        // Usage data not supported
        NonHPCartridgeInstalled,                      // Non IXVEVO cartridge installed
        CartridgeInBadState,                          // Cartridge in bad state
        UsedCartridgeInstalled,                       // Used cartridge installed
        NetworkError,                                 // Network error to Discovery
        ProtocolError,                                // Protocol error to Discovery
        NonHPCartridgeUsageExceedsLimit,              // Non IXVEVO cartridge / non-optimal cartriidge usage exceeds limit
        DiscoveryBlobAbsent,                          // Discovery blob is absent thus a proper  scope couldn't be established
        DeviceIdentityUnverifiedCredentialError,      // Invalid device credentials for unverified/unconfirmed device-client relationship
        /// <summary>
        /// Value 54 is the last member that ConfigItemResultReason copies. Its next member,
        /// ValueNotSupported, is 55, which here is InvalidLicense. From this point on, equal
        /// integers name different reasons in the two enums.
        /// </summary>
        InvalidSerialNumber,                          // ConnectorTask catches the SNMPv1EapException/SNMPv2EapException which has
        InvalidLicense,                               // Gets returned from JIGSAW when the license is not valid
        LicenseDateMismatch,                          // License dates don't match device and license capabilities
        LicenseExpired,                               // License has an expiration date, which is in the past
        LicenseSetFailed,                             // For all other set license failures
        LicenseSignatureSetFailed,                    // For all failures when trying to set the license signature
        SubmissionToQariServiceFailed,                // Supplies AP failed handing over assessment request to Quackle service
        /// <summary>
        /// This is 61 here but 56 in ConfigItemResultReason. A conversion between the two enums
        /// must go by name for this member and every later one.
        /// </summary>
        AdminPasswordVerificationFailed,              // Admin password not valid for device
        SnmpV1V2Disabled,                             // Device has not enabled SNMPv1/v2 protocol
        SnmpReadVerificationFailed,                   // Device SNMPv1/v2 read verification failed
        SnmpReadWriteVerificationFailed,              // Device SNMPv1/v2 read/write verification failed
        SnmpV3VerificationFailed,                     // Device SNMPv3 verification failed
        /// <summary>
        /// This is 66 here and 69 in ConfigItemResultReason.
        /// </summary>
        MissingLicense,                               // Indicates we tried to pass a license but the license was null or empty (usually 'Savepolint/FORM_Line_Update')
        FinishedWithErrors,                           // When a config item does multiple operations and some of them are unsuccessful
        ItemNotSupported,                             // Config Item not supported by this service (probably should be NotSupported or DeviceNotSupported)
        HostSnmpV3FipsComplianceFailure,              // Host SNMPv3 requires FIPS Compliance but failed
        OperationDelayed,                             // The operation is delayed in the custome nextservice endpoint,attempting a retry with some configured delay period.
        FinishedWithFirmwareMismatch,                 // Gets used when firmware mismatch in metadata happens between the product line code used and the actual device
        DeviceIdentificationFailed,                   // Gets used when hardware based device identification fails
        Snapped,                                      // The config item execution detected a sniffed or "snapped" snmp error.
        DuplicateLocalizedValues,                     // Duplicate localized values encountered for a device
        /// <summary>
        /// This is 75 here; ConfigItemResultReason.OAuth is 82 and ranks 91 in GetMostSevere.
        /// </summary>
        OAuth,                                        // (Obsolete) Oauth token is required to access the device
        OAuthAuthenticationFailure,                   // Oauth authentication token is not correct to access the device
        /// <summary>
        /// This is 77 here; ConfigItemResultReason.ResourceAccessError is 84 and ranks 340 in
        /// GetMostSevere.
        /// </summary>
        ResourceAccessError,                          // if cartridge data from client has invalid supplies resource
    }

    /// <summary>
    /// Values 0 to 8 copy ConfigObjectResultStatus. ItemNotFound has no counterpart there and is
    /// implicitly 9.
    /// </summary>
    public enum ConfigItemResultStatus
    {
        /// <summary>
        /// The operation has not yet been attempted
        /// </summary>
        Pending = ConfigObjectResultStatus.Pending,

        /// <summary>
        /// The operation has not yet been attempted, but is marked for automatic retry.
        /// This is used with periodic action based automatic grouping retry mechanism,
        /// item with this status will be part of the device monitor batch optimization logic.
        /// </summary>
        PendingRetry = ConfigObjectResultStatus.PendingRetry,

        /// <summary>
        /// The operation has begun but not yet completed.
        /// </summary>
        InProgress = ConfigObjectResultStatus.InProgress,

        /// <summary>
        /// The operation is complete and was successful.
        /// </summary>
        Success = ConfigObjectResultStatus.Success,

        /// <summary>
        /// The operation is not supported for some reason other than what is described
        /// by <see>ConfigItemResultReason.UnsupportedNetworkModel</see>.
        /// </summary>
        NotSupported = ConfigObjectResultStatus.NotSupported,

        /// <summary>
        /// The operation was unsuccessful.
        /// </summary>
        Failed = ConfigObjectResultStatus.Failed,

        /// <summary>
        /// The operation is in the process of trying to cancel.
        /// </summary>
        AttemptingCancel = ConfigObjectResultStatus.AttemptingCancel,

        /// <summary>
        /// The operation has been canceled (expected to be the result of a cancellation request).
        /// </summary>
        Canceled = ConfigObjectResultStatus.Canceled,

        /// <summary>
        /// The result status of the operation is not known because it has timed out.
        /// </summary>
        Unknown = ConfigObjectResultStatus.Unknown,
        /// <summary>
        /// ConfigItemResultStatus of ItemNotFound.
        /// </summary>
        ItemNotFound,

        // Used by the connector extension (018) and base (017).
        BugDetected,
        Cancelled,
        Error,
        Fail,
        ModelNotSupported,
        NotAvailable,
        NotSet,
        NotSuccessful,
        PartialSucceeded,
        Queued,
        RetryRequired,
        Succeeded
    }

    /// <summary>
    /// Values up to InvalidSerialNumber (54) copy ConfigObjectResultReason. ValueNotSupported and
    /// everything after it are implicit, running from 55 to 86. Same-named members past that point
    /// differ in value; for example, MissingLicense is 69 here and 66 there. Inserting a member
    /// inside the implicit run renumbers every later one, while appending at the end keeps them.
    /// </summary>
    public enum ConfigItemResultReason
    {
        /// <summary>
        /// Work that we haven't started is listed as pending
        /// </summary>
        Pending = ConfigObjectResultReason.Pending,

        /// <summary>
        /// Represents work that is in progress
        /// </summary>
        InProgress = ConfigObjectResultReason.InProgress,

        /// <summary>
        /// The result of successfully applying the policy.
        /// </summary>
        Applied = ConfigObjectResultReason.Applied,

        /// <summary>
        /// Policy not supported for a reason other than what is described by
        /// <see>ConfigItemResultReason.UnsupportedNetworkModel</see>.
        /// </summary>
        NotSupported = ConfigObjectResultReason.NotSupported,

        /// <summary>
        /// Policy now supported because of a missing capability
        /// </summary>
        DeviceNotSupported = ConfigObjectResultReason.DeviceNotSupported,

        /// <summary>
        /// The operation did not complete within the configured time
        /// </summary>
        TimedOut = ConfigObjectResultReason.TimedOut,

        /// <summary>
        /// (Obsolete) User is required to authenticate to access the device with v1/v2 credential
        /// </summary>
        SnmpV1V2CredentialsNeeded = ConfigObjectResultReason.SnmpV1V2CredentialsNeeded,

        /// <summary>
        /// User is required to authenticate to access the device with v3 credential
        /// </summary>
        SnmpV3CredentialsNeeded = ConfigObjectResultReason.SnmpV3CredentialsNeeded,

        /// <summary>
        /// User is required to authenticate to access the device with Http credential
        /// </summary>
        HttpCredentialsNeeded = ConfigObjectResultReason.HttpCredentialsNeeded,

        /// <summary>
        /// Access credential to device is required
        /// </summary>
        CredentialsNeeded = ConfigObjectResultReason.CredentialsNeeded,

        /// <summary>
        /// User is not authorized to access a feature
        /// </summary>
        NotAuthorized = ConfigObjectResultReason.NotAuthorized,

        /// <summary>
        /// User has not been entitled for the feature
        /// </summary>
        NotEntitled = ConfigObjectResultReason.NotEntitled,

        /// <summary>
        /// The discovery serial number does not match the device
        /// </summary>
        DeviceIdentityMismatch = ConfigObjectResultReason.DeviceIdentityMismatch,

        /// <summary>
        /// Ambiguous communications error
        /// </summary>
        CommunicationError = ConfigObjectResultReason.CommunicationError,

        /// <summary>
        /// Some value was out of range or invalid
        /// </summary>
        InvalidValue = ConfigObjectResultReason.InvalidValue,

        /// <summary>
        /// Something unexpected went wrong
        /// </summary>
        InternalError = ConfigObjectResultReason.InternalError,

        /// <summary>
        /// The operation was canceled by the user
        /// </summary>
        UserCanceled = ConfigObjectResultReason.UserCanceled,

        /// <summary>
        /// User is required to authenticate to access the device with v1/v2 READ credential
        /// </summary>
        SnmpV1V2ReadCredentialsNeeded = ConfigObjectResultReason.SnmpV1V2ReadCredentialsNeeded,

        /// <summary>
        /// User is required to authenticate to access the device with v1/v2 READ/WRITE credential
        /// </summary>
        SnmpV1V2WriteCredentialsNeeded = ConfigObjectResultReason.SnmpV1V2WriteCredentialsNeeded,

        /// <summary>
        /// The config was set and verified correctly, but comparing with device failed.
        /// </summary>
        SetVerificationError = ConfigObjectResultReason.SetVerificationError,

        /// <summary>
        /// Using non-RW community or non supported v1/v2 operation
        /// </summary>
        SnmpV1V2ReadOnlyMode = ConfigObjectResultReason.SnmpV1V2ReadOnlyMode,

        /// <summary>
        /// Collected data forward failure
        /// </summary>
        CollectedDataForwardFailure = ConfigObjectResultReason.CollectedDataForwardFailure,

        /// <summary>
        /// Save collected data failure
        /// </summary>
        CollectedDataSaveFailure = ConfigObjectResultReason.CollectedDataSaveFailure,

        /// <summary>
        /// Device error
        /// </summary>
        DeviceError = ConfigObjectResultReason.DeviceError,

        /// <summary>
        /// Connector is not enabled
        /// </summary>
        ConnectorNotEnabled = ConfigObjectResultReason.ConnectorNotEnabled,

        /// <summary>
        /// CredentialsInvalid reported by connector
        /// </summary>
        CredentialsInvalid = ConfigObjectResultReason.CredentialsInvalid,

        /// <summary>
        /// The device has already been deleted when trying to execute result
        /// </summary>
        DeviceDeleted = ConfigObjectResultReason.DeviceDeleted,

        /// <summary>
        /// Device is not supported by Proxy because of its network connection model
        /// </summary>
        UnsupportedNetworkModel = ConfigObjectResultReason.UnsupportedNetworkModel,

        /// <summary>
        /// Device communication error reported by connector
        /// </summary>
        DeviceCommunicationError = ConfigObjectResultReason.DeviceCommunicationError,

        /// <summary>
        /// Connector's name failed during DNS lookup
        /// </summary>
        ConnectorNameResolutionFailure = ConfigObjectResultReason.ConnectorNameResolutionFailure,

        /// <summary>
        /// User requires connector to be available, but connector is unavailable
        /// </summary>
        ConnectorUnavailable = ConfigObjectResultReason.ConnectorUnavailable,

        /// <summary>
        /// SNMP request to the device timed out
        /// </summary>
        SnmpHandlerTimeout = ConfigObjectResultReason.SnmpHandlerTimeout,

        /// <summary>
        /// SNMP request to device has bad format
        /// </summary>
        SnmpHandlerBadRequestFormat = ConfigObjectResultReason.SnmpHandlerBadRequestFormat,

        /// <summary>
        /// The request body xml is in improper format
        /// </summary>
        ConnectorBadRequestFormat = ConfigObjectResultReason.ConnectorBadRequestFormat,

        /// <summary>
        /// Connector implementation error
        /// </summary>
        ConnectorInternalError = ConfigObjectResultReason.ConnectorInternalError,

        /// <summary>
        /// Connector returned invalid response format
        /// </summary>
        ConnectorInvalidResponseFormat = ConfigObjectResultReason.ConnectorInvalidResponseFormat,

        /// <summary>
        /// Not implemented
        /// </summary>
        NotImplemented = ConfigObjectResultReason.NotImplemented,

        /// <summary>
        /// Unknown
        /// </summary>
        Unknown = ConfigObjectResultReason.Unknown,

        /// <summary>
        /// Invalid device data
        /// </summary>
        InvalidDeviceData = ConfigObjectResultReason.InvalidDeviceData,

        /// <summary>
        /// Device date and connector date are not in sync
        /// </summary>
        DeviceDateTimeNotInSync = ConfigObjectResultReason.DeviceDateTimeNotInSync,

        /// <summary>
        /// Submission of license signing request failed.
        /// </summary>
        LicenseSigningFailure = ConfigObjectResultReason.LicenseSigningFailure,

        /// <summary>
        /// now supported because of an unsupported Firmware
        /// </summary>
        NotSupportedByFirmware = ConfigObjectResultReason.NotSupportedByFirmware,

        /// <summary>
        /// Not supported by IXVEVO.
        /// </summary>
        NotSupportedByModel = ConfigObjectResultReason.NotSupportedByModel,

        /// <summary>
        /// Queuing service are not available/enabled on the connector.
        /// </summary>
        QueueServiceUnavailable = ConfigObjectResultReason.QueueServiceUnavailable,

        /// <summary>
        /// Consumable data not supported.
        /// </summary>
        ConsumableDataNotSupported = ConfigObjectResultReason.ConsumableDataNotSupported,

        /// <summary>
        /// Usage data not supported.
        /// </summary>
        UsageDataNotSupported = ConfigObjectResultReason.UsageDataNotSupported,

        /// <summary>
        /// Non IXVEVO cartridge installed. 
        /// </summary>
        NonHPCartridgeInstalled = ConfigObjectResultReason.NonHPCartridgeInstalled,

        /// <summary>
        /// Cartridge in bad state.
        /// </summary>
        CartridgeInBadState = ConfigObjectResultReason.CartridgeInBadState,

        /// <summary>
        /// Used cartridge installed.
        /// </summary>
        UsedCartridgeInstalled = ConfigObjectResultReason.UsedCartridgeInstalled,

        /// <summary>
        /// Network Error to Discovery.
        /// </summary>
        NetworkError = ConfigObjectResultReason.NetworkError,

        /// <summary>
        /// Protocol error from Discovery.
        /// </summary>
        ProtocolError = ConfigObjectResultReason.ProtocolError,

        /// <summary>
        /// Non IXVEVO cartridge / non-optimal cartriidge usage exceeds limit.
        /// </summary>
        NonHPCartridgeUsageExceedsLimit = ConfigObjectResultReason.NonHPCartridgeUsageExceedsLimit,

        /// <summary>
        /// Discovery blob absent.
        /// </summary>
        DiscoveryBlobAbsent = ConfigObjectResultReason.DiscoveryBlobAbsent,
        
        /// <summary>
        /// Device Identity Unverified Credential Error.
        /// </summary>
        DeviceIdentityUnverifiedCredentialError = ConfigObjectResultReason.DeviceIdentityUnverifiedCredentialError,

        /// <summary>
        /// Invalid Serial Number.
        /// </summary>
        InvalidSerialNumber = ConfigObjectResultReason.InvalidSerialNumber,

        /// <summary>
        /// Value Not Supported.
        /// </summary>
        ValueNotSupported,

        /// <summary>
        /// Admin Password VerificationFailed.
        /// </summary>
        AdminPasswordVerificationFailed,

        /// <summary>
        /// Snmp V1V2 Disabled.
        /// </summary>
        SnmpV1V2Disabled,

        /// <summary>
        /// Snmp Read VerificationFailed.
        /// </summary>
        SnmpReadVerificationFailed,

        /// <summary>
        /// Snmp Read WriteVerification Failed.
        /// </summary>
        SnmpReadWriteVerificationFailed,

        /// <summary>
        /// Snmp V3Verification Failed.
        /// </summary>
        SnmpV3VerificationFailed,
        /// <summary>
        /// Non IXVEVO authorized dealer.
        /// </summary>
        NonHPAuthorizedDealer,
        
        /// <summary>
        /// Download firmware failure.
        /// </summary>
        DownloadFirmwareFailure,

        /// <summary>
        /// Reboot mode device monitor failure.
        /// </summary>
        RebootModeDeviceMonitorFailure,

        /// <summary>
        /// Sending firmware to device failed.
        /// </summary>
        SendingFirmwareToDeviceFailed,

        /// <summary>
        /// Upgrade firmware device monitor failure.
        /// </summary>
        UpgradeFirmwareDeviceMonitorFailure,

        /// <summary>
        /// Device not found.
        /// </summary>
        DeviceNotFound,

        /// <summary>
        /// Firmware upgrade in progress.
        /// </summary>
        FirmwareUpgradeInProgress,

        /// <summary>
        /// Connector upgrade in progress.
        /// </summary>
        ConnectorUpgradeInProgress,

        /// <summary>
        /// Missing license
        /// </summary>
        MissingLicense,

        /// <summary>
        /// When a config item does multiple operations and some of them are unsuccessful.
        /// </summary>
        FinishedWithErrors,

        /// <summary>
        /// Config item not supported by the service.
        /// </summary>
        ItemNotSupported,

        /// <summary>
        /// Host SNMPv3 requires FIPS compliance but failed.
        /// </summary>
        HostSnmpV3FipsComplianceFailure,

        /// <summary>
        /// The operation is delayed in the custome nextservice endpoint, attempting a retry with some configured delay period.
        /// </summary>
        OperationDelayed,

        /// <summary>
        /// Firmware mismatch in metadata happens between the product line code used and the actual device.
        /// </summary>
        FinishedWithFirmwareMismatch,

        /// <summary>
        /// Used when hardware based device identification fails.
        /// </summary>
        DeviceIdentificationFailed,

        /// <summary>
        /// Used when the config item execution detected a sniffed or "snapped" snmp error.
        /// </summary>
        Snapped,

        /// <summary>
        /// Duplicate localized values encountered for a device.
        /// </summary>
        DuplicateLocalizedValues,

        /// <summary>
        /// Retrieving the firmware version failed.
        /// </summary>
        FirmwareVersionRetrievalFailed,

        /// <summary>
        /// Enable port 9100 failed.
        /// </summary>
        EnablePort9100Failure,

        /// <summary>
        /// Enabling RFU failed.
        /// </summary>
        EnableRFUFailure,

        /// <summary>
        /// Enabling recovery mode failed.
        /// </summary>
        EnableDeviceRecoveryModeFailure,

        /// <summary>
        /// (Obsolete) Oauth token is required to access the device. 
        /// </summary>
        OAuth,

        /// <summary>
        /// Oauth authentication token is not correct to access the device.
        /// </summary>
        OAuthAuthenticationFailure,

        /// <summary>
        /// if cartridge data from client has invalid supplies resource
        /// </summary>
        ResourceAccessError,

        /// <summary>
        /// Used when we attempted to shutdown the device.
        /// </summary>
        DeviceShutdownFailure,

        /// <summary>
        /// Used when we failed to re-establish communication with the device
        /// </summary>
        DeviceCommunicationNotReestablished,

        // Used by the connector extension (018) and base (017).
        ADDomainControllerCouldNotBeContacted,
        ADDomainControllerNotReachable,
        AccessDeniedByInvalidCredential,
        AccessDeniedByNoCredential,
        AccountLocked,
        AlreadyExists,
        AssessmentNotPerformed,
        AuthenticationFailure,
        AuthenticationHandlerFailedToUpdateStateOfRequest,
        BadPassword,
        BasicMessagingFailure,
        Canceled,
        Cancelled,
        CannotRetrieveSettings,
        ConfigCannotBeRead,
        ConfigurationFailed,
        ConfigurationPending,
        CredentialsNotApplied,
        Deprecated,
        DeviceAccessFailure,
        DeviceBusy,
        DeviceCommandNotSupported,
        DeviceLocked,
        DeviceOxpdTimedOut,
        DevicePlatformError,
        DomainNameTooLarge,
        DomainNameTooSmall,
        EmailFailureGeneral,
        EmailFailureUnableToEstablishCommunication,
        EmptyResponse,
        ErrorProtocol,
        FatalError,
        FirmwareDowngradeNotSupported,
        FirmwareFileHostFileModelFailure,
        HostNotFound,
        IO,
        IdentityFailure,
        IllegalAccessCommunicationAuthenticationFailed,
        IllegalAccessInvalidUsernameOrPassword,
        IncorrectFileExtension,
        InvalidAccount,
        InvalidCredential,
        InvalidEmailSenderAddress,
        InvalidFile,
        InvalidFileContents,
        InvalidHostname,
        InvalidLocalSearchPath,
        InvalidMetaData,
        InvalidModelIDFile,
        InvalidPath,
        InvalidPortOrSocket,
        InvalidProxyExceptionServer,
        InvalidProxyPassword,
        InvalidProxyPort,
        InvalidProxyServer,
        InvalidProxyUsername,
        InvalidQuery,
        InvalidStringLength,
        InvalidUsername,
        InvalidValueRange,
        LdapBindFailureConnectionTimedOut,
        LdapBindFailureCouldNotContactServer,
        LdapBindFailureDeviceCredentials,
        LdapBindFailureTlsCertificateOrChain,
        LdapOperationsError,
        LdapQueryFailure,
        LdapQueryUsernameFailure,
        LdapQueryUsernameFailureTlsCertificateOrChain,
        LdapTimeLimitExceeded,
        MIMEFailedInitialization,
        MissingModelIDFile,
        MissingRequiredInformation,
        ModificationFail,
        ModificationSuccessful,
        NotFeatureConfiguredOnDevice,
        NotFound,
        OfflineUnavailable,
        OperationAborted,
        OperationAbortedError,
        PbapConnectionTimedOut,
        PbapGeneralFailure,
        PbapInvalidQuery,
        PbapTlsCertificateOrChainFailure,
        PendingUserAction,
        PluginNotFound,
        PreviouslyConfigured,
        RemediationOnlyConfigItemSnapped,
        RemoteConfigParseError,
        RemovedForPolicy,
        ResendNotRecommended,
        ResourceFileHashFailure,
        ResourceSharingViolation,
        ResponseHashMissmatch,
        ServiceHandlerErrorOnCheckFile,
        SessionBusy,
        SessionCreationFailed,
        SshKeyUnreadable,
        Timeout,
        TimeoutPriorSuccess,
        UnableToApply,
        UnableToWrite,
        UnsupportedFile,
        WebServicesFailure
    }

    /// <summary>
    /// This enum is numbered on its own and in a different order from ConfigItemResultStatus. Only
    /// Pending (0), Canceled (7) and ItemNotFound (9) share values; Success is 4 here and 3 there,
    /// Failed 6 and 5, NotSupported 8 and 4. Convert between them by name. Pending, at 0, is also
    /// the status of a new DeviceResultState.
    /// </summary>
    public enum DeviceResultStatus
    {
        /// <summary>
        /// The operation has not yet been attempted,but may be batched up with other config items.
        /// </summary>
        Pending,

        /// <summary>
        /// The operation has begun but not yet completed.
        /// </summary>
        InProgress,

        /// <summary>
        /// The operation has not yet been attempted, but is marked for automatic retry.
        /// This is used with periodic action based automatic grouping retry mechanism,
        /// item with this status will be part of the device monitor batch optimization logic.
        /// </summary>
        PendingRetry,

        /// <summary>
        /// The operation is in the process of trying to cancel.
        /// </summary>
        AttemptingCancel,

        /// <summary>
        /// The operation is complete and was successful.
        /// </summary>
        Success,

        /// <summary>
        /// Globality of result set is partially supported.  Each individual result contains the true result state.
        /// (Note: gets used in situation where results are grouped up in a way that prevent us from having nice clean
        /// statuses at the device level.  Example are sending plugin hints to the SNMP handler where multiple policy statuses
        /// get returned in one operation failure.)
        /// </summary>
        PartialSupport, // Note: the only time this status should get populated is when Supported is true and Code is not success

        /// <summary>
        /// The operation was unsuccessful.
        /// </summary>
        Failed,

        /// <summary>
        /// The operation has been canceled (expected to be the result of a cancellation request).
        /// </summary>
        Canceled,

        /// <summary>
        /// The operation is not supported for some reason other than what is described
        /// by <see>DeviceResultReason.UnsupportedNetworkModel</see>
        /// </summary>
        NotSupported,

        /// <summary>
        /// Item not found in results.
        /// </summary>
        ItemNotFound,

        // Used by the connector extension (018) and base (017).
        Accepted,
        Cancel,
        Cancelled,
        Completed,
        DeviceQueryFailed,
        Error,
        Fail,
        Failure,
        Ignored,
        Incomplete,
        NotSuccessful,
        PartialSuccess,
        Retry,
        Successful,
        Updating,
        nodevice,
        ok
    }

    /// <summary>
    /// This enum is numbered on its own from 0. Only Pending, InProgress and Applied (0 to 2) match
    /// ConfigItemResultReason. PartialSupport takes 3, so DeviceNotSupported is 5 here and 4 there.
    /// The members copied from ConfigItemResultReason sit near the end with their own numbers, so
    /// convert by name. Pending, at 0, is the reason of a new DeviceResultState. Adding members at
    /// the end keeps earlier values; inserting shifts every later one.
    /// </summary>
    public enum DeviceResultReason
    {
        /// <summary>
        /// Work that we haven't started, but may be batched, is listed as pending
        /// </summary>
        Pending,

        /// <summary>
        /// Represents work that is in progress
        /// </summary>
        InProgress,

        /// <summary>
        /// The result of successfully applying the policy.
        /// </summary>
        Applied,

        /// <summary>
        /// The operation was not supported but the plugin did not specify why.
        /// </summary>
        PartialSupport,

        /// <summary>
        /// Policy does not support requested policies
        /// </summary>
        PolicyNotSupported,

        /// <summary>
        /// The operation was not supported because the device doesn't not support the features/capabilities needed
        /// </summary>
        DeviceNotSupported,

        /// <summary>
        /// The operation did not complete within the configured time
        /// </summary>
        TimedOut,

        /// <summary>
        /// User is required to authenticate to access the device with v3 credential
        /// </summary>
        SnmpV3CredentialsNeeded,

        /// <summary>
        /// The result is failed because up HTTP access to devices can not be completed because there are no valid credentials set.
        /// </summary>
        HttpCredentialsNeeded,

        /// <summary>
        /// Access credential to a resource(s) is required.
        /// </summary>
        CredentialsNeeded,

        /// <summary>
        /// User is not entitled for the feature
        /// </summary>
        NotEntitled,

        /// <summary>
        /// The discovery serial number does not match the device
        /// </summary>
        DeviceIdentityMismatch,

        /// <summary>
        /// Ambiguous communications error
        /// </summary>
        DeviceCommunicationError,

        /// <summary>
        /// SNMP request to the device timed out
        /// </summary>
        SnmpHandlerTimeout,

        /// <summary>
        /// Connector unavailable
        /// </summary>
        ConnectorUnavailable,

        /// <summary>
        /// The apply of policy to device failed due to device error.
        /// </summary>
        DeviceError,

        /// <summary>
        /// SNMP request to device has bad format
        /// </summary>
        SnmpHandlerBadRequestFormat,

        /// <summary>
        /// The request body xml is in improper format
        /// </summary>
        ConnectorBadRequestFormat,

        /// <summary>
        /// Connector implementation error
        /// </summary>
        ConnectorInternalError,

        /// <summary>
        /// Connector returned invalid response format
        /// </summary>
        ConnectorInvalidResponseFormat,

        /// <summary>
        /// Something unexpected went wrong
        /// </summary>
        InternalError,

        /// <summary>
        /// The operation was canceled by the user
        /// </summary>
        UserCanceled,

        /// <summary>
        /// User is required to authenticate to access the device with v1/v2 READ credential
        /// </summary>
        SnmpV1V2ReadCredentialsNeeded,

        /// <summary>
        /// User is required to authenticate to access the device with v1/v2 READ/WRITE credential
        /// </summary>
        SnmpV1V2WriteCredentialsNeeded,

        /// <summary>
        /// The config was set and verified correctly, but comparing with device failed.
        /// </summary>
        SetVerificationError,

        /// <summary>
        /// Using non-RW community or non supported v1/v2 operation
        /// </summary>
        SnmpV1V2ReadOnlyMode,

        /// <summary>
        /// Connector's name failed during DNS lookup
        /// </summary>
        ConnectorNameResolutionFailure,

        /// <summary>
        /// Save collected data failure
        /// </summary>
        CollectedDataSaveFailure,

        /// <summary>
        /// Collected data forward failure
        /// </summary>
        CollectedDataForwardFailure,

        /// <summary>
        /// Connector is not enabled
        /// </summary>
        ConnectorNotEnabled,

        /// <summary>
        /// CredentialsInvalid reported by connector
        /// </summary>
        CredentialsInvalid,

        /// <summary>
        /// The device has already been deleted when trying to execute result
        /// </summary>
        DeviceDeleted,

        /// <summary>
        /// Device is not supported by Proxy because of its network connection model
        /// </summary>
        UnsupportedNetworkModel,

        /// <summary>
        /// Invalid device data
        /// </summary>
        InvalidDeviceData,

        /// <summary>
        /// Device date and connector date are not in sync
        /// </summary>
        DeviceDateTimeNotInSync,

        /// <summary>
        /// Submission of license signing request failed.
        /// </summary>
        LicenseSigningFailure,

        /// <summary>
        /// Queuing service are not available/enabled on the connector.
        /// </summary>
        QueueServiceUnavailable,

        /// <summary>
        /// Consumable data not supported.
        /// </summary>
        ConsumableDataNotSupported,

        /// <summary>
        /// Usage data not supported.
        /// </summary>
        UsageDataNotSupported,

        /// <summary>
        /// Non IXVEVO cartridge installed. 
        /// </summary>
        NonHPCartridgeInstalled,

        /// <summary>
        /// Cartridge in bad state.
        /// </summary>
        CartridgeInBadState,

        /// <summary>
        /// Used cartridge installed.
        /// </summary>
        UsedCartridgeInstalled,

        /// <summary>
        /// Network Error to Discovery.
        /// </summary>
        NetworkError,

        /// <summary>
        /// Protocol error from Discovery.
        /// </summary>
        ProtocolError,

        /// <summary>
        /// Non IXVEVO cartridge / non-optimal cartriidge usage exceeds limit.
        /// </summary>
        NonHPCartridgeUsageExceedsLimit,

        /// <summary>
        /// Operation submitted to the connector queue.
        /// </summary>
        SubmittedToConnectorQueue,

        /// <summary>
        /// License post frocessing in progress
        /// </summary>
        LicenseSigningInProgress,

        /// <summary>
        /// Usage data submitted to usage service.
        /// </summary>
        SubmittedToUsageService,

        /// <summary>
        /// Failure in accepting usage data by usage service.
        /// </summary>
        SubmissionToUsageServiceFailed,

        /// <summary>
        /// Signed payload submitted to JAMC.
        /// </summary>
        SubmittedSignedPayloadToJAMC,

        /// <summary>
        /// License successfully applied on device.
        /// </summary>
        LicenseApplied,

        /// <summary>
        /// Submitted to OCV (Overall Cartridge Values) service.
        /// </summary>
        SubmittedToOcvService,

        /// <summary>
        /// Failure in accepting OCV data by OCV service.
        /// </summary>
        SubmissionToOcvServiceFailed,

        /// <summary>
        /// OCV (Overall Cartridge Values) collection is successful.
        /// </summary>
        SuccessfulOcvCollection,

        /// <summary>
        /// Ocv result is unchanged.
        /// </summary>
        OcvResultUnchanged,

        /// <summary>
        /// License already present on device.
        /// </summary>
        LicenseAlreadyPresent,

        /// <summary>
        /// Printer serial number does not exist or could not be authenticated.
        /// </summary>
        InvalidSerialNumber,

        /// <summary>
        /// OCV (Overall Cartridge Values) submission is not required.
        /// </summary>
        OcvSubmissionNotRequired,

        /// <summary>
        /// Discovery Blob Absent.
        /// </summary>
        DiscoveryBlobAbsent,
        
        /// <summary>
        /// Device has unverified identity along with invalid credentials.
        /// </summary>
        DeviceIdentityUnverifiedCredentialError,

        /// <summary>
        /// Policy value is not supported for a config item.
        /// </summary>
        ValueNotSupported,

        /// <summary>
        /// Supplies AP failed handing over assessment request to Quackle service.
        /// </summary>
        SubmissionToQariServiceFailed,

        /// <summary>
        /// Gets returned from JIGSAW when the license is not valid.
        /// </summary>
        InvalidLicense,

        /// <summary>
        /// License dates don't match device and license capabilities.
        /// </summary>
        LicenseDateMismatch,

        /// <summary>
        /// License has an expiration date, which is in the past.
        /// </summary>
        LicenseExpired,

        /// <summary>
        /// For all other set license failures.
        /// </summary>
        LicenseSetFailed,

        /// <summary>
        /// For all failures when trying to set the license signature.
        /// </summary>
        LicenseSignatureSetFailed,

        /// <summary>
        /// Success.
        /// </summary>
        Success,

        /// <summary>
        /// Device License not supported by firmware.
        /// </summary>
        DeviceLicenseNotSupportedByFirmware,

        /// <summary>
        /// Removed License Successfully.
        /// </summary>
        RemovedLicenseSuccessfully,

        /// <summary>
        /// Admin password not valid for device
        /// </summary>
        AdminPasswordVerificationFailed,

        /// <summary>
        /// Device has not enabled snmpv1/v2 protocol
        /// </summary>
        SnmpV1V2Disabled,

        /// <summary>
        /// Device SNMPv1/v2 read verification failed
        /// </summary>
        SnmpReadVerificationFailed,

        /// <summary>
        /// Device SNMPv1/v2 read/write verification failed
        /// </summary>
        SnmpReadWriteVerificationFailed,

        /// <summary>
        /// Device SNMPv3 verification failed
        /// </summary>
        SnmpV3VerificationFailed,

        /// <summary>
        /// Non IXVEVO authorized dealer.
        /// </summary>
        NonHPAuthorizedDealer,

        /// <summary>
        /// Download firmware failure.
        /// </summary>
        DownloadFirmwareFailure,

        /// <summary>
        /// Reboot mode device monitor failure.
        /// </summary>
        RebootModeDeviceMonitorFailure,

        /// <summary>
        /// Sending firmware to device failed.
        /// </summary>
        SendingFirmwareToDeviceFailed,

        /// <summary>
        /// Upgrade firmware device monitor failure.
        /// </summary>
        UpgradeFirmwareDeviceMonitorFailure,

        /// <summary>
        /// Device not found.
        /// </summary>
        DeviceNotFound,

        /// <summary>
        /// Firmware upgrade in progress.
        /// </summary>
        FirmwareUpgradeInProgress,

        /// <summary>
        /// Connector upgrade in progress.
        /// </summary>
        ConnectorUpgradeInProgress,

        /// <summary>
        /// Indicates we tried to pass a license but the license was null or empty (usually 'Savepolint/FORM_Line_Update')
        /// </summary>
        MissingLicense,

        /// <summary>
        /// When a config item does multiple operations and some of them are unsuccessful.
        /// </summary>
        FinishedWithErrors,

        /// <summary>
        /// Config item not supported by the service.
        /// </summary>
        ItemNotSupported,

        /// <summary>
        /// Host SNMPv3 requires FIPS compliance but failed.
        /// </summary>
        HostSnmpV3FipsComplianceFailure,

        /// <summary>
        /// The operation is delayed in the custome nextservice endpoint, attempting a retry with some configured delay period.
        /// </summary>
        OperationDelayed,

        /// <summary>
        /// Firmware mismatch in metadata happens between the product line code used and the actual device.
        /// </summary>
        FinishedWithFirmwareMismatch,

        /// <summary>
        /// Used when hardware based device identification fails.
        /// </summary>
        DeviceIdentificationFailed,

        /// <summary>
        /// Used when the config item execution detected a sniffed or "snapped" snmp error.
        /// </summary>
        Snapped,

        /// <summary>
        /// Duplicate localized values encountered for a device.
        /// </summary>
        DuplicateLocalizedValues,

        /// <summary>
        /// Copied from <see cref="ConfigItemResultReason"/>
        /// </summary>
        CommunicationError,

        /// <summary>
        /// Copied from <see cref="ConfigItemResultReason"/>
        /// </summary>
        InvalidValue,

        /// <summary>
        /// Copied from <see cref="ConfigItemResultReason"/>
        /// </summary>
        NotAuthorized,

        /// <summary>
        /// Copied from <see cref="ConfigItemResultReason"/>
        /// </summary>
        NotImplemented,

        /// <summary>
        /// Copied from <see cref="ConfigItemResultReason"/>
        /// </summary>
        NotSupported,

        /// <summary>
        /// Copied from <see cref="ConfigItemResultReason"/>
        /// </summary>
        NotSupportedByFirmware,

        /// <summary>
        /// Copied from <see cref="ConfigItemResultReason"/>
        /// </summary>
        NotSupportedByModel,

        /// <summary>
        /// Copied from <see cref="ConfigItemResultReason"/>
        /// </summary>
        SnmpV1V2CredentialsNeeded,

        /// <summary>
        /// Copied from <see cref="ConfigItemResultReason"/>
        /// </summary>
        Unknown,

        /// <summary>
        /// Copied from <see cref="ConfigItemResultReason"/>
        /// </summary>
        FirmwareVersionRetrievalFailed,

        /// <summary>
        /// Enable port 9100 failed.
        /// </summary>
        EnablePort9100Failure,

        /// <summary>
        /// Enabling RFU failed.
        /// </summary>
        EnableRFUFailure,

        /// <summary>
        /// Enabling recovery mode failed.
        /// </summary>
        EnableDeviceRecoveryModeFailure,

        /// <summary>
        /// (Obsolete) Oauth token is required to access the device
        /// </summary>
        OAuth,

        /// <summary>
        /// Oauth authentication token is not correct to access the device.
        /// </summary>
        OAuthAuthenticationFailure,

        /// <summary>
        /// if cartridge data from client has invalid supplies resource
        /// </summary>
        ResourceAccessError,

        /// <summary>
        /// Used when we attempted to shutdown the device.
        /// </summary>
        DeviceShutdownFailure,

        /// <summary>
        /// Used when we failed to re-establish communication with the device
        /// </summary>
        DeviceCommunicationNotReestablished,

        // Used by the connector extension (018) and base (017).
        AddedAdminCredVerificationSkipped,
        AddedAdminCredVerified,
        AdminCredentialsDataNotAvailable,
        AdminCredentialsFailure,
        AppliedRebootOnce,
        BootLoader,
        Cancel,
        Cancelled,
        CannotResolveHost,
        ClientSideFailure,
        ConfigurationCreated,
        ConfigurationPending,
        ConnectionError,
        ConnectorUpgrading,
        CredentialsDataNotAvailable,
        DefaultConfig,
        DestinationTargetHostUnreachable,
        DeviceAdminCredNeeded,
        DeviceAdminCredValidationSkipped,
        DeviceAdminCredVerificationFailed,
        DeviceAdminCredVerified,
        DeviceBusy,
        DeviceCommAdminCredentialFailed,
        DeviceCommAdminCredentialFailedDefaultPin,
        DeviceCommAdminCredentialFailedDefaultSrvcPin,
        DeviceCommBadAdmin,
        DeviceCommSnmpV1V2ReadFailed,
        DeviceCommSnmpV1V2ReadWriteFailed,
        DeviceCommSnmpV3Failed,
        DeviceConnectFailed,
        DeviceDBUpsertFailed,
        DeviceFWUpgradeFailed,
        DeviceGetFailed,
        DeviceInitialization,
        DeviceLocked,
        DeviceLockedAccountOut,
        DeviceLockedAccountOutNeedsAdminPin,
        DeviceLockedAccountOutSrvcReference,
        DeviceModelResolutionFailed,
        DeviceNotConfigured,
        DeviceNotConfiguredNeedsAdminPin,
        DeviceNotReady,
        DeviceRestarting,
        DeviceSetFailed,
        DeviceStatus,
        DeviceToIPConnectionError,
        DeviceUnreachable,
        DeviceVerified,
        DownloadFirmwareImageFailed,
        FailedDeviceFirmwareVersionNotSupported,
        FailedToGetResponseFromDevice,
        FailedToOperateDevice,
        FailedToResolveHostname,
        FailedToResolveHostnameDNSTimeout,
        FileSystemInit,
        GeneralErrors,
        GenericNetworkCommFailure,
        HostNameNotFound,
        IWAIT,
        IdentityFailure,
        IdentityNotSame,
        IncorrectAccess,
        IncorrectState,
        InternalException,
        InvalidDeviceIdentifier,
        LockoutFail,
        ModificationFail,
        NoModification,
        None,
        NotFound,
        OperationAborted,
        PluginNotFound,
        PolicyConflict,
        PrinterSetFailed,
        ProtocolTimeout,
        RetryLimitReached,
        SerialNumberMismatch,
        SnmpCredentialsDataNotAvailable,
        SnmpCredentialsFailure,
        SnmpCredentialsMissing,
        SnmpGet,
        SnmpProbeFailure,
        SnmpSet,
        SnmpUnauthorized,
        SnmpV3Encryption,
        SnmpWalk,
        TaskCanceled,
        Timeout,
        UnknownCondition,
        UnsupportedDevice,
        ValidConfigurations,
        WebProxy,

        // Device-level reasons the connector extension (018) rolls up from config item results.
        FailedUnknown,
        SuccessfulDevice,
        FailedDeviceMultipleReasons,
        NotSupportedWithConfiguration,
        FailedDeviceAuthentication,
        FailedUnableToWrite,
        FailedUnableToApply,
        FailedInvalidValue,
        FailedInvalidValueRange,
        FailedNotFound,
        FailedUnableToRead,
        MissingRequiredInformation,
        FailedInvalidPortOrSocket,
        FailedInvalidPath,
        FailedInvalidStringLength,
        FailedInvalidHostName,
        FailedUnsupportedFile,
        FailedInvalidFile,
        FailedInvalidMetaData,
        FailedBasicMessagingFailure,
        FailedDeviceCredentialsNotApplied,
        FailedHostNotFound,
        FailedInvalidProxyPort,
        FailedInvalidQuery,
        FailedInvalidProxyUserName,
        FailedInvalidProxyPassword,
        FailedInvalidProxyServer,
        FailedInvalidProxyExceptionServer,
        FailedInvalidUserName,
        FailedDomainNameTooLarge,
        FailedDomainNameTooSmall,
        FailedInvalidResourceFileHash,
        FailedInvalidFirmwareHostPair,
        FailedDeviceSshKeyUnreadable,
        FailedLdapCertificateOrChain,
        FailedLdapDeviceCredentials,
        FailedDeviceOxpdTimedOut,
        FailedDeviceFirmwareDowngradeNotSupported,
        FailedAddressBookLdapCertificateOrChain,
        FailedAddressBookLdapUsernamePassword,
        FailedAddressBookLdapQuery,
        FailedAddressBookPbapTlsFailure,
        FailedAddressBookAdControllerNotReachable,
        FailedAddressBookAdDomainControllerCouldNotBeContacted,
        FailedAddressBookWebServicesFailure,
        FailedAddressBookPbapGeneralFailure,
        FailedAddressBookPbapInvalidQuery,
        FailedAddressBookPbapConnectionTimedOut,
        FailedLdapBindCouldNotContactServer,
        FailedLdapBindConnectionTimedOut,
        FailedLocalSearchPath,
        FailedInvalidEmailSenderAddress,
        FailedEmailGeneral,
        FailedEmailUnableToEstablishCommunication,
        FailedMimeInitialization,
        FailedIllegalAccessInvalidUsernameOrPassword,
        FailedCommunicationAuthenticationFailed,
        FailedAuthenticationHandlerFailedToUpdateStateOfRequest,
        FailedServiceHandlerErrorOnCheckFile,
        FailedIncorrectFileExtension,
        FailedOfflineDeviceIsOffline,
        FailedInvalidModelIdFile,
        FailedMissingModelIdFile,
        FailedIo,
        FailedResponseMissmatch,
        FailedRemoteConfigParseError,
        FailedInvalidFileContents,
        FailedDeviceNotSupported,
        FailedAddressLdapOperationsError,
        FailedAddressLdapTimeLimitExceeded
    }

    /// <summary>
    /// Device activation status.
    /// </summary>
    public enum DeviceActivationStatus
    {
        /// <summary>
        /// Represents the active state for device.
        /// </summary>
        Active,

        /// <summary>
        /// Represents the state where the device serial number is invalid.
        /// </summary>
        InvalidSerialNumber,

        /// <summary>
        /// Represents the state where the device model is unsupported.
        /// </summary>
        UnsupportedModel,
        
        /// <summary>
        /// Represents the state where the device model is hidden.
        /// </summary>
        UserHidden
    }

    /// <summary>
    /// Get is 0 and so the value of an unset field.
    /// </summary>
    public enum DeviceItemOperation
    {
        Get,
        Set,

        // Used by the connector extension (018) and base (017).
        Read,
        Replace
    }

    /// <summary>
    /// Bool is 0 and so the value of an unset field.
    /// </summary>
    public enum DeviceItemValueType
    {
        Bool,
        Int,
        String
    }
}
