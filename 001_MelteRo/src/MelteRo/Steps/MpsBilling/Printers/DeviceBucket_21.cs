/*
 * Supplies the page-count and toner queries for one device group on top of SolvoZo. The page-count
 * step fills a single total-print counter from the engine page count. The toner step tries only
 * black toner, using its level and maximum-level OIDs. Each step runs at most once per instance,
 * guarded by its own queried flag, and starts from a fresh pile before filling it.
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
    public class DeviceBucket_21 : SolvoZo
    {
        public DeviceBucket_21(NetLibDeviceCredentials credentials, DeviceAddress deviceAddress)
            : base(credentials, deviceAddress)
        {
        }

        protected internal override void DoPageCountQueries()
        {
            if (!PageCountsQueried)
            {
                PageCountsPile = new Pile();

                // The counter is created before any query so that the engine page-count query has
                // an object to write into.
                TrackedInfo PagecountInfo = CreatePageCounts(ApplianceDefs.kATTR_PRINT, ApplianceDefs.kATTR_ALL, ApplianceDefs.kATTR_TOTAL);

                QueryEnginePageCount(PagecountInfo);

                PageCountsPile.addElement(PagecountInfo);

                PageCountsQueried = true;
            }
        }

        protected internal override void DoTonerInfoQueries()
        {
            if (!TonerInfosQueried)
            {
                TonerInfoPile = new Pile();

                var BlackInk = CreateTonerInfo(ApplianceDefs.kATTR_BLACK);
                // The flag turns true only after the query returns, so a no-data exception leaves
                // black out of the pile.
                var BlackInkFound = false;
                try
                {
                    queryToner_Ink_Levels(BlackInk, SnmpDefs.kOID_BLACK_TONER_LEVEL, SnmpDefs.kOID_BLACK_MAX_TONER_LEVEL);
                    BlackInkFound = true;
                }
                catch (EapMpsBillingNoDataAddedException)
                {
                }
                if (BlackInkFound)
                    TonerInfoPile.addElement(BlackInk);

                // Set even when black was skipped, so a device without toner data is not queried
                // again.
                TonerInfosQueried = true;
            }
        }

        private void PopulateListWithSnmpGetOids()
        {
            // Common functionality
            OidsListToQuery.AddRange(bucketLevelOidsToQuery.Select(x => Tuple.Create(SnmpGetOperationType.SnmpGet, x)));

            OidsListToQuery.AddRange(RetrieveOids.QueryEnginePageCountOids);
        }

        // List of supply level OIDs.
        static readonly string[] bucketLevelOidsToQuery = new string[] {
            // Toner supplies
            SnmpDefs.kOID_BLACK_TONER_LEVEL,
            SnmpDefs.kOID_BLACK_MAX_TONER_LEVEL,
        };
    }
}
