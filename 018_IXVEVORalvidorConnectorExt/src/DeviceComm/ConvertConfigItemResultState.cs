using System;
using IXVEVO.Ralvidor.Common.Diagnostic;
using IXVEVO.Ralvidor.Common.Plugins;
using McoTranslation.Message;

namespace IXVEVO.Ralvidor.Connector.Ext.DeviceComm
{
    /// <summary>
    /// Handles translation between the ConfigItemResult and its states to EAP Result.
    /// </summary>
    public static class ConvertConfigItemResultState
    {
        private static readonly ITracer Tracer = InstrumentationFactory.CreateTracer(typeof (ConvertConfigItemResultState));

        /// <summary>
        /// Returns a ConfigItemResult ResultState Object representing the MSL Command Result State. 
        /// </summary>
        /// <param name="mcoResultCode">result code.</param>
        /// <param name="mcoResultReason">mco result reason</param>
        /// <returns>
        /// ConfigItemResultState object representing the result of the translated eapResults.
        /// </returns>
        public static ConfigItemResultState ToConfigItemResultState(McoResultCode mcoResultCode, McoResultReason mcoResultReason)
        {
            Tracer.DebugMsg("Converting to ConfigItemResultState: mcoResultCode [" + mcoResultCode + "] eapReason: [" + mcoResultReason + "]");

            // Status is computed first because ConvertToReason needs it to resolve
            // McoResultReason.None into a concrete reason.
            ConfigItemResultStatus status = ConvertToStatus(mcoResultCode);
            ConfigItemResultReason reason = ConvertToReason(mcoResultReason, status);
            switch (status)
            {
                case ConfigItemResultStatus.Success:
                case ConfigItemResultStatus.PartialSucceeded:
                    break;
                default:
                    // Queued, Failed and any other non-success status reach this point, so only
                    // InProgress is excluded from the diagnostic path and the error log.
                    if (status != ConfigItemResultStatus.InProgress)
                    {
                        // InvalidValue and InternalError are logged as errors because they usually
                        // mean the request or the mapping itself was wrong, not the device.
                        if (reason == ConfigItemResultReason.InternalError || 
                            reason == ConfigItemResultReason.InvalidValue)
                        {
                                        Tracer.ErrorMsg("InternalError or InvalidValue while converting to ConfigItemResultState: eapCode=" +
                                                        mcoResultCode + " eapReason=" + mcoResultReason);
                        }
                        // Credential-related reasons skip the diagnostic, so the raw device code
                        // and reason are never attached to them; they fall through to the plain
                        // result below.
                        if (IsNotCredentialError(reason))
                            return new ConfigItemResultState()
                            {
                                Reason = reason, 
                                Status = status,
                                Diagnostic = new ConfigItemResultDiagnostic()
                                {
                                    EapResultCode =  mcoResultCode.ToString(),
                                    EapResultReason =  mcoResultReason.ToString()
                                },                                
                            };
                    }
                    break;
            }
            // Reached for success, partial success, InProgress and credential-related failures;
            // the result has no Diagnostic.
            return new ConfigItemResultState() {Reason = reason, Status = status};
        }

        /// <summary>
        /// Returns false for the six reasons treated as credential or account problems; NotFound is
        /// among them although no device reason maps to it here.
        /// </summary>
        private static bool IsNotCredentialError(ConfigItemResultReason reason)
        {
            return
                reason != ConfigItemResultReason.AccessDeniedByInvalidCredential
                && reason != ConfigItemResultReason.InvalidCredential
                && reason != ConfigItemResultReason.AccountLocked
                && reason != ConfigItemResultReason.InvalidAccount
                && reason != ConfigItemResultReason.AccessDeniedByNoCredential
                && reason != ConfigItemResultReason.NotFound;
        }

        /// <summary>
        /// Converts to result status.
        /// </summary>
        /// <param name="resultCode">The result code.</param>
        /// <returns></returns>
        private static ConfigItemResultStatus ConvertToStatus(McoResultCode resultCode)
        {
            switch (resultCode)
            {
                case McoResultCode.Failed:
                    return ConfigItemResultStatus.Failed;
                case McoResultCode.Success:
                    return ConfigItemResultStatus.Success;
                case McoResultCode.McoNotSupported:
                case McoResultCode.TransformNotSupported:
                    return ConfigItemResultStatus.NotSupported;
                case McoResultCode.McoNotFound:
                    return ConfigItemResultStatus.ItemNotFound;
                case McoResultCode.Canceled:
                    return ConfigItemResultStatus.Canceled;
            }
            // Any code without a case, including values added to McoResultCode later, is logged
            // and reported as Failed.
            Tracer.ErrorMsg("InternalError: Encountered unhandled Eap ConfigItem resultCode=" + resultCode + " is not mapped in the ConversionManager.");
            return ConfigItemResultStatus.Failed;
        }

