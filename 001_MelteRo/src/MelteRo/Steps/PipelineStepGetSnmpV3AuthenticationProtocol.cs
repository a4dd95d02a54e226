/*
 * Reads the SNMPv3 account JSON left by the previous step and reduces its authentication algorithm
 * to SHA or MD5, or to an empty string when SNMPv3 is reported as disabled.
 */
using static MelteRo.Steps.Cdm.Snmp;
using log4net;
using McoTranslation.Message;
using Newtonsoft.Json;
using System;

namespace MelteRo.Steps
{
    internal class PipelineStepGetSnmpV3AuthenticationProtocol : PipelineStep
    {
        protected override bool Execute(out object stepResult)
        {
            string responseValue = string.Empty;
            try
            {                
                var snmpv3Account = JsonConvert.DeserializeObject<SnmpV3>(Pipeline.LastResult.ToString());
                // Scenario when the Snmpv3 is disabled
                if(snmpv3Account.snmpv3Enabled.Equals("false"))
                {
                    Log.Debug("SnmpV3 is disabled");
                    stepResult = string.Empty;
                    return true;
                }
                // Only the exact value sha1 becomes SHA; any other algorithm value, for example
                // sha256, maps to MD5.
                responseValue = snmpv3Account.authenticationAlgorithm.ToString();
                //cdmClient sends string value in lowercase
                responseValue = (responseValue == "sha1") ? "SHA" : "MD5";
            }
            catch (JsonSerializationException e)
            {
                // Malformed JSON fails the step with the serializer message recorded; other
                // exceptions are not caught here.
                var warningMessage=string.Format("Error in Json Serialization for SNMPV3 Configuration: {0}",
                    e.InnerException != null ? e.InnerException.Message : e.Message);
                Log.Error(warningMessage);
                AddResultDetails(warningMessage);
                stepResult=string.Empty;
                return false;
            }
            stepResult = responseValue;
            return true;
        }
    }
}
