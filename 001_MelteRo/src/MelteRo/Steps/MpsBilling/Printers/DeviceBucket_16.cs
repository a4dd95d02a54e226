/*
 * Collects billing data from a device over SNMP: page counts (overall, per paper size and in
 * colour), one toner record per colour, and EIO information. Each Do...Queries override builds a
 * fresh Pile on the SolvoZo base and sets that base's matching queried flag as its last step. A
 * second call therefore does nothing until the flag is cleared. The constructor fixes the
 * supported paper-size table and appends the toner trap-table OIDs to the shared OidsListToQuery,
 * and the toner query later reads that trap table through queryTrapTable_Toner. No-data exceptions
 * are caught around each query, so one silent OID does not stop the others.
 */
namespace MelteRo.Steps.MpsBilling.Printers
{
    using System.Collections;
    using System.Collections.Generic;
    using MelteRo.Steps.MpsBilling.Core;
    using MelteRo.Steps.MpsBilling.Printers.Common;
    using MelteRo.Steps.MpsBilling.Protocols;
    using EapNetworkLib;

    public class DeviceBucket_16 : SolvoZo
    {
        /// <summary>
        /// Twelve OIDs, three per colour in black, cyan, magenta, yellow order: current level,
        /// maximum level and print-head status. These are the same constants that
        /// DoTonerInfoQueries passes one colour at a time.
        /// </summary>
        private static string[] bucketLevelOidsToQuery = new string[] {
            SnmpDefs.kOID_BLACK_TONER_LEVEL,
            SnmpDefs.kOID_BLACK_MAX_TONER_LEVEL,
            SnmpDefs.kOID_BLACK_INK_PRINT_HEAD_STATUS,
            SnmpDefs.kOID_CYAN_TONER_LEVEL,
            SnmpDefs.kOID_CYAN_MAX_TONER_LEVEL,
            SnmpDefs.kOID_CYAN_INK_PRINT_HEAD_STATUS,
            SnmpDefs.kOID_MAGENTA_TONER_LEVEL,
            SnmpDefs.kOID_MAGENTA_MAX_TONER_LEVEL,
            SnmpDefs.kOID_MAGENTA_INK_PRINT_HEAD_STATUS,
            SnmpDefs.kOID_YELLOW_TONER_LEVEL,
            SnmpDefs.kOID_YELLOW_MAX_TONER_LEVEL,
            SnmpDefs.kOID_YELLOW_INK_PRINT_HEAD_STATUS
        };

        /// <summary>
        /// Paper-size table built once in the constructor and handed to queryAllPaperSizePageCounts
        /// on every page-count query.
        /// </summary>
        private readonly string[][] paperSizes;

        /// <summary>
        /// The SolvoZo base is set up first, so MonoPaperSizeOids and OidsListToQuery are
        /// available by the time this body runs.
        /// </summary>
        public DeviceBucket_16(NetLibDeviceCredentials credentials, DeviceAddress deviceAddress)
            : base(credentials, deviceAddress)
        {
            // Eighteen supported page-size attribute values, ending with the unknown-size entry.
            // The order here is the order given to BuildPaperSizeArray, so reordering it reorders
            // the per-size page counts.
            string[] arrayOfSupportedPageSizeAttributeValues =
            {
                ApplianceDefs.kATTR_LETTER_2,
                ApplianceDefs.kATTR_LEGAL_3,
                ApplianceDefs.kATTR_A4_26,
                ApplianceDefs.kATTR_EXEC_1,
                ApplianceDefs.kATTR_A3_27,
                ApplianceDefs.kATTR_COM10_81,
                ApplianceDefs.kATTR_MONARCH_80,
                ApplianceDefs.kATTR_INTC5_91,
                ApplianceDefs.kATTR_INTDL_90,
                ApplianceDefs.kATTR_JISB4_46,
                ApplianceDefs.kATTR_JISB5_45,
                ApplianceDefs.kATTR_INTB5_100,
                ApplianceDefs.kATTR_CUSTOM_101,
                ApplianceDefs.kATTR_A5_25,
                ApplianceDefs.kATTR_A6_24,
                ApplianceDefs.kATTR_JEXEC_18,
                ApplianceDefs.kATTR_ISOB5_65,
                ApplianceDefs.kATTR_UNKNOWN_32767
            };

            // Combines the attribute list with MonoPaperSizeOids from the base. Adding or removing
            // a size here changes which per-size counts the page-count query reports.
            paperSizes = DeviceTemplate.BuildPaperSizeArray(arrayOfSupportedPageSizeAttributeValues, MonoPaperSizeOids, 6);
            // Runs after paperSizes is set, so the trap-table OIDs are appended to whatever the
            // base already placed in OidsListToQuery.
            PopulateListWithSnmpTableGetOids();
        }

