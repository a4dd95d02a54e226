/*
 * Enables or disables a device web-service registration with an HTTP call, then polls the same URL
 * until the device reports the requested state. Execute lowercases the request value: "enabled"
 * sends a JSON payload carrying a version and registrationTriggeredBy through SetRawData, and any
 * other value marks the operation as HttpDelete and sends an empty payload. A null response fails
 * the pipeline with Unknown. SetValidation then re-reads the URL, mapping registrationState to
 * "enabled" or "disabled", and sets Success or SetVerifyFailed. In both methods, an exception
 * whose message contains "NotFound" is turned into EapItemNotSupportedException.
 */
using EapNetworkLib;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System;
using MelteRo.Pipes;

namespace MelteRo.Steps
{
    /// <summary>
    /// This is the enable payload, which serializes as an object with "version" and
    /// "registrationTriggeredBy" keys.
    /// </summary>
    class HPWebServiceStructureDetails
    {
        [JsonProperty(PropertyName = "version")]
        public string Version
        {
            get;
            set;
        }
        [JsonProperty(PropertyName = "registrationTriggeredBy")]
        public string registrationTriggeredBy
        {
            get;
            set;
        }

    }

    class PipelineStepSetHPWebServices : PipelineStep
    {
        protected override bool Execute(out object stepResult)
        {
            object url = string.Empty,
                   returnNullAs = string.Empty;
            string inputValueLower = string.Empty;
            EapHttpResponseMessage<string> stepResultResponse;
            string HPWebServicePayload = string.Empty;

            try
            {
                // TryGetValue sets the out value to null when the key is absent, so the url null
                // check below covers a missing parameter.
                Pipeline.Parameters.TryGetValue("url", out url);
                Pipeline.Parameters.TryGetValue("returnNullAs", out returnNullAs);
                string urlString = url != null ? url.ToString() : null;
                // A missing or empty url marks the pipeline Failed with InvalidInput and adds an
                // ItemDefinitionError detail.
                if (string.IsNullOrEmpty(urlString))
                {
                    Pipeline.Result = McoTranslation.Message.McoResultCode.Failed;
                    Pipeline.ResultReason = McoTranslation.Message.McoResultReason.InvalidInput;
                    Pipeline.ConfigItemResponse.ResultDetails.Add("ItemDefinitionError", "Missing required parameter 'url'.");
                }

                // Lowercasing makes "Enabled" and "ENABLED" both choose the enable branch, and
                // every other value, including "disabled" or free text, goes to the delete branch.
                inputValueLower = ((string)Pipeline.ConfigItemRequest.Value).ToLowerInvariant();
               
                if (inputValueLower.Equals("enabled"))
                {
                    object RegistrationTriggeredBy;
                    Pipeline.Parameters.TryGetValue("RegistrationTriggeredBy", out RegistrationTriggeredBy);
                    // A non-empty RegistrationTriggeredBy parameter always wins; otherwise the
                    // default is "other" for the WebServiceForDI operand and "DAT" for any other
                    // operand, including null.
                    if(Operand != null && Operand.Equals("WebServiceForDI"))
                    {
                        RegistrationTriggeredBy = !string.IsNullOrEmpty(RegistrationTriggeredBy != null ? RegistrationTriggeredBy.ToString() : null) ? RegistrationTriggeredBy : "other";
                    }
                    else
                    {
                        RegistrationTriggeredBy = !string.IsNullOrEmpty(RegistrationTriggeredBy != null ? RegistrationTriggeredBy.ToString() : null) ? RegistrationTriggeredBy : "DAT";
                    }
                    HPWebServicePayload = GetHPWebServiceEnablePayload(RegistrationTriggeredBy.ToString());
                    stepResultResponse = NetworkManager.SetRawData(Pipeline, urlString, HPWebServicePayload);
                    if (stepResultResponse == null)
                    {
                        stepResult = null;
                        Pipeline.Result = McoTranslation.Message.McoResultCode.Failed;
                        Pipeline.ResultReason = McoTranslation.Message.McoResultReason.Unknown;
                        AddResultDetails(string.Format("Error while enabling in pipelinestep {0}", Pipeline.ExecuteNextOrderNumber));
                        Log.Error(string.Format("Error while enabling in pipelinestep {0}", Pipeline.ExecuteNextOrderNumber));
                        return false;
                    }

                }
                else
                {
                    // The operation is written into the shared pipeline parameters before
                    // SetRawData receives the pipeline, and it stays set after the call; the
                    // payload here is still the empty string.
                    Pipeline.Parameters["setOperation"] = "HttpDelete";
                    stepResultResponse = NetworkManager.SetRawData(Pipeline, urlString, HPWebServicePayload);
                    if (stepResultResponse == null)
                    {
                        stepResult = stepResultResponse;
                        Pipeline.Result = McoTranslation.Message.McoResultCode.Failed;
                        Pipeline.ResultReason = McoTranslation.Message.McoResultReason.Unknown;
                        AddResultDetails(string.Format("Error while disabling in pipelinestep {0}", Pipeline.ExecuteNextOrderNumber));
                        Log.Error(string.Format("Error while disabling in pipelinestep {0}", Pipeline.ExecuteNextOrderNumber));
                        return false;
                    }

                }
                // Verification runs only after a non-null response, and its boolean becomes the
                // step's return value while stepResult carries the raw response.
                bool result = SetValidation(inputValueLower, urlString);
                stepResult = stepResultResponse;
                return result;

            }
            catch (Exception ex)
            {

                AddingExceptionToResultDetails(ex);
                Log.Debug("The details of exception occured: exception type=" + ex.GetType().Name + ", exception message=" + ex.Message);
                // A message containing "NotFound" is logged and reported as an unsupported item
                // instead of being rethrown.
                if (ex.Message.Contains("NotFound"))
                {
                    string validate = ex.Message;
                    Log.Debug(validate);
                    throw new EapItemNotSupportedException();
                }

                throw;
            }
        }
        private bool SetValidation(string inputValue, String url)
        {
            try
            {
                string registrationState = "";
                // Each pass sleeps before reading, so even an immediate match waits 10 seconds.
                // retryCount rises before the loop test, so a state that never matches gives 19
                // reads, about 190 seconds of sleep, ending when retryCount reaches 19.
                int delay = 10000;
                int retryCount = 0;
                string webServiceName = string.Empty;

                do
                {
                    retryCount++;
                    Log.Debug(string.Format("Delaying {0} millis", delay));
                    ThreadManager.Sleep(delay, "phase=item execution, step=wait for HP Web Services set verification");
                    // A read that returns no response or non-JSON content throws into the catch
                    // below.
                    JObject jsonResponse = JObject.Parse(NetworkManager.GetRawData(Pipeline, url).Content.ToString());
                    if (jsonResponse["registration"] != null && jsonResponse["registration"]["registrationState"] != null)
                    {
                        registrationState = (string)jsonResponse["registration"]["registrationState"];
                    }
                    // The mapped word is compared with the lowercased request value, so an input
                    // such as "disable" can never match: the loop uses every retry and the step
                    // ends with SetVerifyFailed.
                    webServiceName = registrationState.Equals(@"registered") ? "enabled" : "disabled";
                } while (!webServiceName.Equals(inputValue) && retryCount <= 18);
                // The outcome depends only on the last read, so a match found on the final pass
                // still counts as success.
                if (webServiceName.Equals(inputValue))
                {
                    Pipeline.Result = McoTranslation.Message.McoResultCode.Success;
                    Pipeline.ResultReason = McoTranslation.Message.McoResultReason.None;
                    return true;
                }

                Pipeline.Result = McoTranslation.Message.McoResultCode.Failed;
                Pipeline.ResultReason = McoTranslation.Message.McoResultReason.SetVerifyFailed;
                AddResultDetails(string.Format("Error while Validating in pipelinestep {0}", Pipeline.ExecuteNextOrderNumber));
                Log.Error(string.Format("Error while Validating in pipelinestep {0}", Pipeline.ExecuteNextOrderNumber));

                return false;
            }
            catch (Exception ex)
            {
                AddingExceptionToResultDetails(ex);
                Log.Debug("The details of exception occured: exception type=" + ex.GetType().Name + ", exception message=" + ex.Message);
                if (ex.Message.Contains("NotFound"))
                {
                    string validate = ex.Message;
                    Log.Debug(validate);
                    throw new EapItemNotSupportedException();
                }
                throw;
            }
        }
        /// <summary>
        /// The payload is built from a fixed version and the given trigger. If serialization fails,
        /// the error is logged and the empty string is returned, and the caller sends that empty
        /// string as the body.
        /// </summary>
        private static string GetHPWebServiceEnablePayload(string TriggeredBy)
        {
            string enablePayload = string.Empty;
            try
            {
              HPWebServiceStructureDetails HPWebserviceObject=new HPWebServiceStructureDetails();
              HPWebserviceObject.Version="1.0.0";
              HPWebserviceObject.registrationTriggeredBy=TriggeredBy;
              enablePayload = JsonConvert.SerializeObject(HPWebserviceObject);

            }
            catch (JsonSerializationException ex)
            {
                Log.Error("Error in Json Serialization for HP WebServices in method GetHPWebServiceEnablePayload: exceptionType= " + ex.GetType().Name + ", exceptionMessage= " + ex.Message);
            }
            catch (Exception e1)
            {
                Log.Error("Unable to parse jsonObject: exceptionType= " + e1.GetType().Name + ", exceptionMessage= " + e1.Message);
            }
            return enablePayload;

        }
    }
}
