/*
 * Reads page counters and toner and waste-toner alerts from Canon devices through the OID queries
 * inherited from DeviceTemplate, and records them in TrackedInfo and Pile trees. Each page-count
 * method queries one or two OIDs and appends page-count entries. The color and black methods also
 * append a computed total, while the copy, scan, fax and duplex methods quietly skip an
 * unsupported OID. Three trap-table walks start from an empty index and read each alert row's
 * columns with that same index. A walk stops when the next reply leaves the severity OID prefix or
 * the index stops advancing. Toner alerts are decoded by bit-mask tests and merged into trapHash's
 * per-color lists by addCPState, which keeps an existing out state, while the waste-toner walk
 * returns the first matching state.
 */
using System;
using System.Collections;
using System.Globalization;
using MPSBilling.Printers.Common;
using MPSBilling.Protocols;

namespace MPSBilling
{
    public abstract class CanonTemplate : DeviceTemplate
    {
        /// <summary>
        /// String values compared with text read from the alert table: the group accepted alongside
        /// SnmpDefs.kALERT_TONER_GROUP_11, the alert code the 3003 walk requires, and the codes
        /// that count as toner almost empty or empty and waste toner almost full or full.
        /// </summary>
        internal string kCANON_ALERT_GROUP_5 = "5";
        internal string kCANON_PRT_ALERT_CODE_2 = "2";
        internal string kCANON_ALMOST_EMPTY = "1104";
        internal string kCANON_EMPTY = "1101";
        internal string kCANON_WASTE_TONER_ALMOST_FULL = "1107";
        internal string kCANON_WASTE_TONER_FULL = "1109";
        internal string kCANON_ZERO = "0";
        /// <summary>
        /// Bits tested in the first byte of the error-state reply; the 3003 walk tests out (0x10)
        /// before low (0x20), so out wins when both are set.
        /// </summary>
        internal int kCANON_TONER_LOW = 0x20;
        internal int kCANON_TONER_OUT = 0x10;
        /// <summary>
        /// A code matches a mask only when every mask bit is set; cyan's 0x01020300 contains all
        /// the bits of the magenta (0x01020200) and yellow (0x01020100) masks, which is why
        /// getTonerColor tests cyan before them.
        /// </summary>
        internal int kCANON_YELLOW_MASK = 0x01020100;
        internal int kCANON_ALERT_YELLOW_OUT = 0x01020101;
        internal int kCANON_ALERT_YELLOW_BUFFER_OUT = 0x01020102;
        internal int kCANON_MAGENTA_MASK = 0x01020200;
        internal int kCANON_ALERT_MAGENTA_OUT = 0x01020201;
        internal int kCANON_ALERT_MAGENTA_BUFFER_OUT = 0x01020202;
        internal int kCANON_CYAN_MASK = 0x01020300;
        internal int kCANON_ALERT_CYAN_OUT = 0x01020301;
        internal int kCANON_ALERT_CYAN_BUFFER_OUT = 0x01020302;
        internal int kCANON_BLACK_MASK = 0x01020400;
        internal int kCANON_ALERT_BLACK_OUT = 0x01020401;
        internal int kCANON_ALERT_BLACK_BUFFER_OUT = 0x03020400;
        /// <summary>
        /// The general waste-toner mask equals the almost-full mask, and the full mask 0x03080000
        /// contains every bit of it, so mapTonerWasteBottleAlert has to test full first.
        /// </summary>
        internal int kCANON_WASTE_TONER_MASK = 0x01080000;
        internal int kCANON_WASTE_TONER_ALMOST_FULL_MASK = 0x01080000;
        internal int kCANON_WASTE_TONER_FULL_MASK = 0x03080000;

        /// <summary>
        /// Hands credentials and address straight to DeviceTemplate; no Canon-specific state is set
        /// up here.
        /// </summary>
        public CanonTemplate(EapNetworkLib.NetLibDeviceCredentials credentials, EapNetworkLib.DeviceAddress deviceAddress)
            : base(credentials, deviceAddress)
        {
        }

        //----------------------------------------------------------------------
        protected internal virtual void queryCanonEnginePageCount(TrackedInfo pageCountsElement)
        {
            // No catch here, so any query failure, including an unsupported OID, propagates and
            // pageCountsElement is left without a total.
            var value = new TrackedInfo();
            value.Value = QueryIntegerObject(SnmpDefs.kOID_CANON_TOTAL1_COUNT, "kOID_CANON_TOTAL1_COUNT");
            // The total carries the page-count source attribute, the same one later set on the
            // computed color and black totals.
            value.setAttribute(ApplianceDefs.kPAGECOUNTSOURCE_ATTRIBUTE, ApplianceDefs.kATTR_PAGECOUNT);
            pageCountsElement.setElement(ApplianceDefs.kTOTALPAGECOUNT_ELEMENT, value);
        } //end of queryCanonEnginePageCount(Element pageCountsElement)

