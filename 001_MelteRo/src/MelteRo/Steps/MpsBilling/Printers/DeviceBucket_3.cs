/*
 * Reads page counts, black toner and EIO data from a mono device over SNMP through overrides of
 * the SolvoZo base. The constructor builds one paper-size table from MonoPaperSizeOids. Page
 * counting uses that table only when the inherited DiskTotalPageCountSupported flag is set, and
 * otherwise falls back to engine and duplex counts. Each override fills a fresh Pile once and then
 * sets its "queried" flag, so repeated calls do nothing.
 */
using System.Linq;

using EapNetworkLib;

using MelteRo.Steps.MpsBilling.Printers;
using MelteRo.Steps.MpsBilling.Printers.Common;
using MelteRo.Steps.MpsBilling.Core;
using MelteRo.Steps.MpsBilling.Protocols;


namespace MelteRo.Steps.MpsBilling.Printers
{
    public class DeviceBucket_3 : SolvoZo    // inherit from DeviceTemplate
    {
        /// <summary>
        /// Table passed to queryAllPaperSizePageCounts, and only used on the branch where disk
        /// totals are supported.
        /// </summary>
        private readonly string[][] paperSizes;

        public DeviceBucket_3(NetLibDeviceCredentials credentials, DeviceAddress deviceAddress)
            : base(credentials, deviceAddress)
        {
            // Only these suffixes are requested, and the list order is the order passed to
            // BuildPaperSizeArray.
            string[] paperSizeOidSuffixes = new[] {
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
                ApplianceDefs.kATTR_UNKNOWN_32767
            };

            // Built only from the mono table. No combined or color table exists for this device.
            this.paperSizes = DeviceTemplate.BuildPaperSizeArray(paperSizeOidSuffixes, MonoPaperSizeOids, 6);
        }

        protected internal override void DoPageCountQueries()  // override the virtual function
        {
            if (!PageCountsQueried)
            {
                PageCountsPile = new Pile(); // If we don't initialize something then it's going to return null when calling GetLeg 

                TrackedInfo cur_info = CreatePageCounts(ApplianceDefs.kATTR_PRINT,
                                                        ApplianceDefs.kATTR_ALL,
                                                        ApplianceDefs.kATTR_TOTAL);

                // The branch decides which set of counters is queried, and both branches end with
                // the same single record added to the pile.
                if (DiskTotalPageCountSupported)
                {
                    queryDiskTotalPageCount(cur_info);  // not available on Peak 1
                    // Adds its entries straight to PageCountsPile before cur_info is added below,
                    // so in the pile the paper-size entries come first and the total record comes
                    // last.
                    queryAllPaperSizePageCounts(PageCountsPile, ApplianceDefs.kATTR_ALL, paperSizes, false);
                    // The returned count is discarded here. Only its effect on cur_info matters.
                    queryMonoDimplexPageCounts(cur_info);
                }
                else
                {
                    QueryEnginePageCount(cur_info);  // not available on Peak 2 
                    queryDuplexPageCount(cur_info);  // not available on Peak 2 
                }

                // Reached on both branches, so the pile always holds one total record unless a
                // query throws.
                PageCountsPile.addElement(cur_info);

                PageCountsQueried = true;
            }
        }

        /// <summary>
        /// Builds only a black toner record, using supply index "1" and the generic cartridge date
        /// and serial OIDs rather than color-specific ones.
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
                    // Set before the queries, and each query below swallows its own no-data
                    // exception, so the black record is added even if none of them adds data.
                    allBlkTonerQueriesOk = true;
                    try
                    {
                        queryToner_Ink_Levels(blkToner, SnmpDefs.kOID_BLACK_TONER_LEVEL, SnmpDefs.kOID_BLACK_MAX_TONER_LEVEL);
                    }
                    catch (EapMpsBillingNoDataAddedException)
                    {
                        // Ignore
                    }

                    // The next 4 queries might fail but we don't want to set allBlkTonerQueriesOk false
                    try
                    {
                        queryConsumStatManufactDate(blkToner, SnmpDefs.kOID_CART_MANUFACTURE_DATE, ApplianceDefs.kCARTRIDGE_MANUFACTURE_DATE_ELEMENT, "kOID_CART_MANUFACTURE_DATE");
                    }
                    catch (EapMpsBillingNoDataAddedException)
                    {
                        // Ignore
                    }

                    try
                    {
                        // Index "1" matches the index given to RetrieveCartridgeVerificationInfo
                        // below.
                        QueryConsumableModelNumber(blkToner, SnmpDefs.kOID_PRTMARKERSUPPLIESDESCRIP + "1", ApplianceDefs.kCARTRIDGE_MODEL_NUMBER_ELEMENT, "kOID_PRTMARKERSUPPLIESDESCRIP1");
                    }
                    catch (EapMpsBillingNoDataAddedException)
                    {
                        // Ignore
                    }

                    try
                    {
                        queryConsumStatCartSerialNum(blkToner, SnmpDefs.kOID_CART_SERIAL_NUMBER, ApplianceDefs.kCARTRIDGE_SERIAL_NUMBER_ELEMENT, "kOID_CART_SERIAL_NUMBER");
                    }
                    catch (EapMpsBillingNoDataAddedException)
                    {
                        // Ignore
                    }
                    try
                    {
                        RetrieveCartridgeVerificationInfo(blkToner, "1");
                    }
                    catch (EapMpsBillingNoDataAddedException)
                    {
                        // Ignore
                    }
                }
                catch (EapMpsBillingNoDataAddedException)
                {
                    // Ignore
                }

                // Only EapMpsBillingNoDataAddedException is caught. Any other exception escapes
                // before this point, so nothing is added and the flag stays false.
                if (allBlkTonerQueriesOk)
                {
                    TonerInfoPile.addElement(blkToner);
                }

                TonerInfosQueried = true;
            }
        }

        /// <summary>
        /// Hands the new pile to queryEioInfo, which fills it directly. This method adds no records
        /// itself.
        /// </summary>
        protected internal override void DoEioInfoQueries()
        {
            if (!EioInfoQueried)
            {
                EioInfoPile = new Pile(); // If we don't initialize something then it's going to return null when calling GetLeg 

                queryEioInfo(EioInfoPile);

                EioInfoQueried = true;
            }
        }
    }
}
