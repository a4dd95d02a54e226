/*
 * Builds the CountDetails device request for the EnterpriseMfp family by appending nine count MCOs
 * to the shared request. They cover media size, type, input and output, the Mcm and
 * scanner-subunit size counts, and the two print-mode impression counts. Unlike the
 * DistributedEnterpriseInkMfp variant, the scanner-subunit counts are added with no check on the
 * device type. Each lookup calls GetMcos again and picks the entry by exact name with Single,
 * which throws if the family lists that name zero times or more than once. When a lookup throws,
 * the MCOs added before it stay in the request.
 */
namespace McoTranslation.CustomProcessors.CountDetails
{
    #region Using Directives

    using System.Linq;
    using MelteRo;
    using McoCommonLib.MCObjectModel;
    using McoTranslation.Message;
    using McoTranslation.Utility;

    #endregion

    /// <summary>
    /// Processes the CountDetails MCO request
    /// </summary>
    public class CountDetailsMcoRequestProcessorForEN : McoRequestProcessor
    {
        #region constructor

        /// <summary>
        /// constructor
        /// </summary>
        /// <param name="mcoRequest"></param>
        /// <param name="operationType"></param>
        public CountDetailsMcoRequestProcessorForEN(McoDeviceRequest mcoRequest, RequestOperationType operationType)
            : base(
                mcoRequest, operationType)
        {
        }

        #endregion

        #region Process Override

        /// <summary>
        /// Processes the CountDetails request from client
        /// </summary>
        /// <returns></returns>
        public override bool Process(string mcoName)
        {
            Mco icbs = McoHelper.GetMcos(MCFamily.EnterpriseMfp)
                .Single(m => m.Name.Equals("ImpressionsCountsByMediaSize"));
            this.mcoRequest.AddMco(icbs);

            Mco micbs = McoHelper.GetMcos(MCFamily.EnterpriseMfp)
                .Single(m => m.Name.Equals("McmImpressionsCountsByMediaSize"));
            this.mcoRequest.AddMco(micbs);

            Mco scms = McoHelper.GetMcos(MCFamily.EnterpriseMfp)
                .Single(m => m.Name.Equals("SheetCountsByMediaSize"));
            this.mcoRequest.AddMco(scms);

            // This MCO is added unconditionally here, even when the device's MCInfo reports a
            // Printer.
            Mco sscms = McoHelper.GetMcos(MCFamily.EnterpriseMfp)
                .Single(m => m.Name.Equals("ScannerSubunitCountsByMediaSize"));
            this.mcoRequest.AddMco(sscms);

            Mco scmt = McoHelper.GetMcos(MCFamily.EnterpriseMfp)
                .Single(m => m.Name.Equals("SheetCountsByMediaType"));
            this.mcoRequest.AddMco(scmt);

            Mco scmi = McoHelper.GetMcos(MCFamily.EnterpriseMfp)
                .Single(m => m.Name.Equals("SheetCountsByMediaInput"));
            this.mcoRequest.AddMco(scmi);

            Mco scmo = McoHelper.GetMcos(MCFamily.EnterpriseMfp)
                .Single(m => m.Name.Equals("SheetCountsByMediaOutput"));
            this.mcoRequest.AddMco(scmo);

            Mco icbspm = McoHelper.GetMcos(MCFamily.EnterpriseMfp)
                .Single(m => m.Name.Equals("ImpressionsCountsByPrintMode"));
            this.mcoRequest.AddMco(icbspm);

            Mco icbaspm = McoHelper.GetMcos(MCFamily.EnterpriseMfp)
                .Single(m => m.Name.Equals("ImpressionsCountsByAutoSensePrintMode"));
            this.mcoRequest.AddMco(icbaspm);

            // Nothing in this method returns false; a failed lookup reaches the caller as an
            // exception instead.
            return true;
        }

        #endregion
    }
}
