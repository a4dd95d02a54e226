/*
 * Reads or changes whether a device accepts the SNMP community "public", with Operand choosing the
 * action. "Get" probes the device with an SNMP GET as "public" and returns the text "True" or
 * "False" without posting anything. "Set" takes the wanted state from Pipeline.LastResult as
 * "True" or "False" and compares it with the probe result and an SNMP write. When they differ, it
 * builds a form body of numbered clear and add commands and posts it to the "url" parameter
 * through NetworkManager.SetRawData. The reply text sets Pipeline.Result and ResultReason, and the
 * catch block maps exceptions from the network calls to a reason.
 */
using System.Text;
using Newtonsoft.Json;
using EapNetworkLib;
using McoTranslation.Message;

namespace MelteRo.Steps
{
    class PipelineStepGetCommunityNameEnabledSamsung : PipelineStep
    {
        /// <summary>
        /// "Get" returns before the shared post below. "Set" either returns early when the device
        /// already matches, or falls through to the post and reply handling. After a successful
        /// post the step result is LastResult, the wanted state.
        /// </summary>
        protected override bool Execute(out object stepResult)
        {
            // Operand picks the branch, so a null Operand is rejected before any network traffic.
            // Pipeline.Result is left unchanged here, unlike in the url check below.
            if (Operand == null)
            {
                //Invalid input
                stepResult = "";
                var error = $"PipelineStep Prepend operand is null.  An operand to compare against must be provided.  Input Validation failed.";
                Log.Error(error);
                AddResultDetails(error);
                return false;
            }

            try
            {
                object objUrl, objUriScheme;
                string responseData = null;
                string xmlPostData = null;
                // TryGetValue leaves objUrl or objUriScheme null when the key is absent, so
                // ToString throws. The catch block reports that NullReferenceException as Unknown,
                // not InvalidInput, so the IsNullOrEmpty check only rejects values that are
                // present but empty.
                Pipeline.Parameters.TryGetValue("url", out objUrl);
                string url = objUrl.ToString();
                Pipeline.Parameters.TryGetValue("scheme", out objUriScheme);
                string uriScheme = objUriScheme.ToString();

                if (string.IsNullOrEmpty(url)
                    || string.IsNullOrEmpty(uriScheme))
                {
                    stepResult = string.Empty;
                    // Setting Pipeline result code to Failed and appending error info and exiting.
                    //Could not determine valid URL
                    Pipeline.Result = McoResultCode.Failed;
                    Pipeline.ResultReason = McoResultReason.InvalidInput;
                    AddResultDetails($"Could not find valid url or uriScheme.Invalid input in PipelineStepSetSnmpV1V2CredentialsSamsung");
                    return false;
                }

                // Captured before any probe so the pipeline's own names are used in the command
                // body and can be written back after a successful post.
                string getCommunityname = Pipeline.Access.Credentials.SnmpGetCommunityName;
                string setCommunityname = Pipeline.Access.Credentials.SnmpSetCommunityName;
                StringBuilder stringBuilder = new StringBuilder();

                // Only the exact, case-sensitive texts "Get" and "Set" are handled; any other
                // Operand skips both blocks and reaches the post with an empty body.
                if (string.Equals(Operand, "Get"))
                {
                    string result = null;
                    bool securitycommunity = GetCommunityNameEnabled();
                    if (securitycommunity)
                    {
                        result = bool.TrueString;
                    }
                    else if (!securitycommunity)
                    {
                        result = bool.FalseString;
                    }
                    // bool.TrueString and bool.FalseString are "True" and "False", the same texts
                    // the Set branch compares LastResult against.
                    stepResult = result;
                    return true;
                }
                if (string.Equals(Operand, "Set"))
                {
                    if (Pipeline.LastResult == null)
                    {
                        //Invalid input
                        stepResult = "";
                        var error = $"pipeline.LastResult is null.  Previous pipeline step probably failed.  Input Validation failed.";
                        Log.Error(error);
                        AddResultDetails(error);
                        return false;
                    }

                    string value = Pipeline.LastResult.ToString();
                    // Both probes run before the decision, so the SNMP write inside
                    // SetCommunityNameEnabled reaches the device on every Set, including when the
                    // state already matches and the step returns early.
                    bool commuityV2SetByUser = GetCommunityNameEnabled();
                    bool currenCommunityContainPublic = SetCommunityNameEnabled();
                    {
                        // Probe true with "True", or probe false with "False" and a successful
                        // write, needs no post, and LastResult is returned as is. Probe true with
                        // "False", or probe false with "False" and a failed write, rebuilds the
                        // table without "public". Probe false with "True" adds "public". Any other
                        // LastResult text leaves the body empty.
                        if ((commuityV2SetByUser && value == "True") || ((!commuityV2SetByUser && value == "False") && currenCommunityContainPublic))
                        {
                            stepResult = value;
                            return true;
                        }
                        else if ((commuityV2SetByUser && value == "False") || ((!commuityV2SetByUser && value == "False") && (!currenCommunityContainPublic)))
                        {
                            // With one name for both roles, a single add with permission 3 is
                            // sent. Otherwise the read name gets 1 and the write name 3, the
                            // values the access-type step uses for its read and readwrite modes.
                            // Example: names "ro" and "rw" give
                            // ncmd=3&cmd1=clear&name1=&permission1=&cmd2=add&name2=ro&permission2=1&cmd3=add&name3=rw&permission3=3.
                            // Names are appended without encoding.
                            if (getCommunityname == setCommunityname)
                            {
                                stringBuilder.Append("ncmd=2" +
                                    "&cmd1=clear" +
                                    "&name1=" +
                                    "&permission1=" +
                                    "&cmd2=add" +
                                    "&name2=" + getCommunityname + "" +
                                    "&permission2=3");
                            }
                            else
                            {
                                stringBuilder.Append("ncmd=3" +
                                    "&cmd1=clear" +
                                    "&name1=" +
                                    "&permission1=" +
                                    "&cmd2=add" +
                                    "&name2=" + getCommunityname + "" +
                                    "&permission2=1" +
                                    "&cmd3=add" +
                                    "&name3=" + setCommunityname + "" +
                                    "&permission3=3");
                            }

                        }
                        else if ((!commuityV2SetByUser && value == "True") || (!commuityV2SetByUser && value == "True" && !currenCommunityContainPublic))
                        {
                            // No clear command is sent, so existing entries stay and "public" is
                            // added alongside them with permission 3.
                            stringBuilder.Append("ncmd=1" +
                                "&cmd1=add" +
                                "&name1=public" +
                                "&permission1=3");
                        }
                    }
                }
                // Reached by Set when a body was built, and also with an empty body for an
                // unmatched Operand or state.
                xmlPostData = stringBuilder.ToString();
                responseData = NetworkManager.SetRawData(Pipeline, url, xmlPostData).Content;
                // Replies are matched by substring. "success" is checked first, so it wins even if
                // "fail" also appears; "fail" without "E1" falls to the Unknown branch.
                if (responseData.Contains("success"))
                {
                    Pipeline.Result = McoResultCode.Success;
                    Pipeline.ResultReason = McoResultReason.None;
                    // Writes back the names captured at the start of the step.
                    Pipeline.Access.Credentials.SnmpGetCommunityName = getCommunityname;
                    Pipeline.Access.Credentials.SnmpSetCommunityName = setCommunityname;
                }
                else if (responseData.Contains("fail") && responseData.Contains("E1"))
                {
                    Pipeline.Result = McoResultCode.Failed;
                    Pipeline.ResultReason = McoResultReason.NoRoomForAddingSNMP;
                    stepResult = string.Empty;
                    AddResultDetails("Failed to set requested community name");
                    return false;
                }
                else
                {
                    Pipeline.Result = McoResultCode.Failed;
                    Pipeline.ResultReason = McoResultReason.Unknown;
                    stepResult = Pipeline.LastResult.ToString();
                    AddResultDetails("Failed to set requested community name");
                    return false;
                }
            }
            catch (System.Exception ex)
            {
                // Failures are classified by message text. A connection refusal, in the message or
                // in an inner EapWebException's Reason, becomes HTTPSDisabled; "Unauthorized"
                // becomes HttpAuthorizationFailed; anything else, including a missing parameter,
                // is Unknown.
                string exceptionDetails = ex.Message;
                Pipeline.Result = McoResultCode.Failed;
                if (exceptionDetails.Contains("Unable to connect to the remote server") || (ex?.InnerException as EapWebException)?.Reason?.Contains("Unable to connect to the remote server") == true)
                {
                    Pipeline.ResultReason = McoResultReason.HTTPSDisabled;
                    AddResultDetails($"PipelineStep {Pipeline.ExecuteNextOrderNumber} : {(ex.InnerException != null ? ex.InnerException.Message : ex.Message)}");
                }
                else if (exceptionDetails.Contains("Unauthorized"))
                {
                    Pipeline.ResultReason = McoResultReason.HttpAuthorizationFailed;
                    AddResultDetails($"PipelineStep {Pipeline.ExecuteNextOrderNumber} : {(ex.InnerException != null ? ex.InnerException.Message : ex.Message)}");
                }
                else
                {
                    Pipeline.ResultReason = McoResultReason.Unknown;
                    AddResultDetails($"PipelineStep {Pipeline.ExecuteNextOrderNumber} : {(ex.InnerException != null ? ex.InnerException.Message : ex.Message)}");
                }
                // The Get path never checks LastResult, so it may be null here; the fallback then
                // yields an empty string.
                stepResult = Pipeline.LastResult?.ToString() ?? string.Empty;
                return false;
            }

            // Reached only after a reply containing "success".
            stepResult = Pipeline.LastResult.ToString();
            return true;
        }

