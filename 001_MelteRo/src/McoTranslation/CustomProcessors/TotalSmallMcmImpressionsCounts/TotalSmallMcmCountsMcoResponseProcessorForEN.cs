namespace McoTranslation.CustomProcessors.TotalSmallMcmImpressionsCounts
{
    using MelteRo;
    using McoTranslation.Message;

    /// <summary>
    /// Class for calculating sum of impression counts by media size(small size only) for models with MCos FamilyId <see cref="MCFamily.EnterpriseMfp" />
    /// Like OE - Enterprise
    /// </summary>
    public class TotalSmallMcmCountsMcoResponseProcessorForEN : McoResponseProcessor
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="TotalSmallMcmCountsMcoResponseProcessorForEN"/> class.
        /// </summary>
        /// <param name="mcoResponse">The MCO response.</param>
        /// <param name="operationType">Type of the operation.</param>
        public TotalSmallMcmCountsMcoResponseProcessorForEN(McoDeviceResponse mcoResponse, RequestOperationType operationType)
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
            // All summing happens in the helper. This class only picks the enterprise variant, so
            // the result is exactly the helper's status.
            return McmImpressionsCountsMcoHelper.TotalMcmCountMcoResponseProcessorForEnterprise(mcoName, mcoResponse, operationType);
        }
    }
}
