/*
 * Reads Canon MFP counters and alert state over SNMP for an MPS billing device template. The
 * page-count methods each query one or two integer OIDs and attach the results as tagged
 * page-count entries to a caller-supplied TrackedInfo or Pile. For color and black, they also
 * derive a total by summing the large and small counts. Three alert-table walkers step row by row
 * through the Canon MFP alert severity column, reading the printer alert group, printer alert code
 * and Canon alert code of rows with severity 3 or 4. Two of them record OUT or LOW per toner color
 * into a hashtable through AddCpState, and the third returns the waste toner bottle state. All of
 * them share the mask and code fields declared at the top, so changing a field value changes color
 * classification and alert mapping everywhere.
 */
using System;
using System.Collections;
using System.Globalization;
using MelteRo.Steps.MpsBilling.Core;
using MelteRo.Steps.MpsBilling.Printers.Common;
using MelteRo.Steps.MpsBilling.Protocols;
using EapNetworkLib;

namespace MelteRo.Steps.MpsBilling.Printers
{

	/// <summary>
	/// The generic class for Canon MFPs.  This class implements reads for this device type.
	/// </summary>
	public abstract class CanonTemplate:DeviceTemplate
	{
		#region memberData

		/// <summary>
		/// Printer alert group accepted by all three walkers alongside
		/// SnmpDefs.kALERT_TONER_GROUP_11; it is compared as a string against the GetNextValue
		/// result, so the text must match exactly.
		/// </summary>
		internal string kCANON_ALERT_GROUP_5 = "5";
		/// <summary>
		/// Printer alert code that makes queryCanonTrapTable_Toner_Bucket3003 take OUT versus LOW
		/// from the error-state bits instead of from the Canon alert code.
		/// </summary>
		internal string kCANON_PRT_ALERT_CODE_2 = "2";
		/// <summary>
		/// Printer alert codes accepted as toner alerts by QueryCanonTrapTableToner; a row with any
		/// other printer code leaves that color's state unchanged.
		/// </summary>
		internal string kCANON_ALMOST_EMPTY = "1104";
		internal string kCANON_EMPTY = "1101";
		/// <summary>
		/// Printer alert codes that let the waste bottle walker map and return a state; they only
		/// count together with a Canon code that passes IsTonerWasteBottleAlert.
		/// </summary>
		internal string kCANON_WASTE_TONER_ALMOST_FULL = "1107";
		internal string kCANON_WASTE_TONER_FULL = "1109";
		internal string kCANON_ZERO = "0";
		/// <summary>
		/// Bits tested in the first byte of the error-state value read by the bucket walker and the
		/// waste bottle diagnostics. The bucket walker tests kCANON_TONER_OUT first, so OUT wins
		/// when both bits are set.
		/// </summary>
		internal int kCANON_TONER_LOW = 0x00000020; // Only when it's in Service Manual Level 3 and higher
		internal int kCANON_TONER_OUT = 0x00000010; // Only when it's in Service Manual Level 3 and higher
		/// <summary>
		/// Color masks used by GetTonerColor; each alert constant below contains every bit of its
		/// color's mask, e.g. 0x01020101 &amp; 0x01020100 = 0x01020100 for yellow.
		/// </summary>
		internal int kCANON_YELLOW_MASK = 0x01020100;
		internal int kCANON_ALERT_YELLOW_OUT = 0x01020101;
		internal int kCANON_ALERT_YELLOW_BUFFER_OUT = 0x01020102;
		internal int kCANON_MAGENTA_MASK = 0x01020200;
		internal int kCANON_ALERT_MAGENTA_OUT = 0x01020201;
		internal int kCANON_ALERT_MAGENTA_BUFFER_OUT = 0x01020202;
		/// <summary>
		/// The cyan mask 0x01020300 contains all bits of the magenta and yellow masks, so a cyan
		/// code such as 0x01020301 also satisfies both of those masks; GetTonerColor relies on
		/// testing cyan before them.
		/// </summary>
		internal int kCANON_CYAN_MASK = 0x01020300;
		internal int kCANON_ALERT_CYAN_OUT = 0x01020301;
		internal int kCANON_ALERT_CYAN_BUFFER_OUT = 0x01020302;
		internal int kCANON_BLACK_MASK = 0x01020400;
		internal int kCANON_ALERT_BLACK_OUT = 0x01020401;
		/// <summary>
		/// Unlike the other buffer-out constants, this one adds 0x02000000 while keeping the black
		/// mask bits, so 0x03020400 &amp; kCANON_BLACK_MASK still equals the mask and the code
		/// classifies as black.
		/// </summary>
		internal int kCANON_ALERT_BLACK_BUFFER_OUT = 0x03020400; // Replace Toner(Buffer Full)
		/// <summary>
		/// The waste mask and the almost-full mask share the value 0x01080000, so any code that
		/// passes IsTonerWasteBottleAlert maps to at least LOW in MapTonerWasteBottleAlert.
		/// </summary>
		internal int kCANON_WASTE_TONER_MASK = 0x01080000;
		internal int kCANON_WASTE_TONER_ALMOST_FULL_MASK = 0x01080000;
		/// <summary>
		/// The full mask adds 0x02000000 to the almost-full mask; 0x03080000 also satisfies the
		/// almost-full test, which is why MapTonerWasteBottleAlert checks full first.
		/// </summary>
		internal int kCANON_WASTE_TONER_FULL_MASK = 0x03080000;
        #endregion

        #region Overrides

        /// <summary>
        /// Firmware Version OID - overridden here for Canon impl
        /// </summary>
        protected override string DeviceFirmwareVersionOid { get; } = SnmpDefs.kOID_CANON_FW_VERSION;

        #endregion

        /// <summary>
        /// Default constructor
        /// </summary>
        /// <param name="credentials">the credentials to use for snmp access</param>
        /// <param name="deviceAddress">the address of the device</param>
        protected CanonTemplate(NetLibDeviceCredentials credentials, DeviceAddress deviceAddress) : base(credentials, deviceAddress) { }

