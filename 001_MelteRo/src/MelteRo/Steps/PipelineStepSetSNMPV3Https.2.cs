/*
 * Enables SNMPv3 on a device with the credentials taken from the pipeline parameters, then checks
 * that the device accepted them. Execute refuses to go on when the pipeline lacks SNMPv3
 * credentials and the previous result ends in "V3rw". Otherwise it finds the snmpv3Config link in
 * the urlResponse parameter, sends the payload from SnmpV3SetStructureForEnabled, and calls
 * VerifyMethod. After a successful verification, it stores the credentials in the pipeline's
 * global variables for later steps. After an unauthorized-access error, it first sends a disabled,
 * blanked document and then retries the same payload once.
 */
namespace MelteRo.Steps
{
    using EapNetworkLib;
    using McoTranslation.Message;
    using Newtonsoft.Json;
    using System;
    using System.Collections.Generic;
    using System.Linq;

    internal class PipelineStepSetSNMPV3Https : PipelineStep
    {

        /// <summary>
        /// Builds the enable payload. The protocol names are translated to the device's spelling:
        /// "SHA" becomes "SHA1" and "AES" becomes "AES-128". Any other name is sent unchanged, so
        /// "MD5" stays "MD5".
        /// </summary>
        public string SnmpV3SetStructureForEnabled(string securityName, string authenticationAlgorithm, string authenticationPassword, string privacyAlgorithm, string privacyPassword)
        {
            string result = string.Empty;

            try
            {
                SNMP snmpv3 = new SNMP();

                snmpv3.version = "1.0.0";
                snmpv3.snmpv3Enabled = "TRUE";
                snmpv3.securityName = securityName;
                snmpv3.keyType = "passPhrase";
                // The key type is fixed to "passPhrase", so both passwords are sent as
                // passphrases.
                snmpv3.authenticationAlgorithm = (authenticationAlgorithm == "SHA") ? "SHA1" : authenticationAlgorithm;
                snmpv3.authenticationPassword = authenticationPassword;
                snmpv3.privacyAlgorithm = (privacyAlgorithm == "AES") ? "AES-128" : privacyAlgorithm;
                snmpv3.privacyPassword = privacyPassword;



                result = JsonConvert.SerializeObject(snmpv3);
            }
            catch (JsonSerializationException ex)
            {
                Log.DebugFormat("Error in Json Serialization for SNMPV3 Configuration {0}", ex);
            }
            catch (Exception ex)
            {
                Log.DebugFormat("Error while creating Json structure for SNMPV3 Configuration {0}", ex);
            }

            return result;
        }

