/*
 * Collects billing data from one family of printers over SNMP by overriding the four query hooks
 * of SolvoZo: page counts, colour toner cartridges, other consumables and EIO information. Each
 * hook runs its queries only while its flag is false. When it runs, it fills a fresh Pile with
 * TrackedInfo entries and then sets the flag. A static paper-size table is built by the first
 * constructor call and shared by every later instance. That table feeds both the per-size page
 * count query and the OID list. PopulateListWithSnmpGetOids appends to OidsListToQuery the OIDs
 * that the hooks read.
 */
using EapNetworkLib;
using EapXmlRepository;
using System;
using MelteRo.Steps.MpsBilling.Core;
using System.Linq;
using MelteRo.Steps.MpsBilling.Printers.Common;
using MelteRo.Steps.MpsBilling.Protocols;
using System.Collections.Generic;

namespace MelteRo.Steps.MpsBilling.Printers
{
    /// <summary>
    /// Signifies the Common content for HP FL/Enterprise printer versions
    /// </summary>
    public class DeviceBucket_74 : SolvoZo
    {
        /// <summary>
        /// Every OID that the hooks read directly. Each colour is listed in the order level, max
        /// level, manufacture date, supplies description and serial number. Description indices 1
        /// to 4 tie black, cyan, magenta and yellow to their supply rows, and the same index
        /// selects consumable state 1.0 to 4.0. Index 5 covers the fuser kit (level, capacity,
        /// description, state) and index 6 the collection unit (state, description). Keep this list
        /// in step with the query calls below, since PopulateListWithSnmpGetOids sends it as is.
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
            SnmpDefs.kOID_CONSUMABLE_CURRENT_STATE + "3.0",
            SnmpDefs.kOID_CONSUMABLE_CURRENT_STATE + "4.0",

            SnmpDefs.kOID_PRTMARKERSUPPLIESLEVEL + "5",
            SnmpDefs.kOID_PRTMARKERSUPPLIESMAXCAPACITY + "5",
            SnmpDefs.kOID_PRTMARKERSUPPLIESDESCRIP + "5",
            SnmpDefs.kOID_CONSUMABLE_CURRENT_STATE + "5.0",

            SnmpDefs.kOID_CONSUMABLE_CURRENT_STATE + "6.0",
            SnmpDefs.kOID_PRTMARKERSUPPLIESDESCRIP + "6"
        };

        /// <summary>
        /// Static, so every instance shares it. It stays null until the first constructor call
        /// builds it, and it is not replaced afterwards.
        /// </summary>
        private static string[][] _combinedPaperSizes;

        public DeviceBucket_74(NetLibDeviceCredentials credentials, DeviceAddress deviceAddress) :
            base(credentials, deviceAddress)
        {
            // Runs in the constructor, so the shared table exists before DoPageCountQueries or
            // PopulateListWithSnmpGetOids read it.
            createPaperSizeArray();
        }

