using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Xml;
using MelteRo;
using EapNetworkLib;
using EapXmlRepository;
using McoCommonLib;
using McoCommonLib.MCObjectModel;
using McoTranslation.Message;
using MCVersion = McoCommonLib.MCVersion;

namespace McoTranslation.CustomProcessors.SignInMethod
{
    /// <summary>
    /// Folds the separate sign-in responses into one AssignRolesToUser collection, replacing the
    /// source entries in the response dictionary.
    /// </summary>
    public class SignInMethodResponseProcessorForJEDI : McoResponseProcessor
    {
        private static readonly IEapLogger Log = EapLog.McoTranslationLog;
        /// <summary>
        /// Entries go in this order: LDAP default, Windows default, LDAP group, LDAP single user,
        /// Windows group, Windows single user.
        /// </summary>
        private Collection<Collection<Mco>> roleDetailsList = new Collection<Collection<Mco>>(); //Used for storing a collection of Mco values fetched from each individual role.

        /// <summary>
        /// Replaced by a new list for every entry, so lists already added to roleDetailsList are
        /// never changed afterwards.
        /// </summary>
        private Collection<Mco> mcoList; //Used for storing a collection of Mco values fetched from a particular individual role.

        private Mco roleDetailsValue; //Used for storing existing role values.

        private Dictionary<string, string> deviceRoleNameList = new Dictionary<string, string>(); //Stores a collection of existing roles in the device.

        public SignInMethodResponseProcessorForJEDI(McoDeviceResponse mcoResponse, RequestOperationType operationType):
            base(mcoResponse, operationType)
        {
        }

        public override bool Process(string mcoName)
        {
            // Read before the default-role entries are removed further down, so their result code
            // and reason can still be copied onto the combined MCO.
            var mcoresult = mcoResponse.McoResponses.FirstOrDefault(x => x.Key.Name.Equals(MCONameAndCapabilityConstants.SignInMethodLDAPDefaultRole)).Value;

            //Check if the response is null
            if (mcoResponse != null)
            {
                try
                {
                    var ldapDefaultRole = mcoResponse.McoResponses.Keys.FirstOrDefault(r => r.Name == MCONameAndCapabilityConstants.SignInMethodLDAPDefaultRole);
                    
                    // The role map has to be built before any lookup below, or every role key
                    // would turn into a null role name.
                    roleDetailsValue = mcoResponse.McoResponses.Keys.FirstOrDefault(r => r.Name == MCONameAndCapabilityConstants.DeleteSignInMethod);
                    if(roleDetailsValue != null)
                    {
                        CreatingExistingRolesList(roleDetailsValue);
                    }
                    var winDefaultRole = mcoResponse.McoResponses.Keys.FirstOrDefault(r => r.Name == MCONameAndCapabilityConstants.SignInMethodWindowsDefaultRole);

                    // Any exception here, such as a missing default-role entry, makes Process
                    // return false without adding the combined MCO.
                    FrameSignInMethodMcoValue(ldapDefaultRole, winDefaultRole);

                    //To frame multiple mco values for setgroupdetails,setwindowsuserdetails and ldapuser
                    var groupDetails = mcoResponse.McoResponses.Keys.FirstOrDefault(r => r.Name == "LDAPUserMappingsForGroup");

                    FrameMcoValueforGroupandSingleUser(groupDetails);

                    var LDAPSingleUserDetails =
                        mcoResponse.McoResponses.Keys.FirstOrDefault(
                            r => r.Name == MCONameAndCapabilityConstants.LDAPUserMappingsForSingleUser);

                    FrameMcoValueforGroupandSingleUser(LDAPSingleUserDetails);

                    var WindowsGroupDetails =
                        mcoResponse.McoResponses.Keys.FirstOrDefault(
                            r => r.Name == MCONameAndCapabilityConstants.WindowsUserMappingsForGroupRole);

                    FrameMcoValueforGroupandSingleUser(WindowsGroupDetails);

                    var WindowsSingleUserDetails =
                        mcoResponse.McoResponses.Keys.FirstOrDefault(
                            r => r.Name == MCONameAndCapabilityConstants.WindowsUserMappingsForSingleUser);

                    FrameMcoValueforGroupandSingleUser(WindowsSingleUserDetails);

                }
                catch (Exception e)
                {
                    Log.Error("Error Occured in SignInMethodResponseProcessorForJEDI: exceptionType= " + e.GetType().Name + ", exceptionMessage= " + e.Message);
                    // Entries framed before the failure stay in roleDetailsList, and the responses
                    // they came from have already been removed.
                    return false;
                }
           }

            //Frames a new MCO i.e AssignRolesToUser from the collection of roleDetailsList.
            var mco = FrameMco(MCONameAndCapabilityConstants.AssignRolesToUser, roleDetailsList, McoType.Complex, CapabilityValueType.McoCollectionSet, string.Empty);

            // The combined MCO is added only when the LDAP default-role response existed, and it
            // takes that response's result.
            if (mcoresult != null)
            {
                //Adds the new MCO to the mcoResponse dictionary.
                mcoResponse.AddMcoResponse(mco, new McoResponseResult()
                {
                    ResultCode = mcoresult.ResultCode,
                    ResultReason = mcoresult.ResultReason
                });
            }


            // Only a Set reply can carry the device's rejection of the text the user entered.
            if (operationType == RequestOperationType.Set)
            {
                //Check if InvalidInput has been given as input in the group name or windows text input fields. If so, sets the ResultReason as InvalidInput.
                var pair = mcoResponse.McoResponses.FirstOrDefault(kvp => kvp.Key.Name.Equals(mcoName));
                if (pair.Value?.ResultDetails?["FaultDetail"] != null)
                {
                    // The fault text is matched on a fragment, so a change in the device's wording
                    // would stop the InvalidInput mapping.
                    if ((pair.Value.ResultDetails?["FaultDetail"]).Contains("does not match the Reg"))
                    {
                        {
                            mcoResponse.UpdateMcoResponse(mco, new McoResponseResult()
                            {
                                ResultReason = McoResultReason.InvalidInput
                            });
                        }
                    }
                }

            }

            return true;
        }

