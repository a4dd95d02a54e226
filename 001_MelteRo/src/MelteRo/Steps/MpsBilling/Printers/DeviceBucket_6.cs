using System;
using EapNetworkLib;
using MelteRo.Steps.MpsBilling.Protocols;
using MelteRo.Steps.MpsBilling.Printers.Common;
using MelteRo.Steps.MpsBilling.Core;
using static MelteRo.Steps.MpsBilling.Printers.Common.ApplianceDefs;

namespace MelteRo.Steps.MpsBilling.Printers
{
    /// <summary>
    /// Collects billing data for another printer family: total and colour counts, with paper-size
    /// counts when the disk counter is supported, and control panel toner alerts.
    /// </summary>
    public class DeviceBucket_6 : SolvoZo
    {
        readonly String[][] paperSizes;

        public DeviceBucket_6(NetLibDeviceCredentials credentials, DeviceAddress deviceAddress): base(credentials, deviceAddress)
        {
            var names = new String[] {kATTR_LETTER_2, kATTR_LEGAL_3, kATTR_A4_26, kATTR_EXEC_1, kATTR_A3_27, kATTR_COM10_81, kATTR_MONARCH_80, kATTR_INTC5_91, kATTR_INTDL_90, kATTR_JISB4_46, kATTR_JISB5_45, kATTR_INTB5_100, kATTR_CUSTOM_101, kATTR_JPOSTD_72, kATTR_A5_25, kATTR_8K_19, kATTR_16K_17, kATTR_JEXEC_18, kATTR_ISOB5_65, kATTR_UNKNOWN_32767};
            // Paper sizes are built once here but are read only when the disk counter is
            // supported.
            paperSizes = BuildPaperSizeArray(names, MonoPaperSizeOids, 6);
            PopulateListWithSnmpTableGetOids();
        }

        /// <summary>
        /// The abstract implementation of this method retrieves the following
        /// page count data for printing:
        ///   -Total engine impression[TaskPages] count
        ///       OR Total disk pages
        ///   -Monochrome, Total Mono Impressions
        ///   -Monochrome paper size page counts[MonoPaper]
        ///       OR Monochrome, sheets from disk[DiskMonoPaper]
        ///   -Color, Total Color Impressions
        /// </summary>
        protected internal override void DoPageCountQueries()
        {
            // Guarded so repeated calls do not replace piles that were already filled.
            if (!PageCountsQueried)
            {
                PageCountsPile = new Pile();

                // PRINT
                TrackedInfo pageCountInfoElement = CreatePageCounts(ApplianceDefs.kATTR_PRINT, ApplianceDefs.kATTR_ALL, ApplianceDefs.kATTR_TOTAL);

                // PRINT ALL
                if (DiskTotalPageCountSupported)
                {
                    // 4100 products
                    queryDiskTotalPageCount(pageCountInfoElement);
                    // Paper-size counts are added to the pile as separate elements, ahead of the
                    // total element.
                    queryAllPaperSizePageCounts(PageCountsPile, ApplianceDefs.kATTR_ALL, paperSizes, false);
                }
                else
                {
                    // 4x50 products
                    QueryEnginePageCount(pageCountInfoElement);
                    // Without disk support, the total comes from the engine and duplex counters,
                    // and no per-paper-size counts are collected.
                    queryDuplexPageCount(pageCountInfoElement);
                }

                PageCountsPile.addElement(pageCountInfoElement);


                // PRINT COLOR
                pageCountInfoElement = CreatePageCounts(ApplianceDefs.kATTR_PRINT, ApplianceDefs.kATTR_COLOR, ApplianceDefs.kATTR_TOTAL);
                queryColorPageCount(pageCountInfoElement);

                PageCountsPile.addElement(pageCountInfoElement);

                // done
                PageCountsQueried = true;
            }
        }

        /// <summary>
        /// The abstract implementation of this method retrieves the toner
        /// information data for printing.
        ///
        /// UNIQUE TO THIS BUCKET:
        /// --> Retreive the control panel status alert page for
        /// black, cyan, magenta, and yellow
        /// </summary>
        protected internal override void DoTonerInfoQueries()
        {
            if (!TonerInfosQueried)
            {
                /* Create a Pile object to hold the TrackedInfo object that
                 * will be returned to DeviceInformation.cs */
                TonerInfoPile = new Pile();
                // Both piles are created together because the control panel alert query fills
                // toner and consumable entries in one pass.
                ConsumablesPile = new Pile();

                query4550ControlPanelAlert(TonerInfoPile, ConsumablesPile);

                TonerInfosQueried = true;
            }
        }

        /// <summary>
        /// Populate, and combine duplicates within, a list of SNMP GET OIDS to be Queried/GET and added as supply/parts/consumables in SUMA Metadata file.
        /// </summary>
        void PopulateListWithSnmpTableGetOids()
        {
            // Registers the control panel alert OIDs needed by the toner query.
            OidsListToQuery.AddRange(RetrieveOids.Query4550ControlPanelAlertOids);
        }
    }
}