        /// <summary>
        /// Fills PageCountsPile in a fixed order: the all-print total, then the per-paper-size
        /// records, then the colour total.
        /// </summary>
        protected internal override void DoPageCountQueries()
        {
            if (!PageCountsQueried)
            {
                // A new pile replaces any earlier one. If a query below throws, PageCountsQueried
                // stays false, and the next call starts again from an empty pile.
                PageCountsPile = new Pile();

                TrackedInfo pc = CreatePageCounts(ApplianceDefs.kATTR_PRINT, ApplianceDefs.kATTR_ALL, ApplianceDefs.kATTR_TOTAL);
                queryDiskTotalPageCount(pc);
                PageCountsPile.addElement(pc);
                // Adds its per-size records straight into PageCountsPile, after the total record,
                // using the paperSizes table built in the constructor.
                queryAllPaperSizePageCounts(PageCountsPile, ApplianceDefs.kATTR_ALL, paperSizes, false);


                // pc is reused for the colour total; the all-print record is already held by the
                // pile.
                pc = CreatePageCounts(ApplianceDefs.kATTR_PRINT, ApplianceDefs.kATTR_COLOR, ApplianceDefs.kATTR_TOTAL);
                queryColorPageCount(pc);
                PageCountsPile.addElement(pc);
                // Set only after all three steps finish, so later calls return at once without
                // touching the device.
                PageCountsQueried = true;
            }
        }

