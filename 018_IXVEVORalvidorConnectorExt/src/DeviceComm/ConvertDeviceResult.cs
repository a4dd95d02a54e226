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
            // Every code not matched by a case below, Skipped included, falls to the default
            // branch, which logs an error and still returns Failed.
            switch (resultCode)
            {
                case MelteRo.DeviceResultCode.Created:
                    //// Map to Failed because no other match.
                    return DeviceResultStatus.Failed;

                case MelteRo.DeviceResultCode.Success:
                    //// Map to Failed because no other match.
                    return DeviceResultStatus.Failed;

                case MelteRo.DeviceResultCode.Timeout:
                    //// Map to Failed because no other match.
                    return DeviceResultStatus.Failed;

                case MelteRo.DeviceResultCode.Fail:
                    // Fail is the only code whose status depends on the reason. A lockout failure
                    // maps to Failed, and every other reason under Fail maps to NotSuccessful.
                    if (MelteRo.DeviceResultReason.LockoutFail == resultReason)
                    {
                        return DeviceResultStatus.Failed;
                    }
                    else
                    {
                        return DeviceResultStatus.NotSuccessful;
                    }

                // UnSupported and Cancel are the only codes here with their own status rather than
                // Failed.
                case MelteRo.DeviceResultCode.UnSupported:
                    return DeviceResultStatus.NotSupported;

                case MelteRo.DeviceResultCode.Cancel:
                    return DeviceResultStatus.Cancelled;

                case MelteRo.DeviceResultCode.Start:
                    //// Map to Failed because no other match.
                    return DeviceResultStatus.Failed;

                case MelteRo.DeviceResultCode.Error:
                    //// Map to Failed because no other match.
                    return DeviceResultStatus.Failed;

                case MelteRo.DeviceResultCode.Aborted:
                    //// Map to Failed because no other match.
                    return DeviceResultStatus.Failed;

                case MelteRo.DeviceResultCode.PolicyViolation:
                    //// Map to Failed because no other match.
                    return DeviceResultStatus.Failed;

                case MelteRo.DeviceResultCode.PluginError:
                    //// Map to Failed because no other match.
                    return DeviceResultStatus.Failed;

                case MelteRo.DeviceResultCode.DeviceConfigurationFail:
                    //// Map to Failed because no other match.
                    return DeviceResultStatus.Failed;

                case MelteRo.DeviceResultCode.DeviceConfigurationPending:
                    //// Map to Failed because no other match.
                    return DeviceResultStatus.Failed;

                case MelteRo.DeviceResultCode.InvalidData:
                    return DeviceResultStatus.Failed;

                // Skipped and any code added to the library later arrive here. The method never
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
            // Each code gives one reason here, except Created and Fail, which also look at
            // resultReason. Skipped has no case and goes to the default branch.
            switch (resultCode)
            {
                case MelteRo.DeviceResultCode.Created:
                    // A Created result whose reason is NoModification reports ValidConfigurations.
                    // Any other Created reason reports ConfigurationCreated.
                    if (MelteRo.DeviceResultReason.NoModification == resultReason)
                    {
                        return DeviceResultReason.ValidConfigurations;
                    }

                    return DeviceResultReason.ConfigurationCreated;

                case MelteRo.DeviceResultCode.Success:
                    return DeviceResultReason.Success;

                case MelteRo.DeviceResultCode.Timeout:
                    return DeviceResultReason.Timeout;

                case MelteRo.DeviceResultCode.Fail:
                    //// For lockout fail cases we map to incorrect access because the device will keep trying and retrying until it locks-out.
                    if (MelteRo.DeviceResultReason.LockoutFail == resultReason)
                    {
                        return DeviceResultReason.IncorrectAccess;
                    }
                    else
                    {
                        return DeviceResultReason.ModificationFail;
                    }

                case MelteRo.DeviceResultCode.Cancel:
                    return DeviceResultReason.Cancelled;

                case MelteRo.DeviceResultCode.Start:
                    return DeviceResultReason.IdentityFailure;

                case MelteRo.DeviceResultCode.Error:
                    return DeviceResultReason.InternalError;

                case MelteRo.DeviceResultCode.Aborted:
                    return DeviceResultReason.OperationAborted;

                case MelteRo.DeviceResultCode.PolicyViolation:
                    return DeviceResultReason.PolicyConflict;

                case MelteRo.DeviceResultCode.PluginError:
                    return DeviceResultReason.PluginNotFound;

                case MelteRo.DeviceResultCode.DeviceConfigurationFail:
                    return DeviceResultReason.DefaultConfig;

                case MelteRo.DeviceResultCode.DeviceConfigurationPending:
                    return DeviceResultReason.ConfigurationPending;

                // UnSupported shares ConfigurationCreated with the Created branch above, so
                // callers cannot tell the two apart by reason alone.
                case MelteRo.DeviceResultCode.UnSupported:
                    return DeviceResultReason.ConfigurationCreated;

                case MelteRo.DeviceResultCode.InvalidData:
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
            // Only the code is used here. The reason does not change the overall status, even for
            // a lockout failure under Fail.
            switch (resultCode)
            {
                // Created is the only code that gives ConfigItemResultStatus.Success. Fail is the
                // only code that gives NotSuccessful.
                case MelteRo.DeviceResultCode.Created:
                    return ConfigItemResultStatus.Success;

                case MelteRo.DeviceResultCode.Success:
                    return ConfigItemResultStatus.Failed;

                case MelteRo.DeviceResultCode.Timeout:
                    return ConfigItemResultStatus.Failed;

                case MelteRo.DeviceResultCode.Fail:
                    return ConfigItemResultStatus.NotSuccessful;

                // Unlike the two per-device methods, this method has a case for Skipped, so
                // Skipped does not reach the default branch or log an error here.
                case MelteRo.DeviceResultCode.Skipped:
                    return ConfigItemResultStatus.Failed;

                case MelteRo.DeviceResultCode.Cancel:
                    return ConfigItemResultStatus.Cancelled;

                case MelteRo.DeviceResultCode.Start:
                    return ConfigItemResultStatus.Failed;

                case MelteRo.DeviceResultCode.Error:
                    return ConfigItemResultStatus.Failed;

                case MelteRo.DeviceResultCode.Aborted:
                    return ConfigItemResultStatus.Failed;

                case MelteRo.DeviceResultCode.PolicyViolation:
                    return ConfigItemResultStatus.Failed;

                case MelteRo.DeviceResultCode.PluginError:
                    return ConfigItemResultStatus.Failed;

                case MelteRo.DeviceResultCode.DeviceConfigurationFail:
                    return ConfigItemResultStatus.Failed;

                case MelteRo.DeviceResultCode.DeviceConfigurationPending:
                    return ConfigItemResultStatus.Failed;

                case MelteRo.DeviceResultCode.InvalidData:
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
            // The reason only matters under Fail. For every other code the result depends on the
            // code alone.
            switch (resultCode)
            {
                case MelteRo.DeviceResultCode.Created:
                    return ConfigItemResultReason.PreviouslyConfigured;

                case MelteRo.DeviceResultCode.Success:
                    return ConfigItemResultReason.ModificationSuccessful;

                case MelteRo.DeviceResultCode.Timeout:
                    return ConfigItemResultReason.TimeoutPriorSuccess;

                case MelteRo.DeviceResultCode.Fail:
                    //// For lockout fail cases we map to incorrect access because the device will keep trying and retrying until it locks-out.
                    if (MelteRo.DeviceResultReason.LockoutFail == resultReason)
                    {
                        return ConfigItemResultReason.DeviceAccessFailure;
                    }
                    else
                    {
                        return ConfigItemResultReason.ModificationFail;
                    }

                case MelteRo.DeviceResultCode.Cancel:
                    return ConfigItemResultReason.Cancelled;

                case MelteRo.DeviceResultCode.Start:
                    return ConfigItemResultReason.IdentityFailure;

                case MelteRo.DeviceResultCode.Error:
                    return ConfigItemResultReason.CannotRetrieveSettings;

                // Skipped and Success both give ModificationSuccessful, so this reason alone
                // cannot tell a skipped item from a successful one.
                case MelteRo.DeviceResultCode.Skipped:
                    return ConfigItemResultReason.ModificationSuccessful;

                case MelteRo.DeviceResultCode.Aborted:
                    return ConfigItemResultReason.OperationAborted;

                case MelteRo.DeviceResultCode.PolicyViolation:
                    return ConfigItemResultReason.RemovedForPolicy;

                case MelteRo.DeviceResultCode.PluginError:
                    return ConfigItemResultReason.PluginNotFound;

                case MelteRo.DeviceResultCode.DeviceConfigurationFail:
                    return ConfigItemResultReason.ConfigurationFailed;

                case MelteRo.DeviceResultCode.DeviceConfigurationPending:
                    return ConfigItemResultReason.ConfigurationPending;

                case MelteRo.DeviceResultCode.InvalidData:
                    return ConfigItemResultReason.DeviceError;

                // Unmapped codes give OperationAbortedError, which differs from the
                // OperationAborted returned for Aborted. The extra value marks the result as an
                // unmapped code.
                default:
                    ConvertDeviceResult.Tracer.ErrorMsg("InternalError: Encountered unhandled Eap Device resultCode=" + resultCode + " is not mapped in the ConversionManager.");
                    return ConfigItemResultReason.OperationAbortedError;
            }
        }
    }
}
