/*
 * Adds one new SNMP v1/v2 community name, taken from Pipeline.LastResult, to a device by posting a
 * single add command to the "url" parameter. Operand "GetCommunity" or "SetCommunity" chooses
 * which SNMP check runs first with the new name, and that check decides the permission sent. Both
 * checks overwrite the pipeline's community credentials and leave them changed, so Execute saves
 * the old names and puts them back before the post. The reply text then sets Pipeline.Result and
 * ResultReason, and the catch block classifies exceptions by message.
 */
using System.Text;
using EapNetworkLib;
using McoTranslation.Message;

namespace MelteRo.Steps
{
    class PipelineStepSetSnmpV1V2CredentialsSamsung : PipelineStep
    {
        /// <summary>
        /// Both LastResult, the new name, and Operand must be present; if either is missing the
        /// step fails without touching Pipeline.Result.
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
                // A missing "url" or "scheme" key leaves the object null, so ToString throws, and
                // the catch block reports that as Unknown. The IsNullOrEmpty check below only
                // catches values that are present but empty.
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

                // The new name comes from LastResult and is put into the form body percent-encoded.
                string newCommunityName = Pipeline.LastResult.ToString();
                // Example: "my comm/1" becomes "my%20comm%2F1", so spaces, slashes or ampersands
                // in the name stay inside the name field of the form.
                string encodedCommunityName = System.Uri.EscapeDataString(newCommunityName);
                // Saved because both check helpers below overwrite the credentials with the new
                // name and leave them that way.
                string oldGetCommunityname = Pipeline.Access.Credentials.SnmpGetCommunityName;
                string oldSetCommunityname = Pipeline.Access.Credentials.SnmpSetCommunityName;
                StringBuilder stringBuilder = new StringBuilder();

                if (string.Equals(Operand, "GetCommunity"))
                {
                    // True when the SNMP write succeeds using the new name as community, which
                    // gives permission 3; otherwise the name is added with permission 1.
                    bool communityWithRead = SetCommunityNameEnabled(newCommunityName);
                    if (communityWithRead)
                    {
                        stringBuilder.Append("ncmd=1" +
                            "&cmd1=add" +
                            "&name1=" + encodedCommunityName + "" +
                            "&permission1=3");
                    }
                    else if (!communityWithRead)
                    {
                        stringBuilder.Append("ncmd=1" +
                            "&cmd1=add" +
                            "&name1=" + encodedCommunityName + "" +
                            "&permission1=1");
                    }
                }
                // Matching is exact and case-sensitive; an Operand other than these two leaves the
                // body empty, and the empty body is still posted.
                if(string.Equals(Operand, "SetCommunity"))
                {
                    // Both outcomes of this read check append the same add with permission 3, so
                    // for this Operand the check sends a GET to the device but does not change the
                    // body.
                    bool communityWithWrite = GetCommunityNameEnabled(newCommunityName);
                    if (communityWithWrite)
                    {
                        stringBuilder.Append("ncmd=1" +
                            "&cmd1=add" +
                            "&name1=" + encodedCommunityName + "" +
                            "&permission1=3");
                    }
                    if(!communityWithWrite)
                    {
                        stringBuilder.Append("ncmd=1" +
                            "&cmd1=add" +
                            "&name1=" + encodedCommunityName + "" +
                            "&permission1=3");
                    }

                }

                // Restored before the post so the rest of the pipeline sees its own names rather
                // than the candidate.
                Pipeline.Access.Credentials.SnmpGetCommunityName = oldGetCommunityname;
                Pipeline.Access.Credentials.SnmpSetCommunityName = oldSetCommunityname;
                xmlPostData = stringBuilder.ToString();
                responseData = NetworkManager.SetRawData(Pipeline, url, xmlPostData).Content;

                // "success" is checked first; "fail" together with "E1" means NoRoomForAddingSNMP;
                // any other reply is Unknown.
                if (responseData.Contains("success"))
                {
                    Pipeline.Result = McoResultCode.Success;
                    Pipeline.ResultReason = McoResultReason.None;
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

            // On success the step result is the new community name.
            stepResult = Pipeline.LastResult.ToString();
            return true;
        }


        /// <summary>
        /// Sets both community names to the candidate and returns true when a GET of sysName
        /// succeeds, false on any exception. Nothing is restored here; Execute does that.
        /// </summary>
        private bool GetCommunityNameEnabled(string inputPassword)
        {
            try
            {
                Pipeline.Access.Credentials.SnmpGetCommunityName = inputPassword;
                Pipeline.Access.Credentials.SnmpSetCommunityName = inputPassword;
                
                NetworkManager.GetSnmpValue(Pipeline, ".1.3.6.1.2.1.1.5.0", "OctetString");
            }
            catch (System.Exception ex)
            {
                Log.Debug("Given GetCommunityname is not set on the devicesrc=SetSnmpV1V2AccessType, method=GetCommunityNameEnabled, address={Pipeline.Access.Address}");
                return false;
            }
            return true;
        }

        /// <summary>
        /// Sets both community names to the candidate, writes the integer "2" to the enterprise
        /// OID, then calls SnmpWriteBackCache for the pipeline's address. Returns true when both
        /// calls finish without throwing. The credentials stay set to the candidate until Execute
        /// restores them.
        /// </summary>
        private bool SetCommunityNameEnabled(string inputPassword)
        {
            try
            {
                string eProtocol = "2";
                int networkInterfaceAddress = 4;
                bool addressableWriteOnly = true;
                Pipeline.Access.Credentials.SnmpGetCommunityName = inputPassword;
                Pipeline.Access.Credentials.SnmpSetCommunityName = inputPassword;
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
    }
}
