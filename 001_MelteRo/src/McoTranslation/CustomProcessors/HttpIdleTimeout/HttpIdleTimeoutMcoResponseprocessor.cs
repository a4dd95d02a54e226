/*
 * After a Set, marks the named item as failed with ValueNotSupported when its value is between 1
 * and 4 inclusive. Other values and other operation types pass through. A missing item or a value
 * that cannot convert to an int makes Process return false.
 */
using System;
using System.Linq;
using System.Globalization;
using McoTranslation.Message;
using MelteRo;
using McoCommonLib.MCObjectModel;

namespace McoTranslation.CustomProcessors.HttpIdleTimeout
{
    public class HttpIdleTimeoutMcoResponseprocessor : McoResponseProcessor
    {
        public HttpIdleTimeoutMcoResponseprocessor(McoDeviceResponse mcoResponse, RequestOperationType operationType)
            : base(mcoResponse, operationType)
        {
        }
        public override bool Process(string mcoName)
        {
            try
            {
                if (operationType == RequestOperationType.Set) 
                {
                    var sdhMco = mcoResponse.McoResponses.Keys.FirstOrDefault(subMco => subMco.Name.Equals(mcoName));
                    int value = Convert.ToInt32(sdhMco.Value, CultureInfo.InvariantCulture);
                    // Example: 1 and 4 are both marked failed, while 0 and 5 keep their existing
                    // result.
                    if (value >= 1 && value <= 4)
                    {
                        mcoResponse.UpdateMcoResponse(sdhMco, new McoResponseResult { ResultCode = McoResultCode.Failed, ResultReason = McoResultReason.ValueNotSupported });
                    }
                }
                return true;
            }
            catch (Exception)
            {
                return false;
            }
        }
    }
}