        protected internal virtual void queryCanonDuplexPageCount(TrackedInfo pageCountsElement)
        {
            // The duplex counter is optional: an unsupported OID leaves pageCountsElement
            // unchanged, while other query failures still reach the caller.
            try
            {
                AddTextInfo(pageCountsElement, ApplianceDefs.kTOTALDUPLEXCOUNT_ELEMENT,
                    QueryIntegerObject(SnmpDefs.kOID_CANON_DUPLEX_COUNT, "kOID_CANON_DUPLEX_COUNT"));
            }
            catch (DeviceQueryUnsupportedOidException)
            {
            }
        } //end of queryCanonDuplexPageCount(Element pageCountsElement)

        protected internal virtual void queryCanonColorPageCounts(Pile root)
        {
            // None of these queries is guarded; the large entry is already in root before the
            // small query runs, so a failure there leaves root holding only the large entry.
            string colorLarge = QueryIntegerObject(SnmpDefs.kOID_CANON_COLOR_LARGE_COUNT, "kOID_CANON_COLOR_LARGE_COUNT");
            TrackedInfo pageCounts = CreatePageCounts(
                ApplianceDefs.kATTR_PRINT, ApplianceDefs.kATTR_COLOR, ApplianceDefs.kATTR_COLOR_LARGE);
            AddTextInfo(pageCounts, ApplianceDefs.kTOTALPAGECOUNT_ELEMENT, colorLarge);
            root.addElement(pageCounts);

            string colorSmall = QueryIntegerObject(SnmpDefs.kOID_CANON_COLOR_SMALL_COUNT, "kOID_CANON_COLOR_SMALL_COUNT");
            pageCounts = CreatePageCounts(
                ApplianceDefs.kATTR_PRINT, ApplianceDefs.kATTR_COLOR, ApplianceDefs.kATTR_COLOR_SMALL);
            AddTextInfo(pageCounts, ApplianceDefs.kTOTALPAGECOUNT_ELEMENT, colorSmall);
            root.addElement(pageCounts);

            // Both strings must parse as invariant-culture integers or FormatException escapes
            // after two entries were added; e.g. large "1200" and small "350" give a total entry
            // of "1550".
            int total = int.Parse(colorLarge, CultureInfo.InvariantCulture) + int.Parse(colorSmall, CultureInfo.InvariantCulture);
            pageCounts = CreatePageCounts(
                ApplianceDefs.kATTR_PRINT, ApplianceDefs.kATTR_COLOR, ApplianceDefs.kATTR_TOTAL);
            // Only the total entry gets the page-count source attribute; the large and small
            // entries keep just what CreatePageCounts sets.
            pageCounts.setAttribute(ApplianceDefs.kPAGECOUNTSOURCE_ATTRIBUTE, ApplianceDefs.kATTR_PAGECOUNT);
            AddTextInfo(pageCounts, ApplianceDefs.kTOTALPAGECOUNT_ELEMENT, Convert.ToString(total));
            root.addElement(pageCounts);
        } //end of queryCanonColorPageCounts(Pile root)

        protected internal virtual void queryCanonBlackPageCounts(Pile root)
        {
            // Same sequence as the color counts: large, small, then their parsed sum, with any
            // failure propagating after earlier entries are already in root.
            string blackLarge = QueryIntegerObject(SnmpDefs.kOID_CANON_BLACK_LARGE_COUNT, "kOID_CANON_BLACK_LARGE_COUNT");
            TrackedInfo pageCounts = CreatePageCounts(
                ApplianceDefs.kATTR_PRINT, ApplianceDefs.kATTR_MONOCHROME, ApplianceDefs.kATTR_BLACK_LARGE);
            AddTextInfo(pageCounts, ApplianceDefs.kTOTALPAGECOUNT_ELEMENT, blackLarge);
            root.addElement(pageCounts);

            string blackSmall = QueryIntegerObject(SnmpDefs.kOID_CANON_BLACK_SMALL_COUNT, "kOID_CANON_BLACK_SMALL_COUNT");
            pageCounts = CreatePageCounts(
                ApplianceDefs.kATTR_PRINT, ApplianceDefs.kATTR_MONOCHROME, ApplianceDefs.kATTR_BLACK_SMALL);
            AddTextInfo(pageCounts, ApplianceDefs.kTOTALPAGECOUNT_ELEMENT, blackSmall);
            root.addElement(pageCounts);

            // For example blackLarge "40" and blackSmall "2" produce a total entry of "42".
            int total = int.Parse(blackLarge, CultureInfo.InvariantCulture) + int.Parse(blackSmall, CultureInfo.InvariantCulture);
            pageCounts = CreatePageCounts(
                ApplianceDefs.kATTR_PRINT, ApplianceDefs.kATTR_MONOCHROME, ApplianceDefs.kATTR_TOTAL);
            pageCounts.setAttribute(ApplianceDefs.kPAGECOUNTSOURCE_ATTRIBUTE, ApplianceDefs.kATTR_PAGECOUNT);
            AddTextInfo(pageCounts, ApplianceDefs.kTOTALPAGECOUNT_ELEMENT, Convert.ToString(total));
            root.addElement(pageCounts);
        } //end of queryCanonBlackPageCounts(Pile root)

