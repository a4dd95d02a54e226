/*
 * Builds the request lists that name which printer counters, supply details, EIO slot details and
 * alert-table columns to ask for over SNMP. Each entry pairs an SnmpGetOperationType with an OID
 * string. Fixed sets are static readonly lists, created once and shared by every caller. The
 * builder methods return a new list on each call, assembled from caller-supplied OID tables, a
 * supply or head count, a slot or cartridge index, or a table built inside the method. Three of
 * the table builders end their result with a copy of ImpressionBasedDuplexCountsAreEnabledOids.
 * None of these members sends a query, holds state between calls or depends on the order in which
 * they are called.
 */
using System;
using System.Collections.Generic;
using MelteRo.Steps.MpsBilling.Printers.Common;
using MelteRo.Steps.MpsBilling.Protocols;
using EapNetworkLib;

namespace MelteRo.Steps.MpsBilling.Printers
{
    /// <summary>
    /// Every member is static. Each entry carries its own operation type beside its OID, so a
    /// consumer can tell an exact read (SnmpGet) from a step to the next object (SnmpGetNext)
    /// without knowing which list the entry came from.
    /// </summary>
    internal static class RetrieveOids
    {
        /// <summary>
        /// Single request for the letter simplex counter. Like every static list here, it is built
        /// once and the same List instance goes to every caller. readonly fixes only the field
        /// reference and not the list's contents, so callers must not add or remove entries.
        /// </summary>
        internal static readonly List<Tuple<SnmpGetOperationType, string>> PaperSizeCountSupportedOids = new List<Tuple<SnmpGetOperationType, string>>()
        {
            Tuple.Create<SnmpGetOperationType, string>(SnmpGetOperationType.SnmpGet, SnmpDefs.kOID_LETTER_SIMPLEX_COUNT),
        };

        /// <summary>
        /// Holds the same single OID as QueryDiskTotalPageCountOids below. The two are separate
        /// List instances, so editing one leaves the other unchanged.
        /// </summary>
        internal static readonly List<Tuple<SnmpGetOperationType, string>> DiskTotalPageCountSupportedOids = new List<Tuple<SnmpGetOperationType, string>>()
        {
            Tuple.Create<SnmpGetOperationType, string>(SnmpGetOperationType.SnmpGet, SnmpDefs.kOID_TOTAL_DISK_PAGE_COUNT),
        };

        /// <summary>
        /// Same content as DiskTotalPageCountSupportedOids but a list of its own, so a change meant
        /// for both must be made in both places.
        /// </summary>
        internal static readonly List<Tuple<SnmpGetOperationType, string>> QueryDiskTotalPageCountOids = new List<Tuple<SnmpGetOperationType, string>>()
        {
            Tuple.Create<SnmpGetOperationType, string>(SnmpGetOperationType.SnmpGet, SnmpDefs.kOID_TOTAL_DISK_PAGE_COUNT),
        };

        /// <summary>
        /// One-entry list for the impression-based duplex flag. QueryAllPaperSizePageCountsOids,
        /// QueryPaperSizeComboPageCounts and QuerySumMonoColorPaperSizeCountsOids each copy it onto
        /// the end of their result. The flag is therefore the last entry of those results, and any
        /// entry added here lengthens all three.
        /// </summary>
        internal static readonly List<Tuple<SnmpGetOperationType, string>> ImpressionBasedDuplexCountsAreEnabledOids = new List<Tuple<SnmpGetOperationType, string>>()
        {
            Tuple.Create<SnmpGetOperationType, string>(SnmpGetOperationType.SnmpGet, SnmpDefs.kOID_IMPRESSION_BASED_DUPLEX_COUNT_SUPPORTED),
        };

        /// <summary>
        /// Twenty-five mono dimplex counters, one per paper size, starting with letter and ending
        /// with the 16K 184x260 size. QueryColorDimplexPageCountsOids repeats the same sizes in the
        /// same order with color counters, so the Nth entry of each list names the same size. Keep
        /// the two lists in step when a size is added or removed.
        /// </summary>
        internal static readonly List<Tuple<SnmpGetOperationType, string>> QueryMonoDimplexPageCountsOids = new List<Tuple<SnmpGetOperationType, string>>() 
        {
            Tuple.Create<SnmpGetOperationType, string>(SnmpGetOperationType.SnmpGet, SnmpDefs.kOID_LETTER_MONO_DIMPLEX_COUNT),
            Tuple.Create<SnmpGetOperationType, string>(SnmpGetOperationType.SnmpGet, SnmpDefs.kOID_LETTER_R_MONO_DIMPLEX_COUNT),
            Tuple.Create<SnmpGetOperationType, string>(SnmpGetOperationType.SnmpGet, SnmpDefs.kOID_LEGAL_MONO_DIMPLEX_COUNT),
            Tuple.Create<SnmpGetOperationType, string>(SnmpGetOperationType.SnmpGet, SnmpDefs.kOID_A4_MONO_DIMPLEX_COUNT),
            Tuple.Create<SnmpGetOperationType, string>(SnmpGetOperationType.SnmpGet, SnmpDefs.kOID_A4_R_MONO_DIMPLEX_COUNT),
            Tuple.Create<SnmpGetOperationType, string>(SnmpGetOperationType.SnmpGet, SnmpDefs.kOID_A3_MONO_DIMPLEX_COUNT),
            Tuple.Create<SnmpGetOperationType, string>(SnmpGetOperationType.SnmpGet, SnmpDefs.kOID_EXEC_MONO_DIMPLEX_COUNT),
            Tuple.Create<SnmpGetOperationType, string>(SnmpGetOperationType.SnmpGet, SnmpDefs.kOID_11X17_MONO_DIMPLEX_COUNT),
            Tuple.Create<SnmpGetOperationType, string>(SnmpGetOperationType.SnmpGet, SnmpDefs.kOID_16K_MONO_DIMPLEX_COUNT),
            Tuple.Create<SnmpGetOperationType, string>(SnmpGetOperationType.SnmpGet, SnmpDefs.kOID_JEXEC_MONO_DIMPLEX_COUNT),
            Tuple.Create<SnmpGetOperationType, string>(SnmpGetOperationType.SnmpGet, SnmpDefs.kOID_8K_MONO_DIMPLEX_COUNT),
            Tuple.Create<SnmpGetOperationType, string>(SnmpGetOperationType.SnmpGet, SnmpDefs.kOID_A5_MONO_DIMPLEX_COUNT),
            Tuple.Create<SnmpGetOperationType, string>(SnmpGetOperationType.SnmpGet, SnmpDefs.kOID_JISB5_MONO_DIMPLEX_COUNT),
            Tuple.Create<SnmpGetOperationType, string>(SnmpGetOperationType.SnmpGet, SnmpDefs.kOID_ISOB5_MONO_DIMPLEX_COUNT),
            Tuple.Create<SnmpGetOperationType, string>(SnmpGetOperationType.SnmpGet, SnmpDefs.kOID_85X13_MONO_DIMPLEX_COUNT),
            Tuple.Create<SnmpGetOperationType, string>(SnmpGetOperationType.SnmpGet, SnmpDefs.kOID_55X85_MONO_DIMPLEX_COUNT),
            Tuple.Create<SnmpGetOperationType, string>(SnmpGetOperationType.SnmpGet, SnmpDefs.kOID_JISB4_MONO_DIMPLEX_COUNT),
            Tuple.Create<SnmpGetOperationType, string>(SnmpGetOperationType.SnmpGet, SnmpDefs.kOID_CUSTOM_MONO_DIMPLEX_COUNT),
            Tuple.Create<SnmpGetOperationType, string>(SnmpGetOperationType.SnmpGet, SnmpDefs.kOID_ISORA3_MONO_DIMPLEX_COUNT),
            Tuple.Create<SnmpGetOperationType, string>(SnmpGetOperationType.SnmpGet, SnmpDefs.kOID_ISO_SRA3_MONO_DIMPLEX_COUNT),
            Tuple.Create<SnmpGetOperationType, string>(SnmpGetOperationType.SnmpGet, SnmpDefs.kOID_TABLOID_EXTRA_MONO_DIMPLEX_COUNT),
            Tuple.Create<SnmpGetOperationType, string>(SnmpGetOperationType.SnmpGet, SnmpDefs.kOID_8K_270X390_MONO_DIMPLEX_COUNT),
            Tuple.Create<SnmpGetOperationType, string>(SnmpGetOperationType.SnmpGet, SnmpDefs.kOID_8K_260X368_MONO_DIMPLEX_COUNT),
            Tuple.Create<SnmpGetOperationType, string>(SnmpGetOperationType.SnmpGet, SnmpDefs.kOID_16K_195X270_MONO_DIMPLEX_COUNT),
            Tuple.Create<SnmpGetOperationType, string>(SnmpGetOperationType.SnmpGet, SnmpDefs.kOID_16K_184X260_MONO_DIMPLEX_COUNT),
        };

