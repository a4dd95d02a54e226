/*
 * Requests the legacy ScannerCountsHelper group and folds it into three scanner totals on the
 * requested item. The response processor walks each entry and row of the helper and reads the
 * simplex and duplex counts and units into four fields, which ResetValues clears before every row.
 * It adds them to running DuplexSheets, TotalImages and A4EquivalentImagesTotalImages sums, which
 * ValidateMcoAssignValue writes onto the requested item's child list. The helper group is then
 * removed from the response.
 */
using MelteRo;
using McoCommonLib.MCObjectModel;
using McoTranslation.CustomProcessors.ReturnValueForItemNotSupported;
using McoTranslation.Message;
using McoTranslation.Utility;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;

namespace McoTranslation.CustomProcessors.TotalScannerSubunitCounts
{
    /// <summary>
    /// Adds the single ScannerCountsHelper definition from the EnterpriseLegacyMfp family, whatever
    /// item is named; Single throws unless exactly one exists.
    /// </summary>
    public class TsscMcoRequestProcessorForOZ : McoRequestProcessor
    {

        public TsscMcoRequestProcessorForOZ(McoDeviceRequest mcoRequest, RequestOperationType operationType) : base(mcoRequest, operationType)
        {
        }

        public override bool Process(string mcoName)
        {
            var ScanMco = McoHelper.GetMcos(MCFamily.EnterpriseLegacyMfp).Single(m => m.Name.Equals("ScannerCountsHelper"));
            mcoRequest.AddMco(ScanMco);

            return true;
        }
    }

