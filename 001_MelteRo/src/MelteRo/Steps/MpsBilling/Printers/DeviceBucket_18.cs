/*
 * Gathers billing data for one printer model into piles held by the SolvoZo base: page counts,
 * black toner info, a maintenance-combo consumable and EIO info. Each Do...Queries override checks
 * its own Queried flag, replaces its Pile, runs its queries and sets the flag last, so a second
 * call keeps the first result. The constructor fixes the paper-size table that page-count queries
 * use and appends the toner trap-table OIDs to the inherited OidsListToQuery. In the toner and
 * consumable methods, EapMpsBillingNoDataAddedException is caught, so a missing value leaves data
 * out instead of ending the method.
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
    /// DeviceBucket_18
    /// </summary>
    public class DeviceBucket_18 : SolvoZo
    {
        /// <summary>
        /// Paper-size table built once in the constructor and passed to queryAllPaperSizePageCounts
        /// on the disk-total page-count path.
        /// </summary>
        private readonly string[][] paperSizes;

        /// <summary>
        /// EAP suppresses this constructor
        /// </summary>
        public DeviceBucket_18(EapNetworkLib.NetLibDeviceCredentials credentials, EapNetworkLib.DeviceAddress deviceAddress)
            : base(credentials, deviceAddress)
        {
            // Adding or removing an entry here changes the table that queryAllPaperSizePageCounts
            // is given for this model.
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
                , ApplianceDefs.kATTR_LETTER_R_258
                , ApplianceDefs.kATTR_A4_R_282
                , ApplianceDefs.kATTR_85X13_10
                , ApplianceDefs.kATTR_55X85_15
                , ApplianceDefs.kATTR_TABLOID_EXTRA_120
                , ApplianceDefs.kATTR_ISORA3_39
                , ApplianceDefs.kATTR_ISOB5_65
                , ApplianceDefs.kATTR_UNKNOWN_32767 //last
            };
            paperSizes = DeviceTemplate.BuildPaperSizeArray(kHpPaperSizes, MonoPaperSizeOids, 6);

            // Runs during construction, so the toner trap-table OIDs are already in
            // OidsListToQuery before any query method is called on the instance.
            PopulateListWithSnmpTableGetOids();
        }

        /// <summary>
        /// EAP suppresses this method
        /// </summary>
        protected internal override void DoPageCountQueries()
        {
            // Runs the queries at most once per instance; if a query below throws, the flag stays
            // false and the next call starts again with a fresh pile.
            if (!PageCountsQueried)
            {
                PageCountsPile = new Pile();

                TrackedInfo trackedInfo = CreatePageCounts(ApplianceDefs.kATTR_PRINT, ApplianceDefs.kATTR_ALL, ApplianceDefs.kATTR_TOTAL);
                // The disk-total path reads the disk total, per-size counts and mono duplex
                // counts; otherwise engine and duplex counts are read into the same trackedInfo.
                if (DiskTotalPageCountSupported)
                {
                    queryDiskTotalPageCount(trackedInfo);
                    // Gets the pile itself rather than trackedInfo, so per-size entries go into
                    // the pile before the total entry added below.
                    queryAllPaperSizePageCounts(PageCountsPile, ApplianceDefs.kATTR_ALL, paperSizes, false);
                    queryMonoDimplexPageCounts(trackedInfo);
                }
                else
                {
                    QueryEnginePageCount(trackedInfo);
                    queryDuplexPageCount(trackedInfo);
                }

                // Added after either branch, so the print/all/total entry is the last one placed
                // in the pile.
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
                    // Each query below has its own catch, so one missing value does not stop the
                    // later queries from filling trackedInfo.
                    dataAdded = true;

                    try { queryToner_Ink_Levels(trackedInfo, SnmpDefs.kOID_BLACK_TONER_LEVEL, SnmpDefs.kOID_BLACK_MAX_TONER_LEVEL); }
                    catch (EapMpsBillingNoDataAddedException) { }

                    try { queryConsumStatManufactDate(trackedInfo, SnmpDefs.kOID_BLACK_CART_MANUFACTURE_DATE, ApplianceDefs.kCARTRIDGE_MANUFACTURE_DATE_ELEMENT, "kOID_BLACK_CART_MANUFACTURE_DATE"); }
                    catch (EapMpsBillingNoDataAddedException) { }

                    // The "1" suffix selects supply index 1, the same index passed to
                    // RetrieveCartridgeVerificationInfo and used as the alert-hash key below.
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
                    // Entry "1" maps to a one-item list holding trackedInfo, the same object
                    // filled above, and the hash is passed to queryTrapTable_Toner with the toner
                    // low and out alert codes.
                    Hashtable alertsHashByTrayOrConsumableNum = Hashtable.Synchronized(new Hashtable());

                    ArrayList infoList = ArrayList.Synchronized(new ArrayList(1)); //initial capacity 1 b/c only one info(s) is added manually above
                    infoList.Add(trackedInfo);
                    alertsHashByTrayOrConsumableNum["1"] = infoList;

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

        /// <summary>
        /// EAP suppresses this method
        /// </summary>
        protected internal override void DoConsumableQueries()
        {
            if (!ConsumablesQueried)
            {
                ConsumablesPile = new Pile();
                TrackedInfo trackedInfo = CreateConsumable(ApplianceDefs.kATTR_MAINT_COMBO);
                try
                {
                    // Supply index 2 is used for the maintenance combo: model number first, then
                    // level and max capacity.
                    QueryConsumableModelNumber(trackedInfo, SnmpDefs.kOID_PRTMARKERSUPPLIESDESCRIP + "2", ApplianceDefs.kCONSUMABLE_MODEL_NUMBER_ELEMENT, "kOID_PRTMARKERSUPPLIESDESCRIP2");
                    queryMaintenanceKitsCheckForNeg2(trackedInfo, string.Concat(SnmpDefs.kOID_PRTMARKERSUPPLIESLEVEL, "2"), string.Concat(SnmpDefs.kOID_PRTMARKERSUPPLIESMAXCAPACITY, "2"),
                    "kOID_PRTMARKERSUPPLIESLEVEL2", "kOID_PRTMARKERSUPPLIESMAXCAPACITY2");
                    // Reached only if both queries return; an EapMpsBillingNoDataAddedException
                    // from either skips the add and leaves the consumables pile empty.
                    ConsumablesPile.addElement(trackedInfo);
                }
                catch (EapMpsBillingNoDataAddedException) { }
                ConsumablesQueried = true;
            }
        }

        /// <summary>
        /// EAP suppresses this method
        /// </summary>
        protected internal override void DoEioInfoQueries()
        {
            if (!EioInfoQueried)
            {
                EioInfoPile = new Pile();

                // queryEioInfo receives the pile and adds to it directly; no TrackedInfo is built
                // here.
                queryEioInfo(EioInfoPile);

                EioInfoQueried = true;
            }
        }

        private void PopulateListWithSnmpTableGetOids()
        {
            // Appends to the inherited list once per constructed instance; nothing here clears
            // what is already in it.
            OidsListToQuery.AddRange(RetrieveOids.QueryTrapTableToner);
        }
    }
}
