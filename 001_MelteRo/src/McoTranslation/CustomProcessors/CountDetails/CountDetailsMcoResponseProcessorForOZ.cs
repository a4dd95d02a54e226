/*
 * Folds four per-category count responses of a device reply into the sub-item list held as the
 * Value of the parent response named by mcoName, then marks the CountDetails response as
 * successful. Each category first passes through a shared string-to-double processor, and two
 * categories also pass through a second, category-specific processor. The value is then copied
 * into the list and the standalone response is removed. Every step works on the same
 * McoDeviceResponse, and Process turns any exception into a logged error, including the item name,
 * and a false result.
 */
using MelteRo;
using EapNetworkLib;
using IXVEVO.JamServices.Libraries.Wpp;
using McoCommonLib.MCObjectModel;
using McoTranslation.Message;
using McoTranslation.Utility;
using System;
using System.Collections.Generic;
using System.Linq;

namespace McoTranslation.CustomProcessors.CountDetails
{
    #region McoRequestProcessor

    /// <summary>
    /// CountDetailsMcoResponseProcessorForOZ
    /// </summary>
    public class CountDetailsMcoResponseProcessorForOZ : McoResponseProcessor
    {
        public CountDetailsMcoResponseProcessorForOZ(McoDeviceResponse mcoResponse, RequestOperationType operationType) : base(mcoResponse, operationType) { }

        /// <summary>
        /// Returns false after the first exception; steps already applied to the reply are not
        /// undone.
        /// </summary>
        public override bool Process(string mcoName)
        {
            try
            {
                ProcessCountDetails(mcoName);
                return true;
            }
            catch (Exception ex)
            {
                EapLog.McoTranslationLog.Error("model=" + mcoResponse.ResolvedDeviceInformation?.ModelName + ", serial=" + mcoResponse.ResolvedDeviceInformation?.SerialNumber + ", processor=" + this.GetType().Name + ", item=" + mcoName + ", exception=" + ex.GetType().Name + ", exception message=" + ex.Message);
                return false;
            }
        }

