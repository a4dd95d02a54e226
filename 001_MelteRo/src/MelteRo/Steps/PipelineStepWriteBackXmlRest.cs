/*
 * Asks NetworkManager.XmlRestWriteBackCache for the device at Pipeline.Access.Address and returns
 * either the response's result string or, when returnHeaderDictionary is true, its headers as a
 * string dictionary. A null response yields an empty result. An XmlRestSettingException returns
 * false. An EapSettingVerifyException is ignored when IgnoreExceptions is set; otherwise two known
 * messages return true, OAuth and unauthorized statuses are rethrown as new exceptions, and
 * anything else marks the response SetVerifyFailed and rethrows.
 */
using System;
using System.Collections.Generic;
using System.Management.Instrumentation;
using MelteRo.Metadata;
using MelteRo.Binding;
using EapNetworkLib;

namespace MelteRo.Steps
{
    /// <summary>
    /// This transformation gets the snooped header dictionary for comparison with device metadata
    /// </summary>
    internal class PipelineStepWriteBackXmlRest : PipelineStep
    {
        protected override bool Execute(out object stepResult)
        {
            object rawReturnHeaderDictionary;
            // Stays false unless the parameter parses; bool.TryParse accepts "true" in any case
            // and leaves false on any other text.
            var returnHeaderDictionary = false;
            // Parameters are always a case-sensitive Dictionary of strings mapped to strings
            Pipeline.Parameters.TryGetValue("returnHeaderDictionary", out rawReturnHeaderDictionary);
            if (rawReturnHeaderDictionary != null)
            {
                bool.TryParse(rawReturnHeaderDictionary.ToString(), out returnHeaderDictionary);
            }

            // Kept as the empty string when headers are requested but the response has none.
            object setResult = string.Empty;
            try
            {
                Log.DebugFormat("  PipelineStep #{0} WriteBackXmlRest address: {1}", Pipeline.ExecuteNextOrderNumber, Pipeline.Access.Address);

                DeviceAddress deviceAddress = new DeviceAddress() {HostAddress = Pipeline.Access.Address};
                XmlRestResponse response = NetworkManager.XmlRestWriteBackCache(deviceAddress);

                if (response == null)
                {
                    stepResult = string.Empty;
                    return true;
                }

                if (!returnHeaderDictionary)
                {
                    // Requires response.Result to be a string.
                    setResult = (string)response.Result;
                }
                else if ((response.ResponseHeaders != null))
                {
                    setResult = TypeConverter.TypedDictionaryToStringDictionary(response.ResponseHeaders,
                        ValueTypeType.String);
                }
            }

            catch (XmlRestSettingException sre)
            {
                string msg = string.Format("WriteBackXmlRest failed: {0}", sre);
                stepResult = msg;
                Log.Error(stepResult.ToString());
                AddResultDetails((string)string.Format("WriteBackXmlRest failed: {0}", sre.InnerException != null ? sre.InnerException.Message : sre.Message));
                return false;
            }
            catch (EapSettingVerifyException verifyException)
            {
                if (IgnoreExceptions)
                {
                    Log.Debug(string.Format("  PipelineStep #{0}  WriteBackXmlRest ignored exception due to IgnoreExceptions=true.",
                        Pipeline.ExecuteNextOrderNumber));
                    stepResult = String.Empty;
                    Pipeline.ConditionCode = true;
                    return true;
                }
                else
                {
                    // ?. keeps a null Identity from throwing while the message is built.
                    var errorString = "src=WriteBackXmlRest, model name=" + Pipeline.Access.Identity?.DeviceModel + (verifyException.InnerException != null ? " with inner exception message=" + verifyException.InnerException.Message : string.Empty);
                    Log.Error(errorString);
                    if (verifyException.SettingsErrorList.Count > 0)
                    {
                        // Stays empty when the first status is null, so neither message check
                        // below can match.
                        string errorMessage = string.Empty;
                        if (verifyException.SettingsErrorList[0].Status != null)
                        {
                            errorMessage = verifyException.SettingsErrorList[0].Status?.Message;
                            Log.Error(errorMessage);
                            AddResultDetails(errorMessage);
                        }
                        if (verifyException.SettingsErrorList[0].Status?.InnerException != null)
                        {
                            // Adds the inner status message under the "FaultDetail" key of the
                            // result details.
                            Pipeline.ConfigItemResponse.ResultDetails.Add("FaultDetail", verifyException.SettingsErrorList[0].Status.InnerException.Message);
                        }
                        // This could inform a retry
                        if (errorMessage.ToLower()
                            .Contains("there is no pending certificate signing request"))
                        {
                            // setResult is still its initial empty string when the exception came
                            // from the write-back call.
                            stepResult = setResult;
                            return true;
                        }

                        // The message was lowercased, so this containment test ignores case.
                        if (errorMessage.ToLower().Contains("the old password does not match the current password"))
                        {
                            stepResult = setResult;
                            return true; // Do not retry devices that don't know about current password and set, return condition code
                        }
                    }

                    // Check the item's Status property for access exceptions that are thrown when an item is present but the stored password is incorrect.

                    foreach (var settingsError in verifyException.SettingsErrorList)
                    {
                        // The first matching error in list order decides which exception is
                        // thrown, and the new exception keeps the status's message and inner
                        // exception.
                        if (settingsError.Status is EapOAuthAccessException)
                        {
                            throw new EapOAuthAccessException(settingsError.Status.Message, settingsError.Status.InnerException);
                        }
                        if (settingsError.Status is EapUnauthorizedAccessException)
                        {
                            throw new EapUnauthorizedAccessException(settingsError.Status.Message, settingsError.Status.InnerException);
                        }
                    }


                    Log.DebugFormat("  PipelineStep #{0} marking pipeline for retry due to SetVerify exception during WriteBack.", Pipeline.ExecuteNextOrderNumber);
                    Log.Error("Retrying WriteBackXmlRest due to SetVerify exception for Item: " + Pipeline.ConfigItemResponse.ConfigItemId);
                    

                    // The failure is recorded before the rethrow so that the response shows it.
                    Pipeline.ConfigItemResponse.Result = McoTranslation.Message.McoResultCode.Failed;
                    Pipeline.ConfigItemResponse.ResultReason = McoTranslation.Message.McoResultReason.SetVerifyFailed;
                    // A bare throw keeps the original stack trace.
                    throw; // Rethrown so next section called

                }
            }
            // Reached on success with the result string, the header dictionary, or the empty
            // default.
            stepResult = setResult;
            return true;
        }
    }
}
