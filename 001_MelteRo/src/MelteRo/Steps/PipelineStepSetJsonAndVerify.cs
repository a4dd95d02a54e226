/*
 * Writes a JSON value to a device URL, then reads the URL back to check that the device now holds
 * the same JSON. Execute takes "ValueToSet" and "url" from the pipeline parameters, parses the
 * value, and sends it through SetRawData. VerifyMethod then fetches the same URL with GetRawData
 * and compares the two serialized texts. The outcome goes into the pipeline's Result and
 * ResultReason, with report details added. Network exceptions are mapped to result reasons and
 * then either returned as false or rethrown, depending on their type.
 */
using EapNetworkLib;
using McoTranslation.Message;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System;
using System.Net;
using System.Linq;
using MelteRo.Pipes;

namespace MelteRo.Steps
{
    /// <summary>
    /// A pipeline step whose set request and read-back request both go through the same REST
    /// client, taken from XmlRest.
    /// </summary>
    internal class PipelineStepSetJsonAndVerify : PipelineStep
    {
        private INetworkManagerXmlRest xmlRest;
        internal INetworkManagerXmlRest XmlRest
        {
            // Each read falls back to the NetworkManager singleton while no client is assigned, so
            // assigning a client redirects both the set and the verify calls, and assigning null
            // restores the singleton.
            private get => xmlRest ?? NetworkManager.Instance;
            set => xmlRest = value;
        }

