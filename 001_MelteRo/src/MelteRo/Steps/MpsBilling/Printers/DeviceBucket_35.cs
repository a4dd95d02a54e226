/*
 * Queries a printer over SNMP for billing data: page counts, four toner levels with cartridge
 * model numbers, and one drum consumable. Each result is stored as a TrackedInfo element in a Pile
 * held by the base class. Each Do...Queries override runs once per instance, guarded by a
 * base-class flag that is set only after its pile is filled. The inherited query helpers write
 * into the TrackedInfo passed to them, and a no-data exception from a single query is caught
 * locally so the remaining queries still run. The static OID table lists the same addresses these
 * queries read, grouped per supply.
 */
using MelteRo.Steps.MpsBilling.Printers.Common;
using MelteRo.Steps.MpsBilling.Protocols;
using EapNetworkLib;
using System;
using System.Collections.Generic;
using System.Linq;

namespace MelteRo.Steps.MpsBilling.Printers
{
    /// <summary>
    /// Holds no instance state of its own; the piles, flags and query helpers it uses come from the
    /// base class.
    /// </summary>
    public class DeviceBucket_35 : SolvoZo
    {
        /// <summary>
        /// Three entries per supply, in the order level, maximum, description. The generic supply
        /// OIDs take the supply index as a suffix: 1 to 4 for black, cyan, magenta and yellow, and
        /// 5 for the drum read in DoConsumableQueries.
        /// </summary>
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

            SnmpDefs.kOID_PRTMARKERSUPPLIESLEVEL + "5",
            SnmpDefs.kOID_PRTMARKERSUPPLIESMAXCAPACITY + "5",
            SnmpDefs.kOID_PRTMARKERSUPPLIESDESCRIP + "5"            
        };

        public DeviceBucket_35(NetLibDeviceCredentials credentials, DeviceAddress deviceAddress) : base(credentials, deviceAddress)
        {
        }

        protected override internal void DoPageCountQueries()
        {
            // A second call does nothing. The flag is set only at the end, so an exception other
            // than the caught type leaves it false, and the next call builds a fresh pile.
            if (PageCountsQueried == false)
            {
                PageCountsPile = new Pile();
                // Total pages first. The same variable is then reused for the color count, and
                // each element is added right after its query fills it.
                TrackedInfo queryPileElementPrintAll = CreatePageCounts(ApplianceDefs.kATTR_PRINT, ApplianceDefs.kATTR_ALL, ApplianceDefs.kATTR_TOTAL);
                QueryEnginePageCount(queryPileElementPrintAll);
                PageCountsPile.addElement(queryPileElementPrintAll);

                queryPileElementPrintAll = CreatePageCounts(ApplianceDefs.kATTR_PRINT, ApplianceDefs.kATTR_COLOR, ApplianceDefs.kATTR_TOTAL);
                queryColorPageCount(queryPileElementPrintAll);
                PageCountsPile.addElement(queryPileElementPrintAll);

                PageCountsQueried = true;
            }
        }