        /// <summary>
        /// Color counterpart of QueryMonoDimplexPageCountsOids, with the same 25 sizes in the same
        /// order. Index 0 is letter and index 24 is the 16K 184x260 size in both lists.
        /// </summary>
        internal static readonly List<Tuple<SnmpGetOperationType, string>> QueryColorDimplexPageCountsOids = new List<Tuple<SnmpGetOperationType, string>>() 
        {
            Tuple.Create<SnmpGetOperationType, string>(SnmpGetOperationType.SnmpGet, SnmpDefs.kOID_LETTER_COLOR_DIMPLEX_COUNT),
            Tuple.Create<SnmpGetOperationType, string>(SnmpGetOperationType.SnmpGet, SnmpDefs.kOID_LETTER_R_COLOR_DIMPLEX_COUNT),
            Tuple.Create<SnmpGetOperationType, string>(SnmpGetOperationType.SnmpGet, SnmpDefs.kOID_LEGAL_COLOR_DIMPLEX_COUNT),
            Tuple.Create<SnmpGetOperationType, string>(SnmpGetOperationType.SnmpGet, SnmpDefs.kOID_A4_COLOR_DIMPLEX_COUNT),
            Tuple.Create<SnmpGetOperationType, string>(SnmpGetOperationType.SnmpGet, SnmpDefs.kOID_A4_R_COLOR_DIMPLEX_COUNT),
            Tuple.Create<SnmpGetOperationType, string>(SnmpGetOperationType.SnmpGet, SnmpDefs.kOID_A3_COLOR_DIMPLEX_COUNT),
            Tuple.Create<SnmpGetOperationType, string>(SnmpGetOperationType.SnmpGet, SnmpDefs.kOID_EXEC_COLOR_DIMPLEX_COUNT),
            Tuple.Create<SnmpGetOperationType, string>(SnmpGetOperationType.SnmpGet, SnmpDefs.kOID_11X17_COLOR_DIMPLEX_COUNT),
            Tuple.Create<SnmpGetOperationType, string>(SnmpGetOperationType.SnmpGet, SnmpDefs.kOID_16K_COLOR_DIMPLEX_COUNT),
            Tuple.Create<SnmpGetOperationType, string>(SnmpGetOperationType.SnmpGet, SnmpDefs.kOID_JEXEC_COLOR_DIMPLEX_COUNT),
            Tuple.Create<SnmpGetOperationType, string>(SnmpGetOperationType.SnmpGet, SnmpDefs.kOID_8K_COLOR_DIMPLEX_COUNT),
            Tuple.Create<SnmpGetOperationType, string>(SnmpGetOperationType.SnmpGet, SnmpDefs.kOID_A5_COLOR_DIMPLEX_COUNT),
            Tuple.Create<SnmpGetOperationType, string>(SnmpGetOperationType.SnmpGet, SnmpDefs.kOID_JISB5_COLOR_DIMPLEX_COUNT),
            Tuple.Create<SnmpGetOperationType, string>(SnmpGetOperationType.SnmpGet, SnmpDefs.kOID_ISOB5_COLOR_DIMPLEX_COUNT),
            Tuple.Create<SnmpGetOperationType, string>(SnmpGetOperationType.SnmpGet, SnmpDefs.kOID_85X13_COLOR_DIMPLEX_COUNT),
            Tuple.Create<SnmpGetOperationType, string>(SnmpGetOperationType.SnmpGet, SnmpDefs.kOID_55X85_COLOR_DIMPLEX_COUNT),
            Tuple.Create<SnmpGetOperationType, string>(SnmpGetOperationType.SnmpGet, SnmpDefs.kOID_JISB4_COLOR_DIMPLEX_COUNT),
            Tuple.Create<SnmpGetOperationType, string>(SnmpGetOperationType.SnmpGet, SnmpDefs.kOID_CUSTOM_COLOR_DIMPLEX_COUNT),
            Tuple.Create<SnmpGetOperationType, string>(SnmpGetOperationType.SnmpGet, SnmpDefs.kOID_ISORA3_COLOR_DIMPLEX_COUNT),
            Tuple.Create<SnmpGetOperationType, string>(SnmpGetOperationType.SnmpGet, SnmpDefs.kOID_ISO_SRA3_COLOR_DIMPLEX_COUNT),
            Tuple.Create<SnmpGetOperationType, string>(SnmpGetOperationType.SnmpGet, SnmpDefs.kOID_TABLOID_EXTRA_COLOR_DIMPLEX_COUNT),
            Tuple.Create<SnmpGetOperationType, string>(SnmpGetOperationType.SnmpGet, SnmpDefs.kOID_8K_270X390_COLOR_DIMPLEX_COUNT),
            Tuple.Create<SnmpGetOperationType, string>(SnmpGetOperationType.SnmpGet, SnmpDefs.kOID_8K_260X368_COLOR_DIMPLEX_COUNT),
            Tuple.Create<SnmpGetOperationType, string>(SnmpGetOperationType.SnmpGet, SnmpDefs.kOID_16K_195X270_COLOR_DIMPLEX_COUNT),
            Tuple.Create<SnmpGetOperationType, string>(SnmpGetOperationType.SnmpGet, SnmpDefs.kOID_16K_184X260_COLOR_DIMPLEX_COUNT),
        };


        /// <summary>
        /// One SnmpGet for the total copy counter.
        /// </summary>
        internal static readonly List<Tuple<SnmpGetOperationType, string>> QueryTotalCopyPrintedCountOids = new List<Tuple<SnmpGetOperationType, string>>() 
        {
            Tuple.Create<SnmpGetOperationType, string>(SnmpGetOperationType.SnmpGet, SnmpDefs.kOID_TOTAL_COPY_COUNT),
        };

        /// <summary>
        /// One SnmpGet for the copy-job scan counter.
        /// </summary>
        internal static readonly List<Tuple<SnmpGetOperationType, string>> QueryCopyJobScanCountOids = new List<Tuple<SnmpGetOperationType, string>>() 
        {
            Tuple.Create<SnmpGetOperationType, string>(SnmpGetOperationType.SnmpGet, SnmpDefs.kOID_COPY_JOB_SCAN_COUNT),
        };

        /// <summary>
        /// One SnmpGet for the total send-job counter.
        /// </summary>
        internal static readonly List<Tuple<SnmpGetOperationType, string>> QueryDigitalSendCountOids = new List<Tuple<SnmpGetOperationType, string>>() 
        {
            Tuple.Create<SnmpGetOperationType, string>(SnmpGetOperationType.SnmpGet, SnmpDefs.kOID_TOTAL_SEND_JOB_COUNT),
        };

        /// <summary>
        /// Two inbound fax counters, in this order: fax printed pages, then fax uploaded pages.
        /// </summary>
        internal static readonly List<Tuple<SnmpGetOperationType, string>> QueryInFaxCountsOids = new List<Tuple<SnmpGetOperationType, string>>() 
        {
            Tuple.Create<SnmpGetOperationType, string>(SnmpGetOperationType.SnmpGet, SnmpDefs.kOID_FAX_PRINT_PAGE_COUNT),
            Tuple.Create<SnmpGetOperationType, string>(SnmpGetOperationType.SnmpGet, SnmpDefs.kOID_FAX_UPLOAD_PAGE_COUNT),
        };

        /// <summary>
        /// Total page counter on its own. QueryCalculateColorPageCountOids requests the same OID,
        /// paired with the mono count.
        /// </summary>
        internal static readonly List<Tuple<SnmpGetOperationType, string>> QueryEnginePageCountOids = new List<Tuple<SnmpGetOperationType, string>>() 
        {
            Tuple.Create<SnmpGetOperationType, string>(SnmpGetOperationType.SnmpGet, SnmpDefs.kOID_TOTAL_PAGE_COUNT),
        };

        /// <summary>
        /// Duplex page count followed by the impression-based flag OID that
        /// ImpressionBasedDuplexCountsAreEnabledOids also holds. The count and the flag therefore
        /// travel in one request list, with the count first.
        /// </summary>
        internal static readonly List<Tuple<SnmpGetOperationType, string>> QueryDuplexPageCountOids = new List<Tuple<SnmpGetOperationType, string>> { 
            Tuple.Create<SnmpGetOperationType, string>(SnmpGetOperationType.SnmpGet, SnmpDefs.kOID_DUPLEX_PAGE_COUNT), 
            Tuple.Create<SnmpGetOperationType, string>(SnmpGetOperationType.SnmpGet, SnmpDefs.kOID_IMPRESSION_BASED_DUPLEX_COUNT_SUPPORTED), 
        };

