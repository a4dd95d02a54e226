/*
 * Builds a table of scanned images per media size for an enterprise legacy MFP. The request
 * processor adds the ScannerCountsHelper MCO to the device request. Once the device answers, the
 * response processor reads that helper's table rows and totals the simplex and duplex counts of
 * each row. For each row it appends a MediaSizeName/Images row to a Scanner table under the
 * requested MCO. It then marks the requested MCO successful and removes the helper from the
 * response, so only the translated result remains.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using MelteRo;
using McoCommonLib.MCObjectModel;
using McoTranslation.Message;
using McoTranslation.Utility;

namespace McoTranslation.CustomProcessors.SSCountsByMediaSize
{
    public class SSCountsByMediaSizeMcoRequestProcessor : McoRequestProcessor
    {
        public SSCountsByMediaSizeMcoRequestProcessor(McoDeviceRequest mcoRequest, RequestOperationType operationType) : base(mcoRequest, operationType)
        {
        }
        public override bool Process(string mcoName)
        {
            // Single throws unless exactly one MCO in the EnterpriseLegacyMfp family is named
            // ScannerCountsHelper; the response processor later looks up that same name in the
            // device response.
            var scannerCountsHelperMco = McoHelper.GetMcos(MCFamily.EnterpriseLegacyMfp).Single(m => m.Name.Equals("ScannerCountsHelper"));
            mcoRequest.AddMco(scannerCountsHelperMco);
            return true;
        }
    }

    public class SSCountsByMediaSizeMcoResponseProcessor : McoResponseProcessor
    {
        /// <summary>
        /// These are running totals for the row being processed. ResetValues clears them at the
        /// start of every row, so the += in the switch only sums repeated items within one row.
        /// </summary>
        double simplexCount = 0;
        double duplexCount = 0;
        double simplexUnits = 0;
        double duplexUnits = 0;
        double totalImages = 0;
        public SSCountsByMediaSizeMcoResponseProcessor(McoDeviceResponse mcoResponse, RequestOperationType operationType) : base(mcoResponse, operationType)
        {
        }
        /// <summary>
        /// Any exception from the translation is caught and logged with the device model, serial
        /// number, processor and item name, then turned into a false result. True means the
        /// translation ran to the end, not that the helper was present.
        /// </summary>
        public override bool Process(string mcoName)
        {
            try
            {
                ProcessScannerSubunitCountsbyMediaSize(mcoName);
                return true;
            }
            catch (Exception ex)
            {
                EapNetworkLib.EapLog.McoTranslationLog.Error("model=" + mcoResponse.ResolvedDeviceInformation?.ModelName + ", serial=" + mcoResponse.ResolvedDeviceInformation?.SerialNumber + ", processor=" + this.GetType().Name + ", item=" + mcoName + ", exception=" + ex.GetType().Name + ", exception message=" + ex.Message);
                return false;
            }
        }

        private void ProcessScannerSubunitCountsbyMediaSize(string mcoName)
        {
            string mediaSizeName = string.Empty;
            // The requested MCO must already be a key in the response. Without it there is nothing
            // to fill, so only a debug line is logged and the helper is left in the response.
            var mcoForResponse = mcoResponse.McoResponses.Keys.FirstOrDefault(r => r.Name == mcoName);
            if (mcoForResponse == null)
            {
                EapNetworkLib.EapLog.McoTranslationLog.Debug("model=" + mcoResponse.ResolvedDeviceInformation?.ModelName + ", serial=" + mcoResponse.ResolvedDeviceInformation?.SerialNumber + ", processor=" + this.GetType().Name + ", item=" + mcoName + ", message=Item not present in the item responses.");
                return;
            }
            // When the device returned no value, an empty Scanner table with collection metadata
            // is created, so the rows built below have somewhere to go.
            if (mcoForResponse.Value == null)
            {
                var subMco = new Collection<List<Mco>>();
                Mco Scanner = new Mco("Scanner", subMco, McoType.Simple);
                if (Scanner.Metadata == null)
                    Scanner.Metadata = ReturnValueForItemNotSupported.ReturnMetadata.GetMetaDataForMcoCollectionSet(Scanner);
                mcoForResponse.Value = new List<Mco>() { Scanner };
            }

            var subMcosScanner = mcoForResponse.Value as List<Mco>;
            var scannerCountsHelper = mcoResponse.McoResponses.Keys.FirstOrDefault(r => r.Name == "ScannerCountsHelper");
            // If the helper is missing or has a null value, the table building is skipped and the
            // requested MCO is not marked successful. The helper lookup result is still passed to
            // RemoveMcoResponse at the end.
            if (scannerCountsHelper?.Value != null)
            {
                var subMcoTotal = scannerCountsHelper.Value as List<Mco>;
                // If the helper value is not a List<Mco>, the method returns here and the helper
                // stays in the response.
                if (subMcoTotal == null)
                {
                    return;
                }
                foreach (Mco subMco in subMcoTotal)
                {
                    var scannerRows = subMco.Value as Collection<List<Mco>>;
                    if (scannerRows != null)
                    {
                        foreach (var vals in scannerRows)
                        {
                            ResetValues();
                            foreach (var item in vals)
                            {
                                // mediaSizeName is declared outside the row loop, so a row without
                                // a MediaSizeName item is filed under the previous row's name.
                                if (item.Name == "MediaSizeName")
                                {
                                    mediaSizeName = item.Value.ToString();
                                }
                                switch (item.Name)
                                {
                                    case "SimplexCount":
                                        simplexCount += ReturnValueForItemNotSupported.ReturnValueForItemNotSupported.CheckedItemSupportedValue(item);
                                        break;
                                    case "SimplexUnits":
                                        simplexUnits = ReturnValueForItemNotSupported.ReturnValueForItemNotSupported.CheckedItemSupportedValueForHextoDouble(item);
                                        break;
                                    case "DuplexCount":
                                        duplexCount += ReturnValueForItemNotSupported.ReturnValueForItemNotSupported.CheckedItemSupportedValue(item);
                                        break;
                                    case "DuplexUnits":
                                        duplexUnits = ReturnValueForItemNotSupported.ReturnValueForItemNotSupported.CheckedItemSupportedValueForHextoDouble(item);
                                        break;
                                    default:
                                        break;
                                }
                            }
                            // Duplex counts weigh twice: for example, SimplexCount 120 and
                            // DuplexCount 40 give 120 + 40 * 2 = 200 images.
                            totalImages = simplexCount + (duplexCount * 2);
                            ValidateandAssignValueToMco(ref subMcosScanner, mediaSizeName, totalImages);    
                        }
                        // Success is recorded once per helper sub-MCO that holds a table, after
                        // all of its rows have been appended.
                        McoResponseResult mcoResponseResult = new McoResponseResult() { ResultCode = McoResultCode.Success, ResultReason = McoResultReason.None };
                        mcoResponse.UpdateMcoResponse(mcoForResponse, mcoResponseResult);
                    }
                }
            }
            mcoResponse.RemoveMcoResponse(scannerCountsHelper);
        }

        private void ResetValues()
        {
            simplexCount = 0;
            duplexCount = 0;
            simplexUnits = 0;
            duplexUnits = 0;
            totalImages = 0;
        }

        /// <summary>
        /// This method checks and assigns the Value to the MCO 
        /// </summary>
        /// <param name="subMcosScanner">Scanner sub-mco list</param>
        /// <param name="mediaSize">MediaSize value</param>
        /// <param name="counterTotal">Total Image value</param>

        private static void ValidateandAssignValueToMco(ref List<Mco> subMcosScanner, string mediaSize, double counterTotal)
        {
            // Each call appends one two-column row, so a helper table with three rows yields three
            // MediaSizeName/Images rows. Nothing is appended if the list has no Scanner MCO or its
            // value is not a table, and SingleOrDefault throws if more than one Scanner MCO is
            // present.
            var collectionListAdd = new List<Mco>() { new Mco("MediaSizeName", mediaSize, McoType.Simple), new Mco("Images", counterTotal, McoType.Simple) };

            Mco subMco = subMcosScanner.SingleOrDefault(x => x.Name == "Scanner");
            if (subMco == null)
            {
                return;
            }
            Collection<List<Mco>> subMcoValue = subMco.Value as Collection<List<Mco>>;
            if (subMcoValue == null)
            {
                return;
            }
            subMcoValue.Add(collectionListAdd);
            subMco.Value = subMcoValue;
            // Metadata is filled in for every row of the table, not just the new one. Existing
            // metadata is kept; MediaSizeName gets string metadata and every other column gets
            // double metadata.
            foreach (var vals in subMcoValue)
            {
                foreach (var item in vals)
                {
                    if (item.Name == "MediaSizeName")
                    {
                        if (item.Metadata == null)
                            item.Metadata = ReturnValueForItemNotSupported.ReturnMetadata.GetMetaDataForString(item);

                    }
                    else
                    {
                        if (item.Metadata == null)
                            item.Metadata = ReturnValueForItemNotSupported.ReturnMetadata.GetMetaDataForDouble(item);
                    }
                }
            }
        }
    }
}
