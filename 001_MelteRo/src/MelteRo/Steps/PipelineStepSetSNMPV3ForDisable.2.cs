/*
 * Turns SNMPv3 off on a device, or checks that it is still on, depending on the pipeline input
 * value. Execute takes the snmpv3Config link from the interface listing in the previous result.
 * For "False" it sends a blanked SNMPv3 document to that link, then VerifyMethod reads it back.
 * For "True" it only reads the device state and compares it. The boolean result and the pipeline's
 * Result and ResultReason together report the outcome.
 */
namespace MelteRo.Steps
{
    using McoTranslation.Message;
    using Newtonsoft.Json;
    using System;
    using System.Collections.Generic;
    using System.Linq;


    internal class PipelineStepSetSNMPV3ForDisable : PipelineStep
    {

        /// <summary>
        /// Builds the disable payload. Only snmpv3Enabled carries the caller's value; every
        /// credential field is sent as an empty string.
        /// </summary>
        public string SnmpV3SetStructureForDisabled(string value)
        {
            string result = string.Empty;

            try
            {
                SNMP snmpv3 = new SNMP();

                // The version is fixed at "1.0.0", the same as in the enable step's payload.
                snmpv3.version = "1.0.0";
                snmpv3.snmpv3Enabled = value;
                snmpv3.securityName = "";
                snmpv3.keyType = "";
                snmpv3.authenticationAlgorithm = "";
                snmpv3.authenticationPassword = "";
                snmpv3.privacyAlgorithm = "";
                snmpv3.privacyPassword = "";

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
            string setResult = string.Empty;
            this.Pipeline.Parameters.TryGetValue("url", out object url);
            this.Pipeline.Parameters.TryGetValue("PipelineInputValue", out object value);
            bool verifyMethodDisable = false;
            string response = (string)Pipeline.LastResult;
            List<string> currentproperties = new List<string>();

            try
            {
                var snmpurl = string.Empty;
                Rootobject snmpv3Rootobject = JsonConvert.DeserializeObject<Rootobject>(response);
                List<Networkinterface> snmpv3Networkinterface = snmpv3Rootobject.networkInterfaces.ToList();


                // Every interface's links are scanned, and the last "snmpv3Config" link wins. With
                // no match, later requests go to an empty URL.
                snmpv3Networkinterface.ForEach(item =>
                {

                    item.links.ForEach(dd =>
                    {
                        if (dd.rel == "snmpv3Config")
                        {
                            snmpurl = dd.href;
                        }

                    });

                });

                // The input is matched exactly, so only "False" and "True" are accepted. A null
                // input throws here and ends in the catch below.
                if (value.Equals("False"))
                {
                    var test = this.SnmpV3SetStructureForDisabled((string)value);
                    setResult = NetworkManager.SetRawData(Pipeline, snmpurl, test).Content;
                    // The device state is re-read after the write, so the write counts only if the
                    // device then reports "false".
                    verifyMethodDisable = VerifyMethod(snmpurl, value.ToString());
                }

                else if (value.Equals("True"))
                {
                    // For "True" nothing is written. The step succeeds only if the device already
                    // reports snmpv3Enabled as "true".
                    setResult = NetworkManager.GetRawData(Pipeline, snmpurl).Content;
                    SNMP getSnmp = JsonConvert.DeserializeObject<SNMP>(setResult);
                    if (getSnmp.snmpv3Enabled == value.ToString().ToLower())
                    {
                        this.Pipeline.Result = McoResultCode.Success;
                        this.Pipeline.ResultReason = McoResultReason.None;
                        verifyMethodDisable = true;
                    }
                    else
                    {
                        this.Pipeline.Result = McoResultCode.Failed;
                        this.Pipeline.ResultReason = McoResultReason.SnmpV3EnabledFailureForNonCompliantPassword;
                    }

                }
                else
                {
                    // Other input values set the reason on the config item response instead of on
                    // the pipeline. verifyMethodDisable stays false, so the step returns false.
                    Pipeline.ConfigItemResponse.ResultReason = McoResultReason.InvalidInput;
                }
            }
            catch (Exception ex)
            {
                var message = ex.Message;
                this.Pipeline.Result = McoResultCode.Failed;
                this.Pipeline.ResultReason = McoResultReason.None;

                Log.Error(message);
                stepResult = setResult;

                this.AddResultDetails(String.Format("PipelineStep {0} : {1}", Pipeline.ExecuteNextOrderNumber, ex.InnerException == null ? ex.Message : ex.InnerException.Message));
                // On failure, the return value is the verification flag as it stood when the
                // exception occurred.
                return verifyMethodDisable;
            }
            stepResult = setResult;
            // The input value is written back to the config item request only when no exception
            // occurred.
            Pipeline.ConfigItemRequest.Value = value;
            return verifyMethodDisable;
        }

        /// <summary>
        /// Reads the SNMPv3 document at url and reports whether snmpv3Enabled equals the lowercased
        /// value. For example, "False" must read back as "false".
        /// </summary>
        public bool VerifyMethod(string url, string value)
        {
            // Failure is recorded first, so any mismatch leaves Failed and SetVerifyFailed in
            // place. A request or parse exception escapes to the caller's catch.
            Pipeline.Result = McoResultCode.Failed;
            Pipeline.ResultReason = McoResultReason.SetVerifyFailed;
            bool verifyMethodDisable = false;
            string setResult = string.Empty;

            var response = NetworkManager.GetRawData(Pipeline, url).Content;
            SNMP snmp = JsonConvert.DeserializeObject<SNMP>(response);
            if (snmp.snmpv3Enabled == value.ToLower())
            {
                this.Pipeline.Result = McoResultCode.Success;
                this.Pipeline.ResultReason = McoResultReason.None;
                verifyMethodDisable = true;
            }
            return verifyMethodDisable;
        }


    }


}
