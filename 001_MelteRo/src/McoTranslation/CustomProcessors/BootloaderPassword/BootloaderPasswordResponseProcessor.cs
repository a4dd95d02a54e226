/*
 * Turns a bootloader-password response whose "FaultDetail" text says the old password did not
 * match into a Failed result with reason OldPasswordMismatch, so callers get a specific reason
 * instead of raw fault text. Responses with no result, no ResultDetails or other fault text are
 * left as they are, and the method always returns true.
 */
using MelteRo;
using System.Linq;
using McoTranslation.Message;

namespace McoTranslation.CustomProcessors.BootloaderPassword
{
    using McoCommonLib.MCObjectModel;

    using McoTranslation;

    public class BootloaderPasswordResponseProcessor : McoResponseProcessor
    {
        public BootloaderPasswordResponseProcessor(McoDeviceResponse mcoResponse, RequestOperationType operationType)
            : base(mcoResponse, operationType)
        {
        }

        public override bool Process(string mcoName)
        {
            var mco = this.mcoResponse.McoResponses.FirstOrDefault(kvp => kvp.Key.Name.Equals(mcoName));
            var failDetail = mco.Value?.ResultDetails?["FaultDetail"];
            if (failDetail != null)
            {
                // The substring match is case-sensitive, so any change in the device's wording
                // skips the remap.
                if (failDetail.Contains("The old password does not match the current password"))
                {
                    mco.Value.ResultCode = McoResultCode.Failed;
                    mco.Value.ResultReason = McoResultReason.OldPasswordMismatch;
                }
            }
            return true;
        }
    }
}
