/*
 * Collects billing data from a device over SNMP: page counts (overall, per paper size and in
 * colour), detailed cartridge data per colour, a drum consumable, and EIO information. Each toner
 * record is filled with level, manufacture date, model number and serial number. The drum is read
 * through the supplies table at index 5. Every Do...Queries override builds a new Pile on the
 * SolvoZo base and sets the matching queried flag at the end, so repeated calls do not query
 * again. No-data exceptions are caught per query, so a missing OID leaves only that field
 * unfilled.
 */
namespace MelteRo.Steps.MpsBilling.Printers
{
    using MelteRo.Steps.MpsBilling.Core;
    using MelteRo.Steps.MpsBilling.Printers.Common;
    using MelteRo.Steps.MpsBilling.Protocols;
    using EapNetworkLib;

    public class DeviceBucket_17 : SolvoZo
    {
        /// <summary>
        /// Paper-size table built once in the constructor and used by every page-count query.
        /// </summary>
        private readonly string[][] paperSizes;

        public DeviceBucket_17(NetLibDeviceCredentials credentials, DeviceAddress deviceAddress)
            : base(credentials, deviceAddress)
        {
            // Eighteen supported page-size attribute values, including JPOSTS_71, JPOSTD_72 and
            // 16K_17, and ending with the unknown-size entry. Their order is the order of the
            // per-size page counts.
            string[] arrayOfSupportedPageSizeAttributeValues =
            {
                ApplianceDefs.kATTR_LETTER_2,
                ApplianceDefs.kATTR_LEGAL_3,
                ApplianceDefs.kATTR_A4_26,
                ApplianceDefs.kATTR_EXEC_1,
                ApplianceDefs.kATTR_COM10_81,
                ApplianceDefs.kATTR_MONARCH_80,
                ApplianceDefs.kATTR_INTC5_91,
                ApplianceDefs.kATTR_INTDL_90,
                ApplianceDefs.kATTR_JISB5_45,
                ApplianceDefs.kATTR_INTB5_100,
                ApplianceDefs.kATTR_CUSTOM_101,
                ApplianceDefs.kATTR_JPOSTS_71,
                ApplianceDefs.kATTR_JPOSTD_72,
                ApplianceDefs.kATTR_A5_25,
                ApplianceDefs.kATTR_16K_17,
                ApplianceDefs.kATTR_JEXEC_18,
                ApplianceDefs.kATTR_ISOB5_65,
                ApplianceDefs.kATTR_UNKNOWN_32767
            };

            // Combines the attribute list with MonoPaperSizeOids from the base, which is already
            // set up here because the base constructor runs first.
            paperSizes = DeviceTemplate.BuildPaperSizeArray(arrayOfSupportedPageSizeAttributeValues, MonoPaperSizeOids, 6);
        }

        /// <summary>
        /// Fills PageCountsPile in a fixed order: the all-print total, then the per-paper-size
        /// records, then the colour total.
        /// </summary>
        protected internal override void DoPageCountQueries()
        {
            if (!PageCountsQueried)
            {
                // A fresh pile replaces any earlier one. If a query throws, the flag stays false,
                // and the next call rebuilds from empty.
                PageCountsPile = new Pile();

                TrackedInfo pc = CreatePageCounts(ApplianceDefs.kATTR_PRINT, ApplianceDefs.kATTR_ALL, ApplianceDefs.kATTR_TOTAL);
                queryDiskTotalPageCount(pc);
                PageCountsPile.addElement(pc);
                // Adds per-size records straight into PageCountsPile, after the total record.
                queryAllPaperSizePageCounts(PageCountsPile, ApplianceDefs.kATTR_ALL, paperSizes, false);


                // pc is reused for the colour total; the all-print record is already in the pile.
                pc = CreatePageCounts(ApplianceDefs.kATTR_PRINT, ApplianceDefs.kATTR_COLOR, ApplianceDefs.kATTR_TOTAL);
                queryColorPageCount(pc);
                PageCountsPile.addElement(pc);
                // Set last, so a call that throws part-way will be retried in full.
                PageCountsQueried = true;
            }
        }