        protected internal virtual void queryCanonCopyTotal(Pile root)
        {
            string copyTotal;
            // A device without this OID simply gets no copy entry; other DeviceQueryException
            // types still propagate.
            try
            {
                copyTotal = QueryIntegerObject(SnmpDefs.kOID_CANON_COPY_TOTAL1_COUNT, "kOID_CANON_COPY_TOTAL1_COUNT");
            }
            catch (DeviceQueryUnsupportedOidException)
            {
                return;
            }
            // Copy, scan and fax entries carry no page-count source attribute, unlike the color
            // and black totals.
            TrackedInfo pageCounts = CreatePageCounts(
                ApplianceDefs.kATTR_COPY, ApplianceDefs.kATTR_ALL, ApplianceDefs.kATTR_TOTAL);
            AddTextInfo(pageCounts, ApplianceDefs.kTOTALPAGECOUNT_ELEMENT, copyTotal);
            root.addElement(pageCounts);
        } //end of queryCanonCopyTotal(Pile root)

        protected internal virtual void queryCanonScanTotal(Pile root)
        {
            string scanTotal;
            // Same pattern as the copy total: an unsupported scan OID returns early and nothing is
            // added to root.
            try
            {
                scanTotal = QueryIntegerObject(
                    SnmpDefs.kOID_CANON_SCAN_TOTAL_COUNT, "kOID_CANON_SCAN_TOTAL_COUNT");
            }
            catch (DeviceQueryUnsupportedOidException)
            {
                return;
            }
            TrackedInfo pageCounts = CreatePageCounts(
                ApplianceDefs.kATTR_SCAN, ApplianceDefs.kATTR_ALL, ApplianceDefs.kATTR_TOTAL);
            AddTextInfo(pageCounts, ApplianceDefs.kTOTALPAGECOUNT_ELEMENT, scanTotal);
            root.addElement(pageCounts);
        } //end of queryCanonScanTotal(Pile root)

        protected internal virtual void queryCanonInFaxCounts(Pile root)
        {
            string total;
            // An unsupported received-fax OID returns early with root unchanged.
            try
            {
                total = QueryIntegerObject(SnmpDefs.kOID_CANON_FAX_REC_TOTAL1_COUNT, "kOID_CANON_FAX_REC_TOTAL1_COUNT");
            }
            catch (DeviceQueryUnsupportedOidException)
            {
                return;
            }
            TrackedInfo pageCounts = CreatePageCounts(
                ApplianceDefs.kATTR_FAXREC, ApplianceDefs.kATTR_ALL, ApplianceDefs.kATTR_TOTAL);
            AddTextInfo(pageCounts, ApplianceDefs.kTOTALPAGECOUNT_ELEMENT, total);
            root.addElement(pageCounts);
        } //end of queryCanonInFaxCounts(Pile root)

