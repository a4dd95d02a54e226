/*
 * Applies SNMP v1/v2 settings to a device through one step class, choosing its work from Operand:
 * set the access type, read a community name over SNMP, or write a new community name. Access-type
 * changes run a read, write and re-read cycle over the same URL. The read fills the shared
 * snmpV1V2Response field, and Values later uses it to keep the device's current settings where the
 * input does not choose them. The write and the re-read go through XmlRest, while community-name
 * reads go through SnmpManager. Results are reported through the return value,
 * Pipeline.Result/ResultReason, ConditionCode and result details.
 */
using MelteRo.Pipes;
using System;
using EapNetworkLib;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using static MelteRo.Steps.Cdm.Snmp;
using Message = McoTranslation.Message;

namespace MelteRo.Steps
{
    /// <summary>
    /// This class is to the authentication credentials
    /// 
    /// <para>
    /// Function:
    ///   SnmpV1V2ConfigCdm()
    ///   <list type="bullet">
    ///      <item>
    ///         Description:
    ///         To get the authentication credentials.
    ///      </item>
    ///      <item>
    ///         Parameters:
    ///         <br />
    ///         Empty
    ///       </item>
    ///      <item>
    ///         Returns:
    ///        Snmp authentication credentials.
    ///       </item>
    ///    </list>
    ///  </para>
    ///  </summary>
    internal class PipelineStepSnmpV1V2ConfigCdm : PipelineStep
    {
        /// <summary>
        /// Operand names matched by Execute and by the helper methods. Each Set operand writes a
        /// name, and each plain name operand reads one over SNMP.
        /// </summary>
        private const string SnmpRwAccessType = "SnmpRwAccessType";
        private const string ReadCommunityName = "ReadCommunityName";
        private const string ReadCommunityNameSet = "ReadCommunityNameSet";
        private const string ReadWriteCommunityName = "ReadWriteCommunityName";
        private const string ReadWriteCommunityNameSet = "ReadWriteCommunityNameSet";

        /// <summary>
        /// Holds the device's snmpV1V2Config as read by SetSnmpRwAccessType. Values and
        /// VerifyMethod read it without a null check, so it must be filled before either of them
        /// runs for "disable" or an unlisted input.
        /// </summary>
        private SnmpV1V2rwCdm snmpV1V2Response;
        private INetworkManagerXmlRest xmlRest;
        private INetworkManagerSnmp snmpManager;

        /// <summary>
        /// Uses the injected client when one was assigned, and otherwise the step's own
        /// NetworkManager. This lets a caller replace the REST transport without changing the step.
        /// </summary>
        internal INetworkManagerXmlRest XmlRest
        {
            private get { return xmlRest ?? NetworkManager; }
            set { xmlRest = value; }
        }

        /// <summary>
        /// Falls back to the shared NetworkManager.Instance when no SNMP manager was injected.
        /// </summary>
        internal INetworkManagerSnmp SnmpManager
        {
            private get { return snmpManager ?? MelteRo.Pipes.NetworkManager.Instance; }
            set { snmpManager = value; }
        }

