/*
 * Enables SNMPv3 on the device with the caller's account and algorithms, then reads the account
 * back to confirm it. Execute takes credentials, algorithms, the FIPS flag and the
 * network-interface JSON from Pipeline.Parameters, and refuses MD5 or DES when FIPS 140 is on. It
 * builds one request body and tries each snmpv3Config link until a set succeeds.
 * SnmpV3CdmSetMethod writes the body, calls VerifyMethod, and on a match stores the account values
 * in Pipeline.GlobalVariables. When the previous result ends in V3rw, or an unauthorized error
 * occurs, the account is first written as disabled and then rewritten.
 */
using MelteRo.Pipes;
using static MelteRo.Steps.Cdm.Snmp;
using EapNetworkLib;
using log4net;
using McoTranslation.Message;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Management;
using System.Net.Http;

namespace MelteRo.Steps
{
    internal class PipelineStepSetSnmpV3Https : PipelineStep
    {
        private INetworkManagerXmlRest xmlRest;

        /// <summary>
        /// Writes and read-backs made through XmlRest use the assigned instance when one is set,
        /// and NetworkManager otherwise. DeleteSnmpv3 and the unauthorized-recovery path call
        /// NetworkManager directly.
        /// </summary>
        internal INetworkManagerXmlRest XmlRest
        {
            private get
            {
                return xmlRest != null ? xmlRest : NetworkManager;
            }
            set
            {
                xmlRest = value;
            }
        }

        /// <summary>
        /// Algorithm names are lowercased and mapped to the names the device uses. SHA becomes sha1
        /// and AES becomes aes128, while SHA256 and AES256 pass through as sha256 and aes256.
        /// keyType is fixed at passPhrase, the enabled flag is sent as TRUE, and a null algorithm
        /// name throws on ToLower.
        /// </summary>
        public string SnmpV3SetStructureForEnabled(string securityName, string authenticationAlgorithm, string authenticationPassword, string privacyAlgorithm, string privacyPassword)
        {
            var json = string.Empty;
            var JsonObject = new SnmpV3{
                version = "1.0.0",
                snmpv3Enabled="TRUE",
                securityName= securityName,
                keyType = "passPhrase",
                authenticationAlgorithm=authenticationAlgorithm.ToLower()=="sha"? "sha1":authenticationAlgorithm.ToLower(),
                authenticationPassword=authenticationPassword,
                privacyAlgorithm=privacyAlgorithm.ToLower()=="aes"? "aes128":privacyAlgorithm.ToLower(),
                privacyPassword=privacyPassword
            };
            json = JsonConvert.SerializeObject(JsonObject);
            return json;
        }
        
