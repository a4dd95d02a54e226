/*
 * Collects billing data for one printer model over SNMP by overriding four once-only query hooks
 * of SolvoZo: page counts, toner, other consumables and EIO info. Each hook checks its Queried
 * flag, builds a fresh Pile, fills it with TrackedInfo records through inherited query helpers,
 * and sets the flag at the end. The constructor builds the paper-size tables that the page-count
 * hook later reads, and appends the trap-table OIDs to OidsListToQuery before any device request
 * is sent. Toner records are filled per color, then handed together to a trap-table pass that must
 * run after the per-color queries.
 */
using System.Collections;

using System.Linq;
using EapNetworkLib;
using MelteRo.Steps.MpsBilling.Core;
using MelteRo.Steps.MpsBilling.Protocols;
using MelteRo.Steps.MpsBilling.Printers.Common;

namespace MelteRo.Steps.MpsBilling.Printers
{
    /// <summary>
    /// Sends no requests directly. It picks the OIDs, supply indexes and record kinds and passes
    /// them to inherited SolvoZo helpers.
    /// </summary>
    public class DeviceBucket_40 : SolvoZo
    {
        #region Constructor

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="credentials"></param>
        /// <param name="deviceAddress"></param>
        public DeviceBucket_40(NetLibDeviceCredentials credentials, DeviceAddress deviceAddress)
            : base(credentials, deviceAddress)
        {
            // The three paper-size tables below are all built from this one list, so adding or
            // removing a size here changes the combined, mono and color tables together.
            string[] standard =
                {
                    ApplianceDefs.kATTR_EXEC_1,
                    ApplianceDefs.kATTR_LETTER_2,
                    ApplianceDefs.kATTR_LEGAL_3,
                    ApplianceDefs.kATTR_85X13_10,
                    ApplianceDefs.kATTR_11X17_11,
                    ApplianceDefs.kATTR_55X85_15,
                    ApplianceDefs.kATTR_16K_17,
                    ApplianceDefs.kATTR_JEXEC_18,
                    ApplianceDefs.kATTR_8K_19,
                    ApplianceDefs.kATTR_A5_25,
                    ApplianceDefs.kATTR_A4_26,
                    ApplianceDefs.kATTR_A3_27,
                    ApplianceDefs.kATTR_ISORA3_39,
                    ApplianceDefs.kATTR_JISB5_45,
                    ApplianceDefs.kATTR_JISB4_46,
                    ApplianceDefs.kATTR_JPOSTD_72,
                    ApplianceDefs.kATTR_MONARCH_80,
                    ApplianceDefs.kATTR_COM10_81,
                    ApplianceDefs.kATTR_INTDL_90,
                    ApplianceDefs.kATTR_INTC5_91,
                    ApplianceDefs.kATTR_INTB5_100,
                    ApplianceDefs.kATTR_CUSTOM_101,
                    ApplianceDefs.kATTR_TABLOID_EXTRA_120,
                    ApplianceDefs.kATTR_LETTER_R_258,
                    ApplianceDefs.kATTR_A4_R_282,
                    ApplianceDefs.kATTR_UNKNOWN_32767,
                };
            // Each table comes from the same size list but a different OID set and last argument:
            // 2 for the combined table, 6 for mono and color. The results go into readonly fields,
            // so this constructor is the only place they can be set.
            comboPaperSizes = DeviceTemplate.BuildPaperSizeArray(standard, CombinedTotalPaperSizeOids, 2);
            monoPaperSizes = DeviceTemplate.BuildPaperSizeArray(standard, MonoPaperSizeOids, 6);
            colorPaperSizes = DeviceTemplate.BuildPaperSizeArray(standard, ColorPaperSizeOids, 6);
            // Begin building OID list. These will be called later with device requests.
            // See SolvoZo.OidsListToQuery.
            PopulateListWithSnmpTableGetOids();
        }

        #endregion Constructor

        #region IDevice interface implementation

        #region Page Counts