        /// <summary>
        /// This class is to the authentication credentials
        /// 
        /// <para>
        /// Function:
        ///   Execute(out object stepResult)
        ///   <list type="bullet">
        ///      <item>
        ///         Description:
        ///          Default Execute and overridable in derived classes. Always state brief description of function.
        ///      </item>
        ///      <item>
        ///         Parameters:
        ///         <br />
        ///         stepResult-Output value
        ///       </item>
        ///      <item>
        ///         Returns:
        ///        Bool value.
        ///       </item>
        ///    </list>
        ///  </para>
        ///  </summary>
        protected override bool Execute(out object stepResult)
        {
            stepResult = string.Empty;
            var status = false;

            // An Operand that matches none of the cases leaves status false and stepResult empty,
            // so the step reports failure without touching the device.
            switch (Operand)
            {
                case SnmpRwAccessType:
                    status = SetSnmpRwAccessType(out stepResult);
                    break;
                case ReadCommunityName:
                case ReadWriteCommunityName:
                    status = GetCommunityName(out stepResult);
                    break;
                case ReadCommunityNameSet:
                case ReadWriteCommunityNameSet:
                    status = ReadCommunityNameSetCdm(out stepResult);
                    break;
            }

            return status;
        }
        /// <summary>
        /// This class is to the authentication credentials
        /// 
        /// <para>
        /// Function:
        ///   SetSnmpRwAccessType(out object stepResult)
        ///   <list type="bullet">
        ///      <item>
        ///         Description:
        ///          To set the value and get authentication credentials.
        ///      </item>
        ///      <item>
        ///         Parameters:
        ///         <br />
        ///         stepResult-Output value
        ///       </item>
        ///      <item>
        ///         Returns:
        ///        Bool value.
        ///       </item>
        ///    </list>
        ///  </para>
        ///  </summary>
        public bool SetSnmpRwAccessType(out object stepResult)
        {
            var status = string.Empty;
            var accessOption = string.Empty;
            var snmpv1v2Enabled = string.Empty;
            var postValues = string.Empty;
            object value = null;
            var isValue = false;

            // Get value
            Pipeline.Parameters.TryGetValue("ValueToSet", out value);

            // URL
            Pipeline.Parameters.TryGetValue("url", out var urlResult);
            // The URL parameter names the snmpV1V2Config resource. The same URL is used for the
            // read, the write and the verifying read.
            var url = urlResult.ToString();

            try
            {
                // Reads the current configuration first, because "disable" and unlisted inputs
                // must carry over values the device already holds.
                var response = XmlRest.GetRawData(Pipeline, url).Content;
                response = Pipeline.ParsePCConnectedDeviceResponse(response);
                // Only the snmpV1V2Config object is kept. Text that is not JSON throws
                // JsonReaderException, which is handled below as a parse failure.
                var value1 = JObject.Parse(response).SelectToken("snmpV1V2Config").ToString();
                // Stores the pre-write settings in the shared field. VerifyMethod later compares
                // against expectations built from these same pre-write values.
                snmpV1V2Response = JsonConvert.DeserializeObject<SnmpV1V2rwCdm>(value1);

                // Example: for "read" the body becomes enabled "true" and accessOption "readOnly".
                // For "disable" with a current option of "readWrite", it becomes enabled "false"
                // and accessOption "readWrite".
                accessOption = Values(value.ToString(), out snmpv1v2Enabled);
                // set authentication value
                var SnmpV1V2rwCdm = new SnmpV1V2rwCdm() { enabled = snmpv1v2Enabled, accessOption = accessOption };
                // The device expects the settings nested under snmpV1V2Config, matching the shape
                // that VerifyMethod deserializes.
                var SnmpV1V2ConfigAccessType = new SnmpV1V2RwAccessType() { snmpV1V2Config = SnmpV1V2rwCdm };
                postValues = JsonConvert.SerializeObject(SnmpV1V2ConfigAccessType);
                // The content of the write response becomes stepResult. Success is decided only by
                // the verifying read that follows.
                status = XmlRest.SetRawData(Pipeline, url, postValues).Content;
                //   Set and get authentication credentials
                isValue = VerifyMethod(url, value.ToString());
            }
            catch (JsonReaderException jce)
            {

                // Malformed JSON from the device ends the step with false. Pipeline.Result is left
                // as it was, and only a log entry and a result detail are added.
                var errormessage = string.Format(@"PipelineStepSnmpV1V2ConfigCdm failed: {0}", jce);
                stepResult = "";
                PipelineStep.Log.Error(errormessage);
                AddResultDetails(" Caught exception while parsing json in PipelineStepSnmpV1V2ConfigCdm.");
                return false;
            }
            catch (EapNetworkLib.EapNetworkException e)
            {
                string exceptSummary = "exception type=" + e.GetType().Name + ", message=" + e.Message;
                exceptSummary = e.InnerException != null ? exceptSummary + " InnerException= " + e.InnerException.Message : exceptSummary;

                PipelineStep.Log.Error("The details of the error occured for PipelineStepSnmpV1V2ConfigCdm. : exception type=" + e.GetType().Name + ", exception message=" + e.Message);
                AddResultDetails(exceptSummary);

                // Only errors whose summary text contains "Bad Request" are turned into an
                // InvalidInput failure. This also covers errors raised by the verifying GET inside
                // VerifyMethod.
                if (exceptSummary.Contains("Bad Request"))
                {
                    AddResultDetails(string.Format("Bad Request-{0}", Pipeline.ConfigItemRequest.Value));
                    Pipeline.Result = Message.McoResultCode.Failed;
                    Pipeline.ResultReason = McoTranslation.Message.McoResultReason.InvalidInput;

                    stepResult = status;

                    return false;
                }

                // Other network errors propagate unchanged, with their stack trace kept, for the
                // pipeline to handle.
                throw;
            }

            stepResult = status;
            // The requested value is recorded as the item's value whenever no exception escaped,
            // even if verification returned false.
            Pipeline.ConfigItemRequest.Value = value;
            return isValue;
        }
        /// <summary>
        /// This class is to get the authentication credentials
        /// 
        /// <para>
        /// Function:
        ///   Values(string inputValue, out string snmpv1v2Enabled)
        ///   <list type="bullet">
        ///      <item>
        ///         Description:
        ///         To set authentication credentials.
        ///      </item>
        ///      <item>
        ///         Parameters:
        ///         <br />
        ///         out string snmpv1v2Enabled-to set authentication credentials
        ///       </item>
        ///      <item>
        ///         string inputValue -Input Value
        ///       </item>
        ///      <item>
        ///         Returns:
        ///        Authentication credentials.
        ///       </item>
        ///    </list>
        ///  </para>
        /// </summary>
        public string Values(string inputValue, out string snmpv1v2Enabled)
        {
            // Maps an input word to the accessOption and enabled strings the device uses. An
            // unlisted input returns an empty accessOption and keeps the current enabled state
            // from snmpV1V2Response.
            string accessOption = string.Empty;

            switch (inputValue)
            {
                case "read":
                    accessOption = "readOnly";
                    snmpv1v2Enabled = "true";
                    break;
                case "readwrite":
                    accessOption = "readWrite";
                    snmpv1v2Enabled = "true";
                    break;
                // Disabling keeps the device's existing access option and only sets enabled to
                // "false".
                case "disable":
                    accessOption = snmpV1V2Response.accessOption;
                    snmpv1v2Enabled = "false";
                    break;
                default:
                    snmpv1v2Enabled = snmpV1V2Response.enabled;
                    break;
            }
            return accessOption;
        }
        /// <summary>
        /// This class is to get the authentication credentials
        /// 
        /// <para>
        /// Function:
        ///   VerifyMethod(string url, string value)
        ///   <list type="bullet">
        ///      <item>
        ///         Description:
        ///         To verify the authentication credentials.
        ///      </item>
        ///      <item>
        ///         Parameters:
        ///         <br />
        ///         string url - Url
        ///       </item>
        ///     <item>
        ///         Parameters:
        ///         <br />
        ///         string value-Value to get
        ///       </item>
        ///      <item>
        ///         Returns:
        ///        Authentication credentials.
        ///       </item>
        ///    </list>
        ///  </para>
        ///  </summary>
        public bool VerifyMethod(string url, string value)
        {
            // The failure state is written up front, so any return other than a confirmed match
            // leaves SetVerifyFailed in place.
            Pipeline.Result = Message.McoResultCode.Failed;
            Pipeline.ResultReason = Message.McoResultReason.SetVerifyFailed;

            var isSet = false;


            var snmpv1v2Enabled = string.Empty;
            // Expected values are rebuilt with the same mapping that produced the write body, so
            // both sides of the comparison agree on their meaning.
            var result = Values(value, out snmpv1v2Enabled);
            var networkresult = XmlRest.GetRawData(Pipeline, url).Content;
            networkresult = Pipeline.ParsePCConnectedDeviceResponse(networkresult);
            // The full response is deserialized into the wrapper type, and its snmpV1V2Config
            // holds the values written back.
            var jsonobject = JsonConvert.DeserializeObject<SnmpV1V2RwAccessType>(networkresult);
            if (jsonobject.snmpV1V2Config.enabled == snmpv1v2Enabled)
            {
                // For "disable" only enabled == "false" is checked, because the access option was
                // carried over rather than chosen. Example: for "readwrite", the check needs
                // enabled "true" and accessOption "readWrite".
                if (((!value.Equals("disable") && jsonobject.snmpV1V2Config.accessOption == result)) || (value.Equals("disable")))
                {
                    Pipeline.Result = Message.McoResultCode.Success;
                    Pipeline.ResultReason = Message.McoResultReason.None;
                    isSet = true;
                }

            }

            return isSet;
        }
        /// <summary>
        /// This class is to the authentication credentials
        /// 
        /// <para>
        /// Function:
        ///   GetCommunityName(out object stepResult)
        ///   <list type="bullet">
        ///      <item>
        ///         Description:
        ///          To get the authentication credentials.
        ///      </item>
        ///      <item>
        ///         Parameters:
        ///         <br />
        ///         stepResult-Output value
        ///       </item>
        ///      <item>
        ///         Returns:
        ///        Bool value.
        ///       </item>
        ///    </list>
        ///  </para>
        ///  </summary>
        public bool GetCommunityName(out object stepResult)
        {
            Pipeline.Parameters.TryGetValue("oid", out var oidValue);
            Pipeline.Parameters.TryGetValue("oidtype", out var oidValueType);
            string oid = (string)oidValue;
            string oidType = (string)oidValueType;
            stepResult = string.Empty;
            NetLibDeviceCredentials creds = null;
            Pipeline.Parameters.TryGetValue("matchValue", out var matchValue);
            // A missing matchValue defaults the community name to "public". A value that is
            // present but not a string becomes null through the as-cast.
            var updatedMatchValue = matchValue == null ? "public" : matchValue as string;
            creds = new NetLibDeviceCredentials();
            try
            {
                // The credential field filled depends on the operand. For the read-write name, its
                // read status is also set to Reading before the query.
                switch (Operand)
                {
                    case ReadCommunityName:
                        creds.SnmpReadCommunityName = updatedMatchValue;
                        break;
                    case ReadWriteCommunityName:
                        creds.SnmpV1V2ReadWriteReadStatus = EapNetworkLib.NetLibDeviceCredentials.NetLibCredentialStatus.Reading;
                        creds.SnmpReadWriteCommunityName = updatedMatchValue;
                        break;
                }
                // Queries the given OID with the supplied credentials. The returned value becomes
                // stepResult.
                string snmpResult = SnmpManager.GetSnmpValue(Pipeline, oid, oidType, creds);
                // ConditionCode is false after a successful query and true after any error that is
                // ignored, which lets later steps branch on it.
                Pipeline.ConditionCode = false;
                stepResult = snmpResult;
            }
            catch (EapNetworkLib.EapSnmpOverHttpTimeoutException)
            {
                // SNMP-over-HTTP timeouts are swallowed only when the step is set to ignore
                // exceptions. Otherwise they are rethrown.
                if (IgnoreExceptions)
                {
                    stepResult = string.Empty;
                    Pipeline.ConditionCode = true;
                    Log.DebugFormat("  src=SnmpV1V2ConfigCdm, method=GetCommunityName, address=" + Pipeline.Access.Address + "PipelineStep #{0} SnmpV1V2ConfigCdm ignored SNMP over HTTP timeout.",
                        Pipeline.ExecuteNextOrderNumber);
                    return true;
                }
                else
                {
                    throw;
                }
            }
            catch (EapNetworkLib.EapSnmpOverWppNotSupportedException)
            {

                if (IgnoreExceptions)
                {
                    stepResult = string.Empty;
                    Pipeline.ConditionCode = true;
                    Log.DebugFormat("  src=SnmpV1V2ConfigCdm, method=Execute, address=" + Pipeline.Access.Address + "PipelineStep #{0} GetSnmp ignored SNMP over Wpp not supported.",
                        Pipeline.ExecuteNextOrderNumber);
                    return true;
                }
                else
                {
                    throw;
                }
            }
            catch (EapNetworkLib.EapSnmpTimeoutException ex)
            {
                // A plain SNMP timeout is always treated as handled. It records details, sets
                // ConditionCode and still returns true.
                stepResult = string.Empty;
                AddResultDetails("src= SnmpV1V2ConfigCdm, " + (ex.InnerException != null ? " with inner exception message=" + ex.InnerException.Message
                                                               : ex.Message != null ? " with exception message = " + ex.Message : string.Empty));
                Pipeline.ConditionCode = true;
                Log.DebugFormat("  src=SnmpV1V2ConfigCdm, method=GetCommunityName, address=" + Pipeline.Access.Address + "PipelineStep #{0} SnmpV1V2ConfigCdm raw ignored timeout due to Operand={1}.",
                    Pipeline.ExecuteNextOrderNumber, this.Operand);
                return true;
            }

            // Returns true on every path that does not rethrow, so callers must inspect
            // ConditionCode or stepResult to tell a read from an ignored failure.
            return true;
        }
        /// <summary>
        /// This class is to get the authentication credentials
        /// 
        /// <para>
        /// Function:
        ///   ReadCommunityNameSetCdm(out object stepResult)
        ///   <list type="bullet">
        ///      <item>
        ///         Description:
        ///         To set authentication credentials.
        ///      </item>
        ///      <item>
        ///         Parameters:
        ///         <br />
        ///         out object stepResult
        ///       </item>
        ///      <item>
        ///         Returns:
        ///        Authentication credentials.
        ///       </item>
        ///    </list>
        ///  </para>
        ///  </summary>
        public bool ReadCommunityNameSetCdm(out object stepResult)
        {
            string postValues = string.Empty;
            object value = null;
            var isValue = false;

            // Get value to set
            Pipeline.Parameters.TryGetValue("InputValue", out value);

            // URL
            Pipeline.Parameters.TryGetValue("url", out var urlResult);
            // InputValue supplies the name to write, and url supplies the resource it is written
            // to.
            var url = urlResult.ToString();

            try
            {
                // Operand check
                if (Operand.Equals(ReadCommunityNameSet))
                {
                    // Builds the read-only body. The operand decides which body is built, and an
                    // operand matching neither branch would post an empty string.
                    postValues = SnmpV1V2RWAccessStructure(value.ToString());
                }
                else if (Operand.Equals(ReadWriteCommunityNameSet))
                {
                    postValues = SnmpRWCommunityNameStructure(value.ToString());
                }

                var statusMessage = XmlRest.SetRawData(Pipeline, url, postValues).Content;
                // A write that returns without an exception counts as success. No verifying read
                // is made here.
                isValue = true;
                if (isValue)
                {
                    // These globals are set for later executions. The stored name key depends on
                    // the operand.
                    Pipeline.GlobalVariables.Add("global_snmpv3status", "True");
                    //storing the value set by the user to the global variable for future mco executions
                    if (Operand.Equals(ReadCommunityNameSet))
                    {
                        Pipeline.GlobalVariables.Add("global_snmpGetCommunityName", value.ToString());
                    }
                    else if (Operand.Equals(ReadWriteCommunityNameSet))
                    {
                        Pipeline.GlobalVariables.Add("global_snmpReadWriteCommunityName", value.ToString());
                    }
                }
            }
            catch (JsonReaderException jce)
            {

                var errormessage = string.Format(@"PipelineStepSnmpV1V2ConfigCdm failed: {0}", jce);
                stepResult = "";
                PipelineStep.Log.Error(errormessage);
                AddResultDetails(" Caught exception while parsing json in PipelineStepSnmpV1V2ConfigCdm.");
                return false;
            }
            catch (System.Exception e)
            {
                // Every exception type reaches this handler. Only text containing "Bad Request"
                // becomes an InvalidInput failure, and anything else is rethrown after logging.
                string exceptSummary = "exception type=" + e.GetType().Name + ", message=" + e.Message;
                exceptSummary = e.InnerException != null ? exceptSummary + " InnerException= " + e.InnerException.Message : exceptSummary;

                PipelineStep.Log.Error("The details of the error occured for PipelineStepSnmpV1V2ConfigCdm : exception type=" + e.GetType().Name + ", exception message=" + e.Message);
                AddResultDetails(exceptSummary);

                if (exceptSummary.Contains("Bad Request"))
                {
                    AddResultDetails(string.Format("Bad Request {0}", Pipeline.ConfigItemRequest.Value));
                    Pipeline.Result = Message.McoResultCode.Failed;
                    Pipeline.ResultReason = McoTranslation.Message.McoResultReason.InvalidInput;

                    stepResult = "";

                    return false;
                }
                throw;
            }


            // Community-name writes never return the device response as the step result.
            stepResult = "";

            return isValue;
        }

        public string SnmpV1V2RWAccessStructure(string value)
        {
            var accessOption = string.Empty;

            // Produces the read-only community-name body, with the set flag as the string "true",
            // nested under snmpV1V2Config.
            var communityNameValue = new ReadCommunityNameCdm()
            {
                readOnlyCommunityName = value,
                readOnlyCommunityNameSet = "true"
            };
            var readCommunityDetails = new SnmpReadCommunityName() { snmpV1V2Config = communityNameValue };
            return JsonConvert.SerializeObject(readCommunityDetails);
        }

        public string SnmpRWCommunityNameStructure(string value)
        {
            var accessOption = string.Empty;

            // Same layout as the read-only body, but for the write-only community name and its set
            // flag.
            var RWcommunityNameValue = new ReadWriteCommunityNameCdm()
            {
                writeOnlyCommunityName = value,
                writeOnlyCommunityNameSet = "true"
            };
            var RWCommunityDetails = new SnmpReadWriteCommunityName() { snmpV1V2Config = RWcommunityNameValue };

            return JsonConvert.SerializeObject(RWCommunityDetails);
        }
    }
}
