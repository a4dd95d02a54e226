/*
 * Deletes every custom role found on a device. Execute checks the operand, which is the base URL
 * for deletes, and the pipeline's "url" parameter. It then fetches the role list from that URL and
 * parses it as XML. Each non-built-in role gets a delete request to the operand plus the text of
 * the element just before the role's name element. A 404 from the fetch means the device model
 * does not support roles.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml;

namespace MelteRo.Steps
{
    class PipelineStepDeleteCustomRoles : PipelineStep
    {
        private object urlObject;
        private EapNetworkLib.EapHttpResponseMessage<string> response;
        /// <summary>
        /// Maps each role name to the text of its preceding sibling element. That text becomes the
        /// last path segment of the delete URL.
        /// </summary>
        private Dictionary<string, string> CustomRolesExists = new Dictionary<string, string>();
        XmlDocument xmldoc = new XmlDocument();
        /// <summary>
        /// Roles are matched by exact, case-sensitive name, and any role named here is never
        /// deleted.
        /// </summary>
        private List<string> builtInRoles = new List<string>() { "Guest", "User", "Device Administrator", "Device Guest", "Device User", "Device Service" };

        /// <summary>
        /// Main execution code for PipelineStepDeleteCustomRoles
        /// </summary>
        /// <param name="stepResult"></param>
        /// <returns></returns>
        protected override bool Execute(out object stepResult)
        {
            // A missing operand stops the step before any network call, and Pipeline.Result is
            // left unset.
            if (Operand == null) // operand is the base url of the roles to delete
            {
                stepResult = "ERROR_NULL_OPERAND";
                string msg = string.Format("PipelineStep Prepend operand is null.  An operand to compare against must be provided.  Input Validation failed.");
                Log.Error(msg);
                AddResultDetails(msg);
                return false;
            }
            Pipeline.Parameters.TryGetValue("url", out urlObject);
            string url = urlObject?.ToString();

            if (string.IsNullOrEmpty(url))
            {
                Pipeline.Result = McoTranslation.Message.McoResultCode.Failed;
                Pipeline.ResultReason = McoTranslation.Message.McoResultReason.InvalidInput;
                Pipeline.ConfigItemResponse.ResultDetails.Add("ItemDefinitionError",
                    "Missing required parameter 'url'.");
                stepResult = string.Empty;
                return false;
            }

            EapNetworkLib.Setting setting = new EapNetworkLib.XmlRestSetting(url, ".");
            setting.DeviceCredentials = Pipeline.Access.Credentials.NetworkLibraryCredentials;

            try
            {
                response = NetworkManager.GetRawData(Pipeline, url);
            }
            catch(Exception ex)
            {
                // A 404 marks the pipeline Success with reason NotSupportedByModel, but the step
                // itself still returns false.
                if(ex.Message.Contains("404"))
                {
                    Pipeline.Result = McoTranslation.Message.McoResultCode.Success;
                    Pipeline.ResultReason = McoTranslation.Message.McoResultReason.NotSupportedByModel;
                    stepResult = string.Empty;
                    AddResultDetails(ex.InnerException != null ? ex.InnerException.Message : ex.Message);
                    return false;
                }
                Log.Error("Exception while retriving customroles from device: exception=" + ex.Message);
                stepResult = string.Empty;
                AddResultDetails(ex.InnerException != null ? ex.InnerException.Message : ex.Message);
                return false;
            }
            xmldoc = EapXmlRepository.EapXDocument.CreateXmlDocument(response.Content);

            string roleName = "dd:DeviceRoleName";
            // Matching uses the qualified name as written, so roles under a different prefix
            // produce no nodes.
            foreach (XmlNode node in xmldoc?.GetElementsByTagName(roleName))
            {
                // Add throws if a role name appears twice in the document.
                CustomRolesExists.Add(node.InnerXml, node.PreviousSibling.InnerXml);
            }
            CustomRolesExists.ToList().ForEach(val =>
            {
                if (!builtInRoles.Contains(val.Key))
                {
                    var deleteCustomRole = this.Operand + "/" + val.Value;
                    DeleteCustomRoles(Pipeline, deleteCustomRole);
                }
            });
            stepResult = "";
            return true;
        }

        private void DeleteCustomRoles(Pipes.IPipeline pipeline, string urlToDelete)
        {
            try
            {
                // Sends empty content to the role's URL.
                NetworkManager.SetRawData(Pipeline, urlToDelete, "");
            }
            catch (Exception ex)
            {
                Log.Debug("Exception while deleting custom roles: exception=" + ex.Message);
                // Rethrowing ends the ForEach in Execute, so roles after a failed delete are left
                // in place.
                throw;
            }
        }
    }
}