        /// <summary>
        /// Returns true when the SNMP integer write of "2" to the enterprise OID and the following
        /// SnmpWriteBackCache call both finish without throwing, and false on any exception. It
        /// uses whatever community names the pipeline currently holds and changes no credentials.
        /// </summary>
        private bool SetCommunityNameEnabled()
        {
            try
            {
                string eProtocol = "2";
                int networkInterfaceAddress = 4;
                bool addressableWriteOnly = true;
                NetworkManager.SetSnmpValue(Pipeline, "1.3.6.1.4.1.236.11.5.11.53.51.18.4.1.0", "Integer", eProtocol, false, addressableWriteOnly, networkInterfaceAddress);
                DeviceAddress deviceAddress = new DeviceAddress
                {
                    HostAddress = Pipeline.Access.Address
                };
                NetworkManager.SnmpWriteBackCache(deviceAddress);
            }
            catch (System.Exception ex)
            {
                Log.Debug("Given SetCommunityname is not set on the devicesrc=SetSnmpV1V2AccessType, method=SetCommunityNameEnabled, address={Pipeline.Access.Address}");
                return false;
            }
            return true;
        }
        /// <summary>
        /// Returns true when a GET of sysName (.1.3.6.1.2.1.1.5.0) succeeds with "public" as both
        /// community names, and false when it throws. The three credential fields are saved first
        /// and restored in finally, which runs on both the return and the catch path, so callers
        /// keep their own credentials.
        /// </summary>
        private bool GetCommunityNameEnabled()
        {
            string snmpGetCommunityName = Pipeline.Access.Credentials.SnmpGetCommunityName;
            string snmpSetCommunityName = Pipeline.Access.Credentials.SnmpSetCommunityName;
            string snmpV3Username = Pipeline.Access.Credentials.SnmpV3Username;

            try
            {
                Pipeline.Access.Credentials.SnmpGetCommunityName = "public";
                Pipeline.Access.Credentials.SnmpSetCommunityName = "public";


                // remove v3 credentials from read request, when public/community has been set , device GET request is failing , 
                // as device tries to authenticate via V3 (configured already) ignoring ( likely processing group ) community name"
                if ((Pipeline.ConfigItemRequest.XFormType.ToString().Equals("Get")) && Pipeline.Access.Credentials.HasSnmpV3Credentials)
                {
                    Pipeline.Access.Credentials.SnmpV3Username = string.Empty;
                }

                NetworkManager.GetSnmpValue(Pipeline, ".1.3.6.1.2.1.1.5.0", "OctetString");
            }
            catch (System.Exception ex)
            {
                Log.Debug("Given GetCommunityname is not set on the devicesrc=GetCommunityNameEnabledSamsung, method=GetCommunityNameEnabled, address={Pipeline.Access.Address}");
                return false;
            }
            finally
            {
                Log.Debug("Changing the SnmpGetCommunityName and SnmpSetCommunityName back to the value provided in credential request");
                Pipeline.Access.Credentials.SnmpGetCommunityName = snmpGetCommunityName;
                Pipeline.Access.Credentials.SnmpSetCommunityName = snmpSetCommunityName;
                Pipeline.Access.Credentials.SnmpV3Username = snmpV3Username;
            }
            return true;

        }
    }
}
