/*
 * Looks up, in the device state JSON held in Pipeline.LastResult, which role carries the
 * PERMISSION_ID permission, and returns that role name as the step result. Each entry under
 * state.reported.cdmData.rolePermissionMappings is deserialized into the RolePermission type that
 * the fax-receive set step also serializes, and the first entry whose permissions include the
 * identifier wins. When no entry matches, the step fails with ValueNotSupported rather than
 * throwing. JSON errors and other exceptions are logged, added to the result details and rethrown.
 */
using System;
using EapNetworkLib;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System.Linq;
using McoTranslation.Message;

namespace MelteRo.Steps
{
    internal class PipelineStepGetFaxReceiveCloud : PipelineStep
    {
        internal const string PERMISSION_ID = "963bb35d-6b55-45de-8aef-c50f081345ea";

        protected override bool Execute(out object stepResult)
        {
            string roleName = string.Empty;
            try
            {
                // Entries are scanned in document order. With mappings [{role A, permissions
                // [other]}, {role B, permissions [PERMISSION_ID]}], the loop stops at B and
                // roleName becomes "B". A mapping with no permissions array makes Contains throw,
                // and the general handler logs and rethrows that exception.
                foreach (JToken item in JObject.Parse(this.Pipeline.LastResult.ToString()?.ToString()).SelectTokens("state.reported.cdmData.rolePermissionMappings[*]").ToList())
                {
                    RolePermission rolePermission = JsonConvert.DeserializeObject<RolePermission>(item.ToString());
                    if (rolePermission.Permissions.Contains(PERMISSION_ID))
                    {
                        roleName = rolePermission.Role.ToString();
                        break;
                    }
                }
                // An empty roleName means no mapping matched, which includes an empty or absent
                // mappings array. In that case the unchanged device JSON is passed on as the step
                // result.
                if (roleName == null || roleName.Equals(string.Empty))
                {
                    this.Pipeline.ConfigItemResponse.Result = McoResultCode.Failed;
                    this.Pipeline.ConfigItemResponse.ResultReason = McoResultReason.ValueNotSupported;
                    Log.Info("Value " + PERMISSION_ID + " is not present on the device");
                    this.AddResultDetails("Value " + PERMISSION_ID + " is not present on the device");
                    stepResult = this.Pipeline.LastResult;
                    return false;
                }
            }
            catch (JsonReaderException jsonReaderException)
            {
                string ErrorMsg = string.Format("PipelineStepGetFaxReceiveCloud" + " failed:", jsonReaderException);
                stepResult = string.Empty;
                Log.Error(ErrorMsg);
                this.AddResultDetails(" Caught exception while parsing json in " + "PipelineStepGetFaxReceiveCloud" + ".");
                throw jsonReaderException;
            }
            catch (JsonSerializationException jsonSerializationException)
            {
                string ErrorMsg = string.Format("Error in " + "Json Deserialization for " + "PipelineStepGetFaxReceiveCloud", jsonSerializationException.InnerException != null ? jsonSerializationException.InnerException.Message : jsonSerializationException.Message);
                Log.Error(ErrorMsg);
                this.AddResultDetails(ErrorMsg);
                stepResult = string.Empty;
                throw jsonSerializationException;
            }
            catch (Exception ex)
            {
                stepResult = string.Empty;
                string errorMessage = string.Format("An Exception occured at PipelineStepGetFaxReceiveCloud  : " + ex.Message);
                Log.Error(errorMessage);
                AddResultDetails(errorMessage);
                throw ex;
            }
            stepResult = roleName;
            return true;
        }
    }
}
