/*
 * Turns raw RBAC results in a device response into a single AccessControlPermissions collection in
 * the H-Core format. For Get, each row of the RBACConfig collection is rebuilt. Role ids are
 * looked up in the RBACRoles JSON to get a localized name, which is mapped to a role type, a
 * display name and a short name. Each permission is mapped through
 * AccessControlRequestProcessorForCdm.PermissionMapping and marked selected. For Set, a failed
 * append-only request is reported as not supported, and a successful RBACConfig result echoes its
 * valueToSet parameter. Both paths add the new object only when RBACConfig succeeded, and the raw
 * RBACConfig entry is then removed.
 */
using MelteRo;
using McoCommonLib;
using McoCommonLib.MCObjectModel;
using McoTranslation.Message;
using Newtonsoft.Json.Linq;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;

namespace McoTranslation.CustomProcessors.AccessControlPermissionsCdm
{
    /// <summary>
    /// Works on the mcoResponse and operationType kept by the base class; Process reads the raw
    /// RBAC entries from that response and writes the translated entry back into the same response.
    /// </summary>
    public class AccessControlResponseProcessorForCdm : McoResponseProcessor
    {
        public AccessControlResponseProcessorForCdm(McoDeviceResponse mcoResponse, RequestOperationType operationType) : base(mcoResponse, operationType)
        {
        }