        /// <summary>
        /// Builds PageCountsPile in a fixed order: mono totals, color totals, all-pages totals,
        /// then paper-size sums and the copy, scan, digital-send and fax counts. The flag is set
        /// only after every step, so if an exception escapes, a later call starts again with a new
        /// Pile rather than keeping a partial one.
        /// </summary>
        protected internal override void DoPageCountQueries()
        {
            // only need to do this once...
            if (!PageCountsQueried)
            {
                // A new Pile is created on each pass through the guard, so nothing from an earlier
                // attempt that did not finish is carried over.
                PageCountsPile = new Pile();
                // First record is print/mono/total. Its disk total is read from the mono charge
                // OID, and the string after the OID is that OID's name spelled out.
                TrackedInfo pageCounts = CreatePageCounts(ApplianceDefs.kATTR_PRINT, ApplianceDefs.kATTR_MONOCHROME, ApplianceDefs.kATTR_TOTAL);
                queryDiskTotalPageCount(pageCounts, SnmpDefs.kOID_USAGE_PRINTER_MONO_TOTAL_CHARGE, "kOID_USAGE_PRINTER_MONO_TOTAL_CHARGE");
                // The returned count is kept for the combined record built third; a value of -1
                // makes that record skip its duplex totals.
                int mono = queryMonoDimplexPageCounts(pageCounts);
                PageCountsPile.addElement(pageCounts);

                // Second record is print/color/total. It follows the same two steps as mono but
                // uses the color charge OID, and its returned count is also kept for the combined
                // record.
                pageCounts = CreatePageCounts(ApplianceDefs.kATTR_PRINT, ApplianceDefs.kATTR_COLOR, ApplianceDefs.kATTR_TOTAL);
                queryDiskTotalPageCount(pageCounts, SnmpDefs.kOID_USAGE_PRINTER_COLOR_TOTAL_CHARGE, "kOID_USAGE_PRINTER_COLOR_TOTAL_CHARGE");
                int color = queryColorDimplexPageCounts(pageCounts);
                PageCountsPile.addElement(pageCounts);

                // Third record is print/all/total. Unlike the mono and color calls,
                // queryDiskTotalPageCount gets only the record here, with no OID or name.
                pageCounts = CreatePageCounts(ApplianceDefs.kATTR_PRINT, ApplianceDefs.kATTR_ALL, ApplianceDefs.kATTR_TOTAL);
                queryDiskTotalPageCount(pageCounts);
                // Duplex totals for the combined record are added only when both counts differ
                // from -1. For example, mono 1200 and color -1 leaves this record with only its
                // disk total.
                if (-1 != mono && -1 != color)
                {
                    addTotalDimplexPageCounts(pageCounts, mono, color);
                }
                PageCountsPile.addElement(pageCounts);

                // These remaining queries receive the whole pile rather than a single record, and
                // they run after the three total records are already in it. The paper-size tables
                // come from the constructor.
                querySumMonoColorPaperSizeCounts(PageCountsPile, comboPaperSizes, monoPaperSizes, colorPaperSizes);
                queryMopyScanCounts(PageCountsPile);
                queryTotalCopyPrintedCount(PageCountsPile);
                queryCopyJobScanCount(PageCountsPile);
                queryDigitalSendCount(PageCountsPile);
                queryInFaxCounts(PageCountsPile);

                PageCountsQueried = true;
            }
        }

        #endregion Page Counts

        #region Toner Info

