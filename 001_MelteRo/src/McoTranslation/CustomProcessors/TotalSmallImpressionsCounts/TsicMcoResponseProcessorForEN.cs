namespace McoTranslation.CustomProcessors.TotalSmallImpressionsCounts
{
    using MelteRo;
    using McoTranslation.CustomProcessors.TotalImpressionsCounts;
    using McoTranslation.Message;

    /// <summary>
    /// Class for response of models with MCo FamilyId <see cref="MCFamily.EnterpriseMfp" />.
    /// </summary>
    public class TsicMcoResponseProcessorForEN : McoResponseProcessor
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="TsicMcoResponseProcessorForEN"/> class.
        /// </summary>
        /// <param name="mcoResponse">The MCO response.</param>
        /// <param name="operationType">The type of operation.</param>
        public TsicMcoResponseProcessorForEN(McoDeviceResponse mcoResponse, RequestOperationType operationType)
            : base(mcoResponse, operationType)
        {
        }

        /// <summary>
        /// Process to get sum of small size media impression counts
        /// </summary>
        /// <param name="mcoName">The name of MCO.</param>
        /// <returns>Returns status of operation.</returns>
        public override bool Process(string mcoName)
        {
            // The enterprise helper does all the work. Its status is returned unchanged.
            return ImpressionsCountsMcoHelper.TicMcoResponseProcessorForEnterprise(
                mcoName, mcoResponse, this.operationType);
        }
    }
}
