/*
 * Supplies page-count and ink queries for a four-colour ink device group on top of SolvoZo. The
 * page count uses the DeskJet page-count query instead of the engine count. Each of black, cyan,
 * magenta and yellow gets an ink-level query and a print-head status query on one shared entry.
 * The entries are collected first and added in a fixed colour order at the end. Both steps run
 * once per instance, guarded by their queried flags.
 */
using System;
using System.Linq;
using MelteRo.Steps.MpsBilling.Core;
using MelteRo.Steps.MpsBilling.Printers.Common;
using MelteRo.Steps.MpsBilling.Protocols;
using EapNetworkLib;

namespace MelteRo.Steps.MpsBilling.Printers
{
    public class DeviceBucket_24 : SolvoZo
    {
        public DeviceBucket_24(NetLibDeviceCredentials credentials, DeviceAddress deviceAddress)
            : base(credentials, deviceAddress)
        {
        }

        protected internal override void DoPageCountQueries()
        {
            if (!PageCountsQueried)
            {
                PageCountsPile = new Pile();

                TrackedInfo PagecountInfo = CreatePageCounts(ApplianceDefs.kATTR_PRINT, ApplianceDefs.kATTR_ALL, ApplianceDefs.kATTR_TOTAL);

                // The DeskJet query alone fills the total-print counter; no engine or duplex count
                // is read for this group.
                queryDeskJetPageCount(PagecountInfo);

                PageCountsPile.addElement(PagecountInfo);

                PageCountsQueried = true;
            }
        }

