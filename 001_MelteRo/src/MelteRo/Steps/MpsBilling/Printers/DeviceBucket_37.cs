/*
 * Reads billing data for a device with a single black supply. Page counts form one print/all/total
 * record, filled from the engine and duplex counters. Toner data is one black record built from
 * the level and maximum-level OIDs. Both queries run only while their done flag is false.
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
    public class DeviceBucket_37 : SolvoZo 
    {
        /// <summary>
        /// Constructor.
        /// </summary>
        /// <param name="credentials">Device credentials.</param>
        /// <param name="deviceAddress">Device Address.</param>
        public DeviceBucket_37(NetLibDeviceCredentials credentials, DeviceAddress deviceAddress) : base(credentials, deviceAddress)
        {
            
        }

        /// <summary>
        /// Queries the device for all page counts associated with the device.
        /// </summary>
        protected internal override void DoPageCountQueries()
        {
            if (!PageCountsQueried)
            {
                PageCountsPile = new Pile();
                TrackedInfo printCounts = CreatePageCounts(ApplianceDefs.kATTR_PRINT, ApplianceDefs.kATTR_ALL, ApplianceDefs.kATTR_TOTAL);
                QueryEnginePageCount(printCounts);
                queryDuplexPageCount(printCounts);
                PageCountsPile.addElement(printCounts);
                PageCountsQueried = true;
            }
        }

        /// <summary>
        /// Queries the device for the toner information
        /// </summary>
        protected internal override void DoTonerInfoQueries()
        {
            if (!TonerInfosQueried)
            {
                TonerInfoPile = new Pile();
                TrackedInfo info01 = CreateTonerInfo(ApplianceDefs.kATTR_BLACK);
                bool ampSuccess = false;
                try
                {
                    // The black record is added only if this call returns. On
                    // EapMpsBillingNoDataAddedException the pile stays empty but the flag is still
                    // set, so the query isn't retried.
                    queryToner_Ink_Levels(info01, SnmpDefs.kOID_BLACK_TONER_LEVEL, SnmpDefs.kOID_BLACK_MAX_TONER_LEVEL);
                    ampSuccess = true;
                }
                catch (EapMpsBillingNoDataAddedException) {}
                if (ampSuccess) {TonerInfoPile.addElement(info01); }
                TonerInfosQueried = true;
            }
        }

        /// <summary>
        /// Each OID here becomes an SnmpGetNext entry in the list built below.
        /// </summary>
        private static readonly String[] bucketLevelOidsToQuery = 
        {
            SnmpDefs.kOID_BLACK_TONER_LEVEL,
            SnmpDefs.kOID_BLACK_MAX_TONER_LEVEL,
        };
        
        private void PopulateListWithSnmpGetOids()
        {
            // AddRange appends without clearing, so each call adds the entries again. The level
            // OIDs go first, followed by the RetrieveOids page-count lists as they stand.
            OidsListToQuery.AddRange(bucketLevelOidsToQuery.Select(x => Tuple.Create(SnmpGetOperationType.SnmpGetNext, x)));
            OidsListToQuery.AddRange(RetrieveOids.QueryEnginePageCountOids);
            OidsListToQuery.AddRange(RetrieveOids.QueryDuplexPageCountOids);
        }
    }
}
