/*
 * Installs an identity certificate on the device. The certificate text from "PipelineInputValue"
 * is wrapped in an InstallCertificate body with requestType "installId" and format "cer". That
 * body is posted to the "url" parameter through XmlRest, and the reply content becomes the step
 * result. An empty certificate fails validation before any request is sent. JSON errors map to
 * InvalidJsonFormat, and network errors map to InvalidInput for HTTP 400 or DeviceError otherwise.
 * OAuth failures and anything else are rethrown.
 */
using MelteRo.Pipes;
using EapNetworkLib;
using Newtonsoft.Json;
using System;
using System.Net;

namespace MelteRo.Steps
{
    /// <summary>
    /// This step will perform POST operation to install the identity certificate issued for a CSR
    /// </summary>
    internal class PipelineStepInstallIDFromCSR : PipelineStep
    {
        private Pipes.INetworkManagerXmlRest xmlRest;
        /// <summary>
        /// Every request declares the certificate format as "cer".
        /// </summary>
        internal const string certificateFormat = "cer";
        internal Pipes.INetworkManagerXmlRest XmlRest
        {
            private get { return this.xmlRest ?? this.NetworkManager; }
            set { this.xmlRest = value; }
        }

        protected override bool Execute(out object stepResult)
        {
            string serializedInputValue = null;
            string result = null;
            try
            {
                object url;
                this.Pipeline.Parameters.TryGetValue("url", out url);

                object version;
                // The key is "Version" with a capital V. A missing Version makes
                // version.ToString() below throw, which reaches the final catch and is rethrown.
                this.Pipeline.Parameters.TryGetValue("Version", out version);

                object certificateObject;
                this.Pipeline.Parameters.TryGetValue("PipelineInputValue", out certificateObject);
                String certificate = certificateObject?.ToString();
                // Null or empty fails here with InvalidInput as the reason. No Pipeline.Result
                // code is set on this path.
                if (string.IsNullOrEmpty(certificate))
                {
                    stepResult = string.Empty;
                    this.Pipeline.ResultReason = McoTranslation.Message.McoResultReason.InvalidInput;
                    string detail = string.Format("The certificate to set is null or empty.  Input Validation failed.");
                    PipelineStep.Log.Error(detail);
                    this.AddResultDetails("Input validation failed, NullOrEmpty Certificate");
                    return false;
                }

                // With Version 2 and certificate text T, the body is
                // {"version":"2","requestType":"installId","certificateFormat":"cer","certificateData":"T"}.
                serializedInputValue = JsonConvert.SerializeObject(new InstallCertificate { Version = version.ToString(),requestType="installId", CertificateFormat = certificateFormat, CertificateData = certificate });
                string resourceUri = url != null ? url.ToString() : null;

                // The reply content is kept in result, and it becomes the step result only when no
                // exception occurs.
                result = this.XmlRest.SetRawData(this.Pipeline, resourceUri, serializedInputValue).Content;
            }

            catch (JsonSerializationException serializeException)
            {
                // Must stay above the JsonException clause, since JsonSerializationException
                // derives from it. Both clauses record InvalidJsonFormat on ConfigItemResponse.
                stepResult = "";
                this.AddResultDetails("Failed while serializing the json");
                PipelineStep.Log.Debug(string.Format("Error in Json Serialization: exception {0}", serializeException));
                this.Pipeline.ConfigItemResponse.Result = McoTranslation.Message.McoResultCode.Failed;
                this.Pipeline.ConfigItemResponse.ResultReason = McoTranslation.Message.McoResultReason.InvalidJsonFormat;
                return false;
            }
            catch (JsonException invalidJsonException)
            {
                stepResult = "";
                this.Pipeline.ConfigItemResponse.Result = McoTranslation.Message.McoResultCode.Failed;
                this.Pipeline.ConfigItemResponse.ResultReason = McoTranslation.Message.McoResultReason.InvalidJsonFormat;
                PipelineStep.Log.Error(string.Format("Invalid JsonFormat Input: exception {0}", invalidJsonException));
                this.AddResultDetails(invalidJsonException.Message);
                return false;
            }
            catch (EapOAuthAccessException ex)
            {
                // OAuth access failures are logged and rethrown rather than mapped to a result
                // code.
                PipelineStep.Log.Error("Failed with EapOAuthAccessException");                
                throw ex;                
            }
            catch (EapNetworkException eapExceptionobj)
            {
                string exceptionDetails = "exception type=" + eapExceptionobj.GetType().Name + ", message=" + eapExceptionobj.Message;
                exceptionDetails = eapExceptionobj.InnerException != null ? (exceptionDetails + " InnerException= " + eapExceptionobj.InnerException.Message) : exceptionDetails;
                PipelineStep.Log.Info("The details of the error occured in PipelineStepInstallIDFromCSR: " + exceptionDetails);
                // Only an inner EapWebProtocolException exposes an HTTP status. Any other inner
                // type, or none, takes the else branch.
                EapWebProtocolException eapWebProtocolException = eapExceptionobj.InnerException != null ? eapExceptionobj.InnerException as EapWebProtocolException : null;
                stepResult = "";
                if (eapWebProtocolException != null)
                {
                    // HTTP 400 is reported as InvalidInput. Every other status counts as
                    // DeviceError, and that branch adds no result detail.
                    if (eapWebProtocolException.Status == HttpStatusCode.BadRequest)
                    {
                        this.AddResultDetails("Input is not valid in PipelineStepInstallIDFromCSR");
                        this.Pipeline.Result = McoTranslation.Message.McoResultCode.Failed;
                        this.Pipeline.ResultReason = McoTranslation.Message.McoResultReason.InvalidInput;

                    }
                    else
                    {
                        this.Pipeline.Result = McoTranslation.Message.McoResultCode.Failed;
                        this.Pipeline.ResultReason = McoTranslation.Message.McoResultReason.DeviceError;

                    }
                }
                else
                {
                    // For an inner EapWebException, its UserMessage becomes the detail. Otherwise
                    // the outer exception's message is used.
                    string message = eapExceptionobj.InnerException is EapWebException ?  
                                    ((EapWebException)eapExceptionobj?.InnerException != null ? ((EapWebException)eapExceptionobj?.InnerException).UserMessage : "An error occured") : eapExceptionobj.Message;
                    this.AddResultDetails(message);
                    this.Pipeline.Result = McoTranslation.Message.McoResultCode.Failed;
                    this.Pipeline.ResultReason = McoTranslation.Message.McoResultReason.DeviceError;
                }
                return false;
            }
            catch (Exception exception)
            {
                // Remaining exceptions are recorded in the result details, logged and rethrown.
                string detail = string.Format("PipelineStepInstallCaCert failed:" + exception.Message);
                this.AddResultDetails(detail);
                PipelineStep.Log.Error(detail);
                throw exception;
            }

            stepResult = result;
            return true;
        }
        /// <summary>
        /// Request body. The JsonProperty names fix the camelCase keys in declaration order.
        /// </summary>
        internal class InstallCertificate
        {
            [JsonProperty(PropertyName = "version")]
            public string Version { get; set; }
            [JsonProperty(PropertyName = "requestType")]
            public string requestType { get; set; }
            [JsonProperty(PropertyName = "certificateFormat")]
            public string CertificateFormat { get; set; }
            [JsonProperty(PropertyName = "certificateData")]
            public object CertificateData { get; set; }
        }
    }
}
