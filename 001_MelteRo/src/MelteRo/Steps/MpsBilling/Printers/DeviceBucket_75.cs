/*
 * Collects billing data from one printer model through OID queries: page counts, toner cartridges,
 * the fuser and collection unit, and EIO information, each stored in its own Pile. The base class
 * SolvoZo supplies the query helpers, the Pile properties and the "queried" flags. Each
 * Do...Queries method fills its Pile once per instance and then sets its flag, so later calls
 * return at once. The three paper-size tables are static: the first constructor builds them and
 * all instances share them. PopulateListWithSnmpGetOids adds to OidsListToQuery the same OIDs the
 * query methods read, and it relies on those tables already being built.
 */
#region Using Directives

using MelteRo.Steps.MpsBilling.Core;
using MelteRo.Steps.MpsBilling.Printers.Common;
using MelteRo.Steps.MpsBilling.Protocols;
using EapNetworkLib;
using System;
using System.Collections.Generic;
using System.Linq;

#endregion

namespace MelteRo.Steps.MpsBilling.Printers
{
    /// <summary>
    /// Printer handler that layers model-specific OID choices on SolvoZo. It overrides the
    /// page-count, toner, consumable and EIO steps, and each step replaces its Pile the first time
    /// it runs.
    /// </summary>
    public class DeviceBucket_75 : SolvoZo
    {
        /// <summary>
        /// Static paper-size tables shared by every instance, built from the same paper names
        /// against three OID sets. The combined table feeds querySumMonoColorPaperSizeCounts
        /// together with the mono and color tables, and PopulateListWithSnmpGetOids reads all
        /// three.
        /// </summary>
        private static string[][] _comboPaperSizes;
        private static string[][] _monoPaperSizes;
        private static string[][] _colorPaperSizes;

        /// <summary>
        /// Builds the shared paper-size tables before the object is used, so the page-count and
        /// OID-list methods never see them null.
        /// </summary>
        public DeviceBucket_75(NetLibDeviceCredentials credentials, DeviceAddress deviceAddress) : base(credentials, deviceAddress)
        {
            createPaperSizeArray();
        }

        /// <summary>
        /// Fills the three static tables on the first construction only; later constructions find
        /// them already set and leave them alone.
        /// </summary>
        private void createPaperSizeArray()
        {
            lock (this)
            {
                // Only the mono table is tested, because all three tables are assigned together in
                // the block below. A null mono table therefore means none of them has been built
                // yet.
                if (_monoPaperSizes == null)
                {
                    // The paper names are passed in this order to every BuildPaperSizeArray call,
                    // so all three tables are built from one shared name list.
                    string[] allPaperNames = { ApplianceDefs.kATTR_EXEC_1,	ApplianceDefs.kATTR_LETTER_2,	ApplianceDefs.kATTR_LEGAL_3,	ApplianceDefs.kATTR_85X13_10,	ApplianceDefs.kATTR_55X85_15,
							 ApplianceDefs.kATTR_A6_24,	ApplianceDefs.kATTR_A5_25,	ApplianceDefs.kATTR_A4_26,	ApplianceDefs.kATTR_16K_195X270_34,	ApplianceDefs.kATTR_JISB6_44 
                                                                                                                ,	ApplianceDefs.kATTR_JISB5_45,	ApplianceDefs.kATTR_JPOSTD_72,	ApplianceDefs.kATTR_4X6_74,	ApplianceDefs.kATTR_5X8_75,	ApplianceDefs.kATTR_MONARCH_80	,
							 ApplianceDefs.kATTR_COM10_81,	ApplianceDefs.kATTR_INTDL_90,	ApplianceDefs.kATTR_INTC5_91,	ApplianceDefs.kATTR_INTC6_92,	ApplianceDefs.kATTR_INTB5_100	,	
							 ApplianceDefs.kATTR_CUSTOM_101,	ApplianceDefs.kATTR_ENV9_102,	ApplianceDefs.kATTR_UNKNOWN_32767  };

                    // The combined table is built with 2 and the mono and color tables with 6;
                    // these numbers are passed straight to BuildPaperSizeArray along with the
                    // matching OID set.
                    _comboPaperSizes = BuildPaperSizeArray(allPaperNames, CombinedTotalPaperSizeOids, 2);
                    _monoPaperSizes = BuildPaperSizeArray(allPaperNames, MonoPaperSizeOids, 6);
                    _colorPaperSizes = BuildPaperSizeArray(allPaperNames, ColorPaperSizeOids, 6);
                }
            }
        }

