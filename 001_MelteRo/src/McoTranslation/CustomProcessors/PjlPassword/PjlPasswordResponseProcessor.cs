/*
 * Rewrites the result of the entry named mcoName when the device reports a PJL password fault. An
 * old-password mismatch becomes Failed with PjlAuthorizationFailed. A range or format error
 * becomes Failed with InvalidInput. Any other fault text keeps the device's result.
 */
using McoCommonLib.MCObjectModel;
using McoTranslation.Message;
using System.Linq;

namespace McoTranslation.CustomProcessors.PjlPassword
{
    public class PjlPasswordResponseProcessor : McoResponseProcessor
    {
        public PjlPasswordResponseProcessor(McoDeviceResponse mcoResponse, MelteRo.RequestOperationType operationType)
            : base(mcoResponse, operationType)
        {
        }
        public override bool Process(string mcoName)
        {
            var mcoKeyPair = mcoResponse.McoResponses.Where(kvp => kvp.Key.Name.Equals(mcoName)).FirstOrDefault();
            // With no matching entry the pair is default, so its Value is null and the
            // null-conditional chain skips the block.
            if (mcoKeyPair.Value?.ResultDetails?["FaultDetail"] != null)
            {
                string faultDetail = mcoKeyPair.Value.ResultDetails?["FaultDetail"];

                // Matching uses substring checks that are case-sensitive, so the fault wording
                // must contain these sentences exactly.
                if (faultDetail.Contains("The old password does not match the current password"))
                {
                    mcoKeyPair.Value.ResultCode = McoResultCode.Failed;
                    mcoKeyPair.Value.ResultReason = McoResultReason.PjlAuthorizationFailed;
                }
                else if (faultDetail.Contains("The provided PJL Password has an invalid range") ||
                    faultDetail.Contains("The provided PJL Password doesn't have a valid format"))
                {
                    mcoKeyPair.Value.ResultCode = McoResultCode.Failed;
                    mcoKeyPair.Value.ResultReason = McoResultReason.InvalidInput;
                }
            }

            // Returns true whether or not a result was changed.
            return true;
        }
    }
}
