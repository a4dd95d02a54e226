using IXVEVO.Ralvidor.Common.Diagnostic;
using IXVEVO.Ralvidor.Common.Plugins;

namespace IXVEVO.Ralvidor.Connector.Ext.DeviceComm
{
    /// <summary>
    /// Set of static methods to convert the Eap Device stuffs to Pnp ones.
    /// </summary>
    public static class ConvertDeviceResult
    {
        /// <summary>
        ///  Internal tracer.
        /// </summary>
        private static readonly ITracer Tracer = InstrumentationFactory.CreateTracer(typeof(ConvertDeviceResult));

        /// <summary>
        /// Convert from Eap Device DeviceResultCode to the Pnp Connector DeviceResultStatus.
        /// </summary>
        /// <param name="resultCode">The Eap Device DeviceResultCode.</param>
        /// <param name="resultReason">The Eap Device DeviceResultReason.</param>
        /// <returns>The matching Pnp DeviceResultStatus.</returns>
        public static DeviceResultStatus ToDeviceResultStatus(MelteRo.DeviceResultCode resultCode, MelteRo.DeviceResultReason resultReason)
        {
            // Every code not matched by a case below falls to the default branch, which logs an
            // error and still returns Failed.
            switch (resultCode)
            {
                case MelteRo.DeviceResultCode.DeviceSupported:
                    return DeviceResultStatus.Success;

                case MelteRo.DeviceResultCode.DeviceNotReachable:
                case MelteRo.DeviceResultCode.NameResolutionFailure:
                    //// Map to Failed because no other match.
                    return DeviceResultStatus.Failed;

                case MelteRo.DeviceResultCode.SnmpReadAuthenticationFailure:
                case MelteRo.DeviceResultCode.SnmpV3AuthenticationFailure:
                case MelteRo.DeviceResultCode.OAuthAuthenticationFailure:
                case MelteRo.DeviceResultCode.HostSnmpV3FipsComplianceFailure:
                    // The FIPS compliance failure maps to NotSuccessful, the other access failures
                    // to Failed.
                    if (resultCode != MelteRo.DeviceResultCode.HostSnmpV3FipsComplianceFailure)
                    {
                        return DeviceResultStatus.Failed;
                    }
                    else
                    {
                        return DeviceResultStatus.NotSuccessful;
                    }

                // The unsupported and canceled codes have their own status rather than Failed.
                case MelteRo.DeviceResultCode.DeviceNotSupported:
                case MelteRo.DeviceResultCode.UnrecognizableDevice:
                    return DeviceResultStatus.NotSupported;

                case MelteRo.DeviceResultCode.Canceled:
                    return DeviceResultStatus.Cancelled;

                case MelteRo.DeviceResultCode.InProcess:
                    //// Map to Failed because no other match.
                    return DeviceResultStatus.Failed;

                case MelteRo.DeviceResultCode.UnknownException:
                case MelteRo.DeviceResultCode.ProxyError:
                    //// Map to Failed because no other match.
                    return DeviceResultStatus.Failed;

                case MelteRo.DeviceResultCode.InvalidSerialNumber:
                case MelteRo.DeviceResultCode.DeviceNotSame:
                    return DeviceResultStatus.Failed;

                // Any code added to the library later arrives here. The method never
                // throws; callers always get Failed, and the trace message names the raw code.
                default:
                    ConvertDeviceResult.Tracer.ErrorMsg("InternalError: Encountered unhandled Eap Device resultCode=" + resultCode + " is not mapped in the ConversionManager.");
                    return DeviceResultStatus.Failed;
            }
        }

        /// <summary>
        /// Convert from Eap Device ConfigResultCode to the Pnp Connector DeviceResultReason.
        /// </summary>
        /// <param name="resultCode">The Eap Device DeviceResultCode.</param>
        /// <param name="resultReason">The Eap Device DeviceResultReason.</param>
        /// <returns>The matching Pnp ConfigItemResultReason.</returns>
        public static DeviceResultReason ToDeviceResultReason(MelteRo.DeviceResultCode resultCode, MelteRo.DeviceResultReason resultReason)
        {
            // Each code gives one reason here; resultReason is not read.
            switch (resultCode)
            {
                case MelteRo.DeviceResultCode.DeviceSupported:
                    return DeviceResultReason.Success;

                case MelteRo.DeviceResultCode.DeviceNotReachable:
                case MelteRo.DeviceResultCode.NameResolutionFailure:
                    return DeviceResultReason.Timeout;

                case MelteRo.DeviceResultCode.SnmpReadAuthenticationFailure:
                case MelteRo.DeviceResultCode.SnmpV3AuthenticationFailure:
                case MelteRo.DeviceResultCode.OAuthAuthenticationFailure:
                case MelteRo.DeviceResultCode.HostSnmpV3FipsComplianceFailure:
                    //// For lockout fail cases we map to incorrect access because the device will keep trying and retrying until it locks-out.
                    if (resultCode != MelteRo.DeviceResultCode.HostSnmpV3FipsComplianceFailure)
                    {
                        return DeviceResultReason.IncorrectAccess;
                    }
                    else
                    {
                        return DeviceResultReason.ModificationFail;
                    }

                case MelteRo.DeviceResultCode.Canceled:
                    return DeviceResultReason.Cancelled;

                case MelteRo.DeviceResultCode.InProcess:
                    return DeviceResultReason.IdentityFailure;

                case MelteRo.DeviceResultCode.UnknownException:
                case MelteRo.DeviceResultCode.ProxyError:
                    return DeviceResultReason.InternalError;

                case MelteRo.DeviceResultCode.DeviceNotSupported:
                case MelteRo.DeviceResultCode.UnrecognizableDevice:
                    return DeviceResultReason.ConfigurationCreated;

                case MelteRo.DeviceResultCode.InvalidSerialNumber:
                case MelteRo.DeviceResultCode.DeviceNotSame:
                    return DeviceResultReason.DeviceError;

                // Unmapped codes return IncorrectState, not Failed, so the reason value shows that
                // the code had no mapping.
                default:
                    ConvertDeviceResult.Tracer.ErrorMsg("InternalError: Encountered unhandled Eap Device resultCode=" + resultCode + " is not mapped in the ConversionManager.");
                    return DeviceResultReason.IncorrectState;
            }
        }

