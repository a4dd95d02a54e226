/*
 * Posts the JSON object held in the previous result to the "url" parameter through the XML REST
 * client, then maps each kind of failure onto the pipeline's result code and reason. The body is
 * parsed and re-serialized first, so only a JSON object is sent and malformed input fails before
 * any request. For a 403 response, the first error code in its JSON "errors" content is checked.
 * "missingOrExpiredLicense" becomes MissingLicense, "concurrencyError" becomes ValueNotSupported,
 * and anything else becomes ResourceAccessError. Exception messages containing "NotFound" become
 * EapItemNotSupportedException.
 */
using System;
using System.Net;
using McoTranslation.Message;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using EapNetworkLib;
using log4net;

namespace MelteRo.Steps
{
    using MelteRo.Pipes;
    using EapNetworkLib;
    using McoTranslation.Message;
    using Newtonsoft.Json;
    using Newtonsoft.Json.Linq;
    using System;
    using System.Net;
    using System.Runtime.Caching;
    using System.Web;
    internal class PipelineStepSetJsonToDevice : PipelineStep
    {
        private INetworkManagerXmlRest xmlRest;

        /// <summary>
        /// Gets or sets the xml rest manager.
        /// </summary>
        internal INetworkManagerXmlRest XmlRest { private get { return xmlRest ?? NetworkManager; } set { xmlRest = value; } }

