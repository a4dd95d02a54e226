/*
 * Resolves the localized name of the default role used for Windows authentication through three
 * chained JSON requests. The authentication agents list gives the Windows agent's link, that link
 * gives windowsConfig.defaultRole, and the role resource under the roles path gives localizedName,
 * which becomes the step result. JSON errors and all other failures are logged, added to the
 * result details, and return an empty result with false.
 */
using System;
using MelteRo.Pipes;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace MelteRo.Steps
{
    internal class PipelineStepGetWindowsUrl : PipelineStep
    {
        internal const string AuthenticationAgentsUrl = "/cdm/security/v1/authenticationAgents";
        internal const string RolesUrlPath = "/cdm/security/v1/roles";

        private INetworkManagerJsonRest jsonRest;

        /// <summary>
        /// This property can be set to substitute another implementation; when none is set, the
        /// getter falls back to the step's NetworkManager.
        /// </summary>
        internal INetworkManagerJsonRest JsonRest
        {
            private get
            {
                return this.jsonRest ?? NetworkManager;
            }

            set
            {
                this.jsonRest = value;
            }
        }

        protected override bool Execute(out object stepResult)
        {
            try
            {
                var jsonRespons = JsonRest.GetJsonRestValue(Pipeline, AuthenticationAgentsUrl, new JsonSelectionParams() { JsonPath = "$" }, null, string.Empty);

                var response = Newtonsoft.Json.Linq.JObject.Parse(jsonRespons);

                // The filter selects the first link href of the agent whose agentType is exactly
                // Windows. If more than one agent matches, SelectToken throws JsonException and
                // the step fails; no match gives a null url.
                string jsonPath = "$.authenticationAgents[?(@.agentType=='Windows')].links[0].href";

                string url = response.SelectToken(jsonPath)?.ToString();

                string roleIdJsonPath = "windowsConfig.defaultRole";
                string roleId = JsonRest.GetJsonRestValue(Pipeline, url, new JsonSelectionParams() { JsonPath = roleIdJsonPath }, null, string.Empty);

                // The string result is converted implicitly to a JToken holding that string.
                JToken idProperty = JsonRest.GetJsonRestValue(Pipeline, RolesUrlPath + '/' + roleId, new JsonSelectionParams() { JsonPath = "localizedName" }, null, string.Empty);

                stepResult = idProperty;
                return true;
            }
            catch (JsonException ex)
            {
                Log.Error("Error parsing JSON data: " + ex.Message);
                AddResultDetails("Error in PipelineStepGetLdapUrl: " + ex.Message);
                stepResult = string.Empty;
                return false;
            }
            catch (Exception ex)
            {
                Log.Error("Unexpected error: " + ex.Message);
                AddResultDetails("Unexpected error: " + ex.Message);
                stepResult = string.Empty;
                return false;
            }
        }
    }
}