        /// <summary>
        /// This method queries the Canon Engine PageCounts, with error
        /// handling and compensatory action if necessary.<para/>
        /// Updates the <b>pageCountsElement</b> param with the values determined.
        /// </summary>
        /// <param name="pageCountsElement">the pagecount values will be updated in this parameter, which will have a "totalpagecount value" element.</param>
        /// <returns>no value - instead, the <b>pageCounts</b> parameter is populated with pagecounts in attributes</returns>
        protected internal virtual void QueryCanonEnginePageCount(TrackedInfo pageCountsElement)
        {
            // A fresh TrackedInfo is attached only after the query and attribute steps succeed, so
            // a failed query leaves pageCountsElement without a total page count element.
            var totaly = new TrackedInfo();
            try
            {
                // QueryIntegerObject returns the counter as text, stored directly as the element
                // value; the second argument is the OID constant's name.
                totaly.Value=QueryIntegerObject(SnmpDefs.kOID_CANON_TOTAL1_COUNT, "kOID_CANON_TOTAL1_COUNT");
                // Marks this total as page-counter sourced, the same attribute the derived color
                // and black totals carry.
                totaly.setAttribute(ApplianceDefs.kPAGECOUNTSOURCE_ATTRIBUTE, ApplianceDefs.kATTR_PAGECOUNT);
                pageCountsElement.setElement(ApplianceDefs.kTOTALPAGECOUNT_ELEMENT, totaly);
            }
            catch (EapMpsBillingDeviceQueryUnsupportedOidException)
            {
                // ignore - assume the device didn't have it
            }
            catch (EapMpsBillingNoDataAddedException)
            {
                // ignore - assume the device didn't have it
            }
        }

        /// <summary>
        /// Adds the duplex counter as a total-duplex-count text element on pageCountsElement,
        /// wrapped in AddDataIgnoreNoSuchAndNoData like the Pile-based counters rather than using
        /// explicit catches.
        /// </summary>
        protected internal virtual void QueryCanonDuplexPageCount(TrackedInfo pageCountsElement)
        {
            AddDataIgnoreNoSuchAndNoData(() => AddTextInfo(pageCountsElement, ApplianceDefs.kTOTALDUPLEXCOUNT_ELEMENT,
                QueryIntegerObject(SnmpDefs.kOID_CANON_DUPLEX_COUNT, "kOID_CANON_DUPLEX_COUNT")));
        }
        #region Convenience Methods for AbstractMageaTemplate

        /// <summary>
        /// This method queries the Mage Engine Page Counts, with error
        /// handling and compensatory action if necessary.
        /// </summary>
        /// <param name="root">Pagecount Pile</param>
        /// <returns>no value - rather the pageCounts param is updated through accessor method</returns>
        protected internal virtual void QueryCanonColorPageCounts(Pile root)
        {
            //Color Large (A4, Letter, 8.5x13 Legal, Ledger, 12x18.0 and SRA4) print pages
            AddDataIgnoreNoSuchAndNoData(() =>
            {
                // Large and small counts are read inside one lambda. If the small query throws,
                // the large entry has already been added to root, and the rest of the block,
                // including the color total, is not reached.
                var tmpColorLargePrint = QueryIntegerObject(SnmpDefs.kOID_CANON_COLOR_LARGE_COUNT, "kOID_CANON_COLOR_LARGE_COUNT");
                // CreatePageCounts takes function, color mode and size category; the three entries
                // built here differ only in the last value.
                var colorLargePrintPageCounts = CreatePageCounts(ApplianceDefs.kATTR_PRINT, ApplianceDefs.kATTR_COLOR, ApplianceDefs.kATTR_COLOR_LARGE);
                AddTextInfo(colorLargePrintPageCounts, ApplianceDefs.kTOTALPAGECOUNT_ELEMENT, tmpColorLargePrint);
                root.addElement(colorLargePrintPageCounts);

                //Color Small (other than A4, Letter, 8.5x13 Legal, Ledger and 12x18.0 and SRA4) print pages
                var tmpColorSmallPrint = QueryIntegerObject(SnmpDefs.kOID_CANON_COLOR_SMALL_COUNT, "kOID_CANON_COLOR_SMALL_COUNT");
                // Same shape as the large entry, with the small-size category; the raw text is
                // kept for the sum below.
                var colorSmallPrintPageCounts = CreatePageCounts(ApplianceDefs.kATTR_PRINT, ApplianceDefs.kATTR_COLOR, ApplianceDefs.kATTR_COLOR_SMALL);
                AddTextInfo(colorSmallPrintPageCounts, ApplianceDefs.kTOTALPAGECOUNT_ELEMENT, tmpColorSmallPrint);
                root.addElement(colorSmallPrintPageCounts);

                //Color Large (A4, Letter, 8.5x13 Legal, Ledger, 12x18.0 and SRA4) print and Color Small (other than A4, Letter, 8.5x13 Legal, Ledger and 12x18.0 and SRA4) print pages
                var colorPrintPageCounts = int.Parse(tmpColorLargePrint, CultureInfo.InvariantCulture) +
                                            int.Parse(tmpColorSmallPrint, CultureInfo.InvariantCulture);
                // The total is the sum of the two counters parsed with invariant culture, e.g.
                // large "120" and small "30" give 150, written back as the text "150".
                var totalColorPageCounts = CreatePageCounts(ApplianceDefs.kATTR_PRINT, ApplianceDefs.kATTR_COLOR, ApplianceDefs.kATTR_TOTAL);
                // Only the derived total gets the page-count source attribute; the per-size
                // entries are added without it.
                totalColorPageCounts.setAttribute(ApplianceDefs.kPAGECOUNTSOURCE_ATTRIBUTE, ApplianceDefs.kATTR_PAGECOUNT);
                AddTextInfo(totalColorPageCounts, ApplianceDefs.kTOTALPAGECOUNT_ELEMENT, Convert.ToString(colorPrintPageCounts));
                // When every step succeeds, root gains three color entries in the order large,
                // small, total.
                root.addElement(totalColorPageCounts);
            });
        }

