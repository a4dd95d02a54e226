/*
 * Translates an access-control permissions request between the generic role and permission object
 * model and the device's Cdm role endpoints. For a Get, Process swaps the incoming
 * AccessControlPermissions object for the Cdm RBACConfig and RBACRoles objects. For a Set, it
 * reads the device's role list and may delete the non-built-in roles. It then creates any
 * requested role name the device lacks, and rebuilds each role set as a role id plus permission
 * GUIDs in an RBACConfig object that replaces the original. FrameMco attaches Cdm path metadata to
 * each rebuilt entry, and RoleMapping and PermissionMapping translate between device names and
 * request names.
 */
using MelteRo;
using EapNetworkLib;
using McoCommonLib;
using McoCommonLib.MCObjectModel;
using McoTranslation.CustomProcessors.GetCdmUrl;
using McoTranslation.Message;
using McoTranslation.Utility;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using MCVersion = McoCommonLib.MCVersion;

namespace McoTranslation.CustomProcessors.AccessControlPermissionsCdm
{
    //GET Support constructing RBAC Role mCo from Cdm

    /// <summary>
    /// This processor intends to update RBAC role mCo from cdm resource
    /// </summary>
    internal class AccessControlRequestProcessorForCdm : McoRequestProcessor
    {
        protected static readonly IEapLogger Log = EapLog.McoTranslationLog;
        /// <summary>
        /// Filled from the request's ReplacementBehavior parameter during a Set and compared
        /// case-sensitively against the two values below; any other value, or none, leaves existing
        /// roles in place and only adds missing ones.
        /// </summary>
        string replacementBehavior;
        readonly string replaceAll = "ReplaceAll";
        string appendNewIgnoreExisting = "AppendNewIgnoreExisting";

        /// <summary>
        /// constructor 
        /// </summary>
        /// <param name="mcoRequest"></param>
        /// <param name="operationType"></param>
        public AccessControlRequestProcessorForCdm(McoDeviceRequest mcoRequest, RequestOperationType operationType)
            : base(mcoRequest, operationType) { }

