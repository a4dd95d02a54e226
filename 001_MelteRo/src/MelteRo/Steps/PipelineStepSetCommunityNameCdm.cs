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
    /// This class is use to set the Community Name.
    /// <para>
    /// Function:
    ///   Execute(out object stepResult)
    ///   <list type="bullet">
    ///      <item>
    ///         Description:
    ///         Sets the Community Name.
    ///      </item>
    ///      <item>
    ///         *out stepResult
    ///       </item>
    ///      <item>
    ///         Returns:
    ///         bool - true/false based on execution.
    ///       </item>
    ///    </list>
    ///  </para>
    /// </summary>
    internal class PipelineStepSetCommunityNameCdm : PipelineStep
    {
        private INetworkManagerXmlRest xmlRest;

        internal INetworkManagerXmlRest XmlRest
        {
            private get { return xmlRest ?? NetworkManager; }
            set { xmlRest = value; }
        }

        // Structure 
        public string SnmpV1V2RWAccessStructure(string value)
        {
            var accessOption = string.Empty;

            // This body is not wrapped in snmpV1V2Config and carries only writeOnlyCommunityName.
            var communityName = new SetCommunityName()
            { writeOnlyCommunityName = value };
            return JsonConvert.SerializeObject(communityName);
        }
        /// <summary>
        /// This class is to set the community name
        /// 
        /// <para>
        /// Function:
        ///   Execute(out object stepResult)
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
            var headers = new Dictionary<string, string>();

            object resultvalue2 = null;

            Pipeline.Parameters?.TryGetValue("url", out url);
            Pipeline.Parameters?.TryGetValue("InputValue", out resultvalue2);
            var lastResult = (string)Pipeline.LastResult;
            var UrlItems = new List<string>();
            try
            {
                var result = string.Empty;
                // The last result must be unwrapped JSON with networkInterfaces. A null result
                // throws outside the catch.
                var rootObject = JsonConvert.DeserializeObject<Rootobject>(lastResult);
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
                // Building the body requires "InputValue". If it is missing, this throws
                // NullReferenceException.
                var SnmpRWAccessTypeResult = SnmpV1V2RWAccessStructure(resultvalue2.ToString());
                var priorResult = Pipeline.Result;
                var priorReason = Pipeline.ResultReason;
                // Tries each snmpv1v2Config link until one write is accepted.
                foreach (string Url in UrlItems)
                {
                    if (!status)
                    {
                        status = SetCommunityNameSetMethod(Url, SnmpRWAccessTypeResult);
                        if (status)
                        {
                            Pipeline.Result = priorResult;
                            Pipeline.ResultReason = priorReason;
                        }
                    }
                }
            }
            catch (JsonSerializationException jex)
            {
                Pipeline.Result = Message.McoResultCode.Failed;
                Pipeline.ResultReason = Message.McoResultReason.DeviceError;
                string errorMessage = string.Format(@"PipelineStep {0} : {1}", Pipeline.ExecuteNextOrderNumber, (jex.InnerException != null ? jex.InnerException.Message : jex.Message));
                PipelineStep.Log.Debug(errorMessage);
                stepResult = valuetoReturn;
                AddResultDetails("Handling JsonSerializationException for PipelineStepSetCommunityNameCdm");
                return false;
            }
            // Returns the requested name as the step result even when every link failed. The bool
            // return carries the outcome.
            stepResult = resultvalue2;
            return status;
        }
        /// <summary>
        /// This class is to set the community name
        /// 
        /// <para>
        /// Function:
        ///   SetCommunityNameSetMethod(string url, string result)
        ///   <list type="bullet">
        ///      <item>
        ///         Description:
        ///          This method is used to set the Url for community name
        ///      </item>
        ///      <item>
        ///         Parameters:
        ///         <br />
        ///         url -url
        ///       </item>
        ///      <item>
        ///         Parameters:
        ///         <br />
        ///         result -result
        ///       </item>
        ///      <item>
        ///         Returns:
        ///        bool value
        ///       </item>
        ///    </list>
        ///  </para>
        ///  </summary>
        public bool SetCommunityNameSetMethod(string url, string result)
        {
            
            try
            {
                var errorMessage = string.Empty;
                object value = null;
                var verifyDictionary = new Dictionary<string, string>();

                Pipeline.Parameters?.TryGetValue("InputValue", out value);
                var statusMessage = XmlRest.SetRawData(Pipeline, url, result).Content;
                // "global_snmpv3status" is set by this and by the read-name step too. Running both
                // in one pipeline would hit a duplicate key if GlobalVariables rejects duplicates.
                Pipeline.GlobalVariables.Add("global_snmpv3status", "True");
                //storing the value set by the user to the new global variable for future mco executions
                Pipeline.GlobalVariables.Add("global_snmpReadWriteCommunityName", value.ToString());
            }
            catch (EapNetworkLib.EapNetworkException e)
            {
                string exceptSummary = "exception type=" + e.GetType().Name + ", message=" + e.Message;
                exceptSummary = e.InnerException != null ? exceptSummary + " InnerException= " + e.InnerException.Message : exceptSummary;

                PipelineStep.Log.Error("The details of the error occured for PipelineStepSetCommunityNameCdm : exception type=" + e.GetType().Name + ", exception message=" + e.Message);
                AddResultDetails(exceptSummary);
                // Only BadRequest and NotFound are turned into false so the next link can be
                // tried. Their summary is recorded twice, once above and once here.
                if (exceptSummary.Contains("BadRequest") || exceptSummary.Contains("NotFound"))
                {
                    PipelineStep.Log.Info("The details of the error occured for PipelineStepSetCommunityNameCdm : exception type=" + e.GetType().Name + ", exception message=" + e.Message);
                    AddResultDetails(exceptSummary);
                    AddResultDetails(String.Format("Bad Request {0}", Pipeline.ConfigItemRequest.Value));
                    Pipeline.Result = Message.McoResultCode.Failed;
                    Pipeline.ResultReason = Message.McoResultReason.InvalidInput;

                    return false;
                }
                else
                {
                    // `throw e` rethrows with the stack trace reset to this line.
                    throw e;
                }
            }
            return true;
        }
        
    }
}