        /// <summary>
        /// Builds the table only when the field is still null, so later instances reuse the table
        /// from the first one.
        /// </summary>
        private void createPaperSizeArray()
        {
            lock (this)
            {
                if (_combinedPaperSizes == null)
                {
                    // The sizes are listed in ascending order of the number that ends each
                    // attribute name. They are passed with PrintedMediaCombinedCountOids and the
                    // value 4. The result is what both queryPaperSizeComboPageCounts and
                    // RetrieveOids.QueryPaperSizeComboPageCounts receive.
                    _combinedPaperSizes = BuildPaperSizeArray(new[]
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
                        ApplianceDefs.kATTR_5X7_122,
                    }, PrintedMediaCombinedCountOids, 4);
                }
            }
        }

        /// <summary>
        /// Fills PageCountsPile with three print totals (mono, colour and all), then the
        /// per-paper-size counts. On the first run the pile is replaced, not appended to. Once the
        /// flag is set, later calls return without querying.
        /// </summary>
        protected internal override void DoPageCountQueries()
        {
            if (!PageCountsQueried)
            {
                PageCountsPile = new Pile();

                // -------------------------------------------
                TrackedInfo serviceTi =
                    CreatePageCounts(ApplianceDefs.kATTR_PRINT, ApplianceDefs.kATTR_MONOCHROME,
                        ApplianceDefs.kATTR_TOTAL);

                queryDiskTotalPageCount(serviceTi, SnmpDefs.kOID_USAGE_PRINTER_MONO_TOTAL_CHARGE,
                    "kOID_USAGE_PRINTER_MONO_TOTAL_CHARGE");

                // Each entry is added only after its queries finish, so the pile holds mono,
                // colour and all in that order, ahead of the paper-size counts.
                PageCountsPile.addElement(serviceTi);

                // -------------------------------------------
                serviceTi = CreatePageCounts(ApplianceDefs.kATTR_PRINT,
                    ApplianceDefs.kATTR_COLOR, ApplianceDefs.kATTR_TOTAL);

                queryDiskTotalPageCount(serviceTi,
                    SnmpDefs.kOID_USAGE_PRINTER_COLOR_TOTAL_CHARGE,
                    "kOID_USAGE_PRINTER_COLOR_TOTAL_CHARGE");

                // The all-print entry that follows takes its total from the
                // queryDiskTotalPageCount overload with no OID, not from a named OID like mono and
                // colour.
                PageCountsPile.addElement(serviceTi);
                
                // -------------------------------------------
                serviceTi = CreatePageCounts(ApplianceDefs.kATTR_PRINT, ApplianceDefs.kATTR_ALL,
                    ApplianceDefs.kATTR_TOTAL);

                // ----- Retrieve "totals" for a group ----------
                queryDiskTotalPageCount(serviceTi);

                // The combined simplex and duplex totals are stored as two separate elements on
                // the same all-print TrackedInfo.
                queryIntegerObjectAndAddToTrackedInfo(serviceTi,
                    ApplianceDefs.kTOTALSIMPLEXCOUNT_ELEMENT,
                    SnmpDefs.kOID_PRINTED_MEDIA_COMBINED_SIMPLEX_TOTAL,
                    "kOID_PRINTED_MEDIA_COMBINED_SIMPLEX_TOTAL");

                queryIntegerObjectAndAddToTrackedInfo(serviceTi,
                    ApplianceDefs.kTOTALDUPLEXCOUNT_ELEMENT,
                    SnmpDefs.kOID_PRINTED_MEDIA_COMBINED_DUPLEX_TOTAL,
                    "kOID_PRINTED_MEDIA_COMBINED_DUPLEX_TOTAL");

                PageCountsPile.addElement(serviceTi);

                // The paper-size counts go straight into the same pile, after the three totals,
                // using the shared table built in the constructor.
                queryPaperSizeComboPageCounts(PageCountsPile, _combinedPaperSizes);

                // Set only after every query above has returned. Nothing here catches exceptions,
                // so a throw from any query leaves the flag false, and the next call rebuilds the
                // pile from scratch.
                PageCountsQueried = true;
            }
        }

        /// <summary>
        /// Builds one TrackedInfo per colour cartridge (black, cyan, magenta, yellow). Each is
        /// filled from level, date, model, serial and verification queries, then from the
        /// consumable state bytes. Only cartridges that yielded a level or a control-panel state
        /// are added to TonerInfoPile.
        /// </summary>
        protected internal override void DoTonerInfoQueries()
        {
            if (!TonerInfosQueried)
            {
                TonerInfoPile = new Pile();

                TrackedInfo serviceTi = CreateTonerInfo(ApplianceDefs.kATTR_BLACK);
                TrackedInfo serviceTi2 = CreateTonerInfo(ApplianceDefs.kATTR_CYAN);
                TrackedInfo serviceTi3 = CreateTonerInfo(ApplianceDefs.kATTR_MAGENTA);
                TrackedInfo serviceTi4 = CreateTonerInfo(ApplianceDefs.kATTR_YELLOW);

                // Turns true only when the level query returns without throwing. This flag, not
                // the date, model or serial fields, decides first whether the black entry is kept.
                var isBlackTonerInfoAdded = false;
                try
                {
                    // Each query sits in its own try, so a value reported missing through
                    // EapMpsBillingNoDataAddedException skips only that value and the later
                    // queries still run. Other exception types are not caught in these colour
                    // blocks; they leave the method with the flag still false.
                    try
                    {
                        queryToner_Ink_Levels(serviceTi, SnmpDefs.kOID_BLACK_TONER_LEVEL, SnmpDefs.kOID_BLACK_MAX_TONER_LEVEL);
                        isBlackTonerInfoAdded = true;
                    }
                    catch (EapMpsBillingNoDataAddedException)
                    {
                    }

                    try
                    {
                        queryConsumStatManufactDate(serviceTi, SnmpDefs.kOID_BLACK_CART_MANUFACTURE_DATE, ApplianceDefs.kCARTRIDGE_MANUFACTURE_DATE_ELEMENT,
                            "kOID_BLACK_CART_MANUFACTURE_DATE");
                    }
                    catch (EapMpsBillingNoDataAddedException)
                    {
                    }

                    try
                    {
                        // Supplies description index 1 is read as the black model number. The same
                        // index is passed to RetrieveCartridgeVerificationInfo below, and cyan,
                        // magenta and yellow use 2, 3 and 4.
                        QueryConsumableModelNumber(serviceTi, SnmpDefs.kOID_PRTMARKERSUPPLIESDESCRIP + "1", ApplianceDefs.kCARTRIDGE_MODEL_NUMBER_ELEMENT,
                            "kOID_PRTMARKERSUPPLIESDESCRIP1");
                    }
                    catch (EapMpsBillingNoDataAddedException)
                    {
                    }

                    try
                    {
                        queryConsumStatCartSerialNum(serviceTi, SnmpDefs.kOID_BLACK_CART_SERIAL_NUMBER, ApplianceDefs.kCARTRIDGE_SERIAL_NUMBER_ELEMENT,
                            "kOID_BLACK_CART_SERIAL_NUMBER");
                    }
                    catch (EapMpsBillingNoDataAddedException)
                    {
                    }

                    try
                    {
                        RetrieveCartridgeVerificationInfo(serviceTi, "1");
                    }
                    catch (EapMpsBillingNoDataAddedException)
                    {
                    }
                }
                catch (EapMpsBillingNoDataAddedException)
                {
                }

                // Cyan repeats the black sequence, with index 2 for the description and
                // verification queries.
                var isCyanTonerInfoAdded = false;
                try
                {
                    try
                    {
                        queryToner_Ink_Levels(serviceTi2, SnmpDefs.kOID_CYAN_TONER_LEVEL, SnmpDefs.kOID_CYAN_MAX_TONER_LEVEL);
                        isCyanTonerInfoAdded = true;
                    }
                    catch (EapMpsBillingNoDataAddedException)
                    {
                    }

                    try
                    {
                        queryConsumStatManufactDate(serviceTi2, SnmpDefs.kOID_CYAN_CART_MANUFACTURE_DATE, ApplianceDefs.kCARTRIDGE_MANUFACTURE_DATE_ELEMENT,
                            "kOID_CYAN_CART_MANUFACTURE_DATE");
                    }
                    catch (EapMpsBillingNoDataAddedException)
                    {
                    }

                    try
                    {
                        QueryConsumableModelNumber(serviceTi2, SnmpDefs.kOID_PRTMARKERSUPPLIESDESCRIP + "2", ApplianceDefs.kCARTRIDGE_MODEL_NUMBER_ELEMENT,
                            "kOID_PRTMARKERSUPPLIESDESCRIP2");
                    }
                    catch (EapMpsBillingNoDataAddedException)
                    {
                    }

                    try
                    {
                        queryConsumStatCartSerialNum(serviceTi2, SnmpDefs.kOID_CYAN_CART_SERIAL_NUMBER, ApplianceDefs.kCARTRIDGE_SERIAL_NUMBER_ELEMENT,
                            "kOID_CYAN_CART_SERIAL_NUMBER");
                    }
                    catch (EapMpsBillingNoDataAddedException)
                    {
                    }

                    try
                    {
                        RetrieveCartridgeVerificationInfo(serviceTi2, "2");
                    }
                    catch (EapMpsBillingNoDataAddedException)
                    {
                    }
                }
                catch (EapMpsBillingNoDataAddedException)
                {
                }

                // Magenta repeats the same sequence with index 3.
                var isMagentaTonerInfoAdded = false;
                try
                {
                    try
                    {
                        queryToner_Ink_Levels(serviceTi3, SnmpDefs.kOID_MAGENTA_TONER_LEVEL, SnmpDefs.kOID_MAGENTA_MAX_TONER_LEVEL);
                        isMagentaTonerInfoAdded = true;
                    }
                    catch (EapMpsBillingNoDataAddedException)
                    {
                    }

                    try
                    {
                        queryConsumStatManufactDate(serviceTi3, SnmpDefs.kOID_MAGENTA_CART_MANUFACTURE_DATE,
                            ApplianceDefs.kCARTRIDGE_MANUFACTURE_DATE_ELEMENT,
                            "kOID_MAGENTA_CART_MANUFACTURE_DATE");
                    }
                    catch (EapMpsBillingNoDataAddedException)
                    {
                    }

                    try
                    {
                        QueryConsumableModelNumber(serviceTi3, SnmpDefs.kOID_PRTMARKERSUPPLIESDESCRIP + "3", ApplianceDefs.kCARTRIDGE_MODEL_NUMBER_ELEMENT,
                            "kOID_PRTMARKERSUPPLIESDESCRIP3");
                    }
                    catch (EapMpsBillingNoDataAddedException)
                    {
                    }

                    try
                    {
                        queryConsumStatCartSerialNum(serviceTi3, SnmpDefs.kOID_MAGENTA_CART_SERIAL_NUMBER, ApplianceDefs.kCARTRIDGE_SERIAL_NUMBER_ELEMENT,
                            "kOID_MAGENTA_CART_SERIAL_NUMBER");
                    }
                    catch (EapMpsBillingNoDataAddedException)
                    {
                    }

                    try
                    {
                        RetrieveCartridgeVerificationInfo(serviceTi3, "3");
                    }
                    catch (EapMpsBillingNoDataAddedException)
                    {
                    }
                }
                catch (EapMpsBillingNoDataAddedException)
                {
                }

                // Yellow repeats the same sequence with index 4.
                var isYellowTonerInfoAdded = false;
                try
                {
                    try
                    {
                        queryToner_Ink_Levels(serviceTi4, SnmpDefs.kOID_YELLOW_TONER_LEVEL, SnmpDefs.kOID_YELLOW_MAX_TONER_LEVEL);
                        isYellowTonerInfoAdded = true;
                    }
                    catch (EapMpsBillingNoDataAddedException)
                    {
                    }

                    try
                    {
                        queryConsumStatManufactDate(serviceTi4,
                            SnmpDefs.kOID_YELLOW_CART_MANUFACTURE_DATE,
                            ApplianceDefs.kCARTRIDGE_MANUFACTURE_DATE_ELEMENT,
                            "kOID_YELLOW_CART_MANUFACTURE_DATE");
                    }
                    catch (EapMpsBillingNoDataAddedException)
                    {
                    }

                    try
                    {
                        QueryConsumableModelNumber(serviceTi4, SnmpDefs.kOID_PRTMARKERSUPPLIESDESCRIP + "4", ApplianceDefs.kCARTRIDGE_MODEL_NUMBER_ELEMENT,
                            "kOID_PRTMARKERSUPPLIESDESCRIP4");
                    }
                    catch (EapMpsBillingNoDataAddedException)
                    {
                    }

                    try
                    {
                        queryConsumStatCartSerialNum(serviceTi4,
                            SnmpDefs.kOID_YELLOW_CART_SERIAL_NUMBER,
                            ApplianceDefs.kCARTRIDGE_SERIAL_NUMBER_ELEMENT,
                            "kOID_YELLOW_CART_SERIAL_NUMBER");
                    }
                    catch (EapMpsBillingNoDataAddedException)
                    {
                    }

                    try
                    {
                        RetrieveCartridgeVerificationInfo(serviceTi4, "4");
                    }
                    catch (EapMpsBillingNoDataAddedException)
                    {
                    }
                }
                catch (EapMpsBillingNoDataAddedException)
                {
                }

                try
                {
                    // All four state values are read before any is decoded. A failure reading any
                    // one of them therefore skips decoding for every cartridge, because the catch
                    // below takes every exception type.
                    var bytearray1 = QueryBinaryObject(SnmpDefs.kOID_CONSUMABLE_CURRENT_STATE + "1.0", "kOID_CONSUMABLE_CURRENT_STATE1.0");
                    var bytearray2 = QueryBinaryObject(SnmpDefs.kOID_CONSUMABLE_CURRENT_STATE + "2.0", "kOID_CONSUMABLE_CURRENT_STATE2.0");
                    var bytearray3 = QueryBinaryObject(SnmpDefs.kOID_CONSUMABLE_CURRENT_STATE + "3.0", "kOID_CONSUMABLE_CURRENT_STATE3.0");
                    var bytearray4 = QueryBinaryObject(SnmpDefs.kOID_CONSUMABLE_CURRENT_STATE + "4.0", "kOID_CONSUMABLE_CURRENT_STATE4.0");

                    var statusByteCheckmaskArray = new[]
                    {
                        new[] { (sbyte)SnmpDefs.kONE, SnmpDefs.kCONFIGURABLE_LOW_MASK },
                        new[] { (sbyte)SnmpDefs.kTWO, SnmpDefs.kLOW_MASK },
                        new[] { (sbyte)SnmpDefs.kTWO, SnmpDefs.kOUT_MASK },
                        new[] { (sbyte)SnmpDefs.kTWO, SnmpDefs.kPASTOUT_MASK }
                    };

                    // The four rows line up by position with the four check rows above. The
                    // configurable-low and low checks both give the low alert, and the out and
                    // past-out checks both give the out alert, all under the toner control-panel
                    // element.
                    var statusByteTextArray = new[]
                    {
                        new[] {ApplianceDefs.kTONERCONTROLPANELSTATE_ELEMENT, SnmpDefs.kALERT_LOW}, new[] {ApplianceDefs.kTONERCONTROLPANELSTATE_ELEMENT, SnmpDefs.kALERT_LOW}, new[] {ApplianceDefs.kTONERCONTROLPANELSTATE_ELEMENT, SnmpDefs.kALERT_OUT}, new[] {ApplianceDefs.kTONERCONTROLPANELSTATE_ELEMENT, SnmpDefs.kALERT_OUT}
                    };

                    // A cartridge's state bytes are decoded only when authenticateCartridge
                    // accepts them. The call receives the array, its length, kZERO, kTHREE and the
                    // valid-status mask.
                    if (authenticateCartridge(serviceTi, bytearray1, bytearray1.Length, SnmpDefs.kZERO, SnmpDefs.kTHREE, SnmpDefs.kVALID_STATUS_MASK))
                    {
                        decodeByteResults_AddTextInfoElement(serviceTi, bytearray1, statusByteCheckmaskArray, statusByteTextArray);
                    }

                    if (authenticateCartridge(serviceTi2, bytearray2, bytearray2.Length, SnmpDefs.kZERO, SnmpDefs.kTHREE, SnmpDefs.kVALID_STATUS_MASK))
                    {
                        decodeByteResults_AddTextInfoElement(serviceTi2, bytearray2, statusByteCheckmaskArray, statusByteTextArray);
                    }

                    if (authenticateCartridge(serviceTi3, bytearray3, bytearray3.Length, SnmpDefs.kZERO, SnmpDefs.kTHREE, SnmpDefs.kVALID_STATUS_MASK))
                    {
                        decodeByteResults_AddTextInfoElement(serviceTi3, bytearray3, statusByteCheckmaskArray, statusByteTextArray);
                    }

                    if (authenticateCartridge(serviceTi4, bytearray4, bytearray4.Length, SnmpDefs.kZERO, SnmpDefs.kTHREE, SnmpDefs.kVALID_STATUS_MASK))
                    {
                        decodeByteResults_AddTextInfoElement(serviceTi4, bytearray4, statusByteCheckmaskArray, statusByteTextArray);
                    }
                }
                catch (Exception)
                {
                }

                // Black is kept when its level was read. Failing that, it is kept when decoding
                // added a control-panel state. Date, model, serial or verification data alone do
                // not keep it.
                if (isBlackTonerInfoAdded)
                {
                    TonerInfoPile.addElement(serviceTi);
                }
                else if (serviceTi.getElement(ApplianceDefs.kTONERCONTROLPANELSTATE_ELEMENT) !=
                         null)
                {
                    TonerInfoPile.addElement(serviceTi);
                }

                // Cyan is kept under the same rule as black.
                if (isCyanTonerInfoAdded)
                {
                    TonerInfoPile.addElement(serviceTi2);
                }
                else if (serviceTi2.getElement(ApplianceDefs.kTONERCONTROLPANELSTATE_ELEMENT) !=
                         null)
                {
                    TonerInfoPile.addElement(serviceTi2);
                }

                // Magenta is kept under the same rule.
                if (isMagentaTonerInfoAdded)
                {
                    TonerInfoPile.addElement(serviceTi3);
                }
                else if (serviceTi3.getElement(ApplianceDefs.kTONERCONTROLPANELSTATE_ELEMENT) !=
                         null)
                {
                    TonerInfoPile.addElement(serviceTi3);
                }

                // Yellow is kept under the same rule.
                if (isYellowTonerInfoAdded)
                {
                    TonerInfoPile.addElement(serviceTi4);
                }
                else if (serviceTi4.getElement(ApplianceDefs.kTONERCONTROLPANELSTATE_ELEMENT) !=
                         null)
                {
                    TonerInfoPile.addElement(serviceTi4);
                }

                // Reached even when every cartridge was dropped, so an empty pile is a final
                // result and later calls do not retry.
                TonerInfosQueried = true;
            }
        }

        /// <summary>
        /// Reports two consumables: the fuser kit on supply index 5 and the collection unit on
        /// supply index 6. Each is added to ConsumablesPile only when one of its queries marked it
        /// found. Every exception inside the queries is caught.
        /// </summary>
        protected internal override void DoConsumableQueries()
        {
            if (!ConsumablesQueried)
            {
                var foundConsumable = false;

                ConsumablesPile = new Pile();

                // Only the low and out masks are tested here. They pair by position with the
                // maintenance-kit control-panel texts below, so no configurable-low or past-out
                // state is reported for these units.
                var statusByteCheckmaskArray = new[]
                {
                    new[] { (sbyte)SnmpDefs.kTWO, SnmpDefs.kLOW_MASK }, new[] { (sbyte)SnmpDefs.kTWO, SnmpDefs.kOUT_MASK }
                };

                var statusByteTextArray = new[]
                {
                    new[] { ApplianceDefs.kMAINTENANCEKIT_CONTROLPANELSTATE_ELEMENT, SnmpDefs.kALERT_LOW },
                    new[] { ApplianceDefs.kMAINTENANCEKIT_CONTROLPANELSTATE_ELEMENT, SnmpDefs.kALERT_OUT }
                };

                TrackedInfo serviceTi =
                    CreateConsumable(ApplianceDefs.kATTR_FUSER);

                try
                {
                    // Reads supply 5's level against its max capacity. If this returns without
                    // throwing, the fuser is marked found, even when the model number lookup that
                    // follows throws.
                    queryMaintenanceKitsCheckForNeg2(serviceTi, SnmpDefs.kOID_PRTMARKERSUPPLIESLEVEL + "5", SnmpDefs.kOID_PRTMARKERSUPPLIESMAXCAPACITY + "5",
                        "kOID_PRTMARKERSUPPLIESLEVEL5", "kOID_PRTMARKERSUPPLIESMAXCAPACITY5");
                    foundConsumable = true;

                    QueryConsumableModelNumber(serviceTi, SnmpDefs.kOID_PRTMARKERSUPPLIESDESCRIP + "5", ApplianceDefs.kCONSUMABLE_MODEL_NUMBER_ELEMENT,
                        "kOID_PRTMARKERSUPPLIESDESCRIP5");
                }
                catch (Exception)
                {
                }

                // A separate try, so the state bytes are still read when the level query threw. A
                // decoded maintenance-kit control-panel state also marks the fuser found.
                try
                {
                    var bytearray1 = QueryBinaryObject(SnmpDefs.kOID_CONSUMABLE_CURRENT_STATE + "5.0", "kOID_CONSUMABLE_CURRENT_STATE5.0");
                    decodeByteResults_AddTextInfoElement(serviceTi, bytearray1, statusByteCheckmaskArray, statusByteTextArray);

                    if (serviceTi.getElement(ApplianceDefs.kMAINTENANCEKIT_CONTROLPANELSTATE_ELEMENT) != null)
                    {
                        foundConsumable = true;
                    }
                }
                catch (Exception)
                {
                }

                if (foundConsumable)
                {
                    ConsumablesPile.addElement(serviceTi);
                }

                // Reset before the collection unit so the fuser's result does not carry over. The
                // serviceTi variable is then reused for the new entry.
                foundConsumable = false;

                serviceTi =
                    CreateConsumable(ApplianceDefs.kATTR_COLLECTION_UNIT);

                try
                {
                    // The collection unit has no level query. Whether it is reported rests on
                    // state bytes 6.0 and the model number lookup.
                    var bytearray2 = QueryBinaryObject(SnmpDefs.kOID_CONSUMABLE_CURRENT_STATE + "6.0", "kOID_CONSUMABLE_CURRENT_STATE6.0");
                    decodeByteResults_AddTextInfoElement(serviceTi, bytearray2, statusByteCheckmaskArray, statusByteTextArray);

                    // With no low or out state decoded, the unit gets an OK maintenance-kit
                    // element. With one decoded, that text is copied into the maintenance-kit
                    // element; for example, a decoded out alert sets kMAINTENANCE_KIT_ELEMENT to
                    // kALERT_OUT.
                    if (serviceTi.getElement(ApplianceDefs.kMAINTENANCEKIT_CONTROLPANELSTATE_ELEMENT) == null)
                    {
                        AddTextInfo(serviceTi, ApplianceDefs.kMAINTENANCE_KIT_ELEMENT, SnmpDefs.kALERT_OK); //Add OK element
                        foundConsumable = true;
                    }
                    else
                    {
                        var str = serviceTi.getElement(ApplianceDefs.kMAINTENANCEKIT_CONTROLPANELSTATE_ELEMENT).
                            Value;

                        // A state value that is null, or is neither out nor low, adds no
                        // maintenance-kit element and does not mark the unit found at this point.
                        if (str != null)
                        {
                            if ((string.CompareOrdinal(str, SnmpDefs.kALERT_OUT) == 0
                                 || string.CompareOrdinal(str, SnmpDefs.kALERT_LOW) == 0))
                            {
                                AddTextInfo(serviceTi, ApplianceDefs.kMAINTENANCE_KIT_ELEMENT, str);
                                foundConsumable = true;
                            }
                        }
                    }

                    QueryConsumableModelNumber(serviceTi, SnmpDefs.kOID_PRTMARKERSUPPLIESDESCRIP + "6", ApplianceDefs.kCONSUMABLE_MODEL_NUMBER_ELEMENT,
                        "kOID_PRTMARKERSUPPLIESDESCRIP6");
                    // Reaching this line marks the unit found whatever the state branch did. So
                    // the unit is added whenever the byte read, decoding and model lookup all
                    // succeed. If the model lookup throws, the unit is kept only when a
                    // maintenance-kit element was already added.
                    foundConsumable = true;
                }
                catch (Exception)
                {
                }

                if (foundConsumable)
                {
                    ConsumablesPile.addElement(serviceTi);
                }

                // Set even when neither consumable was found, so an empty pile is final for this
                // instance.
                ConsumablesQueried = true;
            }
        }

        /// <summary>
        /// Hands all EIO queries to queryEioInfo with a fresh pile. An exception from queryEioInfo
        /// leaves the flag false, so the next call runs it again.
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
        /// Appends to OidsListToQuery, without clearing it first, the static list wrapped as plain
        /// SNMP GET operations. It then appends the base sets for disk page totals, paper-size
        /// combos, cartridge verification and EIO. Calling it again adds the same entries a second
        /// time.
        /// </summary>
        private void PopulateListWithSnmpGetOids()
        {
            OidsListToQuery.AddRange(bucketLevelOidsToQuery.Select(x => Tuple.Create(SnmpGetOperationType.SnmpGet, x)));
            OidsListToQuery.AddRange(RetrieveOids.QueryDiskTotalPageCountOids);
            // Passes the shared table built in the constructor, the same one DoPageCountQueries
            // hands to queryPaperSizeComboPageCounts, together with the combo simplex, duplex and
            // unit values.
            OidsListToQuery.AddRange(RetrieveOids.QueryPaperSizeComboPageCounts(_combinedPaperSizes, KComboSimplexCount, KComboDuplexCount, KComboSimplexUnit));
            // Indices 1 to 4 match those passed to RetrieveCartridgeVerificationInfo for black,
            // cyan, magenta and yellow.
            OidsListToQuery.AddRange(RetrieveOids.RetrieveCartridgeVerificationInfoOids("1"));
            OidsListToQuery.AddRange(RetrieveOids.RetrieveCartridgeVerificationInfoOids("2"));
            OidsListToQuery.AddRange(RetrieveOids.RetrieveCartridgeVerificationInfoOids("3"));
            OidsListToQuery.AddRange(RetrieveOids.RetrieveCartridgeVerificationInfoOids("4"));
            OidsListToQuery.AddRange(RetrieveOids.QueryEioInfoOids());
        }
    }
}
