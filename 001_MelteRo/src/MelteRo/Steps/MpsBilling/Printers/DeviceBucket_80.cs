/*
 * Reads billing data from one printer model over SNMP and sorts it into piles. The piles hold page
 * counts (mono, colour, combined with simplex/duplex, and per paper size), four toner cartridges,
 * three maintenance consumables (transfer, fuser, collection unit) and EIO information. Each
 * Do…Queries override runs only while its Queried flag is false, builds a fresh Pile, and sets the
 * flag once it finishes, so a repeat call does nothing. Toner and consumable reads are wrapped so
 * one failed OID does not stop the others, and an item enters its pile only when some status for
 * it was found. The static paper-size table is built by the constructor and used by both the
 * page-count query and the OID list.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using MelteRo.Steps.MpsBilling.Core;
using MelteRo.Steps.MpsBilling.Printers.Common;
using MelteRo.Steps.MpsBilling.Protocols;
using EapNetworkLib;

namespace MelteRo.Steps.MpsBilling.Printers
{
    /// <summary>
    /// Printer-specific query set built on SolvoZo; it overrides the four query hooks and fills the
    /// inherited piles and flags. Supply indexes are fixed by the code: 1–4 are black, cyan,
    /// magenta and yellow toner, 5 is the transfer kit, 6 the fuser kit and 7 the collection unit.
    /// </summary>
    public class DeviceBucket_80 : SolvoZo
    {
        /// <summary>
        /// Credentials and address go straight to the base class; the only extra work is making
        /// sure the shared paper-size table exists before any query runs.
        /// </summary>
        public DeviceBucket_80(EapNetworkLib.NetLibDeviceCredentials credentials,EapNetworkLib.DeviceAddress deviceAddress) 
            : base (credentials,deviceAddress) 
        {
            // Must run before DoPageCountQueries or PopulateListWithSnmpGetOids, because both read
            // _combinedPaperSizes.
            createPaperSizeArray();
        }
      
        /// <summary>
        /// Static, so the table is shared by every instance of this class and is built by whichever
        /// constructor first finds it null.
        /// </summary>
        private static string[][] _combinedPaperSizes;
        private void createPaperSizeArray()
        {
            // The null check makes construction cheap after the first instance: later constructors
            // see a non-null table and skip the build.
            lock(this)
            {
                if (_combinedPaperSizes == null)
                {
                    // The media list fixes which paper-size buckets are reported; adding or
                    // removing an entry changes both the page-count pile and the OID list, since
                    // both read this one table.
                    _combinedPaperSizes = DeviceTemplate.BuildPaperSizeArray(new[]
                    {
                        ApplianceDefs.kATTR_EXEC_1,
                        ApplianceDefs.kATTR_LETTER_2,
                        ApplianceDefs.kATTR_LEGAL_3,
                        ApplianceDefs.kATTR_85X13_10,
                        ApplianceDefs.kATTR_55X85_15,
                        ApplianceDefs.kATTR_16K_17,
                        ApplianceDefs.kATTR_A6_24,
                        ApplianceDefs.kATTR_A5_25,
                        ApplianceDefs.kATTR_A4_26,
                        ApplianceDefs.kATTR_16K_195X270_34,
                        ApplianceDefs.kATTR_RA4_36,
                        ApplianceDefs.kATTR_JISB6_44,
                        ApplianceDefs.kATTR_JISB5_45,
                        ApplianceDefs.kATTR_JPOSTS_71,
                        ApplianceDefs.kATTR_JPOSTD_72,
                        ApplianceDefs.kATTR_4X6_74,
                        ApplianceDefs.kATTR_5X8_75,
                        ApplianceDefs.kATTR_MONARCH_80,
                        ApplianceDefs.kATTR_COM10_81,
                        ApplianceDefs.kATTR_16K_184X260_89,
                        ApplianceDefs.kATTR_INTDL_90,
                        ApplianceDefs.kATTR_INTC5_91,
                        ApplianceDefs.kATTR_INTC6_92,
                        ApplianceDefs.kATTR_INTB5_100,
                        ApplianceDefs.kATTR_CUSTOM_101,
                        ApplianceDefs.kATTR_ENV9_102,
                        ApplianceDefs.kATTR_PHOTO10X15_118,
                        ApplianceDefs.kATTR_5X7_122
                    }
                        , PrintedMediaCombinedCountOids, 4);
                }
            }
            
        }
        /// <summary>
        /// Queries the printer for the current diskTotalPageCount, priTotalPageCount, secTotalPageCount,
        /// and paper-size-bucketed page counts.
        /// <b>Idempotent.</b> This method's databasing pushes are idempotent.
        /// </summary>
        /// <exception cref="MelteRo.Steps.MpsBilling.Core.EapMpsBillingNoDataAddedException"> if getting any of the printer's
        /// page counts fails with an unexpected error.</exception>
        /// 
        protected internal override void DoPageCountQueries()
        {
            // Exceptions from the page-count reads are not caught here, so if one throws,
            // PageCountsQueried stays false and the next call rebuilds the pile from scratch.
            if (!PageCountsQueried)
            {
                // A new pile replaces any earlier one, so results from a previous partial run are
                // dropped rather than merged.
                PageCountsPile = new Pile();

                // First entry: monochrome print total read from a single usage OID; the string
                // argument is the OID's name, passed along with the OID itself.
                var pageCounts = CreatePageCounts(ApplianceDefs.kATTR_PRINT,ApplianceDefs.kATTR_MONOCHROME,
                    ApplianceDefs.kATTR_TOTAL);
                queryDiskTotalPageCount(pageCounts, SnmpDefs.kOID_USAGE_PRINTER_MONO_TOTAL_CHARGE, "kOID_USAGE_PRINTER_MONO_TOTAL_CHARGE");
                PageCountsPile.addElement(pageCounts);

                pageCounts = CreatePageCounts(ApplianceDefs.kATTR_PRINT,ApplianceDefs.kATTR_COLOR,
                    ApplianceDefs.kATTR_TOTAL);
                queryDiskTotalPageCount(pageCounts, SnmpDefs.kOID_USAGE_PRINTER_COLOR_TOTAL_CHARGE, "kOID_USAGE_PRINTER_COLOR_TOTAL_CHARGE");
                PageCountsPile.addElement(pageCounts);

                pageCounts = CreatePageCounts(ApplianceDefs.kATTR_PRINT,ApplianceDefs.kATTR_ALL, ApplianceDefs.kATTR_TOTAL);
                // The combined entry uses the overload without an OID, then adds simplex and
                // duplex totals to the same TrackedInfo before it is pushed.
                queryDiskTotalPageCount(pageCounts);
				queryIntegerObjectAndAddToTrackedInfo(pageCounts,ApplianceDefs.kTOTALSIMPLEXCOUNT_ELEMENT,SnmpDefs.kOID_PRINTED_MEDIA_COMBINED_SIMPLEX_TOTAL, "kOID_PRINTED_MEDIA_COMBINED_SIMPLEX_TOTAL");
				queryIntegerObjectAndAddToTrackedInfo(pageCounts,ApplianceDefs.kTOTALDUPLEXCOUNT_ELEMENT,SnmpDefs.kOID_PRINTED_MEDIA_COMBINED_DUPLEX_TOTAL, "kOID_PRINTED_MEDIA_COMBINED_DUPLEX_TOTAL");
				PageCountsPile.addElement(pageCounts);

                // Paper-size buckets are appended to the same pile after the three total entries,
                // so the pile order is mono, colour, combined, then sizes.
                queryPaperSizeComboPageCounts(PageCountsPile, _combinedPaperSizes);

                // Set only after every read returned, which is what makes later calls no-ops.
                PageCountsQueried = true;
            }
        }

        /// <summary>
        /// Queries the printer for the tonerInfo on the printers components .
        /// <a href="SnmpAgent"></a>
        /// <b>Idempotent.</b> This method's databasing pushes are idempotent.
        /// </summary>
        /// <exception cref="MelteRo.Steps.MpsBilling.Core.EapMpsBillingNoDataAddedException"> when the query fails with an unexpected error.</exception>
        /// 
        protected internal override void DoTonerInfoQueries()
        {
            // Each colour runs the same five reads: level with max level, manufacture date, model
            // number from the supplies description at its index, serial number, and cartridge
            // verification. Each read has its own try, so a missing value skips only that one
            // element.
            if (!TonerInfosQueried)
            {
                // Fresh pile per run; cartridges are added only at the end, after their state has
                // been decoded.
                TonerInfoPile = new Pile();
                // All four TrackedInfo objects are created up front because the later
                // state-decoding block writes into them after the per-colour reads.
                TrackedInfo black = CreateTonerInfo(ApplianceDefs.kATTR_BLACK);
                TrackedInfo cyan = CreateTonerInfo(ApplianceDefs.kATTR_CYAN);
                TrackedInfo magenta = CreateTonerInfo(ApplianceDefs.kATTR_MAGENTA);
                TrackedInfo yellow = CreateTonerInfo(ApplianceDefs.kATTR_YELLOW);
                // True only when the level read returned without throwing; it is one of two ways
                // black gets into the pile.
                bool blackStatusFound = false;
                try
                {
                    // Only EapMpsBillingNoDataAddedException is swallowed here; any other
                    // exception type from these reads leaves the method and leaves
                    // TonerInfosQueried false.
                    try
                    {
                        queryToner_Ink_Levels(black, SnmpDefs.kOID_BLACK_TONER_LEVEL, SnmpDefs.kOID_BLACK_MAX_TONER_LEVEL);
                        blackStatusFound = true;
                    }
                    catch (EapMpsBillingNoDataAddedException) { }

                    try
                    {
                        queryConsumStatManufactDate(black, SnmpDefs.kOID_BLACK_CART_MANUFACTURE_DATE, ApplianceDefs.kCARTRIDGE_MANUFACTURE_DATE_ELEMENT, "kOID_BLACK_CART_MANUFACTURE_DATE");
                    }
                    catch (EapMpsBillingNoDataAddedException) { }
                    try
                    {
                        // The description OID is suffixed with the supply index, "1" for black,
                        // matching the index passed to RetrieveCartridgeVerificationInfo below.
                        QueryConsumableModelNumber(black, SnmpDefs.kOID_PRTMARKERSUPPLIESDESCRIP + "1", ApplianceDefs.kCARTRIDGE_MODEL_NUMBER_ELEMENT, "kOID_PRTMARKERSUPPLIESDESCRIP1");
                    }
                    catch (EapMpsBillingNoDataAddedException) { }
                    try
                    {
                        queryConsumStatCartSerialNum(black, SnmpDefs.kOID_BLACK_CART_SERIAL_NUMBER, ApplianceDefs.kCARTRIDGE_SERIAL_NUMBER_ELEMENT, "kOID_BLACK_CART_SERIAL_NUMBER");
                    }
                    catch (EapMpsBillingNoDataAddedException) { }

                    try
                    {
                        // The index string must match the one used for the description OID and in
                        // PopulateListWithSnmpGetOids, which requests verification OIDs for "1" to
                        // "4".
                        RetrieveCartridgeVerificationInfo(black, "1");
                    }
                    catch (EapMpsBillingNoDataAddedException) { }
                }
                catch (EapMpsBillingNoDataAddedException) { }

                // Cyan repeats the black sequence with index 2.
                bool cyanStatusFound = false;
                try
                {
                    try
                    {
                        queryToner_Ink_Levels(cyan, SnmpDefs.kOID_CYAN_TONER_LEVEL, SnmpDefs.kOID_CYAN_MAX_TONER_LEVEL);
                        cyanStatusFound = true;
                    }
                    catch (EapMpsBillingNoDataAddedException) { }

                    try
                    {
                        queryConsumStatManufactDate(cyan, SnmpDefs.kOID_CYAN_CART_MANUFACTURE_DATE, ApplianceDefs.kCARTRIDGE_MANUFACTURE_DATE_ELEMENT, "kOID_CYAN_CART_MANUFACTURE_DATE");
                    }
                    catch (EapMpsBillingNoDataAddedException) { }
                    try
                    {
                        QueryConsumableModelNumber(cyan, SnmpDefs.kOID_PRTMARKERSUPPLIESDESCRIP + "2", ApplianceDefs.kCARTRIDGE_MODEL_NUMBER_ELEMENT, "kOID_PRTMARKERSUPPLIESDESCRIP2");
                    }
                    catch (EapMpsBillingNoDataAddedException) { }
                    try
                    {
                        queryConsumStatCartSerialNum(cyan, SnmpDefs.kOID_CYAN_CART_SERIAL_NUMBER, ApplianceDefs.kCARTRIDGE_SERIAL_NUMBER_ELEMENT, "kOID_CYAN_CART_SERIAL_NUMBER");
                    }
                    catch (EapMpsBillingNoDataAddedException) { }
                    try
                    {
                        RetrieveCartridgeVerificationInfo(cyan, "2");
                    }
                    catch (EapMpsBillingNoDataAddedException) { }
                }
                catch (EapMpsBillingNoDataAddedException) { }

                // Magenta repeats the black sequence with index 3.
                bool magentaStatusFound = false;
                try
                {
                    try
                    {
                        
                        queryToner_Ink_Levels(magenta, SnmpDefs.kOID_MAGENTA_TONER_LEVEL, SnmpDefs.kOID_MAGENTA_MAX_TONER_LEVEL);
                        magentaStatusFound = true;
                    }
                    catch (EapMpsBillingNoDataAddedException) { }

                    try
                    {
                        queryConsumStatManufactDate(magenta, SnmpDefs.kOID_MAGENTA_CART_MANUFACTURE_DATE, ApplianceDefs.kCARTRIDGE_MANUFACTURE_DATE_ELEMENT, "kOID_MAGENTA_CART_MANUFACTURE_DATE");
                    }
                    catch (EapMpsBillingNoDataAddedException) { }
                    try
                    {
                        QueryConsumableModelNumber(magenta, SnmpDefs.kOID_PRTMARKERSUPPLIESDESCRIP + "3", ApplianceDefs.kCARTRIDGE_MODEL_NUMBER_ELEMENT, "kOID_PRTMARKERSUPPLIESDESCRIP3");
                    }
                    catch (EapMpsBillingNoDataAddedException) { }
                    try
                    {
                        queryConsumStatCartSerialNum(magenta, SnmpDefs.kOID_MAGENTA_CART_SERIAL_NUMBER, ApplianceDefs.kCARTRIDGE_SERIAL_NUMBER_ELEMENT, "kOID_MAGENTA_CART_SERIAL_NUMBER");
                    }
                    catch (EapMpsBillingNoDataAddedException) { }
                    try
                    {
                        RetrieveCartridgeVerificationInfo(magenta, "3");
                    }
                    catch (EapMpsBillingNoDataAddedException) { }
                }
                catch (EapMpsBillingNoDataAddedException) { }

                // Yellow repeats the black sequence with index 4.
                bool yellowStatusFound = false;
                try
                {
                    try
                    {
                        
                        queryToner_Ink_Levels(yellow, SnmpDefs.kOID_YELLOW_TONER_LEVEL, SnmpDefs.kOID_YELLOW_MAX_TONER_LEVEL);
                        yellowStatusFound = true;
                    }
                    catch (EapMpsBillingNoDataAddedException) { }

                    try
                    {
                        queryConsumStatManufactDate(yellow, SnmpDefs.kOID_YELLOW_CART_MANUFACTURE_DATE, ApplianceDefs.kCARTRIDGE_MANUFACTURE_DATE_ELEMENT, "kOID_YELLOW_CART_MANUFACTURE_DATE");
                    }
                    catch (EapMpsBillingNoDataAddedException) { }
                    try
                    {
                        QueryConsumableModelNumber(yellow, SnmpDefs.kOID_PRTMARKERSUPPLIESDESCRIP + "4", ApplianceDefs.kCARTRIDGE_MODEL_NUMBER_ELEMENT, "kOID_PRTMARKERSUPPLIESDESCRIP4");
                    }
                    catch (EapMpsBillingNoDataAddedException) { }
                    try
                    {
                        queryConsumStatCartSerialNum(yellow, SnmpDefs.kOID_YELLOW_CART_SERIAL_NUMBER, ApplianceDefs.kCARTRIDGE_SERIAL_NUMBER_ELEMENT, "kOID_YELLOW_CART_SERIAL_NUMBER");
                    }
                    catch (EapMpsBillingNoDataAddedException) { }
                    try
                    {
                        RetrieveCartridgeVerificationInfo(yellow, "4");
                    }
                    catch (EapMpsBillingNoDataAddedException) { }
                }
                catch (EapMpsBillingNoDataAddedException) { }

                // All four state reads happen before any decoding inside one try, so if any one of
                // them throws, none of the colours gets a control panel state from this block.
                try
                {
                    // State OIDs end in "<index>.0", with the same indexes 1 to 4 used for the
                    // colours above.
                    sbyte[] value1 = QueryBinaryObject(SnmpDefs.kOID_CONSUMABLE_CURRENT_STATE + "1.0", "kOID_CONSUMABLE_CURRENT_STATE1.0");
                    sbyte[] value2 = QueryBinaryObject(SnmpDefs.kOID_CONSUMABLE_CURRENT_STATE + "2.0", "kOID_CONSUMABLE_CURRENT_STATE2.0");
                    sbyte[] value3 = QueryBinaryObject(SnmpDefs.kOID_CONSUMABLE_CURRENT_STATE + "3.0", "kOID_CONSUMABLE_CURRENT_STATE3.0");
                    sbyte[] value4 = QueryBinaryObject(SnmpDefs.kOID_CONSUMABLE_CURRENT_STATE + "4.0", "kOID_CONSUMABLE_CURRENT_STATE4.0");

                    // Byte-pattern table passed to the decoder together with printersDesired; both
                    // have four rows, and row i of one sits opposite row i of the other.
                    sbyte[][] binaryObjectValues = new[] {
                         new sbyte[] {SnmpDefs.kONE, SnmpDefs.kCONFIGURABLE_LOW_MASK} ,
                         new sbyte[] {SnmpDefs.kTWO, SnmpDefs.kLOW_MASK},
                         new sbyte[] {SnmpDefs.kTWO, SnmpDefs.kOUT_MASK},
                         new sbyte[] {SnmpDefs.kTWO, SnmpDefs.kPASTOUT_MASK}        
                    };

                    // With the rows lined up, the low masks meet kALERT_LOW and the out and
                    // past-out masks meet kALERT_OUT, all stored under the toner control panel
                    // state element.
                    string[][] printersDesired = new[] {
                         new[] {ApplianceDefs.kTONERCONTROLPANELSTATE_ELEMENT, SnmpDefs.kALERT_LOW} , 
                         new[] {ApplianceDefs.kTONERCONTROLPANELSTATE_ELEMENT, SnmpDefs.kALERT_LOW},
                         new[] {ApplianceDefs.kTONERCONTROLPANELSTATE_ELEMENT, SnmpDefs.kALERT_OUT}, 
                         new[] {ApplianceDefs.kTONERCONTROLPANELSTATE_ELEMENT, SnmpDefs.kALERT_OUT}
                    };

                    // Decoding for a colour runs only when authenticateCartridge accepts its state
                    // bytes; the length passed is the whole array read for that colour.
                    if (authenticateCartridge(black, value1, value1.Length, SnmpDefs.kZERO, SnmpDefs.kTHREE, SnmpDefs.kVALID_STATUS_MASK))
                    {
                        decodeByteResults_AddTextInfoElement(black, value1, binaryObjectValues, printersDesired);
                    }

                    if (authenticateCartridge(cyan, value2, value2.Length, SnmpDefs.kZERO, SnmpDefs.kTHREE, SnmpDefs.kVALID_STATUS_MASK))
                    {
                        decodeByteResults_AddTextInfoElement(cyan, value2, binaryObjectValues, printersDesired);
                    }

                    if (authenticateCartridge(magenta, value3, value3.Length, SnmpDefs.kZERO, SnmpDefs.kTHREE, SnmpDefs.kVALID_STATUS_MASK))
                    {
                        decodeByteResults_AddTextInfoElement(magenta, value3, binaryObjectValues, printersDesired);
                    }

                    if (authenticateCartridge(yellow, value4, value4.Length, SnmpDefs.kZERO, SnmpDefs.kTHREE, SnmpDefs.kVALID_STATUS_MASK))
                    {
                        decodeByteResults_AddTextInfoElement(yellow, value4, binaryObjectValues, printersDesired);
                    }
                }
                catch (Exception)
                {
                }

                //Make sure the tracked info is in the queue when a level or a control panel state was found.
                if (blackStatusFound)
                {
                    // A colour is added if its level was read, or failing that, if decoding left a
                    // control panel state on it; a colour with neither is dropped. With the
                    // if/else-if, each colour is added at most once.
                    TonerInfoPile.addElement(black);
                } 
                else if(black.getElement(ApplianceDefs.kTONERCONTROLPANELSTATE_ELEMENT) != null)
                {
                    TonerInfoPile.addElement(black);
                }
                if (cyanStatusFound)
                {
                    TonerInfoPile.addElement(cyan);
                } 
                else if (cyan.getElement(ApplianceDefs.kTONERCONTROLPANELSTATE_ELEMENT) != null)
                {
                    TonerInfoPile.addElement(cyan);
                }

                if (magentaStatusFound)
                {
                    TonerInfoPile.addElement(magenta);
                } 
                else if(magenta.getElement(ApplianceDefs.kTONERCONTROLPANELSTATE_ELEMENT) != null)
                {
                    TonerInfoPile.addElement(magenta);
                }

                if (yellowStatusFound)
                {
                    TonerInfoPile.addElement(yellow);
                } 
                else if(yellow.getElement(ApplianceDefs.kTONERCONTROLPANELSTATE_ELEMENT) != null)
                {
                    TonerInfoPile.addElement(yellow);
                }

                // Reached even when every read failed, because all query failures are caught
                // above; the pile may then be empty.
                TonerInfosQueried = true;
            }
        }

        /// <summary>
        /// Queries the printer its consumable pile on the printers components.
        /// <a href="SnmpAgent"></a>
        /// <b>Idempotent.</b> This method's databasing pushes are idempotent.
        /// </summary>
        /// <exception cref="MelteRo.Steps.MpsBilling.Core.EapMpsBillingNoDataAddedException"> when the query fails with an unexpected error.</exception>
        protected internal override void DoConsumableQueries()
        {
            // Each of the three consumables gets its own TrackedInfo and its own found flag. The
            // flag is reset before each one, so a result for one kit never causes another to be
            // added.
            if (!ConsumablesQueried)
            {
                bool expectedItemFound = false;
                ConsumablesPile = new Pile();
                // Only two patterns are matched for maintenance items: low mask gives kALERT_LOW
                // and out mask gives kALERT_OUT, under the maintenance kit control panel state
                // element.
                sbyte[][] binaryObjectValuesAndResult = new[] {
                    new sbyte[] {SnmpDefs.kTWO, SnmpDefs.kLOW_MASK} ,
                    new sbyte[] {SnmpDefs.kTWO, SnmpDefs.kOUT_MASK}
                };

                string[][] toMatchPrintersDesired = new[] {
                    new[] {ApplianceDefs.kMAINTENANCEKIT_CONTROLPANELSTATE_ELEMENT, SnmpDefs.kALERT_LOW},
                    new[] {ApplianceDefs.kMAINTENANCEKIT_CONTROLPANELSTATE_ELEMENT, SnmpDefs.kALERT_OUT}
                };

                // Transfer Kit
                var trIi = CreateConsumable(ApplianceDefs.kATTR_TRANSFER);
                // Transfer Kit
                try
                {
                    // The flag is set only if this level read returns; if it throws, the model
                    // number lookup on the next lines is skipped too.
                    queryMaintenanceKitsCheckForNeg2(trIi, SnmpDefs.kOID_PRTMARKERSUPPLIESLEVEL + "5", SnmpDefs.kOID_PRTMARKERSUPPLIESMAXCAPACITY + "5", "kOID_PRTMARKERSUPPLIESLEVEL5", "kOID_PRTMARKERSUPPLIESMAXCAPACITY5");
                    expectedItemFound = true;
                    // Supply index 5 is used for the level, capacity, description and state OIDs
                    // of the transfer kit.
                    QueryConsumableModelNumber(trIi, SnmpDefs.kOID_PRTMARKERSUPPLIESDESCRIP + "5", ApplianceDefs.kCONSUMABLE_MODEL_NUMBER_ELEMENT, "kOID_PRTMARKERSUPPLIESDESCRIP5");
                }
                catch (Exception) { }
                // Runs even when the level read failed, so a kit with only a decoded state can
                // still be reported.
                try
                {
                    // Read SNMP Consumable Current State (transfer kit)
                    sbyte[] tkIi =
                        QueryBinaryObject(SnmpDefs.kOID_CONSUMABLE_CURRENT_STATE + "5.0","kOID_CONSUMABLE_CURRENT_STATE5.0");
                    // The decoded state also counts as a find: if it left a control panel state on
                    // the kit, the kit is added.
                    decodeByteResults_AddTextInfoElement(trIi, tkIi, binaryObjectValuesAndResult, toMatchPrintersDesired);
                    if (trIi.getElement(ApplianceDefs.kMAINTENANCEKIT_CONTROLPANELSTATE_ELEMENT) != null )
                        expectedItemFound = true;
                }
                catch (Exception) { }
                if (expectedItemFound)
                {
                    ConsumablesPile.addElement(trIi);
                }

                // Reset so the transfer kit's result does not carry over to the fuser kit.
                expectedItemFound = false;
                // Fuser Kit
                var fkIi = CreateConsumable(ApplianceDefs.kATTR_FUSER);
                try
                {
                    // Same two-step pattern as the transfer kit, using supply index 6.
                    queryMaintenanceKitsCheckForNeg2(fkIi, SnmpDefs.kOID_PRTMARKERSUPPLIESLEVEL + "6", SnmpDefs.kOID_PRTMARKERSUPPLIESMAXCAPACITY + "6", "kOID_PRTMARKERSUPPLIESLEVEL6", "kOID_PRTMARKERSUPPLIESMAXCAPACITY6");
                    expectedItemFound = true;
                    QueryConsumableModelNumber(fkIi, SnmpDefs.kOID_PRTMARKERSUPPLIESDESCRIP + "6", ApplianceDefs.kCONSUMABLE_MODEL_NUMBER_ELEMENT, "kOID_PRTMARKERSUPPLIESDESCRIP6");
                }
                catch (Exception) { }
                try
                {
                    // Read SNMP Consumable Current State (fuser kit)
                    sbyte[] fkBinaryobjectValue =
                        QueryBinaryObject(SnmpDefs.kOID_CONSUMABLE_CURRENT_STATE + "6.0","kOID_CONSUMABLE_CURRENT_STATE6.0");
                    decodeByteResults_AddTextInfoElement(fkIi, fkBinaryobjectValue, binaryObjectValuesAndResult, toMatchPrintersDesired);
                    if (fkIi.getElement(ApplianceDefs.kMAINTENANCEKIT_CONTROLPANELSTATE_ELEMENT) != null)
                        expectedItemFound = true;
                }
                catch (Exception) { }
                if (expectedItemFound)
                {
                    ConsumablesPile.addElement(fkIi);
                }


                expectedItemFound = false;
   
                // Collection Unit
                var cuIi = CreateConsumable(ApplianceDefs.kATTR_COLLECTION_UNIT);
                // The collection unit has no level read; its status comes only from state index 7.
                try
                {
                    // Read SNMP Consumable Current State (collection unit)
                    sbyte[] cuBinaryobjectValue =
                        QueryBinaryObject(SnmpDefs.kOID_CONSUMABLE_CURRENT_STATE + "7.0","kOID_CONSUMABLE_CURRENT_STATE7.0");
                    decodeByteResults_AddTextInfoElement(cuIi, cuBinaryobjectValue, binaryObjectValuesAndResult, toMatchPrintersDesired);
 
               	    // If the element is non-Configurable, we can add it as a maintenance kit value of OK
               	    if (cuIi.getElement(ApplianceDefs.kMAINTENANCEKIT_CONTROLPANELSTATE_ELEMENT) == null)
               	    {
               	        // When decoding set no control panel state, the unit is recorded with
               	        // kALERT_OK as its maintenance kit value.
               	        AddTextInfo(cuIi, ApplianceDefs.kMAINTENANCE_KIT_ELEMENT, SnmpDefs.kALERT_OK);
               	        expectedItemFound = true;
               	    }
               	    else 
               		{
               			// Otherwise the decoded state value is copied to the maintenance kit
               			// element only when it equals kALERT_OUT or kALERT_LOW by ordinal
               			// comparison; any other value adds nothing in this branch.
               			var status7Value = cuIi.getElement(ApplianceDefs.kMAINTENANCEKIT_CONTROLPANELSTATE_ELEMENT).Value;
               			if (status7Value != null)
               			{
               				if (string.CompareOrdinal(status7Value, SnmpDefs.kALERT_OUT) == 0 || string.CompareOrdinal(status7Value, SnmpDefs.kALERT_LOW) == 0)
               				{
               					AddTextInfo(cuIi, ApplianceDefs.kMAINTENANCE_KIT_ELEMENT, status7Value);
               					expectedItemFound = true;
               				}
               			}
               		}
                    // Reaching the flag after the model lookup also marks the unit as found, so a
                    // completed state read and model lookup add the unit even when neither branch
                    // above set the flag.
                    QueryConsumableModelNumber(cuIi, SnmpDefs.kOID_PRTMARKERSUPPLIESDESCRIP + "7", ApplianceDefs.kCONSUMABLE_MODEL_NUMBER_ELEMENT, "kOID_PRTMARKERSUPPLIESDESCRIP7");
                    expectedItemFound = true;
                }
                catch (Exception) { }
                // If the state read throws, the flag is still false here and the unit is not
                // added.
                if (expectedItemFound)
                {
                    ConsumablesPile.addElement(cuIi);
                }

               // Set unconditionally; all failures in this method are caught, so the flag always
               // ends true and the next call skips the queries.
               ConsumablesQueried = true;
            }
        }


        /// <summary>
        /// Queries the printer for the current eioInfo.
        /// <a href="SnmpAgent"></a>
        /// <b>Idempotent.</b> This method's databasing pushes are idempotent.
        /// </summary>
        /// <exception cref="MelteRo.Steps.MpsBilling.Core.EapMpsBillingNoDataAddedException"> when the query fails with unexpected results.</exception>
        /// 
        protected internal override void DoEioInfoQueries()
        {
            // Delegates the whole read to queryEioInfo, which fills the fresh pile passed to it.
            if (!EioInfoQueried)
            {
                EioInfoPile = new Pile();
                // If queryEioInfo throws, EioInfoQueried stays false and a later call starts over
                // with a new pile.
                queryEioInfo(EioInfoPile);
                EioInfoQueried = true;
            }
        }
        /// <summary>
        /// Every OID read directly by the query methods above, by value and with the same index
        /// suffixes. When a query method gains or loses a literal OID, this list has to change with
        /// it.
        /// </summary>
        private static readonly string[] bucketLevelOidsToQuery =
        {
            SnmpDefs.kOID_USAGE_PRINTER_MONO_TOTAL_CHARGE,
            SnmpDefs.kOID_USAGE_PRINTER_COLOR_TOTAL_CHARGE,
            SnmpDefs.kOID_PRINTED_MEDIA_COMBINED_SIMPLEX_TOTAL,
            SnmpDefs.kOID_PRINTED_MEDIA_COMBINED_DUPLEX_TOTAL,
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
            SnmpDefs.kOID_CONSUMABLE_CURRENT_STATE  + "3.0",
            SnmpDefs.kOID_CONSUMABLE_CURRENT_STATE  + "4.0",
            SnmpDefs.kOID_CONSUMABLE_CURRENT_STATE  + "5.0",
            SnmpDefs.kOID_CONSUMABLE_CURRENT_STATE  + "6.0",
            SnmpDefs.kOID_PRTMARKERSUPPLIESLEVEL + "5",
            SnmpDefs.kOID_PRTMARKERSUPPLIESMAXCAPACITY + "5",
            SnmpDefs.kOID_PRTMARKERSUPPLIESDESCRIP + "5",
            SnmpDefs.kOID_PRTMARKERSUPPLIESLEVEL + "6",
            SnmpDefs.kOID_PRTMARKERSUPPLIESMAXCAPACITY + "6",
            SnmpDefs.kOID_PRTMARKERSUPPLIESDESCRIP + "6",
            SnmpDefs.kOID_CONSUMABLE_CURRENT_STATE  + "7.0",
            SnmpDefs.kOID_PRTMARKERSUPPLIESDESCRIP + "7",
        };

        /// <summary>
        /// Builds the SNMP request list by appending to the inherited OidsListToQuery; it reads
        /// _combinedPaperSizes, so it depends on the constructor having built that table.
        /// </summary>
        private void PopulateListWithSnmpGetOids()
        {
            // Each plain OID string is wrapped as an SnmpGet tuple, the same shape the helper
            // lists below are added in.
            OidsListToQuery.AddRange(bucketLevelOidsToQuery.Select(x => Tuple.Create(SnmpGetOperationType.SnmpGet, x)));
            // OIDs behind the overloads that take no explicit OID, such as the combined total
            // read, come from helper lists rather than the static array.
            OidsListToQuery.AddRange(RetrieveOids.QueryDiskTotalPageCountOids);
            // Paper-size OIDs come from the same shared table used by
            // queryPaperSizeComboPageCounts, so the two stay in step.
            OidsListToQuery.AddRange(RetrieveOids.QueryPaperSizeComboPageCounts(_combinedPaperSizes, 
                KComboSimplexCount, KComboDuplexCount, KComboSimplexUnit));
            // One verification OID set per toner index, 1 to 4, matching the
            // RetrieveCartridgeVerificationInfo calls in DoTonerInfoQueries.
            OidsListToQuery.AddRange(RetrieveOids.RetrieveCartridgeVerificationInfoOids("1"));
            OidsListToQuery.AddRange(RetrieveOids.RetrieveCartridgeVerificationInfoOids("2"));
            OidsListToQuery.AddRange(RetrieveOids.RetrieveCartridgeVerificationInfoOids("3"));
            OidsListToQuery.AddRange(RetrieveOids.RetrieveCartridgeVerificationInfoOids("4"));
            // EIO OIDs come last, matching the separate EIO query.
            OidsListToQuery.AddRange(RetrieveOids.QueryEioInfoOids());
        }
    }
}
