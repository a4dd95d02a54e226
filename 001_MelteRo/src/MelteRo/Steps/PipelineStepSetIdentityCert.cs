/*
 * Imports an identity certificate in PKCS#12 form, then checks it by thumbprint. Execute builds an
 * IdentityCertificate body from pipeline parameters, with the "importId" request type, and posts
 * it to "url" with XmlRest.SetRawData. It takes the certificate link from the response and passes
 * it to VerifyMethod. VerifyMethod reads the thumbprint at that link through JsonRest, then sets
 * Pipeline.Result to Success or leaves it Failed with SetVerifyFailed. The device response is the
 * step result either way; the return value carries the verification outcome.
 */
using System;
using McoTranslation.Message;
using Newtonsoft.Json.Linq;
using Newtonsoft.Json;
using MelteRo.Pipes;
using EapNetworkLib;

namespace MelteRo.Steps
{
    class PipelineStepSetIdentityCert : Steps.PipelineStep
    {
        INetworkManagerJsonRest jsonRest = null;
        /// <summary>
        /// JSON Rest Service
        /// </summary>
        internal INetworkManagerJsonRest JsonRest
        {
            private get { return jsonRest ?? NetworkManager; }
            set { jsonRest = value; }
        }
        INetworkManagerXmlRest xmlRest = null;
        /// <summary>
        /// XML Rest Service
        /// </summary>
        internal INetworkManagerXmlRest XmlRest
        {
            private get { return xmlRest ?? NetworkManager; }
            set { xmlRest = value; }
        }
        internal const string certificateFormat = "pkcs12";
        internal const string thumbprintJPath = "thumbPrint";
        /// <summary>
        /// Selects the href of the link whose rel is "certificate". If none matches, SelectToken
        /// gives null and the ToString call below throws into the general catch, which rethrows it.
        /// </summary>
        internal const string urlJPath = "links[?(@.rel == 'certificate')].href";
        