        /// <summary>
        /// This method queries the Mage Engine Page Counts, with error
        /// handling and compensatory action if necessary.
        /// </summary>
        /// <param name="root">Pagecount Pile</param>
        /// <returns>no value - rather the pageCounts param is updated through accessor method</returns>
        protected internal virtual void QueryCanonBlackPageCounts(Pile root)
        {
            //Black Large (A4, Letter, 8.5x13 Legal, Ledger, 12x18.0 and SRA4) print pages
            AddDataIgnoreNoSuchAndNoData(() =>
            {
                // Mirrors QueryCanonColorPageCounts with the monochrome attribute and the black
                // large and small OIDs; the same partial result applies when the second query
                // throws.
                var tmpBlackLargePrint = QueryIntegerObject(SnmpDefs.kOID_CANON_BLACK_LARGE_COUNT, "kOID_CANON_BLACK_LARGE_COUNT");
                var blackLargePrintPageCounts = CreatePageCounts(ApplianceDefs.kATTR_PRINT, ApplianceDefs.kATTR_MONOCHROME, ApplianceDefs.kATTR_BLACK_LARGE);
                AddTextInfo(blackLargePrintPageCounts, ApplianceDefs.kTOTALPAGECOUNT_ELEMENT, tmpBlackLargePrint);
                root.addElement(blackLargePrintPageCounts);

                //Black Small (other than A4, Letter, 8.5x13 Legal, Ledger and 12x18.0 and SRA4) print pages
                var tmpBlackSmallPrint = QueryIntegerObject(SnmpDefs.kOID_CANON_BLACK_SMALL_COUNT, "kOID_CANON_BLACK_SMALL_COUNT");
                // The small black counter is kept as text for both its own entry and the sum.
                var blackSmallPrintPageCounts = CreatePageCounts(ApplianceDefs.kATTR_PRINT, ApplianceDefs.kATTR_MONOCHROME, ApplianceDefs.kATTR_BLACK_SMALL);
                AddTextInfo(blackSmallPrintPageCounts, ApplianceDefs.kTOTALPAGECOUNT_ELEMENT, tmpBlackSmallPrint);
                root.addElement(blackSmallPrintPageCounts);

                //Black Large (A4, Letter, 8.5x13 Legal, Ledger, 12x18.0 and SRA4) print pages and Black Small (other than A4, Letter, 8.5x13 Legal, Ledger and 12x18.0 and SRA4) print pages
                var blackPrintPageCounts = int.Parse(tmpBlackLargePrint, CultureInfo.InvariantCulture) +
                                            int.Parse(tmpBlackSmallPrint, CultureInfo.InvariantCulture);
                // Derived monochrome total, e.g. large 900 plus small 100 gives an entry with
                // total 1000, tagged as page-count sourced.
                var totalBlackPageCounts = CreatePageCounts(ApplianceDefs.kATTR_PRINT, ApplianceDefs.kATTR_MONOCHROME, ApplianceDefs.kATTR_TOTAL);
                totalBlackPageCounts.setAttribute(ApplianceDefs.kPAGECOUNTSOURCE_ATTRIBUTE, ApplianceDefs.kATTR_PAGECOUNT);
                AddTextInfo(totalBlackPageCounts, ApplianceDefs.kTOTALPAGECOUNT_ELEMENT, Convert.ToString(blackPrintPageCounts));
                root.addElement(totalBlackPageCounts);
            });
        }

        /// <summary>
        /// This method queries the Mage Engine Page Counts, with error
        /// handling and compensatory action if necessary.
        /// </summary>
        /// <param name="root">Pagecount Pile</param>
        /// <returns>no value - rather the pageCounts param is updated through accessor method</returns>
        protected internal virtual void QueryCanonCopyTotal(Pile root)
        {
            // Copy, scan and fax-receive totals each read one counter and add one entry tagged
            // ALL/TOTAL under their function attribute, with no derived sum and no page-count
            // source attribute.
            AddDataIgnoreNoSuchAndNoData(() =>
            {
                //Color Print and Monochrome Print pages
                var tmpCanonTotal = QueryIntegerObject(SnmpDefs.kOID_CANON_COPY_TOTAL1_COUNT, "kOID_CANON_COPY_TOTAL1_COUNT");
                // A single entry is added per call; calling twice adds two entries to root.
                var totalCanonCopyPageCounts = CreatePageCounts(ApplianceDefs.kATTR_COPY, ApplianceDefs.kATTR_ALL, ApplianceDefs.kATTR_TOTAL);
                AddTextInfo(totalCanonCopyPageCounts, ApplianceDefs.kTOTALPAGECOUNT_ELEMENT, tmpCanonTotal);
                root.addElement(totalCanonCopyPageCounts);
            });
        }

        /// <summary>
        /// This method queries the Mage Engine Page Counts, with error
        /// handling and compensatory action if necessary.
        /// </summary>
        /// <param name="root">Pagecount Pile</param>
        /// <returns>no value - rather the pageCounts param is updated through accessor method</returns>
        protected internal virtual void QueryCanonScanTotal(Pile root)
        {
            // Same shape as the copy total; only the OID and the scan function attribute differ.
            AddDataIgnoreNoSuchAndNoData(() =>
            {
                //Color Scan and Monochrome Scan pages
                var tmpCanonTotal = QueryIntegerObject(SnmpDefs.kOID_CANON_SCAN_TOTAL_COUNT, "kOID_CANON_SCAN_TOTAL_COUNT");
                var totalCanonCopyPageCounts = CreatePageCounts(ApplianceDefs.kATTR_SCAN, ApplianceDefs.kATTR_ALL, ApplianceDefs.kATTR_TOTAL);
                AddTextInfo(totalCanonCopyPageCounts, ApplianceDefs.kTOTALPAGECOUNT_ELEMENT, tmpCanonTotal);
                root.addElement(totalCanonCopyPageCounts);
            });
        }
        
