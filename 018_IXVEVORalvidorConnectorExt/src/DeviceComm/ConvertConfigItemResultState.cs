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
            // McoResultReason_None into a concrete reason.
            ConfigItemResultStatus status = ConvertToStatus(mcoResultCode);
            ConfigItemResultReason reason = ConvertToReason(mcoResultReason, status);
            switch (status)
            {
                case ConfigItemResultStatus.Succeeded:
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
                case McoResultCode.McoResultCode_CommFail:
                    return ConfigItemResultStatus.Failed;
                // DeviceResponseFail maps to Succeeded, so a failing device response is reported
                // with a success status and no diagnostic; only the reason can still describe the
                // failure.
                case McoResultCode.McoResultCode_DeviceResponseFail:
                    return ConfigItemResultStatus.Succeeded;
                // InternalError is grouped with InProgress, so an internal error code yields an
                // InProgress status with no diagnostic attached.
                case McoResultCode.McoResultCode_InProgress:
                case McoResultCode.McoResultCode_InternalError:
                    return ConfigItemResultStatus.InProgress;
                case McoResultCode.McoResultCode_Success:
                    return ConfigItemResultStatus.Succeeded;
                case McoResultCode.McoResultCode_UserFail:
                    return ConfigItemResultStatus.Failed;
                case McoResultCode.McoResultCode_OperationPending:
                    return ConfigItemResultStatus.Queued;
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
                case McoResultReason.McoResultReason_AlreadyExists:
                    return ConfigItemResultReason.AlreadyExists;
                case McoResultReason.McoResultReason_ConnectionAborted:
                case McoResultReason.McoResultReason_Corrupt:
                case McoResultReason.McoResultReason_PermanentError:
                case McoResultReason.McoResultReason_Unexpected:
                    return ConfigItemResultReason.FatalError;
                case McoResultReason.McoResultReason_ErrCredentialVerifyFail:
                case McoResultReason.McoResultReason_Err_LocalReset:
                    // A local reset is reported the same way as a failed credential check, so
                    // neither carries a diagnostic.
                    return ConfigItemResultReason.AccessDeniedByInvalidCredential;
                case McoResultReason.McoResultReason_CredentialNotAuthorized:
                case McoResultReason.McoResultReason_HttpUnauthorized:
                    return ConfigItemResultReason.InvalidCredential;
                case McoResultReason.McoResultReason_Failure:
                case McoResultReason.McoResultReason_OperationFailed:
                case McoResultReason.McoResultReason_Err_Gpf:
                case McoResultReason.McoResultReason_Err_Posix:
                case McoResultReason.McoResultReason_HttpInternalError:
                    return ConfigItemResultReason.DeviceError;
                case McoResultReason.McoResultReason_Err_RuleViolation:
                case McoResultReason.McoResultReason_Err_SyncMismatch:
                case McoResultReason.McoResultReason_TooBig:
                case McoResultReason.McoResultReason_UnsupportedValue:
                case McoResultReason.McoResultReason_InvalidFormat:
                case McoResultReason.McoResultReason_InvalidValue:
                case McoResultReason.McoResultReason_IllegalRequest:
                case McoResultReason.McoResultReason_IllegalValue:
                case McoResultReason.McoResultReason_Invalid_Object:
                case McoResultReason.McoResultReason_NotMatch:
                case McoResultReason.McoResultReason_SyntaxError:
                case McoResultReason.McoResultReason_UnknownObject:
                case McoResultReason.McoResultReason_Err_ReadOnly:
                case McoResultReason.McoResultReason_Err_AlreadyExist:
                case McoResultReason.McoResultReason_TooSmall:
                case McoResultReason.McoResultReason_OutOfRange:
                case McoResultReason.McoResultReason_InvalidLength:
                case McoResultReason.McoResultReason_InvalidType:
                case McoResultReason.McoResultReason_InvalidParameter:
                case McoResultReason.McoResultReason_Err_InvalidParam:
                    // Err_AlreadyExist lands here as InvalidValue, while
                    // McoResultReason_AlreadyExists maps to AlreadyExists; the two similarly named
                    // reasons are kept separate.
                    return ConfigItemResultReason.InvalidValue;            
                case McoResultReason.McoResultReason_DeviceNotSupportFeature:
                case McoResultReason.McoResultReason_Err_NotSupport:
                case McoResultReason.McoResultReason_Err_NotFound:
                // McoResultReason_NotFound becomes NotSupported, never
                // ConfigItemResultReason.NotFound, so it does not count as a credential error.
                case McoResultReason.McoResultReason_NotFound:
                case McoResultReason.McoResultReason_WrongSoftwareVersion:
                case McoResultReason.McoResultReason_UnsupportedProtocol:
                case McoResultReason.McoResultReason_UnsupportedOperation:
                    return ConfigItemResultReason.NotSupported;
                case McoResultReason.McoResultReason_None:
                    Tracer.DebugMsg("Convert to reason - ConfigItemResultReason: " + resultReason + " ConfigItemResultStatus: " + resultStatus);
                    // None carries no reason of its own, so the reason is derived from the
                    // already-translated status rather than from the device reason.
                    ConfigItemResultReason reasonForNone = ConfigItemResultState.GetReasonForNoneUsingResultCode(resultStatus);
                    return reasonForNone;
                   
                case McoResultReason.McoResultReason_CantDetermineStatus:
                    return ConfigItemResultReason.ResendNotRecommended;
                case McoResultReason.McoResultReason_NoResponse:
                    return ConfigItemResultReason.DeviceCommunicationError;
                case McoResultReason.McoResultReason_NotSupport:
                    return ConfigItemResultReason.DeviceCommandNotSupported;
                case McoResultReason.McoResultReason_InvalidConfiguration:
                    return ConfigItemResultReason.NotFeatureConfiguredOnDevice;
                case McoResultReason.McoResultReason_Busy:
                case McoResultReason.McoResultReason_Err_Busy:
                    return ConfigItemResultReason.DeviceBusy;
                case McoResultReason.McoResultReason_BadPassword:
                    return ConfigItemResultReason.BadPassword;
                case McoResultReason.McoResultReason_Obsolete:
                    return ConfigItemResultReason.Deprecated;
                case McoResultReason.McoResultReason_DeviceGuarded:
                    return ConfigItemResultReason.ResourceSharingViolation;
                case McoResultReason.McoResultReason_PasswordChangeRequired:
                    // PasswordChangeRequired is treated as a missing credential, so its result
                    // carries no diagnostic.
                    return ConfigItemResultReason.AccessDeniedByNoCredential;
                case McoResultReason.McoResultReason_EmptyResponse:
                    return ConfigItemResultReason.EmptyResponse;
                case McoResultReason.McoResultReason_AccountLocked:
                    return ConfigItemResultReason.AccountLocked;
                case McoResultReason.McoResultReason_SessionBusy:
                    return ConfigItemResultReason.SessionBusy;
                case McoResultReason.McoResultReason_ConnectionPending:
                    return ConfigItemResultReason.PendingUserAction;
                case McoResultReason.McoResultReason_Timeout:
                case McoResultReason.McoResultReason_Err_Timeout:
                case McoResultReason.McoResultReason_ConnectionTimeout:
                case McoResultReason.McoResultReason_SessionTimeout:
                case McoResultReason.McoResultReason_ResponseTimeout:
                // An uncertain acknowledgement is reported as a timeout.
                case McoResultReason.McoResultReason_UncertainAcknowledgement:
                    return ConfigItemResultReason.Timeout;
                case McoResultReason.McoResultReason_Err_CantStartSession:
                    return ConfigItemResultReason.SessionCreationFailed;
                case McoResultReason.McoResultReason_Err_Canceled:
                    return ConfigItemResultReason.Canceled;
                case McoResultReason.McoResultReason_Err_NotImplemented:
                    return ConfigItemResultReason.NotImplemented;
                case McoResultReason.McoResultReason_InsufficientAuthPrivilege:
                    return ConfigItemResultReason.NotAuthorized;
                case McoResultReason.McoResultReason_Internal:
                case McoResultReason.McoResultReason_Err_Internal:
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