        /**
         * Query SNMP Trap table and stores them in trapHash
         *
         * currently this query will not be able to determine if multiple alerts
         * for same color occur at the same time
         * @param trapHash
         */
        protected internal virtual void queryCanonTrapTable_Toner(Hashtable trapHash)
        {
            // multiple drives the do-while: it is reset at the top of every pass and set only when
            // a further row under the severity OID is seen.
            bool multiple;
            // Row suffix appended to the severity OID; empty starts the walk at the first row.
            string index = "";

            do
            {
                multiple = false;
                try
                {
                    //switched the order of the next two requests because if we only request the 
                    //severity level (which we are doing for all printers) it fails with canon
                    var trapTableInfo = QueryTableRowObject(
                        SnmpDefs.kOID_CANON_MFP_ALERT_SEVERITY + index, "kOID_CANON_MFP_ALERT_SEVERITY");
                    // The reply is taken to be one leading character, the OID, ':', the value and
                    // one trailing character; nextIndex keeps what lies between ':' and the last
                    // character, so 'Pbase.7:3Q' gives '3'. A reply without ':' makes Substring
                    // throw ArgumentOutOfRangeException, which the catches below do not handle.
                    string nextIndex = trapTableInfo.Substring(trapTableInfo.IndexOf(':'));
                    nextIndex = nextIndex.Substring(1, nextIndex.Length - 1 - 1);

                    if (nextIndex == null)
                    {
                        break;
                    }

                    // NOTE: this only works if canon MFP alert are separate individual traps
                    trapTableInfo = trapTableInfo.Substring(1, trapTableInfo.IndexOf(':') - 1);
                    // The reply to a query from the current row's OID is checked: if its OID still
                    // begins with the severity OID, another row is taken to exist and the loop
                    // will repeat.
                    var returnedTrapTableInfo
                            = QueryTableRowObject(trapTableInfo, "kOID_CANON_MFP_ALERT_SEVERITY");
                    returnedTrapTableInfo = returnedTrapTableInfo.Substring(1, returnedTrapTableInfo.IndexOf(':') - 1);
                    if (returnedTrapTableInfo.StartsWith(SnmpDefs.kOID_CANON_MFP_ALERT_SEVERITY))
                    {
                        multiple = true;
                    }

                    // nextIndex holds the severity value, so only rows at kALERT_SEVERITY_3 or
                    // kALERT_SEVERITY_4 are examined further.
                    if (nextIndex.Equals(SnmpDefs.kALERT_SEVERITY_3) ||
                        nextIndex.Equals(SnmpDefs.kALERT_SEVERITY_4))
                    {
                        // Group, alert code and MFP alert code are read with the same index as the
                        // severity query, so they line up with that row; int.Parse throws
                        // FormatException on a non-numeric MFP code, which is not caught here.
                        var alertGroup = GetNextValue(SnmpDefs.kOID_PRTALERT_GROUP, index);
                        if (alertGroup.Equals(SnmpDefs.kALERT_TONER_GROUP_11) ||
                            alertGroup.Equals(kCANON_ALERT_GROUP_5))
                        {
                            var alertCode = GetNextValue(SnmpDefs.kOID_PRTALERT_CODE, index);
                            int mfpAlertCode = int.Parse(GetNextValue(SnmpDefs.kOID_CANON_MFP_ALERT_CODE, index));
                            // Color is chosen from the MFP code before the alert code is checked;
                            // a code matching no color mask gives kALERT_INVALID and the row adds
                            // nothing.
                            var tonerColorIndex = getTonerColor(mfpAlertCode);
                            if (!tonerColorIndex.Equals(SnmpDefs.kALERT_INVALID))
                            {
                                if (alertCode.Equals(kCANON_ALMOST_EMPTY) ||
                                    alertCode.Equals(kCANON_EMPTY))
                                {
                                    // Starts invalid so a color outside the four branches adds
                                    // nothing; each branch hands that color's out and buffer-out
                                    // masks to getTonerAlert.
                                    var tonerAlert = SnmpDefs.kALERT_INVALID;
                                    if (tonerColorIndex.Equals(SnmpDefs.kALERT_BLACK))
                                    {
                                        tonerAlert = getTonerAlert(mfpAlertCode, kCANON_ALERT_BLACK_OUT, kCANON_ALERT_BLACK_BUFFER_OUT);
                                    }
                                    else if (tonerColorIndex.Equals(SnmpDefs.kALERT_CYAN))
                                    {
                                        tonerAlert = getTonerAlert(mfpAlertCode, kCANON_ALERT_CYAN_OUT, kCANON_ALERT_CYAN_BUFFER_OUT);
                                    }
                                    else if (tonerColorIndex.Equals(SnmpDefs.kALERT_MAGENTA))
                                    {
                                        tonerAlert = getTonerAlert(mfpAlertCode, kCANON_ALERT_MAGENTA_OUT, kCANON_ALERT_MAGENTA_BUFFER_OUT);
                                    }
                                    else if (tonerColorIndex.Equals(SnmpDefs.kALERT_YELLOW))
                                    {
                                        tonerAlert = getTonerAlert(mfpAlertCode, kCANON_ALERT_YELLOW_OUT, kCANON_ALERT_YELLOW_BUFFER_OUT);
                                    }
                                    if (!tonerAlert.Equals(SnmpDefs.kALERT_INVALID))
                                    {
                                        // Merges the alert into every entry trapHash holds for
                                        // this color.
                                        addCPState(trapHash, tonerColorIndex, tonerAlert);
                                    }
                                }

                            }
                        }
                    }

                    // Advances the walk: the new index is the row OID with the severity OID prefix
                    // cut off, so row 'S.7' under severity OID 'S' gives '.7' and the next pass
                    // queries 'S.7'.
                    if (multiple)
                    {
                        // if the nextIndex query was not successful or the new next index is the same as the old one then
                        // bail out of this loop
                        int newLength = trapTableInfo.Length;
                        int oldLength = SnmpDefs.kOID_CANON_MFP_ALERT_SEVERITY.Length;
                        try
                        {
                            string newIndex = trapTableInfo.Substring(oldLength, newLength - oldLength);
                            // An unchanged index would query the same row again on every pass, so
                            // the walk stops instead.
                            if (newIndex.Equals(index))
                            {
                                multiple = false;
                            }
                            else
                            {
                                index = newIndex;
                            }
                        }
                        catch (ArgumentOutOfRangeException)
                        {
                            // A row OID shorter than the severity OID makes Substring throw, which
                            // ends the walk.
                            multiple = false;
                        }
                    }
                }
                catch (DeviceQueryUnsupportedOidException)
                {
                }
                catch (DeviceQueryException)
                {
                    // Any other query failure ends the walk; the unsupported-OID catch must come
                    // first because that type derives from DeviceQueryException, and it leaves
                    // multiple as already set.
                    multiple = false;
                }
            } while (multiple);

        } //end of queryCanonTrapTable_Toner(Hashtable trapHash)


