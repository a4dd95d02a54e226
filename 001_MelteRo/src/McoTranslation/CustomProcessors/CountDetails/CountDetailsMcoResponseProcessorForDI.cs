namespace McoTranslation.CustomProcessors.CountDetails
{
    #region Using Directives

    using System;
    using System.Collections.Generic;
    using System.Linq;
    using MelteRo;
    using EapNetworkLib;
    using McoCommonLib.MCObjectModel;
    using McoTranslation.CustomProcessors.McmCountsByMediaSize;
    using Message;

    #endregion

    /// <summary>
    /// Processes the MCO response
    /// </summary>
    public class CountDetailsMcoResponseProcessorForDI : McoResponseProcessor
    {
        #region constructor

        /// <summary>
        /// constructor
        /// </summary>
        /// <param name="mcoResponse"></param>
        /// <param name="operationType"></param>
        public CountDetailsMcoResponseProcessorForDI(McoDeviceResponse mcoResponse, RequestOperationType operationType)
            : base(
                mcoResponse, operationType)
        {
        }

        #endregion

        #region Process Override

        /// <summary>
        /// Processes the CountDetails response
        /// </summary>
        /// <returns></returns>
        public override bool Process(string mcoName)
        {
            // Any exception is logged and reported as false, leaving earlier copies and removals
            // in place.
            try
            {
                return (this.ProcessCountDetails(mcoName));
            }
            catch (Exception ex)
            {
                EapLog.McoTranslationLog.Error("model=" + mcoResponse.ResolvedDeviceInformation?.ModelName +
                             ", serial=" + mcoResponse.ResolvedDeviceInformation?.SerialNumber +
                             ", processor=" + GetType().Name +
                             ",  exception=" + ex.GetType().Name + ", exception message=" + ex.Message);
                return false;
            }
        }

        /// <summary>
        /// Processes the count details mco response.
        /// </summary>
        /// <param name="mcoName">Name of the MCO.</param>
        private bool ProcessCountDetails(string mcoName)
        {
            // This is null when the item is missing or its value is not a sub-item list. Later
            // copies then add nothing, because the null-conditional call skips its arguments.
            List<Mco> subMcos =
                mcoResponse?.McoResponses?.Keys?.SingleOrDefault(r => r.Name.Equals((mcoName)))?.Value as
                    List<Mco>;

            // One converter is reused; each call converts the named item before it is copied.
            StringToDoubleMcoResponseProcessor stringToDoubleMcoResponseProcessor =
                new StringToDoubleMcoResponseProcessor(mcoResponse, operationType);

            // SheetCountsByMediaSize
            stringToDoubleMcoResponseProcessor.Process(McoName.SheetCountsByMediaSize);
            Mco scms = mcoResponse.McoResponses.Keys.FirstOrDefault(r => r.Name == McoName.SheetCountsByMediaSize);
            if (scms != null)
            {
                // Each item is copied into CountDetails, then removed from the top-level responses
                // so it appears only as a sub-item.
                ValidateMCOAssignValue(McoName.SheetCountsByMediaSize,ref subMcos, scms);
            }

            // Remove SheetCountsByMediaSize from the front-end responses.
            this.mcoResponse.RemoveMcoResponse(scms);

            // inspect whether we're processing a Enterprise vs. Consumer device.
            // Consumer device don't report ScannerSubunit CountsByMediaSize (SSCbyMS) and so, that property will be 'null' for 
            // Non-Enterprise devices. However, if we're processing an Enterprise model that does report the
            // SSCbyMS property, we need to allow processing it so as to include the results in the "CountDetails". 
            if (mcoResponse.MCInfo == null || mcoResponse.MCInfo.Type != MCType.Printer)
            {
                // Consumer devices do not report scanner counts; missing model info still
                // processes them.
                stringToDoubleMcoResponseProcessor.Process(McoName.ScannerSubunitCountsByMediaSize);

                Mco sscms =
                    mcoResponse.McoResponses.Keys.FirstOrDefault(
                        r => r.Name == McoName.ScannerSubunitCountsByMediaSize);
                if (sscms != null)
                {
                    ValidateMCOAssignValue(McoName.ScannerSubunitCountsByMediaSize, ref subMcos, sscms);
                }

                // Remove ScannerSubunitCountsByMediaSize from the front-end. responses
                this.mcoResponse.RemoveMcoResponse(sscms);
            }

            // SheetCountsByMediaType
            stringToDoubleMcoResponseProcessor.Process(McoName.SheetCountsByMediaType);
            Mco scmt = this.mcoResponse.McoResponses.Keys.FirstOrDefault(
                r => r.Name == McoName.SheetCountsByMediaType);
            if (scmt != null)
            {
                ValidateMCOAssignValue(McoName.SheetCountsByMediaType, ref subMcos, scmt);
            }

            this.mcoResponse.RemoveMcoResponse(scmt);

            // ImpressionsCountsByMS
            stringToDoubleMcoResponseProcessor.Process(McoName.ImpressionsCountsByMediaSize);
            Mco icbms =
                this.mcoResponse.McoResponses.Keys.FirstOrDefault(r => r.Name == McoName.ImpressionsCountsByMediaSize);
            if (icbms != null)
            {
                ValidateMCOAssignValue(McoName.ImpressionsCountsByMediaSize, ref subMcos, icbms);
            }

            this.mcoResponse.RemoveMcoResponse(icbms);

            // McmImpressionsCountsByMediaSize
            stringToDoubleMcoResponseProcessor.Process(McoName.McmImpressionsCountsByMediaSize);
            // Process McmIcbms - Legacy-2
            new McmCountsByMediaSizeMcoResponseProcessorForDI(this.mcoResponse, this.operationType).Process(McoName.McmImpressionsCountsByMediaSize);
            // Looked up only after both processors ran: string-to-double conversion first, then
            // the Mcm processor.
            Mco micbms =
                this.mcoResponse.McoResponses.Keys.FirstOrDefault(
                    r => r.Name == McoName.McmImpressionsCountsByMediaSize);
            // Copied when either impressions item was found.
            if ((icbms != null) || (micbms != null))
            {
                ValidateMCOAssignValue(McoName.McmImpressionsCountsByMediaSize, ref subMcos, micbms);
            }
            this.mcoResponse.RemoveMcoResponse(micbms);

            return true;
        }

        /// <summary>
        /// validates the Assign of Value. Any modification to the validation check shoud also reflect the Family MCO Translation
        /// in the DistributedEnterpriseInkMfp Family Manager.
        /// </summary>
        /// <param name="mcoName">Name of the MCO.</param>
        /// <param name="subMcos">The sub MCOs.</param>
        /// <param name="subMcoValue">parent MCO </param>
        private void ValidateMCOAssignValue(string mcoName, ref List<Mco> subMcos, Mco subMcoValue)
        {
            // An existing sub-item gets its value replaced and keeps its metadata. A new one is
            // appended, and metadata is filled for every sub-item still lacking it.
            // SingleOrDefault throws on duplicate names.
            if (subMcos?.SingleOrDefault(r => r.Name.Equals(mcoName)) != null)
            {
                Mco currentMco = subMcos.SingleOrDefault(r => r.Name.Equals(mcoName));
                if (currentMco != null)
                {
                    currentMco.Value = subMcoValue.Value;
                }
            }
            else
            {
                subMcos?.Add(new Mco(mcoName, subMcoValue.Value, McoType.Simple));

                if (subMcos != null)
                    foreach (Mco mco in subMcos)
                    {
                        if (mco.Metadata == null)
                        {
                            mco.Metadata = ReturnValueForItemNotSupported.ReturnMetadata.GetMetaDataForMcoSet(mco);
                        }
                    }
            }
        }

        #endregion
    }
}
