/*
 * Reads billing data from one printer model through SNMP object queries and fills four piles: page
 * counts, toner and supply states, consumables, and EIO info. Each Do...Queries method builds a
 * fresh pile and then sets its own queried flag, so it does its work once per instance.
 * DoTonerInfoQueries must run before DoConsumableQueries. The toner pass reads the supply
 * descriptions for slots 6 and 7 and sets hasConsumables. It also saves those slots' raw state
 * bytes in fields, and the consumable pass needs all of these. The constructor derives
 * per-category paper size tables from one shared size list, and the page count pass uses those
 * tables.
 */
using System;
using MelteRo.Steps.MpsBilling.Core;
using MelteRo.Steps.MpsBilling.Printers.Common;
using MelteRo.Steps.MpsBilling.Protocols;
using EapNetworkLib;
using static MelteRo.Steps.MpsBilling.Protocols.SnmpDefs;

namespace MelteRo.Steps.MpsBilling.Printers
{
    /// <summary>
    /// Printer driver whose queries fill the piles declared on SolvoZo. It relies on the base
    /// class's query helpers and its queried flags.
    /// </summary>
    public class DeviceBucket_66 : SolvoZo
    {
        /// <summary>
        /// Shared size list. The constructor passes it to BuildPaperSizeArray with each category's
        /// OID table, and DoPageCountQueries passes it to SumIndividualPaperSizeCounts. Adding or
        /// removing an entry therefore changes both the per-category tables and the summed totals.
        /// </summary>
        private readonly string[] supportedPaperSizes =
        {
            ApplianceDefs.kATTR_EXEC_1,
            ApplianceDefs.kATTR_LETTER_2,
            ApplianceDefs.kATTR_LEGAL_3,
            ApplianceDefs.kATTR_85X13_10,
            ApplianceDefs.kATTR_11X17_11,
            ApplianceDefs.kATTR_55X85_15,
            ApplianceDefs.kATTR_16K_17,
            ApplianceDefs.kATTR_8K_19,
            ApplianceDefs.kATTR_A5_25,
            ApplianceDefs.kATTR_A4_26,
            ApplianceDefs.kATTR_A3_27,
            ApplianceDefs.kATTR_8K_270X390_33,
            ApplianceDefs.kATTR_16K_195X270_34,
            ApplianceDefs.kATTR_8K_260X368_35,
            ApplianceDefs.kATTR_RA4_36,
            ApplianceDefs.kATTR_SRA4_37,
            ApplianceDefs.kATTR_ISORA3_39,
            ApplianceDefs.kATTR_JISB6_44,
            ApplianceDefs.kATTR_JISB5_45,
            ApplianceDefs.kATTR_JISB4_46,
            ApplianceDefs.kATTR_4X6_74,
            ApplianceDefs.kATTR_5X8_75,
            ApplianceDefs.kATTR_16K_184X260_89,
            ApplianceDefs.kATTR_CUSTOM_101,
            ApplianceDefs.kATTR_TABLOID_EXTRA_120,
            ApplianceDefs.kATTR_5X7_122,
            ApplianceDefs.kATTR_UNKNOWN_32767,
        };

        /// <summary>
        /// Per-size table for the kATTR_COLOR_PROF category. It is built once in the constructor
        /// and handed to queryAllPaperSizePageCounts together with that attribute.
        /// </summary>
        private readonly string[][] colorProfPaperSizes;

        /// <summary>
        /// Per-size table for kATTR_COLOR_PROF_ACCENT, built from ColorProfAccentPaperSizeOids.
        /// </summary>
        private readonly string[][] colorProfAccentPaperSizes;

        /// <summary>
        /// Per-size table for kATTR_COLOR, built from ColorGenPaperSizeOids.
        /// </summary>
        private readonly string[][] colorGenPaperSizes;

        /// <summary>
        /// Per-size table for kATTR_COLOR_ACCENT, built from ColorGenAccentPaperSizeOids.
        /// </summary>
        private readonly string[][] colorGenAccentPaperSizes;

        /// <summary>
        /// Per-size table for kATTR_MONOCHROME, built from MonoPaperSizeOids.
        /// </summary>
        private readonly string[][] monoPaperSizes;

        /// <summary>
        /// Set to true by DoTonerInfoQueries when slot 6's description contains WIPE, or slot 7's
        /// contains SPITTOON or COLLECTOR. No shown code sets it back to false. DoConsumableQueries
        /// does nothing while it is false.
        /// </summary>
        private bool hasConsumables;

        /// <summary>
        /// Raw state bytes of supply slot 6, saved when that slot is described as a wipe. This
        /// stays null if the state query failed, and DoConsumableQueries checks for null before
        /// decoding it.
        /// </summary>
        private sbyte[] penWipeConsumableCurrentState;

        /// <summary>
        /// Raw state bytes of supply slot 7, saved when that slot is a spittoon or collector. It
        /// can be null in the same way as the pen wipe bytes.
        /// </summary>
        private sbyte[] spittoonConsumableCurrentState;

