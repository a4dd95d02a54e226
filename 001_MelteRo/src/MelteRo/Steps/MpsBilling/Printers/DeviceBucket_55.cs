/*
 * Reads billing data from a printer with a black and a tri-color cartridge. The page total comes
 * from the engine page count, and the toner data is only each cartridge's ink level. A cartridge
 * record enters TonerInfoPile only when its level query completes without a NoDataAdded exception,
 * because its flag is set after the call.
 */
using MelteRo.Steps.MpsBilling.Protocols;
using MelteRo.Steps.MpsBilling.Core;
using MelteRo.Steps.MpsBilling.Printers.Common;
using System;
using System.Collections.Generic;
using System.Linq;

namespace MelteRo.Steps.MpsBilling.Printers
{
    public class DeviceBucket_55 : SolvoZo
    {
        public DeviceBucket_55(EapNetworkLib.NetLibDeviceCredentials credentials, EapNetworkLib.DeviceAddress deviceAddress) : base(credentials, deviceAddress){
        }
        protected internal override void DoPageCountQueries()
        {
            if (PageCountsQueried) return;
            PageCountsPile = new Pile();
            var aTrackedInfo = CreatePageCounts(ApplianceDefs.kATTR_PRINT,
                ApplianceDefs.kATTR_ALL,
                ApplianceDefs.kATTR_TOTAL);
            // Uses the engine page counter, whose OIDs PopulateListWithSnmpGetOids also appends.
            QueryEnginePageCount(aTrackedInfo);
            PageCountsPile.addElement(aTrackedInfo);
            PageCountsQueried = true;
        }
        protected internal override void DoTonerInfoQueries()
        {
            if (TonerInfosQueried) return;
            TonerInfoPile = new Pile();                                                            // Reset the TrackedInfo items.
            TrackedInfo aBlackPrintCartridgeInfo = CreateTonerInfo(ApplianceDefs.kATTR_BLACK);        // create black cartridge object
            TrackedInfo aTriColorPrintCartridgeInfo = CreateTonerInfo(ApplianceDefs.kATTR_TRI);     // create tri color cartridge object
            bool blackValid = false;
            try
            {
                // If the level yields no data, the flag assignment is skipped and the black record
                // is left out of the pile.
                queryInkLevel(aBlackPrintCartridgeInfo, SnmpDefs.kOID_BLACK_TONER_LEVEL, "kOID_BLACK_TONER_LEVEL");
                blackValid = true;
            }
            catch (EapMpsBillingNoDataAddedException)
            {
                //continue
            }
            bool colorValid = false;
            try
            {
                queryInkLevel(aTriColorPrintCartridgeInfo, SnmpDefs.kOID_TRI_TONER_LEVEL, "kOID_TRI_TONER_LEVEL");
                colorValid = true;
            }
            catch (EapMpsBillingNoDataAddedException)
            {
                //continue
            }
            if (blackValid) TonerInfoPile.addElement(aBlackPrintCartridgeInfo);
            if (colorValid) TonerInfoPile.addElement(aTriColorPrintCartridgeInfo);
            TonerInfosQueried = true;
        }

        /// <summary>
        /// Appends one SnmpWalk entry per bucket-level OID to OidsListToQuery, then the engine
        /// page-count OID entries.
        /// </summary>
        void PopulateListWithSnmpGetOids()
        {
            OidsListToQuery.AddRange(bucketLevelOidsToQuery.Select(x => new Tuple<EapNetworkLib.SnmpGetOperationType, string>(EapNetworkLib.SnmpGetOperationType.SnmpWalk, x)));
            OidsListToQuery.AddRange(RetrieveOids.QueryEnginePageCountOids);
        }

        /// <summary>
        /// Holds exactly the two OIDs that DoTonerInfoQueries reads, which keeps the walk list in
        /// step with the queries.
        /// </summary>
        static readonly string[] bucketLevelOidsToQuery =
            {
                    SnmpDefs.kOID_BLACK_TONER_LEVEL,
                    SnmpDefs.kOID_TRI_TONER_LEVEL
                }; 
    }
}
