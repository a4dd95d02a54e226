using System;
using System.Collections.Generic;

using log4net;

using McoTranslation.Message;

using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

using EapNetworkLib;

using MelteRo.Pipes;

namespace MelteRo.Steps
{
    /// <summary>
    /// Provides safe JsonRest manipulation for jsonrest protocol.
    /// * Pipeline parameters - The Pipeline object needs to be fetched from the parameter collection and the Pipeline.ConfigItemResponse object needs to be updated with the status of the pipeline processing.
    ///   Required:
    ///   - url - The device url to access for the jsonrest exchange
    ///   - scheme - The scheme unique for a jsonrest call (http or https)
    ///   - port - The port unique for a jsonrest call
    ///   - jsonPath - The jsonpath unique for a jsonrest call
    ///   - getTicket - The getTicket value unique for a jsonrest call
    ///   - setTicket - The setTicket value unique for a jsonrest call
    ///   - selectorName - Required field to select the jsonrest section to update in the jsonpath
    ///   - selectorValue - Required field value to select the jsonrest section to update in the jsonpath
    ///   
    ///   Optional:
    ///   - additionalHints - Optional collection of (name, value) string pairs to be passed to the eapjsonrest set call for possible use for settingsparams
    ///   - alwaysSet - if not specified the default value is false, is used to indicate whether Steps should not skip SetJsonRest action when the inputValue corresponds to the the
    ///     Last result value in pipeline.
    /// </summary>
    internal class PipelineStepSetJsonRest : PipelineStep
    {
        /// <summary>
        /// Falls back to NetworkManager unless an override has been assigned.
        /// </summary>
        internal INetworkManagerJsonRest JsonRest
        {
            private get { return jsonRest ?? NetworkManager; }
            set { jsonRest = value; }
        }
        private INetworkManagerJsonRest jsonRest;

