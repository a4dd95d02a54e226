using MelteRo.Pipes;
using static MelteRo.Steps.Cdm.Snmp;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Linq;
using Message = McoTranslation.Message;

namespace MelteRo.Steps
{
    /// <summary>
    /// This class is to the read community name credentials
    /// 
    /// <para>
    /// Function:
    ///   PipelineStepReadCommunityNameCdm
    ///   <list type="bullet">
    ///      <item>
    ///         Description:
    ///         To get the read community name credentials.
    ///      </item>
    ///      <item>
    ///         Parameters:
    ///         <br />
    ///         Empty
    ///       </item>
    ///      <item>
    ///         Returns:
    ///        Read community name credentials.
    ///       </item>
    ///    </list>
    ///  </para>
    ///  </summary>
    internal class PipelineStepReadCommunityNameCdm : PipelineStep
    {
        private INetworkManagerXmlRest xmlRest;

        internal INetworkManagerXmlRest XmlRest
        {
            private get { return xmlRest ?? NetworkManager; }
            set { xmlRest = value; }
        }

        /// <summary>
        /// This class is to the read community authentication credentials
        /// 
        /// <para>
        /// Function:
        ///   SnmpV1V2RWAccessStructure(string value)
        ///   <list type="bullet">
        ///      <item>
        ///         Description:
        ///          To get the read community structure.
        ///      </item>
        ///      <item>
        ///         Parameters:
        ///         <br />
        ///         value-value
        ///       </item>
        ///      <item>
        ///         Returns:
        ///        value.
        ///       </item>
        ///    </list>
        ///  </para>
        ///  </summary>
        public string SnmpV1V2RWAccessStructure(string value)
        {
            var accessOption = string.Empty;

            // This body has no snmpV1V2Config wrapper, unlike the equivalent in
            // PipelineStepSnmpV1V2ConfigCdm.
            var communityName = new ReadCommunityName()
            { readOnlyCommunityName = value };
            return JsonConvert.SerializeObject(communityName);
        }
        /// <summary>
        /// This class is to the read community name authentication credentials
        /// 
        /// <para>
        /// Function:
        ///   PipelineStepReadCommunityNameCdm
        ///   <list type="bullet">
        ///      <item>
        ///         Description:
        ///          Avoid exceptions and return responses. Method must always be overridden in derived classes. 
        ///      </item>
        ///      <item>
        ///         Parameters:
        ///         <br />
        ///         stepResult -Response.
        ///       </item>
        ///      <item>
        ///         Returns:
        ///        Out stepResult
        ///       </item>
        ///    </list>
        ///  </para>
        ///  </summary>
        protected override bool Execute(out object stepResult)
        {
            var status = false;
            var valuetoReturn = string.Empty;
            object url = null;

            object resultvalue2 = null;
            var headers = new Dictionary<string, string>();

            Pipeline.Parameters?.TryGetValue("url", out url);
            Pipeline.Parameters?.TryGetValue("InputValue", out resultvalue2);
            // Unlike PipelineStepSetSnmpRWAccessTypeCdm, the last result is parsed without
            // ParsePCConnectedDeviceResponse, so it must already be plain JSON.
            var lastResult = (string)Pipeline.LastResult;
            var UrlItems = new List<string>();
            try
            {
                var result = string.Empty;
                // A null or empty last result, or one without network interfaces, is handled
                // like any other unreadable response.
                var rootObject = string.IsNullOrEmpty(lastResult) ? null : JsonConvert.DeserializeObject<Rootobject>(lastResult);
                if (rootObject?.networkInterfaces == null)
                {
                    throw new JsonSerializationException("Device response contains no network interfaces.");
                }
                var network = rootObject.networkInterfaces.ToList();

                network.ForEach(item =>
                {
                    item.links.ForEach(dd => {
                        if (dd.rel == "snmpv1v2Config")
                        {
                            UrlItems.Add(dd.href);
                        }
                    });
                });
                // A missing "InputValue" makes this throw. The same body is sent to every
                // candidate link.
                var SnmpRWAccessTypeResult = SnmpV1V2RWAccessStructure(resultvalue2.ToString());
                var priorResult = Pipeline.Result;
                var priorReason = Pipeline.ResultReason;
                foreach (string Url in UrlItems)
                {
                    // The first link that accepts the write ends the attempts. Later links are
                    // skipped.
                    if (!status)
                    {
                        status = GetCommunityNameSetMethod(Url, SnmpRWAccessTypeResult);
                        if (status)
                        {
                            Pipeline.Result = priorResult;
                            Pipeline.ResultReason = priorReason;
                        }
                    }
                }
            }
            catch (JsonException jex)
            {
                Pipeline.Result = Message.McoResultCode.Failed;
                Pipeline.ResultReason = Message.McoResultReason.DeviceError;
                string errorMessage = string.Format(@"PipelineStep {0} : {1}", Pipeline.ExecuteNextOrderNumber, (jex.InnerException != null ? jex.InnerException.Message : jex.Message));
                PipelineStep.Log.Debug(errorMessage);
                stepResult = valuetoReturn;
                AddResultDetails("Handling JsonSerializationException for PipelineStepReadCommunityNameCdm");
                return false;
            }
           
           
            
            // On success the step result is the community name that was requested.
            stepResult = resultvalue2;
            return status;
        }
        /// <summary>
        /// This class is to the read community name authentication credentials
        /// 
        /// <para>
        /// Function:
        ///   GetCommunityNameSetMethod(string url, string result)
        ///   <list type="bullet">
        ///      <item>
        ///         Description:
        ///          This is method to send the url message
        ///      </item>
        ///      <item>
        ///         Parameters:
        ///         <br />
        ///         url-Url to send the message
        ///       </item>
        ///        <item>
        ///         Parameters:
        ///         <br />
        ///         result-value
        ///       </item>
        ///      <item>
        ///         Returns:
        ///        Bool value.
        ///       </item>
        ///    </list>
        ///  </para>
        ///  </summary>
        public bool GetCommunityNameSetMethod(string url, string result)
        {
            
            try
            {
                var errorMessage = string.Empty;
                object value = null;
                Pipeline.Parameters?.TryGetValue("InputValue", out value);

                // Success means only that the write did not throw. The device is not read back.
                var statusMessage = XmlRest.SetRawData(Pipeline, url, result).Content;
                // These global-variable adds are inside the try but outside the network catch. A
                // duplicate key here throws and escapes the method.
                Pipeline.GlobalVariables.Add("global_snmpv3status", "True");
                //storing the value set by the user to the new global variable for future mco executions
                Pipeline.GlobalVariables.Add("global_snmpGetCommunityName", value.ToString());
            }
            catch (EapNetworkLib.EapNetworkException ex)
            {
                string exceptSummary = "exception type=" + ex.GetType().Name + ", message=" + ex.Message;
                exceptSummary = ex.InnerException != null ? exceptSummary + " InnerException= " + ex.InnerException.Message : exceptSummary;
                // BadRequest and NotFound return false so that Execute tries the next link. Other
                // network errors rethrow with their stack trace reset.
                if (exceptSummary.Contains("BadRequest") || exceptSummary.Contains("NotFound"))
                {
                    PipelineStep.Log.Info("The details of the error occured for PipelineStepReadCommunityNameCdm : exception type=" + ex.GetType().Name + ", exception message=" + ex.Message);
                    AddResultDetails(exceptSummary);
                    AddResultDetails(String.Format("Bad Request {0}", Pipeline.ConfigItemRequest.Value));
                    Pipeline.Result = Message.McoResultCode.Failed;
                    Pipeline.ResultReason = Message.McoResultReason.InvalidInput;

                    return false;
                }
                else
                {
                    throw ex;
                }
            }
            return true;
        }
    }
}