        /// <summary>
        /// Scanner flatbed page count first, then scanner ADF page count.
        /// </summary>
        internal static readonly List<Tuple<SnmpGetOperationType, string>> QueryScannerCountsOids = new List<Tuple<SnmpGetOperationType, string>>() 
        {
            Tuple.Create<SnmpGetOperationType, string>(SnmpGetOperationType.SnmpGet, SnmpDefs.kOID_SCANNER_FLATBED_PAGE_COUNT),
            Tuple.Create<SnmpGetOperationType, string>(SnmpGetOperationType.SnmpGet, SnmpDefs.kOID_SCANNER_ADF_PAGE_COUNT),
        };

        /// <summary>
        /// Copier print page count alone. The same OID is the first entry of
        /// QueryAllCopierCountOids and the last of QueryAllInOneCountsOids.
        /// </summary>
        internal static readonly List<Tuple<SnmpGetOperationType, string>> QueryCopierCountOids = new List<Tuple<SnmpGetOperationType, string>>() 
        {
            Tuple.Create<SnmpGetOperationType, string>(SnmpGetOperationType.SnmpGet, SnmpDefs.kOID_COPIER_PRINT_PAGE_COUNT),
        };

        /// <summary>
        /// Flatbed then ADF scan counts, taken from the kOID_FLATBED_SCAN and kOID_ADF_SCAN
        /// constants. These are different constants from the scanner, copier and scan-to-folder
        /// counters in the neighbouring lists.
        /// </summary>
        internal static readonly List<Tuple<SnmpGetOperationType, string>> QueryMopyScanCountsOids = new List<Tuple<SnmpGetOperationType, string>>() 
        {
            Tuple.Create<SnmpGetOperationType, string>(SnmpGetOperationType.SnmpGet, SnmpDefs.kOID_FLATBED_SCAN),
            Tuple.Create<SnmpGetOperationType, string>(SnmpGetOperationType.SnmpGet, SnmpDefs.kOID_ADF_SCAN),
        };

        /// <summary>
        /// Copier flatbed page count, then copier ADF page count.
        /// </summary>
        internal static readonly List<Tuple<SnmpGetOperationType, string>> QueryCopyScanCountsOids = new List<Tuple<SnmpGetOperationType, string>>() 
        {
            Tuple.Create<SnmpGetOperationType, string>(SnmpGetOperationType.SnmpGet, SnmpDefs.kOID_COPIER_FLATBED_PAGE_COUNT),
            Tuple.Create<SnmpGetOperationType, string>(SnmpGetOperationType.SnmpGet, SnmpDefs.kOID_COPIER_ADF_PAGE_COUNT),
        };

        /// <summary>
        /// Three outbound fax counters in the order ADF scan, download, flatbed scan. This is not
        /// the flatbed-then-ADF order the scan lists use, so mind it when reading results by index.
        /// </summary>
        internal static readonly List<Tuple<SnmpGetOperationType, string>> QueryOutFaxCountsOids = new List<Tuple<SnmpGetOperationType, string>>() 
        {
            Tuple.Create<SnmpGetOperationType, string>(SnmpGetOperationType.SnmpGet, SnmpDefs.kOID_FAX_ADF_SCAN_COUNT),
            Tuple.Create<SnmpGetOperationType, string>(SnmpGetOperationType.SnmpGet, SnmpDefs.kOID_FAX_DOWNLOAD_PAGE_COUNT),
            Tuple.Create<SnmpGetOperationType, string>(SnmpGetOperationType.SnmpGet, SnmpDefs.kOID_FAX_FLATBED_SCAN_COUNT),
        };

        /// <summary>
        /// Scan-to-folder counters: flatbed page count first, then ADF page count.
        /// </summary>
        internal static readonly List<Tuple<SnmpGetOperationType, string>> QueryToFolderScanCountsOids = new List<Tuple<SnmpGetOperationType, string>>() 
        {
            Tuple.Create<SnmpGetOperationType, string>(SnmpGetOperationType.SnmpGet, SnmpDefs.kOID_SCAN_FLATBED_PAGE_COUNT),
            Tuple.Create<SnmpGetOperationType, string>(SnmpGetOperationType.SnmpGet, SnmpDefs.kOID_SCAN_ADF_PAGE_COUNT),
        };

        /// <summary>
        /// One SnmpGet for the color page counter.
        /// </summary>
        internal static readonly List<Tuple<SnmpGetOperationType, string>> QueryColorPageCountOids = new List<Tuple<SnmpGetOperationType, string>>() 
        {
            Tuple.Create<SnmpGetOperationType, string>(SnmpGetOperationType.SnmpGet, SnmpDefs.kOID_COLOR_PAGE_COUNT),
        };

        /// <summary>
        /// Copier print page count, then copier color print page count, in one list.
        /// </summary>
        internal static readonly List<Tuple<SnmpGetOperationType, string>> QueryAllCopierCountOids = new List<Tuple<SnmpGetOperationType, string>> { 
            Tuple.Create<SnmpGetOperationType, string>(SnmpGetOperationType.SnmpGet, SnmpDefs.kOID_COPIER_PRINT_PAGE_COUNT), 
            Tuple.Create<SnmpGetOperationType, string>(SnmpGetOperationType.SnmpGet, SnmpDefs.kOID_COPIER_PRINT_COLOR_PAGE_COUNT), 
        };

        /// <summary>
        /// Requests the total page count and then the mono page count together. No arithmetic
        /// happens in this class; the list only names the two counters.
        /// </summary>
        internal static readonly List<Tuple<SnmpGetOperationType, string>> QueryCalculateColorPageCountOids = new List<Tuple<SnmpGetOperationType, string>>() 
        {
            Tuple.Create<SnmpGetOperationType, string>(SnmpGetOperationType.SnmpGet, SnmpDefs.kOID_TOTAL_PAGE_COUNT),
            Tuple.Create<SnmpGetOperationType, string>(SnmpGetOperationType.SnmpGet, SnmpDefs.kOID_MONO_PAGE_COUNT),
        };

        /// <summary>
        /// Mono page counter alone, the second entry of QueryCalculateColorPageCountOids on its
        /// own.
        /// </summary>
        internal static readonly List<Tuple<SnmpGetOperationType, string>> QueryMonoPageCountOids = new List<Tuple<SnmpGetOperationType, string>>() 
        {
            Tuple.Create<SnmpGetOperationType, string>(SnmpGetOperationType.SnmpGet, SnmpDefs.kOID_MONO_PAGE_COUNT),
        };

        /// <summary>
        /// Four counters in this order: scanner ADF, scan ADF, copier ADF and copier print page
        /// count.
        /// </summary>
        internal static readonly List<Tuple<SnmpGetOperationType, string>> QueryAllInOneCountsOids = new List<Tuple<SnmpGetOperationType, string>> { 
            Tuple.Create<SnmpGetOperationType, string>(SnmpGetOperationType.SnmpGet, SnmpDefs.kOID_SCANNER_ADF_PAGE_COUNT), 
            Tuple.Create<SnmpGetOperationType, string>(SnmpGetOperationType.SnmpGet, SnmpDefs.kOID_SCAN_ADF_PAGE_COUNT), 
            Tuple.Create<SnmpGetOperationType, string>(SnmpGetOperationType.SnmpGet, SnmpDefs.kOID_COPIER_ADF_PAGE_COUNT), 
            Tuple.Create<SnmpGetOperationType, string>(SnmpGetOperationType.SnmpGet, SnmpDefs.kOID_COPIER_PRINT_PAGE_COUNT), 
        };

        /// <summary>
        /// One SnmpGet for the kOID_DESKJET_TOTAL_PAGE_COUNT counter.
        /// </summary>
        internal static readonly List<Tuple<SnmpGetOperationType, string>> QueryDeskJetPageCountOids = new List<Tuple<SnmpGetOperationType, string>>() 
        {
            Tuple.Create<SnmpGetOperationType, string>(SnmpGetOperationType.SnmpGet, SnmpDefs.kOID_DESKJET_TOTAL_PAGE_COUNT),
        };

