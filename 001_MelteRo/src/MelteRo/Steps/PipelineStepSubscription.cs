/*
 * Creates device event subscriptions, sending one request per event category and recording an
 * outcome for each. Execute reads the url, returnNullAs, callback, token, authentication and
 * timing parameters, and parses "eventCategory" as a JSON array of strings. For each category it
 * builds a body with SubscriptionStructure and sends it through SetRawData. Each category's
 * response text or error label goes into a map keyed by category. Invalid parameters, Forbidden,
 * OAuth and unsupported-item errors stop the loop at once. The map is the step result. If any
 * category failed, the reason is DeviceError when every category failed and AtLeastOneItemFailed
 * otherwise.
 */
using System;
using System.Collections.Generic;
using System.Collections.Concurrent;
using System.Linq;
using System.Net.Http;
using System.Net.Http.Headers; 
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using McoTranslation.Message;
using EapNetworkLib;

namespace MelteRo.Steps
{
    internal class PipelineStepSubscription : PipelineStep
    {

        private Pipes.INetworkManagerXmlRest xmlRest;
        /// <summary>
        /// If a value is assigned, it replaces the transport; if it is left null, the getter falls
        /// back to the inherited NetworkManager.
        /// </summary>
        internal Pipes.INetworkManagerXmlRest XmlRest
        {
            private get
            {
                return this.xmlRest ?? NetworkManager;
            }
            set
            {
                this.xmlRest = value;
            }
        }

        /// <summary>
        /// Method which creates a Json structure used in making a POST call.
        /// </summary>
        /// <param name="callbackUri"></param>
        /// <param name="eventCategory"></param>
        /// <param name="token"></param>
        /// <param name="authenticationMethod"></param>     
        /// <param name="connectionTimeout"></param>
        /// <param name="requestTimeout"></param>
        /// <param name="retryInterval"></param>
        /// <param name="maximumConsecutiveRetries"></param>
        public string SubscriptionStructure(Object callbackUri, Object eventCategory, Object token, Object authenticationMethod, Object connectionTimeout, Object requestTimeout, Object retryInterval, Object maximumConsecutiveRetries)
        {

            // Returns null when validation fails, and the empty string when conversion or
            // serialization throws. Execute treats both as invalid input.
            string jsonString = string.Empty;

            try
            {
                // The two timeouts and the retry interval must each be 1 to 300, and the retry
                // count must be 1 to 5. A null parameter converts to 0 and so fails this check. A
                // non-numeric string throws FormatException, which the general catch below
                // handles. Example: "30", "60", "10", "3" pass; a retry count of "6" returns null.
                if ((Convert.ToInt32(connectionTimeout) < 1 || Convert.ToInt32(connectionTimeout) > 300) || (Convert.ToInt32(requestTimeout) < 1 || Convert.ToInt32(requestTimeout) > 300) || (Convert.ToInt32(retryInterval) < 1 || Convert.ToInt32(retryInterval) > 300)
                    || (Convert.ToInt32(maximumConsecutiveRetries) < 1 || Convert.ToInt32(maximumConsecutiveRetries) > 5))
                {
                    return null;
                }
                // Only these four category names are accepted, and they must match exactly,
                // including letter case.
                if (Convert.ToString(eventCategory) != "info" && Convert.ToString(eventCategory) != "error" && Convert.ToString(eventCategory) != "warning" && Convert.ToString(eventCategory) != "job")
                {
                    return null;
                }
                // These casts need string values. A parameter stored as a number throws
                // InvalidCastException here, which leads to an empty result.
                jsonString = JsonConvert.SerializeObject(new RealTimeEventingSubscriptionDetails
                {
                    Version = "1.0.0",
                    ConnectionTimeout = (string)connectionTimeout,
                    RequestTimeout = (string)requestTimeout,
                    RetryInterval = (string)retryInterval,
                    MaximumConsecutiveRetries = (string)maximumConsecutiveRetries,
                    CallbackUri = (string)callbackUri,
                    EventCategory = (string)eventCategory,
                    Token = (string)token,
                    AuthenticationMethod = (string)authenticationMethod
                });
            }
            catch (JsonSerializationException jse)
            {
                Log.Debug(String.Format("Error in Json Serialization for Subscription: exception= {0}", jse));
            }
            catch (Exception e)
            {
                Log.DebugFormat("Unable to parse jsonObject.", e);
            }
            return jsonString;
        }