        /// <summary>
        /// Lets the base class take the credentials and address, then builds the five per-size
        /// tables. These depend only on the shared size list and the static OID tables, so they are
        /// fixed for the life of the instance.
        /// </summary>
        public DeviceBucket_66(NetLibDeviceCredentials credentials, DeviceAddress deviceAddress) : base(credentials, deviceAddress)
        {
            // All five tables are built the same way. Only the OID table differs, and the trailing
            // argument is the same for each.
            this.colorProfPaperSizes = BuildPaperSizeArray(
                this.supportedPaperSizes,
                ColorProfPaperSizeOids,
                6);

            this.colorProfAccentPaperSizes = BuildPaperSizeArray(
                this.supportedPaperSizes,
                ColorProfAccentPaperSizeOids,
                6);

            this.colorGenPaperSizes = BuildPaperSizeArray(
                this.supportedPaperSizes,
                ColorGenPaperSizeOids,
                6);

            this.colorGenAccentPaperSizes = BuildPaperSizeArray(
                this.supportedPaperSizes,
                ColorGenAccentPaperSizeOids,
                6);

            this.monoPaperSizes = BuildPaperSizeArray(
                this.supportedPaperSizes,
                MonoPaperSizeOids,
                6);
        }
        /// <summary>
        /// Gathers every page counter into a new pile in a fixed order. The order is: an all-pages
        /// record, five colour or mono category records, the per-size records and their sums, and
        /// then scan, copy, send and fax counts.
        /// </summary>
        protected internal override void DoPageCountQueries()
        {
            // PageCountsQueried is only set after every query below has returned. If a query lets
            // an exception escape, the next call starts again with a fresh pile.
            if (false == this.PageCountsQueried)
            {
                // Replaces any earlier pile, so records from a failed earlier run are not kept.
                this.PageCountsPile = new Pile();
                // This record carries kATTR_ALL. It is filled through the queryDiskTotalPageCount
                // overload that takes no OID, unlike the category records below.
                TrackedInfo totalColor = this.CreatePageCounts(
                        ApplianceDefs.kATTR_PRINT,
                        ApplianceDefs.kATTR_ALL,
                        ApplianceDefs.kATTR_TOTAL);

                // Queried before the record is added to the pile, so the pile receives the record
                // with its total already set.
                this.queryDiskTotalPageCount(totalColor);
                this.PageCountsPile.addElement(totalColor);

                // Each colour category gets the same five queries: a category total, duplex,
                // simplex and dimplex counts, and a threshold element. Only the OIDs and threshold
                // number change.
                TrackedInfo colorProf = this.CreatePageCounts(
                    ApplianceDefs.kATTR_PRINT,
                    ApplianceDefs.kATTR_COLOR_PROF,
                    ApplianceDefs.kATTR_TOTAL);
                // The string argument repeats the OID constant's name, and each call below follows
                // the same pattern.
                this.queryDiskTotalPageCount(colorProf, kOID_PRINT_METER_CATEGORY_TOTAL_COLOR_PROF, "kOID_PRINT_METER_CATEGORY_TOTAL_COLOR_PROF");
                this.queryIntegerObjectAndAddToTrackedInfo(colorProf, ApplianceDefs.kTOTALDUPLEXCOUNT_ELEMENT, kOID_PRINT_METER_DUPLEX_COLOR_PROF_TOTAL, "kOID_PRINT_METER_DUPLEX_COLOR_PROF_TOTAL");
                this.queryIntegerObjectAndAddToTrackedInfo(colorProf, ApplianceDefs.kTOTALSIMPLEXCOUNT_ELEMENT, kOID_PRINT_METER_SIMPLEX_COLOR_PROF_TOTAL, "kOID_PRINT_METER_SIMPLEX_COLOR_PROF_TOTAL");
                this.queryIntegerObjectAndAddToTrackedInfo(colorProf, ApplianceDefs.kTOTALDIMPLEXCOUNT_ELEMENT, kOID_PRINT_METER_DIMPLEX_COLOR_PROF_TOTAL, "kOID_PRINT_METER_DIMPLEX_COLOR_PROF_TOTAL");
                // Thresholds 1 to 4 pair with the four colour categories in the order they appear
                // here: professional, professional accent, general, general accent.
                this.queryIntegerObjectAndAddToTrackedInfo(colorProf, ApplianceDefs.kACCENT_THRESHOLD_ELEMENT, kOID_PRINT_METER_THRESHOLD_1, "kOID_PRINT_METER_THRESHOLD_1");
                this.PageCountsPile.addElement(colorProf);

                TrackedInfo colorProfAccent = this.CreatePageCounts(
                    ApplianceDefs.kATTR_PRINT,
                    ApplianceDefs.kATTR_COLOR_PROF_ACCENT,
                    ApplianceDefs.kATTR_TOTAL);
                // Same query set as the professional record, using the professional accent OIDs
                // and threshold 2.
                this.queryDiskTotalPageCount(colorProfAccent, kOID_PRINT_METER_CATEGORY_TOTAL_COLOR_PROF_ACCENT, "kOID_PRINT_METER_CATEGORY_TOTAL_COLOR_PROF_ACCENT");
                this.queryIntegerObjectAndAddToTrackedInfo(colorProfAccent, ApplianceDefs.kTOTALDUPLEXCOUNT_ELEMENT, kOID_PRINT_METER_DUPLEX_COLOR_PROF_ACCENT_TOTAL, "kOID_PRINT_METER_DUPLEX_COLOR_PROF_ACCENT_TOTAL");
                this.queryIntegerObjectAndAddToTrackedInfo(colorProfAccent, ApplianceDefs.kTOTALSIMPLEXCOUNT_ELEMENT, kOID_PRINT_METER_SIMPLEX_COLOR_PROF_ACCENT_TOTAL, "kOID_PRINT_METER_SIMPLEX_COLOR_PROF_ACCENT_TOTAL");
                this.queryIntegerObjectAndAddToTrackedInfo(colorProfAccent, ApplianceDefs.kTOTALDIMPLEXCOUNT_ELEMENT, kOID_PRINT_METER_DIMPLEX_COLOR_PROF_ACCENT_TOTAL, "kOID_PRINT_METER_DIMPLEX_COLOR_PROF_ACCENT_TOTAL");
                this.queryIntegerObjectAndAddToTrackedInfo(colorProfAccent, ApplianceDefs.kACCENT_THRESHOLD_ELEMENT, kOID_PRINT_METER_THRESHOLD_2, "kOID_PRINT_METER_THRESHOLD_2");
                this.PageCountsPile.addElement(colorProfAccent);

                TrackedInfo color = this.CreatePageCounts(
                    ApplianceDefs.kATTR_PRINT,
                    ApplianceDefs.kATTR_COLOR,
                    ApplianceDefs.kATTR_TOTAL);
                // The general colour record uses kATTR_COLOR with the COLOR_GENERAL total OID and
                // the COLOR_GEN count OIDs.
                this.queryDiskTotalPageCount(color, kOID_PRINT_METER_CATEGORY_TOTAL_COLOR_GENERAL, "kOID_PRINT_METER_CATEGORY_TOTAL_COLOR_GENERAL");
                this.queryIntegerObjectAndAddToTrackedInfo(color, ApplianceDefs.kTOTALDUPLEXCOUNT_ELEMENT, kOID_PRINT_METER_DUPLEX_COLOR_GEN_TOTAL, "kOID_PRINT_METER_DUPLEX_COLOR_GEN_TOTAL");
                this.queryIntegerObjectAndAddToTrackedInfo(color, ApplianceDefs.kTOTALSIMPLEXCOUNT_ELEMENT, kOID_PRINT_METER_SIMPLEX_COLOR_GEN_TOTAL, "kOID_PRINT_METER_SIMPLEX_COLOR_GEN_TOTAL");
                this.queryIntegerObjectAndAddToTrackedInfo(color, ApplianceDefs.kTOTALDIMPLEXCOUNT_ELEMENT, kOID_PRINT_METER_DIMPLEX_COLOR_GEN_TOTAL, "kOID_PRINT_METER_DIMPLEX_COLOR_GEN_TOTAL");
                this.queryIntegerObjectAndAddToTrackedInfo(color, ApplianceDefs.kACCENT_THRESHOLD_ELEMENT, kOID_PRINT_METER_THRESHOLD_3, "kOID_PRINT_METER_THRESHOLD_3");
                this.PageCountsPile.addElement(color);
                
                TrackedInfo colorAccent = this.CreatePageCounts(
                    ApplianceDefs.kATTR_PRINT,
                    ApplianceDefs.kATTR_COLOR_ACCENT,
                    ApplianceDefs.kATTR_TOTAL);
                // The general accent record pairs kATTR_COLOR_ACCENT with the COLOR_GEN_ACCENT
                // OIDs and threshold 4.
                this.queryDiskTotalPageCount(colorAccent, kOID_PRINT_METER_CATEGORY_TOTAL_COLOR_GEN_ACCENT, "kOID_PRINT_METER_CATEGORY_TOTAL_COLOR_GEN_ACCENT");
                this.queryIntegerObjectAndAddToTrackedInfo(colorAccent, ApplianceDefs.kTOTALDUPLEXCOUNT_ELEMENT, kOID_PRINT_METER_DUPLEX_COLOR_GEN_ACCENT_TOTAL, "kOID_PRINT_METER_DUPLEX_COLOR_GEN_ACCENT_TOTAL");
                this.queryIntegerObjectAndAddToTrackedInfo(colorAccent, ApplianceDefs.kTOTALSIMPLEXCOUNT_ELEMENT, kOID_PRINT_METER_SIMPLEX_COLOR_GEN_ACCENT_TOTAL, "kOID_PRINT_METER_SIMPLEX_COLOR_GEN_ACCENT_TOTAL");
                this.queryIntegerObjectAndAddToTrackedInfo(colorAccent, ApplianceDefs.kTOTALDIMPLEXCOUNT_ELEMENT, kOID_PRINT_METER_DIMPLEX_COLOR_GEN_ACCENT_TOTAL, "kOID_PRINT_METER_DIMPLEX_COLOR_GEN_ACCENT_TOTAL");
                this.queryIntegerObjectAndAddToTrackedInfo(colorAccent, ApplianceDefs.kACCENT_THRESHOLD_ELEMENT, kOID_PRINT_METER_THRESHOLD_4, "kOID_PRINT_METER_THRESHOLD_4");
                this.PageCountsPile.addElement(colorAccent);

                // The mono record takes its counts from the kOID_USAGE_PRINTER group, not the
                // print meter group, and gets no threshold element.
                TrackedInfo mono = this.CreatePageCounts(
                    ApplianceDefs.kATTR_PRINT,
                    ApplianceDefs.kATTR_MONOCHROME,
                    ApplianceDefs.kATTR_TOTAL);
                this.queryDiskTotalPageCount(mono, kOID_USAGE_PRINTER_MONO_TOTAL_CHARGE, "kOID_USAGE_PRINTER_MONO_TOTAL_CHARGE");
                this.queryIntegerObjectAndAddToTrackedInfo(mono, ApplianceDefs.kTOTALDUPLEXCOUNT_ELEMENT, kOID_USAGE_PRINTER_MONO_DUPLEX_TOTAL, "kOID_USAGE_PRINTER_MONO_DUPLEX_TOTAL");
                this.queryIntegerObjectAndAddToTrackedInfo(mono, ApplianceDefs.kTOTALSIMPLEXCOUNT_ELEMENT, kOID_USAGE_PRINTER_MONO_SIMPLEX_TOTAL, "kOID_USAGE_PRINTER_MONO_SIMPLEX_TOTAL");
                this.queryIntegerObjectAndAddToTrackedInfo(mono, ApplianceDefs.kTOTALDIMPLEXCOUNT_ELEMENT, kOID_USAGE_PRINTER_MONO_DIMPLEX_TOTAL, "kOID_USAGE_PRINTER_MONO_DIMPLEX_TOTAL");
                this.PageCountsPile.addElement(mono);

                // Per-size counts for each category go directly into the pile. Each call uses its
                // category's table and the same trailing true flag.
                this.queryAllPaperSizePageCounts(this.PageCountsPile, ApplianceDefs.kATTR_COLOR_PROF, this.colorProfPaperSizes, true);
                this.queryAllPaperSizePageCounts(this.PageCountsPile, ApplianceDefs.kATTR_COLOR_PROF_ACCENT, this.colorProfAccentPaperSizes, true);
                this.queryAllPaperSizePageCounts(this.PageCountsPile, ApplianceDefs.kATTR_COLOR, this.colorGenPaperSizes, true);
                this.queryAllPaperSizePageCounts(this.PageCountsPile, ApplianceDefs.kATTR_COLOR_ACCENT, this.colorGenAccentPaperSizes, true);
                this.queryAllPaperSizePageCounts(this.PageCountsPile, ApplianceDefs.kATTR_MONOCHROME, this.monoPaperSizes, true);
                // This runs after all five per-size calls, so the sum can see every category's
                // per-size records for each supported size.
                this.SumIndividualPaperSizeCounts(this.PageCountsPile, this.supportedPaperSizes);

                // Scan, copy, digital send and fax counts come last. Each helper takes the pile
                // and adds its own records.
                this.queryMopyScanCounts(this.PageCountsPile);
                this.queryTotalCopyPrintedCount(this.PageCountsPile);
                this.queryCopyJobScanCount(this.PageCountsPile);
                this.queryDigitalSendCount(this.PageCountsPile);
                this.queryInFaxCounts(this.PageCountsPile);

                // Marks the pass done, so later calls keep this pile and do not query the device
                // again.
                this.PageCountsQueried = true;
            }
        }

