/*
 * Reads a printer group's billing data over SNMP through the SolvoZo base helpers and collects it
 * into four piles: page counts, toner info, consumables and EIO info. Each Do...Queries method
 * checks its own Queried flag first and sets it only as its last step. A repeat call therefore
 * reuses the pile built earlier, while a run that throws before the end leaves the flag unset, so
 * the next call rebuilds. Supply index 1 to 4 is black, cyan, magenta and yellow, and index 5 is
 * the drum.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using EapNetworkLib;
using MelteRo.Steps.MpsBilling.Printers.Common;
using MelteRo.Steps.MpsBilling.Protocols;
using MelteRo.Steps.MpsBilling.Core;

namespace MelteRo.Steps.MpsBilling.Printers
{
    /// <summary>
    /// Reads page counts, toner levels, cartridge models and alerts, the drum and EIO info for this
    /// printer group on top of SolvoZo. The supply index of each colour and the drum is fixed in
    /// this class.
    /// </summary>
    public class DeviceBucket_47 : SolvoZo
    {
        public DeviceBucket_47(NetLibDeviceCredentials credentials, DeviceAddress deviceAddress) : base(credentials, deviceAddress)
        {
        }

        /// <summary>
        /// Creates the three engine print counters (all, colour, mono), each tagged with print, its
        /// kind and total, and queries each one before adding it. The scan, copy, fax and
        /// scan-to-folder helpers then add their own entries to the same pile. Entries land in the
        /// pile in call order.
        /// </summary>
        protected internal override void DoPageCountQueries()
        {
            if (PageCountsQueried) return;
            // There is no try block in this method, so an exception from any query leaves it
            // before PageCountsQueried is set and this pile is replaced on the next call.
            PageCountsPile = new Pile();

            //----------------------------------------
            // Print
            //----------------------------------------
            var enginePrintAllCount = CreatePageCounts(ApplianceDefs.kATTR_PRINT, ApplianceDefs.kATTR_ALL, ApplianceDefs.kATTR_TOTAL);
            QueryEnginePageCount(enginePrintAllCount);
            PageCountsPile.addElement(enginePrintAllCount);

            var enginePrintColorCount = CreatePageCounts(ApplianceDefs.kATTR_PRINT, ApplianceDefs.kATTR_COLOR, ApplianceDefs.kATTR_TOTAL);
            queryColorPageCount(enginePrintColorCount);
            PageCountsPile.addElement(enginePrintColorCount);

            var enginePrintMonoCount = CreatePageCounts(ApplianceDefs.kATTR_PRINT, ApplianceDefs.kATTR_MONOCHROME, ApplianceDefs.kATTR_TOTAL);
            queryMonoPageCount(enginePrintMonoCount);
            PageCountsPile.addElement(enginePrintMonoCount);

            //----------------------------------------
            // Scan
            //----------------------------------------
            queryScannerCounts(PageCountsPile);

            //----------------------------------------
            // Copy
            //----------------------------------------
            queryAllCopierCount(PageCountsPile);
            queryCopyScanCounts(PageCountsPile);

            //----------------------------------------
            // Fax
            //----------------------------------------
            queryInFaxCounts(PageCountsPile);
            queryOutFaxCounts(PageCountsPile);

            //----------------------------------------
            // ScanToFolder
            //----------------------------------------
            queryToFolderScanCounts(PageCountsPile);

            PageCountsQueried = true;
        }

        /// <summary>
        /// Builds one toner entry per colour from its level and model number, then decodes each
        /// cartridge's binary state into alert elements. Last, it adds the entries to
        /// TonerInfoPile.
        /// </summary>
        protected internal override void DoTonerInfoQueries()
        {
            if (TonerInfosQueried) return;
            TonerInfoPile = new Pile();

            //----------------------------------------
            // Toner Info
            //----------------------------------------
            var black = CreateTonerInfo(ApplianceDefs.kATTR_BLACK);
            var cyan = CreateTonerInfo(ApplianceDefs.kATTR_CYAN);
            var magenta = CreateTonerInfo(ApplianceDefs.kATTR_MAGENTA);
            var yellow = CreateTonerInfo(ApplianceDefs.kATTR_YELLOW);

            var hasBlack = false;
            // Each colour block wraps the level query and the model query in separate try blocks.
            // A no-data exception from the level query therefore does not skip the model query.
            try
            {
                hasBlack = true;

                // TONER LEVEL
                try
                {
                    // The level comes from a pair of colour-specific OIDs, the current reading and
                    // the maximum, passed in that order.
                    queryToner_Ink_Levels(black, SnmpDefs.kOID_BLACK_TONER_LEVEL, SnmpDefs.kOID_BLACK_MAX_TONER_LEVEL);
                }
                catch (EapMpsBillingNoDataAddedException) { }

                // CARTRIDGES
                try
                {
                    // The description OID suffix is the colour's supply index, here 1. The last
                    // string is the OID's name as a label, and it matches the suffix.
                    QueryConsumableModelNumber(black, SnmpDefs.kOID_PRTMARKERSUPPLIESDESCRIP + "1",
                        ApplianceDefs.kCARTRIDGE_MODEL_NUMBER_ELEMENT, "kOID_PRTMARKERSUPPLIESDESCRIP1");
                }
                catch (EapMpsBillingNoDataAddedException) { }
            }
            catch (EapMpsBillingNoDataAddedException)
            {
            }

            var hasCyan = false;
            try
            {
                hasCyan = true;

                // TONER LEVEL
                try
                {
                    // Cyan repeats the black pattern with supply index 2.
                    queryToner_Ink_Levels(cyan, SnmpDefs.kOID_CYAN_TONER_LEVEL, SnmpDefs.kOID_CYAN_MAX_TONER_LEVEL);
                }
                catch (EapMpsBillingNoDataAddedException) { }

                // CARTRIDGES
                try
                {
                    QueryConsumableModelNumber(cyan, SnmpDefs.kOID_PRTMARKERSUPPLIESDESCRIP + "2",
                        ApplianceDefs.kCARTRIDGE_MODEL_NUMBER_ELEMENT, "kOID_PRTMARKERSUPPLIESDESCRIP2");
                }
                catch (EapMpsBillingNoDataAddedException) { }
            }
            catch (EapMpsBillingNoDataAddedException)
            {
            }

            var hasMagenta = false;
            try
            {
                hasMagenta = true;
                // TONER LEVEL
                try
                {
                    // Magenta uses supply index 3.
                    queryToner_Ink_Levels(magenta, SnmpDefs.kOID_MAGENTA_TONER_LEVEL, SnmpDefs.kOID_MAGENTA_MAX_TONER_LEVEL);
                }
                catch (EapMpsBillingNoDataAddedException) { }

                // CARTRIDGES
                try
                {
                    QueryConsumableModelNumber(magenta, SnmpDefs.kOID_PRTMARKERSUPPLIESDESCRIP + "3",
                        ApplianceDefs.kCARTRIDGE_MODEL_NUMBER_ELEMENT, "kOID_PRTMARKERSUPPLIESDESCRIP3");

                }
                catch (EapMpsBillingNoDataAddedException) { }
            }
            catch (EapMpsBillingNoDataAddedException)
            {
            }

            var hasYellow = false;
            try
            {
                hasYellow = true;

                // TONER LEVEL
                try
                {
                    // Yellow uses supply index 4, the last toner index before the drum's 5.
                    queryToner_Ink_Levels(yellow, SnmpDefs.kOID_YELLOW_TONER_LEVEL, SnmpDefs.kOID_YELLOW_MAX_TONER_LEVEL);
                }
                catch (EapMpsBillingNoDataAddedException) { }

                // CARTRIDGES
                try
                {
                    QueryConsumableModelNumber(yellow, SnmpDefs.kOID_PRTMARKERSUPPLIESDESCRIP + "4",
                        ApplianceDefs.kCARTRIDGE_MODEL_NUMBER_ELEMENT, "kOID_PRTMARKERSUPPLIESDESCRIP4");
                }
                catch (EapMpsBillingNoDataAddedException) { }
            }
            catch (EapMpsBillingNoDataAddedException)
            {
            }

            // CARTRIDGES
            try
            {
                // Reads the raw state object for cartridge n at instance n.0. Its index matches
                // the same colour's description index above.
                var blackCartridge = QueryBinaryObject(SnmpDefs.kOID_CONSUMABLE_CURRENT_STATE + "1.0",
                    "kOID_CONSUMABLE_CURRENT_STATE1.0");
                var cyanCartridge = QueryBinaryObject(SnmpDefs.kOID_CONSUMABLE_CURRENT_STATE + "2.0",
                    "kOID_CONSUMABLE_CURRENT_STATE2.0");
                var magentaCartridge = QueryBinaryObject(SnmpDefs.kOID_CONSUMABLE_CURRENT_STATE + "3.0",
                    "kOID_CONSUMABLE_CURRENT_STATE3.0");
                var yellowCartridge = QueryBinaryObject(SnmpDefs.kOID_CONSUMABLE_CURRENT_STATE + "4.0",
                    "kOID_CONSUMABLE_CURRENT_STATE4.0");

                // Each mask row pairs by position with the alert row on the next line. A match on
                // the first mask gives the low alert, and a match on the second gives the out
                // alert. Both alerts are written to the control-panel state element.
                var masks = new[] { new sbyte[] { (sbyte)SnmpDefs.kTWO, SnmpDefs.kLOW_MASK }, new sbyte[] { (sbyte)SnmpDefs.kTWO, SnmpDefs.kOUT_MASK } };
                var alerts = new[] { new[] { ApplianceDefs.kTONERCONTROLPANELSTATE_ELEMENT, SnmpDefs.kALERT_LOW }, new[] { ApplianceDefs.kTONERCONTROLPANELSTATE_ELEMENT, SnmpDefs.kALERT_OUT } };

                // The state is decoded into alerts only when authenticateCartridge accepts it. It
                // checks the bytes against the valid-status mask, using the array's full length
                // and the kZERO and kTHREE arguments.
                if (authenticateCartridge(black, blackCartridge, blackCartridge.Length, SnmpDefs.kZERO, SnmpDefs.kTHREE, SnmpDefs.kVALID_STATUS_MASK))
                    decodeByteResults_AddTextInfoElement(black, blackCartridge, masks, alerts);

                if (authenticateCartridge(cyan, cyanCartridge, cyanCartridge.Length, SnmpDefs.kZERO, SnmpDefs.kTHREE, SnmpDefs.kVALID_STATUS_MASK))
                    decodeByteResults_AddTextInfoElement(cyan, cyanCartridge, masks, alerts);

                if (authenticateCartridge(magenta, magentaCartridge, magentaCartridge.Length, SnmpDefs.kZERO, SnmpDefs.kTHREE, SnmpDefs.kVALID_STATUS_MASK))
                    decodeByteResults_AddTextInfoElement(magenta, magentaCartridge, masks, alerts);

                if (authenticateCartridge(yellow, yellowCartridge, yellowCartridge.Length, SnmpDefs.kZERO, SnmpDefs.kTHREE, SnmpDefs.kVALID_STATUS_MASK))
                    decodeByteResults_AddTextInfoElement(yellow, yellowCartridge, masks, alerts);
            }
            catch (Exception) { }

            // A colour enters the pile when its flag is set, or otherwise when the state decode
            // gave it a control-panel element. The order is black, cyan, magenta, yellow.
            if (hasBlack)
                TonerInfoPile.addElement(black);
            else if (black.getElement(ApplianceDefs.kTONERCONTROLPANELSTATE_ELEMENT) != null)
                TonerInfoPile.addElement(black);

            if (hasCyan)
                TonerInfoPile.addElement(cyan);
            else if (cyan.getElement(ApplianceDefs.kTONERCONTROLPANELSTATE_ELEMENT) != null)
                TonerInfoPile.addElement(cyan);

            if (hasMagenta)
                TonerInfoPile.addElement(magenta);
            else if (magenta.getElement(ApplianceDefs.kTONERCONTROLPANELSTATE_ELEMENT) != null)
                TonerInfoPile.addElement(magenta);

            if (hasYellow)
                TonerInfoPile.addElement(yellow);
            else if (yellow.getElement(ApplianceDefs.kTONERCONTROLPANELSTATE_ELEMENT) != null)
                TonerInfoPile.addElement(yellow);

            TonerInfosQueried = true;
        }

        /// <summary>
        /// Builds the drum entry from supply index 5: its model number, then its level against its
        /// maximum capacity. The entry is added only when both queries complete.
        /// </summary>
        protected internal override void DoConsumableQueries()
        {
            if (ConsumablesQueried) return;
            ConsumablesPile = new Pile();

            //----------------------------------------
            // Consumables
            //----------------------------------------
            var drum = CreateConsumable(ApplianceDefs.kATTR_DRUM);

            // If either query throws the no-data exception, the add below is skipped and
            // ConsumablesPile stays empty. The flag is still set, so a later call does not retry.
            // Exceptions of other types are not caught here and leave the flag unset.
            try
            {
                QueryConsumableModelNumber(drum, SnmpDefs.kOID_PRTMARKERSUPPLIESDESCRIP + "5",
                    ApplianceDefs.kCONSUMABLE_MODEL_NUMBER_ELEMENT, "kOID_PRTMARKERSUPPLIESDESCRIP5");
                // The level and maximum-capacity OIDs both end in the drum's index 5. The two
                // strings after them are their labels, in the same order.
                queryMaintenanceKitsCheckForNeg2(drum, SnmpDefs.kOID_PRTMARKERSUPPLIESLEVEL + "5",
                    SnmpDefs.kOID_PRTMARKERSUPPLIESMAXCAPACITY + "5", "kOID_PRTMARKERSUPPLIESLEVEL5",
                    "kOID_PRTMARKERSUPPLIESMAXCAPACITY5");

                ConsumablesPile.addElement(drum);
            }
            catch (EapMpsBillingNoDataAddedException)
            {
            }

            ConsumablesQueried = true;
        }

        /// <summary>
        /// Delegates all EIO reads to queryEioInfo, which fills the fresh pile passed to it.
        /// </summary>
        protected internal override void DoEioInfoQueries()
        {
            if (EioInfoQueried) return;
            EioInfoPile = new Pile();

            queryEioInfo(EioInfoPile);

            // Set only after queryEioInfo returns, so if that call throws, the next call runs the
            // EIO query again.
            EioInfoQueried = true;
        }

        private void PopulateListWithSnmpGetOids()
        {
            OidsListToQuery.AddRange(bucketLevelOidsToQuery.Select(x => Tuple.Create(SnmpGetOperationType.SnmpGet, x)));
            OidsListToQuery.AddRange(RetrieveOids.QueryEnginePageCountOids);
            OidsListToQuery.AddRange(RetrieveOids.QueryColorPageCountOids);
            OidsListToQuery.AddRange(RetrieveOids.QueryMonoPageCountOids);
            OidsListToQuery.AddRange(RetrieveOids.QueryScannerCountsOids);
            OidsListToQuery.AddRange(RetrieveOids.QueryAllCopierCountOids);
            OidsListToQuery.AddRange(RetrieveOids.QueryCopyScanCountsOids);
            OidsListToQuery.AddRange(RetrieveOids.QueryInFaxCountsOids);
            OidsListToQuery.AddRange(RetrieveOids.QueryOutFaxCountsOids);
            OidsListToQuery.AddRange(RetrieveOids.QueryToFolderScanCountsOids);
            OidsListToQuery.AddRange(RetrieveOids.QueryEioInfoOids());
        }

        private static readonly string[] bucketLevelOidsToQuery =
        {
            SnmpDefs.kOID_BLACK_TONER_LEVEL,
            SnmpDefs.kOID_BLACK_MAX_TONER_LEVEL,
            SnmpDefs.kOID_PRTMARKERSUPPLIESDESCRIP + "1",

            SnmpDefs.kOID_CYAN_TONER_LEVEL,
            SnmpDefs.kOID_CYAN_MAX_TONER_LEVEL,
            SnmpDefs.kOID_PRTMARKERSUPPLIESDESCRIP + "2",

            SnmpDefs.kOID_MAGENTA_TONER_LEVEL,
            SnmpDefs.kOID_MAGENTA_MAX_TONER_LEVEL,
            SnmpDefs.kOID_PRTMARKERSUPPLIESDESCRIP + "3",

            SnmpDefs.kOID_YELLOW_TONER_LEVEL,
            SnmpDefs.kOID_YELLOW_MAX_TONER_LEVEL,
            SnmpDefs.kOID_PRTMARKERSUPPLIESDESCRIP + "4",

            SnmpDefs.kOID_CONSUMABLE_CURRENT_STATE + "1.0",
            SnmpDefs.kOID_CONSUMABLE_CURRENT_STATE + "2.0",
            SnmpDefs.kOID_CONSUMABLE_CURRENT_STATE + "3.0",
            SnmpDefs.kOID_CONSUMABLE_CURRENT_STATE + "4.0",

            SnmpDefs.kOID_PRTMARKERSUPPLIESLEVEL + "5",
            SnmpDefs.kOID_PRTMARKERSUPPLIESMAXCAPACITY + "5",
            SnmpDefs.kOID_PRTMARKERSUPPLIESDESCRIP + "5"
        };
    }
}
