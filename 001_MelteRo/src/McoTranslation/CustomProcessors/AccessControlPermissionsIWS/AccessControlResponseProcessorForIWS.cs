/*
 * Post-processes a device response for one named access control Mco, changing entries in place
 * inside the shared McoResponses dictionary. On Get it renames role values in the returned
 * permission rows. On Set it folds the helper CreateCustomRoles and DeleteCustomRoles entries back
 * into the named Mco, adds an empty access control Mco when the delete reports no custom roles
 * left, and maps a tooMany fault to a limit-exceeded failure. For any operation type, a processor
 * failure on an AppendNewIgnoreExisting request is then reported as not supported by the model.
 * Any exception is logged and makes the result false.
 */
using MelteRo;
using EapNetworkLib;
using McoCommonLib.MCObjectModel;
using McoTranslation.Message;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
namespace McoTranslation.CustomProcessors.AccessControlPermissionsIWS
{
    public class AccessControlResponseProcessorForIWS : McoResponseProcessor
    {
        /// <summary>
        /// Logger
        /// </summary>
        protected static readonly IEapLogger Log = EapLog.McoTranslationLog;
        /// <summary>
        /// Only sub-Mcos with this name have their role value rewritten on Get.
        /// </summary>
        const string deviceRoleName = "DeviceRoleName";
        const string deviceGuest = "Device Guest";
        const string deviceUser = "Device User";
        /// <summary>
        /// The device values Guest and User are replaced by deviceGuest and deviceUser; any other
        /// role value is left as it is.
        /// </summary>
        const string guest = "Guest";
        const string user = "User";
        public AccessControlResponseProcessorForIWS(McoDeviceResponse mcoResponse, RequestOperationType operationType) : base(mcoResponse, operationType)
        {
        }