        /// <summary>
        /// All four TrackedInfo elements are created before any query, so each can be appended in
        /// fixed order at the end.
        /// </summary>
        protected override internal void DoTonerInfoQueries()
        {
            if (TonerInfosQueried == false)
            {
                TonerInfoPile = new Pile();
                TrackedInfo queryPileBlack = CreateTonerInfo(ApplianceDefs.kATTR_BLACK);
                TrackedInfo queryPileCyan = CreateTonerInfo(ApplianceDefs.kATTR_CYAN);
                TrackedInfo queryPileMagenta = CreateTonerInfo(ApplianceDefs.kATTR_MAGENTA);
                TrackedInfo queryPileYellow = CreateTonerInfo(ApplianceDefs.kATTR_YELLOW);

                // The flag is set before either query runs, so the black element reaches the pile
                // whether or not its queries add data. The separate inner catches keep a no-data
                // result from the level query from skipping the model-number query.
                bool isTonerInfoBlackAdded = false;
                try
                {
                    isTonerInfoBlackAdded = true;
                    // Process Black toner
                    try
                    {
                        queryToner_Ink_Levels(queryPileBlack, SnmpDefs.kOID_BLACK_TONER_LEVEL, SnmpDefs.kOID_BLACK_MAX_TONER_LEVEL);
                    }
                    catch (Core.EapMpsBillingNoDataAddedException)
                    {
                    }

                    try
                    {
                        // The last argument is the OID's name as text, with the same index suffix
                        // as the OID itself.
                        QueryConsumableModelNumber(queryPileBlack, SnmpDefs.kOID_PRTMARKERSUPPLIESDESCRIP + "1", ApplianceDefs.kCARTRIDGE_MODEL_NUMBER_ELEMENT, "kOID_PRTMARKERSUPPLIESDESCRIP1");
                    }
                    catch (Core.EapMpsBillingNoDataAddedException)
                    {
                    }
                }
                catch (Core.EapMpsBillingNoDataAddedException)
                {
                }

                // Cyan, magenta and yellow repeat the black pattern, using supply indexes 2, 3 and
                // 4.
                bool isTonerInfoCyanAdded = false;
                try
                {
                    isTonerInfoCyanAdded = true;
                    // Process Cyan toner
                    try
                    {
                        queryToner_Ink_Levels(queryPileCyan, SnmpDefs.kOID_CYAN_TONER_LEVEL, SnmpDefs.kOID_CYAN_MAX_TONER_LEVEL);
                    }
                    catch (Core.EapMpsBillingNoDataAddedException)
                    {
                    }

                    try
                    {
                        QueryConsumableModelNumber(queryPileCyan, SnmpDefs.kOID_PRTMARKERSUPPLIESDESCRIP + "2", ApplianceDefs.kCARTRIDGE_MODEL_NUMBER_ELEMENT, "kOID_PRTMARKERSUPPLIESDESCRIP2");
                    }
                    catch (Core.EapMpsBillingNoDataAddedException)
                    {
                    }
                }
                catch (Core.EapMpsBillingNoDataAddedException)
                {
                }

                bool isTonerInfoMagentaAdded = false;
                try
                {
                    isTonerInfoMagentaAdded = true;
                    // Process Magenta toner
                    try
                    {
                        queryToner_Ink_Levels(queryPileMagenta, SnmpDefs.kOID_MAGENTA_TONER_LEVEL, SnmpDefs.kOID_MAGENTA_MAX_TONER_LEVEL);
                    }
                    catch (Core.EapMpsBillingNoDataAddedException)
                    {
                    }

                    try
                    {
                        QueryConsumableModelNumber(queryPileMagenta, SnmpDefs.kOID_PRTMARKERSUPPLIESDESCRIP + "3", ApplianceDefs.kCARTRIDGE_MODEL_NUMBER_ELEMENT, "kOID_PRTMARKERSUPPLIESDESCRIP3");
                    }
                    catch (Core.EapMpsBillingNoDataAddedException)
                    {
                    }
                }
                catch (Core.EapMpsBillingNoDataAddedException)
                {
                }

                bool isTonerInfoYellowAdded = false;
                try
                {
                    isTonerInfoYellowAdded = true;
                    // Process Yellow toner
                    try
                    {
                        queryToner_Ink_Levels(queryPileYellow, SnmpDefs.kOID_YELLOW_TONER_LEVEL, SnmpDefs.kOID_YELLOW_MAX_TONER_LEVEL);
                    }
                    catch (Core.EapMpsBillingNoDataAddedException)
                    {
                    }

                    try
                    {
                        QueryConsumableModelNumber(queryPileYellow, SnmpDefs.kOID_PRTMARKERSUPPLIESDESCRIP + "4", ApplianceDefs.kCARTRIDGE_MODEL_NUMBER_ELEMENT, "kOID_PRTMARKERSUPPLIESDESCRIP4");
                    }
                    catch (Core.EapMpsBillingNoDataAddedException)
                    {
                    }
                }
                catch (Core.EapMpsBillingNoDataAddedException)
                {
                }

                // Elements are appended after all queries finish, in the order black, cyan,
                // magenta, yellow, so the pile order does not depend on which queries returned
                // data.
                if (isTonerInfoBlackAdded)
                {
                    TonerInfoPile.addElement(queryPileBlack);
                }

                if (isTonerInfoCyanAdded)
                {
                    TonerInfoPile.addElement(queryPileCyan);
                }

                if (isTonerInfoMagentaAdded)
                {
                    TonerInfoPile.addElement(queryPileMagenta);
                }

                if (isTonerInfoYellowAdded)
                {
                    TonerInfoPile.addElement(queryPileYellow);
                }

                TonerInfosQueried = true;
            }
        }

        /// <summary>
        /// Reads one consumable, the drum, at supply index 5.
        /// </summary>
        protected override internal void DoConsumableQueries()
        {
            if (ConsumablesQueried == false)
            {
                ConsumablesPile = new Pile();

                TrackedInfo queryPileDrum = CreateConsumable(ApplianceDefs.kATTR_DRUM);
                // Unlike the toner queries, these calls share one catch. If the model-number query
                // throws no-data, the level query and addElement are both skipped, and
                // ConsumablesPile stays empty. The flag below is still set, so the drum is not
                // queried again on this instance.
                try
                {
                    QueryConsumableModelNumber(queryPileDrum, SnmpDefs.kOID_PRTMARKERSUPPLIESDESCRIP + "5", ApplianceDefs.kCONSUMABLE_MODEL_NUMBER_ELEMENT, "kOID_PRTMARKERSUPPLIESDESCRIP5");
                    // The level and maximum-capacity OIDs share suffix 5 with the description
                    // above, so all three read the same supply entry.
                    queryMaintenanceKitsCheckForNeg2(queryPileDrum, SnmpDefs.kOID_PRTMARKERSUPPLIESLEVEL + "5", SnmpDefs.kOID_PRTMARKERSUPPLIESMAXCAPACITY + "5", "kOID_PRTMARKERSUPPLIESLEVEL5", "kOID_PRTMARKERSUPPLIESMAXCAPACITY5");
                    ConsumablesPile.addElement(queryPileDrum);
                }
                catch (Core.EapMpsBillingNoDataAddedException)
                {
                }
                ConsumablesQueried = true;
            }
        }

        /// <summary>
        /// Appends each table OID paired with a plain SnmpGet operation, then the two OID lists
        /// from RetrieveOids, into the base-class OidsListToQuery.
        /// </summary>
        private void PopulateListWithSnmpGetOids()
        {
            OidsListToQuery.AddRange(bucketLevelOidsToQuery.Select(x => (Tuple.Create(EapNetworkLib.SnmpGetOperationType.SnmpGet, x))));
            OidsListToQuery.AddRange(RetrieveOids.QueryEnginePageCountOids);
            OidsListToQuery.AddRange(RetrieveOids.QueryColorPageCountOids);
        }
    }
}
