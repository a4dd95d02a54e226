using System;
using System.Linq;
using MelteRo.Steps.MpsBilling.Printers.Common;
using EapNetworkLib;
using MelteRo.Steps.MpsBilling.Core;
using MelteRo.Steps.MpsBilling.Protocols;

namespace MelteRo.Steps.MpsBilling.Printers
{
    /// <summary>
    /// This is for peak2
    /// </summary>
    public class DeviceBucket_28 : SolvoZo    // inherit from DeviceTemplate
    {
        /// <summary>
        /// Only the black toner level OID is listed here; the engine and copy/print page-count OID
        /// lists are appended after it in PopulateListWithSnmpGetOids.
        /// </summary>
        private static readonly string[] bucketLevelOidsToQuery =
            new[] {
                                    SnmpDefs.kOID_BLACK_TONER_LEVEL,
                 };

        public DeviceBucket_28(NetLibDeviceCredentials credentials, DeviceAddress deviceAddress)
            : base(credentials, deviceAddress)
        {
        }

        /// <summary>
        /// Runs its queries once per instance; PageCountsQueried gates any repeat call so the pile
        /// is not rebuilt or refilled.
        /// </summary>
        protected internal override void DoPageCountQueries()  // override the virtual function
        {
            if (!PageCountsQueried)
            {
                // The pile is created before any query so it stays non-null even if every query
                // adds nothing.
                PageCountsPile = new Pile(); // If we don't initialize something then it's going to return null when calling GetLeg 

                TrackedInfo cur_info = CreatePageCounts(ApplianceDefs.kATTR_PRINT,
                                                        ApplianceDefs.kATTR_ALL,
                                                        ApplianceDefs.kATTR_TOTAL);

                QueryEnginePageCount(cur_info);
                
                // The engine total is added before queryTotalCopyPrintedCount runs, so that call
                // sees a pile that already holds the total entry.
                PageCountsPile.addElement(cur_info);

                // For some reason peak2 reports 2 separate values for black
                // and white and total. We want to use the one that counts only
                // black and white prints... 
                queryTotalCopyPrintedCount(PageCountsPile);

                PageCountsQueried = true;
            }
        }

        /// <summary>
        /// Only black toner is read, as a two-state level rather than a level over a maximum.
        /// </summary>
        protected internal override void DoTonerInfoQueries()
        {
            if (!TonerInfosQueried)
            {
                TonerInfoPile = new Pile(); // If we don't initialize something then it's going to return null when calling GetLeg 

                TrackedInfo blkToner = CreateTonerInfo(ApplianceDefs.kATTR_BLACK);
                bool allBlkTonerQueriesOk = false;

                try
                {
                    queryBiStateTonerLevel(blkToner, SnmpDefs.kOID_BLACK_TONER_LEVEL);
                    // Reached only when the level query does not throw; a NoDataAdded failure
                    // leaves the flag false and keeps black toner out of the pile.
                    allBlkTonerQueriesOk = true;
                }
                catch (EapMpsBillingNoDataAddedException)
                {
                    
                }

                if (allBlkTonerQueriesOk)
                {
                    TonerInfoPile.addElement(blkToner);
                }

                TonerInfosQueried = true;
            }
        }

        private void PopulateListWithSnmpGetOids()
        {
            // Each bucket OID becomes a plain Get operation, ahead of the page-count OID lists.
            OidsListToQuery.AddRange(
                (from x in bucketLevelOidsToQuery
                 select new Tuple<SnmpGetOperationType, string>(
                    SnmpGetOperationType.SnmpGet,
                    x))
                    .ToList()
                    );
            
            OidsListToQuery.AddRange(RetrieveOids.QueryEnginePageCountOids);
            OidsListToQuery.AddRange(RetrieveOids.QueryTotalCopyPrintedCountOids);
        }
    }
}
