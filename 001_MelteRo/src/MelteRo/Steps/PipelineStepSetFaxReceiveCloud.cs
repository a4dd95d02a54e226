/*
 * Builds the cloud desired-state JSON that assigns the PERMISSION_ID permission to the role named
 * by the valueToSet parameter. It stores that JSON in Pipeline.LastResult and also returns it as
 * the step result. Nothing is sent to the device here. The namespace-level Roles, Desired,
 * CdmData, RolePermissionMappings and RolePermission types fix the shape of the document.
 */
using System;
using EapNetworkLib;
using McoTranslation.Message;
using System.Collections.Generic;
using Newtonsoft.Json;

namespace MelteRo.Steps
{
    internal class PipelineStepSetFaxReceiveCloud : PipelineStep
    {
        internal const string PERMISSION_ID = "963bb35d-6b55-45de-8aef-c50f081345ea";

        protected override bool Execute(out object stepResult)
        {
            string json;
            try
            {
                object temp;
                Pipeline.Parameters.TryGetValue("url", out temp);
                object valueToSet;
                Pipeline.Parameters.TryGetValue("valueToSet", out valueToSet);
                // The constant contains no "|", so this yields a one-element array holding only
                // the identifier.
                string[] values = Convert.ToString(PERMISSION_ID).Split('|');

                List<RolePermission> rolePermissionMappings = new List<RolePermission>();
                // Convert.ToString turns a missing valueToSet into an empty role name.
                // permissionsAreEditable is sent as the JSON string "true", not as a boolean.
                RolePermission rolePermission = new RolePermission
                {
                    Role = Convert.ToString(valueToSet),
                    PermissionsAreEditable = "true",
                    Permissions = values
                };
                rolePermissionMappings.Add(rolePermission);
                json = JsonConvert.SerializeObject(new Roles
                {
                    State = new Desired
                    {
                        DesiredProperty = new CdmData
                        {
                            CdmDataProperty = new RolePermissionMappings
                            {
                                RolePermissionMappingsProperty = rolePermissionMappings
                            }
                        }
                    }
                });
            }
            catch (JsonSerializationException jsonSerializationException)
            {
                this.AddResultDetails("Invalid json obtained in PipelineStepSetFaxReceiveCloud");
                Log.Error("Error in Json Serialization for " + "PipelineStepSetFaxReceiveCloud" + ": " + string.Format("exception= {0}, ", jsonSerializationException) + string.Format("The value from device is  {0}", this.Pipeline.LastResult));
                this.Pipeline.Result = McoResultCode.Failed;
                this.Pipeline.ResultReason = McoResultReason.InvalidJsonFormat;
                stepResult = this.Pipeline.LastResult;
                return false;
            }
            catch (Exception ex)
            {
                stepResult = string.Empty;
                string errorMessage = string.Format("An Exception occured at PipelineStepSetFaxReceiveCloud  : " + ex.Message);
                Log.Error(errorMessage);
                AddResultDetails(errorMessage);
                throw ex;
            }
            // Whatever LastResult held is replaced with the payload just built, so any code that
            // reads LastResult afterwards sees this document.
            Pipeline.LastResult = json;
            stepResult = json;
            return true;
        }
    }
    /// <summary>
    /// Each wrapper holds the property whose JSON name is one level deeper than its class name
    /// suggests: Roles emits "state", Desired emits "desired" and CdmData emits "cdmData". Together
    /// they give
    /// {"state":{"desired":{"cdmData":{"rolePermissionMappings":[{"role":...,"permissionsAreEditable":"true","permissions":[...]}]}}}}.
    /// </summary>
    internal class Roles
    {
        [JsonProperty(PropertyName = "state")]
        public Desired State { get; set; }
    }
    internal class Desired
    {
        [JsonProperty(PropertyName = "desired")]
        public CdmData DesiredProperty { get; set; }
    }
    internal class CdmData
    {
        [JsonProperty(PropertyName = "cdmData")]
        public RolePermissionMappings CdmDataProperty { get; set; }
    }
    internal class RolePermissionMappings
    {
        [JsonProperty(PropertyName = "rolePermissionMappings")]
        public List<RolePermission> RolePermissionMappingsProperty { get; set; }
    }
    /// <summary>
    /// This type is shared by both fax-receive steps. It is serialized here and deserialized from
    /// device JSON by the get step, which examines only role and permissions.
    /// </summary>
    internal class RolePermission
    {
        [JsonProperty(PropertyName = "role")]
        public string Role { get; set; }

        [JsonProperty(PropertyName = "permissionsAreEditable")]
        public string PermissionsAreEditable { get; set; }

        [JsonProperty(PropertyName = "permissions")]
        public string[] Permissions { get; set; }
    }
}