        /// <summary>
        /// This method queries the Mage Engine Fax Receive Page Counts, with error
        /// handling and compensatory action if necessary.
        /// </summary>
        /// <param name="root">Pagecount Pile</param>
        /// <returns>no value - rather the pageCounts param is updated through accessor method</returns>
        protected internal virtual void QueryCanonInFaxCounts(Pile root)
        {
            // Same shape as the copy total, using the fax-receive OID and function attribute.
            AddDataIgnoreNoSuchAndNoData(() =>
            {
                //Color Fax Receive and Monochrome Fax Receive pages
                var tmpCanonTotal = QueryIntegerObject(SnmpDefs.kOID_CANON_FAX_REC_TOTAL1_COUNT, "kOID_CANON_FAX_REC_TOTAL1_COUNT");
                var totalCanonCopyPageCounts = CreatePageCounts(ApplianceDefs.kATTR_FAXREC, ApplianceDefs.kATTR_ALL, ApplianceDefs.kATTR_TOTAL);
                AddTextInfo(totalCanonCopyPageCounts, ApplianceDefs.kTOTALPAGECOUNT_ELEMENT, tmpCanonTotal);
                root.addElement(totalCanonCopyPageCounts);
            });
        }

        /// <summary>
        /// This method queries the Mage Engine Table Tony Page Counts, with error
        /// handling and compensatory action if necessary.
        /// </summary>
        /// <param name="trapHash">hash table of color names</param>
        /// <returns>no value - rather the tank status param is updated through accessor method</returns>
        protected internal virtual void QueryCanonTrapTableToner(Hashtable trapHash)
        {
            // getNext and index are captured by the lambda, so values set inside it drive the
            // do-while loop. getNext is cleared at the start of each pass, so the loop ends unless
            // the current row sets it again.
            var getNext = false;
            // Holds the row suffix after the severity prefix; while empty, the first read starts
            // from the column OID itself.
            string index = "";
            do
            {
                getNext = false;
                AddDataIgnoreNoSuchAndNoData(() =>
                {
                    var canMFPAlertSeverity = SnmpDefs.kOID_CANON_MFP_ALERT_SEVERITY;
                    // The returned text is parsed as one leading character, the row OID, a colon,
                    // the value and one closing character. With prefix P, '{P.7:3}' yields level
                    // '3' and OID 'P.7'.
                    canMFPAlertSeverity = QueryTableRowObject(canMFPAlertSeverity + index, "kOID_CANON_MFP_ALERT_SEVERITY");
                    var canMFPAlertSeverityLevel = canMFPAlertSeverity.Substring(canMFPAlertSeverity.IndexOf(':'));
                    // Takes everything from the colon on, then drops the colon and the final
                    // character, leaving only the severity value.
                    canMFPAlertSeverityLevel = canMFPAlertSeverityLevel.Substring(1, canMFPAlertSeverityLevel.Length - 1 - 1);

                    // Keeps the text between the first character and the colon, which is the OID
                    // of the row just read; it is reused for the look-ahead and for the next
                    // index.
                    canMFPAlertSeverity = canMFPAlertSeverity.Substring(1, canMFPAlertSeverity.IndexOf(':') - 1);
                    // Reading from the current row's OID looks one row ahead. If the OID returned
                    // still starts with the severity prefix, more rows remain and getNext is set;
                    // otherwise the walk ends after this row.
                    var tmpStr = QueryTableRowObject(canMFPAlertSeverity, "kOID_CANON_MFP_ALERT_SEVERITY");
                    tmpStr = tmpStr.Substring(1, tmpStr.IndexOf(':') - 1);
                    if (tmpStr.StartsWith(SnmpDefs.kOID_CANON_MFP_ALERT_SEVERITY))
                    {
                        getNext = true;
                    }

                    // Only severity values equal to kALERT_SEVERITY_3 or kALERT_SEVERITY_4 are
                    // examined further; other rows just advance the walk.
                    if (canMFPAlertSeverityLevel.Equals(SnmpDefs.kALERT_SEVERITY_3) ||
                        canMFPAlertSeverityLevel.Equals(SnmpDefs.kALERT_SEVERITY_4))
                    {
                        // GetNextValue is given the same index used for the severity read, keeping
                        // the group, printer code and Canon code reads aligned with the severity
                        // row.
                        var prtAlertGroup = GetNextValue(SnmpDefs.kOID_PRTALERT_GROUP, index);
                        if (prtAlertGroup.Equals(SnmpDefs.kALERT_TONER_GROUP_11) ||
                            prtAlertGroup.Equals(kCANON_ALERT_GROUP_5))
                        {
                            var prtAlertCode = GetNextValue(SnmpDefs.kOID_PRTALERT_CODE, index);
                            var mfpAlertCode = int.Parse(GetNextValue(SnmpDefs.kOID_CANON_MFP_ALERT_CODE, index));
                            // GetTonerColor returns kALERT_INVALID when no color mask matches, and
                            // such rows record nothing.
                            var tonerColor = GetTonerColor(mfpAlertCode);
                            if (!tonerColor.Equals(SnmpDefs.kALERT_INVALID))
                            {
                                // Only almost-empty or empty printer codes count; the Canon code
                                // then decides between OUT and LOW for the identified color.
                                if (prtAlertCode.Equals(kCANON_ALMOST_EMPTY) || prtAlertCode.Equals(kCANON_EMPTY))
                                {
                                    var tonerAlert = SnmpDefs.kALERT_INVALID;
                                    if (tonerColor.Equals(SnmpDefs.kALERT_BLACK))
                                    {
                                        // E.g. 0x01020401 contains kCANON_ALERT_BLACK_OUT and
                                        // gives OUT, while the bare mask value 0x01020400 matches
                                        // neither black constant and gives LOW.
                                        tonerAlert = GetTonerAlert(mfpAlertCode, kCANON_ALERT_BLACK_OUT, kCANON_ALERT_BLACK_BUFFER_OUT);
                                    }
                                    else if (tonerColor.Equals(SnmpDefs.kALERT_CYAN))
                                    {
                                        tonerAlert = GetTonerAlert(mfpAlertCode, kCANON_ALERT_CYAN_OUT, kCANON_ALERT_CYAN_BUFFER_OUT);
                                    }
                                    else if (tonerColor.Equals(SnmpDefs.kALERT_MAGENTA))
                                    {
                                        tonerAlert = GetTonerAlert(mfpAlertCode, kCANON_ALERT_MAGENTA_OUT, kCANON_ALERT_MAGENTA_BUFFER_OUT);
                                    }
                                    else if (tonerColor.Equals(SnmpDefs.kALERT_YELLOW))
                                    {
                                        tonerAlert = GetTonerAlert(mfpAlertCode, kCANON_ALERT_YELLOW_OUT, kCANON_ALERT_YELLOW_BUFFER_OUT);
                                    }

                                    if (!tonerAlert.Equals(SnmpDefs.kALERT_INVALID))
                                    {
                                        // AddCpState never replaces an existing OUT, so a LOW row
                                        // later in the table cannot undo an earlier OUT for the
                                        // same color.
                                        AddCpState(trapHash, tonerColor, tonerAlert);
                                    }
                                }
                            }
                        }
                    }
                    if (getNext)
                    {
                        // The next index is the current OID with the severity prefix removed, e.g.
                        // 'P.7' with prefix 'P' gives '.7'.
                        var canMFPAlertSeverityLen = canMFPAlertSeverity.Length;
                        var prefixLen = SnmpDefs.kOID_CANON_MFP_ALERT_SEVERITY.Length;
                        try
                        {
                            var tempOID = canMFPAlertSeverity.Substring(prefixLen, canMFPAlertSeverityLen - prefixLen);
                            // A suffix equal to the index just used means no progress, so the walk
                            // stops instead of re-reading the same row.
                            if (tempOID.Equals(index))
                            {
                                getNext = false;
                            }
                            else
                            {
                                index = tempOID;
                            }
                        }
                        catch (ArgumentOutOfRangeException)
                        {
                            // An OID shorter than the prefix makes Substring throw, which also
                            // ends the walk.
                            getNext = false;
                        }
                    }
                });
            } while (getNext);
        }


