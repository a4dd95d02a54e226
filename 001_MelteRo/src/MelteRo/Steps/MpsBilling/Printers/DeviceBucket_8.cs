/*
 * Collects page counts for a device as an all-print total from the engine count plus whatever
 * queryAllInOneCounts puts into the same Pile, and its private OID list covers those two query
 * groups.
 */
using System.Collections.Generic;
using MelteRo.Steps.MpsBilling.Protocols;
using MelteRo.Steps.MpsBilling.Core;
using EapNetworkLib;
using MelteRo.Steps.MpsBilling.Printers.Common;

namespace MelteRo.Steps.MpsBilling.Printers
{
    public class DeviceBucket_8 : SolvoZo
    {
        public DeviceBucket_8(NetLibDeviceCredentials credentials, DeviceAddress deviceAddress)
            : base(credentials, deviceAddress)
        {            
        }

        protected internal override void DoPageCountQueries()
        {
            if (PageCountsQueried == false)
            {
                PageCountsPile = new Pile();

                TrackedInfo pageCounts = CreatePageCounts(ApplianceDefs.kATTR_PRINT,
                                                          ApplianceDefs.kATTR_ALL,
                                                          ApplianceDefs.kATTR_TOTAL);
                QueryEnginePageCount(pageCounts);
                PageCountsPile.addElement(pageCounts);

                // This call is passed the whole Pile rather than one TrackedInfo, after the
                // all-print total was added, and it runs under the same once-per-instance guard.
                queryAllInOneCounts(PageCountsPile);

                PageCountsQueried = true;
            }
        }

        private void PopulateListWithSnmpGetOids()
        {
            OidsListToQuery.AddRange(RetrieveOids.QueryEnginePageCountOids);
            OidsListToQuery.AddRange(RetrieveOids.QueryAllInOneCountsOids);
        }
    }
}
