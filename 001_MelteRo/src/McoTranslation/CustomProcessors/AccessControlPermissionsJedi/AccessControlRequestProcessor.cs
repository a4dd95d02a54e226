/*
 * Translates the access-control permissions object in a device request. On Get it adds the three
 * access-control child objects from the enterprise catalog to the request; on Set it reshapes the
 * rows of the requested object before they are sent. Set work flows from Process into
 * SetTicketPermissions, which loads the rows through AssignMetadataforPermissionsAndCustomRoles,
 * moves built-in rows out through AssignValuesAndMetadataForBuiltInRoles and trims each row's
 * permissions to the selected ones. The steps share state through instance fields such as
 * inputMcos, listOfInputMcos and accessControlRolesForBuiltIn, so they only work in the order
 * Process calls them. Errors are logged, and in Process they are reported as a false return.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using MelteRo;
using EapNetworkLib;
using McoCommonLib.MCObjectModel;
using McoTranslation.Utility;
using McoTranslation.Message;
using System.Collections.ObjectModel;
using System.Globalization;

namespace McoTranslation.CustomProcessors.AccessControlPermissionsJedi
{
    /// <summary>
    /// Class Responsible for Processing Get/Set Request from McoRepository
    /// this class encodes and decodes Content-type=Application/JSON mcos from 
    /// and to Content-type=text mcos for device
    /// </summary>
    public class AccessControlRequestProcessor : McoRequestProcessor
    {
        #region Private Members
        /// <summary>
        /// A row holding a child with this value is moved to the built-in roles object instead of
        /// staying with the custom roles.
        /// </summary>
        private const string builtInConfigurableRoles = "BuiltInConfigurableRoles";
        private const string accessControlPermissionsForAdmin = "AccessControlPermissionsForAdmin";
        private const string accessControlPermissionsForBuiltInRoles = "AccessControlPermissionsForBuiltInRoles";
        private const string accessControlPermissionsForCustomRoles = "AccessControlPermissionsForCustomRoles";
        private const string permissions = "Permissions";
        private const string permission = "Permission";
        private const string selector = "Selected";
        private const string roleType = "RoleType";
        private const string defaultAccessGranted = "DefaultAccessGranted";
        private string mcVersion;
        private decimal compareTo;
        private Mco ldapUserMappingsForGroupHelper;
        private Mco ldapUserMappingsForSingleUserHelper;
        private Mco windowsUserMappingsForGroupRoleHelper;
        private Mco windowsUserMappingsForSingleRoleHelper;
        private Mco signInMethodLDAPDefaultRoleHelper;
        private Mco signInMethodWindowsAuthenticationHelper;
        Mco accessControlRolesForBuiltIn;
        /// <summary>
        /// Rows that stay on the requested object after built-in rows are taken out; recreated on
        /// each Process call.
        /// </summary>
        Collection<List<Mco>> listOfInputMcos;
        /// <summary>
        /// Rows read from the requested object's Value; set in
        /// AssignMetadataforPermissionsAndCustomRoles and read again in the version-gated step.
        /// </summary>
        Collection<List<Mco>> inputMcos;
        /// <summary>
        /// Catalog copies of the three child objects, in childMcos order.
        /// </summary>
        readonly List<Mco> subMcoList = new List<Mco>();
        string replacementBehavior;
        private List<Mco> mcoListForGroup = new List<Mco>();
        /// <summary>
        /// In ReplaceAll this holds the one empty list from mcoListForGroup and becomes the Value
        /// of all four user-mapping helpers, so they share one instance.
        /// </summary>
        Collection<List<Mco>> mcoListForLdapUser = new Collection<List<Mco>>();
        List<string> childMcos = new List<string> { accessControlPermissionsForAdmin, accessControlPermissionsForBuiltInRoles,
                                 accessControlPermissionsForCustomRoles};
        #endregion
        #region Constructor
        /// <summary>
        /// Constructor for this class.
        /// </summary>
        /// <param name="mcoRequest"></param>
        /// <param name="operationType"></param>
        public AccessControlRequestProcessor(McoDeviceRequest mcoRequest, RequestOperationType operationType) : base(mcoRequest, operationType)
        {
        }
        #endregion
        #region Public Methods
        /// <summary>
        /// This method decodes the JSON mcos into non-JSON mcos
        /// for set operation.
        /// 
        /// This method also encodes non-JSON mcos to JSON mcos
        /// for get operation.
        /// </summary>
        /// <returns>bool - Success/Failure</returns>
        public override bool Process(string mcoName)
        {
            try
            {
                var mcos = McoHelper.GetMcos(MCFamily.EnterpriseMfp);
                listOfInputMcos = new Collection<List<Mco>>();
                // FirstOrDefault gives null for a name missing from the catalog, and that null is
                // still added.
                childMcos.ForEach(item => subMcoList.Add(mcos.FirstOrDefault(mco => mco.Name.Equals(item))));

                if (mcoRequest.RequestOperationType == RequestOperationType.Get)
                {
                    Log.Debug($"Entering Inside {mcoRequest.RequestOperationType} Operation");                   
                    // Get only adds the catalog objects; the request's existing objects are left
                    // unchanged.
                    subMcoList.ForEach(mco => mcoRequest.AddMco(mco));
                }
                else if (operationType == RequestOperationType.Set)
                {
                    mcVersion = mcoRequest.MCInfo.Version.ToString();
                    // The invariant culture makes "." the decimal separator, so a version text of
                    // "2.3" becomes 2.3m.
                    compareTo = Convert.ToDecimal(mcVersion, CultureInfo.InvariantCulture);
                    decimal cloudPrintVersion = new decimal(2.2);
                    
                    // If the request has no object named mcoName, FirstOrDefault returns null, the
                    // dereference throws, and the catch returns false. replacementBehavior stays
                    // null when the key is absent and becomes "" when the key's value is null.
                    foreach (KeyValuePair<string, object> param in McoRequest.mcos.FirstOrDefault(x => x.Name.Equals(mcoName)).ParametersDictionary)
                    {

                        if (param.Key.Equals("ReplacementBehavior"))
                        {
                            replacementBehavior = param.Value != null ? param.Value.ToString() : "";
                        }
                    }
                    accessControlRolesForBuiltIn = subMcoList.FirstOrDefault(subMco => subMco.Name.Equals(accessControlPermissionsForBuiltInRoles));
                    var accessControlRolesForCustom = subMcoList.FirstOrDefault(subMco => subMco.Name.Equals(accessControlPermissionsForCustomRoles));
                    // Must run before the steps below, because it moves built-in rows into
                    // accessControlRolesForBuiltIn and leaves only custom rows on the requested
                    // object.
                    SetTicketPermissions(accessControlRolesForCustom, mcoName);
                    var ticketTemplateList = McoRequest.mcos.FirstOrDefault(x => x.Name.Equals(accessControlPermissionsForBuiltInRoles));
                    // A null replacementBehavior means no ReplacementBehavior key was found, so
                    // nothing is copied.
                    if (ticketTemplateList != null && replacementBehavior != null)
                    {
                        ticketTemplateList.AddParameter("ReplacementBehavior", replacementBehavior);
                    }
                    // Only the exact, case-sensitive "ReplaceAll" resets mappings. Both default
                    // sign-in roles become "deviceUser", and the four mapping helpers get a
                    // collection holding one empty list. Single throws if a helper name is absent
                    // from the catalog or appears twice, and Process then returns false.
                    if ("ReplaceAll".Equals(replacementBehavior))
                    {
                        mcoListForLdapUser.Add(mcoListForGroup);
                        signInMethodLDAPDefaultRoleHelper = mcos.Single(m => m.Name.Equals("SignInMethodLDAPDefaultRoleHelper"));
                        signInMethodLDAPDefaultRoleHelper.Value = "deviceUser";
                        McoRequest.AddMco(signInMethodLDAPDefaultRoleHelper);
                        signInMethodWindowsAuthenticationHelper = mcos.Single(m => m.Name.Equals("SignInMethodWindowsDefaultRoleHelper"));
                        signInMethodWindowsAuthenticationHelper.Value = "deviceUser";
                        McoRequest.AddMco(signInMethodWindowsAuthenticationHelper);
                        ldapUserMappingsForGroupHelper = mcos.Single(m => m.Name.Equals("LDAPUserMappingsForGroupHelper"));
                        ldapUserMappingsForGroupHelper.Value = mcoListForLdapUser;
                        McoRequest.AddMco(ldapUserMappingsForGroupHelper);
                        ldapUserMappingsForSingleUserHelper = mcos.Single(m => m.Name.Equals("LDAPUserMappingsForSingleUserHelper"));
                        ldapUserMappingsForSingleUserHelper.Value = mcoListForLdapUser;
                        McoRequest.AddMco(ldapUserMappingsForSingleUserHelper);
                        windowsUserMappingsForGroupRoleHelper = mcos.Single(m => m.Name.Equals("WindowsUserMappingsForGroupRoleHelper"));
                        windowsUserMappingsForGroupRoleHelper.Value = mcoListForLdapUser;
                        McoRequest.AddMco(windowsUserMappingsForGroupRoleHelper);
                        windowsUserMappingsForSingleRoleHelper = mcos.Single(m => m.Name.Equals("WindowsUserMappingsForSingleUserHelper"));
                        windowsUserMappingsForSingleRoleHelper.Value = mcoListForLdapUser;
                        McoRequest.AddMco(windowsUserMappingsForSingleRoleHelper);
                        // Every request object is then added again, sorted by name in descending
                        // order; ToList materialises the sorted sequence before any AddMco call.
                        McoRequest.mcos.OrderByDescending(mco => mco.Name).ToList().ForEach(mco => mcoRequest.AddMco(mco));
                    }

                    //Though this mco has only default access to "True" for 2.3 and above version, it has to be added also for the version below.
                    //this is because mcrequest.mcos is having some MCOs like AccessControlPermissionsForAdmin and higher version (2.3) MCR not able to parse it.
                    //so, the mitigation for that.

                    if (compareTo <= cloudPrintVersion)
                    {
                        // The same list instance is assigned to every DefaultAccessGranted child
                        // below.
                        List<McoAttribute> mcoAttributes = new List<McoAttribute> { McoAttribute.SkipSetVerification };

                        mcoRequest.mcos.ToList().ForEach(subMco =>
                        {
                            {
                                if (subMco.Name.Equals(mcoName))
                                {
                                    // By now Value may already be listOfInputMcos, the rows left
                                    // after built-in rows were moved out. If Value is not a
                                    // Collection<List<Mco>>, inputMcos is null, ToList throws, and
                                    // Process returns false.
                                    inputMcos = subMco.Value as Collection<List<Mco>>;
                                    inputMcos.ToList().ForEach(mco =>
                                    mco.ForEach(childMco =>
                                    {
                                        if (childMco.Name.Equals(defaultAccessGranted))
                                        {
                                            childMco.McoAttributes = mcoAttributes;
                                        }
                                    }));
                                }
                            }
                        });
                    }
                }
            }
            catch (Exception e)
            {
                Log.Error($"Error Occured in AccessControlRequestProcessor: exceptionType= {e.GetType().Name}, exceptionMessage= {e.Message}");                
                return false;
            }
            return true;
        }

        /// <summary>
        /// Splits the requested object's rows. A row with a child valued "BuiltInConfigurableRoles"
        /// goes to the built-in roles object; the others stay. In every row the Permissions child
        /// is replaced by its selected Permission entries and the RoleType child is dropped.
        /// Nothing happens unless the catalog built-in object's Value is a List&lt;Mco&gt; with a
        /// Permissions child, whose metadata is reused for the rewritten permissions.
        /// </summary>
        private void SetTicketPermissions(Mco accessControlRolesForCustom, string mcoName)
        {
            McoMetadata metaDataForPermissions;
            try
            {
                var permissionsNode =
                accessControlRolesForBuiltIn?.Value
                as List<Mco>;
                Mco permissionForBuitInRoles = permissionsNode?.FirstOrDefault(s => s.Name.Equals(permissions));
                if (permissionForBuitInRoles != null)
                {
                    Collection<List<Mco>> permissionListForBuitInRoles;
                    metaDataForPermissions = permissionForBuitInRoles.Metadata;
                    AssignMetadataforPermissionsAndCustomRoles(accessControlRolesForCustom, mcoName);
                    if (inputMcos != null)
                    {
                        // This same collection becomes the built-in object's Value, so rows added
                        // later also show up there.
                        permissionListForBuitInRoles = new Collection<List<Mco>>();
                        foreach (var mco in inputMcos)
                        {
                            // Each row is added first and is removed again by
                            // AssignValuesAndMetadataForBuiltInRoles if it proves to be built-in.
                            // Example: with row A built-in and row B custom, the built-in Value
                            // becomes [A] and the requested object's Value becomes [B].
                            listOfInputMcos.Add(mco);
                            mco.ForEach(mcoItem =>
                            {
                                // Computed from the row's current children, before the Permissions
                                // child is overwritten in this same pass.
                                Collection<Mco> mcoPermission = AddPermissionBasedOnSelector(mco);
                                // A child with a null Value throws here; the outer catch logs it,
                                // and the remaining rows are not processed.
                                if (mcoItem.Value.Equals(builtInConfigurableRoles))
                                {
                                    AssignValuesAndMetadataForBuiltInRoles(mco, permissionListForBuitInRoles, mcoName);
                                }
                                if (mcoItem.Name.Equals(permissions))
                                {
                                    mcoItem.Metadata = metaDataForPermissions;
                                    mcoItem.Value = mcoPermission;
                                }
                            });
                            // Rows moved to the built-in object are the same List instances, so
                            // this removal and the Permissions rewrite apply there too.
                            mco.Remove(mco.FirstOrDefault(subMco => subMco.Name.Equals(roleType)));
                        }
                    }
                }
            }
            catch (Exception e)
            {
                Log.Error("Error Occured in method SetTicketPermissions from AccessControlRequestProcessor" + e.Message);
            }
        }

        /// <summary>
        /// Copies the catalog custom-roles metadata onto the request object named mcoName and loads
        /// that object's rows into inputMcos. A null accessControlRolesForCustom throws, is logged
        /// here, and leaves inputMcos unchanged.
        /// </summary>
        private void AssignMetadataforPermissionsAndCustomRoles(Mco accessControlRolesForCustom, string mcoName)
        {
            try
            {
                mcoRequest.mcos.ToList().ForEach(subMco =>
                {
                    {
                        if (subMco.Name.Equals(mcoName))
                        {
                            subMco.Metadata = accessControlRolesForCustom.Metadata;
                            inputMcos = subMco.Value as Collection<List<Mco>>;
                        }
                    }
                });
            }
            catch (Exception e)
            {
                Log.Error("Error Occured in method AssignMetadataforPermissionsAndCustomRoles from AccessControlRequestProcessor" + e.Message);
            }
        }

        /// <summary>
        /// Runs once for each matching child, so each call moves the row, reassigns the built-in
        /// Value and adds the built-in object to the request again.
        /// </summary>
        private void AssignValuesAndMetadataForBuiltInRoles
                     (List<Mco> mco, Collection<List<Mco>> permissionListForBuitInRoles, string mcoName)
        {
            permissionListForBuitInRoles.Add(mco);
            accessControlRolesForBuiltIn.Value = permissionListForBuitInRoles;
            listOfInputMcos.Remove(mco);
            mcoRequest.AddMco(accessControlRolesForBuiltIn);
            mcoRequest.mcos.ToList().ForEach(subMco =>
            {
                {
                    if (subMco.Name.Equals(mcoName))
                    {
                        Log.Debug($"CustomRoles To be Updated Count {listOfInputMcos.Count}");
                        // The Value is set to the listOfInputMcos instance itself, so later
                        // additions and removals are visible through the requested object.
                        subMco.Value = listOfInputMcos;
                    }
                }
            });
        }

        /// <summary>
        /// Gathers the selected Permission children of one row into a new collection. Null children
        /// are skipped, and an exception is logged, ends the scan and returns what was gathered so
        /// far.
        /// </summary>
        private static Collection<Mco> AddPermissionBasedOnSelector(List<Mco> mco)
        {
            Collection<Mco> mcoPermission = new Collection<Mco>();
            try
            {
                mco.ForEach(mcoItems =>
                {
                    if (mcoItems == null) return;
                    StorePemissionBasedOnSelector(mcoItems, mcoPermission);
                });
            }
            catch (Exception e)
            {
                Log.Error("Error Occured in method AddPermissionBasedOnSelector from AccessControlRequestProcessor" + e.Message);
            }
            return mcoPermission;
        }

        private static void StorePemissionBasedOnSelector(Mco mcoItems, Collection<Mco> mcoPermission)
        {
            if (!mcoItems.Name.Equals(permissions)) return;

            // Each entry must be a List<Mco>; any other entry type fails the cast and the
            // exception goes to the caller.
            var permissionsTempList = mcoItems.Value as System.Collections.IEnumerable;
            if (permissionsTempList == null) return;

            foreach (var mcItemList in permissionsTempList)
            {
                List<Mco> permissionsList = (List<Mco>)mcItemList;
                Mco selectorItem = permissionsList.FirstOrDefault(mcItem => mcItem.Name.Equals(selector));

                // Matches only when Value equals the string "True" exactly, so a boxed boolean or
                // "true" does not match. Example: entries {Selected "True", Permission P1} and
                // {Selected "False", Permission P2} yield just P1.
                if (selectorItem != null && selectorItem.Value.Equals("True"))
                {
                    permissionsList.ForEach(subMcoItem =>
                    {
                        if (subMcoItem.Name.Equals(permission))
                        {
                            mcoPermission.Add((subMcoItem));
                        }
                    });
                }
            }
        }
        #endregion
        #region Protected Static Members
        /// <summary>
        /// One static logger shared by the instance and static methods.
        /// </summary>
        protected static readonly IEapLogger Log = EapLog.McoTranslationLog;
        #endregion
    }
}
