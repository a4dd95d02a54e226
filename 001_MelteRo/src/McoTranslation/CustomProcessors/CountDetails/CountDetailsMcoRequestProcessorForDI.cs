/*
 * Builds the device request for the CountDetails item on the DistributedEnterpriseInkMfp family.
 * It does this by appending a fixed set of count MCOs to the shared request before translation.
 * Each MCO is looked up by exact name in that family's catalogue with Single, so a name that is
 * missing or listed twice throws instead of being skipped. The scanner-subunit counts are added
 * only when the request's MCInfo is absent or its type is not Printer. Process returns true once
 * every lookup succeeds.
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
    public class CountDetailsMcoRequestProcessorForDI : McoRequestProcessor
    {
        #region constructor

        /// <summary>
        /// constructor
        /// </summary>
        /// <param name="mcoRequest"></param>
        /// <param name="operationType"></param>
        public CountDetailsMcoRequestProcessorForDI(McoDeviceRequest mcoRequest, RequestOperationType operationType)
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
            Mco icbs = McoHelper.GetMcos(MCFamily.DistributedEnterpriseInkMfp)
                .Single(m => m.Name.Equals("ImpressionsCountsByMediaSize"));
            this.mcoRequest.AddMco(icbs);

            Mco micbs = McoHelper.GetMcos(MCFamily.DistributedEnterpriseInkMfp)
                .Single(m => m.Name.Equals("McmImpressionsCountsByMediaSize"));
            this.mcoRequest.AddMco(micbs);

            Mco scms = McoHelper.GetMcos(MCFamily.DistributedEnterpriseInkMfp)
                .Single(m => m.Name.Equals("SheetCountsByMediaSize"));
            this.mcoRequest.AddMco(scms);

            // Determine wether to add or remove the ScannerSubunitCountsByMediaSize MCO depending on the type of device.
            if (this.mcoRequest.MCInfo == null || this.mcoRequest.MCInfo.Type != MCType.Printer)
            {
                // This branch runs both when MCInfo is null and for any type other than Printer,
                // so a device that has not been identified is still asked for scanner counts.
                Mco sscms = McoHelper.GetMcos(MCFamily.DistributedEnterpriseInkMfp)
                    .Single(m => m.Name.Equals("ScannerSubunitCountsByMediaSize"));
                this.mcoRequest.AddMco(sscms);
            }

            Mco scmt = McoHelper.GetMcos(MCFamily.DistributedEnterpriseInkMfp)
                .Single(m => m.Name.Equals("SheetCountsByMediaType"));
            this.mcoRequest.AddMco(scmt);

            return true;
        }

        #endregion
    }
}
