/*
 * Reports whether a device has SNMPv3 switched off, starting from a JSON description of its
 * network interfaces held in Pipeline.LastResult. Execute finds the href of the "snmpv3Config"
 * link, fetches that resource with NetworkManager.GetRawData, and passes the reply to
 * SnmpStructure, which turns it into "NOT_SET" or "SET_Match".
 */
using System;
using EapNetworkLib;
using McoTranslation.Message;
using static MelteRo.Steps.Cdm.Snmp;
using Newtonsoft.Json;
using System.Collections.Generic;
using System.Linq;

namespace MelteRo.Steps
{
    class PipelineStepGetSnmpV3Https : PipelineStep
    {
        /// <summary>
        /// Any snmpv3Enabled value other than the text "false", including "true", gives
        /// "SET_Match".
        /// </summary>
        public string SnmpStructure(string response)
        {
            string result = string.Empty;

            SnmpV3 snmp = JsonConvert.DeserializeObject<SnmpV3>(response);

            if (snmp.snmpv3Enabled.Equals("false"))
            {
                result = "NOT_SET";
            }
            else
            {
                result = "SET_Match";
            };
            return result;
        }
        protected override bool Execute(out object stepResult)
        {
            string Ssmpstructure = string.Empty;
            string snmpResponse = string.Empty;
            Dictionary<string, string> hostnameLocationSampleResult = new Dictionary<string, string>();
            object errorCode = null;
            object url = null;
            List<string> acceptRange = new List<string>();

            if (Pipeline.Parameters != null)
            {
                Pipeline.Parameters.TryGetValue("url", out url);
                Pipeline.Parameters.TryGetValue("returnNullAs", out errorCode);
            }

            // The cast needs LastResult to be a string or null, and it sits outside the try, so a
            // value of another type is not handled by this step.
            string interrogatorResult = (string)Pipeline.LastResult;

            try
            {
                var temp = JsonConvert.DeserializeObject<MelteRo.Steps.Cdm.Snmp.Rootobject>(interrogatorResult);
                string src = string.Empty;
                // Every link of every interface is checked and src is overwritten on each match,
                // so the last "snmpv3Config" link wins; with no match, src stays empty.
                temp.networkInterfaces.ToList().ForEach(item => item.links.ForEach(dd =>
                {
                    if (dd.rel == "snmpv3Config")
                        src = dd.href;
                }));
                snmpResponse = NetworkManager.GetRawData(Pipeline, src).Content;
                Ssmpstructure = SnmpStructure(snmpResponse);
            }
            catch (JsonSerializationException ex)
            {
                Pipeline.Result = McoResultCode.Failed;
                Pipeline.ResultReason = McoResultReason.DeviceError;
                string error = $"PipelineStep {Pipeline.ExecuteNextOrderNumber} : {(ex.InnerException != null ? ex.InnerException.Message : ex.Message)}";
                Log.Debug(error);
                stepResult = snmpResponse;
                AddResultDetails("Handling JsonSerializationException for PipelineStepGetSnmpV3Https");
                return false;
            }
            stepResult = Ssmpstructure;
            return true;
        }
    }
}