        protected override bool Execute(out object stepResult)
        {
            bool success = false;
            string data = string.Empty;
            object url = null;
            object password = null;
            object authPassword = null;
            object privacyPassword = null;
            object privacyProtocol = null;
            object userName = null;
            object items = new List<string>();
            object urlResponse = null;
            object Fips140Enabled = null;
            // The authProtocol parameter lands in password, and privacyProtocol later feeds
            // privacyPasswordString; both hold algorithm names, not secrets.
            Pipeline.Parameters?.TryGetValue("url", out url);
            Pipeline.Parameters?.TryGetValue("authPassword", out authPassword);
            Pipeline.Parameters?.TryGetValue("privacyPassword", out privacyPassword);
            Pipeline.Parameters?.TryGetValue("authProtocol", out password);
            Pipeline.Parameters?.TryGetValue("privacyProtocol", out privacyProtocol);
            Pipeline.Parameters?.TryGetValue("username",out userName);
            Pipeline.Parameters?.TryGetValue("urlResponse",out urlResponse);
            Pipeline.Parameters?.TryGetValue("Fips140Enabled", out Fips140Enabled);
                  
            var url1 = string.Empty;
            var json = string.Empty;
            var fips140Enabled = Fips140Enabled != null ? Fips140Enabled.ToString() : null;
            var authenticationalgorithmName = password != null ? password.ToString() : null;
            var privacyPasswordString = privacyProtocol != null ? privacyProtocol.ToString() : null;
            // The FIPS check runs before any network call. With Fips140Enabled exactly True, an
            // authProtocol of md5 or a privacyProtocol of des, in any case, stops the step with
            // SnmpV3NonFipsAlgorithm. When FIPS is off or missing, the algorithms are not
            // inspected here.
            if (!string.IsNullOrEmpty(fips140Enabled) && fips140Enabled.Equals("True") && (authenticationalgorithmName.ToLower().Equals("md5") || privacyPasswordString.ToLower().Equals("des")))
            {
                var warningMessage="MD5,DES are not compatible with FipsMode so cannot configure them when Fips140 is enabled";
                Pipeline.Result = McoResultCode.Failed;
                Pipeline.ResultReason = McoResultReason.SnmpV3NonFipsAlgorithm;
                stepResult = null;
                Log.WarnFormat(warningMessage);
                AddResultDetails(warningMessage);
                return false;
            }
            try
            {
                // urlResponse must be present. Its JSON lists the network interfaces whose
                // snmpv3Config links are the candidate endpoints.
                var networkinterface = JsonConvert.DeserializeObject<Rootobject>(urlResponse.ToString()).networkInterfaces.ToList();
                Action<Networkinterface> action = item =>
                {
                    item.links.ForEach(dd =>
                    {
                        if (dd.rel == "snmpv3Config")
                        {
                            ((List<string>)items).Add(dd.href);
                        }
                    });
                };
                networkinterface.ForEach(action);
                // The body is built once and reused for every endpoint and for the retry in the
                // unauthorized handler.
                json = SnmpV3SetStructureForEnabled((string)userName, (string)password, (string)authPassword, (string)privacyProtocol, (string)privacyPassword);
                // LastResult is the previous step's output and is only checked for a V3rw ending.
                var result = (string)Pipeline.LastResult;
                foreach (var itemUrl in ((List<string>)items))
                {
                    // url1 keeps the endpoint currently being tried, so the unauthorized handler
                    // retries the same link.
                    url1 = itemUrl;
                    if (!success)
                    {
                        // When the previous result ends in V3rw, in any case, the account is first
                        // overwritten with a disabled one, and the enable write runs only if that
                        // succeeded.
                        if (!string.IsNullOrEmpty(result)==true && result.EndsWith("V3rw", StringComparison.OrdinalIgnoreCase))
                        {
                            var disableModeForReset = new SnmpV3
                            {
                                version = "1.0.0",
                                snmpv3Enabled = "FALSE",
                                securityName = "",
                                keyType = "",
                                authenticationAlgorithm = "",
                                authenticationPassword = "",
                                privacyAlgorithm = "",
                                privacyPassword = ""
                             };
                            var json2 = JsonConvert.SerializeObject(disableModeForReset);
                            if (DeleteSnmpv3(itemUrl, json2))
                            {
                                success=SnmpV3CdmSetMethod(itemUrl, json);
                            }
                        }
                        else
                        {
                            success=SnmpV3CdmSetMethod(itemUrl,json);
                        }
                    }
                }
            }
            catch (EapUnauthorizedAccessException)
            {
                    // An unauthorized error anywhere in the loop starts a fixed recovery on the
                    // last link tried: write the disabled account, write the full account, then
                    // verify. On success the account is stored in GlobalVariables as in
                    // SnmpV3CdmSetMethod; otherwise the original exception is rethrown.
                    var disableModeForReset = new SnmpV3{
                        version = "1.0.0",
                        snmpv3Enabled = "FALSE",
                        securityName = "",
                        keyType = "",
                        authenticationAlgorithm = "",
                        authenticationPassword = "",
                        privacyAlgorithm = "",
                        privacyPassword = ""
                        };
                    var json2 = JsonConvert.SerializeObject(disableModeForReset);
                    // Both writes in the recovery go straight to NetworkManager and are not caught
                    // here, so a failure in either leaves the step.
                    data = NetworkManager.SetRawData(Pipeline, url1, json2).Content;

                    data = NetworkManager.SetRawData(Pipeline, url1, json).Content;
                    success=VerifyMethod(url1, password.ToString(), privacyProtocol.ToString());
                    if(success)
                    {
                        Pipeline.GlobalVariables.Add("global_username", userName);
                        Pipeline.GlobalVariables.Add("global_authPassword", authPassword); 
                        Pipeline.GlobalVariables.Add("global_privacyPassword", privacyPassword);
                        Pipeline.GlobalVariables.Add("global_authProtocol", password);
                        Pipeline.GlobalVariables.Add("global_privacyProtocol", privacyProtocol);
                        Pipeline.GlobalVariables.Add("global_snmpv3status", "True");
                    }
                    else
                    {
                        throw;
                    }
            }
            catch (EapInvalidSnmpV3CredentialsException)
            {
                // Invalid SNMPv3 credentials fail the step with SnmpV3VerificationFailed and pass
                // the previous step's result through as stepResult.
                Pipeline.Result = McoResultCode.Failed;
                Pipeline.ResultReason = McoResultReason.SnmpV3VerificationFailed;
                    var warningMessage=string.Format("PipelineStep {0} SNMPv3 network credentials are invalid: {1}",
                       Pipeline.ExecuteNextOrderNumber,Pipeline.DeviceResponse);
                    Log.Debug(warningMessage);
                    AddResultDetails(warningMessage);                          
                stepResult=Pipeline.LastResult;
                    return false;
            }
            catch (JsonSerializationException e)
            {
                // JSON errors, including an unreadable urlResponse or read-back, fail the step as
                // DeviceError.
                Pipeline.Result = McoResultCode.Failed;
                Pipeline.ResultReason = McoResultReason.DeviceError;
                var warningMessage=string.Format("PipelineStep {0} : {1}",
                    Pipeline.ExecuteNextOrderNumber, e.InnerException != null ? e.InnerException.Message : e.Message);
                Log.Debug(warningMessage);
                stepResult=data;
                AddResultDetails("Handling JsonSerializationException for PipelineStepSetSnmpV3Https");
                return false;
            }
            // On the normal path data stays empty because SnmpV3CdmSetMethod keeps its response
            // locally; only the unauthorized recovery fills it. success is false when there were
            // no links or no set succeeded.
            stepResult = data;
            return success;
        }


