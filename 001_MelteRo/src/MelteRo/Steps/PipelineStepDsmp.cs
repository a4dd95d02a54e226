/*
 * Pipeline steps that read a DSMP setting, write one, report whether the device is controlled by
 * DSS, and trigger a DSMP cache write-back for the device address. Each step overrides Execute and
 * hands its value back through stepResult. It returns true to continue or false to fail, and on
 * most failure paths it adds a detail message. GetDsmp and SetDsmp take their input from Pipeline
 * state such as LastResult, Parameters and Operand, and call a network manager. GetDsmp also
 * shares a timeout flag on Pipeline.DeviceResponse, so one timed-out request stops later GetDsmp
 * steps for the same response from querying the device.
 */
using System;
using EapNetworkLib;

namespace MelteRo.Steps
{
    class PipelineStepGetDsmp : PipelineStep
    {
        /// <summary>
        /// Injected manager; stays null unless the DsmpManager setter is used.
        /// </summary>
        private Pipes.INetworkManagerDsmp dsmpManager;
        internal Pipes.INetworkManagerDsmp DsmpManager
        {
            // Falls back to the shared NetworkManager.Instance whenever nothing was injected, so
            // only code that can reach the internal setter can substitute another
            // INetworkManagerDsmp.
            private get { return dsmpManager ?? Pipes.NetworkManager.Instance; }
            set { dsmpManager = value; }
        }

        protected override bool Execute(out object stepResult)
        {
            try
            {
                // The flag is set by the EapHttpTimeoutException handler below. Once it is set,
                // this step returns false without any network call, so later GetDsmp steps sharing
                // this DeviceResponse do not query the device again.
                if (Pipeline.DeviceResponse.DsmpTimeoutFailure)
                {
                    Pipeline.ConfigItemResponse.ResultReason = McoTranslation.Message.McoResultReason.DsmpNetworkTimeout;
                    stepResult = McoTranslation.Message.McoResultReason.DsmpNetworkTimeout.ToString();
                    string timeoutSkipMessage = string.Format("  PipelineStep #{0} GetDsmp: Previous DSMP request timed out.  Skipping subsequent requests.", Pipeline.ExecuteNextOrderNumber);
                    Log.DebugFormat(timeoutSkipMessage);
                    AddResultDetails(timeoutSkipMessage);
                    return false;
                }

                var value = DsmpManager.GetDsmpValue(Pipeline);

                stepResult = value;
                // A null value fails the step with ValueNotPresent, recorded on the Pipeline
                // itself rather than on ConfigItemResponse.
                if (stepResult == null)
                {
                    Pipeline.Result = McoTranslation.Message.McoResultCode.Failed;
                    Pipeline.ResultReason = McoTranslation.Message.McoResultReason.ValueNotPresent;
                    string message = string.Format("  PipelineStep #{0} GetDsmp: Failed. Value not present.", Pipeline.ExecuteNextOrderNumber);
                    Log.DebugFormat(message);
                    AddResultDetails(message);
                    return false;
                }

                Log.Debug("  PipelineStep #" + Pipeline.ExecuteNextOrderNumber + " GetDsmp raw: " +
                          Pipeline.ConfigItemRequest.ConfigItem.ObfuscateLogValue(value));
                return true;
            }
            catch (EapHttpTimeoutException e)
            {
                // Setting this flag is what triggers the early skip at the top of this method in
                // subsequent GetDsmp steps.
                Pipeline.DeviceResponse.DsmpTimeoutFailure = true;
                Pipeline.ConfigItemResponse.Result = McoTranslation.Message.McoResultCode.Failed;
                Pipeline.ConfigItemResponse.ResultReason = McoTranslation.Message.McoResultReason.DsmpNetworkTimeout;
                var sr = McoTranslation.Message.McoResultReason.DsmpNetworkTimeout.ToString();
                // The inner exception's message is preferred when there is one; every handler in
                // these steps builds its message the same way.
                var msg = string.Format("  PipelineStep #{0} DsmpNetworkTimeout {1}", Pipeline.ExecuteNextOrderNumber,
                    e.InnerException != null ? e.InnerException.Message : e.Message);
                AddResultDetails(msg);
                stepResult = sr;
                return false;
            }
            catch (DsmpSettingException e)
            {
                // With IgnoreExceptions the failure is swallowed: the step succeeds with an empty
                // string, and ConditionCode true marks that no value was read.
                if (IgnoreExceptions)
                {
                    stepResult = string.Empty;
                    Pipeline.ConditionCode = true;
                    Log.DebugFormat("  PipelineStep #{0} GetDsmp ignored exception due to IgnoreExceptions=true.",
                        Pipeline.ExecuteNextOrderNumber);
                    return true;
                }

                var rs = "DSMP GetSettingValue failed: " + (e.InnerException != null ? e.InnerException.Message : e.Message);
                stepResult = rs;
                Log.Warn(rs);
                AddResultDetails(rs);

                return false;
            }
            catch (XmlRestSettingException e)
            {
                if (IgnoreExceptions)
                {
                    stepResult = string.Empty;
                    Pipeline.ConditionCode = true;
                    Log.DebugFormat("  PipelineStep #{0} GetDsmp ignored exception due to IgnoreExceptions=true.",
                        Pipeline.ExecuteNextOrderNumber);
                    return true;
                }

                var rs = "XmlRest GetSettingValue failed: " + (e.InnerException != null ? e.InnerException.Message : e.Message);
                stepResult = rs;
                Log.Warn(rs);
                AddResultDetails(rs);

                return false;
            }
        }

    }

