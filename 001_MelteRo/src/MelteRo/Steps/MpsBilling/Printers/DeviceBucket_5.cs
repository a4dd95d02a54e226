using MelteRo.Steps.MpsBilling.Printers.Common;
using MelteRo.Steps.MpsBilling.Protocols;
using EapNetworkLib;
using System.Collections.Generic;

#pragma warning disable 1591

namespace MelteRo.Steps.MpsBilling.Printers
{
    /// <summary>
    ///    "LJ 4555" "LJ 5500" "LJ 4500" "LJ 4500 MFP" "LJ 4555MFP" "LJ 5200" "LJ 5035" "LJ 5035 MFP" "LJ 5035 PLUS" "LJ 5035 MFP PLUS"
    ///    "LJ 5545" "LJ 5500" "LJ 5550MFP" "LJ 5500 MFP" "LJ 5550" "LJ 7130N MFP" "LJ 9200C" "LJ 9200CM" "LJ 9500" "LJ 9500MFP" 
    ///    "LJ 9500 MFP" "LJ 9500n PLUS" "Color LaserJet 4650" "Color LaserJet CM3530" "Color LaserJet CM3530" "LJ Enterprise M5035MFP" 
    ///    "Color LaserJet CP5525" "TECHNICOLOR CP5525" "LJ Enterprise M5025MFP" "LJ Enterprise 600 M602" "LJ Enterprise 600 M603" "LJ CP5520"
    /// </summary>
    public class DeviceBucket_5 : SolvoZo
    {
        /// <summary>
        /// Only the control panel alert table OIDs are registered at construction. The page count
        /// OIDs are registered by PopulateListWithSnmpGetOids instead.
        /// </summary>
        public DeviceBucket_5(NetLibDeviceCredentials credentials, DeviceAddress deviceAddress)
            : base(credentials, deviceAddress)
        {
            this.PopulateListWithSnmpTableGetOids();
        }
        
        /// <summary>
        ///    Retrieves a printer's page counts: the engine and duplex page counts for all prints
        ///    and the color page count.
        /// </summary>
        protected internal override void DoPageCountQueries()
        {
            if ( !PageCountsQueried )
            {
                PageCountsPile = new Pile();

                //BW pagecount
                TrackedInfo pileElement
                    = this.CreatePageCounts(ApplianceDefs.kATTR_PRINT,
                                            ApplianceDefs.kATTR_ALL,
                                            ApplianceDefs.kATTR_TOTAL);

                // The engine count and the duplex count both go onto the same all-prints element,
                // so that element carries both readings.
                this.QueryEnginePageCount(pileElement);
                queryDuplexPageCount(pileElement);

                PageCountsPile.addElement(pileElement);

                //CLR pagecount
                pileElement = this.CreatePageCounts(ApplianceDefs.kATTR_PRINT,
                                                    ApplianceDefs.kATTR_COLOR,
                                                    ApplianceDefs.kATTR_TOTAL);
                // The color count gets its own element, separate from the all-prints element, so
                // the pile holds two page count entries.
                this.queryColorPageCount(pileElement);

                PageCountsPile.addElement(pileElement);

                PageCountsQueried = true;
            }
        }

        /// <summary>
        /// Retreives a printer's toner infos
        ///   ie, pain level, toner levels, estimated mono/color job impressions, serial numbers, model numbers...
        /// </summary>
        /// 
        protected internal override void DoTonerInfoQueries()
        {
            if ( !TonerInfosQueried )
            {
                TonerInfoPile = new Pile();
                // Both piles are created fresh before the alert query, because
                // query4500_8500ControlPanelAlert fills the toner entries and the consumable
                // entries in a single pass.
                ConsumablesPile = new Pile();

                this.query4500_8500ControlPanelAlert(TonerInfoPile, ConsumablesPile);

                        // The flag is set only after the alert query returns. If that query
                        // throws, the next call retries with new piles.
                        TonerInfosQueried = true;
            }
        }

        private void PopulateListWithSnmpGetOids() 
        {
            OidsListToQuery.AddRange(RetrieveOids.QueryEnginePageCountOids);
            OidsListToQuery.AddRange(RetrieveOids.QueryDuplexPageCountOids);
            OidsListToQuery.AddRange(RetrieveOids.QueryColorPageCountOids);
        }

        private void PopulateListWithSnmpTableGetOids()
        {
            OidsListToQuery.AddRange(RetrieveOids.Query45008500ControlPanelAlertOids);
        }
	}
}
