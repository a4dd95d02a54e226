/*
 * Asks a device to generate a certificate signing request and returns the CSR text. Execute takes
 * the version from the previous step's JSON result and gathers subject, key and alternative-name
 * parameters, rejecting any required one that is missing. It then posts a CertCreateCSRParameters
 * body with state "processing" to the "url" parameter through XmlRest. GetCSR polls that same
 * resource through JsonRest until its "state" stops being "processing", checks "lastResult", and
 * reads the CSR at the path named by the "jsonPath" parameter. JSON errors and messages containing
 * "BadRequest" become failure results, while OAuth and other exceptions are rethrown.
 */
using MelteRo.Pipes;
using EapNetworkLib;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System;

namespace MelteRo.Steps
{
    internal class PipelineStepCreateCSR : PipelineStep
    {
        /// <summary>
        /// Injectable clients. JsonRest is used for polling and for reading the CSR, and XmlRest
        /// for the POST. Each falls back to the step's NetworkManager when unset.
        /// </summary>
        private Pipes.INetworkManagerJsonRest jsonRest;
        private Pipes.INetworkManagerXmlRest xmlRest;
        /// <summary>
        /// Prefix for the key strength: an rsaKeyLength of 2048 becomes "bits2048".
        /// </summary>
        internal const string keyLengthPrefix = "bits";
        /// <summary>
        /// Suffix for the signature algorithm: "SHA256" becomes "sha256WithRsa" after lower-casing.
        /// </summary>
        internal const string algorithmAppend = "WithRsa";

        internal Pipes.INetworkManagerJsonRest JsonRest
        {
            private get { return this.jsonRest ?? this.NetworkManager; }
            set { this.jsonRest = value; }
        }

        internal Pipes.INetworkManagerXmlRest XmlRest
        {
            private get { return this.xmlRest ?? this.NetworkManager; }
            set { this.xmlRest = value; }
        }