        /// <summary>
        /// override method 
        /// <param name="mcoName"></param>
        /// </summary>
        /// <returns></returns>
        public override bool Process(string mcoName)
        {
            // The request's incoming permissions object; this is null when the request has none,
            // and the as-cast below also yields null when its value is not a collection of role
            // lists.
            Mco mco = this.McoRequest.mcos.FirstOrDefault(x => x.Name.Equals("AccessControlPermissions"));
            Collection<List<Mco>> rbacRoles = mco?.Value as Collection<List<Mco>>;


            if (this.operationType.Equals(RequestOperationType.Get))
            {
                // Single throws unless the Cdm family defines exactly one object with this name,
                // so a missing or duplicated definition stops processing here.
                var matchingMco = McoHelper.GetMcos(MCFamily.Cdm).Single(m => m.Name.Equals("RBACConfig"));

                var matchingRolesMco = McoHelper.GetMcos(MCFamily.Cdm).Single(m => m.Name.Equals("RBACRoles"));

                // The generic object is removed and the two Cdm objects are added, so the device
                // read uses the Cdm role configuration and role list instead.
                McoRequest.mcos.Remove(mco);
                this.McoRequest.AddMco(matchingMco);
                this.McoRequest.AddMco(matchingRolesMco);
            }

            if (this.operationType.Equals(RequestOperationType.Set))
            {
                var matchingMco = McoHelper.GetMcos(MCFamily.Cdm).Single(m => m.Name.Equals("RBACConfig"));
                // The requested value is kept as a parameter before the object's own Value is
                // overwritten with the rebuilt role sets further down.
                matchingMco.AddParameter("valueToSet", mco?.Value);

                string getCdmUrlRBACRoles = GetCdmUrlRequestProcessor.GetCdmUrl(this.McoRequest, "security.roles");

                // This one snapshot of the device's roles feeds both the ReplaceAll deletions and
                // the name matching below.
                JToken getAllRoles = JToken.Parse(GetCdmUrlRequestProcessor.GetValuesFromDevice(getCdmUrlRBACRoles, this.McoRequest));

                if (mco?.ParametersDictionary.Count != 0)
                {
                    // With no ReplacementBehavior key, FirstOrDefault returns a default pair whose
                    // Value is null, so the field stays null and neither branch below runs.
                    replacementBehavior = mco?.ParametersDictionary.FirstOrDefault(x => x.Key.Equals("ReplacementBehavior")).Value?.ToString();
                }
                if (replacementBehavior != null && replacementBehavior.Equals(appendNewIgnoreExisting))
                {
                    // Returns before anything is added to or removed from the request, so the
                    // original AccessControlPermissions object stays in it and the device has only
                    // been read.
                    return false;
                }
                if (replacementBehavior != null && replacementBehavior.Equals(replaceAll))
                {
                    // Each role whose isBuiltIn matches 'false' is deleted by sending an HTTP
                    // DELETE to the roles URL with its roleId appended; built-in roles are not
                    // selected.
                    foreach (var deleteId in getAllRoles.SelectTokens("roles[?(@.isBuiltIn=='false')].roleId"))
                    {
                        try
                        {
                            GetCdmUrlRequestProcessor.SetValuesToDevice(getCdmUrlRBACRoles + "/" + deleteId, this.McoRequest, string.Empty, JsonRestOperationType.HttpDelete, false, null);
                        }
                        catch (Exception ex)
                        {
                            Log.Debug("Details of the error occured " + ex.Message);
                            // A failed delete ends the loop and propagates out of Process, so
                            // roles after the failing one are not deleted and no RBACConfig object
                            // is added.
                            throw ex;
                        }
                    }
                }

                // Holds the device role id for the role set being processed; the lookup after the
                // creation step assigns it for each DeviceRoleName entry.
                string roleId = null;

                Collection<List<Mco>> rbacRolesSet = new Collection<List<Mco>>();

                foreach (var setList in rbacRoles)
                {
                    List<Mco> rbacMco = new List<Mco>();
                    foreach (var rbacSubMco in setList)
                    {
                        if (rbacSubMco.Name.Equals("DeviceRoleName"))
                        {
                            // The device's localizedName values are passed through RoleMapping so
                            // they compare in request terms; for example, a device "Device User"
                            // role counts as an existing "Printer User" and no new role is posted.
                            List<JToken> rolesStatus = getAllRoles.SelectTokens("roles[*].localizedName").ToList();

                            List<string> allRolesMapped = new List<string>();

                            rolesStatus.ToList().ForEach(eachRole =>
                            {
                                allRolesMapped.Add(RoleMapping(eachRole));
                            });

                            List<string> newList = new List<string>();

                            allRolesMapped.ToList().ForEach(mappedRole =>
                            {
                                newList.Add(mappedRole?.ToString());
                            });
                            //Retrive the RoleId of the localized name in machine
                            if (!newList.Any(item => item.Equals(rbacSubMco.Value.ToString())))
                            {
                                // A requested name not found among the mapped device names is
                                // created as a non-built-in role by serializing CustomRoles as the
                                // POST body.
                                var sendNewRole = JsonConvert.SerializeObject(new CustomRoles
                                {
                                    IsBuiltIn = false,
                                    LocalizedName = rbacSubMco.Value?.ToString()
                                });

                                JsonRestResponse postResponseWithNewRole = GetCdmUrlRequestProcessor.SetValuesToDevice(getCdmUrlRBACRoles, this.McoRequest, sendNewRole, JsonRestOperationType.HttpPost, false, "Cdm.Dune");

                                JToken postNewRoles = null == postResponseWithNewRole ? "{}" : JToken.Parse(postResponseWithNewRole.Result);

                                roleId = postNewRoles.SelectToken("roleId")?.ToString();

                                // The role list is fetched again so the newly created role and its
                                // roleId are present for the lookup that follows.
                                getAllRoles = JToken.Parse(GetCdmUrlRequestProcessor.GetValuesFromDevice(getCdmUrlRBACRoles, this.McoRequest));
                            }

                            // The device's raw localizedName is looked up first; failing that, the
                            // mapped name, like the existence check above, so a requested "Guest"
                            // finds the device's "Device Guest" role.
                            roleId = (getAllRoles.SelectTokens("roles[*]")
                                .FirstOrDefault(role => string.Equals(role.SelectToken("localizedName")?.ToString(), rbacSubMco.Value?.ToString()))
                                ?? getAllRoles.SelectTokens("roles[*]")
                                .FirstOrDefault(role => string.Equals(RoleMapping(role.SelectToken("localizedName")), rbacSubMco.Value?.ToString())))
                                ?.SelectToken("roleId")?.ToString();

                            // The resolved device roleId becomes the RoleName entry; if neither
                            // name lookup matched, its value is null.
                            Mco RoleNameMappingMco = FrameMco("RoleName", roleId, McoType.Simple, CapabilityValueType.String, "cdm-path:RBACPermissionsCdm:role");
                            rbacMco.Add(RoleNameMappingMco);

                            // Every role set gets PermissionsAreEditable set to "true", paired
                            // with its RoleName entry.
                            Mco RoleNameIsBuiltInMappingMco = FrameMco("PermissionsAreEditable", "true", McoType.Simple, CapabilityValueType.Bool, "cdm-path:RBACPermissionsCdm:permissionsAreEditable");
                            rbacMco.Add(RoleNameIsBuiltInMappingMco);
                        }

                        if (rbacSubMco.Name.Equals("Permissions"))
                        {
                            Collection<List<Mco>> permissionsCollection = rbacSubMco.Value as Collection<List<Mco>>;
                            List<Mco> subList = new List<Mco>();
                            // The Permissions object is added before its list is filled; because
                            // it holds a reference to subList, the GUIDs added below still appear
                            // in it.
                            Mco permissionMappingMco = FrameMco("Permissions", subList, McoType.Complex, CapabilityValueType.McoCollection, "cdm-path:RBACPermissionsCdm:permissions");
                            rbacMco.Add(permissionMappingMco);
                            foreach (var permissionList in permissionsCollection)
                            {
                                // Tracks the last Permission entry of this permission list, so a
                                // Selected entry that follows it can take it back out.
                                Mco valueMappingMco = null;
                                permissionList.ToList().ForEach(permission =>
                                {
                                    string mappedValue = string.Empty;
                                    // Each Permission name becomes its GUID; an unknown name maps
                                    // to an empty string and is still added.
                                    if (permission.Name.Equals("Permission"))
                                    {
                                        mappedValue = PermissionMapping(permission.Value);

                                        valueMappingMco = FrameMco("Permission", mappedValue, McoType.Simple, CapabilityValueType.String, "cdm-path:RBACPermissionsCdm:NoTicket:NoIdentifier");
                                        subList.Add(valueMappingMco);
                                    }
                                    // Removal only happens when Selected comes after Permission in
                                    // the same list and its value equals the string "False"
                                    // exactly. For example, [Permission "copy", Selected "False"]
                                    // adds the copy GUID and then removes it, while [Permission
                                    // "copy", Selected "True"] keeps it.
                                    if (permission.Name.Equals("Selected") && permission.Value.Equals("False"))
                                    {
                                        subList.Remove(valueMappingMco);
                                    }
                                });
                            }
                        }
                    }
                    // A role list with neither a DeviceRoleName nor a Permissions entry produces
                    // no mapped entries and is left out of the rebuilt collection.
                    if(rbacMco.Count != 0)
                    {
                        rbacRolesSet.Add(rbacMco);
                    }
                }

                matchingMco.Value = rbacRolesSet;

                // The rebuilt RBACConfig object is added and the generic object is removed, so the
                // request leaves carrying only the Cdm form.
                this.McoRequest.AddMco(matchingMco);

                McoRequest.mcos.Remove(mco);
            }
            // Reached for a Get, for a Set that is not AppendNewIgnoreExisting, and for any other
            // operation type, which leaves the request as it was.
            return true;
        }

