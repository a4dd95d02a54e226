/*
 * Validates the parameters for registering a statistics agent and normalizes some of them before
 * later pipeline steps run. It reads every value from Pipeline.Parameters, rejects the step if any
 * mandatory value is missing, then checks the GUID, boolean and integer formats and ranges in a
 * fixed order. Format failures surface as FormatException and are sorted into specific error
 * messages in one catch block. Optional keys that were not supplied (Domain, UserName/Password,
 * ServerContextId) are passed with allDictionaryKeys to RemoveValueFromDictionary. Every failure
 * path marks Pipeline.ConfigItemResponse as Failed with InvalidInput and returns false.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using McoTranslation.Message;
using log4net;


namespace MelteRo.Steps
{
    class PipelineStepRegisterStatisticsAgent : PipelineStepOwnedAccessory
    {
        /// <summary>
        /// Returns true only when every check passes; stepResult always carries Pipeline.LastResult
        /// through unchanged, whether the step passes or fails.
        /// </summary>
        protected override bool Execute(out object stepResult)
        {
            object dictionaryKeyValue;
            // dictionaryKeyNames is a '|'-separated list of key names, for example
            // "AgentId|Name|Domain" becomes three entries. It must be present as a string, because
            // the Split below runs outside the try block.
            Pipeline.Parameters.TryGetValue("dictionaryKeyNames", out dictionaryKeyValue);

            List<string> allDictionaryKeys = (dictionaryKeyValue as string).Split('|').ToList();
            string dictionaryNameToRemove = string.Empty;

            try
            {
                object agentId; Pipeline.Parameters.TryGetValue("AgentId", out agentId);
                object name; Pipeline.Parameters.TryGetValue("Name", out name);
                object serverContextId; Pipeline.Parameters.TryGetValue("ServerContextId", out serverContextId);
                object localizedName; Pipeline.Parameters.TryGetValue("LocalizedName", out localizedName);
                object localizedDescription; Pipeline.Parameters.TryGetValue("LocalizedDescription", out localizedDescription);
                object ackRequiredForDelete; Pipeline.Parameters.TryGetValue("AckRequiredForDelete", out ackRequiredForDelete);
                object dataPersistenceFrequency; Pipeline.Parameters.TryGetValue("DataPersistenceFrequency", out dataPersistenceFrequency);
                object enableSheetDeliveredNotification; Pipeline.Parameters.TryGetValue("EnableScannedSheetDeliveredNotification", out enableSheetDeliveredNotification);
                object enablePrintedSheetDeliveredNotification; Pipeline.Parameters.TryGetValue("EnablePrintedSheetDeliveredNotification", out enablePrintedSheetDeliveredNotification);
                object statUri; Pipeline.Parameters.TryGetValue("StatUri", out statUri);
                object statBinding; Pipeline.Parameters.TryGetValue("StatBinding", out statBinding);
                object statConnectionTimeout; Pipeline.Parameters.TryGetValue("StatConnectionTimeout", out statConnectionTimeout);
                object statResponseTimeout; Pipeline.Parameters.TryGetValue("StatResponseTimeout", out statResponseTimeout);
                object statMaxConsecutiveRetries; Pipeline.Parameters.TryGetValue("StatMaxConsecutiveRetries", out statMaxConsecutiveRetries);
                object statRetryInterval; Pipeline.Parameters.TryGetValue("StatRetryInterval", out statRetryInterval);
                object userName; Pipeline.Parameters.TryGetValue("UserName", out userName);
                object password; Pipeline.Parameters.TryGetValue("Password", out password);
                object domain; Pipeline.Parameters.TryGetValue("Domain", out domain);

                if (statBinding == null)
                {
                    // The default is applied before the mandatory check, so a missing StatBinding
                    // is never reported as missing. Only the local value gets the default;
                    // Pipeline.Parameters is not updated.
                    statBinding = "Soap12";
                }

                // Check upfront for all the missing parameters as mandatory
                Dictionary<string, object> keyValues = new Dictionary<string, object>()
                        { { "AgentId", agentId },
                        { "Name", name },
                        { "LocalizedName", localizedName },
                        { "LocalizedDescription", localizedDescription },
                        { "AckRequiredForDelete", ackRequiredForDelete },
                        { "DataPersistenceFrequency", dataPersistenceFrequency },
                        { "EnableScannedSheetDeliveredNotification", enableSheetDeliveredNotification },
                        { "EnablePrintedSheetDeliveredNotification", enablePrintedSheetDeliveredNotification },
                        { "StatUri", statUri },
                        { "StatBinding", statBinding },
                        { "StatConnectionTimeout", statConnectionTimeout },
                        { "StatResponseTimeout", statResponseTimeout },
                        { "UserName", userName },
                        { "Password", password },
                        { "StatMaxConsecutiveRetries", statMaxConsecutiveRetries },
                        { "StatRetryInterval", statRetryInterval }                        
                        };

                // ServerContextId and Domain are left out of keyValues, so they are the optional
                // parameters. A non-empty result is used as the list of missing names in the error
                // text.
                string missingParameters = VerifyMissingParamaters(keyValues);
                if (!string.IsNullOrEmpty(missingParameters))
                {
                    stepResult = Pipeline.LastResult;
                    string errorMessage = "Parameter(s) " + missingParameters + " not supplied";
                    Log.Info(errorMessage);
                    AddResultDetails(errorMessage);
                    Pipeline.ConfigItemResponse.Result = McoResultCode.Failed;
                    Pipeline.ConfigItemResponse.ResultReason = McoResultReason.InvalidInput;
                    return false;
                }

                // The parsed value is discarded. A malformed AgentId throws FormatException, which
                // the catch block recognizes by its message text.
                Guid.Parse(agentId.ToString()); // Validation of GUID format
                // bool.Parse ignores case, and the value is written back as lowercase text for
                // later steps: "TRUE" becomes "true". A value such as "yes" throws FormatException
                // and gets the boolean error message.
                Pipeline.Parameters["AckRequiredForDelete"] = bool.Parse(ackRequiredForDelete.ToString()).ToString().ToLower();
                Pipeline.Parameters["EnableScannedSheetDeliveredNotification"] = bool.Parse(enableSheetDeliveredNotification.ToString()).ToString().ToLower();
                Pipeline.Parameters["EnablePrintedSheetDeliveredNotification"] = bool.Parse(enablePrintedSheetDeliveredNotification.ToString()).ToString().ToLower();

                //Statmaxconsecutiveretries validation
                int maxRetries = Convert.ToInt32(statMaxConsecutiveRetries);
                // Both bounds are inclusive, so 0 and 5 pass and 6 fails. Non-numeric text makes
                // Convert.ToInt32 throw FormatException, which falls through to the integer error
                // in the catch block.
                if (maxRetries < 0 || maxRetries > 5)
                {
                    stepResult = Pipeline.LastResult;
                    return ReturnError("StatMaxConsecutiveRetries should be within the range 0-5", McoResultReason.InvalidInput);
                }

                //statRetryInterval validation
                int retryInterval = Convert.ToInt32(statRetryInterval);
                // Inclusive range 1–300, so 0 is rejected even though 0 is allowed for the retry
                // count above.
                if (retryInterval < 1 || retryInterval > 300)
                {
                    stepResult = Pipeline.LastResult;
                    return ReturnError("StatRetryInterval should be within the range 1-300", McoResultReason.InvalidInput);
                }

                //statConnectionTimeout and ResponseTimeout validation
                int connectionTimeout = Convert.ToInt32(statConnectionTimeout);
                int responseTimeout = Convert.ToInt32(statResponseTimeout);
                // Both timeouts share one message, so the error does not say which one was out of
                // range.
                if (connectionTimeout < 1 || connectionTimeout > 300 || responseTimeout < 1 || responseTimeout > 300)
                {
                    stepResult = Pipeline.LastResult;
                    return ReturnError("StatConnectionTimeout and StatResponseTimeout should be within the range 1-300", McoResultReason.InvalidInput);
                }

                // CheckDomain returns false when Domain is null or badly formatted; the Domain key
                // is dropped only when no domain was given.
                if (!CheckDomain(domain))
                {
                    // A supplied but badly formatted domain has already had its error recorded by
                    // CheckDomain, so this branch only needs to return.
                    if (domain != null)
                    {
                        stepResult = Pipeline.LastResult;
                        return false;
                    }
                    RemoveValueFromDictionary(allDictionaryKeys, "Domain", dictionaryNameToRemove);
                }
                // The UserName and Password keys are removed only when both values are absent.
                if (userName == null && password == null)
                {
                    RemoveValueFromDictionary(allDictionaryKeys, "UserName", dictionaryNameToRemove);
                    RemoveValueFromDictionary(allDictionaryKeys, "Password", dictionaryNameToRemove);
                }
                if (serverContextId == null)
                {
                    // Without a ServerContextId, its key is removed from the list.
                    RemoveValueFromDictionary(allDictionaryKeys, "ServerContextId", dictionaryNameToRemove);
                }

                stepResult = Pipeline.LastResult;
                return true;
            }
            catch (FormatException e)
            {
                // The cause is told apart by matching exception message text, so the match depends
                // on the wording the runtime uses for Guid and Boolean parse failures.
                if (e.Message.Contains("Guid should contain 32 digits with 4 dashes"))
                {
                    stepResult = Pipeline.LastResult;
                    return ReturnError("Parameter AgentId for RegisterStatisticsAgent not in proper format of guid.", McoResultReason.InvalidInput);
                }

                if (e.Message.Contains("String was not recognized as a valid Boolean"))
                {
                    stepResult = Pipeline.LastResult;
                    return ReturnError("Parameter AckRequiredForDelete,EnableScannedSheetDeliveredNotification and EnablePrintedSheetDeliveredNotification accepts boolean value", McoResultReason.InvalidInput);
                }

                // Any FormatException that is not a GUID or Boolean failure is assumed to come
                // from one of the Convert.ToInt32 calls.
                Log.Info("Exception occured while converting to integer");
                stepResult = Pipeline.LastResult;
                return ReturnError("StatMaxConsecutiveRetries, StatRetryInterval, StatConnectionTimeout and StatResponseTimeout accepts integer value", McoResultReason.InvalidInput);
            }
        }

        /// <summary>
        /// Records the failure on the pipeline's config item response, logs it as an error, adds it
        /// to the result details, and returns false so callers can write "return ReturnError(...)".
        /// </summary>
        private bool ReturnError(string message, McoResultReason value)
        {
            Pipeline.ConfigItemResponse.Result = McoResultCode.Failed;
            Pipeline.ConfigItemResponse.ResultReason = value;
            Log.Error(message);
            AddResultDetails(message);
            return false;
        }

        /// <summary>
        /// The regex has no anchors, so any value with a single letter anywhere in it matches. When
        /// the match fails, an error is recorded and false is returned.
        /// </summary>
        private bool CheckDomain(object value)
        {
            // A null value is turned into an empty string before matching, so the regex call
            // itself never receives null. For example, "corp.example" matches, while "1234" has no
            // letter and fails.
            bool isCorrectDomainNameFormat = Regex.IsMatch(value == null ? string.Empty : value?.ToString(), @"(([a-zA-Z]([a-zA-Z0-9\-]{0,61}[a-zA-Z0-9])?\.)*[a-zA-Z]([a-zA-Z0-9\-]{0,61}[a-zA-Z0-9])?)");
            if (value == null)
            {
                // Null returns false without recording an error, which lets the caller tell "not
                // supplied" apart from "bad format".
                return false;
            }

            if (!isCorrectDomainNameFormat)
                return ReturnError(value?.ToString() + "is not in proper format", McoResultReason.InvalidInput);

            return true;
        }
    }
}
