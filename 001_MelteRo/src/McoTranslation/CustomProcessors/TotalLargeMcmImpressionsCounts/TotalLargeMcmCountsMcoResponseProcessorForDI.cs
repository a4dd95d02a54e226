/*
 * Answers DistributedEnterpriseInkMfp responses for the total large MCM count. It hands the item
 * name, the response and the operation type to the distributed-enterprise helper in
 * McmImpressionsCountsMcoHelper and returns that helper's flag.
 */
using MelteRo;
using McoCommonLib.MCObjectModel;
using McoTranslation.Message;
using McoTranslation.Utility;
using McoTranslation.CustomProcessors.TotalSmallMcmImpressionsCounts;

namespace McoTranslation.CustomProcessors.TotalLargeMcmImpressionsCounts
{
    public  class TotalLargeMcmCountsMcoResponseProcessorForDI : McoResponseProcessor
    {
        public TotalLargeMcmCountsMcoResponseProcessorForDI(McoDeviceResponse mcoResponse, RequestOperationType operationType)
              : base(mcoResponse, operationType)
        {
        }
        public override bool Process(string mcoName)
        {
            return McmImpressionsCountsMcoHelper.TotalMcmCountMcoResponseProcessorForDistributedEnterprise(mcoName, mcoResponse, operationType);

        }
    }
}