        /// <summary>
        /// Builds one request list from a caller's table, where each row holds the OIDs for one
        /// paper size. The five int parameters are column indexes into every row, so the caller
        /// decides the layout. For each row it adds the total-charge OID, then the simplex count
        /// and unit, then the duplex count and unit, and at the end it appends the impression-based
        /// flag. Example: a complete first row and a second row with a null duplex unit give 5 + 3
        /// + 1 = 9 entries. A null array or row throws NullReferenceException, and an index past a
        /// row's length throws IndexOutOfRangeException.
        /// </summary>
        internal static List<Tuple<SnmpGetOperationType, string>> QueryAllPaperSizePageCountsOids(string[][] oidArray, int KPaperTotalCharge, int KPaperSimplexCount, int KPaperSimplexUnit, int KPaperDuplexCount, int KPaperDuplexUnit)
        {
            // A fresh list per call, so callers may change the result without touching any shared
            // static list.
            var oidList = new List<Tuple<SnmpGetOperationType, string>>();
            for (int i = 0; i < oidArray.Length; i++)
            {
                // Each row's group starts with its total-charge entry, so the groups follow the
                // row order of oidArray.
                oidList.Add(new Tuple<SnmpGetOperationType, string>(SnmpGetOperationType.SnmpGet, oidArray[i][KPaperTotalCharge]));
                // The simplex count and unit are added as a pair or not at all, so one null cell
                // drops both and shortens that row's group by two. The length of the result
                // therefore depends on which cells are null.
                if ((oidArray[i][KPaperSimplexCount] != null) && (oidArray[i][KPaperSimplexUnit] != null))
                {
                    oidList.Add(new Tuple<SnmpGetOperationType, string>(SnmpGetOperationType.SnmpGet, oidArray[i][KPaperSimplexCount]));
                    oidList.Add(new Tuple<SnmpGetOperationType, string>(SnmpGetOperationType.SnmpGet, oidArray[i][KPaperSimplexUnit]));
                }
                // The duplex pair follows the same all-or-nothing rule and comes after the simplex
                // pair, count before unit.
                if ((oidArray[i][KPaperDuplexCount] != null) && (oidArray[i][KPaperDuplexUnit] != null))
                {
                    oidList.Add(new Tuple<SnmpGetOperationType, string>(SnmpGetOperationType.SnmpGet, oidArray[i][KPaperDuplexCount]));
                    oidList.Add(new Tuple<SnmpGetOperationType, string>(SnmpGetOperationType.SnmpGet, oidArray[i][KPaperDuplexUnit]));
                }
            }
            // AddRange copies the tuple references into this new list and leaves the shared static
            // list unchanged. The flag ends up last even when oidArray is empty, in which case it
            // is the only entry.
            oidList.AddRange(ImpressionBasedDuplexCountsAreEnabledOids);

            return oidList;
        }

        /// <summary>
        /// Combo variant with no null checks: every row adds exactly three entries, in the order
        /// simplex count, duplex count, simplex unit, which is also the parameter order. The
        /// impression-based flag follows the rows. A null cell is not skipped; it becomes an entry
        /// whose OID string is null, so the length is always 3 × rows + 1. Three rows give 10
        /// entries.
        /// </summary>
        internal static List<Tuple<SnmpGetOperationType, string>> QueryPaperSizeComboPageCounts(string[][] oidArray, int KComboSimplexCount, int KComboDuplexCount, int KComboSimplexUnit)
        {
            var oidList = new List<Tuple<SnmpGetOperationType, string>>();
            for (int i = 0; i < oidArray.Length; i++)
            {
                // Row k's entries sit at indexes 3k, 3k+1 and 3k+2, so the fixed stride lets a
                // result be mapped back to its row and column.
                oidList.Add(new Tuple<SnmpGetOperationType, string>(SnmpGetOperationType.SnmpGet, oidArray[i][KComboSimplexCount]));
                oidList.Add(new Tuple<SnmpGetOperationType, string>(SnmpGetOperationType.SnmpGet, oidArray[i][KComboDuplexCount]));
                oidList.Add(new Tuple<SnmpGetOperationType, string>(SnmpGetOperationType.SnmpGet, oidArray[i][KComboSimplexUnit]));
            }
            // The flag sits at index 3 × oidArray.Length, right after the last row's group.
            oidList.AddRange(ImpressionBasedDuplexCountsAreEnabledOids);

            return oidList;
        }

        /// <summary>
        /// Combines three parallel tables. Row i of comboArray gives the total-charge OID, and row
        /// i of monoArray and colorArray give the simplex and duplex counters for the same size.
        /// The loop length comes from comboArray alone, so the other two arrays need at least as
        /// many rows or indexing throws IndexOutOfRangeException. The parameter order is
        /// KPaperSimplexUnit before KPaperSimplexCount and KPaperDuplexUnit before
        /// KPaperDuplexCount, the reverse of QueryAllPaperSizePageCountsOids. Positional arguments
        /// copied from one call to the other would therefore swap columns.
        /// </summary>
        internal static List<Tuple<SnmpGetOperationType, string>> QuerySumMonoColorPaperSizeCountsOids(string[][] comboArray, string[][] monoArray, string[][] colorArray, int KPaperTotalCharge, int KPaperSimplexUnit, int KPaperSimplexCount, int KPaperDuplexUnit, int KPaperDuplexCount)
        {
            var oidList = new List<Tuple<SnmpGetOperationType, string>>();
            for (int i = 0; i < comboArray.Length; i++)
            {
                // The total charge comes from comboArray with no null check and starts each row's
                // group.
                oidList.Add(new Tuple<SnmpGetOperationType, string>(SnmpGetOperationType.SnmpGet, comboArray[i][KPaperTotalCharge]));
                // A simplex group is added only when the mono count, the mono unit and the color
                // count are all present. The color unit column is neither checked nor requested.
                // Inside the group the order is mono unit, mono count, color count.
                if ((monoArray[i][KPaperSimplexCount] != null) && (monoArray[i][KPaperSimplexUnit] != null) && (colorArray[i][KPaperSimplexCount] != null))
                {
                    oidList.Add(new Tuple<SnmpGetOperationType, string>(SnmpGetOperationType.SnmpGet, monoArray[i][KPaperSimplexUnit]));
                    oidList.Add(new Tuple<SnmpGetOperationType, string>(SnmpGetOperationType.SnmpGet, monoArray[i][KPaperSimplexCount]));
                    oidList.Add(new Tuple<SnmpGetOperationType, string>(SnmpGetOperationType.SnmpGet, colorArray[i][KPaperSimplexCount]));
                }
                // The duplex group uses the same three-cell rule and order. Example: a row with
                // every cell set yields 1 + 3 + 3 = 7 entries; if only colorArray's duplex count
                // is null, it yields 1 + 3 = 4.
                if ((monoArray[i][KPaperDuplexCount] != null) && (monoArray[i][KPaperDuplexUnit] != null) && (colorArray[i][KPaperDuplexCount] != null))
                {
                    oidList.Add(new Tuple<SnmpGetOperationType, string>(SnmpGetOperationType.SnmpGet, monoArray[i][KPaperDuplexUnit]));
                    oidList.Add(new Tuple<SnmpGetOperationType, string>(SnmpGetOperationType.SnmpGet, monoArray[i][KPaperDuplexCount]));
                    oidList.Add(new Tuple<SnmpGetOperationType, string>(SnmpGetOperationType.SnmpGet, colorArray[i][KPaperDuplexCount]));
                }
            }
            // As in the other two table builders, the flag is copied from the shared list and
            // closes the result.
            oidList.AddRange(ImpressionBasedDuplexCountsAreEnabledOids);

            return oidList;
        }

        /// <summary>
        /// Builds the verification request for one cartridge. Six OIDs are formed as base + "." +
        /// cartridgeColorIndex + ".0", so index "2" turns a base B into B.2.0. A seventh entry, the
        /// firmware date code, is added as it stands with no index. The index is used as text and
        /// is not checked; string concatenation treats a null index as empty, which gives B..0.
        /// Each call returns a new seven-entry list.
        /// </summary>
        internal static List<Tuple<SnmpGetOperationType, string>> RetrieveCartridgeVerificationInfoOids(string cartridgeColorIndex)
        {
            var oidList = new List<Tuple<SnmpGetOperationType, string>>
            {
                Tuple.Create<SnmpGetOperationType, string>(SnmpGetOperationType.SnmpGet, SnmpDefs.kOID_OCV_CONSUMABLE_MANUFACTURER_DIGITAL_SIGNATURE + "." + cartridgeColorIndex + ".0"),
                Tuple.Create<SnmpGetOperationType, string>(SnmpGetOperationType.SnmpGet, SnmpDefs.kOID_OCV_CONSUMABLE_STATUS_CARTRIDGE_MODEL + "." + cartridgeColorIndex + ".0"),
                Tuple.Create<SnmpGetOperationType, string>(SnmpGetOperationType.SnmpGet, SnmpDefs.kOID_OCV_CONSUMABLE_STATUS_TOTAL_CAPACITY + "." + cartridgeColorIndex + ".0"),
                Tuple.Create<SnmpGetOperationType, string>(SnmpGetOperationType.SnmpGet, SnmpDefs.kOID_OCV_CONSUMABLE_STATUS_MANUFACTURING_DATE + "." + cartridgeColorIndex + ".0"),
                Tuple.Create<SnmpGetOperationType, string>(SnmpGetOperationType.SnmpGet, SnmpDefs.kOID_OCV_CONSUMABLE_STATUS_SERIAL_NUMBER + "." + cartridgeColorIndex + ".0"),
                Tuple.Create<SnmpGetOperationType, string>(SnmpGetOperationType.SnmpGet, SnmpDefs.kOID_OCV_CONSUMABLE_CURRENT_STATE + "." + cartridgeColorIndex + ".0"),
                Tuple.Create<SnmpGetOperationType, string>(SnmpGetOperationType.SnmpGet, SnmpDefs.kOID_OCV_FIRMWARE_DATE_CODE)
            };
            return oidList;
        }

