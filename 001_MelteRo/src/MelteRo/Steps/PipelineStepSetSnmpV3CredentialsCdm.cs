/*
 * Enables SNMPv3 on a device through a JSON endpoint. Credentials and algorithm names are read
 * from the pipeline parameters, serialized into an snmpV3Config body with enabled set to "true"
 * and sent with SetRawData to the url parameter. VerifyMethod then reads the same url back and
 * checks that SNMPv3 is enabled with the expected algorithms. Only after that check passes are the
 * credentials and a status flag copied into the pipeline's global variables for later steps.
 * Failure paths set Pipeline.Result to Failed and return false, except a NotFound error, which
 * becomes EapItemNotSupportedException.
 */
using System;
using MelteRo.Pipes;
using MelteRo.Reflection;
using static MelteRo.Steps.Cdm.Snmp;
using Newtonsoft.Json;
using EapNetworkLib;

namespace MelteRo.Steps
{
    /// <summary>
    /// Pipeline Step SetSnmpV3CredentialsCdm to Enable SNMP V3 for VSTACK Devices(DN Series)  
    /// </summary>
    [EapPipelineStep("SetSnmpV3CredentialsCdm")]
    internal class PipelineStepSetSnmpV3CredentialsCdm : PipelineStep
    {
        #region Definitions/Declarations
        /// <summary>
        /// Passphrase
        /// </summary>
        internal const string passPhrase = "passPhrase";

        /// <summary>
        /// True
        /// </summary>
        internal const string True = "true";

        private INetworkManagerXmlRest xmlRest;

        internal INetworkManagerXmlRest XmlRest
        {
            // When no XmlRest is assigned, the base NetworkManager serves as the REST client, so
            // assigning one only redirects this step's GET and SET calls.
            private get { return this.xmlRest ?? NetworkManager; }
            set { this.xmlRest = value; }
        }

        /// <summary>
        /// Builds the SnmpV3 Config request that enables SNMPv3 with the given credentials
        /// </summary>
        /// <returns>String containing the serialized SnmpV3 Config request</returns>  
        public String SnmpV3SetStructureForEnabled(String securityName, String authenticationAlgorithm, String authenticationPassphrase, String privacyAlgorithm, String privacyPassphrase)
        {
            string jsonString = string.Empty;
            // Algorithm names are mapped for the device: exactly "SHA" becomes "sha1", exactly
            // "AES" becomes "aes128", and any other value is lowercased, so "SHA256" becomes
            // "sha256" and "DES" becomes "des". A null algorithm throws on ToLower, and the
            // general handler in Execute catches it.
            snmpV3Cdm snmpV3SetStructure = new snmpV3Cdm()
            {
                snmpV3Config = new snmpV3Config()
                {
                    enabled = True,
                    securityName = securityName,
                    keyType = passPhrase,
                    authenticationAlgorithm = (authenticationAlgorithm == "SHA") ? "sha1" : authenticationAlgorithm.ToLower(),
                    authenticationPassphrase = authenticationPassphrase,
                    privacyAlgorithm = (privacyAlgorithm == "AES") ? "aes128" : privacyAlgorithm.ToLower(),
                    privacyPassphrase = privacyPassphrase,
                }
            };
            jsonString = JsonConvert.SerializeObject(snmpV3SetStructure);
            return jsonString;
        }
        #endregion


        #region PipelineStep Implementation

