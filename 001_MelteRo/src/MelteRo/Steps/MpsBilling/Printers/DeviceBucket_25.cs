/*
 * Supplies page-count and supply queries for a colour device group on top of SolvoZo. The
 * page-count step builds two counters: total prints from the engine and duplex counts, and colour
 * prints from the colour count. Toner and other consumables both come from a single control-panel
 * alert query that fills two piles at once. The constructor registers that query's OIDs up front,
 * and each step runs once, guarded by its queried flag.
 */
using System.Collections.Generic;
using MelteRo.Steps.MpsBilling.Core;
using MelteRo.Steps.MpsBilling.Printers.Common;
using MelteRo.Steps.MpsBilling.Protocols;
using EapNetworkLib;

namespace MelteRo.Steps.MpsBilling.Printers
{
    public class DeviceBucket_25 : SolvoZo
    {
        public DeviceBucket_25(NetLibDeviceCredentials credentials, DeviceAddress deviceAddress)
            : base(credentials, deviceAddress)
        {
            PopulateListWithSnmpTableGetOids();
        }

        protected internal override void DoPageCountQueries()
        {
            if (!PageCountsQueried)
            {
                PageCountsPile = new Pile();

                var PagecountInfo = CreatePageCounts(ApplianceDefs.kATTR_PRINT, ApplianceDefs.kATTR_ALL, ApplianceDefs.kATTR_TOTAL);
                QueryEnginePageCount(PagecountInfo);
                queryDuplexPageCount(PagecountInfo);
                PageCountsPile.addElement(PagecountInfo);

                // The variable is reused for a second, separate counter; the first was already
                // added, so the pile holds the total entry, then the colour entry.
                PagecountInfo = CreatePageCounts(ApplianceDefs.kATTR_PRINT, ApplianceDefs.kATTR_COLOR, ApplianceDefs.kATTR_TOTAL);
                queryColorPageCount(PagecountInfo);
                PageCountsPile.addElement(PagecountInfo);

                PageCountsQueried = true;
            }
        }

        protected internal override void DoTonerInfoQueries()
        {
            if (!TonerInfosQueried)
            {
                TonerInfoPile = new Pile();
                // Both piles are rebuilt before the query because it writes into each of them in
                // the same pass.
                ConsumablesPile = new Pile();
                query8550ControlPanelAlert(TonerInfoPile, ConsumablesPile);

                TonerInfosQueried = true;
            }
        }

        private void PopulateListWithSnmpGetOids()
        {
            // Common functionality
            OidsListToQuery.AddRange(RetrieveOids.QueryEnginePageCountOids);
            OidsListToQuery.AddRange(RetrieveOids.QueryDuplexPageCountOids);
            OidsListToQuery.AddRange(RetrieveOids.QueryColorPageCountOids);
        }

        private void PopulateListWithSnmpTableGetOids()
        {
            // These alert OIDs are added at construction, while the page-count OIDs are appended
            // by the method above.
            OidsListToQuery.AddRange(RetrieveOids.Query8550ControlPanelAlertOids);
        }
    }
}