        /// <summary>
        /// result is the JSON body to write. The method reads the credential parameters again
        /// itself, so it depends on the same Pipeline.Parameters keys as Execute.
        /// </summary>
        public bool SnmpV3CdmSetMethod(string url, string result)
        {
            var data = string.Empty;
            object authPassword = null;
            object password = null;
            object privacyPassword = null;
            object privacyProtocol = null;
            object userName = null;
            Pipeline.Parameters?.TryGetValue("authPassword", out authPassword);
            Pipeline.Parameters?.TryGetValue("authProtocol", out password);
            Pipeline.Parameters?.TryGetValue("privacyPassword", out privacyPassword);
            Pipeline.Parameters?.TryGetValue("privacyProtocol", out privacyProtocol);
            Pipeline.Parameters?.TryGetValue("username",out userName);

            try
            {
                // Setting set operation to httpPatch for devices with mc version greater than 5.3 to prevent data loss
                if (Pipeline.Parameters.TryGetValue("deviceMCVersion", out object version) && double.TryParse(version.ToString(), out double mcVersion))
                {
                    // deviceMCVersion is parsed with the current culture's number format. A value
                    // of 5.3 or 5.4 selects HttpPatch, while 5.2 leaves setOperation as it was.
                    if(mcVersion >= 5.3)
                        {Pipeline.Parameters["setOperation"] = "HttpPatch";}                        
                }
                else
                {
                    // A missing or unparsable version leaves setOperation untouched.
                    Log.Debug("Unable to fetch MC Version or failed to convert MC version to double. HttpPut operation is performed.");
                }
                data = XmlRest.SetRawData(Pipeline, url, result).Content;
                // A failed verify is neither thrown nor returned. The method still returns true
                // and the mismatch shows only in Pipeline.Result, and that true also ends the loop
                // in Execute.
                var success = VerifyMethod(url, password.ToString(), privacyProtocol.ToString());
                if(success)
                {
                    // GlobalVariables receives the same parameter objects, with password holding
                    // the authProtocol value.
                    Pipeline.GlobalVariables.Add("global_username", userName);
                    Pipeline.GlobalVariables.Add("global_authPassword", authPassword); 
                    Pipeline.GlobalVariables.Add("global_privacyPassword", privacyPassword);
                    Pipeline.GlobalVariables.Add("global_authProtocol", password);
                    Pipeline.GlobalVariables.Add("global_privacyProtocol", privacyProtocol);
                    Pipeline.GlobalVariables.Add("global_snmpv3status", "True");
                }

            }
            catch (EapNetworkException e)
            {
                var exceptionMessage = "exception type=" + e.GetType().Name + ", message=" + e.Message;
                exceptionMessage = e.InnerException != null ? exceptionMessage + " InnerException= " + e.InnerException.Message : exceptionMessage;
                // The status is detected from the exception text. BadRequest or NotFound mark
                // InvalidInput and let Execute try the next link; anything else propagates.
                if ((exceptionMessage.Contains("BadRequest") || exceptionMessage.Contains("NotFound") ))
                {
                    Log.Info("The details of the error occured for PipelineStepSetSnmpV3Https : exception type=" + e.GetType().Name + ", exception message=" + e.Message);
                    AddResultDetails(exceptionMessage);
                    AddResultDetails(string.Format("Bad Request {0}", Pipeline.ConfigItemRequest.Value));
                    Pipeline.Result = McoResultCode.Failed;
                    Pipeline.ResultReason = McoResultReason.InvalidInput;
                    return false;
                }
                throw e;
            }   
            return true;
        }
         public bool VerifyMethod(string url, string authenticationAlgorithm, string privacyAlgorithm)
        {
            // Failed with SetVerifyFailed is preset, so any mismatch or a disabled account leaves
            // that result.
            Pipeline.Result = McoResultCode.Failed;
            Pipeline.ResultReason = McoResultReason.SetVerifyFailed;
            bool success = false;
            string json = string.Empty;
            var result = XmlRest.GetRawData(Pipeline, url).Content;
            result = Pipeline.ParsePCConnectedDeviceResponse(result);
            var Json = JsonConvert.DeserializeObject<SnmpV3>(result);
            // The enabled flag must read back exactly as lowercase true, even though the request
            // sends TRUE.
            if (Json.snmpv3Enabled == "true")
            {
                // This mapping ignores case. "SHA" and "SHA1" map to sha1 and "SHA256", "SHA384"
                // and "SHA512" map to their lowercase forms; any other value is expected as md5.
                if(Json.authenticationAlgorithm==((authenticationAlgorithm.ToLower()=="sha" || authenticationAlgorithm.ToLower()=="sha1")? "sha1": (authenticationAlgorithm.ToLower()=="sha256"? "sha256": (authenticationAlgorithm.ToLower() == "sha384" ? "sha384": (authenticationAlgorithm.ToLower() == "sha512" ? "sha512" : "md5")))))
                {
                    // Ignoring case, "AES" and "AES128" map to aes128 and "AES256" to aes256;
                    // every other value is expected as des.
                    if(Json.privacyAlgorithm ==((privacyAlgorithm.ToLower()=="aes" || privacyAlgorithm.ToLower()=="aes128")? "aes128" : (privacyAlgorithm.ToLower()== "aes256" ? "aes256" : "des")))
                    {
                         // Success is set only when the enabled flag, the authentication algorithm
                         // and the privacy algorithm all match. For example, inputs SHA and AES
                         // need the device to report true, sha1 and aes128.
                         Pipeline.Result = McoResultCode.Success;
                            Pipeline.ResultReason = McoResultReason.None;
                            success = true;
                            
                     }
               }
           }
                   
            return success;
        }
        