        /*
         * The 3003 models add a new OID, canonprtAlertPredictMsg for alert code one type.
         * When that object is populated then the alert code one type traps should
         * to be stored in printer state instead of the alert group 11 and pritner code 11, 12.
         */
        protected internal virtual void queryCanonTrapTable_Toner_Bucket3003(Hashtable trapHash)
        {
            // Walk state, row parsing and exit rules are the same as in queryCanonTrapTable_Toner;
            // only the per-row decision differs.
            bool multiple;
            string index = "";

            do
            {
                multiple = false;
                try
                {
                    //switched the order of the next two requests because if we only request the
                    //severity level (which we are doing for all printers) it fails with canon
                    var trapTableInfo = QueryTableRowObject(SnmpDefs.kOID_CANON_MFP_ALERT_SEVERITY + index,
                        "kOID_CANON_MFP_ALERT_SEVERITY");
                    string nextIndex = trapTableInfo.Substring(trapTableInfo.IndexOf(':'));
                    nextIndex = nextIndex.Substring(1, nextIndex.Length - 1 - 1);

                    if (nextIndex == null)
                    {
                        break;
                    }

                    // NOTE: this only works if canon MFP alert are separate individual traps
                    trapTableInfo = trapTableInfo.Substring(1, trapTableInfo.IndexOf(':') - 1);
                    var returnedTrapTableInfo
                        = QueryTableRowObject(trapTableInfo, "kOID_CANON_MFP_ALERT_SEVERITY");
                    returnedTrapTableInfo = returnedTrapTableInfo.Substring(1,
                        returnedTrapTableInfo.IndexOf(':') - 1);
                    if (returnedTrapTableInfo.StartsWith(SnmpDefs.kOID_CANON_MFP_ALERT_SEVERITY))
                    {
                        multiple = true;
                    }

                    if (nextIndex.Equals(SnmpDefs.kALERT_SEVERITY_3) || nextIndex.Equals(SnmpDefs.kALERT_SEVERITY_4))
                    {
                        var alertGroup = GetNextValue(SnmpDefs.kOID_PRTALERT_GROUP, index);
                        if (alertGroup.Equals(SnmpDefs.kALERT_TONER_GROUP_11) ||
                            alertGroup.Equals(kCANON_ALERT_GROUP_5))
                        {
                            var alertCode = GetNextValue(SnmpDefs.kOID_PRTALERT_CODE, index);
                            int mfpAlertCode = int.Parse(GetNextValue(SnmpDefs.kOID_CANON_MFP_ALERT_CODE, index));
                            var tonerColorIndex = getTonerColor(mfpAlertCode);
                            // Unlike the plain toner walk, only alert code kCANON_PRT_ALERT_CODE_2
                            // qualifies, and low versus out comes from the device error-state
                            // bits, not from the MFP alert code.
                            if ((!tonerColorIndex.Equals(SnmpDefs.kALERT_INVALID)) &&
                                alertCode.Equals(kCANON_PRT_ALERT_CODE_2))
                            {
                                // The state is read again for each qualifying row and only its
                                // first byte is tested, so the reply must hold at least one byte;
                                // the sbyte widens to int before masking, which leaves bits 0x10
                                // and 0x20 unchanged.
                                sbyte[] printerState = QueryGetNexBinaryObject(
                                    SnmpDefs.kOID_HR_PRINTER_DETECT_ERROR_STATE,
                                    "kOID_HR_PRINTER_DETECT_ERROR_STATE");
                                // Out is tested first, so a byte with both bits set, e.g. 0x30,
                                // records kALERT_OUT; a byte with neither bit records nothing for
                                // this row.
                                if ((printerState[0] & kCANON_TONER_OUT) == kCANON_TONER_OUT)
                                {
                                    addCPState(trapHash, tonerColorIndex, SnmpDefs.kALERT_OUT);
                                }
                                else if ((printerState[0] & kCANON_TONER_LOW) == kCANON_TONER_LOW)
                                {
                                    addCPState(trapHash, tonerColorIndex, SnmpDefs.kALERT_LOW);
                                }
                            }
                        }
                    }

                    // Same row advance as the plain toner walk: strip the severity OID prefix and
                    // stop on a repeated index or a too-short OID.
                    if (multiple)
                    {
                        // if the nextIndex query was not successful or the new next index is the same as the old one then
                        // bail out of this loop
                        int newLength = trapTableInfo.Length;
                        int oldLength = SnmpDefs.kOID_CANON_MFP_ALERT_SEVERITY.Length;
                        try
                        {
                            string newIndex = trapTableInfo.Substring(oldLength, newLength - oldLength);

                            if (newIndex.Equals(index))
                            {
                                multiple = false;
                            }
                            else
                            {
                                index = newIndex;
                            }
                        }
                        catch (ArgumentOutOfRangeException)
                        {
                            multiple = false;
                        }
                    }
                }
                catch (DeviceQueryUnsupportedOidException)
                {
                }
                catch (DeviceQueryException)
                {
                    multiple = false;
                }
            } while (multiple);

        } //end of queryCanonTrapTable_Toner_Bucket3003(Hashtable trapHash)