        /// <summary>
        /// Handles response from M-Core translate into the H-Core response format
        /// </summary>
        public override bool Process(string mcoName)
        {
            // The pair is kept so its result code can gate the success response later; when no
            // RBACConfig entry exists it is the default pair with a null key.
            var rbacConfig = mcoResponse.McoResponses.FirstOrDefault(r => r.Key.Name == "RBACConfig");
            Collection<List<Mco>> mcoFrameList = new Collection<List<Mco>>();
            // Built up front for both operations, starting with a null value; only its Value and
            // the response it is added with differ between Get and Set.
            Mco accessControlMco = AccessControlRequestProcessorForCdm.FrameMco("AccessControlPermissions", null, McoType.Complex, CapabilityValueType.McoCollectionSet, "cdm-path:RBACRolesCdm:NoTicket:NoIdentifier");
            // The same RBACConfig key as in rbacConfig, held on its own so it can be removed from
            // the response at the end whatever the operation.
            Mco mco = mcoResponse.McoResponses.Keys.FirstOrDefault(r => r.Name == "RBACConfig");
            if (operationType.Equals(RequestOperationType.Get))
            {
                Mco rbacConfigMco = mcoResponse.McoResponses.Keys.FirstOrDefault(subMco => subMco.Name.Equals("RBACConfig"));
                if (rbacConfigMco != null && rbacConfigMco.Value != null)
                {
                    // Each inner list is one role row of the device configuration and yields
                    // exactly one row in mcoFrameList, even if none of its fields matched.
                    foreach (List<Mco> mcoList in rbacConfigMco.Value as Collection<List<Mco>>)
                    {
                        List<Mco> mcoSubList = new List<Mco>();
                        foreach (Mco subMco in mcoList)
                        {
                            // Reset for every field, so values from a previous field never carry
                            // over into the next one.
                            string value = string.Empty;
                            string deviceRoleName = string.Empty;
                            string shortDeviceRoleName = string.Empty;
                            string roleType = string.Empty;
                            if (subMco.Name.Equals("DeviceRoleName"))
                            {
                                // RBACRoles holds the device role catalogue as JSON text, and it
                                // is parsed again for each DeviceRoleName field.
                                var roles = JToken.Parse(mcoResponse.McoResponses.Keys.FirstOrDefault(r => r.Name.Equals("RBACRoles")).Value?.ToString());
                                // JSONPath filter that picks the role whose roleId equals this
                                // row's id; for example, roleId 3 gives
                                // roles[?(@.roleId=='3')].localizedName.
                                string queryString = "roles[?(@.roleId=='" + subMco.Value?.ToString() + "')].localizedName";
                                // Null when no role matches, which falls through to CustomRoles
                                // with null names below.
                                value = roles.SelectToken(queryString)?.ToString();
                                // Guest and Printer User count as built-in configurable roles, and
                                // Device Administrator and Service ID as built-in read-only roles;
                                // any other name, including no match, counts as a custom role.
                                if (value != null && (value.Equals("Guest") || value.Equals("Printer User")))
                                {
                                    roleType = "BuiltInConfigurableRoles";
                                }
                                else if (value != null && (value.Equals("Device Administrator") || value.Equals("Service ID")))
                                {
                                    roleType = "BuiltInReadOnlyRoles";
                                }
                                else
                                {
                                    roleType = "CustomRoles";
                                }
                                // Example: localizedName Printer User yields RoleType
                                // BuiltInConfigurableRoles, DeviceRoleName Device User and
                                // DeviceRole deviceUser, while a custom role named Auditors keeps
                                // Auditors for both names.
                                switch (value)
                                {
                                    case "Guest":
                                        deviceRoleName = "Device Guest";
                                        shortDeviceRoleName = "deviceGuest";
                                        break;
                                    case "Printer User":
                                        deviceRoleName = "Device User";
                                        shortDeviceRoleName = "deviceUser";
                                        break;
                                    case "Device Administrator":
                                        deviceRoleName = "Device Administrator";
                                        shortDeviceRoleName = "deviceAdministrator";
                                        break;
                                    case "Service ID":
                                        deviceRoleName = "Service ID";
                                        shortDeviceRoleName = "serviceID";
                                        break;
                                    default:
                                        deviceRoleName = value;
                                        shortDeviceRoleName = value;
                                        break;
                                }
                                Mco typeMco = AccessControlRequestProcessorForCdm.FrameMco("RoleType", roleType, McoType.Simple, CapabilityValueType.McoCollection, "cdm-path:RBACRolesCdm:NoTicket:NoIdentifier");
                                Mco deviceRoleNameMco = AccessControlRequestProcessorForCdm.FrameMco("DeviceRoleName", deviceRoleName, McoType.Simple, CapabilityValueType.McoCollection, "cdm-path:RBACRolesCdm:NoTicket:NoIdentifier");
                                Mco deviceShortRoleNameMco = AccessControlRequestProcessorForCdm.FrameMco("DeviceRole", shortDeviceRoleName, McoType.Simple, CapabilityValueType.McoCollection, "cdm-path:RBACRolesCdm:NoTicket:NoIdentifier");
                                // The three role fields are appended in a fixed order: type,
                                // display name, short name.
                                mcoSubList.Add(typeMco);
                                mcoSubList.Add(deviceRoleNameMco);
                                mcoSubList.Add(deviceShortRoleNameMco);
                            }
                            if (subMco.Name.Equals("Permissions"))
                            {
                                // Permissions arrive as a flat collection of Permission entries
                                // and are regrouped into one two-field row per permission.
                                var permissions = subMco.Value as Collection<Mco>;
                                var permissionsList = new Collection<List<Mco>>();
                                // The trailing Permission argument names the element used for each
                                // row of this set; rows are added to permissionsList after the
                                // Permissions object is framed.
                                Mco permissionsMco = AccessControlRequestProcessorForCdm.FrameMco("Permissions", permissionsList, McoType.Complex, CapabilityValueType.McoCollectionSet, "cdm-path:RBACRolesCdm:NoTicket:NoIdentifier", "Permission");
                                mcoSubList.Add(permissionsMco);
                                permissions.ToList().ForEach((permission => {
                                    string PermissionValue = string.Empty;
                                    Mco permissionMco = null;
                                    Mco selectedMco = null;
                                    if (permission.Name.Equals("Permission"))
                                    {
                                        List<Mco> PermissionList = new List<Mco>();
                                        // An empty mapping result means the device permission has
                                        // no H-Core counterpart, so it is dropped rather than
                                        // listed.
                                        PermissionValue = AccessControlRequestProcessorForCdm.PermissionMapping(permission.Value);
                                        if (!PermissionValue.Equals(string.Empty))
                                        {
                                            permissionMco = AccessControlRequestProcessorForCdm.FrameMco("Permission", PermissionValue, McoType.Simple, CapabilityValueType.String, "cdm-path:RBACPermissionsCdm:NoTicket:NoIdentifier");
                                            // Every permission that survives mapping is reported
                                            // as selected; unmapped ones simply do not appear.
                                            selectedMco = AccessControlRequestProcessorForCdm.FrameMco("Selected", "True", McoType.Simple, CapabilityValueType.Bool, "cdm-path:RBACPermissionsCdm:NoTicket:NoIdentifier");
                                            PermissionList.Add(permissionMco);
                                            PermissionList.Add(selectedMco);
                                            permissionsList.Add(PermissionList);
                                        }
                                    }
                                }));
                            }
                        }
                        mcoFrameList.Add(mcoSubList);
                    }
                    accessControlMco.Value = mcoFrameList;
                    // The translated object is added only when the raw RBACConfig request
                    // succeeded; otherwise nothing is added for it.
                    if (rbacConfig.Key != default(Mco) && rbacConfig.Value.ResultCode.Equals(McoResultCode.Success))
                    {
                        mcoResponse.AddMcoResponse(accessControlMco, new McoResponseResult
                        {
                            ResultCode = McoResultCode.Success,
                            ResultReason = McoResultReason.None
                        });
                    }
                }
            }
            //Handles Response from M-Core translate into the H-Core response format for set operation
            if (operationType.Equals(RequestOperationType.Set) && mcoResponse.McoResponses != null)
            {
                // Looks up the response for the requested capability itself; its failure reason
                // and parameters decide the not-supported case.
                KeyValuePair<Mco, McoResponseResult> failedRequest = mcoResponse.McoResponses.FirstOrDefault(kvp => kvp.Key.Name.Equals(mcoName));
                if (failedRequest.Key != null)
                {
                    if (failedRequest.Value.ResultReason.Equals(McoResultReason.ItemRequestProcessorFailed))
                    {
                        // Only the first parameter is checked; an append-only request that the
                        // item processor failed on is reported as not supported by the model
                        // instead of as a processor failure.
                        if (failedRequest.Key.ParametersDictionary.FirstOrDefault().Value.Equals("AppendNewIgnoreExisting"))
                        {
                            mcoResponse.UpdateMcoResponse(accessControlMco, new McoResponseResult
                            {
                                ResultCode = McoResultCode.McoNotSupported,
                                ResultReason = McoResultReason.NotSupportedByModel
                            });
                        }
                    }
                }
                // Runs whether or not the not-supported branch above was taken.
                if (rbacConfig.Key != default(Mco) && rbacConfig.Value.ResultCode.Equals(McoResultCode.Success))
                {
                    if (rbacConfig.Key.ParametersDictionary.Count != 0)
                    {
                        // Echoes the value that was written as the object's value; with no
                        // parameters, or no valueToSet key, Value stays null as framed.
                        object returnValue = rbacConfig.Key.ParametersDictionary.FirstOrDefault(x => x.Key.Equals("valueToSet")).Value;
                        accessControlMco.Value = returnValue;
                    }
                    mcoResponse.AddMcoResponse(accessControlMco, new McoResponseResult
                    {
                        ResultCode = McoResultCode.Success,
                        ResultReason = McoResultReason.None
                    });
                }
            }

            // Remove RBAC objects
            mcoResponse.RemoveMcoResponse(mco);

            // Returns true whenever it gets this far; outcomes are carried by the response
            // entries.
            return true;
        }
    }
}
