/*
 * Sends an empty-body request through SetRawData to url + "/" + ID for each subscription ID named
 * in the previous step's result that the device currently lists, and builds a map of outcomes per
 * ID. Execute first fetches the "url" resource and collects every "subscriptionId" under its
 * "subscriptions" array. Each requested ID is then either sent or marked "ValueNotPresent". Most
 * errors for a single ID are recorded in the map and the loop moves on. Forbidden, OAuth and
 * unsupported-item errors end the step at once. The map is the step result, and if any ID failed,
 * the step returns false with the reason of the first failure.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using EapNetworkLib;
using McoTranslation.Message;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace MelteRo.Steps
{
    internal class PipelineStepDeleteSubscription : PipelineStep
    {
        #region << Nested MCO Pipeline Methods >>
        private Pipes.INetworkManagerXmlRest xmlRest;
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

        // ReSharper restore InconsistentNaming
        protected override bool Execute(out Object stepResult)
        {          
            // Maps each requested ID to "Success", "ValueNotPresent", "InvalidInput",
            // "NetworkTimeout" or "Unknown". If an ID appears twice in the input, Add throws
            // ArgumentException. The handler below then adds the same key again, so the exception
            // leaves through the outer catch and is rethrown.
            Dictionary<String, String> checkingForSubscriptionId = new Dictionary<String, String>();
            int count = 0;           
            List < String > retrieveSubscriptionId = new List<string>();
            // Records Failed for each ID that raised an error and Success for each absent ID. The
            // final check looks only for Failed.
            List<McoResultCode> currentMcoResultCode = new List<McoResultCode>();
            // Holds failure reasons in the order they happened; only the first one becomes the
            // step's ResultReason.
            List<McoResultReason> lastMcoResultReason = new List<McoResultReason>();
            object urlObject;
            object returnNullAsObject;
            Pipeline.Parameters.TryGetValue("url", out urlObject);
            Pipeline.Parameters.TryGetValue("returnNullAs", out returnNullAsObject);
            try
            {
                // A missing "url" parameter gives a null base URL.
                var genericUrl = urlObject != null ? urlObject.ToString() : null;

                    // If the response has no "subscriptions" key, SelectToken returns null and the
                    // Select call below throws. The outer catch logs that exception and rethrows
                    // it.
                    String result = XmlRest.GetRawData(Pipeline, genericUrl).Content;
                // The IDs to remove come from the previous step's result, which has to hold a JSON
                // array of strings.
                List<String> eventCategory = JsonConvert.DeserializeObject<List<String>>(Pipeline.LastResult.ToString());              
                JToken subscriptionArray = JToken.Parse(result).SelectToken("subscriptions");
                // Matching against this list uses exact, case-sensitive string equality.
                retrieveSubscriptionId.AddRange(subscriptionArray.Select(subscription => subscription["subscriptionId"].ToString()));
                foreach (String eventCategoryValue in eventCategory)
                {
                    string dataReceived;
                    try
                    {
                        // Only IDs that the device lists are sent. An unknown ID counts as a
                        // success, marked "ValueNotPresent".
                        if(retrieveSubscriptionId.Contains(eventCategoryValue))
                        {
                            // Example: base "u" and ID "7" give "u/7".
                            String subscriptionUrl = genericUrl + "/" + eventCategoryValue;
                            result = XmlRest.SetRawData(Pipeline, subscriptionUrl, string.Empty).Content;
                            checkingForSubscriptionId.Add(eventCategoryValue, "Success");
                            count++;
                        }
                        else
                        {
                            count++;
                            dataReceived = "ValueNotPresent";
                            // Pipeline.Result can still be set to Failed by a later ID's error.
                            // The final decision reads currentMcoResultCode, not Pipeline.Result.
                            Pipeline.Result = McoResultCode.Success;
                            currentMcoResultCode.Add(McoResultCode.Success);
                            checkingForSubscriptionId.Add(eventCategoryValue, dataReceived);
                            Log.DebugFormat("SubscriptionId not found");
                        }                       
                    }
                    catch (EapItemNotSupportedException)
                    {
                        throw;
                    }
                    catch (EapOAuthAccessException)
                    {
                        throw;
                    }
                    catch (EapUnauthorizedAccessException exception)
                    {
                        AddingExceptionToResultDetails(exception);
                        string exceptionMessage = exception.Message;
                        // A Forbidden error on any ID stops the whole loop with MissingLicense.
                        // The step result is then the last response text, not the map.
                        if (exceptionMessage.Contains("Forbidden"))
                        {
                            Pipeline.Result = McoResultCode.Failed;
                            Pipeline.ResultReason = McoResultReason.MissingLicense;
                            stepResult = result;
                            Log.DebugFormat(result);
                            AddResultDetails(String.Format("Missing License Failed PipelineStep {0} : {1}", Pipeline.ExecuteNextOrderNumber, exception.InnerException != null ? exception.InnerException.Message : exception.Message));
                            return false;
                        }
                        // Throwing this inside the loop sends it to the outer catch for the same
                        // type. Because its message lacks "Forbidden", it is rethrown once more.
                        throw new EapUnauthorizedAccessException(exceptionMessage);
                    }
                    catch (Exception exception)
                    {
                        AddingExceptionToResultDetails(exception);
                        Log.Debug("The details of exception occured: exception type=" + exception.GetType().Name + ", exception message=" + exception.Message);
                        string exceptionMessage = exception.Message;
                        Pipeline.Result = McoResultCode.Failed;
                        currentMcoResultCode.Add(McoResultCode.Failed);
                        // "NotFound" is handled the same way as "BadRequest" here: the ID is
                        // marked InvalidInput and the loop continues.
                        if (exceptionMessage.Contains("BadRequest") || exceptionMessage.Contains("NotFound")  )
                        {
                            dataReceived = "InvalidInput";
                            Log.DebugFormat("Invalid Input for {0} ", eventCategoryValue);
                            checkingForSubscriptionId.Add(eventCategoryValue, dataReceived);
                            lastMcoResultReason.Add(McoResultReason.InvalidInput);
                            count++;
                        }
                        else if (exceptionMessage.Contains("timed out") || exceptionMessage.Contains("Caught a WebException communicating with address"))
                        {
                            dataReceived = "NetworkTimeout";
                            Log.DebugFormat("Network timed out for {0} ", eventCategoryValue);
                            checkingForSubscriptionId.Add(eventCategoryValue, dataReceived);
                            lastMcoResultReason.Add(McoResultReason.NetworkTimeout);
                            count++;
                        }
                        else
                        {
                            dataReceived = "Unknown";
                            Log.DebugFormat(result);
                            checkingForSubscriptionId.Add(eventCategoryValue, dataReceived);
                            lastMcoResultReason.Add(McoResultReason.Unknown);
                            count++;

                        }                       
                    }
                }
            }
            catch (EapOAuthAccessException)
            {
                // Only errors from the GET or the parsing, or exceptions rethrown by the per-ID
                // handlers, reach these outer catches.
                throw;
            }
            catch (EapUnauthorizedAccessException exception)
            {
                AddingExceptionToResultDetails(exception);
                string exceptionMessage = exception.Message;
                if (exceptionMessage.Contains("Forbidden"))
                {
                    Pipeline.Result = McoResultCode.Failed;
                    Pipeline.ResultReason = McoResultReason.MissingLicense;
                    stepResult = "";                    
                    AddResultDetails(String.Format("Missing License Failed PipelineStep {0} : {1}", Pipeline.ExecuteNextOrderNumber, exception.InnerException != null ? exception.InnerException.Message : exception.Message));
                    return false;
                }
                throw new EapUnauthorizedAccessException(exceptionMessage);
            }
            catch (Exception exception)
            {
                // Any other error, such as a failed GET or a parse error, is logged and rethrown
                // to the pipeline.
                AddingExceptionToResultDetails(exception);
                Log.Error("The details of error occured: exception type=" + exception.GetType().Name + ", exception message=" + exception.Message);
                stepResult = "";                
                throw ;
            }
            stepResult = checkingForSubscriptionId;
            // True when any per-ID handler recorded Failed.
            if (currentMcoResultCode.Find(x => x == McoResultCode.Failed) == McoResultCode.Failed)
            {
                // On failure the map is written to the response value instead of the request
                // value.
                Pipeline.ConfigItemResponse.Value = checkingForSubscriptionId;
                // Only the first failure's reason is reported here; the map still keeps each ID's
                // own outcome.
                Pipeline.ResultReason = lastMcoResultReason.First();
                AddResultDetails(String.Format("PipelineStep {0} : {1}", Pipeline.ExecuteNextOrderNumber, Pipeline.ResultReason));
                return false;
            }
            // On success the map replaces the request value.
            Pipeline.ConfigItemRequest.Value = checkingForSubscriptionId;
            return true;
        }
        #endregion
    }
}