        /// <summary>
        ///     if Dimplex, then mono and color counts will come from dimplex OIDs
        ///     else, they will come from normal OIDs   
        /// </summary>
        protected internal override void DoPageCountQueries()
        {

            // Runs only the first time; later calls keep the existing PageCountsPile. The flag is
            // set at the end, so if an exception leaves this method early, the next call starts
            // over with a new Pile.
            if (!PageCountsQueried)
            {
                // A fresh Pile is created here so that counts from an earlier attempt that did not
                // finish are not mixed in.
                PageCountsPile = new Pile();
                // get mono pages from main printer usage page before checking dimplex usage pages

                TrackedInfo totalMonoElement = CreatePageCounts(ApplianceDefs.kATTR_PRINT,
                    ApplianceDefs.kATTR_MONOCHROME,
                    ApplianceDefs.kATTR_TOTAL);

                // Query Getting Total Pages
                queryDiskTotalPageCount(totalMonoElement, SnmpDefs.kOID_USAGE_PRINTER_MONO_TOTAL_CHARGE,
                    "kOID_USAGE_PRINTER_MONO_TOTAL_CHARGE");
                // Query Dimplex Mono Counts
                var monoDimplexPageCount = queryMonoDimplexPageCounts(totalMonoElement);
                // The mono total is added only after the dimplex query has had its chance to
                // change it, so the Pile holds the element in its final state.
                PageCountsPile.addElement(totalMonoElement);

                // get color pages from main printer usage page before checking dimplex usage pages
                TrackedInfo totalColorElement = CreatePageCounts(ApplianceDefs.kATTR_PRINT,
                    ApplianceDefs.kATTR_COLOR,
                    ApplianceDefs.kATTR_TOTAL);
                // Query Getting Total Pages
                queryDiskTotalPageCount(totalColorElement, SnmpDefs.kOID_USAGE_PRINTER_COLOR_TOTAL_CHARGE,
                    "kOID_USAGE_PRINTER_COLOR_TOTAL_CHARGE");
                // Query Dimplex Color Counts
                var colorDimplexPageCount = queryColorDimplexPageCounts(totalColorElement);
                // Same order as for mono: read the color total charge, run the dimplex query, then
                // add the element.
                PageCountsPile.addElement(totalColorElement);

                // get total pages from main printer usage page
                var totalPrintedElement = CreatePageCounts(ApplianceDefs.kATTR_PRINT, ApplianceDefs.kATTR_ALL,
                    ApplianceDefs.kATTR_TOTAL);
                // This call uses the overload without an explicit OID for the all-pages total,
                // unlike the mono and color calls above.
                queryDiskTotalPageCount(totalPrintedElement);
                // add dimplex counts to total
                if (-1 != monoDimplexPageCount && -1 != colorDimplexPageCount)
                {
                    // Adds the mono and color dimplex counts returned above to the all-pages
                    // element.
                    addTotalDimplexPageCounts(totalPrintedElement, monoDimplexPageCount, colorDimplexPageCount);
                }

                // The element is added after any dimplex adjustment, so the Pile holds the
                // adjusted total.
                PageCountsPile.addElement(totalPrintedElement);

                // query the combined paper sizes
                querySumMonoColorPaperSizeCounts(PageCountsPile, _comboPaperSizes, _monoPaperSizes, _colorPaperSizes);

                // get mopy summary info
                queryMopyScanCounts(PageCountsPile);

                //// Query Copy Counts
                queryTotalCopyPrintedCount(PageCountsPile);

                //// Query Get Copy Job Scan Count
                queryCopyJobScanCount(PageCountsPile);

                //// Query Digital Send Count
                queryDigitalSendCount(PageCountsPile);

                //// Query Get InFax Counts
                queryInFaxCounts(PageCountsPile);

                // Set only after every query above has returned without throwing.
                PageCountsQueried = true;
            }
        }