        /// <summary>
        /// Tests black, cyan, magenta and yellow in that order and the first full match wins.
        /// 0x01020201 AND 0x01020300 is 0x01020200, so it is not cyan but does equal the magenta
        /// mask; 0x01020301 is taken as cyan before magenta or yellow are tried.
        /// </summary>
        protected internal virtual string getTonerColor(int mfpAlertCode)
        {
            // Returned unchanged when no mask matches; the toner walks treat that as a row to
            // skip.
            var returnValue = SnmpDefs.kALERT_INVALID;
            if ((mfpAlertCode & kCANON_BLACK_MASK) == kCANON_BLACK_MASK)
            {
                returnValue = SnmpDefs.kALERT_BLACK;
            }
            else if ((mfpAlertCode & kCANON_CYAN_MASK) == kCANON_CYAN_MASK)
            {
                returnValue = SnmpDefs.kALERT_CYAN;
            }
            else if ((mfpAlertCode & kCANON_MAGENTA_MASK) == kCANON_MAGENTA_MASK)
            {
                returnValue = SnmpDefs.kALERT_MAGENTA;
            }
            else if ((mfpAlertCode & kCANON_YELLOW_MASK) == kCANON_YELLOW_MASK)
            {
                returnValue = SnmpDefs.kALERT_YELLOW;
            }

            return returnValue;
        }

        /// <summary>
        /// Reports out when the code contains every bit of either the out mask or the buffer-out
        /// mask, otherwise low. For cyan, 0x01020302 fails the out mask (the AND is 0x01020300) but
        /// equals the buffer-out mask, so it is out; 0x01020300 is low.
        /// </summary>
        protected internal virtual string getTonerAlert(int mfpAlertCode,
                                        int tonerOutMask, int bufferOutMask)
        {
            string returnVal;
            if (((mfpAlertCode & tonerOutMask) == tonerOutMask) ||
                ((mfpAlertCode & bufferOutMask) == bufferOutMask))
            {
                returnVal = SnmpDefs.kALERT_OUT;
            }
            else
            {
                // Every other code lands here as low, even one matching neither mask, so this
                // method never returns kALERT_INVALID.
                returnVal = SnmpDefs.kALERT_LOW;
            }
            return returnVal;
        }

