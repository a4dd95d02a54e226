/*
 * Rewrites an access-control permissions request for the DesignjetAtlasMfp family before it is
 * sent. For a Set, it reads the roles already on the device and picks the requested roles that
 * must be created. It then strips entries and permissions the device does not take, and adds a
 * CreateCustomRoles item holding the new roles' names and types. Under ReplaceAll it also puts a
 * DeleteCustomRoles item first in the request. AppendNewIgnoreExisting is refused by returning
 * false, and the response processor below turns an ItemRequestProcessorFailed result with that
 * parameter into not supported. Fields carry state between steps: the replacement behavior, the
 * device's existing role names and the new-role list.
 */
using MelteRo;
using EapNetworkLib;
using EapXmlRepository;
using McoCommonLib.MCObjectModel;
using McoTranslation.Message;
using McoTranslation.Utility;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Xml;

namespace McoTranslation.CustomProcessors.AccessControlPermissions
{
    internal class AccessControlRequestProcessorForDJA : McoRequestProcessor
    {

        private string createCustomRoles = "CreateCustomRoles";
        private string urlToCreateRole = "/AccessControl/Roles";
        private string appendNewIgnoreExisting = "AppendNewIgnoreExisting";
        private string replaceAll = "ReplaceAll";
        /// <summary>
        /// Set from the request's ReplacementBehavior parameter in Process and read again by
        /// CreateCustomRoles; it stays null when the parameter is absent.
        /// </summary>
        private string replacementBehavior;
        private string deleteCustomRoles = "DeleteCustomRoles";
        /// <summary>
        /// Entries chosen by CreateCustomRoles; they share their List&lt;Mco&gt; objects with the
        /// request, so the later in-place edits in Process also show here.
        /// </summary>
        private Collection<List<Mco>> list;
        private string deviceRoleName = "DeviceRoleName";
        private string defaultAccessGranted = "DefaultAccessGranted";
        private string deviceRole = "DeviceRole";
        private string permissions = "Permissions";
        private string permission = "Permission";
        /// <summary>
        /// Filled by GetValuesFromDevice: the key is the text of the element just before each
        /// dd:DeviceRoleName, and the value is the role name.
        /// </summary>
        private Dictionary<string, string> customRolesExists = new Dictionary<string, string>();
        /// <summary>
        /// Permission values kept in the request; a permission group whose Permission value is not
        /// listed is dropped.
        /// </summary>
        private List<string> permissionList = new List<string>();
        protected static readonly IEapLogger Log = EapLog.McoTranslationLog;

        public AccessControlRequestProcessorForDJA(McoDeviceRequest mcoRequest, RequestOperationType operationType)
            : base(mcoRequest, operationType)
        {

        }

