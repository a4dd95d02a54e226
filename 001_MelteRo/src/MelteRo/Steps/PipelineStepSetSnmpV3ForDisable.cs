/*
 * Turns SNMPv3 off on the device, or confirms that it is already on, depending on whether
 * PipelineInputValue is False or True. Execute collects every snmpv3Config link from the
 * network-interface JSON in Pipeline.LastResult and works through them until one verifies. For
 * False it writes a disabled account with ConfigureSnmpv3Disable and reads it back with
 * VerifyMethod. For True it only reads the account with GetSnmpV3Response and checks the enabled
 * flag. The step returns the verify flag, and Pipeline.Result carries the detailed outcome.
 */
using static MelteRo.Steps.Cdm.Snmp;
using EapNetworkLib;
using log4net;
using McoTranslation.Message;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Linq;

namespace MelteRo.Steps
{
    internal class PipelineStepSetSnmpV3ForDisable : PipelineStep
    {
        /// <summary>
        /// The enabled flag is the caller's value as given, so False from Execute is sent as False.
        /// Every credential and algorithm field is sent as an empty string under version 1.0.0.
        /// </summary>
        public string SnmpV3SetStructureForDisabled(string value)
        {
            var json = string.Empty;
            var JsonObject = new SnmpV3{
                    version = "1.0.0",
                    snmpv3Enabled=value,
                    securityName=string.Empty,
                    keyType = string.Empty,
                    authenticationAlgorithm=string.Empty,
                    authenticationPassword= string.Empty,
                    privacyAlgorithm=string.Empty,
                    privacyPassword=string.Empty
                };
            json = JsonConvert.SerializeObject(JsonObject);
            return json;
        }
        
        protected override bool Execute(out object stepResult)
        {
            string data = string.Empty;
            // items gathers endpoint URLs across all interfaces; verify records whether any
            // endpoint has passed.
            List<string> items = new List<string>();
            object value = null;
            bool verify=false;
            // PipelineInputValue must be exactly "False" or "True". A null value or any other
            // string is marked InvalidInput with verify left false.
            Pipeline.Parameters?.TryGetValue("PipelineInputValue", out value);
            var urlvalue = (string)Pipeline.LastResult;
            try
            {
                    var networkinterface = JsonConvert.DeserializeObject<Rootobject>(urlvalue).networkInterfaces.ToList();
                    Action<Networkinterface> action = item =>
                    {
                        item.links.ForEach(dd =>
                        {
                            if (dd.rel == "snmpv3Config")
                            {
                                items.Add(dd.href);
                            }
                        });
                    };

                    networkinterface.ForEach(action);
                    foreach (var itemurl in items)
                    {
                        // Once one endpoint verifies, the remaining links are passed over without
                        // any request.
                        if (!verify)
                        {
                            // The match is exact and case-sensitive, so false or FALSE falls
                            // through to the InvalidInput branch.
                            if ("False".Equals(value))
                            {
                                var json = SnmpV3SetStructureForDisabled((string)value);
                                // The read-back runs only when the write succeeded. A BadRequest
                                // or NotFound write leaves verify false, and the loop tries the
                                // next link.
                                if (ConfigureSnmpv3Disable(itemurl, json))
                                {
                                    verify = VerifyMethod(itemurl, value.ToString());
                                }
                            }
                            else if ("True".Equals(value))
                            {
                                // True makes no change on the device: it only checks that SNMPv3
                                // is already reported as enabled.
                                verify = GetSnmpV3Response(itemurl, value);
                            }
                            else
                            {
                                // An invalid value is recorded once per link and never sends a
                                // request, so the step returns false.
                                Pipeline.ConfigItemResponse.ResultReason = McoResultReason.InvalidInput;
                            }

                        }
                    }
                }
            catch (JsonSerializationException e)
            {
                // Only JSON errors become DeviceError here; network exceptions rethrown by the
                // helpers leave the step.
                Pipeline.Result = McoResultCode.Failed;
                Pipeline.ResultReason = McoResultReason.DeviceError;
                var warningMessage = string.Format("PipelineStep {0} : {1}",
                    Pipeline.ExecuteNextOrderNumber, e.InnerException != null ? e.InnerException.Message : e.Message);
                Log.Debug(warningMessage);
                stepResult=data;
                AddResultDetails("Handling JsonSerializationException for PipelineStepSetSnmpV3ForDisable");
                return false;
            }
            // data is never reassigned above, so stepResult is an empty string, and the input
            // value is stored back on ConfigItemRequest.
            stepResult = data;
            Pipeline.ConfigItemRequest.Value = value;
            return verify;
        }