        /// <summary>
        /// Requests supply data for supplies numbered 1 to kMAX_COLORS. Each OID is built as
        /// kOID_PREFIX_AGENT_SUPPLYx + number + a postfix, with no separator inserted, so any dots
        /// must come from the constants. Each supply adds its colors and levels entries. When
        /// includeAll is true, it also adds its part-number and serial-number entries, always in
        /// that order. With kMAX_COLORS = 4 that is 8 entries, or 16 with includeAll; a value of 0
        /// or less gives an empty list.
        /// </summary>
        internal static List<Tuple<SnmpGetOperationType, string>> TonerInfoForEachCartridgeOids(int kMAX_COLORS, bool includeAll)
        {
            List<Tuple<SnmpGetOperationType, string>> tonerInfoForEachCartridgeOids = new List<Tuple<SnmpGetOperationType, string>>();

            // The counter starts at 1 and includes kMAX_COLORS, so the supply numbers placed in
            // the OIDs run from 1 up to that value with no zero.
            for (int i = 1; i <= kMAX_COLORS; i++)
            {
                tonerInfoForEachCartridgeOids.Add(
                    Tuple.Create<SnmpGetOperationType, string>(
                        SnmpGetOperationType.SnmpGet,
                        SnmpDefs.kOID_PREFIX_AGENT_SUPPLYx
                        + i.ToString()
                        + SnmpDefs.kOID_POSTFIX_AGENT_SUPPLYx_COLORS
                    )
                );

                // The levels entry always directly follows the colors entry for the same supply,
                // so each supply's group starts with this pair.
                tonerInfoForEachCartridgeOids.Add(
                    Tuple.Create<SnmpGetOperationType, string>(
                        SnmpGetOperationType.SnmpGet,
                        SnmpDefs.kOID_PREFIX_AGENT_SUPPLYx
                        + i.ToString()
                        + SnmpDefs.kOID_POSTFIX_AGENT_SUPPLYx_LEVELS
                    )
                );

                // Only add these if its requested
                if (includeAll)
                {
                    // Part and serial numbers come right after that supply's two base entries.
                    // With includeAll each supply's group is four long, and the groups for
                    // different supplies never interleave.
                    tonerInfoForEachCartridgeOids.Add(
                        Tuple.Create<SnmpGetOperationType, string>(
                            SnmpGetOperationType.SnmpGet,
                            SnmpDefs.kOID_PREFIX_AGENT_SUPPLYx
                            + i.ToString()
                            + SnmpDefs.kOID_POSTFIX_AGENT_SUPPLYx_PART_NUM
                        )
                    );
                    tonerInfoForEachCartridgeOids.Add(
                        Tuple.Create<SnmpGetOperationType, string>(
                            SnmpGetOperationType.SnmpGet,
                            SnmpDefs.kOID_PREFIX_AGENT_SUPPLYx
                            + i.ToString()
                            + SnmpDefs.kOID_POSTFIX_AGENT_SUPPLYx_SERIAL_NUM
                        )
                    );
                }
            }

            return tonerInfoForEachCartridgeOids;
        }
        /// <summary>
        /// Print-head counterpart of TonerInfoForEachCartridgeOids, built on the kOID_PREFIX_AGENTx
        /// constants. For each head from 1 to kMAX_COLORS it requests colors and test status, and
        /// also usage count when includeAll is true. kMAX_COLORS = 4 gives 8 entries, or 12 with
        /// includeAll, because the group size here is three rather than four. A value of 0 or less
        /// again yields an empty list.
        /// </summary>
        internal static List<Tuple<SnmpGetOperationType, string>> TonerInfoForEachPrintHeadOids(int kMAX_COLORS, bool includeAll)
        {
            List<Tuple<SnmpGetOperationType, string>> thisList = new List<Tuple<SnmpGetOperationType, string>>();

            // Head numbers start at 1, matching the supply numbering of the cartridge builder.
            for (int i = 1; i <= kMAX_COLORS; i++)
            {
                thisList.Add(
                    Tuple.Create<SnmpGetOperationType, string>(
                        SnmpGetOperationType.SnmpGet,
                        SnmpDefs.kOID_PREFIX_AGENTx
                        + i.ToString()
                        + SnmpDefs.kOID_POSTFIX_AGENTx_COLORS
                    )
                );

                thisList.Add(
                    Tuple.Create<SnmpGetOperationType, string>(
                        SnmpGetOperationType.SnmpGet,
                        SnmpDefs.kOID_PREFIX_AGENTx
                        + i.ToString()
                        + SnmpDefs.kOID_POSTFIX_AGENTx_TEST_STATUS
                    )
                );

                // Only add these if its requested
                if (includeAll)
                {
                    // Usage count is the only optional item for a head, so when present it is
                    // always third in that head's group.
                    thisList.Add(
                        Tuple.Create<SnmpGetOperationType, string>(
                            SnmpGetOperationType.SnmpGet,
                            SnmpDefs.kOID_PREFIX_AGENTx
                            + i.ToString()
                            + SnmpDefs.kOID_POSTFIX_AGENTx_USAGE_COUNT
                        )
                    );
                }
            }

            return thisList;
        }

        /// <summary>
        /// Collects the EIO entries for consecutive slot numbers starting at 1. It calls
        /// QueryEioInfoOidsBySlotNumber once per slot and appends each three-entry result, so each
        /// slot's entries are contiguous and the slots appear in ascending order.
        /// </summary>
        internal static List<Tuple<SnmpGetOperationType, string>> QueryEioInfoOids()
        {
            List<Tuple<SnmpGetOperationType, string>> eioOidList = new List<Tuple<SnmpGetOperationType, string>>();

            // Starts at 1 because the slot number goes into the OID as text, and numbering here is
            // 1-based.
            int i = 1;
            // A do-while runs its body before the first test, so slot 1 is requested even if
            // kMAX_NUMBER_EIO_SLOT were below 1. The condition compares i before the
            // post-increment raises it.
            do
            {
                // Convert.ToString(int) gives the decimal digits, which the per-slot method
                // splices straight into the OID.
                eioOidList.AddRange(QueryEioInfoOidsBySlotNumber(Convert.ToString(i)));
            } while (i++ <= SnmpDefs.kMAX_NUMBER_EIO_SLOT);

            return eioOidList;
        }

        /// <summary>
        /// Returns a new three-entry list for one slot: type, model name and manufacturer info,
        /// each formed as kOID_HP_EIO + slot + suffix. Unlike
        /// RetrieveCartridgeVerificationInfoOids, no dot is inserted here, so any separators have
        /// to be part of the constants. The slot string is used as given and is not checked.
        /// </summary>
        internal static List<Tuple<SnmpGetOperationType, string>> QueryEioInfoOidsBySlotNumber(string eioSlotNumber)
        {
            var oidList = new List<Tuple<SnmpGetOperationType, string>>()
            {
                Tuple.Create<SnmpGetOperationType, string>(SnmpGetOperationType.SnmpGet, SnmpDefs.kOID_HP_EIO + eioSlotNumber + SnmpDefs.kOID_HP_EIO_TYPE),
                Tuple.Create<SnmpGetOperationType, string>(SnmpGetOperationType.SnmpGet, SnmpDefs.kOID_HP_EIO + eioSlotNumber + SnmpDefs.kOID_HP_EIO_MODEL_NAME),
                Tuple.Create<SnmpGetOperationType, string>(SnmpGetOperationType.SnmpGet, SnmpDefs.kOID_HP_EIO + eioSlotNumber + SnmpDefs.kOID_HP_EIO_MANUFACT_INFO),
            };
            return oidList;
        }

