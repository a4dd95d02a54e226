/*
 * Sets a device's SNMP v1/v2 access mode, read from Pipeline.LastResult as "disable", "read" or
 * "readwrite", by posting numbered clear and add commands to the fixed path
 * /solution/snmpcommunity.cgi. Before the post it records the new mode in
 * Pipeline.DeviceResponse.AuthenticationResponses. After a "success" reply in read-write mode it
 * switches the pipeline to the "public" community. For "read" it first checks whether the device
 * answers a GET as "public" and keeps that name readable if so. Exceptions are mapped to result
 * reasons by message text.
 */
using System.Linq;
using System.Text;
using Newtonsoft.Json;
using EapNetworkLib;
using McoTranslation.Message;

namespace MelteRo.Steps
{
    class PipelineStepSetSnmpV1V2AccessType : PipelineStep
    {
        /// <summary>
        /// Returns the mode as step result on success. Every failure path, including the catch
        /// block, returns an empty result.
        /// </summary>
        protected override bool Execute(out object stepResult)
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

            try
            {
                object objUriScheme;
                string responseData = null;
                string xmlPostData = null;
                // The path is fixed, so the IsNullOrEmpty check below can only fail on the scheme.
                // A missing "scheme" key makes ToString throw instead, which the catch block
                // reports as Unknown.
                string url = "/solution/snmpcommunity.cgi";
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

                // Mode matching is exact and case-sensitive; any other text builds no commands,
                // changes no flags and still posts an empty body.
                string newAccessMode = Pipeline.LastResult.ToString();
                StringBuilder stringBuilder = new StringBuilder();
                string getCommunityname = Pipeline.Access.Credentials.SnmpGetCommunityName;
                string setCommunityname = Pipeline.Access.Credentials.SnmpSetCommunityName;

                // "disable" posts a single clear command, leaving the device's community table empty.
                if (newAccessMode.Equals("disable"))
                {
                    stringBuilder.Append("ncmd=1" +
                        "&cmd1=clear" +
                        "&name1=" +
                        "&permission1=");
                }
                else if (newAccessMode.Equals("read"))
                {
                    // Decides whether "public" stays in the table. Example with names "ro" and
                    // "rw" and a device that answers as "public":
                    // ncmd=4&cmd1=clear&name1=&permission1=&cmd2=add&name2=ro&permission2=1&cmd3=add&name3=rw&permission3=1&cmd4=add&name4=public&permission4=1.
                    // Every entry gets permission 1, and names are appended without encoding.
                    bool commuityV2SetByUser = GetCommunityNameEnabled();

                    if (!commuityV2SetByUser)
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
                            "&permission3=1");
                    }
                    // The two ifs test opposite values of the same flag, so exactly one body is
                    // appended.
                    if (commuityV2SetByUser)
                    {
                        stringBuilder.Append("ncmd=4" +
                            "&cmd1=clear" +
                            "&name1=" +
                            "&permission1=" +
                            "&cmd2=add" +
                            "&name2=" + getCommunityname + "" +
                            "&permission2=1" +
                            "&cmd3=add" +
                            "&name3=" + setCommunityname + "" +
                            "&permission3=1" +
                            "&cmd4=add" +
                            "&name4=public" +
                            "&permission4=1");
                    }

                }
                else if (newAccessMode.Equals("readwrite"))
                {
                    // Read-write replaces the whole table with the single entry "public" at
                    // permission 3, so the pipeline's own names are no longer in it.
                    stringBuilder.Append("ncmd=2" +
                        "&cmd1=clear" +
                        "&name1=" +
                        "&permission1=" +
                        "&cmd2=add" +
                        "&name2=public" +
                        "&permission2=3");
                }

                xmlPostData = stringBuilder.ToString();

                // Each mode sets its response flags below.
                if (newAccessMode == "readwrite")
                {
                    // These flags are set before the post, so they stay changed even when the
                    // reply reports failure or the post throws. Read-write only clears read-only
                    // mode, and read disables only the write response.
                    Pipeline.DeviceResponse.AuthenticationResponses.SnmpV1ReadOnlyMode = false;
                }
                if (newAccessMode == "disable")
                {
                    Pipeline.DeviceResponse.AuthenticationResponses.SnmpV1ReadOnlyMode = false;
                    Pipeline.DeviceResponse.AuthenticationResponses.SnmpV1ReadResponse = CredentialAuthenticationResponse.Disabled;
                    Pipeline.DeviceResponse.AuthenticationResponses.SnmpV1ReadWriteReadResponse = CredentialAuthenticationResponse.Disabled;
                    Pipeline.DeviceResponse.AuthenticationResponses.SnmpV1ReadWriteWriteResponse = CredentialAuthenticationResponse.Disabled;
                }
                if (newAccessMode == "read")
                {
                    Pipeline.DeviceResponse.AuthenticationResponses.SnmpV1ReadOnlyMode = true;
                    Pipeline.DeviceResponse.AuthenticationResponses.SnmpV1ReadWriteWriteResponse = CredentialAuthenticationResponse.Disabled;
                }

                responseData = NetworkManager.SetRawData(Pipeline, url, xmlPostData).Content;
                if (responseData.Contains("success"))
                {
                    Pipeline.Result = McoResultCode.Success;
                    Pipeline.ResultReason = McoResultReason.None;
                    // After a successful read-write post, later steps authenticate as "public".
                    if (newAccessMode == "readwrite")
                    {
                        Pipeline.Access.Credentials.SnmpGetCommunityName = "public";
                        Pipeline.Access.Credentials.SnmpSetCommunityName = "public";
                    }
                }
                else if (responseData.Contains("fail"))
                {
                    // Any reply containing "fail" maps to SetVerifyFailed here, with no check for
                    // "E1" as in the community-name steps.
                    Pipeline.Result = McoResultCode.Failed;
                    Pipeline.ResultReason = McoResultReason.SetVerifyFailed;
                    stepResult = string.Empty;
                    AddResultDetails("Failed to set requested community name");
                    return false;
                }
                else
                {
                    Pipeline.Result = McoResultCode.Failed;
                    Pipeline.ResultReason = McoResultReason.Unknown;
                    stepResult = string.Empty;
                    AddResultDetails("Failed to set requested community name");
                    return false;
                }

            }
            catch (System.Exception ex)
            {
                // A connection refusal, in the message or in an inner EapWebException's Reason,
                // becomes HTTPSDisabled; "Unauthorized" becomes HttpAuthorizationFailed; anything
                // else is Unknown.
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
                stepResult = string.Empty;
                return false;
            }

            stepResult = Pipeline.LastResult.ToString();
            return true;
        }
        /// <summary>
        /// Returns true when a GET of sysName succeeds with both community names set to "public",
        /// and false on any exception. For Get requests that carry V3 credentials, the V3 username
        /// is also cleared during the probe. The finally block restores all three credential fields
        /// on both paths.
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
