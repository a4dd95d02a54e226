/*
 * Collects page counts, black toner data and consumable entries for one device model built on
 * SharpTemplate, filling the inherited PageCountsPile, TonerInfoPile and ConsumablesPile from SNMP
 * reads. The constructor builds three paper-size tables from one shared list of size names, and
 * page-count collection later sums them. Each Do...Queries method is guarded by its Queried flag,
 * so a second call returns without querying the device again. Failed reads in the toner and
 * consumable paths are logged at verbose level and skipped, so one missing value doesn't stop the
 * rest of the collection.
 */
using MelteRo.Steps.MpsBilling.Core;
using MelteRo.Steps.MpsBilling.Printers.Common;
using MelteRo.Steps.MpsBilling.Protocols;
using EapNetworkLib;
using static EapNetworkLib.EapLog;
using System;
using System.Globalization;

namespace MelteRo.Steps.MpsBilling.Printers
{
    /// <summary>
    /// Relies on SharpTemplate for the OID prefixes such as KOidSharpPageCounterBase and
    /// KOidSharpPrtMarkerSupplies... and for the query helpers called below.
    /// </summary>
    public class DeviceBucket_4002 : SharpTemplate
    {
        /// <summary>
        /// Paper-size tables built once in the constructor and passed together to
        /// querySumMonoColorPaperSizeCounts; each one pairs the same size names with a different
        /// OID list.
        /// </summary>
        private readonly string[][] comboPaperSizes;
        private readonly string[][] monoPaperSizes;
        private readonly string[][] colorPaperSizes;

        /// <summary>
        /// Supply-table row indexes used as OID suffixes; the waste-toner index is passed to
        /// getWasteConsumable.
        /// </summary>
        private const string KOidSharpBlackToner = "1";
        private const string KOidSharpWasteTonerUnit = "2";
        private const string KOidSharpBlackDrum = "3";
        private const string KOidSharpBlackDeveloper = "4";

        public DeviceBucket_4002(NetLibDeviceCredentials credentials, DeviceAddress address) : base(credentials, address)
        {
            // One name list serves all three tables, so adding or removing a size here changes the
            // combined, mono and color tables together.
            string[] paperSizeNames = new[] {
                  ApplianceDefs.kATTR_EXEC_1, ApplianceDefs.kATTR_LETTER_2, ApplianceDefs.kATTR_LEGAL_3, ApplianceDefs.kATTR_85X13_10,
                  ApplianceDefs.kATTR_11X17_11, ApplianceDefs.kATTR_55X85_15, ApplianceDefs.kATTR_16K_17, ApplianceDefs.kATTR_JEXEC_18,
                  ApplianceDefs.kATTR_8K_19, ApplianceDefs.kATTR_A6_24, ApplianceDefs.kATTR_A5_25,
                  ApplianceDefs.kATTR_A4_26, ApplianceDefs.kATTR_A3_27, ApplianceDefs.kATTR_ISORA3_39,
                  ApplianceDefs.kATTR_JISB6_44, ApplianceDefs.kATTR_JISB5_45,
                  ApplianceDefs.kATTR_JISB4_46, ApplianceDefs.kATTR_JPOSTD_72,
                  ApplianceDefs.kATTR_MONARCH_80, ApplianceDefs.kATTR_COM10_81,
                  ApplianceDefs.kATTR_INTDL_90, ApplianceDefs.kATTR_INTC5_91, ApplianceDefs.kATTR_INTB5_100,
                  ApplianceDefs.kATTR_CUSTOM_101, ApplianceDefs.kATTR_TABLOID_EXTRA_120, ApplianceDefs.kATTR_LETTER_R_258,
                  ApplianceDefs.kATTR_A4_R_282, ApplianceDefs.kATTR_UNKNOWN_32767 };
            // The same names are paired with three OID lists, giving one table for combined totals
            // and one each for mono and color counts.
            comboPaperSizes = DeviceTemplate.BuildPaperSizeArray(paperSizeNames, CombinedTotalPaperSizeOids, 2);
            monoPaperSizes = DeviceTemplate.BuildPaperSizeArray(paperSizeNames, MonoPaperSizeOids, 6);
            colorPaperSizes = DeviceTemplate.BuildPaperSizeArray(paperSizeNames, ColorPaperSizeOids, 6);
        }