        /// <summary>
        /// Builds one TrackedInfo per toner color (black, cyan, magenta and yellow, at supply
        /// indexes 1 to 4). It fills each through five separate queries, runs the trap-table pass
        /// over all four, then adds them to TonerInfoPile in that color order.
        /// </summary>
        protected internal override void DoTonerInfoQueries()
        {
            //  once...
            if (false == TonerInfosQueried)
            {
                // Same once-only pattern as the page counts: a fresh pile, and the flag is set at
                // the end.
                TonerInfoPile = new Pile();

                // The four records are created before the per-color try blocks, so the trap-table
                // pass and the final pile additions can refer to every color whatever the queries
                // returned.
                TrackedInfo blackTonerConsumableInfo = CreateTonerInfo(ApplianceDefs.kATTR_BLACK);
                TrackedInfo cyanTonerConsumableInfo = CreateTonerInfo(ApplianceDefs.kATTR_CYAN);
                TrackedInfo magentaTonerConsumableInfo = CreateTonerInfo(ApplianceDefs.kATTR_MAGENTA);
                TrackedInfo yellowTonerConsumableInfo = CreateTonerInfo(ApplianceDefs.kATTR_YELLOW);

                // start of getting data for black toner...
                bool haveBlack = false;
                // haveBlack is set as the first statement in this try. Each query below has its
                // own try, so a EapMpsBillingNoDataAddedException from one (say, no manufacture
                // date) does not stop the model, serial number or verification queries from
                // running.
                try
                {
                    haveBlack = true; // got into the try block

                    try
                    {
                        // The current-level and maximum-level OIDs are passed together, so the
                        // helper gets both values for this one record.
                        queryToner_Ink_Levels(blackTonerConsumableInfo, SnmpDefs.kOID_BLACK_TONER_LEVEL, SnmpDefs.kOID_BLACK_MAX_TONER_LEVEL);
                    }
                    catch (EapMpsBillingNoDataAddedException)
                    {
                    }
                    try
                    {
                        queryConsumStatManufactDate(blackTonerConsumableInfo, SnmpDefs.kOID_BLACK_CART_MANUFACTURE_DATE, ApplianceDefs.kCARTRIDGE_MANUFACTURE_DATE_ELEMENT, "kOID_BLACK_CART_MANUFACTURE_DATE");
                    }
                    catch (EapMpsBillingNoDataAddedException)
                    {
                    }
                    try
                    {
                        // The model number comes from the Printer MIB supplies description column
                        // at index "1". The literal name argument spells out the same OID and
                        // suffix, so the two must be changed together.
                        QueryConsumableModelNumber(blackTonerConsumableInfo, SnmpDefs.kOID_PRTMARKERSUPPLIESDESCRIP + "1", ApplianceDefs.kCARTRIDGE_MODEL_NUMBER_ELEMENT, "kOID_PRTMARKERSUPPLIESDESCRIP1");
                    }
                    catch (EapMpsBillingNoDataAddedException)
                    {
                    }

                    try
                    {
                        queryConsumStatCartSerialNum(blackTonerConsumableInfo, SnmpDefs.kOID_BLACK_CART_SERIAL_NUMBER, ApplianceDefs.kCARTRIDGE_SERIAL_NUMBER_ELEMENT, "kOID_BLACK_CART_SERIAL_NUMBER");
                    }
                    catch (EapMpsBillingNoDataAddedException)
                    {
                    }
                    try
                    {
                        // Index "1" matches the description suffix above. Cyan, magenta and yellow
                        // use "2", "3" and "4", and the trap-table keys follow the same indexes.
                        RetrieveCartridgeVerificationInfo(blackTonerConsumableInfo, "1");
                    }
                    catch (EapMpsBillingNoDataAddedException)
                    {
                    }
                }
                catch (EapMpsBillingNoDataAddedException)
                {
                    // got exception == EapMpsBillingNoDataAddedException, let it fall through
                }
                // end of getting data for black toner

                // start of getting data for cyan toner...
                bool haveCyan = false;
                // Cyan repeats the black pattern at supply index 2, with the flag again set on
                // entry to the try.
                try
                {
                    haveCyan = true; // got into the try block

                    try
                    {
                        queryToner_Ink_Levels(cyanTonerConsumableInfo, SnmpDefs.kOID_CYAN_TONER_LEVEL, SnmpDefs.kOID_CYAN_MAX_TONER_LEVEL);
                    }
                    catch (EapMpsBillingNoDataAddedException)
                    {
                    }
                    try
                    {
                        queryConsumStatManufactDate(cyanTonerConsumableInfo, SnmpDefs.kOID_CYAN_CART_MANUFACTURE_DATE, ApplianceDefs.kCARTRIDGE_MANUFACTURE_DATE_ELEMENT, "kOID_CYAN_CART_MANUFACTURE_DATE");
                    }
                    catch (EapMpsBillingNoDataAddedException)
                    {
                    }
                    try
                    {
                        // The suffix "2" and the name string ending in 2 must stay in step, as
                        // with every other index in this method.
                        QueryConsumableModelNumber(cyanTonerConsumableInfo, SnmpDefs.kOID_PRTMARKERSUPPLIESDESCRIP + "2", ApplianceDefs.kCARTRIDGE_MODEL_NUMBER_ELEMENT, "kOID_PRTMARKERSUPPLIESDESCRIP2");
                    }
                    catch (EapMpsBillingNoDataAddedException)
                    {
                    }

                    try
                    {
                        queryConsumStatCartSerialNum(cyanTonerConsumableInfo, SnmpDefs.kOID_CYAN_CART_SERIAL_NUMBER, ApplianceDefs.kCARTRIDGE_SERIAL_NUMBER_ELEMENT, "kOID_CYAN_CART_SERIAL_NUMBER");
                    }
                    catch (EapMpsBillingNoDataAddedException)
                    {
                    }
                    try
                    {
                        RetrieveCartridgeVerificationInfo(cyanTonerConsumableInfo, "2");
                    }
                    catch (EapMpsBillingNoDataAddedException)
                    {
                    }
                }
                catch (EapMpsBillingNoDataAddedException)
                {
                    // got exception == EapMpsBillingNoDataAddedException, let it fall through
                }
                // end of getting data for cyan toner

                // start of getting data for magenta toner...
                bool haveMagenta = false;
                // Magenta repeats the same five independent queries at supply index 3.
                try
                {
                    haveMagenta = true; // got into the try block
                    try
                    {
                        queryToner_Ink_Levels(magentaTonerConsumableInfo, SnmpDefs.kOID_MAGENTA_TONER_LEVEL, SnmpDefs.kOID_MAGENTA_MAX_TONER_LEVEL);
                    }
                    catch (EapMpsBillingNoDataAddedException)
                    {
                    }

                    try
                    {
                        queryConsumStatManufactDate(magentaTonerConsumableInfo, SnmpDefs.kOID_MAGENTA_CART_MANUFACTURE_DATE, ApplianceDefs.kCARTRIDGE_MANUFACTURE_DATE_ELEMENT, "kOID_MAGENTA_CART_MANUFACTURE_DATE");
                    }
                    catch (EapMpsBillingNoDataAddedException)
                    {
                    }
                    try
                    {
                        // The index "3" here, in the verification call below and in the trap-table
                        // key all refer to the same magenta supply.
                        QueryConsumableModelNumber(magentaTonerConsumableInfo, SnmpDefs.kOID_PRTMARKERSUPPLIESDESCRIP + "3", ApplianceDefs.kCARTRIDGE_MODEL_NUMBER_ELEMENT, "kOID_PRTMARKERSUPPLIESDESCRIP3");
                    }
                    catch (EapMpsBillingNoDataAddedException)
                    {
                    }

                    try
                    {
                        queryConsumStatCartSerialNum(magentaTonerConsumableInfo, SnmpDefs.kOID_MAGENTA_CART_SERIAL_NUMBER, ApplianceDefs.kCARTRIDGE_SERIAL_NUMBER_ELEMENT, "kOID_MAGENTA_CART_SERIAL_NUMBER");
                    }
                    catch (EapMpsBillingNoDataAddedException)
                    {
                    }
                    try
                    {
                        RetrieveCartridgeVerificationInfo(magentaTonerConsumableInfo, "3");
                    }
                    catch (EapMpsBillingNoDataAddedException)
                    {
                    }
                }
                catch (EapMpsBillingNoDataAddedException)
                {
                    // got exception == EapMpsBillingNoDataAddedException, let it fall through
                }
                // end of getting data for magenta toner

                // start of getting data for yellow toner...
                bool haveYellow = false;
                // Yellow repeats the same five independent queries at supply index 4, the last
                // toner index.
                try
                {
                    haveYellow = true; // got into the try block
                    try
                    {
                        queryToner_Ink_Levels(yellowTonerConsumableInfo, SnmpDefs.kOID_YELLOW_TONER_LEVEL, SnmpDefs.kOID_YELLOW_MAX_TONER_LEVEL);
                    }
                    catch (EapMpsBillingNoDataAddedException)
                    {
                    }

                    try
                    {
                        queryConsumStatManufactDate(yellowTonerConsumableInfo, SnmpDefs.kOID_YELLOW_CART_MANUFACTURE_DATE, ApplianceDefs.kCARTRIDGE_MANUFACTURE_DATE_ELEMENT, "kOID_YELLOW_CART_MANUFACTURE_DATE");
                    }
                    catch (EapMpsBillingNoDataAddedException)
                    {
                    }
                    try
                    {
                        QueryConsumableModelNumber(yellowTonerConsumableInfo, SnmpDefs.kOID_PRTMARKERSUPPLIESDESCRIP + "4", ApplianceDefs.kCARTRIDGE_MODEL_NUMBER_ELEMENT, "kOID_PRTMARKERSUPPLIESDESCRIP4");
                    }
                    catch (EapMpsBillingNoDataAddedException)
                    {
                    }

                    try
                    {
                        queryConsumStatCartSerialNum(yellowTonerConsumableInfo, SnmpDefs.kOID_YELLOW_CART_SERIAL_NUMBER, ApplianceDefs.kCARTRIDGE_SERIAL_NUMBER_ELEMENT, "kOID_YELLOW_CART_SERIAL_NUMBER");
                    }
                    catch (EapMpsBillingNoDataAddedException)
                    {
                    }
                    try
                    {
                        RetrieveCartridgeVerificationInfo(yellowTonerConsumableInfo, "4");
                    }
                    catch (EapMpsBillingNoDataAddedException)
                    {
                    }
                }
                catch (EapMpsBillingNoDataAddedException)
                {
                    // got exception == EapMpsBillingNoDataAddedException, let it fall through
                }
                // end of getting data for the yellow toner

                #region TrapTable_Toner

                //************  Getting MPS-Toner data from TrapTable. ****************************
                //   Note. Must be last operation for MPS-Toner...
                try
                {
                    // A synchronized Hashtable maps each supply index string to a one-element
                    // synchronized ArrayList holding that color's record. The trap-table helper
                    // receives all four colors in one structure.
                    Hashtable toneColorTable = Hashtable.Synchronized(new Hashtable());
                    ArrayList blackTonerArray = ArrayList.Synchronized(new ArrayList(1));
                    ArrayList cyanTonerArray = ArrayList.Synchronized(new ArrayList(1));
                    ArrayList magentaTonerArray = ArrayList.Synchronized(new ArrayList(1));
                    ArrayList yellowTonerArray = ArrayList.Synchronized(new ArrayList(1));

                    blackTonerArray.Add(blackTonerConsumableInfo);
                    cyanTonerArray.Add(cyanTonerConsumableInfo);
                    magentaTonerArray.Add(magentaTonerConsumableInfo);
                    yellowTonerArray.Add(yellowTonerConsumableInfo);
                    // The keys follow the same 1 to 4 indexes used for the per-color description
                    // and verification queries above.
                    toneColorTable["1"] = blackTonerArray;
                    toneColorTable["2"] = cyanTonerArray;
                    toneColorTable["3"] = magentaTonerArray;
                    toneColorTable["4"] = yellowTonerArray;

                    // The toner-low and toner-out alert constants are the two alert kinds passed
                    // to the trap-table query. This call runs after all per-color queries, as the
                    // note above requires.
                    queryTrapTable_Toner(toneColorTable, SnmpDefs.kALERT_TONER_LOW_12, SnmpDefs.kALERT_TONER_OUT_13);
                }
                catch (EapMpsBillingNoDataAddedException)
                {
                    // got exception == EapMpsBillingNoDataAddedException, let it fall through
                }
                #endregion TrapTable_Toner

                // A record is added when its have flag is set, or otherwise when the trap-table
                // pass left a control-panel state element on it. The additions come after that
                // pass so this check sees what it wrote, and the pile order stays black, cyan,
                // magenta, yellow.
                if (haveBlack)
                {
                    TonerInfoPile.addElement(blackTonerConsumableInfo);
                }
                else if (null != blackTonerConsumableInfo.getElement(ApplianceDefs.kTONERCONTROLPANELSTATE_ELEMENT))
                {
                    TonerInfoPile.addElement(blackTonerConsumableInfo);
                }

                if (haveCyan)
                {
                    TonerInfoPile.addElement(cyanTonerConsumableInfo);
                }
                else if (null != cyanTonerConsumableInfo.getElement(ApplianceDefs.kTONERCONTROLPANELSTATE_ELEMENT))
                {
                    TonerInfoPile.addElement(cyanTonerConsumableInfo);
                }

                if (haveMagenta)
                {
                    TonerInfoPile.addElement(magentaTonerConsumableInfo);
                }
                else if (null != magentaTonerConsumableInfo.getElement(ApplianceDefs.kTONERCONTROLPANELSTATE_ELEMENT))
                {
                    TonerInfoPile.addElement(magentaTonerConsumableInfo);
                }

                if (haveYellow)
                {
                    TonerInfoPile.addElement(yellowTonerConsumableInfo);
                }
                else if (null != yellowTonerConsumableInfo.getElement(ApplianceDefs.kTONERCONTROLPANELSTATE_ELEMENT))
                {
                    TonerInfoPile.addElement(yellowTonerConsumableInfo);
                }

                // Set only after all four colors are handled. Any exception other than
                // EapMpsBillingNoDataAddedException leaves it false, so a later call rebuilds the
                // toner pile.
                TonerInfosQueried = true;
            }
        }

