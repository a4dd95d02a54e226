/*
 * Rewrites a Set request for device access-control roles before it is sent. Process reads the
 * ReplacementBehavior parameter and loads the role names already on the device into
 * customRolesExists through GetValuesFromDevice. CreateCustomRoles then picks out the requested
 * roles that still have to be created, and Process strips DefaultAccessGranted entries,
 * non-built-in DeviceRole values and permissions outside permissionList. From firmware 4.0 on, new
 * roles travel in a separate CreateCustomRoles MCO without their permissions. Below 4.0, the
 * request MCO carries only the new roles, or every entry if there are none.
 */
using MelteRo;
using McoCommonLib.MCObjectModel;
using McoTranslation.CustomProcessors.AccessControlPermissionsIWS;
using McoTranslation.Message;
using McoTranslation.Utility;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Globalization;
using System.Linq;

namespace McoTranslation.CustomProcessors.AccessControlPermissionsIWS
{
    class AccessControlRequestProcessorForIWS : McoRequestProcessor
    {
        protected static readonly EapNetworkLib.IEapLogger log = EapNetworkLib.EapLog.McoTranslationLog;
        /// <summary>
        /// Entries chosen by CreateCustomRoles; they are the same List&lt;Mco&gt; objects held in
        /// the request value, so removals made through either reach both.
        /// </summary>
        private Collection<List<Mco>> list;
        /// <summary>
        /// Value of the request's ReplacementBehavior parameter, or null when the request has no
        /// parameters or lacks that key.
        /// </summary>
        private string replacementBehavior;
        private string accessControlPermissionsForLimo = "CreateCustomRoles";
        private string deleteCustomRoles = "DeleteCustomRoles";
        private string replaceAll = "ReplaceAll";
        private string appendNewIgnoreExisting = "AppendNewIgnoreExisting";
        private string defaultAccessGranted = "DefaultAccessGranted";
        private string deviceRole = "DeviceRole";
        private string deviceRoleName = "DeviceRoleName";
        private string permissions = "Permissions";
        private string permission = "Permission";
        /// <summary>
        /// Maps the content of the element just before each DeviceRoleName read from the device to
        /// that role name; filled by GetValuesFromDevice and read by CreateCustomRoles.
        /// </summary>
        private Dictionary<string, string> customRolesExists = new Dictionary<string, string>();
        private string createRoleURLLimo = "/AccessControl/Roles";
        private string createRoleURLIWS = "/AccessControl/Permissions.xml";
        private List<string> permissionList = new List<string>();
        private string mcVersion;
        /// <summary>
        /// Attribute list handed to the request MCO; RemoveNameSpace is added before it is
        /// assigned, and SetValueOneByOne is added to the same list afterwards.
        /// </summary>
        private List<McoAttribute> mcoAttributes = new List<McoAttribute>();  
        /// <summary>
        /// Firmware version parsed as a decimal and compared with valueIn (4.0) both to pick the
        /// URL and to pick the output layout; CreateCustomRoles reads it, so Process must set it
        /// first.
        /// </summary>
        private decimal compareTo;
        private decimal valueIn = 4.0m;

        public AccessControlRequestProcessorForIWS(McoDeviceRequest mcoRequest, RequestOperationType operationType)
                    : base(mcoRequest, operationType)
        {
        }

