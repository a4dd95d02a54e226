/*
 * Rewrites a Get response for the admin password or admin verification entries into the older
 * result shape. An HTTP authorization failure or a SET_NoMatch value becomes SET_NoMatch. For the
 * verify entries that counts as a failed verification, but for AdminPassword it counts as a
 * successful read. Separately, an initial-password-required reason turns the value into NOT_SET.
 * Process changes the shared response in place and returns true on every path.
 */
using System;
using System.Linq;
using MelteRo;
using McoTranslation.Message;
using EapNetworkLib;
using McoCommonLib.MCObjectModel;

namespace McoTranslation.CustomProcessors
{
    internal class AdminPasswordMcoResponseProcessor : McoResponseProcessor
    {
        public AdminPasswordMcoResponseProcessor(McoDeviceResponse mcoResponse, RequestOperationType operationType)
            : base(mcoResponse, operationType)
        {
        }

        public override bool Process(string mcoName)
        {
            if (operationType == RequestOperationType.Get)
            {
                // Only the first entry matching one of the four names is adjusted; any other
                // matching entries are left as the device returned them.
                var responseToUpdate = mcoResponse.McoResponses.FirstOrDefault(a => a.Key.Name.Equals("AdminPassword") 
                                                                                    || a.Key.Name.Equals("VerifyAdmin")
                                                                                    || a.Key.Name.Equals("VerifyAdminUsingRequestCredential")
                                                                                    || a.Key.Name.Equals("VerifyWindowsUsingRequestCredential"));

                // Modifying the HttpAuthorizationFailure response to backward compatibility.
                if(responseToUpdate.Value.ResultReason == McoResultReason.HttpAuthorizationFailed || (string)responseToUpdate.Key.Value == "SET_NoMatch")
                {
                    responseToUpdate.Key.Value = "SET_NoMatch";

                    if(responseToUpdate.Key.Name.Equals("VerifyAdmin")
                        || responseToUpdate.Key.Name.Equals("VerifyAdminUsingRequestCredential")
                        || responseToUpdate.Key.Name.Equals("VerifyWindowsUsingRequestCredential"))
                    {
                        // For the three verify entries a mismatch means the supplied credential
                        // was wrong, so the code and reason are replaced with a verification
                        // failure.
                        responseToUpdate.Value.ResultCode = McoResultCode.Failed;
                        responseToUpdate.Value.ResultReason = McoResultReason.AdminPasswordVerificationFailed;
                    }
                    else
                    {
                        // For AdminPassword itself SET_NoMatch is just the value read, so the
                        // entry is reported as a success with empty details.
                        responseToUpdate.Value.ResultCode = McoResultCode.Success;
                        responseToUpdate.Value.ResultReason = McoResultReason.None;
                        responseToUpdate.Value.ResultDetails = new System.Collections.Specialized.NameValueCollection();
                    }
                }

                // The block above never sets this reason, so only an entry that arrived with it is
                // marked NOT_SET.
                if (responseToUpdate.Value.ResultReason.Equals(McoResultReason.InitialAdminPasswordRequired))
                {
                    responseToUpdate.Key.Value = "NOT_SET";
                }
            }


            return true;
        }
    }
}