        /// <summary>
        /// Fills PageCountsPile with an all-colour print total, a mono print total, then black,
        /// copy, digital-send, fax, scan and paper-size counts, and finally sets PageCountsQueried.
        /// </summary>
        protected internal override void DoPageCountQueries()
        {
            // Runs before the guard, so it runs on every call; the getDynamicOid lookups below
            // come after it.
            loadHrDeviceTable();
            if (!PageCountsQueried)
            {
                // A fresh Pile replaces any earlier one, so counts aren't appended to an older
                // result.
                PageCountsPile = new Pile();
                var printPageCountProductSpecificOid = getDynamicOid("MULTI-FUNCTIONAL DEVICE", 4, 60);

                TrackedInfo trackedInfo2 = CreatePageCounts(ApplianceDefs.kATTR_PRINT, ApplianceDefs.kATTR_ALL, ApplianceDefs.kATTR_TOTAL);
                // The duplex total is read from a fixed suffix under the page-counter base and
                // stored as text on the same entry as the all-colour print total.
                string pageCountOid2 = KOidSharpPageCounterBase + ".1.4.75";
                AddTextInfo(trackedInfo2, ApplianceDefs.kTOTALDUPLEXCOUNT_ELEMENT, QueryIntegerObject(pageCountOid2, pageCountOid2));
                querySharpPageCount(trackedInfo2, printPageCountProductSpecificOid);
                // Added after both reads, so this entry carries the duplex count and the print
                // count together.
                PageCountsPile.addElement(trackedInfo2);


                var copyPageCountProductSpecificOid = getDynamicOid("MULTI-FUNCTIONAL DEVICE", 4, 61);
                // The variable is reused for a second, separate entry; the first object is already
                // in the pile, so reassigning the variable leaves it unchanged.
                trackedInfo2 = CreatePageCounts(ApplianceDefs.kATTR_PRINT, ApplianceDefs.kATTR_MONOCHROME, ApplianceDefs.kATTR_TOTAL);
                querySharpPageCount(trackedInfo2, copyPageCountProductSpecificOid);
                PageCountsPile.addElement(trackedInfo2);

                querySharpBlackPageCounts(PageCountsPile);
                querySharpCopyTotal(PageCountsPile);
                querySharpDigitalSendTotal(PageCountsPile);
                querySharpFaxTotal(PageCountsPile);
                querySharpScanTotal(PageCountsPile);
                // Sums paper-size counts across the three tables built in the constructor.
                querySumMonoColorPaperSizeCounts(PageCountsPile, comboPaperSizes, monoPaperSizes, colorPaperSizes);
                // Set only after every query returns; if an exception escapes this method the flag
                // stays false, and the next call starts again with a new pile.
                PageCountsQueried = true;
            }
        }
        /// <summary>
        /// Builds one black toner entry from supply row 1: the level read against the maximum
        /// capacity, then the supply description stored as the cartridge model number.
        /// </summary>
        protected internal override void DoTonerInfoQueries()
        {
            if (!TonerInfosQueried)
            {
                TonerInfoPile = new Pile();
                TrackedInfo trackedInfo = CreateTonerInfo(ApplianceDefs.kATTR_BLACK);
                bool elementAdded = false;
                try
                {
                    // Set before any read, so the entry is added to the pile even when both reads
                    // fail and it holds no data.
                    elementAdded = true;
                    // Each read has its own catch, so a missing level doesn't prevent the
                    // model-number read.
                    try
                    {
                        queryToner_Ink_Levels(trackedInfo, KOidSharpPrtMarkerSuppliesLevel + "1", KOidSharpPrtMarkerSuppliesMaxCapacity + "1");
                    }
                    catch (EapMpsBillingNoDataAddedException ex1)
                    {
                        EapMpsBillingLog.Verbose("src=DeviceBucket_4002, method=DoTonerInfoQueries, address=" + DeviceAddress?.HostAddress + ", message=Black toner query failure, oid=" + KOidSharpPrtMarkerSuppliesLevel + "1, exception=" + ex1.Message + ", ");
                    }
                    try
                    {
                        // The description OID is passed both as the OID to query and as its label.
                        QueryConsumableModelNumber(trackedInfo, KOidSharpPrtMarkerSuppliesDescrip + "1", ApplianceDefs.kCARTRIDGE_MODEL_NUMBER_ELEMENT, KOidSharpPrtMarkerSuppliesDescrip + "1");
                    }
                    catch (EapMpsBillingNoDataAddedException ex2)
                    {
                        EapMpsBillingLog.Verbose("src=DeviceBucket_4002, method=DoTonerInfoQueries, address=" + DeviceAddress?.HostAddress + ", message=Black toner query failure, oid=" + KOidSharpPrtMarkerSuppliesLevel + "1, exception=" + ex2.Message + ", ");
                    }
                }
                catch (EapMpsBillingNoDataAddedException ex)
                {
                    EapMpsBillingLog.Verbose("src=DeviceBucket_4002, method=DoTonerInfoQueries, address=" + DeviceAddress?.HostAddress + ", message=Black toner query failure, oid=" + KOidSharpPrtMarkerSuppliesLevel + "1, exception=" + ex.Message + ", ");
                }
                if (elementAdded)
                {
                    TonerInfoPile.addElement(trackedInfo);
                }
                TonerInfosQueried = true;
            }
        }
        /// <summary>
        /// Drums are read first, then the developer, then the waste-toner unit; each helper adds
        /// its own entries to the new ConsumablesPile, so the pile must be created before they run.
        /// </summary>
        protected internal override void DoConsumableQueries()
        {
            if (!ConsumablesQueried)
            {
                ConsumablesPile = new Pile();
                GetDrumConsumables();
                GetDeveloperConsumables();
                getWasteConsumable(KOidSharpWasteTonerUnit);
                ConsumablesQueried = true;
            }
        }