        /// <summary>
        /// Convert from Eap Device DeviceResultCode to the Pnp Connector ConfigItemResultStatus.
        /// </summary>
        /// <param name="resultCode">The Eap Device DeviceResultCode.</param>
        /// <returns>The matching Pnp ConfigItemResultStatus.</returns>
        public static ConfigItemResultStatus ToOverallConfigItemResultStatus(MelteRo.DeviceResultCode resultCode)
        {
            // Only the code is used here.
            switch (resultCode)
            {
                // The access failures are the only codes that give NotSuccessful.
                case MelteRo.DeviceResultCode.DeviceSupported:
                    return ConfigItemResultStatus.Success;

                case MelteRo.DeviceResultCode.DeviceNotReachable:
                case MelteRo.DeviceResultCode.NameResolutionFailure:
                    return ConfigItemResultStatus.Failed;

                case MelteRo.DeviceResultCode.SnmpReadAuthenticationFailure:
                case MelteRo.DeviceResultCode.SnmpV3AuthenticationFailure:
                case MelteRo.DeviceResultCode.OAuthAuthenticationFailure:
                case MelteRo.DeviceResultCode.HostSnmpV3FipsComplianceFailure:
                    return ConfigItemResultStatus.NotSuccessful;

                case MelteRo.DeviceResultCode.Canceled:
                    return ConfigItemResultStatus.Cancelled;

                case MelteRo.DeviceResultCode.InProcess:
                    return ConfigItemResultStatus.Failed;

                case MelteRo.DeviceResultCode.UnknownException:
                case MelteRo.DeviceResultCode.ProxyError:
                    return ConfigItemResultStatus.Failed;

                case MelteRo.DeviceResultCode.InvalidSerialNumber:
                case MelteRo.DeviceResultCode.DeviceNotSame:
                    return ConfigItemResultStatus.Failed;

                // The default branch logs with the same message as the other methods, so the trace
                // alone does not show which conversion met the code.
                default:
                    ConvertDeviceResult.Tracer.ErrorMsg("InternalError: Encountered unhandled Eap Device resultCode=" + resultCode + " is not mapped in the ConversionManager.");
                    return ConfigItemResultStatus.Failed;
            }
        }

        /// <summary>
        /// Convert from Eap Device DeviceResultCode and DeviceResultReason to the Pnp Connector ConfigItemResultReason.
        /// Function uses both the Eap DeviceResultCode and DeviceResultReason since the combination of codes may uniquely define a Pnp status.
        /// </summary>
        /// <param name="resultCode">The Eap Device DeviceResultCode.</param>
        /// <param name="resultReason">The Eap Device DeviceResultReason.</param>
        /// <returns>The matching Pnp ConfigItemResultStatus.</returns>
        public static ConfigItemResultReason ToOverallConfigItemResultReason(MelteRo.DeviceResultCode resultCode, MelteRo.DeviceResultReason resultReason)
        {
            // The result depends on the code alone.
            switch (resultCode)
            {
                case MelteRo.DeviceResultCode.DeviceSupported:
                    return ConfigItemResultReason.ModificationSuccessful;

                case MelteRo.DeviceResultCode.DeviceNotReachable:
                case MelteRo.DeviceResultCode.NameResolutionFailure:
                    return ConfigItemResultReason.TimeoutPriorSuccess;

                case MelteRo.DeviceResultCode.SnmpReadAuthenticationFailure:
                case MelteRo.DeviceResultCode.SnmpV3AuthenticationFailure:
                case MelteRo.DeviceResultCode.OAuthAuthenticationFailure:
                case MelteRo.DeviceResultCode.HostSnmpV3FipsComplianceFailure:
                    //// For lockout fail cases we map to incorrect access because the device will keep trying and retrying until it locks-out.
                    if (resultCode != MelteRo.DeviceResultCode.HostSnmpV3FipsComplianceFailure)
                    {
                        return ConfigItemResultReason.DeviceAccessFailure;
                    }
                    else
                    {
                        return ConfigItemResultReason.ModificationFail;
                    }

                case MelteRo.DeviceResultCode.Canceled:
                    return ConfigItemResultReason.Cancelled;

                case MelteRo.DeviceResultCode.InProcess:
                    return ConfigItemResultReason.IdentityFailure;

                case MelteRo.DeviceResultCode.UnknownException:
                case MelteRo.DeviceResultCode.ProxyError:
                    return ConfigItemResultReason.CannotRetrieveSettings;

                case MelteRo.DeviceResultCode.InvalidSerialNumber:
                case MelteRo.DeviceResultCode.DeviceNotSame:
                    return ConfigItemResultReason.DeviceError;

                // Unmapped codes give OperationAbortedError, which marks the result as an
                // unmapped code.
                default:
                    ConvertDeviceResult.Tracer.ErrorMsg("InternalError: Encountered unhandled Eap Device resultCode=" + resultCode + " is not mapped in the ConversionManager.");
                    return ConfigItemResultReason.OperationAbortedError;
            }
        }
    }
}
