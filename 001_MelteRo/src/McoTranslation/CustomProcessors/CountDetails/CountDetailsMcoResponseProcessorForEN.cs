/*
 * Folds the separate per-category count responses of a device reply into the sub-item list carried
 * by one parent response. For each category, ProcessCountDetails first runs a conversion processor
 * on that category's own response and then copies the resulting value into the parent list through
 * ValidateMCOAssignValue. For most categories, RemoveCount then decides whether the standalone
 * response is dropped. Every step reads and changes the same McoDeviceResponse held by the base
 * class, so the order of convert, copy and remove within each category matters. Process turns any
 * exception into a logged error and a false result.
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
    /// CountDetailsMcoResponseProcessorForEN
    /// </summary>
    /// <seealso cref="McoTranslation.CustomProcessors.McoResponseProcessor" />
    public class CountDetailsMcoResponseProcessorForEN : McoResponseProcessor
    {
        /// <summary>
        /// Shared by all instances; Process and each category step log through it.
        /// </summary>
        protected static readonly IEapLogger Log = EapLog.McoTranslationLog;

        public CountDetailsMcoResponseProcessorForEN(McoDeviceResponse mcoResponse, RequestOperationType operationType) : base(mcoResponse, operationType) { }

        /// <summary>
        /// Returns true only if every category step completes; the first exception stops the
        /// remaining categories, and any categories already copied or removed stay as they are.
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
                Log.Error("model=" + mcoResponse.ResolvedDeviceInformation?.ModelName + ", serial=" + mcoResponse.ResolvedDeviceInformation?.SerialNumber + ", processor=" + this.GetType().Name + ", exception=" + ex.GetType().Name + ", exception message=" + ex.Message);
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

            // If no key has this name, SingleOrDefault yields null and reading Value throws, which
            // Process reports as false. A Value that is not a List<Mco> gives null here; every
            // later copy is then skipped, while conversions and removals still run.
            var countDetails = mco.SingleOrDefault().Value as List<Mco>;

            // Both helper processors share this instance's response and operation type, so their
            // changes land in the same McoResponses that this method reads afterwards.
            FixedPointToDoubleMcoResponseProcessor fixedPointToDouble = new FixedPointToDoubleMcoResponseProcessor(mcoResponse, operationType);
            McmCountsByMediaSize.McmCountsByMediaSizeMcoResponseProcessorForEN mcmCountsByMediaSize =
                new McmCountsByMediaSize.McmCountsByMediaSizeMcoResponseProcessorForEN(mcoResponse, operationType);

            // Looked up once, before any removal; RemoveCount uses only whether this is null, so
            // whether a CountTotals key exists decides removal for every category unless a
            // category name appears more than once.
            var countDetailsResponse = mcoResponse.McoResponses.Keys.FirstOrDefault(r => r.Name == "CountTotals");

            // CountTotals (FixedPoint)
            fixedPointToDouble.Process("SheetCountsByMediaSize");
            
            // CountTotals (SheetCountsByMediaSize)
            var sheetCountsByMediaSizeResponse = mcoResponse.McoResponses.Keys.FirstOrDefault(r => r.Name == "SheetCountsByMediaSize");
            // The conversion call runs first, so the value copied here is whatever that processor
            // left on the response; when no response key of this name exists, nothing is copied.
            if (sheetCountsByMediaSizeResponse != null)
                ValidateMCOAssignValue("SheetCountsByMediaSize", ref countDetails, sheetCountsByMediaSizeResponse);
            // Called even when the lookup found nothing. With exactly one matching entry and a
            // CountTotals key present, the standalone response stays; otherwise it is removed.
            RemoveCount("SheetCountsByMediaSize", sheetCountsByMediaSizeResponse, countDetailsResponse);            
            Log.Info("Processed SheetCountsByMediaSize Mco");

            // ScannerSubunitCountsByMediaSize (FixedPoint)
            fixedPointToDouble.Process("ScannerSubunitCountsByMediaSize");

            // ScannerSubunitCountsByMediaSize
            var scannerSubunitCountsByMediaSizeResponse = mcoResponse.McoResponses.Keys.FirstOrDefault(r => r.Name == "ScannerSubunitCountsByMediaSize");

            // This category is copied but never passed to RemoveCount, so its standalone response
            // always stays in the reply alongside the copy.
            if (scannerSubunitCountsByMediaSizeResponse != null)
                ValidateMCOAssignValue("ScannerSubunitCountsByMediaSize", ref countDetails, scannerSubunitCountsByMediaSizeResponse);
            Log.Info("Processed ScannerSubunitCountsByMediaSize Mco");

            // CountTotals (FixedPoint)
            fixedPointToDouble.Process("SheetCountsByMediaType");

            // CountTotals (SheetCountsByMediaType)
            var sheetCountsByMediaTypeResponse = mcoResponse.McoResponses.Keys.FirstOrDefault(r => r.Name == "SheetCountsByMediaType");
            if (sheetCountsByMediaTypeResponse != null)
                ValidateMCOAssignValue("SheetCountsByMediaType", ref countDetails, sheetCountsByMediaTypeResponse);
            RemoveCount("SheetCountsByMediaType", sheetCountsByMediaTypeResponse, countDetailsResponse);
            Log.Info("Processed SheetCountsByMediaType Mco");

            // CountTotals (FixedPoint)
            fixedPointToDouble.Process("SheetCountsByMediaInput");

            // CountTotals (SheetCountsByMediaInput)
            var sheetCountsByMediaInputResponse = mcoResponse.McoResponses.Keys.FirstOrDefault(r => r.Name == "SheetCountsByMediaInput");
            if (sheetCountsByMediaInputResponse != null)
                ValidateMCOAssignValue("SheetCountsByMediaInput", ref countDetails, sheetCountsByMediaInputResponse);
            RemoveCount("SheetCountsByMediaInput", sheetCountsByMediaInputResponse, countDetailsResponse);
            Log.Info("Processed SheetCountsByMediaInput Mco");

            // CountTotals (FixedPoint)
            fixedPointToDouble.Process("SheetCountsByMediaOutput");

            // CountTotals (SheetCountsByMediaOutput)
            var sheetCountsByMediaOutputResponse = mcoResponse.McoResponses.Keys.FirstOrDefault(r => r.Name == "SheetCountsByMediaOutput");
            if (sheetCountsByMediaOutputResponse != null)
                ValidateMCOAssignValue("SheetCountsByMediaOutput", ref countDetails, sheetCountsByMediaOutputResponse);
            RemoveCount("SheetCountsByMediaOutput", sheetCountsByMediaOutputResponse, countDetailsResponse);
            Log.Info("Processed SheetCountsByMediaOutput Mco");

            // CountTotals (FixedPoint)
            fixedPointToDouble.Process("ImpressionsCountsByPrintMode");

            // CountTotals (ImpressionsCountsByPrintMode)
            var ImpressionsCountsByPrintModeResponse = mcoResponse.McoResponses.Keys.FirstOrDefault(r => r.Name == "ImpressionsCountsByPrintMode");
            if (ImpressionsCountsByPrintModeResponse != null)
                ValidateMCOAssignValue("ImpressionsCountsByPrintMode", ref countDetails, ImpressionsCountsByPrintModeResponse);
            RemoveCount("ImpressionsCountsByPrintMode", ImpressionsCountsByPrintModeResponse, countDetailsResponse);
            Log.Info("Processed ImpressionsCountsByPrintMode Mco");

            // CountTotals (FixedPoint)
            fixedPointToDouble.Process("ImpressionsCountsByAutoSensePrintMode");

            // CountTotals (ImpressionsCountsByAutoSensePrintMode)
            var ImpressionsCountsByAutoSensePrintModeResponse = mcoResponse.McoResponses.Keys.FirstOrDefault(r => r.Name == "ImpressionsCountsByAutoSensePrintMode");
            if (ImpressionsCountsByAutoSensePrintModeResponse != null)
                ValidateMCOAssignValue("ImpressionsCountsByAutoSensePrintMode", ref countDetails, ImpressionsCountsByAutoSensePrintModeResponse);
            RemoveCount("ImpressionsCountsByAutoSensePrintMode", ImpressionsCountsByAutoSensePrintModeResponse, countDetailsResponse);
            Log.Info("Processed ImpressionsCountsByAutoSensePrintMode Mco");

            // CountTotals (FixedPoint)
            fixedPointToDouble.Process("ImpressionsCountsByMediaSize");

            // CountTotals (ImpressionsCountsByMediaSize)
            var ImpressionsCountsByMediaSizeResponse = mcoResponse.McoResponses.Keys.FirstOrDefault(r => r.Name == "ImpressionsCountsByMediaSize");
            if (ImpressionsCountsByMediaSizeResponse != null)
                ValidateMCOAssignValue("ImpressionsCountsByMediaSize", ref countDetails, ImpressionsCountsByMediaSizeResponse);
            RemoveCount("ImpressionsCountsByMediaSize", ImpressionsCountsByMediaSizeResponse, countDetailsResponse);
            Log.Info("Processed ImpressionsCountsByMediaSize Mco");

            // CountTotals (FixedPoint)
            mcmCountsByMediaSize.Process("McmImpressionsCountsByMediaSize");

            // CountTotals CMP/MCM
            var mcmImpressionsCountsByMediaSizeResponse = mcoResponse.McoResponses.Keys.FirstOrDefault(r => r.Name == "McmImpressionsCountsByMediaSize");
            // Unlike the other categories, this value comes through the McmCountsByMediaSize
            // processor instead of the fixed-point conversion.
            if (mcmImpressionsCountsByMediaSizeResponse != null)
                ValidateMCOAssignValue("McmImpressionsCountsByMediaSize", ref countDetails, mcmImpressionsCountsByMediaSizeResponse);
            RemoveCount("McmImpressionsCountsByMediaSize", mcmImpressionsCountsByMediaSizeResponse, countDetailsResponse);
            Log.Info("Processed McmImpressionsCountsByMediaSize Mco");
        }

        /// <summary>
        /// Removes the count.
        /// </summary>
        /// <param name="supportingItemName">Name of the supporting item.</param>
        /// <param name="mcoRemoveResponse">The mco remove response.</param>
        /// <param name="mcoCountDetails">The mco count details.</param>
        private void RemoveCount(string supportingItemName, Mco mcoRemoveResponse, Mco mcoCountDetails)
        {
            // Selects the reply entries whose key Name equals the category name; only their number
            // is used below.
            var requestedSSISMcoRemove = from x in mcoResponse.McoResponses
                                         where x.Key.Name == supportingItemName
                                         select x;
            // Removes when the reply has no CountTotals key or carries the category name more than
            // once. Example: with CountTotals present and one SheetCountsByMediaType entry,
            // nothing is removed; with CountTotals absent, that entry is removed even though it is
            // the only one.
            if (mcoCountDetails == null || requestedSSISMcoRemove?.Count() > 1)
            {
                mcoResponse.RemoveMcoResponse(mcoRemoveResponse);
            }
        }

        /// <summary>
        /// Validates the mco assign value.
        /// </summary>
        /// <param name="mcoName">Name of the mco.</param>
        /// <param name="subMcos">The sub mcos.</param>
        /// <param name="subMcoValue">The sub mco value.</param>
        private void ValidateMCOAssignValue(string mcoName, ref List<Mco> subMcos, Mco subMcoValue)
        {
            // SingleOrDefault throws if the list already holds two items with this name; a null
            // list skips both branches, so nothing is copied.
            if ((subMcos?.SingleOrDefault(r => r.Name.Equals(mcoName))) != null)
            {
                var mco = subMcos?.SingleOrDefault(r => r.Name.Equals(mcoName));
                // Overwrites only the Value of the existing item; its name and metadata stay as
                // they were.
                if (mco != null)
                    mco.Value = subMcoValue.Value;

            }
            else if (subMcos != null)
            {
                // A missing item is appended with the response's value, and only this branch fills
                // in metadata.
                subMcos.Add(new Mco(mcoName, subMcoValue.Value));

                // Add Metadata
                foreach (var subMco in subMcos)
                {
                    // Fills metadata for every list item still lacking it, not just the one added,
                    // and leaves existing metadata untouched.
                    if (subMco.Metadata == null)
                        subMco.Metadata = ReturnValueForItemNotSupported.ReturnMetadata.GetMetaDataForMcoSet(subMco);
                }
            }
        }
    }

    #endregion McoRequestProcessor
}
