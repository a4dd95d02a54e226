/*
 * On a Set, looks in the FaultDetail text of the response named mcoName and marks two known device
 * refusals as ValueNotSupported. The result code is left unchanged, and every other fault or
 * operation passes through.
 */
using System.Linq;
using MelteRo;
using McoTranslation.Message;

namespace McoTranslation.CustomProcessors.Watermark
{
    internal class WatermarkResponseProcessor : McoResponseProcessor
    {
        public WatermarkResponseProcessor(McoDeviceResponse mcoResponse, RequestOperationType operationType) : base(mcoResponse, operationType)
        {
        }

        public override bool Process(string mcoName)
        {
            if (operationType == RequestOperationType.Set)
            {
                var mco = mcoResponse.McoResponses.FirstOrDefault(kvp => kvp.Key.Name.Equals(mcoName));
                // A null ResultDetails or a null FaultDetail leaves the response alone.
                if ((mco.Value?.ResultDetails?["FaultDetail"]) != null)
                {
                    var fault = mco.Value?.ResultDetails["FaultDetail"];
                    // Matching is by substring, so each message must appear exactly as written,
                    // brackets and case included.
                    if (fault.Contains("[TextColor] is currently locked on data contract"))
                    {
                        mco.Value.ResultReason = McoResultReason.ValueNotSupported;
                    }

                    if (fault.Contains("[SecureWatermark] is not a Possible Value for the property"))
                    {
                        mco.Value.ResultReason = McoResultReason.ValueNotSupported;
                    }
                }
            }

            return true;
        }
    }
}