        /// <summary>
        /// Queries the four cartridges in the order black, cyan, magenta, yellow, then reads all
        /// four state values together. A cartridge is kept if its level query worked or if decoding
        /// its state left a control-panel state.
        /// </summary>
        protected internal override void DoTonerInfoQueries()
        {
            // Runs only once per instance. Any exception other than
            // EapMpsBillingNoDataAddedException escapes the per-field blocks below, leaves the
            // flag false and allows a retry.
            if (!TonerInfosQueried)
            {
                // A new Pile each time, so a retry does not keep elements from an attempt that did
                // not finish.
                TonerInfoPile = new Pile();

                // All four elements are created up front so the state decoding further down can
                // write into them even when their level queries failed.
                var tonerBlack = CreateTonerInfo(ApplianceDefs.kATTR_BLACK);
                var tonerCyan = CreateTonerInfo(ApplianceDefs.kATTR_CYAN);
                var tonerMagenta = CreateTonerInfo(ApplianceDefs.kATTR_MAGENTA);
                var tonerYellow = CreateTonerInfo(ApplianceDefs.kATTR_YELLOW);

                // **************** BLACK ************************

                var successBlack = false;
                // successBlack becomes true only if the level query returns normally. A missing
                // level (EapMpsBillingNoDataAddedException) leaves it false, and the element may
                // still be kept later through its control-panel state.
                try
                {
                    // Query for Black Toner Levels
                    queryToner_Ink_Levels(tonerBlack, SnmpDefs.kOID_BLACK_TONER_LEVEL, SnmpDefs.kOID_BLACK_MAX_TONER_LEVEL);
                    // This flag is the first of the two tests that decide at the end whether black
                    // goes into TonerInfoPile.
                    successBlack = true;
                }
                catch (EapMpsBillingNoDataAddedException)
                {
                }

                // Each field has its own try, so a missing manufacture date does not stop the
                // model-number, serial-number and verification queries that follow.
                try
                {
                    // Getting Black Consumbale Information Group 1
                    queryConsumStatManufactDate(tonerBlack,
                        SnmpDefs.kOID_BLACK_CART_MANUFACTURE_DATE, ApplianceDefs.kCARTRIDGE_MANUFACTURE_DATE_ELEMENT,
                        "kOID_BLACK_CART_MANUFACTURE_DATE");
                }
                catch (EapMpsBillingNoDataAddedException)
                {
                }

                // Query for Black Model Number
                try
                {
                    // The suffix "1" picks the black entry of the supplies description table.
                    // Cyan, magenta and yellow use "2", "3" and "4", the same indices passed to
                    // RetrieveCartridgeVerificationInfo.
                    QueryConsumableModelNumber(tonerBlack, SnmpDefs.kOID_PRTMARKERSUPPLIESDESCRIP + "1",
                        ApplianceDefs.kCARTRIDGE_MODEL_NUMBER_ELEMENT, "kOID_PRTMARKERSUPPLIESDESCRIP1");
                }
                catch (EapMpsBillingNoDataAddedException)
                {
                }

                // The serial number is read separately from the manufacture date, so either one
                // can be absent without losing the other.
                try
                {
                    // Getting Black Consumbale Information Group 1 - serial number
                    queryConsumStatCartSerialNum(tonerBlack,
                        SnmpDefs.kOID_BLACK_CART_SERIAL_NUMBER, ApplianceDefs.kCARTRIDGE_SERIAL_NUMBER_ELEMENT,
                        "kOID_BLACK_CART_SERIAL_NUMBER");
                }
                catch (EapMpsBillingNoDataAddedException)
                {
                }

                // The index "1" matches the one used for the black model number and the one queued
                // in PopulateListWithSnmpGetOids.
                try
                {
                    // Getting Black Cartridge Verification Info
                    RetrieveCartridgeVerificationInfo(tonerBlack, "1");
                }
                catch (EapMpsBillingNoDataAddedException)
                {
                }


                // **************** CYAN ************************

                var successCyan = false;
                // The cyan block repeats the black pattern with index "2"; successCyan follows the
                // same rule as successBlack.
                try
                {
                    // Query for Cyan Toker Levels
                    queryToner_Ink_Levels(tonerCyan, SnmpDefs.kOID_CYAN_TONER_LEVEL, SnmpDefs.kOID_CYAN_MAX_TONER_LEVEL);
                    successCyan = true;
                }
                catch (EapMpsBillingNoDataAddedException)
                {
                }

                // A failure here affects only the cyan manufacture date; the cyan level and flag
                // are already settled.
                try
                {
                    // Getting Cyan Consumbale Information Group 1
                    queryConsumStatManufactDate(tonerCyan,
                        SnmpDefs.kOID_CYAN_CART_MANUFACTURE_DATE, ApplianceDefs.kCARTRIDGE_MANUFACTURE_DATE_ELEMENT,
                        "kOID_CYAN_CART_MANUFACTURE_DATE");
                }
                catch (EapMpsBillingNoDataAddedException)
                {
                }

                // Query for Cyan Model Number
                try
                {
                    // Index "2" keeps the cyan model number in line with the cyan verification
                    // call below.
                    QueryConsumableModelNumber(tonerCyan, SnmpDefs.kOID_PRTMARKERSUPPLIESDESCRIP + "2",
                        ApplianceDefs.kCARTRIDGE_MODEL_NUMBER_ELEMENT, "kOID_PRTMARKERSUPPLIESDESCRIP2");
                }
                catch (EapMpsBillingNoDataAddedException)
                {
                }

                // As with black, a missing cyan serial number is caught and skipped.
                try
                {
                    // Getting Cyan Consumbale Information Group 1 - serial number
                    queryConsumStatCartSerialNum(tonerCyan,
                        SnmpDefs.kOID_CYAN_CART_SERIAL_NUMBER, ApplianceDefs.kCARTRIDGE_SERIAL_NUMBER_ELEMENT,
                        "kOID_CYAN_CART_SERIAL_NUMBER");
                }
                catch (EapMpsBillingNoDataAddedException)
                {
                }

                // Index "2" must match the description suffix and the list built in
                // PopulateListWithSnmpGetOids.
                try
                {
                    // Getting Cyan Cartridge Verification Info
                    RetrieveCartridgeVerificationInfo(tonerCyan, "2");
                }
                catch (EapMpsBillingNoDataAddedException)
                {
                }

                // **************** MAGENTA ************************

                var successMagenta = false;
                // The magenta block uses index "3" and sets successMagenta only when the level
                // query returns normally.
                try
                {
                    // Query for Magenta Toker Levels
                    queryToner_Ink_Levels(tonerMagenta, SnmpDefs.kOID_MAGENTA_TONER_LEVEL,
                        SnmpDefs.kOID_MAGENTA_MAX_TONER_LEVEL);
                    successMagenta = true;
                }
                catch (EapMpsBillingNoDataAddedException)
                {
                }

                // A missing magenta manufacture date is caught here and the rest of the magenta
                // queries still run.
                try
                {
                    // Getting Magenta Consumbale Information Group 1
                    queryConsumStatManufactDate(tonerMagenta,
                        SnmpDefs.kOID_MAGENTA_CART_MANUFACTURE_DATE,
                        ApplianceDefs.kCARTRIDGE_MANUFACTURE_DATE_ELEMENT,
                        "kOID_MAGENTA_CART_MANUFACTURE_DATE");
                }
                catch (EapMpsBillingNoDataAddedException)
                {
                }

                // Query for Magenta Model Number
                try
                {
                    // Index "3" links the magenta description entry to the magenta verification
                    // call below.
                    QueryConsumableModelNumber(tonerMagenta, SnmpDefs.kOID_PRTMARKERSUPPLIESDESCRIP + "3",
                        ApplianceDefs.kCARTRIDGE_MODEL_NUMBER_ELEMENT, "kOID_PRTMARKERSUPPLIESDESCRIP3");
                }
                catch (EapMpsBillingNoDataAddedException)
                {
                }


                // The serial-number query runs even if the model-number query failed.
                try
                {
                    // Getting Magenta Consumbale Information Group 1 - serial number
                    queryConsumStatCartSerialNum(tonerMagenta,
                        SnmpDefs.kOID_MAGENTA_CART_SERIAL_NUMBER, ApplianceDefs.kCARTRIDGE_SERIAL_NUMBER_ELEMENT,
                        "kOID_MAGENTA_CART_SERIAL_NUMBER");
                }
                catch (EapMpsBillingNoDataAddedException)
                {
                }

                // The magenta verification uses index "3", matching the OID list.
                try
                {
                    // Getting Magenta Cartridge Verification Info
                    RetrieveCartridgeVerificationInfo(tonerMagenta, "3");
                }
                catch (EapMpsBillingNoDataAddedException)
                {
                }

                // **************** YELLOW ************************

                var successYellow = false;
                // The yellow block uses index "4" and sets successYellow only when the level query
                // returns normally.
                try
                {
                    // Query for Yellow Toker Levels
                    queryToner_Ink_Levels(tonerYellow, SnmpDefs.kOID_YELLOW_TONER_LEVEL,
                        SnmpDefs.kOID_YELLOW_MAX_TONER_LEVEL);
                    successYellow = true;
                }
                catch (EapMpsBillingNoDataAddedException)
                {
                }

                // A missing yellow manufacture date is caught here, as for the other colors.
                try
                {
                    // Getting Yellow Consumbale Information Group 1
                    queryConsumStatManufactDate(tonerYellow,
                        SnmpDefs.kOID_YELLOW_CART_MANUFACTURE_DATE,
                        ApplianceDefs.kCARTRIDGE_MANUFACTURE_DATE_ELEMENT,
                        "kOID_YELLOW_CART_MANUFACTURE_DATE");
                }
                catch (EapMpsBillingNoDataAddedException)
                {
                }

                // Query for Yellow Model Number
                try
                {
                    // Index "4" is the last cartridge entry; the fuser and collection unit use "5"
                    // and "6".
                    QueryConsumableModelNumber(tonerYellow, SnmpDefs.kOID_PRTMARKERSUPPLIESDESCRIP + "4",
                        ApplianceDefs.kCARTRIDGE_MODEL_NUMBER_ELEMENT, "kOID_PRTMARKERSUPPLIESDESCRIP4");
                }
                catch (EapMpsBillingNoDataAddedException)
                {
                }

                // The yellow serial number is caught independently of the other yellow fields.
                try
                {
                    // Getting Yellow Consumbale Information Group 1 - serial number
                    queryConsumStatCartSerialNum(tonerYellow,
                        SnmpDefs.kOID_YELLOW_CART_SERIAL_NUMBER, ApplianceDefs.kCARTRIDGE_SERIAL_NUMBER_ELEMENT,
                        "kOID_YELLOW_CART_SERIAL_NUMBER");
                }
                catch (EapMpsBillingNoDataAddedException)
                {
                }

                // The yellow verification uses index "4", matching PopulateListWithSnmpGetOids.
                try
                {
                    // Getting Yellow Cartridge Verification Info
                    RetrieveCartridgeVerificationInfo(tonerYellow, "4");
                }
                catch (EapMpsBillingNoDataAddedException)
                {
                }

                // This one block catches every exception type. All four state values are fetched
                // before any of them is decoded, so a failure on any fetch skips decoding for all
                // four colors.
                try
                {
                    // The state OID takes the cartridge index plus ".0"; the same strings appear
                    // in bucketLevelOidsToQuery.
                    var tonerBlackCurrentState = QueryBinaryObject(
                        SnmpDefs.kOID_CONSUMABLE_CURRENT_STATE + "1.0", "kOID_CONSUMABLE_CURRENT_STATE1.0");

                    var tonerCyanCurrentState = QueryBinaryObject(
                        SnmpDefs.kOID_CONSUMABLE_CURRENT_STATE + "2.0", "kOID_CONSUMABLE_CURRENT_STATE2.0");

                    var tonerMagentaCurrentState = QueryBinaryObject(
                        SnmpDefs.kOID_CONSUMABLE_CURRENT_STATE + "3.0", "kOID_CONSUMABLE_CURRENT_STATE3.0");

                    var tonerYellowCurrentState = QueryBinaryObject(
                        SnmpDefs.kOID_CONSUMABLE_CURRENT_STATE + "4.0", "kOID_CONSUMABLE_CURRENT_STATE4.0");
                    // Each row holds a constant and a mask and is paired by position with the row
                    // of actions below. Both low rows map to kALERT_LOW and both out rows map to
                    // kALERT_OUT, so the two arrays must be reordered together.
                    sbyte[][] masksToCheck =
                            {
                                // configurable low
                                 new[] { (sbyte)SnmpDefs.kONE, SnmpDefs.kCONFIGURABLE_LOW_MASK }, 
                                 new[] { (sbyte)SnmpDefs.kTWO, SnmpDefs.kLOW_MASK }, 
                                 new[] { (sbyte)SnmpDefs.kTWO, SnmpDefs.kOUT_MASK }, 
                                 new[] { (sbyte)SnmpDefs.kTWO, SnmpDefs.kPASTOUT_MASK }, 
                            };

                    // Every action writes to kTONERCONTROLPANELSTATE_ELEMENT, the element the
                    // keep-or-drop checks at the end look for.
                    string[][] actions =
                           {
                                // configurable low
                                new[] { ApplianceDefs.kTONERCONTROLPANELSTATE_ELEMENT, SnmpDefs.kALERT_LOW }, 
                                // low
                                new[] { ApplianceDefs.kTONERCONTROLPANELSTATE_ELEMENT, SnmpDefs.kALERT_LOW }, 
                                // out
                                new[] { ApplianceDefs.kTONERCONTROLPANELSTATE_ELEMENT, SnmpDefs.kALERT_OUT }, 
                                // past out
                                new[] { ApplianceDefs.kTONERCONTROLPANELSTATE_ELEMENT, SnmpDefs.kALERT_OUT }, 
                            };

                    // Decoding runs only when authenticateCartridge returns true for that color's
                    // state bytes. It is given the byte length plus kZERO, kTHREE and
                    // kVALID_STATUS_MASK, the same arguments for all four colors.
                    if (authenticateCartridge(tonerBlack, tonerBlackCurrentState, tonerBlackCurrentState.Length,
                      SnmpDefs.kZERO, SnmpDefs.kTHREE, SnmpDefs.kVALID_STATUS_MASK))
                    {
                        // A control-panel state added here can keep black in the Pile even though
                        // its level query failed.
                        decodeByteResults_AddTextInfoElement(tonerBlack, tonerBlackCurrentState, masksToCheck, actions);
                    }

                    // Cyan is checked on its own, so a false result for black does not stop cyan
                    // from being decoded.
                    if (authenticateCartridge(tonerCyan, tonerCyanCurrentState, tonerCyanCurrentState.Length,
                       SnmpDefs.kZERO, SnmpDefs.kTHREE, SnmpDefs.kVALID_STATUS_MASK))
                    {
                        // Decodes cyan with the same mask and action tables as black.
                        decodeByteResults_AddTextInfoElement(tonerCyan, tonerCyanCurrentState, masksToCheck, actions);
                    }
                    // The magenta check is independent of the black and cyan results.
                    if (authenticateCartridge(tonerMagenta, tonerMagentaCurrentState, tonerMagentaCurrentState.Length,
                       SnmpDefs.kZERO, SnmpDefs.kTHREE, SnmpDefs.kVALID_STATUS_MASK))
                    {
                        // Decodes magenta with the shared tables.
                        decodeByteResults_AddTextInfoElement(tonerMagenta, tonerMagentaCurrentState, masksToCheck, actions);
                    }
                    // The yellow check is the last of the four and runs only if no exception was
                    // thrown earlier in the block.
                    if (authenticateCartridge(tonerYellow, tonerYellowCurrentState, tonerYellowCurrentState.Length,
                       SnmpDefs.kZERO, SnmpDefs.kTHREE, SnmpDefs.kVALID_STATUS_MASK))
                    {
                        // Decodes yellow with the shared tables.
                        decodeByteResults_AddTextInfoElement(tonerYellow, tonerYellowCurrentState, masksToCheck, actions);
                    }
                }
                catch (Exception)
                {
                }

                // Black is kept if its level was read, or failing that if decoding left a
                // control-panel state. For example, a missing level with a state of out still adds
                // black carrying just that state and any other fields that were read.
                if (successBlack)
                {
                    // Added once even when both conditions hold, because the else-if is not
                    // checked when the first test passes.
                    TonerInfoPile.addElement(tonerBlack);
                }
                else if (tonerBlack.getElement(ApplianceDefs.kTONERCONTROLPANELSTATE_ELEMENT) != null)
                {
                    // This path covers a cartridge whose level could not be read but whose state
                    // was decoded.
                    TonerInfoPile.addElement(tonerBlack);
                }

                // Cyan follows the same two-step rule as black.
                if (successCyan)
                {
                    // Added on a successful cyan level query.
                    TonerInfoPile.addElement(tonerCyan);
                }
                else if (tonerCyan.getElement(ApplianceDefs.kTONERCONTROLPANELSTATE_ELEMENT) != null)
                {
                    // Added because of the decoded cyan state alone.
                    TonerInfoPile.addElement(tonerCyan);
                }

                // Magenta follows the same rule.
                if (successMagenta)
                {
                    // Added on a successful magenta level query.
                    TonerInfoPile.addElement(tonerMagenta);
                }
                else if (tonerMagenta.getElement(ApplianceDefs.kTONERCONTROLPANELSTATE_ELEMENT) != null)
                {
                    // Added because of the decoded magenta state alone.
                    TonerInfoPile.addElement(tonerMagenta);
                }

                // Yellow follows the same rule.
                if (successYellow)
                {
                    // Added on a successful yellow level query.
                    TonerInfoPile.addElement(tonerYellow);
                }
                else if (tonerYellow.getElement(ApplianceDefs.kTONERCONTROLPANELSTATE_ELEMENT) != null)
                {
                    // Added because of the decoded yellow state alone.
                    TonerInfoPile.addElement(tonerYellow);
                }

                // Set only after all four cartridges have been judged for inclusion.
                TonerInfosQueried = true;
            }
        }