    /// <summary>
    /// Writes the string in Pipeline.LastResult to the DSMP setting, after ValidateInput has
    /// confirmed the input is a string.
    /// </summary>
    class PipelineStepSetDsmp : PipelineStep
    {
        protected override bool Execute(out object stepResult)
        {
            string message;
            if (!ValidateInput(typeof(string), out message))
            {
                stepResult = message;
                return false;
            }

            Pipes.DsmpRequestOptions.OptionFlags flags = Pipes.DsmpRequestOptions.OptionFlags.None;
            // VerifySet is on by default; only an Operand exactly equal to "IgnoreSetVerify"
            // (case-sensitive) turns it off.
            if (Operand == null || !Operand.Equals("IgnoreSetVerify"))
            {
                flags |= Pipes.DsmpRequestOptions.OptionFlags.VerifySet;
            }

            var value = (string) Pipeline.LastResult;
            try
            {
                object outval;
                Pipeline.Parameters.TryGetValue("alwaysSet", out outval);
                // The alwaysSet parameter is matched case-insensitively, so "True" or "TRUE" adds
                // AlwaysSet; a missing parameter or any other text leaves it off.
                if (outval != null && outval.ToString().ToLower().Equals("true"))
                {
                    flags |= Pipes.DsmpRequestOptions.OptionFlags.AlwaysSet;
                }
                NetworkManager.SetDsmpValue(Pipeline, new Pipes.DsmpRequestOptions
                {
                    Flags = flags
                }, value);

                stepResult = value;

                Log.Debug("  PipelineStep #" + Pipeline.ExecuteNextOrderNumber + " SetDsmp raw: " +
                          Pipeline.ConfigItemRequest.ConfigItem.ObfuscateLogValue(value));
                return true;
            }
            catch (DsmpSettingException e)
            {
                var rs = "DSMP SetSettingValue failed: " + (e.InnerException != null ? e.InnerException.Message : e.Message);
                stepResult = rs;
                Log.Warn(rs);
                AddResultDetails(rs);

                return false;
            }
            catch (XmlRestSettingException e)
            {
                var rs = "XmlRest GetSettingValue failed: " + (e.InnerException != null ? e.InnerException.Message : e.Message);
                stepResult = rs;
                Log.Warn(rs);
                AddResultDetails(rs);

                return false;
            }
        }
    }

    class PipelineStepIsManagedByDssDsmp : PipelineStep
    {
        protected override bool Execute(out object stepResult)
        {
            // The boolean is returned as the text "True" or "False", and the step always succeeds.
            // It calls NetworkManager.Instance directly rather than an injected manager.
            stepResult = Pipes.NetworkManager.Instance.IsControlledByDss(Pipeline).ToString();
            return true;
        }
    }

    class PipelineStepWriteBackDsmp : PipelineStep
    {
        protected override bool Execute(out object stepResult)
        {
            try
            {
                Log.Debug("  PipelineStep #" + Pipeline.ExecuteNextOrderNumber + " WriteBackDsmp address: " +
                          Pipeline.Access.Address);
                // Only the host address is filled in, taken from the pipeline's access address.
                var deviceAddress = new DeviceAddress
                {
                    HostAddress = Pipeline.Access.Address
                };
                NetworkManager.DsmpWriteBackCache(deviceAddress);
            }
            catch (DsmpSettingException e)
            {
                string rs = "WriteBackDsmp failed: " + (e.InnerException != null ? e.InnerException.Message : e.Message);
                stepResult = rs;
                Log.Error(rs);
                AddResultDetails(rs);
                return false;
            }
            catch (EapSettingVerifyException)
            {
                // The response is marked Failed with SetVerifyFailed before rethrowing, so the
                // caller receives the exception with the outcome already recorded.
                Log.DebugFormat("  PipelineStep #{0} marking pipeline for retry due to SetVerify exception during WriteBack.", Pipeline.ExecuteNextOrderNumber);
                Pipeline.ConfigItemResponse.Result = McoTranslation.Message.McoResultCode.Failed;
                Pipeline.ConfigItemResponse.ResultReason = McoTranslation.Message.McoResultReason.SetVerifyFailed;
                throw;
            }

            // On success the previous step's result passes through unchanged.
            stepResult = Pipeline.LastResult;
            return true;
        }
    }
}
