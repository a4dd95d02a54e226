/*
 * Builds the billing data for two device types, each as a subclass of SolvoZo that fills the base
 * class's piles of page counts, toner entries, consumables and EIO data over SNMP. Each Do*Queries
 * method runs once: it checks its Queried flag, builds a fresh Pile, fills it through base-class
 * query helpers, and sets the flag only at the end. DeviceBucket_26 prepares paper-size tables in
 * its constructor and reads them while it gathers page counts. Its toner pass fills four colour
 * entries one query at a time, then runs one trap-table query over all four before any entry is
 * added to the pile. DeviceBucket_27 reads only black toner and a smaller set of page counts.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using MelteRo.Steps.MpsBilling.Core;
using MelteRo.Steps.MpsBilling.Printers;
using MelteRo.Steps.MpsBilling.Printers.Common;
using MelteRo.Steps.MpsBilling.Protocols;
using EapNetworkLib;

namespace MelteRo.Steps.MpsBilling.Printers
{
    /// <summary>
    /// Colour device with four toner entries and seven drum, transfer, cleaning and fuser
    /// consumables, each read by its own supplies-table index. Mono, colour and combined page
    /// counts are followed by per-paper-size counts.
    /// </summary>
    public class DeviceBucket_26 : SolvoZo
    {
        /// <summary>
        /// The three jagged arrays are built once in the constructor from the same paper-size name
        /// list and are only read later, by querySumMonoColorPaperSizeCounts.
        /// </summary>
        private readonly string[][] comboPaperSizes;
        private readonly string[][] monoPaperSizes;
        private readonly string[][] colorPaperSizes;

        /// <summary>
        /// Builds the paper-size tables first and then adds the trap-table OIDs, so both are ready
        /// before any Do*Queries method runs.
        /// </summary>
        public DeviceBucket_26(NetLibDeviceCredentials credentials, DeviceAddress deviceAddress) : base(credentials, deviceAddress)
        {
            // Twenty-four paper-size names. The same array goes into all three BuildPaperSizeArray
            // calls, so the combined, mono and colour tables share one set of names and one order.
            var paperSizeNames = new[]
            {
                ApplianceDefs.kATTR_EXEC_1,
                ApplianceDefs.kATTR_LETTER_2,
                ApplianceDefs.kATTR_LEGAL_3,
                ApplianceDefs.kATTR_85X13_10,
                ApplianceDefs.kATTR_11X17_11,
                ApplianceDefs.kATTR_16K_17,
                ApplianceDefs.kATTR_JEXEC_18,
                ApplianceDefs.kATTR_8K_19,
                ApplianceDefs.kATTR_A5_25,
                ApplianceDefs.kATTR_A4_26,
                ApplianceDefs.kATTR_A3_27,
                ApplianceDefs.kATTR_JISB5_45,
                ApplianceDefs.kATTR_JISB4_46,
                ApplianceDefs.kATTR_ISOB5_65,
                ApplianceDefs.kATTR_JPOSTD_72,
                ApplianceDefs.kATTR_MONARCH_80,
                ApplianceDefs.kATTR_COM10_81,
                ApplianceDefs.kATTR_INTDL_90,
                ApplianceDefs.kATTR_INTC5_91,
                ApplianceDefs.kATTR_INTB5_100,
                ApplianceDefs.kATTR_CUSTOM_101,
                ApplianceDefs.kATTR_LETTER_R_258,
                ApplianceDefs.kATTR_A4_R_282,
                ApplianceDefs.kATTR_UNKNOWN_32767,
            };

            // Each name list is paired with a different OID set from the base class. The combined
            // table is built with 2 as its last argument; the mono and colour tables use 6.
            comboPaperSizes = DeviceTemplate.BuildPaperSizeArray(paperSizeNames, CombinedTotalPaperSizeOids, 2);
            monoPaperSizes = DeviceTemplate.BuildPaperSizeArray(paperSizeNames, MonoPaperSizeOids, 6);
            colorPaperSizes = DeviceTemplate.BuildPaperSizeArray(paperSizeNames, ColorPaperSizeOids, 6);
            // Appends the toner trap-table OID set to OidsListToQuery. That list is not declared
            // here, so each instance adds to a list it does not own.
            PopulateListWithSnmpTableGetOids();
        }

        /// <summary>
        /// Adds three entries to PageCountsPile, in the order mono, colour, combined, and then adds
        /// per-paper-size counts built from the three tables.
        /// </summary>
        protected internal override void DoPageCountQueries()
        {

            // The flag is set only after every step has finished. If an exception other than the
            // no-data one escapes, the next call starts over with a new pile.
            if (!PageCountsQueried)
            {
                // Replaces any earlier pile, so entries from an unfinished earlier run are
                // dropped.
                PageCountsPile = new Pile();

                TrackedInfo aInfo = CreatePageCounts(ApplianceDefs.kATTR_PRINT, ApplianceDefs.kATTR_MONOCHROME,
                    ApplianceDefs.kATTR_TOTAL);
                
                // The string after the OID is its constant's name, passed along with the OID. The
                // combined query below passes no OID.
                queryDiskTotalPageCount(aInfo, SnmpDefs.kOID_USAGE_PRINTER_MONO_TOTAL_CHARGE,
                    "kOID_USAGE_PRINTER_MONO_TOTAL_CHARGE");
               
                // The mono and colour duplex helpers return -1 as a marker. Their results are kept
                // for the combined entry and are not written here.
                int monoTotalDimplexPages = queryMonoDimplexPageCounts(aInfo); 
                PageCountsPile.addElement(aInfo);

                aInfo = CreatePageCounts(ApplianceDefs.kATTR_PRINT, ApplianceDefs.kATTR_COLOR, ApplianceDefs.kATTR_TOTAL);

                queryDiskTotalPageCount(aInfo, SnmpDefs.kOID_USAGE_PRINTER_COLOR_TOTAL_CHARGE,
                    "kOID_USAGE_PRINTER_COLOR_TOTAL_CHARGE");
                
                int colorTotalDimplexPages = queryColorDimplexPageCounts(aInfo);
                PageCountsPile.addElement(aInfo);

                aInfo = CreatePageCounts(ApplianceDefs.kATTR_PRINT, ApplianceDefs.kATTR_ALL,
                    ApplianceDefs.kATTR_TOTAL);

                queryDiskTotalPageCount(aInfo);

                // Duplex totals go on the combined entry only when both halves are known. For
                // example, mono 120 and colour -1 adds nothing, while mono 120 and colour 40
                // passes both numbers to addTotalDimplexPageCounts.
                if (-1 != monoTotalDimplexPages && -1 != colorTotalDimplexPages)
                {
                    addTotalDimplexPageCounts(aInfo, monoTotalDimplexPages, colorTotalDimplexPages);
                }

                PageCountsPile.addElement(aInfo);

                // Called only after the pile holds its three entries, with the combined, mono and
                // colour paper-size tables in that order.
                querySumMonoColorPaperSizeCounts(PageCountsPile, comboPaperSizes, monoPaperSizes, colorPaperSizes);

                // Set only after all page-count queries have returned.
                PageCountsQueried = true;
            }
        }


        /// <summary>
        /// Fills one TrackedInfo per colour through five per-colour queries, runs one trap-table
        /// query over all four, and then adds them to TonerInfoPile in the order black, cyan,
        /// magenta, yellow.
        /// </summary>
        protected internal override void DoTonerInfoQueries()
        {

            // Repeat calls return without querying until TonerInfosQueried is cleared elsewhere.
            if (!TonerInfosQueried)
            {
                TonerInfoPile = new Pile();

                // The four entries are created up front because the trap-table step needs all of
                // them, even when their own queries added nothing.
                TrackedInfo tKBIO = CreateTonerInfo(ApplianceDefs.kATTR_BLACK);
                TrackedInfo tKC = CreateTonerInfo(ApplianceDefs.kATTR_CYAN);
                TrackedInfo tKM = CreateTonerInfo(ApplianceDefs.kATTR_MAGENTA);
                TrackedInfo tKY = CreateTonerInfo(ApplianceDefs.kATTR_YELLOW);

                // Template items for attributes

                bool addInfo0 = false;

                // Black toner block. The same pattern repeats for cyan, magenta and yellow, with
                // index "2", "3" and "4".
                try
                {
                    // The flag is set before any query runs. Each query below catches its own
                    // no-data exception, so the black entry stays marked for adding even if none
                    // of the five queries adds data.
                    addInfo0 = true;

                    // Each query has its own try so that a no-data result from one does not skip
                    // the ones after it, such as the serial number after a failed level read.
                    try
                    {
                        queryToner_Ink_Levels(tKBIO, SnmpDefs.kOID_BLACK_TONER_LEVEL,
                            SnmpDefs.kOID_BLACK_MAX_TONER_LEVEL);
                    }
                    catch (EapMpsBillingNoDataAddedException)
                    {
                    }

                    try
                    {
                        queryConsumStatManufactDate(tKBIO, SnmpDefs.kOID_BLACK_CART_MANUFACTURE_DATE,
                            ApplianceDefs.kCARTRIDGE_MANUFACTURE_DATE_ELEMENT,
                            "kOID_BLACK_CART_MANUFACTURE_DATE");
                    }
                    catch (EapMpsBillingNoDataAddedException)
                    {
                    }

                    try
                    {
                        // Appending "1" selects the first row of the supplies description table.
                        // Cyan, magenta and yellow use "2", "3" and "4", the same indices passed
                        // to RetrieveCartridgeVerificationInfo and used as trap-table keys.
                        QueryConsumableModelNumber(tKBIO, SnmpDefs.kOID_PRTMARKERSUPPLIESDESCRIP + "1",
                            ApplianceDefs.kCARTRIDGE_MODEL_NUMBER_ELEMENT, "kOID_PRTMARKERSUPPLIESDESCRIP1");
                    }
                    catch (EapMpsBillingNoDataAddedException)
                    {
                    }

                    try
                    {
                        queryConsumStatCartSerialNum(tKBIO, SnmpDefs.kOID_BLACK_CART_SERIAL_NUMBER,
                            ApplianceDefs.kCARTRIDGE_SERIAL_NUMBER_ELEMENT, "kOID_BLACK_CART_SERIAL_NUMBER");
                    }
                    catch (EapMpsBillingNoDataAddedException)
                    {
                    }

                    try
                    {
                        // Index "1" pairs the verification data with the black entry, matching the
                        // suffix used on the description OID above.
                        RetrieveCartridgeVerificationInfo(tKBIO, "1");
                    }
                    catch (EapMpsBillingNoDataAddedException)
                    {
                    }
                }
                catch (EapMpsBillingNoDataAddedException)
                {
                }

                // Cyan block: same five queries as black, with cyan OIDs and index "2".
                bool addInfo1 = false;

                try
                {
                    addInfo1 = true;

                    try
                    {
                        queryToner_Ink_Levels(tKC, SnmpDefs.kOID_CYAN_TONER_LEVEL, SnmpDefs.kOID_CYAN_MAX_TONER_LEVEL);
                    }
                    catch (EapMpsBillingNoDataAddedException)
                    {
                    }

                    try
                    {
                        queryConsumStatManufactDate(tKC, SnmpDefs.kOID_CYAN_CART_MANUFACTURE_DATE,
                            ApplianceDefs.kCARTRIDGE_MANUFACTURE_DATE_ELEMENT, "kOID_CYAN_CART_MANUFACTURE_DATE");
                    }
                    catch (EapMpsBillingNoDataAddedException)
                    {
                    }

                    try
                    {
                        QueryConsumableModelNumber(tKC, SnmpDefs.kOID_PRTMARKERSUPPLIESDESCRIP + "2",
                            ApplianceDefs.kCARTRIDGE_MODEL_NUMBER_ELEMENT, "kOID_PRTMARKERSUPPLIESDESCRIP2");
                    }
                    catch (EapMpsBillingNoDataAddedException)
                    {
                    }

                    try
                    {
                        queryConsumStatCartSerialNum(tKC,
                            SnmpDefs.kOID_CYAN_CART_SERIAL_NUMBER, ApplianceDefs.kCARTRIDGE_SERIAL_NUMBER_ELEMENT,
                            "kOID_CYAN_CART_SERIAL_NUMBER");
                    }
                    catch (EapMpsBillingNoDataAddedException)
                    {
                    }

                    try
                    {
                        RetrieveCartridgeVerificationInfo(tKC, "2");
                    }
                    catch (EapMpsBillingNoDataAddedException)
                    {
                    }
                }
                catch (EapMpsBillingNoDataAddedException)
                {
                }


                // Magenta block, with index "3".
                bool addInfo2 = false;

                try
                {
                    addInfo2 = true;

                    try
                    {
                        queryToner_Ink_Levels(tKM, SnmpDefs.kOID_MAGENTA_TONER_LEVEL,
                            SnmpDefs.kOID_MAGENTA_MAX_TONER_LEVEL);
                    }
                    catch (EapMpsBillingNoDataAddedException)
                    {
                    }

                    try
                    {
                        queryConsumStatManufactDate(tKM, SnmpDefs.kOID_MAGENTA_CART_MANUFACTURE_DATE,
                            ApplianceDefs.kCARTRIDGE_MANUFACTURE_DATE_ELEMENT, "kOID_MAGENTA_CART_MANUFACTURE_DATE");
                    }
                    catch (EapMpsBillingNoDataAddedException)
                    {
                    }

                    try
                    {
                        QueryConsumableModelNumber(tKM, SnmpDefs.kOID_PRTMARKERSUPPLIESDESCRIP + "3",
                            ApplianceDefs.kCARTRIDGE_MODEL_NUMBER_ELEMENT, "kOID_PRTMARKERSUPPLIESDESCRIP3");
                    }
                    catch (EapMpsBillingNoDataAddedException)
                    {
                    }

                    try
                    {
                        queryConsumStatCartSerialNum(tKM,
                            SnmpDefs.kOID_MAGENTA_CART_SERIAL_NUMBER, ApplianceDefs.kCARTRIDGE_SERIAL_NUMBER_ELEMENT,
                            "kOID_MAGENTA_CART_SERIAL_NUMBER");
                    }
                    catch (EapMpsBillingNoDataAddedException)
                    {
                    }

                    try
                    {
                        RetrieveCartridgeVerificationInfo(tKM, "3");
                    }
                    catch (EapMpsBillingNoDataAddedException)
                    {
                    }
                }
                catch (EapMpsBillingNoDataAddedException)
                {
                }

                // Yellow block, with index "4".
                bool addInfo3 = false;

                try
                {
                    addInfo3 = true;

                    try
                    {
                        queryToner_Ink_Levels(tKY, SnmpDefs.kOID_YELLOW_TONER_LEVEL,
                            SnmpDefs.kOID_YELLOW_MAX_TONER_LEVEL);
                    }
                    catch (EapMpsBillingNoDataAddedException)
                    {
                    }

                    try
                    {
                        queryConsumStatManufactDate(tKY, SnmpDefs.kOID_YELLOW_CART_MANUFACTURE_DATE,
                            ApplianceDefs.kCARTRIDGE_MANUFACTURE_DATE_ELEMENT, "kOID_YELLOW_CART_MANUFACTURE_DATE");
                    }
                    catch (EapMpsBillingNoDataAddedException)
                    {
                    }

                    try
                    {
                        QueryConsumableModelNumber(tKY, SnmpDefs.kOID_PRTMARKERSUPPLIESDESCRIP + "4",
                            ApplianceDefs.kCARTRIDGE_MODEL_NUMBER_ELEMENT, "kOID_PRTMARKERSUPPLIESDESCRIP4");
                    }
                    catch (EapMpsBillingNoDataAddedException)
                    {
                    }

                    try
                    {
                        queryConsumStatCartSerialNum(tKY,
                            SnmpDefs.kOID_YELLOW_CART_SERIAL_NUMBER, ApplianceDefs.kCARTRIDGE_SERIAL_NUMBER_ELEMENT,
                            "kOID_YELLOW_CART_SERIAL_NUMBER");
                    }
                    catch (EapMpsBillingNoDataAddedException)
                    {
                    }

                    try
                    {
                        RetrieveCartridgeVerificationInfo(tKY, "4");
                    }
                    catch (EapMpsBillingNoDataAddedException)
                    {
                    }
                }
                catch (EapMpsBillingNoDataAddedException)
                {
                }


                // Template items for trapTableGroups


                try
                {
                    // Each key maps to a one-item list holding that colour's TrackedInfo.
                    // queryTrapTable_Toner therefore gets its results through these same objects,
                    // which are added to the pile afterwards.
                    var hashTable = System.Collections.Hashtable.Synchronized(new System.Collections.Hashtable());
                    var tmpListArray1 = System.Collections.ArrayList.Synchronized(new System.Collections.ArrayList(1));
                    var tmpListArray2 = System.Collections.ArrayList.Synchronized(new System.Collections.ArrayList(1));
                    var tmpListArray3 = System.Collections.ArrayList.Synchronized(new System.Collections.ArrayList(1));
                    var tmpListArray4 = System.Collections.ArrayList.Synchronized(new System.Collections.ArrayList(1));

                    tmpListArray1.Add(tKBIO);
                    tmpListArray2.Add(tKC);
                    tmpListArray3.Add(tKM);
                    tmpListArray4.Add(tKY);

                    // The keys "1" to "4" are the same indices used above for each colour's
                    // description OID and verification query.
                    hashTable["1"] = tmpListArray1;
                    hashTable["2"] = tmpListArray2;
                    hashTable["3"] = tmpListArray3;
                    hashTable["4"] = tmpListArray4;

                    // Runs after every per-colour query and before any entry goes into the pile.
                    // It is given the two toner alert constants along with the colour table.
                    queryTrapTable_Toner(hashTable, SnmpDefs.kALERT_TONER_LOW_12, SnmpDefs.kALERT_TONER_OUT_13);
                }
                catch (EapMpsBillingNoDataAddedException)
                {
                }


                // An entry is added if its flag is set. If not, it is added only when it holds a
                // control-panel state element.
                if (addInfo0)
                {
                    TonerInfoPile.addElement(tKBIO);
                }
                else if (null != tKBIO.getElement(ApplianceDefs.kTONERCONTROLPANELSTATE_ELEMENT))
                {
                    TonerInfoPile.addElement(tKBIO);
                }


                if (addInfo1)
                {
                    TonerInfoPile.addElement(tKC);
                }
                else if (null != tKC.getElement(ApplianceDefs.kTONERCONTROLPANELSTATE_ELEMENT))
                {
                    TonerInfoPile.addElement(tKC);
                }


                if (addInfo2)
                {
                    TonerInfoPile.addElement(tKM);
                }
                else if (null != tKM.getElement(ApplianceDefs.kTONERCONTROLPANELSTATE_ELEMENT))
                {
                    TonerInfoPile.addElement(tKM);
                }


                if (addInfo3)
                {
                    TonerInfoPile.addElement(tKY);
                }
                else if (null != tKY.getElement(ApplianceDefs.kTONERCONTROLPANELSTATE_ELEMENT))
                {
                    TonerInfoPile.addElement(tKY);
                }

                // Set only after all four colours have been considered for the pile.
                TonerInfosQueried = true;
            }
        }


        /// <summary>
        /// Reads seven consumables from supplies-table rows 5 to 11: black, cyan, magenta and
        /// yellow drum, then transfer, cleaning and fuser. Each one is handled in its own try.
        /// </summary>
        protected internal override void DoConsumableQueries()
        {


            if (!ConsumablesQueried)
            {
                ConsumablesPile = new Pile();

                // One variable is reused for each consumable in turn. Each block replaces it with
                // a new entry before using it.
                TrackedInfo tKDRUM = null;

                // The entry is added only if both queries return without a no-data exception. If
                // either one throws, the addElement call is skipped and that consumable is left
                // out of the pile, while the later blocks still run.
                try
                {
                    tKDRUM = CreateConsumable(ApplianceDefs.kATTR_BLACK_DRUM);

                    QueryConsumableModelNumber(tKDRUM, SnmpDefs.kOID_PRTMARKERSUPPLIESDESCRIP + "5",
                        ApplianceDefs.kCONSUMABLE_MODEL_NUMBER_ELEMENT, "kOID_PRTMARKERSUPPLIESDESCRIP5");
                    queryMaintenanceKitsCheckForNeg2(tKDRUM, SnmpDefs.kOID_PRTMARKERSUPPLIESLEVEL + "5",
                        SnmpDefs.kOID_PRTMARKERSUPPLIESMAXCAPACITY + "5", "kOID_PRTMARKERSUPPLIESLEVEL5",
                        "kOID_PRTMARKERSUPPLIESMAXCAPACITY5");
                    // The pile is added to in block order, so the consumable list keeps the row
                    // order 5 to 11, leaving out any that were skipped.
                    ConsumablesPile.addElement(tKDRUM);
                }
                catch (EapMpsBillingNoDataAddedException)
                {
                }


                try
                {
                    tKDRUM = CreateConsumable(ApplianceDefs.kATTR_CYAN_DRUM);

                    QueryConsumableModelNumber(tKDRUM, SnmpDefs.kOID_PRTMARKERSUPPLIESDESCRIP + "6",
                        ApplianceDefs.kCONSUMABLE_MODEL_NUMBER_ELEMENT, "kOID_PRTMARKERSUPPLIESDESCRIP6");
                    queryMaintenanceKitsCheckForNeg2(tKDRUM, SnmpDefs.kOID_PRTMARKERSUPPLIESLEVEL + "6",
                        SnmpDefs.kOID_PRTMARKERSUPPLIESMAXCAPACITY + "6", "kOID_PRTMARKERSUPPLIESLEVEL6",
                        "kOID_PRTMARKERSUPPLIESMAXCAPACITY6");
                    ConsumablesPile.addElement(tKDRUM);
                }
                catch (EapMpsBillingNoDataAddedException)
                {
                }


                try
                {
                    tKDRUM = CreateConsumable(ApplianceDefs.kATTR_MAGENTA_DRUM);

                    QueryConsumableModelNumber(tKDRUM, SnmpDefs.kOID_PRTMARKERSUPPLIESDESCRIP + "7",
                        ApplianceDefs.kCONSUMABLE_MODEL_NUMBER_ELEMENT, "kOID_PRTMARKERSUPPLIESDESCRIP7");
                    queryMaintenanceKitsCheckForNeg2(tKDRUM, SnmpDefs.kOID_PRTMARKERSUPPLIESLEVEL + "7",
                        SnmpDefs.kOID_PRTMARKERSUPPLIESMAXCAPACITY + "7", "kOID_PRTMARKERSUPPLIESLEVEL7",
                        "kOID_PRTMARKERSUPPLIESMAXCAPACITY7");
                    ConsumablesPile.addElement(tKDRUM);
                }
                catch (EapMpsBillingNoDataAddedException)
                {
                }


                try
                {
                    tKDRUM = CreateConsumable(ApplianceDefs.kATTR_YELLOW_DRUM);

                    QueryConsumableModelNumber(tKDRUM, SnmpDefs.kOID_PRTMARKERSUPPLIESDESCRIP + "8",
                        ApplianceDefs.kCONSUMABLE_MODEL_NUMBER_ELEMENT, "kOID_PRTMARKERSUPPLIESDESCRIP8");
                    queryMaintenanceKitsCheckForNeg2(tKDRUM, SnmpDefs.kOID_PRTMARKERSUPPLIESLEVEL + "8",
                        SnmpDefs.kOID_PRTMARKERSUPPLIESMAXCAPACITY + "8", "kOID_PRTMARKERSUPPLIESLEVEL8",
                        "kOID_PRTMARKERSUPPLIESMAXCAPACITY8");
                    ConsumablesPile.addElement(tKDRUM);
                }
                catch (EapMpsBillingNoDataAddedException)
                {
                }


                try
                {
                    // Row 9 for transfer, row 10 for cleaning and row 11 for fuser. The
                    // model-number OID and the level and capacity OIDs in each block use the same
                    // row index.
                    tKDRUM = CreateConsumable(ApplianceDefs.kATTR_TRANSFER);

                    QueryConsumableModelNumber(tKDRUM, SnmpDefs.kOID_PRTMARKERSUPPLIESDESCRIP + "9",
                        ApplianceDefs.kCONSUMABLE_MODEL_NUMBER_ELEMENT, "kOID_PRTMARKERSUPPLIESDESCRIP9");
                    queryMaintenanceKitsCheckForNeg2(tKDRUM, SnmpDefs.kOID_PRTMARKERSUPPLIESLEVEL + "9",
                        SnmpDefs.kOID_PRTMARKERSUPPLIESMAXCAPACITY + "9", "kOID_PRTMARKERSUPPLIESLEVEL9",
                        "kOID_PRTMARKERSUPPLIESMAXCAPACITY9");
                    ConsumablesPile.addElement(tKDRUM);
                }
                catch (EapMpsBillingNoDataAddedException)
                {
                }


                try
                {
                    tKDRUM = CreateConsumable(ApplianceDefs.kATTR_CLEANING);

                    QueryConsumableModelNumber(tKDRUM, SnmpDefs.kOID_PRTMARKERSUPPLIESDESCRIP + "10",
                        ApplianceDefs.kCONSUMABLE_MODEL_NUMBER_ELEMENT, "kOID_PRTMARKERSUPPLIESDESCRIP10");
                    queryMaintenanceKitsCheckForNeg2(tKDRUM, SnmpDefs.kOID_PRTMARKERSUPPLIESLEVEL + "10",
                        SnmpDefs.kOID_PRTMARKERSUPPLIESMAXCAPACITY + "10", "kOID_PRTMARKERSUPPLIESLEVEL10",
                        "kOID_PRTMARKERSUPPLIESMAXCAPACITY10");
                    ConsumablesPile.addElement(tKDRUM);
                }
                catch (EapMpsBillingNoDataAddedException)
                {
                }


                try
                {
                    // Last block. Row 11 is paired with kATTR_FUSER for the description, level and
                    // maximum-capacity OIDs.
                    tKDRUM = CreateConsumable(ApplianceDefs.kATTR_FUSER);

                    QueryConsumableModelNumber(tKDRUM, SnmpDefs.kOID_PRTMARKERSUPPLIESDESCRIP + "11",
                        ApplianceDefs.kCONSUMABLE_MODEL_NUMBER_ELEMENT, "kOID_PRTMARKERSUPPLIESDESCRIP11");
                    queryMaintenanceKitsCheckForNeg2(tKDRUM, SnmpDefs.kOID_PRTMARKERSUPPLIESLEVEL + "11",
                        SnmpDefs.kOID_PRTMARKERSUPPLIESMAXCAPACITY + "11", "kOID_PRTMARKERSUPPLIESLEVEL11",
                        "kOID_PRTMARKERSUPPLIESMAXCAPACITY11");
                    ConsumablesPile.addElement(tKDRUM);
                }
                catch (EapMpsBillingNoDataAddedException)
                {
                }




                // Set after all seven blocks run, whether or not any consumable was added.
                ConsumablesQueried = true;
            }
        }

        /// <summary>
        /// Delegates all EIO gathering to queryEioInfo with a new pile, once per instance, like the
        /// other Do* methods.
        /// </summary>
        protected internal override void DoEioInfoQueries()
        {

            if (!EioInfoQueried)
            {
                EioInfoPile = new Pile();

                // queryEioInfo is given the new pile and fills it directly. Nothing else is added
                // here.
                queryEioInfo(EioInfoPile);


                EioInfoQueried = true;
            }
        }


        /// <summary>
        /// Called from the constructor, so the trap-table OIDs are in the list before any query
        /// runs.
        /// </summary>
        private void PopulateListWithSnmpTableGetOids()
        {
            OidsListToQuery.AddRange(RetrieveOids.QueryTrapTableToner);
        }
    }



    /// <summary>
    /// Device type with a black toner reading only, and with page counts taken from
    /// queryHawksTotalPaperSizeCounts and queryDigitalSendCount instead of separate mono and colour
    /// entries. Its constructor adds no OIDs and builds no paper-size tables.
    /// </summary>
    public class DeviceBucket_27 : SolvoZo
    {
        public DeviceBucket_27(NetLibDeviceCredentials credentials, DeviceAddress deviceAddress) : base(credentials, deviceAddress)
        {
        }

        /// <summary>
        /// Both queries write into the same pile: paper-size totals first, then the digital-send
        /// count.
        /// </summary>
        protected internal override void DoPageCountQueries()
        {
            if (!PageCountsQueried)
            {
                PageCountsPile = new Pile();

                // The pile is filled by the helper rather than through entries built here.
                queryHawksTotalPaperSizeCounts(PageCountsPile);

                queryDigitalSendCount(PageCountsPile);
                PageCountsQueried = true;
            }
        }

        /// <summary>
        /// Reads only the black toner level. The entry is added only if that read succeeds.
        /// </summary>
        protected internal override void DoTonerInfoQueries()
        {
            if (!TonerInfosQueried)
            {
                TonerInfoPile = new Pile();

                TrackedInfo aInfo = CreateTonerInfo(ApplianceDefs.kATTR_BLACK);

                bool addInfo0 = false;
                // Here, unlike DeviceBucket_26, the flag is set after the query. A no-data
                // exception therefore leaves the flag false and the entry out of the pile, so
                // TonerInfoPile can end up empty.
                try
                {
                    queryHawksTonerLevel(aInfo, SnmpDefs.kOID_BLACK_TONER_LEVEL);
                    // Reached only when queryHawksTonerLevel returns normally.
                    addInfo0 = true;
                }
                catch (EapMpsBillingNoDataAddedException)
                {
                }
                finally
                {
                    // The finally block also runs when another exception type escapes. The flag is
                    // still false then, so nothing is added, and TonerInfosQueried stays false so
                    // the next call tries again.
                    if (addInfo0)
                    {
                        TonerInfoPile.addElement(aInfo);
                    }
                }

                // Set after a successful read or a no-data result. In both cases later calls skip
                // the query.
                TonerInfosQueried = true;
            }
        }


        /// <summary>
        /// Same once-only EIO pass as DeviceBucket_26: a new pile filled by queryEioInfo.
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

        private static readonly string[] bucketLevelOidsToQuery = new[]
        {
            SnmpDefs.kOID_BLACK_TONER_LEVEL,
        };

        private void PopulateListWithSnmpGetOids()
        {
            OidsListToQuery.AddRange(bucketLevelOidsToQuery.Select(x => Tuple.Create(SnmpGetOperationType.SnmpGet, x)));
            OidsListToQuery.AddRange(RetrieveOids.QueryHawksTotalPaperSizeCountsOids());
            OidsListToQuery.AddRange(RetrieveOids.QueryDigitalSendCountOids);
            OidsListToQuery.AddRange(RetrieveOids.QueryEioInfoOids());
        }
    }
}
