/*
 * Sets and then confirms the device's SNMPv3 account-lockout flag. Execute finds the SNMPv3
 * configuration URL through the inherited SnmpV3Account and writes a small JSON body built from
 * PipelineInputValue. VerifyMethod then reads the flag back. A match sets Success; on a mismatch
 * Execute sets Failed with SetVerifyFailed.
 */
using static MelteRo.Steps.Cdm.Snmp;
using log4net;
using McoTranslation.Message;
using Newtonsoft.Json;
using System;
using System.Management;

namespace MelteRo.Steps
{
    internal class PipelineStepSetSnmpV3LockoutEnabled : PipelineStepGetSetSnmpV3Url
    {
        public string SnmpV3SetSNMPV3LockoutEnabled(string value)
        {
            var json = string.Empty;
            // The input must be a non-null string. It is lowercased, so True is sent as true under
            // version 1.1.0.
            value = value.ToLower();
            var JsonObject = new SnmpV3LockoutEnabled
            {
                version = "1.1.0",
                lockoutEnabled = value
            };
            json = JsonConvert.SerializeObject(JsonObject);
            return json;
        }

        protected override bool Execute(out object stepResult)
        {
            string data = string.Empty;
            object value = null;
            Pipeline.Parameters?.TryGetValue("PipelineInputValue", out value);
            var urlvalue = (string)Pipeline.LastResult;
            try
            {
                // url is the first snmpv3Config link whose inherited GET succeeded, or the last
                // one tried if none did; with no links it is empty.
                var url = SnmpV3Account(urlvalue);
                var json = SnmpV3SetSNMPV3LockoutEnabled((string)value);
                data = NetworkManager.SetRawData(Pipeline, url, json).Content;
                if(!VerifyMethod(url, value.ToString()))
                {
                    Pipeline.Result = McoResultCode.Failed;
                    Pipeline.ResultReason = McoResultReason.SetVerifyFailed;
                    stepResult=data;
                    AddResultDetails("SetVerifyFailed for SnmpV3AccountLockout");
                    return false;
                }
            }
            catch (JsonSerializationException e)
            {
                // Only JSON errors become DeviceError here; network errors from the set or the
                // read-back propagate.
                Pipeline.Result = McoResultCode.Failed;
                Pipeline.ResultReason = McoResultReason.DeviceError;
                var warningMessage = string.Format("PipelineStep {0} : {1}",
                    Pipeline.ExecuteNextOrderNumber, e.InnerException != null ? e.InnerException.Message : e.Message);
                Log.Debug(warningMessage);
                stepResult=data;
                AddResultDetails("Handling JsonSerializationException for PipelineStepSetSnmpV3LockoutEnabled");
                return false;
            }
           
            stepResult = data;
            return true;
        }

        bool VerifyMethod(string url, string value)
        {
            string json=string.Empty;
            var result= NetworkManager.GetRawData(Pipeline, url).Content;
            result = Pipeline.ParsePCConnectedDeviceResponse(result);
            var Json = JsonConvert.DeserializeObject<SnmpV3LockoutEnabled>(result);
            // The read-back comparison ignores case, so a reported true matches an input of True.
            if ((string.Compare(Json.lockoutEnabled, value, StringComparison.OrdinalIgnoreCase) == 0))
            {
                Pipeline.Result = McoResultCode.Success;
                Pipeline.ResultReason = McoResultReason.None;
                return true;
            }
            return false;
        }
    }
}