        /// <summary>
        /// Builds TonerInfoPile with one record for each of black, cyan, magenta and yellow. The
        /// records are filled from level and print-head-status queries and then from the toner trap
        /// table.
        /// </summary>
        protected internal override void DoTonerInfoQueries()
        {
            if (!TonerInfosQueried)
            {
                TonerInfoPile = new Pile();

                // Every colour has a record before any query runs, so the trap-table lists below
                // never receive an unassigned variable.
                TrackedInfo blackPc = CreateTonerInfo(ApplianceDefs.kATTR_BLACK);
                TrackedInfo cyanPc = CreateTonerInfo(ApplianceDefs.kATTR_CYAN);
                TrackedInfo magentaPc = CreateTonerInfo(ApplianceDefs.kATTR_MAGENTA);
                TrackedInfo yellowPc = CreateTonerInfo(ApplianceDefs.kATTR_YELLOW);

                // Inside each colour block, each query has its own catch. A no-data exception from
                // the level query still lets the print-head status query run for the same colour.
                bool tonerTonerInfoAdded = false;
                try
                {
                    tonerTonerInfoAdded = true;
                    try
                    {
                        // The record that the level and print-head queries fill, and that later
                        // goes into the trap table and the pile, is the one created on this line.
                        blackPc = CreateTonerInfo(ApplianceDefs.kATTR_BLACK);
                        queryToner_Ink_Levels(blackPc, SnmpDefs.kOID_BLACK_TONER_LEVEL, SnmpDefs.kOID_BLACK_MAX_TONER_LEVEL);
                    }
                    catch (EapMpsBillingNoDataAddedException)
                    {
                    }

                    try
                    {
                        // nameof turns the OID constant's identifier into the label string passed
                        // with it, so the label follows any rename of the constant.
                        queryPrintHeadStatus(blackPc, SnmpDefs.kOID_BLACK_INK_PRINT_HEAD_STATUS, ApplianceDefs.kPRINT_HEAD_STATUS_ELEMENT, nameof(SnmpDefs.kOID_BLACK_INK_PRINT_HEAD_STATUS));
                    }
                    catch (EapMpsBillingNoDataAddedException)
                    {
                    }
                }
                catch (EapMpsBillingNoDataAddedException)
                {
                }

                // Cyan, magenta and yellow repeat the black block with their own level,
                // maximum-level and print-head OIDs.
                bool cyanTonerInfoAdded = false;
                try
                {
                    cyanTonerInfoAdded = true;
                    try
                    {
                        cyanPc = CreateTonerInfo(ApplianceDefs.kATTR_CYAN);
                        queryToner_Ink_Levels(cyanPc, SnmpDefs.kOID_CYAN_TONER_LEVEL, SnmpDefs.kOID_CYAN_MAX_TONER_LEVEL);
                    }
                    catch (EapMpsBillingNoDataAddedException)
                    {
                    }

                    try
                    {
                        queryPrintHeadStatus(cyanPc, SnmpDefs.kOID_CYAN_INK_PRINT_HEAD_STATUS, ApplianceDefs.kPRINT_HEAD_STATUS_ELEMENT, nameof(SnmpDefs.kOID_CYAN_INK_PRINT_HEAD_STATUS));
                    }
                    catch (EapMpsBillingNoDataAddedException)
                    {
                    }
                }
                catch (EapMpsBillingNoDataAddedException)
                {
                }

                bool magentaTonerInfoAdded = false;
                try
                {
                    magentaTonerInfoAdded = true;
                    try
                    {
                        magentaPc = CreateTonerInfo(ApplianceDefs.kATTR_MAGENTA);
                        queryToner_Ink_Levels(magentaPc, SnmpDefs.kOID_MAGENTA_TONER_LEVEL, SnmpDefs.kOID_MAGENTA_MAX_TONER_LEVEL);
                    }
                    catch (EapMpsBillingNoDataAddedException)
                    {
                    }

                    try
                    {
                        queryPrintHeadStatus(magentaPc, SnmpDefs.kOID_MAGENTA_INK_PRINT_HEAD_STATUS, ApplianceDefs.kPRINT_HEAD_STATUS_ELEMENT, nameof(SnmpDefs.kOID_MAGENTA_INK_PRINT_HEAD_STATUS));
                    }
                    catch (EapMpsBillingNoDataAddedException)
                    {
                    }
                }
                catch (EapMpsBillingNoDataAddedException)
                {
                }

                bool yellowTonerInfoAdded = false;
                try
                {
                    yellowTonerInfoAdded = true;
                    try
                    {
                        yellowPc = CreateTonerInfo(ApplianceDefs.kATTR_YELLOW);
                        queryToner_Ink_Levels(yellowPc, SnmpDefs.kOID_YELLOW_TONER_LEVEL, SnmpDefs.kOID_YELLOW_MAX_TONER_LEVEL);
                    }
                    catch (EapMpsBillingNoDataAddedException)
                    {
                    }

                    try
                    {
                        queryPrintHeadStatus(yellowPc, SnmpDefs.kOID_YELLOW_INK_PRINT_HEAD_STATUS, ApplianceDefs.kPRINT_HEAD_STATUS_ELEMENT, nameof(SnmpDefs.kOID_YELLOW_INK_PRINT_HEAD_STATUS));
                    }
                    catch (EapMpsBillingNoDataAddedException)
                    {
                    }
                }
                catch (EapMpsBillingNoDataAddedException)
                {
                }

                /* ALSO - Check the trap table OIDs */
                try
                {
                    // Trap-table map keyed "1" to "4" for black, cyan, magenta and yellow. Each
                    // value is a one-element synchronized list holding that colour's record.
                    Hashtable tonerTrapTable = Hashtable.Synchronized(new Hashtable());
                    ArrayList blackTrapTable = ArrayList.Synchronized(new ArrayList(1));
                    ArrayList cyanTrapTable = ArrayList.Synchronized(new ArrayList(1));
                    ArrayList magentaTrapTable = ArrayList.Synchronized(new ArrayList(1));
                    ArrayList yellowTrapTable = ArrayList.Synchronized(new ArrayList(1));

                    blackTrapTable.Add(blackPc);
                    cyanTrapTable.Add(cyanPc);
                    magentaTrapTable.Add(magentaPc);
                    yellowTrapTable.Add(yellowPc);

                    tonerTrapTable["1"] = blackTrapTable;
                    tonerTrapTable["2"] = cyanTrapTable;
                    tonerTrapTable["3"] = magentaTrapTable;
                    tonerTrapTable["4"] = yellowTrapTable;

                    // Reads toner alerts against the low and out alert codes. A no-data exception
                    // here is swallowed, and the colour records are still added to the pile below.
                    queryTrapTable_Toner(tonerTrapTable, SnmpDefs.kALERT_TONER_LOW_12, SnmpDefs.kALERT_TONER_OUT_13);
                }
                catch (EapMpsBillingNoDataAddedException)
                {
                }

                // Records enter the pile in black, cyan, magenta, yellow order, the same order as
                // trap-table keys "1" to "4".
                if (tonerTonerInfoAdded)
                {
                    TonerInfoPile.addElement(blackPc);
                }
                else if (blackPc.getElement(ApplianceDefs.kTONERCONTROLPANELSTATE_ELEMENT) != null)
                {
                    TonerInfoPile.addElement(blackPc);
                }

                if (cyanTonerInfoAdded)
                {
                    TonerInfoPile.addElement(cyanPc);
                }
                else if (cyanPc.getElement(ApplianceDefs.kTONERCONTROLPANELSTATE_ELEMENT) != null)
                {
                    TonerInfoPile.addElement(cyanPc);
                }

                if (magentaTonerInfoAdded)
                {
                    TonerInfoPile.addElement(magentaPc);
                }
                else if (magentaPc.getElement(ApplianceDefs.kTONERCONTROLPANELSTATE_ELEMENT) != null)
                {
                    TonerInfoPile.addElement(magentaPc);
                }

                if (yellowTonerInfoAdded)
                {
                    TonerInfoPile.addElement(yellowPc);
                }
                else if (yellowPc.getElement(ApplianceDefs.kTONERCONTROLPANELSTATE_ELEMENT) != null)
                {
                    TonerInfoPile.addElement(yellowPc);
                }

                // Reached only when nothing above threw anything other than the caught no-data
                // exception. Any other exception leaves the flag false for a retry.
                TonerInfosQueried = true;
            }
        }

        /// <summary>
        /// Same once-only pattern: queryEioInfo fills a new pile, and then the flag is set.
        /// </summary>
        protected internal override void DoEioInfoQueries()
        {
            if (!EioInfoQueried)
            {
                EioInfoPile = new Pile();
                queryEioInfo(EioInfoPile);
                EioInfoQueried = true;
            }
        }

        /// <summary>
        /// Appends the toner trap-table OIDs from RetrieveOids to the shared OidsListToQuery. The
        /// constructor calls it once, so each instance adds them once.
        /// </summary>
        private void PopulateListWithSnmpTableGetOids()
        {
            OidsListToQuery.AddRange(RetrieveOids.QueryTrapTableToner);
        }
    }
}