        protected override Boolean Execute(out object stepResult)
        {

            Boolean ignoreServerCertificates = false;
            String requestUrl;
            string payload = string.Empty;
            string hostAddress = string.Empty;
            object url = null;
            object authPassword = null;
            object authProtocol = null;
            object privacyPassword = null;
            object privacyProtocol = null;
            object username = null;
            // The null-conditional calls leave every value null when there are no parameters, and
            // any missing key also stays null.
            Pipeline.Parameters?.TryGetValue("url", out url);
            Pipeline.Parameters?.TryGetValue("authPassword", out authPassword);
            Pipeline.Parameters?.TryGetValue("authProtocol", out authProtocol);
            Pipeline.Parameters?.TryGetValue("privacyPassword", out privacyPassword);
            Pipeline.Parameters?.TryGetValue("privacyProtocol", out privacyProtocol);
            Pipeline.Parameters?.TryGetValue("username", out username);
            requestUrl = (String)url;

            string responseContent = string.Empty;

            try
            {
                payload= SnmpV3SetStructureForEnabled((string)username, (string)authProtocol, (string)authPassword, (string)privacyProtocol, (string)privacyPassword);
                // The SET response body is the step result on success and on most failures, but a
                // SET that returns does not by itself count as success.
                responseContent = XmlRest.SetRawData(Pipeline, requestUrl, payload).Content;
                if (ignoreServerCertificates == false)
                {
                    // ignoreServerCertificates is still false here, so VerifyMethod always runs
                    // after a SET that returns, and its result alone decides whether the step
                    // succeeds.
                    ignoreServerCertificates = VerifyMethod(requestUrl, authProtocol.ToString(), privacyProtocol.ToString());
                }
                if (ignoreServerCertificates == true)
                {
                    // The verified credentials are published under global_ keys together with a
                    // "True" status string, for later steps to read.
                    Pipeline.GlobalVariables.Add("global_username", username);
                    Pipeline.GlobalVariables.Add("global_authPassword", authPassword);
                    Pipeline.GlobalVariables.Add("global_privacyPassword", privacyPassword);
                    Pipeline.GlobalVariables.Add("global_authProtocol", authProtocol);
                    Pipeline.GlobalVariables.Add("global_privacyProtocol", privacyProtocol);
                    Pipeline.GlobalVariables.Add("global_snmpv3status", "True");
                }
                else
                {
                    // When verification fails, the Failed result and SetVerifyFailed reason left
                    // by VerifyMethod stand, and the SET response is returned.
                    stepResult = responseContent;
                    return false;
                }
            }
            catch (EapUnauthorizedAccessException e)
            {
                String requestStringdisaablesnmp = JsonConvert.SerializeObject(
                       new snmpV3Cdm()
                       {
                           snmpV3Config = new snmpV3Config()
                           {
                               enabled = "false",
                               securityName = "",
                               keyType = "",
                               authenticationAlgorithm = "",
                               authenticationPassphrase = "",
                               privacyAlgorithm = "",
                               privacyPassphrase = "",
                           }
                       });

                // An unauthorized SET or verification read fails the step and records the
                // exception message. No ResultReason is set on this path.
                Pipeline.Result = McoTranslation.Message.McoResultCode.Failed;
                String errorMessage = String.Format("PipelineStep {0} unauthorized access while setting SNMPv3 credentials: {1}",
                                                     Pipeline.ExecuteNextOrderNumber, e.Message);
                PipelineStep.Log.Warn(errorMessage);
                AddResultDetails(errorMessage);
                stepResult = responseContent;
                return false;
            }
            catch (EapInvalidSnmpV3CredentialsException e)
            {
                // Invalid SNMPv3 credentials set the SnmpV3VerificationFailed reason, and the step
                // returns the previous step's result instead of the response body.
                Pipeline.Result = McoTranslation.Message.McoResultCode.Failed;
                Pipeline.ResultReason = McoTranslation.Message.McoResultReason.SnmpV3VerificationFailed;
                String errorMessage = String.Format("PipelineStep {0} SNMPv3 network credentials are invalid: {1}",
                                                     Pipeline.ExecuteNextOrderNumber, Pipeline.DeviceResponse);
                PipelineStep.Log.Debug(errorMessage);
                AddResultDetails(errorMessage);
                stepResult = Pipeline.LastResult;

                return false;
            }
            catch (JsonSerializationException jsonSerializationException)
            {
                // A JsonSerializationException, such as one raised while deserializing the
                // read-back, is reported as DeviceError.
                Pipeline.Result = McoTranslation.Message.McoResultCode.Failed;
                Pipeline.ResultReason = McoTranslation.Message.McoResultReason.DeviceError;
                String errorMessage = String.Format("PipelineStep {0} : {1}",
                                                     Pipeline.ExecuteNextOrderNumber, jsonSerializationException.InnerException != null ? jsonSerializationException.InnerException.Message : jsonSerializationException.Message);
                PipelineStep.Log.Debug(errorMessage);
                stepResult = responseContent;
                AddResultDetails("Handling JsonSerializationException for PipelineStepSetSnmpV3Https");
                return false;
            }
            catch (Exception e)
            {
                string ex = e.Message;
                Pipeline.Result = McoTranslation.Message.McoResultCode.Failed;
                // Other failures are sorted by their message text. A message containing BadRequest
                // sets InvalidInput, one containing NotFound is rethrown as
                // EapItemNotSupportedException, and anything else fails with only Result set. That
                // includes a null parameter reaching ToLower or ToString.
                if (ex.Contains("BadRequest"))
                {
                    Pipeline.Result = McoTranslation.Message.McoResultCode.Failed;
                    Pipeline.ResultReason = McoTranslation.Message.McoResultReason.InvalidInput;
                }
                else if (ex.Contains("NotFound"))
                {
                    throw new EapItemNotSupportedException();
                }
                stepResult = String.Empty;
                PipelineStep.Log.Warn("The details of exception occured: exception type=" + e.GetType().Name + ", exception message=" + e.Message);
                AddResultDetails(string.Format("The Passed parameters may be missed or invalid data in PiplineStepSetSnmpV3CredentialsCdm in pipelinestep {0}", Pipeline.ExecuteNextOrderNumber));
                return false;
            }
            stepResult = responseContent;
            return true;
        }