        /// <summary>
        /// Builds TonerInfoPile with one record per colour: black, cyan, magenta, yellow. Each
        /// record gets level, manufacture date, model number and serial number. No trap-table query
        /// is made.
        /// </summary>
        protected internal override void DoTonerInfoQueries()
        {
            if (!TonerInfosQueried)
            {
                TonerInfoPile = new Pile();

                // Records are created once here and filled in place by the queries that follow.
                TrackedInfo blackPc = CreateTonerInfo(ApplianceDefs.kATTR_BLACK);
                TrackedInfo cyanPc = CreateTonerInfo(ApplianceDefs.kATTR_CYAN);
                TrackedInfo magentaPc = CreateTonerInfo(ApplianceDefs.kATTR_MAGENTA);
                TrackedInfo yellowPc = CreateTonerInfo(ApplianceDefs.kATTR_YELLOW);

                // Each colour runs four queries, each with its own catch, so a no-data exception
                // from one field does not stop the remaining fields for that colour.
                bool tonerTonerInfoAdded = false;
                try
                {
                    tonerTonerInfoAdded = true;
                    try
                    {
                        queryToner_Ink_Levels(blackPc, SnmpDefs.kOID_BLACK_TONER_LEVEL, SnmpDefs.kOID_BLACK_MAX_TONER_LEVEL);
                    }
                    catch (EapMpsBillingNoDataAddedException)
                    {
                    }

                    try
                    {
                        // nameof turns the OID constant's identifier into the label passed with
                        // it.
                        queryConsumStatManufactDate(blackPc, SnmpDefs.kOID_BLACK_CART_MANUFACTURE_DATE, ApplianceDefs.kCARTRIDGE_MANUFACTURE_DATE_ELEMENT, nameof(SnmpDefs.kOID_BLACK_CART_MANUFACTURE_DATE));
                    }
                    catch (EapMpsBillingNoDataAddedException)
                    {
                    }

                    try
                    {
                        // Supply index 1 is appended to the descriptor OID for black; cyan,
                        // magenta and yellow use 2 to 4, and the drum uses 5. The label is written
                        // by hand because nameof cannot name a computed OID, so it must be changed
                        // together with the suffix.
                        QueryConsumableModelNumber(blackPc, SnmpDefs.kOID_PRTMARKERSUPPLIESDESCRIP + 1, ApplianceDefs.kCARTRIDGE_MODEL_NUMBER_ELEMENT, "kOID_PRTMARKERSUPPLIESDESCRIP1");
                    }
                    catch (EapMpsBillingNoDataAddedException)
                    {
                    }

                    try
                    {
                        // Serial number goes into the cartridge serial element; a no-data
                        // exception leaves that element unset.
                        queryConsumStatCartSerialNum(blackPc, SnmpDefs.kOID_BLACK_CART_SERIAL_NUMBER, ApplianceDefs.kCARTRIDGE_SERIAL_NUMBER_ELEMENT, nameof(SnmpDefs.kOID_BLACK_CART_SERIAL_NUMBER));
                    }
                    catch (EapMpsBillingNoDataAddedException)
                    {
                    }
                }
                catch (EapMpsBillingNoDataAddedException)
                {
                }
                // Cyan repeats the black block with its own OIDs and supply index 2.
                bool cyanTonerInfoAdded = false;
                try
                {
                    cyanTonerInfoAdded = true;
                    try
                    {
                        queryToner_Ink_Levels(cyanPc, SnmpDefs.kOID_CYAN_TONER_LEVEL, SnmpDefs.kOID_CYAN_MAX_TONER_LEVEL);
                    }
                    catch (EapMpsBillingNoDataAddedException)
                    {
                    }

                    try
                    {
                        queryConsumStatManufactDate(cyanPc, SnmpDefs.kOID_CYAN_CART_MANUFACTURE_DATE, ApplianceDefs.kCARTRIDGE_MANUFACTURE_DATE_ELEMENT, nameof(SnmpDefs.kOID_CYAN_CART_MANUFACTURE_DATE));
                    }
                    catch (EapMpsBillingNoDataAddedException)
                    {
                    }

                    try
                    {
                        // Suffix 2 for cyan; the label literal carries the same suffix and must
                        // change with it.
                        QueryConsumableModelNumber(cyanPc, SnmpDefs.kOID_PRTMARKERSUPPLIESDESCRIP + 2, ApplianceDefs.kCARTRIDGE_MODEL_NUMBER_ELEMENT, "kOID_PRTMARKERSUPPLIESDESCRIP2");
                    }
                    catch (EapMpsBillingNoDataAddedException)
                    {
                    }

                    try
                    {
                        queryConsumStatCartSerialNum(cyanPc, SnmpDefs.kOID_CYAN_CART_SERIAL_NUMBER, ApplianceDefs.kCARTRIDGE_SERIAL_NUMBER_ELEMENT, nameof(SnmpDefs.kOID_CYAN_CART_SERIAL_NUMBER));
                    }
                    catch (EapMpsBillingNoDataAddedException)
                    {
                    }
                }
                catch (EapMpsBillingNoDataAddedException)
                {
                }

                // Magenta repeats the pattern with supply index 3.
                bool magentaTonerInfoAdded = false;
                try
                {
                    magentaTonerInfoAdded = true;
                    try
                    {
                        queryToner_Ink_Levels(magentaPc, SnmpDefs.kOID_MAGENTA_TONER_LEVEL, SnmpDefs.kOID_MAGENTA_MAX_TONER_LEVEL);
                    }
                    catch (EapMpsBillingNoDataAddedException)
                    {
                    }

                    try
                    {
                        queryConsumStatManufactDate(magentaPc, SnmpDefs.kOID_MAGENTA_CART_MANUFACTURE_DATE, ApplianceDefs.kCARTRIDGE_MANUFACTURE_DATE_ELEMENT, nameof(SnmpDefs.kOID_MAGENTA_CART_MANUFACTURE_DATE));
                    }
                    catch (EapMpsBillingNoDataAddedException)
                    {
                    }

                    try
                    {
                        QueryConsumableModelNumber(magentaPc, SnmpDefs.kOID_PRTMARKERSUPPLIESDESCRIP + 3, ApplianceDefs.kCARTRIDGE_MODEL_NUMBER_ELEMENT, "kOID_PRTMARKERSUPPLIESDESCRIP3");
                    }
                    catch (EapMpsBillingNoDataAddedException)
                    {
                    }

                    try
                    {
                        queryConsumStatCartSerialNum(magentaPc, SnmpDefs.kOID_MAGENTA_CART_SERIAL_NUMBER, ApplianceDefs.kCARTRIDGE_SERIAL_NUMBER_ELEMENT, nameof(SnmpDefs.kOID_MAGENTA_CART_SERIAL_NUMBER));
                    }
                    catch (EapMpsBillingNoDataAddedException)
                    {
                    }
                }
                catch (EapMpsBillingNoDataAddedException)
                {
                }

                // Yellow repeats the pattern with supply index 4.
                bool yellowTonerInfoAdded = false;
                try
                {
                    yellowTonerInfoAdded = true;
                    try
                    {
                        queryToner_Ink_Levels(yellowPc, SnmpDefs.kOID_YELLOW_TONER_LEVEL, SnmpDefs.kOID_YELLOW_MAX_TONER_LEVEL);
                    }
                    catch (EapMpsBillingNoDataAddedException)
                    {
                    }

                    try
                    {
                        queryConsumStatManufactDate(yellowPc, SnmpDefs.kOID_YELLOW_CART_MANUFACTURE_DATE, ApplianceDefs.kCARTRIDGE_MANUFACTURE_DATE_ELEMENT, nameof(SnmpDefs.kOID_YELLOW_CART_MANUFACTURE_DATE));
                    }
                    catch (EapMpsBillingNoDataAddedException)
                    {
                    }

                    try
                    {
                        QueryConsumableModelNumber(yellowPc, SnmpDefs.kOID_PRTMARKERSUPPLIESDESCRIP + 4, ApplianceDefs.kCARTRIDGE_MODEL_NUMBER_ELEMENT, "kOID_PRTMARKERSUPPLIESDESCRIP4");
                    }
                    catch (EapMpsBillingNoDataAddedException)
                    {
                    }

                    try
                    {
                        queryConsumStatCartSerialNum(yellowPc, SnmpDefs.kOID_YELLOW_CART_SERIAL_NUMBER, ApplianceDefs.kCARTRIDGE_SERIAL_NUMBER_ELEMENT, nameof(SnmpDefs.kOID_YELLOW_CART_SERIAL_NUMBER));
                    }
                    catch (EapMpsBillingNoDataAddedException)
                    {
                    }
                }
                catch (EapMpsBillingNoDataAddedException)
                {
                }

                // Records enter the pile in black, cyan, magenta, yellow order, matching supply
                // indexes 1 to 4.
                if (tonerTonerInfoAdded)
                {
                    TonerInfoPile.addElement(blackPc);
                }
                if (cyanTonerInfoAdded)
                {
                    TonerInfoPile.addElement(cyanPc);
                }
                if (magentaTonerInfoAdded)
                {
                    TonerInfoPile.addElement(magentaPc);
                }
                if (yellowTonerInfoAdded)
                {
                    TonerInfoPile.addElement(yellowPc);
                }

                // Reached only if nothing above threw anything except the caught no-data
                // exception. Any other exception leaves the flag false.
                TonerInfosQueried = true;
            }
        }