        protected override bool Execute(out object stepResult)
        {
            // get parameters
            object paramUrl; Pipeline.Parameters.TryGetValue("url", out paramUrl);
            object paramPort; Pipeline.Parameters.TryGetValue("port", out paramPort);
            object paramScheme; Pipeline.Parameters.TryGetValue("scheme", out paramScheme);
            object paramJsonPath; Pipeline.Parameters.TryGetValue("jsonPath", out paramJsonPath);
            object paramGetTicket; Pipeline.Parameters.TryGetValue("getTicket", out paramGetTicket);
            object paramSetTicket; Pipeline.Parameters.TryGetValue("setTicket", out paramSetTicket);
            object paramSelectorName; Pipeline.Parameters.TryGetValue("selectorName", out paramSelectorName);
            object paramSelectorValue; Pipeline.Parameters.TryGetValue("selectorValue", out paramSelectorValue);
            object paramSelectorVerifyValue; Pipeline.Parameters.TryGetValue("selectorVerifyValue", out paramSelectorVerifyValue);
            object paramMcoResourceUri; Pipeline.Parameters.TryGetValue("mcoResourceUriForUpdate", out paramMcoResourceUri);
            Dictionary<string, string> additionalHints = null;
            Dictionary<string, string> removeFromHints = null;

            string setResponseJsonPath = null;
            // mcoResourceUriForUpdate, when present, replaces url as the target address; url is
            // used only as a fallback.
            string mcoResourceUri = paramMcoResourceUri == null ? (string)paramUrl : (string)paramMcoResourceUri;
            string jsonPath = (string)paramJsonPath;
            string scheme = (string)paramScheme;
            string getTicket = (string)paramGetTicket;
            string setTicket = (string)paramSetTicket;
            string selectorName = (string)paramSelectorName;
            string selectorValue = (string)paramSelectorValue;
            string selectorVerifyValue = (string)paramSelectorVerifyValue;

            // The value to write is the previous step's result, so a step producing it must run
            // first.
            string inputValue = (string)Pipeline.LastResult;  // this should always be string type.

            HttpRequestOptions.OptionFlags flags = HttpRequestOptions.OptionFlags.None;

            // to avoid NULL reference, initialize to empty string
            stepResult = string.Empty;

            // get contentTypeHeader
            object paramContentTypeHeader; Pipeline.Parameters.TryGetValue("contentTypeHeader", out paramContentTypeHeader);
            if (paramContentTypeHeader != null)
            {
                string contentTypeHeader = (string)paramContentTypeHeader;
            }

            // get setResponseXPath
            object paramSetResponseXPath; Pipeline.Parameters.TryGetValue("setResponseXPath", out paramSetResponseXPath);
            if (paramSetResponseXPath != null)
            {
                setResponseJsonPath = (string)paramSetResponseXPath;
            }

            // get disableSetVerify
            object paramDisableSetVerify; Pipeline.Parameters.TryGetValue("disableSetVerify", out paramDisableSetVerify);
            // Flag parameters are matched case-insensitively against "true"; any other value
            // leaves the flag off.
            if (paramDisableSetVerify != null && paramDisableSetVerify.ToString().ToLower().Equals("true"))
            {
                flags = flags | HttpRequestOptions.OptionFlags.DisableSetVerify;
            }

            // get alwaysSet. This will override paramDisableSetVerify if alwaysSet=True.
            object paramAlwaysSet; Pipeline.Parameters.TryGetValue("alwaysSet", out paramAlwaysSet);
            if (paramAlwaysSet != null && paramAlwaysSet.ToString().ToLower().Equals("true"))
            {
                flags = flags | HttpRequestOptions.OptionFlags.AlwaysSet;
            }

            // get ignoreExceptions
            bool commonIgnoreExceptions = IgnoreExceptions;
            // The inherited IgnoreExceptions setting is passed to the network layer as a request
            // flag.
            if (commonIgnoreExceptions.ToString().ToLower().Equals("true"))
            {
                flags = flags | HttpRequestOptions.OptionFlags.IgnoreExceptions;
            }

            // get additional hints as Dictionary
            object paramAdditionalHints; Pipeline.Parameters.TryGetValue("additionalHints", out paramAdditionalHints);
            object paramRemoveFromHints; Pipeline.Parameters.TryGetValue("removeHints", out paramRemoveFromHints);
            // get additional hints as Dictionary if requested.
            if (paramAdditionalHints != null)
            {
                // additionalHints and removeHints must already be Dictionary<string, string>
                // instances; any other type causes the cast to throw.
                additionalHints = (Dictionary<string, string>)paramAdditionalHints;
            }
            if (paramRemoveFromHints != null)
            {
                removeFromHints = (Dictionary<string, string>)paramRemoveFromHints;
            }


                // Get the port convert to integer for request
                if (!int.TryParse((string)paramPort, out int port))
                    throw new JsonRestSettingException("Invalid integer string (" + paramPort + ")");

            // The url check uses the resolved target address, so supplying mcoResourceUriForUpdate
            // alone is enough.
            if (string.IsNullOrEmpty(mcoResourceUri))
            {
                Log.Error("address=" + Pipeline.Access.Address + " step=SetJsonRest message=The item definition is missing required parameter 'url'");
                Pipeline.ConditionCode = false;
                Pipeline.ConfigItemResponse.Result = McoResultCode.Failed;
                Pipeline.ConfigItemResponse.ResultReason = McoResultReason.InvalidInput;
                Pipeline.ConfigItemResponse.ResultDetails.Add("ItemDefinitionError", "Missing required parameter 'url'");

                return false;
            }
            try
            {
                // The selector name and value pick the section of the JSON document to update; the
                // verify value, response path and hints are all passed unchanged.
                JsonRest.SetJsonRestValue(Pipeline, mcoResourceUri, new JsonSelectionParams
                {
                    JsonPath = jsonPath,
                    ResponseJsonPath = setResponseJsonPath,
                    SelectorName = selectorName,
                    SelectorValue = selectorValue,
                    SelectorVerifyValue = selectorVerifyValue,
                    AdditionalHintValues = additionalHints,
                    RemoveHintValues = removeFromHints
                },
                new HttpRequestOptions { Flags = flags },
                getTicket, // pass on GetTicket - might be helpful so as not to interrupt any further actions.
                setTicket,
                inputValue);

                // On success the step result is the value that was written, so later steps can use
                // it.
                stepResult = inputValue;
                Log.DebugFormat("  PipelineStep #{0} SetJsonRest raw: {1} ({2}) = {3}", Pipeline.ExecuteNextOrderNumber, mcoResourceUri, jsonPath, Pipeline.ConfigItemRequest.ConfigItem.ObfuscateLogValue(inputValue));
            }
            catch (JsonRestSettingException ex)
            {
                var msg = $"SetJsonRestValue failed: {ex}";
                stepResult = msg;
                Log.Error(msg);
                AddResultDetails($"SetJsonRestValue failed: {(ex.InnerException != null ? ex.InnerException.Message : ex.Message)}");
                // Setting errors fail this step without throwing, so the caller sees a false
                // result and the recorded details.
                return false;
            }
            catch (Exception ex) when (ex is EapOAuthAccessException || ex is EapResourceNotFoundException || ex is EapUnauthorizedAccessException)
            {
                #region error handling.
                var comment = "exception type=" + ex.GetType().Name + ", message=" + ex.Message;
                Log.Error("The details of the error occured for PipelineStepGetJsonRest : " + comment);
                var webProtocolException = ex.InnerException != null && ex.InnerException is EapWebProtocolException ? (EapWebProtocolException)ex.InnerException : null;

                // A 403 body carrying a missing-license code ends the step with MissingLicense;
                // every other case is rethrown or converted below.
                if (AddForbiddenScenarioDetails(webProtocolException, mcoResourceUri))
                {
                    return false;
                }
                else
                {
                    if (ex is EapResourceNotFoundException)
                    {
                        // As in the get step, a missing resource is reported as an unsupported
                        // item.
                        throw new EapItemNotSupportedException();
                    }
                    //The filtered exception stack contains checks for OAuth specific exception hence the generic error needs to be checked prior to EapGenericException
                    throw;
                }
                #endregion
            }
            return true;
        }

