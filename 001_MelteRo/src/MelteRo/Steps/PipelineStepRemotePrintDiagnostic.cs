/*
 * Changes the state of the device's remote print diagnostic resource and checks that the change
 * took. Execute requires dataSourceMethod, state and clientInstanceId, then reads version from the
 * resource at the url parameter. It writes a JSON body to the same url, with fields depending on
 * the requested state, and calls VerifyMethod to read the resource again and compare its state. A
 * mismatch or a handled device error fails the step with a result reason, while other errors are
 * recorded and rethrown. Once validation has passed, a completion time is logged and added to the
 * result details whatever the outcome.
 */
using System;
using System.Net;
using MelteRo.Pipes;
using EapNetworkLib;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Microsoft.IdentityModel.Tokens;
using System.IdentityModel.Tokens.Jwt;
using Jose;
using System.Security.Claims;
using System.Security.Principal;
using System.Diagnostics;
using System.Web;
using System.Security.Cryptography.X509Certificates;
using System.Security.Cryptography;
using System.Management;
using System.Xml.XPath;
using McoTranslation.Message;
using Newtonsoft.Json.Schema;

namespace MelteRo.Steps
{
    internal class PipelineStepRemotePrintDiagnostic : PipelineStep
    {
        private INetworkManagerXmlRest xmlRest;
        #region Internal Methods
        /// <summary>
        /// Falls back to the step's NetworkManager when nothing is assigned. Every GET and SET in
        /// this class, including the one in VerifyMethod, goes through this property.
        /// </summary>
        internal INetworkManagerXmlRest XmlRest { private get { return xmlRest ?? NetworkManager; } set { xmlRest = value; } }
        #endregion Internal Methods
        /// <summary>
        /// Request body. A property left unset is serialized as a JSON null, so the cancel body
        /// carries a null dataSourceMethod.
        /// </summary>
        internal class RemoteDiagnostic
        {
            [JsonProperty(PropertyName = "version")]
            public string Version { get; set; }

            [JsonProperty(PropertyName = "dataSourceMethod")]
            public string DataSourceMethod { get; set; }

            [JsonProperty(PropertyName = "state")]
            public string State { get; set; }