        /// <summary>
        /// Builds the request list for the Hawks per-size counters from a table created on each
        /// call. Column 0 of each row holds an ApplianceDefs size attribute, used only to recognise
        /// the 55x85 row. Columns 1 to 4 hold total charge, printed media count, printed media
        /// charge and copied media count. Every row adds its total charge and copied count, and
        /// every row except 55x85 adds the printed count and charge between them. Four fixed mono
        /// page counters follow, so the thirteen rows give 12 × 4 + 2 + 4 = 54 entries.
        /// </summary>
        internal static List<Tuple<SnmpGetOperationType, string>> QueryHawksTotalPaperSizeCountsOids()
        {
            var oidList = new List<Tuple<SnmpGetOperationType, string>>();
            // Row order sets the order of the output. The numbered markers give each OID's column
            // index and match the column constants declared after the table.
            string[][] attrsOidsMatrix = new string[][]
            {
                new string[] {
                    ApplianceDefs.kATTR_LETTER_2,
                    SnmpDefs.kOID_LETTER_TOTAL_CHARGE,                      /* 1 */
                    SnmpDefs.kOID_LETTER_PRINTED_MEDIA_COUNT,               /* 2 */
                    SnmpDefs.kOID_LETTER_PRINTED_MEDIA_CHARGE,              /* 3 */
                    SnmpDefs.kOID_LETTER_COPIED_MEDIA_COUNT,                /* 4 */
                },
                new string[] {
                    ApplianceDefs.kATTR_LEGAL_3,
                    SnmpDefs.kOID_LEGAL_TOTAL_CHARGE,                       /* 1 */
                    SnmpDefs.kOID_LEGAL_PRINTED_MEDIA_COUNT,                /* 2 */
                    SnmpDefs.kOID_LEGAL_PRINTED_MEDIA_CHARGE,               /* 3 */
                    SnmpDefs.kOID_LEGAL_COPIED_MEDIA_COUNT,                 /* 4 */
                },
                new string[] {
                    ApplianceDefs.kATTR_11X17_11,
                    SnmpDefs.kOID_11X17_TOTAL_CHARGE,                       /* 1 */
                    SnmpDefs.kOID_11X17_PRINTED_MEDIA_COUNT,                /* 2 */
                    SnmpDefs.kOID_11X17_PRINTED_MEDIA_CHARGE,               /* 3 */
                    SnmpDefs.kOID_11X17_COPIED_MEDIA_COUNT,                 /* 4 */
                },
                new string[] {
                    ApplianceDefs.kATTR_A4_26,
                    SnmpDefs.kOID_A4_TOTAL_CHARGE,                          /* 1 */
                    SnmpDefs.kOID_A4_PRINTED_MEDIA_COUNT,                   /* 2 */
                    SnmpDefs.kOID_A4_PRINTED_MEDIA_CHARGE,                  /* 3 */
                    SnmpDefs.kOID_A4_COPIED_MEDIA_COUNT,                    /* 4 */
                },
                new string[] {
                    ApplianceDefs.kATTR_A3_27,
                    SnmpDefs.kOID_A3_TOTAL_CHARGE,                          /* 1 */
                    SnmpDefs.kOID_A3_PRINTED_MEDIA_COUNT,                   /* 2 */
                    SnmpDefs.kOID_A3_PRINTED_MEDIA_CHARGE,                  /* 3 */
                    SnmpDefs.kOID_A3_COPIED_MEDIA_COUNT,                    /* 4 */
                },
                new string[] {
                    ApplianceDefs.kATTR_16K_17,
                    SnmpDefs.kOID_16K_TOTAL_CHARGE,                          /* 1 */
                    SnmpDefs.kOID_16K_PRINTED_MEDIA_COUNT,                   /* 2 */
                    SnmpDefs.kOID_16K_PRINTED_MEDIA_CHARGE,                  /* 3 */
                    SnmpDefs.kOID_16K_COPIED_MEDIA_COUNT,                    /* 4 */
                },
                new string[] {
                    ApplianceDefs.kATTR_JEXEC_18,
                    SnmpDefs.kOID_JEXEC_TOTAL_CHARGE,                       /* 1 */
                    SnmpDefs.kOID_JEXEC_PRINTED_MEDIA_COUNT,                /* 2 */
                    SnmpDefs.kOID_JEXEC_PRINTED_MEDIA_CHARGE,               /* 3 */
                    SnmpDefs.kOID_JEXEC_COPIED_MEDIA_COUNT,                 /* 4 */
                },
                new string[] {
                    ApplianceDefs.kATTR_8K_19,
                    SnmpDefs.kOID_8K_TOTAL_CHARGE,                          /* 1 */
                    SnmpDefs.kOID_8K_PRINTED_MEDIA_COUNT,                   /* 2 */
                    SnmpDefs.kOID_8K_PRINTED_MEDIA_CHARGE,                  /* 3 */
                    SnmpDefs.kOID_8K_COPIED_MEDIA_COUNT,                    /* 4 */
                },
                new string[] {
                    ApplianceDefs.kATTR_A5_25,
                    SnmpDefs.kOID_A5_TOTAL_CHARGE,                          /* 1 */
                    SnmpDefs.kOID_A5_PRINTED_MEDIA_COUNT,                   /* 2 */
                    SnmpDefs.kOID_A5_PRINTED_MEDIA_CHARGE,                  /* 3 */
                    SnmpDefs.kOID_A5_COPIED_MEDIA_COUNT,                    /* 4 */
                },
                new string[] {
                    ApplianceDefs.kATTR_JISB5_45,
                    SnmpDefs.kOID_JISB5_TOTAL_CHARGE,                       /* 1 */
                    SnmpDefs.kOID_JISB5_PRINTED_MEDIA_COUNT,                /* 2 */
                    SnmpDefs.kOID_JISB5_PRINTED_MEDIA_CHARGE,               /* 3 */
                    SnmpDefs.kOID_JISB5_COPIED_MEDIA_COUNT,                 /* 4 */
                },
                new string[] {
                    ApplianceDefs.kATTR_JISB4_46,
                    SnmpDefs.kOID_JISB4_TOTAL_CHARGE,                       /* 1 */
                    SnmpDefs.kOID_JISB4_PRINTED_MEDIA_COUNT,                /* 2 */
                    SnmpDefs.kOID_JISB4_PRINTED_MEDIA_CHARGE,               /* 3 */
                    SnmpDefs.kOID_JISB4_COPIED_MEDIA_COUNT,                 /* 4 */
                },
                new string[] {
                    ApplianceDefs.kATTR_55X85_15,
                    SnmpDefs.kOID_55X85_TOTAL_CHARGE,                       /* 1 */
                    SnmpDefs.kOID_55X85_PRINTED_MEDIA_COUNT,                /* 2 */
                    SnmpDefs.kOID_55X85_PRINTED_MEDIA_CHARGE,               /* 3 */
                    SnmpDefs.kOID_55X85_COPIED_MEDIA_COUNT,                 /* 4 */
                },
                new string[] {
                    ApplianceDefs.kATTR_CUSTOM_101,
                    SnmpDefs.kOID_CUSTOM_TOTAL_CHARGE,                      /* 1 */
                    SnmpDefs.kOID_CUSTOM_PRINTED_MEDIA_COUNT,               /* 2 */
                    SnmpDefs.kOID_CUSTOM_PRINTED_MEDIA_CHARGE,              /* 3 */
                    SnmpDefs.kOID_CUSTOM_COPIED_MEDIA_COUNT                 /* 4 */
                }
            };

            // Column indexes into each row. KPaperSize names the attribute column, which is
            // compared but never sent as an OID.
            const int KPaperSize = 0;
            const int KPaperTotalCharge = 1;
            const int KPaperCount = 2;
            const int KPaperCharge = 3;
            const int KPaperCopy = 4;

            // Each row yields a group that starts with its total charge and ends with its copied
            // count.
            for (int i = 0; i < attrsOidsMatrix.Length; i++)
            {
                oidList.Add(new Tuple<SnmpGetOperationType, string>(SnmpGetOperationType.SnmpGet, attrsOidsMatrix[i][KPaperTotalCharge]));

                // The 55x85 row is recognised by comparing its attribute with
                // ApplianceDefs.kATTR_55X85_15 through string.Equals(string), an ordinal
                // comparison. For that row the printed count and charge are skipped, so its group
                // has two entries instead of four.
                if (!attrsOidsMatrix[i][KPaperSize].Equals(ApplianceDefs.kATTR_55X85_15))
                {
                    oidList.Add(new Tuple<SnmpGetOperationType, string>(SnmpGetOperationType.SnmpGet, attrsOidsMatrix[i][KPaperCount]));
                    oidList.Add(new Tuple<SnmpGetOperationType, string>(SnmpGetOperationType.SnmpGet, attrsOidsMatrix[i][KPaperCharge]));
                }

                // The copied count closes each row's group and comes after the optional printed
                // pair.
                oidList.Add(new Tuple<SnmpGetOperationType, string>(SnmpGetOperationType.SnmpGet, attrsOidsMatrix[i][KPaperCopy]));
            }

            // These four counters are added once, after all size rows, in the order of their
            // constants: duplex 1-to-2, duplex 2-to-2, simplex 1-to-1, simplex 2-to-1.
            oidList.Add(new Tuple<SnmpGetOperationType, string>(SnmpGetOperationType.SnmpGet, SnmpDefs.kOID_DUPLEX_1_TO_2_MONO_PAGE_COUNT));
            oidList.Add(new Tuple<SnmpGetOperationType, string>(SnmpGetOperationType.SnmpGet, SnmpDefs.kOID_DUPLEX_2_TO_2_MONO_PAGE_COUNT));
            oidList.Add(new Tuple<SnmpGetOperationType, string>(SnmpGetOperationType.SnmpGet, SnmpDefs.kOID_SIMPLEX_1_TO_1_MONO_PAGE_COUNT));
            oidList.Add(new Tuple<SnmpGetOperationType, string>(SnmpGetOperationType.SnmpGet, SnmpDefs.kOID_SIMPLEX_2_TO_1_MONO_PAGE_COUNT));

            return oidList;
        }

