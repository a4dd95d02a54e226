/*
 * Sets whether SNMP v1/v2 read-only public community access is allowed on a device, then checks
 * that the device reports the requested value. Execute reads the previous step's JSON and gathers
 * the href of every network-interface link whose rel is "snmpv1v2Config". It turns the
 * "InputValue" parameter into a request body with SnmpV1V2ROAccessStructure. For each URL,
 * GetCommunityNameEnabledSet writes the body through XmlRest, and only if that call succeeds does
 * VerifyMethod read the setting back and set Pipeline.Result.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using MelteRo.Pipes;
using EapNetworkLib;
using McoTranslation.Message;
using Snmpv1 = MelteRo.Steps.Cdm.Snmp.Snmpv1v2;
using Newtonsoft.Json;
using static MelteRo.Steps.Cdm.Snmp;

namespace MelteRo.Steps
{
    /// <summary>
    /// PipelineStepGetCommunityNameEnabledCDM
    /// Get and set SNMP v1/v2 read community protocol status [Enable/Disable] to CDM enabled device
    /// </summary>
    internal class PipelineStepGetCommunityNameEnabledCdm : PipelineStep
    { 
        private INetworkManagerXmlRest xmlRest;
        private INetworkManagerSnmp snmpManager;

       /// <summary>
       /// Setting this replaces the REST client used for the write and the read-back; while it is
       /// unset, the getter falls back to NetworkManager.
       /// </summary>
       internal INetworkManagerXmlRest XmlRest
        {
            private get { return xmlRest ?? NetworkManager; }
            set { xmlRest = value; }
        }

       /// <summary>
       /// Same pattern for the SNMP client used by VerifyMethod's fallback read; while it is unset,
       /// NetworkManager.Instance is used.
       /// </summary>
       internal INetworkManagerSnmp SnmpManager
       {
           private get { return snmpManager ?? NetworkManager.Instance; }
           set { snmpManager = value; }
       } 

        #region method

        /// <summary>
        /// Wraps the given value in a GetCommunityNamePublicEnabled object as readOnlyPublicAllowed
        /// and returns its JSON; the string is not altered, so "True" stays "True" in the body.
        /// </summary>
        public string SnmpV1V2ROAccessStructure(string snmpv1v2)
        {
            var stepResultJson = string.Empty;
            var snmpv1pToSet = new Dictionary<string, string>();
            var stepResultJSONString = string.Empty;
            GetCommunityNamePublicEnabled ReadOnlyAc = new GetCommunityNamePublicEnabled();
            ReadOnlyAc.readOnlyPublicAllowed = snmpv1v2;
            return JsonConvert.SerializeObject(ReadOnlyAc);
        }


         /// <summary>
        /// Get and Set SNMP v1/v2 read community protocol status [Enable/Disable] to CDM enabled device
        /// </summary>
        /// <param name="stepResult"></param> 
        /// <returns></returns>
        protected override bool Execute(out object stepResult)
        {

            var stepResultJsonString = string.Empty;
            object urlvalue = null;
            object InputValue = null;
            bool result = false;
            string url = string.Empty;
            // Parameters may be null, and a missing key leaves the value null; a null InputValue
            // makes the ToString call below throw, and that exception is not the
            // JsonSerializationException caught here, so it leaves Execute.
            Pipeline.Parameters?.TryGetValue("url", out urlvalue);
            Pipeline.Parameters?.TryGetValue("InputValue", out InputValue);
            // The previous step's result must be a string holding JSON with a networkInterfaces
            // array, each entry carrying links with rel and href.
            string JsonRespponse = (string)Pipeline.LastResult; 
            List<String> UrlItems = new List<string>();
            try
                {
                    Rootobject respResource=JsonConvert.DeserializeObject<Rootobject>(JsonRespponse);
                    var tempnterfaceresource_normal = respResource.networkInterfaces.ToList();
                    // Only links whose rel is exactly "snmpv1v2Config" are kept; with no such link
                    // UrlItems stays empty, the loop does nothing and Execute returns false.
                    Action<Networkinterface> interfaceAction = (Networkinterface item) =>
                    {
                        item.links.ForEach(dd =>
                        {
                            if (dd.rel == "snmpv1v2Config")
                            {
                                UrlItems.Add(dd.href);
                            } 
                        });
                    };
                    tempnterfaceresource_normal.ForEach(interfaceAction);
                    string snmpv1v2 = SnmpV1V2ROAccessStructure(InputValue.ToString());
                
                    // The result == false guard skips the remaining URLs once one has been both
                    // written and verified; a failed write or a mismatched read-back lets the next
                    // URL be tried.
                    foreach (var itemurl in UrlItems)
                    {
                        url = itemurl;
                        if (result == false)
                        {
                            result = GetCommunityNameEnabledSet(itemurl, snmpv1v2);
                            if (result==true)
                            {
                              result=VerifyMethod(url, InputValue.ToString());
                            }
                           
                        }
                    } 
               }
            catch (JsonSerializationException serializationex)
            {
                // JSON that cannot be mapped onto the expected shape is reported as a device
                // error, with an empty string as the step result.
                Pipeline.Result = McoResultCode.Failed;
                Pipeline.ResultReason = McoResultReason.DeviceError;
                var message = $"PipelineStep {Pipeline.ExecuteNextOrderNumber} : {(serializationex.InnerException != null ? serializationex.InnerException.Message : serializationex.Message)}";
                Log.Debug(message);
                stepResult = stepResultJsonString;
                AddResultDetails("Handling JsonSerializationException for PipelineStepGetCommunityNameEnabledCdm");
                return false;
            }

                // The raw InputValue is handed on whatever the outcome; the return value is true
                // only when some URL passed both the write and the read-back.
                stepResult = InputValue;
                return result;
        }

        /// <summary>
        /// Sends the JSON body held in result to url; true means only that the call did not throw,
        /// because the response content is not inspected.
        /// </summary>
        public bool GetCommunityNameEnabledSet(string url,string result)
        {
            try
            {

                var stepResultJsonString = string.Empty;
                object InputValue = null;
                Pipeline.Parameters?.TryGetValue("InputValue", out InputValue);
                stepResultJsonString = XmlRest.SetRawData(Pipeline, url, result).Content;
            }
            catch (EapNetworkException ex)
            {
                var error = "exception type=" + ex.GetType().Name + ", message=" + ex.Message;
                error = ex.InnerException != null ? (error + " InnerException= " + ex.InnerException.Message) : error;
                // Only errors whose text, including the inner message, mentions BadRequest or
                // NotFound become an InvalidInput failure and return false; any other network
                // error is rethrown to the caller.
                if (error.Contains("BadRequest") || error.Contains("NotFound"))
                {
                    Log.Info("The details of the error occured for PipelineStepGetCommunityNameEnabledCdm : exception type=" + ex.GetType().Name + ", exception message=" + ex.Message);
                    AddResultDetails(error);
                    AddResultDetails($"Bad Request {Pipeline.ConfigItemRequest.Value}");
                    Pipeline.Result = McoResultCode.Failed;
                    Pipeline.ResultReason = McoResultReason.InvalidInput;
                    return false;
                }

                throw ex;
            }
            return true;
        }

        public bool VerifyMethod(string url,string inputValue)
        {
            // Failure with SetVerifyFailed is set first, so every path that does not reach a match
            // leaves that outcome.
            Pipeline.Result = McoResultCode.Failed;
            Pipeline.ResultReason = McoResultReason.SetVerifyFailed;
            bool result = false;
            string response = string.Empty;
            response = XmlRest.GetRawData(Pipeline, url).Content;

            response = Pipeline.ParsePCConnectedDeviceResponse(response);
            var getCommunityNameInfo = JsonConvert.DeserializeObject<Snmpv1>(response);
            if (getCommunityNameInfo.snmpv1v2Enabled == "true")
            {
                // The device value is compared with the lowercased input, so an input of "True"
                // matches a stored "true".
                if (getCommunityNameInfo.readOnlyPublicAllowed == inputValue.ToLower())
                {
                    Pipeline.Result = McoResultCode.Success;
                    Pipeline.ResultReason = McoResultReason.None;
                    result = true;
                }
                
            }
            else
            {
                // When the REST data reports snmpv1v2Enabled as anything other than "true", the
                // setting is read over SNMP as an Integer instead.
                var strOidFn = "1.3.6.1.4.1.11.2.4.3.5.40.0";
                var strDataTypeFN = "Integer";
                var communityStatus = SnmpManager.GetSnmpValue(Pipeline, strOidFn, strDataTypeFN);
                // Maps the SNMP integer to the same words as the REST field: "1" becomes "true",
                // "0" becomes "false", and anything else becomes "none", which only an input of
                // "none" can match.
                switch (communityStatus)
                {
                    case "0":
                        communityStatus = "false";
                        break;
                    case "1":
                        communityStatus = "true";
                        break;
                    default:
                        communityStatus = "none";
                        break;
                }

                if (communityStatus == inputValue.ToLower())
                {
                    Pipeline.Result = McoResultCode.Success;
                    Pipeline.ResultReason = McoResultReason.None;
                    result = true;
                }
            }
            return result;
        }
        #endregion
    }
}