        /// <summary>
        /// Queries a single drum consumable at supply index 5 and puts it in ConsumablesPile.
        /// </summary>
        protected internal override void DoConsumableQueries()
        {
            if (!ConsumablesQueried)
            {
                ConsumablesPile = new Pile();

                TrackedInfo ic = CreateConsumable(ApplianceDefs.kATTR_DRUM);
                // Both queries and addElement share one try. A no-data exception from either query
                // skips addElement, so the drum is left out and ConsumablesPile stays empty.
                try
                {
                    QueryConsumableModelNumber(ic, SnmpDefs.kOID_PRTMARKERSUPPLIESDESCRIP + 5, ApplianceDefs.kCONSUMABLE_MODEL_NUMBER_ELEMENT, "kOID_PRTMARKERSUPPLIESDESCRIP5");
                    // Reads the level and maximum capacity at supply index 5. The hand-written
                    // labels carry the same suffix as the OIDs.
                    queryMaintenanceKitsCheckForNeg2(ic, SnmpDefs.kOID_PRTMARKERSUPPLIESLEVEL + 5, SnmpDefs.kOID_PRTMARKERSUPPLIESMAXCAPACITY + 5, "kOID_PRTMARKERSUPPLIESLEVEL5", "kOID_PRTMARKERSUPPLIESMAXCAPACITY5");
                    ConsumablesPile.addElement(ic);
                }
                catch (EapMpsBillingNoDataAddedException)
                {
                }

                // Set even when the drum was left out, so an empty pile stays final until the flag
                // is cleared.
                ConsumablesQueried = true;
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
    }
}
