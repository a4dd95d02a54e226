/*
 * Reads page counts and black toner data from a single-toner printer over SNMP into the piles
 * inherited from SolvoZo. DoPageCountQueries and DoTonerInfoQueries each fill their pile once,
 * guarded by a queried flag. Page counts add scanner, copier, copy-from-scan, fax in, fax out and
 * scan-to-folder groups to the engine and duplex totals. The toner pass adds a cartridge
 * manufacture date to the level, model and serial. PopulateListWithSnmpGetOids gathers the same
 * OID groups into OidsListToQuery.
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
    public class DeviceBucket_58 : SolvoZo
    {
        #region Members

        /// <summary>
        /// Black-only OID table: level, maximum level, supplies description entry 1, serial,
        /// manufacture date and state table 1.0, in the order DoTonerInfoQueries reads them.
        /// </summary>
        private static readonly string[] bucketLevelOidsToQuery =
        {
            // Toner/Ink Levels in hex encoded binary.
            SnmpDefs.kOID_BLACK_TONER_LEVEL,
            SnmpDefs.kOID_BLACK_MAX_TONER_LEVEL,
            SnmpDefs.kOID_PRTMARKERSUPPLIESDESCRIP + "1",

            SnmpDefs.kOID_BLACK_CART_SERIAL_NUMBER,

            SnmpDefs.kOID_BLACK_CART_MANUFACTURE_DATE,

            SnmpDefs.kOID_CONSUMABLE_CURRENT_STATE + "1.0",
        };

        #endregion

        #region Constructors

        public DeviceBucket_58(NetLibDeviceCredentials credentials, DeviceAddress deviceAddress)
            : base(credentials,deviceAddress)
        {
        }

        #endregion

        #region SolvoZo Methods

        protected internal override void DoPageCountQueries()
        {
            // Runs once per instance; a fresh Pile replaces whatever an earlier call that failed
            // before setting the flag had left.
            if (!PageCountsQueried)
            {
                PageCountsPile = new Pile();

                //Total Pages printed
                TrackedInfo pagesTotal = CreatePageCounts(
                    ApplianceDefs.kATTR_PRINT,
                    ApplianceDefs.kATTR_ALL,
                    ApplianceDefs.kATTR_TOTAL);
                // Engine and duplex counts both write into pagesTotal before it is added to the
                // pile.
                QueryEnginePageCount(pagesTotal);
                queryDuplexPageCount(pagesTotal);
                // pagesTotal is added before the other groups run, so it comes first in the pile.
                // The groups below take the pile itself rather than a TrackedInfo.
                PageCountsPile.addElement(pagesTotal);

                //Total scanned counts
                queryScannerCounts(PageCountsPile);

                //copier counst
                queryCopierCount(PageCountsPile);

                // copy from scan
                queryCopyScanCounts(PageCountsPile);

                //Fax IN count
                queryInFaxCounts(PageCountsPile);

                //Fax out count
                queryOutFaxCounts(PageCountsPile);

                //scanned to folder
                queryToFolderScanCounts(PageCountsPile);

                // Set only after every group has run; an exception from any of them leaves it
                // false, so the next call starts over.
                PageCountsQueried = true;
            }
        }

        protected internal override void DoTonerInfoQueries()
        {
            // TonerInfosQueried is set only at the end, so an exception type not caught below
            // leaves it false for a retry with a new pile.
            if (!TonerInfosQueried)
            {
                // Fix for WPP PRO Printer Toner issue
                TonerInfoPile = new Pile();

                // Only a black TrackedInfo exists on this model, so only supplies entry 1 and
                // state table 1.0 are read.
                TrackedInfo tonerBlack = CreateTonerInfo(ApplianceDefs.kATTR_BLACK);

                //Black
                bool createdKBlackToner = false;
                try 
                { 
                    // Set before any query runs, so a query that adds no data still leaves black
                    // marked for adding below.
                    createdKBlackToner = true;

                    // Each query catches EapMpsBillingNoDataAddedException on its own, so one
                    // missing value does not skip the later queries.
                    try
                    {
                        queryToner_Ink_Levels(tonerBlack, SnmpDefs.kOID_BLACK_TONER_LEVEL, SnmpDefs.kOID_BLACK_MAX_TONER_LEVEL);
                    }
                    catch (EapMpsBillingNoDataAddedException exc) { }
                    
                    try
                    {
                        QueryConsumableModelNumber(tonerBlack, SnmpDefs.kOID_PRTMARKERSUPPLIESDESCRIP + "1", ApplianceDefs.kCARTRIDGE_MODEL_NUMBER_ELEMENT, "kOID_PRTMARKERSUPPLIESDESCRIP1");
                    }
                    catch (EapMpsBillingNoDataAddedException exc) { }

                    try
                    {
                        queryConsumStatCartSerialNum(tonerBlack, SnmpDefs.kOID_BLACK_CART_SERIAL_NUMBER, ApplianceDefs.kCARTRIDGE_SERIAL_NUMBER_ELEMENT, "kOID_BLACK_CART_SERIAL_NUMBER");
                    }
                    catch (EapMpsBillingNoDataAddedException exc) { }

                    try
                    {
                        // The manufacture date is read like the serial, into
                        // kCARTRIDGE_MANUFACTURE_DATE_ELEMENT, with the constant's name passed as
                        // text.
                        queryConsumStatManufactDate(tonerBlack, SnmpDefs.kOID_BLACK_CART_MANUFACTURE_DATE, ApplianceDefs.kCARTRIDGE_MANUFACTURE_DATE_ELEMENT, "kOID_BLACK_CART_MANUFACTURE_DATE");
                    }
                    catch (EapMpsBillingNoDataAddedException exc) { }
                } 
                catch (EapMpsBillingNoDataAddedException exc) {  }

                // Populate the Toner/Ink Control Panel state values
                // and display properly	
                {

                    // Any exception from fetching or decoding the state table is absorbed here.
                    // Black is then left without a control-panel state but is still added to the
                    // pile below.
                    try
                    {
                        sbyte[] statusTable1 = QueryBinaryObject(SnmpDefs.kOID_CONSUMABLE_CURRENT_STATE + "1.0", "kOID_CONSUMABLE_CURRENT_STATE1.0");
                       
                        // Rows line up by index with consumableMappings: the low mask maps to
                        // kALERT_LOW, and the out and past-out masks both map to kALERT_OUT.
                        sbyte[][] consumableMasks = { new sbyte[] { (sbyte)SnmpDefs.kTWO, SnmpDefs.kLOW_MASK }, 
                                                 new sbyte[] { (sbyte)SnmpDefs.kTWO, SnmpDefs.kOUT_MASK }, 
                                                 new sbyte[] { (sbyte)SnmpDefs.kTWO, SnmpDefs.kPASTOUT_MASK } };
                        string[][] consumableMappings =
                        {
                            new string[] { ApplianceDefs.kTONERCONTROLPANELSTATE_ELEMENT, SnmpDefs.kALERT_LOW },
                            new string[] { ApplianceDefs.kTONERCONTROLPANELSTATE_ELEMENT, SnmpDefs.kALERT_OUT},
                            new string[] { ApplianceDefs.kTONERCONTROLPANELSTATE_ELEMENT, SnmpDefs.kALERT_OUT}
                        };

                        // The table is decoded only when authenticateCartridge accepts it with its
                        // full length, kZERO, kTHREE and kVALID_STATUS_MASK.
                        if (authenticateCartridge(tonerBlack, statusTable1, statusTable1.Length, SnmpDefs.kZERO, SnmpDefs.kTHREE, SnmpDefs.kVALID_STATUS_MASK))
                        {
                            decodeByteResults_AddTextInfoElement(tonerBlack, statusTable1, consumableMasks, consumableMappings);
                        }
                    }
                    catch (Exception) { }
                }


                // Adds black when its flag is set, or otherwise when the status pass stored a
                // control-panel state on it.
                if (createdKBlackToner)
                {
                    TonerInfoPile.addElement(tonerBlack);
                }
                else if (tonerBlack.getElement(ApplianceDefs.kTONERCONTROLPANELSTATE_ELEMENT) != null)
                {
                    TonerInfoPile.addElement(tonerBlack);
                }

            

                TonerInfosQueried = true;
            } 
        }

        private void PopulateListWithSnmpGetOids()
        {
            // Plain OID strings are wrapped as SnmpGet tuples to match the element type of
            // OidsListToQuery; the RetrieveOids lists are appended unchanged.
            OidsListToQuery.AddRange(bucketLevelOidsToQuery.Select(x => Tuple.Create(SnmpGetOperationType.SnmpGet, x)));
            // The lists follow the same order as the groups queried in DoPageCountQueries.
            OidsListToQuery.AddRange(RetrieveOids.QueryEnginePageCountOids);
            OidsListToQuery.AddRange(RetrieveOids.QueryDuplexPageCountOids);
            OidsListToQuery.AddRange(RetrieveOids.QueryScannerCountsOids);
            OidsListToQuery.AddRange(RetrieveOids.QueryCopierCountOids);
            OidsListToQuery.AddRange(RetrieveOids.QueryCopyScanCountsOids);
            OidsListToQuery.AddRange(RetrieveOids.QueryInFaxCountsOids);
            OidsListToQuery.AddRange(RetrieveOids.QueryOutFaxCountsOids);
            OidsListToQuery.AddRange(RetrieveOids.QueryToFolderScanCountsOids);
            
        }
        #endregion
    }
}