        /// <summary>
        ///Outline O2D- Set the Identity Certificate
        /// </summary>
        /// <param name="stepResult"></param>
        /// <returns></returns>
        protected override bool Execute(out object stepResult)
        {
            string json = null, response = null;
            string requestUrl;
            bool returnVal = false;
            try
            {
                #region get Parameters
                Pipeline.Parameters.TryGetValue("url", out dynamic url);
                Pipeline.Parameters.TryGetValue("CertData", out dynamic CertData);
                Pipeline.Parameters.TryGetValue("ExpectedThumbprint", out dynamic Thumbprint);
                Pipeline.Parameters.TryGetValue("Version", out dynamic Version);
                Pipeline.Parameters.TryGetValue("privateKeyExportable", out dynamic privateKeyExportable);
                Pipeline.Parameters.TryGetValue("password", out dynamic password);               
                // Only password is checked here, and this branch sets ResultReason but not Result.
                // A missing "Version" makes Version.ToString() throw inside the initializer below,
                // and the general catch rethrows that.
                if (null == password)
                {
                    stepResult = "ERROR_MISSING_PARAMETER";
                    Pipeline.ResultReason = McoResultReason.InvalidInput;
                    string strErrorDesc = string.Format("Required parameter 'password' is missing.  Input Validation failed.");
                    Log.Error(strErrorDesc);
                    AddResultDetails("Input validation failed, Parameter missing");
                    return false;
                }
                // Convert.ToString covers both null and non-string values. An absent or empty flag
                // becomes the string "false"; any other value is passed on as given.
                if (string.IsNullOrEmpty(Convert.ToString(privateKeyExportable)))
                {
                    privateKeyExportable = "false";
                }
                
                #endregion

                // The JSON property names come from the JsonProperty attributes on
                // IdentityCertificate.
                json = JsonConvert.SerializeObject(new IdentityCertificate
                {
                    Version = Version.ToString(),
                    requestType = "importId",
                    PrivateKeyExportable = privateKeyExportable,
                    CertificateFormat = certificateFormat,
                    Password = Convert.ToString(password),
                    CertificateData = CertData
                });

                requestUrl = url?.ToString();
                response = XmlRest.SetRawData(Pipeline, requestUrl, json).Content;

                JObject responseObject = JObject.Parse(response);
                JToken urlResult = responseObject.SelectToken(urlJPath);
                string url1 = urlResult.ToString();
                // A missing "ExpectedThumbprint" makes this ToString throw, and the general catch
                // rethrows it.
                returnVal = VerifyMethod(url1, Thumbprint.ToString());
            }
            catch (JsonSerializationException e)
            {   
                // JsonSerializationException derives from JsonException, so it must be caught
                // first. A parse error in the device response instead falls to the next catch.
                AddResultDetails("Invalid json obtained from the device");                
                Log.Error(string.Format("Error in Json Serialization for PipelineStepSetIdentityCert: exception= {0}", e));                
                Pipeline.Result = McoResultCode.Failed;                
                Pipeline.ResultReason = McoResultReason.InvalidJsonFormat;                
                stepResult = "";            
                return false;
            }
            catch (JsonException e)
            {
                // This catch sets the failure on ConfigItemResponse rather than on
                // Pipeline.Result.
                stepResult = "";
                Pipeline.ConfigItemResponse.Result = McoResultCode.Failed;
                Pipeline.ConfigItemResponse.ResultReason = McoResultReason.InvalidInput;
                Log.Error(string.Format("Invalid JsonFormat Input: exception {0}", e));
                AddResultDetails(e.Message);
                return false;
            }
            catch (EapOAuthAccessException ex)
            {
                // OAuth failures are rethrown without adding result details.
                Log.Error("Failed with EapOAuthAccessException");
                throw ex;
            }
            catch (Exception e)
            {
                // The exception and the device response are recorded first. Only a message
                // containing "BadRequest" is turned into a false return; every other failure is
                // rethrown.
                AddingExceptionToResultDetails(e);
                Log.Error(response);
                AddResultDetails(string.Format("  PipelineStep #{0} has ecountered an exception: {1}", Pipeline.ExecuteNextOrderNumber,
                    (e.InnerException != null) ? e.InnerException.Message : e.Message));
                Log.Debug("The details of exception occured in PipelineStepSetIdentityCert: exception type=" + e.GetType().Name + ", exception message=" + e.Message);

                if (e.Message.Contains("BadRequest"))
                {
                    Pipeline.Result = McoResultCode.Failed;
                    Pipeline.ResultReason = McoResultReason.InvalidInput;
                    stepResult = "";
                    return false;
                }
                throw e;
            }
            stepResult = response;
            // The response is returned even when verification failed; only the bool reports the
            // mismatch.
            return returnVal;
            
        }
        /// <summary>
        /// The outline verifies whether the result matches the device information
        /// </summary>
        /// <param name="url"></param>
        /// <param name="ExpectedThumbprint"></param>
        /// <returns></returns>
        public bool VerifyMethod(string url, string ExpectedThumbprint)
        {
            
            // Failure is preset, so a mismatch or empty expected value leaves SetVerifyFailed;
            // only a full match switches to Success. An exception from the read below leaves the
            // preset failure in place.
            Pipeline.Result = McoResultCode.Failed;
            Pipeline.ResultReason = McoResultReason.SetVerifyFailed;

            //Verification for the Set Identitycert            
            bool verifyResult = false;

            // The device value is compared with ExpectedThumbprint ignoring case.
            string JSONString = JsonRest.GetJsonRestValue(Pipeline, url, new JsonSelectionParams { JsonPath = thumbprintJPath }, null, string.Empty).ToString().ToUpper(); ;
            // Whole-value match: an empty expected value or only part of the thumbprint does not pass.
            if (!string.IsNullOrEmpty(ExpectedThumbprint) && string.Equals(JSONString, ExpectedThumbprint, StringComparison.OrdinalIgnoreCase))
            {
                Pipeline.Result = McoResultCode.Success;
                Pipeline.ResultReason = McoResultReason.None;
                verifyResult =true;
            }

            return verifyResult;

        }

        //classes with the request structures of the SetIdentityCert Method
        internal class IdentityCertificate
        {
            [JsonProperty(PropertyName = "version")]
            public string Version { get; set; }

            [JsonProperty(PropertyName = "requestType")]
            public string requestType { get; set; }

            /// <summary>
            /// Typed as object, so the default string "false" and a caller-supplied value serialize
            /// as they are; e.g. a bool true is written as true and the string "true" as "true".
            /// </summary>
            [JsonProperty(PropertyName = "privateKeyExportable")]
            public object PrivateKeyExportable { get; set; }

            [JsonProperty(PropertyName = "certificateFormat")]
            public string CertificateFormat { get; set; }

            [JsonProperty(PropertyName = "password")]
            public string Password { get; set; }

            /// <summary>
            /// Written as the parameter's value unchanged, whatever its type.
            /// </summary>
            [JsonProperty(PropertyName = "certificateData")]
            public object CertificateData { get; set; }            
        }
    }
}