        protected override bool Execute(out object stepResult)
        {
            string serializedInputValue = null;
            string signatureAlgorithm;
            string keyLength;
            string resourceUri;
            string certCsr = string.Empty;

            try
            {
                // LastResult is expected to be a JSON object. If it is not, JObject.Parse throws a
                // JsonReaderException, which the JsonException clause turns into an InvalidInput
                // failure. A missing "version" token leaves version null.
                object parsedVersion = JObject.Parse(this.Pipeline.LastResult.ToString()).SelectToken("version");
                String version = parsedVersion == null ? null : parsedVersion.ToString();
                object url;
                this.Pipeline.Parameters.TryGetValue("url", out url);

                object commonName;
                this.Pipeline.Parameters.TryGetValue("commonName", out commonName);

                object organization;
                this.Pipeline.Parameters.TryGetValue("organization", out organization);

                object organizationalUnit;
                this.Pipeline.Parameters.TryGetValue("organizationalUnit", out organizationalUnit);


                object city;
                this.Pipeline.Parameters.TryGetValue("city", out city);

                object state;
                this.Pipeline.Parameters.TryGetValue("state", out state);

                object country;
                this.Pipeline.Parameters.TryGetValue("country", out country);

                object rlength;
                this.Pipeline.Parameters.TryGetValue("rsaKeyLength", out rlength);

                object format;
                this.Pipeline.Parameters.TryGetValue("signatureAlgorithm", out format);

                object subjectAlternativeName;
                this.Pipeline.Parameters.TryGetValue("SubjectAlternativeName", out subjectAlternativeName);

                object privateKeyExportable;
                this.Pipeline.Parameters.TryGetValue("PrivateKeyExportable", out privateKeyExportable);

                // The required parameters are commonName, organizationalUnit, rsaKeyLength,
                // signatureAlgorithm and SubjectAlternativeName. organization, city, state and
                // country may be absent; Convert.ToString turns a null into an empty string for
                // them.
                if (string.IsNullOrEmpty(commonName?.ToString()) || string.IsNullOrEmpty(organizationalUnit?.ToString()) ||string.IsNullOrEmpty(rlength?.ToString()) || string.IsNullOrEmpty(format?.ToString() ) ||string.IsNullOrEmpty(subjectAlternativeName?.ToString() )  )
                {
                    stepResult = "";
                    PipelineStep.Log.Error("Invalid input - required parameter is missing.");
                    this.AddResultDetails("Required Parameter missing or null value passed");
                    this.Pipeline.ConfigItemResponse.Result = McoTranslation.Message.McoResultCode.Failed;
                    this.Pipeline.ConfigItemResponse.ResultReason = McoTranslation.Message.McoResultReason.InvalidInput;
                    return false;
                }

                // Multi-valued parameters arrive as one pipe-separated string: "Sales|Ops" becomes
                // ["Sales","Ops"]. A value without a pipe gives a one-element array.
                string[] organizationalUnitArray = Convert.ToString(organizationalUnit).Split('|');
                string[] subjectAlternativeArray = Convert.ToString (subjectAlternativeName).Split('|');
                // An absent or empty PrivateKeyExportable defaults to the string "false". Any
                // other value is passed through as the original object, so its JSON type follows
                // the parameter's type.
                if (String.IsNullOrEmpty (privateKeyExportable?.ToString())) {
                    privateKeyExportable = "false";
                }
                keyLength = keyLengthPrefix + rlength;
                signatureAlgorithm = format.ToString().ToLower() + algorithmAppend;
                CertificateAttributesParameters certificateAttributes = new CertificateAttributesParameters()
                {
                    CommonName = Convert.ToString(commonName),
                    Organization = Convert.ToString(organization),
                    OrganizationalUnit = organizationalUnitArray,
                    CityOrLocality = Convert.ToString(city),
                    StateOrProvince = Convert.ToString(state),
                    CountryOrRegion = Convert.ToString(country),
                };

                KeyInfoParameters keyInfo = new KeyInfoParameters { KeyType = "rsa", KeyStrength = keyLength };
                // The body carries state "processing". GetCSR later waits for the resource to
                // report a state other than that.
                serializedInputValue = JsonConvert.SerializeObject(new CertCreateCSRParameters { Version = version, State = "processing", CertificateAttributes = certificateAttributes, KeyInfo = keyInfo, SubjectAlternativeNameList = subjectAlternativeArray, SignatureAlgorithm = signatureAlgorithm, PrivateKeyExportable = privateKeyExportable });

                resourceUri = url.ToString();


                // The CSR is not taken from this POST's response. GetCSR reads it back from the
                // same resourceUri afterwards.
                string output = this.XmlRest.SetRawData(this.Pipeline, resourceUri, serializedInputValue).Content;

                // Wait for the CSR to be generated, then read it with a specific JsonSelectionParams
                if (this.GetCSR(resourceUri, out certCsr))
                {
                    stepResult = certCsr;
                }
                else
                {
                    stepResult = "";
                    // GetCSR returns false in three cases: polling timed out while still
                    // "processing", the final state is not "idle", or lastResult is not "success".
                    // All three are reported as DeviceError.
                    this.Pipeline.ResultReason = McoTranslation.Message.McoResultReason.DeviceError;
                    PipelineStep.Log.Warn("  Failed to generate identity CSR.  Assuming DeviceError.");
                    this.AddResultDetails("Device Error, Identity CSR generation failed");
                    return false;
                }
            }
            catch (JsonSerializationException serializeException)
            {
                // Must precede the JsonException clause, since JsonSerializationException derives
                // from it. It fails the pipeline and returns LastResult unchanged.
                this.AddResultDetails("Invalid json obtained from the device");
                PipelineStep.Log.Error(string.Format("Error in Json Serialization for PipelineStepCertificatesForDunes: exception= {0}", serializeException));
                this.Pipeline.Result = McoTranslation.Message.McoResultCode.Failed;
                this.Pipeline.ResultReason = McoTranslation.Message.McoResultReason.InvalidJsonFormat;
                stepResult = this.Pipeline.LastResult;
                return false;
            }
            catch (JsonException invalidJsonException)
            {
                // Covers other JSON errors, including a LastResult that does not parse as a JSON
                // object. The failure is written to ConfigItemResponse.
                stepResult = "";
                this.Pipeline.ConfigItemResponse.Result = McoTranslation.Message.McoResultCode.Failed;
                this.Pipeline.ConfigItemResponse.ResultReason = McoTranslation.Message.McoResultReason.InvalidInput;
                PipelineStep.Log.Error(string.Format("Invalid JsonFormat Input: exception {0}", invalidJsonException));
                this.AddResultDetails(invalidJsonException.Message);
                return false;
            }
            catch (EapOAuthAccessException ex)
            {
                // OAuth access failures are logged and rethrown instead of being turned into a
                // result code.
                PipelineStep.Log.Error("Failed with EapOAuthAccessException");
                throw ex;
            }
            catch (Exception exception)
            {
                string exceptionDetails = "exception type=" + exception.GetType().Name + ", message=" + exception.Message;
                // A rejected request is detected only by text. Any exception whose message
                // contains "BadRequest" becomes an InvalidInput failure and does not propagate.
                if (exception.Message.Contains("BadRequest"))
                {
                    this.AddResultDetails("Invalid or missing data in request");
                    this.Pipeline.Result = McoTranslation.Message.McoResultCode.Failed;
                    this.Pipeline.ResultReason = McoTranslation.Message.McoResultReason.InvalidInput;
                    stepResult = string.Empty;
                    return false;
                }

                // Every other exception gets its inner message appended, is recorded in the result
                // details, and is rethrown.
                exceptionDetails = exception.InnerException != null ? (exceptionDetails + " InnerException= " + exception.InnerException.Message) : exceptionDetails;
                this.AddResultDetails(exceptionDetails);
                PipelineStep.Log.Info("The details of the error occured for Installing Certificates : " + exceptionDetails);
                throw exception;
            }

            return true;
        }

