/*
 * Gathers page-count and black-toner billing data for one printer model into piles held by the
 * SolvoZo base, with a Queried flag per method so each runs its queries once. Page counts always
 * read the disk total, then either per-size and scan counts or a duplex count, depending on
 * PaperSizeCountSupported. Toner data comes from the bi-state alert trap table, whose OIDs the
 * constructor appends to OidsListToQuery.
 */
#region Using Directives


using MelteRo.Steps.MpsBilling.Core;
using MelteRo.Steps.MpsBilling.Printers.Common;
using MelteRo.Steps.MpsBilling.Protocols;

#endregion Using Directives

namespace MelteRo.Steps.MpsBilling.Printers
{
    /// <summary>
    /// DeviceBucket_2
    /// </summary>
    public class DeviceBucket_2 : SolvoZo
    {
        private readonly string[][] paperSizes;

        /// <summary>
        /// EAP suppresses this constructor
        /// </summary>
        public DeviceBucket_2(EapNetworkLib.NetLibDeviceCredentials credentials, EapNetworkLib.DeviceAddress deviceAddress)
            : base(credentials, deviceAddress)
        {
            // A shorter size list than the wider models use; it is only read when
            // PaperSizeCountSupported is true.
            string[] kHpPaperSizes =
                {
                    ApplianceDefs.kATTR_LETTER_2
                    , ApplianceDefs.kATTR_LEGAL_3
                    , ApplianceDefs.kATTR_A4_26
                    , ApplianceDefs.kATTR_EXEC_1
                    , ApplianceDefs.kATTR_11X17_11
                    , ApplianceDefs.kATTR_A3_27
                    , ApplianceDefs.kATTR_COM10_81
                    , ApplianceDefs.kATTR_MONARCH_80
                    , ApplianceDefs.kATTR_INTC5_91
                    , ApplianceDefs.kATTR_INTDL_90
                    , ApplianceDefs.kATTR_JISB4_46
                    , ApplianceDefs.kATTR_JISB5_45
                    , ApplianceDefs.kATTR_INTB5_100
                    , ApplianceDefs.kATTR_CUSTOM_101
                    , ApplianceDefs.kATTR_JPOSTD_72
                    , ApplianceDefs.kATTR_A5_25
                    , ApplianceDefs.kATTR_8K_19
                    , ApplianceDefs.kATTR_16K_17
                    , ApplianceDefs.kATTR_JEXEC_18
                    , ApplianceDefs.kATTR_UNKNOWN_32767 //last
                };
            // Built once per instance; every page-count query run by this object reuses the same
            // table.
            paperSizes = DeviceTemplate.BuildPaperSizeArray(kHpPaperSizes, MonoPaperSizeOids, 6);

            PopulateListWithSnmpTableGetOids();
        }

        /// <summary>
        /// EAP suppresses this method
        /// </summary>
        protected internal override void DoPageCountQueries()
        {
            // Runs at most once per instance; if a query throws, the flag stays false and a later
            // call starts over with a new pile.
            if (!PageCountsQueried)
            {
                PageCountsPile = new Pile();

                TrackedInfo trackedInfo = CreatePageCounts(ApplianceDefs.kATTR_PRINT, ApplianceDefs.kATTR_ALL, ApplianceDefs.kATTR_TOTAL);
                // Read before the branch, so the disk total is queried whatever
                // PaperSizeCountSupported says.
                queryDiskTotalPageCount(trackedInfo);
                if (PaperSizeCountSupported)
                {
                    // Both per-size and queryMopyScanCounts calls get the pile directly and add
                    // their own entries ahead of the total entry.
                    queryAllPaperSizePageCounts(PageCountsPile, ApplianceDefs.kATTR_ALL, paperSizes, false);
                    queryMopyScanCounts(PageCountsPile);
                }
                else
                {
                    // Without per-size support, the duplex count goes into the same trackedInfo as
                    // the disk total.
                    queryDuplexPageCount(trackedInfo);
                }

                PageCountsPile.addElement(trackedInfo);

                PageCountsQueried = true;
            }
        }

        /// <summary>
        /// EAP suppresses this method
        /// </summary>
        protected internal override void DoTonerInfoQueries()
        {
            if (!TonerInfosQueried)
            {
                bool dataAdded = false;

                TonerInfoPile = new Pile();
                TrackedInfo trackedInfo = CreateTonerInfo(ApplianceDefs.kATTR_BLACK);

                try
                {
                    // If this throws EapMpsBillingNoDataAddedException, dataAdded stays false and
                    // no toner entry is added.
                    queryTrapTable_BiStateToner(trackedInfo
                        , SnmpDefs.kALERT_SEVERITY_5
                        , SnmpDefs.kALERT_TONER_GROUP_11
                        , SnmpDefs.kALERT_TONER_LOW_12);

                    dataAdded = true;
                }
                catch (EapMpsBillingNoDataAddedException) { }

                if (dataAdded)
                {
                    TonerInfoPile.addElement(trackedInfo);
                }

                // Set even for an empty pile, so the alert table is not queried again on later
                // calls.
                TonerInfosQueried = true;
            }
        }

        private void PopulateListWithSnmpTableGetOids()
        {
            // Runs once per constructed instance, appending the bi-state toner OIDs to the
            // inherited list.
            OidsListToQuery.AddRange(RetrieveOids.QueryTrapTableBiStateToner);
        }
    }
}
