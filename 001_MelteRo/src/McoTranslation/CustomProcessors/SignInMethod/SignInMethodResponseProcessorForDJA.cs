/*
 * Folds the device's sign-in responses into a single AssignRolesToUser response. Process records
 * the first failed result and turns the LDAP and Windows default-role responses into two-entry
 * RoleName and SignInMethod lists. Each entry of the four user-mapping responses becomes a list
 * with SignInMethod, Type and up to one Name and RoleName. Each source response is removed once
 * read. All lists collect in roleDetailsList, which becomes the value of the new response, so the
 * call order inside Process fixes the order of the entries.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using MelteRo;
using EapNetworkLib;
using McoCommonLib;
using McoCommonLib.MCObjectModel;
using McoTranslation.Message;
using McoTranslation.Utility;
using MCVersion = McoCommonLib.MCVersion;

namespace McoTranslation.CustomProcessors.SignInMethod
{
    public class SignInMethodResponseProcessorForDJA : McoResponseProcessor
    {
        private static readonly IEapLogger Log = EapLog.McoTranslationLog;

        /// <summary>
        /// Scratch list, reassigned for each entry built; every finished list is handed to
        /// roleDetailsList.
        /// </summary>
        private List<Mco> mcoList;
        /// <summary>
        /// Every role entry gathered in Process; it becomes the value of the AssignRolesToUser
        /// response.
        /// </summary>
        private readonly Collection<List<Mco>> roleDetailsList = new Collection<List<Mco>>();

        /// <summary>
        /// Stays Success unless some response failed; it is sent with the combined response.
        /// </summary>
        private McoResultCode mcoResultCode = McoResultCode.Success;
        private McoResultReason mcoResultReason;

        public SignInMethodResponseProcessorForDJA(McoDeviceResponse mcoResponse,
            RequestOperationType operationType) : base(mcoResponse, operationType)
        {
        }

        public override bool Process(string mcoName)
        {
            if (mcoResponse != null)
            {
                try
                {
                    // When any response failed, the combined response takes Failed and the reason
                    // of the first failed response in enumeration order.
                    if (mcoResponse.McoResponses.Values.Any(x => x.ResultCode == McoResultCode.Failed))
                    {
                        mcoResultCode =
                            mcoResponse.McoResponses.Values.Select(x => x)
                                .Where(x => x.ResultCode == McoResultCode.Failed)
                                .FirstOrDefault()
                                .ResultCode;
                        mcoResultReason =
                            mcoResponse.McoResponses.Values.Select(x => x)
                                .Where(x => x.ResultCode == McoResultCode.Failed)
                                .FirstOrDefault()
                                .ResultReason;
                    }

                    var signInMethodLDAPDefaultRole =
                        mcoResponse.McoResponses.Keys.FirstOrDefault(r => r.Name == "SignInMethodLDAPDefaultRole");
                    var signInMethodWindowsDefaultRole =
                        mcoResponse.McoResponses.Keys.FirstOrDefault(r => r.Name == "SignInMethodWindowsDefaultRole");

                    // Runs even when neither default-role response exists; then it adds no
                    // entries.
                    FrameSignInMethodMcoValue(signInMethodLDAPDefaultRole,
                        signInMethodWindowsDefaultRole);


                    // The delete response is removed unread, so it carries over no entries.
                    var mco = mcoResponse.McoResponses.Keys.FirstOrDefault(r => r.Name == "DeleteUserMappings");
                    if (mco != null) mcoResponse.RemoveMcoResponse(mco);

                    // The mapping responses are handled in this fixed order, so their entries
                    // follow the default-role entries in the same order in the combined list.
                    var ldapUserMappingsForGroup =
                        mcoResponse.McoResponses.Keys.FirstOrDefault(r => r.Name == "LDAPUserMappingsForGroup");
                    if (ldapUserMappingsForGroup != null)
                        FrameMcoValueforGroupandSingleUser(ldapUserMappingsForGroup);

                    var ldapUserMappingsForSingleUser =
                        mcoResponse.McoResponses.Keys.FirstOrDefault(r => r.Name == "LDAPUserMappingsForSingleUser");
                    if (ldapUserMappingsForSingleUser != null)
                        FrameMcoValueforGroupandSingleUser(ldapUserMappingsForSingleUser);

                    var windowsUserMappingsForGroupRole =
                        mcoResponse.McoResponses.Keys.FirstOrDefault(r => r.Name == "WindowsUserMappingsForGroupRole");
                    if (windowsUserMappingsForGroupRole != null)
                        FrameMcoValueforGroupandSingleUser(windowsUserMappingsForGroupRole);

                    var windowsUserMappingsForSingleUser =
                        mcoResponse.McoResponses.Keys.FirstOrDefault(
                            r => r.Name == "WindowsUserMappingsForSingleUser");
                    if (windowsUserMappingsForSingleUser != null)
                        FrameMcoValueforGroupandSingleUser(windowsUserMappingsForSingleUser);
                }
                catch (Exception x)
                {
                    Log.ErrorFormat("Error Occured in response Processor: {0}", x);
                    return false;
                }
            }
            // Without a device response there is nothing to add the combined collection to.
            if (mcoResponse == null)
                return false;

            // Built after all conversions, so its collection holds every entry gathered above; an
            // empty collection still produces the response.
            var mcoAssignRolesToUsers = FrameMco("AssignRolesToUser", roleDetailsList, McoType.Complex,
                CapabilityValueType.McoCollectionSet, "");

            mcoResponse.AddMcoResponse(mcoAssignRolesToUsers, new McoResponseResult
            {
                ResultCode = mcoResultCode,
                ResultReason = mcoResultReason
            });

            // If no response is named mcoName, the lookup returns a default pair with a null
            // Value, and the null-conditional checks skip the update.
            if (operationType == RequestOperationType.Set)
            {
                var responseResult = mcoResponse.McoResponses.FirstOrDefault(kvp => kvp.Key.Name.Equals(mcoName));

                // On a matching fault detail only the reason changes, to InvalidInput, through a
                // new result that sets no ResultCode.
                if (responseResult.Value?.ResultDetails?["FaultDetail"] != null)
                    if ((responseResult.Value.ResultDetails?["FaultDetail"]).Contains("does not match the Reg"))
                        mcoResponse.UpdateMcoResponse(
                            mcoAssignRolesToUsers, new McoResponseResult
                            {
                                ResultReason = McoResultReason.InvalidInput
                            });
            }

            return true;
        }


        /// <summary>
        /// Each present default-role response becomes a list of RoleName, holding its Value, and
        /// SignInMethod, holding LDAP or Windows, with LDAP first. Both source responses are then
        /// removed.
        /// </summary>
        private void FrameSignInMethodMcoValue(Mco signInMethodLDAPDefaultRole, Mco signInMethodWindowsAuthentication)
        {
            if (signInMethodLDAPDefaultRole != null)
            {
                var roleName = FrameMco("RoleName", signInMethodLDAPDefaultRole.Value,
                    McoType.Simple, CapabilityValueType.String, "");
                var signIn = FrameMco("SignInMethod", "LDAP",
                    McoType.Simple, CapabilityValueType.String, "");
                mcoList = new List<Mco>();
                mcoList.Add(roleName);
                mcoList.Add(signIn);
                roleDetailsList.Add(mcoList);
            }

            if (signInMethodWindowsAuthentication != null)
            {
                var roleName = FrameMco("RoleName", signInMethodWindowsAuthentication.Value,
                    McoType.Simple, CapabilityValueType.String, "");
                var signIn = FrameMco("SignInMethod", "Windows",
                    McoType.Simple, CapabilityValueType.String, "");

                mcoList = new List<Mco>();
                mcoList.Add(roleName);
                mcoList.Add(signIn);
                roleDetailsList.Add(mcoList);
            }
            mcoResponse.RemoveMcoResponses(new List<Mco>() { signInMethodLDAPDefaultRole, signInMethodWindowsAuthentication });
        }

        /// <summary>
        /// Flattens one mapping response: every item in its collection becomes one list in
        /// roleDetailsList, tagged with the method and type read from the response name.
        /// </summary>
        private void FrameMcoValueforGroupandSingleUser(Mco ldapUserMappingsForGroup)
        {
            if (ldapUserMappingsForGroup != null)
            {
                // Expects Value as a List<Mco> whose first item's Value is a Collection<Mco>. An
                // empty list makes FirstOrDefault return null, and the .Value access then throws,
                // which Process catches.
                var mcoCollectionSetList =
                    (Collection<Mco>)
                        ((List<Mco>)ldapUserMappingsForGroup.Value)?.FirstOrDefault().Value;

                mcoCollectionSetList?.ToList().ForEach(mco =>
                {
                    mcoList = new List<Mco>();
                    var type = string.Empty;
                    var signInMethod = string.Empty;
                    // Type and method come from the response name, e.g.
                    // WindowsUserMappingsForGroupRole gives Group and Windows; a name without LDAP
                    // always counts as Windows.
                    type = ldapUserMappingsForGroup.Name.Contains("Group") ? "Group" : "User";
                    signInMethod = ldapUserMappingsForGroup.Name.Contains("LDAP") ? "LDAP" : "Windows";

                    var signInMethodMco = FrameMco("SignInMethod", signInMethod,
                        McoType.Simple, CapabilityValueType.String, "");

                    var mcoTypeMco = FrameMco("Type", type,
                        McoType.Simple, CapabilityValueType.String, "");

                    mcoList.Add(signInMethodMco);
                    mcoList.Add(mcoTypeMco);
                    ((List<Mco>)mco.Value).ForEach(subMco =>
                    {
                        // Only Name and RoleName are copied, in the order they appear, and the
                        // original Mco objects are reused by reference.
                        if (subMco.Name.Equals("Name"))
                        {
                            mcoList.Add(subMco);
                            return;
                        }
                        if (subMco.Name.Equals("RoleName"))
                            mcoList.Add(subMco);
                    });
                    roleDetailsList.Add(mcoList);
                });
                // The source response is removed after its entries are read, so only the combined
                // response carries them.
                mcoResponse.RemoveMcoResponse(ldapUserMappingsForGroup);
            }
        }

        /// <summary>
        /// Builds an Mco whose metadata marks the identifier as relative to path, with an empty
        /// relative category, start version 0.0 and read-write access of the given value type.
        /// </summary>
        private static Mco FrameMco(string mcoName, object value, McoType type, CapabilityValueType mcoType, string path)
        {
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