        public override bool Process(string mcoName)
        {
            // Permission names that may stay in a request; any Permissions entry whose Permission
            // value is not listed here is dropped further down.
            permissionList.AddRange(new string[] { "jobStatus","jobStatus-ViewAllJobs", "deviceMaintenance","deviceMaintenance-ManageSettings","admin-TroubleshootingMenu","admin",
                                                   "supplyStatus","copy","copy-Color","trayStatus","trayStatus-ModifyTrays","printFromUSBMassStorage","Print","print-Color",
                                                   "openFromDeviceMemory","fax","sendToEmail","sendToEmail-EditToField","sendToEmail-EditFromField","sendToEmail-EditSubjectField",
                                                   "sendToComputer","HP_saveToSharePoint_v1","modifyPublicAddressBook","sendToFolder","sendToUSBMassStorage","hpSIPs","contacts","service",
                                                 });
            // Built-in DeviceRole values; a DeviceRole entry with any other value is removed from
            // a role.
            List<string> deviceRoleNameList = new List<string>() { "Guest","User","deviceAdministrator","deviceGuest",
                                                                  "deviceUser","deviceService"};

            ICollection<Mco> retVal = McoHelper.GetMcos(MCFamily.DistributedEnterpriseInkMfp);
            Mco mco1 = retVal.FirstOrDefault(x => x.Name.Equals(accessControlPermissionsForLimo));
            Mco mco2 = retVal.FirstOrDefault(x => x.Name.Equals(deleteCustomRoles));
            Mco requestMco = McoRequest.mcos.FirstOrDefault(x => x.Name.Equals(mcoName));

            // Each inner list is one role, made of sub-MCOs such as DeviceRoleName, DeviceRole,
            // DefaultAccessGranted and Permissions.
            Collection<List<Mco>> subMcosLists = requestMco.Value as Collection<List<Mco>>;
            if (requestMco.ParametersDictionary.Count != 0)
            {
                // FirstOrDefault on a dictionary yields a pair with a null value when the key is
                // absent, so the null-conditional ToString leaves replacementBehavior null.
                replacementBehavior = requestMco.ParametersDictionary.FirstOrDefault(x => x.Key.Equals("ReplacementBehavior")).Value?.ToString();
            }
            if (replacementBehavior != null && replacementBehavior.Equals(appendNewIgnoreExisting))
            {
                // AppendNewIgnoreExisting is not handled, so the processor returns false without
                // touching the request.
                return false;
            }
            if (base.operationType == RequestOperationType.Set)
            {
                mcoAttributes.Add(McoAttribute.RemoveNameSpace);
                requestMco.McoAttributes = mcoAttributes;

                if (replacementBehavior != null && replacementBehavior.Equals(replaceAll))
                {
                    // ReplaceAll first deletes the existing custom roles, so DeleteCustomRoles is
                    // added and then swapped to the front of the request.
                    mcoRequest.AddMco(mco2);
                    ChangeMcoOrder(deleteCustomRoles);

                }
                try
                {
                    /// Getting values from device and filtering the custom roles that are already there on the device to avoid duplication.
                    mcVersion = mcoRequest.MCInfo.Version.ToString();
                    // A version string that is not a plain decimal, such as one with two dots,
                    // makes Convert.ToDecimal throw, and the catch below then returns false.
                    compareTo = Convert.ToDecimal(mcVersion, CultureInfo.InvariantCulture);
                    string URL = (compareTo >= valueIn) ? createRoleURLLimo : createRoleURLIWS;
                    GetValuesFromDevice(URL);
                    // Collection<T> built from an IList wraps that list rather than copying it, so
                    // value changes made in CreateCustomRoles also show in subMcosLists.
                    Collection<List<Mco>> subMcosListsList = new Collection<List<Mco>>(subMcosLists);
                    list = CreateCustomRoles(subMcosListsList);
                    list.ToList().ForEach(mco => { mco.Remove(mco.FirstOrDefault(subMco => subMco.Name.Equals(deviceRole) && !deviceRoleNameList.Contains(subMco.Value.ToString()))); });

                    // Tells the DeleteCustomRoles MCO that ReplaceAll found no custom role to
                    // create.
                    if (replacementBehavior != null && replacementBehavior.Equals(replaceAll) && !list.Any())
                    {
                        mco2.AddParameter("CustomRolesPresent", "False");
                    }
                    subMcosLists.ToList().ForEach(mco =>
                    {
                        mco.Remove(mco.FirstOrDefault(subMco => subMco.Name.Equals(defaultAccessGranted)));
                        mco.Remove(mco.FirstOrDefault(subMco => subMco.Name.Equals(deviceRole) && !deviceRoleNameList.Contains(subMco.Value.ToString())));

                        // Nested permission filter: a Permissions entry is removed whole when its
                        // Permission value is not in permissionList; ToList snapshots let the loop
                        // remove from the lists it walks.
                        subMcosLists.ToList().ForEach(subMco => subMco.ForEach(mcoVal =>
                        {
                            if (mcoVal.Name.Equals(permissions))
                            {
                                Collection<List<Mco>> permissionVal = mcoVal.Value as Collection<List<Mco>>;
                                permissionVal.ToList().ForEach(permissions => permissions.ForEach
                                                                (subPermission => { if (subPermission.Name.Equals(permission))
                                                                { var val = subPermission.Value.ToString();
                                                                        if (!permissionList.Any(permission => permission.Equals(val)))
                                                                            permissionVal.Remove(permissions);
                                                                    }
                                                            }                                                                    ));
                             }
                        }));
                    });
                    mcoAttributes.Add(McoAttribute.SetValueOneByOne);

                    // Below 4.0 the request sends only the roles to create; when there are none it
                    // falls back to every entry.
                    requestMco.Value = list;
                    if (list.Count == 0)
                    {
                        requestMco.Value = subMcosLists;
                    }
                    // From 4.0 on, new roles are created by the CreateCustomRoles MCO and their
                    // permissions are set by the request MCO.
                    if (compareTo >= valueIn)
                    {
                        if (list.Count > 0)
                        {
                            Collection<List<Mco>> subMco = new Collection<List<Mco>>();
                            list.ToList().ForEach(mco => {
                                List<Mco> l = new List<Mco>();
                                foreach (Mco m in mco)
                                {
                                    // Copies each new role without its Permissions sub-MCO,
                                    // leaving the original entry intact for the request MCO.
                                    if (!m.Name.Equals("Permissions"))
                                    {
                                        l.Add(m);
                                    }
                                }

                                subMco.Add(l); });

                            mco1.Value = subMco;
                            mcoRequest.mcos.Add(mco1);


                        }
                        requestMco.Value = subMcosLists;
                        mcoRequest.AddMco(requestMco);
                    }
                }
                catch (Exception e)
                {
                    // Any failure in fetching, parsing or filtering is logged with its type and
                    // message, and the request is reported as not processed.
                    log.Error(("Error Occured in " + typeof(AccessControlRequestProcessorForIWS).Name + ": exceptionType= " + e.GetType().Name + ", exceptionMessage= " + e.Message));
                    return false;
                }
            }
            return true;
        }
        /// <summary>
        /// Swaps the named MCO with the first one rather than shifting the rest; for [A, B,
        /// DeleteCustomRoles] the result is [DeleteCustomRoles, B, A]. A name that is not present
        /// gives index -1, and the indexer then throws.
        /// </summary>
        private void ChangeMcoOrder(string mcoName)
        {
            Collection<Mco> mcoC = mcoRequest.mcos;
            int index = mcoC.ToList().FindIndex(x => x.Name == mcoName);
            Mco m = mcoC[index];
            mcoC[index] = mcoC[0];
            mcoC[0] = m;
            mcoRequest.mcos = mcoC;
        }

