/*
 * Builds the CountDetails request for the EnterpriseLegacyMfp family. For the media-size
 * impressions and the scanner-subunit counts, it appends the family's MCO and then runs that
 * item's own request processor on the same request and operation type. The two print-mode MCOs are
 * only appended. Lookups use Single by exact name and throw on a missing or duplicated entry.
 */
using McoCommonLib.MCObjectModel;
using McoTranslation.Message;
using McoTranslation.Utility;

namespace McoTranslation.CustomProcessors.CountDetails
{
    #region Using Directives

    using System.Linq;
    using MelteRo;
    using ImpressionsCountsByMediaSize;

    #endregion

    /// <summary>
    /// Processes the CountDetails MCO request
    /// </summary>
    public class CountDetailsMcoRequestProcessorForOZ : McoRequestProcessor
    {
        #region constructor

        /// <summary>
        /// constructor
        /// </summary>
        /// <param name="mcoRequest"></param>
        /// <param name="operationType"></param>
        public CountDetailsMcoRequestProcessorForOZ(McoDeviceRequest mcoRequest, RequestOperationType operationType)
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
            Mco icbs = McoHelper.GetMcos(MCFamily.EnterpriseLegacyMfp)
                .Single(m => m.Name.Equals("ImpressionsCountsByMediaSize"));
            this.mcoRequest.AddMco(icbs);
            // The nested processor's boolean result is not used, so its outcome does not change
            // this method's return value.
            new IcbmsMcoRequestProcessorForOZ(mcoRequest, operationType).Process(mcoName);

            Mco sscbms = McoHelper.GetMcos(MCFamily.EnterpriseLegacyMfp)
                .Single(m => m.Name.Equals("ScannerSubunitCountsByMediaSize"));
            this.mcoRequest.AddMco(sscbms);
            new SSCountsByMediaSize.SSCountsByMediaSizeMcoRequestProcessor(mcoRequest, operationType)
                .Process(mcoName);

            // The print-mode MCOs get no nested processor and are requested as the family defines
            // them.
            Mco icbspm = McoHelper.GetMcos(MCFamily.EnterpriseLegacyMfp).Single(m => m.Name.Equals("ImpressionsCountsByPrintMode"));
            mcoRequest.AddMco(icbspm);

            Mco icbaspm = McoHelper.GetMcos(MCFamily.EnterpriseLegacyMfp).Single(m => m.Name.Equals("ImpressionsCountsByAutoSensePrintMode"));
            mcoRequest.AddMco(icbaspm);

            return true;
        }

        #endregion
    }
}