        /// <summary>
        /// Gets the Device count details
        /// </summary>
        /// <param name="mcoName">mco Identity</param>
        private void ProcessCountDetails(string mcoName)
        {
            var mco = from r in mcoResponse.McoResponses.Keys
                      where r.Name.Equals(mcoName)
                      select r;

            // If no key has this name, SingleOrDefault yields null and reading Value throws, so
            // Process returns false.
            var countDetails = mco.SingleOrDefault().Value as List<Mco>;
            // A null Value gets a fresh list. A non-null Value that is not a List<Mco> leaves
            // countDetails null, so later copies are skipped while conversions and removals still
            // run.
            if (mco.SingleOrDefault().Value == null)

            {

                countDetails = new List<Mco>();

                // Storing the list on the key itself is what makes the items added later part of
                // the parent response.
                mco.SingleOrDefault().Value = countDetails;

            }

            else 

            {

                countDetails = mco.SingleOrDefault().Value as List<Mco>;

            }


            // One instance is reused for all four categories; it works on the same response, so
            // its changes are what the lookups below read.
            StringToDoubleMcoResponseProcessor stringToDouble = new StringToDoubleMcoResponseProcessor(mcoResponse, operationType);

            // ImpressionsCountsByMediaSize (String)
            stringToDouble.Process("ImpressionsCountsByMediaSize");

            // PJL
            ImpressionsCountsByMediaSize.IcbmsMcoResponseProcessorForOZ icbmsMcoResponseProcessorForOZ = new ImpressionsCountsByMediaSize.IcbmsMcoResponseProcessorForOZ(mcoResponse, operationType);
            // Runs after the string conversion on the same item, so it sees whatever that
            // conversion left on the response.
            icbmsMcoResponseProcessorForOZ.Process("ImpressionsCountsByMediaSize");

            // ImpressionsCountsByMediaSize
            var impressionsCountsByMediaSizeResponse = mcoResponse.McoResponses.Keys.FirstOrDefault(r => r.Name == "ImpressionsCountsByMediaSize");
            // The lookup follows both processors, so the copied value reflects their combined
            // changes; a missing key means nothing is copied.
            if (impressionsCountsByMediaSizeResponse != null)
                ValidateMCOAssignValue("ImpressionsCountsByMediaSize", ref countDetails, impressionsCountsByMediaSizeResponse);
            // The standalone response is removed without any check, unlike the CountTotals-based
            // check in CountDetailsMcoResponseProcessorForEN; this runs even when the lookup above
            // found nothing.
            mcoResponse.RemoveMcoResponse(impressionsCountsByMediaSizeResponse);

            // ScannerSubunitCountsByMediaSize (String)
            stringToDouble.Process("ScannerSubunitCountsByMediaSize");

            // PJL
            SSCountsByMediaSize.SSCountsByMediaSizeMcoResponseProcessor sSCountsByMediaSizeMcoResponseProcessor = new SSCountsByMediaSize.SSCountsByMediaSizeMcoResponseProcessor(mcoResponse, operationType);
            // The scanner category also gets a second processor after the string conversion; the
            // two print-mode categories below get only the string conversion.
            sSCountsByMediaSizeMcoResponseProcessor.Process("ScannerSubunitCountsByMediaSize");

            var scannerSubunitCountsByMediaSizeResponse = mcoResponse.McoResponses.Keys.FirstOrDefault(r => r.Name == "ScannerSubunitCountsByMediaSize");
            if (scannerSubunitCountsByMediaSizeResponse != null)
                ValidateMCOAssignValue("ScannerSubunitCountsByMediaSize", ref countDetails, scannerSubunitCountsByMediaSizeResponse);
            mcoResponse.RemoveMcoResponse(scannerSubunitCountsByMediaSizeResponse);

            // ImpressionsCountsByPrintMode (String)
            stringToDouble.Process("ImpressionsCountsByPrintMode");

            // ImpressionsCountsByPrintMode
            var ImpressionsCountsByPrintModeResponse = mcoResponse.McoResponses.Keys.FirstOrDefault(r => r.Name == "ImpressionsCountsByPrintMode");
            if (ImpressionsCountsByPrintModeResponse != null)
                ValidateMCOAssignValue("ImpressionsCountsByPrintMode", ref countDetails, ImpressionsCountsByPrintModeResponse);
            mcoResponse.RemoveMcoResponse(ImpressionsCountsByPrintModeResponse);

            // ImpressionsCountsByAutoSensePrintMode (String)
            stringToDouble.Process("ImpressionsCountsByAutoSensePrintMode");

            // ImpressionsCountsByAutoSensePrintMode
            var ImpressionsCountsByAutoSensePrintModeResponse = mcoResponse.McoResponses.Keys.FirstOrDefault(r => r.Name == "ImpressionsCountsByAutoSensePrintMode");
            if (ImpressionsCountsByAutoSensePrintModeResponse != null)
                ValidateMCOAssignValue("ImpressionsCountsByAutoSensePrintMode", ref countDetails, ImpressionsCountsByAutoSensePrintModeResponse);
            mcoResponse.RemoveMcoResponse(ImpressionsCountsByAutoSensePrintModeResponse);

            // Looked up by the literal name CountDetails, not by mcoName, so the response whose
            // list was filled is the one updated only when mcoName is CountDetails.
            var countDetailsResponse = mcoResponse.McoResponses.Keys.FirstOrDefault(r => r.Name == "CountDetails");
            // Marks that response as successful with no reason, whatever the individual categories
            // contained.
            mcoResponse.UpdateMcoResponse(countDetailsResponse, new McoResponseResult { ResultCode = McoResultCode.Success, ResultReason = McoResultReason.None });

        }

        /// <summary>
        /// Validates the mco assign value.
        /// </summary>
        /// <param name="mcoName">Name of the mco.</param>
        /// <param name="subMcos">The sub mcos.</param>
        /// <param name="subMcoValue">The sub mco value.</param>
        private void ValidateMCOAssignValue(string mcoName, ref List<Mco> subMcos, Mco subMcoValue)
        {
            // SingleOrDefault throws if the list holds two items with this name; a null list skips
            // both branches.
            if ((subMcos?.SingleOrDefault(r => r.Name.Equals(mcoName))) != null)
            {
                var mco = subMcos?.SingleOrDefault(r => r.Name.Equals(mcoName));
                if (mco != null)
                    mco.Value = subMcoValue.Value;

            }
            else if (subMcos != null)
            {
                // A missing item is appended with the response's value; only this branch fills
                // metadata, for every list item still lacking it.
                subMcos.Add(new Mco(mcoName, subMcoValue.Value));

                // Add Metadata
                foreach (var subMco in subMcos)
                {
                    if (subMco.Metadata == null)
                        subMco.Metadata = ReturnValueForItemNotSupported.ReturnMetadata.GetMetaDataForMcoSet(subMco);
                }
            }
        }
    }

    #endregion McoRequestProcessor
}
