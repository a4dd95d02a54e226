/*
 * Gathers page-count and black-toner billing data for one printer model into piles held by the
 * SolvoZo base. Each override checks its Queried flag, replaces its Pile, runs its queries and
 * then sets the flag, so later calls keep the first result. The constructor fixes the paper-size
 * table used on the disk-total page-count path and appends the bi-state toner trap-table OIDs to
 * OidsListToQuery. Toner data here comes from the alert trap table, so the toner pile holds either
 * one black entry or none.
 */
#region Using Directives


using MelteRo.Steps.MpsBilling.Core;
using MelteRo.Steps.MpsBilling.Printers.Common;
using MelteRo.Steps.MpsBilling.Protocols;

#endregion Using Directives

namespace MelteRo.Steps.MpsBilling.Printers
{
    /// <summary>
    /// DeviceBucket_19
    /// </summary>
    public class DeviceBucket_19 : SolvoZo
    {
        /// <summary>
        /// Paper-size table built once in the constructor and read by the disk-total branch of
        /// DoPageCountQueries.
        /// </summary>
        private readonly string[][] paperSizes;

        /// <summary>
        /// EAP suppresses this constructor
        /// </summary>
        public DeviceBucket_19(EapNetworkLib.NetLibDeviceCredentials credentials, EapNetworkLib.DeviceAddress deviceAddress)
            : base(credentials, deviceAddress)
        {
            // This model's list adds several sizes to the common set, which widens the per-size
            // counts queried.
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
                , ApplianceDefs.kATTR_JPOSTS_71
                , ApplianceDefs.kATTR_JPOSTD_72
                , ApplianceDefs.kATTR_A5_25
                , ApplianceDefs.kATTR_8K_19
                , ApplianceDefs.kATTR_16K_17
                , ApplianceDefs.kATTR_JEXEC_18
                , ApplianceDefs.kATTR_LETTER_R_258
                , ApplianceDefs.kATTR_A4_R_282
                , ApplianceDefs.kATTR_A6_24
                , ApplianceDefs.kATTR_JISB6_44
                , ApplianceDefs.kATTR_85X13_10
                , ApplianceDefs.kATTR_55X85_15
                , ApplianceDefs.kATTR_TABLOID_EXTRA_120
                , ApplianceDefs.kATTR_ISORA3_39
                , ApplianceDefs.kATTR_8K_270X390_33
                , ApplianceDefs.kATTR_16K_195X270_34
                , ApplianceDefs.kATTR_8K_260X368_35
                , ApplianceDefs.kATTR_16K_184X260_89
                , ApplianceDefs.kATTR_ISOB5_65
                , ApplianceDefs.kATTR_UNKNOWN_32767 //last
            };
            paperSizes = DeviceTemplate.BuildPaperSizeArray(kHpPaperSizes, MonoPaperSizeOids, 6);

            PopulateListWithSnmpTableGetOids();
        }

        /// <summary>
        /// EAP suppresses this method
        /// </summary>
        protected internal override void DoPageCountQueries()
        {
            // Queries run at most once per instance; an exception from a query leaves the flag
            // false so the next call retries with a new pile.
            if (!PageCountsQueried)
            {
                PageCountsPile = new Pile();

                TrackedInfo trackedInfo = CreatePageCounts(ApplianceDefs.kATTR_PRINT, ApplianceDefs.kATTR_ALL, ApplianceDefs.kATTR_TOTAL);
                // The disk-total path reads the total and per-size counts but no duplex count; the
                // other path reads engine and duplex counts into trackedInfo.
                if (DiskTotalPageCountSupported)
                {
                    queryDiskTotalPageCount(trackedInfo);
                    queryAllPaperSizePageCounts(PageCountsPile, ApplianceDefs.kATTR_ALL, paperSizes, false);
                }
                else
                {
                    QueryEnginePageCount(trackedInfo);
                    queryDuplexPageCount(trackedInfo);
                }

                // Added after the branch, so any per-size entries come before the total entry in
                // the pile.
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
                    // Called with the severity, toner-group and toner-low alert codes; if it
                    // throws EapMpsBillingNoDataAddedException, dataAdded stays false.
                    queryTrapTable_BiStateToner(trackedInfo
                        , SnmpDefs.kALERT_SEVERITY_5
                        , SnmpDefs.kALERT_TONER_GROUP_11
                        , SnmpDefs.kALERT_TONER_LOW_12);

                    dataAdded = true;
                }
                catch (EapMpsBillingNoDataAddedException) { }

                // Adds the entry only when the trap-table call returned, so a device with no
                // matching alert data ends with an empty toner pile.
                if (dataAdded)
                {
                    TonerInfoPile.addElement(trackedInfo);
                }

                // Set on both outcomes, so an empty result is not queried again.
                TonerInfosQueried = true;
            }
        }

        private void PopulateListWithSnmpTableGetOids()
        {
            // Supplies the bi-state toner OIDs that the trap-table call in DoTonerInfoQueries
            // relies on.
            OidsListToQuery.AddRange(RetrieveOids.QueryTrapTableBiStateToner);
        }
    }
}
