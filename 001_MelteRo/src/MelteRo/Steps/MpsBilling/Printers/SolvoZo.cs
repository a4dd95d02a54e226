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
    /// A PrinterTemplate variant class that may be suitable as a base for HP Printer templates.
    /// </summary>
    public abstract class SolvoZo : DeviceTemplate
    {
        /// <summary>
        /// Returns the SNMP read/get community name.
        /// </summary>
        public virtual string SnmpGetCommunityName { get { return "Public"; } }

        /// <summary>
        /// Returns true if the printer supports the kTOTAL_DISK_PAGE_COUNT MIB variable, otherwise returns false.
        /// </summary>
        protected internal virtual bool DiskTotalPageCountSupported
        {
            // Probes support by doing a real float query and discarding the value. Only the
            // unsupported-OID exception maps to false; any other query exception escapes the
            // getter. Every read of the property costs one device round trip.
            get
            {
                try
                {
                    // The value read here is thrown away; only whether the query throws matters.
                    QueryFloatObject(SnmpDefs.kOID_TOTAL_DISK_PAGE_COUNT, "kOID_TOTAL_DISK_PAGE_COUNT");
                }
                catch (EapMpsBillingDeviceQueryUnsupportedOidException)
                {
                    return false;
                }
                return true;
            }
        }

        /// <summary>
        /// Returns true if the printer supports the kLETTER_SIMPLEX_COUNT MIB variable, otherwise returns false.
        /// </summary>
        protected internal virtual bool PaperSizeCountSupported
        {
            // Same probe pattern as DiskTotalPageCountSupported, but it uses an integer query
            // against the letter simplex counter. Other query failures propagate to whoever reads
            // the property.
            get
            {
                try
                {
                    QueryIntegerObject(SnmpDefs.kOID_LETTER_SIMPLEX_COUNT, "kOID_LETTER_SIMPLEX_COUNT");
                }
                catch (EapMpsBillingDeviceQueryUnsupportedOidException)
                {
                    return false;
                }
                return true;
            }
        }

        /// <summary>
        /// Constructor.
        /// </summary>
        /// <param name="credentials">NetLibDeviceCredentials instance for SNMP</param>
        /// <param name="deviceAddress">DeviceAddress instance containing the device IP address, port, etc.</param>
        protected SolvoZo(NetLibDeviceCredentials credentials, DeviceAddress deviceAddress)
            : base(credentials, deviceAddress)
        {
        }

        #region Page Counts (simple)

        /// <summary>
        /// Builds a fresh page-counts element from the three descriptors, stores the queried
        /// integer text under elementType, then appends it to root. Because the append is the last
        /// step, a failing query leaves root untouched.
        /// </summary>
        protected internal virtual void queryIntegerObjectAndAddToPile(Pile root, string usageTypeDesc,
            string markingTypeDesc, string mediaTypeDesc, string elementType, string oidToQuery, string debugInfo)
        {
            // The element exists only locally until the query succeeds, so an exception from
            // QueryIntegerObject simply discards it.
            TrackedInfo pageCounts = CreatePageCounts(usageTypeDesc, markingTypeDesc,
                mediaTypeDesc);
            AddTextInfo(pageCounts, elementType, QueryIntegerObject(oidToQuery, debugInfo));
            root.addElement(pageCounts);
        }

        /// <summary>
        /// Same as queryIntegerObjectAndAddToPile, except that it writes into an element the caller
        /// already owns and touches no pile. Query exceptions propagate unchanged.
        /// </summary>
        protected internal virtual void queryIntegerObjectAndAddToTrackedInfo(TrackedInfo element,
            string elementType, string oidToQuery, string debugInfo)
        {
            AddTextInfo(element, elementType, QueryIntegerObject(oidToQuery, debugInfo));
        }

        #endregion

        #region Page Counts (complex)

        /// <summary>
        /// Query the disk total page count MIB variable, and add the data to the <b>TrackedInfo</b> instance.
        /// </summary>
        /// <param name="pageCounts"><b>TrackedInfo</b> instance to contain the data just captured</param>
        protected internal virtual void queryDiskTotalPageCount(TrackedInfo pageCounts)
        {
            // Convenience overload that supplies the standard disk total OID and its debug tag to
            // the general overload below.
            queryDiskTotalPageCount(pageCounts, SnmpDefs.kOID_TOTAL_DISK_PAGE_COUNT, "kOID_TOTAL_DISK_PAGE_COUNT");
        }

        /// <summary>
        /// Query a disk total page count MIB variable, and add the data to the <b>TrackedInfo</b> instance.
        /// </summary>
        /// <param name="pageCounts"><b>TrackedInfo</b> instance to contain the data just captured</param>
        /// <param name="oidToQuery">OID of the object to query</param>
        /// <param name="debugInfo">Error message tag</param>
        protected internal virtual void queryDiskTotalPageCount(TrackedInfo pageCounts, string oidToQuery, string debugInfo)
        {
            // AddTextInfo returns the child it created, so setAttribute tags that child with the
            // image-count source. This tag distinguishes it from the page-count source that the
            // mono, color and DeskJet helpers use.
            AddTextInfo(pageCounts, ApplianceDefs.kTOTALPAGECOUNT_ELEMENT,
                QueryFloatObject(oidToQuery, debugInfo)).setAttribute(ApplianceDefs.kPAGECOUNTSOURCE_ATTRIBUTE,
                                                                      ApplianceDefs.kATTR_IMAGECOUNT);
        }

        /// <summary>
        /// Query the MONO page count MIB variable, and add the data to the <b>TrackedInfo</b> instance.
        /// </summary>
        /// <param name="pageCounts"><b>TrackedInfo</b> instance to contain the data just captured</param>
        protected internal virtual void queryMonoPageCount(TrackedInfo pageCounts)
        {
            // Integer mono counter stored as the total page count and tagged with the page-count
            // source. An unsupported OID is not caught here and reaches the caller.
            AddTextInfo(pageCounts, ApplianceDefs.kTOTALPAGECOUNT_ELEMENT,
                        QueryIntegerObject(SnmpDefs.kOID_MONO_PAGE_COUNT, "MonoPageCount")).setAttribute(
                            ApplianceDefs.kPAGECOUNTSOURCE_ATTRIBUTE, ApplianceDefs.kATTR_PAGECOUNT);
        }

        /// <summary>
        /// Query the COLOR page count MIB variable, and add the data to the <b>TrackedInfo</b> instance.
        /// </summary>
        /// <param name="pageCounts"><b>TrackedInfo</b> instance to contain the data just captured</param>
        protected internal virtual void queryColorPageCount(TrackedInfo pageCounts)
        {
            // Unlike the other helpers, this builds the child TrackedInfo by hand and attaches it
            // with setElement under the total page count name instead of calling AddTextInfo.
            TrackedInfo counts = new TrackedInfo();
            counts.Value = QueryIntegerObject(SnmpDefs.kOID_COLOR_PAGE_COUNT, "kOID_COLOR_PAGE_COUNT");
            counts.setAttribute(ApplianceDefs.kPAGECOUNTSOURCE_ATTRIBUTE,
                                ApplianceDefs.kATTR_PAGECOUNT);
            // The child already carries its value and source attribute before it is attached to
            // pageCounts.
            pageCounts.setElement(ApplianceDefs.kTOTALPAGECOUNT_ELEMENT, counts);
        }

        /// <summary>
        /// Query the TOTAL page count MIB variable, query the MONO page count MIB variable,
        /// calculate the difference (attribute this difference to be the color page count), 
        /// and add the data to the <b>TrackedInfo</b> instance.
        /// </summary>
        /// <param name="pageCounts"><b>TrackedInfo</b> instance to contain the data just captured</param>
        protected internal virtual void queryCalculateColorPageCount(TrackedInfo pageCounts)
        {
            // Derives color as total minus mono. For example, total 1500 and mono 1200 give 300.
            // If either OID is unsupported, the catch below skips the element entirely.
            try
            {
                // Int32.Parse here has no culture argument, so the current culture is used. A
                // non-numeric reply throws FormatException, which is not caught.
                int totalCount =
                    Int32.Parse(QueryIntegerObject(SnmpDefs.kOID_TOTAL_PAGE_COUNT, "kOID_TOTAL_PAGE_COUNT"));
                int monoCount =
                    Int32.Parse(QueryIntegerObject(SnmpDefs.kOID_MONO_PAGE_COUNT, "kOID_MONO_PAGE_COUNT"));
                // The difference is not clamped, so mono 120 and total 100 would record -20.
                int colorCount = totalCount - monoCount;
                AddTextInfo(pageCounts, ApplianceDefs.kTOTALPAGECOUNT_ELEMENT,
                            Convert.ToString(colorCount)).setAttribute(ApplianceDefs.kPAGECOUNTSOURCE_ATTRIBUTE,
                                                                       ApplianceDefs.kATTR_PAGECOUNT);
            }
            catch (EapMpsBillingDeviceQueryUnsupportedOidException)
            {
                //skip
            }
        }

        /// <summary>
        /// Query the DUPLEX page count MIB variable, and add the data to the <b>TrackedInfo</b> instance.
        /// </summary>
        /// <param name="pageCounts"><b>TrackedInfo</b> instance to contain the data just captured</param>
        protected internal virtual void queryDuplexPageCount(TrackedInfo pageCounts)
        {
            // Duplex total from a single counter. The OID string doubles as the debug tag. An
            // unsupported OID leaves pageCounts without a duplex element.
            try
            {
                string count = QueryIntegerObject(SnmpDefs.kOID_DUPLEX_PAGE_COUNT, SnmpDefs.kOID_DUPLEX_PAGE_COUNT);
                int itemCount = Int32.Parse(count, CultureInfo.InvariantCulture);
                // Issues a separate device query on every call to learn whether impression-based
                // duplex counting is on.
                if (ImpressionBasedDuplexCountsAreEnabled())
                {
                    // Integer division halves the impressions, so 201 becomes 100, and the text is
                    // rebuilt from the halved number with the invariant culture.
                    itemCount = itemCount / 2;
                    count = itemCount.ToString(CultureInfo.InvariantCulture);
                }
                AddTextInfo(pageCounts, ApplianceDefs.kTOTALDUPLEXCOUNT_ELEMENT, count);
            }
            catch (EapMpsBillingDeviceQueryUnsupportedOidException)
            {
                //ignore and skip the count
            }
        }

        /// <summary>
        /// Query the PRINTER_USAGE_MONITORING_DATA MIB variable, decode the relevant byte entries, and add the
        /// data to the <b>TrackedInfo</b> instance.
        /// </summary>
        /// <param name="pageCounts"><b>TrackedInfo</b> instance to contain the data just captured</param>
        /// <param name="oidToQuery">OID of the object to query</param>
        protected internal virtual void queryBIJDuplexCount(TrackedInfo pageCounts, string oidToQuery)
        {
            // Reads one binary blob and assembles a big-endian 32-bit count from the four bytes at
            // offsets 80 to 83. The blob must hold at least 84 bytes, or indexing throws
            // IndexOutOfRangeException, which is not caught. Query exceptions also propagate.
            SByte[] byteResult = QueryBinaryObject(SnmpDefs.kOID_PRINTER_USAGE_MONITORING_DATA, "kOID_PRINTER_USAGE_MONITORING_DATA");

            // Each signed byte is masked to 0..255 first, so a byte of -1 contributes 255 rather
            // than a sign-extended value.
            int first = unsignedByteToInt(byteResult[80]);
            int second = unsignedByteToInt(byteResult[81]);
            int third = unsignedByteToInt(byteResult[82]);
            int fourth = unsignedByteToInt(byteResult[83]);

            // Shifting in UInt32 keeps a high byte of 255 from turning the result negative. For
            // example, bytes 0,0,1,44 combine to 256 + 44 = 300, and the maximum is 4294967295.
            UInt32 firstShifted = Convert.ToUInt32(first, CultureInfo.CurrentCulture) << 24;
            UInt32 secondShifted = Convert.ToUInt32(second, CultureInfo.CurrentCulture) << 16;
            UInt32 thirdShifted = Convert.ToUInt32(third, CultureInfo.CurrentCulture) << 8;
            UInt32 fourthShifted = Convert.ToUInt32(fourth, CultureInfo.CurrentCulture);
            // The four shifted parts never overlap, so OR-ing them is the same as adding them.
            UInt32 duplexCount = firstShifted;
            duplexCount |= secondShifted;
            duplexCount |= thirdShifted;
            duplexCount |= fourthShifted;

            // Rendered without a culture argument; for an unsigned integer this yields plain
            // digits.
            string itemCount = duplexCount.ToString();

            AddTextInfo(pageCounts, ApplianceDefs.kTOTALDUPLEXCOUNT_ELEMENT, itemCount);
        }

        /// <summary>
        /// Convert the parameter to an unsigned <b>int</b> value.
        /// </summary>
        /// <param name="data">value to be converted</param>
        /// <returns>unsigned int value of the parameter</returns>
        protected internal virtual int unsignedByteToInt(SByte data)
        {
            // The sbyte is widened to int with sign extension before the mask, and & 0xFF keeps
            // only the low eight bits. So -128 becomes 128 and 127 stays 127.
            return (data & 0xFF);
        }

        #endregion

        #region Common Paper Size Page Counts - HP Standards

        /// <summary>
        /// Query all PAPER_SIZE page counts.
        /// PAPER_SIZE refers to A2, A3, A4, B4, B5, etc.
        /// Each MIB variable for each supported PAPER_SIZE needs to be passed in.
        /// </summary>
        /// <param name="pageCountsPile">Root pile that will contain the page counts for each PAPER_SIZE</param>
        /// <param name="markingType">MONO, COLOR, ALL, MCS, PASS</param>
        /// <param name="oidArray">Single-Sided MIB variable OIDS with units to query</param>
        /// <param name="isPwaDevice">true if PWA device model, false otherwise.
        ///                           This is used to ensure we don't add
        ///                           PRINT ALL TOTAL page count to PWA devices.</param>
        protected internal virtual void queryAllPaperSizePageCounts(Pile pageCountsPile, string markingType,
            string[][] oidArray, bool isPwaDevice)
        {
            // Each row of oidArray is a string array addressed by the inherited column constants
            // KPaperAttr, KPaperTotalCharge, KPaperSimplexCount, KPaperSimplexUnit,
            // KPaperDuplexCount and KPaperDuplexUnit. Rows are processed independently, and a row
            // is appended only when its total charge is positive.
            for (int paperSizeIndex = 0; paperSizeIndex < oidArray.Length; paperSizeIndex++)
            {
                // The element is created before any query, so rows that fail or report zero simply
                // drop it.
                TrackedInfo countsElement = CreatePageCounts(ApplianceDefs.kATTR_PRINT, markingType,
                                                             oidArray[paperSizeIndex][KPaperAttr]);

                //Do NOT decorate the page count type with a source attribute, since it's
                //broken down into paper sources (see queryPaperSizeCount() below)

                try
                {
                    // Retry is switched off for this read. queryTotalPaperSizeCount clamps
                    // negatives to 0, so the > 0 test below rejects both zero and negative
                    // readings.
                    float pageCount =
                        queryTotalPaperSizeCount(oidArray[paperSizeIndex][KPaperTotalCharge],
                                                 false,
                                                 oidArray[paperSizeIndex] + " kPAPER_TOTAL_CHARGE");
                    // A paper size with a zero total adds nothing at all, not even its paper
                    // attribute.
                    if (pageCount > 0)
                    {
                        /* IMPORTANT:
                         * Below is legacy VMPS / ICDD code; but we always need this to be added for
                         * PWA devices so we can populate the
                         * Total_Print_Simplex|All|Total_Impressions|Document_Count
                         * elements in the XML after data transformation including
                         * to electronici-forms datastore root level Total_Document_Count.
                         * So this stays here!
                         * Do NOT remove, because this is not legacy code for all platforms.
                         * This change is necessitated by PWA devices
                         * ************************************************************** */
                        if (isPwaDevice)
                        {
                            //Add the page count type with a source attribute, e.g. imageCountMono
                            AddTextInfo(countsElement, ApplianceDefs.kTOTALPAGECOUNT_ELEMENT,
                                        pageCount.ToString(CultureInfo.InvariantCulture));
                        }

                        // If the simplex count OID is unsupported, `continue` abandons the whole
                        // row: the duplex block and the append are skipped, even though the total
                        // was positive. queryPaperSizeUnits swallows its own unsupported-OID case,
                        // so only the count query can trigger this.
                        try
                        {
                            // A null count or unit column means the row defines no simplex
                            // counters. The block is then skipped and the row still continues to
                            // duplex and the append.
                            if (oidArray[paperSizeIndex][KPaperSimplexCount] != null && oidArray[paperSizeIndex][KPaperSimplexUnit] != null)
                            {
                                queryPaperSizeCount(countsElement, oidArray[paperSizeIndex][KPaperSimplexCount],
                                                    ApplianceDefs.kSIMPLEXCOUNT_ELEMENT,
                                                    oidArray[paperSizeIndex] + " kPAPER_SIMPLEX_COUNT");
                                queryPaperSizeUnits(countsElement, oidArray[paperSizeIndex][KPaperSimplexUnit],
                                                    ApplianceDefs.kSIMPLEXUNIT_ELEMENT,
                                                    oidArray[paperSizeIndex] + " kPAPER_SIMPLEX_UNIT");
                            }
                        }
                        catch (EapMpsBillingDeviceQueryUnsupportedOidException)
                        {
                            // Skipping here drops countsElement, including any total page count
                            // already added for PWA devices.
                            continue;
                        }

                        try
                        {
                            // Duplex failures are softer than simplex ones: an unsupported duplex
                            // count only omits the duplex elements, and the row is still appended.
                            if (oidArray[paperSizeIndex][KPaperDuplexCount] != null && oidArray[paperSizeIndex][KPaperDuplexUnit] != null)
                            {
                                queryPaperSizeCount(countsElement, oidArray[paperSizeIndex][KPaperDuplexCount],
                                    ApplianceDefs.kDUPLEXCOUNT_ELEMENT,
                                    oidArray[paperSizeIndex] + " kPAPER_DUPLEX_COUNT");
                                queryPaperSizeUnits(countsElement, oidArray[paperSizeIndex][KPaperDuplexUnit],
                                                    ApplianceDefs.kDUPLEXUNIT_ELEMENT,
                                                    oidArray[paperSizeIndex] + " kPAPER_DUPLEX_UNIT");
                            }
                        }
                        catch (EapMpsBillingDeviceQueryUnsupportedOidException)
                        {
                            //ignore count missing
                        }

                        // Reached only for rows with a positive total whose simplex step did not
                        // hit an unsupported OID.
                        pageCountsPile.addElement(countsElement);
                    }
                }
                catch (EapMpsBillingDeviceQueryUnsupportedOidException)
                {
                    //skip to next count if not supported, this is a best effort and not all devices support this count
                }
            }
        }

        /// <summary>
        /// Query all COMPLEX (AKA DETAILED) PAPER_SIZE page counts.
        /// PAPER_SIZE refers to LETTER, LEGAL, A4, A3_2, etc.
        /// Each MIB variable for each supported PAPER_SIZE needs to be passed in.
        /// </summary>
        /// <param name="pageCountsPile">Root pile that will contain the page counts for each PAPER_SIZE</param>
        /// <param name="oidArray">Complex combo, Mono, and Color MIB variable OIDS with units to query</param>
        protected internal virtual void queryPaperSizeComboPageCounts(Pile pageCountsPile, string[][] oidArray)
        {
            // These two are declared outside the loop and reset for each paper size, so a paper
            // size whose duplex OID is unsupported does not keep the previous size's duplex text
            // and value.
            string dulpexItemCount = null;
            int duplexValueForItemCount = 0;

            // For each row the combo simplex count is mandatory and the duplex count optional. A
            // row is appended only when at least one of the two is positive.
            for (int comboLoop = 0; comboLoop < oidArray.Length; comboLoop++)
            {
                dulpexItemCount = null;
                duplexValueForItemCount = 0;
                // Combo rows always carry marking type ALL; the paper attribute comes from the
                // row's KPaperAttr column.
                var countsElement = CreatePageCounts(ApplianceDefs.kATTR_PRINT, ApplianceDefs.kATTR_ALL,
                                                     oidArray[comboLoop][KPaperAttr]);
                try
                {
                    // An unsupported simplex OID jumps to the outer catch and skips the row. A
                    // FormatException from the parse is not caught.
                    string simplexItemCount =
                        QueryIntegerObject(oidArray[comboLoop][KComboSimplexCount],
                                           oidArray[comboLoop] + " kCOMBO_SIMPLEX_COUNT");
                    int simplexValueForItemCount = Int32.Parse(simplexItemCount, CultureInfo.InvariantCulture);
                    try
                    {
                        // Duplex is fetched only after simplex succeeded. If its OID is
                        // unsupported, dulpexItemCount stays null and duplexValueForItemCount
                        // stays 0 from the reset above.
                        dulpexItemCount = QueryIntegerObject(oidArray[comboLoop][KComboDuplexCount], oidArray[comboLoop] + " kCOMBO_DUPLEX_COUNT");
                        duplexValueForItemCount = Int32.Parse(dulpexItemCount, CultureInfo.InvariantCulture);
                        // When impression-based counting is on, 45 impressions become 22 via
                        // integer division, and the stored text is replaced with the halved value.
                        if (ImpressionBasedDuplexCountsAreEnabled())
                        {
                            duplexValueForItemCount = duplexValueForItemCount / 2;
                            dulpexItemCount = duplexValueForItemCount.ToString(CultureInfo.InvariantCulture);
                        }
                    }
                    catch (EapMpsBillingDeviceQueryUnsupportedOidException)
                    {
                        //ignore missing count
                    }

                    //Need to take this to account when the simplex counter doesn't get updated for all jobs, e.g. on
                    //the MFP elements, page size count query will return 0, but the duplex count get returned.
                    //This is the case for devices that return errors on the mfp related query.
                    if (simplexValueForItemCount > 0 || duplexValueForItemCount > 0)
                    {
                        // The raw simplex text is stored even when it is "0", since the row may
                        // qualify on duplex alone.
                        AddTextInfo(countsElement, ApplianceDefs.kSIMPLEXCOUNT_ELEMENT, simplexItemCount);
                        // The unit comes from the combo simplex unit column; this method adds no
                        // duplex unit. A missing unit is logged and swallowed inside
                        // queryPaperSizeUnits.
                        queryPaperSizeUnits(countsElement, oidArray[comboLoop][KComboSimplexUnit],
                                             ApplianceDefs.kSIMPLEXUNIT_ELEMENT, oidArray[comboLoop] + " " + comboLoop.ToString() + " kCOMBO_SIMPLEX_UNIT");
                        // dulpexItemCount is still null here when the duplex OID was unsupported,
                        // and it is passed to AddTextInfo as is.
                        AddTextInfo(countsElement, ApplianceDefs.kDUPLEXCOUNT_ELEMENT, dulpexItemCount);
                        pageCountsPile.addElement(countsElement);
                    }
                }
                catch (EapMpsBillingDeviceQueryUnsupportedOidException)
                {
                    //skip this to next count if not supported, this is a best effort and not all devices support this count
                }
            }
        }

        /// <summary>
        /// Query all COMPLEX (AKA DETAILED) PAPER_SIZE page counts.
        /// PAPER_SIZE refers to LETTER, LEGAL, A4, A3_2, etc.
        /// Each MIB variable for each supported PAPER_SIZE needs to be passed in.
        /// </summary>
        /// <param name="root">Root pile that will contain the page counts for each PAPER_SIZE</param>
        /// <param name="comboArray">SUM: OID, PAPER_SIZE UNITS (metric) and unit OIDs</param>
        /// <param name="monoArray">Mono: OID, PAPER_SIZE UNITS (metric) and unit OIDs</param>
        /// <param name="colorArray">Color: OID, PAPER_SIZE UNITS (metric) and unit OIDs</param>
        protected internal virtual void querySumMonoColorPaperSizeCounts(Pile root, string[][] comboArray,
            string[][] monoArray,
            string[][] colorArray)
        {
            // Walks three parallel arrays by the same index, so monoArray and colorArray need at
            // least as many rows as comboArray. Each row yields a combined ALL element plus
            // separate mono and color elements. The combined counts are sums of the mono and color
            // readings.
            for (int sumLoop = 0; sumLoop < comboArray.Length; sumLoop++)
            {
                float pageCount;
                var foundSimplex = false;
                var foundDuplex = false;
                // All three elements are built up front and appended together at the end only if
                // some simplex or duplex counter was read.
                var countsElement = CreatePageCounts(ApplianceDefs.kATTR_PRINT, ApplianceDefs.kATTR_ALL,
                                                     comboArray[sumLoop][KPaperAttr]);
                var monochrome = CreatePageCounts(ApplianceDefs.kATTR_PRINT, ApplianceDefs.kATTR_MONOCHROME,
                                                  monoArray[sumLoop][KPaperAttr]);
                var color = CreatePageCounts(ApplianceDefs.kATTR_PRINT, ApplianceDefs.kATTR_COLOR,
                                             colorArray[sumLoop][KPaperAttr]);
                //first get the combined page item count
                try
                {
                    // The combo total charge acts as a gate: a zero, negative (clamped to 0) or
                    // unsupported total skips the row before any mono or color query.
                    pageCount =
                        queryTotalPaperSizeCount(comboArray[sumLoop][KPaperTotalCharge],
                                                 false,
                                                 comboArray[sumLoop] + " " + sumLoop.ToString() + " kPAPER_TOTAL_CHARGE");
                    // queryTotalPaperSizeCount never returns below 0, so this test in effect
                    // rejects only zero.
                    if (pageCount <= 0)
                    {
                        continue;
                    }
                }
                catch (EapMpsBillingDeviceQueryUnsupportedOidException)
                {
                    continue;
                }

                //Get the page units
                try
                {
                    // The color simplex unit is not required, because the mono simplex unit is
                    // reused for the mono, color and combined elements.
                    if (monoArray[sumLoop][KPaperSimplexCount] != null && monoArray[sumLoop][KPaperSimplexUnit] != null && colorArray[sumLoop][KPaperSimplexCount] != null)
                    {
                        // If this unit query is unsupported, control jumps to the outermost catch.
                        // Both simplex and duplex are then skipped and the row adds nothing, since
                        // both found flags are still false.
                        var unit = QueryFloatObject(monoArray[sumLoop][KPaperSimplexUnit], false,
                                                    monoArray[sumLoop] + " kPAPER_SIMPLEX_UNIT");

                        int monoPageCount;
                        try
                        {
                            // queryPaperSizeCount writes the raw value into monochrome before the
                            // clamp below, so a negative device value is recorded there while only
                            // the running sum is clamped.
                            monoPageCount = queryPaperSizeCount(monochrome, monoArray[sumLoop][KPaperSimplexCount],
                                                 ApplianceDefs.kSIMPLEXCOUNT_ELEMENT,
                                                 monoArray[sumLoop] + " kPAPER_SIMPLEX_COUNT");
                            // The unit text is added to monochrome only after its count succeeded.
                            AddTextInfo(monochrome, ApplianceDefs.kSIMPLEXUNIT_ELEMENT, unit);
                            // The clamp affects only the combined sum: -5 becomes 0 here, but
                            // monochrome already holds "-5".
                            if (monoPageCount < 0)
                            {
                                monoPageCount = 0;
                            }
                            foundSimplex = true;
                        }
                        catch (EapMpsBillingDeviceQueryUnsupportedOidException)
                        {
                            // An unsupported mono counter contributes 0 and leaves foundSimplex
                            // unchanged.
                            monoPageCount = 0;
                            //no counter for this, record this fact then move on
                        }

                        int colorPageCount;
                        try
                        {
                            // From here monoPageCount serves as the combined running total. For
                            // example, mono 120 plus color 30 gives 150 for the ALL element.
                            colorPageCount = queryPaperSizeCount(color, colorArray[sumLoop][KPaperSimplexCount],
                                                 ApplianceDefs.kSIMPLEXCOUNT_ELEMENT,
                                                 colorArray[sumLoop] + " kPAPER_SIMPLEX_COUNT");
                            AddTextInfo(color, ApplianceDefs.kSIMPLEXUNIT_ELEMENT, unit);
                            // A negative color reading is stored in the color element but left out
                            // of the sum.
                            if (colorPageCount >= 0)
                            {
                                monoPageCount = monoPageCount + colorPageCount;
                            }
                            foundSimplex = true;
                        }
                        catch (EapMpsBillingDeviceQueryUnsupportedOidException)
                        {
                            //no counter for this, record this fact then move on
                        }

                        // The combined element gets the summed simplex count and the shared mono
                        // unit only if at least one of the two counters answered.
                        if (foundSimplex)
                        {
                            AddTextInfo(countsElement, ApplianceDefs.kSIMPLEXCOUNT_ELEMENT, Convert.ToString(monoPageCount));
                            AddTextInfo(countsElement, ApplianceDefs.kSIMPLEXUNIT_ELEMENT, unit);
                        }

                        /* To report page counts of combined duplex counters for Mono and Color */
                        //Get the page units
                        try
                        {
                            // The duplex pass needs the mono duplex count and unit plus the color
                            // duplex count. When any of them is null, the whole duplex part is
                            // skipped silently.
                            if (monoArray[sumLoop][KPaperDuplexCount] != null && monoArray[sumLoop][KPaperDuplexUnit] != null && colorArray[sumLoop][KPaperDuplexCount] != null)
                            {
                                // The debug tag here is just the row array's ToString. An
                                // unsupported unit is caught by the catch right after this block,
                                // not by the outermost one.
                                var duplexUnit = QueryFloatObject(monoArray[sumLoop][KPaperDuplexUnit], false, monoArray[sumLoop].ToString());
                                // Counts are halved and units doubled when impression-based
                                // counting is on. For example, 100 impressions at unit 0.5 become
                                // 50 sheets at unit 1, so count times unit stays 50.
                                if (ImpressionBasedDuplexCountsAreEnabled())
                                {
                                    // Parsed with the invariant culture. A non-numeric unit throws
                                    // FormatException, which none of the surrounding catches
                                    // handle, so it leaves the method.
                                    float metricForPaperSize = float.Parse(duplexUnit, CultureInfo.InvariantCulture);
                                    metricForPaperSize = metricForPaperSize * 2;
                                    duplexUnit = metricForPaperSize.ToString(CultureInfo.InvariantCulture);
                                }
                                try
                                {
                                    // The duplex pass reuses monoPageCount and restarts it from
                                    // the mono duplex value, since the simplex total was already
                                    // written above.
                                    monoPageCount = queryPaperSizeCount(monochrome, monoArray[sumLoop][KPaperDuplexCount],
                                                         ApplianceDefs.kDUPLEXCOUNT_ELEMENT,
                                                         monoArray[sumLoop] + " kPAPER_DUPLEX_COUNT");
                                    // The possibly doubled duplex unit is added next to the
                                    // possibly halved mono duplex count.
                                    AddTextInfo(monochrome, ApplianceDefs.kDUPLEXUNIT_ELEMENT, duplexUnit);
                                    if (monoPageCount < 0)
                                    {
                                        monoPageCount = 0;
                                    }
                                    foundDuplex = true;
                                }
                                catch (EapMpsBillingDeviceQueryUnsupportedOidException)
                                {
                                    // An unsupported mono duplex counter contributes 0 to the
                                    // duplex sum.
                                    monoPageCount = 0;
                                    //no counter for this, record this fact then move on
                                }

                                try
                                {
                                    // colorPageCount is reassigned here; its simplex value is no
                                    // longer needed.
                                    colorPageCount = queryPaperSizeCount(color, colorArray[sumLoop][KPaperDuplexCount],
                                                         ApplianceDefs.kDUPLEXCOUNT_ELEMENT,
                                                         colorArray[sumLoop] + " kPAPER_DUPLEX_COUNT");
                                    AddTextInfo(color, ApplianceDefs.kDUPLEXUNIT_ELEMENT, duplexUnit);
                                    if (colorPageCount >= 0)
                                    {
                                        monoPageCount = monoPageCount + colorPageCount;
                                    }
                                    foundDuplex = true;
                                }
                                catch (EapMpsBillingDeviceQueryUnsupportedOidException)
                                {
                                    //no counter for this, record this fact then move on
                                }

                                // The combined duplex element is written only if at least one of
                                // the mono or color duplex counters answered.
                                if (foundDuplex)
                                {
                                    AddTextInfo(countsElement, ApplianceDefs.kDUPLEXCOUNT_ELEMENT, Convert.ToString(monoPageCount));
                                    AddTextInfo(countsElement, ApplianceDefs.kDUPLEXUNIT_ELEMENT, duplexUnit);
                                }
                            }
                        }
                        catch (EapMpsBillingDeviceQueryUnsupportedOidException)
                        {
                            //ignore count missing
                        }
                    }
                }
                catch (EapMpsBillingDeviceQueryUnsupportedOidException)
                {
                    // no paper size page counts for microsoft XPS driver so handle
                    // on its own to populate monochrome and color paper sizes with combo paper sizes
                }

                // Both flags are plain booleans, so the non-short-circuit | gives the same result
                // as ||. All three elements are appended even if one of mono or color has only its
                // paper attribute.
                if (foundSimplex | foundDuplex)
                {
                    root.addElement(countsElement);
                    root.addElement(monochrome);
                    root.addElement(color);
                }
            }
        }

        /// <summary>
        /// Query the total page counts per paper size for SUM counts.
        /// </summary>
        /// <param name="oidTotalCount">OID of the object containing the total count to query</param>
        /// <param name="retryUnsupportedOid"></param>
        /// <param name="debugInfo">Error message tag</param>
        /// <returns>total page count per paper size</returns>
        protected internal virtual float queryTotalPaperSizeCount(string oidTotalCount, bool retryUnsupportedOid, string debugInfo)
        {
            // Parses the float reply with the invariant culture and forwards retryUnsupportedOid
            // to QueryFloatObject unchanged. Query and format exceptions propagate to the caller.
            float count =
                float.Parse(QueryFloatObject(oidTotalCount, retryUnsupportedOid, debugInfo), CultureInfo.InvariantCulture);
            // Negative readings are clamped, so -1 is returned as 0; callers can rely on a result
            // of at least 0.
            if (count < 0)
            {
                count = 0;
            }

            return count;
        }

        /// <summary>
        /// Query the page count per paper size (Simplex or Duplex OID counts) given the Paper Size metric OID 
        /// and the Simplex or Duplex counts OIDs, and add the data to the <b>TrackedInfo</b> instance.
        /// </summary>
        /// <param name="pageCounts"><b>TrackedInfo</b> instance to contain the data just captured</param>
        /// <param name="oidToQuery">OID of the Simplex or Duplex object to query</param>
        /// <param name="countType">A valid count element, Simplex or Duplex to use as an element in the crum_xml schema.</param>
        /// <param name="debugInfo">Error message tag</param>
        protected internal virtual int queryPaperSizeCount(TrackedInfo pageCounts, string oidToQuery, string countType, string debugInfo)
        {
            // Parsed with the invariant culture. An unsupported OID or a non-numeric reply
            // propagates, which is how callers detect a missing counter.
            var count = Int32.Parse(QueryIntegerObject(oidToQuery, false, debugInfo), CultureInfo.InvariantCulture);

            // Only the duplex element name triggers the halving; simplex counts pass through
            // unchanged.
            if (countType.Equals(ApplianceDefs.kDUPLEXCOUNT_ELEMENT))
            {
                if (ImpressionBasedDuplexCountsAreEnabled())
                {
                    // Integer halving, so an odd count such as 7 becomes 3.
                    count = count / 2;
                }
            }

            // The written text and the returned number are always the same possibly halved value.
            // Negatives are written unchanged, and any clamping is left to the caller.
            AddTextInfo(pageCounts, countType, count.ToString(CultureInfo.InvariantCulture));
            return count;
        }

        /// <summary>
        /// Query the unit per paper size (Simplex or Duplex OID) given the Paper Size metric OID 
        /// and the Simplex or Duplex counts OIDs, and add the data to the <b>TrackedInfo</b> instance.
        /// </summary>
        /// <param name="pageCounts"><b>TrackedInfo</b> instance to contain the data just captured</param>
        /// <param name="oidToQuery">OID of the Simplex or Duplex object to query</param>
        /// <param name="countType">A valid count element, Simplex or Duplex, to use as an element in the crum_xml schema.</param>
        /// <param name="debugInfo">Error message tag</param>
        protected internal virtual void queryPaperSizeUnits(TrackedInfo pageCounts, string oidToQuery, string countType, string debugInfo)
        {
            // Stores the unit under countType and doubles it for the duplex unit element when
            // impression-based counting is on. An unsupported OID is only logged, so callers never
            // see it. Other query exceptions and format errors propagate.
            try
            {
                // The unit text is stored as returned unless it needs doubling.
                var paperSizeUnit = QueryFloatObject(oidToQuery, false, debugInfo);
                if (countType.Equals(ApplianceDefs.kDUPLEXUNIT_ELEMENT))
                {
                    if (ImpressionBasedDuplexCountsAreEnabled())
                    {
                        // Doubling parses and re-renders with the invariant culture, so "0.75"
                        // becomes "1.5".
                        paperSizeUnit = (float.Parse(paperSizeUnit, CultureInfo.InvariantCulture) * 2).ToString(CultureInfo.InvariantCulture);
                    }
                }
                AddTextInfo(pageCounts, countType, paperSizeUnit);
            }
            catch (EapMpsBillingDeviceQueryUnsupportedOidException ex)
            {
                // Address may be null, so the host is read with the null-conditional operator and
                // logged as empty in that case.
                EapLog.EapMpsBillingLog.Verbose("src=SolvoZo, method=queryPaperSizeUnits, address=" + Address?.HostAddress +
                    ", message=Unsupported OID, oid=" + oidToQuery + ", exception=" + ex.Message);
            }
        }

        #endregion

        #region Specific Paper Size Page Counts - HP Standards

        /// <summary>
        /// Query HP DeskJet devices total page counts.
        /// Note that the caller must ensure KOID_DESKJET_TOTAL_PAGE_COUNT is good before calling this method.
        /// Since'IF' model-based selection logic of printer templates was traversing through using the same loop
        /// exited on the first occurrence of a valid OID (OID list ordering based) for queried data. This was wrong,
        /// since DeskJet device supports KOID_DESKJET_TOTAL_PAGE_COUNT and KOID_FLATBED_SCAN but this method
        /// would execute before probing KOID_FLATBED_SCAN - it never got the relevant Flat Bed scan count in the
        /// first place. This resulted in discrepants totals missing his or her count. Therefore, the
        /// collectPageCounts method was refactored to ensure all counter data is collected, mandating logic to
        /// probe uniquely for OIDs before calling this method.
        /// </summary>
        /// <param name="pageCounts"><b>TrackedInfo</b> instance to contain the data just captured</param>
        protected internal virtual void queryDeskJetPageCount(TrackedInfo pageCounts)
        {
            // Adds the total as the page count element tagged with the page-count source. Query
            // exceptions are not caught, so the caller must have confirmed the OID beforehand, as
            // the summary notes.
            AddTextInfo(pageCounts, ApplianceDefs.kTOTALPAGECOUNT_ELEMENT,
                QueryIntegerObject(SnmpDefs.kOID_DESKJET_TOTAL_PAGE_COUNT,
                    "kOID_DESKJET_TOTAL_PAGE_COUNT")).setAttribute(ApplianceDefs.kPAGECOUNTSOURCE_ATTRIBUTE,
                ApplianceDefs.kATTR_PAGECOUNT);
        }

        /// <summary>
        /// Sums the mono per-size counters over the fixed list of 25 OIDs below. Each OID is
        /// optional, and any exception for one of them, including a parse failure, just skips it.
        /// The method returns the sum, or -1 when no OID answered.
        /// </summary>
        protected internal virtual int queryMonoDimplexPageCounts(TrackedInfo pageElement)
        {
            // Rebuilt on every call; the order has no effect on the sum.
            string[] monoDimplexOids = {
                                  SnmpDefs.kOID_LETTER_MONO_DIMPLEX_COUNT
                                  , SnmpDefs.kOID_LETTER_R_MONO_DIMPLEX_COUNT
                                  , SnmpDefs.kOID_LEGAL_MONO_DIMPLEX_COUNT
                                  , SnmpDefs.kOID_A4_MONO_DIMPLEX_COUNT
                                  , SnmpDefs.kOID_A4_R_MONO_DIMPLEX_COUNT
                                  , SnmpDefs.kOID_A3_MONO_DIMPLEX_COUNT
                                  , SnmpDefs.kOID_EXEC_MONO_DIMPLEX_COUNT
                                  , SnmpDefs.kOID_11X17_MONO_DIMPLEX_COUNT
                                  , SnmpDefs.kOID_16K_MONO_DIMPLEX_COUNT
                                  , SnmpDefs.kOID_JEXEC_MONO_DIMPLEX_COUNT
                                  , SnmpDefs.kOID_8K_MONO_DIMPLEX_COUNT
                                  , SnmpDefs.kOID_A5_MONO_DIMPLEX_COUNT
                                  , SnmpDefs.kOID_JISB5_MONO_DIMPLEX_COUNT
                                  , SnmpDefs.kOID_ISOB5_MONO_DIMPLEX_COUNT
                                  , SnmpDefs.kOID_85X13_MONO_DIMPLEX_COUNT
                                  , SnmpDefs.kOID_55X85_MONO_DIMPLEX_COUNT
                                  , SnmpDefs.kOID_JISB4_MONO_DIMPLEX_COUNT
                                  , SnmpDefs.kOID_CUSTOM_MONO_DIMPLEX_COUNT
                                  , SnmpDefs.kOID_ISORA3_MONO_DIMPLEX_COUNT
                                  , SnmpDefs.kOID_ISO_SRA3_MONO_DIMPLEX_COUNT
                                  , SnmpDefs.kOID_TABLOID_EXTRA_MONO_DIMPLEX_COUNT
                                  , SnmpDefs.kOID_8K_270X390_MONO_DIMPLEX_COUNT
                                  , SnmpDefs.kOID_8K_260X368_MONO_DIMPLEX_COUNT
                                  , SnmpDefs.kOID_16K_195X270_MONO_DIMPLEX_COUNT
                                  , SnmpDefs.kOID_16K_184X260_MONO_DIMPLEX_COUNT
                                };
            // The sum starts at 0 and only grows through OIDs that answered and parsed.
            int totalDimplexCount = 0;
            bool anyGoodOid = false;

            // Every OID is queried even after a failure, so one unsupported size does not hide the
            // others.
            foreach (string oid in monoDimplexOids)
            {
                try
                {
                    // The OID doubles as the debug tag, and retry is off. Both catch blocks below
                    // discard the error silently.
                    var count = Int32.Parse(QueryIntegerObject(oid, false, oid), CultureInfo.InvariantCulture);
                    totalDimplexCount = totalDimplexCount + count;
                    anyGoodOid = true;
                }
                catch (EapMpsBillingDeviceQueryUnsupportedOidException)
                {
                }
                catch (Exception)
                {
                }
            }

            // With answers 10 and 5 from two OIDs, "15" is written under the total dimplex element
            // and 15 is returned. If nothing answered, or the sum is negative, nothing is written.
            if (anyGoodOid && (totalDimplexCount >= 0))
            {
                AddTextInfo(pageElement, ApplianceDefs.kTOTALDIMPLEXCOUNT_ELEMENT, Convert.ToString(totalDimplexCount));
            }
            else
            {
                // -1 is the sentinel callers receive when no usable total exists.
                totalDimplexCount = -1;
            }
            return totalDimplexCount;
        }

        /// <summary>
        /// Color counterpart of queryMonoDimplexPageCounts over the same 25 sizes. Unlike the mono
        /// version, it catches only unsupported-OID exceptions, so a parse failure or other query
        /// exception ends the method and propagates.
        /// </summary>
        protected internal virtual int queryColorDimplexPageCounts(TrackedInfo pageElement)
        {
            string[] colorDimplexOids = {
                                  SnmpDefs.kOID_LETTER_COLOR_DIMPLEX_COUNT
                                  , SnmpDefs.kOID_LETTER_R_COLOR_DIMPLEX_COUNT
                                  , SnmpDefs.kOID_LEGAL_COLOR_DIMPLEX_COUNT
                                  , SnmpDefs.kOID_A4_COLOR_DIMPLEX_COUNT
                                  , SnmpDefs.kOID_A4_R_COLOR_DIMPLEX_COUNT
                                  , SnmpDefs.kOID_A3_COLOR_DIMPLEX_COUNT
                                  , SnmpDefs.kOID_EXEC_COLOR_DIMPLEX_COUNT
                                  , SnmpDefs.kOID_11X17_COLOR_DIMPLEX_COUNT
                                  , SnmpDefs.kOID_16K_COLOR_DIMPLEX_COUNT
                                  , SnmpDefs.kOID_JEXEC_COLOR_DIMPLEX_COUNT
                                  , SnmpDefs.kOID_8K_COLOR_DIMPLEX_COUNT
                                  , SnmpDefs.kOID_A5_COLOR_DIMPLEX_COUNT
                                  , SnmpDefs.kOID_JISB5_COLOR_DIMPLEX_COUNT
                                  , SnmpDefs.kOID_ISOB5_COLOR_DIMPLEX_COUNT
                                  , SnmpDefs.kOID_85X13_COLOR_DIMPLEX_COUNT
                                  , SnmpDefs.kOID_55X85_COLOR_DIMPLEX_COUNT
                                  , SnmpDefs.kOID_JISB4_COLOR_DIMPLEX_COUNT
                                  , SnmpDefs.kOID_CUSTOM_COLOR_DIMPLEX_COUNT
                                  , SnmpDefs.kOID_ISORA3_COLOR_DIMPLEX_COUNT
                                  , SnmpDefs.kOID_ISO_SRA3_COLOR_DIMPLEX_COUNT
                                  , SnmpDefs.kOID_TABLOID_EXTRA_COLOR_DIMPLEX_COUNT
                                  , SnmpDefs.kOID_8K_270X390_COLOR_DIMPLEX_COUNT
                                  , SnmpDefs.kOID_8K_260X368_COLOR_DIMPLEX_COUNT
                                  , SnmpDefs.kOID_16K_195X270_COLOR_DIMPLEX_COUNT
                                  , SnmpDefs.kOID_16K_184X260_COLOR_DIMPLEX_COUNT
                                };
            int totalDimplexCount = 0;
            bool anyGoodOid = false;

            foreach (string oid in colorDimplexOids)
            {
                try
                {
                    // A FormatException or a general query exception from this line is not caught
                    // in this method.
                    var count = Int32.Parse(QueryIntegerObject(oid, false, oid), CultureInfo.InvariantCulture);
                    totalDimplexCount = totalDimplexCount + count;
                    anyGoodOid = true;
                }
                catch (EapMpsBillingDeviceQueryUnsupportedOidException)
                {
                }
            }

            // Same rule as the mono version: writes and returns the sum when something answered,
            // otherwise returns -1 without writing.
            if (anyGoodOid && (totalDimplexCount >= 0))
            {
                AddTextInfo(pageElement, ApplianceDefs.kTOTALDIMPLEXCOUNT_ELEMENT, Convert.ToString(totalDimplexCount));
            }
            else
            {
                totalDimplexCount = -1;
            }
            return totalDimplexCount;
        }

        /// <summary>
        /// Adds the two values exactly as passed, with no sentinel check. A -1 returned by the
        /// query helpers above therefore enters the sum: -1 and 40 give 39.
        /// </summary>
        protected internal virtual void addTotalDimplexPageCounts(TrackedInfo pageElement, int monoCount, int colorCount)
        {
            string totalDimplexCount = Convert.ToString(monoCount + colorCount);
            AddTextInfo(pageElement, ApplianceDefs.kTOTALDIMPLEXCOUNT_ELEMENT, totalDimplexCount);
        }

        #endregion

        #region Specific Non-Paper Size Page Counts - HP Standards

        /// <summary>
        /// Query the letter-size equivalent page count MIB variable, and add the data to the <b>TrackedInfo</b> instance.
        /// </summary>
        /// <param name="pageCounts"><b>TrackedInfo</b> instance to contain the data just captured</param>
        /// <param name="oidToQuery">OID of the object to query</param>
        /// <param name="debugInfo">Error message tag</param>
        protected internal virtual void queryLetterSizeEquivalenceCount(TrackedInfo pageCounts, string oidToQuery, string debugInfo)
        {
            // Integer query, but tagged with the image-count source rather than the page-count
            // source. Exceptions propagate.
            AddTextInfo(pageCounts, ApplianceDefs.kTOTALPAGECOUNT_ELEMENT,
                        QueryIntegerObject(oidToQuery, debugInfo)).setAttribute(ApplianceDefs.kPAGECOUNTSOURCE_ATTRIBUTE,
                                                                               ApplianceDefs.kATTR_IMAGECOUNT);
        }

        /// <summary>
        /// Combines two optional scan counters into one SCAN/ALL/TOTAL element. Each counter
        /// defaults to "0" when its OID is unsupported. The element is skipped only when both are
        /// unsupported; other exceptions propagate.
        /// </summary>
        protected internal virtual void queryMopyScanCounts(Pile root)
        {
            bool flatbedNoPageCount = false;
            bool adfNoPageCount = false;
            String flatbedCount="0";
            String adfCount="0";

            // The "0" defaults let the sum below treat a missing counter as zero without special
            // cases.
            try
            {
                flatbedCount = QueryIntegerObject(SnmpDefs.kOID_FLATBED_SCAN, "kOID_FLATBED_SCAN");
            }
            catch (EapMpsBillingDeviceQueryUnsupportedOidException)
            {
                flatbedNoPageCount = true;
            }

            try
            {
                adfCount = QueryIntegerObject(SnmpDefs.kOID_ADF_SCAN, "kOID_ADF_SCAN");
            }
            catch (EapMpsBillingDeviceQueryUnsupportedOidException)
            {
                adfNoPageCount = true;
            }

            // Non-short-circuit & on two plain booleans behaves like &&. Both flags already hold
            // their final values.
            if (flatbedNoPageCount & adfNoPageCount)
            {
                return; // can't collect any scan page counts, return without adding to crum data
            }

            // For example, flatbed unsupported and ADF 250 give 250. Non-numeric replies throw
            // FormatException, which is not caught.
            int adfScanCount = Int32.Parse(adfCount, CultureInfo.InvariantCulture) +
                               Int32.Parse(flatbedCount, CultureInfo.InvariantCulture);


            // The element is created only after at least one counter answered, so the pile is
            // never given an empty scan element.
            TrackedInfo pageCounts = CreatePageCounts(ApplianceDefs.kATTR_SCAN,
                                                                       ApplianceDefs.kATTR_ALL,
                                                                       ApplianceDefs.kATTR_TOTAL);
            AddTextInfo(pageCounts, ApplianceDefs.kTOTALPAGECOUNT_ELEMENT, Convert.ToString(adfScanCount));
            root.addElement(pageCounts);
        }
        /// <summary>
        /// Single optional counter. When it is unsupported, nothing is added; otherwise the raw
        /// reply text becomes the total of a SCAN/ALL/TOCOPY element.
        /// </summary>
        protected internal virtual void queryCopyJobScanCount(Pile root)
        {
            string copyjobScanCount;

            try
            {
                copyjobScanCount = QueryIntegerObject(SnmpDefs.kOID_COPY_JOB_SCAN_COUNT, "kOID_COPY_JOB_SCAN_COUNT");
            }
            catch (EapMpsBillingDeviceQueryUnsupportedOidException)
            {
                // Returning here before CreatePageCounts keeps the pile free of an element without
                // a value.
                return; // can't collect any scan page counts, return without adding to crum data
            }

            // No parse happens on this path, so the reply text is stored as returned.
            TrackedInfo pageCounts = CreatePageCounts(ApplianceDefs.kATTR_SCAN,
                                                      ApplianceDefs.kATTR_ALL,
                                                      ApplianceDefs.kATTR_TOCOPY);
            AddTextInfo(pageCounts, ApplianceDefs.kTOTALPAGECOUNT_ELEMENT, copyjobScanCount);
            root.addElement(pageCounts);
        }

        /// <summary>
        /// Query the copier total copy page count MIB variable, and add the data to the <b>TrackedInfo</b> instance.
        /// </summary>
        /// <param name="root"><b>Pile</b> instance containing all the trackedInfo information</param>
        protected internal virtual void queryTotalCopyPrintedCount(Pile root)
        {
            // The element is created before the query, but it is appended only if the query
            // succeeds. Unsupported and other query exceptions reach the caller.
            TrackedInfo pageCounts = CreatePageCounts(ApplianceDefs.kATTR_COPY,
                                                       ApplianceDefs.kATTR_ALL,
                                                       ApplianceDefs.kATTR_TOTAL);
            // The reply text is stored unparsed as the COPY/ALL/TOTAL total.
            AddTextInfo(pageCounts, ApplianceDefs.kTOTALPAGECOUNT_ELEMENT,
                        QueryIntegerObject(SnmpDefs.kOID_TOTAL_COPY_COUNT, "kOID_TOTAL_COPY_COUNT"));
            root.addElement(pageCounts);
        }
        /// <summary>
        /// Same shape as queryTotalCopyPrintedCount, using the send-job counter and the
        /// DIGITAL_SEND usage attribute. Query exceptions propagate.
        /// </summary>
        protected internal virtual void queryDigitalSendCount(Pile root)
        {
            TrackedInfo pageCounts = CreatePageCounts(ApplianceDefs.kATTR_DIGITAL_SEND,
                                                       ApplianceDefs.kATTR_ALL,
                                                       ApplianceDefs.kATTR_TOTAL);
                AddTextInfo(pageCounts, ApplianceDefs.kTOTALPAGECOUNT_ELEMENT,
                            QueryIntegerObject(SnmpDefs.kOID_TOTAL_SEND_JOB_COUNT, "kOID_TOTAL_SEND_JOB_COUNT"));
            root.addElement(pageCounts);
        }

        /// <summary>
        /// Same two-counter pattern as queryMopyScanCounts, but with the scanner flatbed and ADF
        /// OIDs. It produces an element with the same SCAN/ALL/TOTAL attributes, so calling both
        /// methods on one pile would append two such elements.
        /// </summary>
        protected internal virtual void queryScannerCounts(Pile root)
        {
            bool flatbedNoPageCount = false;
            bool adfNoPageCount = false;
            String flatbedCount = "0";
            String adfCount = "0";

            try
            {
                flatbedCount = QueryIntegerObject(SnmpDefs.kOID_SCANNER_FLATBED_PAGE_COUNT, "kOID_SCANNER_FLATBED_PAGE_COUNT");
            }
            catch (EapMpsBillingDeviceQueryUnsupportedOidException)
            {
                flatbedNoPageCount = true;
            }

            try
            {
                adfCount = QueryIntegerObject(SnmpDefs.kOID_SCANNER_ADF_PAGE_COUNT, "kOID_SCANNER_ADF_PAGE_COUNT");
            }
            catch (EapMpsBillingDeviceQueryUnsupportedOidException)
            {
                adfNoPageCount = true;
            }

            // Only the case where both counters are missing ends the method early; a single
            // missing counter counts as 0.
            if (flatbedNoPageCount & adfNoPageCount)
            {
                return; // can't collect any scan page counts, return without adding to crum data
            }

            int adfScanCount = Int32.Parse(adfCount, CultureInfo.InvariantCulture) +
                               Int32.Parse(flatbedCount, CultureInfo.InvariantCulture);


            // The summed value is written through Convert.ToString, which uses the current
            // culture; for an int that is plain digits.
            TrackedInfo pageCounts = CreatePageCounts(ApplianceDefs.kATTR_SCAN,
                                                                       ApplianceDefs.kATTR_ALL,
                                                                       ApplianceDefs.kATTR_TOTAL);
            AddTextInfo(pageCounts, ApplianceDefs.kTOTALPAGECOUNT_ELEMENT, Convert.ToString(adfScanCount));
            root.addElement(pageCounts);
        }

        /// <summary>
        /// Query the copier total print and copy page count MIB variable, and add the data to the <b>TrackedInfo</b> instance.
        /// </summary>
        /// <param name="root"><b>Pile</b> instance containing all the trackedInfo information</param>
        protected internal virtual void queryCopierCount(Pile root)
        {
            // Copier print counter stored unparsed as COPY/ALL/TOTAL. Unlike queryAllCopierCount,
            // this adds no color or mono split.
            TrackedInfo pageCounts = CreatePageCounts(ApplianceDefs.kATTR_COPY,
                                                       ApplianceDefs.kATTR_ALL,
                                                       ApplianceDefs.kATTR_TOTAL);
            AddTextInfo(pageCounts, ApplianceDefs.kTOTALPAGECOUNT_ELEMENT,
                        QueryIntegerObject(SnmpDefs.kOID_COPIER_PRINT_PAGE_COUNT, "kOID_COPIER_PRINT_PAGE_COUNT"));
            root.addElement(pageCounts);
        }

        /// <summary>
        /// Query all copier page counts MIB variables, and add the data to the <b>TrackedInfo</b> instance.
        /// </summary>
        /// <param name="root"><b>Pile</b> instance containing all the trackedInfo information</param>
        protected internal virtual void queryAllCopierCount(Pile root)
        {
            // Treats the copier print counter as the mono figure and adds the separate color
            // counter. Both queries happen before any element is built, so a failure in either
            // adds nothing. Parsing has no culture argument.
            int monoCount =
                Int32.Parse(QueryIntegerObject(SnmpDefs.kOID_COPIER_PRINT_PAGE_COUNT,
                    "kOID_COPIER_PRINT_PAGE_COUNT"));
            int colorCount =
                Int32.Parse(QueryIntegerObject(SnmpDefs.kOID_COPIER_PRINT_COLOR_PAGE_COUNT,
                    "kOID_COPIER_PRINT_COLOR_PAGE_COUNT"));
            // For example, mono 800 and color 200 give a total of 1000.
            int totalCount = colorCount + monoCount;

            // Three elements are appended in the order ALL, COLOR, MONOCHROME, all with the COPY
            // usage and the TOTAL attribute.
            TrackedInfo pageCounts = CreatePageCounts(ApplianceDefs.kATTR_COPY,
                                                               ApplianceDefs.kATTR_ALL,
                                                               ApplianceDefs.kATTR_TOTAL);
            AddTextInfo(pageCounts, ApplianceDefs.kTOTALPAGECOUNT_ELEMENT, Convert.ToString(totalCount));
            root.addElement(pageCounts);

            TrackedInfo colorCounts = CreatePageCounts(ApplianceDefs.kATTR_COPY,
                                         ApplianceDefs.kATTR_COLOR,
                                         ApplianceDefs.kATTR_TOTAL);
            AddTextInfo(colorCounts, ApplianceDefs.kTOTALPAGECOUNT_ELEMENT, Convert.ToString(colorCount));
            root.addElement(colorCounts);

            TrackedInfo monoCounts = CreatePageCounts(ApplianceDefs.kATTR_COPY,
                                         ApplianceDefs.kATTR_MONOCHROME,
                                         ApplianceDefs.kATTR_TOTAL);
            AddTextInfo(monoCounts, ApplianceDefs.kTOTALPAGECOUNT_ELEMENT, Convert.ToString(monoCount));
            root.addElement(monoCounts);
        }

        /// <summary>
        /// Query the total copier scan page count MIB variable, and add the data to the <b>TrackedInfo</b> instance.
        /// </summary>
        /// <param name="root"><b>Pile</b> instance containing all the trackedInfo information</param>
        protected internal virtual void queryCopyScanCounts(Pile root)
        {
            // Copier flatbed plus copier ADF counts, each optional with a "0" default. The result
            // is a SCAN/ALL/TOCOPY element; nothing is added when both OIDs are unsupported.
            bool flatbedNoPageCount = false;
            bool adfNoPageCount = false;
            String flatbedCount = "0";
            String adfCount = "0";

            try
            {
                flatbedCount = QueryIntegerObject(SnmpDefs.kOID_COPIER_FLATBED_PAGE_COUNT,
                    "kOID_COPIER_FLATBED_PAGE_COUNT");
            }
            catch (EapMpsBillingDeviceQueryUnsupportedOidException)
            {
                flatbedNoPageCount = true;
            }

            try
            {
                adfCount = QueryIntegerObject(SnmpDefs.kOID_COPIER_ADF_PAGE_COUNT, "kOID_COPIER_ADF_PAGE_COUNT");
            }
            catch (EapMpsBillingDeviceQueryUnsupportedOidException)
            {
                adfNoPageCount = true;
            }

            // Only both counters missing suppresses the element, as in the other scan helpers.
            if (flatbedNoPageCount & adfNoPageCount)
            {
                return; // can't collect any scan page counts, return without adding to crum data
            }
       
            int adfScanCount = Int32.Parse(adfCount, CultureInfo.InvariantCulture) +
                Int32.Parse(flatbedCount, CultureInfo.InvariantCulture);


            // Uses the same TOCOPY attribute as queryCopyJobScanCount, but the value here comes
            // from the summed flatbed and ADF counters.
            TrackedInfo pageCounts = CreatePageCounts(ApplianceDefs.kATTR_SCAN,
                ApplianceDefs.kATTR_ALL,
                ApplianceDefs.kATTR_TOCOPY);
            AddTextInfo(pageCounts, ApplianceDefs.kTOTALPAGECOUNT_ELEMENT, Convert.ToString(adfScanCount));
            root.addElement(pageCounts);
        }

        /// <summary>
        /// Query the total file system scan page count MIB variable, and add the data to the <b>TrackedInfo</b> instance.
        /// </summary>
        /// <param name="root"><b>Pile</b> instance containing all the trackedInfo information</param>
        protected internal virtual void queryToFolderScanCounts(Pile root)
        {
            // Scan-to-folder total from the scan flatbed and scan ADF counters. Each is optional,
            // with a "0" default, and the element is skipped only when both are unsupported.
            bool flatbedNoPageCount = false;
            bool adfNoPageCount = false;
            String flatbedCount = "0";
            String adfCount = "0";

            try
            {
                flatbedCount = QueryIntegerObject(SnmpDefs.kOID_SCAN_FLATBED_PAGE_COUNT,
                    "kOID_SCAN_FLATBED_PAGE_COUNT");
            }
            catch (EapMpsBillingDeviceQueryUnsupportedOidException)
            {
                flatbedNoPageCount = true;
            }

            try
            {
                adfCount = QueryIntegerObject(SnmpDefs.kOID_SCAN_ADF_PAGE_COUNT, "kOID_SCAN_ADF_PAGE_COUNT");
            }
            catch (EapMpsBillingDeviceQueryUnsupportedOidException)
            {
                adfNoPageCount = true;
            }

            // Same gate as the other two-counter helpers; a single answer is enough to write an
            // element.
            if (flatbedNoPageCount & adfNoPageCount)
            {
                return; // can't collect any scan page counts, return without adding to crum data
            }

            int adfScanCount = Int32.Parse(adfCount, CultureInfo.InvariantCulture) +
                Int32.Parse(flatbedCount, CultureInfo.InvariantCulture);


            // Tagged TOFOLDER; queryAllInOneCounts also reports the scan ADF counter under this
            // attribute.
            TrackedInfo pageCounts = CreatePageCounts(ApplianceDefs.kATTR_SCAN,
                ApplianceDefs.kATTR_ALL,
                ApplianceDefs.kATTR_TOFOLDER);
            AddTextInfo(pageCounts, ApplianceDefs.kTOTALPAGECOUNT_ELEMENT, Convert.ToString(adfScanCount));
            root.addElement(pageCounts);
        }

        /// <summary>
        /// Query the Fax In page count MIB variable, and add the data to the <b>TrackedInfo</b> instance.
        /// </summary>
        /// <param name="root"><b>Pile</b> instance containing all the trackedInfo information</param>
        protected internal virtual void queryInFaxCounts(Pile root)
        {
            // Received-fax total from the print and upload counters. Each is optional with a "0"
            // default, and nothing is added when both are unsupported. A FAXREC/ALL/TOTAL element
            // is produced.
            bool printNoPageCount = false;
            bool uploadNoPageCount = false;
            String printCount = "0";
            String uploadCount = "0";
            string faxCount;

            try
            {
                printCount = QueryIntegerObject(SnmpDefs.kOID_FAX_PRINT_PAGE_COUNT, "kOID_FAX_PRINT_PAGE_COUNT");
            }
            catch (EapMpsBillingDeviceQueryUnsupportedOidException)
            {
                printNoPageCount = true;
            }

            try
            {
                uploadCount = QueryIntegerObject(SnmpDefs.kOID_FAX_UPLOAD_PAGE_COUNT, "kOID_FAX_UPLOAD_PAGE_COUNT");
            }
            catch (EapMpsBillingDeviceQueryUnsupportedOidException)
            {
                uploadNoPageCount = true;
            }

            // Both counters missing is the only case that returns without an element.
            if (printNoPageCount & uploadNoPageCount)
            {
                return; // can't collect any scan page counts, return without adding to crum data
            }

            // Both values are parsed with the invariant culture and then summed. For example,
            // print 12 and upload 3 give "15".
            faxCount = Convert.ToString(Int32.Parse(printCount, CultureInfo.InvariantCulture) + Int32.Parse(uploadCount, CultureInfo.InvariantCulture));

            // Unlike the scan helpers, the usage attribute here is FAXREC.
            TrackedInfo pageCounts = CreatePageCounts(ApplianceDefs.kATTR_FAXREC,
                                                      ApplianceDefs.kATTR_ALL,
                                                      ApplianceDefs.kATTR_TOTAL);
            AddTextInfo(pageCounts, ApplianceDefs.kTOTALPAGECOUNT_ELEMENT, faxCount);
            root.addElement(pageCounts);
        }
        
        /// <summary>
        /// Outgoing fax scan total from three optional counters: ADF, download and flatbed. An
        /// unsupported counter counts as 0, and all three unsupported means no element. Parsing has
        /// no culture argument.
        /// </summary>
        protected internal virtual void queryOutFaxCounts(Pile root)
        {
            int adfScanCount;
            bool adfCountUnsupported = false;

            try
            {
                adfScanCount = Int32.Parse(QueryIntegerObject(SnmpDefs.kOID_FAX_ADF_SCAN_COUNT,
                    "kOID_FAX_ADF_SCAN_COUNT"));
            }
            catch (EapMpsBillingDeviceQueryUnsupportedOidException)
            {
                adfScanCount = 0;
                adfCountUnsupported = true;
            }

            int downloadCount;
            bool downloadCountUnsupported = false;
            try
            {
                downloadCount = Int32.Parse(QueryIntegerObject(SnmpDefs.kOID_FAX_DOWNLOAD_PAGE_COUNT,
                    "kOID_FAX_DOWNLOAD_PAGE_COUNT"));
            }
            catch (EapMpsBillingDeviceQueryUnsupportedOidException)
            {
                downloadCount = 0;
                downloadCountUnsupported = true;
            }

            int flatbedCount;
            bool flatbedCountUnsupported = false;
            try
            {
                flatbedCount = Int32.Parse(QueryIntegerObject(SnmpDefs.kOID_FAX_FLATBED_SCAN_COUNT,
                    "kOID_FAX_FLATBED_SCAN_COUNT"));
            }
            catch (EapMpsBillingDeviceQueryUnsupportedOidException)
            {
                flatbedCount = 0;
                flatbedCountUnsupported = true;
            }

            // Three booleans combined with non-short-circuit &, so the method returns only when
            // all three were unsupported.
            if (adfCountUnsupported & downloadCountUnsupported & flatbedCountUnsupported)
            {
                return; // can't collect any fax scan page counts, return without adding to crum data
            }

            // For example, ADF 10, download unsupported (0) and flatbed 5 give 15.
            int faxScanCount = adfScanCount + downloadCount + flatbedCount;

            // Written as SCAN/ALL/TOFAX, the same attributes that queryAllInOneCounts uses for its
            // derived fax figure.
            TrackedInfo pageCounts = CreatePageCounts(ApplianceDefs.kATTR_SCAN,
                                                      ApplianceDefs.kATTR_ALL,
                                                      ApplianceDefs.kATTR_TOFAX);
            AddTextInfo(pageCounts, ApplianceDefs.kTOTALPAGECOUNT_ELEMENT, Convert.ToString(faxScanCount));
            root.addElement(pageCounts);
        }
        /// <summary>
        /// Query the copier total copy scan, fax scan, send scan and filing scan page count MIB variables, 
        /// and add the data to the <b>TrackedInfo</b> instance.
        /// </summary>
        /// <param name="root"><b>Pile</b> instance containing all the trackedInfo information</param>
        protected internal virtual void queryAllInOneCounts(Pile root)
        {
            // All four counters are mandatory: any query exception propagates before any element
            // is added. The fax figure is not read from the device; it is derived below.
            var scanAdfCount =
                QueryIntegerObject(SnmpDefs.kOID_SCANNER_ADF_PAGE_COUNT, "kOID_SCANNER_ADF_PAGE_COUNT");
            var sendScanCount =
                QueryIntegerObject(SnmpDefs.kOID_SCAN_ADF_PAGE_COUNT, "kOID_SCAN_ADF_PAGE_COUNT");
            var copyScanCount =
                QueryIntegerObject(SnmpDefs.kOID_COPIER_ADF_PAGE_COUNT, "kOID_COPIER_ADF_PAGE_COUNT");
            var copyTotalCount =
                QueryIntegerObject(SnmpDefs.kOID_COPIER_PRINT_PAGE_COUNT, "kOID_COPIER_PRINT_PAGE_COUNT");

            //Leave these parses inline as they need to have values even if zero in the crum xml
            int scanAdfCountInt = Int32.Parse(scanAdfCount, CultureInfo.InvariantCulture);
            // These parses feed only the fax arithmetic; the stored elements use the raw reply
            // strings.
            int sendScanCountInt = Int32.Parse(sendScanCount, CultureInfo.InvariantCulture);
            int copyScanCountInt = Int32.Parse(copyScanCount, CultureInfo.InvariantCulture);

            //Fax counts are derived...
            int faxCount = scanAdfCountInt - sendScanCountInt - copyScanCountInt;
            // The derived fax count is the scanner ADF count minus send and copy scans. For
            // example, 500 - 120 - 300 gives 80, while 100 - 80 - 50 gives -30, which is clamped
            // to 0.
            faxCount = Math.Max(faxCount, 0); //ensure not negative

            // Five elements are appended in a fixed order: copy total, scan total, scan to fax,
            // scan to copy, scan to folder.
            TrackedInfo elementToAdd = CreatePageCounts(ApplianceDefs.kATTR_COPY,
                                                         ApplianceDefs.kATTR_ALL,
                                                         ApplianceDefs.kATTR_TOTAL);
            AddTextInfo(elementToAdd, ApplianceDefs.kTOTALPAGECOUNT_ELEMENT, copyTotalCount);
            root.addElement(elementToAdd);

            elementToAdd = CreatePageCounts(ApplianceDefs.kATTR_SCAN,
                                             ApplianceDefs.kATTR_ALL,
                                             ApplianceDefs.kATTR_TOTAL);
            AddTextInfo(elementToAdd, ApplianceDefs.kTOTALPAGECOUNT_ELEMENT, scanAdfCount);
            root.addElement(elementToAdd);

            elementToAdd = CreatePageCounts(ApplianceDefs.kATTR_SCAN,
                                             ApplianceDefs.kATTR_ALL,
                                             ApplianceDefs.kATTR_TOFAX);
            AddTextInfo(elementToAdd, ApplianceDefs.kTOTALPAGECOUNT_ELEMENT, Convert.ToString(faxCount));
            root.addElement(elementToAdd);

            elementToAdd = CreatePageCounts(ApplianceDefs.kATTR_SCAN,
                                             ApplianceDefs.kATTR_ALL,
                                             ApplianceDefs.kATTR_TOCOPY);
            AddTextInfo(elementToAdd, ApplianceDefs.kTOTALPAGECOUNT_ELEMENT, copyScanCount);
            root.addElement(elementToAdd);

            elementToAdd = CreatePageCounts(ApplianceDefs.kATTR_SCAN,
                                             ApplianceDefs.kATTR_ALL,
                                             ApplianceDefs.kATTR_TOFOLDER);
            AddTextInfo(elementToAdd, ApplianceDefs.kTOTALPAGECOUNT_ELEMENT, sendScanCount);
            root.addElement(elementToAdd);
        }

        #endregion

        #region Toner and Consumable Levels - HP Standards
        /// <summary>
        /// Query the MIB variable that represents the bi-state toner level, a value of 0 means out of toner, otherwise the toner level is fine.
        /// Add the data to the <b>TrackedInfo</b> instance.
        /// </summary>
        /// <param name="tonerInfoElement"><b>TrackedInfo</b> instance to contain the information captured</param>
        /// <param name="levelOidToQuery">OID of the object to query</param>
        protected internal virtual void queryBiStateTonerLevel(TrackedInfo tonerInfoElement, string levelOidToQuery)
        {
            // Maps a two-state level to an alert string: any nonzero value means OK and exactly 0
            // means EMPTY. Parsing has no culture argument. Query failures are logged at verbose
            // level and rethrown as EapMpsBillingNoDataAddedException.
            try
            {
                var level = Int32.Parse(QueryIntegerObject(levelOidToQuery, "BiStateTonerLevel"));
                string levelVal;
                // Negative values are also nonzero, so -1 reports OK here.
                if (level != 0)
                {
                    levelVal = SnmpDefs.kALERT_OK;
                }
                else
                {
                    levelVal = SnmpDefs.kALERT_EMPTY;
                }
                AddTextInfo(tonerInfoElement, ApplianceDefs.kTONERLEVEL_ELEMENT, levelVal);
            }
            catch (EapMpsBillingDeviceQueryUnsupportedOidException ex)
            {
                // The log line records the host and OID before the typed exception replaces the
                // original one.
                EapLog.EapMpsBillingLog.Verbose("src=SolvoZo, method=queryBiStateTonerLevel, address=" + Address?.HostAddress +
                    ",  message=Unsupported OID, oid=" + levelOidToQuery + ", exception=" + ex.Message);
                // The unsupported case puts the OID into the new exception's message, while the
                // general case below uses a fixed message.
                throw new EapMpsBillingNoDataAddedException("Unsupported OID " + levelOidToQuery);
            }
            catch (EapMpsBillingDeviceQueryException ex)
            {
                // Catches the remaining device query exceptions. A FormatException from the parse
                // is not handled here and escapes unchanged.
                EapLog.EapMpsBillingLog.Verbose("src=SolvoZo, method=queryBiStateTonerLevel, address=" + Address?.HostAddress +
                    ",  message=No data added, oid=" + levelOidToQuery + ", exception=" + ex.Message);
                throw new EapMpsBillingNoDataAddedException("No data added");
            }
        }

        /// <summary>
        /// Query the MIB variable that represents the HAWKS series MPS cartridge level, a value of 0 means out of toner, 
        /// -1 means the toner is empty and the printer automatically shutdown or is in low power.
        /// Add the data to the <b>TrackedInfo</b> instance.
        /// </summary>
        /// <param name="tonerInfoElement"><b>TrackedInfo</b> instance to contain the information captured</param>
        /// <param name="levelOidToQuery">OID of the object to query</param>
        protected internal virtual void queryHawksTonerLevel(TrackedInfo tonerInfoElement, string levelOidToQuery) 
        {
            // Three-way mapping: 0 gives LOW, -1 gives EMPTY, and any other value, including other
            // negatives such as -2, gives OK. Failures are logged and rethrown as
            // EapMpsBillingNoDataAddedException, as in queryBiStateTonerLevel.
            try 
            {
                int level = Int32.Parse(QueryIntegerObject(levelOidToQuery, "HawksTonerLevel"));
                string levelVal;
                // 0 is mapped to LOW here, whereas queryBiStateTonerLevel maps 0 to EMPTY.
                if (level == 0) 
                {
                    levelVal = SnmpDefs.kALERT_LOW;
                } 
                else if (-1 == level) 
                {
                    levelVal = SnmpDefs.kALERT_EMPTY;
                } 
                else 
                {
                    levelVal = SnmpDefs.kALERT_OK;
                }
                AddTextInfo(tonerInfoElement, ApplianceDefs.kTONERLEVEL_ELEMENT, levelVal);
            } 
            catch (EapMpsBillingDeviceQueryUnsupportedOidException ex) 
            {
                EapLog.EapMpsBillingLog.Verbose("src=SolvoZo, method=queryBiStateTonerLevel, address=" + Address?.HostAddress +
                    ",  message=Unsupported OID, oid=" + levelOidToQuery + ", exception=" + ex.Message);
                throw new EapMpsBillingNoDataAddedException("Unsupported OID " + levelOidToQuery);
            } 
            catch (EapMpsBillingDeviceQueryException ex) 
            {
                EapLog.EapMpsBillingLog.Verbose("src=SolvoZo, method=queryBiStateTonerLevel, address=" + Address?.HostAddress +
                    ",  message=No data added, oid=" + levelOidToQuery + ", exception=" + ex.Message);
                throw new EapMpsBillingNoDataAddedException("No data added");
            }
        }

        /// <summary>
        /// Query the MIB variable that represents the tri-state toner level, if the level is a positive integer
        /// then calculate the percent value, then query the toner level, and add the data to the <b>TrackedInfo</b> instance.
        /// </summary>
        /// <param name="tonerInfo"><b>TrackedInfo</b> instance to contain the information captured</param>
        /// <param name="levelOidToQuery">OID of the level object to query</param>
        /// <param name="maxOidToQuery">OID of the max object to query</param>
        /// <param name="debugInfo">Error message tag</param>
        /// <param name="debugInfo2">Error message tag</param>
        protected internal virtual void queryTriStateTonerLevel(TrackedInfo tonerInfo, string levelOidToQuery, string maxOidToQuery, 
            string debugInfo, string debugInfo2)
        {
            // Turns the level into a percentage of the max when it is positive, and maps the
            // special values -3 to OK, -2 to LOW and 0 to EMPTY. Any other negative gives UNKNOWN.
            // Query failures become EapMpsBillingNoDataAddedException, and the max is queried only
            // for positive levels.
            try
            {
                int level;
                level = Int32.Parse(QueryIntegerObject(levelOidToQuery, debugInfo));
                int percentValue = level;
                string presentValue = "";

                // A positive level is treated as an absolute amount that needs the max OID to turn
                // it into a percentage.
                if (0 < level)
                {
                    // A max query failure lands in the same catches as a level failure, so no text
                    // is added in that case either.
                    int max = Int32.Parse(QueryIntegerObject(maxOidToQuery, debugInfo2));

                    // If max is 0 or negative, percentValue keeps the raw level. A level of 50
                    // with max 0 is then reported as "50", while 150 falls outside 0..100 and
                    // becomes UNKNOWN.
                    if (max > 0)
                    {
                        // Integer arithmetic that multiplies before dividing: level 300 with max
                        // 1200 gives 30000 / 1200 = 25.
                        percentValue = level * 100 / max;
                    }

                    // Any percentage outside 0..100, for example a level above max, is reported as
                    // UNKNOWN instead of a number.
                    if (0 > percentValue ||
                         100 < percentValue)
                    {
                        presentValue = SnmpDefs.kALERT_UNKNOWN;
                    }
                    else
                    {
                        presentValue = Convert.ToString(percentValue);
                    }
                }
                else if (-3 == level)
                {
                    // The special negative levels are compared exactly; the final branch catches
                    // every other negative value.
                    presentValue = SnmpDefs.kALERT_OK;
                }
                else if (-2 == level)
                {
                    presentValue = SnmpDefs.kALERT_LOW;
                }
                else if (0 == level)
                {
                    presentValue = SnmpDefs.kALERT_EMPTY;
                }
                else if ((-3 != level) &&
                           (-2 != level) &&
                             0 != level)
                {
                    // Reached only for negatives other than -3 and -2, because positive values and
                    // 0 were handled above.
                    presentValue = SnmpDefs.kALERT_UNKNOWN;
                }
                // Exactly one alert string or percentage text is added for every level value that
                // parsed.
                AddTextInfo(tonerInfo, ApplianceDefs.kTONERLEVEL_ELEMENT, presentValue);
            }
            catch (EapMpsBillingDeviceQueryUnsupportedOidException ex)
            {
                EapLog.EapMpsBillingLog.Verbose("src=SolvoZo, method=queryTriStateTonerLevel, address=" + Address?.HostAddress +
                    ",  message=Unsupported OID, oid=" + levelOidToQuery + ", exception=" + ex.Message);
                throw new EapMpsBillingNoDataAddedException("Unsupported OID " + levelOidToQuery);
            }
            catch (EapMpsBillingDeviceQueryException ex)
            {
                EapLog.EapMpsBillingLog.Verbose("src=SolvoZo, method=queryTriStateTonerLevel, address=" + Address?.HostAddress +
                    ",  message=No data added, oid=" + levelOidToQuery + ", exception=" + ex.Message);
                throw new EapMpsBillingNoDataAddedException("No data added");
            }
        }

        /// <summary>
        /// Query the toner (or imaging unit) manufacturing date and add the data to the <b>TrackedInfo</b> instance
        /// as milliseconds since the Unix epoch.
        /// </summary>
        /// <param name="tonerInfoElement"><b>TrackedInfo</b> instance to contain the information captured</param>
        /// <param name="oidToQuery">OID of the object to query</param>
        /// <param name="elementType">IMAGE_UNIT, BLACK, CYAN, MAGENTA, YELLOW, TONER or DRUM</param>
        /// <param name="debugInfo">Error message tag</param>
        protected internal virtual void queryConsumStatManufactDate(TrackedInfo tonerInfoElement, string oidToQuery,
            string elementType, string debugInfo)
        {
            // Reads a yyyyMMdd date string and stores it as milliseconds since the Unix epoch.
            // Query failures are logged and rethrown as EapMpsBillingNoDataAddedException. A
            // malformed date is only logged as an error, and the method returns without adding
            // anything.
            String date;
            DateTime manufactureDate;

            try
            {
                // The date is fetched in its own try so that query errors and parse errors are
                // handled differently.
                date = QueryStringObject(oidToQuery, debugInfo);
            }
            catch (EapMpsBillingDeviceQueryUnsupportedOidException ex) 
            {
                EapLog.EapMpsBillingLog.Verbose("src=SolvoZo, method=queryConsumStatManufactDate, address=" + Address?.HostAddress +
                    ",  message=Unsupported OID, oid=" + oidToQuery + ", exception=" + ex.Message);
                throw new EapMpsBillingNoDataAddedException("Unsupported OID " + oidToQuery);
            } 
            catch (EapMpsBillingDeviceQueryException ex) 
            {
                EapLog.EapMpsBillingLog.Verbose("src=SolvoZo, method=queryConsumStatManufactDate, address=" + Address?.HostAddress +
                    ",  message=No data added, oid=" + oidToQuery + ", exception=" + ex.Message);
                throw new EapMpsBillingNoDataAddedException("No data added");
            }

            //Convert toner (or imaging unit) date to a Long's value
            try
            {
                // ParseExact needs exactly eight digits in year, month, day order, parsed with the
                // invariant culture. Any other shape, including an empty string, throws and is
                // handled by the catch below.
                var newDate = DateTime.ParseExact(date, "yyyyMMdd", CultureInfo.InvariantCulture, DateTimeStyles.AdjustToUniversal);
                // Rebuilding from year, month and day keeps only the calendar date, so the value
                // is midnight of that day whatever time adjustment the parse applied.
                manufactureDate = new DateTime(newDate.Year, newDate.Month, newDate.Day);
            }
            catch (Exception ex) 
            {
                // Logged at error level, unlike the verbose logging of query failures, because
                // this path adds nothing and throws nothing.
                EapLog.EapMpsBillingLog.Error("src=SolvoZo, method=queryConsumStatManufactDate, address=" + Address?.HostAddress +
                    ", message=Invalid date string, value=" + date +
                    ", oid=" + oidToQuery + ", exception=" + ex.Message);
                // Returning quietly means callers cannot tell a bad date from success, apart from
                // the missing element.
                return;
            }

            // This is the tick count of the Unix epoch (midnight, 1 January 1970) in .NET ticks,
            // which are 100 ns units; subtracting it turns DateTime ticks into ticks since the
            // epoch.
            const long unixEpochTicks = 621355968000000000L;
            const long ticksPerMillisecond = 10000L;
            // Integer division by 10,000 ticks per millisecond; each whole day after the epoch
            // adds 86,400,000.
            long milliseconds = (manufactureDate.Ticks - unixEpochTicks) / ticksPerMillisecond;

            // Stored under the caller-chosen elementType, with the number rendered without a
            // culture argument.
            AddTextInfo(tonerInfoElement, elementType, milliseconds.ToString());
        }

        /// <summary>
        /// Query the toner (or imaging unit) part number and add the data to the <b>TrackedInfo</b> instance.
        /// </summary>
        /// <param name="tonerInfoElement"><b>TrackedInfo</b> instance to contain the information captured</param>
        /// <param name="oidToQuery">OID of the object to query</param>
        /// <param name="elementType">IMAGE_UNIT, BLACK, CYAN, MAGENTA, YELLOW, TONER or DRUM</param>
        /// <param name="debugInfo">Error message tag</param>
        protected internal virtual void queryPartNumber(TrackedInfo tonerInfoElement, string oidToQuery, 
            string elementType, string debugInfo)
        {
            // Stores the part number string exactly as returned. Query failures are logged and
            // rethrown as EapMpsBillingNoDataAddedException, with the OID in the message for the
            // unsupported case.
            try
            {
                var partNumber = QueryStringObject(oidToQuery, debugInfo);
                AddTextInfo(tonerInfoElement, elementType, partNumber);
            }
            catch (EapMpsBillingDeviceQueryUnsupportedOidException ex)
            {
                EapLog.EapMpsBillingLog.Verbose("src=SolvoZo, method=queryPartNumber, address=" + Address?.HostAddress +
                    ",  message=Unsupported OID, oid=" + oidToQuery + ", exception=" + ex.Message);
                throw new EapMpsBillingNoDataAddedException("Unsupported OID " + oidToQuery);
            }
            catch (EapMpsBillingDeviceQueryException ex)
            {
                EapLog.EapMpsBillingLog.Verbose("src=SolvoZo, method=queryPartNumber, address=" + Address?.HostAddress +
                    ",  message=No data added, oid=" + oidToQuery + ", exception=" + ex.Message);
                throw new EapMpsBillingNoDataAddedException("No data added");
            }
        }

        /// <summary>
        /// Query the toner (or imaging unit) serial number and add the data to the <b>TrackedInfo</b> instance.
        /// </summary>
        /// <param name="tonerInfoElement"><b>TrackedInfo</b> instance to contain the information captured</param>
        /// <param name="oidToQuery">OID of the object to query</param>
        /// <param name="elementType">IMAGE_UNIT, BLACK, CYAN, MAGENTA, YELLOW, TONER or DRUM</param>
        /// <param name="debugInfo">Error message tag</param>
        protected internal virtual void queryConsumStatCartSerialNum(TrackedInfo tonerInfoElement,
            string oidToQuery, string elementType, string debugInfo)
        {
            // Same pattern as queryPartNumber: the serial string is stored unparsed under
            // elementType, and failures become EapMpsBillingNoDataAddedException after a verbose
            // log entry.
            try
            {
                string serialNum = QueryStringObject(oidToQuery, debugInfo);
                AddTextInfo(tonerInfoElement, elementType, serialNum);
            }
            catch (EapMpsBillingDeviceQueryUnsupportedOidException ex)
            {
                EapLog.EapMpsBillingLog.Verbose("src=SolvoZo, method=queryConsumStatCartSerialNum, address=" + Address?.HostAddress +
                    ",  message=Unsupported OID, oid=" + oidToQuery + ", exception=" + ex.Message);
                throw new EapMpsBillingNoDataAddedException("Unsupported OID " + oidToQuery);
            }
            catch (EapMpsBillingDeviceQueryException ex)
            {
                EapLog.EapMpsBillingLog.Verbose("src=SolvoZo, method=queryConsumStatCartSerialNum, address=" + Address?.HostAddress +
                    ",  message=No data added, oid=" + oidToQuery + ", exception=" + ex.Message);
                throw new EapMpsBillingNoDataAddedException("No data added");
            }
        }

        /// <summary>
        /// Stores the remaining life as a percentage of max under the maintenance kit element. -9
        /// is used whenever the figure cannot be computed: a negative remaining life, a max of zero
        /// or less, or a result above 100. Query failures are logged and rethrown as
        /// EapMpsBillingNoDataAddedException.
        /// </summary>
        protected internal virtual void queryMaintenanceKitsCheckForNeg2(TrackedInfo consumableElement, string levelOidToQuery,
            string maxOidToQuery, string debugInfo, string debugInfo2)
        {
            //log these things here, since this pattern is all over the place, and calls need
            //to throw different exceptions because there are subtle business rules for the various consumable items

            try
            {
                // Parsed as Int32 without a culture argument and then widened to long, so the
                // multiplication by 100 below is done in 64-bit arithmetic.
                long remainingLife = Int32.Parse(QueryIntegerObject(levelOidToQuery, debugInfo));

                long percentUsed;

                // A remaining life of 0 still queries max and yields 0; only negative values skip
                // the max query.
                if (remainingLife >= 0)
                {
                    long max;
                    // A failure of the max query is handled by the same catches as the level
                    // query, so nothing is added.
                    max = Int32.Parse(QueryIntegerObject(maxOidToQuery, debugInfo2));
                    if (max > 0)
                    {
                        // For example, 3000 of 12000 gives 25, and 15000 of 12000 gives 125, which
                        // the next check turns into -9.
                        percentUsed = remainingLife * 100 / max;
                        if (percentUsed > 100)
                        {
                            percentUsed = -9;
                        }
                    }
                    else
                    {
                        // A max of zero or less would make the percentage meaningless, so -9 is
                        // used instead.
                        percentUsed = -9;
                    }
                }
                else
                {
                    // Negative remaining life values all collapse to -9 without contacting the
                    // device again.
                    percentUsed = -9;
                }
                // The number is written through Convert.ToString, which uses the current culture;
                // for a long that is plain digits.
                AddTextInfo(consumableElement, ApplianceDefs.kMAINTENANCE_KIT_ELEMENT,
                            Convert.ToString(percentUsed));
            }
            catch (EapMpsBillingDeviceQueryUnsupportedOidException ex)
            {
                EapLog.EapMpsBillingLog.Verbose("src=SolvoZo, method=queryMaintenanceKitsCheckForNeg2, address=" + Address?.HostAddress +
                    ",  message=Unsupported OID, oid=" + levelOidToQuery + ", exception=" + ex.Message);
                throw new EapMpsBillingNoDataAddedException("Unsupported OID " + levelOidToQuery);
            }
            catch (EapMpsBillingDeviceQueryException ex)
            {
                EapLog.EapMpsBillingLog.Verbose("src=SolvoZo, method=queryMaintenanceKitsCheckForNeg2, address=" + Address?.HostAddress +
                    ",  message=No data added, oid=" + levelOidToQuery + ", exception=" + ex.Message);
                throw new EapMpsBillingNoDataAddedException("No data added");
            }
        }

        /// <summary>
        /// Passes a 0..100 ink level through as text, except that exactly 100 becomes OK and
        /// anything outside the range becomes UNKNOWN. Query failures become
        /// EapMpsBillingNoDataAddedException. A FormatException from the parse is not caught.
        /// </summary>
        protected internal virtual void queryInkLevel(TrackedInfo tonerInfoElement, string oidToQuery, string debugInfo)
        {
            try
            {
                String level = QueryIntegerObject(oidToQuery, debugInfo);
                // Parsed with the invariant culture; the original reply text is still what gets
                // stored for levels 0..99.
                int intLevel = Int32.Parse(level, CultureInfo.InvariantCulture);

                // For example, 42 stays "42", 0 stays "0" (not EMPTY), 100 becomes OK, and 101 or
                // -1 become UNKNOWN.
                if (0 > intLevel ||
                    100 < intLevel)
                {
                    level = SnmpDefs.kALERT_UNKNOWN;
                }
                else if (100 == intLevel)
                {
                    // Only the exact value 100 is rewritten; 99 remains numeric.
                    level = SnmpDefs.kALERT_OK;
                }
                // Exactly one value is added, either the raw reply text or one of the two alert
                // strings.
                AddTextInfo(tonerInfoElement, ApplianceDefs.kTONERLEVEL_ELEMENT, level);
            }
            catch (EapMpsBillingDeviceQueryUnsupportedOidException ex)
            {
                EapLog.EapMpsBillingLog.Verbose("src=SolvoZo, method=queryInkLevel, address=" + Address?.HostAddress +
                    ",  message=Unsupported OID, oid=" + oidToQuery + ", exception=" + ex.Message);
                throw new EapMpsBillingNoDataAddedException("Unsupported OID " + oidToQuery);
            }
            catch (EapMpsBillingDeviceQueryException ex)
            {
                EapLog.EapMpsBillingLog.Verbose("src=SolvoZo, method=queryInkLevel, address=" + Address?.HostAddress +
                    ",  message=No data added, oid=" + oidToQuery + ", exception=" + ex.Message);
                throw new EapMpsBillingNoDataAddedException("No data added");
            }
        }
        #endregion

        #region Printheads - HP Standards

        /// <summary>
        /// Stores the raw integer reply under the caller-chosen element name. Both failure kinds
        /// are logged and rethrown as EapMpsBillingNoDataAddedException.
        /// </summary>
        protected internal virtual void queryPrintHeadStatus(TrackedInfo tonerInfoElement, string oidToQuery, string attributeType,  string debugInfo)
        {
            try
            {
                AddTextInfo(tonerInfoElement, attributeType, QueryIntegerObject(oidToQuery, debugInfo));
            }
            catch (EapMpsBillingDeviceQueryUnsupportedOidException ex)
            {
                EapLog.EapMpsBillingLog.Verbose("src=SolvoZo, method=queryPrintHeadStatus, address=" + Address?.HostAddress +
                    ",  message=Unsupported OID, oid=" + oidToQuery + ", exception=" + ex.Message);
                throw new EapMpsBillingNoDataAddedException("Unsupported OID " + oidToQuery);
            }
            catch (EapMpsBillingDeviceQueryException ex)
            {
                EapLog.EapMpsBillingLog.Verbose("src=SolvoZo, method=queryPrintHeadStatus, address=" + Address?.HostAddress +
                    ",  message=No data added, oid=" + oidToQuery + ", exception=" + ex.Message);
                throw new EapMpsBillingNoDataAddedException("No data added");
            }
        }

        /// <summary>
        /// Stores the consumption reply unparsed, in contrast to queryPrintHeadConsumption, which
        /// divides by 10. Failures follow the same log-and-rethrow pattern.
        /// </summary>
        protected internal virtual void queryPrintHeadConsumption_NoDivision(TrackedInfo tonerInfoElement, string oidToQuery, string elementType, string debugInfo)
        {
            try
            {
                String consumptionValue = QueryIntegerObject(oidToQuery, debugInfo);

                AddTextInfo(tonerInfoElement, elementType, consumptionValue);
            }
            catch (EapMpsBillingDeviceQueryUnsupportedOidException ex)
            {
                EapLog.EapMpsBillingLog.Verbose("src=SolvoZo, method=queryPrintHeadConsumption_NoDivision, address=" + Address?.HostAddress +
                    ",  message=Unsupported OID, oid=" + oidToQuery + ", exception=" + ex.Message);
                throw new EapMpsBillingNoDataAddedException("Unsupported OID " + oidToQuery);
            }
            catch (EapMpsBillingDeviceQueryException ex)
            {
                EapLog.EapMpsBillingLog.Verbose("src=SolvoZo, method=queryPrintHeadConsumption_NoDivision, address=" + Address?.HostAddress +
                    ",  message=No data added, oid=" + oidToQuery + ", exception=" + ex.Message);
                throw new EapMpsBillingNoDataAddedException("No data added");
            }
        }

        /// <summary>
        /// Stores the consumption divided by 10 with integer division, so 457 becomes "45" and 9
        /// becomes "0". Parsing uses the invariant culture, and a FormatException is not caught.
        /// </summary>
        protected internal virtual void queryPrintHeadConsumption(TrackedInfo tonerInfoElement, string oidToQuery, string elementType, string debugInfo)
        {
            try
            {
                String consumptionValue = QueryIntegerObject(oidToQuery, debugInfo);

                // The division truncates toward zero, so -15 becomes -1.
                consumptionValue = Convert.ToString(Int32.Parse(consumptionValue, CultureInfo.InvariantCulture) / 10);
                AddTextInfo(tonerInfoElement, elementType, consumptionValue);
            }
            catch (EapMpsBillingDeviceQueryUnsupportedOidException ex)
            {
                EapLog.EapMpsBillingLog.Verbose("src=SolvoZo, method=queryPrintHeadConsumption, address=" + Address?.HostAddress +
                    ",  message=Unsupported OID, oid=" + oidToQuery + ", exception=" + ex.Message);
                throw new EapMpsBillingNoDataAddedException("Unsupported OID " + oidToQuery);
            }
            catch (EapMpsBillingDeviceQueryException ex)
            {
                EapLog.EapMpsBillingLog.Verbose("src=SolvoZo, method=queryPrintHeadConsumption, address=" + Address?.HostAddress +
                    ",  message=No data added, oid=" + oidToQuery + ", exception=" + ex.Message);
                throw new EapMpsBillingNoDataAddedException("No data added");
            }
        }

        /// <summary>
        /// Returns true only when the byte at byteIndex has the kPHC_REPLACE bit set. A reply too
        /// short to reach that index, an unsupported OID or another device query failure all give
        /// false, and the failures are only logged.
        /// </summary>
        protected internal virtual bool queryPrintHeadCleanerStatus(string oidToQuery, int byteIndex, string debugInfo)
        {
            bool headCleanerNeedsReplacement = false;

            try
            {
                SByte[] byteResult = QueryBinaryObject(oidToQuery, debugInfo);
                // The length check guards the index; a negative byteIndex would still throw and is
                // not caught.
                if (byteResult.Length > byteIndex)
                {
                    // The sbyte is sign-extended to int on the way in. Its low eight bits, where
                    // the mask is tested, are unchanged.
                    headCleanerNeedsReplacement = isCollectionBitSet(byteResult[byteIndex], SnmpDefs.kPHC_REPLACE);
                }
            }
            catch (EapMpsBillingDeviceQueryUnsupportedOidException ex)
            {
                // Unlike the other printhead helpers, nothing is rethrown; the caller only sees
                // the false result.
                EapLog.EapMpsBillingLog.Verbose("src=SolvoZo, method=queryPrintHeadCleanerStatus, address=" + Address?.HostAddress +
                    ", message=Unsupported OID, oid=" + oidToQuery + ", exception=" + ex.Message);
            }
            catch (EapMpsBillingDeviceQueryException ex)
            {
                EapLog.EapMpsBillingLog.Verbose("src=SolvoZo, method=queryPrintHeadCleanerStatus, address=" + Address?.HostAddress +
                    ", message=No data added, oid=" + oidToQuery + ", exception=" + ex.Message);
            }
            return headCleanerNeedsReplacement;
        }

        /// <summary>
        /// True when byteToCheck and bitMask share any set bit. For example, 0x05 with mask 0x04
        /// gives true, and 0x05 with 0x02 gives false.
        /// </summary>
        protected internal virtual bool isCollectionBitSet(int byteToCheck, int bitMask)
        {
            if ((byteToCheck & bitMask) != 0)
            {
                return true;
            }
            return false;
        }

        #endregion

        #region Page Counts - HP Hawks series

        /// <summary>
        /// Walks a fixed table of paper sizes and sums every total charge into one image total. It
        /// adds per-size print elements built from printed-plus-copied counts, then one PRINT total
        /// carrying duplex and simplex sums, and finally a COPY total. Total-charge and copy-count
        /// failures abort the method with EapMpsBillingDeviceQueryGeneralException, after earlier
        /// per-size elements have already been appended.
        /// </summary>
        protected internal virtual void queryHawksTotalPaperSizeCounts(Pile root)
        {
            //hawks series nomenclature
            //HAWKS 1-1 Simplex (MONO) = HAWKS 2-1 Simplex (MONO)
            //HAWKS 1-2 Duplex (MONO) = HAWKS 2-2 Duplex (MONO)
            string[][] oidArray = {
           //attribute type                total charges                count attributes                                                            count OIDs
           new[]{ApplianceDefs.kATTR_LETTER_2, SnmpDefs.kOID_LETTER_TOTAL_CHARGE, SnmpDefs.kOID_LETTER_PRINTED_MEDIA_COUNT, SnmpDefs.kOID_LETTER_PRINTED_MEDIA_CHARGE, SnmpDefs.kOID_LETTER_COPIED_MEDIA_COUNT},
           new[]{ApplianceDefs.kATTR_LEGAL_3, SnmpDefs.kOID_LEGAL_TOTAL_CHARGE, SnmpDefs.kOID_LEGAL_PRINTED_MEDIA_COUNT, SnmpDefs.kOID_LEGAL_PRINTED_MEDIA_CHARGE, SnmpDefs.kOID_LEGAL_COPIED_MEDIA_COUNT},
           new[]{ApplianceDefs.kATTR_11X17_11, SnmpDefs.kOID_11X17_TOTAL_CHARGE, SnmpDefs.kOID_11X17_PRINTED_MEDIA_COUNT, SnmpDefs.kOID_11X17_PRINTED_MEDIA_CHARGE, SnmpDefs.kOID_11X17_COPIED_MEDIA_COUNT},
           new[]{ApplianceDefs.kATTR_A4_26, SnmpDefs.kOID_A4_TOTAL_CHARGE, SnmpDefs.kOID_A4_PRINTED_MEDIA_COUNT, SnmpDefs.kOID_A4_PRINTED_MEDIA_CHARGE, SnmpDefs.kOID_A4_COPIED_MEDIA_COUNT},
           new[]{ApplianceDefs.kATTR_A3_27, SnmpDefs.kOID_A3_TOTAL_CHARGE, SnmpDefs.kOID_A3_PRINTED_MEDIA_COUNT, SnmpDefs.kOID_A3_PRINTED_MEDIA_CHARGE, SnmpDefs.kOID_A3_COPIED_MEDIA_COUNT},
           new[]{ApplianceDefs.kATTR_16K_17, SnmpDefs.kOID_16K_TOTAL_CHARGE, SnmpDefs.kOID_16K_PRINTED_MEDIA_COUNT, SnmpDefs.kOID_16K_PRINTED_MEDIA_CHARGE, SnmpDefs.kOID_16K_COPIED_MEDIA_COUNT},
           new[]{ApplianceDefs.kATTR_JEXEC_18, SnmpDefs.kOID_JEXEC_TOTAL_CHARGE, SnmpDefs.kOID_JEXEC_PRINTED_MEDIA_COUNT, SnmpDefs.kOID_JEXEC_PRINTED_MEDIA_CHARGE, SnmpDefs.kOID_JEXEC_COPIED_MEDIA_COUNT},
           new[]{ApplianceDefs.kATTR_8K_19, SnmpDefs.kOID_8K_TOTAL_CHARGE, SnmpDefs.kOID_8K_PRINTED_MEDIA_COUNT, SnmpDefs.kOID_8K_PRINTED_MEDIA_CHARGE, SnmpDefs.kOID_8K_COPIED_MEDIA_COUNT},
           new[]{ApplianceDefs.kATTR_A5_25, SnmpDefs.kOID_A5_TOTAL_CHARGE, SnmpDefs.kOID_A5_PRINTED_MEDIA_COUNT, SnmpDefs.kOID_A5_PRINTED_MEDIA_CHARGE, SnmpDefs.kOID_A5_COPIED_MEDIA_COUNT},
           new[]{ApplianceDefs.kATTR_JISB5_45, SnmpDefs.kOID_JISB5_TOTAL_CHARGE, SnmpDefs.kOID_JISB5_PRINTED_MEDIA_COUNT, SnmpDefs.kOID_JISB5_PRINTED_MEDIA_CHARGE, SnmpDefs.kOID_JISB5_COPIED_MEDIA_COUNT},
           new[]{ApplianceDefs.kATTR_JISB4_46, SnmpDefs.kOID_JISB4_TOTAL_CHARGE, SnmpDefs.kOID_JISB4_PRINTED_MEDIA_COUNT, SnmpDefs.kOID_JISB4_PRINTED_MEDIA_CHARGE, SnmpDefs.kOID_JISB4_COPIED_MEDIA_COUNT},
           new[]{ApplianceDefs.kATTR_55X85_15, SnmpDefs.kOID_55X85_TOTAL_CHARGE, SnmpDefs.kOID_55X85_PRINTED_MEDIA_COUNT, SnmpDefs.kOID_55X85_PRINTED_MEDIA_CHARGE, SnmpDefs.kOID_55X85_COPIED_MEDIA_COUNT},
           new[]{ApplianceDefs.kATTR_CUSTOM_101, SnmpDefs.kOID_CUSTOM_TOTAL_CHARGE, SnmpDefs.kOID_CUSTOM_PRINTED_MEDIA_COUNT, SnmpDefs.kOID_CUSTOM_PRINTED_MEDIA_CHARGE, SnmpDefs.kOID_CUSTOM_COPIED_MEDIA_COUNT}
            };

            // These column indexes match the table layout above; column 0 holds the paper
            // attribute used both for the element and for the 55X85 special case.
            const int totalChargeIndex = 1;
            const int mediaCountIndex = 2;
            const int mediaChargeIndex = 3;
            const int copiedCountIndex = 4;

            // Running sums across all sizes. The image total is a float because total charges are
            // read as floats.
            float totalImageCount = 0;
            int copiedImageTotalCount = 0;
            var foundCopied = false;
            string totalPageCount;
            TrackedInfo countsElement;

            // Sizes are handled in table order, and any per-size element is appended to root
            // during the loop, not at the end.
            for (var paperTypeIndex = 0; paperTypeIndex < oidArray.Length; paperTypeIndex++)
            {
                // The -1 sentinels mark counts that were not read; the element test below needs
                // both counts to be set.
                var localCopiedCount = -1; //set to illegal value, since the object is optional
                var localMediaCount = -1;//set to illegal value, since the object is optional
                // The unit stays -1 when its query fails, and the element is then written without
                // a unit.
                float metricForPaperSize = -1; //-1 means something is wacky since metrics can't be negative

                /* PERFORM AN OVERALL IMAGE COUNT
                    * Get the amount of images printed from anywhere using a print driver, this includes copies
                    * this doesn't total the print images
                   * ************************************************ */
                try
                {
                    // Retry is on for this read only. Because queryTotalPaperSizeCount clamps at
                    // 0, the >= 0 check admits every successful reading.
                    float count = queryTotalPaperSizeCount(oidArray[paperTypeIndex][totalChargeIndex], true, oidArray[paperTypeIndex] + " " + paperTypeIndex.ToString() + " kPAPER_TOTAL_CHARGE");
                    if (count >= 0)
                    {
                        totalImageCount = totalImageCount + count;
                    }
                }
                catch (EapMpsBillingDeviceQueryException ex)
                {
                    // Any device query exception on a total charge ends the whole method, so later
                    // sizes and the summary elements are never added.
                    EapLog.EapMpsBillingLog.Verbose("src=SolvoZo, method=queryHawksTotalPaperSizeCounts, address=" + Address?.HostAddress +
                        ",  message=Page count query failed, exception=" + ex.Message);
                    // The original exception message is logged but not carried into the new
                    // exception.
                    throw new EapMpsBillingDeviceQueryGeneralException("Page count query failed");
                }

                /* PERFORM A PRINT COUNT
                 * Get the amount of images printed from anywhere using a print driver, this doesn't included copies
                    * and it does include microsoft xps print jobs now
                   * ************************************************ */
                if (!oidArray[paperTypeIndex][0].Equals(ApplianceDefs.kATTR_55X85_15))
                {
                    // Rows other than 55X85 try the printed count and its unit. The 55X85 row
                    // feeds only the image total and the copy total, never a per-size element.
                    try
                    {
                        // If the count succeeds but the unit query fails, the count is kept and
                        // the unit stays -1. If the count fails, both stay at -1 and no per-size
                        // element is written.
                        localMediaCount = queryHawksPrintCount(oidArray[paperTypeIndex][mediaCountIndex],
                                        oidArray[paperTypeIndex] + " " + paperTypeIndex.ToString() + " kPAPER_PRINTED_MEDIA_COUNT");
                        //Some printers return an exception when the charge OID is queried, because this value can be negative
                        //The printer should have error checked this, yet we get an exception when this error occurs, so we
                        //just keep the negative default value and check that appropriately before using.
                        metricForPaperSize = queryHawksPaperSizeUnit(oidArray[paperTypeIndex][mediaChargeIndex],
                                                oidArray[paperTypeIndex] + " " + paperTypeIndex.ToString() + " kPAPER_PRINTED_MEDIA_CHARGE");
                    }
                    catch (EapMpsBillingDeviceQueryException)
                    {
                        // ignore and check paper count fields to see if we have data to report
                    }
                }

                /* PERFORM A COPY COUNT
                    * Get the amount of images printed from the device exclusively, this doesn't included those images emitted by other paper sources
                   * ************************************************ */
                try
                {
                    // The copy count is mandatory for every size: a failure aborts the method, as
                    // for the total charge.
                    localCopiedCount = queryHawksCopyCount(oidArray[paperTypeIndex][copiedCountIndex],
                        oidArray[paperTypeIndex] + " " + paperTypeIndex.ToString() + " kPAPER_COPIED_MEDIA_COUNT");
                    if (localCopiedCount >= 0)
                    {
                        copiedImageTotalCount = copiedImageTotalCount + localCopiedCount;
                    }
                    // The flag is set by any successful copy query, even one that returns a
                    // negative value excluded from the sum.
                    foundCopied = true;
                }
                catch (EapMpsBillingDeviceQueryException ex)
                {
                    // Like the total-charge failure, this abort leaves earlier per-size elements
                    // already in root.
                    EapLog.EapMpsBillingLog.Verbose("src=SolvoZo, method=queryHawksTotalPaperSizeCounts, address=" + Address?.HostAddress +
                        ",  message=Copy count query failed, exception=" + ex.Message);
                    throw new EapMpsBillingDeviceQueryGeneralException("Copy count query failed");
                }

                /* ADD THE IMAGE COUNT DATA
                 * Calculate the print view of image count, this is the page counts associated per paper size for non-combo paper sizes
                 * ************************************************ */
                if (!oidArray[paperTypeIndex][0].Equals(ApplianceDefs.kATTR_55X85_15) && (-1 != localMediaCount) &&
                        (-1 != localCopiedCount))
                {
                    // For example, 40 printed plus 10 copied gives a simplex count of 50 for that
                    // size, under the PRINT/ALL attributes.
                    var imageCount = localMediaCount + localCopiedCount;
                    // A zero or negative combined count writes nothing for this size.
                    if (0 < imageCount)
                    {
                        countsElement = CreatePageCounts(ApplianceDefs.kATTR_PRINT, //hardcode print, since that is what ALL means
                                        ApplianceDefs.kATTR_ALL, oidArray[paperTypeIndex][0]);
                        AddTextInfo(countsElement, ApplianceDefs.kSIMPLEXCOUNT_ELEMENT, Convert.ToString(imageCount));
                        // The sentinel is only ever assigned exactly, so comparing the float for
                        // equality with -1f is reliable.
                        if (-1f != metricForPaperSize)
                        {
                            AddTextInfo(countsElement, ApplianceDefs.kSIMPLEXUNIT_ELEMENT, metricForPaperSize.ToString(CultureInfo.InvariantCulture));
                        }
                        root.addElement(countsElement);
                    }
                }
            }

            //Add the total page counts
            totalPageCount = string.Format("{0:0.0}", totalImageCount);
            // The total was formatted just above with "{0:0.0}" and no format provider, so it uses
            // the current culture: 1234 becomes "1234.0", or "1234,0" under a comma-decimal
            // culture.
            countsElement = CreatePageCounts(ApplianceDefs.kATTR_PRINT,
                                                       ApplianceDefs.kATTR_ALL,
                                                       ApplianceDefs.kATTR_TOTAL);
            // The total is tagged with the image-count source, matching the disk total helper,
            // rather than the page-count source.
            AddTextInfo(countsElement, ApplianceDefs.kTOTALPAGECOUNT_ELEMENT, totalPageCount).setAttribute(
                ApplianceDefs.kPAGECOUNTSOURCE_ATTRIBUTE, ApplianceDefs.kATTR_IMAGECOUNT);
            // Duplex is added before simplex. Neither helper catches exceptions, so an unsupported
            // OID there stops this summary element from being appended.
            queryHawksDuplexPageCount(countsElement);
            queryHawksSimplexPageCount(countsElement);
            // The PRINT total is appended only after both summary counts were written into it.
            root.addElement(countsElement);

            //Add the copy total page counts, if fetched
            if (foundCopied)
            {
                // The COPY total uses the running copy sum, which excludes negative per-size
                // readings.
                countsElement = CreatePageCounts(ApplianceDefs.kATTR_COPY,
                                                       ApplianceDefs.kATTR_ALL,
                                                       ApplianceDefs.kATTR_TOTAL);
                AddTextInfo(countsElement, ApplianceDefs.kTOTALPAGECOUNT_ELEMENT, Convert.ToString(copiedImageTotalCount));
                root.addElement(countsElement);
            }
        }

        /// <summary>
        /// Thin virtual wrapper that parses without a culture argument; exceptions propagate to
        /// queryHawksTotalPaperSizeCounts, which decides how to react.
        /// </summary>
        protected internal virtual int queryHawksPrintCount(string oidToQuery, string debugInfo)
        {
            return Int32.Parse(QueryIntegerObject(oidToQuery, debugInfo));
        }

        /// <summary>
        /// Same as queryHawksPrintCount, but used for the copied-media column.
        /// </summary>
        protected internal virtual int queryHawksCopyCount(string oidToQuery, string debugInfo)
        {
            return Int32.Parse(QueryIntegerObject(oidToQuery, debugInfo));
        }

        /// <summary>
        /// float.Parse without a culture argument uses the current culture, so a reply such as
        /// "0.5" depends on the decimal separator in effect.
        /// </summary>
        protected internal virtual float queryHawksPaperSizeUnit(string oidToQuery, string debugInfo)
        {
            return float.Parse(QueryFloatObject(oidToQuery, debugInfo));
        }

        /// <summary>
        /// Adds the 1-to-1 and 2-to-1 mono simplex counters into the total simplex element. Both
        /// are mandatory, and any query or parse exception propagates.
        /// </summary>
        protected internal virtual void queryHawksSimplexPageCount(TrackedInfo pageCountsElement)
        {
            //HAWKS 1-1 Simplex (MONO)
            int mono1to1SimplexPageCount = Int32.Parse(
                QueryIntegerObject(SnmpDefs.kOID_SIMPLEX_1_TO_1_MONO_PAGE_COUNT,
                                                     "kOID_SIMPLEX_1_TO_1_MONO_PAGE_COUNT"));
            //HAWKS 2-1 Simplex (MONO)
            int mono2to1SimplexPageCount =
                Int32.Parse(
                    QueryIntegerObject(SnmpDefs.kOID_SIMPLEX_2_TO_1_MONO_PAGE_COUNT,
                                       "kOID_SIMPLEX_2_TO_1_MONO_PAGE_COUNT"));
            // For example, 700 plus 50 gives "750".
            int totalSimplexPageCount = mono1to1SimplexPageCount + mono2to1SimplexPageCount;

            AddTextInfo(pageCountsElement, ApplianceDefs.kTOTALSIMPLEXCOUNT_ELEMENT, Convert.ToString(totalSimplexPageCount));
        }

        /// <summary>
        /// Adds the 1-to-2 and 2-to-2 mono duplex counters into the total duplex element, with the
        /// same propagation rules as queryHawksSimplexPageCount.
        /// </summary>
        protected internal virtual void queryHawksDuplexPageCount(TrackedInfo pageCountsElement)
        {
            //HAWKS 1-2 Duplex (MONO)
            int mono1to2DuplexPageCount =
                Int32.Parse(
                    QueryIntegerObject(SnmpDefs.kOID_DUPLEX_1_TO_2_MONO_PAGE_COUNT,
                                       "kOID_DUPLEX_1_TO_2_MONO_PAGE_COUNT"));
            //HAWKS 2-2 Duplex (MONO)
            int mono2to2DuplexPageCount =
                Int32.Parse(
                    QueryIntegerObject(SnmpDefs.kOID_DUPLEX_2_TO_2_MONO_PAGE_COUNT,
                                       "kOID_DUPLEX_2_TO_2_MONO_PAGE_COUNT"));
            // For example, 300 plus 25 gives "325"; no impression-based halving is applied here.
            int totalDuplexPageCount = mono1to2DuplexPageCount + mono2to2DuplexPageCount;

            AddTextInfo(pageCountsElement, ApplianceDefs.kTOTALDUPLEXCOUNT_ELEMENT, Convert.ToString(totalDuplexPageCount));
        }

        #endregion

        #region Control Panel States
        /// <summary>
        /// Walks the printer alert severity column one row at a time and sets low or out flags for
        /// four toner colors, drum, transfer kit and fuser from each row's group, code and
        /// description. It then always appends four toner elements and three consumable elements.
        /// An OUT flag wins over LOW, and no flag means OK.
        /// </summary>
        protected internal virtual void query4500_8500ControlPanelAlert(Pile tonerRoot, Pile consumableRoot)
        {
            var moreEvents = true;
            var cyanLow = false;
            var cyanOut = false;
            var yellowLow = false;
            var yellowOut = false;
            var magentaLow = false;
            var magentaOut = false;
            var blackLow = false;
            var blackOut = false;
            var maintKitLow = false;
            var maintKitOut = false;
            var transferKitLow = false;
            var transferKitOut = false;
            var fuserLow = false;
            var fuserOut = false;
            // lastMib holds the row suffix after the severity OID prefix and is appended to that
            // prefix to ask for the next row.
            var lastMib = "";

            // The flag is cleared at the start of every pass and set again only when the lookahead
            // below shows more rows. A query exception ends the loop unless moreEvents was already
            // set before the failure.
            do
            {
                moreEvents = false;
                try
                {
                    var alert8500Oid =
                        SnmpDefs.kOID_PRTALERT_SEVERITYLEVEL;

                    // The reply evidently has the form xOID:Vy, with one leading character, the
                    // row OID, a colon, the value and one trailing character. The substrings below
                    // strip the extra characters on that basis.
                    alert8500Oid = QueryTableRowObject(alert8500Oid + lastMib, "kOID_PRTALERT_SEVERITYLEVEL");
                    // Everything from the colon onward, for example ":Vy", before the colon and
                    // the trailing character are dropped.
                    var alertString1 =
                        alert8500Oid.Substring(alert8500Oid.IndexOf(':'));
                    // Substring(1, Length - 2) removes the colon and the last character, leaving
                    // the severity value V.
                    alertString1 = alertString1.Substring(1, alertString1.Length - 1 - 1);
                    if (alertString1 == null)
                    {
                        return;
                    }
                    // Keeps the text between the first character and the colon, which is the row
                    // OID used both for the lookahead and to derive the next suffix.
                    alert8500Oid = alert8500Oid.Substring(1, alert8500Oid.IndexOf(':') - 1);

                    // A lookahead query from this row: if the following row's OID still starts
                    // with the severity prefix, more alert rows remain.
                    var alertString2 =
                        QueryTableRowObject(alert8500Oid, "kOID_PRTALERT_SEVERITYLEVEL");
                    alertString2 =
                        alertString2.Substring(1, alertString2.IndexOf(':') - 1);
                    // When the lookahead has left the severity column, this row is the last one
                    // processed.
                    if (
                        alertString2.StartsWith(SnmpDefs.
                                                               kOID_PRTALERT_SEVERITYLEVEL))
                    {
                        moreEvents = true;
                    }

                    // Only rows whose severity equals one of the two configured constants are
                    // inspected; all other severities just advance the walk.
                    if ((alertString1.Equals(SnmpDefs.kALERT_SEVERITY_3) ||
                                alertString1.Equals(SnmpDefs.kALERT_SEVERITY_5)))
                    {
                        // GetNextValue with the previous suffix reads the group, code and
                        // description of the same row that the severity query returned.
                        var alertType2 = GetNextValue(SnmpDefs.kOID_PRTALERT_GROUP, lastMib);
                        if (alertType2.Equals(SnmpDefs.kALERT_TONER_GROUP_11) ||
                                    alertType2.Equals(SnmpDefs.
                                        kALERT_CONSUMABLE_GROUP_10))
                        {
                            // Despite its name, nextColor holds the alert code, which decides
                            // between low and out.
                            var nextColor = GetNextValue(SnmpDefs.kOID_PRTALERT_CODE, lastMib);
                            var nextDescription = GetNextValue(SnmpDefs.kOID_PRTALERT_DESCRIPTION, lastMib);

                            if (alertType2.Equals(SnmpDefs.kALERT_TONER_GROUP_11))
                            {

                                // The color letters are searched backwards from position 10 at
                                // most, so only the first eleven characters of the description
                                // count. One description can set more than one color if several
                                // letters appear there.
                                var colorSearchStart = Math.Min(10, nextDescription.Length - 1);
                                // The search is ordinal and case-sensitive, so only capital C, Y,
                                // M and K match.
                                if (nextDescription.LastIndexOf("C", colorSearchStart, StringComparison.Ordinal) != -1)
                                {
                                    if (nextColor.Equals(SnmpDefs.kALERT_TONER_LOW_12))
                                    {
                                        cyanLow = true;
                                    }
                                    else if (nextColor.Equals(SnmpDefs.kALERT_TONER_OUT_13))
                                    {
                                        cyanOut = true;
                                    }
                                }

                                if (nextDescription.LastIndexOf("Y", colorSearchStart, StringComparison.Ordinal) != -1)
                                {
                                    if (nextColor.Equals(SnmpDefs.kALERT_TONER_LOW_12))
                                    {
                                        yellowLow = true;
                                    }
                                    else if (nextColor.Equals(SnmpDefs.kALERT_TONER_OUT_13))
                                    {
                                        yellowOut = true;
                                    }
                                }

                                if (nextDescription.LastIndexOf("M", colorSearchStart, StringComparison.Ordinal) != -1)
                                {
                                    if (nextColor.Equals(SnmpDefs.kALERT_TONER_LOW_12))
                                    {
                                        magentaLow = true;
                                    }
                                    else if (nextColor.Equals(SnmpDefs.kALERT_TONER_OUT_13))
                                    {
                                        magentaOut = true;
                                    }
                                }

                                if (nextDescription.LastIndexOf("K", colorSearchStart, StringComparison.Ordinal) != -1)
                                {
                                    if (nextColor.Equals(SnmpDefs.kALERT_TONER_LOW_12))
                                    {
                                        blackLow = true;
                                    }
                                    else if (nextColor.Equals(SnmpDefs.kALERT_TONER_OUT_13))
                                    {
                                        blackOut = true;
                                    }
                                }

                                // Inside the toner group, a description starting with F sets the
                                // fuser flags and one starting with TR sets the transfer kit
                                // flags, but only for the consumable low and out codes, not the
                                // toner codes.
                                if (nextDescription.Substring(0).StartsWith("F"))
                                {
                                    if (nextColor.Equals(SnmpDefs.kALERT_CONSUM_LOW_10))
                                    {
                                        fuserLow = true;
                                    }
                                    else if (nextColor.Equals(SnmpDefs.kALERT_CONSUM_OUT_11))
                                    {
                                        fuserOut = true;
                                    }
                                }
                                else if (nextDescription.Substring(0).StartsWith("TR"))
                                {
                                    if (nextColor.Equals(SnmpDefs.kALERT_CONSUM_LOW_10))
                                    {
                                        transferKitLow = true;
                                    }
                                    else if (nextColor.Equals(SnmpDefs.kALERT_CONSUM_OUT_11))
                                    {
                                        transferKitOut = true;
                                    }
                                }
                            }
                            else if (alertType2.Equals(SnmpDefs.kALERT_CONSUMABLE_GROUP_10))
                            {
                                // In the consumable group only descriptions starting with D are
                                // used, and they drive the maintenance kit flags reported under
                                // the drum element.
                                if (nextDescription.Substring(0).StartsWith("D"))
                                {
                                    if (nextColor.Equals(SnmpDefs.kALERT_CONSUM_LOW_10))
                                    {
                                        maintKitLow = true;
                                    }
                                    else if (nextColor.Equals(SnmpDefs.kALERT_CONSUM_OUT_11))
                                    {
                                        maintKitOut = true;
                                    }
                                }
                            }
                        }
                    }

                    // The next suffix is the row OID minus the severity prefix. For example,
                    // prefix plus ".1.7" gives ".1.7", which is stored as lastMib for the next
                    // pass.
                    if (moreEvents)
                    {
                        var end = alert8500Oid.Length;
                        var number =
                            SnmpDefs.kOID_PRTALERT_SEVERITYLEVEL.Length;
                        try
                        {
                            // A row OID shorter than the prefix makes Substring throw, which the
                            // catch below turns into the end of the walk.
                            var result = alert8500Oid.Substring(number, end - number);

                            // A repeated suffix means the device returned the same row again, so
                            // the walk stops instead of looping.
                            if (result.Equals(lastMib))
                            {
                                moreEvents = false;
                            }
                            else
                            {
                                lastMib = result;
                            }
                        }
                        catch (ArgumentOutOfRangeException)
                        {
                            // Ends the walk without losing the flags already collected.
                            moreEvents = false;
                        }
                    }
                }
                catch (EapMpsBillingDeviceQueryUnsupportedOidException)
                {
                    //returning bad data causes downstream problems, so wait till upper level abort and don't update the crum xml
                }
                catch (EapMpsBillingDeviceQueryException)
                {
                    //returning bad data causes downstream problems, so wait till upper level abort and don't update the crum xml
                }
            } while (moreEvents);

            // Set the toner cartridge element and its state if necessary
            var alertElement = CreateTonerInfo(ApplianceDefs.kATTR_CYAN);
            // Elements are always created, even if the walk failed on its first query; in that
            // case every toner reports OK. OUT reports EMPTY with an OUT panel state, LOW reports
            // LOW for both, and OK adds no panel state.
            if (cyanOut)
            {
                AddTextInfo(alertElement, ApplianceDefs.kTONERLEVEL_ELEMENT, SnmpDefs.kALERT_EMPTY);
                AddTextInfo(alertElement, ApplianceDefs.kTONERCONTROLPANELSTATE_ELEMENT, SnmpDefs.kALERT_OUT);
            }
            else if (cyanLow)
            {
                AddTextInfo(alertElement, ApplianceDefs.kTONERLEVEL_ELEMENT, SnmpDefs.kALERT_LOW);
                AddTextInfo(alertElement, ApplianceDefs.kTONERCONTROLPANELSTATE_ELEMENT, SnmpDefs.kALERT_LOW);
            }
            else
            {
                AddTextInfo(alertElement, ApplianceDefs.kTONERLEVEL_ELEMENT, SnmpDefs.kALERT_OK);
            }
            tonerRoot.addElement(alertElement);

            alertElement = CreateTonerInfo(ApplianceDefs.kATTR_YELLOW);
            if (yellowOut)
            {
                AddTextInfo(alertElement, ApplianceDefs.kTONERLEVEL_ELEMENT, SnmpDefs.kALERT_EMPTY);
                AddTextInfo(alertElement, ApplianceDefs.kTONERCONTROLPANELSTATE_ELEMENT, SnmpDefs.kALERT_OUT);
            }
            else if (yellowLow)
            {
                AddTextInfo(alertElement, ApplianceDefs.kTONERLEVEL_ELEMENT, SnmpDefs.kALERT_LOW);
                AddTextInfo(alertElement, ApplianceDefs.kTONERCONTROLPANELSTATE_ELEMENT, SnmpDefs.kALERT_LOW);
            }
            else
            {
                AddTextInfo(alertElement, ApplianceDefs.kTONERLEVEL_ELEMENT, SnmpDefs.kALERT_OK);
            }
            tonerRoot.addElement(alertElement);

            alertElement = CreateTonerInfo(ApplianceDefs.kATTR_MAGENTA);
            if (magentaOut)
            {
                AddTextInfo(alertElement, ApplianceDefs.kTONERLEVEL_ELEMENT, SnmpDefs.kALERT_EMPTY);
                AddTextInfo(alertElement, ApplianceDefs.kTONERCONTROLPANELSTATE_ELEMENT, SnmpDefs.kALERT_OUT);
            }
            else if (magentaLow)
            {
                AddTextInfo(alertElement, ApplianceDefs.kTONERLEVEL_ELEMENT, SnmpDefs.kALERT_LOW);
                AddTextInfo(alertElement, ApplianceDefs.kTONERCONTROLPANELSTATE_ELEMENT, SnmpDefs.kALERT_LOW);
            }
            else
            {
                AddTextInfo(alertElement, ApplianceDefs.kTONERLEVEL_ELEMENT, SnmpDefs.kALERT_OK);
            }
            tonerRoot.addElement(alertElement);

            alertElement = CreateTonerInfo(ApplianceDefs.kATTR_BLACK);
            if (blackOut)
            {
                AddTextInfo(alertElement, ApplianceDefs.kTONERLEVEL_ELEMENT, SnmpDefs.kALERT_EMPTY);
                AddTextInfo(alertElement, ApplianceDefs.kTONERCONTROLPANELSTATE_ELEMENT, SnmpDefs.kALERT_OUT);
            }
            else if (blackLow)
            {
                AddTextInfo(alertElement, ApplianceDefs.kTONERLEVEL_ELEMENT, SnmpDefs.kALERT_LOW);
                AddTextInfo(alertElement, ApplianceDefs.kTONERCONTROLPANELSTATE_ELEMENT, SnmpDefs.kALERT_LOW);
            }
            else
            {
                AddTextInfo(alertElement, ApplianceDefs.kTONERLEVEL_ELEMENT, SnmpDefs.kALERT_OK);
            }
            tonerRoot.addElement(alertElement);

            // The consumables use the maintenance kit element rather than a level element, and
            // record OUT rather than EMPTY when a part is exhausted. The drum entry carries the
            // maintKit flags set from D descriptions.
            alertElement = CreateConsumable(ApplianceDefs.kATTR_DRUM);
            if (maintKitOut)
            {
                AddTextInfo(alertElement, ApplianceDefs.kMAINTENANCE_KIT_ELEMENT, SnmpDefs.kALERT_OUT);
                AddTextInfo(alertElement, ApplianceDefs.kMAINTENANCEKIT_CONTROLPANELSTATE_ELEMENT, SnmpDefs.kALERT_OUT);
            }
            else if (maintKitLow)
            {
                AddTextInfo(alertElement, ApplianceDefs.kMAINTENANCE_KIT_ELEMENT, SnmpDefs.kALERT_LOW);
                AddTextInfo(alertElement, ApplianceDefs.kMAINTENANCEKIT_CONTROLPANELSTATE_ELEMENT, SnmpDefs.kALERT_LOW);
            }
            else
            {
                AddTextInfo(alertElement, ApplianceDefs.kMAINTENANCE_KIT_ELEMENT, SnmpDefs.kALERT_OK);
            }
            consumableRoot.addElement(alertElement);

            alertElement = CreateConsumable(ApplianceDefs.kATTR_TRANSFER);
            if (transferKitOut)
            {
                AddTextInfo(alertElement, ApplianceDefs.kMAINTENANCE_KIT_ELEMENT, SnmpDefs.kALERT_OUT);
                AddTextInfo(alertElement, ApplianceDefs.kMAINTENANCEKIT_CONTROLPANELSTATE_ELEMENT, SnmpDefs.kALERT_OUT);
            }
            else if (transferKitLow)
            {
                AddTextInfo(alertElement, ApplianceDefs.kMAINTENANCE_KIT_ELEMENT, SnmpDefs.kALERT_LOW);
                AddTextInfo(alertElement, ApplianceDefs.kMAINTENANCEKIT_CONTROLPANELSTATE_ELEMENT, SnmpDefs.kALERT_LOW);
            }
            else
            {
                AddTextInfo(alertElement, ApplianceDefs.kMAINTENANCE_KIT_ELEMENT, SnmpDefs.kALERT_OK);
            }
            consumableRoot.addElement(alertElement);

            alertElement = CreateConsumable(ApplianceDefs.kATTR_FUSER);
            if (fuserOut)
            {
                AddTextInfo(alertElement, ApplianceDefs.kMAINTENANCE_KIT_ELEMENT, SnmpDefs.kALERT_OUT);
                AddTextInfo(alertElement, ApplianceDefs.kMAINTENANCEKIT_CONTROLPANELSTATE_ELEMENT, SnmpDefs.kALERT_OUT);
            }
            else if (fuserLow)
            {
                AddTextInfo(alertElement, ApplianceDefs.kMAINTENANCE_KIT_ELEMENT, SnmpDefs.kALERT_LOW);
                AddTextInfo(alertElement, ApplianceDefs.kMAINTENANCEKIT_CONTROLPANELSTATE_ELEMENT, SnmpDefs.kALERT_LOW);
            }
            else
            {
                AddTextInfo(alertElement, ApplianceDefs.kMAINTENANCE_KIT_ELEMENT, SnmpDefs.kALERT_OK);
            }
            consumableRoot.addElement(alertElement);
        }

        /// <summary>
        /// Same alert-table walk as query4500_8500ControlPanelAlert, with different decoding.
        /// Toner-low rows are matched on the uppercased description text, toner-out rows on the
        /// group index, and consumable rows on the first letter of the description. It appends
        /// toner elements in the order black, cyan, yellow, magenta, then drum, transfer and fuser.
        /// </summary>
        protected internal virtual void query4550ControlPanelAlert(Pile tonerRoot, Pile consumableRoot)
        {
            var moreEvents = true;
            var tonerBlackLow = false;
            var tonerBlackOut = false;
            var tonerCyanLow = false;
            var tonerCyanOut = false;
            var tonerYellowLow = false;
            var tonerYellowOut = false;
            var tonerMagentaLow = false;
            var tonerMagentaOut = false;
            var imageUnitLow = false;
            var imageUnitOut = false;
            var transferKitLow = false;
            var transferKitOut = false;
            var fuserKitLow = false;
            var fuserKitOut = false;
            var lastMib = "";

            do
            {
                moreEvents = false;
                try
                {
                    var alert4550Oid =
                        SnmpDefs.kOID_PRTALERT_SEVERITYLEVEL;

                    // The xOID:Vy reply shape is unpacked by the same substring steps as in the
                    // 4500/8500 walker.
                    alert4550Oid = QueryTableRowObject(alert4550Oid + lastMib, "kOID_PRTALERT_SEVERITYLEVEL");
                    var alertString1 =
                        alert4550Oid.Substring(alert4550Oid.IndexOf(':'));
                    alertString1 = alertString1.Substring(1, alertString1.Length - 1 - 1);
                    if (alertString1 == null)
                    {
                        return;
                    }
                    alert4550Oid = alert4550Oid.Substring(1, alert4550Oid.IndexOf(':') - 1);

                    var alertString2 =
                        QueryTableRowObject(alert4550Oid, "kOID_PRTALERT_SEVERITYLEVEL");
                    alertString2 =
                        alertString2.Substring(1, alertString2.IndexOf(':') - 1);
                    if (
                        alertString2.StartsWith(SnmpDefs.
                                                               kOID_PRTALERT_SEVERITYLEVEL))
                    {
                        moreEvents = true;
                    }

                    if ((alertString1.Equals(SnmpDefs.kALERT_SEVERITY_3) ||
                                alertString1.Equals(SnmpDefs.kALERT_SEVERITY_5)))
                    {
                        // Only the toner group and the consumable group are decoded; rows in other
                        // groups still advance the walk.
                        var alertType2 = GetNextValue(SnmpDefs.kOID_PRTALERT_GROUP, lastMib);
                        if (alertType2.Equals(SnmpDefs.kALERT_TONER_GROUP_11) || //toner out path
                                    alertType2.Equals(SnmpDefs.
                                        kALERT_CONSUMABLE_GROUP_10)) //consumable low path
                        {
                            // nextColor again holds the alert code, and colorCategory holds the
                            // group index used to identify the cartridge on the toner-out path.
                            var nextColor = GetNextValue(SnmpDefs.kOID_PRTALERT_CODE, lastMib);
                            var colorCategory = GetNextValue(SnmpDefs.kOID_PRTALERT_GROUPINDEX, lastMib);
                            var nextDescription = GetNextValue(SnmpDefs.kOID_PRTALERT_DESCRIPTION, lastMib);
                            // Uppercasing makes the letter and word tests below case-insensitive.
                            var uCaseAlertDescription = nextDescription.ToUpper();

                            //check for toner low entries
                            if (nextColor.Equals(SnmpDefs.kALERT_TONER_LOW_12)) //toner low path
                            {
                                // For descriptions starting with T, any of C, Y, M or K within the
                                // first eleven characters of the uppercased text sets that color's
                                // low flag, so several flags can be set by one description.
                                if (uCaseAlertDescription.Substring(0).StartsWith("T")) // contains the word "Toner"
                                {
                                    // Searching backwards from at most index 10 limits the test to
                                    // the first eleven characters.
                                    var colorSearchStart = Math.Min(10, uCaseAlertDescription.Length - 1);
                                    if (uCaseAlertDescription.LastIndexOf("C", colorSearchStart, StringComparison.Ordinal) != -1)
                                    {
                                        tonerCyanLow = true;
                                    }
                                    if (uCaseAlertDescription.LastIndexOf("Y", colorSearchStart, StringComparison.Ordinal) != -1)
                                    {
                                        tonerYellowLow = true;
                                    }
                                    if (uCaseAlertDescription.LastIndexOf("M", colorSearchStart, StringComparison.Ordinal) != -1)
                                    {
                                        tonerMagentaLow = true;
                                    }
                                    if (uCaseAlertDescription.LastIndexOf("K", colorSearchStart, StringComparison.Ordinal) != -1)
                                    {
                                        tonerBlackLow = true;
                                    }
                                }
                                else if (uCaseAlertDescription.IndexOf("BLACK", StringComparison.Ordinal) != -1) //description only contains the word "Black", since no car index specified in description
                                {
                                    // Without a leading T, the full color words are tried in the
                                    // order black, cyan, magenta, yellow, and only the first match
                                    // sets a flag.
                                    tonerBlackLow = true;
                                }
                                else if (uCaseAlertDescription.IndexOf("CYAN", StringComparison.Ordinal) != -1) //description only contains the word "Cyan", since no car index specified in description
                                {
                                    tonerCyanLow = true;
                                }
                                else if (uCaseAlertDescription.IndexOf("MAGENTA", StringComparison.Ordinal) != -1) //description only contains the word "Magenta", since no car index specified in description
                                {
                                    tonerMagentaLow = true;
                                }
                                else if (uCaseAlertDescription.IndexOf("YELLOW", StringComparison.Ordinal) != -1) //description only contains the word "Yellow", since no car index specified in description
                                {
                                    tonerYellowLow = true;
                                }
                            } //check for toner out entries
                            else
                                if (nextColor.Equals(SnmpDefs.kALERT_TONER_OUT_13))
                                {
                                    // On the toner-out path the description is ignored; the group
                                    // index alone selects the color, compared against the color
                                    // constants.
                                    if (colorCategory.Equals(SnmpDefs.kALERT_CYAN)) // description contains the word "Toner" and cyan is indicated (/9/) in the description, so no need to check this, it can match only with the index

                                    {
                                        tonerCyanOut = true;
                                    }
                                    if (colorCategory.Equals(SnmpDefs.kALERT_YELLOW)) // description contains the word "Toner" and yellow is indicated (/9/) in the description, so no need to check this, it can match only with the index

                                    {
                                        tonerYellowOut = true;
                                    }

                                    if (colorCategory.Equals(SnmpDefs.kALERT_MAGENTA)) // description contains the word "Toner" and magenta is indicated (/9/) in the description, so no need to check this, it can match only with the index
                                    {
                                        tonerMagentaOut = true;
                                    }

                                    if (colorCategory.Equals(SnmpDefs.kALERT_BLACK)) // description contains the word "Toner" and black is indicated (/9/) in the description, so no need to check this, it can match only with the index
                                    {
                                        tonerBlackOut = true;
                                    }
                                }
                                else
                                    if (nextColor.Equals(SnmpDefs.kALERT_CONSUM_LOW_10))
                                    {
                                        // For consumable low rows the first letter decides: D
                                        // gives the drum, T the transfer kit and F the fuser,
                                        // checked in that order.
                                        if (uCaseAlertDescription.Substring(0).StartsWith("D"))
                                            // in this case the description contains the word "Drum" 
                                        {
                                            imageUnitLow = true;
                                        }
                                        else
                                            if (uCaseAlertDescription.Substring(0).StartsWith("T"))
                                            // in this case the description contains the word "Transfer" or "Toner" => could crash.
                                            {
                                                transferKitLow = true;
                                            }
                                            else
                                                if (uCaseAlertDescription.Substring(0).StartsWith("F"))
                                                // in this case the description contains the word "Fuser"
                                                {
                                                    fuserKitLow = true;
                                                }
                                    }
                                    else
                                        if (nextColor.Equals(SnmpDefs.kALERT_CONSUM_OUT_11))
                                        {
                                            // Consumable out rows use the same first-letter rule
                                            // as the low rows above.
                                            if (uCaseAlertDescription.Substring(0).StartsWith("D"))
                                                // in this case the description contains the word "Drum" 
                                            {
                                                imageUnitOut = true;
                                            }
                                            else
                                                if (uCaseAlertDescription.Substring(0).StartsWith("T"))
                                                // in this case the description contains the word "Transfer" or "Toner" => could crash.
                                                {
                                                    transferKitOut = true;
                                                }
                                                else
                                                    if (uCaseAlertDescription.Substring(0).StartsWith("F"))
                                                    // in this case the description contains the word "Fuser"
                                                    {
                                                        fuserKitOut = true;
                                                    }
                                        }
                        }
                    }

                    // The same suffix update and stop rules as the other walkers: prefix removed,
                    // stop on a repeated suffix or a too-short OID.
                    if (moreEvents)
                    {
                        var end = alert4550Oid.Length;
                        var number =
                            SnmpDefs.kOID_PRTALERT_SEVERITYLEVEL.Length;
                        try
                        {
                            var result = alert4550Oid.Substring(number, end - number);

                            if (result.Equals(lastMib))
                            {
                                moreEvents = false;
                            }
                            else
                            {
                                lastMib = result;
                            }
                        }
                        catch (ArgumentOutOfRangeException)
                        {
                            moreEvents = false;
                        }
                    }
                }
                catch (EapMpsBillingDeviceQueryUnsupportedOidException)
                {
                    //catch and bail due to not being able to query, no data is added and error detected elsewhere
                }
                catch (EapMpsBillingDeviceQueryException)
                {
                    //catch and bail due to not being able to query, no data is added and error detected elsewhere
                }
            } while (moreEvents);

            // Set the toner cartridge element and its state if necessary
            var alertElement = CreateTonerInfo(ApplianceDefs.kATTR_BLACK);
            // All seven elements are always appended, with OUT taking precedence over LOW. Here
            // the toners are written in the order black, cyan, yellow, magenta.
            if (tonerBlackOut)
            {
                AddTextInfo(alertElement, ApplianceDefs.kTONERLEVEL_ELEMENT, SnmpDefs.kALERT_EMPTY);
                AddTextInfo(alertElement, ApplianceDefs.kTONERCONTROLPANELSTATE_ELEMENT, SnmpDefs.kALERT_OUT);
            }
            else if (tonerBlackLow)
            {
                AddTextInfo(alertElement, ApplianceDefs.kTONERLEVEL_ELEMENT, SnmpDefs.kALERT_LOW);
                AddTextInfo(alertElement, ApplianceDefs.kTONERCONTROLPANELSTATE_ELEMENT, SnmpDefs.kALERT_LOW);
            }
            else
            {
                AddTextInfo(alertElement, ApplianceDefs.kTONERLEVEL_ELEMENT, SnmpDefs.kALERT_OK);
            }
            tonerRoot.addElement(alertElement);

            alertElement = CreateTonerInfo(ApplianceDefs.kATTR_CYAN);
            if (tonerCyanOut)
            {
                AddTextInfo(alertElement, ApplianceDefs.kTONERLEVEL_ELEMENT, SnmpDefs.kALERT_EMPTY);
                AddTextInfo(alertElement, ApplianceDefs.kTONERCONTROLPANELSTATE_ELEMENT, SnmpDefs.kALERT_OUT);
            }
            else if (tonerCyanLow)
            {
                AddTextInfo(alertElement, ApplianceDefs.kTONERLEVEL_ELEMENT, SnmpDefs.kALERT_LOW);
                AddTextInfo(alertElement, ApplianceDefs.kTONERCONTROLPANELSTATE_ELEMENT, SnmpDefs.kALERT_LOW);
            }
            else
            {
                AddTextInfo(alertElement, ApplianceDefs.kTONERLEVEL_ELEMENT, SnmpDefs.kALERT_OK);
            }
            tonerRoot.addElement(alertElement);

            alertElement = CreateTonerInfo(ApplianceDefs.kATTR_YELLOW);
            if (tonerYellowOut)
            {
                AddTextInfo(alertElement, ApplianceDefs.kTONERLEVEL_ELEMENT, SnmpDefs.kALERT_EMPTY);
                AddTextInfo(alertElement, ApplianceDefs.kTONERCONTROLPANELSTATE_ELEMENT, SnmpDefs.kALERT_OUT);
            }
            else if (tonerYellowLow)
            {
                AddTextInfo(alertElement, ApplianceDefs.kTONERLEVEL_ELEMENT, SnmpDefs.kALERT_LOW);
                AddTextInfo(alertElement, ApplianceDefs.kTONERCONTROLPANELSTATE_ELEMENT, SnmpDefs.kALERT_LOW);
            }
            else
            {
                AddTextInfo(alertElement, ApplianceDefs.kTONERLEVEL_ELEMENT, SnmpDefs.kALERT_OK);
            }
            tonerRoot.addElement(alertElement);

            alertElement = CreateTonerInfo(ApplianceDefs.kATTR_MAGENTA);
            if (tonerMagentaOut)
            {
                AddTextInfo(alertElement, ApplianceDefs.kTONERLEVEL_ELEMENT, SnmpDefs.kALERT_EMPTY);
                AddTextInfo(alertElement, ApplianceDefs.kTONERCONTROLPANELSTATE_ELEMENT, SnmpDefs.kALERT_OUT);
            }
            else if (tonerMagentaLow)
            {
                AddTextInfo(alertElement, ApplianceDefs.kTONERLEVEL_ELEMENT, SnmpDefs.kALERT_LOW);
                AddTextInfo(alertElement, ApplianceDefs.kTONERCONTROLPANELSTATE_ELEMENT, SnmpDefs.kALERT_LOW);
            }
            else
            {
                AddTextInfo(alertElement, ApplianceDefs.kTONERLEVEL_ELEMENT, SnmpDefs.kALERT_OK);
            }
            tonerRoot.addElement(alertElement);

            // The drum entry takes its state from the imageUnit flags, which are set by
            // descriptions starting with D.
            alertElement = CreateConsumable(ApplianceDefs.kATTR_DRUM);
            if (imageUnitOut)
            {
                AddTextInfo(alertElement, ApplianceDefs.kMAINTENANCE_KIT_ELEMENT, SnmpDefs.kALERT_OUT);
                AddTextInfo(alertElement, ApplianceDefs.kMAINTENANCEKIT_CONTROLPANELSTATE_ELEMENT, SnmpDefs.kALERT_OUT);
            }
            else if (imageUnitLow)
            {
                AddTextInfo(alertElement, ApplianceDefs.kMAINTENANCE_KIT_ELEMENT, SnmpDefs.kALERT_LOW);
                AddTextInfo(alertElement, ApplianceDefs.kMAINTENANCEKIT_CONTROLPANELSTATE_ELEMENT, SnmpDefs.kALERT_LOW);
            }
            else
            {
                AddTextInfo(alertElement, ApplianceDefs.kMAINTENANCE_KIT_ELEMENT, SnmpDefs.kALERT_OK);
            }
            consumableRoot.addElement(alertElement);

            alertElement = CreateConsumable(ApplianceDefs.kATTR_TRANSFER);
            if (transferKitOut)
            {
                AddTextInfo(alertElement, ApplianceDefs.kMAINTENANCE_KIT_ELEMENT, SnmpDefs.kALERT_OUT);
                AddTextInfo(alertElement, ApplianceDefs.kMAINTENANCEKIT_CONTROLPANELSTATE_ELEMENT, SnmpDefs.kALERT_OUT);
            }
            else if (transferKitLow)
            {
                AddTextInfo(alertElement, ApplianceDefs.kMAINTENANCE_KIT_ELEMENT, SnmpDefs.kALERT_LOW);
                AddTextInfo(alertElement, ApplianceDefs.kMAINTENANCEKIT_CONTROLPANELSTATE_ELEMENT, SnmpDefs.kALERT_LOW);
            }
            else
            {
                AddTextInfo(alertElement, ApplianceDefs.kMAINTENANCE_KIT_ELEMENT, SnmpDefs.kALERT_OK);
            }
            consumableRoot.addElement(alertElement);

            alertElement = CreateConsumable(ApplianceDefs.kATTR_FUSER);
            if (fuserKitOut)
            {
                AddTextInfo(alertElement, ApplianceDefs.kMAINTENANCE_KIT_ELEMENT, SnmpDefs.kALERT_OUT);
                AddTextInfo(alertElement, ApplianceDefs.kMAINTENANCEKIT_CONTROLPANELSTATE_ELEMENT, SnmpDefs.kALERT_OUT);
            }
            else if (fuserKitLow)
            {
                AddTextInfo(alertElement, ApplianceDefs.kMAINTENANCE_KIT_ELEMENT, SnmpDefs.kALERT_LOW);
                AddTextInfo(alertElement, ApplianceDefs.kMAINTENANCEKIT_CONTROLPANELSTATE_ELEMENT, SnmpDefs.kALERT_LOW);
            }
            else
            {
                AddTextInfo(alertElement, ApplianceDefs.kMAINTENANCE_KIT_ELEMENT, SnmpDefs.kALERT_OK);
            }
            consumableRoot.addElement(alertElement);
        }

        /// <summary>
        /// Alert-table walk over a separate set of CLJ8550 alert OIDs. Only group 10 rows are
        /// decoded, and the alert code together with the group index selects the toner color or the
        /// drum, transfer or fuser part, with no description parsing. Seven elements are then
        /// appended, as in the other control panel methods.
        /// </summary>
        protected internal virtual void query8550ControlPanelAlert(Pile tonerRoot, Pile consumableRoot)
        {
            var moreEvents = true;
            var blackLow = false;
            var blackOut = false;

            var cyanLow = false;
            var cyanOut = false;

            var yellowLow = false;
            var yellowOut = false;

            var magentaLow = false;
            var magentaOut = false;

            var drumLow = false;
            var drumOut = false;

            var transferLow = false;
            var transferOut = false;

            var fuserLow = false;
            var fuserOut = false;

            var lastMib = "";

            do
            {
                moreEvents = false;
                try
                {
                    // The walk starts from the CLJ8550 severity prefix, and lastMib is a suffix
                    // relative to that prefix.
                    var alert8500MFPOid =
                        SnmpDefs.kOID_PRTALERT_SEVERITYLEVEL_CLJ8550;

                    // The reply is unpacked with the same xOID:Vy substring steps as in the other
                    // walkers.
                    alert8500MFPOid = QueryTableRowObject(alert8500MFPOid + lastMib,
                        "kOID_PRTALERT_SEVERITYLEVEL_CLJ8550");
                    var alertString1 =
                        alert8500MFPOid.Substring(alert8500MFPOid.IndexOf(':'));
                    alertString1 = alertString1.Substring(1, alertString1.Length - 1 - 1);
                    if (alertString1 == null)
                    {
                        return;
                    }
                    alert8500MFPOid = alert8500MFPOid.Substring(1, alert8500MFPOid.IndexOf(':') - 1);

                    // The lookahead query uses a different debug tag, but the same rule: a
                    // following row that still starts with the CLJ8550 severity prefix means the
                    // walk continues.
                    var alertString2 =
                        QueryTableRowObject(alert8500MFPOid,
                                            "kOID_CANON_MFP_ALERT_SEVERITY");
                    alertString2 =
                        alertString2.Substring(1, alertString2.IndexOf(':') - 1);
                    if (
                        alertString2.StartsWith(
                            SnmpDefs.
                                kOID_PRTALERT_SEVERITYLEVEL_CLJ8550))
                    {
                        moreEvents = true;
                    }

                    if ((alertString1.Equals(SnmpDefs.kALERT_SEVERITY_3) ||
                                alertString1.Equals(SnmpDefs.kALERT_SEVERITY_5)))
                    {
                        // All three GetNextValue reads use the CLJ8550 variants of the group, code
                        // and group index OIDs.
                        var alertType1 = GetNextValue(SnmpDefs.kOID_PRTALERT_GROUP_CLJ8550, lastMib);
                        // A single group value covers both toner and consumable rows here; the
                        // code decides which kind the row is.
                        if (alertType1.Equals(SnmpDefs.kALERT_GROUP_10))
                        {
                            var alertCode = GetNextValue(SnmpDefs.kOID_PRTALERT_CODE_CLJ8550, lastMib);
                            var alertColor = GetNextValue(SnmpDefs.kOID_PRTALERT_GROUPINDEX_CLJ8550, lastMib);

                            // Toner low and out set flags for every color whose constant equals
                            // the group index; only one can match a given value.
                            if (alertCode.Equals(SnmpDefs.kALERT_TONER_LOW_12))
                            {
                                if (alertColor.Equals(SnmpDefs.kALERT_BLACK))
                                {
                                    blackLow = true;
                                }
                                if (alertColor.Equals(SnmpDefs.kALERT_CYAN))
                                {
                                    cyanLow = true;
                                }
                                if (alertColor.Equals(SnmpDefs.kALERT_YELLOW))
                                {
                                    yellowLow = true;
                                }
                                if (alertColor.Equals(SnmpDefs.kALERT_MAGENTA))
                                {
                                    magentaLow = true;
                                }
                            }
                            else if (alertCode.Equals(SnmpDefs.kALERT_TONER_OUT_9))
                            {
                                if (alertColor.Equals(SnmpDefs.kALERT_BLACK))
                                {
                                    blackOut = true;
                                }
                                if (alertColor.Equals(SnmpDefs.kALERT_CYAN))
                                {
                                    cyanOut = true;
                                }
                                if (alertColor.Equals(SnmpDefs.kALERT_YELLOW))
                                {
                                    yellowOut = true;
                                }
                                if (alertColor.Equals(SnmpDefs.kALERT_MAGENTA))
                                {
                                    magentaOut = true;
                                }
                            }
                            else if (alertCode.Equals(SnmpDefs.kALERT_CONSUM_LOW_10))
                            {
                                // For consumables the group index chooses exactly one of drum,
                                // transfer or fuser through an else-if chain.
                                if (alertColor.Equals(SnmpDefs.kALERT_DRUM))
                                {
                                    drumLow = true;
                                }
                                else if (alertColor.Equals(SnmpDefs.kALERT_TRANSFER))
                                {
                                    transferLow = true;
                                }
                                else if (alertColor.Equals(SnmpDefs.kALERT_FUSER))
                                {
                                    fuserLow = true;
                                }
                            }
                            else if (alertCode.Equals(SnmpDefs.kALERT_CONSUM_OUT_11))
                            {
                                if (alertColor.Equals(SnmpDefs.kALERT_DRUM))
                                {
                                    drumOut = true;
                                }
                                else if (alertColor.Equals(SnmpDefs.kALERT_TRANSFER))
                                {
                                    transferOut = true;
                                }
                                else if (alertColor.Equals(SnmpDefs.kALERT_FUSER))
                                {
                                    fuserOut = true;
                                }
                            }
                        }
                    }

                    // The suffix is taken relative to the CLJ8550 prefix length, not the generic
                    // severity prefix.
                    if (moreEvents)
                    {
                        var end = alert8500MFPOid.Length;
                        var number =
                            SnmpDefs.kOID_PRTALERT_SEVERITYLEVEL_CLJ8550.Length;
                        try
                        {
                            var result = alert8500MFPOid.Substring(number, end - number);

                            if (result.Equals(lastMib))
                            {
                                moreEvents = false;
                            }
                            else
                            {
                                lastMib = result;
                            }
                        }
                        catch (ArgumentOutOfRangeException)
                        {
                            moreEvents = false;
                        }
                    }
                }
                catch (EapMpsBillingDeviceQueryUnsupportedOidException)
                {
                    //returning bad data causes downstream problems, so wait till upper level abort and don't update the crum xml
                }
                catch (EapMpsBillingDeviceQueryException)
                {
                    //returning bad data causes downstream problems, so wait till upper level abort and don't update the crum xml
                }
            } while (moreEvents);

            // Set the toner cartridge element and its state if necessary
            var alertElement = CreateTonerInfo(ApplianceDefs.kATTR_BLACK);
            // Toners are appended in the order black, cyan, magenta, yellow, followed by drum,
            // transfer and fuser, each defaulting to OK when no flag was set.
            if (blackOut)
            {
                AddTextInfo(alertElement, ApplianceDefs.kTONERLEVEL_ELEMENT, SnmpDefs.kALERT_EMPTY);
                AddTextInfo(alertElement, ApplianceDefs.kTONERCONTROLPANELSTATE_ELEMENT, SnmpDefs.kALERT_OUT);
            }
            else if (blackLow)
            {
                AddTextInfo(alertElement, ApplianceDefs.kTONERLEVEL_ELEMENT, SnmpDefs.kALERT_LOW);
                AddTextInfo(alertElement, ApplianceDefs.kTONERCONTROLPANELSTATE_ELEMENT, SnmpDefs.kALERT_LOW);
            }
            else
            {
                AddTextInfo(alertElement, ApplianceDefs.kTONERLEVEL_ELEMENT, SnmpDefs.kALERT_OK);
            }
            tonerRoot.addElement(alertElement);

            alertElement = CreateTonerInfo(ApplianceDefs.kATTR_CYAN);
            if (cyanOut)
            {
                AddTextInfo(alertElement, ApplianceDefs.kTONERLEVEL_ELEMENT, SnmpDefs.kALERT_EMPTY);
                AddTextInfo(alertElement, ApplianceDefs.kTONERCONTROLPANELSTATE_ELEMENT, SnmpDefs.kALERT_OUT);
            }
            else if (cyanLow)
            {
                AddTextInfo(alertElement, ApplianceDefs.kTONERLEVEL_ELEMENT, SnmpDefs.kALERT_LOW);
                AddTextInfo(alertElement, ApplianceDefs.kTONERCONTROLPANELSTATE_ELEMENT, SnmpDefs.kALERT_LOW);
            }
            else
            {
                AddTextInfo(alertElement, ApplianceDefs.kTONERLEVEL_ELEMENT, SnmpDefs.kALERT_OK);
            }
            tonerRoot.addElement(alertElement);

            alertElement = CreateTonerInfo(ApplianceDefs.kATTR_MAGENTA);
            if (magentaOut)
            {
                AddTextInfo(alertElement, ApplianceDefs.kTONERLEVEL_ELEMENT, SnmpDefs.kALERT_EMPTY);
                AddTextInfo(alertElement, ApplianceDefs.kTONERCONTROLPANELSTATE_ELEMENT, SnmpDefs.kALERT_OUT);
            }
            else if (magentaLow)
            {
                AddTextInfo(alertElement, ApplianceDefs.kTONERLEVEL_ELEMENT, SnmpDefs.kALERT_LOW);
                AddTextInfo(alertElement, ApplianceDefs.kTONERCONTROLPANELSTATE_ELEMENT, SnmpDefs.kALERT_LOW);
            }
            else
            {
                AddTextInfo(alertElement, ApplianceDefs.kTONERLEVEL_ELEMENT, SnmpDefs.kALERT_OK);
            }
            tonerRoot.addElement(alertElement);

            alertElement = CreateTonerInfo(ApplianceDefs.kATTR_YELLOW);
            if (yellowOut)
            {
                AddTextInfo(alertElement, ApplianceDefs.kTONERLEVEL_ELEMENT, SnmpDefs.kALERT_EMPTY);
                AddTextInfo(alertElement, ApplianceDefs.kTONERCONTROLPANELSTATE_ELEMENT, SnmpDefs.kALERT_OUT);
            }
            else if (yellowLow)
            {
                AddTextInfo(alertElement, ApplianceDefs.kTONERLEVEL_ELEMENT, SnmpDefs.kALERT_LOW);
                AddTextInfo(alertElement, ApplianceDefs.kTONERCONTROLPANELSTATE_ELEMENT, SnmpDefs.kALERT_LOW);
            }
            else
            {
                AddTextInfo(alertElement, ApplianceDefs.kTONERLEVEL_ELEMENT, SnmpDefs.kALERT_OK);
            }
            tonerRoot.addElement(alertElement);

            // The drum entry is driven by rows whose group index equals the drum constant.
            alertElement = CreateConsumable(ApplianceDefs.kATTR_DRUM);
            if (drumOut)
            {
                AddTextInfo(alertElement, ApplianceDefs.kMAINTENANCE_KIT_ELEMENT, SnmpDefs.kALERT_OUT);
                AddTextInfo(alertElement, ApplianceDefs.kMAINTENANCEKIT_CONTROLPANELSTATE_ELEMENT, SnmpDefs.kALERT_OUT);
            }
            else if (drumLow)
            {
                AddTextInfo(alertElement, ApplianceDefs.kMAINTENANCE_KIT_ELEMENT, SnmpDefs.kALERT_LOW);
                AddTextInfo(alertElement, ApplianceDefs.kMAINTENANCEKIT_CONTROLPANELSTATE_ELEMENT, SnmpDefs.kALERT_LOW);
            }
            else
            {
                AddTextInfo(alertElement, ApplianceDefs.kMAINTENANCE_KIT_ELEMENT, SnmpDefs.kALERT_OK);
            }
            consumableRoot.addElement(alertElement);

            alertElement = CreateConsumable(ApplianceDefs.kATTR_TRANSFER);
            if (transferOut)
            {
                AddTextInfo(alertElement, ApplianceDefs.kMAINTENANCE_KIT_ELEMENT, SnmpDefs.kALERT_OUT);
                AddTextInfo(alertElement, ApplianceDefs.kMAINTENANCEKIT_CONTROLPANELSTATE_ELEMENT, SnmpDefs.kALERT_OUT);
            }
            else if (transferLow)
            {
                AddTextInfo(alertElement, ApplianceDefs.kMAINTENANCE_KIT_ELEMENT, SnmpDefs.kALERT_LOW);
                AddTextInfo(alertElement, ApplianceDefs.kMAINTENANCEKIT_CONTROLPANELSTATE_ELEMENT, SnmpDefs.kALERT_LOW);
            }
            else
            {
                AddTextInfo(alertElement, ApplianceDefs.kMAINTENANCE_KIT_ELEMENT, SnmpDefs.kALERT_OK);
            }
            consumableRoot.addElement(alertElement);

            alertElement = CreateConsumable(ApplianceDefs.kATTR_FUSER);
            if (fuserOut)
            {
                AddTextInfo(alertElement, ApplianceDefs.kMAINTENANCE_KIT_ELEMENT, SnmpDefs.kALERT_OUT);
                AddTextInfo(alertElement, ApplianceDefs.kMAINTENANCEKIT_CONTROLPANELSTATE_ELEMENT, SnmpDefs.kALERT_OUT);
            }
            else if (fuserLow)
            {
                AddTextInfo(alertElement, ApplianceDefs.kMAINTENANCE_KIT_ELEMENT, SnmpDefs.kALERT_LOW);
                AddTextInfo(alertElement, ApplianceDefs.kMAINTENANCEKIT_CONTROLPANELSTATE_ELEMENT, SnmpDefs.kALERT_LOW);
            }
            else
            {
                AddTextInfo(alertElement, ApplianceDefs.kMAINTENANCE_KIT_ELEMENT, SnmpDefs.kALERT_OK);
            }
            consumableRoot.addElement(alertElement);
        }

        /// <summary>
        /// Walks the generic alert table and, for toner-group rows whose code equals the caller's
        /// tonerLow or tonerOut code, sets the control panel state on every TrackedInfo listed
        /// under that color in trapHash. An existing OUT state is never downgraded. Query failures
        /// are logged and rethrown as EapMpsBillingNoDataAddedException.
        /// </summary>
        protected internal virtual void queryTrapTable_Toner(Hashtable trapHash, String tonerLow, String tonerOut)
        {
            var moreEvents = true;
            var lastMib = "";

            do
            {
                moreEvents = false;
                try
                {
                    var alert4500Oid =
                        SnmpDefs.kOID_PRTALERT_SEVERITYLEVEL;

                    // The xOID:Vy reply is unpacked as in the other walkers; here the row OID is
                    // extracted before the value check below.
                    alert4500Oid = QueryTableRowObject(alert4500Oid + lastMib, "kOID_PRTALERT_SEVERITYLEVEL");
                    var alertString1 =
                        alert4500Oid.Substring(alert4500Oid.IndexOf(':'));
                    alertString1 = alertString1.Substring(1, alertString1.Length - 1 - 1);
                    alert4500Oid = alert4500Oid.Substring(1, alert4500Oid.IndexOf(':') - 1);
                    // Leaves the loop without adding anything for this row.
                    if (alertString1 == null) break;

                    var alertString2 =
                        QueryTableRowObject(alert4500Oid, "kOID_PRTALERT_SEVERITYLEVEL");
                    alertString2 =
                        alertString2.Substring(1, alertString2.IndexOf(':') - 1);
                    // Same lookahead rule: another row with the severity prefix keeps the walk
                    // going.
                    if (
                        alertString2.StartsWith(SnmpDefs.
                                                               kOID_PRTALERT_SEVERITYLEVEL))
                    {
                        moreEvents = true;
                    }

                    if (
                        alertString1.Equals(SnmpDefs.kALERT_SEVERITY_3) ||
                            alertString1.Equals(SnmpDefs.kALERT_SEVERITY_5))
                    {
                        // Only severity-3 or severity-5 rows in the toner group reach the trapHash
                        // update.
                        if (GetNextValue(SnmpDefs.kOID_PRTALERT_GROUP, lastMib).Equals(SnmpDefs.
                            kALERT_TONER_GROUP_11))
                        {
                            // The caller's codes are mapped to LOW or OUT; any other code becomes
                            // INVALID and is ignored.
                            String tempColor = GetNextValue(SnmpDefs.kOID_PRTALERT_CODE, lastMib);

                            // tonerLow is compared first, so if both codes were equal, LOW would
                            // win.
                            if (tonerLow.Equals(tempColor))
                                tempColor = SnmpDefs.kALERT_LOW;
                            else if (tonerOut.Equals(tempColor))
                                tempColor = SnmpDefs.kALERT_OUT;
                            else
                                tempColor = SnmpDefs.kALERT_INVALID;

                            // The group index is read only for rows that map to a real state,
                            // saving a query for the others.
                            if (!tempColor.Equals(SnmpDefs.kALERT_INVALID))
                            {
                                // trapHash is keyed by group-index strings that equal one of the
                                // four color constants; other index values are skipped.
                                String tonerCarIndex = GetNextValue(SnmpDefs.kOID_PRTALERT_GROUPINDEX, lastMib);
                                if (tonerCarIndex.Equals(SnmpDefs.kALERT_BLACK) ||
                                    tonerCarIndex.Equals(SnmpDefs.kALERT_CYAN) ||
                                    tonerCarIndex.Equals(SnmpDefs.kALERT_MAGENTA) ||
                                    tonerCarIndex.Equals(SnmpDefs.kALERT_YELLOW))
                                {
                                    // Each value in trapHash must be an ArrayList of TrackedInfo;
                                    // a missing key yields null and the row is skipped.
                                    var alertList = (ArrayList)trapHash[tonerCarIndex];
                                    if (alertList != null)
                                    {
                                        // Every element in the list receives the same state, so a
                                        // color can fan out to several toner records.
                                        for (int a = alertList.Count, i = 0; i < a; i++)
                                        {
                                            try
                                            {
                                                // An element without a panel state simply receives
                                                // one.
                                                var elem = ((TrackedInfo)alertList[i]).getElement(ApplianceDefs.kTONERCONTROLPANELSTATE_ELEMENT);
                                                if (elem == null)
                                                {
                                                    AddTextInfo((TrackedInfo)alertList[i],
                                                        ApplianceDefs.kTONERCONTROLPANELSTATE_ELEMENT, tempColor);
                                                }
                                                else
                                                {
                                                    var status = elem.Value;
                                                    // An existing OUT state is kept; LOW can still be
                                                    // raised to OUT. An element whose state value is
                                                    // null is left unchanged.
                                                    if (status != null && (!status.Equals(SnmpDefs.kALERT_OUT)))
                                                    {
                                                        AddTextInfo(((TrackedInfo)alertList[i]),
                                                            ApplianceDefs.kTONERCONTROLPANELSTATE_ELEMENT,
                                                            tempColor);
                                                    }
                                                }
                                            }
                                            catch (Exception ex)
                                            {
                                                // Failures on a single list entry are logged and the
                                                // loop moves on to the next entry.
                                                EapLog.EapMpsBillingLog.Error("src=SolvoZo, method=queryTrapTable_Toner, address=" + Address?.HostAddress +
                                                    ", exception=" + ex.Message);
                                            }
                                        }
                                    }
                                }
                            }
                        }
                    }

                    // The suffix advance and stop conditions match the other walkers.
                    if (moreEvents)
                    {
                        var end = alert4500Oid.Length;
                        var number =
                            SnmpDefs.kOID_PRTALERT_SEVERITYLEVEL.Length;
                        try
                        {
                            String result = alert4500Oid.Substring(number, (end - number));
                            if (result.Equals(lastMib))
                            {
                                moreEvents = false;
                            }
                            else
                            {
                                lastMib = result;
                            }
                        }
                        catch (ArgumentOutOfRangeException)
                        {
                            moreEvents = false;
                        }
                    }
                }
                catch (EapMpsBillingDeviceQueryUnsupportedOidException ex)
                {
                    EapLog.EapMpsBillingLog.Verbose("src=SolvoZo, method=queryTrapTable_Toner, address=" + Address?.HostAddress + 
                        ",  message=Unsupported OID, oid=" + SnmpDefs.kOID_PRTALERT_SEVERITYLEVEL + ", exception=" + ex.Message);
                    // Unlike the control panel methods, this walker reports query failures to its
                    // caller instead of swallowing them.
                    throw new EapMpsBillingNoDataAddedException("Unsupported OID " + SnmpDefs.kOID_PRTALERT_SEVERITYLEVEL);
                }
                catch (EapMpsBillingDeviceQueryException ex)
                {
                    EapLog.EapMpsBillingLog.Verbose("src=SolvoZo, method=queryTrapTable_Toner, address=" + Address?.HostAddress +
                        ",  message=No data added, oid=" + SnmpDefs.kOID_PRTALERT_SEVERITYLEVEL + ", exception=" + ex.Message);
                    // The general case throws a fixed message without the OID.
                    throw new EapMpsBillingNoDataAddedException("No data added");
                }
            } while (moreEvents);
        }

        /// <summary>
        /// Walks the alert table looking for a row with the caller's severity, group and low code
        /// whose group index is black. It then writes either LOW for both level and panel state, or
        /// OK for the level only. Query failures are logged and rethrown as
        /// EapMpsBillingNoDataAddedException before anything is written.
        /// </summary>
        protected internal virtual void queryTrapTable_BiStateToner(TrackedInfo tonerInfoElement, string mySeverityLevel, string myAlertGroup, 
            string myTonerLow)
        {
            var moreEvents = true;
            var blackLow = false;
            var lastMib = "";

            do
            {
                moreEvents = false;
                try
                {
                    var alert4500Oid =
                        SnmpDefs.kOID_PRTALERT_SEVERITYLEVEL;

                    alert4500Oid = QueryTableRowObject(alert4500Oid + lastMib, "kOID_PRTALERT_SEVERITYLEVEL");
                    var alertString1 =
                        alert4500Oid.Substring(alert4500Oid.IndexOf(':'));
                    alertString1 = alertString1.Substring(1, alertString1.Length - 1 - 1);
                    alert4500Oid = alert4500Oid.Substring(1, alert4500Oid.IndexOf(':') - 1);

                    var alertString2 =
                        QueryTableRowObject(alert4500Oid, "kOID_PRTALERT_SEVERITYLEVEL");
                    alertString2 =
                        alertString2.Substring(1, alertString2.IndexOf(':') - 1);
                    if (
                        alertString2.StartsWith(SnmpDefs.
                                                               kOID_PRTALERT_SEVERITYLEVEL))
                    {
                        moreEvents = true;
                    }

                    // The severity is compared with the caller's value, not with the two fixed
                    // severity constants used by the other walkers.
                    if (alertString1.Equals(mySeverityLevel))
                    {
                        // The group read is skipped entirely for rows of other severities.
                        if (GetNextValue(SnmpDefs.kOID_PRTALERT_GROUP, lastMib).Equals(
                            myAlertGroup))
                        {
                            var alertCode = GetNextValue(SnmpDefs.kOID_PRTALERT_CODE, lastMib);
                            var alertColor = GetNextValue(SnmpDefs.kOID_PRTALERT_GROUPINDEX, lastMib);

                            // Only black is tracked; low alerts for other colors have no effect.
                            if (alertCode.Equals(myTonerLow) &&
                                alertColor.Equals(SnmpDefs.kALERT_BLACK))
                            {
                                blackLow = true;
                            }
                        }
                    }

                    if (moreEvents)
                    {
                        var end = alert4500Oid.Length;
                        var number =
                            SnmpDefs.kOID_PRTALERT_SEVERITYLEVEL.Length;
                        try
                        {
                            var result = alert4500Oid.Substring(number, end - number);

                            if (result.Equals(lastMib))
                            {
                                moreEvents = false;
                            }
                            else
                            {
                                lastMib = result;
                            }
                        }
                        catch (ArgumentOutOfRangeException)
                        {
                            moreEvents = false;
                        }
                    }
                }
                catch (EapMpsBillingDeviceQueryUnsupportedOidException ex)
                {
                    EapLog.EapMpsBillingLog.Verbose("src=SolvoZo, method=queryTrapTable_Toner, address=" + Address?.HostAddress + 
                        ",  message=Unsupported OID, oid=" + SnmpDefs.kOID_PRTALERT_SEVERITYLEVEL + ", exception=" + ex.Message);
                    throw new EapMpsBillingNoDataAddedException("Unsupported OID " + SnmpDefs.kOID_PRTALERT_SEVERITYLEVEL);
                }
                catch (EapMpsBillingDeviceQueryException ex)
                {
                    EapLog.EapMpsBillingLog.Verbose("src=SolvoZo, method=queryTrapTable_Toner, address=" + Address?.HostAddress +
                        ",  message=No data added, oid=" + SnmpDefs.kOID_PRTALERT_SEVERITYLEVEL + ", exception=" + ex.Message);
                    throw new EapMpsBillingNoDataAddedException("No data added");
                }
            } while (moreEvents);

            //set the status in this one instance
            if (blackLow)
            {
                // Written once after the walk, into the single element the caller passed.
                AddTextInfo(tonerInfoElement, ApplianceDefs.kTONERLEVEL_ELEMENT, SnmpDefs.kALERT_LOW);
                AddTextInfo(tonerInfoElement, ApplianceDefs.kTONERCONTROLPANELSTATE_ELEMENT, SnmpDefs.kALERT_LOW);
            }
            else
            {
                AddTextInfo(tonerInfoElement, ApplianceDefs.kTONERLEVEL_ELEMENT, SnmpDefs.kALERT_OK);
            }
        }

        /// <summary>
        /// Reports whether the cartridge status bytes show a valid entry with the kGENUINE_HP bit
        /// set. The raw authentication byte is written as an unsigned number whenever the valid bit
        /// is set. A reply shorter than four bytes, or with the valid bit clear, writes nothing and
        /// returns false.
        /// </summary>
        protected internal virtual bool authenticateCartridge(TrackedInfo infoElement, SByte[] byteResult,
            int length, int validIndex,
            int authIndex, int kvalid_status_mask)
        {
            // Starts as false and becomes true only in one branch.
            var genuine = false;
            // The length check covers four bytes only; validIndex and authIndex are used without
            // their own bounds check.
            if (byteResult.Length >= 4)
            {
                // Check for authentic HP cartridge.
                if (isCollectionBitSet(byteResult[validIndex], SnmpDefs.
                                                                          kVALID_STATUS_MASK))
                {
                    // The genuine test masks the signed byte directly; bits in the low eight
                    // positions are unaffected by sign extension.
                    if ((byteResult[authIndex] & SnmpDefs.kGENUINE_HP) !=
                            0)
                    {
                        genuine = true;
                    }
                    // The explicit byte cast reinterprets the signed value in the default
                    // unchecked context, so -128 is written as "128".
                    AddTextInfo(infoElement, ApplianceDefs.
                                                      kCARTRIDGE_AUTHENTICATION_ELEMENT,
                                                  Convert.ToString(((Byte)byteResult[authIndex] )));
                }
            }
            // The element is written regardless of the genuine result, as long as the valid bit
            // was set.
            return genuine;
        }

        //used to indicate if toner is low and whatnot for specific trap table values
        protected internal virtual void decodeConsumableBitsAndSetControlPanelState(Hashtable trapHash, string color, int bitsTocheck, 
            string alertCode, SByte mask)
        {
            // If any bit of mask is set in bitsTocheck, writes alertCode as the panel state of the
            // first TrackedInfo listed under color. An existing OUT is never overwritten. The
            // color key must exist with at least one entry, or the cast and index throw.
            if ((bitsTocheck & mask) != 0)
            {
                // Only element [0] of the list is updated, even if the list holds several.
                var infoToUpdate = (TrackedInfo)((ArrayList)trapHash[color])[0];
                string currentState = "";
                TrackedInfo state = infoToUpdate.getElement(ApplianceDefs.kTONERCONTROLPANELSTATE_ELEMENT);
                if (state != null)
                    currentState = state.Value;

                // A missing state counts as an empty string, so it is always filled in; only OUT
                // blocks the update.
                if (!SnmpDefs.kALERT_OUT.Equals(currentState))
                {
                    AddTextInfo(infoToUpdate, ApplianceDefs.kTONERCONTROLPANELSTATE_ELEMENT, alertCode);
                }
            }
        }

        //used to evaluate toner out or toner low for some series of devices
        protected internal virtual void decodeByteResults_AddTextInfoElement(TrackedInfo infoElement, SByte[] byteResult,
            SByte[][] alerts, String[][] usageStrings)
        {
            // Treats alerts and usageStrings as parallel tables: alerts[i] holds a byte index and
            // a bit mask, and usageStrings[i] holds an element name and the value to write when
            // that bit is set. usageStrings needs at least as many rows as alerts. Nothing happens
            // for replies shorter than four bytes.
            if (byteResult.Length >= 4)
            {
                var alerter = 0;
                var evaluator = 1;
                var usageTag = 0;
                var result = 1;

                // Every alert row is tested; several rows may write to the same element, and later
                // rows overwrite earlier ones unless the state is OUT.
                for (var i = 0; i < alerts.Length; i++)
                {
                    // The byte index is stored as an sbyte, so the table can address only bytes 0
                    // to 127 of the reply.
                    var alertVal = byteResult[alerts[i][alerter]];
                    SByte alertType = alerts[i][evaluator];
                    // For example, with a byte of 0x0C and a mask of 0x04, the bit is set and the
                    // row's value is written.
                    if ((alertVal & alertType) != 0)
                    {
                        string currentState = "";
                        TrackedInfo state = infoElement.getElement(usageStrings[i][usageTag]);
                        if (state != null)
                            currentState = state.Value;

                        // As elsewhere, OUT is sticky: once written it is not replaced by a later
                        // match.
                        if (!SnmpDefs.kALERT_OUT.Equals(currentState))
                        {
                            AddTextInfo(infoElement, usageStrings[i][usageTag], usageStrings[i][result]);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Returns the position of the first matching mask as text, scanning byte 3, then byte 2,
        /// then byte 1, with offsets 0, 8 and 16. For example, no match in byte 3 and mask index 2
        /// set in byte 2 give "10". Returns null when nothing matches or the reply is shorter than
        /// four bytes.
        /// </summary>
        protected internal virtual string decodeByteResults_GetColorBit(SByte[] byteResult, SByte[] bitMasks)
        {
            if (byteResult.Length >= 4)
            {
                //byte 4 legend 1, mask 0
                //byte 4 legend 2 and 3, mask 1
                //byte 4 legend 4 and 5, mask 2
                //byte 4 legend 6 and 7, mask 3
                //byte 4 legend 8 and 9, mask 4
                //byte 4 legend 10 and 11, mask 5
                //byte 4 legend 12 and 13, mask 6
                //byte 4 legend 14 and 15, mask 7
                var index = byteResult[3];
                // The first matching mask wins, so the order of bitMasks decides the result when
                // several bits are set.
                for (var len = 0; len < bitMasks.Length; len++)
                {
                    SByte mask = bitMasks[len];
                    if (isCollectionBitSet(index, mask))
                    {
                        return Convert.ToString(len);
                    }
                }

                //byte 3 legend 16 and 17, mask 0
                //byte 3 legend 18 and 19, mask 1
                //byte 3 legend 20 and 21, mask 2
                //byte 3 legend 22 and 23, mask 3
                //byte 3 legend 24 and 25, mask 4
                //byte 3 legend 26 and 27, mask 5
                //byte 3 legend 28 and 29, mask 6
                //byte 3 legend 30 and 31, mask 7
                index = byteResult[2];
                // Byte 2 is examined only when byte 3 had no match.
                for (var len = 0; len < bitMasks.Length; len++)
                {
                    SByte mask = bitMasks[len];
                    if (isCollectionBitSet(index, mask))
                    {
                        // The offset of 8 means results from byte 2 start after the eight
                        // positions reserved for byte 3.
                        len = len + 8;
                        return Convert.ToString(len);
                    }
                }

                //byte 2 legend 32 and 33, mask 0
                //byte 2 legend 34 and 35, mask 1
                //byte 2 legend 36 and 37, mask 2
                //byte 2 legend 38 and 39, mask 3
                //byte 2 legend 40 and 41, mask 4
                //byte 2 legend 42 and 43, mask 5
                //byte 2 legend 44 and 45, mask 6
                //byte 2 legend 46 and 47, mask 7
                index = byteResult[1];
                // Byte 1 is the last byte checked; byte 0 is never examined.
                for (var len = 0; len < bitMasks.Length; len++)
                {
                    SByte mask = bitMasks[len];
                    if (isCollectionBitSet(index, mask))
                    {
                        // With an offset of 16, mask index 0 in byte 1 yields "16".
                        len = len + 16;
                        return Convert.ToString(len);
                    }
                }
            }

            // null tells the caller that no color bit was found, including for short replies.
            return null;
        }
        #endregion

        #region Utilities
        /// <summary>
        /// Interprets up to four signed bytes as a big-endian 32-bit integer. Shorter arrays are
        /// padded with leading zeros, so {0x01, 0x02} gives 258, and {0xFF, 0xFF, 0xFF, 0xFF} gives
        /// -1.
        /// </summary>
        protected internal int convertBytesToInt(SByte[] bytes)
        {
            // Each sbyte is reinterpreted as a byte, so -1 becomes 255 without any sign handling.
            byte[] vals = Array.ConvertAll(bytes, e => (byte)e);
            var finalBytes = new byte[4];
            // For arrays longer than four bytes, copySize is 4 and the copy below takes the first
            // four bytes.
            var copySize = Math.Min(vals.Length, finalBytes.Length);
            // Copying into the tail of the buffer right-aligns the data, so missing high-order
            // bytes are zero.
            Array.Copy(vals, 0, finalBytes, (finalBytes.Length - copySize), copySize);

            // BitConverter reads in machine byte order, and NetworkToHostOrder then swaps on
            // little-endian machines, so the result is big-endian on any host.
            return System.Net.IPAddress.NetworkToHostOrder(BitConverter.ToInt32(finalBytes, 0));
        }

    #endregion

    #region EIO info - HP Standards

        /// <summary>
        /// Query information all EIO slots and save the results.
        /// </summary>
        /// <param name="eioPile">Root pile that will contain the queried data for all EIO slots</param>
        protected internal virtual void queryEioInfo(Pile eioPile)
        {
            // Queries slots starting at 1 and stops at the first slot whose type query throws. The
            // post-increment compares the old value, so with kMAX_NUMBER_EIO_SLOT equal to N,
            // slots 1 through N + 1 are tried.
            var slot = 1;
            bool showing;
            do
            {
                // The slot number is passed as text because it is concatenated into the OID.
                showing = queryEioInfo(eioPile, Convert.ToString(slot));
                // A false result ends the walk, which happens only when the type query failed.
                if (!showing) break;
            } while (slot++ <= SnmpDefs.kMAX_NUMBER_EIO_SLOT);
        }

        /// <summary>
        /// Query information about the specified EIO slot and save the results.
        /// </summary>
        /// <param name="eioPile">Root pile that will contain the queried EIO slot data</param>
        /// <param name="eioSlotNumber">EIO slot number to query</param>
        protected internal virtual bool queryEioInfo(Pile eioPile, string eioSlotNumber)
        {
            // Returns false only when the type query throws, which stops the caller's slot walk.
            // An empty slot returns true without adding anything, so the walk continues. Otherwise
            // an element with slot, type, model and manufacturer info is appended, and the last
            // two are left empty if their queries fail.
            string eioType;
            try
            {
                // The OID is composed as the EIO prefix, then the slot number, then the type
                // suffix.
                string mibToSend = SnmpDefs.kOID_HP_EIO + eioSlotNumber + SnmpDefs.kOID_HP_EIO_TYPE;
                eioType = QueryIntegerObject(mibToSend, false, "kOID_HP_EIO" + eioSlotNumber + "kOID_HP_EIO_TYPE");
            }
            catch (Exception)
            {
                // Every exception type is caught here, so a parse or transport error also ends the
                // caller's walk.
                return false;
            }

            // Both sides are uppercased with the invariant culture, making the empty-slot test
            // case-insensitive.
            if (eioType.ToUpperInvariant().Equals(SnmpDefs.kEMPTY_EIO_SLOT.ToUpperInvariant()))
            {
                return true;
            }

            // The empty default is what gets stored when the model query fails.
            string eioModelName = "";
            try
            {
                string mibToSend = SnmpDefs.kOID_HP_EIO + eioSlotNumber + SnmpDefs.kOID_HP_EIO_MODEL_NAME;
                eioModelName = QueryStringObject(mibToSend, false, "kOID_HP_EIO" + eioSlotNumber + "kOID_HP_EIO_MODEL_NAME");
            }
            catch (Exception)
            {
                // leave the model name empty
            }

            string eioManufacInfo = "";
            try
            {
                string mibToSend = SnmpDefs.kOID_HP_EIO + eioSlotNumber + SnmpDefs.kOID_HP_EIO_MANUFACT_INFO;
                eioManufacInfo = QueryStringObject(mibToSend, false, "kOID_HP_EIO" + eioSlotNumber + "kOID_HP_EIO_MANUFACT_INFO");
            }
            catch (Exception)
            {
                // leave the manufacturer info empty
            }

            // The element is built only for occupied slots whose type could be read.
            TrackedInfo eioElement = CreateEioInfo();

            AddTextInfo(eioElement, ApplianceDefs.kEIO_SLOT_ELEMENT, eioSlotNumber);
            AddTextInfo(eioElement, ApplianceDefs.kEIO_TYPE_ELEMENT, eioType);
            AddTextInfo(eioElement, ApplianceDefs.kEIO_MODEL_NAME_ELEMENT, eioModelName);
            AddTextInfo(eioElement, ApplianceDefs.kEIO_MANUF_INFO_ELEMENT, eioManufacInfo);
            eioPile.addElement(eioElement);
            // true keeps queryEioInfo(Pile) moving to the next slot.
            return true;
        }

        /// <summary>
        /// Makes a fresh device query on every call; a result of exactly "2" means enabled. An
        /// unsupported OID gives false, and other query exceptions propagate to the duplex helpers
        /// that call it.
        /// </summary>
        protected bool ImpressionBasedDuplexCountsAreEnabled()
        {
            bool impressionBasedDuplexCountingAccessoryEnabled = false;

            try
            {
                string oid = SnmpDefs.kOID_IMPRESSION_BASED_DUPLEX_COUNT_SUPPORTED;
                // Exact ordinal string equality: " 2" or "02" would not count as enabled.
                const string expectedValue = "2";
                // Retry is off and the OID doubles as the debug tag.
                string currentValue = QueryIntegerObject(oid, false, oid);

                // Any value other than "2" leaves the result false.
                if (currentValue.Equals(expectedValue))
                {
                    impressionBasedDuplexCountingAccessoryEnabled = true;
                }
            }
            catch (EapMpsBillingDeviceQueryUnsupportedOidException)
            {
                //leave the semantics as before
            }

            return impressionBasedDuplexCountingAccessoryEnabled;
        }

        /// <summary>
        /// Collects six per-cartridge values plus the firmware date code. The per-cartridge OIDs
        /// are built as base OID, ".", cartridgeColorIndex and ".0". Each step catches only
        /// EapMpsBillingNoDataAddedException and logs it, so one missing value does not stop the
        /// rest, but any other exception ends the sequence.
        /// </summary>
        protected void RetrieveCartridgeVerificationInfo(TrackedInfo tonerInfoElement,
                                                                      string cartridgeColorIndex)
        {
            // Record consumable digital signature
            try
            {
                // For example, a cartridgeColorIndex of "1" yields the signature base OID followed
                // by ".1.0".
                queryOnlineCartridgeVerificationDigitalSignature(tonerInfoElement,
                                   SnmpDefs.
                                       kOID_OCV_CONSUMABLE_MANUFACTURER_DIGITAL_SIGNATURE + "." +
                                   cartridgeColorIndex +
                                   ".0",
                                   ApplianceDefs.
                                       kCONSUMABLE_STATUS_MANUFACTURING_DIGITAL_SIGNATURE_ELEMENT);
            }
            catch (EapMpsBillingNoDataAddedException ex)
            {
                EapLog.EapMpsBillingLog.Verbose("src=SolvoZo, method=RetrieveCartridgeVerificationInfo, address=" + Address?.HostAddress + 
                    ", message=No data added, exception=" + ex.Message);
            }

            // Record consumable cartridge model
            try
            {
                // The model, like the signature, manufacturing date and serial number, is read as
                // an ASCII string.
                queryOnlineCartridgeVerificationCartridgeModel(tonerInfoElement,
                                                                                  SnmpDefs.
                                                                                      kOID_OCV_CONSUMABLE_STATUS_CARTRIDGE_MODEL +
                                                                                  "." +
                                                                                  cartridgeColorIndex +
                                                                                  ".0",
                                                                                  ApplianceDefs.
                                                                                      kCONSUMABLE_STATUS_CARTRIDGE_MODEL_ELEMENT);
            }
            catch (EapMpsBillingNoDataAddedException ex)
            {
                EapLog.EapMpsBillingLog.Verbose("src=SolvoZo, method=RetrieveCartridgeVerificationInfo, address=" + Address?.HostAddress +
                    ", message=No data added, exception=" + ex.Message);
            }

            // Record consumable total capacity
            try
            {
                queryOnlineCartridgeVerificationTotalCapacity(tonerInfoElement,
                                                                                 SnmpDefs.
                                                                                     kOID_OCV_CONSUMABLE_STATUS_TOTAL_CAPACITY +
                                                                                 "." +
                                                                                 cartridgeColorIndex +
                                                                                 ".0",
                                                                                 ApplianceDefs.
                                                                                     kCONSUMABLE_STATUS_TOTAL_CAPACITY_ELEMENT);
            }
            catch (EapMpsBillingNoDataAddedException ex)
            {
                EapLog.EapMpsBillingLog.Verbose("src=SolvoZo, method=RetrieveCartridgeVerificationInfo, address=" + Address?.HostAddress +
                    ", message=No data added, exception=" + ex.Message);
            }

            // Record consumable manufacturing date
            try
            {
                queryOnlineCartridgeVerificationManufacturingDate(tonerInfoElement,
                   SnmpDefs.kOID_OCV_CONSUMABLE_STATUS_MANUFACTURING_DATE + "." + cartridgeColorIndex +
                                    ".0",
                                    ApplianceDefs.
                                        kCONSUMABLE_STATUS_MANUFACTURING_DATE_ELEMENT);
            }
            catch (EapMpsBillingNoDataAddedException ex)
            {
                EapLog.EapMpsBillingLog.Verbose("src=SolvoZo, method=RetrieveCartridgeVerificationInfo, address=" + Address?.HostAddress +
                    ", message=No data added, exception=" + ex.Message);
            }

            // Record consumable serial number
            try
            {
                queryOnlineCartridgeVerificationSerialNumber(tonerInfoElement,
                                                                               SnmpDefs.
                                                                                   kOID_OCV_CONSUMABLE_STATUS_SERIAL_NUMBER +
                                                                               "." + cartridgeColorIndex +
                                                                               ".0",
                                                                               ApplianceDefs.
                                                                                   kCONSUMABLE_STATUS_SERIAL_NUMBER_ELEMENT);
            }
            catch (EapMpsBillingNoDataAddedException ex)
            {
                EapLog.EapMpsBillingLog.Verbose("src=SolvoZo, method=RetrieveCartridgeVerificationInfo, address=" + Address?.HostAddress +
                    ", message=No data added, exception=" + ex.Message);
            }

            // Record consumable current state
            try
            {
                queryOnlineCartridgeVerificationCurrentState(tonerInfoElement,
                                                                              SnmpDefs.
                                                                                  kOID_OCV_CONSUMABLE_CURRENT_STATE +
                                                                              "." + cartridgeColorIndex +
                                                                              ".0",
                                                                              ApplianceDefs.
                                                                                  kCONSUMABLE_CURRENT_STATE_ELEMENT);
            }
            catch (EapMpsBillingNoDataAddedException ex)
            {
                EapLog.EapMpsBillingLog.Verbose("src=SolvoZo, method=RetrieveCartridgeVerificationInfo, address=" + Address?.HostAddress +
                    ", message=No data added, exception=" + ex.Message);
            }

            // Record printer firmware info
            try
            {
                // The firmware date code uses a fixed OID with no cartridge index, so it is the
                // same for every cartridge passed in.
                queryOnlineCartridgeVerificationFirmwareDateCode(tonerInfoElement,
                                                                                    SnmpDefs.
                                                                                        kOID_OCV_FIRMWARE_DATE_CODE,
                                                                                    ApplianceDefs.
                                                                                        kFIRMWARE_DATE_CODE_ELEMENT);
            }
            catch (EapMpsBillingNoDataAddedException ex)
            {
                EapLog.EapMpsBillingLog.Verbose("src=SolvoZo, method=RetrieveCartridgeVerificationInfo, address=" + Address?.HostAddress +
                    ", message=No data added, exception=" + ex.Message);
            }
        }

        /// <summary>
        /// Each private wrapper forwards to the inherited ASCII, integer or hex query helper that
        /// matches the value's encoding.
        /// </summary>
        private void queryOnlineCartridgeVerificationFirmwareDateCode(TrackedInfo tonerInfoElement, string oid, string elementName)
        {
            QueryOnlineCartridgeVerificationAsciiString(tonerInfoElement, oid, elementName);
        }

        private void queryOnlineCartridgeVerificationCartridgeModel(TrackedInfo tonerInfoElement, string oid,
                                                                      string elementName)
        {
            QueryOnlineCartridgeVerificationAsciiString(tonerInfoElement, oid, elementName);
        }

        /// <summary>
        /// Total capacity is the only value read through the integer helper.
        /// </summary>
        private void queryOnlineCartridgeVerificationTotalCapacity(TrackedInfo tonerInfoElement, string oid,
                                                                           string elementName)
        {
            QueryOnlineCartridgeVerificationInteger(tonerInfoElement, oid, elementName);
        }

        private void queryOnlineCartridgeVerificationManufacturingDate(TrackedInfo tonerInfoElement, string oid,
                                                                             string elementName)
        {
            QueryOnlineCartridgeVerificationAsciiString(tonerInfoElement, oid, elementName);
        }

        private void queryOnlineCartridgeVerificationSerialNumber(TrackedInfo tonerInfoElement, string oid,
                                                                        string elementName)
        {
            QueryOnlineCartridgeVerificationAsciiString(tonerInfoElement, oid, elementName);
        }

        private void queryOnlineCartridgeVerificationDigitalSignature(TrackedInfo tonerInfoElement, string oid,
                                                                            string elementName)
        {
            QueryOnlineCartridgeVerificationAsciiString(tonerInfoElement, oid, elementName);
        }

        /// <summary>
        /// The current state is the only value read through the hex helper.
        /// </summary>
        private void queryOnlineCartridgeVerificationCurrentState(TrackedInfo tonerInfoElement, string oid,
                                                                        string elementName)
        {
            QueryOnlineCartridgeVerificationHex(tonerInfoElement, oid, elementName);
        }

        #endregion
    }
}