        /// <summary>
        /// Pipeline step for setting jason to device
        /// </summary>
        /// <param name="stepResult"></param>
        /// <returns></returns>
        protected override bool Execute(out Object stepResult)
        {
            bool retVal = false;
            JToken errorList = null;
            JToken errors = null;
            string body = string.Empty;
            object url;
            // The url is read outside the try block, so an exception here leaves the step without
            // passing through the catch blocks below.
            Pipeline.Parameters.TryGetValue("url", out url);
            string updatedurl = url.ToString();
            try
            {
                string postBody = Pipeline.LastResult.ToString();

                // Empty input fails on ConfigItemResponse, not on the pipeline's own Result, and
                // returns false before any request is made.
                if (string.IsNullOrEmpty(postBody))
                {
                    Pipeline.ConfigItemResponse.Result = McoResultCode.Failed;
                    Pipeline.ConfigItemResponse.ResultReason = McoResultReason.InvalidInput;
                    string resultDetails = "Input value cannot be Null or Empty for PipelineStepSetJsonToDevice";
                    Log.Error(resultDetails);
                    AddResultDetails(resultDetails);
                    stepResult = string.Empty;
                    return retVal;
                }
                // JObject.Parse rejects JSON arrays and plain values as well as malformed text,
                // and the re-serialized form is what gets sent. Example: " { "a" : 1 } " is sent
                // as {"a":1}.
                JObject inputvalue = JObject.Parse(postBody);
                postBody = JsonConvert.SerializeObject(inputvalue);
                // On success the response content is read, but the step still returns LastResult
                // at the end.
                body = XmlRest.SetRawData(Pipeline,updatedurl,postBody).Content;
                retVal = true;
            }
            catch (JsonSerializationException se)
            {
                Pipeline.Result = McoResultCode.Failed;
                Pipeline.ResultReason = McoResultReason.DeviceError;
                string resultDetails = string.Format("PipelineStep {0} : {1}, {2}", Pipeline.ExecuteNextOrderNumber, se.InnerException?.Message, se.Message);
                Log.Debug(resultDetails);
                stepResult = body;
                AddResultDetails($"Handling JsonSerializationException for PipelineStepSetJsonToDevice : {resultDetails}");
                return false;
            }
            catch (Newtonsoft.Json.JsonReaderException je)
            {
                string error = je.Message;
                Pipeline.Result = McoResultCode.Failed;
                Pipeline.ResultReason = McoResultReason.InvalidInput;
                Log.DebugFormat(body);
                Log.Error(body);
                stepResult = body;
                this.AddResultDetails($"Invalid input for PipelineStepSetJsonToDevice {Pipeline.ExecuteNextOrderNumber} : {je.InnerException?.Message}, {je.Message}");
                return false;
            }
            catch (EapUnauthorizedAccessException unaEx)
            {
                Log.DebugFormat(body);
                stepResult = "";
                string ex = "exception type=" + unaEx.GetType().Name + ", message=" + unaEx.Message;
                ex = (unaEx.InnerException != null) ? ex + " InnerException= " + unaEx.InnerException.Message : ex;
                Log.Info("The details of the error occured for PipelineStepSetJsonToDevice : " + ex);
                // Only an inner EapWebProtocolException with status 403 is mapped to a result. Any
                // other unauthorized error is rethrown as a new EapUnauthorizedAccessException
                // that carries only the message.
                var ewp = unaEx.InnerException is EapWebProtocolException ? ((EapWebProtocolException)unaEx.InnerException) : null;
                if (ewp != null && ewp.Status == HttpStatusCode.Forbidden)
                {
                    if (!String.IsNullOrEmpty(ewp.Content?.ToString()))
                    {
                        Log.Debug(ewp.Content);
                        // The error code is taken from the first property of the first item under
                        // "errors". Example: {"errors":[{"code":"concurrencyError"}]} yields
                        // "concurrencyError".
                        errors = JObject.Parse(ewp.Content)?.SelectToken("errors");
                        this.AddResultDetails(errors?.ToString());
                        errorList = ((JProperty)errors?.First?.First)?.Value.ToString();
                        if (((Newtonsoft.Json.Linq.JValue)errorList).Value.Equals("missingOrExpiredLicense"))
                        {
                            Pipeline.Result = McoResultCode.Failed;
                            Pipeline.ResultReason = McoResultReason.MissingLicense;
                            return false;
                        }
                        else if (((Newtonsoft.Json.Linq.JValue)errorList).Value.Equals("concurrencyError"))
                        {
                            Pipeline.Result = McoResultCode.Failed;
                            Pipeline.ResultReason = McoResultReason.ValueNotSupported;
                            return false;
                        }
                        else
                        {
                            Pipeline.Result = McoResultCode.Failed;
                            Pipeline.ResultReason = McoResultReason.ResourceAccessError;
                            return false;
                        }                           
                    }
                    else
                    {
                        // A 403 with no content is reported as HttpAuthorizationFailed.
                        Pipeline.Result = McoResultCode.Failed;
                        Pipeline.ResultReason = McoResultReason.HttpAuthorizationFailed;
                        this.AddResultDetails("PipelineStepSetJsonToDevice failed with exception type=" + unaEx.GetType().Name + " and HttpStatusCode : " + ewp.Status);                          
                        return false;
                    } 
                }
                else
                {
                    this.AddResultDetails(ex);
                    throw new EapUnauthorizedAccessException(unaEx.Message);
                } 
            }
            catch (EapResourceNotFoundException ex404)
            {
                stepResult = "";
                string ex = "exception type=" + ex404.GetType().Name + ", message=" + ex404.Message;
                ex = (ex404.InnerException != null) ? ex + " InnerException= " + ex404.InnerException.Message : ex;
                Log.Info("The details of the error occured for PipelineStepSetJsonToDevice : " + ex);
                // A not-found exception gets a result mapping only when its inner
                // EapWebProtocolException carries 403 with content. In every other case control
                // leaves this catch and reaches the end of the method, which returns retVal, still
                // false, with LastResult as the result.
                var ewp = ex404.InnerException is EapWebProtocolException ? ((EapWebProtocolException)ex404.InnerException) : null;
                if (ewp != null)
                    {
                        if (ewp.Status == HttpStatusCode.Forbidden)
                        {
                            if (!String.IsNullOrEmpty(ewp.Content?.ToString()))
                            {
                                Log.Debug(ewp.Content);
                                errors = JObject.Parse(ewp.Content)?.SelectToken("errors");
                                this.AddResultDetails(errors?.ToString());
                                errorList = ((JProperty)errors?.First?.First)?.Value.ToString();
                                // Unlike the unauthorized handler, this one does not pick out the
                                // license error; only "concurrencyError" gets its own reason.
                                if (((Newtonsoft.Json.Linq.JValue)errorList).Value.Equals("concurrencyError"))
                                {
                                    Pipeline.Result = McoResultCode.Failed;
                                    Pipeline.ResultReason = McoResultReason.ValueNotSupported;
                                    return false;
                                }
                                else
                                {
                                    Pipeline.Result = McoResultCode.Failed;
                                    Pipeline.ResultReason = McoResultReason.ResourceAccessError;
                                    return false;
                                }
                            }                     
                    }
                }
            }
            catch (Exception ex)
            {
                string error = ex.Message;
                Log.Error(error);
                Pipeline.Result = McoResultCode.Failed;

                // Remaining errors are sorted by message text: "BadRequest" means InvalidInput,
                // "NotFound" means the item is not supported, and anything else is Unknown.
                if (error.Contains("BadRequest"))
                {
                    Pipeline.ResultReason = McoResultReason.InvalidInput;
                    Log.DebugFormat(body);
                    Log.Error(body);
                    stepResult = body;
                    this.AddResultDetails($"Invalid input for PipelineStepSetJsonToDevice {Pipeline.ExecuteNextOrderNumber} : {ex.InnerException?.Message}, {ex.Message}");
                    return false;
                }
                else if (error.Contains("NotFound"))
                {
                    throw new EapItemNotSupportedException();
                }
                else
                {
                    Pipeline.ResultReason = McoResultReason.Unknown;
                    Log.DebugFormat(body);
                    Log.Error(body);
                    stepResult = body;
                    this.AddResultDetails($"Unknown exception for PipelineStepSetJsonToDevice {Pipeline.ExecuteNextOrderNumber} : {ex.InnerException?.Message}, {ex.Message}");
                    return false;
                }
            }
            // This line is reached on success and on unmapped not-found errors; retVal tells
            // which.
            stepResult = Pipeline.LastResult;
            return retVal;
        }
    }
}