        /// <summary>
        ///     will always attempt to add the fuser kit and the collection unit
        /// </summary>
        protected internal override void DoConsumableQueries()
        {
            // Handles two consumables in turn, the fuser kit and then the collection unit. Each is
            // added only if the one shared success flag is true after its queries.
            if (!ConsumablesQueried)
            {
                // One flag serves both consumables; it is set back to false before the collection
                // unit is handled.
                var success = false;
                // Replaced on every first run so that no elements carry over.
                ConsumablesPile = new Pile();

                // Only two state checks are used here, low and out, unlike the four used for
                // toner.
                sbyte[][] masksToCheck =
                            {
                                 new[] { (sbyte)SnmpDefs.kTWO, SnmpDefs.kLOW_MASK }, 
                                 new[] { (sbyte)SnmpDefs.kTWO, SnmpDefs.kOUT_MASK }

                            };

                // Both actions write kMAINTENANCEKIT_CONTROLPANELSTATE_ELEMENT, which the checks
                // below read.
                string[][] actions =
                           {
                               // low
                               new[] { ApplianceDefs.kMAINTENANCEKIT_CONTROLPANELSTATE_ELEMENT, SnmpDefs.kALERT_LOW },
                              // out
                                new[] { ApplianceDefs.kMAINTENANCEKIT_CONTROLPANELSTATE_ELEMENT, SnmpDefs.kALERT_OUT } 
                        
                             };
                //*** FUSER KIT ***
                var fuserElement = CreateConsumable(ApplianceDefs.kATTR_FUSER);
                // Catches every exception type, so a failed fuser level query does not stop the
                // fuser state query that follows.
                try
                {
                    // Reads the fuser level and capacity from supplies entry "5" through the
                    // helper named for checking -2.
                    queryMaintenanceKitsCheckForNeg2(fuserElement,
                        SnmpDefs.kOID_PRTMARKERSUPPLIESLEVEL + "5",
                        SnmpDefs.kOID_PRTMARKERSUPPLIESMAXCAPACITY + "5",
                        "kOID_PRTMARKERSUPPLIESLEVEL5", "kOID_PRTMARKERSUPPLIESMAXCAPACITY5");
                    // Set before the model-number query, so a later model-number failure still
                    // keeps the fuser element.
                    success = true;

                    // Reads the fuser model number from description entry "5".
                    QueryConsumableModelNumber(fuserElement, SnmpDefs.kOID_PRTMARKERSUPPLIESDESCRIP + "5",
                        ApplianceDefs.kCONSUMABLE_MODEL_NUMBER_ELEMENT, "kOID_PRTMARKERSUPPLIESDESCRIP5");
                }
                catch (Exception)
                {
                    // Could not query the maintenance kit stuff
                }

                // Runs even when the level query failed, giving the fuser a second way to be
                // added.
                try
                {
                   // Reads the fuser state from entry "5.0", which is also listed in
                   // bucketLevelOidsToQuery.
                   var currentState= QueryBinaryObject(SnmpDefs.kOID_CONSUMABLE_CURRENT_STATE + "5.0",
                        "kOID_CONSUMABLE_CURRENT_STATE5.0");

                    // Writes a control-panel state into the fuser element only when a low or out
                    // check matches.
                    decodeByteResults_AddTextInfoElement(fuserElement, currentState, masksToCheck, actions);

                    // A decoded state is enough to keep the fuser even without level data.
                    if (fuserElement.getElement(ApplianceDefs.kMAINTENANCEKIT_CONTROLPANELSTATE_ELEMENT) != null)
                    {
                        // Setting the flag again does no harm when the level query already
                        // succeeded.
                        success = true;
                    }
                }
                catch (Exception)
                {
                }

                // Neither the level query nor the state decoding succeeded, so the fuser is not
                // added.
                if (success)
                {
                    // Adds the fuser element to ConsumablesPile.
                    ConsumablesPile.addElement(fuserElement);
                }

                //*** CUU ***
                success = false;
                // The collection unit reads supplies entry "6" and has no level query, only its
                // state and its model number.
                var element = CreateConsumable(ApplianceDefs.kATTR_COLLECTION_UNIT);
                // Catches every exception type. If the state query throws, success stays false and
                // the element is left out.
                try
                {
                    // Reads the collection unit state from entry "6.0".
                    var currentState = QueryBinaryObject(SnmpDefs.kOID_CONSUMABLE_CURRENT_STATE + "6.0",
                        "kOID_CONSUMABLE_CURRENT_STATE6.0");

                    // Uses the same low/out tables as the fuser.
                    decodeByteResults_AddTextInfoElement(element, currentState, masksToCheck, actions);

                    // No decoded state means neither check matched, so the unit is reported as
                    // kALERT_OK.
                    if (element.getElement(ApplianceDefs.kMAINTENANCEKIT_CONTROLPANELSTATE_ELEMENT) == null)
                    {
                        // Records the OK status under kMAINTENANCE_KIT_ELEMENT, which is a
                        // separate element from the control-panel state.
                        AddTextInfo(element, ApplianceDefs.kMAINTENANCE_KIT_ELEMENT, SnmpDefs.kALERT_OK);
                        // An OK unit is always kept.
                        success = true;
                    }
                    else
                    {
                        // we don't support the 2-level status. 
                        TrackedInfo status = element.getElement(ApplianceDefs.kMAINTENANCEKIT_CONTROLPANELSTATE_ELEMENT);
                        // A decoded state is copied into kMAINTENANCE_KIT_ELEMENT only when it is
                        // exactly kALERT_LOW or kALERT_OUT.
                        string statusValue = status.Value;

                        // A null value adds nothing, but the flag at the end of this try still
                        // decides whether the element is kept.
                        if (statusValue != null)
                        {
                            // Compares ordinally, so only an exact match with one of the two alert
                            // strings counts.
                            if (string.CompareOrdinal(statusValue, SnmpDefs.kALERT_OUT) == 0 ||
                                string.CompareOrdinal(statusValue, SnmpDefs.kALERT_LOW) == 0)
                            {
                                // Copies the decoded alert into the maintenance-kit element.
                                AddTextInfo(element, ApplianceDefs.kMAINTENANCE_KIT_ELEMENT, statusValue);
                                // This early set matters only if the model-number query below
                                // throws.
                                success = true;
                            }
                        }
                    }

                    // Reads the collection unit model number from description entry "6".
                    QueryConsumableModelNumber(element, SnmpDefs.kOID_PRTMARKERSUPPLIESDESCRIP + "6",
                        ApplianceDefs.kCONSUMABLE_MODEL_NUMBER_ELEMENT, "kOID_PRTMARKERSUPPLIESDESCRIP6");
                    // Reaching this line keeps the unit whatever the branch above did. The flag
                    // stays false only if the state query throws, or if the model-number query
                    // throws after a state that was neither low nor out.
                    success = true;
                }
                catch (Exception)
                {
                    // Could not query the maintenance kit stuff
                }

                // Adds the collection unit when the flag survived the try block.
                if (success)
                {
                    // Adds the collection unit element to ConsumablesPile.
                    ConsumablesPile.addElement(element);
                }

                // Set after both consumables have been handled.
                ConsumablesQueried = true;
            }
        }