        #endregion Toner Info

        #region Consumables

        /// <summary>
        /// Queries seven non-toner supplies at supply indexes 5 to 11: black, cyan, magenta and
        /// yellow drum, transfer, cleaning and fuser. Each supply has its own try, so one that
        /// fails is left out while the rest are still queried.
        /// </summary>
        protected internal override void DoConsumableQueries()
        {
            // once...
            if (false == ConsumablesQueried)
            {
                // A fresh pile is created; only supplies whose queries both complete are added to
                // it.
                ConsumablesPile = new Pile();

                // black drum...
                TrackedInfo drumConsumableInfo;
                try
                {
                    // The record is added to ConsumablesPile only if both the model-number and the
                    // level queries finish. A EapMpsBillingNoDataAddedException from either skips
                    // the add, so a drum with a model number but no level is not kept.
                    drumConsumableInfo = CreateConsumable(ApplianceDefs.kATTR_BLACK_DRUM);
                    QueryConsumableModelNumber(drumConsumableInfo, SnmpDefs.kOID_PRTMARKERSUPPLIESDESCRIP + "5", ApplianceDefs.kCONSUMABLE_MODEL_NUMBER_ELEMENT, "kOID_PRTMARKERSUPPLIESDESCRIP5");
                    // The level and max-capacity OIDs use the same index as the description, and
                    // the two literal names after them spell out those OIDs with the same suffix.
                    queryMaintenanceKitsCheckForNeg2(drumConsumableInfo, SnmpDefs.kOID_PRTMARKERSUPPLIESLEVEL + "5", SnmpDefs.kOID_PRTMARKERSUPPLIESMAXCAPACITY + "5", "kOID_PRTMARKERSUPPLIESLEVEL5", "kOID_PRTMARKERSUPPLIESMAXCAPACITY5");
                    ConsumablesPile.addElement(drumConsumableInfo);
                }
                catch (EapMpsBillingNoDataAddedException)
                {
                }

                // cyan drum...
                TrackedInfo cyanDrumConsumableInfo;
                try
                {
                    // Cyan drum at supply index 6, following the same create, model, level, add
                    // sequence.
                    cyanDrumConsumableInfo = CreateConsumable(ApplianceDefs.kATTR_CYAN_DRUM);
                    QueryConsumableModelNumber(cyanDrumConsumableInfo, SnmpDefs.kOID_PRTMARKERSUPPLIESDESCRIP + "6", ApplianceDefs.kCONSUMABLE_MODEL_NUMBER_ELEMENT, "kOID_PRTMARKERSUPPLIESDESCRIP6");
                    queryMaintenanceKitsCheckForNeg2(cyanDrumConsumableInfo, SnmpDefs.kOID_PRTMARKERSUPPLIESLEVEL + "6", SnmpDefs.kOID_PRTMARKERSUPPLIESMAXCAPACITY + "6", "kOID_PRTMARKERSUPPLIESLEVEL6", "kOID_PRTMARKERSUPPLIESMAXCAPACITY6");
                    ConsumablesPile.addElement(cyanDrumConsumableInfo);
                }
                catch (EapMpsBillingNoDataAddedException)
                {
                }

                // magenta drum...
                TrackedInfo magentaDrumConsumableInfo;
                try
                {
                    // Magenta drum at supply index 7.
                    magentaDrumConsumableInfo = CreateConsumable(ApplianceDefs.kATTR_MAGENTA_DRUM);
                    QueryConsumableModelNumber(magentaDrumConsumableInfo, SnmpDefs.kOID_PRTMARKERSUPPLIESDESCRIP + "7", ApplianceDefs.kCONSUMABLE_MODEL_NUMBER_ELEMENT, "kOID_PRTMARKERSUPPLIESDESCRIP7");
                    queryMaintenanceKitsCheckForNeg2(magentaDrumConsumableInfo, SnmpDefs.kOID_PRTMARKERSUPPLIESLEVEL + "7", SnmpDefs.kOID_PRTMARKERSUPPLIESMAXCAPACITY + "7", "kOID_PRTMARKERSUPPLIESLEVEL7", "kOID_PRTMARKERSUPPLIESMAXCAPACITY7");
                    ConsumablesPile.addElement(magentaDrumConsumableInfo);
                }
                catch (EapMpsBillingNoDataAddedException)
                {
                }

                // yellow drum...
                TrackedInfo yellowDrumConsumableInfo;
                try
                {
                    // Yellow drum at supply index 8.
                    yellowDrumConsumableInfo = CreateConsumable(ApplianceDefs.kATTR_YELLOW_DRUM);
                    QueryConsumableModelNumber(yellowDrumConsumableInfo, SnmpDefs.kOID_PRTMARKERSUPPLIESDESCRIP + "8", ApplianceDefs.kCONSUMABLE_MODEL_NUMBER_ELEMENT, "kOID_PRTMARKERSUPPLIESDESCRIP8");
                    queryMaintenanceKitsCheckForNeg2(yellowDrumConsumableInfo, SnmpDefs.kOID_PRTMARKERSUPPLIESLEVEL + "8", SnmpDefs.kOID_PRTMARKERSUPPLIESMAXCAPACITY + "8", "kOID_PRTMARKERSUPPLIESLEVEL8", "kOID_PRTMARKERSUPPLIESMAXCAPACITY8");
                    ConsumablesPile.addElement(yellowDrumConsumableInfo);
                }
                catch (EapMpsBillingNoDataAddedException)
                {
                }

                // transfer...
                TrackedInfo transferConsumableInfo;
                try
                {
                    // Transfer unit at supply index 9.
                    transferConsumableInfo = CreateConsumable(ApplianceDefs.kATTR_TRANSFER);
                    QueryConsumableModelNumber(transferConsumableInfo, SnmpDefs.kOID_PRTMARKERSUPPLIESDESCRIP + "9", ApplianceDefs.kCONSUMABLE_MODEL_NUMBER_ELEMENT, "kOID_PRTMARKERSUPPLIESDESCRIP9");
                    queryMaintenanceKitsCheckForNeg2(transferConsumableInfo, SnmpDefs.kOID_PRTMARKERSUPPLIESLEVEL + "9", SnmpDefs.kOID_PRTMARKERSUPPLIESMAXCAPACITY + "9", "kOID_PRTMARKERSUPPLIESLEVEL9", "kOID_PRTMARKERSUPPLIESMAXCAPACITY9");
                    ConsumablesPile.addElement(transferConsumableInfo);
                }
                catch (EapMpsBillingNoDataAddedException)
                {
                }

                // cleaning...
                TrackedInfo cleaningConsumableInfo;
                try
                {
                    // Cleaning unit at supply index 10. The two-digit suffix is appended as a
                    // string, just like the single-digit ones.
                    cleaningConsumableInfo = CreateConsumable(ApplianceDefs.kATTR_CLEANING);
                    QueryConsumableModelNumber(cleaningConsumableInfo, SnmpDefs.kOID_PRTMARKERSUPPLIESDESCRIP + "10", ApplianceDefs.kCONSUMABLE_MODEL_NUMBER_ELEMENT, "kOID_PRTMARKERSUPPLIESDESCRIP10");
                    queryMaintenanceKitsCheckForNeg2(cleaningConsumableInfo, SnmpDefs.kOID_PRTMARKERSUPPLIESLEVEL + "10", SnmpDefs.kOID_PRTMARKERSUPPLIESMAXCAPACITY + "10", "kOID_PRTMARKERSUPPLIESLEVEL10", "kOID_PRTMARKERSUPPLIESMAXCAPACITY10");
                    ConsumablesPile.addElement(cleaningConsumableInfo);
                }
                catch (EapMpsBillingNoDataAddedException)
                {
                }

                // fuser...
                TrackedInfo fuserConsumableInfo;
                try
                {
                    // Fuser at supply index 11, the highest supply index queried by this class.
                    fuserConsumableInfo = CreateConsumable(ApplianceDefs.kATTR_FUSER);
                    QueryConsumableModelNumber(fuserConsumableInfo, SnmpDefs.kOID_PRTMARKERSUPPLIESDESCRIP + "11", ApplianceDefs.kCONSUMABLE_MODEL_NUMBER_ELEMENT, "kOID_PRTMARKERSUPPLIESDESCRIP11");
                    queryMaintenanceKitsCheckForNeg2(fuserConsumableInfo, SnmpDefs.kOID_PRTMARKERSUPPLIESLEVEL + "11", SnmpDefs.kOID_PRTMARKERSUPPLIESMAXCAPACITY + "11", "kOID_PRTMARKERSUPPLIESLEVEL11", "kOID_PRTMARKERSUPPLIESMAXCAPACITY11");
                    ConsumablesPile.addElement(fuserConsumableInfo);
                }
                catch (EapMpsBillingNoDataAddedException)
                {
                }


                // only need to do this once...
                ConsumablesQueried = true;
            }
        }

