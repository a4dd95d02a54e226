/*
 * Reads billing data from a printer with four ink supplies and one printhead per supply. The page
 * total comes from queryDeskJetPageCount, and each color record gets its ink level and printhead
 * status from per-color OIDs. Results go into the inherited piles, the queried flags stop repeat
 * queries, and missing-data exceptions are swallowed one query at a time.
 */
using MelteRo.Steps.MpsBilling.Protocols;
using MelteRo.Steps.MpsBilling.Core;
using MelteRo.Steps.MpsBilling.Printers.Common;
using System;
using System.Collections.Generic;
using System.Linq;

namespace MelteRo.Steps.MpsBilling.Printers
{
    public class DeviceBucket_56 : SolvoZo
    {
        public DeviceBucket_56(EapNetworkLib.NetLibDeviceCredentials credentials, EapNetworkLib.DeviceAddress deviceAddress) : base(credentials, deviceAddress){
        }
        protected internal override void DoPageCountQueries()
        {
            // Run-once guard; a fresh pile is built, and the flag is set only after the record has
            // been added.
            if (PageCountsQueried) return;
            PageCountsPile = new Pile();
            var aTrackedInfo = CreatePageCounts(ApplianceDefs.kATTR_PRINT,
                ApplianceDefs.kATTR_ALL,
                ApplianceDefs.kATTR_TOTAL);
            // The total comes from queryDeskJetPageCount, whose OIDs PopulateListWithSnmpGetOids
            // adds through RetrieveOids.QueryDeskJetPageCountOids.
            queryDeskJetPageCount(aTrackedInfo);
            PageCountsPile.addElement(aTrackedInfo);
            PageCountsQueried = true;
        }
        protected internal override void DoTonerInfoQueries()
        {
            if (TonerInfosQueried) return;
            TonerInfoPile = new Pile();                                                            // Reset the TrackedInfo items.
            // Each color's record is created just before the block that fills it.
            TrackedInfo aBlackPrintCartridgeInfo = CreateTonerInfo(ApplianceDefs.kATTR_BLACK);        // create black cartridge object
            bool blactPensValid = false;
            try
            {
                // Set before the queries, so the black record is added even when neither the level
                // nor the printhead status returns data.
                blactPensValid = true;
                try
                {
                    queryInkLevel(aBlackPrintCartridgeInfo, SnmpDefs.kOID_BLACK_TONER_LEVEL, "kOID_BLACK_TONER_LEVEL");
                }
                catch (EapMpsBillingNoDataAddedException)
                {
                    //continue
                }
                try
                {
                    // With one head per supply, the status is stored only in the primary status
                    // element; this model reads no second head and no consumption count.
                    queryPrintHeadStatus(aBlackPrintCartridgeInfo, SnmpDefs.kOID_BLACK_INK_PRINT_HEAD_STATUS, ApplianceDefs.kPRINT_HEAD_STATUS_ELEMENT, "kOID_BLACK_INK_PRINT_HEAD_STATUS");
                }
                catch (EapMpsBillingNoDataAddedException)
                {
                    //continue
                }
            }
            catch (EapMpsBillingNoDataAddedException)
            {
                //continue
            }
            // Cyan, magenta and yellow repeat the black block with their own level and
            // printhead-status OIDs.
            TrackedInfo aColorPrintCartridgeInfo = CreateTonerInfo(ApplianceDefs.kATTR_CYAN);         // create cyan cartridge object
            bool cyanPensValid = false;
            try
            {
                cyanPensValid = true;
                try
                {
                    queryInkLevel(aColorPrintCartridgeInfo, SnmpDefs.kOID_CYAN_TONER_LEVEL, "kOID_CYAN_TONER_LEVEL");
                }
                catch (EapMpsBillingNoDataAddedException)
                {
                    //continue
                }
                try
                {
                    queryPrintHeadStatus(aColorPrintCartridgeInfo, SnmpDefs.kOID_CYAN_INK_PRINT_HEAD_STATUS, ApplianceDefs.kPRINT_HEAD_STATUS_ELEMENT, "kOID_CYAN_INK_PRINT_HEAD_STATUS");
                }
                catch (EapMpsBillingNoDataAddedException)
                {
                    //continue
                }
            }
            catch (EapMpsBillingNoDataAddedException)
            {
                //continue
            }
            TrackedInfo aMagentaPrintCartridgeInfo = CreateTonerInfo(ApplianceDefs.kATTR_MAGENTA);      // create magenta cartridge object
            bool magentaPensValid = false;
            try
            {
                magentaPensValid = true;
                try
                {
                    queryInkLevel(aMagentaPrintCartridgeInfo, SnmpDefs.kOID_MAGENTA_TONER_LEVEL, "kOID_MAGENTA_TONER_LEVEL");
                }
                catch (EapMpsBillingNoDataAddedException)
                {
                    //continue
                }
                try
                {
                    queryPrintHeadStatus(aMagentaPrintCartridgeInfo, SnmpDefs.kOID_MAGENTA_INK_PRINT_HEAD_STATUS, ApplianceDefs.kPRINT_HEAD_STATUS_ELEMENT, "kOID_MAGENTA_INK_PRINT_HEAD_STATUS");
                }
                catch (EapMpsBillingNoDataAddedException)
                {
                    //continue
                }
            }
            catch (EapMpsBillingNoDataAddedException)
            {
                //continue
            }
            TrackedInfo aYellowPrintCartridgeInfo = CreateTonerInfo(ApplianceDefs.kATTR_YELLOW);       // create yellow cartridge object
            bool yellowPensValid = false;
            try
            {
                yellowPensValid = true;
                try
                {
                queryInkLevel(aYellowPrintCartridgeInfo, SnmpDefs.kOID_YELLOW_TONER_LEVEL, "kOID_YELLOW_TONER_LEVEL");
                }
                catch (EapMpsBillingNoDataAddedException)
                {
                    //continue
                }
                try
                {
                    queryPrintHeadStatus(aYellowPrintCartridgeInfo, SnmpDefs.kOID_YELLOW_INK_PRINT_HEAD_STATUS, ApplianceDefs.kPRINT_HEAD_STATUS_ELEMENT, "kOID_YELLOW_INK_PRINT_HEAD_STATUS");
                }
                catch (EapMpsBillingNoDataAddedException)
                {
                    //continue
                }
            }
            catch(EapMpsBillingNoDataAddedException)
            {
                //continue
            }
            // Records are added in the order black, cyan, magenta, yellow. Every flag is set as
            // the first step of its block, so all four records reach the pile whenever execution
            // gets here.
            if (blactPensValid) TonerInfoPile.addElement(aBlackPrintCartridgeInfo);
            if (cyanPensValid) TonerInfoPile.addElement(aColorPrintCartridgeInfo);
            if (magentaPensValid) TonerInfoPile.addElement(aMagentaPrintCartridgeInfo);
            if (yellowPensValid) TonerInfoPile.addElement(aYellowPrintCartridgeInfo);
            // Set last, so an exception other than NoDataAdded leaves the flag false and the next
            // call starts over with a new pile.
            TonerInfosQueried = true;
        }
        /// <summary>
        /// Appends to OidsListToQuery an SnmpWalk entry for each of the eight level and printhead
        /// OIDs, then the page-count entries from RetrieveOids.QueryDeskJetPageCountOids.
        /// </summary>
        void PopulateListWithSnmpGetOids()
        {
            OidsListToQuery.AddRange(bucketLevelOidsToQuery.Select(x => new Tuple<EapNetworkLib.SnmpGetOperationType, string>(EapNetworkLib.SnmpGetOperationType.SnmpWalk, x)));
            OidsListToQuery.AddRange(RetrieveOids.QueryDeskJetPageCountOids);
        }

        /// <summary>
        /// Lists, per color in black, cyan, magenta, yellow order, the same level and
        /// printhead-status OIDs that DoTonerInfoQueries reads.
        /// </summary>
        static readonly string[] bucketLevelOidsToQuery =
            {
                    SnmpDefs.kOID_BLACK_TONER_LEVEL,
                    SnmpDefs.kOID_BLACK_INK_PRINT_HEAD_STATUS,
                    SnmpDefs.kOID_CYAN_TONER_LEVEL,
                    SnmpDefs.kOID_CYAN_INK_PRINT_HEAD_STATUS,
                    SnmpDefs.kOID_MAGENTA_TONER_LEVEL,
                    SnmpDefs.kOID_MAGENTA_INK_PRINT_HEAD_STATUS,
                    SnmpDefs.kOID_YELLOW_TONER_LEVEL,
                    SnmpDefs.kOID_YELLOW_INK_PRINT_HEAD_STATUS
                };
    }
}
