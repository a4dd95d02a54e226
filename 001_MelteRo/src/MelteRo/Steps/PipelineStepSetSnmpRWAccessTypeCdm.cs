using MelteRo.Pipes;
using static MelteRo.Steps.Cdm.Snmp;
using log4net;
using log4net.Config;
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;
using System.Linq;

using Newtonsoft.Json;
using Message = McoTranslation.Message;

namespace MelteRo.Steps
{
    /// <summary>
    /// This class is to get the authentication credentials
    /// 
    /// <para>
    /// Function:
    ///   SnmpV1V2RWAccessStructure(string value)
    ///   <list type="bullet">
    ///      <item>
    ///         Description:
    ///         To give structure for authentication.
    ///      </item>
    ///      <item>
    ///         Parameters:
    ///         <br />
    ///         string value - Value to assign
    ///       </item>
    ///      <item>
    ///         Returns:
    ///        Authentication credentials.
    ///       </item>
    ///    </list>
    ///  </para>
    ///  </summary>
    internal class PipelineStepSetSnmpRWAccessTypeCdm : PipelineStep
    {
        /// <summary>
        /// Holds the device's current settings from SnmpV1V2RWAccessStructure. Values falls back to
        /// it for "disable" and for unknown input, and reads null there when nothing was parsed.
        /// </summary>
        MelteRo.Steps.Cdm.Snmp.Snmpv1v2 result;
        /// <summary>
        /// This class is to get the authentication credentials
        ///  
        /// <para>
        /// Function:
        ///   SnmpV1V2RWAccessStructure(string response, string Snmpv1v2)
        ///   <list type="bullet">
        ///      <item>
        ///         Description:
        ///         To call method to give structure for authentication.
        ///      </item>
        ///      <item>
        ///         Parameters:
        ///         <br />
        ///         string response - response from printer
        ///       </item>
        ///      <item>
        ///         string Snmpv1v2 -Input Value
        ///       </item>
        ///      <item>
        ///         Returns:
        ///        Authentication credentials.
        ///       </item>
        ///    </list>
        ///  </para>
        ///  </summary>
        public string SnmpV1V2RWAccessStructure(string response, string Snmpv1v2)
        {
            string dumyvalue = "";
			// Execute's first call passes an empty response, and deserializing an empty string
			// yields null. In that case result is null and the null-conditional reads in Values
			// give null. Each set calls again with the URL's current settings.
			result = JsonConvert.DeserializeObject<Snmpv1v2>(response);
			string snmpv1v2Enabled = string.Empty;
            
			// The access option and the enabled flag both come from the same input mapping, so the
			// request body and the later verification stay consistent.
			string accessoption = Values(Snmpv1v2, out snmpv1v2Enabled);

            var value = new Snmpv1v2RW() { snmpv1v2Enabled = snmpv1v2Enabled, accessOption = accessoption };
            return JsonConvert.SerializeObject(value);
        }
        /// <summary>
        /// This class is to get the authentication credentials
        /// <para>
        /// Function:
        ///   Values(string Snmpv1v2,out string snmpv1v2Enabled)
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
        ///         string Snmpv1v2 -Input Value
        ///       </item>
        ///      <item>
        ///         Returns:
        ///        Authentication credentials.
        ///       </item>
        ///    </list>
        ///  </para>
        /// </summary>
        public string Values(string Snmpv1v2, out string snmpv1v2Enabled)
        {
            // Stays empty for unknown or null input, so the request body then carries an empty
            // accessOption.
            string accessoption = string.Empty;
            
            if (Snmpv1v2 != null)
            {
                switch (Snmpv1v2)
                {
                    case "read":
                        accessoption = "readOnly";
                        snmpv1v2Enabled = "true";
                        break;
                    case "readwrite":
                        accessoption = "readWrite";
                        snmpv1v2Enabled = "true";
                        break;
                    case "disable":
                        // Disabling keeps whatever access option the device already had, so only
                        // the enabled flag changes to "false".
                        accessoption = result?.accessOption;
                        snmpv1v2Enabled = "false";
                        break;
                    default:
                        // Unknown input sends the current enabled state back and changes no access
                        // option.
                        snmpv1v2Enabled = result?.snmpv1v2Enabled;
                        break;
                }
            }
            else
            {
                snmpv1v2Enabled = result?.snmpv1v2Enabled;
            }
            return accessoption;
        }