        /// <summary>
        /// Polls the CSR resource and reads the CSR once the device is done. Each pass sleeps 5000
        /// ms and then reads "state". With maxTryCount 10, the loop stops after at most 10 reads
        /// (about 50 seconds of waiting), or earlier on the first state other than "processing",
        /// including an empty one. Returns true only when state is "idle" and lastResult is
        /// "success"; exceptions from GetJsonRestValue propagate to Execute.
        /// </summary>
        public bool GetCSR(string url, out string certCsr)
        {
            object certCsrNode;
            // The "jsonPath" parameter names where the CSR sits in the resource's JSON. It is only
            // read when the device reports success.
            this.Pipeline.Parameters.TryGetValue("jsonPath", out certCsrNode);

            MelteRo.Pipes.JsonSelectionParams dataSelection = new MelteRo.Pipes.JsonSelectionParams
            {
                JsonPath = "state"
            };

            String state = string.Empty;
            certCsr = string.Empty;
            bool csrRetrieved = false;
            int condition = 0;
            int maxTryCount = 10;
            int delayTime = 5000;

            try
            {
                do
                {
                    PipelineStep.Log.Debug(string.Format("Delaying {0} millis before attempting to retrieve CSR from cert_results page.", delayTime));
                    // The wait comes before every read, including the first, so the device gets
                    // time after the POST before its state is checked.
                    ThreadManager.Sleep(delayTime, "phase=item execution, step=wait for CSR creation");

                    state = this.JsonRest.GetJsonRestValue(this.Pipeline, url, dataSelection, null, (string)string.Empty);
                    condition = condition + 1;
                }
                while (String.Equals(state, "processing") && condition < maxTryCount);
                // lastResult is fetched in a separate request after the loop, whatever state the
                // loop ended on.
                string result = this.JsonRest.GetJsonRestValue(this.Pipeline, url, new MelteRo.Pipes.JsonSelectionParams
                {
                    JsonPath = "lastResult"
                }, null, (string)string.Empty);
                // A timed-out loop leaves state as "processing", so it fails this check just as an
                // explicit error state does.
                if (String.Equals(state, "idle") && (String.Equals(result, "success")))
                {
                    // Retrieve certCSR using jsonpath
                    certCsr = this.JsonRest.GetJsonRestValue(this.Pipeline, url, new MelteRo.Pipes.JsonSelectionParams
                    { 
                        JsonPath = certCsrNode.ToString()
                    }, null, (string)string.Empty);
                        
                    // Set to true even when the CSR read back is an empty string.
                    csrRetrieved = true;
                }
            }

            catch (Exception)
            {
                // error is whatever exception is thrown by GetJsonRestValue
                throw;
            }

            return csrRetrieved;

        }

        /// <summary>
        /// Body posted to start CSR generation. The JsonProperty names fix its camelCase keys.
        /// </summary>
        internal class CertCreateCSRParameters
        {
            [JsonProperty(PropertyName = "version")]
            public string Version { get; set; }
            [JsonProperty(PropertyName = "state")]
            public string State { get; set; }
            [JsonProperty(PropertyName = "certificateAttributes")]
            public CertificateAttributesParameters CertificateAttributes { get; set; }
            [JsonProperty(PropertyName = "keyInfo")]
            public KeyInfoParameters KeyInfo { get; set; }
            [JsonProperty(PropertyName = "signatureAlgorithm")]
            public string SignatureAlgorithm { get; set; }
            [JsonProperty(PropertyName = "subjectAlternativeNameList")]
            public string[] SubjectAlternativeNameList { get; set; }
            /// <summary>
            /// Typed object so that both the "false" default string and a caller-supplied value of
            /// any type can be assigned.
            /// </summary>
            [JsonProperty(PropertyName = "privateKeyExportable")]
            public Object PrivateKeyExportable { get; set; }
        }

        /// <summary>
        /// Subject fields of the CSR. OrganizationalUnit holds the pipe-split values.
        /// </summary>
        internal class CertificateAttributesParameters
        {
            [JsonProperty(PropertyName = "commonName")]
            public string CommonName { get; set; }
            [JsonProperty(PropertyName = "organization")]
            public string Organization { get; set; }
            [JsonProperty(PropertyName = "organizationalUnit")]
            public string[] OrganizationalUnit { get; set; }
            [JsonProperty(PropertyName = "cityOrLocality")]
            public string CityOrLocality { get; set; }
            [JsonProperty(PropertyName = "stateOrProvince")]
            public string StateOrProvince { get; set; }
            [JsonProperty(PropertyName = "countryOrRegion")]
            public string CountryOrRegion { get; set; }
        }

        /// <summary>
        /// KeyType is always "rsa", and KeyStrength is the "bits"-prefixed length built in Execute.
        /// </summary>
        internal class KeyInfoParameters
        {
            [JsonProperty(PropertyName = "keyType")]
            public string KeyType { get; set; }
            [JsonProperty(PropertyName = "keyStrength")]
            public string KeyStrength { get; set; }
        }
    }
}