        //method to disable SNMPV3 in Device
         public bool DeleteSnmpv3(string url, string json)
        {
            try
            {
                // The disable write uses NetworkManager even when XmlRest is assigned. BadRequest
                // or NotFound return false so Execute skips the enable for this link; other
                // network errors propagate.
                var data = NetworkManager.SetRawData(Pipeline, url, json).Content;
                return true;
            }
            catch (EapNetworkException e)
            {
                        var exceptionMessage = "exception type=" + e.GetType().Name + ", message=" + e.Message;
                        exceptionMessage = e.InnerException != null ? exceptionMessage + " InnerException= " + e.InnerException.Message : exceptionMessage;
                if ((exceptionMessage.Contains("BadRequest") || exceptionMessage.Contains("NotFound")))
                {
                    Log.Info("The details of the error occured for PipelineStepSetSnmpV3Https : exception type=" + e.GetType().Name + ", exception message=" + e.Message);
                    AddResultDetails(exceptionMessage);
                    AddResultDetails(string.Format("Bad Request {0}", Pipeline.ConfigItemRequest.Value));
                    Pipeline.Result = McoResultCode.Failed;
                    Pipeline.ResultReason = McoResultReason.InvalidInput;
                    return false;
                }
                else 
                {
                    throw e;
                }
            }
        }    
    }
}
