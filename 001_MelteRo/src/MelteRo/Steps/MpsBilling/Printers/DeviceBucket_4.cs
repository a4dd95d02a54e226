/*
 * Collects page counts for a model whose totals come from the engine page count, adding scanner,
 * copier, copy-scan and to-folder scan counts to the same Pile. The flag guard makes the work run
 * once per instance.
 */
namespace MelteRo.Steps.MpsBilling.Printers
{
    using Core;
    using Protocols;
    using EapNetworkLib;
    using Common;
    using System.Collections.Generic;

    public class DeviceBucket_4 : SolvoZo
    {
        public DeviceBucket_4(NetLibDeviceCredentials credentials, DeviceAddress deviceAddress)
            : base(credentials, deviceAddress)
        { }

        protected internal override void DoPageCountQueries()
        {
            if (!PageCountsQueried)
            {
                PageCountsPile = new Pile();
                var pileElement = CreatePageCounts(ApplianceDefs.kATTR_PRINT, ApplianceDefs.kATTR_ALL, ApplianceDefs.kATTR_TOTAL);

                // Only the engine count goes into the totals element; the four helpers below add
                // to the pile, which receives the totals element last.
                QueryEnginePageCount(pileElement);
                queryScannerCounts(PageCountsPile);
                queryCopierCount(PageCountsPile);
                queryCopyScanCounts(PageCountsPile);
                queryToFolderScanCounts(PageCountsPile);

                PageCountsPile.addElement(pileElement);
                PageCountsQueried = true;
            }
        }

        /// <summary>
        /// Appends OID sets in the same order as the query calls in DoPageCountQueries, one set per
        /// helper.
        /// </summary>
        private void PopulateListWithSnmpGetOids()
        {
            OidsListToQuery.AddRange(RetrieveOids.QueryEnginePageCountOids);
            OidsListToQuery.AddRange(RetrieveOids.QueryScannerCountsOids);
            OidsListToQuery.AddRange(RetrieveOids.QueryCopierCountOids);
            OidsListToQuery.AddRange(RetrieveOids.QueryCopyScanCountsOids);
            OidsListToQuery.AddRange(RetrieveOids.QueryToFolderScanCountsOids);
        }

    }
}