        /// <summary>
        /// This class is to get the authentication credentials
        /// 
        /// <para>
        /// Function:
        ///   Execute(out object stepResult)
        ///   <list type="bullet">
        ///      <item>
        ///         Description:
        ///         To get authentication credentials.
        ///      </item>
        ///      <item>
        ///         Parameters:
        ///         <br />
        ///         out stepResult
        ///       </item>
        ///      <item>
        ///         Returns:
        ///        Return boolean value.
        ///       </item>
        ///    </list>
        ///  </para>
        ///  </summary>
        protected override bool Execute(out object stepResult)
        {
            // Stays empty on every path, so stepResult is always an empty string from this step.
            string response = "";
            object value = null;
            var isValue = false;
            var triedUrl = string.Empty;
            // The null-conditional skips the lookup when Parameters is null. value then stays
            // null, and value.ToString() below throws.
            Pipeline.Parameters?.TryGetValue("InputValue", out value);
            var lastResult = (string)Pipeline.LastResult;
            var UrlItems = new List<string>();
            try
            {
                // The raw last result is unwrapped before parsing, and it must hold a
                // networkInterfaces list with links.
                lastResult = Pipeline.ParsePCConnectedDeviceResponse(lastResult);
                var rootObject = JsonConvert.DeserializeObject<Rootobject>(lastResult);
                var network = rootObject.networkInterfaces.ToList();
                
                network.ForEach(item => 
                {
                    item.links.ForEach(dd=> {
                        // Only links with the rel "snmpv1v2Config" are targets. Several interfaces
                        // can each contribute one, in interface order.
                        if(dd.rel == "snmpv1v2Config") {
                         UrlItems.Add(dd.href) ;
                        }
                    });
                });
                // An initial request body is built here. Each set rebuilds it from that URL's
                // current settings.
                var SnmpRWAccessTypeResult = SnmpV1V2RWAccessStructure(response, value.ToString());
                
                foreach (string Url in UrlItems)
                {
                    triedUrl = Url;
                    // Stops trying further URLs after the first one that is both set and verified.
                    // A URL that sets but fails verification lets the next one be tried.
                    if (!isValue)
                    {
                        isValue = SetSnmpRwAccessType(Url, SnmpRWAccessTypeResult);
                        if (isValue)
                        {
                            // Verification runs only after a set that did not hit a BadRequest or
                            // NotFound error.
                            isValue = VerifyMethod(triedUrl, value.ToString());
                        }
                    }
                }
                // Read-write clears the read-only flag only when verification succeeded. The
                // "disable" and "read" flags below are recorded whatever the outcome.
                if((string)value == "readwrite" && isValue)
                {
                    Pipeline.DeviceResponse.AuthenticationResponses.SnmpV1ReadOnlyMode = false;
                }
                if ((string)value == "disable")
                {
                    Pipeline.DeviceResponse.AuthenticationResponses.SnmpV1ReadOnlyMode = false;
                    Pipeline.DeviceResponse.AuthenticationResponses.SnmpV1ReadResponse = CredentialAuthenticationResponse.Disabled;
                    Pipeline.DeviceResponse.AuthenticationResponses.SnmpV1ReadWriteReadResponse = CredentialAuthenticationResponse.Disabled;
                    Pipeline.DeviceResponse.AuthenticationResponses.SnmpV1ReadWriteWriteResponse = CredentialAuthenticationResponse.Disabled;
                }
                if ((string)value == "read")
                {
                    Pipeline.DeviceResponse.AuthenticationResponses.SnmpV1ReadOnlyMode = true;
                    Pipeline.DeviceResponse.AuthenticationResponses.SnmpV1ReadWriteWriteResponse = CredentialAuthenticationResponse.Disabled;
                }
            }
            catch (JsonSerializationException jex)
            {
                Pipeline.Result = Message.McoResultCode.Failed;
                Pipeline.ResultReason = Message.McoResultReason.DeviceError;
                string errorMessage = string.Format(@"PipelineStep {0} : {1}", Pipeline.ExecuteNextOrderNumber, (jex.InnerException != null ? jex.InnerException.Message : jex.Message));
                PipelineStep.Log.Debug(errorMessage);
                stepResult = response;
                AddResultDetails("Handling JsonSerializationException for PipelineStepSetSnmpRWAccessTypeCdm");
                return false;
            }
            catch(EapNetworkLib.EapNetworkException e)
            {
                string exceptSummary = "exception type=" + e.GetType().Name + ", message=" + e.Message;
                exceptSummary = e.InnerException != null ? exceptSummary + " InnerException= " + e.InnerException.Message : exceptSummary;

                PipelineStep.Log.Error("The details of the error occured for PipelineStepSetSnmpRWAccessTypeCdm : exception type=" + e.GetType().Name + ", exception message=" + e.Message);
                AddResultDetails(exceptSummary);

                // Only a 400 response is reported as invalid input. Every other network error is
                // rethrown to the pipeline.
                if (exceptSummary.Contains("400 Bad Request"))
                {
                    AddResultDetails(String.Format("Bad Request {0}", Pipeline.ConfigItemRequest.Value));
                    Pipeline.Result = Message.McoResultCode.Failed;
                    Pipeline.ResultReason = Message.McoResultReason.InvalidInput;
                    stepResult = response;

                    return false;
                }
                throw;
            }

            
           
            stepResult = response;
            // Records the requested mode for later steps. This is reached only when no exception
            // was thrown, even if no URL was verified.
            Pipeline.ConfigItemRequest.Value = value;
            return true;           
        }