        /// <summary>
        /// Frame mco based on the input
        /// </summary>
        /// <param name="mcoName"></param>
        /// <param name="value"></param>
        /// <param name="type"></param>
        /// <param name="mcoType"></param>
        /// <param name="path"></param>
        /// <param name="selector"></param>
        /// <returns></returns>
        public static Mco FrameMco(string mcoName, object value, McoType type, CapabilityValueType mcoType, string path, string selector = null)
        {
            // Builds the object with metadata whose identifier is the absolute Cdm path given, an
            // empty relative category, a version starting at "0.0" and read-write access of the
            // given value type.
            Mco mco = new Mco(mcoName, value, type);
            mco.Metadata = new McoMetadata(new Metadata
            {
                Identifier = new Identifier
                {
                    relative = false,
                    relativeSpecified = false,
                    Value = path
                },
                Category = new Category
                {
                    relative = true,
                    relativeSpecified = true,
                    Value = ""
                },
                MCVersion = new MCVersion
                {
                    Start = "0.0"
                },
                Capability = new Capability
                {
                    Access = CapabilityAccess.ReadWrite,
                    ValueType = mcoType
                }
            });
            // Only collection-set objects get a SelectorMcos capability, which is a one-item list
            // holding the selector; the calls in Process never pass that value type.
            if (mcoType.Equals(CapabilityValueType.McoCollectionSet))
            {
                List<string> selectorMco = new List<string> { selector };
                mco.Metadata.Capabilities["SelectorMcos"] = selectorMco;
            }
            return mco;
        }

