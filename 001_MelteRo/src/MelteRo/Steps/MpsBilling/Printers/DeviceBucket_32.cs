/*
 * Collects page counts and ink levels for one kind of device through SolvoZo's query helpers.
 * DoPageCountQueries fills one print/all/total record from the DeskJet page count.
 * DoTonerInfoQueries tries one ink-level query per color and keeps only the colors whose query
 * returned without a no-data exception. Each method does nothing while its queried flag is set,
 * and the OID array plus PopulateListWithSnmpGetOids list the same OIDs these queries read.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using MelteRo.Steps.MpsBilling.Printers.Common;
using MelteRo.Steps.MpsBilling.Protocols;
using EapNetworkLib;

namespace MelteRo.Steps.MpsBilling.Printers
{
    public class DeviceBucket_32 : SolvoZo
    {
        public DeviceBucket_32(NetLibDeviceCredentials credentials, DeviceAddress deviceAddress)
            : base(credentials, deviceAddress)
        {
        }

        /// <summary>
        /// Queries the device for a page count
        /// </summary>
        protected internal override void DoPageCountQueries()
        {
            // PageCountsQueried is set only after the record is added, so a throwing query leaves
            // it false and the next call rebuilds the pile.
            if (!PageCountsQueried)
            {
                PageCountsPile = new Core.Pile();

                // Query the device for the page counts and populate the value into the queried pile
                var templatePageCounts =
                    CreatePageCounts(ApplianceDefs.kATTR_PRINT, ApplianceDefs.kATTR_ALL, ApplianceDefs.kATTR_TOTAL);
                queryDeskJetPageCount(templatePageCounts);
                PageCountsPile.addElement(templatePageCounts);

                PageCountsQueried = true;
            }
        }

        /// <summary>
        /// Queries the device for consumable info.
        /// </summary>
        protected internal override void DoTonerInfoQueries()
        {
            if (!TonerInfosQueried)
            {
                TonerInfoPile = new Core.Pile();

                var templateInkInfoBlack = CreateTonerInfo(ApplianceDefs.kATTR_BLACK);
                var templateInkInfoCyan = CreateTonerInfo(ApplianceDefs.kATTR_CYAN);
                var templateInkInfoMagenta = CreateTonerInfo(ApplianceDefs.kATTR_MAGENTA);
                var templateInkInfoYellow = CreateTonerInfo(ApplianceDefs.kATTR_YELLOW);

                var blackConsumableFound = false;
                try
                {
                    queryInkLevel(templateInkInfoBlack, SnmpDefs.kOID_BLACK_INK_LEVEL, "kOID_BLACK_INK_LEVEL");
                    // The flag is set only after the query returns, so a no-data exception leaves
                    // black false and keeps it out of the pile.
                    blackConsumableFound = true;
                }
                catch (Core.EapMpsBillingNoDataAddedException)
                {
                }

                // Cyan, magenta and yellow follow the same rule with their own level OIDs, and a
                // no-data result for one color does not stop the next query.
                var cyanConsumableFound = false;
                try
                {
                    queryInkLevel(templateInkInfoCyan, SnmpDefs.kOID_CYAN_INK_LEVEL, "kOID_CYAN_INK_LEVEL");
                    cyanConsumableFound = true;
                }
                catch (Core.EapMpsBillingNoDataAddedException)
                {
                }

                var magentaConsumableFound = false;
                try
                {
                    queryInkLevel(templateInkInfoMagenta, SnmpDefs.kOID_MAGENTA_INK_LEVEL,
                        "kOID_MAGENTA_INK_LEVEL");
                    magentaConsumableFound = true;
                }
                catch (Core.EapMpsBillingNoDataAddedException)
                {
                }

                var yellowConsumableFound = false;
                try
                {
                    queryInkLevel(templateInkInfoYellow, SnmpDefs.kOID_YELLOW_INK_LEVEL, "kOID_YELLOW_INK_LEVEL");
                    yellowConsumableFound = true;
                }
                catch (Core.EapMpsBillingNoDataAddedException)
                {
                }

                // Colors are added in the order black, cyan, magenta, yellow, skipping any whose
                // level query added no data. For example, if only black and yellow answer, the
                // pile holds two records, black then yellow.
                if (blackConsumableFound)
                {
                    TonerInfoPile.addElement(templateInkInfoBlack);
                }
                if (cyanConsumableFound)
                {
                    TonerInfoPile.addElement(templateInkInfoCyan);
                }
                if (magentaConsumableFound)
                {
                    TonerInfoPile.addElement(templateInkInfoMagenta);
                }
                if (yellowConsumableFound)
                {
                    TonerInfoPile.addElement(templateInkInfoYellow);
                }

                // Set even when no color answered, so an empty TonerInfoPile is kept and later
                // calls do not query again.
                TonerInfosQueried = true;
            }
        }

        /// <summary>
        /// One level OID per color, the same four that DoTonerInfoQueries reads.
        /// </summary>
        private static readonly string[] bucketLevelOidsToQuery = new[]
        {
            SnmpDefs.kOID_BLACK_INK_LEVEL,
            SnmpDefs.kOID_CYAN_INK_LEVEL,
            SnmpDefs.kOID_MAGENTA_INK_LEVEL,
            SnmpDefs.kOID_YELLOW_INK_LEVEL
        };

        /// <summary>
        /// Appends each level OID as an SnmpGet tuple, then the DeskJet page-count OIDs. Nothing is
        /// cleared first, so repeated calls add duplicates.
        /// </summary>
        private void PopulateListWithSnmpGetOids()
        {
            OidsListToQuery.AddRange(bucketLevelOidsToQuery.Select(x => Tuple.Create(SnmpGetOperationType.SnmpGet, x)));
            OidsListToQuery.AddRange(RetrieveOids.QueryDeskJetPageCountOids);
        }
    }
}
