/*
 * Answers DistributedEnterpriseInkMfp responses for the total large impressions count. It passes
 * the item name, the response and the operation type to the distributed-enterprise helper in
 * ImpressionsCountsMcoHelper and returns that helper's flag.
 */
using MelteRo;
using McoCommonLib.MCObjectModel;
using McoTranslation.Message;
using McoTranslation.Utility;
using McoTranslation.CustomProcessors.TotalImpressionsCounts;

namespace McoTranslation.CustomProcessors.TotalLargeImpressionsCounts
{
    public class TlicMcoResponseProcessorForDI : McoResponseProcessor
    {
        public TlicMcoResponseProcessorForDI(McoDeviceResponse mcoResponse, RequestOperationType operationType)
              : base(mcoResponse, operationType)
        {
        }
        public override bool Process(string mcoName)
        {
            return ImpressionsCountsMcoHelper.TicMcoResponseProcessorForDistributedEnterprise(mcoName, mcoResponse, operationType);

        }
    }
}