        protected internal override void DoTonerInfoQueries()
        {
            if (!TonerInfosQueried)
            {
                TonerInfoPile = new Pile();

                var BlackInk = CreateTonerInfo(ApplianceDefs.kATTR_BLACK);
                bool BlackInkFound = false;
                try
                {
                    // The flag is set before either query runs, and each query's no-data exception
                    // is caught inside. Black is therefore added even when both the level and the
                    // print-head status return nothing.
                    BlackInkFound = true;
                    try
                    {
                        // The level and print-head queries are wrapped separately, so a missing
                        // level still lets the print-head status be tried on the same entry.
                        queryInkLevel(BlackInk, SnmpDefs.kOID_BLACK_INK_LEVEL, "kOID_BLACK_INK_LEVEL");
                    }
                    catch (EapMpsBillingNoDataAddedException)
                    {
                    }
                    try
                    {
                        // The shared print-head element constant tells the query where to record
                        // status on the black entry; the same constant is used for every colour.
                        queryPrintHeadStatus(BlackInk, SnmpDefs.kOID_BLACK_INK_PRINT_HEAD_STATUS,
                            ApplianceDefs.kPRINT_HEAD_STATUS_ELEMENT, "kOID_BLACK_INK_PRINT_HEAD_STATUS");
                    }
                    catch (EapMpsBillingNoDataAddedException)
                    {
                    }
                }
                catch (EapMpsBillingNoDataAddedException)
                {
                }

                var CyanInk = CreateTonerInfo(ApplianceDefs.kATTR_CYAN);
                bool CyanInkFound = false;

                try
                {
                    // As with black, the flag is set before querying, so cyan is added whatever
                    // the two queries return.
                    CyanInkFound = true;
                    try
                    {
                        queryInkLevel(CyanInk, SnmpDefs.kOID_CYAN_INK_LEVEL, "kOID_CYAN_INK_LEVEL");
                    }
                    catch (EapMpsBillingNoDataAddedException)
                    {
                    }
                    try
                    {
                        queryPrintHeadStatus(CyanInk, SnmpDefs.kOID_CYAN_INK_PRINT_HEAD_STATUS, ApplianceDefs.kPRINT_HEAD_STATUS_ELEMENT, "kOID_CYAN_INK_PRINT_HEAD_STATUS");
                    }
                    catch (EapMpsBillingNoDataAddedException)
                    {
                    }
                }
                catch (EapMpsBillingNoDataAddedException)
                {
                }

                var MagentaInk = CreateTonerInfo(ApplianceDefs.kATTR_MAGENTA);
                bool MagentaInkFound = false;

                try
                {
                    // Magenta follows the same pattern: the flag is set first, and the level and
                    // print-head queries are tried independently.
                    MagentaInkFound = true;
                    try
                    {
                        queryInkLevel(MagentaInk, SnmpDefs.kOID_MAGENTA_INK_LEVEL, "kOID_MAGENTA_INK_LEVEL");
                    }
                    catch (EapMpsBillingNoDataAddedException)
                    {
                    }
                    try
                    {
                        queryPrintHeadStatus(MagentaInk, SnmpDefs.kOID_MAGENTA_INK_PRINT_HEAD_STATUS, ApplianceDefs.kPRINT_HEAD_STATUS_ELEMENT, "kOID_MAGENTA_INK_PRINT_HEAD_STATUS");
                    }
                    catch (EapMpsBillingNoDataAddedException)
                    {
                    }
                }
                catch (EapMpsBillingNoDataAddedException)
                {
                }

                var YellowInk = CreateTonerInfo(ApplianceDefs.kATTR_YELLOW);
                bool YellowInkFound = false;

                try
                {
                    // Yellow uses the same shape as the other colours, and its found flag is
                    // likewise true before either query runs.
                    YellowInkFound = true;
                    try
                    {
                        queryInkLevel(YellowInk, SnmpDefs.kOID_YELLOW_INK_LEVEL, "kOID_YELLOW_INK_LEVEL");
                    }
                    catch (EapMpsBillingNoDataAddedException)
                    {
                    }
                    try
                    {
                        queryPrintHeadStatus(YellowInk, SnmpDefs.kOID_YELLOW_INK_PRINT_HEAD_STATUS, ApplianceDefs.kPRINT_HEAD_STATUS_ELEMENT, "kOID_YELLOW_INK_PRINT_HEAD_STATUS");
                    }
                    catch (EapMpsBillingNoDataAddedException)
                    {
                    }
                }
                catch (EapMpsBillingNoDataAddedException)
                {
                }

                // Entries are added only after all four colours are queried, keeping the pile
                // order black, cyan, magenta, yellow whatever the query results.
                if (BlackInkFound)
                    TonerInfoPile.addElement(BlackInk);
                if (CyanInkFound)
                    TonerInfoPile.addElement(CyanInk);
                if (MagentaInkFound)
                    TonerInfoPile.addElement(MagentaInk);
                if (YellowInkFound)
                    TonerInfoPile.addElement(YellowInk);

                // Marked done once all colours are handled, so later calls return without touching
                // the device.
                TonerInfosQueried = true;
            }
        }

        private void PopulateListWithSnmpGetOids()
        {
            // Common functionality
            OidsListToQuery.AddRange(bucketLevelOidsToQuery.Select(x => Tuple.Create(SnmpGetOperationType.SnmpGet, x)));

            OidsListToQuery.AddRange(RetrieveOids.QueryDeskJetPageCountOids);
        }

        // List of supply level OIDs.
        static readonly string[] bucketLevelOidsToQuery = new string[] {
            // Ink supplies
            SnmpDefs.kOID_BLACK_INK_LEVEL,
            SnmpDefs.kOID_BLACK_INK_PRINT_HEAD_STATUS,
            SnmpDefs.kOID_CYAN_INK_LEVEL,
            SnmpDefs.kOID_CYAN_INK_PRINT_HEAD_STATUS,
            SnmpDefs.kOID_MAGENTA_INK_LEVEL,
            SnmpDefs.kOID_MAGENTA_INK_PRINT_HEAD_STATUS,
            SnmpDefs.kOID_YELLOW_INK_LEVEL,
            SnmpDefs.kOID_YELLOW_INK_PRINT_HEAD_STATUS,
        };
    }
}