        /// <summary>
        /// This method queries the Mage Engine Table Tony Page Counts, with error
        /// handling and compensatory action if necessary.
        /// </summary>
        /// <param name="trapHash">hash table of color names</param>
        /// <returns>no value - rather the tank status param is updated through accessor method</returns>
        protected internal virtual void queryCanonTrapTable_Toner_Bucket3003(Hashtable trapHash)
        {
            // Same table walk and row parsing as QueryCanonTrapTableToner, but with explicit
            // catches instead of the lambda wrapper and a different rule for OUT versus LOW.
            var getNext = false;
            var index = "";
            do
            {
                getNext = false;
                try
                {
                    var canMFPAlertSeverity = SnmpDefs.kOID_CANON_MFP_ALERT_SEVERITY;
                    canMFPAlertSeverity = QueryTableRowObject(canMFPAlertSeverity + index, "kOID_CANON_MFP_ALERT_SEVERITY");
                    var canMFPAlertSeverityLevel = canMFPAlertSeverity.Substring(canMFPAlertSeverity.IndexOf(':'));
                    canMFPAlertSeverityLevel = canMFPAlertSeverityLevel.Substring(1, canMFPAlertSeverityLevel.Length - 1 - 1);

                    canMFPAlertSeverity = canMFPAlertSeverity.Substring(1, canMFPAlertSeverity.IndexOf(':') - 1);
                    var tmpStr = QueryTableRowObject(canMFPAlertSeverity, "kOID_CANON_MFP_ALERT_SEVERITY");
                    tmpStr = tmpStr.Substring(1, tmpStr.IndexOf(':') - 1);
                    // Look-ahead as in the other walker: more rows remain only while the next OID
                    // keeps the severity prefix.
                    if (tmpStr.StartsWith(SnmpDefs.kOID_CANON_MFP_ALERT_SEVERITY))
                    {
                        getNext = true;
                    }

                    if (canMFPAlertSeverityLevel.Equals(SnmpDefs.kALERT_SEVERITY_3) ||
                        canMFPAlertSeverityLevel.Equals(SnmpDefs.kALERT_SEVERITY_4))
                    {
                        var prtAlertGroup = GetNextValue(SnmpDefs.kOID_PRTALERT_GROUP, index);
                        if (prtAlertGroup.Equals(SnmpDefs.kALERT_TONER_GROUP_11) ||
                            prtAlertGroup.Equals(kCANON_ALERT_GROUP_5))
                        {
                            var prtAlertCode = GetNextValue(SnmpDefs.kOID_PRTALERT_CODE, index);
                            var mfpAlertCode = int.Parse(GetNextValue(SnmpDefs.kOID_CANON_MFP_ALERT_CODE, index));
                            var tonerColor = GetTonerColor(mfpAlertCode);
                            if (!tonerColor.Equals(SnmpDefs.kALERT_INVALID))
                            {
                                // For printer code kCANON_PRT_ALERT_CODE_2, the state comes from
                                // the device-wide error-state bits rather than the Canon code;
                                // rows with any other printer code record nothing.
                                if (prtAlertCode.Equals(kCANON_PRT_ALERT_CODE_2))
                                {
                                    // The error state is re-read for each matching row and only
                                    // its first byte is tested, so every color matched in this
                                    // walk gets the same OUT or LOW decision.
                                    var hrPrinterDetectErrorState = QueryGetNexBinaryObject(SnmpDefs.kOID_HR_PRINTER_DETECT_ERROR_STATE, "kOID_HR_PRINTER_DETECT_ERROR_STATE");
                                    // With a first byte of 0x30, both bits are set and the color
                                    // is marked OUT; 0x20 alone gives LOW; 0x00 records nothing.
                                    if ((hrPrinterDetectErrorState[0] & kCANON_TONER_OUT) == kCANON_TONER_OUT)
                                    {
                                        // TONER BIT SET - WARN - just set the "OUT", it doesn't matter if it's a Supplies Low as well
                                        AddCpState(trapHash, tonerColor, SnmpDefs.kALERT_OUT);
                                    }
                                    else if ((hrPrinterDetectErrorState[0] & kCANON_TONER_LOW) == kCANON_TONER_LOW)
                                    {
                                        // TONER BIT NOT SET - Supplies Low
                                        AddCpState(trapHash, tonerColor, SnmpDefs.kALERT_LOW);
                                    }
                                }
                            }
                        }
                    }
                    if (getNext)
                    {
                        var tempValLen = canMFPAlertSeverity.Length;
                        var prefixLen = SnmpDefs.kOID_CANON_MFP_ALERT_SEVERITY.Length;
                        try
                        {
                            // Same index derivation and stop rules as the other walker.
                            var tempOID = canMFPAlertSeverity.Substring(prefixLen, tempValLen - prefixLen);
                            if (tempOID.Equals(index))
                            {
                                getNext = false;
                            }
                            else
                            {
                                index = tempOID;
                            }
                        }
                        catch (ArgumentOutOfRangeException)
                        {
                            getNext = false;
                        }
                    }
                }
                catch (EapMpsBillingDeviceQueryUnsupportedOidException queryEx)
                {
                    // An unsupported OID is only logged; getNext keeps the value it had when the
                    // exception was thrown, so the loop continues only if the look-ahead had
                    // already succeeded.
                    EapLog.EapMpsBillingLog.Verbose(
                        $"src=CannonTemplate, method=queryCanonTrapTable_Toner_Bucket3003, message=Unsupported OID, address={DeviceAddress?.HostAddress}, message={queryEx.Message}");
                }
                catch (EapMpsBillingDeviceQueryException queryEx)
                {
                    // Any other device query failure is logged and ends the walk by clearing
                    // getNext.
                    EapLog.EapMpsBillingLog.Verbose(
                        $"src=CannonTemplate, method=queryCanonTrapTable_Toner_Bucket3003, message=Device query failure, address={DeviceAddress?.HostAddress}, message={queryEx.Message}");
                    getNext = false;
                }
            } while (getNext);
        }