        /// <summary>
        /// This class is to get the authentication credentials
        /// <para>
        /// Function:
        ///   SetSnmpRwAccessType(string url, string result)
        ///   <list type="bullet">
        ///      <item>
        ///         Description:
        ///         To set authentication credentials.
        ///      </item>
        ///      <item>
        ///         Parameters:
        ///         <br />
        ///         string url - Url
        ///       </item>
        ///     <item>
        ///         Parameters:
        ///         <br />
        ///         string result-Value to get
        ///       </item>
        ///      <item>
        ///         Returns:
        ///        Authentication credentials.
        ///       </item>
        ///    </list>
        ///  </para>
        ///  </summary>
        public bool SetSnmpRwAccessType(string url, string result)
        {
           
                try
                {
                    var response = string.Empty;
                    object value = null;
                    Pipeline.Parameters?.TryGetValue("InputValue", out value);

                // The GET result is read before writing and the body is rebuilt from it. Any network
                // error from it ends the attempt the same way a failed set does.
                response = NetworkManager.GetRawData(Pipeline, url).Content;
                result = SnmpV1V2RWAccessStructure(Pipeline.ParsePCConnectedDeviceResponse(response), value.ToString());
                var value2 = NetworkManager.SetRawData(Pipeline, url, result).Content;
            }
                catch (EapNetworkLib.EapNetworkException ex)
                {
                    string exceptSummary = "exception type=" + ex.GetType().Name + ", message=" + ex.Message;
                    exceptSummary = ex.InnerException != null ? exceptSummary + " InnerException= " + ex.InnerException.Message : exceptSummary;
                    // BadRequest and NotFound count as a failure on this URL and return false, so
                    // Execute moves on to the next link. Other errors propagate.
                    if (exceptSummary.Contains("BadRequest") || exceptSummary.Contains("NotFound"))
                    {
                    PipelineStep.Log.Info("The details of the error occured for PipelineStepSetSnmpRWAccessTypeCdm : exception type=" + ex.GetType().Name + ", exception message=" + ex.Message);
                    AddResultDetails(exceptSummary);
                        AddResultDetails(String.Format("Bad Request {0}", Pipeline.ConfigItemRequest.Value));
                        Pipeline.Result = Message.McoResultCode.Failed;
                        Pipeline.ResultReason = Message.McoResultReason.InvalidInput;
                    

                    return false;
                    }
                    else
                    {
                        // `throw ex` resets the stack trace to this line.
                        throw ex;
                    }
                }
                
                  
            
            return true;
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
            // Starts pessimistic, so a mismatch leaves the pipeline marked as a set/verify
            // failure.
            Pipeline.Result = Message.McoResultCode.Failed;
            Pipeline.ResultReason = Message.McoResultReason.SetVerifyFailed;

            var isSet = false;


            var snmpv1v2Enabled = string.Empty;
            // Rebuilds the expected values from the same input mapping used for the set, so the
            // comparison matches what was sent.
            var result = Values(value, out snmpv1v2Enabled);
            var networkresult = NetworkManager.GetRawData(Pipeline, url).Content;
            networkresult = Pipeline.ParsePCConnectedDeviceResponse(networkresult);
            var jsonobject = JsonConvert.DeserializeObject<Snmpv1v2>(networkresult);
            // Both the enabled flag and the access option must match the device readback,
            // including when the mode is "disable".
            if (jsonobject.snmpv1v2Enabled == snmpv1v2Enabled && jsonobject.accessOption == result)
            {
                Pipeline.Result = Message.McoResultCode.Success;
                Pipeline.ResultReason = Message.McoResultReason.None;
                isSet = true;
            }

            return isSet;
        }
    }
}
