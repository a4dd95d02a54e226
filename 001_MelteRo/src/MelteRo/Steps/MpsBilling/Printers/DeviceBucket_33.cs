/*
 * Collects page counts and toner levels for one kind of device through SolvoZo's query helpers.
 * DoPageCountQueries builds three print records (all, color and mono totals) from the engine,
 * calculated-color and mono counts. It then has queryCopierCount add its own records straight into
 * the same pile. DoTonerInfoQueries tries a bi-state toner-level query per color and keeps only
 * colors that returned data. Both methods do nothing while their queried flags are set, and
 * PopulateListWithSnmpGetOids lists the toner OIDs and the four page-count OID groups these
 * queries use.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using MelteRo.Steps.MpsBilling.Printers.Common;
using MelteRo.Steps.MpsBilling.Protocols;
using EapNetworkLib;

namespace MelteRo.Steps.MpsBilling.Printers
{
    public class DeviceBucket_33 : SolvoZo
    {
        public DeviceBucket_33(NetLibDeviceCredentials credentials, DeviceAddress deviceAddress)
            : base(credentials, deviceAddress)
        {
        }

        /// <summary>
        /// Queries the device for a page count
        /// </summary>
        protected internal override void DoPageCountQueries()
        {
            if (!PageCountsQueried)
            {
                // A new pile replaces any earlier one, so a rerun after a failed call starts
                // empty.
                PageCountsPile = new Core.Pile();

                // Query the device for the page counts and populate the value into the queried pile
                var templatePageCounts =
                    CreatePageCounts(ApplianceDefs.kATTR_PRINT, ApplianceDefs.kATTR_ALL, ApplianceDefs.kATTR_TOTAL);
                // The all-colors total is read from the engine page count.
                QueryEnginePageCount(templatePageCounts);
                PageCountsPile.addElement(templatePageCounts);

                // The variable is reused for each new record, and each record is added right after
                // its query. The pile therefore holds all, color and mono records in that order,
                // followed by whatever the copier count adds.
                templatePageCounts =
                    CreatePageCounts(ApplianceDefs.kATTR_PRINT, ApplianceDefs.kATTR_COLOR, ApplianceDefs.kATTR_TOTAL);
                queryCalculateColorPageCount(templatePageCounts);
                PageCountsPile.addElement(templatePageCounts);

                templatePageCounts =
                    CreatePageCounts(ApplianceDefs.kATTR_PRINT, ApplianceDefs.kATTR_MONOCHROME,
                        ApplianceDefs.kATTR_TOTAL);
                queryMonoPageCount(templatePageCounts);
                PageCountsPile.addElement(templatePageCounts);

                // Query the device for the copier count and populate the values into the queried pile
                queryCopierCount(PageCountsPile);

                // Set only after the copier count returns, so a throw from any of the four
                // page-count steps makes the next call rerun all of them with a fresh pile.
                PageCountsQueried = true;
            }
        }

        /// <summary>
        /// Queries the device for consumable info.
        /// </summary>
        protected internal override void DoTonerInfoQueries()
        {
            if (!TonerInfosQueried)
            {
                TonerInfoPile = new Core.Pile();

                var templateTonerInfoBlack = CreateTonerInfo(ApplianceDefs.kATTR_BLACK);
                var templateTonerInfoCyan = CreateTonerInfo(ApplianceDefs.kATTR_CYAN);
                var templateTonerInfoMagenta = CreateTonerInfo(ApplianceDefs.kATTR_MAGENTA);
                var templateTonerInfoYellow = CreateTonerInfo(ApplianceDefs.kATTR_YELLOW);

                // attempt to query for the black toner info
                var blackConsumableFound = false;
                // The found flag is set only after queryBiStateTonerLevel returns. A no-data
                // exception leaves black out of TonerInfoPile while the remaining colors are still
                // tried.
                try
                {
                    queryBiStateTonerLevel(templateTonerInfoBlack, SnmpDefs.kOID_BLACK_TONER_LEVEL);
                    blackConsumableFound = true;
                }
                catch (Core.EapMpsBillingNoDataAddedException)
                {
                }

                // attempt to query for the cyan toner info
                var cyanConsumableFound = false;
                // Cyan, magenta and yellow use the same pattern with their own toner-level OIDs.
                try
                {
                    queryBiStateTonerLevel(templateTonerInfoCyan, SnmpDefs.kOID_CYAN_TONER_LEVEL);
                    cyanConsumableFound = true;
                }
                catch (Core.EapMpsBillingNoDataAddedException)
                {
                }

                // attempt to query for the magenta toner info
                var magentaConsumableFound = false;
                try
                {
                    queryBiStateTonerLevel(templateTonerInfoMagenta, SnmpDefs.kOID_MAGENTA_TONER_LEVEL);
                    magentaConsumableFound = true;
                }
                catch (Core.EapMpsBillingNoDataAddedException)
                {
                }

                // attempt to query for the yellow toner info
                var yellowConsumableFound = false;
                try
                {
                    queryBiStateTonerLevel(templateTonerInfoYellow, SnmpDefs.kOID_YELLOW_TONER_LEVEL);
                    yellowConsumableFound = true;
                }
                catch (Core.EapMpsBillingNoDataAddedException)
                {
                }

                // Records are added in the order black, cyan, magenta, yellow, skipping colors
                // without data. For example, a device that returns data only for black yields a
                // pile with a single black record.
                if (blackConsumableFound)
                {
                    TonerInfoPile.addElement(templateTonerInfoBlack);
                }
                if (cyanConsumableFound)
                {
                    TonerInfoPile.addElement(templateTonerInfoCyan);
                }
                if (magentaConsumableFound)
                {
                    TonerInfoPile.addElement(templateTonerInfoMagenta);
                }
                if (yellowConsumableFound)
                {
                    TonerInfoPile.addElement(templateTonerInfoYellow);
                }

                // Set even if no color returned data, so an empty pile is kept and later calls do
                // not query again.
                TonerInfosQueried = true;
            }
        }

        /// <summary>
        /// One toner-level OID per color, matching the four OIDs DoTonerInfoQueries reads.
        /// </summary>
        private static readonly string[] bucketLevelOidsToQuery = new[]
        {
            SnmpDefs.kOID_BLACK_TONER_LEVEL,
            SnmpDefs.kOID_CYAN_TONER_LEVEL,
            SnmpDefs.kOID_MAGENTA_TONER_LEVEL,
            SnmpDefs.kOID_YELLOW_TONER_LEVEL
        };

        /// <summary>
        /// Appends the toner OIDs as SnmpGet tuples, then the engine, copier, color and mono
        /// page-count OID groups in that order. Nothing is cleared first, so repeated calls add
        /// duplicates.
        /// </summary>
        private void PopulateListWithSnmpGetOids()
        {
            OidsListToQuery.AddRange(bucketLevelOidsToQuery.Select(x => Tuple.Create(SnmpGetOperationType.SnmpGet, x)));
            OidsListToQuery.AddRange(RetrieveOids.QueryEnginePageCountOids);
            OidsListToQuery.AddRange(RetrieveOids.QueryCopierCountOids);
            OidsListToQuery.AddRange(RetrieveOids.QueryCalculateColorPageCountOids);
            OidsListToQuery.AddRange(RetrieveOids.QueryMonoPageCountOids);
        }
    }
}
