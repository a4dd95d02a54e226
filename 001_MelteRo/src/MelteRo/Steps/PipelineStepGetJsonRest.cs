/*
 * Reads one value from a device over JSON REST for a pipeline step and returns it as the step
 * result. Execute reads url, jsonPath, returnNullAs and skipGet from Pipeline.Parameters and calls
 * JsonRest.GetJsonRestValue. When the value is null, returnNullAs decides the outcome: throw
 * item-not-supported, fail with ValueNotPresent, return a given string, or return an empty string.
 * Exceptions from the call are handled by type. With IgnoreExceptions set, the step succeeds with
 * an empty result; otherwise it records result codes or details and then returns false, rethrows,
 * or throws EapItemNotSupportedException.
 */
using System;
using System.Linq;

using log4net;

using McoTranslation.Message;


using Newtonsoft.Json.Linq;

using EapNetworkLib;

using MelteRo.Pipes;

namespace MelteRo.Steps
{
    /// <summary>
    /// Provides IPP Rest Json pipeline Get and Query operations
    /// </summary>
    internal class PipelineStepGetJsonRest : PipelineStep
    {
        #region Main Method

        /// <summary>
        /// Uses an injected implementation when one was assigned and falls back to the step's
        /// NetworkManager otherwise. The private getter means only this step reads it.
        /// </summary>
        internal INetworkManagerJsonRest JsonRest
        {
            private get { return jsonRest ?? NetworkManager; }
            set { jsonRest = value; }
        }
        /// <summary>
        /// Stays null until the setter is used, which keeps the NetworkManager fallback in effect.
        /// </summary>
        private INetworkManagerJsonRest jsonRest;