        /// <summary>
        /// Builds toner and supply records for black, cyan, magenta, yellow, bonding agent and
        /// staple. It also records the slot 6 and 7 facts that DoConsumableQueries needs. Supply
        /// slots 1 to 5 map to the colorants in that order, and slots 6 to 9 cover staple, wipe and
        /// spittoon units.
        /// </summary>
        protected internal override void DoTonerInfoQueries()
        {
            if (false == this.TonerInfosQueried)
            {
                // A new pile per pass. Records are only added to it at the end, after all queries
                // have run.
                this.TonerInfoPile = new Pile();

                // The staple record collects two statuses: the staple status in the primary level
                // and state elements, and the spittoon status in the secondary ones.
                TrackedInfo black = this.CreateTonerInfo(ApplianceDefs.kATTR_BLACK);
                TrackedInfo cyan = this.CreateTonerInfo(ApplianceDefs.kATTR_CYAN);
                TrackedInfo magenta = this.CreateTonerInfo(ApplianceDefs.kATTR_MAGENTA);
                TrackedInfo yellow = this.CreateTonerInfo(ApplianceDefs.kATTR_YELLOW);
                TrackedInfo bondingAgent = this.CreateTonerInfo(ApplianceDefs.kATTR_BONDING_AGENT);
                TrackedInfo staple = this.CreateTonerInfo(ApplianceDefs.kATTR_STAPLE);

                // Each per-colorant flag is set to true before its queries run. Once the block is
                // reached the flag is true, and the check before adding the record to the pile
                // passes no matter what the queries returned.
                bool blackElementsAdded = false;
                try
                {
                    blackElementsAdded = true;
                    // Separate inner try blocks let the model number query still run when the
                    // level query reports no data.
                    try
                    {
                        this.queryToner_Ink_Levels(black, kOID_BLACK_TONER_LEVEL, kOID_BLACK_MAX_TONER_LEVEL);
                    }
                    catch (EapMpsBillingNoDataAddedException)
                    {
                        // No additional action is required
                    }
                    try
                    {
                        // Supply description index 1 is black. Cyan, magenta, yellow and bonding
                        // agent use 2, 3, 4 and 5, matching the CURRENT_STATE indices queried
                        // below.
                        this.QueryConsumableModelNumber(black, kOID_PRTMARKERSUPPLIESDESCRIP + "1", ApplianceDefs.kCARTRIDGE_MODEL_NUMBER_ELEMENT, "kOID_PRTMARKERSUPPLIESDESCRIP1");
                    }
                    catch (EapMpsBillingNoDataAddedException)
                    {
                        // No additional action is required
                    }
                }
                catch (EapMpsBillingNoDataAddedException)
                {
                    // No additional action is required
                }


                bool cyanElementsAdded = false;
                try
                {
                    cyanElementsAdded = true;
                    try
                    {
                        // Cyan uses index 2 for its level, max level and description queries.
                        this.queryToner_Ink_Levels(cyan, kOID_CYAN_TONER_LEVEL, kOID_CYAN_MAX_TONER_LEVEL);
                    }
                    catch (EapMpsBillingNoDataAddedException)
                    {
                        // No additional action is required
                    }
                    try
                    {
                        this.QueryConsumableModelNumber(cyan, kOID_PRTMARKERSUPPLIESDESCRIP + "2", ApplianceDefs.kCARTRIDGE_MODEL_NUMBER_ELEMENT, "kOID_PRTMARKERSUPPLIESDESCRIP2");
                    }
                    catch (EapMpsBillingNoDataAddedException)
                    {
                        // No additional action is required
                    }

                }
                catch (EapMpsBillingNoDataAddedException)
                {
                    // No additional action is required
                }


                bool magentaElementsAdded = false;
                try
                {
                    magentaElementsAdded = true;
                    try
                    {
                        // Magenta uses index 3.
                        this.queryToner_Ink_Levels(magenta, kOID_MAGENTA_TONER_LEVEL, kOID_MAGENTA_MAX_TONER_LEVEL);
                    }
                    catch (EapMpsBillingNoDataAddedException)
                    {
                        // No additional action is required
                    }
                    try
                    {
                        this.QueryConsumableModelNumber(magenta, kOID_PRTMARKERSUPPLIESDESCRIP + "3", ApplianceDefs.kCARTRIDGE_MODEL_NUMBER_ELEMENT, "kOID_PRTMARKERSUPPLIESDESCRIP3");
                    }
                    catch (EapMpsBillingNoDataAddedException)
                    {
                        // No additional action is required
                    }
                }
                catch (EapMpsBillingNoDataAddedException)
                {
                    // No additional action is required
                }


                bool yellowElementsAdded = false;
                try
                {
                    yellowElementsAdded = true;
                    try
                    {
                        // Yellow uses index 4.
                        this.queryToner_Ink_Levels(yellow, kOID_YELLOW_TONER_LEVEL, kOID_YELLOW_MAX_TONER_LEVEL);
                    }
                    catch (EapMpsBillingNoDataAddedException)
                    {
                        // No additional action is required
                    }
                    try
                    {
                        this.QueryConsumableModelNumber(yellow, kOID_PRTMARKERSUPPLIESDESCRIP + "4", ApplianceDefs.kCARTRIDGE_MODEL_NUMBER_ELEMENT, "kOID_PRTMARKERSUPPLIESDESCRIP4");
                    }
                    catch (EapMpsBillingNoDataAddedException)
                    {
                        // No additional action is required
                    }
                }
                catch (EapMpsBillingNoDataAddedException)
                {
                    // No additional action is required
                }


                bool bondingAgentElementsAdded = false;
                try
                {
                    bondingAgentElementsAdded = true;
                    try
                    {
                        // The bonding agent is handled like a colorant, at index 5.
                        this.queryToner_Ink_Levels(bondingAgent, kOID_BONDING_AGENT_TONER_LEVEL, kOID_BONDING_AGENT_MAX_TONER_LEVEL);
                    }
                    catch (EapMpsBillingNoDataAddedException)
                    {
                        // No additional action is required
                    }
                    try
                    {
                        this.QueryConsumableModelNumber(bondingAgent, kOID_PRTMARKERSUPPLIESDESCRIP + "5", ApplianceDefs.kCARTRIDGE_MODEL_NUMBER_ELEMENT, "kOID_PRTMARKERSUPPLIESDESCRIP5");
                    }
                    catch (EapMpsBillingNoDataAddedException)
                    {
                        // No additional action is required
                    }
                }
                catch (EapMpsBillingNoDataAddedException)
                {
                    // No additional action is required
                }

                try
                {
                    // All five state queries run before any decoding. If any of them throws, the
                    // catch below skips decoding for every colorant, including those whose bytes
                    // were already read.
                    sbyte[] blackCurrentState = this.QueryBinaryObject(kOID_CONSUMABLE_CURRENT_STATE + "1.0", "kOID_CONSUMABLE_CURRENT_STATE1.0");
                    sbyte[] cyanCurrentState = this.QueryBinaryObject(kOID_CONSUMABLE_CURRENT_STATE + "2.0", "kOID_CONSUMABLE_CURRENT_STATE2.0");
                    sbyte[] magentaCurrentState = this.QueryBinaryObject(kOID_CONSUMABLE_CURRENT_STATE + "3.0", "kOID_CONSUMABLE_CURRENT_STATE3.0");
                    sbyte[] yellowCurrentState = this.QueryBinaryObject(kOID_CONSUMABLE_CURRENT_STATE + "4.0", "kOID_CONSUMABLE_CURRENT_STATE4.0");
                    sbyte[] bondingAgentCurrentState = this.QueryBinaryObject(kOID_CONSUMABLE_CURRENT_STATE + "5.0", "kOID_CONSUMABLE_CURRENT_STATE5.0");

                    // This table lines up row by row with the alerts table below. Row i's value
                    // and mask select the alert text in row i, and both tables hold five rows:
                    // low, out, expired, failure and leak.
                    sbyte[][] oidCode = new sbyte[][] {
                        new sbyte[] { (sbyte)kONE, kCONFIGURABLE_LOW_MASK },
                        new sbyte[] { (sbyte)kTWO, kOUT_MASK },
                        new sbyte[] { (sbyte)kONE, kEXPIRED_MASK },
                        new sbyte[] { (sbyte)kONE, kFAILURE_MASK },
                        new sbyte[] { (sbyte)kONE, kLEAK_MASK }
                    };

                    // Every alert writes to the same control panel state element, and only the
                    // alert text differs between rows.
                    string[][] alerts = new string[][]
                    {
                        new string[] { ApplianceDefs.kTONERCONTROLPANELSTATE_ELEMENT, kALERT_LOW },
                        new string[] { ApplianceDefs.kTONERCONTROLPANELSTATE_ELEMENT, kALERT_OUT },
                        new string[] { ApplianceDefs.kTONERCONTROLPANELSTATE_ELEMENT, kALERT_EXPIRED },
                        new string[] { ApplianceDefs.kTONERCONTROLPANELSTATE_ELEMENT, kALERT_FAILURE },
                        new string[] { ApplianceDefs.kTONERCONTROLPANELSTATE_ELEMENT, kALERT_LEAK }
                    };

                    // The bytes are decoded only if authenticateCartridge accepts them. A null
                    // state array throws at Length, which sends control to the catch and skips
                    // decoding for the colorants after it.
                    if (this.authenticateCartridge(black, blackCurrentState, blackCurrentState.Length, kZERO, kTHREE, kVALID_STATUS_MASK))
                    {
                        this.decodeByteResults_AddTextInfoElement(black, blackCurrentState, oidCode, alerts);
                    }

                    // Cyan uses the same check and tables as black.
                    if (this.authenticateCartridge(cyan, cyanCurrentState, cyanCurrentState.Length, kZERO, kTHREE, kVALID_STATUS_MASK))
                    {
                        this.decodeByteResults_AddTextInfoElement(cyan, cyanCurrentState, oidCode, alerts);
                    }

                    // Magenta uses the same check and tables.
                    if (this.authenticateCartridge(magenta, magentaCurrentState, magentaCurrentState.Length, kZERO, kTHREE, kVALID_STATUS_MASK))
                    {
                        this.decodeByteResults_AddTextInfoElement(magenta, magentaCurrentState, oidCode, alerts);
                    }

                    // Yellow uses the same check and tables.
                    if (this.authenticateCartridge(yellow, yellowCurrentState, yellowCurrentState.Length, kZERO, kTHREE, kVALID_STATUS_MASK))
                    {
                        this.decodeByteResults_AddTextInfoElement(yellow, yellowCurrentState, oidCode, alerts);
                    }

                    // The bonding agent uses the same check and tables.
                    if (this.authenticateCartridge(bondingAgent, bondingAgentCurrentState, bondingAgentCurrentState.Length, kZERO, kTHREE, kVALID_STATUS_MASK))
                    {
                        this.decodeByteResults_AddTextInfoElement(bondingAgent, bondingAgentCurrentState, oidCode, alerts);
                    }
                }
                catch (Exception)
                {
                    // No additional action is required
                }
                 
                // Holds the decoded staple status integer. The flag beside it tells whether a
                // value was actually read.
                bool stapleStatusAdded = false;
                int stapleStatusValue = 0;

                // Holds the spittoon status integer, which is written to the staple record's
                // secondary elements.
                bool spittoonStatusAdded = false;
                int spittoonStatusValue = 0;

                try
                {
                    // Starts as null so that a failed slot 6 state query leaves it null and the
                    // null checks below skip conversion.
                    sbyte[] consumableCurrentState = null;
                    try
                    {
                        consumableCurrentState = this.QueryBinaryObject(kOID_CONSUMABLE_CURRENT_STATE + "6.0", "kOID_CONSUMABLE_CURRENT_STATE6.0");
                    }
                    catch (Exception)
                    {
                        // No additional action is required
                    }

                    // This description query is not wrapped on its own. If it throws, the outer
                    // catch skips everything for slots 7, 8 and 9.
                    string supType = this.QueryAsciiStringObject(kOID_PRTMARKERSUPPLIESDESCRIP + "6", "kOID_PRTMARKERSUPPLIESDESCRIP6");
                    // The match ignores case. STAPLER is tested before WIPE, so a description
                    // containing both words is treated as a stapler.
                    if (-1 != supType.IndexOf("STAPLER", StringComparison.InvariantCultureIgnoreCase))
                    {
                        try
                        {
                            if (null != consumableCurrentState)
                            {
                                // The integer is only decoded later, into level and state text,
                                // after all slots have been read.
                                stapleStatusValue = this.convertBytesToInt(consumableCurrentState);
                                stapleStatusAdded = true;
                            }
                        }
                        catch (Exception)
                        {
                            // No additional action is required
                        }
                    }
                    else if (-1 != supType.IndexOf("WIPE", StringComparison.InvariantCultureIgnoreCase))
                    {
                        // Set even when the state bytes are null, so DoConsumableQueries still
                        // runs the level query for the wipe.
                        this.hasConsumables = true;
                        try
                        {
                            // May store null. DoConsumableQueries checks for null before
                            // converting.
                            this.penWipeConsumableCurrentState = consumableCurrentState;
                        }
                        catch (Exception)
                        {
                            // No additional action is required
                        }
                    }


                    try
                    {
                        // Slot 7 follows the same pattern as slot 6, using the same local
                        // variable.
                        consumableCurrentState = this.QueryBinaryObject(kOID_CONSUMABLE_CURRENT_STATE + "7.0", "kOID_CONSUMABLE_CURRENT_STATE7.0");
                    }
                    catch (Exception)
                    {
                        // No additional action is required
                    }

                    // As with slot 6, a failure here escapes to the outer catch and skips slots 8
                    // and 9.
                    supType = this.QueryAsciiStringObject(kOID_PRTMARKERSUPPLIESDESCRIP + "7", "kOID_PRTMARKERSUPPLIESDESCRIP7");
                    // A stapler found in slot 7 fills spittoonStatusValue. It therefore ends up in
                    // the staple record's secondary elements, not the primary ones.
                    if (-1 != supType.IndexOf("STAPLER", StringComparison.InvariantCultureIgnoreCase))
                    {
                        try
                        {
                            if (null != consumableCurrentState)
                            {
                                spittoonStatusValue = this.convertBytesToInt(consumableCurrentState);
                                spittoonStatusAdded = true;
                            }
                        }
                        catch (Exception)
                        {
                            // No additional action is required
                        }
                    }
                    else if (-1 != supType.IndexOf(@"SPITTOON", StringComparison.InvariantCultureIgnoreCase) ||
                        -1 != supType.IndexOf(@"COLLECTOR", StringComparison.InvariantCultureIgnoreCase))
                    {
                        this.hasConsumables = true;
                        try
                        {
                            // Saved for the consumable pass. It can be null if the slot 7 state
                            // query failed.
                            this.spittoonConsumableCurrentState = consumableCurrentState;
                        }
                        catch (Exception)
                        {
                            // No additional action is required
                        }
                    }

                    // Slots 8 and 9 are read regardless of the descriptions. A successful read
                    // overwrites any staple or spittoon value taken from slots 6 and 7.
                    try
                    {
                        // If the query or the conversion throws, the staple flag keeps whatever
                        // slot 6 set.
                        consumableCurrentState = this.QueryBinaryObject(kOID_CONSUMABLE_CURRENT_STATE + "8.0", "kOID_CONSUMABLE_CURRENT_STATE8.0");
                        stapleStatusValue = this.convertBytesToInt(consumableCurrentState);
                        stapleStatusAdded = true;
                    }
                    catch (Exception)
                    {
                        // No additional action is required
                    }
                    try
                    {
                        // Slot 9 follows the same pattern for the spittoon value.
                        consumableCurrentState = this.QueryBinaryObject(kOID_CONSUMABLE_CURRENT_STATE + "9.0", "kOID_CONSUMABLE_CURRENT_STATE9.0");
                        spittoonStatusValue = this.convertBytesToInt(consumableCurrentState);
                        spittoonStatusAdded = true;
                    }
                    catch (Exception)
                    {
                        // No additional action is required
                    }
                }
                catch (Exception)
                {
                    // No additional action is required
                }

                // A colorant record is added if its flag is true or if decoding gave it a control
                // panel state.
                if (blackElementsAdded || black.getElement(ApplianceDefs.kTONERCONTROLPANELSTATE_ELEMENT) != null)
                {
                    this.TonerInfoPile.addElement(black);
                }

                // Cyan uses the same rule as black.
                if (cyanElementsAdded || cyan.getElement(ApplianceDefs.kTONERCONTROLPANELSTATE_ELEMENT) != null)
                {
                    this.TonerInfoPile.addElement(cyan);
                }

                // Magenta uses the same rule.
                if (magentaElementsAdded || magenta.getElement(ApplianceDefs.kTONERCONTROLPANELSTATE_ELEMENT) != null)
                {
                    this.TonerInfoPile.addElement(magenta);
                }

                // Yellow uses the same rule.
                if (yellowElementsAdded || yellow.getElement(ApplianceDefs.kTONERCONTROLPANELSTATE_ELEMENT) != null)
                {
                    this.TonerInfoPile.addElement(yellow);
                }


                // The bonding agent uses the same rule.
                if (bondingAgentElementsAdded || bondingAgent.getElement(ApplianceDefs.kTONERCONTROLPANELSTATE_ELEMENT) != null)
                {
                    this.TonerInfoPile.addElement(bondingAgent);
                }


                // The staple integer is turned into text. The kINT_BIT_11 mask is tested first, so
                // a value with both that bit and kINT_BIT_12 set reports low, not empty.
                if (stapleStatusAdded)
                {
                    string level;
                    string state;

                    // For example, a value with only the kINT_BIT_12 mask set fails this test and
                    // reaches the empty branch.
                    if ((stapleStatusValue & kINT_BIT_11) == kINT_BIT_11)
                    {
                        level = kALERT_LOW;
                        state = kALERT_LOW;
                    }
                    else if ((stapleStatusValue & kINT_BIT_12) == kINT_BIT_12)
                    {
                        level = kALERT_EMPTY;
                        state = kALERT_EMPTY;
                    }
                    else
                    {
                        // When neither mask bit is set, the level is OK and the null state means
                        // no control panel state element is written.
                        level = kALERT_OK;
                        state = null;
                    }

                    this.AddTextInfo(staple, ApplianceDefs.kTONERLEVEL_ELEMENT, level);
                    if (null != state)
                    {
                        this.AddTextInfo(staple, ApplianceDefs.kTONERCONTROLPANELSTATE_ELEMENT, state);
                    }
                }

                // The spittoon integer is decoded with the same bit rules as the staple value.
                if (spittoonStatusAdded)
                {
                    string level;
                    string state;

                    if ((spittoonStatusValue & kINT_BIT_11) == kINT_BIT_11)
                    {
                        level = kALERT_LOW;
                        state = kALERT_LOW;
                    }
                    else if ((spittoonStatusValue & kINT_BIT_12) == kINT_BIT_12)
                    {
                        level = kALERT_EMPTY;
                        state = kALERT_EMPTY;
                    }
                    else
                    {
                        level = kALERT_OK;
                        state = null;
                    }

                    // The spittoon status goes into the staple record's secondary elements, so one
                    // record carries both units.
                    this.AddTextInfo(staple, ApplianceDefs.kTONERLEVELSECONDARY_ELEMENT, level);
                    if (null != state)
                    {
                        this.AddTextInfo(staple, ApplianceDefs.kTONERCONTROLPANELSTATESECONDARY_ELEMENT, state);
                    }
                }

                // The staple record reaches the pile only if at least one of the two statuses was
                // read.
                if (stapleStatusAdded || spittoonStatusAdded)
                {
                    this.TonerInfoPile.addElement(staple);
                }

                // Set even when some supplies failed, so this pass never queries the device again
                // on this instance.
                this.TonerInfosQueried = true;
            }
        }