        /// <summary>
        /// Tests masks from black to yellow. The order matters because a cyan code such as
        /// 0x01020301 also satisfies the magenta and yellow masks, while black 0x01020401 fails the
        /// cyan mask (0x01020401 &amp; 0x01020300 = 0x01020000). A code matching no mask, e.g.
        /// 0x01080000, returns kALERT_INVALID.
        /// </summary>
        protected internal virtual string GetTonerColor(int mfpAlertCode)
        {
            var tonerColor = SnmpDefs.kALERT_INVALID;
            if ((mfpAlertCode & kCANON_BLACK_MASK) == kCANON_BLACK_MASK)
            {
                tonerColor = SnmpDefs.kALERT_BLACK;
            }
            else if ((mfpAlertCode & kCANON_CYAN_MASK) == kCANON_CYAN_MASK)
            {
                tonerColor = SnmpDefs.kALERT_CYAN;
            }
            else if ((mfpAlertCode & kCANON_MAGENTA_MASK) == kCANON_MAGENTA_MASK)
            {
                tonerColor = SnmpDefs.kALERT_MAGENTA;
            }
            else if ((mfpAlertCode & kCANON_YELLOW_MASK) == kCANON_YELLOW_MASK)
            {
                tonerColor = SnmpDefs.kALERT_YELLOW;
            }
            return tonerColor;
        }

        /// <summary>
        /// A code is OUT when it contains every bit of either the out or the buffer-out constant,
        /// otherwise LOW. For yellow, 0x01020102 matches the buffer-out constant and gives OUT,
        /// while 0x01020100 gives LOW.
        /// </summary>
        protected internal virtual string GetTonerAlert(int mfpAlertCode, int tonerOutMask, int bufferOutMask)
        {
            string tonerAlert;
            // Buffer Full IS Toner bottle which is WORSE 
            // OUT means replace bottle NOW
            if (((mfpAlertCode & tonerOutMask) == tonerOutMask) || ((mfpAlertCode & bufferOutMask) == bufferOutMask))
            {
                tonerAlert = SnmpDefs.kALERT_OUT;
            }
            else
            {
                tonerAlert = SnmpDefs.kALERT_LOW;
            }
            return tonerAlert;
        }

