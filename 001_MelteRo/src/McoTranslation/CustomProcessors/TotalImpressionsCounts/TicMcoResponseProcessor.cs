/*
 * Turns a device response for total impressions counts into a result by passing the mcoName, the
 * response and the operation type to the shared enterprise handler and returning its outcome.
 */
using McoTranslation.Message;

namespace McoTranslation.CustomProcessors.TotalImpressionsCounts
{
    public class TicMcoResponseProcessor : McoResponseProcessor
    {
        public TicMcoResponseProcessor(McoDeviceResponse mcoResponse, MelteRo.RequestOperationType operationType) : base(mcoResponse, operationType)
        {
        }

        public override bool Process(string mcoName)
		{
            return ImpressionsCountsMcoHelper.TicMcoResponseProcessorForEnterprise(mcoName, mcoResponse, operationType);
        }
	}
}