        /// <summary>
        /// Hands all EIO work to queryEioInfo and adds no model-specific OIDs.
        /// </summary>
        protected internal override void DoEioInfoQueries()
        {
            // Runs once per instance, the same way the other steps do.
            if (!EioInfoQueried)
            {
                // Replaced on the first run, before queryEioInfo fills it.
                EioInfoPile = new Pile();
                // Fills the EIO Pile using the base class query.
                queryEioInfo(EioInfoPile);
                // Set only after queryEioInfo has returned.
                EioInfoQueried = true;
            }
        }

        /// <summary>
        /// Adds to OidsListToQuery every OID the query steps above read. The local OIDs are wrapped
        /// as SnmpGet pairs, and the rest come from RetrieveOids. The paper-size OIDs are built
        /// from the static tables, so the constructor must have filled them first.
        /// </summary>
        private void PopulateListWithSnmpGetOids()
        {
            // Each local OID is paired with SnmpGetOperationType.SnmpGet before being added.
            OidsListToQuery.AddRange(bucketLevelOidsToQuery.Select(x => Tuple.Create(SnmpGetOperationType.SnmpGet, x)));
            OidsListToQuery.AddRange(RetrieveOids.QueryMonoDimplexPageCountsOids);
            OidsListToQuery.AddRange(RetrieveOids.QueryColorDimplexPageCountsOids);
            OidsListToQuery.AddRange(RetrieveOids.QueryDiskTotalPageCountOids);
            // Gets the paper-size OIDs from the same three tables and the same paper counter
            // constants the page-count step uses.
            OidsListToQuery.AddRange(RetrieveOids.QuerySumMonoColorPaperSizeCountsOids(_comboPaperSizes, _monoPaperSizes, _colorPaperSizes,
                KPaperTotalCharge, KPaperSimplexUnit, KPaperSimplexCount, KPaperDuplexUnit, KPaperDuplexCount));
            // Adds the OIDs for the mopy scan counts read in DoPageCountQueries.
            OidsListToQuery.AddRange(RetrieveOids.QueryMopyScanCountsOids);
            OidsListToQuery.AddRange(RetrieveOids.QueryTotalCopyPrintedCountOids);
            OidsListToQuery.AddRange(RetrieveOids.QueryCopyJobScanCountOids);
            OidsListToQuery.AddRange(RetrieveOids.QueryDigitalSendCountOids);
            OidsListToQuery.AddRange(RetrieveOids.QueryInFaxCountsOids);
            // The indices "1" to "4" here match the cartridge indices passed to
            // RetrieveCartridgeVerificationInfo in DoTonerInfoQueries.
            OidsListToQuery.AddRange(RetrieveOids.RetrieveCartridgeVerificationInfoOids("1"));
            OidsListToQuery.AddRange(RetrieveOids.RetrieveCartridgeVerificationInfoOids("2"));
            OidsListToQuery.AddRange(RetrieveOids.RetrieveCartridgeVerificationInfoOids("3"));
            OidsListToQuery.AddRange(RetrieveOids.RetrieveCartridgeVerificationInfoOids("4"));
            // Adds the EIO OIDs last, matching the EIO step.
            OidsListToQuery.AddRange(RetrieveOids.QueryEioInfoOids());
        }

