/*
 * Turns a sign-in-method request for the DesignjetAtlasMfp family into device MCOs. Process finds
 * template MCOs by name in the family catalog. On Get it queues six of them with their catalog
 * values. On Set it first reads the device's current user-group mapping IDs to queue a delete,
 * then walks each entry of the named input item: two-item entries set an LDAP or Windows default
 * role, and other entries become filled copies of the matching LDAP or Windows group or
 * single-user mapping template. The fields carry templates and results from Process into the
 * helpers, and the AssignRolesToUser item is removed afterwards.
 */
namespace McoTranslation.CustomProcessors.SignInMethod
{
    using System;
    using System.Collections.Generic;
    using System.Collections.ObjectModel;
    using System.Linq;
    using MelteRo;
    using EapNetworkLib;
    using EapXmlRepository;
    using McoCommonLib;
    using McoCommonLib.MCObjectModel;
    using McoTranslation.Message;
    using McoTranslation.Utility;
    using MCVersion = McoCommonLib.MCVersion;

    /// <summary>
    /// Makes way for SignInMethods specific to DJA
    /// </summary>
    public class SignInMethodRequestProcessorForDJA : McoRequestProcessor
    {
        private static readonly IEapLogger Log = EapLog.McoTranslationLog;
        /// <summary>
        /// Value of the request item whose name matches the one passed to Process; each inner list
        /// is one entry's child values.
        /// </summary>
        private Collection<List<Mco>> inputMcos;
        /// <summary>
        /// Catalog template for LDAP group mappings; its Value, read as a list in the next field,
        /// supplies the child templates the group helper copies.
        /// </summary>
        private Mco ldapUserMappingsForGroup;
        private List<Mco> ldapUserMappingsForGroupMcos;
        private Mco ldapUserMappingsForSingleUser;
        private List<Mco> ldapUserMappingsForSingleUserMcos;
        private Mco windowsUserMappingsForGroupRole;
        private List<Mco> windowsUserMappingsForGroupRoleMcos;
        private Mco windowsUserMappingsForSingleRole;
        private List<Mco> windowsUserMappingsForSingleRoleMcos;
        /// <summary>
        /// Default-role templates: the two-item branch writes the normalized role name straight
        /// into these shared objects before queuing them.
        /// </summary>
        private Mco signInMethodLDAPDefaultRole;
        private Mco signInMethodWindowsAuthentication;
        /// <summary>
        /// Template whose Value is set to the device's mapping IDs during a Set.
        /// </summary>
        private Mco deleteUserMappings;
        private Mco assignRolesToUser;

        private Dictionary<string, string> deviceRoleNameList = new Dictionary<string, string>();
        private Collection<List<Mco>> mcoListForLdapGroup = new Collection<List<Mco>>();
        private Collection<List<Mco>> mcoListForLdapSingle = new Collection<List<Mco>>();
        private Collection<List<Mco>> mcoListForWindowsGroup = new Collection<List<Mco>>();
        private Collection<List<Mco>> mcoListForWindowsSingle = new Collection<List<Mco>>();
        /// <summary>
        /// InnerXml text of each dd:IDNumber element the device returns; GetValuesFromDevice only
        /// appends, so IDs from an earlier Set on this instance stay in the list.
        /// </summary>
        private List<Object> idList = new List<Object>();
        /// <summary>
        /// Instance-level accumulators: every LDAP group or single-user entry processed by this
        /// instance appends its filled copies here, so later items carry the copies of earlier
        /// entries too.
        /// </summary>
        private List<Mco> ldapGroupMappings = new List<Mco>();
        private List<Mco> ldapSingleUserMappings = new List<Mco>();

        /// <summary>
        /// Initializes a new instance of the <see cref="SignInMethodRequestProcessorForDJA" /> class.
        /// </summary>
        /// <param name="mcoRequest">Request associated with this processor</param>
        /// <param name="operationType">Operation type of the request</param>
        public SignInMethodRequestProcessorForDJA(McoDeviceRequest mcoRequest, RequestOperationType operationType)
             : base(mcoRequest, operationType)
        {
        }

