/*
 * Reads page counts and four-color toner data from one printer model over SNMP and stores them as
 * TrackedInfo entries in the piles inherited from SolvoZo. DoPageCountQueries and
 * DoTonerInfoQueries each rebuild their pile once, guarded by a queried flag, so later calls keep
 * the first result. Toner data is gathered in two passes. The first pass reads level, model and
 * serial for each of black, cyan, magenta and yellow. The second reads one status table per color,
 * which can add a control-panel state element to that color. PopulateListWithSnmpGetOids collects
 * the toner OIDs and the page-count OID lists into OidsListToQuery.
 */
using System;
using System.Linq;
using System.Collections.Generic;

using MelteRo.Steps.MpsBilling.Core;
using MelteRo.Steps.MpsBilling.Protocols;
using MelteRo.Steps.MpsBilling.Printers.Common;
using EapNetworkLib;

namespace MelteRo.Steps.MpsBilling.Printers
{
    public class DeviceBucket_57 : SolvoZo
    {
        #region Members

        /// <summary>
        /// OIDs grouped per color in the order black, cyan, magenta, yellow: current level, maximum
        /// level, supplies description entry 1 to 4, then cartridge serial, followed by the four
        /// consumable state tables with suffixes 1.0 to 4.0. DoTonerInfoQueries uses suffix 1 with
        /// black and 4 with yellow as well, so reordering colors here and there must stay in step.
        /// </summary>
        private static readonly string[] bucketLevelOidsToQuery =
        {
            // Toner/Ink Levels in hex encoded binary.
            SnmpDefs.kOID_BLACK_TONER_LEVEL,
            SnmpDefs.kOID_BLACK_MAX_TONER_LEVEL,
            SnmpDefs.kOID_PRTMARKERSUPPLIESDESCRIP + "1",

            SnmpDefs.kOID_BLACK_CART_SERIAL_NUMBER,

            SnmpDefs.kOID_CYAN_TONER_LEVEL,
            SnmpDefs.kOID_CYAN_MAX_TONER_LEVEL,
            SnmpDefs.kOID_PRTMARKERSUPPLIESDESCRIP + "2",
            SnmpDefs.kOID_CYAN_CART_SERIAL_NUMBER,

            SnmpDefs.kOID_MAGENTA_TONER_LEVEL,
            SnmpDefs.kOID_MAGENTA_MAX_TONER_LEVEL,
            SnmpDefs.kOID_PRTMARKERSUPPLIESDESCRIP + "3",
            SnmpDefs.kOID_MAGENTA_CART_SERIAL_NUMBER,

            SnmpDefs.kOID_YELLOW_TONER_LEVEL,
            SnmpDefs.kOID_YELLOW_MAX_TONER_LEVEL,
            SnmpDefs.kOID_PRTMARKERSUPPLIESDESCRIP + "4",
            SnmpDefs.kOID_YELLOW_CART_SERIAL_NUMBER,

            SnmpDefs.kOID_CONSUMABLE_CURRENT_STATE + "1.0",
            SnmpDefs.kOID_CONSUMABLE_CURRENT_STATE + "2.0",
            SnmpDefs.kOID_CONSUMABLE_CURRENT_STATE + "3.0",
            SnmpDefs.kOID_CONSUMABLE_CURRENT_STATE + "4.0",
        };

        #endregion

        #region Constructors

        public DeviceBucket_57(NetLibDeviceCredentials credentials, DeviceAddress deviceAddress)
            : base(credentials,deviceAddress)
        {
        }

        #endregion

        #region SolvoZo Methods

        protected internal override void DoPageCountQueries()
        {
            // The queries run once per instance; after PageCountsQueried is set, later calls
            // return without touching the pile. Nothing is caught here, so a failing query leaves
            // the flag false, and the next call starts over with a new Pile.
            if (!PageCountsQueried)
            {
                PageCountsPile = new Pile();

                //Total Pages printed
                TrackedInfo pagesTotal = CreatePageCounts(
                    ApplianceDefs.kATTR_PRINT,
                    ApplianceDefs.kATTR_ALL,
                    ApplianceDefs.kATTR_TOTAL);
                // Engine and duplex counts both write into the same pagesTotal entry, which is
                // added to the pile only after both queries have run.
                QueryEnginePageCount(pagesTotal);
                queryDuplexPageCount(pagesTotal);
                PageCountsPile.addElement(pagesTotal);

                //Total Color Pages printed

                TrackedInfo pagesColor = CreatePageCounts(
                    ApplianceDefs.kATTR_PRINT,
                    ApplianceDefs.kATTR_COLOR,
                    ApplianceDefs.kATTR_TOTAL);
                // Color pages get their own entry, built with kATTR_COLOR in place of kATTR_ALL.
                queryColorPageCount(pagesColor);
                PageCountsPile.addElement(pagesColor);

                PageCountsQueried = true;
            }
        }