        /// <summary>
        /// Creates a list of all existing roles(i.e with their individual role names and user names).
        /// </summary>
        /// <param name="roleDetailsValue"></param>
        private void CreatingExistingRolesList(Mco roleDetailsValue)
        {
            // With no value, no roles are mapped, but the entry is still removed from the
            // response.
            if (roleDetailsValue.Value != null)
            {
                var xdoc = EapXDocument.CreateXmlDocument(roleDetailsValue.Value.ToString());
                var roleList = xdoc?.GetElementsByTagName("dd:DeviceRoleName");
                foreach (XmlNode role in roleList)
                {
                    // The key is the text of the element just before each DeviceRoleName.
                    // Dictionary.Add throws on a repeated key, and that makes Process return
                    // false.
                    deviceRoleNameList.Add(role.PreviousSibling.InnerXml, role.InnerXml);
                }
            }
            mcoResponse.RemoveMcoResponse(roleDetailsValue);
        }


        /// <summary>
        /// Each mapping row becomes one list of SignInMethod and Type, followed by the row's Name
        /// and RoleName when present.
        /// </summary>
        private void FrameMcoValueforGroupandSingleUser(Mco ldapUserMappingsForGroup)
        {
            if (ldapUserMappingsForGroup != null)
            {
                {
                    // A value of any other type adds nothing, yet the entry is still removed
                    // below.
                    var groupCollection = ldapUserMappingsForGroup.Value as Collection<List<Mco>>;
                    if (groupCollection != null)
                        groupCollection.ToList().ForEach(mco =>
                        {
                            mcoList = new Collection<Mco>();
                            var type = string.Empty;
                            var signInMethod = string.Empty;
                            // Derived from the MCO name, so "LDAPUserMappingsForGroup" gives
                            // SignInMethod "LDAP" and Type "Group". A name without "LDAP" always
                            // counts as Windows.
                            type = ldapUserMappingsForGroup.Name.Contains("Group") ? "Group" : "User";
                            signInMethod = ldapUserMappingsForGroup.Name.Contains("LDAP") ? "LDAP" : "Windows";

                            //Create new MCO for SignIn method( i.e "LDAP" and "Windows") and type("Group" and "User")
                            var newSignInMethodMco = FrameMco("SignInMethod",signInMethod, McoType.Simple, CapabilityValueType.String, string.Empty);
                            var newTypeMco = FrameMco("Type", type,McoType.Simple, CapabilityValueType.String, string.Empty);
                            mcoList.Add(newSignInMethodMco);
                            mcoList.Add(newTypeMco);

                            mco.ForEach(subMco =>
                            {
                                if (subMco.Name.Equals("Name")) // Add username to the group (if type = "Group" )
                                    mcoList.Add(subMco);
                                else if (subMco.Name.Equals("RoleName"))  // Add role name to the group (if type = "Group" )
                                {
                                    // The role key is swapped for the device role name. A key not
                                    // in the map becomes null.
                                    subMco.Value = deviceRoleNameList.Where(role => role.Key.Equals(subMco.Value.ToString()))
                                                            .Select(role => role.Value).FirstOrDefault();
                                    mcoList.Add(subMco); 
                                }
                            });
                            roleDetailsList.Add(mcoList);
                        });
                }
                // Removed so that only the combined MCO carries these mappings in the response.
                mcoResponse.RemoveMcoResponse(ldapUserMappingsForGroup);
            }
        }