        /// <summary>
        /// Processes the SignInMethod Request for DJA
        /// </summary>
        /// <param name="mcoName">Mco Name</param>
        /// <returns>The task result will contain a boolean specifying whether the request processor is processed. True if it was scuccessfully processed, else false.</returns>
        public override bool Process(string mcoName)
        {
            try
            {
                // Each lookup below uses Single, so a name missing from the catalog, or present
                // twice, throws; the catch turns that into a false result.
                var mcos = McoHelper.GetMcos(MCFamily.DesignjetAtlasMfp);
                // FirstOrDefault gives null when the request has no AssignRolesToUser item.
                assignRolesToUser = mcoRequest.Mcos.FirstOrDefault(a => a.Name.Equals("AssignRolesToUser"));
                ldapUserMappingsForGroup = mcos.Single(m => m.Name.Equals("LDAPUserMappingsForGroup"));
                // The as cast yields null when Value is not a List<Mco>; a Set entry that then
                // iterates this list throws and Process returns false.
                ldapUserMappingsForGroupMcos = ldapUserMappingsForGroup.Value as List<Mco>;
                ldapUserMappingsForSingleUser = mcos.Single(m => m.Name.Equals("LDAPUserMappingsForSingleUser"));
                ldapUserMappingsForSingleUserMcos = ldapUserMappingsForSingleUser.Value as List<Mco>;
                windowsUserMappingsForGroupRole = mcos.Single(m => m.Name.Equals("WindowsUserMappingsForGroupRole"));
                windowsUserMappingsForGroupRoleMcos = windowsUserMappingsForGroupRole.Value as List<Mco>;
                windowsUserMappingsForSingleRole = mcos.Single(m => m.Name.Equals("WindowsUserMappingsForSingleUser"));
                windowsUserMappingsForSingleRoleMcos = windowsUserMappingsForSingleRole.Value as List<Mco>;
                signInMethodLDAPDefaultRole = mcos.Single(m => m.Name.Equals("SignInMethodLDAPDefaultRole"));
                signInMethodWindowsAuthentication = mcos.Single(m => m.Name.Equals("SignInMethodWindowsDefaultRole"));
                deleteUserMappings = mcos.Single(m => m.Name.Equals("DeleteUserMappings"));
                // Get queues the mapping and default-role templates with their catalog values; the
                // delete template is queued only on Set.
                if (mcoRequest.RequestOperationType == RequestOperationType.Get)
                {
                    mcoRequest.AddMco(ldapUserMappingsForGroup);
                    mcoRequest.AddMco(ldapUserMappingsForSingleUser);
                    mcoRequest.AddMco(windowsUserMappingsForGroupRole);
                    mcoRequest.AddMco(windowsUserMappingsForSingleRole);
                    mcoRequest.AddMco(signInMethodLDAPDefaultRole);
                    mcoRequest.AddMco(signInMethodWindowsAuthentication);
                }

                if (mcoRequest.RequestOperationType == RequestOperationType.Set)
                {
                    // Current mappings are read from the device before any input entry is handled,
                    // so the delete goes in ahead of the new mappings.
                    GetValuesFromDevice("/DevMgmt/Authentication/UserGroupMappings.xml");
                    // The value is set even when no IDs are found, but the item is queued only if
                    // there is at least one; for example, IDs "3" and "7" give a delete item
                    // holding both.
                    deleteUserMappings.Value = idList;
                    if (idList.Count != 0) 
                    {
                        mcoRequest.AddMco(deleteUserMappings);
                    }

                    // ToList takes a snapshot, so items the helpers add while this loop runs are
                    // not visited by it.
                    mcoRequest.mcos.ToList().ForEach(subMco =>
                    {
                        if (subMco.Name.Equals(mcoName))
                        {
                            // Only a Collection<List<Mco>> value is handled; any other type gives
                            // null and the item is passed over.
                            inputMcos = subMco.Value as Collection<List<Mco>>;
                            if (inputMcos != null)
                            {
                                inputMcos.ToList().ForEach(
                                    mco =>
                                    {
                                        // An entry with exactly two children (role and sign-in
                                        // method) sets a default role; any other count is read as
                                        // a mapping with name, type, role and method.
                                        if (mco.Count == 2)
                                        {
                                            this.AssignValuesForSignInMethodMco(mco);
                                        }
                                        else
                                        {
                                            this.AssignValuesForSignInMethodGroupMco(mco);
                                        }
                                    });
                            }
                        }
                    });
                }
            }
            catch (Exception ex)
            {
                // On failure the method returns here, so the AssignRolesToUser removal below runs
                // only after a successful pass.
                Log.ErrorFormat("Error Occured in request Processor: ", ex);
                return false;
            }

            // Runs for every operation type that got this far, including Get.
            mcoRequest.mcos.Remove(assignRolesToUser);

            return true;
        }