        /// <summary>
        /// For each listed supply row, reads the description and level, then adds one consumable
        /// entry if both reads succeed; row 4 is the only row listed.
        /// </summary>
        private void GetDeveloperConsumables()
        {
            string[] suppliesIndexes = new string[] { "4" };
            foreach (string suppliesIndex in suppliesIndexes)
            {
                // Each row has its own try, so a failure is logged and the loop moves on to the
                // next index.
                try
                {
                    string consumableType = "";
                    // Row 4 maps to the black developer type; any other index would keep an empty
                    // type string.
                    if (suppliesIndex != null && suppliesIndex.Equals("4"))
                    {
                        consumableType = ApplianceDefs.kATTR_BLACK_DEVELOPER;
                    }
                    TrackedInfo trackedInfo = CreateConsumable(consumableType);
                    string modelNumber = QueryAsciiStringObject(KOidSharpPrtMarkerSuppliesDescrip + suppliesIndex, KOidSharpPrtMarkerSuppliesDescrip + suppliesIndex);
                    // int.Parse throws FormatException on text that isn't a number; the final
                    // catch logs it and drops this row.
                    int level = int.Parse(QueryIntegerObject(KOidSharpPrtMarkerSuppliesLevel + suppliesIndex, KOidSharpPrtMarkerSuppliesLevel + suppliesIndex), CultureInfo.InvariantCulture);
                    string levelText;
                    // Non-negative readings are kept as numbers, -3 becomes the low alert, -1
                    // becomes the failure alert, and any other negative such as -2 becomes
                    // unknown; a reading of 45 is stored as "45".
                    if (level >= 0)
                    {
                        levelText = level.ToString(CultureInfo.InvariantCulture);
                    }
                    else if (level == -3)
                    {
                        levelText = SnmpDefs.kALERT_LOW;
                    }
                    else if (level == -1)
                    {
                        levelText = SnmpDefs.kALERT_FAILURE;
                    }
                    else
                    {
                        levelText = SnmpDefs.kALERT_UNKNOWN;
                    }
                    AddTextInfo(trackedInfo, ApplianceDefs.kCONSUMABLE_MODEL_NUMBER_ELEMENT, modelNumber);
                    // The level text is stored under the maintenance-kit element rather than a
                    // separate level element.
                    AddTextInfo(trackedInfo, ApplianceDefs.kMAINTENANCE_KIT_ELEMENT, levelText);
                    // Reached only after both reads and the parse succeed, so a failed row adds
                    // nothing to the pile.
                    ConsumablesPile.addElement(trackedInfo);
                }
                catch (EapMpsBillingDeviceQueryUnsupportedOidException ex)
                {
                    EapMpsBillingLog.Verbose("src=DeviceBucket_4002, method=GetDeveloperConsumables, address=" + DeviceAddress?.HostAddress + ", message=Developer kit not found, oid=" + KOidSharpPrtMarkerSuppliesDescrip + suppliesIndex + ", exception=" + ex.Message);
                }
                catch (EapMpsBillingDeviceQueryException ex2)
                {
                    EapMpsBillingLog.Verbose("src=DeviceBucket_4002, method=GetDeveloperConsumables, address=" + DeviceAddress?.HostAddress + ", message=Developer kit not found, oid=" + KOidSharpPrtMarkerSuppliesDescrip + suppliesIndex + ", exception=" + ex2.Message);
                }
                catch (Exception ex3)
                {
                    EapMpsBillingLog.Verbose("src=DeviceBucket_4002, method=GetDeveloperConsumables, address=" + DeviceAddress?.HostAddress + ", message=Developer kit not found, oid=" + KOidSharpPrtMarkerSuppliesDescrip + suppliesIndex + ", exception=" + ex3.Message);
                }
            }
        }

