/*
 * Supplies page-count and toner queries for a device group on top of SolvoZo. Engine and duplex
 * counts are read into one total-print counter. Black toner is judged from alert-table entries
 * rather than level OIDs. The constructor registers the alert-table OIDs, so they are in
 * OidsListToQuery before any query step runs. Each step runs once, guarded by its queried flag.
 */
using System.Collections.Generic;
using MelteRo.Steps.MpsBilling.Core;
using MelteRo.Steps.MpsBilling.Printers.Common;
using MelteRo.Steps.MpsBilling.Protocols;
using EapNetworkLib;

namespace MelteRo.Steps.MpsBilling.Printers
{
    public class DeviceBucket_22 : SolvoZo
    {
        public DeviceBucket_22(NetLibDeviceCredentials credentials, DeviceAddress deviceAddress)
            : base(credentials, deviceAddress)
        {
            PopulateListWithSnmpTableGetOids();
        }

        protected internal override void DoPageCountQueries()
        {
            if (!PageCountsQueried)
            {
                PageCountsPile = new Pile();

                TrackedInfo PagecountInfo = CreatePageCounts(ApplianceDefs.kATTR_PRINT, ApplianceDefs.kATTR_ALL, ApplianceDefs.kATTR_TOTAL);

                QueryEnginePageCount(PagecountInfo);

                // Duplex count goes into the same counter object as the engine count, so the pile
                // ends up with one combined entry.
                queryDuplexPageCount(PagecountInfo);

                PageCountsPile.addElement(PagecountInfo);

                PageCountsQueried = true;
            }
        }

        protected internal override void DoTonerInfoQueries()
        {
            if (!TonerInfosQueried)
            {
                var blackTonerInfoFound = false;

                TonerInfoPile = new Pile();

                var BkToner = CreateTonerInfo(ApplianceDefs.kATTR_BLACK);
                try
                {
                    // Black is read as a two-state value from alert entries matching the given
                    // severity, group and low-toner constants; a no-data exception leaves the flag
                    // false.
                    queryTrapTable_BiStateToner(BkToner, SnmpDefs.kALERT_SEVERITY_5, SnmpDefs.kALERT_TONER_GROUP_11,
                        SnmpDefs.kALERT_TONER_LOW_12);
                    blackTonerInfoFound = true;
                }
                catch (EapMpsBillingNoDataAddedException)
                {
                }
                if (blackTonerInfoFound)
                    TonerInfoPile.addElement(BkToner);

                TonerInfosQueried = true;
            }

        }

        private void PopulateListWithSnmpGetOids()
        {
            // Common functionality
            OidsListToQuery.AddRange(RetrieveOids.QueryEnginePageCountOids);
            // Duplex OIDs follow the engine OIDs, the same order the page-count step uses.
            OidsListToQuery.AddRange(RetrieveOids.QueryDuplexPageCountOids);
        }

        private void PopulateListWithSnmpTableGetOids()
        {
            OidsListToQuery.AddRange(RetrieveOids.QueryTrapTableBiStateToner);
        }
    }
}