        /// <summary>
        /// Match the role name based on the role key value and replaces it with sign in method status(to be shown in the Prognosis Gen2 UI)
        /// </summary> 
        private void FrameSignInMethodMcoValue(Mco signInMethodLDAPDefaultRole, Mco signInMethodWindowsAuthentication)
        {
            //Match the LDAP default role based on the role key value
            signInMethodLDAPDefaultRole.Value = deviceRoleNameList.Where(role => role.Key.Equals(signInMethodLDAPDefaultRole.Value.ToString()))
                       .Select(role => role.Value).FirstOrDefault(); 

            //frame cumulative mco value for success assertion - LDAPDefaultRole
            var ldapRole = FrameMco("RoleName", signInMethodLDAPDefaultRole.Value, McoType.Simple,CapabilityValueType.String, string.Empty);
            // Each default role becomes its own list of RoleName and SignInMethod, with no Type
            // entry.
            var ldapSignInMethodStatus = FrameMco("SignInMethod", "LDAP", McoType.Simple, CapabilityValueType.String, string.Empty);
            mcoList = new Collection<Mco>();
            mcoList.Add(ldapRole);
            mcoList.Add(ldapSignInMethodStatus);
            roleDetailsList.Add(mcoList);

            //Match the WINdows default role based on the role key value
            signInMethodWindowsAuthentication.Value = deviceRoleNameList.Where(role => role.Key.Equals(signInMethodWindowsAuthentication.Value.ToString()))
                      .Select(role => role.Value).FirstOrDefault();

            //frame cumulative mco value for success assertion
            var winRole = FrameMco("RoleName", signInMethodWindowsAuthentication.Value,McoType.Simple, CapabilityValueType.String, string.Empty);
            var winSignInMethodStatus = FrameMco("SignInMethod", "Windows", McoType.Simple, CapabilityValueType.String, string.Empty);
            mcoList = new Collection<Mco>();
            mcoList.Add(winRole);
            mcoList.Add(winSignInMethodStatus);
            roleDetailsList.Add(mcoList);

            //Removing the Mco responses for SignInMethodWindowsDefaultRole and SignInMethodLDAPDefaultRole from the dictionary. 
            mcoResponse.RemoveMcoResponses(new List<Mco>() { signInMethodLDAPDefaultRole, signInMethodWindowsAuthentication });
        }

        /// <summary>
        /// The path becomes the relative identifier. Every call here passes an empty string.
        /// </summary>
        private static Mco FrameMco(string mcoName, object value, McoType type, CapabilityValueType mcoType, string path)
        {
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
                        Value = string.Empty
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