        /// <summary>
        /// Uses the same reads and level mapping as GetDeveloperConsumables, with row 3 mapped to
        /// the black drum type.
        /// </summary>
        private void GetDrumConsumables()
        {
            string[] suppliesIndexes = new string[0];
            foreach (string suppliesIndex in suppliesIndexes)
            {
                try
                {
                    string consumableType = "";
                    if (suppliesIndex != null && suppliesIndex.Equals("3"))
                    {
                        consumableType = ApplianceDefs.kATTR_BLACK_DRUM;
                    }
                    TrackedInfo trackedInfo = CreateConsumable(consumableType);
                    string modelNumber = QueryAsciiStringObject(KOidSharpPrtMarkerSuppliesDescrip + suppliesIndex, KOidSharpPrtMarkerSuppliesDescrip + suppliesIndex);
                    int level = int.Parse(QueryIntegerObject(KOidSharpPrtMarkerSuppliesLevel + suppliesIndex, KOidSharpPrtMarkerSuppliesLevel + suppliesIndex), CultureInfo.InvariantCulture);
                    string levelText;
                    // Same mapping as the developer path: 0 and above kept as a number, -3 low, -1
                    // failure, other negatives unknown.
                    if (level >= 0)
                    {
                        levelText = level.ToString(CultureInfo.InvariantCulture);
                    }
                    else if (level == -3)
                    {
                        levelText = SnmpDefs.kALERT_LOW;
                    }
                    else if (level == -1)
                    {
                        levelText = SnmpDefs.kALERT_FAILURE;
                    }
                    else
                    {
                        levelText = SnmpDefs.kALERT_UNKNOWN;
                    }
                    AddTextInfo(trackedInfo, ApplianceDefs.kCONSUMABLE_MODEL_NUMBER_ELEMENT, modelNumber);
                    AddTextInfo(trackedInfo, ApplianceDefs.kMAINTENANCE_KIT_ELEMENT, levelText);
                    ConsumablesPile.addElement(trackedInfo);
                }
                catch (EapMpsBillingDeviceQueryUnsupportedOidException ex)
                {
                    EapMpsBillingLog.Verbose("src=DeviceBucket_4002, method=GetDeveloperConsumables, address=" + DeviceAddress?.HostAddress + ", message=Drum kit not found, oid=" + KOidSharpPrtMarkerSuppliesDescrip + suppliesIndex + ", exception=" + ex.Message);
                }
                catch (EapMpsBillingDeviceQueryException ex2)
                {
                    EapMpsBillingLog.Verbose("src=DeviceBucket_4002, method=GetDeveloperConsumables, address=" + DeviceAddress?.HostAddress + ", message=Drum kit not found, oid=" + KOidSharpPrtMarkerSuppliesDescrip + suppliesIndex + ", exception=" + ex2.Message);
                }
                catch (Exception ex3)
                {
                    EapMpsBillingLog.Verbose("src=DeviceBucket_4002, method=GetDeveloperConsumables, address=" + DeviceAddress?.HostAddress + ", message=Drum kit not found, oid=" + KOidSharpPrtMarkerSuppliesDescrip + suppliesIndex + ", exception=" + ex3.Message);
                }
            }
        }


    }
}
