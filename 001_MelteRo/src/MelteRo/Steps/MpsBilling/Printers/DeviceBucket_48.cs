/*
 * Gathers billing data from one device model over SNMP: page counts, toner, other consumables and
 * EIO slot information, each built into its own Pile and exposed through the base class's
 * Do*Queries overrides. The constructor fills shared paper-size tables and appends trap-table OIDs
 * to OidsListToQuery before any query runs. Each Do*Queries method runs once, guarded by a Queried
 * flag that is set only after all its steps finish. Supply entries are addressed by index suffix,
 * with 1 to 4 for black, cyan, magenta and yellow toner and 5 to 7 for transfer, fuser and
 * document feeder kit, and those suffixes must stay in step across levels, descriptions,
 * verification and the trap lookup table.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using MelteRo.Steps.MpsBilling.Core;
using MelteRo.Steps.MpsBilling.Printers.Common;
using MelteRo.Steps.MpsBilling.Protocols;
using EapNetworkLib;

namespace MelteRo.Steps.MpsBilling.Printers
{
    /// <summary>
    /// Device-specific subclass of SolvoZo that supplies the OID indices and query order for this
    /// model, relying on the base class for the actual SNMP calls and record creation.
    /// </summary>
    public class DeviceBucket_48 : SolvoZo
    {
        /// <summary>
        /// Paper-size tables shared by every instance because the fields are static; each
        /// constructor call rebuilds and reassigns all three, so the latest construction's results
        /// are what every instance sees.
        /// </summary>
        private static string[][] comboPaperSizes, monoPaperSizes, colorPaperSizes;

        /// <summary>
        /// Builds the paper-size tables from the base class's OID lists before registering
        /// trap-table OIDs, so both are ready before any Do*Queries call.
        /// </summary>
        public DeviceBucket_48(NetLibDeviceCredentials credentials, DeviceAddress deviceAddress)
        : base(credentials, deviceAddress)
        {
            // Master list of paper-size attributes; the same list and order is passed to all three
            // BuildPaperSizeArray calls, so adding or reordering an entry changes the combined,
            // mono and color tables together.
            string[] fullSizeList = new string[]
                                        {
                                            ApplianceDefs.kATTR_EXEC_1,
                                            ApplianceDefs.kATTR_LETTER_2,
                                            ApplianceDefs.kATTR_LEGAL_3,
                                            ApplianceDefs.kATTR_85X13_10,
                                            ApplianceDefs.kATTR_55X85_15,
                                            ApplianceDefs.kATTR_16K_17,
                                            ApplianceDefs.kATTR_JEXEC_18,
                                            ApplianceDefs.kATTR_A5_25,
                                            ApplianceDefs.kATTR_A4_26,
                                            ApplianceDefs.kATTR_JISB5_45,
                                            ApplianceDefs.kATTR_JPOSTD_72,
                                            ApplianceDefs.kATTR_MONARCH_80,
                                            ApplianceDefs.kATTR_COM10_81,
                                            ApplianceDefs.kATTR_INTDL_90,
                                            ApplianceDefs.kATTR_INTC5_91,
                                            ApplianceDefs.kATTR_INTB5_100,
                                            ApplianceDefs.kATTR_CUSTOM_101,
                                            ApplianceDefs.kATTR_UNKNOWN_32767
                                        };

            // The combined table is built with 2 and the mono and color tables with 6; these
            // numbers are passed through unchanged to BuildPaperSizeArray, and the three results
            // are later handed to querySumMonoColorPaperSizeCounts together.
            comboPaperSizes = BuildPaperSizeArray(fullSizeList, CombinedTotalPaperSizeOids, 2);
            monoPaperSizes = BuildPaperSizeArray(fullSizeList, MonoPaperSizeOids, 6);
            colorPaperSizes = BuildPaperSizeArray(fullSizeList, ColorPaperSizeOids, 6);

            // Populate list of snmp table get OIDs
            PopulateListWithSnmpTableGetOids();
        }
        #region Query functions
        /// <summary>
        /// Builds three print page-count records (mono, color, all) and then lets the remaining
        /// query helpers add their records to the same PageCountsPile.
        /// </summary>
        protected internal override void DoPageCountQueries()
        {
            // When the flag is already set the existing pile is returned untouched; because the
            // flag is set only on the last step, an exception from any query leaves it false and
            // the next call discards the partial pile and starts over.
            if (!PageCountsQueried)
            {
                //Get application page counts data
                PageCountsPile = new Pile();
                TrackedInfo pageCountsInfo;
                // Both counts start at -1, and -1 is the value the total step tests for as "no
                // count"; they stay -1 unless the dimplex query helpers return something else.
                int nMono = -1;
                int nColor = -1;

                // create mono printer page count info
                pageCountsInfo =
                    CreatePageCounts(
                                    ApplianceDefs.kATTR_PRINT,
                                    ApplianceDefs.kATTR_MONOCHROME,
                                    ApplianceDefs.kATTR_TOTAL);

                // try to query the disk total with the native OID
                queryDiskTotalPageCount(pageCountsInfo, SnmpDefs.kOID_USAGE_PRINTER_MONO_TOTAL_CHARGE,
                                        "kOID_USAGE_PRINTER_MONO_TOTAL_CHARGE");

                // query mono dimplex page counts
                nMono = queryMonoDimplexPageCounts(pageCountsInfo);

                // The mono record is stored before pageCountsInfo is reused for the color record,
                // so each addElement stores a distinct record.
                PageCountsPile.addElement(pageCountsInfo);

                // create color printer page count info
                pageCountsInfo =
                    CreatePageCounts(
                                    ApplianceDefs.kATTR_PRINT,
                                    ApplianceDefs.kATTR_COLOR,
                                    ApplianceDefs.kATTR_TOTAL);

                // try to query the disk toal with the native OID
                queryDiskTotalPageCount(pageCountsInfo, SnmpDefs.kOID_USAGE_PRINTER_COLOR_TOTAL_CHARGE,
                                        "kOID_USAGE_PRINTER_COLOR_TOTAL_CHARGE");

                // query color dimplex page counts
                nColor = queryColorDimplexPageCounts(pageCountsInfo);

                // Color record stored second; the pile order is mono, color, then all-color total.
                PageCountsPile.addElement(pageCountsInfo);

                // create total device page count info
                pageCountsInfo =
                    CreatePageCounts(
                                    ApplianceDefs.kATTR_PRINT,
                                    ApplianceDefs.kATTR_ALL,
                                    ApplianceDefs.kATTR_TOTAL);

                // don't attempt to try a page total value from the "all color" marker
                queryDiskTotalPageCount(pageCountsInfo);

                // if incomplete aggregate the two dimplex numbers to get a new total
                if ((-1 != nMono) && (-1 != nColor))
                {
                    // Runs only when both counts differ from -1; for example with nMono 1200 and
                    // nColor -1 the call is skipped, and the all-color record holds only what
                    // queryDiskTotalPageCount stored.
                    addTotalDimplexPageCounts(pageCountsInfo, nMono, nColor);
                }

                // The three print records must be in the pile before the following helpers run,
                // since each of them receives the whole pile.
                PageCountsPile.addElement(pageCountsInfo);

                //Sum mono color paper size counts

                querySumMonoColorPaperSizeCounts(PageCountsPile, comboPaperSizes, monoPaperSizes, colorPaperSizes);

                // The helpers from here down each receive PageCountsPile and work on it directly;
                // none is wrapped in a try, so an exception from one stops the rest and leaves
                // PageCountsQueried false.
                queryMopyScanCounts(PageCountsPile);

                queryTotalCopyPrintedCount(PageCountsPile);

                queryCopyJobScanCount(PageCountsPile);

                queryDigitalSendCount(PageCountsPile);

                queryInFaxCounts(PageCountsPile);

                // Set last, so a fully completed pass is the only thing that marks page counts as
                // queried.
                PageCountsQueried = true;
            }
        }

        /// <summary>
        /// Fills four toner records, one per color, then runs the trap-table and cartridge-state
        /// queries against those same records before adding them to TonerInfoPile.
        /// </summary>
        protected internal override void DoTonerInfoQueries()
        {
            // Same run-once guard as the page counts; TonerInfosQueried is set only at the end of
            // the method.
            if (!TonerInfosQueried)
            {
                //Get toner data
                TonerInfoPile = new Pile();
                // The four records are created up front because the per-color regions, the trap
                // lookup table and the authentication calls all write into these same objects.
                TrackedInfo tonerInfo = CreateTonerInfo(ApplianceDefs.kATTR_BLACK);
                TrackedInfo tonerInfo2 = CreateTonerInfo(ApplianceDefs.kATTR_CYAN);
                TrackedInfo tonerInfo3 = CreateTonerInfo(ApplianceDefs.kATTR_MAGENTA);
                TrackedInfo tonerInfo4 = CreateTonerInfo(ApplianceDefs.kATTR_YELLOW);

                // One flag per color decides, at the end of the method, whether that color's
                // record is added to the pile.
                bool blackAdd = false, cyanAdd = false, magentaAdd = false, yellowAdd = false;

                #region Black Toner Attributes

                // Each color region follows the same pattern: set the flag, then run five queries,
                // each in its own try so that an EapMpsBillingNoDataAddedException from one query
                // does not stop the remaining ones for that color.
                try
                {

                    // Set before any query runs, so the flag holds even if every query in this
                    // region throws the no-data exception.
                    blackAdd = true;

                    // Any exception other than EapMpsBillingNoDataAddedException is not caught by
                    // these inner or outer handlers and leaves the method with TonerInfosQueried
                    // still false.
                    try
                    {
                        queryToner_Ink_Levels(tonerInfo, SnmpDefs.kOID_BLACK_TONER_LEVEL, SnmpDefs.kOID_BLACK_MAX_TONER_LEVEL);
                    }
                    catch (EapMpsBillingNoDataAddedException)
                    {
                    }

                    try
                    {
                        queryConsumStatManufactDate(tonerInfo, SnmpDefs.kOID_BLACK_CART_MANUFACTURE_DATE,
                                                    ApplianceDefs.kCARTRIDGE_MANUFACTURE_DATE_ELEMENT, "kOID_BLACK_CART_MANUFACTURE_DATE");
                    }
                    catch (EapMpsBillingNoDataAddedException)
                    {
                    }

                    try
                    {
                        QueryConsumableModelNumber(tonerInfo, SnmpDefs.kOID_PRTMARKERSUPPLIESDESCRIP + "1",
                                                    ApplianceDefs.kCARTRIDGE_MODEL_NUMBER_ELEMENT, "kOID_PRTMARKERSUPPLIESDESCRIP1");
                    }
                    catch (EapMpsBillingNoDataAddedException)
                    {
                    }

                    try
                    {
                        queryConsumStatCartSerialNum(tonerInfo, SnmpDefs.kOID_BLACK_CART_SERIAL_NUMBER,
                                        ApplianceDefs.kCARTRIDGE_SERIAL_NUMBER_ELEMENT, "kOID_BLACK_CART_SERIAL_NUMBER");
                    }
                    catch (EapMpsBillingNoDataAddedException)
                    {
                    }
                    try
                    {
                        // The string index passed here matches the supply-description suffix and
                        // the trap lookup key for the same color; black is "1" throughout.
                        RetrieveCartridgeVerificationInfo(tonerInfo, "1");
                    }
                    catch (EapMpsBillingNoDataAddedException)
                    {
                    }
                }
                catch (EapMpsBillingNoDataAddedException)
                {
                }

                #endregion

                #region Cyan Toner Attributes

                try
                {

                    cyanAdd = true;

                    try
                    {
                        queryToner_Ink_Levels(tonerInfo2, SnmpDefs.kOID_CYAN_TONER_LEVEL, SnmpDefs.kOID_CYAN_MAX_TONER_LEVEL);
                    }
                    catch (EapMpsBillingNoDataAddedException)
                    {
                    }
                    try
                    {
                        queryConsumStatManufactDate(tonerInfo2, SnmpDefs.kOID_CYAN_CART_MANUFACTURE_DATE,
                                                    ApplianceDefs.kCARTRIDGE_MANUFACTURE_DATE_ELEMENT, "kOID_CYAN_CART_MANUFACTURE_DATE");
                    }
                    catch (EapMpsBillingNoDataAddedException)
                    {
                    }
                    try
                    {
                        QueryConsumableModelNumber(tonerInfo2, SnmpDefs.kOID_PRTMARKERSUPPLIESDESCRIP + "2",
                                                    ApplianceDefs.kCARTRIDGE_MODEL_NUMBER_ELEMENT, "kOID_PRTMARKERSUPPLIESDESCRIP2");
                    }
                    catch (EapMpsBillingNoDataAddedException)
                    {
                    }

                    try
                    {
                        queryConsumStatCartSerialNum(tonerInfo2, SnmpDefs.kOID_CYAN_CART_SERIAL_NUMBER,
                                        ApplianceDefs.kCARTRIDGE_SERIAL_NUMBER_ELEMENT, "kOID_CYAN_CART_SERIAL_NUMBER");
                    }
                    catch (EapMpsBillingNoDataAddedException)
                    {
                    }
                    try
                    {
                        RetrieveCartridgeVerificationInfo(tonerInfo2, "2");
                    }
                    catch (EapMpsBillingNoDataAddedException)
                    {
                    }
                }
                catch (EapMpsBillingNoDataAddedException)
                {
                }

                #endregion

                #region Magenta Toner Attributes

                try
                {

                    magentaAdd = true;

                    try
                    {
                        queryToner_Ink_Levels(tonerInfo3, SnmpDefs.kOID_MAGENTA_TONER_LEVEL, SnmpDefs.kOID_MAGENTA_MAX_TONER_LEVEL);
                    }
                    catch (EapMpsBillingNoDataAddedException)
                    {
                    }
                    try
                    {
                        queryConsumStatManufactDate(tonerInfo3, SnmpDefs.kOID_MAGENTA_CART_MANUFACTURE_DATE,
                                                    ApplianceDefs.kCARTRIDGE_MANUFACTURE_DATE_ELEMENT, "kOID_MAGENTA_CART_MANUFACTURE_DATE");
                    }
                    catch (EapMpsBillingNoDataAddedException)
                    {
                    }
                    try
                    {
                        QueryConsumableModelNumber(tonerInfo3, SnmpDefs.kOID_PRTMARKERSUPPLIESDESCRIP + "3",
                                                    ApplianceDefs.kCARTRIDGE_MODEL_NUMBER_ELEMENT, "kOID_PRTMARKERSUPPLIESDESCRIP3");
                    }
                    catch (EapMpsBillingNoDataAddedException)
                    {
                    }

                    try
                    {
                        queryConsumStatCartSerialNum(tonerInfo3, SnmpDefs.kOID_MAGENTA_CART_SERIAL_NUMBER,
                                        ApplianceDefs.kCARTRIDGE_SERIAL_NUMBER_ELEMENT, "kOID_MAGENTA_CART_SERIAL_NUMBER");
                    }
                    catch (EapMpsBillingNoDataAddedException)
                    {
                    }
                    try
                    {
                        RetrieveCartridgeVerificationInfo(tonerInfo3, "3");
                    }
                    catch (EapMpsBillingNoDataAddedException)
                    {
                    }
                }
                catch (EapMpsBillingNoDataAddedException)
                {
                }

                #endregion

                #region Yellow Toner Attributes

                try
                {

                    yellowAdd = true;

                    try
                    {
                        queryToner_Ink_Levels(tonerInfo4, SnmpDefs.kOID_YELLOW_TONER_LEVEL, SnmpDefs.kOID_YELLOW_MAX_TONER_LEVEL);
                    }
                    catch (EapMpsBillingNoDataAddedException)
                    {
                    }
                    try
                    {
                        queryConsumStatManufactDate(tonerInfo4, SnmpDefs.kOID_YELLOW_CART_MANUFACTURE_DATE,
                                                    ApplianceDefs.kCARTRIDGE_MANUFACTURE_DATE_ELEMENT, "kOID_YELLOW_CART_MANUFACTURE_DATE");
                    }
                    catch (EapMpsBillingNoDataAddedException)
                    {
                    }
                    try
                    {
                        QueryConsumableModelNumber(tonerInfo4, SnmpDefs.kOID_PRTMARKERSUPPLIESDESCRIP + "4",
                                                    ApplianceDefs.kCARTRIDGE_MODEL_NUMBER_ELEMENT, "kOID_PRTMARKERSUPPLIESDESCRIP4");
                    }
                    catch (EapMpsBillingNoDataAddedException)
                    {
                    }

                    try
                    {
                        queryConsumStatCartSerialNum(tonerInfo4, SnmpDefs.kOID_YELLOW_CART_SERIAL_NUMBER,
                                        ApplianceDefs.kCARTRIDGE_SERIAL_NUMBER_ELEMENT, "kOID_YELLOW_CART_SERIAL_NUMBER");
                    }
                    catch (EapMpsBillingNoDataAddedException)
                    {
                    }
                    try
                    {
                        RetrieveCartridgeVerificationInfo(tonerInfo4, "4");
                    }
                    catch (EapMpsBillingNoDataAddedException)
                    {
                    }
                }
                catch (EapMpsBillingNoDataAddedException)
                {
                }

                #endregion

                #region Trap Table Attributes
                // Trap table and cartridge-state queries come after all per-color regions so they
                // add to records that already hold levels, dates, model and serial numbers.
                try
                {
                    // Keys are supply-index strings and values are single-element lists holding
                    // that color's TrackedInfo, so queryTrapTable_Toner can look up a record from
                    // an index.
                    Hashtable lookupTable = Hashtable.Synchronized(new Hashtable());

                    // Each list is created with capacity 1 because it holds exactly one record.
                    ArrayList blackPile = ArrayList.Synchronized(new ArrayList(1));
                    ArrayList cyanPile = ArrayList.Synchronized(new ArrayList(1));
                    ArrayList magentaPile = ArrayList.Synchronized(new ArrayList(1));
                    ArrayList yellowPile = ArrayList.Synchronized(new ArrayList(1));

                    blackPile.Add(tonerInfo);
                    cyanPile.Add(tonerInfo2);
                    magentaPile.Add(tonerInfo3);
                    yellowPile.Add(tonerInfo4);

                    // Keys must match the index suffixes used in the per-color regions; a mismatch
                    // would route alerts to the wrong color's record.
                    lookupTable["1"] = blackPile; // store black as "1"
                    lookupTable["2"] = cyanPile; // store cyan as "2"
                    lookupTable["3"] = magentaPile; // store magenta as "3"
                    lookupTable["4"] = yellowPile; // store yellow as "4"

                    // The two alert codes are passed as-is; an EapMpsBillingNoDataAddedException
                    // here skips the cartridge-state block below as well, since both sit in the
                    // same outer try.
                    queryTrapTable_Toner(lookupTable, SnmpDefs.kALERT_TONER_LOW_12, SnmpDefs.kALERT_TONER_OUT_13);

                    //Guard against error in any one of them
                    try
                    {
                        // All four state objects are read before any authentication runs, so an
                        // exception from any read means none of the four cartridges is
                        // authenticated.
                        sbyte[] consumableCurrentState1 = QueryBinaryObject(SnmpDefs.kOID_CONSUMABLE_CURRENT_STATE + "1.0",
                            "kOID_CONSUMABLE_CURRENT_STATE1.0");
                        sbyte[] consumableCurrentState2 = QueryBinaryObject(SnmpDefs.kOID_CONSUMABLE_CURRENT_STATE + "2.0",
                            "kOID_CONSUMABLE_CURRENT_STATE2.0");
                        sbyte[] consumableCurrentState3 = QueryBinaryObject(SnmpDefs.kOID_CONSUMABLE_CURRENT_STATE + "3.0",
                            "kOID_CONSUMABLE_CURRENT_STATE3.0");
                        sbyte[] consumableCurrentState4 = QueryBinaryObject(SnmpDefs.kOID_CONSUMABLE_CURRENT_STATE + "4.0",
                            "kOID_CONSUMABLE_CURRENT_STATE4.0");


                        // The byte array and its length are passed together; if a read returned
                        // null, the Length access throws, and the general catch below swallows
                        // that along with any other exception from this block.
                        authenticateCartridge(tonerInfo, consumableCurrentState1,
                                                consumableCurrentState1.Length, SnmpDefs.kZERO, SnmpDefs.kTHREE,
                                                SnmpDefs.kVALID_STATUS_MASK);

                        authenticateCartridge(tonerInfo2, consumableCurrentState2,
                                                consumableCurrentState2.Length, SnmpDefs.kZERO, SnmpDefs.kTHREE,
                                                SnmpDefs.kVALID_STATUS_MASK);

                        authenticateCartridge(tonerInfo3, consumableCurrentState3,
                                                consumableCurrentState3.Length, SnmpDefs.kZERO, SnmpDefs.kTHREE,
                                                SnmpDefs.kVALID_STATUS_MASK);

                        authenticateCartridge(tonerInfo4, consumableCurrentState4,
                                                consumableCurrentState4.Length, SnmpDefs.kZERO, SnmpDefs.kTHREE,
                                                SnmpDefs.kVALID_STATUS_MASK);
                    }
                    catch (Exception)
                    {
                    }
                }
                catch (EapMpsBillingNoDataAddedException)
                {
                }

                #endregion

                // A record is added when its flag is set, otherwise only if it already holds a
                // control-panel state element; the pile order is black, cyan, magenta, yellow.
                if (blackAdd)
                {
                    TonerInfoPile.addElement(tonerInfo);
                }
                else if (null != tonerInfo.getElement(ApplianceDefs.kTONERCONTROLPANELSTATE_ELEMENT))
                {
                    TonerInfoPile.addElement(tonerInfo);
                }

                if (cyanAdd)
                {
                    TonerInfoPile.addElement(tonerInfo2);
                }
                else if (null != tonerInfo2.getElement(ApplianceDefs.kTONERCONTROLPANELSTATE_ELEMENT))
                {
                    TonerInfoPile.addElement(tonerInfo2);
                }

                if (magentaAdd)
                {
                    TonerInfoPile.addElement(tonerInfo3);
                }
                else if (null != tonerInfo3.getElement(ApplianceDefs.kTONERCONTROLPANELSTATE_ELEMENT))
                {
                    TonerInfoPile.addElement(tonerInfo3);
                }

                if (yellowAdd)
                {
                    TonerInfoPile.addElement(tonerInfo4);
                }
                else if (null != tonerInfo4.getElement(ApplianceDefs.kTONERCONTROLPANELSTATE_ELEMENT))
                {
                    TonerInfoPile.addElement(tonerInfo4);
                }

                // Set only after every color has been handled, matching the run-once rule of the
                // other query methods.
                TonerInfosQueried = true;
            }
        }

        /// <summary>
        /// Builds up to three consumable records (transfer, fuser, document feeder kit) for supply
        /// indices 5, 6 and 7, following the four toner indices.
        /// </summary>
        protected internal override void DoConsumableQueries()
        {
            // Same run-once guard; ConsumablesQueried is set only after all three attempts.
            if (!ConsumablesQueried)
            {
                //Get Consumable data
                ConsumablesPile = new Pile();
                TrackedInfo consumableInfo;

                // Each consumable has one try around all its steps, unlike the toner regions, so a
                // no-data exception from the model-number or level query skips addElement and that
                // consumable is left out of the pile.
                try
                {
                    consumableInfo = CreateConsumable(ApplianceDefs.kATTR_TRANSFER);

                    // Transfer
                    QueryConsumableModelNumber(consumableInfo, SnmpDefs.kOID_PRTMARKERSUPPLIESDESCRIP + "5",
                                                ApplianceDefs.kCONSUMABLE_MODEL_NUMBER_ELEMENT, "kOID_PRTMARKERSUPPLIESDESCRIP5");

                    // Level and maximum-capacity OIDs share the same index suffix as the
                    // description OID above; all three must change together if the index changes.
                    queryMaintenanceKitsCheckForNeg2(consumableInfo, SnmpDefs.kOID_PRTMARKERSUPPLIESLEVEL + "5",
                                                 SnmpDefs.kOID_PRTMARKERSUPPLIESMAXCAPACITY + "5", "kOID_PRTMARKERSUPPLIESLEVEL5",
                                                 "kOID_PRTMARKERSUPPLIESMAXCAPACITY5");
                    // Added only when both queries above completed without the no-data exception.
                    ConsumablesPile.addElement(consumableInfo);

                }
                catch (EapMpsBillingNoDataAddedException)
                {
                }

                // Fuser uses index 6 and follows the same all-or-nothing pattern as the transfer
                // block.
                try
                {
                    consumableInfo = CreateConsumable(ApplianceDefs.kATTR_FUSER);

                    // Fuser
                    QueryConsumableModelNumber(consumableInfo, SnmpDefs.kOID_PRTMARKERSUPPLIESDESCRIP + "6",
                                                ApplianceDefs.kCONSUMABLE_MODEL_NUMBER_ELEMENT, "kOID_PRTMARKERSUPPLIESDESCRIP6");

                    queryMaintenanceKitsCheckForNeg2(consumableInfo, SnmpDefs.kOID_PRTMARKERSUPPLIESLEVEL + "6",
                                                 SnmpDefs.kOID_PRTMARKERSUPPLIESMAXCAPACITY + "6", "kOID_PRTMARKERSUPPLIESLEVEL6",
                                                 "kOID_PRTMARKERSUPPLIESMAXCAPACITY6");
                    ConsumablesPile.addElement(consumableInfo);

                }
                catch (EapMpsBillingNoDataAddedException)
                {
                }

                // Document feeder kit uses index 7; a failure here does not affect the transfer or
                // fuser records already added.
                try
                {

                    consumableInfo = CreateConsumable(ApplianceDefs.kATTR_DOC_FEEDER_KIT);

                    // Feeder Kit
                    QueryConsumableModelNumber(consumableInfo, SnmpDefs.kOID_PRTMARKERSUPPLIESDESCRIP + "7",
                                                ApplianceDefs.kCONSUMABLE_MODEL_NUMBER_ELEMENT, "kOID_PRTMARKERSUPPLIESDESCRIP7");

                    queryMaintenanceKitsCheckForNeg2(consumableInfo, SnmpDefs.kOID_PRTMARKERSUPPLIESLEVEL + "7",
                                                 SnmpDefs.kOID_PRTMARKERSUPPLIESMAXCAPACITY + "7", "kOID_PRTMARKERSUPPLIESLEVEL7",
                                                 "kOID_PRTMARKERSUPPLIESMAXCAPACITY7");

                    ConsumablesPile.addElement(consumableInfo);
                }
                catch (EapMpsBillingNoDataAddedException)
                {
                }

                // Reached even when all three consumables were skipped, so an empty pile is a
                // valid, final result.
                ConsumablesQueried = true;
            }
        }

        /// <summary>
        /// Builds EIO slot information into a fresh pile on the first call only.
        /// </summary>
        protected internal override void DoEioInfoQueries()
        {
            if (!EioInfoQueried)
            {
                //Get EIO Slot Info
                EioInfoPile = new Pile();
                // queryEioInfo receives the new, empty pile and fills it directly.
                queryEioInfo(EioInfoPile);

                EioInfoQueried = true;
            }
        }
        #endregion

        /// <summary>
        /// Called from the constructor so the trap-table OIDs are registered before any query
        /// method runs.
        /// </summary>
        private void PopulateListWithSnmpTableGetOids()
        {
            // Appends rather than replaces, so entries already in OidsListToQuery are kept and
            // these OIDs follow them.
            OidsListToQuery.AddRange(RetrieveOids.QueryTrapTableToner);
        }
    }
}