        /// <summary>
        /// Walks the same alert table as the toner methods but returns as soon as one row yields a
        /// waste-toner state, instead of filling a hashtable.
        /// </summary>
        protected internal virtual string queryCanonTrapTable_Waste_Toner_Bottle()
        {
            bool multiple;
            string index = "";
            var returnValue = SnmpDefs.kALERT_INVALID;

            do
            {
                multiple = false;
                try
                {
                    //switched the order of the next two requests because if we only request the
                    //severity level (which we are doing for all printers) it fails with canon
                    var trapTableInfo = QueryTableRowObject(SnmpDefs.kOID_CANON_MFP_ALERT_SEVERITY + index,
                        "kOID_CANON_MFP_ALERT_SEVERITY");
                    string nextIndex = trapTableInfo.Substring(trapTableInfo.IndexOf(':'));
                    nextIndex = nextIndex.Substring(1, nextIndex.Length - 1 - 1);

                    if (nextIndex == null)
                    {
                        return index;
                    }

                    try
                    {
                        // Diagnostic block: all ten columns are read before anything is logged, so
                        // if any read or the int.Parse of the status code fails, the catch skips
                        // every log line for this row and the walk goes on.
                        string prtAlertSeverityLevel = GetNextValue(SnmpDefs.kOID_PRTALERT_SEVERITYLEVEL, index);
                        string prtAlertTrainingLevel = GetNextValue(SnmpDefs.kOID_PRTALERT_TRAININGLEVEL, index);
                        string canMFPAlertDescription = GetNextValue(SnmpDefs.kOID_CANON_MFP_ALERT_DESCRIP, index);
                        string canMFPAlertCode = GetNextValue(SnmpDefs.kOID_CANON_MFP_ALERT_CODE, index);
                        int canMFPStatusCode = int.Parse(GetNextValue(SnmpDefs.kOID_CANON_MFP_STATUS_CODE, index));
                        string canMFPAlertSeverityLevel = GetNextValue(SnmpDefs.kOID_CANON_MFP_ALERT_SEVERITY, index);
                        string canMFPAlertTrainingLevel = GetNextValue(SnmpDefs.kOID_CANON_MFP_ALERT_TRAINING, index);
                        string prtAlertGroup = GetNextValue(SnmpDefs.kOID_PRTALERT_GROUP, index);
                        string prtAlertDescription = GetNextValue(SnmpDefs.kOID_PRTALERT_DESCRIPTION, index);
                        string prtAlertCode = GetNextValue(SnmpDefs.kOID_PRTALERT_CODE, index);

                        Log.Log("index: " + index + "prtAlertSeverityLevel: " + prtAlertSeverityLevel);
                        Log.Log("index: " + index + "prtAlertTrainingLevel: " + prtAlertTrainingLevel);
                        Log.Log("index: " + index + "prtAlertDescription: " + prtAlertDescription);
                        Log.Log("index: " + index + "prtAlertGroup: " + prtAlertGroup);
                        Log.Log("index: " + index + "prtAlertCode: " + prtAlertCode);
                        Log.Log("index: " + index + "canMFPAlertDescription: " + canMFPAlertDescription);
                        Log.Log("index: " + index + "canMFPAlertCode: " + canMFPAlertCode);
                        Log.Log("index: " + index + "canMFPStatusCode: " + canMFPStatusCode);
                        Log.Log("index: " + index + "canMFPAlertSeverityLevel: " + canMFPAlertSeverityLevel);
                        Log.Log("index: " + index + "canMFPAlertTrainingLevel: " + canMFPAlertTrainingLevel);

                        sbyte[] printerState = QueryGetNexBinaryObject(
                            SnmpDefs.kOID_HR_PRINTER_DETECT_ERROR_STATE,
                            "kOID_HR_PRINTER_DETECT_ERROR_STATE");
                        // The error-state bits are only logged here; unlike the 3003 toner walk
                        // they do not affect the result.
                        if ((printerState[0] & kCANON_TONER_LOW) == kCANON_TONER_LOW)
                        {
                            Log.Log("low Toner byte is set");
                        }
                        if ((printerState[0] & kCANON_TONER_OUT) == kCANON_TONER_OUT)
                        {
                            Log.Log("out Toner byte is set");
                        }
                        if (((printerState[0] & kCANON_TONER_OUT) != kCANON_TONER_OUT) &&
                            ((printerState[0] & kCANON_TONER_LOW) != kCANON_TONER_LOW))
                        {
                            Log.Log("Toner byte is NOT set");
                        }
                    }
                    catch (Exception)
                    {
                        //nothing
                    }

                    // NOTE: this only works if canon MFP alert are separate individual traps
                    trapTableInfo = trapTableInfo.Substring(1, trapTableInfo.IndexOf(':') - 1);
                    // Same next-row test as the toner walks; only the text passed with the OID
                    // differs, carrying the row OID itself.
                    var returnedTrapTableInfo
                        = QueryTableRowObject(trapTableInfo, " canon oid: " + trapTableInfo);
                    returnedTrapTableInfo = returnedTrapTableInfo.Substring(1,
                        returnedTrapTableInfo.IndexOf(':') - 1);
                    if (returnedTrapTableInfo.StartsWith(SnmpDefs.kOID_CANON_MFP_ALERT_SEVERITY))
                    {
                        multiple = true;
                    }

                    if (nextIndex.Equals(SnmpDefs.kALERT_SEVERITY_3) ||
                        nextIndex.Equals(SnmpDefs.kALERT_SEVERITY_4))
                    {
                        var alertGroup = GetNextValue(SnmpDefs.kOID_PRTALERT_GROUP, index);
                        if (alertGroup.Equals(SnmpDefs.kALERT_TONER_GROUP_11) ||
                            alertGroup.Equals(kCANON_ALERT_GROUP_5))
                        {
                            var alertCode = GetNextValue(SnmpDefs.kOID_PRTALERT_CODE, index);
                            int mfpAlertCode = int.Parse(GetNextValue(SnmpDefs.kOID_CANON_MFP_ALERT_CODE, index));
                            // Needs the waste-toner mask bits and an almost-full or full alert
                            // code; the first row meeting both ends the method, so later rows are
                            // never examined.
                            if (isTonerWasteBottleAlert(mfpAlertCode))
                            {
                                if (alertCode.Equals(kCANON_WASTE_TONER_ALMOST_FULL) ||
                                    alertCode.Equals(kCANON_WASTE_TONER_FULL))
                                {
                                    // Codes containing 0x03080000 map to out; other codes with the
                                    // waste mask bits map to low.
                                    returnValue = mapTonerWasteBottleAlert(mfpAlertCode);
                                    return returnValue;
                                }
                            }
                        }
                    }

                    if (multiple)
                    {
                        // if the nextIndex query was not successfull or the new next index is the same as the old one then
                        // bail out of this loop
                        int newLength = trapTableInfo.Length;
                        int oldLength = SnmpDefs.kOID_CANON_MFP_ALERT_SEVERITY.Length;
                        try
                        {
                            string newIndex = trapTableInfo.Substring(oldLength, newLength - oldLength);
                            if (newIndex.Equals(index))
                            {
                                multiple = false;
                            }
                            else
                            {
                                index = newIndex;
                            }
                        }
                        catch (ArgumentOutOfRangeException)
                        {
                            multiple = false;
                        }
                    }
                }
                catch (DeviceQueryUnsupportedOidException)
                {
                }
                catch (DeviceQueryException)
                {
                    multiple = false;
                }
            } while (multiple);
            // Reached only when the walk ends without a matching row or stops on a query failure,
            // so the value is still kALERT_INVALID.
            return returnValue;
        } //end of queryCanonTrapTable_Waste_Toner_Bottle()