        /// <summary>
        /// Returns true when processing finishes, including when McoResponses is null, and false
        /// only when an exception was caught and logged.
        /// </summary>
        public override bool Process(string mcoName)
        {
            try
            {
                var result = mcoResponse.McoResponses;
                if (result != null)
                {
                    // Null when no response key has this name; the Set branch checks for that
                    // before assigning to it.
                    Mco responseMco = result.Keys.FirstOrDefault(subMco => subMco.Name.Equals(mcoName));
                    if (operationType == RequestOperationType.Get)
                    {
                        // On Get the value is expected to be a collection of rows, each a list of
                        // sub-Mcos; any other type yields null and skips the renaming.
                        Collection<List<Mco>> devicePermissions = responseMco.Value as Collection<List<Mco>>;
                        if (devicePermissions != null)
                        {
                            // ToList only copies the outer collection for ForEach; the sub-Mcos
                            // are the same objects, so the renamed values stay in the response.
                            devicePermissions.ToList().ForEach(subMcoList => subMcoList.ForEach(subMco =>
                            {
                                if (
                                subMco.Name.Equals(deviceRoleName))
                                {
                                    // Example: DeviceRoleName "Guest" becomes "Device Guest"; the
                                    // next check then sees "Device Guest", not "User", and leaves
                                    // it alone.
                                    if (subMco.Value.Equals(guest))
                                    {
                                        subMco.Value = deviceGuest;
                                    }
                                    if (subMco.Value.Equals(user))
                                    {
                                        subMco.Value = deviceUser;
                                    }
                                }
                            }));
                        }
                    }
                    if (operationType == RequestOperationType.Set)
                    {

                        // Stays empty unless the result details carry a FaultDetail entry, so the
                        // tooMany check below sees an empty string when no detail exists.
                        string faultDetail = string.Empty;
                        var responseMcoObj = mcoResponse.McoResponses.FirstOrDefault(kvp => kvp.Key.Name.Equals(mcoName));
                        if (responseMcoObj.Value?.ResultDetails?["FaultDetail"] != null)
                        {
                            faultDetail = responseMcoObj.Value.ResultDetails?["FaultDetail"];
                        }
                        // CreateCustomRoles and DeleteCustomRoles are extra entries in the same
                        // response; they are used here and then removed from it.
                        Mco tempMco = mcoResponse.McoResponses.Keys.FirstOrDefault(r => r.Name == "CreateCustomRoles");

                        Mco deletedSubMco = mcoResponse.McoResponses.Keys.FirstOrDefault(r => r.Name == "DeleteCustomRoles");

                        if (tempMco != null)
                        {
                            if (responseMco != null)
                            {
                                // The named Mco takes the value returned for CreateCustomRoles,
                                // replacing whatever the device returned for it directly.
                                responseMco.Value = tempMco.Value;
                            }
                            // Dropped whenever it was found, even if the named Mco is absent.
                            mcoResponse.RemoveMcoResponse(tempMco);
                        }

                        // Form AccessControlPermissions mco again by removing the deleted subMco  
                        // Because this AccessControlPermissions mco is a translated mco form on top of INAHB mco
                        if (deletedSubMco != null)
                        {
                            // A new access control Mco is added only when CustomRolesPresent is
                            // the string "False" and no named Mco exists, so the response still
                            // holds an entry after every custom role is deleted.
                            if (deletedSubMco.ParametersDictionary.TryGetValue("CustomRolesPresent", out var customRolePresent) && customRolePresent.Equals("False") && responseMco == null)
                            { 
                                var aclMco = FormAccessControlMco();
                                mcoResponse.AddMcoResponse(aclMco, new McoResponseResult()
                                {
                                    ResultCode = McoResultCode.Success,
                                    ResultReason = McoResultReason.None
                                });
                            }

                            mcoResponse.RemoveMcoResponse(deletedSubMco);
                        }

                        // A FaultDetail containing "tooMany" marks the named Mco as failed with
                        // CustomRoleLimitExceeded, overriding its earlier result.
                        if (faultDetail.Contains("tooMany"))
                        {
                            mcoResponse.UpdateMcoResponse(responseMco, new McoResponseResult()
                            {
                                ResultCode = McoResultCode.Failed,
                                ResultReason = McoResultReason.CustomRoleLimitExceeded
                            });
                        }

                    }
                    //Below indentified as fix for DAT 222502:device firmware having different tags for access control support(AppendNewIgnoreExisting is not supported, but device device is not returing proper fault 
                    var mcoResponseResult = mcoResponse.McoResponses.FirstOrDefault(kvp => kvp.Key.Name.Equals(mcoName));
                    // Only a result whose reason is ItemRequestProcessorFailed is reconsidered
                    // here.
                    if (mcoResponseResult.Value.ResultReason.Equals(McoResultReason.ItemRequestProcessorFailed))
                    {
                        // Only the first entry of the parameters dictionary is compared; when it
                        // equals AppendNewIgnoreExisting the result becomes McoNotSupported with
                        // NotSupportedByModel.
                        if (mcoResponseResult.Key.ParametersDictionary.FirstOrDefault().Value.Equals("AppendNewIgnoreExisting"))
                        {
                            mcoResponse.UpdateMcoResponse(responseMco, new McoResponseResult()
                            {
                                ResultCode = McoResultCode.McoNotSupported,
                                ResultReason = McoResultReason.NotSupportedByModel
                            });
                        }
                    }
                }
            }
            catch(Exception ex)
            {
                // Only the exception type and message are logged, not the stack trace.
                Log.Error($"Error Occured in AccessControlResponseProcessorForIWS: exceptionType= {ex.GetType().Name}, exceptionMessage= {ex.Message}");
                return false;
            }
            return true;
        }
        /// <summary>
        /// Builds an access control Mco with no value, whose metadata points at the
        /// PermissionsByRole xpath in the Settings.AccessControl category, readable and writable as
        /// a collection set, with a start MC version of 2.0.
        /// </summary>
        public Mco FormAccessControlMco()
        {
            Mco accessControlPermissionsMco = new Mco("AccessControlPermissions", null, McoType.Complex)
            {
                Metadata = new McoMetadata(new McoCommonLib.Metadata
                {
                    Identifier = new McoCommonLib.Identifier
                    {
                        relative = true,
                        relativeSpecified = true,
                        Value = "ledm-xpath:Permissions:/ac:Permissions/ac:PermissionsByRole"
                    },
                    Category = new McoCommonLib.Category
                    {
                        relative = true,
                        relativeSpecified = true,
                        Value = "Settings.AccessControl"
                    },
                    MCVersion = new McoCommonLib.MCVersion
                    {
                        Start = "2.0"
                    },
                    Capability = new McoCommonLib.Capability
                    {
                        Access = McoCommonLib.CapabilityAccess.ReadWrite,
                        ValueType = McoCommonLib.CapabilityValueType.McoCollectionSet
                    }
                }
                )
            };
            return accessControlPermissionsMco;
        }
    }
}