        #endregion

        #region Verify Method
        /// <summary>
        /// Method to Verify that SNMPv3 is enabled with the expected algorithms
        /// </summary>
        /// <param name="url">The SnmpV3 Config endpoint.</param>
        /// <param name="authenticationAlgorithm">The requested authentication algorithm.</param>
        /// <param name="privacyAlgorithm">The requested privacy algorithm.</param>
        /// <returns>true if enabled as requested</returns>
        public Boolean VerifyMethod(String url, String authenticationAlgorithm, String privacyAlgorithm)
        {
            // Result starts as Failed with SetVerifyFailed and is replaced by Success and None
            // only when every check below passes, so the pipeline result is set whichever way this
            // returns or throws.
            Pipeline.Result = McoTranslation.Message.McoResultCode.Failed;
            Pipeline.ResultReason = McoTranslation.Message.McoResultReason.SetVerifyFailed;
            Boolean ignoreServerCertificates = false;
            String jsonString = string.Empty;
            String responseString = XmlRest.GetRawData(Pipeline, url).Content;
            // The raw body goes through ParsePCConnectedDeviceResponse before it is parsed as
            // snmpV3Cdm JSON.
            responseString = Pipeline.ParsePCConnectedDeviceResponse(responseString);
            snmpV3Cdm snmpV3SetStructureForEnabled = JsonConvert.DeserializeObject<snmpV3Cdm>(responseString);
            // The enabled flag must read exactly "true", the same text the SET sent.
            if (snmpV3SetStructureForEnabled.snmpV3Config.enabled == True)
            {
                // The expected algorithm ignores case. "SHA" and "SHA1" expect "sha1", "SHA256",
                // "SHA384" and "SHA512" their lowercase forms, and any other value "md5"; "AES" and
                // "AES128" expect "aes128", "AES256" expects "aes256", and any other value "des".
                if (snmpV3SetStructureForEnabled.snmpV3Config.authenticationAlgorithm == ((authenticationAlgorithm.ToLower() == "sha" || authenticationAlgorithm.ToLower() == "sha1") ? "sha1" : (authenticationAlgorithm.ToLower() == "sha256" ? "sha256" : (authenticationAlgorithm.ToLower() == "sha384" ? "sha384" : (authenticationAlgorithm.ToLower() == "sha512" ? "sha512" : "md5")))))
                {
                    // Example: a request with authProtocol "SHA" and privacyProtocol "AES256"
                    // passes only if the device reports "sha1" and "aes256".
                    if (snmpV3SetStructureForEnabled.snmpV3Config.privacyAlgorithm == ((privacyAlgorithm.ToLower() == "aes" || privacyAlgorithm.ToLower() == "aes128") ? "aes128" : (privacyAlgorithm.ToLower() == "aes256" ? "aes256" : "des")))
                    {
                        Pipeline.Result = McoTranslation.Message.McoResultCode.Success;
                        Pipeline.ResultReason = McoTranslation.Message.McoResultReason.None;
                        ignoreServerCertificates = true;
                    }
                }

            }
            // The flag is true only when SNMPv3 is enabled and both algorithms match; Execute uses
            // it to decide whether to store the credentials.
            return ignoreServerCertificates;
        }
        #endregion


    }
}