        public bool VerifyMethod(string url, string value)
        {
            // Failed with SetVerifyFailed is set before the read, so that result stays in place if
            // the values differ or the read throws.
            Pipeline.Result = McoResultCode.Failed;
            Pipeline.ResultReason = McoResultReason.SetVerifyFailed;
            bool success = false;
            string json = string.Empty;
            var result = NetworkManager.GetRawData(Pipeline, url).Content;
            result = Pipeline.ParsePCConnectedDeviceResponse(result);
            var Json = JsonConvert.DeserializeObject<SnmpV3>(result);
            // The input is lowercased for an exact comparison, so False matches only a reported
            // false.
            if (Json.snmpv3Enabled == value.ToLower())
            {
                Pipeline.Result = McoResultCode.Success;
                Pipeline.ResultReason = McoResultReason.None;
                success = true;
            }
            return success;
        }
         //method to Get SNMPv3 values using REST in scenario when Snmpv3 is enabled.
         //Returned json value is compared with snmpv3Enabled json value to verify whether Snmpv3 is enabled
         public bool GetSnmpV3Response(string url, object value)
        {
            bool success=false;
            try
            {
                var result = NetworkManager.GetRawData(Pipeline, url).Content;
                result = Pipeline.ParsePCConnectedDeviceResponse(result);
                // An input of True is compared as true. Any other reported value fails the check
                // with SnmpV3EnabledFailureForNonCompliantPassword.
                if (((JsonConvert.DeserializeObject<SnmpV3>(result)).snmpv3Enabled == value.ToString().ToLower()))
                {
                    Pipeline.Result = McoResultCode.Success;
                    Pipeline.ResultReason = McoResultReason.None;
                    success=true;
                }
                else
                {
                    Pipeline.Result = McoResultCode.Failed;
                    Pipeline.ResultReason = McoResultReason.SnmpV3EnabledFailureForNonCompliantPassword;
                }
            }
            catch (EapNetworkException e)
            {
                var exceptionMessage = "exception type=" + e.GetType().Name + ", message=" + e.Message;
                exceptionMessage = e.InnerException != null ? exceptionMessage + " InnerException= " + e.InnerException.Message : exceptionMessage;
                Log.Error("The details of the error occured for PipelineStepSetCommunityNameCdm : exception type=" + e.GetType().Name + ", exception message=" + e.Message);
                AddResultDetails(exceptionMessage);
                // For BadRequest or NotFound the result is set to InvalidInput before the rethrow.
                // The exception is rethrown in every case, so this method never returns false from
                // the catch.
                if ((exceptionMessage.Contains("BadRequest") || exceptionMessage.Contains("NotFound")))
                {
                    Log.Info("The details of the error occured for PipelineStepSetCommunityNameCdm : exception type=" + e.GetType().Name + ", exception message=" + e.Message);
                    AddResultDetails(exceptionMessage);
                    AddResultDetails(string.Format("Bad Request {0}", Pipeline.ConfigItemRequest.Value));
                    Pipeline.Result = McoResultCode.Failed;
                    Pipeline.ResultReason = McoResultReason.InvalidInput;
                    success=false;
                }
                throw e;
            }
            return success;
        }

        //method to configure Snmpv3 value as false using REST when Snmpv3 is enabled
         public bool ConfigureSnmpv3Disable(string url, string json)
        {
            try
            {
                var response = NetworkManager.SetRawData(Pipeline, url, json).Content;
                return true;
            }
            catch (EapNetworkException e)
            {
                var exceptionMessage = "exception type=" + e.GetType().Name + ", message=" + e.Message;
                exceptionMessage = e.InnerException != null ? exceptionMessage + " InnerException= " + e.InnerException.Message : exceptionMessage;
                // BadRequest or NotFound, matched in the exception text, mark InvalidInput and
                // return false so Execute moves to the next link. Any other network error
                // propagates.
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
