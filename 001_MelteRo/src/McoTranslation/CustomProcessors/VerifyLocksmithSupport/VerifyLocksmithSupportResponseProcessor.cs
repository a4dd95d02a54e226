/*
 * Reports the response for the named item as McoNotSupported when its reason is
 * ZebraLinkOsVersionNotSupported, keeping that reason unchanged.
 */
using System;
using System.Linq;
using MelteRo;
using McoTranslation.Message;

namespace McoTranslation.CustomProcessors.VerifyLocksmithSupport
{
    class VerifyLocksmithSupportResponseProcessor : McoResponseProcessor
    {
        public VerifyLocksmithSupportResponseProcessor(McoDeviceResponse mcoResponse, RequestOperationType operationType)
                    : base(mcoResponse, operationType)
        {
        }

        public override bool Process(string mcoName)
        {
             var mcoResponse = this.mcoResponse.McoResponses
                                   .FirstOrDefault(kvp => kvp.Key.Name.Equals(mcoName));

            // The null-conditional makes a missing entry compare unequal, so nothing changes and
            // true is still returned.
            if (mcoResponse.Value?.ResultReason == McoResultReason.ZebraLinkOsVersionNotSupported)
            { 
                mcoResponse.Value.ResultCode = McoResultCode.McoNotSupported; 
            } 

            return true;
        }
    }

}
