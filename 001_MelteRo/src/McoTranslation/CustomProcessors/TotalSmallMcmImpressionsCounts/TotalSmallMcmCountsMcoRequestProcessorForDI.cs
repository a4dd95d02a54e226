namespace McoTranslation.CustomProcessors.TotalSmallMcmImpressionsCounts
{
    using MelteRo;
    using McoCommonLib.MCObjectModel;
    using McoTranslation.Message;
    using McoTranslation.Utility;
    using System.Linq;

    /// <summary>
    /// Class for calculating sum of impression counts by media size(small size only) for models with MCos FamilyId <see cref="MCFamily.DistributedEnterpriseInkMfp" />
    /// Like TSM  - MFP X580 and X585
    /// </summary>
    public class TotalSmallMcmCountsMcoRequestProcessorForDI : McoRequestProcessor
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="TotalSmallMcmCountsMcoRequestProcessorForDI"/> class.
        /// </summary>
        /// <param name="mcoRequest">The MCO request.</param>
        /// <param name="operationType">Type of the operation.</param>
        public TotalSmallMcmCountsMcoRequestProcessorForDI(McoDeviceRequest mcoRequest, RequestOperationType operationType)
            : base(mcoRequest, operationType)
        {
        }

        /// <summary>
        /// Process to get impression count from  McmImpressionsCountsByMediaSize MCO.
        /// </summary>
        /// <param name="mcoName">Name of the MCO.</param>
        /// <returns>The status of action.</returns>
        public override bool Process(string mcoName)
        {
            // Single throws if the DistributedEnterpriseInkMfp family defines zero or several MCOs
            // with this name. Nothing here catches that, so the caller sees the exception.
            Mco tsMcmMco = McoHelper.GetMcos(MCFamily.DistributedEnterpriseInkMfp).Single(m => m.Name.Equals("McmImpressionsCountsByMediaSize"));

            //
            // Request the McmImpressionsCountsByMediaSize OID that ave has counters for so we can calculate the total Mcm
            // impressions on the host.
            //

            this.mcoRequest.AddMco(tsMcmMco);
            // The result is always true. mcoName is not used: the MCO added is fixed by family and
            // name.
            return true;
        }
    }
}