        public override bool Process(string mcoName)
        {
            permissionList.AddRange(new string[] {
                "jobStatus",
                "jobStatus-ManageAllJobs",
                "deviceMaintenance",
                "retrieveDiagnosticData",
                "admin-SuppliesStatusMenu",
                "admin-GeneralSettingsMenu",
                "admin-RestoreFactorySettingsMenu",
                "admin-ResetsMenu",
                "admin-PrintQualityMenu",
                "admin-NetworkSettingsMenu",
                "admin-NetworkProtocolsMenu",
                "supplyStatus",
                "copy",
                "trayStatus",
                "trayStatus-ModifyTrays",
                "printFromUSBMassStorage",
                "print",
                "print-Color",
                "sendToEmail",
                "documentCapture",
                "sendToFolder",
                "sendToUSBMassStorage",
                "homeScreenCustomization",
                "homeScreen"
            });

            // Only these DeviceRole values stay on a role entry; another DeviceRole sub-item is
            // removed.
            List<string> deviceRoleList = new List<string>() { "deviceGuest", "deviceUser" };
            // Sub-items whose value is one of these names are never copied into the
            // CreateCustomRoles value.
            List<string> deviceRoleNameList = new List<string>() { "Device Guest", "Device User", "Guest", "User" };

            var mcoCollection = McoHelper.GetMcos(McoCommonLib.MCObjectModel.MCFamily.DesignjetAtlasMfp);

            var createCustomRoleMco = mcoCollection.FirstOrDefault(x => x.Name.Equals(createCustomRoles));
            var deleteCustomRoleMco = mcoCollection.FirstOrDefault(x => x.Name.Equals(deleteCustomRoles));
            var mcoItem = mcoRequest.mcos.FirstOrDefault(x => x.Name.Equals(mcoName));

            // Requested role entries, each a list of sub-items such as DeviceRoleName, DeviceRole,
            // DefaultAccessGranted and Permissions.
            Collection<List<Mco>> accessControlPermissionMco = mcoItem.Value as Collection<List<Mco>>;

            if (mcoItem.ParametersDictionary.Count != 0)
            {
                // Stays null if ParametersDictionary has entries but no ReplacementBehavior key,
                // since the default pair has a null Value.
                replacementBehavior = mcoItem.ParametersDictionary.FirstOrDefault(x => x.Key.Equals("ReplacementBehavior")).Value?.ToString();
                // Returns before the Set branch, so no device call is made and the request is left
                // as it was.
                if (replacementBehavior != null && replacementBehavior.Equals(appendNewIgnoreExisting))
                {
                    return false;
                }
            }

            if (operationType == RequestOperationType.Set)
            {
                if (replacementBehavior != null && replacementBehavior.Equals(replaceAll))
                {
                    mcoRequest.AddMco(deleteCustomRoleMco);
                    // Moving it to the front puts it ahead of the CreateCustomRoles item, which is
                    // appended at the end further down.
                    ChangeMcoOrder(deleteCustomRoles);
                }
                try
                {   
                    //Getting all  custom roles and roleName in Device
                    string customRolesURL = urlToCreateRole;
                    // Must run before CreateCustomRoles, which compares requested names with the
                    // device's existing ones.
                    GetValuesFromDevice(customRolesURL);
                    // Collection<T>(IList<T>) wraps the list rather than copying it, so removals
                    // through mcoList below also take entries out of accessControlPermissionMco.
                    Collection<List<Mco>> mcoList = new Collection<List<Mco>>(accessControlPermissionMco);
                    // Chosen before deviceAdministrator entries are dropped and before the
                    // sub-item edits below; because the entries are shared, those edits still
                    // reach list.
                    list = CreateCustomRoles(mcoList);

                    //Removing built-In roles from Mco list Collection
                    accessControlPermissionMco.ToList().ForEach(mco =>
                    {
                        mco.ForEach(subMco =>
                        {
                            if (subMco.Name.Equals(deviceRole) && subMco.Value.Equals("deviceAdministrator"))
                            {
                                mcoList.Remove(mco);
                            }
                        });
                    });

                    accessControlPermissionMco.ToList().ForEach(mco =>
                    {
                        //Removing DefaultAccessGranted item from each mco
                        mco.Remove(mco.FirstOrDefault(subMco => subMco.Name.Equals(defaultAccessGranted)));

                        //Removing DeviceRole which doesn't contain allowed DeviceRole list from each mco
                        mco.Remove(mco.FirstOrDefault(subMco => subMco.Name.Equals(deviceRole) && !deviceRoleList.Contains(subMco.Value.ToString())));

                        mco.ForEach(mcoVal =>
                        {
                            if (mcoVal.Name.Equals(this.permissions))
                            {
                                Collection<List<Mco>> permissionVal = mcoVal.Value as Collection<List<Mco>>;
                                // Each element is one permission group; a group is removed whole
                                // when its Permission value is unlisted, and the snapshot keeps
                                // that removal from breaking the loop.
                                permissionVal.ToList().ForEach(permissions =>
                                {
                                    permissions.ForEach(subPermission =>
                                    {
                                        if (subPermission.Name.Equals(this.permission))
                                        {
                                            var permissionItem = subPermission.Value.ToString();
                                            if (!permissionList.Any(permission => permission.Equals(permissionItem)))
                                            {
                                                permissionVal.Remove(permissions);
                                            }
                                            // homeScreenCustomization passes the filter above and
                                            // is then renamed in place to homeScreen.
                                            if (permissionItem.Equals("homeScreenCustomization"))
                                            {
                                                subPermission.Value = "homeScreen";
                                            }
                                        }
                                    });
                                });
                            }
                        });
                    });

                    // With no new role, no CreateCustomRoles item is added, yet the in-place edits
                    // to the request entries still stand.
                    if (list.Count > 0)
                    {
                        Collection<List<Mco>> createCustomRoleValue = new Collection<List<Mco>>();
                        list.ToList().ForEach(mco =>
                        {
                            List<Mco> result = new List<Mco>();
                            mco.ForEach(subMco =>
                            {
                                // Example: {DeviceRoleName="Lab", RoleType="Custom", DeviceRole,
                                // Permissions} becomes {DeviceRoleName="Lab", RoleType="Custom"};
                                // a RoleType of BuiltInConfigurableRoles, or a sub-item valued
                                // "Device User", is left out.
                                if (!subMco.Name.Equals("Permissions") && !subMco.Name.Equals("DeviceRole"))
                                {
                                    if (subMco.Name.Equals("RoleType"))
                                    {
                                        if (!subMco.Value.Equals("BuiltInConfigurableRoles"))
                                        {
                                            result.Add(subMco);
                                        }
                                    }
                                    else
                                    {
                                        if (!deviceRoleNameList.Any(deviceRoleName => deviceRoleName.Equals(subMco.Value.ToString()))) 
                                        {
                                            result.Add(subMco);
                                        }
                                    }
                                }
                               
                            });
                            createCustomRoleValue.Add(result);
                        });

                        createCustomRoleMco.Value = createCustomRoleValue;
                        mcoItem.Value = accessControlPermissionMco;
                        // Appended at the end of mcos, after the DeleteCustomRoles item that was
                        // moved to the front.
                        mcoRequest.mcos.Add(createCustomRoleMco);
                        mcoRequest.AddMco(mcoItem);
                    }
                }
                catch (Exception exception)
                {
                    // Any failure in the device read or in the rewriting ends here, for example a
                    // sub-item with a null value or a role key repeated in the device reply.
                    Log.Error("Error Occured in AccessControlRequestProcessorForDJA: exceptionType= " + exception.GetType().Name
                               + ", exceptionMessage= " + exception.Message);
                    return false;
                }
            }
            return true;
        }

