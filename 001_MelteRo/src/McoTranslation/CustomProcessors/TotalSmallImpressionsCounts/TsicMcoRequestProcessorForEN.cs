namespace McoTranslation.CustomProcessors.TotalSmallImpressionsCounts
{
    using MelteRo;
    using McoCommonLib.MCObjectModel;
    using McoTranslation.Message;
    using McoTranslation.Utility;
    using System.Linq;

    /// <summary>
    /// Class for retrieving MCO value of models which has MCo FamilyId <see cref="MCFamily.EnterpriseMfp" />.
    /// </summary>
    public class TsicMcoRequestProcessorForEN : McoRequestProcessor
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="TsicMcoRequestProcessorForEN"/> class.
        /// </summary>
        /// <param name="mcoRequest">The MCO Request.</param>
        /// <param name="operationType">The type of operation.</param>
        public TsicMcoRequestProcessorForEN(McoDeviceRequest mcoRequest, RequestOperationType operationType)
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
            // Single throws if the EnterpriseMfp family defines zero or several MCOs with this
            // name. The exception is not caught here.
            Mco tsuMco = McoHelper.GetMcos(MCFamily.EnterpriseMfp).Single(m => m.Name.Equals("ImpressionsCountsByMediaSize"));

            //
            // Request the ImpressionsCountsByMediaSize OID that ave has counters for so we can calculate the total impressions on the host.
            //

            this.mcoRequest.AddMco(tsuMco);
            // The result is always true. mcoName is ignored, and the same fixed MCO is added on
            // every call.
            return true;
        }
    }
}
