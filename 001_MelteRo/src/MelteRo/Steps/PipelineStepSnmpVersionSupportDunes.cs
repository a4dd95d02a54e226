/*
 * Turns a device's SNMP configuration JSON, taken from the previous step's result, into one of six
 * codes naming SNMPv1/v2 and SNMPv3 access. Pipeline.ParsePCConnectedDeviceResponse unwraps the
 * result and JObject parses it. The enabled flags of snmpV1V2Config and snmpV3Config, plus the
 * v1/v2 accessOption, pick the code. Malformed JSON makes the step return false with the previous
 * result passed through; other errors are recorded and rethrown.
 */
using System;
using MelteRo.Pipes;
using HttpClient = System.Net.Http.HttpClient;
using Newtonsoft.Json.Linq;
using System.Web.Script.Serialization;
using System.Net.Sockets;
using Zebra.Sdk.Comm;
using Zebra.Sdk.Printer;
using Newtonsoft.Json;
using System.Diagnostics;
using Newtonsoft.Json.Serialization;

namespace MelteRo.Steps
{
    class PipelineStepSnmpVersionSupportDunes : PipelineStep
    {
        /// <summary>
        /// The V1 part is na when snmpV1V2Config is disabled, otherwise ro or rw from accessOption.
        /// The V3 part is na or rw, from the snmpV3Config enabled flag alone.
        /// </summary>
        internal const string V1NAV3NA = "V1naV3na";
        internal const string V1NAV3RW = "V1naV3rw";
        internal const string V1ROV3NA = "V1roV3na";
        internal const string V1RWV3NA = "V1rwV3na";
        internal const string V1ROV3RW = "V1roV3rw";
        internal const string V1RWV3RW = "V1rwV3rw";

        protected override bool Execute(out object stepResult)
        {
            var pcModResult = Pipeline.LastResult?.ToString();

            bool v1Result;
            bool v1Read, v1Write;
            bool v3Result, v3Read, v3Write;
            string result = string.Empty;
            try
            {
                pcModResult = Pipeline.ParsePCConnectedDeviceResponse(pcModResult);

                var jObjectPCMeta = JObject.Parse(pcModResult);
                // SelectToken returns null for a missing path, and the cast to bool then throws;
                // that reaches the general catch and is rethrown.
                v1Result = (bool)jObjectPCMeta?.SelectToken("snmpV1V2Config.enabled");


                // accessOption is read even when v1/v2 is disabled, so it must be present in every
                // case. readOnly or readWrite sets exactly one of the two flags, and any other
                // value leaves both false.
                v1Read = (String.Equals((string)((JValue)jObjectPCMeta.SelectToken("snmpV1V2Config").SelectToken("accessOption")).ToString(), "readOnly"));
                v1Write = (String.Equals((string)((JValue)jObjectPCMeta.SelectToken("snmpV1V2Config").SelectToken("accessOption")).ToString(), "readWrite"));

                v3Result = (bool)jObjectPCMeta?.SelectToken("snmpV3Config.enabled");

                if (!v1Result && !v3Result)
                {
                    result = V1NAV3NA;
                }
                else if (!v1Result && v3Result)
                {
                    result = V1NAV3RW;
                }
                else if (v1Result)
                {
                    if (v3Result && v1Read)
                    {
                        result = V1ROV3RW;
                    }
                    if (v3Result && v1Write)
                    {
                        result = V1RWV3RW;
                    }
                    if (!v3Result && v1Read)
                    {
                        result = V1ROV3NA;
                    }
                    if (!v3Result && v1Write)
                    {
                        result = V1RWV3NA;
                    }
                }                             
            }
           catch (JsonReaderException ex)
            {
                // For malformed JSON the step returns false and hands the unchanged previous
                // result onward instead of throwing.
                Log.Info($"Exception occured while parsing the Json: {ex.Message}");
                stepResult = Pipeline.LastResult;
                AddResultDetails("The json was not in proper format");
                return false;
            }
            catch (Exception ex)
            {
                AddingExceptionToResultDetails(ex);
                Log.Debug($"The details of exception occured in PipelineStepSnmpVersionSupportDunes: exception type={ex.GetType().Name}, exception message={ex.Message}");
                throw;
            }
            stepResult = result;
            return true;
        }
    }

}