        /// <summary>
        /// role mapping
        /// </summary>
        /// <param name="role"></param>
        /// <returns></returns>
        public static string RoleMapping(object role)
        {
            // The input's text is returned unchanged unless it matches a mapped device name;
            // "Device Guest" gives "Guest", "Other" gives "Other", and null gives null.
            string returnValue = role?.ToString();
            Dictionary<string, string> roleMapping = new Dictionary<string, string>
            {
                { "Device Guest", "Guest" },
                { "Device User", "Printer User" }
            };
            string roleName = returnValue;
            roleMapping.ToList().ForEach(list =>
            {
                if (list.Key.Equals(roleName))
                {
                    returnValue = list.Value;
                }
            });
            return returnValue;
        }

        /// <summary>
        /// permission mapping
        /// </summary>
        /// <param name="permissionName"></param>
        /// <returns></returns>
        public static string PermissionMapping(object permissionName)
        {
            // Stays empty when the input matches neither a name nor a GUID in the table, including
            // null or non-string input, since string Equals with an object only matches another
            // string.
            string returnValue = string.Empty;
            Dictionary<string, string> permissionsGuids = new Dictionary<string, string>()
                {
                    { "jobStatus", "fc1f5a75-aeb4-474a-b712-4ef20c2a18e0" },
                    { "jobStatus-ViewAllJobs", "85933596-cdff-48cc-8a0b-c8231651a907" },
                    { "deviceMaintenance", "807f5f3b-cc5f-408c-9f8a-e2bd422de5ba" },
                    { "deviceMaintenance-ManageSettings", "8c2df17b-c242-4466-b8ca-30f09a5b6300" },
                    { "admin-TroubleshootingMenu", "d963fa27-73a6-4426-9b46-c38eb65ae06f" },
                    { "supplyStatus", "fac7ed3c-f2d9-4274-837e-6b6b674275eb" },
                    { "copy", "90b04126-05af-441b-918e-66b582c4050f" },
                    { "copy-Color", "af9ca74f-ce78-4a06-89b5-dd7094fbac42" },
                    { "trayStatus", "2c87a2e1-5000-4b05-a2bb-d3d09005261e" },
                    { "trayStatus-ModifyTrays", "1254f7e4-a63d-4be8-b2f4-80a276da489a" },
                    { "printFromUSBMassStorage", "c6a8db75-6d2d-42e8-bff5-c62c82e00119" },
                    { "Print", "fc1f5a75‑aeb4‑474a‑b712‑4ef20c2c38eb65ae06fa18e0" },
                    { "print-Color", "280c5790-521c-4846-bcf2-3d7a99200305" },
                    { "fax", "ea49d42d-281a-4f70-9c96-8c4b80d8c811" },
                    { "sendToEmail", "462c73bb-9c88-44ae-b460-29c5b2576663" },
                    { "sendToEmail-EditToField", "16798f84-1c9e-4dea-9047-dec431086661" },
                    { "sendToEmail-EditFromField", "6a482671-4f16-4fd2-9f10-123a58dc0ea4" },
                    { "sendToEmail-EditSubjectField", "40132cc0-9ddc-498e-b2ed-1e152f9edc6f" },
                    { "sendToComputer", "73295da8-6434-46cf-bc00-ba7ab54c8216" },
                    { "HP_saveToSharePoint_v1", "dad496ae-3663-46ea-80a6-62fc7c85de25" },
                    { "modifyPublicAddressBook", "68e44796-779b-479a-b96b-c8f289276210" },
                    { "sendToFolder", "aacb972e-6716-43ec-9133-4eb6ee2542dd" },
                    { "contacts", "a8a58f02-2967-4c38-bd47-30468ae5cf94" },
                };
            // The lookup runs both ways: a name yields its GUID and a GUID yields its name, so
            // "copy" and its GUID translate to each other. The return inside the lambda only skips
            // the value check for that entry; scanning continues over the rest.
            permissionsGuids.ToList().ForEach(vlist =>
            {
                if (vlist.Key.Equals(permissionName))
                {
                    returnValue = vlist.Value;
                    return;
                }
                if (vlist.Value.Equals(permissionName))
                {
                    returnValue = vlist.Key;
                }
            });
            return returnValue;
        }
    }

    /// <summary>
    /// Serialized as the body that creates a device role, with the lowercase JSON property names
    /// the role endpoint reads and returns.
    /// </summary>
    class CustomRoles
    {
        [JsonProperty(PropertyName = "isBuiltIn")]
        public Object IsBuiltIn { get; set; }

        [JsonProperty(PropertyName = "localizedName")]
        public String LocalizedName { get; set; }
    }
}
