/*
 * Reads whether SNMPv3 is enabled on a device and reduces that to a status string. It also
 * declares the JSON shapes that the SNMP steps in this namespace share. Execute expects the
 * previous step's result to be a network-interface listing. It takes the snmpv3Config link from
 * that listing, fetches the SNMPv3 document at that address and passes the body to SnmpStructure.
 * SnmpStructure maps it to "NOT_SET" or "SET_Match". Any failure on the way marks the pipeline
 * Failed and returns false.
 */
namespace MelteRo.Steps
{
    using McoTranslation.Message;
    using Newtonsoft.Json;
    using System;
    using System.Collections.Generic;
    using System.Linq;

    /// <summary>
    /// Shape of the interface listing. Steps search every interface's links for the one whose rel
    /// is "snmpv3Config".
    /// </summary>
    public class Rootobject
    {
        public string version { get; set; }
        public IEnumerable<Networkinterface> networkInterfaces { get; set; }
    }

    public class Networkinterface
    {
        public string networkInterfaceName { get; set; }
        public string networkInterfaceType { get; set; }
        public List<Link> links { get; set; }
    }

    public class Link
    {
        public string rel { get; set; }
        public string href { get; set; }
    }

    /// <summary>
    /// SNMPv3 configuration document that these steps both read and send. Every field is a string,
    /// so flags such as snmpv3Enabled are compared as text, not parsed as booleans.
    /// </summary>
    public class SNMP
    {
        public string version { get; set; }
        public string snmpv3Enabled { get; set; }
        public string securityName { get; set; }
        public string keyType { get; set; }
        public string authenticationAlgorithm { get; set; }
        public string authenticationPassword { get; set; }
        public string privacyAlgorithm { get; set; }
        public string privacyPassword { get; set; }
    }

    internal class PipelineStepGetSNMPV3Https : PipelineStep
    {
        /// <summary>
        /// Maps a device SNMPv3 document to a status. For example, {"snmpv3Enabled":"false"} gives
        /// "NOT_SET", while "true" or any other text, including "False", gives "SET_Match". Parse
        /// errors are only logged, and the method then returns an empty string.
        /// </summary>
        public string SnmpStructure(string response)
        {
            string returnvalue = string.Empty;

            try
            {
                SNMP snmp = JsonConvert.DeserializeObject<SNMP>(response);
                // The comparison is exact and case-sensitive. A missing snmpv3Enabled field makes
                // this call throw, and the general catch below turns that into an empty result.
                if (snmp.snmpv3Enabled.Equals("false"))
                {
                    returnvalue = "NOT_SET";
                }
                else
                {
                    returnvalue = "SET_Match";
                }
            }
            catch (JsonSerializationException ex)
            {
                Log.DebugFormat("Error in Json Serialization for SNMPV3 Configuration {0}", ex);
            }
            catch (Exception ex)
            {
                Log.DebugFormat("Error while creating Json structure for SNMPV3 Configuration {0}", ex);
            }

            return returnvalue;
        }
        protected override bool Execute(out object stepResult)
        {
            string result = string.Empty;
            Dictionary<string, string> data = new Dictionary<string, string>();
            List<string> currentproperties = new List<string>();

            this.Pipeline.Parameters.TryGetValue("url", out object url);
            this.Pipeline.Parameters.TryGetValue("returnNullAs", out object nullValue);

            // The previous step must have left the interface listing JSON as a string. Any other
            // type fails this cast, and that exception is not inside the try below.
            string response = (string)Pipeline.LastResult;

            try
            {
                var snmpurl = string.Empty;
                Rootobject snmpv3Rootobject = JsonConvert.DeserializeObject<Rootobject>(response);
                List<Networkinterface> snmpv3Networkinterface = snmpv3Rootobject.networkInterfaces.ToList();
                // Every link on every interface is checked, so when several match, the last one
                // wins. If none matches, snmpurl stays empty and the request below is made with
                // it.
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

                // This is a second device request: the SNMPv3 document itself, not the listing.
                var responseGetRaw = NetworkManager.GetRawData(Pipeline, snmpurl).Content;
                result = this.SnmpStructure(responseGetRaw);
            }
            catch (Exception ex)
            {
                var message = ex.Message;

                // Any failure, including a failed request, marks the whole pipeline Failed. The
                // reason is left at None.
                this.Pipeline.Result = McoResultCode.Failed;
                this.Pipeline.ResultReason = McoResultReason.None;

                Log.Error(message);
                stepResult = result;

                // The detail prefers the inner exception's message, so a wrapped error reports its
                // underlying cause.
                this.AddResultDetails(String.Format("PipelineStep {0} : {1}", Pipeline.ExecuteNextOrderNumber, ex.InnerException == null ? ex.Message : ex.InnerException.Message));
                return false;
            }
            stepResult = result;
            return true;
        }
    }
}
