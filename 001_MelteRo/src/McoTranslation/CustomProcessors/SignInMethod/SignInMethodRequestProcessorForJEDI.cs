/*
 * Translates sign-in method requests for the device. For a Get it queues the default-role and
 * user-mapping templates unchanged. For a Set it first reads the device's role list over XML REST,
 * then rewrites each incoming role entry into one of those templates and queues it. Process loads
 * seven templates from the enterprise family, picks a branch by operation type, and routes each
 * input list by size: two entries go to the default-role path, any other size to the user-mapping
 * path. Role names are resolved through deviceRoleNameList, so GetValuesFromDevice must fill it
 * before any input is routed. Any exception ends the run with false, and only a completed run
 * removes AssignRolesToUser from the request.
 */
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

namespace McoTranslation.CustomProcessors.SignInMethod
{
    /// <summary>
    /// Holds per-request state: the templates, the device role lookup and the mapping collections
    /// all live in instance fields, so one instance serves one Process call.
    /// </summary>
    public class SignInMethodRequestProcessorForJEDI : McoRequestProcessor
    {
        private static readonly IEapLogger Log = EapLog.McoTranslationLog;

        /// <summary>
        /// Set from the Value of the request entry named mcoName; each inner list is one sign-in
        /// assignment.
        /// </summary>
        private Collection<List<Mco>> inputMcos;
        /// <summary>
        /// Filled by GetValuesFromDevice: the key is the text of the node before each
        /// dd:DeviceRoleName element, and the value is that element's text. Lookups search the
        /// values and return the key.
        /// </summary>
        private readonly Dictionary<string, string> deviceRoleNameList = new Dictionary<string, string>();
        /// <summary>
        /// Templates taken from the enterprise family in Process; the Set paths overwrite their
        /// Value and queue them on the request.
        /// </summary>
        private Mco signInMethodLDAPDefaultRole;
        private Mco signInMethodWindowsAuthentication;
        private Mco ldapUserMappingsForGroup;
        private Mco ldapUserMappingsForSingleUser;
        private Mco windowsUserMappingsForGroupRole;
        private Mco windowsUserMappingsForSingleRole;
        /// <summary>
        /// Taken from the request itself and may be null; it is removed from the request after a
        /// successful run.
        /// </summary>
        private Mco assignRolesToUser;
        private Mco roleDetails;

        /// <summary>
        /// These grow across calls to AssignValuesForSignInMethodGroupMco, one per mapping
        /// template, so every mapping entry of the input ends up in its template's Value.
        /// </summary>
        private readonly Collection<List<Mco>> mcoListForLdapGroup = new Collection<List<Mco>>();
        private readonly Collection<List<Mco>> mcoListForLdapSingle = new Collection<List<Mco>>();
        private readonly Collection<List<Mco>> mcoListForWindowsGroup = new Collection<List<Mco>>();
        private readonly Collection<List<Mco>> mcoListForWindowsSingle = new Collection<List<Mco>>();

        public SignInMethodRequestProcessorForJEDI(McoDeviceRequest mcoRequest, RequestOperationType operationType)
            : base(mcoRequest, operationType)
        {
        }

        public override bool Process(string mcoName)
        {
            try
            {
                var enterpriseMcos = McoHelper.GetMcos(MCFamily.EnterpriseMfp);
                // Single throws when the family has zero or several entries with the name; the
                // catch below then makes Process return false.
                roleDetails = enterpriseMcos.Single(m => m.Name.Equals("DeleteSignInMethod"));
                assignRolesToUser = mcoRequest.Mcos.FirstOrDefault(a => a.Name.Equals("AssignRolesToUser"));
                signInMethodLDAPDefaultRole = enterpriseMcos.Single(m => m.Name.Equals("SignInMethodLDAPDefaultRole"));
                signInMethodWindowsAuthentication =
                    enterpriseMcos.Single(m => m.Name.Equals("SignInMethodWindowsDefaultRole"));
                ldapUserMappingsForGroup = enterpriseMcos.Single(m => m.Name.Equals("LDAPUserMappingsForGroup"));
                ldapUserMappingsForSingleUser =
                    enterpriseMcos.Single(m => m.Name.Equals("LDAPUserMappingsForSingleUser"));
                windowsUserMappingsForGroupRole =
                    enterpriseMcos.Single(m => m.Name.Equals("WindowsUserMappingsForGroupRole"));
                windowsUserMappingsForSingleRole =
                    enterpriseMcos.Single(m => m.Name.Equals("WindowsUserMappingsForSingleUser"));
                // Get does no role lookup; it only queues the templates as loaded.
                if (mcoRequest.RequestOperationType == RequestOperationType.Get)
                {
                    McoRequest.AddMco(roleDetails);
                    mcoRequest.AddMco(signInMethodLDAPDefaultRole);
                    mcoRequest.AddMco(signInMethodWindowsAuthentication);
                    mcoRequest.AddMco(ldapUserMappingsForGroup);
                    mcoRequest.AddMco(ldapUserMappingsForSingleUser);
                    mcoRequest.AddMco(windowsUserMappingsForGroupRole);
                    mcoRequest.AddMco(windowsUserMappingsForSingleRole);
                }
                if (mcoRequest.RequestOperationType == RequestOperationType.Set)
                {
                    //Call rolepolicyagent and match input Mco's DeviceRoleName value with JEDI network friendlyName
                    GetValuesFromDevice("/rolepolicyagent");
                    // Only the entry named mcoName is read. Its Value must be a
                    // Collection<List<Mco>>, otherwise the as cast gives null and nothing is
                    // queued for it.
                    mcoRequest.mcos.ToList().ForEach(subMco =>
                    {
                        if (subMco.Name.Equals(mcoName))
                        {
                            inputMcos = subMco.Value as Collection<List<Mco>>;
                            inputMcos?.ToList().ForEach(mco =>
                            {
                                // A two-entry list holds RoleName and SignInMethod; longer or
                                // shorter lists are treated as user or group mappings.
                                if (mco.Count == 2)
                                    AssignValuesForSignInMethodMco(mco);
                                else
                                    AssignValuesForSignInMethodGroupMco(mco);
                            });
                        }
                    });
                }
            }
            catch (Exception x)
            {
                Log.Error("Error Occured in SignInMethodRequestProcessorForJEDI: exceptionType= "
                          + x.GetType().Name
                          + ", exceptionMessage= " + x.Message);
                return false;
            }
            // Runs only after the try block completes without an exception.
            mcoRequest.mcos.Remove(assignRolesToUser);
            return true;
        }