        protected internal override void DoTonerInfoQueries()
        {
            // Same once-only guard as for page counts. TonerInfosQueried is set only at the end,
            // so an exception type not caught below leaves it false, and a later call rebuilds
            // TonerInfoPile from scratch.
            if (!TonerInfosQueried)
            {
                // Fix for WPP PRO Printer Toner issue
                TonerInfoPile = new Pile();

                // All four TrackedInfo objects are created up front because the status pass
                // further down writes into them after the per-color queries.
                TrackedInfo tonerBlack = CreateTonerInfo(ApplianceDefs.kATTR_BLACK);
                TrackedInfo tonerCyan = CreateTonerInfo(ApplianceDefs.kATTR_CYAN);
                TrackedInfo tonerMagenta = CreateTonerInfo(ApplianceDefs.kATTR_MAGENTA);
                TrackedInfo tonerYellow = CreateTonerInfo(ApplianceDefs.kATTR_YELLOW);

                //Black
                bool createdKBlackToner = false;
                try 
                { 
                    // The flag is set before any query runs, so a query that adds no data still
                    // leaves black marked for adding to the pile below.
                    createdKBlackToner = true;
                    // Each query has its own catch for EapMpsBillingNoDataAddedException, so a
                    // missing level does not skip the model or serial query for the same color.
                    // Other exception types pass through both catches.
                    try
                    {
                        queryToner_Ink_Levels(tonerBlack, SnmpDefs.kOID_BLACK_TONER_LEVEL, SnmpDefs.kOID_BLACK_MAX_TONER_LEVEL);
                    }
                    catch (EapMpsBillingNoDataAddedException exc) { }

                   
                    try
                    {
                        // Reads supplies description entry 1 as the model number; the last
                        // argument is the OID constant's name as text, passed along with the OID.
                        QueryConsumableModelNumber(tonerBlack, SnmpDefs.kOID_PRTMARKERSUPPLIESDESCRIP + "1", ApplianceDefs.kCARTRIDGE_MODEL_NUMBER_ELEMENT, "kOID_PRTMARKERSUPPLIESDESCRIP1");
                    }
                    catch (EapMpsBillingNoDataAddedException exc) { }

                    try
                    {
                        queryConsumStatCartSerialNum(tonerBlack, SnmpDefs.kOID_BLACK_CART_SERIAL_NUMBER, ApplianceDefs.kCARTRIDGE_SERIAL_NUMBER_ELEMENT, "kOID_BLACK_CART_SERIAL_NUMBER");
                    }
                    catch (EapMpsBillingNoDataAddedException exc) { }

                } 
                catch (EapMpsBillingNoDataAddedException exc) { }

                //Cyan
                bool createdKCyanToner = false;
                try 
                { 
                    createdKCyanToner = true;
                    try
                    {
                        // Cyan repeats the black sequence with description entry 2 and the cyan
                        // OIDs.
                        queryToner_Ink_Levels(tonerCyan, SnmpDefs.kOID_CYAN_TONER_LEVEL, SnmpDefs.kOID_CYAN_MAX_TONER_LEVEL);
                    }
                    catch (EapMpsBillingNoDataAddedException exc) { }

                    try
                    {
                        QueryConsumableModelNumber(tonerCyan, SnmpDefs.kOID_PRTMARKERSUPPLIESDESCRIP + "2", ApplianceDefs.kCARTRIDGE_MODEL_NUMBER_ELEMENT, "kOID_PRTMARKERSUPPLIESDESCRIP2");
                    }
                    catch (EapMpsBillingNoDataAddedException exc) { }

                    try
                    {
                        queryConsumStatCartSerialNum(tonerCyan, SnmpDefs.kOID_CYAN_CART_SERIAL_NUMBER, ApplianceDefs.kCARTRIDGE_SERIAL_NUMBER_ELEMENT, "kOID_CYAN_CART_SERIAL_NUMBER");
                    }
                    catch (EapMpsBillingNoDataAddedException exc) { }


                } 
                catch (EapMpsBillingNoDataAddedException exc) { }    

                //Magenta
                bool createdKMagentaToner = false;
                try 
                { 
                    createdKMagentaToner = true;
                    try
                    {
                        // Magenta uses description entry 3 and the magenta OIDs.
                        queryToner_Ink_Levels(tonerMagenta, SnmpDefs.kOID_MAGENTA_TONER_LEVEL, SnmpDefs.kOID_MAGENTA_MAX_TONER_LEVEL);
                    }
                    catch (EapMpsBillingNoDataAddedException exc) { }


                    try
                    {
                        QueryConsumableModelNumber(tonerMagenta, SnmpDefs.kOID_PRTMARKERSUPPLIESDESCRIP + "3", ApplianceDefs.kCARTRIDGE_MODEL_NUMBER_ELEMENT, "kOID_PRTMARKERSUPPLIESDESCRIP3");
                    }
                    catch (EapMpsBillingNoDataAddedException exc) { }

                    try
                    {
                        queryConsumStatCartSerialNum(tonerMagenta, SnmpDefs.kOID_MAGENTA_CART_SERIAL_NUMBER, ApplianceDefs.kCARTRIDGE_SERIAL_NUMBER_ELEMENT, "kOID_MAGENTA_CART_SERIAL_NUMBER");
                    }
                    catch (EapMpsBillingNoDataAddedException exc) { }
                } 
                catch (EapMpsBillingNoDataAddedException exc) { }    

                //Yellow
                bool createdKYellowToner = false;
                try 
                {
                    createdKYellowToner = true;
                    try
                    {
                        // Yellow uses description entry 4 and the yellow OIDs.
                        queryToner_Ink_Levels(tonerYellow, SnmpDefs.kOID_YELLOW_TONER_LEVEL, SnmpDefs.kOID_YELLOW_MAX_TONER_LEVEL);
                    }
                    catch (EapMpsBillingNoDataAddedException exc) { }

                    try
                    {
                        QueryConsumableModelNumber(tonerYellow, SnmpDefs.kOID_PRTMARKERSUPPLIESDESCRIP + "4", ApplianceDefs.kCARTRIDGE_MODEL_NUMBER_ELEMENT, "kOID_PRTMARKERSUPPLIESDESCRIP4");
                    }
                    catch (EapMpsBillingNoDataAddedException exc) { }

                    try
                    {
                        queryConsumStatCartSerialNum(tonerYellow, SnmpDefs.kOID_YELLOW_CART_SERIAL_NUMBER, ApplianceDefs.kCARTRIDGE_SERIAL_NUMBER_ELEMENT, "kOID_YELLOW_CART_SERIAL_NUMBER");
                    }
                    catch (EapMpsBillingNoDataAddedException exc) { }


                    
                } 
                catch (EapMpsBillingNoDataAddedException exc) { }    
                
                // Populate the Toner/Ink Control Panel state values
                // and display properly	
                try
                {
                    // All four state tables are fetched before any is decoded, so an exception
                    // from any fetch skips decoding for every color. The catch(Exception) below
                    // absorbs it, and the toner infos are still added afterwards.
                    sbyte[] statusTable1 = QueryBinaryObject(SnmpDefs.kOID_CONSUMABLE_CURRENT_STATE + "1.0", "kOID_CONSUMABLE_CURRENT_STATE1.0");
                    sbyte[] statusTable2 = QueryBinaryObject(SnmpDefs.kOID_CONSUMABLE_CURRENT_STATE + "2.0", "kOID_CONSUMABLE_CURRENT_STATE2.0");
                    sbyte[] statusTable3 = QueryBinaryObject(SnmpDefs.kOID_CONSUMABLE_CURRENT_STATE + "3.0", "kOID_CONSUMABLE_CURRENT_STATE3.0");
                    sbyte[] statusTable4 = QueryBinaryObject(SnmpDefs.kOID_CONSUMABLE_CURRENT_STATE + "4.0", "kOID_CONSUMABLE_CURRENT_STATE4.0");

                    // Each row pairs kTWO with one status mask and lines up by index with the same
                    // row of consumableMappings. Row 0 (low mask) writes kALERT_LOW into the
                    // control-panel state element; rows 1 and 2 (out and past-out masks) both
                    // write kALERT_OUT.
                    sbyte[][] consumableMasks = { new sbyte[] { (sbyte)SnmpDefs.kTWO, SnmpDefs.kLOW_MASK }, 
                                             new sbyte[] { (sbyte)SnmpDefs.kTWO, SnmpDefs.kOUT_MASK },
                                             new sbyte[] { (sbyte)SnmpDefs.kTWO, SnmpDefs.kPASTOUT_MASK } };


                        string[][] consumableMappings =
                    {
                        new string[] { ApplianceDefs.kTONERCONTROLPANELSTATE_ELEMENT, SnmpDefs.kALERT_LOW },
                        new string[] { ApplianceDefs.kTONERCONTROLPANELSTATE_ELEMENT, SnmpDefs.kALERT_OUT},
                        new string[] { ApplianceDefs.kTONERCONTROLPANELSTATE_ELEMENT, SnmpDefs.kALERT_OUT}
                    };

                    // Decoding for a color runs only when authenticateCartridge accepts its table,
                    // checked with the full table length, kZERO, kTHREE and kVALID_STATUS_MASK. A
                    // rejected table leaves that color without a state element, and the remaining
                    // colors are still checked.
                    if (authenticateCartridge(tonerBlack, statusTable1, statusTable1.Length, SnmpDefs.kZERO, SnmpDefs.kTHREE, SnmpDefs.kVALID_STATUS_MASK))
                    {
                        decodeByteResults_AddTextInfoElement(tonerBlack, statusTable1, consumableMasks, consumableMappings);
                    }
                    if (authenticateCartridge(tonerCyan, statusTable2, statusTable2.Length, SnmpDefs.kZERO, SnmpDefs.kTHREE, SnmpDefs.kVALID_STATUS_MASK))
                    {
                        decodeByteResults_AddTextInfoElement(tonerCyan, statusTable2, consumableMasks, consumableMappings);
                    }
                    if (authenticateCartridge(tonerMagenta, statusTable3, statusTable3.Length, SnmpDefs.kZERO, SnmpDefs.kTHREE, SnmpDefs.kVALID_STATUS_MASK))
                    {
                        decodeByteResults_AddTextInfoElement(tonerMagenta, statusTable3, consumableMasks, consumableMappings);
                    }
                    if (authenticateCartridge(tonerYellow, statusTable4, statusTable4.Length, SnmpDefs.kZERO, SnmpDefs.kTHREE, SnmpDefs.kVALID_STATUS_MASK))
                    {
                        decodeByteResults_AddTextInfoElement(tonerYellow, statusTable4, consumableMasks, consumableMappings);
                    }
                }
                catch (Exception) { }

                // Adds black when its flag is set, or otherwise when the status pass stored a
                // control-panel state on it. Colors enter the pile in the order black, cyan,
                // magenta, yellow.
                if (createdKBlackToner)
                {
                    TonerInfoPile.addElement(tonerBlack);
                }
                else if (tonerBlack.getElement(ApplianceDefs.kTONERCONTROLPANELSTATE_ELEMENT) != null)
                {
                    TonerInfoPile.addElement(tonerBlack);
                }

                if (createdKCyanToner)
                {
                    TonerInfoPile.addElement(tonerCyan);
                }
                else if (tonerCyan.getElement(ApplianceDefs.kTONERCONTROLPANELSTATE_ELEMENT) != null)
                {
                    TonerInfoPile.addElement(tonerCyan);
                }

                if (createdKMagentaToner)
                {
                    TonerInfoPile.addElement(tonerMagenta);
                }
                else if (tonerMagenta.getElement(ApplianceDefs.kTONERCONTROLPANELSTATE_ELEMENT) != null)
                {
                    TonerInfoPile.addElement(tonerMagenta);
                }

                if (createdKYellowToner)
                {
                    TonerInfoPile.addElement(tonerYellow);
                }
                else if (tonerYellow.getElement(ApplianceDefs.kTONERCONTROLPANELSTATE_ELEMENT) != null)
                {
                    TonerInfoPile.addElement(tonerYellow);
                }
            

                TonerInfosQueried = true;
            } 
        }


        private void PopulateListWithSnmpGetOids()
        {
            // Each plain OID string from the table is wrapped as an SnmpGet tuple to match the
            // element type of OidsListToQuery; the RetrieveOids lists already have that type and
            // are appended unchanged.
            OidsListToQuery.AddRange(bucketLevelOidsToQuery.Select(x => Tuple.Create(SnmpGetOperationType.SnmpGet, x)));
            // The page-count lists follow in the same order as the queries in DoPageCountQueries:
            // engine, duplex, then color.
            OidsListToQuery.AddRange(RetrieveOids.QueryEnginePageCountOids);
            OidsListToQuery.AddRange(RetrieveOids.QueryDuplexPageCountOids);
            OidsListToQuery.AddRange(RetrieveOids.QueryColorPageCountOids);
        }

        #endregion
    }
}