        /// <summary>
        /// Walks the same alert table and returns the first waste toner bottle state found, or
        /// kALERT_INVALID when the walk ends without a match; along the way, each row's alert
        /// columns and the error-state byte are written to the log.
        /// </summary>
        protected internal virtual string queryCanonTrapTable_Waste_Toner_Bottle()
        {
            var getNext = false;
            var idx = ""; //index
            // Returned unchanged when no row matches.
            var toner = SnmpDefs.kALERT_INVALID;
            do
            {
                getNext = false;
                try
                {
                    var canMFPAlertSeverity = SnmpDefs.kOID_CANON_MFP_ALERT_SEVERITY;
                    // Same severity read and parsing as the toner walkers, with idx as the row
                    // suffix.
                    canMFPAlertSeverity = QueryTableRowObject(canMFPAlertSeverity + idx, "kOID_CANON_MFP_ALERT_SEVERITY");
                    var canMFPAlertSeverityLevel = canMFPAlertSeverity.Substring(canMFPAlertSeverity.IndexOf(':'));
                    canMFPAlertSeverityLevel = canMFPAlertSeverityLevel.Substring(1, canMFPAlertSeverityLevel.Length - 1 - 1);

                    if (canMFPAlertSeverityLevel == null)
                    {
                        return idx;
                    }

                    try
                    {
                        // Diagnostic reads: every alert column for the row at idx is fetched and
                        // logged, plus the error-state byte. None of these values feed the
                        // decision below, which reads the group and codes again.
                        var prtAlertSeverityLevel =
                            GetNextValue(SnmpDefs.kOID_PRTALERT_SEVERITYLEVEL, idx);
                        var prtAlertTrainingLevel =
                            GetNextValue(SnmpDefs.kOID_PRTALERT_TRAININGLEVEL, idx);
                        var prtAlertDescription =
                            GetNextValue(SnmpDefs.kOID_CANON_MFP_ALERT_DESCRIP, idx);
                        var canMFPAlertCode =
                            GetNextValue(SnmpDefs.kOID_CANON_MFP_ALERT_CODE, idx);
                        var canMFPStatusCode =
                            int.Parse(GetNextValue(SnmpDefs.kOID_CANON_MFP_STATUS_CODE, idx));
                        var canMFPAlertSeverityLevelTmp =
                            GetNextValue(SnmpDefs.kOID_CANON_MFP_ALERT_SEVERITY, idx);
                        var canMFPAlertTrainingLevel =
                            GetNextValue(SnmpDefs.kOID_CANON_MFP_ALERT_TRAINING, idx);
                        var prtAlertGroup =
                            GetNextValue(SnmpDefs.kOID_PRTALERT_GROUP, idx);
                        var prtAlertDescriptionTmp =
                            GetNextValue(SnmpDefs.kOID_PRTALERT_DESCRIPTION, idx);
                        var prtAlertCode =
                            GetNextValue(SnmpDefs.kOID_PRTALERT_CODE, idx);
                        DeviceTemplate.Log.Log("index: " + idx + "prtAlertSeverityLevel: " +
                                                prtAlertSeverityLevel);
                        DeviceTemplate.Log.Log("index: " + idx + "prtAlertTrainingLevel: " +
                                                prtAlertTrainingLevel);
                        DeviceTemplate.Log.Log("index: " + idx + "prtAlertDescription: " +
                                                prtAlertDescriptionTmp);
                        DeviceTemplate.Log.Log("index: " + idx + "prtAlertGroup: " +
                                                prtAlertGroup);
                        DeviceTemplate.Log.Log("index: " + idx + "prtAlertCode: " +
                                                prtAlertCode);
                        DeviceTemplate.Log.Log("index: " + idx + "canMFPAlertDescription: " +
                                                prtAlertDescription);
                        DeviceTemplate.Log.Log("index: " + idx + "canMFPAlertCode: " +
                                                canMFPAlertCode);
                        DeviceTemplate.Log.Log("index: " + idx + "canMFPStatusCode: " +
                                                canMFPStatusCode.ToString());
                        DeviceTemplate.Log.Log("index: " + idx + "canMFPAlertSeverityLevel: " +
                                                canMFPAlertSeverityLevelTmp);
                        DeviceTemplate.Log.Log("index: " + idx + "canMFPAlertTrainingLevel: " +
                                                canMFPAlertTrainingLevel);
                        var hrPrinterDetectErrorState = QueryGetNexBinaryObject(SnmpDefs.kOID_HR_PRINTER_DETECT_ERROR_STATE, "kOID_HR_PRINTER_DETECT_ERROR_STATE");
                        if ((hrPrinterDetectErrorState[0] & kCANON_TONER_LOW) == kCANON_TONER_LOW)
                        {
                            DeviceTemplate.Log.Log($"low Toner byte is set");
                        }
                        if ((hrPrinterDetectErrorState[0] & kCANON_TONER_OUT) == kCANON_TONER_OUT)
                        {
                            DeviceTemplate.Log.Log($"out Toner byte is set");
                        }
                        if (((hrPrinterDetectErrorState[0] & kCANON_TONER_OUT) != kCANON_TONER_OUT) && ((hrPrinterDetectErrorState[0] & kCANON_TONER_LOW) != kCANON_TONER_LOW))
                        {
                            DeviceTemplate.Log.Log($"Toner byte is NOT set");
                        }
                    }
                    catch (Exception ex)
                    {
                        // Any failure in the diagnostic block is logged and rethrown as a general
                        // query exception, so this row's severity check and the index advance are
                        // not reached.
                        EapLog.EapMpsBillingLog.Error(
                            $"src=CannonTemplate, method=queryCanonTrapTable_Waste_Toner_Bottle, address={DeviceAddress?.HostAddress}, message=Unexpected exception encountered, message={ex.Message}");
                        throw new EapMpsBillingDeviceQueryGeneralException($"Unexpected exception encountered : {ex.Message}");
                    }

                    // Extracts the current row's OID for the look-ahead, as in the other walkers.
                    canMFPAlertSeverity = canMFPAlertSeverity.Substring(1, canMFPAlertSeverity.IndexOf(':') - 1);
                    // The label passed here embeds the OID itself, unlike the constant name used
                    // by the other walkers.
                    var tmpStr = QueryTableRowObject(canMFPAlertSeverity, " canon oid: " + canMFPAlertSeverity);
                    tmpStr = tmpStr.Substring(1, tmpStr.IndexOf(':') - 1);

                    if (tmpStr.StartsWith(SnmpDefs.kOID_CANON_MFP_ALERT_SEVERITY))
                    {
                        getNext = true;
                    }

                    if (canMFPAlertSeverityLevel.Equals(SnmpDefs.kALERT_SEVERITY_3) ||
                        canMFPAlertSeverityLevel.Equals(SnmpDefs.kALERT_SEVERITY_4))
                    {
                        var prtAlertGroup = GetNextValue(SnmpDefs.kOID_PRTALERT_GROUP, idx);
                        if (prtAlertGroup.Equals(SnmpDefs.kALERT_TONER_GROUP_11) ||
                            prtAlertGroup.Equals(kCANON_ALERT_GROUP_5))
                        {
                            var prtAlertCode = GetNextValue(SnmpDefs.kOID_PRTALERT_CODE, idx);
                            var mfpAlertCode = int.Parse(GetNextValue(SnmpDefs.kOID_CANON_MFP_ALERT_CODE, idx));
                            // A row counts only when the Canon code carries the waste bottle mask
                            // and the printer code is almost-full or full; the first such row ends
                            // the method with its mapped state.
                            if (IsTonerWasteBottleAlert(mfpAlertCode))
                            {
                                if (prtAlertCode.Equals(kCANON_WASTE_TONER_ALMOST_FULL) ||
                                    prtAlertCode.Equals(kCANON_WASTE_TONER_FULL))
                                {
                                    // E.g. 0x03080001 maps to OUT and 0x01080005 to LOW.
                                    toner = MapTonerWasteBottleAlert(mfpAlertCode);
                                    return toner;
                                }
                            }
                        }
                    }
                    if (getNext)
                    {
                        var tempValLen = canMFPAlertSeverity.Length;
                        var prefixLen = SnmpDefs.kOID_CANON_MFP_ALERT_SEVERITY.Length;
                        try
                        {
                            // Same index derivation and stop rules as the toner walkers.
                            var tempOID = canMFPAlertSeverity.Substring(prefixLen, tempValLen - prefixLen);
                            if (tempOID.Equals(idx))
                            {
                                getNext = false;
                            }
                            else
                            {
                                idx = tempOID;
                            }
                        }
                        catch (ArgumentOutOfRangeException)
                        {
                            getNext = false;
                        }
                    }
                }
                catch (EapMpsBillingDeviceQueryUnsupportedOidException queryEx)
                {
                    // As in the bucket walker, an unsupported OID is logged without touching
                    // getNext, while other query failures below end the walk.
                    EapLog.EapMpsBillingLog.Verbose(
                        $"src=CannonTemplate, method=queryCanonTrapTable_Waste_Toner_Bottle, message=Unsupported OID, address={DeviceAddress?.HostAddress}, message={queryEx.Message}");
                }
                catch (EapMpsBillingDeviceQueryException queryEx)
                {
                    EapLog.EapMpsBillingLog.Verbose(
                        $"src=CannonTemplate, method=queryCanonTrapTable_Waste_Toner_Bottle, message=Device query failure, address={DeviceAddress?.HostAddress}, message={queryEx.Message}");
                    getNext = false;
                }
            } while (getNext);
            return toner;
        }