        protected override bool Execute(out object stepResult)
        {
            bool verifyMethod = false;
            string setResult = string.Empty;
            List<string> currentproperties = new List<string>();

            this.Pipeline.Parameters.TryGetValue("url", out object url);
            this.Pipeline.Parameters.TryGetValue("authPassword", out object authPassword);
            this.Pipeline.Parameters.TryGetValue("authProtocol", out object authProtocol);
            this.Pipeline.Parameters.TryGetValue("privacyPassword", out object privacyPassword);
            this.Pipeline.Parameters.TryGetValue("privacyProtocol", out object privacyProtocol);
            this.Pipeline.Parameters.TryGetValue("username", out object username);
            this.Pipeline.Parameters.TryGetValue("urlResponse", out object urlResponseobj);

            string snmpUrl = string.Empty;
            string dataValue = string.Empty;

            try
            {
                // Guard against overwriting existing SNMPv3 credentials when the request carries
                // none. It applies only when the previous result ends with "V3rw", compared
                // without regard to case.
                if (!Pipeline.Access.Credentials.HasSnmpV3Credentials)
                {
                    string responseCode = (string)this.Pipeline.LastResult;
                    if (!string.IsNullOrEmpty(responseCode) && responseCode.EndsWith("V3rw", StringComparison.OrdinalIgnoreCase))
                    {
                        // This exception is handled by the dedicated catch below: the result is
                        // Failed with SnmpV3VerificationFailed, and the previous result is
                        // returned unchanged.
                        throw new EapInvalidSnmpV3CredentialsException(string.Format("src=DeleteSnmpV3User, method=Execute, address={0}", Pipeline.Access.Address) +
                            ", message=Cannot delete existing SNMPv3 credentials from device when device request does not contain current SNMPv3 creds");
                    }
                }

                // The interface listing comes from the urlResponse parameter, not from LastResult.
                // A missing parameter throws here and ends in the general catch.
                Rootobject snmpv3Rootobject = JsonConvert.DeserializeObject<Rootobject>(urlResponseobj.ToString());
                List<Networkinterface> snmpv3Networkinterface = snmpv3Rootobject.networkInterfaces.ToList();

                // As in the other SNMP steps, the last "snmpv3Config" link found is used.
                snmpv3Networkinterface.ForEach(item =>
                {

                    item.links.ForEach(dd =>
                    {
                        if (dd.rel == "snmpv3Config")
                        {
                            snmpUrl = dd.href;
                        }

                    });

                });

                // The parameter objects are cast to string, so non-string parameter values throw
                // here.
                dataValue = SnmpV3SetStructureForEnabled((string)username, (string)authProtocol, (string)authPassword, (string)privacyProtocol, (string)privacyPassword);
                setResult = NetworkManager.SetRawData(Pipeline, snmpUrl, dataValue).Content;
                // authProtocol and privacyProtocol must be present, because ToString is called on
                // them for the read-back comparison.
                verifyMethod = VerifyMethod(snmpUrl, authProtocol.ToString(), privacyProtocol.ToString());

                if (verifyMethod == true)
                {
                    // These global_ entries are written only after a verified set, so later steps
                    // read credentials that the device has confirmed.
                    Pipeline.GlobalVariables.Add("global_username", username);
                    Pipeline.GlobalVariables.Add("global_authPassword", authPassword);
                    Pipeline.GlobalVariables.Add("global_privacyPassword", privacyPassword);
                    Pipeline.GlobalVariables.Add("global_authProtocol", authProtocol);
                    Pipeline.GlobalVariables.Add("global_privacyProtocol", privacyProtocol);
                    Pipeline.GlobalVariables.Add("global_snmpv3status", "True");
                }

            }
            catch (EapUnauthorizedAccessException)
            {
                // Recovery from an unauthorized response: SNMPv3 is first switched off with every
                // credential blanked, and then the intended payload is sent again. snmpUrl and
                // dataValue hold whatever the try block had reached.
                string hardcodedData = JsonConvert.SerializeObject(new SNMP { version = "1.0.0", snmpv3Enabled = "FALSE", securityName = "", keyType = "", authenticationAlgorithm = "", authenticationPassword = "", privacyAlgorithm = "", privacyPassword = "" });
                setResult = NetworkManager.SetRawData(Pipeline, snmpUrl, hardcodedData).Content;
                // This sends the same payload as the first attempt, and it depends on the disable
                // request above going first.
                setResult = NetworkManager.SetRawData(Pipeline, snmpUrl, dataValue).Content;
                verifyMethod = VerifyMethod(snmpUrl, authProtocol.ToString(), privacyProtocol.ToString());
                if (verifyMethod == true)
                {
                    Pipeline.GlobalVariables.Add("global_username", username);
                    Pipeline.GlobalVariables.Add("global_authPassword", authPassword);
                    Pipeline.GlobalVariables.Add("global_privacyPassword", privacyPassword);
                    Pipeline.GlobalVariables.Add("global_authProtocol", authProtocol);
                    Pipeline.GlobalVariables.Add("global_privacyProtocol", privacyProtocol);
                    Pipeline.GlobalVariables.Add("global_snmpv3status", "True");
                }
                else
                {
                    // The rethrow leaves this try statement. It is not caught by the clauses
                    // below, so it propagates out of Execute, as do request failures inside this
                    // handler.
                    throw;
                }
            }
            catch (EapInvalidSnmpV3CredentialsException)
            {
                Pipeline.Result = McoResultCode.Failed;
                Pipeline.ResultReason = McoResultReason.SnmpV3VerificationFailed;
                string errorMessage = string.Format("PipelineStep {0} SNMPv3 network credentials are invalid: {1}", Pipeline.ExecuteNextOrderNumber, Pipeline.DeviceResponse);
                Log.Debug(errorMessage);
                this.AddResultDetails(errorMessage);
                // The previous result is passed on unchanged, not the empty set result.
                stepResult = Pipeline.LastResult;
                return false;
            }
            catch (Exception ex)
            {
                var message = ex.Message;

                this.Pipeline.Result = McoResultCode.Failed;
                this.Pipeline.ResultReason = McoResultReason.None;

                Log.Error(message);
                stepResult = setResult;

                this.AddResultDetails(String.Format("PipelineStep {0} : {1}", Pipeline.ExecuteNextOrderNumber, ex.InnerException == null ? ex.Message : ex.InnerException.Message));
                return verifyMethod;
            }
            stepResult = setResult;
            return verifyMethod;
        }

        /// <summary>
        /// Reads the SNMPv3 document back and checks that it is enabled with the expected lowercase
        /// algorithm names.
        /// </summary>
        public bool VerifyMethod(string url, string authenticationAlgorithm, string privacyAlgorithm)
        {
            // Failure is preset, so any mismatch or partial match leaves Failed and
            // SetVerifyFailed.
            Pipeline.Result = McoResultCode.Failed;
            Pipeline.ResultReason = McoResultReason.SetVerifyFailed;
            bool verifyMethod = false;
            string setResult = string.Empty;

            var response = NetworkManager.GetRawData(Pipeline, url).Content;
            SNMP snmp = JsonConvert.DeserializeObject<SNMP>(response);
            // Any input other than "SHA" expects "md5", and any input other than "AES" expects
            // "des". For example, "SHA" with "AES" needs "sha1" and "aes", and the flag must read
            // back as "true".
            if (snmp.snmpv3Enabled == "true" && snmp.authenticationAlgorithm == (authenticationAlgorithm == "SHA" ? "sha1" : "md5") && snmp.privacyAlgorithm == (privacyAlgorithm == "AES" ? "aes" : "des"))
            {
                this.Pipeline.Result = McoResultCode.Success;
                this.Pipeline.ResultReason = McoResultReason.None;
                verifyMethod = true;
            }
            return verifyMethod;
        }
    }
}
