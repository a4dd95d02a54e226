/*
 * Reads billing data from a four-color device with SNMP queries: page counts, black, cyan, magenta
 * and yellow toner cartridges, and two supply rows for transfer and fuser. The constructor builds
 * three paper-size tables (combined, mono, color) from one list of suffixes, and only the
 * page-count step uses them. Each override of the SolvoZo base works the same way. Behind its own
 * "queried" flag it creates a fresh Pile, fills TrackedInfo records through inherited query
 * helpers, adds the records, then sets the flag. Later calls do nothing until the flag is cleared.
 * Only EapMpsBillingNoDataAddedException is caught, and any other exception leaves the method
 * before the flag is set.
 */
using System.Linq;

using EapNetworkLib;

using MelteRo.Steps.MpsBilling.Printers;
using MelteRo.Steps.MpsBilling.Printers.Common;
using MelteRo.Steps.MpsBilling.Core;
using MelteRo.Steps.MpsBilling.Protocols;

namespace MelteRo.Steps.MpsBilling.Printers
{
    /// <summary>
    /// This is for peak2
    /// </summary>
    public class DeviceBucket_29 : SolvoZo    // inherit from DeviceTemplate
    {
        /// <summary>
        /// Table for combined page counts per paper size, built once in the constructor from
        /// CombinedTotalPaperSizeOids and read only by DoPageCountQueries.
        /// </summary>
        private readonly string[][] comboPaperSizes;
        /// <summary>
        /// Mono counterpart of comboPaperSizes, built from MonoPaperSizeOids with the same suffix
        /// list.
        /// </summary>
        private readonly string[][] monoPaperSizes;
        /// <summary>
        /// Color counterpart of comboPaperSizes, built from ColorPaperSizeOids with the same suffix
        /// list.
        /// </summary>
        private readonly string[][] colorPaperSizes;

        /// <summary>
        /// Builds the three paper-size tables before any query can run, because DoPageCountQueries
        /// passes all three to querySumMonoColorPaperSizeCounts.
        /// </summary>
        public DeviceBucket_29(NetLibDeviceCredentials credentials, DeviceAddress deviceAddress)
            : base(credentials, deviceAddress)
        {
            // One suffix list serves all three tables, so adding or removing a size here changes
            // the combined, mono and color tables together.
            string[] comboPaperSizeOidSuffixes = new[] {
                ApplianceDefs.kATTR_EXEC_1,
                ApplianceDefs.kATTR_LETTER_2,
                ApplianceDefs.kATTR_LEGAL_3,
                ApplianceDefs.kATTR_85X13_10,
                ApplianceDefs.kATTR_16K_17,
                ApplianceDefs.kATTR_JEXEC_18,
                ApplianceDefs.kATTR_A5_25,
                ApplianceDefs.kATTR_A4_26,
                ApplianceDefs.kATTR_JISB5_45,
                ApplianceDefs.kATTR_ISOB5_65,
                ApplianceDefs.kATTR_JPOSTD_72,
                ApplianceDefs.kATTR_MONARCH_80,
                ApplianceDefs.kATTR_COM10_81,
                ApplianceDefs.kATTR_INTDL_90,
                ApplianceDefs.kATTR_INTC5_91,
                ApplianceDefs.kATTR_INTB5_100,
                ApplianceDefs.kATTR_CUSTOM_101,
                ApplianceDefs.kATTR_UNKNOWN_32767
            };

            // The combined table gets 2 as its last argument, while the mono and color tables get
            // 6, so these calls are not interchangeable.
            this.comboPaperSizes = DeviceTemplate.BuildPaperSizeArray(comboPaperSizeOidSuffixes, CombinedTotalPaperSizeOids, 2);
            this.monoPaperSizes = DeviceTemplate.BuildPaperSizeArray(comboPaperSizeOidSuffixes, MonoPaperSizeOids, 6);
            this.colorPaperSizes = DeviceTemplate.BuildPaperSizeArray(comboPaperSizeOidSuffixes, ColorPaperSizeOids, 6);

        }