        /// <summary>
        /// True when all bits of 0x01080000 are present, e.g. 0x03080000 passes and 0x01020401
        /// fails (0x01020401 &amp; 0x01080000 = 0x01000000).
        /// </summary>
        protected internal virtual bool IsTonerWasteBottleAlert(int mfpAlertCode)
        {
            return (mfpAlertCode & kCANON_WASTE_TONER_MASK) == kCANON_WASTE_TONER_MASK;
        }

        /// <summary>
        /// Checks the full mask first because a full code such as 0x03080000 also contains every
        /// almost-full bit. kALERT_INVALID comes back only for codes lacking 0x01080000, which the
        /// waste walker filters out with IsTonerWasteBottleAlert before calling this.
        /// </summary>
        protected internal virtual string MapTonerWasteBottleAlert(int mfpAlertCode)
        {
            var tonerAlert = SnmpDefs.kALERT_INVALID;
            if ((mfpAlertCode & kCANON_WASTE_TONER_FULL_MASK) == kCANON_WASTE_TONER_FULL_MASK)
            {
                tonerAlert = SnmpDefs.kALERT_OUT;
            }
            else if ((mfpAlertCode & kCANON_WASTE_TONER_ALMOST_FULL_MASK) ==
                     kCANON_WASTE_TONER_ALMOST_FULL_MASK)
            {
                tonerAlert = SnmpDefs.kALERT_LOW;
            }
            return tonerAlert;
        }

        /// <summary>
        /// This method updates the hash table appropriately with the Cp state
        /// </summary>
        /// <param name="trapHash">hash table of color names</param>
        /// <param name="colorIndex">the color of the toner cartridge - should be one of K,C,M,Y</param>
        /// <param name="alertCode">the level of toner represented by this alert code - OUT or LOW?</param>
        protected internal virtual void AddCpState(Hashtable trapHash, string colorIndex, string alertCode)
        {
            // trapHash maps a color string to an ArrayList of TrackedInfo entries; for a color
            // with no key, the Hashtable indexer yields null and nothing is recorded.
            var al2 = (ArrayList)trapHash[colorIndex];
            if (al2 != null)
            {
                var alSize = al2.Count;
                // Every entry under the color receives the same state, e.g. two black entries both
                // become LOW.
                for (var j = 0; j < alSize; j++)
                {
                    try
                    {
                        var toner = ((TrackedInfo)al2[j]).getElement(ApplianceDefs.kTONERCONTROLPANELSTATE_ELEMENT);
                        // With no control-panel state element yet, the alert is added as is.
                        if (toner == null)
                        {
                            AddTextInfo((TrackedInfo)al2[j], ApplianceDefs.kTONERCONTROLPANELSTATE_ELEMENT, alertCode); // TCP doesn't exist - just add him
                        }
                        else
                        {
                            // found TCP
                            var oldToner = toner.Value;
                            // An existing OUT is kept, and an element whose value is null is left
                            // alone too; any other value, including LOW, is overwritten, so LOW
                            // can become OUT but not the reverse.
                            if (oldToner != null && !oldToner.Equals(SnmpDefs.kALERT_OUT))
                            {
                                AddTextInfo((TrackedInfo)al2[j], ApplianceDefs.kTONERCONTROLPANELSTATE_ELEMENT, alertCode);
                            }
                        }
                    }
                    catch (Exception ex)
                    {
                        // Failures are logged per entry and the loop moves on, so one bad entry
                        // does not stop updates to the rest.
                        EapLog.EapMpsBillingLog.Verbose(
                            $"src=CannonTemplate, method=addCPState, message=Unexpected exception encountered, address={DeviceAddress?.HostAddress}, message={ex.Message}");
                    }
                }
            }
        }
        #endregion  //End of Convenience Methods for AbstractMageaTemplate
    }
}