        /// <summary>
        /// Resolves the role name and sign-in method from one two-entry list, then stores the role
        /// name in the LDAP or Windows default-role template and queues that template.
        /// </summary>
        private void AssignValuesForSignInMethodMco(List<Mco> mco)
        {
            string signINMethod = string.Empty;
            string roleName = string.Empty;
            mco.ForEach(val =>
            {
                if (val.Name.Equals("RoleName"))
                {
                    var deviceRoleName = val.Value.ToString();
                    // Reverse lookup: takes the first key whose device role name equals the input,
                    // in the dictionary's enumeration order.
                    var mcoRoleName = deviceRoleNameList.Where(role => role.Value.Equals(deviceRoleName))
                        .Select(role => role.Key).FirstOrDefault();
                    if (mcoRoleName == null)
                    {
                        // Unknown names fall back to a camel-cased form, e.g. "Device Admin"
                        // becomes "DeviceAdmin" and then "deviceAdmin". A name made only of spaces
                        // leaves an empty string, and roleName[0] then throws.
                        roleName = deviceRoleName.Replace(" ", string.Empty);
                        roleName = char.ToLowerInvariant(roleName[0]) + roleName.Substring(1);
                    }
                    else
                    {
                        roleName = mcoRoleName;
                    }
                    // Leaves only this lambda call; ForEach moves on to the next entry.
                    return;
                }
                if (val.Name.Equals("SignInMethod"))
                    signINMethod = val.Value.ToString();
            });
            // Any value other than LDAP selects the Windows template, including the empty string
            // left when no SignInMethod entry exists.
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
        /// Turns one mapping list into a RoleName plus Name pair and appends it to the collection
        /// for its sign-in method and type.
        /// </summary>
        private void AssignValuesForSignInMethodGroupMco(List<Mco> mco)
        {
            var subMcoList = new List<Mco>();
            // Placeholder used if the list has no RoleName entry. Otherwise it is replaced by the
            // input entry itself, whose Value is then rewritten in place.
            var roleNameMco = new Mco("RoleName", "", McoType.Simple);
            string nameMcoVal = "";
            string type = string.Empty;
            string signInMethod = "";
            mco.ForEach(val =>
            {
                // Any entry not named Name, Type or RoleName is taken as the sign-in method.
                if (val.Name.Equals("Name"))
                    nameMcoVal = val.Value.ToString();
                else if (val.Name.Equals("Type"))
                    type = val.Value.ToString();
                else if (val.Name.Equals("RoleName"))
                {
                    roleNameMco = val;
                    var deviceRoleName = val.Value.ToString();
                    var mcoRoleName = deviceRoleNameList.Where(role => role.Value.Equals(deviceRoleName))
                        .Select(role => role.Key).FirstOrDefault();
                    if (mcoRoleName == null)
                    {
                        // Same fallback as the default-role path, but the result is written into
                        // the input entry's Value.
                        mcoRoleName = deviceRoleName.Replace(" ", string.Empty);
                        roleNameMco.Value = char.ToLowerInvariant(mcoRoleName[0]) + mcoRoleName.Substring(1);
                    }
                    else
                    {
                        roleNameMco.Value = mcoRoleName;
                    }
                }
                else
                    signInMethod = val.Value.ToString();
            });
            // Only LDAP with Group or User picks an LDAP template. Any other combination,
            // including Windows with a type other than Group, lands in the Windows single-user
            // branch.
            if (signInMethod.Equals("LDAP") && type.Equals("Group"))
            {
                subMcoList.Add(roleNameMco);
                // The Name entry is rebuilt with a relative identifier path: dd:Group for groups,
                // dd:UserName for users.
                var nameMco1 = FrameMco("Name", nameMcoVal, McoType.Simple,
                    CapabilityValueType.String, "dd:Group");
                subMcoList.Add(nameMco1);
                mcoListForLdapGroup.Add(subMcoList);
                ldapUserMappingsForGroup.Value = mcoListForLdapGroup;
            }
            else if (signInMethod.Equals("LDAP") && type.Equals("User"))
            {
                subMcoList.Add(roleNameMco);
                var nameMco2 = FrameMco("Name", nameMcoVal, McoType.Simple,
                    CapabilityValueType.String, "dd:UserName");
                subMcoList.Add(nameMco2);
                mcoListForLdapSingle.Add(subMcoList);
                ldapUserMappingsForSingleUser.Value = mcoListForLdapSingle;
            }
            else if (signInMethod.Equals("Windows") && type.Equals("Group"))
            {
                subMcoList.Add(roleNameMco);
                var nameMco3 = FrameMco("Name", nameMcoVal, McoType.Simple,
                    CapabilityValueType.String, "dd:Group");
                subMcoList.Add(nameMco3);
                mcoListForWindowsGroup.Add(subMcoList);
                windowsUserMappingsForGroupRole.Value = mcoListForWindowsGroup;
            }
            else
            {
                subMcoList.Add(roleNameMco);
                var nameMco4 = FrameMco("Name", nameMcoVal, McoType.Simple,
                    CapabilityValueType.String, "dd:UserName");
                subMcoList.Add(nameMco4);
                mcoListForWindowsSingle.Add(subMcoList);
                windowsUserMappingsForSingleRole.Value = mcoListForWindowsSingle;
            }
            // All four templates are queued on every call, including ones this call left
            // untouched.
            mcoRequest.AddMco(ldapUserMappingsForGroup);
            mcoRequest.AddMco(ldapUserMappingsForSingleUser);
            mcoRequest.AddMco(windowsUserMappingsForGroupRole);
            mcoRequest.AddMco(windowsUserMappingsForSingleRole);
        }

        /// <summary>
        /// Method which helps in reading device roles name from rolepolicyagent
        /// </summary>
        private void GetValuesFromDevice(string rolesUrl)
        {
            // Queries the role policy agent with an HTTP GET, using the request's device
            // credentials and address. The XPath selects the service element inside the envelope
            // body.
            var xmlManager = new XmlRestManager();
            var setting = new XmlRestSetting(rolesUrl, @"//s:Envelope/s:Body/role:RolePolicyAgentService")
            {
                GetTicketId = "GetRequestJedi.RolePolicyAgentService",
                GetOperation = XmlRestOperationType.HttpGet,
                DeviceCredentials = mcoRequest.DeviceCredentials.NetworkLibraryCredentials
            };
            const string deviceRoleName = "dd:DeviceRoleName";
            var deviceAddress = new DeviceAddress()
            {
                HostAddress = mcoRequest.DeviceAddress
            };
            setting.ContentTypeHeader = EapHttpContentType.Create(EapHttpContentType.SupportedMediaType.ApplicationXml,
                EapHttpContentType.SupportedCharset.Utf8);
            // The port is set explicitly on the setting before the call.
            setting.Port = 7627;
            var reply = xmlManager.GetSettingValue(deviceAddress, setting);
            var doc = EapXDocument.CreateXmlDocument(reply);
            // A null document gives a null node list, and the query over it then throws, which
            // Process catches.
            var nodeList = doc?.GetElementsByTagName(deviceRoleName);
            // Nodes without a preceding sibling are skipped. A repeated key makes Dictionary.Add
            // throw, which also ends Process with false.
            foreach (
                var childIpAddress in
                    from System.Xml.XmlNode node in nodeList where node.PreviousSibling != null select node)
                deviceRoleNameList.Add(childIpAddress.PreviousSibling.InnerXml, childIpAddress.InnerXml);
        }

        /// <summary>
        /// Method which helps to frame mco
        /// </summary>
        private static Mco FrameMco(string mcoName, object value, McoType type, CapabilityValueType mcoType, string path)
        {
            // Builds an Mco whose metadata marks the identifier as relative to path, with an empty
            // relative category, start version 0.0 and read-write access of the given value type.
            var mco = new Mco(mcoName, value, type)
            {
                Metadata = new McoMetadata(new Metadata
                {
                    Identifier = new Identifier
                    {
                        relative = true,
                        relativeSpecified = true,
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
                })
            };
            return mco;
        }
    }
}