        /// <summary>
        /// Fetches the XML at the given URL from the request's device with the request's
        /// credentials and collects every ID it lists into idList.
        /// </summary>
        private void GetValuesFromDevice(string userMappingUrl)
        {
            XmlRestManager webMan = new XmlRestManager(null);
            XmlRestSetting settingSpec = new XmlRestSetting(userMappingUrl, ".");
            settingSpec.DeviceCredentials = this.mcoRequest.DeviceCredentials.NetworkLibraryCredentials;
            DeviceAddress deviceAddress = new DeviceAddress()
            {
                HostAddress = this.mcoRequest.DeviceAddress
            };
           
            // A failed fetch or parse throws and reaches the catch in Process.
            var value = webMan.GetSettingValue(deviceAddress, settingSpec);
            System.Xml.XmlDocument doc = EapXDocument.CreateXmlDocument(value);
            // GetElementsByTagName matches the qualified name, prefix included, so only elements
            // written as dd:IDNumber are collected.
            var nodes = doc?.GetElementsByTagName("dd:IDNumber");
            foreach (System.Xml.XmlNode node in nodes)
            {
                // For <dd:IDNumber>5</dd:IDNumber> this adds the string "5".
                idList.Add(node.InnerXml);
            }
        }

        /// <summary>
        /// Handles a two-item entry by putting the normalized role on the LDAP or Windows
        /// default-role template and queuing that template.
        /// </summary>
        private void AssignValuesForSignInMethodMco(List<Mco> mco)
        {
            string signINMethod = string.Empty;
            string roleName = string.Empty;

            mco.ForEach(val =>
            {
                // Spaces are removed and the first letter is lowercased: "Device Administrator"
                // becomes "DeviceAdministrator", then "deviceAdministrator"; a role of only spaces
                // leaves an empty string and roleName[0] throws.
                if (val.Name.Equals("RoleName"))
                {
                    String role = val.Value.ToString();
                    roleName = role.Replace(" ", string.Empty);
                    roleName = char.ToLowerInvariant(roleName[0]) + roleName.Substring(1);
                }
                else if (val.Name.Equals("SignInMethod"))
                {
                    signINMethod = val.Value.ToString();
                }
            });

            // Only the exact, case-sensitive "LDAP" picks the LDAP default role; any other method,
            // or a missing one left as empty, falls to the Windows default role.
            if (signINMethod.Equals("LDAP"))
            {
                signInMethodLDAPDefaultRole.Value = roleName;
                mcoRequest.AddMco(signInMethodLDAPDefaultRole);
            }
            else
            {
                signInMethodWindowsAuthentication.Value = roleName;
                mcoRequest.AddMco(signInMethodWindowsAuthentication);
            }
        }

