/*
 * Builds the JSON body for a CA certificate import request from the previous step's output and
 * pipeline parameters, and returns that body as the step result without sending it. Execute reads
 * "certificateFormat" and an optional "version", rejects a null previous result or a null format,
 * and serializes a CaCertificate with requestType "importCa". JSON errors become failure results.
 * Any other exception is recorded in the result details and rethrown.
 */
using MelteRo.Pipes;
using Newtonsoft.Json;
using System;

namespace MelteRo.Steps
{
    /// <summary>
    /// This step will build the request body to import a CA Certificate
    /// </summary>
    internal class PipelineStepCertificatesForDunes : PipelineStep
    {
        /// <summary>
        /// Injectable XML REST client. When none is set, the getter falls back to the step's
        /// NetworkManager.
        /// </summary>
        private Pipes.INetworkManagerXmlRest xmlRest;
        internal Pipes.INetworkManagerXmlRest XmlRest
        {
            private get { return this.xmlRest ?? this.NetworkManager; }
            set { this.xmlRest = value; }
        }

        protected override bool Execute(out object stepResult)
        {
            string serializedInputValue = null;
            try
            {
                object certificateFormat;
                // TryGetValue leaves certificateFormat null when the key is absent, and the check
                // below reports that as invalid input.
                this.Pipeline.Parameters.TryGetValue("certificateFormat", out certificateFormat);

                object version;
                // version is optional. When it is absent, CaCertificate.version is left null.
                this.Pipeline.Parameters.TryGetValue("version", out version);

                // Only null is rejected. An empty LastResult passes and yields an empty
                // certificateData. This path sets only ResultReason, with no Pipeline.Result code.
                if (this.Pipeline.LastResult == null || certificateFormat == null)
                {
                    stepResult = string.Empty;
                    this.Pipeline.ResultReason = McoTranslation.Message.McoResultReason.InvalidInput;
                    string detail = string.Format("The certificate to set is null or empty.  Input Validation failed.");
                    PipelineStep.Log.Info(detail);
                    this.AddResultDetails("Input validation failed, NullOrEmpty Certificate");
                    return false;
                }

                // Suppose certificateFormat is "pem", version is 2 and the certificate text is T.
                // The body is then
                // {"version":"2","requestType":"importCa","certificateFormat":"pem","certificateData":"T"},
                // with keys in CaCertificate's declaration order.
                serializedInputValue = JsonConvert.SerializeObject(new CaCertificate { version = version != null ? version.ToString() : null, requestType = "importCa", CertificateFormat = Convert.ToString(certificateFormat), CertificateData = this.Pipeline.LastResult.ToString() });
                               
            }
            catch (JsonSerializationException serializeException)
            {
                // JsonSerializationException derives from JsonException, so this clause must stay
                // above the next one. It marks the pipeline itself Failed and returns the
                // unchanged LastResult.
                this.AddResultDetails("Invalid json obtained from the device");
                PipelineStep.Log.Error(string.Format("Error in Json Serialization for PipelineStepCertificatesForDunes: exception= {0}, ", serializeException) + string.Format("The value from device is  {0}",this.Pipeline.LastResult));
                this.Pipeline.Result = McoTranslation.Message.McoResultCode.Failed;
                this.Pipeline.ResultReason = McoTranslation.Message.McoResultReason.InvalidJsonFormat;
                stepResult = this.Pipeline.LastResult;
                return false;
            }
            catch (JsonException invalidJsonException)
            {
                // Unlike the clause above, this one writes the failure to ConfigItemResponse
                // instead of the pipeline, and it returns an empty string.
                stepResult = "";
                this.Pipeline.ConfigItemResponse.Result = McoTranslation.Message.McoResultCode.Failed;
                this.Pipeline.ConfigItemResponse.ResultReason = McoTranslation.Message.McoResultReason.InvalidInput;
                PipelineStep.Log.Error(string.Format("Invalid JsonFormat Input: exception {0}", invalidJsonException));
                this.AddResultDetails(invalidJsonException.Message);
                return false;
            }
            catch (Exception exception)
            {
                // Any other exception is summarised with its type, its message and one level of
                // inner message. The summary is recorded, and the exception is rethrown with its
                // stack intact.
                string exceptionDetails = "exception type=" + exception.GetType().Name + ", message=" + exception.Message;
                exceptionDetails = exception.InnerException != null ? (exceptionDetails + " InnerException= " + exception.InnerException.Message) : exceptionDetails;
                this.AddResultDetails(exceptionDetails);
                PipelineStep.Log.Info("The details of the error occured for Installing Certificates : " + exceptionDetails);
                throw;


            }

            stepResult = serializedInputValue != null ? serializedInputValue.ToString() : null;
            return true;
        }

        /// <summary>
        /// Request body shape. The JsonProperty names fix the camelCase keys. CertificateData is
        /// typed object, though Execute always sets it to a string.
        /// </summary>
        internal class CaCertificate
        {
            [JsonProperty(PropertyName = "version")]
            public string version { get; set; }
            [JsonProperty(PropertyName = "requestType")]
            public string requestType { get; set; }
            [JsonProperty(PropertyName = "certificateFormat")]
            public string CertificateFormat { get; set; }
            [JsonProperty(PropertyName = "certificateData")]
            public object CertificateData { get; set; }
        }
    }
}