        /// <summary>
        /// Adds three records to the pile in a fixed order (mono, color, then all) and then the
        /// per-paper-size sums, with each record's dimplex count queried alongside it.
        /// </summary>
        protected internal override void DoPageCountQueries()  // override the virtual function
        {
            // Once the flag is true, repeated calls keep the existing pile and send no new
            // queries.
            if (!PageCountsQueried)
            {
                // Each first call replaces the pile, so records from an earlier run are dropped.
                PageCountsPile = new Pile(); // If we don't initialize something then it's going to return null when calling GetLeg 

                // mono
                TrackedInfo cur_info = CreatePageCounts(ApplianceDefs.kATTR_PRINT,
                                    ApplianceDefs.kATTR_MONOCHROME,
                                    ApplianceDefs.kATTR_TOTAL);

                // The last argument repeats the name of the OID constant passed before it, and the
                // color query below follows the same pattern.
                queryDiskTotalPageCount(cur_info, SnmpDefs.kOID_USAGE_PRINTER_MONO_TOTAL_CHARGE, "kOID_USAGE_PRINTER_MONO_TOTAL_CHARGE");
                // The returned count is kept for the total record built below. The total check
                // treats -1 as no value.
                int monoDimplexCount = queryMonoDimplexPageCounts(cur_info);

                // The mono record enters the pile before the color and total records, so it is the
                // first of the three.
                PageCountsPile.addElement(cur_info);

                // color
                cur_info = CreatePageCounts(ApplianceDefs.kATTR_PRINT,
                    ApplianceDefs.kATTR_COLOR,
                    ApplianceDefs.kATTR_TOTAL);

                // Same query as the mono one, using the color charge OID.
                queryDiskTotalPageCount(cur_info, SnmpDefs.kOID_USAGE_PRINTER_COLOR_TOTAL_CHARGE, "kOID_USAGE_PRINTER_COLOR_TOTAL_CHARGE");
                // The color dimplex result pairs with monoDimplexCount in the check further down.
                int colorDimplexCount = queryColorDimplexPageCounts(cur_info);

                PageCountsPile.addElement(cur_info);

                // total
                cur_info = CreatePageCounts(ApplianceDefs.kATTR_PRINT,
                                                        ApplianceDefs.kATTR_ALL,
                                                        ApplianceDefs.kATTR_TOTAL);

                // The total record uses the overload without an OID argument, unlike the mono and
                // color records above.
                queryDiskTotalPageCount(cur_info);

                // Add the Total Dimplex Page Count if we have values for the Mono and Color Dimplex Page Counts
                if (monoDimplexCount != -1 && colorDimplexCount != -1)
                {
                    // Reached only when both counts differ from -1. For example, if mono returned
                    // 40 and color returned -1, no total dimplex value is added, even though the
                    // mono and color records still carry their own.
                    addTotalDimplexPageCounts(cur_info, monoDimplexCount, colorDimplexCount);
                }

                // The total record is added whether or not the dimplex sum was added.
                PageCountsPile.addElement(cur_info);

                // Runs after the three records are in the pile and receives the whole pile along
                // with all three tables, so moving it earlier would hand it a pile without those
                // records.
                querySumMonoColorPaperSizeCounts(PageCountsPile, this.comboPaperSizes, this.monoPaperSizes, this.colorPaperSizes);

                // Set only at the end, so an exception other than
                // EapMpsBillingNoDataAddedException leaves the flag false, and the next call
                // rebuilds the pile from scratch.
                PageCountsQueried = true;
            }
        }

