/*
 * Collects page counts, black toner data and EIO data from a mono device and stores each kind in
 * its own pile from the base class. The constructor pairs paper-size names with MonoPaperSizeOids
 * into the paperSizes table, which the page count pass uses later. It also adds the toner
 * trap-table OIDs to OidsListToQuery. Each Do* method runs its queries only while its Queried flag
 * is false and sets the flag only at the end, so once a pass succeeds, later calls do nothing.
 */
using System.Collections;
using MelteRo.Steps.MpsBilling.Printers.Common;
using EapNetworkLib;
using MelteRo.Steps.MpsBilling.Core;
using MelteRo.Steps.MpsBilling.Protocols;
using System.Linq;

namespace MelteRo.Steps.MpsBilling.Printers
{
    /// <summary>
    /// This class harvests page count and supplies data from the device.
    /// Look at <see cref="SolvoZo"/> for more details.
    /// </summary>
    public class DeviceBucket_42 : SolvoZo
    {
        /// <summary>
        /// Paper-size table built once in the constructor and passed unchanged to
        /// queryAllPaperSizePageCounts on each page count pass.
        /// </summary>
        private readonly string[][] paperSizes;

        // constructor
        public DeviceBucket_42(NetLibDeviceCredentials credentials, DeviceAddress deviceAddress)
            : base(credentials, deviceAddress)
        {
            // these must be in the same order as the oids in the Resource!!!
            string[] paperSizesNames = new string[] {
				ApplianceDefs.kATTR_LETTER_2,
				ApplianceDefs.kATTR_LEGAL_3,
				ApplianceDefs.kATTR_A4_26,
				ApplianceDefs.kATTR_EXEC_1,
				ApplianceDefs.kATTR_11X17_11,
				ApplianceDefs.kATTR_A3_27,
				ApplianceDefs.kATTR_COM10_81,
				ApplianceDefs.kATTR_MONARCH_80,
				ApplianceDefs.kATTR_INTC5_91,
				ApplianceDefs.kATTR_INTDL_90,
				ApplianceDefs.kATTR_JISB4_46,
				ApplianceDefs.kATTR_JISB5_45,
				ApplianceDefs.kATTR_INTB5_100,
				ApplianceDefs.kATTR_CUSTOM_101,
				ApplianceDefs.kATTR_JPOSTD_72,
				ApplianceDefs.kATTR_A5_25,
				ApplianceDefs.kATTR_8K_19,
				ApplianceDefs.kATTR_16K_17,
				ApplianceDefs.kATTR_JEXEC_18,
				ApplianceDefs.kATTR_LETTER_R_258,
				ApplianceDefs.kATTR_A4_R_282,
				ApplianceDefs.kATTR_ISOB5_65,
				ApplianceDefs.kATTR_UNKNOWN_32767     // last one is always UNKNOWN
            };
            // The names are paired with MonoPaperSizeOids by position, so inserting or reordering
            // a name shifts every later pairing; UNKNOWN stays last. The 6 is passed as given.
            paperSizes = BuildPaperSizeArray(paperSizesNames, MonoPaperSizeOids, 6);

            // Runs in the constructor, so the trap-table OIDs are in OidsListToQuery before any
            // Do* method can be called on this instance.
            PopulateListWithSnmpTableGetOids();
        }

        /// <summary>
        /// Does harvesting for page count data.
        /// </summary>
        protected internal override void DoPageCountQueries()
        {
            // If an exception escapes, PageCountsQueried stays false and the next call starts
            // again with a new pile.
            if (!PageCountsQueried)
            {
                #region get printCounts

                // create pile to hold collected mono page counts
                PageCountsPile = new Pile();

                // create a TrackedInfo to hold totals.
                TrackedInfo totalPageInfo = CreatePageCounts(
                    ApplianceDefs.kATTR_PRINT, ApplianceDefs.kATTR_ALL, ApplianceDefs.kATTR_TOTAL);

                // Any unsupported-OID exception in this block stops the remaining queries in it
                // and is reported as a missing hard disk, even if a later query raised it.
                try
                {
                    // The disk total and the duplex counts below both write into totalPageInfo,
                    // which is added to the pile only at the end.
                    queryDiskTotalPageCount(totalPageInfo);

                    queryMonoDimplexPageCounts(totalPageInfo);

                    // Get the individual paper size totals.
                    queryAllPaperSizePageCounts(PageCountsPile,
                            ApplianceDefs.kATTR_ALL, paperSizes, false);

                    // From here on, the queries add their own records straight to PageCountsPile.
                    queryMopyScanCounts(PageCountsPile);

                    queryTotalCopyPrintedCount(PageCountsPile);

                    // get copy scans
                    queryCopyJobScanCount(PageCountsPile);

                    // get Digital send counts
                    queryDigitalSendCount(PageCountsPile);
                }
                catch (EapMpsBillingDeviceQueryUnsupportedOidException)
                {
                    // report the missing hard disk
                    string errorStr = ErrorDefs.BuildErrorStr("4", "2",
                        ApplianceDefs.kMINOR_ERROR_DEVQUERY, ApplianceDefs.kLOCAL_ERROR_HARD_DISK_MISSING);
                    string errorDef = ApplianceDefs.kLOCAL_ERROR_DEF_HARD_DISK_MISSING;
                    // Throwing here skips the fax counts, skips adding the total and leaves
                    // PageCountsQueried false, while records already added stay in the pile.
                    throw new EapMpsBillingDeviceQueryGeneralException(errorStr + " " + errorDef);
                }
                #endregion

                // This call is outside the try, so an unsupported OID here is not turned into the
                // hard-disk error.
                queryInFaxCounts(PageCountsPile);

                // Added after the disk and duplex queries have filled it, so the total follows the
                // per-size and other records in the pile.
                PageCountsPile.addElement(totalPageInfo);

                PageCountsQueried = true;
            }
        }

