/*
 * Reworks an access-control device response so that the caller sees one combined roles entry in
 * place of several child entries. On a Set it drops fixed-name helper entries, nests the
 * built-in-roles child value and the requested entry's value into one collection, and maps
 * FaultDetail texts to result reasons. On a successful Get it reads the custom, admin and built-in
 * child collections into fields and stamps each role with its role type. It then merges all roles
 * into the built-in collection, rewrites each role's permission list as permission/selected pairs
 * checked against the admin entry's permissions, and stores the result under the requested entry
 * while removing the children. On a failed Get the children are removed and the requested entry
 * keeps its device result.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;

using MelteRo;

using McoCommonLib.MCObjectModel;

using McoTranslation.Message;

namespace McoTranslation.CustomProcessors.AccessControlPermissionsJedi
{
#region Classes

#region AccessControlResponseProcessor

    /// <summary>
    /// Keeps state in fields between the steps of Process: AssignValuesForSubMcos fills the three
    /// role collections and AssignRoleType and ExtractPermission read them, so it must run first.
    /// </summary>
    public class AccessControlResponseProcessor : McoResponseProcessor
    {
        #region variable Declaration
        /// <summary>
        /// Role type values written into each role's RoleType entry, one for each source
        /// collection.
        /// </summary>
        private const string customRoles = "CustomRoles";
        private const string builtInReadOnlyRoles = "BuiltInReadOnlyRoles";
        private const string builtInConfigurableRoles = "BuiltInConfigurableRoles";
        /// <summary>
        /// Names of the three child entries in the device response, each holding a collection of
        /// role entry lists.
        /// </summary>
        private const string accessControlPermissionsForCustomRoles = "AccessControlPermissionsForCustomRoles";
        private const string accessControlPermissionsForAdmin = "AccessControlPermissionsForAdmin";
        private const string accessControlPermissionsForBuiltInRoles = "AccessControlPermissionsForBuiltInRoles";
        /// <summary>
        /// Permissions names a role's permission list entry, and Permission and Selected name the
        /// two entries of each pair built from it.
        /// </summary>
        private const string permissions = "Permissions";
        private const string permission = "Permission";
        private const string selector = "Selected";
        /// <summary>
        /// RoleType is the entry rewritten in each role, and DeviceRole supplies metadata when a
        /// placeholder role is created.
        /// </summary>
        private const string roleType = "RoleType";
        private const string deviceRole = "DeviceRole";
        /// <summary>
        /// Child entries removed from the response once their content is merged into the requested
        /// entry, or once the requested entry has failed.
        /// </summary>
        private readonly List<string> childMco = new List<string>()
        {
            accessControlPermissionsForCustomRoles,
            accessControlPermissionsForAdmin,
            accessControlPermissionsForBuiltInRoles
        };

        /// <summary>
        /// Helper entries found on Set whose results are dropped from the response; nothing in this
        /// class clears the list.
        /// </summary>
        private readonly List<Mco> helperMcos = new List<Mco>();
        /// <summary>
        /// Each stays null if its child entry is missing or its value is not a
        /// Collection&lt;List&lt;Mco&gt;&gt;; AssignRoleType then throws, and Process catches that
        /// and returns false.
        /// </summary>
        Collection<List<Mco>> subMcosListsForBuiltInConfigurableRoles;
        Collection<List<Mco>> subMcosListsForCustomRoles;
        Collection<List<Mco>> subMcosListsForReadOnlyRoles;

        #endregion variable Declaration
        /// <summary>
        /// This is the constructor of AccessControlResponseProcessor class
        /// </summary>
        public AccessControlResponseProcessor(McoDeviceResponse mcoResponse, RequestOperationType operationType)
            : base(mcoResponse, operationType)
        {
        }

        /// <summary>
        /// Inherits McoResponseProcessor
        /// </summary>
        public override bool Process(string mcoName)
        {
            // Any exception in either path is logged and turned into false; otherwise true is
            // returned, also when there are no responses or the operation is neither Set nor Get.
            try
            {
                IReadOnlyDictionary<Mco, McoResponseResult> mcoResponses = mcoResponse.McoResponses;
                if (mcoResponses != null)
                {
                    // The entry named by mcoName, looked up once here and reused by the Get path.
                    Mco accessControlMco = mcoResponses.Keys
                                              .FirstOrDefault(subMco => subMco.Name.Equals(mcoName));
                    if (operationType == RequestOperationType.Set)
                    {
                        // Helper entries are found by fixed name; absent ones come back as null
                        // and are still passed to the removal below.
                        var ldapUserGroup = mcoResponse.McoResponses.Keys.FirstOrDefault(r => r.Name == "LDAPUserMappingsForGroupHelper");
                        var ldapSingleUser = mcoResponse.McoResponses.Keys.FirstOrDefault(r => r.Name == "LDAPUserMappingsForSingleUserHelper");
                        var winUserGroup = mcoResponse.McoResponses.Keys.FirstOrDefault(r => r.Name == "WindowsUserMappingsForGroupRoleHelper");
                        var winSingleUser = mcoResponse.McoResponses.Keys.FirstOrDefault(r => r.Name == "WindowsUserMappingsForSingleUserHelper");
                        var ldapDefaultRoleName = mcoResponse.McoResponses.Keys.FirstOrDefault(r => r.Name == "SignInMethodLDAPDefaultRoleHelper");
                        var winDefaultRoleName = mcoResponse.McoResponses.Keys.FirstOrDefault(r => r.Name == "SignInMethodWindowsDefaultRoleHelper");
                        // builtInRoleMco is the requested entry itself, found by name in the same
                        // way as accessControlMco.
                        var builtInRoleMco = mcoResponse.McoResponses.FirstOrDefault(x => x.Key.Name.Equals(mcoName)).Key;
                        var builtInRoleNameMco = mcoResponse.McoResponses.FirstOrDefault(x => x.Key.Name.Equals(accessControlPermissionsForBuiltInRoles)).Key;
                        helperMcos.AddRange(new[] { ldapUserGroup, ldapSingleUser, winUserGroup, winSingleUser, ldapDefaultRoleName, winDefaultRoleName });
                        helperMcos.ForEach(mco =>
                        {
                            McoResponse.RemoveMcoResponse(mco);
                        });
                        // Both role collections become separate items. With a built-in names entry
                        // and three requested role lists, the new value has two items: the first
                        // from the names entry and the second holding the three lists. An empty
                        // requested collection is left out.
                        Collection<Collection<List<Mco>>> subMcosListsForBuiltInRolesName = new Collection<Collection<List<Mco>>>();
                        if (builtInRoleNameMco != null)
                        {
                            subMcosListsForBuiltInRolesName.Add(builtInRoleNameMco.Value as Collection<List<Mco>>);
                        }
                        if (builtInRoleMco != null)
                        {
                            var subMcosListsForBuiltInRoles = builtInRoleMco.Value as Collection<List<Mco>>;
                            if (subMcosListsForBuiltInRoles.Count != 0)
                            {
                                subMcosListsForBuiltInRolesName.Add(subMcosListsForBuiltInRoles);
                            }
                        }
                        // Replaces the requested entry's value with the nested collection, then
                        // drops the built-in names entry because its data now lives inside that
                        // value.
                        mcoResponse.McoResponses.FirstOrDefault(x => x.Key.Name.Equals(mcoName)).Key.Value = subMcosListsForBuiltInRolesName;
                        mcoResponse.RemoveMcoResponse(builtInRoleNameMco);

                        var adminDefaultRoleName = mcoResponse.McoResponses.FirstOrDefault(kvp => kvp.Key.Name.Equals(mcoName));
                        // The two texts are checked in order, so a detail that contains both ends
                        // up as InvalidInput.
                        if (adminDefaultRoleName.Value?.ResultDetails?["FaultDetail"] != null)
                        {
                            var faultDetail = adminDefaultRoleName.Value.ResultDetails?["FaultDetail"];
                            if (faultDetail.Contains("greater than the Maximum Count allowed"))
                            {
                                adminDefaultRoleName.Value.ResultReason = McoResultReason.CustomRoleLimitExceeded;
                            }
                            if (faultDetail.Contains("does not match the Reg"))
                            {
                                adminDefaultRoleName.Value.ResultReason = McoResultReason.InvalidInput;
                            }
                        }
                    }
                    else if (operationType == RequestOperationType.Get)
                    {
                        // If no entry is named mcoName, Value is null and the next line throws,
                        // which the catch turns into false.
                        McoResponseResult mcoResponseResult = mcoResponse.McoResponses.FirstOrDefault(x => x.Key.Name.Equals(mcoName)).Value;
                        if (mcoResponseResult.ResultCode == McoResultCode.Success)
                        {
                            // Must run before AssignRoleType and ExtractPermission, which read the
                            // fields it sets.
                            AssignValuesForSubMcos();
                            // Configurable roles go first, because an empty custom or read-only
                            // collection gets a placeholder role whose metadata is copied from the
                            // first configurable role's DeviceRole entry.
                            Collection<List<Mco>> rolesDetailsCollection = AssignRoleType(subMcosListsForBuiltInConfigurableRoles, builtInConfigurableRoles);
                            Collection<List<Mco>> customRolesDetailsCollection = AssignRoleType(subMcosListsForCustomRoles, customRoles);
                            Collection<List<Mco>> readonlyRolesDetailsCollection = AssignRoleType(subMcosListsForReadOnlyRoles, builtInReadOnlyRoles);
                            // rolesDetailsCollection is the same object as the configurable-roles
                            // field, so custom and read-only roles are appended into it; ToList
                            // snapshots each source before iterating.
                            customRolesDetailsCollection.ToList().ForEach(role =>
                            {
                                rolesDetailsCollection.Add(role);
                            });
                            readonlyRolesDetailsCollection.ToList().ForEach(role =>
                            {
                                rolesDetailsCollection.Add(role);
                            });

                            // The admin child entry's permission names form the catalogue that
                            // every role is compared against, including the read-only roles
                            // themselves.
                            var readOnlyRolesPermission = ExtractPermission();
                            rolesDetailsCollection.ToList().ForEach(subMco =>
                            {
                                subMco.ForEach(mco =>
                                {
                                    AddSelectorvalueToPermission(readOnlyRolesPermission, mco);
                                });
                            });

                            UpdateResponse(accessControlMco, rolesDetailsCollection);
                        }
                        else
                        {
                            // On failure the requested entry keeps its device result, and the
                            // child entries are removed so that only the requested entry is
                            // reported.
                            mcoResponse.UpdateMcoResponse(accessControlMco, mcoResponseResult);
                            childMco.ForEach(mco =>
                            {
                                if (mcoResponse.McoResponses != null)
                                {
                                    mcoResponse.RemoveMcoResponse(mcoResponses.Keys
                                                              .FirstOrDefault(mcoItem => mcoItem.Name.Equals(mco)));
                                }
                            });
                        }
                    }
                }
            }
            catch (Exception)
            {
                Log.Error("Error Occured in AccessControlResponseProcessor");
                return false;
            }
            return true;
        }

        /// <summary>
        /// Used to Add Role Type to the Roles List
        /// </summary>
        private Collection<List<Mco>> AssignRoleType(Collection<List<Mco>> subMcosListsForRoles, string roleTypeToBeAdd)
        {
            // An empty collection gets one list holding only a RoleType entry, so each role type
            // still appears in the merged result; this needs the configurable collection to have a
            // first list with a DeviceRole entry, or First throws.
            if (subMcosListsForRoles.Count == 0)
            {
                Mco roleTypeMco = new Mco(roleType, roleTypeToBeAdd, McoType.Simple)
                    {
                            Metadata = subMcosListsForBuiltInConfigurableRoles.First().First(mcoItem => mcoItem.Name.Equals(deviceRole)).Metadata
                    };
                subMcosListsForRoles.Add(new List<Mco> { roleTypeMco });
            }
            else
            {
                // Otherwise the value of every entry named RoleType is overwritten in place in
                // each role list; lists without such an entry are left unchanged.
                subMcosListsForRoles.ToList().ForEach(roles =>
                {
                    roles.ForEach(role =>
                    {
                        if (role.Name.Equals(roleType))
                        {
                            role.Value = roleTypeToBeAdd;
                        }
                    });
                });
            }
            // Returns the same collection instance it was given, now modified.
            return subMcosListsForRoles;
        }

        /// <summary>
        /// Used to add Permission And Selector Values(Enabled/Disabled) For Each Permission
        /// </summary>
        private void AddSelectorvalueToPermission(List<string> readOnlyRolesPermission, Mco mco)
        {
            Mco permissionMco;
            McoMetadata permissionMetadata = null;
            // Only entries named Permissions are rewritten; the other role entries pass through
            // untouched.
            if (mco.Name == permissions)
            {
                // A fresh copy of the catalogue for each call: names found in the role are removed
                // from it, so what remains are the catalogue permissions the role lacks.
                List<string> adminPermissionList = new List<string>(readOnlyRolesPermission);
                Collection<List<Mco>> permissionAndSelectorList = new Collection<List<Mco>>();
                if (mco.Value != null)
                {
                    (mco.Value as Collection<Mco>).ToList().ForEach(mcoValue =>
                    {
                        // The metadata of the last permission item is kept and reused for the
                        // False pairs built below.
                        permissionMetadata = mcoValue.Metadata;
                        ListOutAvailablePermissionsOnDevice(readOnlyRolesPermission, mcoValue, permissionAndSelectorList, adminPermissionList);
                    });
                    // Catalogue A, B, C and a role holding B and X give (B, True), then (A, False)
                    // and (C, False); X is not in the catalogue and is dropped.
                    adminPermissionList.ForEach(mcos =>
                    {
                        permissionMco = new Mco(permission, mcos, McoType.Simple)
                        {
                            Metadata = permissionMetadata
                        };
                        Mco selectorMco = new Mco(selector, "False", McoType.Simple)
                        {
                            Metadata = permissionMetadata
                        };
                        permissionAndSelectorList.Add(new List<Mco> { permissionMco, selectorMco });
                    });
                }
                // The value type is switched to a collection set even when the value was null and
                // the list stays empty.
                mco.Metadata.Capabilities["ValueType"] = McoCommonLib.MCObjectModel.ValueType.McoCollectionSet;
                mco.Value = permissionAndSelectorList;
            }
        }

        /// <summary>
        /// Used to list out Permissions which are already available in Device
        /// </summary>
        private void ListOutAvailablePermissionsOnDevice(List<string> readOnlyRolesPermission, Mco mcoValue,
                                Collection<List<Mco>> permissionAndSelectorList, List<string> adminPermissionList)
        {
            // A role permission counts only if it is in the catalogue; it then becomes a True pair
            // and is taken out of the remaining list.
            if (readOnlyRolesPermission.Contains(mcoValue.Value.ToString()))
            {
                Mco permissionMco = new Mco(permission, mcoValue.Value, McoType.Simple)
                {
                    Metadata = mcoValue.Metadata
                };
                Mco selectorMco = new Mco(selector, "True", McoType.Simple)
                {
                    Metadata = mcoValue.Metadata
                };
                permissionAndSelectorList.Add(new List<Mco> { permissionMco, selectorMco });
                adminPermissionList.RemoveAll(mcoItem => mcoItem.Equals(mcoValue.Value.ToString()));
            }
        }

        /// <summary>
        /// Used to extract the permission names of the read-only roles
        /// </summary>
        private List<string> ExtractPermission()
        {
            // Every entry whose name contains "Permissions" is flattened into plain permission
            // name strings, and duplicates are removed.
            return subMcosListsForReadOnlyRoles.SelectMany(subMco => subMco, (subMco, mcoItem) => new { subMco, mcoItem })
                     .Where(a => a.mcoItem.Name.Contains(permissions))
                     .SelectMany(a => (a.mcoItem.Value as System.Collections.IEnumerable).Cast<Mco>(), (a, item) => item.Value.ToString()).Distinct().ToList<string>();
        }

        /// <summary>
        /// Used to Assign Values for Sub Mcos
        /// </summary>
        private void AssignValuesForSubMcos()
        {
            // Each field is set only if its child entry exists; otherwise it keeps its prior
            // value, which is null on a new instance.
            if (mcoResponse.McoResponses != null)
            {
                // Get Custom Roles
                var subRoleMco = mcoResponse.McoResponses.Keys.FirstOrDefault(subMco => subMco.Name.Equals(accessControlPermissionsForCustomRoles));
                if (subRoleMco != null)
                {
                    subMcosListsForCustomRoles = subRoleMco.Value as Collection<List<Mco>>;
                }
                var subAdminMco = mcoResponse.McoResponses.Keys.FirstOrDefault(subMco => subMco.Name.Equals(accessControlPermissionsForAdmin));
                if (subAdminMco != null)
                {
                    // The admin child entry fills the read-only roles field, which
                    // ExtractPermission uses as the permission catalogue.
                    subMcosListsForReadOnlyRoles = subAdminMco.Value as Collection<List<Mco>>;
                }
                var subRoleBaseDeviceMco = mcoResponse.McoResponses.Keys.FirstOrDefault(subMco => subMco.Name.Equals(accessControlPermissionsForBuiltInRoles));
                if (subRoleBaseDeviceMco != null)
                {
                    subMcosListsForBuiltInConfigurableRoles = subRoleBaseDeviceMco.Value as Collection<List<Mco>>;
                }
            }
        }

        /// <summary>
        /// Used to Update Response for each Config Type
        /// </summary>
        private void UpdateResponse(Mco accessControlPermissions, Collection<List<Mco>> rolesDetailsCollection)
        {
            try
            {
                // With no requested entry, nothing is merged or removed and the child entries stay
                // in the response.
                if (accessControlPermissions != null)
                {

                    // The children are removed only after their merged content is attached to the
                    // requested entry, whose result is then reset to Success with no reason.
                    accessControlPermissions.Value = rolesDetailsCollection;
                    childMco.ForEach(mco =>
                    {
                        var mcoResponseValue = mcoResponse.McoResponses;
                        if (mcoResponseValue != null)
                        {
                            mcoResponse.RemoveMcoResponse(mcoResponseValue.Keys
                                                              .FirstOrDefault(mcoItem => mcoItem.Name.Equals(mco)));
                        }
                    });

                    mcoResponse.UpdateMcoResponse(accessControlPermissions,
                                                  new McoResponseResult()
                                                  {
                                                      ResultCode = McoResultCode.Success,
                                                      ResultReason = McoResultReason.None
                                                  });
                }
            }
            catch (Exception e)
            {
                // Errors here are logged but not rethrown, so Process still returns true.
                Log.Error("Error Occured in UpdateResponse from AccessControlResponseProcessor" + e.Message);
            }
        }
        #region Log
        /// <summary>
        /// Shared logger for the class, used by both catch blocks.
        /// </summary>
        protected static readonly EapNetworkLib.IEapLogger Log = EapNetworkLib.EapLog.McoTranslationLog;
        #endregion Log
    }

#endregion AccessControlResponseProcessor

#endregion Classes
}
