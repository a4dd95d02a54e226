/*
 * Cleans up the response to an access-control permissions request. For a Set, it removes the
 * CreateCustomRoles and DeleteCustomRoles results, which belong to helper items the request
 * processor adds next to the requested one. An item that failed in request processing with
 * AppendNewIgnoreExisting is then reported as not supported by the model. Other operations pass
 * through unchanged, and any exception is logged and yields false.
 */
using MelteRo;
using EapNetworkLib;
using McoCommonLib.MCObjectModel;
using McoTranslation.Message;
using System;
using System.Linq;

namespace McoTranslation.CustomProcessors.AccessControlPermissions
{
    public class AccessControlResponseProcessorForDJA : McoResponseProcessor
    {
        private const string deviceRoleName = "DeviceRoleName";
        private const string deviceGuest = "Device Guest";
        private const string deviceUser = "Device User";
        private const string guest = "Guest";
        private string createCustomRoles = "CreateCustomRoles";
        private string deleteCustomRoles = "DeleteCustomRoles";
        private string appendNewIgnoreExisting = "AppendNewIgnoreExisting";
        protected static readonly IEapLogger Log = EapLog.McoTranslationLog;

        public AccessControlResponseProcessorForDJA(McoDeviceResponse mcoResponse, RequestOperationType operationType)
            : base(mcoResponse, operationType)
        {

        }

        public override bool Process(string mcoName)
        {
            try
            {
                var responses = mcoResponse.McoResponses;
                if(responses !=null)
                { 
                    var mco = responses.Keys.FirstOrDefault(subMco => subMco.Name.Equals(mcoName));
                    if(operationType == RequestOperationType.Set)
                    {
                        // Either may be absent, for example when no role was new or the behavior
                        // was not ReplaceAll.
                        var createCustomRoleMco = mcoResponse.McoResponses.Keys.FirstOrDefault(r => r.Name == createCustomRoles);
                        var deleteCustomRoleMco = mcoResponse.McoResponses.Keys.FirstOrDefault(r => r.Name == deleteCustomRoles);
                        if(createCustomRoleMco != null)
                        {
                           mcoResponse.RemoveMcoResponse(createCustomRoleMco);
                        }
                        if (deleteCustomRoleMco != null)
                        {
                            mcoResponse.RemoveMcoResponse(deleteCustomRoleMco);
                        }
                        // Taken as a key-value pair so both the item's parameters and its result
                        // can be read; its key is the same item as mco above.
                        var mcoItem = mcoResponse.McoResponses.FirstOrDefault(kvp => kvp.Key.Name.Equals(mcoName));
                        if (mcoItem.Value.ResultReason.Equals(McoResultReason.ItemRequestProcessorFailed))
                        {
                            // Compares the value of the first parameter pair, whatever its key,
                            // with AppendNewIgnoreExisting.
                            if (mcoItem.Key.ParametersDictionary.FirstOrDefault().Value.Equals(appendNewIgnoreExisting))
                            {
                                // Replaces the processing failure with McoNotSupported and
                                // NotSupportedByModel, matching the request processor's refusal of
                                // this behavior.
                                mcoResponse.UpdateMcoResponse(mco, new McoResponseResult() { ResultCode = McoResultCode.McoNotSupported, ResultReason = McoResultReason.NotSupportedByModel });
                            }
                        }
                    }

                }

            }
            catch (Exception exception)
            {
                Log.Error("Error Occured in AccessControlResponseProcessorForDJA: exceptionType= " + exception.GetType().Name
                           + ", exceptionMessage= " + exception.Message);
                return false;
            }

            return true;
        }
    }
}