        /// <summary>
        /// Does harvesting for supplies like toner and paper.
        /// </summary>
        protected internal override void DoTonerInfoQueries()
        {
            // The same run-once guard as the page counts; TonerInfosQueried is set only at the
            // end.
            if (!TonerInfosQueried)
            {
                // create pile to hold collected data
                TonerInfoPile = new Pile();

                TrackedInfo blackTonerInfo
                    = CreateTonerInfo(ApplianceDefs.kATTR_BLACK);

                bool blackTonerAdded = false;
                // Each query below has its own catch, so a query that adds no data does not stop
                // the ones after it from filling blackTonerInfo.
                try
                {
                    blackTonerAdded = true;
                    try
                    {
                        queryToner_Ink_Levels(blackTonerInfo,
                            SnmpDefs.kOID_BLACK_TONER_LEVEL,
                            SnmpDefs.kOID_BLACK_MAX_TONER_LEVEL);
                    }
                    catch (EapMpsBillingNoDataAddedException)
                    {
                    }

                    try
                    {
                        queryConsumStatManufactDate(
                            blackTonerInfo,
                            SnmpDefs.kOID_BLACK_CART_MANUFACTURE_DATE,
                            ApplianceDefs.kCARTRIDGE_MANUFACTURE_DATE_ELEMENT,
                                "kOID_BLACK_CART_MANUFACTURE_DATE");
                    }
                    catch (EapMpsBillingNoDataAddedException)
                    {
                    }

                    try
                    {
                        // Supply index "1" is appended to the descriptions OID; the same index is
                        // passed to the verification query and used as the map key below.
                        QueryConsumableModelNumber(
                            blackTonerInfo,
                            SnmpDefs.kOID_PRTMARKERSUPPLIESDESCRIP + "1",
                            ApplianceDefs.kCARTRIDGE_MODEL_NUMBER_ELEMENT,
                                "kOID_PRTMARKERSUPPLIESDESCRIP1");
                    }
                    catch (EapMpsBillingNoDataAddedException)
                    {
                    }

                    try
                    {
                        queryConsumStatCartSerialNum(
                            blackTonerInfo,
                            SnmpDefs.kOID_BLACK_CART_SERIAL_NUMBER,
                            ApplianceDefs.kCARTRIDGE_SERIAL_NUMBER_ELEMENT,
                                "kOID_BLACK_CART_SERIAL_NUMBER");
                    }
                    catch (EapMpsBillingNoDataAddedException)
                    {
                    }

                    try
                    {
                        RetrieveCartridgeVerificationInfo(
                            blackTonerInfo,
                            "1");
                    }
                    catch (EapMpsBillingNoDataAddedException)
                    {
                    }
                }
                catch (EapMpsBillingNoDataAddedException)
                {
                }

                try
                {

                    // Maps a supply index to the records that belong to it. queryTrapTable_Toner
                    // gets this map together with the low and out alert constants, so its results
                    // can go into blackTonerInfo.
                    Hashtable tableTonerSupplyToInfoMap =
                        Hashtable.Synchronized(new Hashtable());

                    // A one-element list, because this device has a single black supply under
                    // index "1".
                    ArrayList blackList = ArrayList.Synchronized(new ArrayList(1));
                    blackList.Add(blackTonerInfo);

                    tableTonerSupplyToInfoMap["1"] = blackList;

                    queryTrapTable_Toner(
                        tableTonerSupplyToInfoMap,
                        SnmpDefs.kALERT_TONER_LOW_10,
                        SnmpDefs.kALERT_TONER_OUT_11);
                }
                catch (EapMpsBillingNoDataAddedException)
                { }


                // The record is added once the trap-table step has run, so it includes any state
                // that step wrote.
                if (blackTonerAdded)
                {
                    TonerInfoPile.addElement(blackTonerInfo);
                }
                else
                {
                    // we queried the toner but now have none
                    if (blackTonerInfo.getElement(ApplianceDefs.kTONERCONTROLPANELSTATE_ELEMENT) != null)
                    {
                        TonerInfoPile.addElement(blackTonerInfo);
                    }
                }
                // The flag is set only after the pile has been filled.
                TonerInfosQueried = true;
            }
        }

        /// <summary>
        /// Does harvesting for Eio information.
        /// </summary>
        protected internal override void DoEioInfoQueries()
        {
            // The run-once guard for EIO data; a new pile is made for each pass that actually
            // runs.
            if (!EioInfoQueried)
            {
                EioInfoPile = new Pile();

                // queryEioInfo fills the new pile, which then replaces any earlier EioInfoPile.
                queryEioInfo(EioInfoPile);

                EioInfoQueried = true;
            }
        }

        /// <summary>
        /// This method creates a list of OIDs that can be queried and then patched together into SNMPGetTable operations.
        /// </summary>
        private void PopulateListWithSnmpTableGetOids()
        {
            // OIDs for SNMP GetTable Operations
            this.OidsListToQuery.AddRange(RetrieveOids.QueryTrapTableToner);
        }
    }
}