        #endregion Consumables

        #region EIO Info

        /// <summary>
        /// EIO data comes from one inherited queryEioInfo call into a fresh pile, guarded once per
        /// object like the other hooks.
        /// </summary>
        protected internal override void DoEioInfoQueries()
        {
            // query only once
            if (false == EioInfoQueried)
            {
                EioInfoPile = new Pile();
                // queryEioInfo receives the whole pile, as the later page-count queries do, rather
                // than a prepared record.
                queryEioInfo(EioInfoPile);
                EioInfoQueried = true;
            }
        }

        #endregion EIO Info

#endregion IDevice interface implementation

        #region Implementation

        /// <summary>
        /// This runs from the constructor, so the trap-table OIDs are already in OidsListToQuery
        /// before SolvoZo sends any device request.
        /// </summary>
        private void PopulateListWithSnmpTableGetOids()
        {
            // Trap Table
            OidsListToQuery.AddRange(RetrieveOids.QueryTrapTableToner);
        }

        /// <summary>
        /// The combined, mono and color paper-size tables are built once in the constructor. They
        /// are passed to querySumMonoColorPaperSizeCounts in that argument order.
        /// </summary>
        readonly string[][] comboPaperSizes;
        readonly string[][] monoPaperSizes;
        readonly string[][] colorPaperSizes;

        #endregion Implementation
    }
}
