/*
 * Flushes the SNMP values cached for the device in one write-back and turns the errors of that
 * flush into step outcomes. Execute copies the previous step's result as its own, calls
 * SnmpManager.SnmpWriteBackCache for the pipeline's address, and returns true when the call
 * completes. Each caught exception carries a list of failed Setting objects whose Cookie is cast
 * to ConfigItemResponse. Comparing that item's ConfigItemId with the pipeline's own decides
 * whether a failure is ignored, converted or rethrown. The oid parameter is used only in log and
 * result-detail text.
 */
namespace MelteRo.Steps
{
    using System;
    using System.Linq;
    using MelteRo.Pipes;
    using EapNetworkLib;
    using McoTranslation.Message;

    /// <summary>
    /// The Write SNMP Back Pipeline Step writes all cached SNMP OIDs to the device.
    /// </summary>
    internal class PipelineStepWriteBackSnmp : PipelineStep
    {
        #region variables

        /// <summary>
        /// error holds the latest failure summary for logging; oid is kept as a field so the NoSuch
        /// conversion can log it.
        /// </summary>
        private string error = string.Empty;
        private string oid = string.Empty;
        private INetworkManagerSnmp snmpManager;

        internal INetworkManagerSnmp SnmpManager
        {
            private get { return this.snmpManager ?? NetworkManager.Instance; }

            set { this.snmpManager = value; }
        }

        #endregion