        // ReSharper restore InconsistentNaming
        protected override bool Execute(out Object stepResult)
        {
            String result = null;
            string returnNullAs = null;
            object urlObject;
            object returnNullAsObject;
            object callbackUri;
            object eventCategoryObject;
            object token;
            object authenticationMethod;
            object connectionTimeout;
            object requestTimeout;
            object retryInterval;
            object maximumConsecutiveRetries;
            // Holds the outcome for each category. A repeated category makes Add throw
            // ArgumentException. The general catch then adds the same key again, so the exception
            // leaves Execute.
            Dictionary<String, String> checkingForConflicts = new Dictionary<String, String>();
            Pipeline.Parameters.TryGetValue("url", out urlObject);
            Pipeline.Parameters.TryGetValue("returnNullAs", out returnNullAsObject);
            Pipeline.Parameters.TryGetValue("callbackUri", out callbackUri);
            Pipeline.Parameters.TryGetValue("eventCategory", out eventCategoryObject);
            Pipeline.Parameters.TryGetValue("token", out token);
            Pipeline.Parameters.TryGetValue("authenticationMethod", out authenticationMethod);
            Pipeline.Parameters.TryGetValue("connectionTimeout", out connectionTimeout);
            Pipeline.Parameters.TryGetValue("requestTimeout", out requestTimeout);
            Pipeline.Parameters.TryGetValue("retryInterval", out retryInterval);
            Pipeline.Parameters.TryGetValue("maximumConsecutiveRetries", out maximumConsecutiveRetries);

            // The parameter must be a JSON array of strings such as ["info","job"]. This line is
            // outside any try, so a parse failure leaves Execute as an exception.
            List<String> eventCategory = JsonConvert.DeserializeObject<List<String>>(eventCategoryObject != null ? eventCategoryObject.ToString() : null);
            // Counts the categories that ended with an error label. The total is compared with the
            // number of categories to choose the failure reason.
            int count = 0;

            foreach (String eventValue in eventCategory)
            {
                try
                {
                    var jsonStructure = SubscriptionStructure(callbackUri, eventValue, token
                        , authenticationMethod, connectionTimeout, requestTimeout
                        , retryInterval, maximumConsecutiveRetries);
                    // Invalid parameters fail the whole step on the first category, before its
                    // request is sent. Outcomes already collected are dropped from the step
                    // result.
                    if (String.IsNullOrEmpty(jsonStructure))
                    {
                        stepResult = string.Empty;
                        Pipeline.Result = McoResultCode.Failed;
                        Pipeline.ResultReason = McoResultReason.InvalidInput;
                        AddResultDetails(String.Format("Invalid input in PipelineStepSubscription"));
                        return false;
                    }
                    // A missing "url" throws NullReferenceException here, and the general catch
                    // records it as "Unknown" for this category.
                    string url = urlObject.ToString();
                    if (returnNullAsObject != null)
                    {
                        returnNullAs = (string)returnNullAsObject;
                    }
                    result = XmlRest.SetRawData(Pipeline, url, jsonStructure).Content;
                    // If returnNullAs is absent or has another value, this is skipped. A null
                    // response then adds no map entry and is not counted as a failure.
                    if (result == null && returnNullAs != null)
                    {
                        switch (returnNullAs)
                        {
                            case "ItemNotSupported":
                                Log.DebugFormat("  PipelineStep #{0} GetJson raw: {1} = {2}-{3}", Pipeline.ExecuteNextOrderNumber, url, Pipeline.Result, Pipeline.ResultReason);
                                throw new EapItemNotSupportedException();
                            case "FailedValueNotPresent":
                                Pipeline.Result = McoResultCode.Failed;
                                Pipeline.ResultReason = McoResultReason.ValueNotPresent;
                                var stepResultDetail = String.Format("  PipelineStep #{0} GetJson raw: {1}  = {2}-{3}", Pipeline.ExecuteNextOrderNumber, url, Pipeline.Result, Pipeline.ResultReason);
                                Log.DebugFormat(stepResultDetail);
                                AddResultDetails(stepResultDetail);
                                stepResult = string.Empty;
                                return false;
                        }
                    }
                    if (result != null)
                    {
                        // For a successful category, the entry is the device's raw response text.
                        checkingForConflicts.Add(eventValue, result);
                    }
                }
                catch (EapItemNotSupportedException)
                {
                    // Unsupported-item and OAuth exceptions end the loop and pass to the caller
                    // unchanged.
                    throw;
                }
                catch (EapOAuthAccessException)
                {
                    throw;
                }
                catch (EapUnauthorizedAccessException exception)
                {
                    string exceptionMessage = exception.Message;
                    // Forbidden ends the loop with MissingLicense. Other unauthorized messages are
                    // rethrown as a new exception that carries only the message.
                    if (exceptionMessage.Contains("Forbidden"))
                    {
                        Pipeline.Result = McoResultCode.Failed;
                        Pipeline.ResultReason = McoResultReason.MissingLicense;
                        stepResult = result;
                        Log.Error(result);
                        AddResultDetails(String.Format("PipelineStep {0} : {1}", Pipeline.ExecuteNextOrderNumber, exception.InnerException != null ? exception.InnerException.Message : exception.Message));
                        return false;
                    }
                    throw new EapUnauthorizedAccessException(exceptionMessage);
                }
                catch (Exception exception)
                {
                    string exceptionMessage = exception.Message;
                    string resultConflicts;
                    // The message text decides the label: "Conflict" gives
                    // "DeviceSubscriptionTableFull", "BadRequest" gives "InvalidInput", and
                    // anything else gives "Unknown". The loop then goes on to the next category.
                    if (exceptionMessage.Contains("Conflict"))
                    {
                        resultConflicts = "DeviceSubscriptionTableFull";
                        Log.DebugFormat("DeviceSubscriptionTableFull for {0} event category", eventValue);
                        checkingForConflicts.Add(eventValue, resultConflicts);
                        count++;
                    }
                    else if (exceptionMessage.Contains("BadRequest"))
                    {
                        resultConflicts = "InvalidInput";
                        Log.DebugFormat("Invalid Input for {0} event category", eventValue);
                        checkingForConflicts.Add(eventValue, resultConflicts);
                        count++;
                    }
                    else
                    {
                        resultConflicts = "Unknown";
                        Log.DebugFormat(result, "");
                        checkingForConflicts.Add(eventValue, resultConflicts);
                        count++;
                    }                    
                    // The step stays marked as failed even if later categories succeed.
                    Pipeline.Result = McoResultCode.Failed;
                }
            }
            stepResult = checkingForConflicts;
            if (Pipeline.Result == McoResultCode.Failed)
            {
                Pipeline.ConfigItemResponse.Value = checkingForConflicts;
                // Example: if two of three categories throw, count is 2 of 3 and the reason is
                // AtLeastOneItemFailed. If all three throw, the reason is DeviceError.
                Pipeline.ResultReason = count == eventCategory.Count() ? McoResultReason.DeviceError : McoResultReason.AtLeastOneItemFailed;
                AddResultDetails(String.Format("PipelineStep {0} : {1}", Pipeline.ExecuteNextOrderNumber, Pipeline.ResultReason));
                return false;
            }
            // On success the map replaces the request value.
            Pipeline.ConfigItemRequest.Value = checkingForConflicts;
            return true;
        }
    }
}
