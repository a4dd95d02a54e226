/*
 * Sends a request that turns one device feature on or off, and maps the outcome onto the
 * pipeline's result code and reason. Execute reads the "url" and optional "returnNullAs"
 * parameters, converts the pipeline's request value into a JSON body with
 * AcousticsDetailsStructure, and passes that body to XmlRest.SetRawData. On success the raw
 * response becomes both the step result and the new request value. On failure the step sets
 * Pipeline.Result and ResultReason, adds result details and returns false, or it throws one of
 * several exception types to its caller. The Operand string changes how unauthorized errors are
 * mapped.
 */
using System;
using Newtonsoft.Json;
using McoTranslation.Message;
using EapNetworkLib;
namespace MelteRo.Steps
{
    internal class PipelineStepAcousticsDetails : PipelineStep
    {
        #region << Nested MCO Pipeline Methods >>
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
        /// Method which returns a Json structure used in making a POST call to set the Acoustics feature.
        /// </summary>      
        /// <param name="acousticsFeatureEnabled"></param>
        public string AcousticsDetailsStructure(Object acousticsFeatureEnabled )
        {
            // Stays empty when the conversion or the serialization throws, and Execute reports an
            // empty body as invalid input.
            string jsonString = string.Empty;
            try
            {
               // Convert.ToBoolean takes a bool, a "true" or "false" string in any letter case, or
               // a number, where any nonzero number means true. A null value becomes false. Any
               // other string throws FormatException, which the general catch below handles.
               jsonString = JsonConvert.SerializeObject(new acousticsDetail
                {
                    Version = "1.0.0",
                    AcousticsFeatureEnabled = Convert.ToBoolean(acousticsFeatureEnabled)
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
            // Failure is signalled by the empty string; no exception leaves this method.
            return jsonString;
        }
        // ReSharper restore InconsistentNaming
        protected override bool Execute(out Object stepResult)
        {
            string result = null;
            string returnNullAs = null;
            object urlObject;
            object returnNullAsObject;
            // TryGetValue leaves the out variable null when the key is absent.
            Pipeline.Parameters.TryGetValue("url", out urlObject);
            Pipeline.Parameters.TryGetValue("returnNullAs", out returnNullAsObject);
            object jsonValue = Pipeline.ConfigItemRequest.Value;
            try
            {
                var jsonStructure = AcousticsDetailsStructure(jsonValue);
                if (String.IsNullOrEmpty(jsonStructure))
                {
                    stepResult = string.Empty;
                    Pipeline.Result = McoResultCode.Failed;
                    Pipeline.ResultReason = McoResultReason.InvalidInput;
                    AddResultDetails(String.Format("Could not find valid value for the parameter acousticsFeatureEnabled.Invalid input in PipelineStepAcousticsDetails"));
                    return false;
                }
                // A missing "url" parameter leaves urlObject null, so this throws
                // NullReferenceException. The general catch then reports it with reason Unknown.
                string url = urlObject.ToString();
                // returnNullAs only matters when the response content comes back null.
                if (returnNullAsObject != null)
                {
                    returnNullAs = (string)returnNullAsObject;
                }
                // Any exception thrown by the transport is classified by the catch blocks below,
                // using its type and message text.
                result = XmlRest.SetRawData(Pipeline, url, jsonStructure).Content;
                if (result == null && returnNullAs != null)
                {
                    // Any other value falls through the switch, and the step then succeeds with a
                    // null result.
                    switch (returnNullAs)
                    {
                        case "ItemNotSupported":
                            Log.DebugFormat("  PipelineStep #{0} GetJson raw: {1} = {2}-{3}", Pipeline.ExecuteNextOrderNumber, url, Pipeline.Result, Pipeline.ResultReason);
                            // The first catch below rethrows this unchanged, so the caller
                            // receives it.
                            throw new EapItemNotSupportedException();
                        case "FailedValueNotPresent":
                            Pipeline.Result = McoResultCode.Failed;
                            Pipeline.ResultReason = McoResultReason.ValueNotPresent;
                            var stepResultDetail = String.Format("  PipelineStep #{0} GetJson raw: {1}  = {2}-{3}", Pipeline.ExecuteNextOrderNumber, url, Pipeline.Result, Pipeline.ResultReason);
                            Log.Debug(stepResultDetail);
                            AddResultDetails(stepResultDetail);
                            stepResult = string.Empty;
                            return false;
                    }
                }
            }
            catch (EapItemNotSupportedException)
            {
                // These two exception types are caught first so that they pass through untouched,
                // instead of being absorbed by the general catch at the end.
                throw;
            }
            catch (EapOAuthAccessException)
            {
                throw;
            }
            catch (EapUnauthorizedAccessException exception)
            {
                string exceptionMessage = exception.Message;
                // When an Operand is present, only "4.0FW" is treated specially: a message
                // containing "Unauthorized" maps to MissingLicense, and one containing "Forbidden"
                // is rethrown. Every other case returns false without changing Pipeline.Result.
                if (Operand != null)
                {
                    if (Operand.Equals("4.0FW") && exceptionMessage.Contains("Unauthorized"))
                    {
                        Pipeline.Result = McoResultCode.Failed;
                        Pipeline.ResultReason = McoResultReason.MissingLicense;
                        AddResultDetails(String.Format("Missing License PipelineStep {0} : {1}", Pipeline.ExecuteNextOrderNumber, exception.InnerException != null ? exception.InnerException.Message : exception.Message));
                    }
                    else if (Operand.Equals("4.0FW") && exceptionMessage.Contains("Forbidden"))
                    {
                        // The new exception carries only the message; the inner exception of the
                        // original is not passed on.
                        throw new EapUnauthorizedAccessException(exceptionMessage);
                    }
                    stepResult = result;
                    return false;
                }
                else
                {
                    // With no Operand, a "Forbidden" message splits two ways: "hardware is not
                    // available" maps to McoNotSupported/HardwareNotPresent, and anything else
                    // maps to MissingLicense. Messages without "Forbidden" are rethrown.
                    if (exceptionMessage.Contains("Forbidden"))
                    {
                        if (exceptionMessage.Contains("hardware is not available"))
                        {
                            Pipeline.Result = McoResultCode.McoNotSupported;
                            Pipeline.ResultReason = McoResultReason.HardwareNotPresent;
                            // result is still null here, because the SetRawData call threw before
                            // anything was assigned to it.
                            stepResult = result;
                            Log.Error(result);
                            AddResultDetails(String.Format("Hardware is not available {0} : {1}", Pipeline.ExecuteNextOrderNumber, exception.InnerException != null ? exception.InnerException.Message : exception.Message));
                            return false;
                        }

                        Pipeline.Result = McoResultCode.Failed;
                        Pipeline.ResultReason = McoResultReason.MissingLicense;
                        stepResult = result;
                        Log.Error(result);
                        AddResultDetails(String.Format("Missing License PipelineStep {0} : {1}", Pipeline.ExecuteNextOrderNumber, exception.InnerException != null ? exception.InnerException.Message : exception.Message));
                        return false;
                    }
                    throw new EapUnauthorizedAccessException(exceptionMessage);
                }
            }
            catch (Exception exception)
            {
                // Other failures are classified by substrings of the message. For example, a
                // message containing "BadRequest" returns false with reason InvalidInput, one
                // containing "NotFound" becomes EapItemNotSupportedException, and any other
                // message gives reason Unknown.
                string exceptionMessage = exception.Message;                
                Pipeline.Result = McoResultCode.Failed;
                if (exceptionMessage.Contains("BadRequest"))
                {
                    Pipeline.ResultReason = McoResultReason.InvalidInput;
                    Log.DebugFormat(result, "");
                    Log.Error(result);
                    stepResult = result;
                    AddResultDetails(String.Format("Invalid input for PipelineStep {0} : {1}", Pipeline.ExecuteNextOrderNumber, exception.InnerException != null ? exception.InnerException.Message : exception.Message));
                    return false;
                }
                else if (exceptionMessage.Contains("NotFound"))
                {
                    Log.DebugFormat(result, "");
                    // This turns a missing endpoint into the same exception that the
                    // "ItemNotSupported" option raises for a null response.
                    throw new EapItemNotSupportedException();
                }
                else 
                {
                    Pipeline.ResultReason = McoResultReason.Unknown;
                    Log.DebugFormat(result, "");
                    Log.Error(result);
                    stepResult = result;
                    AddResultDetails(String.Format("Failed in PipelineStepAcousticsDetails : {0}", exception.InnerException != null ? exception.InnerException.Message : exception.Message));
                    return false;
                }
            }
            // The device's reply replaces the request value on the pipeline.
            stepResult = result;
            Pipeline.ConfigItemRequest.Value = result;
            return true;
        }
        #endregion
    }
}
