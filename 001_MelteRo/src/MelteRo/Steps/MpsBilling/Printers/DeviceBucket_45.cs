/*
 * Reads page counts, toner and maintenance-kit data from one class of mono printer, and fills the
 * base class's piles. The constructor builds a paper-size table from a fixed key list and
 * registers the toner trap-table OIDs. DoPageCountQueries stores a total count plus per-size
 * counts from that table. DoTonerInfoQueries builds a single black toner record from level, date,
 * model, serial and verification queries, then applies trap-table toner alerts to it.
 * DoConsumableQueries adds a maintenance-kit record only when its model and level queries both
 * succeed.
 */
using System.Collections;
using System.Collections.Generic;
using MelteRo.Steps.MpsBilling.Core;
using MelteRo.Steps.MpsBilling.Printers.Common;
using MelteRo.Steps.MpsBilling.Protocols;
using EapNetworkLib;

namespace MelteRo.Steps.MpsBilling.Printers
{
    public class DeviceBucket_45 : SolvoZo
    {
        /// <summary>
        /// Built once in the constructor and read by every page-count query, so it must be filled
        /// before DoPageCountQueries runs.
        /// </summary>
        private readonly string[][] paperSizes;

        public DeviceBucket_45(NetLibDeviceCredentials credentials, DeviceAddress deviceAddress) : base(credentials, deviceAddress)
        {
            // Paper-size attribute keys in a fixed order. The trailing comments number the first
            // eighteen entries, and the unknown-size entry ends the list.
            string[] tmpKey = new string[]
            {
                ApplianceDefs.kATTR_LETTER_2,         	//1
                ApplianceDefs.kATTR_LEGAL_3,            //2
                ApplianceDefs.kATTR_A4_26,              //3
                ApplianceDefs.kATTR_EXEC_1,             //4
                ApplianceDefs.kATTR_COM10_81,           //5
                ApplianceDefs.kATTR_MONARCH_80,         //6
                ApplianceDefs.kATTR_INTC5_91,   		//7
                ApplianceDefs.kATTR_INTDL_90,   		//8
                ApplianceDefs.kATTR_JISB5_45,    		//9
                ApplianceDefs.kATTR_INTB5_100,          //10
                ApplianceDefs.kATTR_CUSTOM_101,         //11
                ApplianceDefs.kATTR_JPOSTD_72,          //12
                ApplianceDefs.kATTR_A5_25,              //13
                ApplianceDefs.kATTR_8K_19,              //14
                ApplianceDefs.kATTR_16K_17,             //15
                ApplianceDefs.kATTR_JEXEC_18,           //16
                ApplianceDefs.kATTR_85X13_10,           //17
                ApplianceDefs.kATTR_55X85_15,           //18
                ApplianceDefs.kATTR_UNKNOWN_32767
            };

            // Combines the keys with MonoPaperSizeOids. The 6 is passed through to
            // BuildPaperSizeArray unchanged.
            paperSizes = BuildPaperSizeArray(tmpKey, MonoPaperSizeOids, 6);
            // Runs after paperSizes is set, and adds the trap-table OIDs to the base class's query
            // list.
            PopulateListWithSnmpTableGetOids();
        }

        /// <summary>
        /// a little like a do-over of DamDevice::DoTRackedInfoQueries(), but only stores the pagecount
        /// info we've requested in its super-class' page_counts_queries_ element in an effort to make the
        /// counters for this device more informative
        /// </summary>
        protected internal override void DoPageCountQueries()
        {
            // Run-once guard: when the flag is set, the existing pile stays as it is.
            if (PageCountsQueried)
                return;

            PageCountsPile = new Pile();
            TrackedInfo trackedPagecounts = CreatePageCounts(ApplianceDefs.kATTR_PRINT, ApplianceDefs.kATTR_ALL, ApplianceDefs.kATTR_TOTAL);

            queryDiskTotalPageCount(trackedPagecounts);
            // This call receives the pile itself, not a record, with the all attribute and the
            // size table built in the constructor.
            queryAllPaperSizePageCounts(PageCountsPile, ApplianceDefs.kATTR_ALL, paperSizes, false);
            // The total-count record is added after the per-size query returns.
            PageCountsPile.addElement(trackedPagecounts);
            PageCountsQueried = true;
        }