        /// <summary>
        /// Adds pen wipe and collection unit records. It depends on hasConsumables and the state
        /// byte fields set by DoTonerInfoQueries. While hasConsumables is false, the queried flag
        /// stays unset, so each later call checks it again.
        /// </summary>
        protected internal override void DoConsumableQueries()
        {
            if (false == this.ConsumablesQueried && this.hasConsumables)
            {
                bool elementsAdded = false;
                this.ConsumablesPile = new Pile();

                // Only low and out are decoded for these units. Each row pairs with the matching
                // row of the maintenance kit alerts.
                sbyte[][] oidCode = new sbyte[][] {
                    new sbyte[] { (sbyte)kONE, kCONFIGURABLE_LOW_MASK },
                    new sbyte[] { (sbyte)kTWO, kOUT_MASK }
                };

                string[][] alerts = new string[][]
                {
                    new string[] { ApplianceDefs.kMAINTENANCEKIT_CONTROLPANELSTATE_ELEMENT, kALERT_LOW },
                    new string[] { ApplianceDefs.kMAINTENANCEKIT_CONTROLPANELSTATE_ELEMENT, kALERT_OUT }
                };

                // The pen wipe always reads slot 6 level and capacity, even if the wipe was
                // detected by description in slot 6 only.
                TrackedInfo penWipe = this.CreateConsumable(ApplianceDefs.kATTR_PEN_WIPE);
                try
                {
                    // A normal return counts as data added. A throw leaves the flag false, and the
                    // record can then still be added by the state decode below.
                    this.queryMaintenanceKitsCheckForNeg2(
                        penWipe,
                        kOID_PRTMARKERSUPPLIESLEVEL + "6",
                        kOID_PRTMARKERSUPPLIESMAXCAPACITY + "6",
                        "kOID_PRTMARKERSUPPLIESLEVEL6",
                        "kOID_PRTMARKERSUPPLIESMAXCAPACITY6");

                    elementsAdded = true;
                }
                catch (Exception)
                {
                    // No additional action is required
                }

                if (null != this.penWipeConsumableCurrentState)
                {
                    // The stored bytes are decoded only when the kINT_BIT_12 or kINT_BIT_16 mask
                    // is set. For example, a value with neither bit set skips decoding.
                    int wipeBits = this.convertBytesToInt(this.penWipeConsumableCurrentState);
                    if (
                        ((wipeBits & kINT_BIT_12) == kINT_BIT_12) ||
                        ((wipeBits & kINT_BIT_16) == kINT_BIT_16))
                    {
                        try
                        {
                            this.decodeByteResults_AddTextInfoElement(
                                penWipe,
                                this.penWipeConsumableCurrentState,
                                oidCode,
                                alerts);

                            elementsAdded = true;
                        }
                        catch (Exception)
                        {
                            // No additional action is required
                        }
                    }
                }

                // The record is added if either the level query or the state decode succeeded.
                if (elementsAdded)
                {
                    this.ConsumablesPile.addElement(penWipe);
                }

                // Reset so the collection unit is judged only on its own queries.
                elementsAdded = false;
                // The collection unit reads slot 7 level and capacity, matching the slot whose
                // description set spittoonConsumableCurrentState.
                TrackedInfo spittoon = this.CreateConsumable(ApplianceDefs.kATTR_COLLECTION_UNIT);
                try
                {
                    this.queryMaintenanceKitsCheckForNeg2(
                        spittoon,
                        kOID_PRTMARKERSUPPLIESLEVEL + "7",
                        kOID_PRTMARKERSUPPLIESMAXCAPACITY + "7",
                        "kOID_PRTMARKERSUPPLIESLEVEL7",
                        "kOID_PRTMARKERSUPPLIESMAXCAPACITY7");

                    elementsAdded = true;
                }
                catch (Exception)
                {
                    // No additional action is required
                }

                if (null != this.spittoonConsumableCurrentState)
                {
                    // Uses the same kINT_BIT_12 or kINT_BIT_16 gate as the pen wipe before
                    // decoding.
                    int spittoonBits = this.convertBytesToInt(this.spittoonConsumableCurrentState);
                    if (
                        ((spittoonBits & kINT_BIT_12) == kINT_BIT_12) ||
                        ((spittoonBits & kINT_BIT_16) == kINT_BIT_16))
                    {
                        try
                        {
                            this.decodeByteResults_AddTextInfoElement(
                                spittoon,
                                this.spittoonConsumableCurrentState,
                                oidCode,
                                alerts);

                            elementsAdded = true;

                        }
                        catch (Exception)
                        {
                            // No additional action is required
                        }
                    }
                }

                // Uses the same rule as the pen wipe: add the record if either step succeeded.
                if (elementsAdded)
                {
                    this.ConsumablesPile.addElement(spittoon);
                }

                // Set only inside the hasConsumables branch, once both units have been handled.
                this.ConsumablesQueried = true;
            }
        }

        /// <summary>
        /// Builds the EIO pile once per instance, delegating all queries to queryEioInfo.
        /// </summary>
        protected internal override void DoEioInfoQueries()
        {
            if (false == this.EioInfoQueried)
            {
                this.EioInfoPile = new Pile();

                // The helper adds its records directly to the new pile. The flag is set only after
                // it returns, so a throw lets the next call retry.
                this.queryEioInfo(this.EioInfoPile);

                this.EioInfoQueried = true;
            }
        }
    }
}