        /// <summary>
        /// Get or Query a value 
        /// </summary>
        protected override bool Execute(out object stepResult)
        {
            //  get parameters
            object paramUrl; Pipeline.Parameters.TryGetValue("url", out paramUrl);
            object paramReturnNullAs; Pipeline.Parameters.TryGetValue("returnNullAs", out paramReturnNullAs);
            object paramJsonPath; Pipeline.Parameters.TryGetValue("jsonPath", out paramJsonPath);
            object paramSkipGet; Pipeline.Parameters.TryGetValue("skipGet", out paramSkipGet);

            // Any non-null skipGet, whatever its content, skips the request and passes the
            // previous step's result through unchanged.
            if (paramSkipGet != null)
            {
                stepResult = Pipeline.LastResult;
                return true;
            }

            // Stays null unless a returnNullAs parameter is present.
            string returnNullAs = null;

            // These explicit casts throw InvalidCastException if a parameter holds a non-string
            // value. A missing parameter gives null.
            string jsonPath = (string)paramJsonPath;
            string url = (string)paramUrl;
            // to avoid NULL reference, initialize to empty string
            stepResult = string.Empty;

            // A missing url is reported on ConfigItemResponse, not on Pipeline.Result, and the
            // step stops before any network call.
            if (string.IsNullOrEmpty(url))
            {
                // emmit error to log
                Log.Error("address=" + Pipeline.Access.Address + " step=GetJsonRest message=The item definition is missing required parameter 'url'");
                // set results
                Pipeline.ConditionCode = false;
                Pipeline.ConfigItemResponse.Result = McoResultCode.Failed;
                Pipeline.ConfigItemResponse.ResultReason = McoResultReason.InvalidInput;
                Pipeline.ConfigItemResponse.ResultDetails.Add("ItemDefinitionError", "Missing required parameter 'url'");

                return false;
            }

            if (paramReturnNullAs != null)
            {
                returnNullAs = (string)paramReturnNullAs;
            }

            // We don't pass any additional input value at the current version
            HttpRequestOptions input = null;

            try
            {
                // No request options are sent and the last argument is an empty string. jsonPath
                // may be null here.
                string inprtList = JsonRest.GetJsonRestValue(Pipeline, url, new JsonSelectionParams { JsonPath = jsonPath }, input, string.Empty);

                // check what last result was
                stepResult = inprtList;
                // A null return means the path selected no value; the log below still prints the
                // raw null, not the substitute.
                if (stepResult == null)
                {
                    // the JSON path retrieved a NULL value
                    if (returnNullAs == "ItemNotSupported")
                    {
                        // This throw happens inside the try, so the catch clauses below handle it.
                        // Because every one of them checks IgnoreExceptions first, the step ends
                        // as a success with an empty result when that flag is set.
                        Log.DebugFormat("  PipelineStep #{0} GetJsonRest raw: {1} ({2}) = {3}-{4}", Pipeline.ExecuteNextOrderNumber, url, jsonPath, Pipeline.Result, Pipeline.ResultReason);
                        throw new EapItemNotSupportedException();
                    }
                    // This branch returns false while stepResult still holds the null value that
                    // came back from the call.
                    if (returnNullAs == "FailedValueNotPresent")
                    {
                        // returnResult = McoResultCode.Failed, reason = McoResultReason.ValueNotPresent
                        Pipeline.Result = McoResultCode.Failed;
                        Pipeline.ResultReason = McoResultReason.ValueNotPresent;

                        string cmt = string.Format("PipelineStep #{0} GetJsonRest raw: {1} ({2}) = {3}-{4}", Pipeline.ExecuteNextOrderNumber, url, jsonPath, Pipeline.Result, Pipeline.ResultReason);
                        Log.Debug(cmt);
                        // Add Get comment
                        AddResultDetails(cmt);
                        return false;
                    }
                    // Any other returnNullAs value becomes the result verbatim. For example,
                    // returnNullAs "0" gives a step result of "0".
                    if (paramReturnNullAs  != null)
                    {
                        // The caller request us to return a string to use as the result
                        stepResult = paramReturnNullAs ;
                    }
                    else
                    {
                        stepResult = string.Empty;
                    }
                }
                Log.DebugFormat("  PipelineStep #{0} GetJsonRest raw: {1} ({2}) = {3}", Pipeline.ExecuteNextOrderNumber, url, jsonPath, Pipeline.ConfigItemRequest.ConfigItem.ObfuscateLogValue(inprtList));

                return true;
            }
            catch (JsonRestSettingException ex)
            {
                #region JSON error handling

                // Every catch below opens with this same check: an empty result, ConditionCode
                // true, and a true return.
                if (IgnoreExceptions)
                {
                    stepResult = string.Empty;
                    Pipeline.ConditionCode = true;
                    Log.DebugFormat("  PipelineStep #{0} GetJsonRest ignored exception due to IgnoreExceptions=true.", Pipeline.ExecuteNextOrderNumber);
                    return true;
                }

                // The full exception text, including the stack trace, goes to stepResult and the
                // log. Result details get only the inner exception's message, or the exception's
                // own message when there is no inner one.
                string msg = $"GetJsonRest failed: {ex}";
                stepResult = msg;
                Pipeline.ConditionCode = false;
                Log.Error(msg);
                AddResultDetails($"GetJsonRest failed: {(ex.InnerException != null ? ex.InnerException.Message : ex.Message)}");

                return false;
                #endregion
            }
            catch (EapOAuthAccessException ex)
            {
                #region JSON error handling

                if (IgnoreExceptions)
                {
                    stepResult = string.Empty;
                    Pipeline.ConditionCode = true;
                    Log.DebugFormat("  PipelineStep #{0} GetJsonRest ignored exception due to IgnoreExceptions=true.", Pipeline.ExecuteNextOrderNumber);
                    return true;
                }
                
                string cmt = $"PipelineStepGetJsonRest failed: {ex}";
                stepResult = cmt;
                Log.Error(cmt);
                AddResultDetails($"PipelineStepGetJsonRest failed: {(ex.InnerException != null ? ex.InnerException.Message : ex.Message)}");
                // Since && binds tighter than ||, the token is cleared either when the inner
                // exception is a 401 Unauthorized response or whenever Access.ManageOAuth is true.
                if (ex?.InnerException is EapWebProtocolException && ((EapWebProtocolException)ex.InnerException).Status == System.Net.HttpStatusCode.Unauthorized || Pipeline.Access.ManageOAuth)
                {
                    Log.Info("The OAuth token has expired");
                    Pipeline.Access.Credentials.OAuthToken = null;
                }
                // The rethrow keeps the original stack trace and type for the pipeline's caller.
                throw;
                #endregion
            }
            catch (EapResourceNotFoundException ex)
            {
                #region  HTTPS error handling

                if (IgnoreExceptions)
                {
                    stepResult = string.Empty;
                    Pipeline.ConditionCode = true;
                    Log.DebugFormat("  PipelineStep #{0} GetJsonRest ignored exception due to IgnoreExceptions=true.", Pipeline.ExecuteNextOrderNumber);
                    return true;
                }

                // This comment text goes to the log only. Result details are built separately
                // below.
                var comment = "exception type=" + ex.GetType().Name + ", message=" + ex.Message;
                comment = ex.InnerException != null ? comment + " InnerException= " + ex.InnerException.Message : comment;
                Log.Info("The details of the error occured for PipelineStepGetJsonRest : " + comment);
                var webProtocolException = ex.InnerException != null && ex.InnerException is EapWebProtocolException ? (EapWebProtocolException)ex.InnerException : null;

                // With an HTTP-level inner exception, the details carry the status code. Otherwise
                // they carry the EapWebException user message, or the exception's own message.
                if (webProtocolException != null)
                {
                    AddResultDetails("PipelineStepGetJsonRest failed with exception type=" + ex.GetType().Name + " and HttpStatusCode : " + webProtocolException.Status.ToString());
                }
                else
                {
                    var resultDetails = ex.InnerException is EapWebException ? ((EapWebException)ex?.InnerException != null ? ((EapWebException)ex?.InnerException).UserMessage : "An error occured") : ex.Message;
                    AddResultDetails(resultDetails);
                }

                // An exception thrown from a catch block is not caught by sibling catch clauses,
                // so this leaves the method as item-not-supported.
                throw new EapItemNotSupportedException();
                #endregion
            }
            catch (EapUnauthorizedAccessException ex)
            {
                #region HTTPS error handling

                if (IgnoreExceptions)
                {
                    stepResult = string.Empty;
                    Pipeline.ConditionCode = true;
                    Log.DebugFormat("  PipelineStep #{0} GetJsonRest ignored exception due to IgnoreExceptions=true.", Pipeline.ExecuteNextOrderNumber);
                    return true;
                }

                var comment = "exception type=" + ex.GetType().Name + ", message=" + ex.Message;
                comment = ex.InnerException != null ? comment + " InnerException= " + ex.InnerException.Message : comment;
                Log.Info("The details of the error occured for PipelineStepGetJsonRest : " + comment);
                // Only an inner EapWebProtocolException leads to a false return. Without one, the
                // step adds details and rethrows.
                var webProtocolException = ex.InnerException != null && ex.InnerException is EapWebProtocolException ? (EapWebProtocolException)ex.InnerException : null;

                if (webProtocolException != null)
                {
                    // A 403 with a non-empty body is parsed as JSON to read its "errors" token. A
                    // 403 with an empty body falls through to HttpAuthorizationFailed.
                    if (webProtocolException.Status == System.Net.HttpStatusCode.Forbidden)
                    {
                        if (!string.IsNullOrEmpty(webProtocolException.Content?.ToString()))
                        {
                            Log.Debug(webProtocolException.Content);
                            // Parsing expects the body to be a JSON object. The text of the
                            // selected "errors" token is added to the result details.
                            JToken results = (JObject.Parse(webProtocolException.Content))?.SelectToken("errors");
                            AddResultDetails(results?.ToString());
                            // Takes the value of the first property of the first child of
                            // "errors". For example, errors = [{"code":"x","message":"y"}] yields
                            // "x".
                            var subResult = ((JProperty)((JContainer)((JContainer)results)?.First)?.First)?.Value.ToString();

                            if (!string.IsNullOrEmpty(subResult?.ToString()))
                            {
                                // Only the exact value missingOrExpiredLicense maps to
                                // MissingLicense. Every false return here leaves stepResult as an
                                // empty string.
                                if (webProtocolException.Status == System.Net.HttpStatusCode.Forbidden && (((JValue)subResult).Value).Equals("missingOrExpiredLicense"))
                                {
                                    Pipeline.Result = McoResultCode.Failed;
                                    Pipeline.ResultReason = McoResultReason.MissingLicense;
                                    return false;
                                }
                            }
                            // Any other 403 body is reported as ResourceAccessError, with the
                            // logged comment added to the details.
                            Pipeline.Result = McoResultCode.Failed;
                            Pipeline.ResultReason = McoResultReason.ResourceAccessError;
                            AddResultDetails(comment);
                            return false;
                        }
                    }
                    // Reached for any status other than 403, or for a 403 with an empty body.
                    Pipeline.Result = McoResultCode.Failed;
                    Pipeline.ResultReason = McoResultReason.HttpAuthorizationFailed;
                    AddResultDetails("PipelineStepGetJsonRest failed with exception type=" + ex.GetType().Name + " and HttpStatusCode : " + webProtocolException.Status.ToString());
                    return false;
                }

                // With no HTTP-level inner exception, only the comment is recorded before
                // rethrowing.
                AddResultDetails(comment);
                throw;
                #endregion
            }
            catch (Exception ex)
            {
                #region generic error handling.

                if (IgnoreExceptions)
                {
                    stepResult = string.Empty;
                    Pipeline.ConditionCode = true;
                    Log.DebugFormat("  PipelineStep #{0} GetJsonRest ignored exception due to IgnoreExceptions=true.", Pipeline.ExecuteNextOrderNumber);
                    return true;
                }

                // Both the details and the log get the exception type and message, plus the inner
                // message when there is one; the exception is then rethrown.
                var comment = "exception type=" + ex.GetType().Name + ", message=" + ex.Message;
                comment = ex.InnerException != null ? comment + " InnerException= " + ex.InnerException.Message : comment;
                AddResultDetails(comment);
                Log.Info("The details of the error occured for PipelineStepGetJsonRest : " + comment);
                throw;
                #endregion
            }
            
        }
        #endregion
    }
}
