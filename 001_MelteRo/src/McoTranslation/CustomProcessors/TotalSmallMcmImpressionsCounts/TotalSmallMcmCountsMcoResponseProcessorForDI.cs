namespace McoTranslation.CustomProcessors.TotalSmallMcmImpressionsCounts
{
    using MelteRo;
    using McoTranslation.Message;

    /// <summary>
    /// Class for calculating sum of impression counts by media size(small size only) for models with MCos FamilyId <see cref="MCFamily.DistributedEnterpriseInkMfp" />
    /// Like TSM  - MFP X580 and X585
    /// </summary>
    public class TotalSmallMcmCountsMcoResponseProcessorForDI : McoResponseProcessor
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="TotalSmallMcmCountsMcoResponseProcessorForDI"/> class.
        /// </summary>
        /// <param name="mcoResponse">The MCO response.</param>
        /// <param name="operationType">Type of the operation.</param>
        public TotalSmallMcmCountsMcoResponseProcessorForDI(McoDeviceResponse mcoResponse, RequestOperationType operationType)
            : base(mcoResponse, operationType)
        {
        }

        /// <summary>
        /// Process to get sum of small size media impression counts
        /// </summary>
        /// <param name="mcoName">The name of MCO</param>
        /// <returns>Status of action. </returns>
        public override bool Process(string mcoName)
        {
            // All summing happens in the helper. This class only picks the distributed-enterprise
            // variant, so the result is exactly the helper's status.
            return McmImpressionsCountsMcoHelper.TotalMcmCountMcoResponseProcessorForDistributedEnterprise(mcoName, mcoResponse, operationType);
        }
    }
}