        #region Private Properties

        /// <summary>
        /// Lists the OIDs that this class builds itself: the two total-charge OIDs, the cartridge
        /// fields, the state entries "1.0" to "6.0", and supplies entries "5" and "6". When a
        /// direct query is added to or removed from the steps above, its OID should be added to or
        /// removed from this list too.
        /// </summary>
        private static readonly string[] bucketLevelOidsToQuery =
        {
            SnmpDefs.kOID_USAGE_PRINTER_MONO_TOTAL_CHARGE,
            SnmpDefs.kOID_USAGE_PRINTER_COLOR_TOTAL_CHARGE,
            SnmpDefs.kOID_BLACK_TONER_LEVEL,
            SnmpDefs.kOID_BLACK_MAX_TONER_LEVEL,
            SnmpDefs.kOID_BLACK_CART_MANUFACTURE_DATE,
            SnmpDefs.kOID_PRTMARKERSUPPLIESDESCRIP + "1",
            SnmpDefs.kOID_BLACK_CART_SERIAL_NUMBER,
            SnmpDefs.kOID_CYAN_TONER_LEVEL,
            SnmpDefs.kOID_CYAN_MAX_TONER_LEVEL,
            SnmpDefs.kOID_CYAN_CART_MANUFACTURE_DATE,
            SnmpDefs.kOID_PRTMARKERSUPPLIESDESCRIP + "2",
            SnmpDefs.kOID_CYAN_CART_SERIAL_NUMBER,
            SnmpDefs.kOID_MAGENTA_TONER_LEVEL,
            SnmpDefs.kOID_MAGENTA_MAX_TONER_LEVEL,
            SnmpDefs.kOID_MAGENTA_CART_MANUFACTURE_DATE,
            SnmpDefs.kOID_PRTMARKERSUPPLIESDESCRIP + "3",
            SnmpDefs.kOID_MAGENTA_CART_SERIAL_NUMBER,
            SnmpDefs.kOID_YELLOW_TONER_LEVEL,
            SnmpDefs.kOID_YELLOW_MAX_TONER_LEVEL,
            SnmpDefs.kOID_YELLOW_CART_MANUFACTURE_DATE,
            SnmpDefs.kOID_PRTMARKERSUPPLIESDESCRIP + "4",
            SnmpDefs.kOID_YELLOW_CART_SERIAL_NUMBER,
            SnmpDefs.kOID_CONSUMABLE_CURRENT_STATE + "1.0",
            SnmpDefs.kOID_CONSUMABLE_CURRENT_STATE + "2.0",
            SnmpDefs.kOID_CONSUMABLE_CURRENT_STATE + "3.0",
            SnmpDefs.kOID_CONSUMABLE_CURRENT_STATE + "4.0",
            SnmpDefs.kOID_PRTMARKERSUPPLIESLEVEL + "5",
            SnmpDefs.kOID_PRTMARKERSUPPLIESMAXCAPACITY + "5",
            SnmpDefs.kOID_PRTMARKERSUPPLIESDESCRIP + "5",
            SnmpDefs.kOID_CONSUMABLE_CURRENT_STATE + "5.0",
            SnmpDefs.kOID_CONSUMABLE_CURRENT_STATE + "6.0",
            SnmpDefs.kOID_PRTMARKERSUPPLIESDESCRIP + "6"
        };

        #endregion
    }
}
