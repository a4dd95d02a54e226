/*
 * Resolves the localized name of the LDAP default role by chaining three CDM reads: the
 * authentication agents list, the LDAP agent's own resource, and the role resource. Each read
 * supplies the address or key for the next, so an error at any point ends the chain. JSON errors
 * and all other exceptions both return false with an empty result and add a result detail.
 */
using Newtonsoft.Json.Linq;
using System;
using McoTranslation.Message;
using MelteRo.Pipes;

namespace MelteRo.Steps
{
    /// <summary>
    /// Gets the LDAP Url 
    /// </summary>
    internal class PipelineStepGetLdapUrl : PipelineStep
    {
        #region Fields

        private INetworkManagerJsonRest jsonRest;
        internal const string AuthenticationAgentsUrl = "/cdm/security/v1/authenticationAgents";
        internal const string RolesUrlPath = "/cdm/security/v1/roles";
        #endregion

        #region Properties

        /// <summary>
        /// Returns the injected client, or the step's NetworkManager when none has been set.
        /// </summary>
        internal INetworkManagerJsonRest JsonRest
        {
            private get { return jsonRest ?? NetworkManager; }
            set { jsonRest = value; }
        }

        #endregion

        #region Methods

        protected override bool Execute(out Object stepResult)
        {
            try
            {
                // The whole agents document is fetched with path "$" so it can be filtered locally
                // below.
                var jsonObj = JObject.Parse(JsonRest.GetJsonRestValue(Pipeline, AuthenticationAgentsUrl, new JsonSelectionParams { JsonPath = "$" }, null, null));
                // Picks the first link of the agent whose agentType is 'ldap'; if no agent
                // matches, ldapUrl is null and is passed on as it is to the next read.
                var jsonPath = "$.authenticationAgents[?(@.agentType=='ldap')].links[0].href";
                var ldapUrl = jsonObj.SelectToken(jsonPath)?.ToString();
                string defaultRole = JsonRest.GetJsonRestValue(Pipeline, ldapUrl, new JsonSelectionParams { JsonPath = "ldapSignInConfig.defaultRole" }, null, null);
                // Example: a defaultRole of R gives /cdm/security/v1/roles/R.
                string rolesUrl = $"{RolesUrlPath}/{defaultRole}";
                JToken localizedNameValue = (JToken)JsonRest.GetJsonRestValue(Pipeline, rolesUrl, new JsonSelectionParams { JsonPath = "localizedName" }, null, null);

                stepResult = localizedNameValue;
                return true;
            }
            catch (Newtonsoft.Json.JsonException e)
            {
                Log.Error("Error parsing JSON data: " + e.Message);
                AddResultDetails($"Error in PipelineStepGetLdapUrl: {e.Message}");
                stepResult = string.Empty;
                return false;
            }
            catch (Exception e)
            {
                Log.Error("Unexpected error: " + e.Message);
                AddResultDetails("Unexpected error: " + e.Message);
                stepResult = string.Empty;
                return false;
            }
        }

        #endregion
    }
}