        /// <summary>
        /// Handles a mapping entry: reads its name, type, role and method, then fills copies of the
        /// one template set that matches the method and type.
        /// </summary>
        private void AssignValuesForSignInMethodGroupMco(List<Mco> parentMco)
        {
            string roleName = string.Empty;
            string nameMcoVal = string.Empty;
            string type = string.Empty;
            string signInMethod = string.Empty;

            // Any child not named Name, Type or RoleName is taken as the sign-in method; if
            // several are present, the last one wins.
            parentMco.ForEach(val =>
            {
                if (val.Name.Equals("Name"))
                {
                    nameMcoVal = val.Value.ToString();
                }
                else if (val.Name.Equals("Type"))
                {
                    type = val.Value.ToString();
                }
                else if (val.Name.Equals("RoleName"))
                {
                    String role = val.Value.ToString();
                    roleName = role.Replace(" ", string.Empty);
                    // Same normalization as the default-role path: "Guest User" becomes
                    // "guestUser".
                    roleName = char.ToLowerInvariant(roleName[0]) + roleName.Substring(1);
                }
                else
                {
                    signInMethod = val.Value.ToString();
                }
            });

            // Only the four exact, case-sensitive pairs of LDAP or Windows with Group or User act;
            // any other pair adds nothing to the request.
            if (signInMethod.Equals("LDAP") && type.Equals("Group"))
            {
                // The filled copies of every LDAP group mapping in the request add up in one list.
                List<Mco> lstMco = ldapGroupMappings;
                Collection<Mco> collMco = new Collection<Mco>();
                List<Mco> lstMcos = new List<Mco>();

                // The template has three levels: top-level children whose Value is a list of
                // mapping groups, each group holding leaf mappings. A Value of the wrong type
                // throws at the cast or the foreach.
                foreach (var ldapUserMappingsForGroupMco in ldapUserMappingsForGroupMcos)
                {
                    foreach (var mappingGroup in (List<Mco>)ldapUserMappingsForGroupMco.Value)
                    {
                        foreach (var mapping in mappingGroup.Value as List<Mco>)
                        {
                            // Each leaf copy keeps the template's name, type and metadata; a leaf
                            // named RoleName takes the role, and every other leaf takes the
                            // entry's name, e.g. name "Sales" with role "Guest User" gives
                            // "guestUser" and "Sales".
                            lstMcos.Add(
                            new Mco(mapping.Name, null, mapping.Type)
                            {
                                Metadata = mapping.Metadata,
                                Value = mapping.Name == "RoleName" ? roleName : nameMcoVal
                            });
                        }

                        // The group copy keeps the template group's name, type and metadata, with
                        // the leaf copies as its Value.
                        collMco.Add(
                            new Mco(mappingGroup.Name, null, mappingGroup.Type)
                            {
                                Metadata = mappingGroup.Metadata,
                                Value = lstMcos
                            });
                    }

                    // The top-level copy goes into the ldapGroupMappings field, not a local list,
                    // so it stays there for later LDAP group entries.
                    lstMco.Add(
                        new Mco(ldapUserMappingsForGroupMco.Name, null, ldapUserMappingsForGroupMco.Type)
                        {
                            Metadata = ldapUserMappingsForGroupMco.Metadata,
                            Value = collMco
                        });
                }

                // A new item with the template's name, type, metadata and attributes holds the
                // filled copies and replaces the one queued for an earlier mapping; the shared
                // template stays unchanged.
                mcoRequest.AddMco(
                    new Mco(ldapUserMappingsForGroup.Name, lstMco, ldapUserMappingsForGroup.Type)
                    {
                        Metadata = ldapUserMappingsForGroup.Metadata,
                        McoAttributes = ldapUserMappingsForGroup.McoAttributes
                    });
            }
            else if (signInMethod.Equals("LDAP") && type.Equals("User"))
            {
                // Same walk as the LDAP group branch, over the single-user template, with results
                // gathered in the ldapSingleUserMappings field across entries.
                List<Mco> lstMco = ldapSingleUserMappings;
                Collection<Mco> collMco = new Collection<Mco>();
                List<Mco> lstMcos = new List<Mco>();

                foreach (var ldapUserMappingsForSingleUserMco in ldapUserMappingsForSingleUserMcos)
                {
                    foreach (var mappingGroup in (List<Mco>)ldapUserMappingsForSingleUserMco.Value)
                    {
                        foreach (var mapping in mappingGroup.Value as List<Mco>)
                        {
                            lstMcos.Add(
                            new Mco(mapping.Name, null, mapping.Type)
                            {
                                Metadata = mapping.Metadata,
                                Value = mapping.Name == "RoleName" ? roleName : nameMcoVal
                            });
                        }

                        collMco.Add(
                            new Mco(mappingGroup.Name, null, mappingGroup.Type)
                            {
                                Metadata = mappingGroup.Metadata,
                                Value = lstMcos
                            });
                    }

                    lstMco.Add(
                        new Mco(ldapUserMappingsForSingleUserMco.Name, null, ldapUserMappingsForSingleUserMco.Type)
                        {
                            Metadata = ldapUserMappingsForSingleUserMco.Metadata,
                            Value = collMco
                        });
                }

                // As in the group branch, a new item built from the template's name, type,
                // metadata and attributes carries the copies, and the catalog template keeps its
                // own Value.
                mcoRequest.AddMco(
                    new Mco(ldapUserMappingsForSingleUser.Name, lstMco, ldapUserMappingsForSingleUser.Type)
                    {
                        Metadata = ldapUserMappingsForSingleUser.Metadata,
                        McoAttributes = ldapUserMappingsForSingleUser.McoAttributes
                    });
            }
            else if (signInMethod.Equals("Windows") && type.Equals("Group"))
            {
                // Unlike the LDAP branches, the result list is local, so each Windows group entry
                // starts from an empty list.
                List<Mco> lstMco = new List<Mco>();
                Collection<Mco> collMco = new Collection<Mco>();
                List<Mco> lstMcos = new List<Mco>();

                foreach (var windowsUserMappingsForGroupRoleMco in windowsUserMappingsForGroupRoleMcos)
                {
                    foreach (var mappingGroup in (List<Mco>)windowsUserMappingsForGroupRoleMco.Value)
                    {
                        foreach (var mapping in mappingGroup.Value as List<Mco>)
                        {
                            lstMcos.Add(
                            new Mco(mapping.Name, null, mapping.Type)
                            {
                                Metadata = mapping.Metadata,
                                Value = mapping.Name == "RoleName" ? roleName : nameMcoVal
                            });
                        }

                        collMco.Add(
                            new Mco(mappingGroup.Name, null, mappingGroup.Type)
                            {
                                Metadata = mappingGroup.Metadata,
                                Value = lstMcos
                            });
                    }

                    lstMco.Add(
                        new Mco(windowsUserMappingsForGroupRoleMco.Name, null, windowsUserMappingsForGroupRoleMco.Type)
                        {
                            Metadata = windowsUserMappingsForGroupRoleMco.Metadata,
                            Value = collMco
                        });
                }

                // The result is written onto the shared template itself, which is then queued; a
                // later Windows group entry in the same request overwrites this Value.
                windowsUserMappingsForGroupRole.Value = lstMco;
                mcoRequest.AddMco(windowsUserMappingsForGroupRole);
            }
            else if (signInMethod.Equals("Windows") && type.Equals("User"))
            {
                // Same walk over the Windows single-user template, again with a fresh local result
                // list for each entry.
                List<Mco> lstMco = new List<Mco>();
                Collection<Mco> collMco = new Collection<Mco>();
                List<Mco> lstMcos = new List<Mco>();

                foreach (var windowsUserMappingsForSingleRoleMco in windowsUserMappingsForSingleRoleMcos)
                {
                    foreach (var mappingGroup in (List<Mco>)windowsUserMappingsForSingleRoleMco.Value)
                    {
                        foreach (var mapping in mappingGroup.Value as List<Mco>)
                        {
                            lstMcos.Add(
                            new Mco(mapping.Name, null, mapping.Type)
                            {
                                Metadata = mapping.Metadata,
                                Value = mapping.Name == "RoleName" ? roleName : nameMcoVal
                            });
                        }

                        collMco.Add(
                            new Mco(mappingGroup.Name, null, mappingGroup.Type)
                            {
                                Metadata = mappingGroup.Metadata,
                                Value = lstMcos
                            });
                    }

                    lstMco.Add(
                        new Mco(windowsUserMappingsForSingleRoleMco.Name, null, windowsUserMappingsForSingleRoleMco.Type)
                        {
                            Metadata = windowsUserMappingsForSingleRoleMco.Metadata,
                            Value = collMco
                        });
                }

                // As in the Windows group branch, the shared template's Value is replaced and the
                // template itself is queued.
                windowsUserMappingsForSingleRole.Value = lstMco;
                mcoRequest.AddMco(windowsUserMappingsForSingleRole);
            }
        }

        /// <summary>
        /// This will frame the mco object.
        /// </summary>
        /// <param name="mcoName">Name of the mco.</param> 
        /// <param name="value">Value of the mco.</param>
        /// <param name="type">Type of the mco.</param> 
        /// <param name="mcoType">Capability Value Type.</param>
        /// <param name="path">Path of the mco.</param>
        /// <returns>Mco with specified values.</returns>
        private static Mco FrameMco(string mcoName, object value, McoType type, CapabilityValueType mcoType, string path)
        {
            // Builds a read-write MCO with the given value type, a relative identifier set to the
            // path, a relative empty category and a version start of "0.0".
            return new Mco(mcoName, value, type)
            {
                Metadata = new McoMetadata(new Metadata()
                {
                    Identifier = new Identifier()
                    {
                        relative = true,
                        relativeSpecified = true,
                        Value = path
                    },
                    Category = new Category()
                    {
                        relative = true,
                        relativeSpecified = true,
                        Value = ""
                    },
                    MCVersion = new MCVersion()
                    {
                        Start = "0.0"
                    },
                    Capability = new Capability()
                    {
                        Access = CapabilityAccess.ReadWrite,
                        ValueType = mcoType
                    }
                })
            };
        }
    }
}
