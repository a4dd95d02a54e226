/*
 * Supplies page-count and toner queries for a device group on top of SolvoZo. One total-print
 * counter is filled from the engine page count. Black toner is read as a three-state level derived
 * from its level and maximum-level OIDs. Both steps run once per instance, guarded by their
 * queried flags, and each rebuilds its pile from scratch before adding results.
 */
using System;
using System.Linq;
using MelteRo.Steps.MpsBilling.Core;
using MelteRo.Steps.MpsBilling.Printers.Common;
using MelteRo.Steps.MpsBilling.Protocols;
using EapNetworkLib;

namespace MelteRo.Steps.MpsBilling.Printers
{
    public class DeviceBucket_23 : SolvoZo
    {
        public DeviceBucket_23(NetLibDeviceCredentials credentials, DeviceAddress deviceAddress)
            : base(credentials, deviceAddress)
        {
        }

        protected internal override void DoPageCountQueries()
        {
            if (!PageCountsQueried)
            {
                PageCountsPile = new Pile();

                // A single counter entry is built, so the pile holds exactly one element after
                // this step.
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
                var BlackInkFound = false;
                try
                {
                    // The constant names are passed as text next to their OIDs; a no-data
                    // exception skips setting the flag, so black is not added.
                    queryTriStateTonerLevel(BlackInk, SnmpDefs.kOID_BLACK_TONER_LEVEL, SnmpDefs.kOID_BLACK_MAX_TONER_LEVEL,
                        "kOID_BLACK_TONER_LEVEL", "kOID_BLACK_MAX_TONER_LEVEL");
                    BlackInkFound = true;
                }
                catch (EapMpsBillingNoDataAddedException)
                {
                }
                if (BlackInkFound)
                    TonerInfoPile.addElement(BlackInk);

                // Marked done even when no black entry was added, so the query is not repeated.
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