        /// <summary>
        /// Keeps entries whose DeviceRoleName is not yet on the device, plus, under ReplaceAll,
        /// those whose name is on the device but is not built-in (&amp;&amp; binds tighter than
        /// ||). Example: with "Lab" and "Guest" on the device, a requested "Lab" is kept only under
        /// ReplaceAll and a requested "Guest" never. Entries without a DeviceRoleName are not kept,
        /// and null input gives an empty collection.
        /// </summary>
        private Collection<List<Mco>> CreateCustomRoles(Collection<List<Mco>> subMcosLists)
        {
            List<string> builtInRoles = new List<string>() { "Guest", "User", "Device Administrator", "Device Guest", "Device User", "Device Service" }; 
            Collection<List<Mco>> listVal = new Collection<List<Mco>>();
            if (subMcosLists != null)
            {
                subMcosLists.ToList().ForEach(mco =>
                {
                    mco.ForEach(x =>
                    {
                        if (x.Name.Equals(deviceRoleName))
                        {
                            string DeviceRoleNameVal = x.Value.ToString();
                            if (!customRolesExists.Values.Any(a => a.Equals(DeviceRoleNameVal)) || "ReplaceAll".Equals(replacementBehavior) && !builtInRoles.Contains(DeviceRoleNameVal))
                            {
                                listVal.Add(mco);
                            }
                        }
                    });
                });
            }

            return listVal;
        }

        /// <summary>
        /// Reads the role list from the device over REST with the request's credentials and
        /// address; exceptions are not caught here but reach the catch in Process.
        /// </summary>
        private void GetValuesFromDevice(string customRolesURL)
        {
            XmlRestManager manager = new XmlRestManager(null);
            XmlRestSetting xmlSetting = new XmlRestSetting(customRolesURL, ".");
            xmlSetting.DeviceCredentials = mcoRequest.DeviceCredentials.NetworkLibraryCredentials;
            DeviceAddress deviceAddress = new DeviceAddress { HostAddress = mcoRequest.DeviceAddress };
            var responseString = manager.GetSettingValue(deviceAddress, xmlSetting);
            XmlDocument result = EapXDocument.CreateXmlDocument(responseString);

            string tagName = "dd:DeviceRoleName";
            XmlNodeList roleNameNodes = result == null ? null : result.GetElementsByTagName(tagName);
            foreach (XmlNode roleNameNode in roleNameNodes)
            {
                // The previous sibling's text becomes the key, and Dictionary.Add throws when a
                // key repeats.
                customRolesExists.Add(roleNameNode.PreviousSibling.InnerXml, roleNameNode.InnerXml);
            }
        }

        /// <summary>
        /// Swaps the named item with the first one, so the former first item takes its place: [A,
        /// B, DeleteCustomRoles] becomes [DeleteCustomRoles, B, A].
        /// </summary>
        private void ChangeMcoOrder(string mcoName)
        {
            var collection = mcoRequest.mcos;
            var elementToChangePosition = collection.ToList().FindIndex(x => x.Name == mcoName);
            Mco temp = collection[elementToChangePosition];
            collection[elementToChangePosition] = collection[0];
            collection[0] = temp;
            mcoRequest.mcos = collection;
        }
    }
}