        /// <summary>
        /// Write back all cached SNMP OIDs to the device.
        /// </summary>
        /// <param name="stepResult">Passed last result to the pipeline</param>
        /// <returns>True if write back SNMP OID successfully.</returns>
        protected override bool Execute(out object stepResult)
        {
            object oidObject;
            Pipeline.Parameters.TryGetValue("oid", out oidObject);

            // The result of the the last pipeline step is copied to this pipeline step results.
            stepResult = Pipeline.LastResult;

            // A missing oid leaves this.oid and shortenedOid null; the flush itself does not use
            // it.
            this.oid = (string)oidObject;

            // To cut the log size, we will log only the last 6 values in the dotted stirng.
            var arr = oid?.Split(new char[] { '.' });
            var shortenedOid = arr?.Count() > 6 ? string.Join(".", arr, arr.Length - 6, 6) : oid;

            try
            {
                // ConditionCode starts false; only the ignore branches below set it true.
                Pipeline.ConditionCode = false;
                PipelineStep.Log.Debug(string.Format("  PipelineStep #{0}  WriteBackSnmp address: {1}", Pipeline.ExecuteNextOrderNumber, Pipeline.Access.Address));

                // Only HostAddress is filled in; the handlers below match each failed setting to a
                // config item through its Cookie.
                DeviceAddress snmpDeviceAddress = new DeviceAddress() { HostAddress = Pipeline.Access.Address };
                this.SnmpManager.SnmpWriteBackCache(snmpDeviceAddress);
            }
            catch (EapSnmpOverHttpTimeoutException e)
            {
                this.error = "src=WriteBackSnmp, model name=" + Pipeline.Access.Identity?.DeviceModel + (e.InnerException != null ? " with inner exception message=" + e.InnerException.Message : string.Empty);
                PipelineStep.Log.Error(this.error);
                // Each branch returns or rethrows, so only the first listed setting decides the
                // outcome; an empty list lets the exception be swallowed and the step return true
                // with the previous result.
                foreach (Setting setting in e.SettingsErrorList)
                {
                    ConfigItemResponse configItemResponse = (ConfigItemResponse)setting.Cookie;
                    // Ignoring requires IgnoreExceptions and that the failed setting belongs to
                    // this pipeline's config item; a failure of another item is rethrown even with
                    // IgnoreExceptions.
                    if (IgnoreExceptions && Pipeline.ConfigItemResponse.ConfigItemId == configItemResponse.ConfigItemId)
                    {
                        PipelineStep.Log.Debug(string.Format("  PipelineStep #{0}  WriteBackSnmp ignored exception due to IgnoreExceptions=true.", Pipeline.ExecuteNextOrderNumber));
                        stepResult = string.Empty;
                        Pipeline.ConditionCode = true;
                        return true;
                    }
                    else
                    {
                        this.AddResultDetails("src= WriteBackSnmp, " +
                            (e.InnerException != null ? " with inner exception message=" + e.InnerException.Message : (e.Message != null ? " with exception message = " + e.Message : string.Empty)) +
                            " and exception oid ends with " +
                            shortenedOid);
                        throw;
                    }
                }
            }
            catch (EapSnmpOverWppNotSupportedException e)
            {
                // Handled as the HTTP timeout above, except that a rethrown failure first marks
                // its setting's config item as Failed with
                // ItemNotSupportedByCurrentDeviceConfiguration.
                this.error = "src=WriteBackSnmp, model name=" + Pipeline.Access.Identity?.DeviceModel + (e.InnerException != null ? " with inner exception message=" + e.InnerException.Message : string.Empty);
                PipelineStep.Log.Error(this.error);
                foreach (Setting setting in e.SettingsErrorList)
                {
                    ConfigItemResponse configItemResponse = (ConfigItemResponse)setting.Cookie;
                    if (IgnoreExceptions && Pipeline.ConfigItemResponse.ConfigItemId == configItemResponse.ConfigItemId)
                    {
                        PipelineStep.Log.Debug(string.Format("  PipelineStep #{0}  WriteBackSnmp ignored exception due to IgnoreExceptions=true.", Pipeline.ExecuteNextOrderNumber));
                        stepResult = string.Empty;
                        Pipeline.ConditionCode = true;
                        return true;
                    }
                    else
                    {
                        this.AddResultDetails("src= WriteBackSnmp, " +
                            (e.InnerException != null ? " with inner exception message=" + e.InnerException.Message : (e.Message != null ? " with exception message = " + e.Message : string.Empty)) +
                            " and exception oid ends with " +
                            shortenedOid);

                        // This response belongs to the failed setting, which need not be the
                        // pipeline's own item.
                        configItemResponse.Result = McoResultCode.Failed;
                        configItemResponse.ResultReason = McoResultReason.ItemNotSupportedByCurrentDeviceConfiguration;
                        stepResult = string.Empty;
                        throw;
                    }
                }
            }
            catch (EapSnmpTimeoutException etimeEx)
            {
                // With IgnoreExceptions the loop visits every setting, sets ConditionCode true
                // only if one belongs to this item, and the step then returns true whatever the
                // list held; without it, the first setting adds details and the exception is
                // rethrown.
                this.error = "src=WriteBackSnmp, model name=" + Pipeline.Access.Identity?.DeviceModel + (etimeEx.InnerException != null ? " with inner exception message=" + etimeEx.InnerException.Message : string.Empty);
                PipelineStep.Log.Error(this.error);
                foreach (Setting setting in etimeEx.SettingsErrorList)
                {
                    ConfigItemResponse configItemResponse = (ConfigItemResponse)setting.Cookie;
                    if (IgnoreExceptions)
                    {
                        if (Pipeline.ConfigItemResponse.ConfigItemId == configItemResponse.ConfigItemId)
                        {
                            PipelineStep.Log.Debug(string.Format("  PipelineStep #{0}  WriteBackSnmp ignored exception due to IgnoreExceptions=true.", Pipeline.ExecuteNextOrderNumber));
                            stepResult = string.Empty;
                            Pipeline.ConditionCode = true;
                        }
                    }
                    else
                    {
                        this.AddResultDetails("src= WriteBackSnmp, " +
                            (etimeEx.InnerException != null ? " with inner exception message=" + etimeEx.InnerException.Message : (etimeEx.Message != null ? " with exception message = " + etimeEx.Message : string.Empty)) +
                            " and exception oid ends with " +
                            shortenedOid);

                        // PDQ-4644: Setting is null for some exceptions and Snmp sets
                        if (setting is SnmpSetting && !(setting?.Value.Equals(string.Empty) ?? true))
                        {
                            // A timeout on an SNMP set with a non-empty value is recorded on that
                            // setting's item as SnmpSetAuthorizationFailed before the rethrow.
                            PipelineStep.Log.Warn("Converting Snmp Set Timeout to SnmpSetAuthorizationFailed for Item: " + configItemResponse.ConfigItemId);
                            configItemResponse.Result = McoResultCode.Failed;
                            configItemResponse.ResultReason = McoResultReason.SnmpSetAuthorizationFailed;
                            stepResult = "SnmpSetAuthorizationFailed";
                        }

                        throw;
                    }
                }
            }
            catch (EapSettingVerifyException e)
            {
                // Result details get the exception summary, then the first failed setting's status
                // message and, as FaultDetail, the message of that status's inner exception.
                this.error = "src=WriteBackSnmp, model name=" + Pipeline.Access.Identity?.DeviceModel + (e.InnerException != null ? " with inner exception message=" + e.InnerException.Message : string.Empty);
                PipelineStep.Log.Error(this.error);
                this.AddResultDetails("src = WriteBackSnmp, " +
                    (e.InnerException != null ? " with inner exception message=" + e.InnerException.Message : (e.Message != null ? " with exception message = " + e.Message : string.Empty)) +
                    " and exception oid ends with " +
                    shortenedOid);

                // PDQ-2736 marking pipeline result and reason to support pipelines retry logic
                bool ignoreVerifyFailedExceptions = false;
                // Guards the index access; an empty list also makes the loop below do nothing, so
                // the exception is swallowed.
                if (e.SettingsErrorList.Count > 0)
                {
                    string message = string.Empty;
                    if (e.SettingsErrorList[0].Status != null)
                    {
                        message = e.SettingsErrorList[0].Status?.Message;
                        PipelineStep.Log.Error(message);
                        this.AddResultDetails("Exception message = " + message);
                    }

                    // Log fault details if present
                    if (e.SettingsErrorList[0].Status?.InnerException != null)
                    {
                        Pipeline.ConfigItemResponse.ResultDetails.Add("FaultDetail :", e.SettingsErrorList[0].Status.InnerException.Message);
                    }
                }

                // The loop runs over every setting and only records whether to rethrow, except
                // that an IgnoreNoSuch conversion throws at once.
                foreach (Setting setting in e.SettingsErrorList)
                {
                    ConfigItemResponse configItemResponse = (ConfigItemResponse)setting.Cookie;

                    // A status of type SnmpSettingException is handled as an SNMP error; any other
                    // status is handled as a verification failure.
                    if (setting.Status is SnmpSettingException)
                    {
                        if (IgnoreExceptions)
                        {
                            // Only a setting of this pipeline's item sets ConditionCode true;
                            // settings of other items are passed over.
                            if (Pipeline.ConfigItemResponse.ConfigItemId == configItemResponse.ConfigItemId)
                            {
                                PipelineStep.Log.Debug(string.Format("  PipelineStep #{0}  WriteBackSnmp ignored exception due to IgnoreExceptions=true.", Pipeline.ExecuteNextOrderNumber));
                                stepResult = string.Empty;
                                Pipeline.ConditionCode = true;
                            }
                        }
                        else
                        {
                            // With Operand IgnoreNoSuch, a NoSuch message becomes
                            // EapItemNotSupportedException for this item and is passed over for
                            // any other item, so neither case sets ignoreVerifyFailedExceptions.
                            if (this.Operand == "IgnoreNoSuch" && setting.Status.Message.Contains("NoSuch"))
                            {
                                if (Pipeline.ConfigItemResponse.ConfigItemId == configItemResponse.ConfigItemId)
                                {
                                    PipelineStep.Log.Debug("src = WriteBackSnmp,message=Converted NoSuch to ItemNotSupported for model " +
                                 Pipeline.Access.Identity?.DeviceModel + " and oid" + this.oid);
                                    stepResult = string.Empty;
                                    throw new EapItemNotSupportedException();
                                }
                            }
                            else
                            {
                                PipelineStep.Log.Error(string.Format("PipelineStep #{0}  WriteBackSnmp rethrowing exception due to IgnoreExceptions={1} for Item:{2}", Pipeline.ExecuteNextOrderNumber, IgnoreExceptions, Pipeline.ConfigItemResponse.ConfigItemId));
                                // Any other SNMP error with IgnoreExceptions off marks the
                                // exception for rethrow after the loop.
                                ignoreVerifyFailedExceptions = true;
                            }
                        }
                    }
                    else
                    {
                        PipelineStep.Log.DebugFormat("  PipelineStep #{0} marking pipeline for retry due to SetVerify exception during WriteBack.", Pipeline.ExecuteNextOrderNumber);
                        PipelineStep.Log.Warn("Setting Verification failed for Item: " + Pipeline.ConfigItemResponse.ConfigItemId);
                        PipelineStep.Log.Error("Retrying WritebackSnmp due to SetVerify exception.");
                        // The failure is recorded on the pipeline's own ConfigItemResponse, not
                        // the setting's, whichever item the setting belongs to.
                        Pipeline.ConfigItemResponse.Result = McoResultCode.Failed;
                        Pipeline.ConfigItemResponse.ResultReason = McoResultReason.SetVerifyFailed;
                        ignoreVerifyFailedExceptions = true;
                    }
                }

                // When any setting set ignoreVerifyFailedExceptions, the exception is rethrown;
                // otherwise it is swallowed and the step returns true.
                if (ignoreVerifyFailedExceptions)
                {
                    throw;
                }
            }

            // Reached after a clean flush or a swallowed failure; stepResult is the previous
            // step's result unless an ignore branch emptied it.
            return true;
        }
    }
}