        protected override bool Execute(out object stepResult)
        {
            var flag = false;
            var rawResponse = string.Empty;
            JToken jToken1 = null;
            JToken jToken2 = null;
            try
            {
                Pipeline.Parameters.TryGetValue("ValueToSet", out object valueToSet);
                object url;
                Pipeline.Parameters.TryGetValue("url", out url);
                var s = url?.ToString();
                // Parsing into a JObject accepts only a JSON object; malformed text raises a
                // JsonException subclass, which is handled below as InvalidInput. The body sent is
                // the object's re-serialized text, not the caller's original string.
                var jsonobject = JObject.Parse(valueToSet.ToString());
                var response = XmlRest.SetRawData(Pipeline, s, jsonobject.ToString());
                // The device's reply to the set is kept so that it can become the step result on
                // success.
                rawResponse = response.Content;
                // VerifyMethod makes a second request to the same URL, and its return value
                // replaces flag.
                flag = VerifyMethod(s, jsonobject, out flag);
                if (flag)
                {
                    Pipeline.Result = McoResultCode.Success;
                    Pipeline.ResultReason = McoResultReason.None;
                }
                else
                {
                    Pipeline.Result = McoResultCode.Failed;
                    Pipeline.ResultReason = McoResultReason.SetVerifyFailed;
                    // On a mismatch the step result is empty and the step returns false after
                    // recording SetVerifyFailed.
                    stepResult = string.Empty;
                    AddResultDetails("Set Verification Failed, Requested Value and Device value doesn't match ");
                    Log.Error("Set Verify Error for PipelineStepSetJsonAndVerify");
                    return false;
                }
                stepResult = rawResponse;
                return true;
            }
            catch (JsonException ex)
            {
                stepResult = "";
                // These failures are recorded on ConfigItemResponse rather than on the pipeline's
                // own Result fields.
                Pipeline.ConfigItemResponse.Result = McoResultCode.Failed;
                Pipeline.ConfigItemResponse.ResultReason = McoResultReason.InvalidInput;
                AddResultDetails("InvalidData, The given input is not in a proper Json Format");
                Log.Error($"Invalid JsonFormat Input: exception {ex}");
                AddResultDetails(ex.Message);
                return false;
            }
            catch (EapResourceNotFoundException ex)
            {
                stepResult = "";

                var message = $"exception type={ex.GetType().Name}, message={ex.Message}";
                message = ex.InnerException != null ? message + " InnerException= " + ex.InnerException.Message : message;
                Log.Info("The details of the error occured for PipelineStepSetJsonAndVerify : " + message);
                // Holds the inner exception only when it is an EapWebProtocolException, and null
                // in every other case.
                var webEx = ex.InnerException != null ? ex.InnerException is EapWebProtocolException ? (EapWebProtocolException)ex.InnerException : null : null;
                if (webEx != null)
                {
                    AddResultDetails($"PipelineStepSetJsonAndVerify failed with exception type={ex.GetType().Name} and HttpStatusCode : {webEx.Status}");
                }
                else
                {
                    AddResultDetails(message);
                }
                // A missing resource is reported to callers as an unsupported item; the details
                // have already been added above.
                throw new EapItemNotSupportedException();
            }
            catch (EapOAuthAccessException ex)
            {
                var msg = $"PipelineStepSetJsonAndVerify failed: {ex}";
                stepResult = msg;
                Log.Error(msg);
                AddResultDetails($"PipelineStepSetJsonAndVerify failed: {(ex.InnerException != null ? ex.InnerException.Message : ex.Message)}");
                // Because && binds tighter than ||, the token is cleared either for an inner 401
                // response or whenever ManageOAuth is set, whatever the status.
                if (ex?.InnerException is EapWebProtocolException && (((EapWebProtocolException)ex.InnerException).Status == HttpStatusCode.Unauthorized)
                    || Pipeline.Access.ManageOAuth)
                {
                    Log.Info("OAuth token has expired");
                    Pipeline.Access.Credentials.OAuthToken = null;
                }
                // Rethrowing keeps the original OAuth exception and its stack for the caller.
                throw;
            }
            catch (EapUnauthorizedAccessException ex)
            {
                stepResult = "";
                var message = $"exception type={ex.GetType().Name}, message={ex.Message}";
                message = ex.InnerException != null ? message + " InnerException= " + ex.InnerException.Message : message;
                Log.Info("The details of the error occured for PipelineStepSetJsonAndVerify : " + message);
                var webEx = ex.InnerException != null ? ex.InnerException is EapWebProtocolException ? (EapWebProtocolException)ex.InnerException : null : null;
                if (webEx != null)
                {
                    if (!string.IsNullOrEmpty(webEx.Content?.ToString()))
                    {
                        Log.Debug(webEx.Content);
                        // The error body is expected to be a JSON object, and only its "errors"
                        // member is reported.
                        jToken2 = JObject.Parse(webEx.Content)?.SelectToken("errors");
                        AddResultDetails(jToken2 != null ? jToken2.ToString() : null);
                        // Takes the first child of "errors", then that child's first property
                        // value. For example, with {"errors":[{"code":"missingOrExpiredLicense"}]}
                        // the array's first item is the object, whose first property "code" yields
                        // "missingOrExpiredLicense". The string is implicitly converted to a
                        // JValue.
                        jToken1 = ((JProperty)((JContainer)((JContainer)jToken2)?.First)?.First)?.Value.ToString();
                        // Only a 403 response carrying one of these two codes sets a reason. Any
                        // other status or code leaves Result untouched, but the step still returns
                        // false.
                        if (webEx.Status == HttpStatusCode.Forbidden && ((JValue)jToken1).Value.Equals("missingOrExpiredLicense"))
                        {
                            Pipeline.Result = McoResultCode.Failed;
                            Pipeline.ResultReason = McoResultReason.MissingLicense;
                        }
                        else if (webEx.Status == HttpStatusCode.Forbidden && ((JValue)jToken1).Value.Equals("concurrencyError"))
                        {
                            Pipeline.Result = McoResultCode.Failed;
                            Pipeline.ResultReason = McoResultReason.ValueNotSupported;
                        }
                    }
                    else
                    {
                        // An empty error body gives no code to inspect, so the failure is classed
                        // as an authorization failure using the HTTP status alone.
                        Pipeline.Result = McoResultCode.Failed;
                        Pipeline.ResultReason = McoResultReason.HttpAuthorizationFailed;
                        AddResultDetails($"PipelineStepSetJsonAndVerify failed with exception type={ex.GetType().Name} and HttpStatusCode : {webEx.Status}");
                    }
                }
                else
                {
                    AddResultDetails(message);
                    // Without an HTTP protocol error there is nothing to classify, so the original
                    // exception propagates.
                    throw;
                }
                return false;
            }
            catch (EapNetworkException ex)
            {
                stepResult = "";

                var message = $"exception type={ex.GetType().Name}, message={ex.Message}";
                message = ex.InnerException != null ? message + " InnerException= " + ex.InnerException.Message : message;
                Log.Info("The details of the error occured for PipelineStepSetJsonAndVerify : " + message);

                var webEx = ex.InnerException != null ? ex.InnerException is EapWebProtocolException ? (EapWebProtocolException)ex.InnerException : null : null;
                if (webEx != null)
                {
                    if (!string.IsNullOrEmpty(webEx.Content))
                    {
                        Log.Info(webEx.Content);
                        jToken2 = JObject.Parse(webEx.Content)?.SelectToken("errors");
                        AddResultDetails(jToken2 != null ? jToken2.ToString() : null);
                    }

                    // A 400 response means the device rejected the value, so it counts as invalid
                    // input; any other status is classed as a device error.
                    if (webEx.Status == HttpStatusCode.BadRequest)
                    {
                        Pipeline.Result = McoResultCode.Failed;
                        Pipeline.ResultReason = McoResultReason.InvalidInput;
                    }
                    else
                    {
                        AddResultDetails(message);
                        Pipeline.Result = McoResultCode.Failed;
                        Pipeline.ResultReason = McoResultReason.DeviceError;
                    }
                }
                else
                {
                    // Uses the UserMessage of an inner EapWebException, and otherwise the outer
                    // exception's own message.
                    var errorMessage = ex.InnerException is EapWebException ? ((EapWebException)(ex?.InnerException)) != null ? ((EapWebException)ex.InnerException).UserMessage : "An error occured" : ex.Message;
                    AddResultDetails(errorMessage);
                    Pipeline.Result = McoResultCode.Failed;
                    Pipeline.ResultReason = McoResultReason.DeviceError;
                }
                return false;
            }
        }

        /// <summary>
        /// Re-reads the URL and compares the Newtonsoft serialization of both objects with
        /// string.Compare. The texts match only when property names, their order and their values
        /// all agree, so a device that adds fields or reorders them fails verification. The out
        /// parameter and the return value always carry the same result.
        /// </summary>
        public bool VerifyMethod(string url, JObject response, out bool flag)
        {
            flag = false;
            string rawResponse = XmlRest.GetRawData(Pipeline, url).Content;
            // A read-back that is not a JSON object throws a JsonException, which Execute's
            // JsonException handler catches.
            var val = JObject.Parse(rawResponse);
            if (string.Compare(val.ToString(), response.ToString()) == 0)
                flag = true;
            // Logs the requested JSON beside the device's raw text, tagged with the pipeline's
            // next order number, whether or not they matched.
            Log.Debug(
                " PipelineStep #" + Pipeline.ExecuteNextOrderNumber + " PipelineStepSetJsonAndVerify: Requested Value : "
                + response + " and Device Value : " + rawResponse);
            return flag;
        }
    }
}