        /// <summary>
        /// Builds one record per color. Each runs the same five queries with its own OIDs and
        /// supply index ("1" black, "2" cyan, "3" magenta, "4" yellow).
        /// </summary>
        protected internal override void DoTonerInfoQueries()
        {
            if (!TonerInfosQueried)
            {
                TonerInfoPile = new Pile(); // If we don't initialize something then it's going to return null when calling GetLeg 

                // All four records are created up front, but each one reaches the pile only if its
                // flag is true at the end.
                TrackedInfo blkToner = CreateTonerInfo(ApplianceDefs.kATTR_BLACK);
                TrackedInfo cyanToner = CreateTonerInfo(ApplianceDefs.kATTR_CYAN);
                TrackedInfo magentaToner = CreateTonerInfo(ApplianceDefs.kATTR_MAGENTA);
                TrackedInfo yellowToner = CreateTonerInfo(ApplianceDefs.kATTR_YELLOW);
                // The flags start false and only the first line of each color's outer try sets
                // them to true.
                bool allBlkTonerQueriesOk = false;
                bool allCyanTonerQueriesOk = false;
                bool allMagentaTonerQueriesOk = false;
                bool allYellowTonerQueriesOk = false;

                // Every inner query catches EapMpsBillingNoDataAddedException itself, so none of
                // these five calls can make the outer catch run.
                try
                {
                    // Set before any query runs. Because each query below swallows its own no-data
                    // exception, the flag stays true and the black record is added even if every
                    // query adds nothing.
                    allBlkTonerQueriesOk = true;
                    try
                    {
                        // Level and maximum level come from two separate OIDs passed together.
                        queryToner_Ink_Levels(blkToner, SnmpDefs.kOID_BLACK_TONER_LEVEL, SnmpDefs.kOID_BLACK_MAX_TONER_LEVEL);
                    }
                    catch (EapMpsBillingNoDataAddedException)
                    {
                        // Ignore
                    }

                    // The next 4 queries might fail but we don't want to set allBlkTonerQueriesOk false
                    try
                    {
                        // Each remaining query has its own try, so a missing manufacture date does
                        // not skip the model number, serial number or verification queries after
                        // it.
                        queryConsumStatManufactDate(blkToner, SnmpDefs.kOID_BLACK_CART_MANUFACTURE_DATE, ApplianceDefs.kCARTRIDGE_MANUFACTURE_DATE_ELEMENT, "kOID_BLACK_CART_MANUFACTURE_DATE");
                    }
                    catch (EapMpsBillingNoDataAddedException)
                    {
                        // Ignore
                    }

                    try
                    {
                        // The supply index "1" is appended to the description OID base and also
                        // passed to RetrieveCartridgeVerificationInfo below, so both address the
                        // same supply row.
                        QueryConsumableModelNumber(blkToner, SnmpDefs.kOID_PRTMARKERSUPPLIESDESCRIP + "1", ApplianceDefs.kCARTRIDGE_MODEL_NUMBER_ELEMENT, "kOID_PRTMARKERSUPPLIESDESCRIP1");
                    }
                    catch (EapMpsBillingNoDataAddedException)
                    {
                        // Ignore
                    }

                    try
                    {
                        queryConsumStatCartSerialNum(blkToner, SnmpDefs.kOID_BLACK_CART_SERIAL_NUMBER, ApplianceDefs.kCARTRIDGE_SERIAL_NUMBER_ELEMENT, "kOID_BLACK_CART_SERIAL_NUMBER");
                    }
                    catch (EapMpsBillingNoDataAddedException)
                    {
                        // Ignore
                    }
                    try
                    {
                        // Uses the same index as the model-number OID above. Changing one without
                        // the other would mix data from two supplies in one record.
                        RetrieveCartridgeVerificationInfo(blkToner, "1");
                    }
                    catch (EapMpsBillingNoDataAddedException)
                    {
                        // Ignore
                    }
                }
                catch (EapMpsBillingNoDataAddedException)
                {
                    // Ignore
                }

                // Cyan block. It mirrors the black block with cyan OIDs and supply index "2", and
                // the same flag behavior.
                try
                {
                    allCyanTonerQueriesOk = true;
                    try
                    {
                        queryToner_Ink_Levels(cyanToner, SnmpDefs.kOID_CYAN_TONER_LEVEL, SnmpDefs.kOID_CYAN_MAX_TONER_LEVEL);
                    }
                    catch (EapMpsBillingNoDataAddedException)
                    {
                        // Ignore
                    }

                    // The next 4 queries might fail but we don't want to set allCyanTonerQueriesOk false
                    try
                    {
                        queryConsumStatManufactDate(cyanToner, SnmpDefs.kOID_CYAN_CART_MANUFACTURE_DATE, ApplianceDefs.kCARTRIDGE_MANUFACTURE_DATE_ELEMENT, "kOID_CYAN_CART_MANUFACTURE_DATE");
                    }
                    catch (EapMpsBillingNoDataAddedException)
                    {
                        // Ignore
                    }

                    try
                    {
                        // Index "2" here must match the "2" passed to
                        // RetrieveCartridgeVerificationInfo for cyan.
                        QueryConsumableModelNumber(cyanToner, SnmpDefs.kOID_PRTMARKERSUPPLIESDESCRIP + "2", ApplianceDefs.kCARTRIDGE_MODEL_NUMBER_ELEMENT, "kOID_PRTMARKERSUPPLIESDESCRIP2");
                    }
                    catch (EapMpsBillingNoDataAddedException)
                    {
                        // Ignore
                    }

                    try
                    {
                        queryConsumStatCartSerialNum(cyanToner, SnmpDefs.kOID_CYAN_CART_SERIAL_NUMBER, ApplianceDefs.kCARTRIDGE_SERIAL_NUMBER_ELEMENT, "kOID_CYAN_CART_SERIAL_NUMBER");
                    }
                    catch (EapMpsBillingNoDataAddedException)
                    {
                        // Ignore
                    }
                    try
                    {
                        RetrieveCartridgeVerificationInfo(cyanToner, "2");
                    }
                    catch (EapMpsBillingNoDataAddedException)
                    {
                        // Ignore
                    }
                }
                catch (EapMpsBillingNoDataAddedException)
                {
                    // Ignore
                }

                // Magenta block with supply index "3", built the same way as the black block.
                try
                {
                    allMagentaTonerQueriesOk = true;
                    try
                    {
                        queryToner_Ink_Levels(magentaToner, SnmpDefs.kOID_MAGENTA_TONER_LEVEL, SnmpDefs.kOID_MAGENTA_MAX_TONER_LEVEL);
                    }
                    catch (EapMpsBillingNoDataAddedException)
                    {
                        // Ignore
                    }

                    // The next 4 queries might fail but we don't want to set allMagentaTonerQueriesOk false
                    try
                    {
                        queryConsumStatManufactDate(magentaToner, SnmpDefs.kOID_MAGENTA_CART_MANUFACTURE_DATE, ApplianceDefs.kCARTRIDGE_MANUFACTURE_DATE_ELEMENT, "kOID_MAGENTA_CART_MANUFACTURE_DATE");
                    }
                    catch (EapMpsBillingNoDataAddedException)
                    {
                        // Ignore
                    }

                    try
                    {
                        // Index "3" matches the magenta verification call below.
                        QueryConsumableModelNumber(magentaToner, SnmpDefs.kOID_PRTMARKERSUPPLIESDESCRIP + "3", ApplianceDefs.kCARTRIDGE_MODEL_NUMBER_ELEMENT, "kOID_PRTMARKERSUPPLIESDESCRIP3");
                    }
                    catch (EapMpsBillingNoDataAddedException)
                    {
                        // Ignore
                    }

                    try
                    {
                        queryConsumStatCartSerialNum(magentaToner, SnmpDefs.kOID_MAGENTA_CART_SERIAL_NUMBER, ApplianceDefs.kCARTRIDGE_SERIAL_NUMBER_ELEMENT, "kOID_MAGENTA_CART_SERIAL_NUMBER");
                    }
                    catch (EapMpsBillingNoDataAddedException)
                    {
                        // Ignore
                    }
                    try
                    {
                        RetrieveCartridgeVerificationInfo(magentaToner, "3");
                    }
                    catch (EapMpsBillingNoDataAddedException)
                    {
                        // Ignore
                    }
                }
                catch (EapMpsBillingNoDataAddedException)
                {
                    // Ignore
                }

                // Yellow block with supply index "4", built the same way as the black block.
                try
                {
                    allYellowTonerQueriesOk = true;
                    try
                    {
                        queryToner_Ink_Levels(yellowToner, SnmpDefs.kOID_YELLOW_TONER_LEVEL, SnmpDefs.kOID_YELLOW_MAX_TONER_LEVEL);
                    }
                    catch (EapMpsBillingNoDataAddedException)
                    {
                        // Ignore
                    }

                    // The next 4 queries might fail but we don't want to set allYellowTonerQueriesOk false
                    try
                    {
                        queryConsumStatManufactDate(yellowToner, SnmpDefs.kOID_YELLOW_CART_MANUFACTURE_DATE, ApplianceDefs.kCARTRIDGE_MANUFACTURE_DATE_ELEMENT, "kOID_YELLOW_CART_MANUFACTURE_DATE");
                    }
                    catch (EapMpsBillingNoDataAddedException)
                    {
                        // Ignore
                    }

                    try
                    {
                        // Index "4" matches the yellow verification call below.
                        QueryConsumableModelNumber(yellowToner, SnmpDefs.kOID_PRTMARKERSUPPLIESDESCRIP + "4", ApplianceDefs.kCARTRIDGE_MODEL_NUMBER_ELEMENT, "kOID_PRTMARKERSUPPLIESDESCRIP4");
                    }
                    catch (EapMpsBillingNoDataAddedException)
                    {
                        // Ignore
                    }

                    try
                    {
                        queryConsumStatCartSerialNum(yellowToner, SnmpDefs.kOID_YELLOW_CART_SERIAL_NUMBER, ApplianceDefs.kCARTRIDGE_SERIAL_NUMBER_ELEMENT, "kOID_YELLOW_CART_SERIAL_NUMBER");
                    }
                    catch (EapMpsBillingNoDataAddedException)
                    {
                        // Ignore
                    }
                    try
                    {
                        RetrieveCartridgeVerificationInfo(yellowToner, "4");
                    }
                    catch (EapMpsBillingNoDataAddedException)
                    {
                        // Ignore
                    }
                }
                catch (EapMpsBillingNoDataAddedException)
                {
                    // Ignore
                }

                // Records are added in a fixed order (black, cyan, magenta, yellow), so pile order
                // follows color order, not the order in which queries succeeded.
                if (allBlkTonerQueriesOk)
                {
                    TonerInfoPile.addElement(blkToner);
                }
                if (allCyanTonerQueriesOk)
                {
                    TonerInfoPile.addElement(cyanToner);
                }
                if (allMagentaTonerQueriesOk)
                {
                    TonerInfoPile.addElement(magentaToner);
                }
                if (allYellowTonerQueriesOk)
                {
                    TonerInfoPile.addElement(yellowToner);
                }

                // Set only after all four colors are handled.
                TonerInfosQueried = true;
            }
        }
        /// <summary>
        /// Reads two supply rows, index "5" as transfer and "6" as fuser, each with its own try so
        /// one failing row does not block the other.
        /// </summary>
        protected internal override void DoConsumableQueries()
        {
            if (!ConsumablesQueried)
            {
                // A fresh pile on each first call, as in the page-count and toner methods.
                ConsumablesPile = new Pile(); // If we don't initialize something then it's going to return null when calling GetLeg
                TrackedInfo infoTypeLeg1;

                try
                {
                    // Created inside the try, so any no-data exception from the two queries skips
                    // addElement and the transfer record never reaches the pile.
                    infoTypeLeg1 = CreateConsumable(ApplianceDefs.kATTR_TRANSFER);

                    // Unlike the toner queries, this call has no try of its own, so a no-data
                    // exception here also skips the level query on the next line.
                    QueryConsumableModelNumber(infoTypeLeg1, SnmpDefs.kOID_PRTMARKERSUPPLIESDESCRIP + "5", ApplianceDefs.kCONSUMABLE_MODEL_NUMBER_ELEMENT, "kOID_PRTMARKERSUPPLIESDESCRIP5");
                    // Level and maximum capacity use the same index, "5", as the description OID
                    // above. The two name strings repeat those OID names.
                    queryMaintenanceKitsCheckForNeg2(infoTypeLeg1, SnmpDefs.kOID_PRTMARKERSUPPLIESLEVEL + "5", SnmpDefs.kOID_PRTMARKERSUPPLIESMAXCAPACITY + "5", "kOID_PRTMARKERSUPPLIESLEVEL5", "kOID_PRTMARKERSUPPLIESMAXCAPACITY5");

                    ConsumablesPile.addElement(infoTypeLeg1);
                }
                catch (EapMpsBillingNoDataAddedException)
                {
                }

                // Reuses the same variable for the fuser record. The transfer record is already in
                // the pile or already dropped by this point.
                try
                {
                    infoTypeLeg1 = CreateConsumable(ApplianceDefs.kATTR_FUSER);

                    // Fuser uses supply index "6" for the description, level and capacity OIDs
                    // alike.
                    QueryConsumableModelNumber(infoTypeLeg1, SnmpDefs.kOID_PRTMARKERSUPPLIESDESCRIP + "6", ApplianceDefs.kCONSUMABLE_MODEL_NUMBER_ELEMENT, "kOID_PRTMARKERSUPPLIESDESCRIP6");
                    queryMaintenanceKitsCheckForNeg2(infoTypeLeg1, SnmpDefs.kOID_PRTMARKERSUPPLIESLEVEL + "6", SnmpDefs.kOID_PRTMARKERSUPPLIESMAXCAPACITY + "6", "kOID_PRTMARKERSUPPLIESLEVEL6", "kOID_PRTMARKERSUPPLIESMAXCAPACITY6");

                    ConsumablesPile.addElement(infoTypeLeg1);
                }
                catch (EapMpsBillingNoDataAddedException)
                {
                }

                // Set even when neither record was added, so a later call will not retry the two
                // supplies.
                ConsumablesQueried = true;
            }
        }
    }
}
