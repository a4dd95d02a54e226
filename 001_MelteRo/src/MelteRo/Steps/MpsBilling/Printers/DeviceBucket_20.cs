/*
 * Gathers billing data for one printer model into piles held by the SolvoZo base: page counts and
 * black toner info with its alerts. Each override checks its Queried flag, replaces its Pile, runs
 * its queries and sets the flag last, so repeat calls keep the first result. Page counts always
 * read the disk total and per-size counts, using the paper-size table built in the constructor,
 * which also appends the toner trap-table OIDs to OidsListToQuery. The toner method wraps each
 * query in its own catch so one missing value does not stop the rest.
 */
#region Using Directives

using System.Collections;

using MelteRo.Steps.MpsBilling.Core;
using MelteRo.Steps.MpsBilling.Printers.Common;
using MelteRo.Steps.MpsBilling.Protocols;

#endregion Using Directives

namespace MelteRo.Steps.MpsBilling.Printers
{
    /// <summary>
    /// DeviceBucket_20
    /// </summary>
    public class DeviceBucket_20 : SolvoZo
    {
        private readonly string[][] paperSizes;

        /// <summary>
        /// EAP suppresses this constructor
        /// </summary>
        public DeviceBucket_20(EapNetworkLib.NetLibDeviceCredentials credentials, EapNetworkLib.DeviceAddress deviceAddress)
            : base(credentials, deviceAddress)
        {
            // A smaller size set than the wider-format models; changing it changes the per-size
            // counts queried on every page-count run.
            string[] kHpPaperSizes =
            {
                ApplianceDefs.kATTR_LETTER_2
                , ApplianceDefs.kATTR_LEGAL_3
                , ApplianceDefs.kATTR_A4_26
                , ApplianceDefs.kATTR_EXEC_1
                , ApplianceDefs.kATTR_COM10_81
                , ApplianceDefs.kATTR_MONARCH_80
                , ApplianceDefs.kATTR_INTC5_91
                , ApplianceDefs.kATTR_INTDL_90
                , ApplianceDefs.kATTR_JISB5_45
                , ApplianceDefs.kATTR_INTB5_100
                , ApplianceDefs.kATTR_CUSTOM_101
                , ApplianceDefs.kATTR_JPOSTD_72
                , ApplianceDefs.kATTR_A5_25
                , ApplianceDefs.kATTR_16K_17
                , ApplianceDefs.kATTR_JEXEC_18
                , ApplianceDefs.kATTR_85X13_10
                , ApplianceDefs.kATTR_ISOB5_65
                , ApplianceDefs.kATTR_UNKNOWN_32767 //last
            };
            // Built once per instance and reused by each page-count run.
            paperSizes = DeviceTemplate.BuildPaperSizeArray(kHpPaperSizes, MonoPaperSizeOids, 6);

            PopulateListWithSnmpTableGetOids();
        }

        /// <summary>
        /// EAP suppresses this method
        /// </summary>
        protected internal override void DoPageCountQueries()
        {
            // Runs at most once per instance; an exception from a query leaves the flag false so a
            // later call retries with a fresh pile.
            if (!PageCountsQueried)
            {
                PageCountsPile = new Pile();

                TrackedInfo trackedInfo = CreatePageCounts(ApplianceDefs.kATTR_PRINT, ApplianceDefs.kATTR_ALL, ApplianceDefs.kATTR_TOTAL);
                // No capability branch here: the disk total and per-size counts are both always
                // queried.
                queryDiskTotalPageCount(trackedInfo);
                // Receives the pile directly, so per-size entries land before the total entry
                // added below.
                queryAllPaperSizePageCounts(PageCountsPile, ApplianceDefs.kATTR_ALL, paperSizes, false);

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
                TonerInfoPile = new Pile();
                TrackedInfo trackedInfo = CreateTonerInfo(ApplianceDefs.kATTR_BLACK);

                bool dataAdded = false;
                try
                {
                    // Each query below has its own catch, so one missing value does not keep the
                    // later queries from filling trackedInfo.
                    dataAdded = true;

                    try { queryToner_Ink_Levels(trackedInfo, SnmpDefs.kOID_BLACK_TONER_LEVEL, SnmpDefs.kOID_BLACK_MAX_TONER_LEVEL); }
                    catch (EapMpsBillingNoDataAddedException) { }

                    try { queryConsumStatManufactDate(trackedInfo, SnmpDefs.kOID_BLACK_CART_MANUFACTURE_DATE, ApplianceDefs.kCARTRIDGE_MANUFACTURE_DATE_ELEMENT, "kOID_BLACK_CART_MANUFACTURE_DATE"); }
                    catch (EapMpsBillingNoDataAddedException) { }

                    // The "1" suffix selects supply index 1, matching the index passed to
                    // RetrieveCartridgeVerificationInfo and the alert-hash key below.
                    try { QueryConsumableModelNumber(trackedInfo, SnmpDefs.kOID_PRTMARKERSUPPLIESDESCRIP + "1", ApplianceDefs.kCARTRIDGE_MODEL_NUMBER_ELEMENT, "kOID_PRTMARKERSUPPLIESDESCRIP1"); }
                    catch (EapMpsBillingNoDataAddedException) { }

                    try { queryConsumStatCartSerialNum(trackedInfo, SnmpDefs.kOID_BLACK_CART_SERIAL_NUMBER, ApplianceDefs.kCARTRIDGE_SERIAL_NUMBER_ELEMENT, "kOID_BLACK_CART_SERIAL_NUMBER"); }
                    catch (EapMpsBillingNoDataAddedException) { }

                    try { RetrieveCartridgeVerificationInfo(trackedInfo, "1"); }
                    catch (EapMpsBillingNoDataAddedException) { }
                }
                catch (EapMpsBillingNoDataAddedException) { } // no data is OK!!!

                try
                {
                    // Entry "1" maps to a one-item list holding trackedInfo, the object filled
                    // above, and the hash goes to queryTrapTable_Toner with the toner low and out
                    // alert codes.
                    Hashtable alertsHashByTrayOrConsumableNum = Hashtable.Synchronized(new Hashtable());

                    ArrayList infoList = ArrayList.Synchronized(new ArrayList(1)); //initial capacity 1 b/c only one info(s) is added manually above
                    infoList.Add(trackedInfo);
                    alertsHashByTrayOrConsumableNum["1"] = infoList;

                    // Wrapped in its own try, so missing alert data does not affect whether the
                    // toner entry is added below.
                    queryTrapTable_Toner(alertsHashByTrayOrConsumableNum, SnmpDefs.kALERT_TONER_LOW_12, SnmpDefs.kALERT_TONER_OUT_13);
                }
                catch (EapMpsBillingNoDataAddedException) { }

                //trackedInfo may not necessarily have data added - must check before adding it to the TonerInfoPile.
                if (dataAdded)
                {
                    //trackedInfo is filled - add it to the pile
                    TonerInfoPile.addElement(trackedInfo);
                }
                else
                {
                    //Toner controlpanel state is always added to TonerInfoPile, so just partially check.
                    if (trackedInfo.getElement(ApplianceDefs.kTONERCONTROLPANELSTATE_ELEMENT) != null)
                    {
                        TonerInfoPile.addElement(trackedInfo);
                    }
                }
                // Set even when nothing was found, so the toner queries are not repeated on the
                // next call.
                TonerInfosQueried = true;
            }
        }

        private void PopulateListWithSnmpTableGetOids()
        {
            // Runs once per constructed instance, appending the toner trap-table OIDs to the
            // inherited list.
            OidsListToQuery.AddRange(RetrieveOids.QueryTrapTableToner);
        }
    }
}
