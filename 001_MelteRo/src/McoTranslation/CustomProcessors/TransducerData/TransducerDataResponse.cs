/*
 * For the response named mcoName, turns a HardwareNotPresent reason into an McoNotSupported result
 * code. The reason itself is left unchanged, an absent response is ignored, and the method always
 * returns true.
 */
using System.Linq;
using MelteRo;
using McoTranslation.Message;

namespace McoTranslation.CustomProcessors.TransducerData
{
    internal class TransducerDataResponse : McoResponseProcessor
    {
        public TransducerDataResponse(McoDeviceResponse mcoResponse, RequestOperationType operationType) : base(mcoResponse, operationType)
        {
        }

        public override bool Process(string mcoName)
        {
            var mco = mcoResponse.McoResponses.FirstOrDefault(kvp => kvp.Key.Name.Equals(mcoName));
            if (mco.Value?.ResultReason.Equals(McoResultReason.HardwareNotPresent) == true)
            {
                mco.Value.ResultCode = McoResultCode.McoNotSupported;
            }
            return true;
        }
    }
}
