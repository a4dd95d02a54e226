/*
 * Sends remote print diagnostic data to the device as JSON. Execute first checks that the four
 * payload parameters exist. It then reads the version field from the device's diagnostic status
 * resource and records a timestamped control panel message in the result details. Last, it writes
 * the payload to the url parameter with the guid appended. GetControlPanelMessage and the upload
 * share Pipeline.Parameters, so the port and content type it sets for its SOAP query must be
 * overwritten before the upload. Device and network errors become a failed result code and reason;
 * other errors are recorded and rethrown.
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

namespace MelteRo.Steps
{
    internal class PipelineStepInlineScanBarPrintDataStatus : PipelineStep
    {
        private INetworkManagerXmlRest xmlRest;
        #region Internal Methods
        /// <summary>
        /// Returns the instance assigned through the internal setter, or the step's NetworkManager
        /// when none is set. GetRawData and SetRawData go through this property, but
        /// GetControlPanelMessage does not.
        /// </summary>
        internal INetworkManagerXmlRest XmlRest { private get { return xmlRest ?? NetworkManager; } set { xmlRest = value; } }
        #endregion Internal Methods
        /// <summary>
        /// Upload payload. Json.NET writes any property left null as a JSON null under these
        /// camelCase names.
        /// </summary>
        internal class ScanBarPrintDataStatus
        {
            [JsonProperty(PropertyName = "version")]
            public string Version { get; set; }

            [JsonProperty(PropertyName = "testRunMetadata")]
            public string TestRunMetadata { get; set; }

            [JsonProperty(PropertyName = "printFormat")]
            public string PrintFormat { get; set; }

            [JsonProperty(PropertyName = "base64Representation")]
            public string Base64Representation { get; set; }
        }

        /// <summary>
        /// Record stored under the OperationControlPanelMessages key of the result details,
        /// serialized with PascalCase names.
        /// </summary>
        internal class OperationControlPanelMessages
        {
            [JsonProperty(PropertyName = "TimeStamp")]
            public string TimeStamp { get; set; }

            [JsonProperty(PropertyName = "Operation")]
            public string Operation { get; set; }

            [JsonProperty(PropertyName = "DeviceControlPanelMessage")]
            public string DeviceControlPanelMessage { get; set; }
        }
        #region Protected Methods
        /// <summary>
        /// Returns true with LastResult after a successful upload. Returns false when a parameter
        /// is missing or when a handled device or network error occurs.
        /// </summary>
        protected override bool Execute(out object stepResult)
        {
            bool b, i;
            bool j = true;
            string statusUrl = "/hp/device/cdm/common/remotePrintDiagnostic/v1/status";
            object value;
            Pipeline.Parameters.TryGetValue("url", out value);
            object guid;
            Pipeline.Parameters.TryGetValue("guid", out guid);
            object testRunMetadata;
            Pipeline.Parameters.TryGetValue("testRunMetadata", out testRunMetadata);
            object printFormat;
            Pipeline.Parameters.TryGetValue("printFormat", out printFormat);
            object base64Representation;
            Pipeline.Parameters.TryGetValue("base64Representation", out base64Representation);
            // The four checks run as separate statements, so every missing parameter is passed to
            // ReturnInvalidInput before the combined test, not only the first one.
            bool h = guid == null || guid.ToString() == null ? ReturnInvalidInput("guid") : true;
            b = testRunMetadata == null || testRunMetadata.ToString() == null ? ReturnInvalidInput("testRunMetadata") : true;
            i = printFormat == null || printFormat.ToString() == null ? ReturnInvalidInput("printFormat") : true;
            j = base64Representation == null || base64Representation.ToString() == null ? ReturnInvalidInput("base64Representation") : true;
            // This exit happens before the device is contacted and leaves stepResult null.
            if (!h || !b || !i || !j)
            {
                stepResult = null;
                return false;
            }

            try
            {
                // The status GET uses whatever port and content type are already in
                // Pipeline.Parameters, because they are only changed further down.
                JObject jsonObj = JObject.Parse(XmlRest.GetRawData(Pipeline, statusUrl).Content); // need to convert string to JObject

                // A missing version token leaves version null, which is uploaded as a JSON null.
                string version = (string)jsonObj.SelectToken("version")?.ToString();
                // The guid is appended directly with no separator added, so any separator has to
                // be part of the url parameter. A missing url parameter leaves only the guid.
                string url = value?.ToString() + guid?.ToString();

                string scanBarDiagnostic = JsonConvert.SerializeObject(new ScanBarPrintDataStatus
                {
                    Version = version,
                    TestRunMetadata = testRunMetadata?.ToString(),
                    PrintFormat = printFormat?.ToString(),
                    Base64Representation = base64Representation?.ToString()
                });
                // Round-trips the serialized text through JObject; the JObject's ToString then
                // yields indented JSON, and that text is what gets uploaded.
                var scanBarDiagnosticJson = JObject.Parse(scanBarDiagnostic);

                // This call must come before the port and content type are set below, because
                // GetControlPanelMessage overwrites both parameters with its SOAP settings. With
                // the order reversed, the upload would go to port 7627 with a SOAP content type.
                string operation_ControlPanelMessages = GetControlPanelMessage(Pipeline, "PrePDLSubmit");
                // The record is added to the result details before the upload is attempted.
                Pipeline.ConfigItemResponse.ResultDetails.Add("OperationControlPanelMessages", operation_ControlPanelMessages);
                // contentTypeHeader is set to JSON here for the upload.
                Pipeline.Parameters["port"] = "443";
                Pipeline.Parameters["contentTypeHeader"] = "application/json";

                // The response body is discarded; only an exception from SetRawData changes the
                // outcome.
                var _ = XmlRest.SetRawData(Pipeline, url, scanBarDiagnosticJson?.ToString()).Content;
            }
            catch (EapUnauthorizedAccessException eapUnauthorizedExc)
            {
                // Catch clauses are tried top to bottom, and a throw inside one is not seen by the
                // later ones. Each rethrow here therefore leaves Execute without passing through
                // the general handler.
                string exceptionDetails = "exception type=" + eapUnauthorizedExc.GetType().Name + ", message=" + eapUnauthorizedExc.Message;
                exceptionDetails = eapUnauthorizedExc.InnerException != null ? exceptionDetails + " InnerException= " + eapUnauthorizedExc.InnerException.Message : exceptionDetails;
                Log.Info("The details of the error occured for InlineScanBarPrintDataStatus : " + exceptionDetails);
                EapWebProtocolException webException = eapUnauthorizedExc.InnerException != null ? eapUnauthorizedExc.InnerException as EapWebProtocolException : null;
                // Only an inner HTTP protocol error is treated as an authorization failure;
                // anything else is recorded and rethrown to the caller.
                if (webException != null)
                {
                    Pipeline.Result = McoTranslation.Message.McoResultCode.Failed;
                    Pipeline.ResultReason = McoTranslation.Message.McoResultReason.HttpAuthorizationFailed;
                    AddResultDetails("PipelineStepInlineScanBarPrintDataStatus failed with exception type=" + eapUnauthorizedExc.GetType().Name + " and HttpStatusCode : " + webException.Status.ToString());
                }
                else
                {
                    AddResultDetails(exceptionDetails);
                    throw;
                }             

                // Returns the previous step's result with false, whereas the network handler below
                // returns an empty string.
                stepResult = Pipeline.LastResult;
                return false;
            }
            catch (EapResourceNotFoundException eapResourceNotFoundExc)
            {
                string exceptionDetails = "exception type=" + eapResourceNotFoundExc.GetType().Name + ", message=" + eapResourceNotFoundExc.Message;
                exceptionDetails = eapResourceNotFoundExc.InnerException != null ? exceptionDetails + " InnerException= " + eapResourceNotFoundExc.InnerException.Message : exceptionDetails;
                Log.Info("The details of the error occured for PipelineStepInlineScanBarPrintDataStatus : " + exceptionDetails);

                // With or without an HTTP status, a missing resource always ends as Failed with
                // DeviceError; the status only changes the detail text.
                EapWebProtocolException webException = eapResourceNotFoundExc.InnerException != null ? eapResourceNotFoundExc.InnerException as EapWebProtocolException : null;
                if (webException != null)
                {
                    AddResultDetails("PipelineStepInlineScanBarPrintDataStatus failed with exception type=" + eapResourceNotFoundExc.GetType().Name + " and HttpStatusCode : " + webException.Status.ToString());
                }
                else
                {
                    // The ?? binds tighter than ?:, so the fallback text replaces only a null
                    // UserMessage of an inner EapWebException. Any other inner exception falls
                    // back to the outer exception's own message.
                    string errorMessage = eapResourceNotFoundExc.InnerException is EapWebException
                                            ? ((EapWebException)eapResourceNotFoundExc?.InnerException)?.UserMessage
                                            ?? "An error occured"
                                            : eapResourceNotFoundExc.Message;
                    AddResultDetails(errorMessage);
                }
                Pipeline.Result = McoTranslation.Message.McoResultCode.Failed;
                Pipeline.ResultReason = McoTranslation.Message.McoResultReason.DeviceError;

                stepResult = Pipeline.LastResult;
                return false;
            }

            catch (EapNetworkException eapNetworkExc)
            {
                string exceptionDetails = "exception type=" + eapNetworkExc.GetType().Name + ", message=" + eapNetworkExc.Message;
                exceptionDetails = eapNetworkExc.InnerException != null ? exceptionDetails + " InnerException= " + eapNetworkExc.InnerException.Message : exceptionDetails;
                Log.Info("The details of the error occured for PipelineStepInlineScanBarPrintDataStatus : " + exceptionDetails);

                EapWebProtocolException webException = eapNetworkExc.InnerException != null ? eapNetworkExc.InnerException as EapWebProtocolException : null;
                if (webException != null)
                {
                    // BadRequest is reported as invalid input. InternalServerError and every other
                    // status are reported as a device error, each with its own log line.
                    if (webException.Status == HttpStatusCode.BadRequest)
                    {
                        Log.Error("InvalidData, Json Input is not in valid format");
                        Pipeline.Result = McoTranslation.Message.McoResultCode.Failed;
                        Pipeline.ResultReason = McoTranslation.Message.McoResultReason.InvalidInput;
                    }
                    else if (webException.Status == HttpStatusCode.InternalServerError)
                    {
                        Log.Error("Print not initiated");
                        Pipeline.Result = McoTranslation.Message.McoResultCode.Failed;
                        Pipeline.ResultReason = McoTranslation.Message.McoResultReason.DeviceError;
                    }
                    else
                    {
                        Log.Error("Device is not in a state to accept the diagnostic service.");
                        Pipeline.Result = McoTranslation.Message.McoResultCode.Failed;
                        Pipeline.ResultReason = McoTranslation.Message.McoResultReason.DeviceError;
                    }

                    // A non-empty response body from the device is copied into both the result
                    // details and the error log.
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

                // Handled network errors return an empty string rather than LastResult.
                stepResult = string.Empty;
                return false;

            }
            catch (Exception e)
            {
                // Unhandled errors are recorded together with their inner message and rethrown
                // unchanged to the caller of Execute.
                string exceptionDetails = "exception type=" + e.GetType().Name + ", message=" + e.Message;
                exceptionDetails = e.InnerException != null ? exceptionDetails + " InnerException= " + e.InnerException.Message : exceptionDetails;
                AddResultDetails(exceptionDetails);
                Log.Info("The details of the error occured for PipelineStepInlineScanBarPrintDataStatus : " + exceptionDetails);
                throw;
            }
            // Reached only when the upload completes without an exception; Pipeline.Result is left
            // as it was.
            stepResult = Pipeline.LastResult;
            return true;
        }

        /// <summary>
        /// Queries the device's system configuration service over SOAP for the control panel
        /// message. It wraps that message in a JSON string together with the operation name and a
        /// UTC timestamp.
        /// </summary>
        public string GetControlPanelMessage(IPipeline pipeline, string operation)
        {
            string controlPanelMessage = "";
            string controlPanelMsgXpath = "//sys:DeviceInformation/dd:ControlPanelMessage";
            try
            {
                // These writes change the shared Pipeline.Parameters and are not undone. Any later
                // request in the same pipeline uses port 7627 and the SOAP content type unless it
                // resets them.
                pipeline.Parameters["port"] = "7627";
                pipeline.Parameters["contentTypeHeader"] = "application/soap+xml; charset=utf-8";
                // Uses NetworkManager directly rather than the XmlRest property, so a replacement
                // assigned to XmlRest does not affect this query.
                controlPanelMessage = NetworkManager.GetXmlRestValue(
                            pipeline, "/systemconfiguration", new XmlSelectionParams { Xpath = controlPanelMsgXpath }, null, "GetRequestJedi.SystemConfigurationServiceDeviceInformation");
                Log.Debug("The value returned for controlPanelMessage is " + controlPanelMessage);
            }
            catch (Exception e)
            {
                string exceptionDetails = "exception type=" + e.GetType().Name + ", message=" + e.Message;
                exceptionDetails = e.InnerException != null ? exceptionDetails + " InnerException= " + e.InnerException.Message : exceptionDetails;
                Log.Info("The details of error occurred in GetControlPanelMessage method : " + exceptionDetails);
                // A failed query does not propagate: the exception text becomes the message, and
                // the caller continues with this record.
                controlPanelMessage = exceptionDetails;
            }
            // The custom format contains no T or Z specifiers, so both appear as literal
            // characters around the UTC time.
            return JsonConvert.SerializeObject(
                            new OperationControlPanelMessages
                            {
                                TimeStamp = DateTime.UtcNow.ToString("yyyy-MM-ddTHH:mm:ssZ"),
                                DeviceControlPanelMessage = controlPanelMessage.ToString(),
                                Operation = operation
                            });
        }
        #endregion Protected Methods
    }
}
