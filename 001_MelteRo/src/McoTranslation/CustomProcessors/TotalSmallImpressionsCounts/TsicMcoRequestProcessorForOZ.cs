namespace McoTranslation.CustomProcessors.TotalSmallImpressionsCounts
{
    using MelteRo;
    using McoCommonLib.MCObjectModel;
    using McoTranslation.CustomProcessors.ImpressionsCountsByMediaSize;
    using McoTranslation.Message;
    using McoTranslation.Utility;
    using System.Linq;

    /// <summary>
    /// Class for retrieving MCO value of models which has MCo FamilyId <see cref="MCFamily.EnterpriseLegacyMfp" />
    /// Like GK - Gato
    /// </summary>
    public class TsicMcoRequestProcessorForOZ : McoRequestProcessor
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="TsicMcoRequestProcessorForOZ"/> class.
        /// </summary>
        /// <param name="mcoRequest">The MCO Request.</param>
        /// <param name="operationType">The type of operation.</param>
        public TsicMcoRequestProcessorForOZ(McoDeviceRequest mcoRequest, RequestOperationType operationType)
            : base(mcoRequest, operationType)
        {
        }

        /// <summary>
        /// Process to Add request MCO for fetching Sum of small media impression counts
        /// </summary>
        /// <param name="mcoName">Name of the MCO.</param>
        /// <returns>Returns status of operation.</returns>
        public override bool Process(string mcoName)
        {
            // The lookup runs first, so a missing or duplicated definition throws before anything
            // is added to the request.
            Mco tsuMco = McoHelper.GetMcos(MCFamily.EnterpriseLegacyMfp).Single(m => m.Name.Equals("ImpressionsCountsByMediaSize"));
            // The by-media-size request processor always runs with its fixed name, whatever
            // mcoName is passed, and its result is ignored.
            new IcbmsMcoRequestProcessorForOZ(this.mcoRequest, this.operationType).Process("ImpressionsCountsByMediaSize");

            // This MCO is added after the sub-processor has made its own additions to the same
            // request.
            this.mcoRequest.AddMco(tsuMco);
            return true;
        }
    }
}
