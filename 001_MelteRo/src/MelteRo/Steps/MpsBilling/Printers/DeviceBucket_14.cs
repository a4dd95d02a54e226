namespace MelteRo.Steps.MpsBilling.Printers
{
    using System.Collections.Generic;
    using EapNetworkLib;
    using Common;
    using Core;
    using Protocols;

    /// <summary>
    /// This class provides the OIDs and methods specific to this device bucket
    /// that are not already encapsulated in SolvoZo.
    /// </summary>
    public class DeviceBucket_14 : SolvoZo
    {
        /// <summary>
        /// Built once in the constructor from the size list below; the page-count queries and
        /// PopulateListWithSnmpGetOids read it afterwards.
        /// </summary>
        private readonly string[][] paperSizes;
        
        /// <summary>
        /// Constructor for the DeviceBucket_14 class
        /// </summary>
        /// <param name="credentials">Login credential for a device</param>
        /// <param name="deviceAddress">IP address or host name for a device</param>
        public DeviceBucket_14(NetLibDeviceCredentials credentials, DeviceAddress deviceAddress)
            : base(credentials, deviceAddress)
        {
            string[] paperSizeTypes = new string[] 
                               { 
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
                                    ApplianceDefs.kATTR_UNKNOWN_32767 
                               };
            // Each size in the list is paired with the mono paper-size OIDs through
            // BuildPaperSizeArray, with 6 passed as the last argument; adding or removing a size
            // here changes both the OIDs queried and the per-size counts reported.
            paperSizes = BuildPaperSizeArray(paperSizeTypes, MonoPaperSizeOids, 6);

            //Populating List with OIDs to be queried for with SNMP
            PopulateListWithSnmpTableGetOids();
        }

        /// <summary>
        /// This method calls into the protocol methods that gather the page count information
        /// and then stores it in a data structure.
        /// </summary>
        protected internal override void DoPageCountQueries()
        {
            // Guarded so repeated calls reuse the first result instead of querying the device
            // again; the flag is set only after the pile is filled.
            if (!PageCountsQueried)
            {
                PageCountsPile = new Pile();
                // This single total record is added to the pile after the per-size or duplex
                // query, so it is always present even when only one branch returns data.
                TrackedInfo pageCount = CreatePageCounts(ApplianceDefs.kATTR_PRINT, ApplianceDefs.kATTR_ALL,
                    ApplianceDefs.kATTR_TOTAL);
                queryDiskTotalPageCount(pageCount);
                // Per-size counts and the duplex count are alternatives: per-size counts go
                // straight into the pile as their own records, while the duplex count is stored on
                // the total record instead.
                if (PaperSizeCountSupported == true)
                    queryAllPaperSizePageCounts(PageCountsPile, ApplianceDefs.kATTR_ALL, paperSizes, false);
                else
                    queryDuplexPageCount(pageCount);
                
                PageCountsPile.addElement(pageCount);

                PageCountsQueried = true;
            }
        }

        /// <summary>
        /// This method calls into the protocol methods that gather the printer toner
        /// level information and then stores it in a data structure.
        /// </summary>
        protected internal override void DoTonerInfoQueries()
        {
            // Same run-once guard as the page counts; the toner pile is rebuilt only on the first
            // call.
            if (!TonerInfosQueried)
            {
                bool hasToner = false;
                TonerInfoPile = new Pile();
                TrackedInfo blackToner = CreateTonerInfo(ApplianceDefs.kATTR_BLACK);
                
                //NOTE: This device is mono.
                try
                {
					// Black toner state comes only from the alert table on this mono device; an
					// exception here skips setting hasToner, so no toner record is added when the
					// device reports nothing.
					queryTrapTable_BiStateToner(blackToner, SnmpDefs.kALERT_SEVERITY_5, SnmpDefs.kALERT_TONER_GROUP_11, SnmpDefs.kALERT_TONER_LOW_12);
                    hasToner = true;
                }
                catch (EapMpsBillingNoDataAddedException) { }
                
                if (hasToner)
                    TonerInfoPile.addElement(blackToner);

                TonerInfosQueried = true;
            }
        }

        /// <summary>
        /// This method populates the OIDs list
        /// </summary>
        private void PopulateListWithSnmpGetOids()
        {
            OidsListToQuery.AddRange(RetrieveOids.PaperSizeCountSupportedOids);
            OidsListToQuery.AddRange(RetrieveOids.QueryDiskTotalPageCountOids);
            OidsListToQuery.AddRange(RetrieveOids.QueryAllPaperSizePageCountsOids(paperSizes,KPaperTotalCharge,KPaperSimplexCount,KPaperSimplexUnit,KPaperDuplexCount,KPaperDuplexUnit));
            OidsListToQuery.AddRange(RetrieveOids.QueryDuplexPageCountOids);
        }

        /// <summary>
        /// This method populates the OIDs list
        /// </summary>
        private void PopulateListWithSnmpTableGetOids()
        {
			// Only the alert-table OIDs are registered from the constructor; the per-size and disk
			// OIDs in PopulateListWithSnmpGetOids are not added by any shown call.
			OidsListToQuery.AddRange(RetrieveOids.QueryTrapTableBiStateToner);
        }
        
    }
}