    public class TsscMcoResponseProcessorForOZ : McoResponseProcessor
    {
        /// <summary>
        /// Per-row leaf values shared between the row loop and ResetValues; they hold only the row
        /// currently being read.
        /// </summary>
        private double simplexCount;
        private double duplexCount;
        private double simplexUnits;
        private double duplexUnits;
        public TsscMcoResponseProcessorForOZ(McoDeviceResponse mcoResponse, RequestOperationType operationType)
            : base(mcoResponse, operationType)
        {

        }
        public override bool Process(string mcoName)
        {
            try
            {
                ProcessTotalScannerSubunitCounts(mcoName);
                return true;
            }
            catch (Exception ex)
            {
                EapNetworkLib.EapLog.McoTranslationLog.Error("model=" + mcoResponse.ResolvedDeviceInformation?.ModelName +
                        ", serial=" + mcoResponse.ResolvedDeviceInformation?.SerialNumber +
                    ", processor=" + GetType().Name + ", item=" + mcoName + ", exception=" + ex.GetType().Name + ", exception message=" + ex.Message);
                // Totals already written into the requested item's list before the exception stay
                // there, and the helper group is not removed from the response.
                return false;
            }
        }
        private void ProcessTotalScannerSubunitCounts(string mcoName)
        {
            double totalImages = 0, duplexSheets = 0, a4Total = 0;
            double A4Equivalant = 0;

            var requestedMco = mcoResponse.McoResponses.Keys.FirstOrDefault(r => r.Name == mcoName);
            // When the requested item's value is a list, subMcos is that same list, so writes
            // change the response in place; otherwise it starts null and the first write creates
            // it.
            var subMcos = requestedMco?.Value as List<Mco>;
            var SummingMco = mcoResponse.McoResponses.Keys.FirstOrDefault(r => r.Name == "ScannerCountsHelper");

            // Check for Request MCO is parsed
            if (SummingMco?.Value is List<Mco> primarymco)
            {
                //all count_subunit pair 
                foreach (Mco mainMco in primarymco)
                {
                    // An entry whose value is not a row collection contributes no rows, but its
                    // totals are still written after the loop.
                    foreach (var subMco in mainMco.Value as Collection<List<Mco>> ?? new Collection<List<Mco>>())
                    {
                        // set everything to 0 to avoid contaminating the data
                        ResetValues();

                        // Iterate for all Leaf items
                        foreach (Mco leafMco in subMco)
                        {
                            // A row missing one of these four leaves keeps 0 for it because of the
                            // reset, and leaves with other names are ignored.
                            switch (leafMco.Name)
                            {
                                case "SimplexCount":
                                    simplexCount = ReturnValueForItemNotSupported.ReturnValueForItemNotSupported.CheckedItemSupportedValue(leafMco);
                                    break;
                                case "SimplexUnits":
                                    simplexUnits = ReturnValueForItemNotSupported.ReturnValueForItemNotSupported.CheckedItemSupportedValueForHextoDouble(leafMco);
                                    break;
                                case "DuplexCount":
                                    duplexCount = ReturnValueForItemNotSupported.ReturnValueForItemNotSupported.CheckedItemSupportedValue(leafMco);
                                    break;
                                case "DuplexUnits":
                                    duplexUnits = ReturnValueForItemNotSupported.ReturnValueForItemNotSupported.CheckedItemSupportedValueForHextoDouble(leafMco);
                                    break;
                            }
                        }
                        //accumulate all activity values
                        A4Equivalant += (simplexCount * simplexUnits) + (duplexCount * duplexUnits * 2);
                        // The sums are never reset, so they run across every row of every entry.
                        // Duplex sheets count two images and twice their units: SimplexCount 10,
                        // SimplexUnits 1, DuplexCount 5 and DuplexUnits 1.5 add 10 + 5 × 1.5 × 2 =
                        // 25 to the A4 sum, 5 to DuplexSheets and 10 + 10 = 20 to TotalImages.
                        duplexSheets += duplexCount;
                        totalImages += simplexCount + (duplexCount * 2);
                    }

                    // These are written after each entry with the sums so far, so with several
                    // entries the last write carries the total over all of them.
                    ValidateMcoAssignValue("DuplexSheets", ref subMcos, duplexSheets);
                    ValidateMcoAssignValue("TotalImages", ref subMcos, totalImages);
                    ValidateMcoAssignValue("A4EquivalentImagesTotalImages", ref subMcos, A4Equivalant);
                }

                // When the requested item had no list, the list created by ValidateMcoAssignValue
                // reaches the response only through this assignment.
                if (requestedMco != null && subMcos != null)
                {
                    requestedMco.Value = subMcos;
                }
            }
           
            // Removal happens even when the helper was missing or not a list, in which case
            // nothing was written.
            mcoResponse.RemoveMcoResponse(SummingMco);

        }

        // Reset temporary variables for counts_subunit pair
        private void ResetValues()
        {
            simplexCount = 0d;
            duplexCount = 0d;
            simplexUnits = 0d;
            duplexUnits = 0d;
        }

        /// <summary>
        /// Updates the child with this name, or appends a new simple child and gives double
        /// metadata to every child lacking it, creating the list when it is null. The ref parameter
        /// lets the caller see that new list. SingleOrDefault throws if two children share the
        /// name.
        /// </summary>
        private static void ValidateMcoAssignValue(string subMcoName, ref List<Mco> subMcos, double counterValue)
        {
            if (subMcos != null && subMcos.SingleOrDefault(r => r.Name.Equals(subMcoName)) != null)
            {
                var mco = subMcos.SingleOrDefault(r => r.Name.Equals(subMcoName)) ?? new Mco(subMcoName, null, type: McoType.Simple);
                mco.Value = counterValue;
                if (mco.Metadata == null)
                {
                    mco.Metadata = ReturnMetadata.GetMetaDataForDouble(mco);
                }

            }
            else
            {
                if (subMcos == null)
                {
                    subMcos = new List<Mco>();
                }
                subMcos.Add(new Mco(subMcoName, counterValue, type: McoType.Simple));
                foreach (Mco mco in subMcos)
                {
                    if (mco.Metadata == null)
                    {
                        mco.Metadata = ReturnMetadata.GetMetaDataForDouble(mco);
                    }
                }
            }
        }

    }
}