        /// <summary>
        /// a little like a do-over of DamDevice::DoTonerInfoQueries()
        /// </summary>
        protected internal override void DoTonerInfoQueries()
        {
            if (TonerInfosQueried)
                return;

            TonerInfoPile = new Pile();
            // Only black is tracked here, so the pile holds at most one toner record.
            TrackedInfo trackedBlackInfo = CreateTonerInfo(ApplianceDefs.kATTR_BLACK);
            bool succeeds = false;
            try
            {
                succeeds = true;
                // Five black-toner queries, each with its own no-data catch, so a missing value
                // does not stop the ones after it.
                try
                {
                    queryToner_Ink_Levels(trackedBlackInfo, SnmpDefs.kOID_BLACK_TONER_LEVEL, SnmpDefs.kOID_BLACK_MAX_TONER_LEVEL);
                }
                catch (EapMpsBillingNoDataAddedException)
                {
                }
                try
                {
                    queryConsumStatManufactDate(trackedBlackInfo, SnmpDefs.kOID_BLACK_CART_MANUFACTURE_DATE, ApplianceDefs.kCARTRIDGE_MANUFACTURE_DATE_ELEMENT, "kOID_BLACK_CART_MANUFACTURE_DATE");
                }
                catch (EapMpsBillingNoDataAddedException)
                {
                }
                try
                {
                    // The model number is read from supplies-description index "1". The
                    // maintenance kit uses index "2".
                    QueryConsumableModelNumber(trackedBlackInfo, SnmpDefs.kOID_PRTMARKERSUPPLIESDESCRIP + "1", ApplianceDefs.kCARTRIDGE_MODEL_NUMBER_ELEMENT, "kOID_PRTMARKERSUPPLIESDESCRIP1");
                }
                catch (EapMpsBillingNoDataAddedException)
                {
                }
                try
                {
                    queryConsumStatCartSerialNum(trackedBlackInfo, SnmpDefs.kOID_BLACK_CART_SERIAL_NUMBER, ApplianceDefs.kCARTRIDGE_SERIAL_NUMBER_ELEMENT, "kOID_BLACK_CART_SERIAL_NUMBER");
                }
                catch (EapMpsBillingNoDataAddedException)
                {
                }
                try
                {
                    RetrieveCartridgeVerificationInfo(trackedBlackInfo, "1");
                }
                catch (EapMpsBillingNoDataAddedException)
                {
                }
            }
            catch (EapMpsBillingNoDataAddedException)
            {
            }
            // The trap-table step has its own try, so a no-data result here still lets the black
            // record be added below.
            try
            {
                Hashtable ht = Hashtable.Synchronized(new Hashtable());
                ArrayList tempToners = ArrayList.Synchronized(new ArrayList(1));
                tempToners.Add(trackedBlackInfo);
                ht["1"] = tempToners;
                // The table maps key "1" to a list holding the black record, and is passed with
                // the toner-low and toner-out alert codes.
                queryTrapTable_Toner(ht, SnmpDefs.kALERT_TONER_LOW_12, SnmpDefs.kALERT_TONER_OUT_13);
            }
            catch (EapMpsBillingNoDataAddedException)
            {
            }
            // The black record is added when succeeds is set, or else when it carries a
            // control-panel state element.
            if (succeeds)
                TonerInfoPile.addElement(trackedBlackInfo);
            else if (trackedBlackInfo.getElement(ApplianceDefs.kTONERCONTROLPANELSTATE_ELEMENT) != null)
                TonerInfoPile.addElement(trackedBlackInfo);
            TonerInfosQueried = true;
        }

        protected internal override void DoConsumableQueries()
        {
            // Third run-once guard, with its own flag and pile.
            if (ConsumablesQueried)
                return;
            ConsumablesPile = new Pile();
            TrackedInfo trackedMaintKit = CreateConsumable(ApplianceDefs.kATTR_MAINT_COMBO);
            // Model number and level share one try. A no-data exception from either skips the add,
            // so the kit enters the pile only when both queries complete.
            try
            {
                QueryConsumableModelNumber(trackedMaintKit, SnmpDefs.kOID_PRTMARKERSUPPLIESDESCRIP + "2", ApplianceDefs.kCONSUMABLE_MODEL_NUMBER_ELEMENT, "kOID_PRTMARKERSUPPLIESDESCRIP2");
                // The level and maximum capacity both use supply index "2", formed by appending
                // the suffix to each base OID.
                queryMaintenanceKitsCheckForNeg2(trackedMaintKit, SnmpDefs.kOID_PRTMARKERSUPPLIESLEVEL + "2", SnmpDefs.kOID_PRTMARKERSUPPLIESMAXCAPACITY + "2", "kOID_PRTMARKERSUPPLIESLEVEL2", "kOID_PRTMARKERSUPPLIESMAXCAPACITY2");
                ConsumablesPile.addElement(trackedMaintKit);
            }
            catch (EapMpsBillingNoDataAddedException)
            {
            }
            // Set even when the kit was not added, so a device without kit data is not queried
            // again.
            ConsumablesQueried = true;
        }

        /// <summary>
        /// Called from the constructor, and only adds the toner trap-table OIDs to OidsListToQuery.
        /// </summary>
        private void PopulateListWithSnmpTableGetOids()
        {
            OidsListToQuery.AddRange(RetrieveOids.QueryTrapTableToner);
        }
    }
}