        /// <summary>
        /// Converts to result reason. Maintains default behavior, as well as
        /// returning Operation specific ConfigItemResultReasons.
        /// </summary>
        /// <param name="resultReason">The eap result reason.</param>
        /// <param name="resultStatus">The result status.</param>
        /// <returns>
        /// A ConfigItemResultReason representing the result being translated.
        /// </returns>
        internal static ConfigItemResultReason ConvertToReason(McoResultReason resultReason, ConfigItemResultStatus resultStatus)
        {
            // Several device reasons collapse into one platform reason; the original value stays
            // visible only through the diagnostic on non-credential failures.
            switch (resultReason)
            {
                case McoResultReason.AclDuplicateServerAddress:
                    return ConfigItemResultReason.AlreadyExists;
                case McoResultReason.AdminPasswordVerificationFailed:
                case McoResultReason.SnmpReadVerificationFailed:
                case McoResultReason.SnmpReadWriteVerificationFailed:
                case McoResultReason.SnmpV3VerificationFailed:
                    return ConfigItemResultReason.AccessDeniedByInvalidCredential;
                case McoResultReason.HttpAuthorizationFailed:
                case McoResultReason.SnmpSetAuthorizationFailed:
                case McoResultReason.SnmpV1V2ReadAuthorizationFailed:
                case McoResultReason.PjlAuthorizationFailed:
                case McoResultReason.DsmpSetAuthorizationFailed:
                case McoResultReason.FileSystemAccessAuthorizationFailed:
                    return ConfigItemResultReason.InvalidCredential;
                case McoResultReason.DeviceError:
                case McoResultReason.ErrorRetrievingDataFromDevice:
                case McoResultReason.SetVerifyFailed:
                    return ConfigItemResultReason.DeviceError;
                case McoResultReason.ConstraintFailed:
                case McoResultReason.InvalidJsonFormat:
                case McoResultReason.InvalidInput:
                case McoResultReason.McoValidationFailed:
                case McoResultReason.OldPasswordMismatch:
                case McoResultReason.ReadOnlyMco:
                case McoResultReason.WriteOnlyMco:
                case McoResultReason.DuplicateLocalizedValues:
                case McoResultReason.ValueIsGreaterthanLockoutTime:
                case McoResultReason.InvalidPasswordLength:
                case McoResultReason.InvalidUserNameLength:
                case McoResultReason.InvalidMcoType:
                case McoResultReason.NonCompliantPassword:
                case McoResultReason.PasswordShouldNotContainUserName:
                    return ConfigItemResultReason.InvalidValue;            
                case McoResultReason.NotSupportedByModel:
                case McoResultReason.NotSupportedByFirmware:
                case McoResultReason.HardwareNotPresent:
                case McoResultReason.SecureDiskNotInstalled:
                case McoResultReason.OXPdNotInstalled:
                case McoResultReason.ChannelNotSupported:
                case McoResultReason.PrivacyProtocolNotSupported:
                case McoResultReason.ZebraLinkOsVersionNotSupported:
                case McoResultReason.ValueNotSupported:
                case McoResultReason.ResourceNotFound:
                case McoResultReason.FileNotFound:
                    return ConfigItemResultReason.NotSupported;
                case McoResultReason.None:
                    Tracer.DebugMsg("Convert to reason - ConfigItemResultReason: " + resultReason + " ConfigItemResultStatus: " + resultStatus);
                    // None carries no reason of its own, so the reason is derived from the
                    // already-translated status rather than from the device reason.
                    ConfigItemResultReason reasonForNone = ConfigItemResultState.GetReasonForNoneUsingResultCode(resultStatus);
                    return reasonForNone;
                   
                case McoResultReason.Unknown:
                    return ConfigItemResultReason.ResendNotRecommended;
                case McoResultReason.NetworkError:
                case McoResultReason.NetworkConnectionRefused:
                case McoResultReason.ResourceAccessError:
                    return ConfigItemResultReason.DeviceCommunicationError;
                case McoResultReason.ItemNotSupportedByCurrentDeviceConfiguration:
                case McoResultReason.SnmpV1V2Disabled:
                case McoResultReason.HTTPSDisabled:
                case McoResultReason.IppIppsDisabled:
                case McoResultReason.TLSProtocolsDisabled:
                case McoResultReason.PjlDeviceAccessCommandsDisabled:
                case McoResultReason.SnmpReadOnlyMode:
                    return ConfigItemResultReason.NotFeatureConfiguredOnDevice;
                case McoResultReason.ServerBusy:
                    return ConfigItemResultReason.DeviceBusy;
                case McoResultReason.ManagedByDSS:
                    return ConfigItemResultReason.ResourceSharingViolation;
                case McoResultReason.InitialAdminPasswordRequired:
                    // A required initial password is treated as a missing credential, so its result
                    // carries no diagnostic.
                    return ConfigItemResultReason.AccessDeniedByNoCredential;
                case McoResultReason.ValueNotPresent:
                    return ConfigItemResultReason.EmptyResponse;
                case McoResultReason.NetworkTimeout:
                case McoResultReason.DsmpNetworkTimeout:
                    return ConfigItemResultReason.Timeout;
                case McoResultReason.NotImplemented:
                    return ConfigItemResultReason.NotImplemented;
                case McoResultReason.MissingLicense:
                    return ConfigItemResultReason.NotAuthorized;
                case McoResultReason.ItemResponseProcessorFailed:
                case McoResultReason.ItemRequestProcessorFailed:
                case McoResultReason.MappingFailed:
                    return ConfigItemResultReason.InternalError;
            }

            // Any reason without a case is logged and reported as InternalError, which in turn
            // makes ToConfigItemResultState log again for non-success statuses.
            Tracer.ErrorMsg("InternalError - encountered unhandled Eap ConfigItem resultReason=" + resultReason +
                            " is not mapped in the ConversionManager. Returning InternalError");
            return ConfigItemResultReason.InternalError;
        }
    }
}