        /// <summary>
        /// Builds a description OID and a level OID for each suffix in valuesArray, appending the
        /// suffix directly to koid_sharp_prtmarkersippliesdescrip and
        /// koid_sharp_prtmarkersupplieslevel. Entries alternate description and level per suffix.
        /// Values {"1", "2"} give description+1, level+1, description+2, level+2, so the list is
        /// twice the array's length. An empty array gives an empty list, and a null array makes
        /// foreach throw NullReferenceException.
        /// </summary>
        internal static List<Tuple<SnmpGetOperationType, string>> SharpGetConsumablesOids(string[] valuesArray, string koid_sharp_prtmarkersippliesdescrip, string koid_sharp_prtmarkersupplieslevel)
        {
            var oidList = new List<Tuple<SnmpGetOperationType, string>>();
            foreach (string value in valuesArray)
            {
                // The description entry always precedes the level entry for the same suffix, so
                // the entry at index 2k+1 is the level for suffix k.
                oidList.Add(Tuple.Create<SnmpGetOperationType, string>(SnmpGetOperationType.SnmpGet, koid_sharp_prtmarkersippliesdescrip + value));
                oidList.Add(Tuple.Create<SnmpGetOperationType, string>(SnmpGetOperationType.SnmpGet, koid_sharp_prtmarkersupplieslevel + value));
            }

            return oidList;
        }

        /// <summary>
        /// Alert-table columns requested with SnmpGetNext. Under SNMP, GetNext returns the object
        /// that follows the given OID rather than that OID itself. Starting at a column's base OID
        /// therefore yields the column's first row, and repeating the request from the returned OID
        /// steps through the column. The columns are severity level, group, code and group index.
        /// </summary>
        internal static readonly List<Tuple<SnmpGetOperationType, string>> QueryTrapTableToner = new List<Tuple<SnmpGetOperationType, string>>()
        {
            Tuple.Create<SnmpGetOperationType, string>(SnmpGetOperationType.SnmpGetNext, SnmpDefs.kOID_PRTALERT_SEVERITYLEVEL),
            Tuple.Create<SnmpGetOperationType, string>(SnmpGetOperationType.SnmpGetNext, SnmpDefs.kOID_PRTALERT_GROUP),
            Tuple.Create<SnmpGetOperationType, string>(SnmpGetOperationType.SnmpGetNext, SnmpDefs.kOID_PRTALERT_CODE),
            Tuple.Create<SnmpGetOperationType, string>(SnmpGetOperationType.SnmpGetNext, SnmpDefs.kOID_PRTALERT_GROUPINDEX)
        };

        /// <summary>
        /// Same four GetNext columns in the same order as QueryTrapTableToner, held as a separate
        /// instance so either list can change without touching the other.
        /// </summary>
        internal static readonly List<Tuple<SnmpGetOperationType, string>> QueryTrapTableBiStateToner = new List<Tuple<SnmpGetOperationType, string>>()
        {
            Tuple.Create<SnmpGetOperationType, string>(SnmpGetOperationType.SnmpGetNext, SnmpDefs.kOID_PRTALERT_SEVERITYLEVEL),
            Tuple.Create<SnmpGetOperationType, string>(SnmpGetOperationType.SnmpGetNext, SnmpDefs.kOID_PRTALERT_GROUP),
            Tuple.Create<SnmpGetOperationType, string>(SnmpGetOperationType.SnmpGetNext, SnmpDefs.kOID_PRTALERT_CODE),
            Tuple.Create<SnmpGetOperationType, string>(SnmpGetOperationType.SnmpGetNext, SnmpDefs.kOID_PRTALERT_GROUPINDEX)
        };

        /// <summary>
        /// The four standard alert columns plus the alert description, five GetNext entries in all.
        /// </summary>
        internal static readonly List<Tuple<SnmpGetOperationType, string>> Query4550ControlPanelAlertOids = new List<Tuple<SnmpGetOperationType, string>>()
        {
            Tuple.Create<SnmpGetOperationType, string>(SnmpGetOperationType.SnmpGetNext, SnmpDefs.kOID_PRTALERT_SEVERITYLEVEL),
            Tuple.Create<SnmpGetOperationType, string>(SnmpGetOperationType.SnmpGetNext, SnmpDefs.kOID_PRTALERT_GROUP),
            Tuple.Create<SnmpGetOperationType, string>(SnmpGetOperationType.SnmpGetNext, SnmpDefs.kOID_PRTALERT_CODE),
            Tuple.Create<SnmpGetOperationType, string>(SnmpGetOperationType.SnmpGetNext, SnmpDefs.kOID_PRTALERT_GROUPINDEX),
            Tuple.Create<SnmpGetOperationType, string>(SnmpGetOperationType.SnmpGetNext, SnmpDefs.kOID_PRTALERT_DESCRIPTION),
        };

        /// <summary>
        /// Differs from Query4550ControlPanelAlertOids by leaving out the group index, giving four
        /// entries: severity, group, code, description.
        /// </summary>
        internal static readonly List<Tuple<SnmpGetOperationType, string>> Query45008500ControlPanelAlertOids = new List<Tuple<SnmpGetOperationType, string>>()
        {
            Tuple.Create<SnmpGetOperationType, string>(SnmpGetOperationType.SnmpGetNext, SnmpDefs.kOID_PRTALERT_SEVERITYLEVEL),
            Tuple.Create<SnmpGetOperationType, string>(SnmpGetOperationType.SnmpGetNext, SnmpDefs.kOID_PRTALERT_GROUP),
            Tuple.Create<SnmpGetOperationType, string>(SnmpGetOperationType.SnmpGetNext, SnmpDefs.kOID_PRTALERT_CODE),
            Tuple.Create<SnmpGetOperationType, string>(SnmpGetOperationType.SnmpGetNext, SnmpDefs.kOID_PRTALERT_DESCRIPTION),
        };

        /// <summary>
        /// The same four columns as QueryTrapTableToner, but through the _CLJ8550 variants of the
        /// OID constants.
        /// </summary>
        internal static readonly List<Tuple<SnmpGetOperationType, string>> Query8550ControlPanelAlertOids = new List<Tuple<SnmpGetOperationType, string>>()
        {
            Tuple.Create<SnmpGetOperationType, string>(SnmpGetOperationType.SnmpGetNext, SnmpDefs.kOID_PRTALERT_SEVERITYLEVEL_CLJ8550),
            Tuple.Create<SnmpGetOperationType, string>(SnmpGetOperationType.SnmpGetNext, SnmpDefs.kOID_PRTALERT_GROUP_CLJ8550),
            Tuple.Create<SnmpGetOperationType, string>(SnmpGetOperationType.SnmpGetNext, SnmpDefs.kOID_PRTALERT_CODE_CLJ8550),
            Tuple.Create<SnmpGetOperationType, string>(SnmpGetOperationType.SnmpGetNext, SnmpDefs.kOID_PRTALERT_GROUPINDEX_CLJ8550),
        };