        protected internal virtual bool isTonerWasteBottleAlert(int mfpAlertCode)
        {
            // True when every bit of kCANON_WASTE_TONER_MASK is set: 0x01080000 and 0x03080000
            // qualify, 0x01000000 does not.
            return ((mfpAlertCode & kCANON_WASTE_TONER_MASK) == kCANON_WASTE_TONER_MASK);
        }

        protected internal virtual string mapTonerWasteBottleAlert(int mfpAlertCode)
        {
            // With the shown masks, any code that passes isTonerWasteBottleAlert also holds the
            // almost-full bits, so after that check the result is out or low, not invalid.
            var returnValue = SnmpDefs.kALERT_INVALID;
            // Full is tested first because its bits include all the almost-full bits; otherwise a
            // full bottle would come back low. 0x03080000 gives out and 0x01080000 gives low.
            if ((mfpAlertCode & kCANON_WASTE_TONER_FULL_MASK) == kCANON_WASTE_TONER_FULL_MASK)
            {
                returnValue = SnmpDefs.kALERT_OUT;
            }
            else if ((mfpAlertCode & kCANON_WASTE_TONER_ALMOST_FULL_MASK) == kCANON_WASTE_TONER_ALMOST_FULL_MASK)
            {
                returnValue = SnmpDefs.kALERT_LOW;
            }
            return returnValue;
        }

        protected internal virtual void addCPState(Hashtable trapHash, string colorIndex, string alertCode)
        {
            // trapHash maps a color string to an ArrayList of TrackedInfo entries; a missing key
            // or an empty list leaves trapHash unchanged.
            var pageCounts = (ArrayList)trapHash[colorIndex];
            if (pageCounts != null && pageCounts.Count > 0)
            {
                int maxIndex = pageCounts.Count;
                for (int i = 0; i < maxIndex; i++)
                {
                    try
                    {
                        // Each entry is handled on its own: a failure is logged and the loop moves
                        // on, so one bad entry does not stop the rest.
                        TrackedInfo nextElement = ((TrackedInfo)pageCounts[i]).getElement(ApplianceDefs.kTONERCONTROLPANELSTATE_ELEMENT);
                        if (nextElement == null)
                        {
                            // No state yet, so alertCode becomes the entry's control-panel state.
                            AddTextInfo((TrackedInfo)pageCounts[i], ApplianceDefs.kTONERCONTROLPANELSTATE_ELEMENT, alertCode);
                        }
                        else
                        {
                            // An existing kALERT_OUT is not replaced, so once a color is marked
                            // out a later low alert cannot lower it; an element whose Value is
                            // null is also left alone.
                            string nextValue = nextElement.Value;
                            // if no trap has set the CPS to -1 (0xFF) then set it
                            if (nextValue != null && !nextValue.Equals(SnmpDefs.kALERT_OUT))
                            {
                                AddTextInfo((TrackedInfo)pageCounts[i],
                                    ApplianceDefs.kTONERCONTROLPANELSTATE_ELEMENT, alertCode);
                            }
                        }
                    }
                    catch (Exception)
                    {
                        Log.Log("crap addCPState failed");
                        continue;
                    }
                }
            } //end of add cps or its estimate
        } //end of addCPState(Hashtable trapHash, string colorIndex, string alertCode)
    }
}