        /// <summary>
        /// Reads the current roles from the device at the given URL using the request's credentials
        /// and address, and records every dd:DeviceRoleName element in customRolesExists.
        /// </summary>
        private void GetValuesFromDevice(string CustomRolesURL)
        {
            EapNetworkLib.XmlRestManager restManager = new EapNetworkLib.XmlRestManager(null);
            EapNetworkLib.XmlRestSetting restSetting = new EapNetworkLib.XmlRestSetting(
                        CustomRolesURL, ".");
            restSetting.DeviceCredentials = mcoRequest.DeviceCredentials.NetworkLibraryCredentials;
            EapNetworkLib.DeviceAddress deviceAddress = new EapNetworkLib.DeviceAddress() { HostAddress = mcoRequest.DeviceAddress };
            var xmlDoc = EapXmlRepository.EapXDocument.CreateXmlDocument(restManager.GetSettingValue(deviceAddress, restSetting));
            string nodeName = "dd:DeviceRoleName";
            // GetElementsByTagName matches on the qualified name, so the device XML must use the
            // dd prefix for these elements to be found.
            var customRoles = xmlDoc?.GetElementsByTagName(nodeName);
            foreach (System.Xml.XmlNode node in customRoles)
            {
                // Dictionary.Add throws on a repeated key, which Process catches and turns into a
                // false result.
                customRolesExists.Add(node.PreviousSibling.InnerXml, node.InnerXml);
            }
        }
        /// <summary>
        /// Returns the role entries whose DeviceRoleName is not yet on the device, or, under
        /// ReplaceAll, any role that is not built-in; a null input gives an empty collection. It
        /// depends on compareTo and customRolesExists having been set by Process.
        /// </summary>
        public Collection<List<Mco>> CreateCustomRoles(Collection<List<Mco>> subMcosLists)
        {
            // Display names of built-in roles as they appear in DeviceRoleName values, unlike the
            // identifiers that Process checks DeviceRole values against.
            List<string> builtInRoles = new List<string>() { "Guest","User","Device Administrator","Device Guest",
                                                                  "Device User","Device Service"};
            Collection<List<Mco>> listVal = new Collection<List<Mco>>();
            if (subMcosLists != null)
            {

                // On firmware below 4.0, a built-in role name found on the device ("Guest",
                // "User") is set only on the DeviceRoleName entries in the request that hold the
                // name a Get reports for it ("Device Guest", "Device User").
                if (compareTo < valueIn)
                {

                    foreach (var item1 in builtInRoles)
                    {
                        foreach (var item2 in customRolesExists?.Values)
                        {
                            if (item1.Equals(item2))
                            {
                                foreach (List<Mco> mco in subMcosLists.ToList())
                                {
                                    foreach (Mco subMco in mco)
                                    {
                                        if (subMco.Name.Equals(deviceRoleName))
                                        {
                                            string val = subMco.Value.ToString();
                                            if (val.Equals("Device " + item1))
                                            {
                                                subMco.Value = item1;
                                            }
                                        }
                                    }
                                }

                            }
                        }
                    }
                }
                // Example: the device has Sales and Guest, and the request holds Sales, Marketing
                // and Device Guest on firmware 3.0. Device Guest was renamed Guest above, so only
                // Marketing is picked. Under ReplaceAll, Sales is picked too, while Guest stays
                // out because it is built-in.
                subMcosLists.ToList().ForEach(mco => mco.ForEach(x =>
                {
                    if (x.Name.Equals(deviceRoleName))
                    {
                        string DeviceRoleNameVal = x.Value.ToString();
                        if (!customRolesExists.Values.Any(a => a.Equals(DeviceRoleNameVal)) ||
                           (replacementBehavior != null && replacementBehavior.Equals("ReplaceAll") && (!builtInRoles.Contains(DeviceRoleNameVal))))
                        {
                            // The whole role entry is added by reference, so later removals made
                            // through the returned collection change the request's own entries.
                            listVal.Add(mco);
                        }
                    }
                }));

            }
            return listVal;
        }

    }
}