		#region canon
		/// <summary>
		/// Alert walk that mixes kOID_CANON_MFP_ and standard columns, all with SnmpGetNext, in the
		/// order severity, standard group, description, code.
		/// </summary>
		internal static readonly List<Tuple<SnmpGetOperationType, string>> QueryCanonTrapTableTonerOids = new List<Tuple<SnmpGetOperationType, string>>()
		{
			Tuple.Create<SnmpGetOperationType, string>(SnmpGetOperationType.SnmpGetNext, SnmpDefs.kOID_CANON_MFP_ALERT_SEVERITY),
			Tuple.Create<SnmpGetOperationType, string>(SnmpGetOperationType.SnmpGetNext, SnmpDefs.kOID_PRTALERT_GROUP),
			Tuple.Create<SnmpGetOperationType, string>(SnmpGetOperationType.SnmpGetNext, SnmpDefs.kOID_CANON_MFP_ALERT_DESCRIP),
			Tuple.Create<SnmpGetOperationType, string>(SnmpGetOperationType.SnmpGetNext, SnmpDefs.kOID_CANON_MFP_ALERT_CODE)
		};


		/// <summary>
		/// Same as QueryCanonTrapTableTonerOids except the third column is the standard
		/// kOID_PRTALERT_CODE instead of the kOID_CANON_MFP_ALERT_DESCRIP description.
		/// </summary>
		internal static readonly List<Tuple<SnmpGetOperationType, string>> QueryCanonTrapTableTonerBucket3003Oids = new List<Tuple<SnmpGetOperationType, string>>()
		{
			Tuple.Create<SnmpGetOperationType, string>(SnmpGetOperationType.SnmpGetNext, SnmpDefs.kOID_CANON_MFP_ALERT_SEVERITY),
			Tuple.Create<SnmpGetOperationType, string>(SnmpGetOperationType.SnmpGetNext, SnmpDefs.kOID_PRTALERT_GROUP),
			Tuple.Create<SnmpGetOperationType, string>(SnmpGetOperationType.SnmpGetNext, SnmpDefs.kOID_PRTALERT_CODE),
			Tuple.Create<SnmpGetOperationType, string>(SnmpGetOperationType.SnmpGetNext, SnmpDefs.kOID_CANON_MFP_ALERT_CODE)
		};

		/// <summary>
		/// Twelve GetNext entries that mix kOID_CANON_MFP_ alert and status columns with
		/// kOID_PRTALERT_ columns, ending with kOID_HR_PRINTER_DETECT_ERROR_STATE. Results come
		/// back one per entry in this order.
		/// </summary>
		internal static readonly List<Tuple<SnmpGetOperationType, string>> QueryCanonTrapTableWasteTonerBottleOids = new List<Tuple<SnmpGetOperationType, string>>()
		{
			Tuple.Create<SnmpGetOperationType, string>(SnmpGetOperationType.SnmpGetNext, SnmpDefs.kOID_CANON_MFP_ALERT_SEVERITY),
			Tuple.Create<SnmpGetOperationType, string>(SnmpGetOperationType.SnmpGetNext, SnmpDefs.kOID_PRTALERT_SEVERITYLEVEL),
			Tuple.Create<SnmpGetOperationType, string>(SnmpGetOperationType.SnmpGetNext, SnmpDefs.kOID_PRTALERT_TRAININGLEVEL),
			Tuple.Create<SnmpGetOperationType, string>(SnmpGetOperationType.SnmpGetNext, SnmpDefs.kOID_CANON_MFP_ALERT_DESCRIP),
			Tuple.Create<SnmpGetOperationType, string>(SnmpGetOperationType.SnmpGetNext, SnmpDefs.kOID_CANON_MFP_ALERT_CODE),
			Tuple.Create<SnmpGetOperationType, string>(SnmpGetOperationType.SnmpGetNext, SnmpDefs.kOID_CANON_MFP_STATUS_CODE),
			Tuple.Create<SnmpGetOperationType, string>(SnmpGetOperationType.SnmpGetNext, SnmpDefs.kOID_CANON_MFP_ALERT_SEVERITY),
			Tuple.Create<SnmpGetOperationType, string>(SnmpGetOperationType.SnmpGetNext, SnmpDefs.kOID_CANON_MFP_ALERT_TRAINING),
			Tuple.Create<SnmpGetOperationType, string>(SnmpGetOperationType.SnmpGetNext, SnmpDefs.kOID_PRTALERT_GROUP),
			Tuple.Create<SnmpGetOperationType, string>(SnmpGetOperationType.SnmpGetNext, SnmpDefs.kOID_PRTALERT_DESCRIPTION),
			Tuple.Create<SnmpGetOperationType, string>(SnmpGetOperationType.SnmpGetNext, SnmpDefs.kOID_PRTALERT_CODE),
			Tuple.Create<SnmpGetOperationType, string>(SnmpGetOperationType.SnmpGetNext, SnmpDefs.kOID_HR_PRINTER_DETECT_ERROR_STATE)
		};

		/// <summary>
		/// Plain SnmpGet for the kOID_CANON_TOTAL1_COUNT counter.
		/// </summary>
		internal static readonly List<Tuple<SnmpGetOperationType, string>> QueryCanonEnginePageCountOids = new List<Tuple<SnmpGetOperationType, string>>() 
        {
            Tuple.Create<SnmpGetOperationType, string>(SnmpGetOperationType.SnmpGet, SnmpDefs.kOID_CANON_TOTAL1_COUNT),
        };

        /// <summary>
        /// A single duplex counter. Unlike QueryDuplexPageCountOids, no impression-based flag
        /// follows it.
        /// </summary>
        internal static readonly List<Tuple<SnmpGetOperationType, string>> QueryCanonDuplexPageCountOids = new List<Tuple<SnmpGetOperationType, string>> { 
            Tuple.Create<SnmpGetOperationType, string>(SnmpGetOperationType.SnmpGet, SnmpDefs.kOID_CANON_DUPLEX_COUNT), 
        };

        /// <summary>
        /// Large then small black counters as two separate entries; nothing here adds them
        /// together.
        /// </summary>
        internal static readonly List<Tuple<SnmpGetOperationType, string>> QueryCanonBlackPageCountsOids = new List<Tuple<SnmpGetOperationType, string>>() 
        {
            Tuple.Create<SnmpGetOperationType, string>(SnmpGetOperationType.SnmpGet, SnmpDefs.kOID_CANON_BLACK_LARGE_COUNT),
            Tuple.Create<SnmpGetOperationType, string>(SnmpGetOperationType.SnmpGet, SnmpDefs.kOID_CANON_BLACK_SMALL_COUNT),
        };

        /// <summary>
        /// One SnmpGet for the kOID_CANON_COPY_TOTAL1_COUNT counter.
        /// </summary>
        internal static readonly List<Tuple<SnmpGetOperationType, string>> QueryCanonCopyTotalOids = new List<Tuple<SnmpGetOperationType, string>>() 
        {
            Tuple.Create<SnmpGetOperationType, string>(SnmpGetOperationType.SnmpGet, SnmpDefs.kOID_CANON_COPY_TOTAL1_COUNT),
        };

        /// <summary>
        /// One SnmpGet for the kOID_CANON_SCAN_TOTAL_COUNT counter.
        /// </summary>
        internal static readonly List<Tuple<SnmpGetOperationType, string>> QueryCanonScanTotalOids = new List<Tuple<SnmpGetOperationType, string>>() 
        {
            Tuple.Create<SnmpGetOperationType, string>(SnmpGetOperationType.SnmpGet, SnmpDefs.kOID_CANON_SCAN_TOTAL_COUNT),
        };

        /// <summary>
        /// One inbound fax counter, unlike QueryInFaxCountsOids, which requests two.
        /// </summary>
        internal static readonly List<Tuple<SnmpGetOperationType, string>> QueryCanonInFaxCountsOids = new List<Tuple<SnmpGetOperationType, string>>() 
        {
            Tuple.Create<SnmpGetOperationType, string>(SnmpGetOperationType.SnmpGet, SnmpDefs.kOID_CANON_FAX_REC_TOTAL1_COUNT),
        };

        /// <summary>
        /// Large then small color counters, in the same order as QueryCanonBlackPageCountsOids, so
        /// the two lists line up entry for entry.
        /// </summary>
        internal static readonly List<Tuple<SnmpGetOperationType, string>> QueryCanonColorPageCountsOids = new List<Tuple<SnmpGetOperationType, string>>() 
        {
            Tuple.Create<SnmpGetOperationType, string>(SnmpGetOperationType.SnmpGet, SnmpDefs.kOID_CANON_COLOR_LARGE_COUNT),
            Tuple.Create<SnmpGetOperationType, string>(SnmpGetOperationType.SnmpGet, SnmpDefs.kOID_CANON_COLOR_SMALL_COUNT),
        };
        #endregion

	}
}