            [JsonProperty(PropertyName = "clientInstanceId")]
            public string ClientInstanceId { get; set; }
        }
        #region Protected Methods
        protected override bool Execute(out object stepResult)
        {
            string printDiagnosticSettings = string.Empty;
            bool verifyFlag = true;
            object value;
            bool i = true;
            bool j = true;
            Pipeline.Parameters.TryGetValue("url", out value);
            object dataSourceMethod, state, clientInstanceId;
            Pipeline.Parameters.TryGetValue("dataSourceMethod", out dataSourceMethod);
            Pipeline.Parameters.TryGetValue("state", out state);
            Pipeline.Parameters.TryGetValue("clientInstanceId", out clientInstanceId);
            // The url parameter is not validated; a missing one becomes a null url that is passed
            // on to GetRawData.
            string url = value?.ToString();
            
            // All three checks run before the combined test, so each missing parameter is reported
            // through ReturnInvalidInput.
            bool d = dataSourceMethod == null || dataSourceMethod.ToString() == null ? ReturnInvalidInput("dataSourceMethod") : true;
            i = state == null || state.ToString() == null ? ReturnInvalidInput("state") : true;
            j = clientInstanceId == null || clientInstanceId.ToString() == null ? ReturnInvalidInput("clientInstanceId") : true;
            // This return comes before the try, so the finally block does not run and no
            // completion time is recorded.
            if (!d || !i || !j)
            {
                stepResult = null;
                return false;
            }

            try
            {
                // The same url is read for the version, then written, then read again in
                // VerifyMethod, so all three requests go to one resource.
                JObject jsonObj = JObject.Parse(XmlRest.GetRawData(Pipeline, url).Content); // need to convert string to JObject

                string version = (string)jsonObj.SelectToken("version")?.ToString();
                // Only these two state values produce a body. Any other state leaves
                // printDiagnosticSettings empty, so JObject.Parse below throws and the general
                // handler records the error and rethrows it.
                if (state?.ToString() == "readyForPrintData")
                {
                    printDiagnosticSettings = JsonConvert.SerializeObject(new RemoteDiagnostic
                    {
                        Version = version,
                        DataSourceMethod = dataSourceMethod?.ToString(),
                        State = state?.ToString(),
                        ClientInstanceId = clientInstanceId?.ToString()
                    });
                }
                else if (state?.ToString() == "cancelProcessing")
                {
                    printDiagnosticSettings = JsonConvert.SerializeObject(new RemoteDiagnostic
                    {
                        Version = version,
                        State = state?.ToString(),
                        ClientInstanceId = clientInstanceId?.ToString()
                    });
                }

                var printDiagnosticSettingsJson = JObject.Parse(printDiagnosticSettings);
                // The response is ignored; success is judged only by reading the state back.
                var _ = XmlRest.SetRawData(Pipeline, url, printDiagnosticSettingsJson?.ToString()).Content;


                // VerifyMethod returns the same value it writes to its out parameter, so the
                // assignment and the out argument always agree.
                verifyFlag = VerifyMethod(url, state, out verifyFlag);
                if (verifyFlag)
                {
                    // Success with reason None is set only when the device reports the requested
                    // state.
                    Pipeline.Result = McoTranslation.Message.McoResultCode.Success;
                    Pipeline.ResultReason = McoTranslation.Message.McoResultReason.None;
                }
                else
                {
                    Pipeline.Result = McoTranslation.Message.McoResultCode.Failed;
                    Pipeline.ResultReason = McoTranslation.Message.McoResultReason.SetVerifyFailed;
                    // Returns false with an empty string after setting SetVerifyFailed; the
                    // finally block still records the completion time.
                    stepResult = string.Empty;
                    AddResultDetails("Set Verification Failed, Requested Value and Device value doesn't match ");
                    Log.Error("Set Verify Error for PipelineStepRemotePrintDiagnostic");
                    return false;
                }
            }
            catch (EapUnauthorizedAccessException eapUnauthorizedExc)
            {
                string exceptionDetails = "exception type=" + eapUnauthorizedExc.GetType().Name + ", message=" + eapUnauthorizedExc.Message;
                exceptionDetails = eapUnauthorizedExc.InnerException != null ? exceptionDetails + " InnerException= " + eapUnauthorizedExc.InnerException.Message : exceptionDetails;
                Log.Info("The details of the error occured for PipelineStepRemotePrintDiagnostic : " + exceptionDetails);
                EapWebProtocolException webException = eapUnauthorizedExc.InnerException != null ? eapUnauthorizedExc.InnerException as EapWebProtocolException : null;
                // With an inner HTTP protocol error this ends as Failed with
                // HttpAuthorizationFailed. Without one, the details are recorded and the exception
                // leaves Execute, because later catch clauses do not see a rethrow from this one.
                if (webException != null)
                {
                    Pipeline.Result = McoTranslation.Message.McoResultCode.Failed;
                    Pipeline.ResultReason = McoTranslation.Message.McoResultReason.HttpAuthorizationFailed;
                    AddResultDetails("PipelineStepRemotePrintDiagnostic failed with exception type=" + eapUnauthorizedExc.GetType().Name + " and HttpStatusCode : " + webException.Status.ToString());
                }
                else
                {
                    AddResultDetails(exceptionDetails);
                    throw;
                }

                stepResult = string.Empty;
                return false;
            }
            catch (EapResourceNotFoundException eapResourceNotFoundExc)
            {
                string exceptionDetails = "exception type=" + eapResourceNotFoundExc.GetType().Name + ", message=" + eapResourceNotFoundExc.Message;
                exceptionDetails = eapResourceNotFoundExc.InnerException != null ? exceptionDetails + " InnerException= " + eapResourceNotFoundExc.InnerException.Message : exceptionDetails;
                Log.Info("The details of the error occured for PipelineStepRemotePrintDiagnostic : " + exceptionDetails);

                EapWebProtocolException webException = eapResourceNotFoundExc.InnerException != null ? eapResourceNotFoundExc.InnerException as EapWebProtocolException : null;
                if (webException != null)
                {
                    AddResultDetails("PipelineStepRemotePrintDiagnostic failed with exception type=" + eapResourceNotFoundExc.GetType().Name + " and HttpStatusCode : " + webException.Status.ToString());
                }
                else
                {
                    // Because ?? binds tighter than ?:, the fallback text replaces only a null
                    // UserMessage. A non-web inner exception falls back to the outer message.
                    string errorMessage = eapResourceNotFoundExc.InnerException is EapWebException
                                            ? ((EapWebException)eapResourceNotFoundExc?.InnerException)?.UserMessage
                                            ?? "An error occured"
                                            : eapResourceNotFoundExc.Message;
                    Log.Debug(errorMessage);
                    AddResultDetails(errorMessage);
                }
                Pipeline.Result = McoTranslation.Message.McoResultCode.Failed;
                Pipeline.ResultReason = McoTranslation.Message.McoResultReason.DeviceError;

                stepResult = string.Empty;
                return false;
            }
            catch (EapNetworkException eapNetworkExc)
            {
                string exceptionDetails = "exception type=" + eapNetworkExc.GetType().Name + ", message=" + eapNetworkExc.Message;
                exceptionDetails = eapNetworkExc.InnerException != null ? exceptionDetails + " InnerException= " + eapNetworkExc.InnerException.Message : exceptionDetails;
                Log.Info("The details of the error occured for PipelineStepRemotePrintDiagnostic : " + exceptionDetails);

                EapWebProtocolException webException = eapNetworkExc.InnerException != null ? eapNetworkExc.InnerException as EapWebProtocolException : null;
                if (webException != null)
                {
                    // Only BadRequest maps to InvalidInput; every other status, server errors
                    // included, maps to DeviceError.
                    if (webException.Status == HttpStatusCode.BadRequest)
                    {
                        Log.Error("InvalidData, Json Input is not in valid format");
                        Pipeline.Result = McoTranslation.Message.McoResultCode.Failed;
                        Pipeline.ResultReason = McoTranslation.Message.McoResultReason.InvalidInput;
                    }
                    else
                    {
                        Log.Error("Another Job in progress , therefore devcie is not in a state to accept the diagnostic service.");
                        Pipeline.Result = McoTranslation.Message.McoResultCode.Failed;
                        Pipeline.ResultReason = McoTranslation.Message.McoResultReason.DeviceError;
                    }


                    // A non-empty response body is copied into the result details and logged.
                    if (!String.IsNullOrEmpty(webException.Content))
                    {
                        AddResultDetails(webException.Content);
                        Log.Error(webException.Content);
                    }
                }
                else
                {
                    string errorMessage = eapNetworkExc.InnerException is EapWebException
                                            ? ((EapWebException)eapNetworkExc?.InnerException)?.UserMessage
                                            ?? "An error occured"
                                            : eapNetworkExc.Message;
                    AddResultDetails(errorMessage);

                    Pipeline.Result = McoTranslation.Message.McoResultCode.Failed;
                    Pipeline.ResultReason = McoTranslation.Message.McoResultReason.DeviceError;
                }
                stepResult = string.Empty;
                return false;

            }
            catch (Exception e)
            {
                // Unhandled errors, including the parse failure for an unknown state, are recorded
                // and rethrown after the finally block runs.
                string exceptionDetails = "exception type=" + e.GetType().Name + ", message=" + e.Message;
                exceptionDetails = e.InnerException != null ? exceptionDetails + " InnerException= " + e.InnerException.Message : exceptionDetails;
                AddResultDetails(exceptionDetails);
                Log.Info("The details of the error occured for PipelineStepRemotePrintDiagnostic : " + exceptionDetails);
                throw;
            }
            finally
            {
                // The finally block runs on every exit from the try, including the verify-failure
                // return and each rethrow. It stamps local time, not UTC.
                DateTime end = DateTime.Now; // Get current time
                string endtime = (string.Format("Time which InlineScanBarState completed is {0} , clientInstanceId is {1}", end, clientInstanceId));
                Log.Info(endtime);
                // The value stored under the TimeSpan key is the completion time itself, not a
                // duration.
                Pipeline.ConfigItemResponse.ResultDetails.Add("TimeSpan", end.ToString());
            }
            stepResult = Pipeline.LastResult;
            return true;
        }

        /// <summary>
        /// Reads the resource at url again and compares its state field as text with the requested
        /// state, then sets flag and returns that same value. A missing state token gives null,
        /// which matches only when the requested state's text is also null.
        /// </summary>
        public bool VerifyMethod(string url, object stateObj, out bool flag)
        {

            flag = false;

            // Parse errors and network exceptions are not caught here, so when this is called from
            // Execute they reach Execute's handlers.
            JObject jsonObj = JObject.Parse(XmlRest.GetRawData(Pipeline, url).Content); // need to convert string to JObject

            string stateDevice = (string)jsonObj.SelectToken("state")?.ToString();

            // String == is ordinal and case-sensitive, so readyForPrintData does not match
            // ReadyForPrintData.
            if (stateObj?.ToString() == stateDevice)
            {
                flag = true;
            }

            return flag;

        }

        #endregion Protected Methods
    }
}