        /// <summary>
        ///  This method is used to check for Missing License scenarios
        /// </summary>
        /// <param name="eapWebEx">The web protocol exception returned by the device</param>
        /// <param name="url">The url that was accessed</param>
        /// <returns>true if a missing license was detected</returns>
        private bool AddForbiddenScenarioDetails(EapWebProtocolException eapWebEx, string url)
        {
            // The detail text is prepared in advance but is recorded only when a license code is
            // found.
            string resultDetail = string.Format("  PipelineStep #{0} SetJsonRest message=For {1}, Missing License", Pipeline.ExecuteNextOrderNumber, url);
            bool ret = false;
            string webProtocolComment = string.Empty;

            // Requires a non-empty body and a reason containing "Forbidden" before the body is
            // parsed as JSON.
            if (eapWebEx != null && !string.IsNullOrEmpty(eapWebEx.Content) && eapWebEx.Reason.Contains("Forbidden"))
            {
                Log.Debug(eapWebEx.Content);
                // The recursive "..code" path finds a code property at any depth in the error
                // body.
                webProtocolComment = ((string)(JObject.Parse(eapWebEx.Content)).SelectToken("..code"));

                // Either code value is treated as a missing license.
                if (webProtocolComment == "missingLicense" || webProtocolComment == "112358")
                {
                    // returnResult = McoResultCode.Failed, reason = McoResultReason.MissingLicense
                    Pipeline.Result = McoResultCode.Failed;
                    Pipeline.ResultReason = McoResultReason.MissingLicense;
                    AddResultDetails(resultDetail);
                    ret = true;
                }
            }
            return ret;
        }
    }
}
