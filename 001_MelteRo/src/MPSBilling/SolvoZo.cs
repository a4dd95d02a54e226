using System;
using System.Collections;
using System.Linq;
using System.Globalization;

using EapNetworkLib;
using MPSBilling.Exceptions;
using MPSBilling.Protocols;
using MPSBilling.Device.Action;
using MPSBilling.Printers.Common;

namespace MPSBilling
{
    /// <summary>
    /// Abstract base whose protected internal virtual helpers are meant to be combined by
    /// subclasses into a device report. Any helper can be overridden individually. The constructor
    /// only forwards its arguments to DeviceTemplate, which supplies the address used in log lines
    /// and the query methods called throughout.
    /// </summary>
    public abstract class SolvoZo : DeviceTemplate
    {
        /// <summary>
        /// Community string for SNMP get requests, exposed as a virtual property so a device class
        /// can return a different one.
        /// </summary>
        public virtual string SnmpGetCommunityName { get { return "Public"; } }

        /// <summary>
        /// Probes support by issuing the disk total page count query and discarding the value. Only
        /// DeviceQueryUnsupportedOidException yields false; any other query failure propagates to
        /// the caller. Every read of the property sends a new query, so a caller that tests it
        /// several times pays for several round trips.
        /// </summary>
        protected internal virtual Boolean DiskTotalPageCountSupported
        {
            get
            {
                try
                {
                    QueryFloatObject(SnmpDefs.kOID_TOTAL_DISK_PAGE_COUNT, "kOID_TOTAL_DISK_PAGE_COUNT");
                }
                catch (DeviceQueryUnsupportedOidException)
                {
                    return false;
                }

                return true;
            }            
        }

        /// <summary>
        /// Same probe pattern as DiskTotalPageCountSupported, but it uses the letter simplex
        /// counter as the sign that per-paper-size counts exist. A device that reports only that
        /// one OID as unsupported is treated as having no size counts, even if other sizes would
        /// answer.
        /// </summary>
        protected internal virtual Boolean PaperSizeCountSupported
        {
            get
            {
                try
                {
                    QueryIntegerObject(SnmpDefs.kOID_LETTER_SIMPLEX_COUNT, "kOID_LETTER_SIMPLEX_COUNT");
                }
                catch (DeviceQueryUnsupportedOidException)
                {
                    return false;
                }

                return true;
            }            
        }

        /// <summary>
        /// Adds no construction state of its own. Credentials and address pass straight to
        /// DeviceTemplate.
        /// </summary>
        public SolvoZo(
            NetLibDeviceCredentials   credentials,
            DeviceAddress             deviceAddress) 
            : base(credentials, deviceAddress)
        {
        }

        /// <summary>
        /// Builds one page-count element from the usage, marking and media descriptors, stores the
        /// integer answer for oidToQuery under elementType, and appends the element to root. The
        /// query runs before addElement, so a failing OID throws to the caller and leaves root
        /// unchanged.
        /// </summary>
        protected internal virtual void queryIntegerObjectAndAddToPile(
                                            Pile        root, 
                                            String      usageTypeDesc, 
                                            String      markingTypeDesc, 
                                            String      mediaTypeDesc, 
                                            String      elementType, 
                                            String      oidToQuery, 
                                            String      debugInfo)
        {
            TrackedInfo pageCounts = CreatePageCounts(usageTypeDesc, markingTypeDesc, mediaTypeDesc);

            AddTextInfo(pageCounts,
                        elementType,
                        QueryIntegerObject(oidToQuery, debugInfo));

            root.addElement(pageCounts);
        }

        /// <summary>
        /// Variant of queryIntegerObjectAndAddToPile for an element the caller already owns. The
        /// answer is added to element and nothing is appended to any pile; query exceptions
        /// propagate.
        /// </summary>
        protected internal virtual void queryIntegerObjectAndAddToTrackedInfo(
                                            TrackedInfo  element,
                                            String       elementType,
                                            String       oidToQuery,
                                            String       debugInfo)
        {
            AddTextInfo(element,
                        elementType,
                        QueryIntegerObject(oidToQuery, debugInfo));
        }

        /// <summary>
        /// Convenience overload for the device-wide disk page counter. A subclass that needs
        /// another OID calls the three-argument overload instead.
        /// </summary>
        protected internal virtual void queryDiskTotalPageCount(
                                            TrackedInfo  pageCounts)
        {
            queryDiskTotalPageCount(pageCounts, SnmpDefs.kOID_TOTAL_DISK_PAGE_COUNT, "kOID_TOTAL_DISK_PAGE_COUNT");                
        }

        /// <summary>
        /// Reads oidToQuery as a float string and stores it as the total page count, tagged with
        /// the image-count source attribute. That tag distinguishes it from the integer counters,
        /// which queryMonoPageCount and queryColorPageCount tag with the page-count source.
        /// </summary>
        protected internal virtual void queryDiskTotalPageCount(
                                            TrackedInfo  pageCounts,
                                            String       oidToQuery,
                                            String debugInfo)
        {
            AddTextInfo(pageCounts,
                        ApplianceDefs.kTOTALPAGECOUNT_ELEMENT,
                        QueryFloatObject(oidToQuery, debugInfo))
                .setAttribute(ApplianceDefs.kPAGECOUNTSOURCE_ATTRIBUTE,
                              ApplianceDefs.kATTR_IMAGECOUNT);
        }

        /// <summary>
        /// Stores the mono page counter as the total page count with the page-count source. An
        /// unsupported OID or any other failure propagates, and nothing is added.
        /// </summary>
        protected internal virtual void queryMonoPageCount(
            TrackedInfo  pageCounts)
        {
            AddTextInfo(pageCounts,
                        ApplianceDefs.kTOTALPAGECOUNT_ELEMENT,
                        QueryIntegerObject(SnmpDefs.kOID_MONO_PAGE_COUNT, "MonoPageCount"))
                .setAttribute(ApplianceDefs.kPAGECOUNTSOURCE_ATTRIBUTE,
                              ApplianceDefs.kATTR_PAGECOUNT);
        }

        /// <summary>
        /// Builds the value element by hand and attaches it with setElement under the total page
        /// count name, instead of going through AddTextInfo. The stored value is the raw colour
        /// counter string, carrying the page-count source attribute.
        /// </summary>
        protected internal virtual void queryColorPageCount(
                                            TrackedInfo  pageCounts)
        {
            TrackedInfo temp = new TrackedInfo();

            temp.Value = QueryIntegerObject(SnmpDefs.kOID_COLOR_PAGE_COUNT, "kOID_COLOR_PAGE_COUNT");

            temp.setAttribute(ApplianceDefs.kPAGECOUNTSOURCE_ATTRIBUTE,
                              ApplianceDefs.kATTR_PAGECOUNT);

            pageCounts.setElement(ApplianceDefs.kTOTALPAGECOUNT_ELEMENT, temp);                
        }

        /// <summary>
        /// Derives colour pages as total minus mono rather than reading a colour OID; for example,
        /// 1000 total and 600 mono give 400. Both queries must succeed and parse as integers,
        /// otherwise the exception propagates and nothing is written.
        /// </summary>
        protected internal virtual void queryCalculateColorPageCount(
            TrackedInfo pageCounts)
        {
            Int32 totalPages = Int32.Parse(QueryIntegerObject(SnmpDefs.kOID_TOTAL_PAGE_COUNT,"kOID_TOTAL_PAGE_COUNT"));
            Int32 monoPages = Int32.Parse(QueryIntegerObject(SnmpDefs.kOID_MONO_PAGE_COUNT,"kOID_MONO_PAGE_COUNT"));
            Int32 colorPageCount = totalPages - monoPages;
            AddTextInfo(pageCounts, ApplianceDefs.kTOTALPAGECOUNT_ELEMENT, Convert.ToString(colorPageCount)).setAttribute(ApplianceDefs.kPAGECOUNTSOURCE_ATTRIBUTE, ApplianceDefs.kATTR_PAGECOUNT);
        }

        /// <summary>
        /// Reads the device-wide duplex counter and, when impression-based counting is on, halves
        /// it with integer division, so 501 becomes 250. An unsupported OID leaves pageCounts
        /// without a duplex element. A value that is not a plain integer throws FormatException
        /// from Int32.Parse.
        /// </summary>
        protected internal virtual void queryDuplexPageCount(
                                            TrackedInfo  pageCounts)
        {
            try
            {
                String duplexCount = QueryIntegerObject(SnmpDefs.kOID_DUPLEX_PAGE_COUNT
                                                       , SnmpDefs.kOID_DUPLEX_PAGE_COUNT);

                Int32 duplexCountValue = Int32.Parse(duplexCount, CultureInfo.InvariantCulture);
                // The halved value replaces the raw string, so only one form is stored. The same
                // halving rule appears in queryPaperSizeCount and queryPaperSizeComboPageCounts.
                if (ImpressionBasedDuplexCountsAreEnabled())
                {
                    duplexCountValue = duplexCountValue / 2;
                    duplexCount = duplexCountValue.ToString(CultureInfo.InvariantCulture);
                }

                AddTextInfo(pageCounts, ApplianceDefs.kTOTALDUPLEXCOUNT_ELEMENT, duplexCount);
            }
            catch (DeviceQueryUnsupportedOidException)
            {
                // Omit data and return 
            }
        }

        /// <summary>
        /// Assembles a 32-bit duplex count from four bytes of the usage monitoring block, with byte
        /// 80 as the most significant and byte 83 as the least. For bytes 0x00, 0x00, 0x01, 0x02
        /// the result is 258. The block must be at least 84 bytes long, or the indexing throws
        /// IndexOutOfRangeException.
        /// </summary>
        protected internal virtual void queryBIJDuplexCount(
                                            TrackedInfo pageCounts, String oidToQuery)
        {
            sbyte[] byteResult = QueryBinaryObject(SnmpDefs.kOID_PRINTER_USAGE_MONITORING_DATA
                                                    , "kOID_PRINTER_USAGE_MONITORING_DATA");

            // unsignedByteToInt maps each signed byte into 0..255, so a byte of 0xFF (-1 as sbyte)
            // contributes 255 rather than a sign-extended -1.
            Int32 operatingTime = unsignedByteToInt(byteResult[80]);
            Int32 operatingTimeWithWarmingUp = unsignedByteToInt(byteResult[81]);
            Int32 cumulativeTimesOfPaperIntake = unsignedByteToInt(byteResult[82]);
            Int32 cumulativeTimesOfColorMaterialChange = unsignedByteToInt(byteResult[83]);

            // Each byte is formatted, reparsed and shifted into its position. The string round
            // trip leaves the number unchanged, so the shift amounts alone fix the byte layout.
            UInt32 ot = UInt32.Parse(Convert.ToString(operatingTime), System.Globalization.NumberStyles.Any) << 24;
            UInt32 otww = UInt32.Parse(Convert.ToString(operatingTimeWithWarmingUp), System.Globalization.NumberStyles.Any) << 16;
            UInt32 ctopi = UInt32.Parse(Convert.ToString(cumulativeTimesOfPaperIntake), System.Globalization.NumberStyles.Any) << 8;
            UInt32 ctcmc = UInt32.Parse(Convert.ToString(cumulativeTimesOfColorMaterialChange), System.Globalization.NumberStyles.Any);

            // OR-ing is enough because each shifted part occupies its own eight bits. The UInt32
            // result keeps values above Int32.MaxValue positive when formatted.
            UInt32 result = ot;
            result |= otww;
            result |= ctopi;
            result |= ctcmc;

            String bijDuplexCount = result.ToString();
            AddTextInfo(pageCounts, ApplianceDefs.kTOTALDUPLEXCOUNT_ELEMENT, bijDuplexCount);

        }

        /// <summary>
        /// Masks away sign extension: (sbyte)-128 becomes 128 and (sbyte)-1 becomes 255, while
        /// 0..127 are unchanged.
        /// </summary>
        protected internal virtual Int32 unsignedByteToInt(sbyte data)
        {
            return (Int32)(data & (0x000000ff));
        }

        /// <summary>
        /// Walks a per-paper-size OID table. Each row holds the paper attribute and the total,
        /// simplex and duplex count and unit OIDs at the K* column indexes. A row reaches the pile
        /// only when its total charge is positive; a row whose total OID is unsupported is dropped
        /// silently. isPwaDevice additionally records the total itself on the row's element.
        /// </summary>
        protected internal virtual void queryAllPaperSizePageCounts(
                                            Pile       pageCountsPile,
                                            String     markingType,
                                            String [][] oidArray,
                                            Boolean        isPwaDevice)
        {
            for (Int32 row=0; row < oidArray.Length; row++)
            {
                TrackedInfo pageCounts = CreatePageCounts(
                                                ApplianceDefs.kATTR_PRINT,
                                                markingType,
                                                oidArray[row][KPaperAttr]);
                try
                {
                    // retryUnsupportedOid is false here, so an unsupported total OID raises at
                    // once and the outer catch drops the row. A negative total comes back as 0 and
                    // is dropped by the positive test as well.
                    Single totalCount = queryTotalPaperSizeCount(
                                                oidArray[row][KPaperTotalCharge],
                                                false,
                                                oidArray[row] + " kPAPER_TOTAL_CHARGE");
                    if (totalCount > 0)
                    {
                        // Only when isPwaDevice is set does the total charge get written into the
                        // row. Otherwise the row carries just the simplex and duplex breakdown.
                        if (isPwaDevice)
                        {
                            AddTextInfo(pageCounts,
                                        ApplianceDefs.kTOTALPAGECOUNT_ELEMENT,
                                        totalCount.ToString());
                        }
                        try
                        {
                            // A null OID in either the count or the unit column means the table
                            // has no simplex data for this size. The row then moves on to duplex
                            // without simplex elements.
                            if (oidArray[row][KPaperSimplexCount] != null && oidArray[row][KPaperSimplexUnit] != null)
                            {
                                queryPaperSizeCount(
                                                    pageCounts,
                                                    oidArray[row][KPaperSimplexCount],
                                                    ApplianceDefs.kSIMPLEXCOUNT_ELEMENT,
                                                    oidArray[row] + " kPAPER_SIMPLEX_COUNT");

                                queryPaperSizeUnits(
                                                    pageCounts,
                                                    oidArray[row][KPaperSimplexUnit],
                                                    ApplianceDefs.kSIMPLEXUNIT_ELEMENT,
                                                    oidArray[row] + " kPAPER_SIMPLEX_UNIT"
                                                    );
                            }
                        }
                        catch (DeviceQueryUnsupportedOidException)
                        {
                            // An unsupported simplex count abandons the whole row: continue skips
                            // the duplex queries and the addElement, so that size is not reported
                            // even if its duplex OIDs answer. An unsupported unit never lands
                            // here, because queryPaperSizeUnits catches its own.
                            continue;
                        }

                        try
                        {
                            // Duplex uses the same null test. queryPaperSizeCount halves the count
                            // and queryPaperSizeUnits doubles the unit when impression-based
                            // counting is on.
                            if (oidArray[row][KPaperDuplexCount] != null && oidArray[row][KPaperDuplexUnit] != null)
                            {
                                queryPaperSizeCount(
                                                    pageCounts,
                                                    oidArray[row][KPaperDuplexCount],
                                                    ApplianceDefs.kDUPLEXCOUNT_ELEMENT,
                                                    oidArray[row] + " kPAPER_DUPLEX_COUNT"
                                                    );

                                queryPaperSizeUnits(
                                                    pageCounts,
                                                    oidArray[row][KPaperDuplexUnit],
                                                    ApplianceDefs.kDUPLEXUNIT_ELEMENT,
                                                    oidArray[row] + " kPAPER_DUPLEX_UNIT"
                                                    );
                            }
                        }
                        catch (DeviceQueryUnsupportedOidException)
                        {
                        }

                        // Reached only for a positive total, so each element added here has passed
                        // the total check. Its simplex or duplex children may still be absent.
                        pageCountsPile.addElement(pageCounts);
                    }
                }
                catch (DeviceQueryUnsupportedOidException)
                {
                }
            }
        }

        /// <summary>
        /// For each size row, reads a combined simplex count and an optional duplex count, and
        /// reports the row when either is positive. The combo simplex OID is required; if it is
        /// unsupported the row is skipped. Both locals are reset at the top of every row, so a
        /// previous row's duplex value cannot leak into the next.
        /// </summary>
        protected internal virtual void queryPaperSizeComboPageCounts(
                                            Pile       pageCountsPile,
                                            String [][] oidArray)
                
        {
            String simplexCount = null;
            Int32 duplexCountValue = 0;

            for (Int32 row = 0; row < oidArray.Length; row++)
            {
                simplexCount = null;
                duplexCountValue = 0;
                TrackedInfo pageCounts = CreatePageCounts(
                                ApplianceDefs.kATTR_PRINT,
                                ApplianceDefs.kATTR_ALL,
                                oidArray[row][KPaperAttr]);
                try
                {
                    String comboSimplexCount = 
                                        QueryIntegerObject(
                                            oidArray[row][KComboSimplexCount],
                                            oidArray[row] + " kCOMBO_SIMPLEX_COUNT");
                    // Parsed only to decide whether the row is worth reporting. The original
                    // string, not the parsed value, is what gets stored.
                    Int32 comboSimplexCountValue = Int32.Parse(comboSimplexCount, CultureInfo.InvariantCulture);
                    try
                    {
                        // simplexCount receives the duplex counter here. If the duplex OID is
                        // unsupported, it stays null and duplexCountValue stays 0.
                        simplexCount = QueryIntegerObject(
                                             oidArray[row][KComboDuplexCount],
                                             oidArray[row] + " kCOMBO_DUPLEX_COUNT"
                                             );
                        duplexCountValue = Int32.Parse(simplexCount, CultureInfo.InvariantCulture);
                        // On impression-based devices the duplex count is halved, so 9 becomes 4,
                        // and the halved string replaces the raw one before it is stored.
                        if (ImpressionBasedDuplexCountsAreEnabled())
                        {
                            duplexCountValue = duplexCountValue / 2;
                            simplexCount = duplexCountValue.ToString(CultureInfo.InvariantCulture);
                        }
                    }
                    catch (DeviceQueryUnsupportedOidException)
                    {
                    }

                    // A row with combo simplex 0 and duplex 0 is dropped. A row with simplex 0 and
                    // duplex 5 is still reported, with a simplex element of "0".
                    if (0 < comboSimplexCountValue || 0 < duplexCountValue)
                    {
                        AddTextInfo(
                                    pageCounts, 
                                    ApplianceDefs.kSIMPLEXCOUNT_ELEMENT, 
                                    comboSimplexCount);

                        // The unit goes through queryPaperSizeUnits, which logs and skips an
                        // unsupported OID instead of throwing, so a missing unit does not drop the
                        // row. The row number is appended to the debug text.
                        queryPaperSizeUnits(
                                    pageCounts,
                                    oidArray[row][KComboSimplexUnit],
                                    ApplianceDefs.kSIMPLEXUNIT_ELEMENT,
                                    oidArray[row] + " " + 
                                                row + 
                                                " kCOMBO_SIMPLEX_UNIT");

                        AddTextInfo(
                                    pageCounts, 
                                    ApplianceDefs.kDUPLEXCOUNT_ELEMENT, 
                                    simplexCount);

                        pageCountsPile.addElement(pageCounts);
                    }
                }
                catch (DeviceQueryUnsupportedOidException)
                {
                    // Omit data and return 
                }
            }
        }

        /// <summary>
        /// Reports per-size counts for devices with separate mono and colour counters. For each row
        /// it emits a combined element plus a mono and a colour component. The three arrays are
        /// read in parallel by row index, so they need the same size order and at least as many
        /// rows as comboArray. comboArray supplies the total gate and the combined attribute;
        /// monoArray also supplies the unit OIDs shared by all three elements.
        /// </summary>
        protected internal virtual void querySumMonoColorPaperSizeCounts(
                                        Pile root, 
                                        String[][] comboArray,
                                        String[][] monoArray,
                                        String[][] colorArray)
        {
            for (Int32 row = 0; row < comboArray.Length; row++)
            {
                Single totalCount;
                Boolean simplexFound = false;
                Boolean duplexFound = false;
                // The elements are created before any query so queryPaperSizeCount can write
                // straight into the components. They reach the pile only if a simplex or duplex
                // count was found.
                TrackedInfo root_container = CreatePageCounts(
                            ApplianceDefs.kATTR_PRINT,
                            ApplianceDefs.kATTR_ALL,
                            comboArray[row][KPaperAttr]);
                TrackedInfo monoComponent = CreatePageCounts(
                            ApplianceDefs.kATTR_PRINT,
                            ApplianceDefs.kATTR_MONOCHROME,
                            monoArray[row][KPaperAttr]);
                TrackedInfo colorComponent = CreatePageCounts(
                            ApplianceDefs.kATTR_PRINT,
                            ApplianceDefs.kATTR_COLOR,
                            colorArray[row][KPaperAttr]);

                try
                {
                    // The combo total acts as a gate. An unsupported total, or a total of 0
                    // (negatives are clamped to 0), skips the row before any output is made.
                    totalCount = queryTotalPaperSizeCount(
                                                comboArray[row][KPaperTotalCharge],
                                                false,
                                                comboArray[row] + " " + row + " kPAPER_TOTAL_CHARGE");
                    if (!(totalCount > 0))
                    {
                        continue;
                    }
                }
                catch (DeviceQueryUnsupportedOidException)
                {
                    continue;
                }

                //each paper's simplex count should be total pmc + total cmc - combo simplex count
                try
                {
                    // Simplex needs the mono count and unit OIDs plus the colour count OID. With
                    // any of them null, the row gets neither simplex nor duplex data, because the
                    // duplex block is nested inside this one.
                    if (monoArray[row][KPaperSimplexCount] != null && monoArray[row][KPaperSimplexUnit] != null && colorArray[row][KPaperSimplexCount] != null)
                    {
                        // One unit value, read from the mono unit OID, is written on the mono,
                        // colour and combined elements alike. If this query is unsupported, the
                        // outer catch skips both simplex and duplex for the row.
                        String duplexUnitCount = QueryFloatObject(
                                                        monoArray[row][KPaperSimplexUnit],
                                                        false,
                                                        monoArray[row] + " kPAPER_SIMPLEX_UNIT");

                        Int32 monoSimplexPageCount;
                        Int32 colorSimplexPageCount;
                        try
                        {
                            // queryPaperSizeCount has already stored the raw mono value on
                            // monoComponent. The clamp below affects only the sum written to the
                            // combined element.
                            monoSimplexPageCount = queryPaperSizeCount(
                                                                    monoComponent,
                                                                    monoArray[row][KPaperSimplexCount],
                                                                    ApplianceDefs.kSIMPLEXCOUNT_ELEMENT,
                                                                    monoArray[row] + " kPAPER_SIMPLEX_COUNT");

                            AddTextInfo(
                                        monoComponent,
                                        ApplianceDefs.kSIMPLEXUNIT_ELEMENT,
                                        duplexUnitCount);

                            // Cannonical -1
                            if (monoSimplexPageCount < 0)
                                monoSimplexPageCount = 0;

                            // Always add the component attribute even if count is zero
                            // so downstream apps know it's supported 
                            simplexFound = true;
                        }
                        catch (DeviceQueryUnsupportedOidException)
                        {
                            // An unsupported mono counter contributes 0 to the sum and leaves
                            // simplexFound untouched. The colour query alone can therefore still
                            // produce a combined simplex value.
                            monoSimplexPageCount = 0;
                        }

                        try
                        {
                            // Colour is added to the running mono total only when it is
                            // non-negative. Mono 120 with colour -1 gives 120, and mono -1 with
                            // colour 30 gives 0 + 30 = 30.
                            colorSimplexPageCount = queryPaperSizeCount(
                                                                    colorComponent,
                                                                    colorArray[row][KPaperSimplexCount],
                                                                    ApplianceDefs.kSIMPLEXCOUNT_ELEMENT,
                                                                    colorArray[row] + " kPAPER_SIMPLEX_COUNT");

                            AddTextInfo(
                                    colorComponent, 
                                    ApplianceDefs.kSIMPLEXUNIT_ELEMENT, duplexUnitCount);

                            // Cannonical -1
                            if (colorSimplexPageCount >= 0)
                                monoSimplexPageCount += colorSimplexPageCount;

                            // Always add the component attribute even if count is zero
                            // so downstream apps know it's supported
                            simplexFound = true;                            
                        }
                        catch (DeviceQueryUnsupportedOidException)
                        {
                        }
                        // The combined simplex element holds the clamped mono count plus any
                        // non-negative colour count, with the shared unit. It is skipped when
                        // neither counter answered.
                        if (simplexFound)
                        {
                            AddTextInfo(
                                        root_container,
                                        ApplianceDefs.kSIMPLEXCOUNT_ELEMENT,
                                        System.Convert.ToString(monoSimplexPageCount));

                            AddTextInfo(
                                        root_container,
                                        ApplianceDefs.kSIMPLEXUNIT_ELEMENT,
                                        duplexUnitCount);
                        }

                        try
                        {
                            // Duplex repeats the simplex pattern with its own OIDs. From here on,
                            // the mono duplex unit replaces the simplex unit in duplexUnitCount.
                            if (monoArray[row][KPaperDuplexCount] != null && monoArray[row][KPaperDuplexUnit] != null && colorArray[row][KPaperDuplexCount] != null)
                            {
                                duplexUnitCount = QueryFloatObject(
                                                        monoArray[row][KPaperDuplexUnit],
                                                        false,
                                                        monoArray[row].ToString());

                                // Units are doubled for impression-based devices, so "1.5" becomes
                                // "3", mirroring queryPaperSizeUnits. The counts are halved inside
                                // queryPaperSizeCount.
                                if (ImpressionBasedDuplexCountsAreEnabled())
                                {
                                    Single units = Single.Parse(duplexUnitCount, CultureInfo.InvariantCulture);
                                    units *= 2;
                                    duplexUnitCount = units.ToString(CultureInfo.InvariantCulture);
                                }
                                Int32 monoDuplexPageCount;
                                Int32 colorDuplexPageCount;

                                try
                                {
                                    // monoSimplexPageCount is reused to receive the mono duplex
                                    // count. Its simplex value was already written to the combined
                                    // element, so overwriting it does not change what was stored.
                                    monoSimplexPageCount = queryPaperSizeCount(
                                                                            monoComponent,
                                                                            monoArray[row][KPaperDuplexCount],
                                                                            ApplianceDefs.kDUPLEXCOUNT_ELEMENT,
                                                                            monoArray[row] + " kPAPER_DUPLEX_COUNT");

                                    AddTextInfo(
                                                monoComponent,
                                                ApplianceDefs.kDUPLEXUNIT_ELEMENT,
                                                duplexUnitCount);

                                    // Cannonical -1
                                    if (monoSimplexPageCount >= 0)
                                        monoDuplexPageCount = monoSimplexPageCount;
                                    else monoDuplexPageCount = 0;

                                    // Always add the component attribute even if count = 0
                                    // so downstream apps know it's supported 
                                    duplexFound = true;
                                }
                                catch (DeviceQueryUnsupportedOidException)
                                {
                                    // An unsupported mono duplex counter contributes 0, as on the
                                    // simplex side.
                                    monoDuplexPageCount = 0;
                                }

                                try
                                {
                                    // Same accumulation as for simplex: mono duplex 40 and colour
                                    // duplex 10 give a combined duplex count of 50, and a negative
                                    // colour value is left out.
                                    colorDuplexPageCount = queryPaperSizeCount(
                                                                            colorComponent,
                                                                            colorArray[row][KPaperDuplexCount],
                                                                            ApplianceDefs.kDUPLEXCOUNT_ELEMENT,
                                                                            colorArray[row] + " kPAPER_DUPLEX_COUNT");

                                    AddTextInfo(
                                        colorComponent, 
                                        ApplianceDefs.kDUPLEXUNIT_ELEMENT, 
                                        duplexUnitCount);

                                    // Cannonical -1
                                    if (colorDuplexPageCount >= 0)
                                        monoDuplexPageCount += colorDuplexPageCount;

                                    // Always add the component attribute even if count = 0
                                    // so downstream apps know it's supported 
                                    duplexFound = true;
                                }
                                catch (DeviceQueryUnsupportedOidException)
                                {
                                }

                                // duplexFound is set by either duplex query, so a combined duplex
                                // element appears even if only one of the two counters answered.
                                if (duplexFound)
                                {
                                    AddTextInfo(
                                                root_container,
                                                ApplianceDefs.kDUPLEXCOUNT_ELEMENT,
                                                System.Convert.ToString(monoDuplexPageCount));

                                    AddTextInfo(
                                                root_container,
                                                ApplianceDefs.kDUPLEXUNIT_ELEMENT,
                                                duplexUnitCount);
                                }
                            }
                        }
                        catch (DeviceQueryUnsupportedOidException)
                        {
                        }
                    }
                }
                catch (DeviceQueryUnsupportedOidException)
                {
                }
                // All three elements are added together or not at all. A component whose own
                // queries both failed is still added, carrying only its descriptors.
                if ((simplexFound || duplexFound))
                {
                    root.addElement(root_container);
                    root.addElement(monoComponent);
                    root.addElement(colorComponent);
                }
             }
        }

        /// <summary>
        /// Parses the float answer with the invariant culture and clamps negatives to 0, so "-1"
        /// becomes 0 and "12.5" stays 12.5. Callers rely on 0 meaning nothing to report;
        /// retryUnsupportedOid is passed through to QueryFloatObject unchanged.
        /// </summary>
        protected internal virtual Single queryTotalPaperSizeCount(
            String   oidTotalCount,
            Boolean  retryUnsupportedOid,
            String debugInfo)
        {
            Single result = Single.Parse(QueryFloatObject(oidTotalCount, retryUnsupportedOid, debugInfo), CultureInfo.InvariantCulture);
            if (result < 0)
            {
                result = 0;
            }
            return result;
        }

        /// <summary>
        /// Stores and returns one count, halving duplex counts with integer division when
        /// impression-based counting is on (7 becomes 3). Simplex counts are never changed. The
        /// returned value may be negative, which querySumMonoColorPaperSizeCounts allows for.
        /// Exceptions from the query or the parse propagate.
        /// </summary>
        protected internal virtual Int32 queryPaperSizeCount(
                                                    TrackedInfo pageCounts,
                                                    string oidToQuery,
                                                    string countType,
                                                    string debugInfo)
        {
            Int32 count = Int32.Parse(QueryIntegerObject(oidToQuery, false, debugInfo), CultureInfo.InvariantCulture);
            // The element name chosen by the caller decides whether halving applies, so any name
            // other than kDUPLEXCOUNT_ELEMENT stores the raw value.
            if (countType.Equals(ApplianceDefs.kDUPLEXCOUNT_ELEMENT) && ImpressionBasedDuplexCountsAreEnabled())
            {
                count = count / 2;
            }
            AddTextInfo(pageCounts, countType, count.ToString(CultureInfo.InvariantCulture));
            return count;
        }

        /// <summary>
        /// Stores a unit value, doubling duplex units on impression-based devices, so "2.5" becomes
        /// "5". Unlike queryPaperSizeCount, it swallows an unsupported OID: it logs the device
        /// address and OID at debug level and adds nothing, so callers continue without a unit
        /// element.
        /// </summary>
        protected internal virtual void queryPaperSizeUnits(TrackedInfo pageCounts, string oidToQuery, string countType, string debugInfo)
        {
            String strTemp;
            try
            {
                strTemp = QueryFloatObject(oidToQuery, false, debugInfo);
                if (countType.Equals(ApplianceDefs.kDUPLEXUNIT_ELEMENT) && ImpressionBasedDuplexCountsAreEnabled())
                {
                    strTemp = ((Single.Parse(strTemp, CultureInfo.InvariantCulture)) * 2).ToString(CultureInfo.InvariantCulture);
                }
                AddTextInfo(pageCounts, countType, strTemp);
            }
            catch (DeviceQueryUnsupportedOidException)
            {
                EapLog.EapMPSBillingLog.Debug("src=SolvoZo method=queryPaperSizeUnits address=" + Address.HostAddress +
                    " message=snmpget returned unsupported oid " + oidToQuery);
            }
        }

        /// <summary>
        /// Stores this method's dedicated total page counter as the total page count, with the
        /// page-count source. Failures propagate.
        /// </summary>
        protected internal virtual void queryDeskJetPageCount(TrackedInfo pageCounts)
        {
            AddTextInfo(
                        pageCounts,
                        ApplianceDefs.kTOTALPAGECOUNT_ELEMENT,
                        QueryIntegerObject(SnmpDefs.kOID_DESKJET_TOTAL_PAGE_COUNT,"kOID_DESKJET_TOTAL_PAGE_COUNT"))
                        .setAttribute(ApplianceDefs.kPAGECOUNTSOURCE_ATTRIBUTE,
                                      ApplianceDefs.kATTR_PAGECOUNT);
        }

        /// <summary>
        /// Sums the mono dimplex counters over the listed paper sizes and stores the sum as the
        /// total dimplex count. Each size is optional: unsupported OIDs and values that fail to
        /// parse count as 0, and the loop continues. The sum is returned. It returns -1 instead,
        /// and stores nothing, when no OID answered or the sum is negative.
        /// </summary>
        protected internal virtual Int32 queryMonoDimplexPageCounts(
                                            TrackedInfo pageElement)
        {
            String[] monoDimplexElements = { 
                                                 SnmpDefs.kOID_LETTER_MONO_DIMPLEX_COUNT,
                                                 SnmpDefs.kOID_LETTER_R_MONO_DIMPLEX_COUNT,
                                                 SnmpDefs.kOID_LEGAL_MONO_DIMPLEX_COUNT,
                                                 SnmpDefs.kOID_A4_MONO_DIMPLEX_COUNT,
                                                 SnmpDefs.kOID_A4_R_MONO_DIMPLEX_COUNT,
                                                 SnmpDefs.kOID_A3_MONO_DIMPLEX_COUNT,
                                                 SnmpDefs.kOID_EXEC_MONO_DIMPLEX_COUNT,
                                                 SnmpDefs.kOID_11X17_MONO_DIMPLEX_COUNT,
                                                 SnmpDefs.kOID_16K_MONO_DIMPLEX_COUNT,
                                                 SnmpDefs.kOID_JEXEC_MONO_DIMPLEX_COUNT,
                                                 SnmpDefs.kOID_8K_MONO_DIMPLEX_COUNT,
                                                 SnmpDefs.kOID_A5_MONO_DIMPLEX_COUNT,
                                                 SnmpDefs.kOID_JISB5_MONO_DIMPLEX_COUNT,
                                                 SnmpDefs.kOID_ISOB5_MONO_DIMPLEX_COUNT,
                                                 SnmpDefs.kOID_85X13_MONO_DIMPLEX_COUNT,
                                                 SnmpDefs.kOID_55X85_MONO_DIMPLEX_COUNT,
                                                 SnmpDefs.kOID_JISB4_MONO_DIMPLEX_COUNT,
                                                 SnmpDefs.kOID_CUSTOM_MONO_DIMPLEX_COUNT,
                                                 SnmpDefs.kOID_ISORA3_MONO_DIMPLEX_COUNT,
                                                 SnmpDefs.kOID_ISO_SRA3_MONO_DIMPLEX_COUNT,
                                                 SnmpDefs.kOID_TABLOID_EXTRA_MONO_DIMPLEX_COUNT,
                                                 SnmpDefs.kOID_8K_270X390_MONO_DIMPLEX_COUNT,
                                                 SnmpDefs.kOID_8K_260X368_MONO_DIMPLEX_COUNT,
                                                 SnmpDefs.kOID_16K_195X270_MONO_DIMPLEX_COUNT,
                                                 SnmpDefs.kOID_16K_184X260_MONO_DIMPLEX_COUNT
                                           };

            Int32 imageCount = 0;
            Int32 dimplexCount = 0;
            Boolean foundOne = false;
            
            for (Int32 i = 0; i < monoDimplexElements.Length; ++i)
            {
                try
                {
                    // retryUnsupportedOid is false, so each missing size fails at once. The OID
                    // string itself serves as the debug label.
                    dimplexCount = Int32.Parse(QueryIntegerObject(monoDimplexElements[i],
                                                          false,
                                                          monoDimplexElements[i]), CultureInfo.InvariantCulture);

                    imageCount = imageCount + dimplexCount;

                    foundOne = true;
                }                    
                catch (DeviceQueryUnsupportedOidException)
                {
                    dimplexCount = 0;
                    // Just continue loop to see if any other counts are supported
                }
                catch (System.Exception)
                {
                    // Handle potential errors such as hex values that don't parse
                    dimplexCount = 0;
                    // Just continue loop to see if any other counts are supported
                }
            }

            // Add to pile only if at least one OID is supported to avoid devices getting
            // -1 answers when support could exist
            if (foundOne && (0 <= imageCount))
            {
                AddTextInfo(pageElement,
                            ApplianceDefs.kTOTALDIMPLEXCOUNT_ELEMENT,
                            Convert.ToString(imageCount));
            }
            else
            {
                // -1 signals that there is no usable total. For example, sizes answering 10 and 15
                // give 25, while a device answering none gives -1 and no element.
                imageCount = -1;
            }

            return imageCount;
        }
        
        /// <summary>
        /// Colour counterpart of queryMonoDimplexPageCounts, with the same sum, -1 and store rules.
        /// It catches only DeviceQueryUnsupportedOidException, so a value that fails to parse
        /// throws out of the loop and aborts the whole sum.
        /// </summary>
        protected internal virtual Int32 queryColorDimplexPageCounts(
                                            TrackedInfo pageElement)
        {
            String [] colorDimplexElements = {
                                                SnmpDefs.kOID_LETTER_COLOR_DIMPLEX_COUNT,
                                                SnmpDefs.kOID_LETTER_R_COLOR_DIMPLEX_COUNT,
                                                SnmpDefs.kOID_LEGAL_COLOR_DIMPLEX_COUNT,
                                                SnmpDefs.kOID_A4_COLOR_DIMPLEX_COUNT,
                                                SnmpDefs.kOID_A4_R_COLOR_DIMPLEX_COUNT,
                                                SnmpDefs.kOID_A3_COLOR_DIMPLEX_COUNT,
                                                SnmpDefs.kOID_EXEC_COLOR_DIMPLEX_COUNT,
                                                SnmpDefs.kOID_11X17_COLOR_DIMPLEX_COUNT,
                                                SnmpDefs.kOID_16K_COLOR_DIMPLEX_COUNT,
                                                SnmpDefs.kOID_JEXEC_COLOR_DIMPLEX_COUNT,
                                                SnmpDefs.kOID_8K_COLOR_DIMPLEX_COUNT,
                                                SnmpDefs.kOID_A5_COLOR_DIMPLEX_COUNT,
                                                SnmpDefs.kOID_JISB5_COLOR_DIMPLEX_COUNT,
                                                SnmpDefs.kOID_ISOB5_COLOR_DIMPLEX_COUNT,
                                                SnmpDefs.kOID_85X13_COLOR_DIMPLEX_COUNT,
                                                SnmpDefs.kOID_55X85_COLOR_DIMPLEX_COUNT,
                                                SnmpDefs.kOID_JISB4_COLOR_DIMPLEX_COUNT,
                                                SnmpDefs.kOID_CUSTOM_COLOR_DIMPLEX_COUNT,
                                                SnmpDefs.kOID_ISORA3_COLOR_DIMPLEX_COUNT,
                                                SnmpDefs.kOID_ISO_SRA3_COLOR_DIMPLEX_COUNT,
                                                SnmpDefs.kOID_TABLOID_EXTRA_COLOR_DIMPLEX_COUNT,
                                                SnmpDefs.kOID_8K_270X390_COLOR_DIMPLEX_COUNT,
                                                SnmpDefs.kOID_8K_260X368_COLOR_DIMPLEX_COUNT,
                                                SnmpDefs.kOID_16K_195X270_COLOR_DIMPLEX_COUNT,
                                                SnmpDefs.kOID_16K_184X260_COLOR_DIMPLEX_COUNT
                                            };

            Int32 imageCount = 0;
            Boolean foundOne = false;
            
            for (Int32 i = 0; i < colorDimplexElements.Length; ++i)
            {
                Int32 dimplexCount;

                try
                {
                    dimplexCount = 
                       Int32.Parse(QueryIntegerObject(colorDimplexElements[i],
                                                      false,
                                                      colorDimplexElements[i]), CultureInfo.InvariantCulture);
                    imageCount = imageCount + dimplexCount;

                    foundOne = true;
                }                    
                catch (DeviceQueryUnsupportedOidException)
                {
                    dimplexCount = 0;
                }
            }

            // Add to pile only if at least one OID is supported 
            // to avoid devices getting -1 answer when support could exist
            if (foundOne && (0 <= imageCount))
            {
                AddTextInfo(pageElement,
                            ApplianceDefs.kTOTALDIMPLEXCOUNT_ELEMENT,
                            Convert.ToString(imageCount));

            }
            else
            {
                imageCount = -1;
            }
            return imageCount;
        }
        
        /// <summary>
        /// Stores the sum of two dimplex counts without checking either one. Both should be
        /// non-negative: a -1 passed in lowers the stored sum, so 25 and -1 store 24.
        /// </summary>
        protected internal virtual void addTotalDimplexPageCounts(TrackedInfo pageElement,
                                                                    Int32 monoCount,
                                                                    Int32 colorCount)
        {
            String dimplexCount = Convert.ToString(monoCount + colorCount);
            AddTextInfo(pageElement, ApplianceDefs.kTOTALDIMPLEXCOUNT_ELEMENT, dimplexCount);
        }

        /// <summary>
        /// Reads a letter-size-equivalent counter chosen by the caller and stores it as the total
        /// page count, tagged with the image-count source. It works like queryDiskTotalPageCount
        /// but reads an integer OID.
        /// </summary>
        protected internal virtual void queryLetterSizeEquivalenceCount(
                                            TrackedInfo pageCounts, 
                                            String oidToQuery, 
                                            String debugInfo)
        {
            AddTextInfo(pageCounts,
                        ApplianceDefs.kTOTALPAGECOUNT_ELEMENT,                        
                        QueryIntegerObject(oidToQuery, debugInfo))
                    .setAttribute(ApplianceDefs.kPAGECOUNTSOURCE_ATTRIBUTE,
                                  ApplianceDefs.kATTR_IMAGECOUNT);
        }

        /// <summary>
        /// Combines the flatbed and ADF scan counters into one scan total element. Each source
        /// defaults to "0", so a device with only one still reports: ADF 40 with flatbed
        /// unsupported stores 40. With both unsupported, nothing is added; parse failures and other
        /// query errors propagate.
        /// </summary>
        protected internal virtual void queryMopyScanCounts(Pile root)
        {
            Boolean noFlatbedScan = false;
            Boolean noAdfScan = false;
            String flatbed;
            String adf;

            flatbed = "0";
            adf = "0";            
            
            try
            {
                flatbed = QueryIntegerObject(SnmpDefs.kOID_FLATBED_SCAN, "kOID_FLATBED_SCAN");

            }
            catch (DeviceQueryUnsupportedOidException)
            {
                noFlatbedScan = true;
            }

            try
            {
                adf = QueryIntegerObject(SnmpDefs.kOID_ADF_SCAN, "kOID_ADF_SCAN");
            }
            catch (DeviceQueryUnsupportedOidException)
            {
                noAdfScan = true;
            }

            if (noFlatbedScan && noAdfScan)
            {
                return;
            }

            // Both strings are parsed only after the support checks, so a supported source that
            // returns non-numeric text throws FormatException here.
            Int32 count = Int32.Parse(adf, CultureInfo.InvariantCulture) +
                          Int32.Parse(flatbed, CultureInfo.InvariantCulture);

            TrackedInfo pageCounts = CreatePageCounts(
                                        ApplianceDefs.kATTR_SCAN,
                                        ApplianceDefs.kATTR_ALL,
                                        ApplianceDefs.kATTR_TOTAL);

            AddTextInfo(pageCounts,
                        ApplianceDefs.kTOTALPAGECOUNT_ELEMENT,
                        Convert.ToString(count));

            root.addElement(pageCounts);
        }

        /// <summary>
        /// Reports the copy-job scan counter as a scan-to-copy total. An unsupported OID returns
        /// before any element is created; other failures propagate.
        /// </summary>
        protected internal virtual void queryCopyJobScanCount(Pile root)
        {
            String result = "";
            try
            {
                result = QueryIntegerObject(SnmpDefs.kOID_COPY_JOB_SCAN_COUNT,
                                            "kOID_COPY_JOB_SCAN_COUNT");
                
            }
            catch (DeviceQueryUnsupportedOidException)
            {
                return;
            }

            TrackedInfo pageCounts = CreatePageCounts(
                                        ApplianceDefs.kATTR_SCAN,
                                        ApplianceDefs.kATTR_ALL,
                                        ApplianceDefs.kATTR_TOCOPY);

            AddTextInfo(pageCounts,
                        ApplianceDefs.kTOTALPAGECOUNT_ELEMENT,
                        result);

            root.addElement(pageCounts);
        }

        /// <summary>
        /// Stores the device total copy counter as the copy total. There is no catch, so any query
        /// failure reaches the caller and nothing is added.
        /// </summary>
        protected internal virtual void queryTotalCopyPrintedCount(Pile root)
        {
            TrackedInfo pageCounts = CreatePageCounts(
                            ApplianceDefs.kATTR_COPY,
                            ApplianceDefs.kATTR_ALL,
                            ApplianceDefs.kATTR_TOTAL);

            AddTextInfo(pageCounts,
                        ApplianceDefs.kTOTALPAGECOUNT_ELEMENT,
                        QueryIntegerObject(SnmpDefs.kOID_TOTAL_COPY_COUNT, "kOID_TOTAL_COPY_COUNT"));

            root.addElement(pageCounts);
        }

        /// <summary>
        /// Same shape as queryTotalCopyPrintedCount for the send-job counter, filed under the
        /// digital-send usage attribute.
        /// </summary>
        protected internal virtual void queryDigitalSendCount(Pile root)
        {
            TrackedInfo pageCounts = CreatePageCounts(
                                        ApplianceDefs.kATTR_DIGITAL_SEND,
                                        ApplianceDefs.kATTR_ALL,
                                        ApplianceDefs.kATTR_TOTAL);

            AddTextInfo(pageCounts,
                        ApplianceDefs.kTOTALPAGECOUNT_ELEMENT,
                        QueryIntegerObject(SnmpDefs.kOID_TOTAL_SEND_JOB_COUNT, "kOID_TOTAL_SEND_JOB_COUNT"));

            root.addElement(pageCounts);
        }

        /// <summary>
        /// Sums the scanner flatbed and ADF page counters, with the same defaulting and skip rules
        /// as queryMopyScanCounts but different OIDs.
        /// </summary>
        protected internal virtual void queryScannerCounts(Pile root)
        {
            Boolean noFlatbedScan = false;
            Boolean noAdfScan = false;
            String flatbed;
            String adf;
            
            flatbed = "0";
            adf = "0";

            try
            {
                flatbed = QueryIntegerObject(SnmpDefs.kOID_SCANNER_FLATBED_PAGE_COUNT, "kOID_SCANNER_FLATBED_PAGE_COUNT");

            }
            catch (DeviceQueryUnsupportedOidException)
            {
                noFlatbedScan = true;
            }

            try
            {
                adf = QueryIntegerObject(SnmpDefs.kOID_SCANNER_ADF_PAGE_COUNT, "kOID_SCANNER_ADF_PAGE_COUNT");
            }
            catch (DeviceQueryUnsupportedOidException)
            {
                noAdfScan = true;
            }

            if (noFlatbedScan && noAdfScan)
            {
                return;
            }

            Int32 scan_count = Int32.Parse(adf, CultureInfo.InvariantCulture) +
                               Int32.Parse(flatbed, CultureInfo.InvariantCulture);

            TrackedInfo pageCounts = CreatePageCounts(
                                        ApplianceDefs.kATTR_SCAN,
                                        ApplianceDefs.kATTR_ALL,
                                        ApplianceDefs.kATTR_TOTAL);

            AddTextInfo(pageCounts,
                        ApplianceDefs.kTOTALPAGECOUNT_ELEMENT,
                        Convert.ToString(scan_count));

            root.addElement(pageCounts);
        }

        /// <summary>
        /// Stores the copier print counter as the copy total. There is no catch, so a failure adds
        /// nothing and propagates.
        /// </summary>
        protected internal virtual void queryCopierCount(Pile root)
        {
            TrackedInfo pageCounts = CreatePageCounts(
                                        ApplianceDefs.kATTR_COPY,
                                        ApplianceDefs.kATTR_ALL,
                                        ApplianceDefs.kATTR_TOTAL);

            AddTextInfo(pageCounts,
                        ApplianceDefs.kTOTALPAGECOUNT_ELEMENT,
                        QueryIntegerObject(SnmpDefs.kOID_COPIER_PRINT_PAGE_COUNT, "kOID_COPIER_PRINT_PAGE_COUNT"));

            root.addElement(pageCounts);
        }

        /// <summary>
        /// Adds three copy elements: total, colour and mono, where total is the sum (mono 70 and
        /// colour 30 give 100). Both counters must answer and parse. Because they are read before
        /// any element is created, a failure adds none of the three.
        /// </summary>
        protected internal virtual void queryAllCopierCount(Pile root)
        {
            Int32 monoPageCopyCounter = Int32.Parse(QueryIntegerObject(SnmpDefs.kOID_COPIER_PRINT_PAGE_COUNT,
                                                                       "kOID_COPIER_PRINT_PAGE_COUNT"));
            Int32 colorPageCopyCounter = Int32.Parse(QueryIntegerObject(SnmpDefs.kOID_COPIER_PRINT_COLOR_PAGE_COUNT,
                                                                        "kOID_COPIER_PRINT_COLOR_PAGE_COUNT"));
            Int32 totalCopyCounter = colorPageCopyCounter + monoPageCopyCounter;

            TrackedInfo element_1 = CreatePageCounts(
                                            ApplianceDefs.kATTR_COPY,
                                            ApplianceDefs.kATTR_ALL,
                                            ApplianceDefs.kATTR_TOTAL);

            AddTextInfo(element_1,
                        ApplianceDefs.kTOTALPAGECOUNT_ELEMENT,
                        Convert.ToString(totalCopyCounter));

            root.addElement(element_1);

            TrackedInfo element_2 = CreatePageCounts(
                                            ApplianceDefs.kATTR_COPY,
                                            ApplianceDefs.kATTR_COLOR,
                                            ApplianceDefs.kATTR_TOTAL);

            AddTextInfo(element_2,
                        ApplianceDefs.kTOTALPAGECOUNT_ELEMENT,
                        Convert.ToString(colorPageCopyCounter));

            root.addElement(element_2);

            TrackedInfo element_3 = CreatePageCounts(
                                            ApplianceDefs.kATTR_COPY,
                                            ApplianceDefs.kATTR_MONOCHROME,
                                            ApplianceDefs.kATTR_TOTAL);

            AddTextInfo(element_3,
                        ApplianceDefs.kTOTALPAGECOUNT_ELEMENT,
                        Convert.ToString(monoPageCopyCounter));

            root.addElement(element_3);
        }

        /// <summary>
        /// Stores the copier flatbed and ADF counters as the scan-to-copy total. A missing source
        /// defaults to 0, and nothing is added when both are unsupported.
        /// </summary>
        protected internal virtual void queryCopyScanCounts(Pile root)
        {
            Boolean noFlatbedScan = false;
            Boolean noAdfScan = false;
            String flatbed;
            String adf;
            
            flatbed = "0";
            adf = "0";

            try
            {
                flatbed = QueryIntegerObject(SnmpDefs.kOID_COPIER_FLATBED_PAGE_COUNT, "kOID_COPIER_FLATBED_PAGE_COUNT");
            }
            catch (DeviceQueryUnsupportedOidException)
            {
                noFlatbedScan = true;
            }

            try
            {
                adf = QueryIntegerObject(SnmpDefs.kOID_COPIER_ADF_PAGE_COUNT, "kOID_COPIER_ADF_PAGE_COUNT");
            }
            catch (DeviceQueryUnsupportedOidException)
            {
                noAdfScan = true;
            }

            if (noFlatbedScan && noAdfScan)
            {
                return;
            }

            Int32 scan_count = Int32.Parse(adf, CultureInfo.InvariantCulture) + Int32.Parse(flatbed, CultureInfo.InvariantCulture);

            TrackedInfo pageCounts = CreatePageCounts(
                                        ApplianceDefs.kATTR_SCAN,
                                        ApplianceDefs.kATTR_ALL,
                                        ApplianceDefs.kATTR_TOCOPY);

            AddTextInfo(pageCounts,
                        ApplianceDefs.kTOTALPAGECOUNT_ELEMENT,
                        Convert.ToString(scan_count));

            root.addElement(pageCounts);
        }

        /// <summary>
        /// Scan-to-folder variant of the same flatbed plus ADF sum, with identical defaulting and
        /// skip rules.
        /// </summary>
        protected internal virtual void queryToFolderScanCounts(Pile root)
        {
            Boolean noFlatbedScan = false;
            Boolean noAdfScan = false;
            String flatbed;
            String adf;
            
            flatbed = "0";
            adf = "0";

            try
            {
                flatbed = QueryIntegerObject(SnmpDefs.kOID_SCAN_FLATBED_PAGE_COUNT, "kOID_SCAN_FLATBED_PAGE_COUNT");
            }
            catch (DeviceQueryUnsupportedOidException)
            {
                noFlatbedScan = true;
            }

            try
            {
                adf = QueryIntegerObject(SnmpDefs.kOID_SCAN_ADF_PAGE_COUNT, "kOID_SCAN_ADF_PAGE_COUNT");
            }
            catch (DeviceQueryUnsupportedOidException)
            {
                noAdfScan = true;
            }

            if (noFlatbedScan && noAdfScan)
            {
                return;
            }

            Int32 scan_count = Int32.Parse(adf, CultureInfo.InvariantCulture) + Int32.Parse(flatbed, CultureInfo.InvariantCulture);

            TrackedInfo pageCounts = CreatePageCounts(
                                        ApplianceDefs.kATTR_SCAN,
                                        ApplianceDefs.kATTR_ALL,
                                        ApplianceDefs.kATTR_TOFOLDER);

            AddTextInfo(pageCounts,
                        ApplianceDefs.kTOTALPAGECOUNT_ELEMENT,
                        Convert.ToString(scan_count));

            root.addElement(pageCounts);
        }

        /// <summary>
        /// Builds the received-fax total from the fax print and upload counters. Each defaults to
        /// "0", and the element is skipped only when both are unsupported; print 12 with upload
        /// unsupported stores 12.
        /// </summary>
        protected internal virtual void queryInFaxCounts(Pile root)
        {
            Boolean noFaxPrintCount = false;
            Boolean noFaxUploadCount = false;
            String faxPrintCount;
            String faxUploadCount;
            
            faxPrintCount = "0";
            faxUploadCount = "0";

            try
            {
                faxPrintCount = QueryIntegerObject(SnmpDefs.kOID_FAX_PRINT_PAGE_COUNT,
                                             "kOID_FAX_PRINT_PAGE_COUNT");
            }
            catch (DeviceQueryUnsupportedOidException)
            {
                noFaxPrintCount = true;
            }

            try
            {
                faxUploadCount = QueryIntegerObject(SnmpDefs.kOID_FAX_UPLOAD_PAGE_COUNT,
                                                    "kOID_FAX_UPLOAD_PAGE_COUNT");
            }
            catch (DeviceQueryUnsupportedOidException)
            {
                noFaxUploadCount = true;
            }

            if (noFaxPrintCount && noFaxUploadCount)
            {
                return;
            }
            
            Int32 result = Int32.Parse(faxPrintCount, CultureInfo.InvariantCulture) +
                          Int32.Parse(faxUploadCount, CultureInfo.InvariantCulture);

            TrackedInfo pageCounts = CreatePageCounts(
                                        ApplianceDefs.kATTR_FAXREC,
                                        ApplianceDefs.kATTR_ALL,
                                        ApplianceDefs.kATTR_TOTAL);

            AddTextInfo(pageCounts,
                        ApplianceDefs.kTOTALPAGECOUNT_ELEMENT,
                        Convert.ToString(result));

            root.addElement(pageCounts);
        }

        /// <summary>
        /// Builds the scan-to-fax total from three sources: ADF scans, fax downloads and flatbed
        /// scans. Each unsupported source counts as 0, and nothing is added only when all three are
        /// unsupported. For example, 5, 0 and 2 store 7.
        /// </summary>
        protected internal virtual void queryOutFaxCounts(Pile root)
        {
            Int32 adfScanCount;
            Int32 faxDownloadCountValue;
            Int32 flatbedScanCount;
            Boolean noAdfScan = false;
            Boolean noFaxDownload = false;
            Boolean noFlatbedScan = false;
            
            adfScanCount = 0;
            faxDownloadCountValue = 0;
            flatbedScanCount = 0;

            try
            {
                adfScanCount = Int32.Parse(QueryIntegerObject(SnmpDefs.kOID_FAX_ADF_SCAN_COUNT, "kOID_FAX_ADF_SCAN_COUNT"));
            }
            catch (DeviceQueryUnsupportedOidException)
            {
                adfScanCount = 0;
                noAdfScan = true;
            }

            try
            {
                faxDownloadCountValue = Int32.Parse(QueryIntegerObject(SnmpDefs.kOID_FAX_DOWNLOAD_PAGE_COUNT, "kOID_FAX_DOWNLOAD_PAGE_COUNT"));
            }
            catch (DeviceQueryUnsupportedOidException)
            {
                faxDownloadCountValue = 0;
                noFaxDownload = true;
            }

            try
            {
                flatbedScanCount = Int32.Parse(QueryIntegerObject(SnmpDefs.kOID_FAX_FLATBED_SCAN_COUNT, "kOID_FAX_FLATBED_SCAN_COUNT"));
            }
            catch (DeviceQueryUnsupportedOidException)
            {
                flatbedScanCount = 0;
                noFlatbedScan = true;
            }

            if (noAdfScan && noFaxDownload && noFlatbedScan)
            {
                return;
            }
            
            // Unsupported sources were set to 0 in their catch blocks, so the sum covers only the
            // sources that answered.
            Int32 result = adfScanCount + faxDownloadCountValue + flatbedScanCount;

            TrackedInfo pageInfo = CreatePageCounts(
                                        ApplianceDefs.kATTR_SCAN,
                                        ApplianceDefs.kATTR_ALL,
                                        ApplianceDefs.kATTR_TOFAX);

            AddTextInfo(pageInfo,
                        ApplianceDefs.kTOTALPAGECOUNT_ELEMENT,
                        Convert.ToString(result));

            root.addElement(pageInfo);
        } 

        /// <summary>
        /// Builds five elements from four required counters. They are the copier print count as
        /// copy total, the scanner ADF count as scan total, the copier ADF count as scan-to-copy,
        /// the scan ADF count as scan-to-folder, and a derived scan-to-fax count. All four queries
        /// run first, so any failure throws before an element is added.
        /// </summary>
        protected internal virtual void queryAllInOneCounts(Pile root)
        {
            String outScanCount = QueryIntegerObject(SnmpDefs.kOID_SCANNER_ADF_PAGE_COUNT,
                                                    "kOID_SCANNER_ADF_PAGE_COUNT");

            String adfScanCount = QueryIntegerObject(SnmpDefs.kOID_SCAN_ADF_PAGE_COUNT,
                                                    "kOID_SCAN_ADF_PAGE_COUNT");

            String copyCount = QueryIntegerObject(SnmpDefs.kOID_COPIER_ADF_PAGE_COUNT,
                                                "kOID_COPIER_ADF_PAGE_COUNT");
            
            String result = QueryIntegerObject(SnmpDefs.kOID_COPIER_PRINT_PAGE_COUNT,
                                              "kOID_COPIER_PRINT_PAGE_COUNT");
            
            Int32 scanCountValue = Int32.Parse(outScanCount, CultureInfo.InvariantCulture);
            Int32 adfCountValue = Int32.Parse(adfScanCount, CultureInfo.InvariantCulture);
            Int32 copierCountValue = Int32.Parse(copyCount, CultureInfo.InvariantCulture);

            // The fax figure is what remains of the scanner ADF count after folder and copy scans:
            // 100 - 30 - 50 = 20. When the parts exceed the total, as in 10 - 30 - 50, Math.Max
            // clamps the result to 0.
            Int32 faxCount = scanCountValue - adfCountValue - copierCountValue;

            faxCount = Math.Max(faxCount, 0);

            TrackedInfo pageCounts = CreatePageCounts(
                                        ApplianceDefs.kATTR_COPY,
                                        ApplianceDefs.kATTR_ALL,
                                        ApplianceDefs.kATTR_TOTAL);

            AddTextInfo(pageCounts,
                        ApplianceDefs.kTOTALPAGECOUNT_ELEMENT,
                        result);

            root.addElement(pageCounts);

            pageCounts = CreatePageCounts(
                                     ApplianceDefs.kATTR_SCAN,
                                     ApplianceDefs.kATTR_ALL,
                                     ApplianceDefs.kATTR_TOTAL);

            AddTextInfo(pageCounts,
                        ApplianceDefs.kTOTALPAGECOUNT_ELEMENT,
                        outScanCount);

            root.addElement(pageCounts);

            pageCounts = CreatePageCounts(
                                        ApplianceDefs.kATTR_SCAN,
                                        ApplianceDefs.kATTR_ALL,
                                        ApplianceDefs.kATTR_TOFAX);

            AddTextInfo(pageCounts,
                        ApplianceDefs.kTOTALPAGECOUNT_ELEMENT,
                        Convert.ToString(faxCount));

            root.addElement(pageCounts);

            pageCounts = CreatePageCounts(
                                        ApplianceDefs.kATTR_SCAN,
                                        ApplianceDefs.kATTR_ALL,
                                        ApplianceDefs.kATTR_TOCOPY);

            AddTextInfo(pageCounts,
                        ApplianceDefs.kTOTALPAGECOUNT_ELEMENT,
                        copyCount);

            root.addElement(pageCounts);

            pageCounts = CreatePageCounts(
                                        ApplianceDefs.kATTR_SCAN,
                                        ApplianceDefs.kATTR_ALL,
                                        ApplianceDefs.kATTR_TOFOLDER);

            AddTextInfo(pageCounts,
                        ApplianceDefs.kTOTALPAGECOUNT_ELEMENT,
                        adfScanCount);

            root.addElement(pageCounts);
        }

        /// <summary>
        /// Maps a two-state level to an alert string: any non-zero reading is OK and zero is empty.
        /// Query failures are rethrown as NoDataAddedException; a non-numeric reading escapes as
        /// FormatException from the parse.
        /// </summary>
        protected internal virtual void queryBiStateTonerLevel(TrackedInfo tonerInfoElement, String levelOidToQuery)
        {
            try
            {
                Int32 toner_level = Int32.Parse(QueryIntegerObject(levelOidToQuery,
                                                   "BiStateTonerLevel"));

                String level;
                
                if (toner_level != 0)
                {
                    level = SnmpDefs.kALERT_OK;
                }
                else
                {
                    level = SnmpDefs.kALERT_EMPTY;
                }

                AddTextInfo(tonerInfoElement,
                            ApplianceDefs.kTONERLEVEL_ELEMENT,
                            level); 

            }
            catch (DeviceQueryUnsupportedOidException)
            {
                throw new NoDataAddedException("Caught Unsupported OID Exception");
            }
            catch (DeviceQueryException)
            {
                // abort level retrieval
                throw new NoDataAddedException("Caught DeviceQueryException Exception");
            }
        }

        /// <summary>
        /// Maps a Hawks reading to an alert string without recording the percentage. Any value
        /// other than 0 and -1, including negatives below -1 and values above 100, is reported as
        /// OK. Query failures become NoDataAddedException.
        /// </summary>
        protected internal virtual void queryHawksTonerLevel(TrackedInfo tonerInfoElement, 
                                String levelOidToQuery)
        {
            // Toner level on Hawks models. Its return values are:
            //
            // -1 : Toner container missing or defective
            //  0 : Almost empty
            // >0 : Toner level (%) (1 to 100)
            //
            try
            {
                Int32 toner_level = Int32.Parse(QueryIntegerObject(levelOidToQuery,
                                                   "HawksTonerLevel"));

                String level;
                if (toner_level == 0)
                {
                    level = SnmpDefs.kALERT_LOW;
                }             
                else if (-1 == toner_level)
                {
                    level = SnmpDefs.kALERT_EMPTY;
                }
                else
                {
                    level = SnmpDefs.kALERT_OK;
                }

                AddTextInfo(tonerInfoElement,
                            ApplianceDefs.kTONERLEVEL_ELEMENT,
                            level); 

            }
            catch (DeviceQueryUnsupportedOidException)
            {
                throw new NoDataAddedException("Caught Unsupported OID Exception");
            }
            catch (DeviceQueryException)
            {
                throw new NoDataAddedException("Caught DeviceQueryException Exception");
            }
        }

        /// <summary>
        /// Reports a percentage when the level is positive and a named state otherwise. For a
        /// positive level the max OID is read and percentage = level * 100 / max with integer
        /// division: level 30 and max 60 give "50", and level 7 and max 9 give "77". A result
        /// outside 0..100 becomes unknown. Non-positive readings map -3 to OK, -2 to low, 0 to
        /// empty and anything else to unknown.
        /// </summary>
        protected internal virtual void queryTriStateTonerLevel(
                                                        TrackedInfo tonerInfo,
                                                        String levelOidToQuery, String maxOidToQuery,
                                                        String debugInfo, String debugInfo2)
        {
            try
            {
                Int32 toner_level = Int32.Parse(QueryIntegerObject(levelOidToQuery,
                                                debugInfo)); 

                Int32 percentage = toner_level;

                String level = "";

                if (0 < toner_level)
                {
                    // The max is queried only for positive levels, so a device answering -2 or -3
                    // does not need to support the max OID.
                    Int32 tonerMax = Int32.Parse(QueryIntegerObject(maxOidToQuery,
                                                 debugInfo2));

                    // With a max of 0 or less, percentage keeps the raw level. The range test
                    // below then reports a level of 40 as "40" and a level of 150 as unknown.
                    if (tonerMax > 0)
                    {
                        // level * 100 is computed in Int32, so levels are assumed to stay below
                        // about 21 million.
                        percentage = (Int32)((toner_level * 100) / tonerMax);
                    }
                    else
                    {
                        // Without max value we cannot calculate percentage level
                        level = SnmpDefs.kALERT_OK;
                    }
                    
                    if (0 > percentage || 100 < percentage)
                    {
                        level = SnmpDefs.kALERT_UNKNOWN;
                    }
                    else
                    {
                        level = Convert.ToString(percentage);
                    }
                }                
                else if (-3 == toner_level)
                {
                    level = SnmpDefs.kALERT_OK;
                }                            
                else if (-2 == toner_level)
                {
                    level = SnmpDefs.kALERT_LOW;
                }
                else if (0 == toner_level)
                {
                    level = SnmpDefs.kALERT_EMPTY;
                }
                else if (-3 != toner_level && -2 != toner_level && 0 != toner_level)
                {
                    level = SnmpDefs.kALERT_UNKNOWN;
                }

                AddTextInfo(tonerInfo,
                            ApplianceDefs.kTONERLEVEL_ELEMENT,
                            level);
            }
            catch (DeviceQueryUnsupportedOidException)
            {
                throw new NoDataAddedException("Caught Unsupported OID Exception");
            }
            catch (DeviceQueryException)
            {
                // abort level retrieval
                throw new NoDataAddedException("Caught DeviceQueryException Exception");
            }

       }
        
        /// <summary>
        /// Reads a date string in yyyyMMdd form and stores it as milliseconds since the Unix epoch,
        /// as a decimal string. Query failures become NoDataAddedException. A string that does not
        /// parse is only logged, and the method returns without adding anything.
        /// </summary>
        protected internal virtual void queryConsumStatManufactDate(
            TrackedInfo tonerInfoElement,
            String oidToQuery,
            String elementType, String debugInfo)
        {
            String date_string;

            try
            {
                 date_string = QueryStringObject(oidToQuery, debugInfo);
            }
            catch (DeviceQueryUnsupportedOidException)
            {
                throw new NoDataAddedException("Caught Unsupported OID Exception");
            }
            catch (DeviceQueryException)
            {
                throw new NoDataAddedException("Caught DeviceQueryException");
            }

            DateTime dt;
            DateTime unspecifiedKindDateTime;
            
            try
            {               
                dt = DateTime.ParseExact(date_string, "yyyyMMdd", CultureInfo.InvariantCulture, 
                                        DateTimeStyles.AdjustToUniversal);
                // Rebuilding from year, month and day drops any time-of-day and Kind information
                // from the parse, so only the calendar date feeds the tick count.
                unspecifiedKindDateTime = new DateTime(dt.Year, dt.Month, dt.Day);
            }
            catch (Exception e)
            {
                Log.Log("Received  exception trying to parse the date string "
                        + date_string + ": " + e.Message);
                return;
            }
            // The epoch constant is the DateTime tick count of the Unix epoch, and a tick is 100
            // nanoseconds, so dividing by 10000 yields milliseconds. A date one day after the
            // epoch stores 86400000.
            long epoch = 621355968000000000;
            long nanosecond = 10000;

            long dt_ticks = unspecifiedKindDateTime.Ticks;
            dt_ticks = (dt_ticks - epoch) / nanosecond;
            AddTextInfo(tonerInfoElement, elementType, dt_ticks.ToString());
        }

        /// <summary>
        /// Stores the string answer for oidToQuery under elementType, as given. Both query failure
        /// kinds become NoDataAddedException.
        /// </summary>
        protected internal virtual void queryPartNumber(
            TrackedInfo tonerInfoElement, 
            String oidToQuery, 
            String elementType, String debugInfo)
        {
            try
            {
                String result = QueryStringObject(oidToQuery, debugInfo);
                AddTextInfo(tonerInfoElement, elementType, result);

            }
            catch (DeviceQueryUnsupportedOidException)
            {
                throw new NoDataAddedException("Caught Unsupported OID Exception");
            }
            catch (DeviceQueryException)
            {
                throw new NoDataAddedException("Caught DeviceQueryException Exception");
            }
        }

        /// <summary>
        /// Behaves like queryPartNumber apart from the exception message. As a separate virtual, a
        /// subclass can override it independently.
        /// </summary>
        protected internal virtual void queryConsumStatCartSerialNum(
            TrackedInfo tonerInfoElement, 
            String oidToQuery, 
            String elementType, String debugInfo)
        {
            try
            {
                String result = QueryStringObject(oidToQuery, debugInfo);
                AddTextInfo(tonerInfoElement, elementType, result);

            }
            catch (DeviceQueryUnsupportedOidException)
            {
                throw new NoDataAddedException("Caught Unsupported OID Exception");
            }
            catch (DeviceQueryException)
            {
                throw new NoDataAddedException("Caught DeviceQueryException");
            }
        }

        /// <summary>
        /// Stores a maintenance kit percentage, or -9 when it cannot be computed. A negative level
        /// gives -9 without reading the max. Otherwise percentage = level * 100 / max, so 1500 of
        /// 3000 gives 50; a max of 0 or less, or a result above 100, also gives -9. The values are
        /// held in Int64, so level * 100 cannot overflow.
        /// </summary>
        protected internal virtual void queryMaintenanceKitsCheckForNeg2(
                                                    TrackedInfo consumableElement,
                                                    String levelOidToQuery, String maxOidToQuery,
                                                    String debugInfo, String debugInfo2)
        {
            try
            {
                Int64 score = Int32.Parse(QueryIntegerObject(levelOidToQuery, debugInfo));
                Int64 percentage;

                if (score >= 0)
                {
                    Int64 kitMax = Int32.Parse(QueryIntegerObject(maxOidToQuery, debugInfo2));

                    if (kitMax > 0)
                    {
                        percentage = (Int64)((score * 100) / kitMax);

                        if (percentage > 100)
                        {
                            percentage = -9;
                        }
                    }
                    else
                    {
                        percentage = -9;
                    }
                }
                else
                {
                    percentage = -9;
                }
                AddTextInfo(consumableElement,
                            ApplianceDefs.kMAINTENANCE_KIT_ELEMENT,
                            Convert.ToString(percentage));
            }
            catch (DeviceQueryUnsupportedOidException)
            {
                throw new NoDataAddedException("Caught Unsupported OID Exception");
            }
            catch (DeviceQueryException)
            {
                throw new NoDataAddedException("Caught DeviceQueryException Exception");
            }
        }

        /// <summary>
        /// Stores an ink level. A reading of exactly 100 becomes OK, a reading outside 0..100
        /// becomes unknown, and 0..99 are stored as the raw digit string, such as "45". Query
        /// failures become NoDataAddedException; a non-integer answer throws FormatException.
        /// </summary>
        protected internal virtual void queryInkLevel(TrackedInfo tonerInfoElement, 
                                        String oidToQuery, String debugInfo)
        {
            try
            {
                String ink_level = QueryIntegerObject(oidToQuery, debugInfo);

                Int32 percentageValue = Int32.Parse(ink_level, CultureInfo.InvariantCulture);

                if (0 > percentageValue || 100 < percentageValue)
                {
                    ink_level = SnmpDefs.kALERT_UNKNOWN;
                }
                else if (100 == percentageValue)
                {
                    ink_level = SnmpDefs.kALERT_OK;
                }

                AddTextInfo(tonerInfoElement,
                            ApplianceDefs.kTONERLEVEL_ELEMENT,
                            ink_level); 

            }
            catch (DeviceQueryUnsupportedOidException)
            {
                throw new NoDataAddedException("Caught Unsupported OID Exception");
            }
            catch (DeviceQueryException)
            {
                // abort level retrieval
                throw new NoDataAddedException("Caught DeviceQueryException Exception");
            }
        }


        /// <summary>
        /// Stores the print head status integer string unchanged, under the element name the caller
        /// passes as attributeType. Failures become NoDataAddedException.
        /// </summary>
        protected internal virtual void queryPrintHeadStatus(
                                                TrackedInfo tonerInfoElement,
                                                String oidToQuery,
                                                String attributeType, String debugInfo)
        {
            try
            {
                String head_status;

                head_status = QueryIntegerObject(oidToQuery, debugInfo);

                AddTextInfo(tonerInfoElement,
                            attributeType,
                            head_status);
            }
            catch (DeviceQueryUnsupportedOidException)
            {
                throw new NoDataAddedException("Caught Unsupported OID Exception");
            }
            catch (DeviceQueryException)
            {
                // abort head status retrieval
                throw new NoDataAddedException("Caught DeviceQueryException Exception");
            }
        }

        /// <summary>
        /// Unscaled counterpart of queryPrintHeadConsumption: the counter is stored exactly as
        /// read.
        /// </summary>
        protected internal virtual void queryPrintHeadConsumption_NoDivision(
                                                            TrackedInfo tonerInfoElement,
                                                            String oidToQuery,
                                                            String elementType, String debugInfo)
        {
            try
            {
                String count = QueryIntegerObject(oidToQuery, debugInfo);

                AddTextInfo(tonerInfoElement,
                            elementType,
                            count);

            }
            catch (DeviceQueryUnsupportedOidException)
            {
                throw new NoDataAddedException("Caught Unsupported OID Exception");
            }
            catch (DeviceQueryException)
            {
                // abort head consumption retrieval
                throw new NoDataAddedException("Caught DeviceQueryException Exception");
            }
        }

        /// <summary>
        /// Stores a head consumption counter divided by ten with integer division, so 1234 becomes
        /// "123" and 9 becomes "0". Query failures become NoDataAddedException; a non-integer
        /// answer throws FormatException from the parse.
        /// </summary>
        protected internal virtual void queryPrintHeadConsumption(
                                            TrackedInfo tonerInfoElement,
                                            String oidToQuery,
                                            String elementType, String debugInfo)
        {
            try
            {                
                String count = QueryIntegerObject(oidToQuery, debugInfo);

                count = Convert.ToString(Int32.Parse(count, CultureInfo.InvariantCulture) / 10);

                AddTextInfo(tonerInfoElement,
                            elementType,
                            count);

            }
            catch (DeviceQueryUnsupportedOidException)
            {
                throw new NoDataAddedException("Caught Unsupported OID Exception");
            }
            catch (DeviceQueryException)
            {
                // abort head consumption retrieval
                throw new NoDataAddedException("Caught DeviceQueryException Exception");
            }
        }

        /// <summary>
        /// Returns whether the kPHC_REPLACE bit is set in byte byteIndex of a binary status value.
        /// It also returns false when the array is too short, when the OID is unsupported, or on
        /// any other query error, so false does not distinguish absence from a clear bit.
        /// </summary>
        protected internal virtual Boolean queryPrintHeadCleanerStatus(string oidToQuery, Int32 byteIndex, String debugInfo)
        {
            Boolean cleanerStatus = false;

            try
            {
                sbyte[] byteResult = QueryBinaryObject(oidToQuery, debugInfo);

                if (byteResult.Length > byteIndex)
                {
                    cleanerStatus = isCollectionBitSet(
                                        byteResult[byteIndex],
                                        SnmpDefs.kPHC_REPLACE);
                                   
                }
            }
            catch (DeviceQueryUnsupportedOidException)
            {
            }
            catch (DeviceQueryException)
            {
                return cleanerStatus;
            }
            return cleanerStatus;
        }
        /// <summary>
        /// sbyte arguments are sign-extended to Int32 first, so 0x80 arrives as -128 (0xFFFFFF80).
        /// That still tests correctly against any mask that fits in one byte.
        /// </summary>
        protected internal virtual Boolean isCollectionBitSet(Int32 byteToCheck, Int32 bitMask)
        {
            if ((byteToCheck & bitMask) != 0)
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// Builds per-size simplex elements and grand totals for Hawks devices from a fixed table.
        /// It sums total charges into a print total and copied counts into a copy total, and adds a
        /// per-size element where print plus copy is positive. It then adds the print total with
        /// simplex and duplex totals, plus the copy total when any copy count was read. A failed
        /// total or copy query aborts everything with DeviceQueryGeneralException.
        /// </summary>
        protected internal virtual void queryHawksTotalPaperSizeCounts(Pile root)
        {
            String[][] paperIdentifierArray = { 
                     new String[] {
                         ApplianceDefs.kATTR_LETTER_2,
                         SnmpDefs.kOID_LETTER_TOTAL_CHARGE, 
                         SnmpDefs.kOID_LETTER_PRINTED_MEDIA_COUNT,
                         SnmpDefs.kOID_LETTER_PRINTED_MEDIA_CHARGE,
                         SnmpDefs.kOID_LETTER_COPIED_MEDIA_COUNT
                         },
                     new String[] {
                         ApplianceDefs.kATTR_LEGAL_3,
                         SnmpDefs.kOID_LEGAL_TOTAL_CHARGE,
                         SnmpDefs.kOID_LEGAL_PRINTED_MEDIA_COUNT,
                         SnmpDefs.kOID_LEGAL_PRINTED_MEDIA_CHARGE,
                         SnmpDefs.kOID_LEGAL_COPIED_MEDIA_COUNT
                         },
                     new String[] {
                         ApplianceDefs.kATTR_11X17_11,
                         SnmpDefs.kOID_11X17_TOTAL_CHARGE,
                         SnmpDefs.kOID_11X17_PRINTED_MEDIA_COUNT,
                         SnmpDefs.kOID_11X17_PRINTED_MEDIA_CHARGE,
                         SnmpDefs.kOID_11X17_COPIED_MEDIA_COUNT
                         },
                     new String[] {
                         ApplianceDefs.kATTR_A4_26,
                         SnmpDefs.kOID_A4_TOTAL_CHARGE,
                         SnmpDefs.kOID_A4_PRINTED_MEDIA_COUNT,
                         SnmpDefs.kOID_A4_PRINTED_MEDIA_CHARGE,
                         SnmpDefs.kOID_A4_COPIED_MEDIA_COUNT
                         },
                     new String[] {
                         ApplianceDefs.kATTR_A3_27,
                         SnmpDefs.kOID_A3_TOTAL_CHARGE,
                         SnmpDefs.kOID_A3_PRINTED_MEDIA_COUNT,
                         SnmpDefs.kOID_A3_PRINTED_MEDIA_CHARGE,
                         SnmpDefs.kOID_A3_COPIED_MEDIA_COUNT
                         },
                      new String[] {
                         ApplianceDefs.kATTR_16K_17,
                         SnmpDefs.kOID_16K_TOTAL_CHARGE,
                         SnmpDefs.kOID_16K_PRINTED_MEDIA_COUNT,
                         SnmpDefs.kOID_16K_PRINTED_MEDIA_CHARGE,
                         SnmpDefs.kOID_16K_COPIED_MEDIA_COUNT,
                         },
                     new String[] {
                         ApplianceDefs.kATTR_JEXEC_18,
                         SnmpDefs.kOID_JEXEC_TOTAL_CHARGE,
                         SnmpDefs.kOID_JEXEC_PRINTED_MEDIA_COUNT,
                         SnmpDefs.kOID_JEXEC_PRINTED_MEDIA_CHARGE,
                         SnmpDefs.kOID_JEXEC_COPIED_MEDIA_COUNT,
                         },
                     new String[] {
                         ApplianceDefs.kATTR_8K_19,
                         SnmpDefs.kOID_8K_TOTAL_CHARGE,
                         SnmpDefs.kOID_8K_PRINTED_MEDIA_COUNT,
                         SnmpDefs.kOID_8K_PRINTED_MEDIA_CHARGE,
                         SnmpDefs.kOID_8K_COPIED_MEDIA_COUNT,                      
                         },
                     new String[] {
                         ApplianceDefs.kATTR_A5_25,
                         SnmpDefs.kOID_A5_TOTAL_CHARGE,
                         SnmpDefs.kOID_A5_PRINTED_MEDIA_COUNT,
                         SnmpDefs.kOID_A5_PRINTED_MEDIA_CHARGE,
                         SnmpDefs.kOID_A5_COPIED_MEDIA_COUNT,
                         },
                     new String[] {
                                    ApplianceDefs.kATTR_JISB5_45,
                                    SnmpDefs.kOID_JISB5_TOTAL_CHARGE,
                                    SnmpDefs.kOID_JISB5_PRINTED_MEDIA_COUNT,
                                    SnmpDefs.kOID_JISB5_PRINTED_MEDIA_CHARGE,
                                    SnmpDefs.kOID_JISB5_COPIED_MEDIA_COUNT,
                                    },
                     new String[] {
                                    ApplianceDefs.kATTR_JISB4_46,
                                    SnmpDefs.kOID_JISB4_TOTAL_CHARGE,
                                    SnmpDefs.kOID_JISB4_PRINTED_MEDIA_COUNT,
                                    SnmpDefs.kOID_JISB4_PRINTED_MEDIA_CHARGE,
                                    SnmpDefs.kOID_JISB4_COPIED_MEDIA_COUNT,
                                    },
                     new String[] {
                                    ApplianceDefs.kATTR_55X85_15,
                                    SnmpDefs.kOID_55X85_TOTAL_CHARGE,
                                    SnmpDefs.kOID_55X85_PRINTED_MEDIA_COUNT,
                                    SnmpDefs.kOID_55X85_PRINTED_MEDIA_CHARGE,
                                    SnmpDefs.kOID_55X85_COPIED_MEDIA_COUNT,
                                    },
                     new String[] {
                                    ApplianceDefs.kATTR_CUSTOM_101,
                                    SnmpDefs.kOID_CUSTOM_TOTAL_CHARGE,
                                    SnmpDefs.kOID_CUSTOM_PRINTED_MEDIA_COUNT,
                                    SnmpDefs.kOID_CUSTOM_PRINTED_MEDIA_CHARGE,
                                    SnmpDefs.kOID_CUSTOM_COPIED_MEDIA_COUNT,
                                    }
                    };

            // Column indexes into each paperIdentifierArray row. Their order must match the row
            // layout above: paper attribute, total charge, printed count, printed charge, copied
            // count.
            Int32 indexPaper = 0;
            Int32 indexTotalCharge = 1;
            Int32 indexMediaCount = 2;
            Int32 indexMediaCharge = 3;
            Int32 indexCopyMediaCount = 4;

            Single allPaperTotal = 0;
            Int32 allPaperCopyTotal = 0;

            Boolean needCopyTotal = false;
            String allPaperTotalValue;

            TrackedInfo root_container_total;

            for (Int32 index = 0; index < paperIdentifierArray.Length; index++)
            {
                Int32 mediaCount = -1;
                Single mediaCharge = -1;

                Int32 copyMediaCount;

                try
                {
                    // retryUnsupportedOid is true here, unlike in the other paper-size methods.
                    // queryTotalPaperSizeCount clamps negatives to 0, so the >= 0 test below
                    // always passes.
                    Single totalCharge = queryTotalPaperSizeCount(
                                                paperIdentifierArray[index][indexTotalCharge],
                                                true,
                                                paperIdentifierArray[index] + " " + index + " kPAPER_TOTAL_CHARGE");
                    if (totalCharge >= 0)
                    {
                        allPaperTotal = allPaperTotal + totalCharge;
                    }
                }
                catch (DeviceQueryException e)
                {
                    String code = e.Code;
                    String msg = "Page count query failed for this device due to " + e.Verbage;
                    // abort retrieval
                    throw new DeviceQueryGeneralException(code + " " + msg);
                }

                // The kATTR_55X85_15 row skips the printed queries, so mediaCount stays at its -1
                // sentinel and that size never gets its own element. Its total charge and copy
                // count still enter the grand totals.
                if (!(paperIdentifierArray[index][indexPaper].Equals(ApplianceDefs.kATTR_55X85_15)))
                {
                    try
                    {
                        // The printed count and charge are optional: any DeviceQueryException
                        // leaves one or both at -1. A -1 count later suppresses the per-size
                        // element; a -1 charge suppresses only its unit.
                        mediaCount = queryHawksPrintCount(
                                            paperIdentifierArray[index][indexMediaCount],
                                            paperIdentifierArray[index] + " " + index + " kPAPER_PRINTED_MEDIA_COUNT");

                        mediaCharge = queryHawksPaperSizeUnit(
                                            paperIdentifierArray[index][indexMediaCharge],              
                                            paperIdentifierArray[index] + " " + index + " kPAPER_PRINTED_MEDIA_CHARGE");
                    }
                    catch (DeviceQueryException)
                    {
                    }
                }

                try
                {
                    // Unlike the printed counts, the copied count is required for every row. A
                    // failure here throws out of the method and discards the totals gathered so
                    // far. A negative count is left out of the copy total but still sets
                    // needCopyTotal.
                    copyMediaCount = queryHawksCopyCount(
                                        paperIdentifierArray[index][indexCopyMediaCount],
                                        paperIdentifierArray[index] + " " + index + " kPAPER_COPIED_MEDIA_COUNT");

                    if (copyMediaCount >= 0)
                    {
                        allPaperCopyTotal = allPaperCopyTotal + copyMediaCount;
                    }

                    needCopyTotal = true;
                }
                catch (DeviceQueryException e)
                {
                    String code = e.Code;
                    String msg = "Copy count query failed for this device due to "
                                     + e.Verbage;
                    // abort retrieval
                    throw new DeviceQueryGeneralException(code + " " + msg);
                }

                if (!(paperIdentifierArray[index][0].Equals(ApplianceDefs.kATTR_55X85_15)))
                {
                    // Both counts must have answered. The element reports print plus copy as the
                    // simplex count (120 printed and 30 copied give 150), and it is skipped when
                    // that sum is 0 or less.
                    if (-1 != mediaCount && -1 != copyMediaCount)
                    {
                        Int32 simplexTotal = mediaCount + copyMediaCount;

                        if (0 < simplexTotal)
                        {
                            TrackedInfo root_container = CreatePageCounts(
                                                    ApplianceDefs.kATTR_PRINT,
                                                    ApplianceDefs.kATTR_ALL,
                                                    paperIdentifierArray[index][indexPaper]);

                            AddTextInfo(root_container,
                                ApplianceDefs.kSIMPLEXCOUNT_ELEMENT,
                                Convert.ToString(simplexTotal));

                            // -1 is the sentinel for an unread charge, so the unit is written only
                            // when the printed charge query succeeded.
                            if (-1f != mediaCharge)
                            {
                                AddTextInfo(root_container,
                                            ApplianceDefs.kSIMPLEXUNIT_ELEMENT,
                                            mediaCharge.ToString());
                            }

                            root.addElement(root_container);
                        }
                    }
                }
            }

            // Formats the summed charge with one decimal place: 1234.5 stays "1234.5" and 12
            // becomes "12.0".
            allPaperTotalValue = String.Format("{0:0.0}", allPaperTotal);

            root_container_total = CreatePageCounts(
                            ApplianceDefs.kATTR_PRINT,
                            ApplianceDefs.kATTR_ALL,
                            ApplianceDefs.kATTR_TOTAL);

            AddTextInfo(root_container_total, 
                        ApplianceDefs.kTOTALPAGECOUNT_ELEMENT, 
                        allPaperTotalValue)
                    .setAttribute(ApplianceDefs.kPAGECOUNTSOURCE_ATTRIBUTE,
                                  ApplianceDefs.kATTR_IMAGECOUNT);

            // The duplex and simplex totals are read without a catch. A device missing any of
            // those four counters throws here, after the per-size elements were already added, and
            // the print total is then not added.
            queryHawksDuplexPageCount(root_container_total);
            queryHawksSimplexPageCount(root_container_total);

            root.addElement(root_container_total);

            if (needCopyTotal)
            {
                TrackedInfo root_container_copy = CreatePageCounts(
                                ApplianceDefs.kATTR_COPY,
                                ApplianceDefs.kATTR_ALL,
                                ApplianceDefs.kATTR_TOTAL);

                AddTextInfo(root_container_copy,
                            ApplianceDefs.kTOTALPAGECOUNT_ELEMENT,
                            Convert.ToString(allPaperCopyTotal));

                root.addElement(root_container_copy);
            }
        }

        /// <summary>
        /// Returns one printed media counter as an integer. It is virtual, so a subclass can
        /// replace how printed counts are read.
        /// </summary>
        protected internal virtual Int32 queryHawksPrintCount(
                                                    String oidToQuery,
                                                    String debugInfo)
        {
            Int32 mediaCount = Int32.Parse(QueryIntegerObject(oidToQuery,
                                                    debugInfo));
            return mediaCount;
        }

        /// <summary>
        /// Same read as queryHawksPrintCount, kept as its own virtual for copied counts.
        /// </summary>
        protected internal virtual Int32 queryHawksCopyCount(
                                            String oidToQuery,
                                            String debugInfo)
        {
            Int32 mediaCount = Int32.Parse(QueryIntegerObject(oidToQuery,
                                                    debugInfo));
            return mediaCount;
        }

        /// <summary>
        /// Returns the printed media charge as a Single. The caller compares it with -1, so a
        /// device that actually answers -1 looks the same as an unread charge.
        /// </summary>
        protected internal virtual Single queryHawksPaperSizeUnit(
                                                    String oidToQuery,
                                                    String debugInfo)
        {
            Single value =Single.Parse(QueryFloatObject(oidToQuery,
                                                            debugInfo));
            return value;
        }

        /// <summary>
        /// Total simplex is the 1-to-1 mono counter plus the 2-to-1 mono counter, so 500 and 20
        /// give 520. Both must answer.
        /// </summary>
        protected internal virtual void queryHawksSimplexPageCount(
                                                    TrackedInfo pageCountsElement)
        {
            Int32 simplexCount;
            Int32 one_to_oneMono;
            Int32 two_to_oneMono;

            one_to_oneMono =
                  Int32.Parse(QueryIntegerObject(SnmpDefs.kOID_SIMPLEX_1_TO_1_MONO_PAGE_COUNT,
                                                    "kOID_SIMPLEX_1_TO_1_MONO_PAGE_COUNT"));
            two_to_oneMono =
                  Int32.Parse(QueryIntegerObject(SnmpDefs.kOID_SIMPLEX_2_TO_1_MONO_PAGE_COUNT,
                                                    "kOID_SIMPLEX_2_TO_1_MONO_PAGE_COUNT"));

            simplexCount = one_to_oneMono + two_to_oneMono;

            AddTextInfo(pageCountsElement,
                        ApplianceDefs.kTOTALSIMPLEXCOUNT_ELEMENT,
                        Convert.ToString(simplexCount));
        }

        /// <summary>
        /// Total duplex is the 1-to-2 mono counter plus the 2-to-2 mono counter, both required. The
        /// sum is stored without any impression-based halving.
        /// </summary>
        protected internal virtual void queryHawksDuplexPageCount(
                                                TrackedInfo pageCountsElement)
        {
            Int32 duplexCount = 0;
            Int32 one_to_twoMono;

            one_to_twoMono = Int32.Parse(QueryIntegerObject(SnmpDefs.kOID_DUPLEX_1_TO_2_MONO_PAGE_COUNT,
                                                 "kOID_DUPLEX_1_TO_2_MONO_PAGE_COUNT"));
             duplexCount = Int32.Parse(QueryIntegerObject(SnmpDefs.kOID_DUPLEX_2_TO_2_MONO_PAGE_COUNT,
                                                 "kOID_DUPLEX_2_TO_2_MONO_PAGE_COUNT")); 
            
            duplexCount = one_to_twoMono + duplexCount; 

            AddTextInfo(pageCountsElement,
                        ApplianceDefs.kTOTALDUPLEXCOUNT_ELEMENT,
                        Convert.ToString(duplexCount));
            return;
        } 

        /// <summary>
        /// Derives toner and maintenance states by walking the printer alert table one row at a
        /// time. Each pass reads the severity of the next row and keeps going while the following
        /// entry is still in the severity column. For severity 3 or 5 alerts in the toner or
        /// consumable groups, it reads code and description to set low or out flags. After the walk
        /// it adds four toner elements and three consumable elements, each OK unless flagged.
        /// </summary>
        protected internal virtual void query4500_8500ControlPanelAlert(
                                            Pile tonerRoot,
                                            Pile consumableRoot)
        {
            Boolean bOIDExist;
            Boolean color_cyan_low = false;
            Boolean color_cyan_out = false;
            Boolean color_yellow_low = false;
            Boolean color_yellow_out = false;
            Boolean color_magenta_low = false;
            Boolean color_magenta_out = false;
            Boolean color_black_low = false;
            Boolean color_black_out = false;
            Boolean maintenance_drum_low = false;
            Boolean maintenance_drum_out = false;
            Boolean maintenance_transfer_low = false;
            Boolean maintenance_transfer_out = false;
            Boolean maintenance_fuser_low = false;
            Boolean maintenance_fuser_out = false;
            String next_oid = "";

            // next_oid holds the row suffix of the last alert read. It starts empty, so the first
            // query returns the first row of the severity column.
            do
            {
                bOIDExist = false;

                try
                {
                    String result = SnmpDefs.kOID_PRTALERT_SEVERITYLEVEL;

                    // The parsing below assumes the answer is one opening character, the OID, a
                    // colon, the value and one closing character. For "<x.y.z:5>", the severity
                    // becomes "5" and returnOID becomes "x.y.z".
                    result = QueryTableRowObject(
                                    result + next_oid,
                                    "kOID_PRTALERT_SEVERITYLEVEL");

                    String alertSeverity = result.Substring(result.IndexOf(':'));
                    alertSeverity = alertSeverity.Substring(1,
                                              alertSeverity.Length - 1 - 1);

                    if (alertSeverity == null)
                    {
                        return;
                    }

                    String returnOID = result.Substring(1,
                                              result.IndexOf(':') - 1);

                    // A second query from returnOID looks one entry ahead. Only the OID of that
                    // answer is kept, and it decides whether another severity row exists.
                    String lastOID = QueryTableRowObject(
                                            returnOID,
                                            "kOID_PRTALERT_SEVERITYLEVEL");

                    lastOID = lastOID.Substring(1, lastOID.IndexOf(':') - 1);

                    // Keep walking while the next OID is still in the severity column
                    if (lastOID.StartsWith(SnmpDefs.kOID_PRTALERT_SEVERITYLEVEL))
                    {
                        bOIDExist = true;
                    }

                    if (alertSeverity.Equals(SnmpDefs.kALERT_SEVERITY_3) ||
                        alertSeverity.Equals(SnmpDefs.kALERT_SEVERITY_5))
                    {
                        // GetNextValue receives the same next_oid as the severity query, so the
                        // group, code and description read here are keyed to the same position as
                        // alertSeverity.
                        String alertGroup = 
                                        GetNextValue(
                                            SnmpDefs.kOID_PRTALERT_GROUP,
                                            next_oid);

                        if (alertGroup.Equals(SnmpDefs.kALERT_TONER_GROUP_11) 
                            || alertGroup.Equals(SnmpDefs.kALERT_CONSUMABLE_GROUP_10))
                        {
                            String alertCode = 
                                        GetNextValue(
                                            SnmpDefs.kOID_PRTALERT_CODE,
                                            next_oid);

                            String alertDescription = 
                                        GetNextValue(
                                            SnmpDefs.kOID_PRTALERT_DESCRIPTION,
                                            next_oid);

                            if (alertGroup.Equals(SnmpDefs.kALERT_TONER_GROUP_11))
                            {
                                // LastIndexOf searches backward from position 10, or from the
                                // last character of a shorter description, so only the first
                                // eleven characters are examined for the colour letter.
                                Int32 colorSearchStart = Math.Min(10, alertDescription.Length - 1);
                                // Letters are matched independently, so a description containing
                                // several of C, Y, M and K in its first eleven characters flags
                                // each of those colours.
                                if (-1 != alertDescription.LastIndexOf("C", colorSearchStart))
                                {
                                  if (alertCode.Equals(SnmpDefs.kALERT_TONER_LOW_12))
                                  {
                                    color_cyan_low = true;
                                  }
                                  else if (alertCode.Equals(SnmpDefs.kALERT_TONER_OUT_13))
                                  {
                                    color_cyan_out = true;
                                  }
                                }
                                if (-1 != alertDescription.LastIndexOf("Y", colorSearchStart))
                                {
                                  if (alertCode.Equals(SnmpDefs.kALERT_TONER_LOW_12))
                                  {
                                    color_yellow_low = true;
                                  }
                                  else if (alertCode.Equals(SnmpDefs.kALERT_TONER_OUT_13))
                                  {
                                    color_yellow_out = true;
                                  }
                                }
                                if (-1 != alertDescription.LastIndexOf("M", colorSearchStart))
                                {
                                  if (alertCode.Equals(SnmpDefs.kALERT_TONER_LOW_12))
                                  {
                                    color_magenta_low = true;
                                  }
                                  else if (alertCode.Equals(SnmpDefs.kALERT_TONER_OUT_13))
                                  {
                                    color_magenta_out = true;
                                  }
                                }
                                if (-1 != alertDescription.LastIndexOf("K", colorSearchStart))
                                {
                                  if (alertCode.Equals(SnmpDefs.kALERT_TONER_LOW_12))
                                  {
                                    color_black_low = true;
                                  }
                                  else if (alertCode.Equals(SnmpDefs.kALERT_TONER_OUT_13))
                                  {
                                    color_black_out = true;
                                  }
                                }
                                // Fuser and transfer conditions are recognised inside the toner
                                // group by description prefix and consumable codes. The drum is
                                // recognised only under the consumable group below.
                                if (alertDescription.Substring(0).StartsWith("F"))
                                {
                                    if (alertCode.Equals(SnmpDefs.kALERT_CONSUM_LOW_10))
                                    {
                                        maintenance_fuser_low = true;
                                    }
                                    else if (alertCode.Equals(SnmpDefs.kALERT_CONSUM_OUT_11))
                                    {
                                        maintenance_fuser_out = true;
                                    }
                                }
                                else
                                {
                                    if (alertDescription.Substring(0).StartsWith("TR"))
                                    {
                                        if (alertCode.Equals(SnmpDefs.kALERT_CONSUM_LOW_10))
                                        {
                                            maintenance_transfer_low = true;
                                        }
                                        else if (alertCode.Equals(SnmpDefs.kALERT_CONSUM_OUT_11))
                                        {
                                            maintenance_transfer_out = true;
                                        }
                                    }
                                }
                            }
                            else if (alertGroup.Equals(SnmpDefs.kALERT_CONSUMABLE_GROUP_10))
                            {
                                if (alertDescription.Substring(0).StartsWith("D"))
                                {
                                    if (alertCode.Equals(SnmpDefs.kALERT_CONSUM_LOW_10))
                                    {
                                        maintenance_drum_low = true;
                                    }
                                    else if (alertCode.Equals(SnmpDefs.kALERT_CONSUM_OUT_11))
                                    {
                                        maintenance_drum_out = true;
                                    }
                                }
                            }
                        }
                    }

                    if (bOIDExist)
                    {
                        // The row suffix is the part of returnOID after the severity column
                        // prefix. If it equals the suffix already used, the walk has stopped
                        // advancing and ends rather than repeating the same row.
                        Int32 returnLength = returnOID.Length;

                        Int32 alertSeverityOIDLength =
                            SnmpDefs.kOID_PRTALERT_SEVERITYLEVEL.Length;

                        String lastIncoming = "";

                        try
                        {
                            lastIncoming = returnOID.Substring(alertSeverityOIDLength,
                                                               returnLength - alertSeverityOIDLength);
                            //lastIncoming could already be remembered so end 
                            // this while loop when else clause activates.
                            if (lastIncoming.Equals(next_oid))
                            {
                                bOIDExist = false;
                            }
                            else
                            {
                                next_oid = lastIncoming;
                            }
                        }
                        catch (ArgumentOutOfRangeException)
                        {
                            // We've encountered an OID whose length is shorter
                            // than alertSeverityOIDLength.
                            // End this WHILE loop when we reach this ELSE statement
                            bOIDExist = false;
                        }
                    }
                }
                catch (DeviceQueryUnsupportedOidException)
                {
                }
                catch (DeviceQueryException)
                {
                }
            } while (bOIDExist);

            // Out beats low, and low beats OK. Only low and out also record a control panel state,
            // so an OK toner carries a level element alone. Query errors during the walk were
            // swallowed, so a failed walk still produces all-OK elements here.
            TrackedInfo tonerInfo = CreateTonerInfo(ApplianceDefs.kATTR_CYAN);
            if (color_cyan_out)
            {
                AddTextInfo(tonerInfo,
                                 ApplianceDefs.kTONERLEVEL_ELEMENT,
                                 SnmpDefs.kALERT_EMPTY);
                AddTextInfo(tonerInfo,
                                 ApplianceDefs.kTONERCONTROLPANELSTATE_ELEMENT,
                                 SnmpDefs.kALERT_OUT);
            }
            else if (color_cyan_low)
            {
                AddTextInfo(tonerInfo,
                                 ApplianceDefs.kTONERLEVEL_ELEMENT,
                                 SnmpDefs.kALERT_LOW);
                AddTextInfo(tonerInfo,
                                 ApplianceDefs.kTONERCONTROLPANELSTATE_ELEMENT,
                                 SnmpDefs.kALERT_LOW);
            }
            else
            {
                AddTextInfo(tonerInfo,
                                 ApplianceDefs.kTONERLEVEL_ELEMENT,
                                 SnmpDefs.kALERT_OK);
            }
            tonerRoot.addElement(tonerInfo);

            tonerInfo = CreateTonerInfo(ApplianceDefs.kATTR_YELLOW);
            if (color_yellow_out)
            {
                AddTextInfo(tonerInfo,
                                 ApplianceDefs.kTONERLEVEL_ELEMENT,
                                 SnmpDefs.kALERT_EMPTY);
                AddTextInfo(tonerInfo,
                                 ApplianceDefs.kTONERCONTROLPANELSTATE_ELEMENT,
                                 SnmpDefs.kALERT_OUT);
            }
            else if (color_yellow_low)
            {
                AddTextInfo(tonerInfo,
                                 ApplianceDefs.kTONERLEVEL_ELEMENT,
                                 SnmpDefs.kALERT_LOW);
                AddTextInfo(tonerInfo,
                                 ApplianceDefs.kTONERCONTROLPANELSTATE_ELEMENT,
                                 SnmpDefs.kALERT_LOW);
            }
            else
            {
                AddTextInfo(tonerInfo,
                                 ApplianceDefs.kTONERLEVEL_ELEMENT,
                                 SnmpDefs.kALERT_OK);
            }
            tonerRoot.addElement(tonerInfo);

            tonerInfo = CreateTonerInfo(ApplianceDefs.kATTR_MAGENTA);
            if (color_magenta_out)
            {
                AddTextInfo(tonerInfo,
                                 ApplianceDefs.kTONERLEVEL_ELEMENT,
                                 SnmpDefs.kALERT_EMPTY);
                AddTextInfo(tonerInfo,
                                 ApplianceDefs.kTONERCONTROLPANELSTATE_ELEMENT,
                                 SnmpDefs.kALERT_OUT);
            }
            else if (color_magenta_low)
            {
                AddTextInfo(tonerInfo,
                                 ApplianceDefs.kTONERLEVEL_ELEMENT,
                                 SnmpDefs.kALERT_LOW);
                AddTextInfo(tonerInfo,
                                 ApplianceDefs.kTONERCONTROLPANELSTATE_ELEMENT,
                                 SnmpDefs.kALERT_LOW);
            }
            else
            {
                AddTextInfo(tonerInfo,
                                 ApplianceDefs.kTONERLEVEL_ELEMENT,
                                 SnmpDefs.kALERT_OK);
            }
            tonerRoot.addElement(tonerInfo);

            tonerInfo = CreateTonerInfo(ApplianceDefs.kATTR_BLACK);
            if (color_black_out)
            {
                AddTextInfo(tonerInfo,
                                 ApplianceDefs.kTONERLEVEL_ELEMENT,
                                 SnmpDefs.kALERT_EMPTY);
                AddTextInfo(tonerInfo,
                                 ApplianceDefs.kTONERCONTROLPANELSTATE_ELEMENT,
                                 SnmpDefs.kALERT_OUT);
            }
            else if (color_black_low)
            {
                AddTextInfo(tonerInfo,
                                 ApplianceDefs.kTONERLEVEL_ELEMENT,
                                 SnmpDefs.kALERT_LOW);
                AddTextInfo(tonerInfo,
                                 ApplianceDefs.kTONERCONTROLPANELSTATE_ELEMENT,
                                 SnmpDefs.kALERT_LOW);
            }
            else
            {
                AddTextInfo(tonerInfo,
                                 ApplianceDefs.kTONERLEVEL_ELEMENT,
                                 SnmpDefs.kALERT_OK);
            }
            tonerRoot.addElement(tonerInfo);

            // Consumables follow the same out, low, OK precedence but use the maintenance kit
            // element names.
            TrackedInfo consumableInfo
                            = CreateConsumable(ApplianceDefs.kATTR_DRUM);
            if (maintenance_drum_out)
            {
                AddTextInfo(consumableInfo,
                            ApplianceDefs.kMAINTENANCE_KIT_ELEMENT,
                            SnmpDefs.kALERT_OUT);
                AddTextInfo(consumableInfo,
                            ApplianceDefs.kMAINTENANCEKIT_CONTROLPANELSTATE_ELEMENT,
                            SnmpDefs.kALERT_OUT);
            }
            else if (maintenance_drum_low)
            {
                AddTextInfo(consumableInfo,
                            ApplianceDefs.kMAINTENANCE_KIT_ELEMENT,
                            SnmpDefs.kALERT_LOW);
                AddTextInfo(consumableInfo,
                            ApplianceDefs.kMAINTENANCEKIT_CONTROLPANELSTATE_ELEMENT,
                            SnmpDefs.kALERT_LOW);
            }
            else
            {
                AddTextInfo(consumableInfo,
                            ApplianceDefs.kMAINTENANCE_KIT_ELEMENT,
                            SnmpDefs.kALERT_OK);
            }
            consumableRoot.addElement(consumableInfo);

            consumableInfo
                = CreateConsumable(ApplianceDefs.kATTR_TRANSFER);
            if (maintenance_transfer_out)
            {
                AddTextInfo(consumableInfo,
                            ApplianceDefs.kMAINTENANCE_KIT_ELEMENT,
                            SnmpDefs.kALERT_OUT);
                AddTextInfo(consumableInfo,
                            ApplianceDefs.kMAINTENANCEKIT_CONTROLPANELSTATE_ELEMENT,
                            SnmpDefs.kALERT_OUT);
            }
            else if (maintenance_transfer_low)
            {
                AddTextInfo(consumableInfo,
                            ApplianceDefs.kMAINTENANCE_KIT_ELEMENT,
                            SnmpDefs.kALERT_LOW);
                AddTextInfo(consumableInfo,
                            ApplianceDefs.kMAINTENANCEKIT_CONTROLPANELSTATE_ELEMENT,
                            SnmpDefs.kALERT_LOW);
            }
            else
            {
                AddTextInfo(consumableInfo,
                            ApplianceDefs.kMAINTENANCE_KIT_ELEMENT,
                            SnmpDefs.kALERT_OK);
            }
            consumableRoot.addElement(consumableInfo);

            consumableInfo
                = CreateConsumable(ApplianceDefs.kATTR_FUSER);
            if (maintenance_fuser_out)
            {
                AddTextInfo(consumableInfo,
                            ApplianceDefs.kMAINTENANCE_KIT_ELEMENT,
                            SnmpDefs.kALERT_OUT);
                AddTextInfo(consumableInfo,
                            ApplianceDefs.kMAINTENANCEKIT_CONTROLPANELSTATE_ELEMENT,
                            SnmpDefs.kALERT_OUT);
            }
            else if (maintenance_fuser_low)
            {
                AddTextInfo(consumableInfo,
                            ApplianceDefs.kMAINTENANCE_KIT_ELEMENT,
                            SnmpDefs.kALERT_LOW);
                AddTextInfo(consumableInfo,
                            ApplianceDefs.kMAINTENANCEKIT_CONTROLPANELSTATE_ELEMENT,
                            SnmpDefs.kALERT_LOW);
            }
            else
            {
                AddTextInfo(consumableInfo,
                            ApplianceDefs.kMAINTENANCE_KIT_ELEMENT,
                            SnmpDefs.kALERT_OK);
            }
            consumableRoot.addElement(consumableInfo);
        }

        /// <summary>
        /// Alert-table walk like the previous method, with different matching. Descriptions are
        /// upper-cased, low toner is matched by description letters or colour words, out toner by
        /// the alert group index, and drum, transfer and fuser by description initial under the
        /// consumable codes. Elements are added in black, cyan, yellow, magenta order.
        /// </summary>
        protected internal virtual void query4550ControlPanelAlert(
                                            Pile tonerRoot,
                                            Pile consumableRoot)
        {
            Boolean bOIDExist;
            Boolean color_cyan_low = false;
            Boolean color_cyan_out = false;
            Boolean color_yellow_low = false;
            Boolean color_yellow_out = false;
            Boolean color_magenta_low = false;
            Boolean color_magenta_out = false;
            Boolean color_black_low = false;
            Boolean color_black_out = false;
            Boolean maintenance_drum_low = false;
            Boolean maintenance_drum_out = false;
            Boolean maintenance_transfer_low = false;
            Boolean maintenance_transfer_out = false;
            Boolean maintenance_fuser_low = false;
            Boolean maintenance_fuser_out = false;
            String next_oid = "";

            do
            {
                bOIDExist = false;

                try
                {
                    String result = SnmpDefs.kOID_PRTALERT_SEVERITYLEVEL;

                    result = QueryTableRowObject(
                                    result + next_oid,
                                    "kOID_PRTALERT_SEVERITYLEVEL");

                    String alertSeverity = result.Substring(result.IndexOf(':'));
                    alertSeverity = alertSeverity.Substring(1,
                                              alertSeverity.Length - 1 - 1);

                    if (alertSeverity == null)
                    {
                        return;
                    }

                    String returnOID = result.Substring(1,
                                              result.IndexOf(':') - 1);

                    String lastOID = QueryTableRowObject(
                                            returnOID,
                                            "kOID_PRTALERT_SEVERITYLEVEL");

                    lastOID = lastOID.Substring(1, lastOID.IndexOf(':') - 1);

                    // Keep walking while the next OID is still in the severity column
                    if (lastOID.StartsWith(SnmpDefs.kOID_PRTALERT_SEVERITYLEVEL))
                    {
                        bOIDExist = true;
                    }

                    if (alertSeverity.Equals(SnmpDefs.kALERT_SEVERITY_3) ||
                        alertSeverity.Equals(SnmpDefs.kALERT_SEVERITY_5))
                    {
                        String alertGroup =
                                        GetNextValue(
                                            SnmpDefs.kOID_PRTALERT_GROUP,
                                            next_oid);

                        if (alertGroup.Equals(SnmpDefs.kALERT_TONER_GROUP_11)
                            || alertGroup.Equals(SnmpDefs.kALERT_CONSUMABLE_GROUP_10))
                        {
                            String alertCode =
                                        GetNextValue(
                                            SnmpDefs.kOID_PRTALERT_CODE,
                                            next_oid);

                            // The group index is read for every toner or consumable alert but is
                            // used only for toner-out codes.
                            String alertGroupIndex =
                                        GetNextValue(
                                            SnmpDefs.kOID_PRTALERT_GROUPINDEX,
                                            next_oid);

                            String alertDescription =
                                        GetNextValue(
                                            SnmpDefs.kOID_PRTALERT_DESCRIPTION,
                                            next_oid);

                            // Upper-casing lets the colour words and first-letter tests below
                            // match descriptions written in any letter case.
                            alertDescription = alertDescription.ToUpper();

                            if (alertCode.Equals(SnmpDefs.kALERT_TONER_LOW_12))
                            {                              
                                // Descriptions starting with T take the single-letter branch, so
                                // the colour-word checks apply only to other descriptions. Among
                                // those, the first word found in the BLACK, CYAN, MAGENTA, YELLOW
                                // order wins, so a description naming both black and cyan flags
                                // only black.
                                if (alertDescription.Substring(0).StartsWith("T"))
                                {
                                    Int32 colorSearchStart = Math.Min(10, alertDescription.Length - 1);
                                    if (-1 != alertDescription.LastIndexOf("C", colorSearchStart))
                                    {
                                        color_cyan_low = true;
                                    }
                                    if (-1 != alertDescription.LastIndexOf("Y", colorSearchStart))
                                    {
                                        color_yellow_low = true;
                                    }
                                    if (-1 != alertDescription.LastIndexOf("M", colorSearchStart))
                                    {
                                        color_magenta_low = true;
                                    }
                                    if (-1 != alertDescription.LastIndexOf("K", colorSearchStart))
                                    {
                                        color_black_low = true;
                                    }
                                }
                                else if (-1 != alertDescription.IndexOf("BLACK"))
                                {
                                    color_black_low = true;
                                }
                                else if (-1 != alertDescription.IndexOf("CYAN"))
                                {
                                    color_cyan_low = true;
                                }
                                else if (-1 != alertDescription.IndexOf("MAGENTA"))
                                {
                                    color_magenta_low = true;
                                }
                                else if (-1 != alertDescription.IndexOf("YELLOW"))
                                {
                                    color_yellow_low = true;
                                }
                            }
                            else if (alertCode.Equals(SnmpDefs.kALERT_TONER_OUT_13))
                            {
                                if (alertGroupIndex.Equals(SnmpDefs.kALERT_CYAN))
                                {
                                    color_cyan_out = true;
                                }
                                if (alertGroupIndex.Equals(SnmpDefs.kALERT_YELLOW))
                                {
                                    color_yellow_out = true;
                                }
                                if (alertGroupIndex.Equals(SnmpDefs.kALERT_MAGENTA))
                                {
                                    color_magenta_out = true;
                                }
                                if (alertGroupIndex.Equals(SnmpDefs.kALERT_BLACK))
                                {
                                    color_black_out = true;
                                }
                            }
                            else if (alertCode.Equals(SnmpDefs.kALERT_CONSUM_LOW_10))
                            {
                                // Under consumable codes, the D, T, F branch order decides the
                                // part from the first letter alone. A description starting with
                                // any other letter sets no flag.
                                if (alertDescription.Substring(0).StartsWith("D"))
                                {
                                    maintenance_drum_low = true;
                                }
                                else if (alertDescription.Substring(0).StartsWith("T"))
                                {
                                    maintenance_transfer_low = true;
                                }
                                else if (alertDescription.Substring(0).StartsWith("F"))
                                {
                                    maintenance_fuser_low = true;
                                }
                            }
                            else if (alertCode.Equals(SnmpDefs.kALERT_CONSUM_OUT_11))
                            {
                                if (alertDescription.Substring(0).StartsWith("D"))
                                {
                                    maintenance_drum_out = true;
                                }
                                else if (alertDescription.Substring(0).StartsWith("T"))
                                {
                                    maintenance_transfer_out = true;
                                }
                                else if (alertDescription.Substring(0).StartsWith("F"))
                                {
                                    maintenance_fuser_out = true;
                                }
                            }
                        }
                    }

                    if (bOIDExist)
                    {
                        Int32 returnLength = returnOID.Length;

                        Int32 alertSeverityOIDLength =
                            SnmpDefs.kOID_PRTALERT_SEVERITYLEVEL.Length;

                        String lastIncoming = "";

                        try
                        {
                            lastIncoming = returnOID.Substring(alertSeverityOIDLength,
                                                               returnLength - alertSeverityOIDLength);
                            //lastIncoming could already be remembered so end 
                            // this while loop when else clause activates.
                            if (lastIncoming.Equals(next_oid))
                            {
                                bOIDExist = false;
                            }
                            else
                            {
                                next_oid = lastIncoming;
                            }
                        }
                        catch (ArgumentOutOfRangeException)
                        {
                            // We've encountered an OID whose length is shorter
                            // than alertSeverityOIDLength.
                            // End this WHILE loop when we reach this ELSE statement
                            bOIDExist = false;
                        }
                    }
                }
                catch (DeviceQueryUnsupportedOidException)
                {
                }
                catch (DeviceQueryException)
                {
                }
            } while (bOIDExist);

            // Same precedence as in the other walkers: out, then low, then OK with no control
            // panel state.
            TrackedInfo tonerInfo = CreateTonerInfo(ApplianceDefs.kATTR_BLACK);
            if (color_black_out)
            {
                AddTextInfo(tonerInfo,
                                 ApplianceDefs.kTONERLEVEL_ELEMENT,
                                 SnmpDefs.kALERT_EMPTY);
                AddTextInfo(tonerInfo,
                                 ApplianceDefs.kTONERCONTROLPANELSTATE_ELEMENT,
                                 SnmpDefs.kALERT_OUT);
            }
            else if (color_black_low)
            {
                AddTextInfo(tonerInfo,
                                 ApplianceDefs.kTONERLEVEL_ELEMENT,
                                 SnmpDefs.kALERT_LOW);
                AddTextInfo(tonerInfo,
                                 ApplianceDefs.kTONERCONTROLPANELSTATE_ELEMENT,
                                 SnmpDefs.kALERT_LOW);
            }
            else
            {
                AddTextInfo(tonerInfo,
                                 ApplianceDefs.kTONERLEVEL_ELEMENT,
                                 SnmpDefs.kALERT_OK);
            }
            tonerRoot.addElement(tonerInfo);

            tonerInfo = CreateTonerInfo(ApplianceDefs.kATTR_CYAN);
            if (color_cyan_out)
            {
                AddTextInfo(tonerInfo,
                                 ApplianceDefs.kTONERLEVEL_ELEMENT,
                                 SnmpDefs.kALERT_EMPTY);
                AddTextInfo(tonerInfo,
                                 ApplianceDefs.kTONERCONTROLPANELSTATE_ELEMENT,
                                 SnmpDefs.kALERT_OUT);
            }
            else if (color_cyan_low)
            {
                AddTextInfo(tonerInfo,
                                 ApplianceDefs.kTONERLEVEL_ELEMENT,
                                 SnmpDefs.kALERT_LOW);
                AddTextInfo(tonerInfo,
                                 ApplianceDefs.kTONERCONTROLPANELSTATE_ELEMENT,
                                 SnmpDefs.kALERT_LOW);
            }
            else
            {
                AddTextInfo(tonerInfo,
                                 ApplianceDefs.kTONERLEVEL_ELEMENT,
                                 SnmpDefs.kALERT_OK);
            }
            tonerRoot.addElement(tonerInfo);

            tonerInfo = CreateTonerInfo(ApplianceDefs.kATTR_YELLOW);
            if (color_yellow_out)
            {
                AddTextInfo(tonerInfo,
                                 ApplianceDefs.kTONERLEVEL_ELEMENT,
                                 SnmpDefs.kALERT_EMPTY);
                AddTextInfo(tonerInfo,
                                 ApplianceDefs.kTONERCONTROLPANELSTATE_ELEMENT,
                                 SnmpDefs.kALERT_OUT);
            }
            else if (color_yellow_low)
            {
                AddTextInfo(tonerInfo,
                                 ApplianceDefs.kTONERLEVEL_ELEMENT,
                                 SnmpDefs.kALERT_LOW);
                AddTextInfo(tonerInfo,
                                 ApplianceDefs.kTONERCONTROLPANELSTATE_ELEMENT,
                                 SnmpDefs.kALERT_LOW);
            }
            else
            {
                AddTextInfo(tonerInfo,
                                 ApplianceDefs.kTONERLEVEL_ELEMENT,
                                 SnmpDefs.kALERT_OK);
            }
            tonerRoot.addElement(tonerInfo);

            tonerInfo = CreateTonerInfo(ApplianceDefs.kATTR_MAGENTA);
            if (color_magenta_out)
            {
                AddTextInfo(tonerInfo,
                                 ApplianceDefs.kTONERLEVEL_ELEMENT,
                                 SnmpDefs.kALERT_EMPTY);
                AddTextInfo(tonerInfo,
                                 ApplianceDefs.kTONERCONTROLPANELSTATE_ELEMENT,
                                 SnmpDefs.kALERT_OUT);
            }
            else if (color_magenta_low)
            {
                AddTextInfo(tonerInfo,
                                 ApplianceDefs.kTONERLEVEL_ELEMENT,
                                 SnmpDefs.kALERT_LOW);
                AddTextInfo(tonerInfo,
                                 ApplianceDefs.kTONERCONTROLPANELSTATE_ELEMENT,
                                 SnmpDefs.kALERT_LOW);
            }
            else
            {
                AddTextInfo(tonerInfo,
                                 ApplianceDefs.kTONERLEVEL_ELEMENT,
                                 SnmpDefs.kALERT_OK);
            }
            tonerRoot.addElement(tonerInfo);

            TrackedInfo consumableInfo
                            = CreateConsumable(ApplianceDefs.kATTR_DRUM);
            if (maintenance_drum_out)
            {
                AddTextInfo(consumableInfo,
                            ApplianceDefs.kMAINTENANCE_KIT_ELEMENT,
                            SnmpDefs.kALERT_OUT);
                AddTextInfo(consumableInfo,
                            ApplianceDefs.kMAINTENANCEKIT_CONTROLPANELSTATE_ELEMENT,
                            SnmpDefs.kALERT_OUT);
            }
            else if (maintenance_drum_low)
            {
                AddTextInfo(consumableInfo,
                            ApplianceDefs.kMAINTENANCE_KIT_ELEMENT,
                            SnmpDefs.kALERT_LOW);
                AddTextInfo(consumableInfo,
                            ApplianceDefs.kMAINTENANCEKIT_CONTROLPANELSTATE_ELEMENT,
                            SnmpDefs.kALERT_LOW);
            }
            else
            {
                AddTextInfo(consumableInfo,
                            ApplianceDefs.kMAINTENANCE_KIT_ELEMENT,
                            SnmpDefs.kALERT_OK);
            }
            consumableRoot.addElement(consumableInfo);

            consumableInfo
                = CreateConsumable(ApplianceDefs.kATTR_TRANSFER);
            if (maintenance_transfer_out)
            {
                AddTextInfo(consumableInfo,
                            ApplianceDefs.kMAINTENANCE_KIT_ELEMENT,
                            SnmpDefs.kALERT_OUT);
                AddTextInfo(consumableInfo,
                            ApplianceDefs.kMAINTENANCEKIT_CONTROLPANELSTATE_ELEMENT,
                            SnmpDefs.kALERT_OUT);
            }
            else if (maintenance_transfer_low)
            {
                AddTextInfo(consumableInfo,
                            ApplianceDefs.kMAINTENANCE_KIT_ELEMENT,
                            SnmpDefs.kALERT_LOW);
                AddTextInfo(consumableInfo,
                            ApplianceDefs.kMAINTENANCEKIT_CONTROLPANELSTATE_ELEMENT,
                            SnmpDefs.kALERT_LOW);
            }
            else
            {
                AddTextInfo(consumableInfo,
                            ApplianceDefs.kMAINTENANCE_KIT_ELEMENT,
                            SnmpDefs.kALERT_OK);
            }
            consumableRoot.addElement(consumableInfo);

            consumableInfo
                = CreateConsumable(ApplianceDefs.kATTR_FUSER);
            if (maintenance_fuser_out)
            {
                AddTextInfo(consumableInfo,
                            ApplianceDefs.kMAINTENANCE_KIT_ELEMENT,
                            SnmpDefs.kALERT_OUT);
                AddTextInfo(consumableInfo,
                            ApplianceDefs.kMAINTENANCEKIT_CONTROLPANELSTATE_ELEMENT,
                            SnmpDefs.kALERT_OUT);
            }
            else if (maintenance_fuser_low)
            {
                AddTextInfo(consumableInfo,
                            ApplianceDefs.kMAINTENANCE_KIT_ELEMENT,
                            SnmpDefs.kALERT_LOW);
                AddTextInfo(consumableInfo,
                            ApplianceDefs.kMAINTENANCEKIT_CONTROLPANELSTATE_ELEMENT,
                            SnmpDefs.kALERT_LOW);
            }
            else
            {
                AddTextInfo(consumableInfo,
                            ApplianceDefs.kMAINTENANCE_KIT_ELEMENT,
                            SnmpDefs.kALERT_OK);
            }
            consumableRoot.addElement(consumableInfo);
        }

        /// <summary>
        /// Alert-table walk over the _CLJ8550 columns. Only severity 3 or 5 alerts in
        /// kALERT_GROUP_10 are used, and the alert code together with the group index decides every
        /// flag, with no description parsing. Toner out is detected by kALERT_TONER_OUT_9 rather
        /// than kALERT_TONER_OUT_13.
        /// </summary>
        protected internal virtual void query8550ControlPanelAlert(
                                            Pile tonerRoot,
                                            Pile consumableRoot)
        {
            Boolean bOIDExist;
            Boolean color_cyan_low = false;
            Boolean color_cyan_out = false;
            Boolean color_yellow_low = false;
            Boolean color_yellow_out = false;
            Boolean color_magenta_low = false;
            Boolean color_magenta_out = false;
            Boolean color_black_low = false;
            Boolean color_black_out = false;
            Boolean maintenance_drum_low = false;
            Boolean maintenance_drum_out = false;
            Boolean maintenance_transfer_low = false;
            Boolean maintenance_transfer_out = false;
            Boolean maintenance_fuser_low = false;
            Boolean maintenance_fuser_out = false;
            String next_oid = "";

            do
            {
                bOIDExist = false;

                try
                {
                    String result = SnmpDefs.kOID_PRTALERT_SEVERITYLEVEL_CLJ8550;

                    result = QueryTableRowObject(
                                    result + next_oid,
                                    "kOID_PRTALERT_SEVERITYLEVEL_CLJ8550");

                    String alertSeverity = result.Substring(result.IndexOf(':'));
                    alertSeverity = alertSeverity.Substring(1,
                                              alertSeverity.Length - 1 - 1);

                    if (alertSeverity == null)
                    {
                        return;
                    }

                    String returnOID = result.Substring(1,
                                              result.IndexOf(':') - 1);

                    // The look-ahead query carries a different debug label but walks the same
                    // _CLJ8550 severity column that the loop test below checks.
                    String lastOID = QueryTableRowObject(
                                            returnOID,
                                            "kOID_CANON_MFP_ALERT_SEVERITY"); 
                    

                    lastOID = lastOID.Substring(1, lastOID.IndexOf(':') - 1);

                    // Keep walking while the next OID is still in the severity column
                    if (lastOID.StartsWith(SnmpDefs.kOID_PRTALERT_SEVERITYLEVEL_CLJ8550))
                    {
                        bOIDExist = true;
                    }

                    if (alertSeverity.Equals(SnmpDefs.kALERT_SEVERITY_3) ||
                        alertSeverity.Equals(SnmpDefs.kALERT_SEVERITY_5))
                    {
                        String alertGroup =
                                        GetNextValue(
                                            SnmpDefs.kOID_PRTALERT_GROUP_CLJ8550,
                                            next_oid);

                        if (alertGroup.Equals(SnmpDefs.kALERT_GROUP_10))
                        {
                            String alertCode =
                                        GetNextValue(
                                            SnmpDefs.kOID_PRTALERT_CODE_CLJ8550,
                                            next_oid);

                            String alertGroupIndex =
                                        GetNextValue(
                                            SnmpDefs.kOID_PRTALERT_GROUPINDEX_CLJ8550,
                                            next_oid);

                            if (alertCode.Equals(SnmpDefs.kALERT_TONER_LOW_12))
                            {
                                if (alertGroupIndex.Equals(SnmpDefs.kALERT_BLACK))
                                {
                                    color_black_low = true;
                                }
                                if (alertGroupIndex.Equals(SnmpDefs.kALERT_CYAN))
                                {
                                    color_cyan_low = true;
                                }
                                if (alertGroupIndex.Equals(SnmpDefs.kALERT_YELLOW))
                                {
                                    color_yellow_low = true;
                                }
                                if (alertGroupIndex.Equals(SnmpDefs.kALERT_MAGENTA))
                                {
                                    color_magenta_low = true;
                                }
                            }
                            else if (alertCode.Equals(SnmpDefs.kALERT_TONER_OUT_9))
                            {
                                if (alertGroupIndex.Equals(SnmpDefs.kALERT_BLACK))
                                {
                                    color_black_out = true;
                                }
                                if (alertGroupIndex.Equals(SnmpDefs.kALERT_CYAN))
                                {
                                    color_cyan_out = true;
                                }
                                if (alertGroupIndex.Equals(SnmpDefs.kALERT_YELLOW))
                                {
                                    color_yellow_out = true;
                                }
                                if (alertGroupIndex.Equals(SnmpDefs.kALERT_MAGENTA))
                                {
                                    color_magenta_out = true;
                                }
                            }
                            else if (alertCode.Equals(SnmpDefs.kALERT_CONSUM_LOW_10))
                            {
                                // For consumables, the group index picks drum, transfer or fuser;
                                // an index matching none of them sets nothing.
                                if (alertGroupIndex.Equals(SnmpDefs.kALERT_DRUM))
                                {
                                    maintenance_drum_low = true;
                                }
                                else if (alertGroupIndex.Equals(SnmpDefs.kALERT_TRANSFER))
                                {
                                    maintenance_transfer_low = true;
                                }
                                else if (alertGroupIndex.Equals(SnmpDefs.kALERT_FUSER))
                                {
                                    maintenance_fuser_low = true;
                                }
                            }
                            else if (alertCode.Equals(SnmpDefs.kALERT_CONSUM_OUT_11))
                            {
                                if (alertGroupIndex.Equals(SnmpDefs.kALERT_DRUM))
                                {
                                    maintenance_drum_out = true;
                                }
                                else if (alertGroupIndex.Equals(SnmpDefs.kALERT_TRANSFER))
                                {
                                    maintenance_transfer_out = true;
                                }
                                else if (alertGroupIndex.Equals(SnmpDefs.kALERT_FUSER))
                                {
                                    maintenance_fuser_out = true;
                                }
                            }
                        }
                    }

                    if (bOIDExist)
                    {
                        Int32 returnLength = returnOID.Length;

                        Int32 alertSeverityOIDLength =
                            SnmpDefs.kOID_PRTALERT_SEVERITYLEVEL_CLJ8550.Length;

                        String lastIncoming = "";

                        try
                        {
                            lastIncoming = returnOID.Substring(alertSeverityOIDLength,
                                                               returnLength - alertSeverityOIDLength);
                            //lastIncoming could already be remembered so end 
                            // this while loop when else clause activates.
                            if (lastIncoming.Equals(next_oid))
                            {
                                bOIDExist = false;
                            }
                            else
                            {
                                next_oid = lastIncoming;
                            }
                        }
                        catch (ArgumentOutOfRangeException)
                        {
                            // We've encountered an OID whose length is shorter
                            // than alertSeverityOIDLength.
                            // End this WHILE loop when we reach this ELSE statement
                            bOIDExist = false;
                        }
                    }
                }
                catch (DeviceQueryUnsupportedOidException)
                {
                }
                catch (DeviceQueryException)
                {
                }
            } while (bOIDExist);

            // Output order here is black, cyan, magenta, yellow, then drum, transfer and fuser.
            TrackedInfo tonerInfo = CreateTonerInfo(ApplianceDefs.kATTR_BLACK);
            if (color_black_out)
            {
                AddTextInfo(tonerInfo,
                                 ApplianceDefs.kTONERLEVEL_ELEMENT,
                                 SnmpDefs.kALERT_EMPTY);
                AddTextInfo(tonerInfo,
                                 ApplianceDefs.kTONERCONTROLPANELSTATE_ELEMENT,
                                 SnmpDefs.kALERT_OUT);
            }
            else if (color_black_low)
            {
                AddTextInfo(tonerInfo,
                                 ApplianceDefs.kTONERLEVEL_ELEMENT,
                                 SnmpDefs.kALERT_LOW);
                AddTextInfo(tonerInfo,
                                 ApplianceDefs.kTONERCONTROLPANELSTATE_ELEMENT,
                                 SnmpDefs.kALERT_LOW);
            }
            else
            {
                AddTextInfo(tonerInfo,
                                 ApplianceDefs.kTONERLEVEL_ELEMENT,
                                 SnmpDefs.kALERT_OK);
            }
            tonerRoot.addElement(tonerInfo);

            tonerInfo = CreateTonerInfo(ApplianceDefs.kATTR_CYAN);
            if (color_cyan_out)
            {
                AddTextInfo(tonerInfo,
                                 ApplianceDefs.kTONERLEVEL_ELEMENT,
                                 SnmpDefs.kALERT_EMPTY);
                AddTextInfo(tonerInfo,
                                 ApplianceDefs.kTONERCONTROLPANELSTATE_ELEMENT,
                                 SnmpDefs.kALERT_OUT);
            }
            else if (color_cyan_low)
            {
                AddTextInfo(tonerInfo,
                                 ApplianceDefs.kTONERLEVEL_ELEMENT,
                                 SnmpDefs.kALERT_LOW);
                AddTextInfo(tonerInfo,
                                 ApplianceDefs.kTONERCONTROLPANELSTATE_ELEMENT,
                                 SnmpDefs.kALERT_LOW);
            }
            else
            {
                AddTextInfo(tonerInfo,
                                 ApplianceDefs.kTONERLEVEL_ELEMENT,
                                 SnmpDefs.kALERT_OK);
            }
            tonerRoot.addElement(tonerInfo);

            tonerInfo = CreateTonerInfo(ApplianceDefs.kATTR_MAGENTA);
            if (color_magenta_out)
            {
                AddTextInfo(tonerInfo,
                                 ApplianceDefs.kTONERLEVEL_ELEMENT,
                                 SnmpDefs.kALERT_EMPTY);
                AddTextInfo(tonerInfo,
                                 ApplianceDefs.kTONERCONTROLPANELSTATE_ELEMENT,
                                 SnmpDefs.kALERT_OUT);
            }
            else if (color_magenta_low)
            {
                AddTextInfo(tonerInfo,
                                 ApplianceDefs.kTONERLEVEL_ELEMENT,
                                 SnmpDefs.kALERT_LOW);
                AddTextInfo(tonerInfo,
                                 ApplianceDefs.kTONERCONTROLPANELSTATE_ELEMENT,
                                 SnmpDefs.kALERT_LOW);
            }
            else
            {
                AddTextInfo(tonerInfo,
                                 ApplianceDefs.kTONERLEVEL_ELEMENT,
                                 SnmpDefs.kALERT_OK);
            }
            tonerRoot.addElement(tonerInfo);

            tonerInfo = CreateTonerInfo(ApplianceDefs.kATTR_YELLOW);
            if (color_yellow_out)
            {
                AddTextInfo(tonerInfo,
                                 ApplianceDefs.kTONERLEVEL_ELEMENT,
                                 SnmpDefs.kALERT_EMPTY);
                AddTextInfo(tonerInfo,
                                 ApplianceDefs.kTONERCONTROLPANELSTATE_ELEMENT,
                                 SnmpDefs.kALERT_OUT);
            }
            else if (color_yellow_low)
            {
                AddTextInfo(tonerInfo,
                                 ApplianceDefs.kTONERLEVEL_ELEMENT,
                                 SnmpDefs.kALERT_LOW);
                AddTextInfo(tonerInfo,
                                 ApplianceDefs.kTONERCONTROLPANELSTATE_ELEMENT,
                                 SnmpDefs.kALERT_LOW);
            }
            else
            {
                AddTextInfo(tonerInfo,
                                 ApplianceDefs.kTONERLEVEL_ELEMENT,
                                 SnmpDefs.kALERT_OK);
            }
            tonerRoot.addElement(tonerInfo);

            TrackedInfo consumableInfo
                            = CreateConsumable(ApplianceDefs.kATTR_DRUM);
            if (maintenance_drum_out)
            {
                AddTextInfo(consumableInfo,
                            ApplianceDefs.kMAINTENANCE_KIT_ELEMENT,
                            SnmpDefs.kALERT_OUT);
                AddTextInfo(consumableInfo,
                            ApplianceDefs.kMAINTENANCEKIT_CONTROLPANELSTATE_ELEMENT,
                            SnmpDefs.kALERT_OUT);
            }
            else if (maintenance_drum_low)
            {
                AddTextInfo(consumableInfo,
                            ApplianceDefs.kMAINTENANCE_KIT_ELEMENT,
                            SnmpDefs.kALERT_LOW);
                AddTextInfo(consumableInfo,
                            ApplianceDefs.kMAINTENANCEKIT_CONTROLPANELSTATE_ELEMENT,
                            SnmpDefs.kALERT_LOW);
            }
            else
            {
                AddTextInfo(consumableInfo,
                            ApplianceDefs.kMAINTENANCE_KIT_ELEMENT,
                            SnmpDefs.kALERT_OK);
            }
            consumableRoot.addElement(consumableInfo);

            consumableInfo
                = CreateConsumable(ApplianceDefs.kATTR_TRANSFER);
            if (maintenance_transfer_out)
            {
                AddTextInfo(consumableInfo,
                            ApplianceDefs.kMAINTENANCE_KIT_ELEMENT,
                            SnmpDefs.kALERT_OUT);
                AddTextInfo(consumableInfo,
                            ApplianceDefs.kMAINTENANCEKIT_CONTROLPANELSTATE_ELEMENT,
                            SnmpDefs.kALERT_OUT);
            }
            else if (maintenance_transfer_low)
            {
                AddTextInfo(consumableInfo,
                            ApplianceDefs.kMAINTENANCE_KIT_ELEMENT,
                            SnmpDefs.kALERT_LOW);
                AddTextInfo(consumableInfo,
                            ApplianceDefs.kMAINTENANCEKIT_CONTROLPANELSTATE_ELEMENT,
                            SnmpDefs.kALERT_LOW);
            }
            else
            {
                AddTextInfo(consumableInfo,
                            ApplianceDefs.kMAINTENANCE_KIT_ELEMENT,
                            SnmpDefs.kALERT_OK);
            }
            consumableRoot.addElement(consumableInfo);

            consumableInfo
                = CreateConsumable(ApplianceDefs.kATTR_FUSER);
            if (maintenance_fuser_out)
            {
                AddTextInfo(consumableInfo,
                            ApplianceDefs.kMAINTENANCE_KIT_ELEMENT,
                            SnmpDefs.kALERT_OUT);
                AddTextInfo(consumableInfo,
                            ApplianceDefs.kMAINTENANCEKIT_CONTROLPANELSTATE_ELEMENT,
                            SnmpDefs.kALERT_OUT);
            }
            else if (maintenance_fuser_low)
            {
                AddTextInfo(consumableInfo,
                            ApplianceDefs.kMAINTENANCE_KIT_ELEMENT,
                            SnmpDefs.kALERT_LOW);
                AddTextInfo(consumableInfo,
                            ApplianceDefs.kMAINTENANCEKIT_CONTROLPANELSTATE_ELEMENT,
                            SnmpDefs.kALERT_LOW);
            }
            else
            {
                AddTextInfo(consumableInfo,
                            ApplianceDefs.kMAINTENANCE_KIT_ELEMENT,
                            SnmpDefs.kALERT_OK);
            }
            consumableRoot.addElement(consumableInfo);
        }

        /// <summary>
        /// Walks the same alert table but updates elements supplied in trapHash instead of building
        /// new ones. trapHash is keyed by alert group index and holds ArrayLists of TrackedInfo.
        /// Toner-group alerts of severity 3 or 5 whose code equals the caller's tonerLow or
        /// tonerOut set the control panel state of every element for that colour. Unlike the
        /// walkers above, query failures end the walk with NoDataAddedException.
        /// </summary>
        protected internal virtual void queryTrapTable_Toner(
                                    System.Collections.Hashtable trapHash, 
                                    String tonerLow, 
                                    String tonerOut)
        {
            Boolean bOIDExist;
            String next_oid = "";

            do
            {
                bOIDExist = false;

                try
                {
                    String result = SnmpDefs.kOID_PRTALERT_SEVERITYLEVEL;

                    result = QueryTableRowObject(
                                    result + next_oid,
                                    "kOID_PRTALERT_SEVERITYLEVEL");

                    String alertSeverity = result.Substring(result.IndexOf(':'));
                    alertSeverity = alertSeverity.Substring(1,
                                              alertSeverity.Length - 1 - 1);

                    result = result.Substring(1,
                                              result.IndexOf(':') - 1);

                    if (alertSeverity == null)
                    {
                        return;
                    }

                    String returnOID = result;

                    String lastOID = QueryTableRowObject(
                                            returnOID,
                                            "kOID_PRTALERT_SEVERITYLEVEL");

                    lastOID = lastOID.Substring(1, lastOID.IndexOf(':') - 1);

                    // Keep walking while the next OID is still in the severity column
                    if (lastOID.StartsWith(SnmpDefs.kOID_PRTALERT_SEVERITYLEVEL))
                    {
                        bOIDExist = true;
                    }

                    if (alertSeverity.Equals(SnmpDefs.kALERT_SEVERITY_3) ||
                        alertSeverity.Equals(SnmpDefs.kALERT_SEVERITY_5))
                    {
                        String alertGroup = 
                                        GetNextValue(
                                            SnmpDefs.kOID_PRTALERT_GROUP,
                                            next_oid);

                        if (alertGroup.Equals(SnmpDefs.kALERT_TONER_GROUP_11))
                        {
                            String alertCode = 
                                        GetNextValue(
                                            SnmpDefs.kOID_PRTALERT_CODE,
                                            next_oid);

                            // The caller's codes are translated to the shared alert strings. Any
                            // other code becomes kALERT_INVALID, and that alert is ignored.
                            if (tonerLow.Equals(alertCode))
                            {
                               alertCode = SnmpDefs.kALERT_LOW;
                            }
                            else if (tonerOut.Equals(alertCode))
                            {
                                alertCode = SnmpDefs.kALERT_OUT;
                            }
                            else
                            {
                                alertCode = SnmpDefs.kALERT_INVALID;
                            }

                            if (!alertCode.Equals(SnmpDefs.kALERT_INVALID))
                            {
                                String alertGroupIndex = GetNextValue(
                                                SnmpDefs.kOID_PRTALERT_GROUPINDEX, 
                                                next_oid);   

                  // Only the four colour indexes are considered, and an index with no entry in
                  // trapHash is skipped.
                  if (alertGroupIndex.Equals(SnmpDefs.kALERT_BLACK) ||
                      alertGroupIndex.Equals(SnmpDefs.kALERT_CYAN) ||
                      alertGroupIndex.Equals(SnmpDefs.kALERT_MAGENTA) ||
                      alertGroupIndex.Equals(SnmpDefs.kALERT_YELLOW))
                                {
                                    ArrayList infoElements = (ArrayList)trapHash[alertGroupIndex];

                      if (infoElements != null)   
                      {
                                        Int32 elementCount = infoElements.Count;
                                        for (Int32 index = 0; index < elementCount; index++)
                                        {
                          try
                          {
                                        TrackedInfo tempTrackedInfo = ((TrackedInfo)infoElements[index])
                                             .getElement(ApplianceDefs.kTONERCONTROLPANELSTATE_ELEMENT);
                                            
                                             // An existing OUT state is never replaced, so low
                                             // followed by out ends as OUT and out followed by low
                                             // stays OUT. An element whose stored state value is
                                             // null is left as it is.
                                             if (tempTrackedInfo == null)
                                             {
                                                     AddTextInfo(((TrackedInfo)infoElements[index]),
                                                      ApplianceDefs.kTONERCONTROLPANELSTATE_ELEMENT,
                                                      alertCode);
                                             }
                                             else
                                             {
                                                     // Assume that the returned TrackedInfo will have a string value
                              String tempTrackedInfoStr = tempTrackedInfo.Value;
                              if (tempTrackedInfoStr != null &&
                                                          !tempTrackedInfoStr.Equals(SnmpDefs.kALERT_OUT))
                              {
                                   AddTextInfo(((TrackedInfo)infoElements[index]),
                                               ApplianceDefs.kTONERCONTROLPANELSTATE_ELEMENT,
                                       alertCode);
                              } 
                                             }
                          }
                          catch (System.Exception exception)
                          {
                                            // A failure on one element is logged, and the loop
                                            // moves on to the next element.
                                            Log.Log("Encounter an exception.  Message = " + exception.Message);
                                        }
                                        }
                      }
                                }
                            }
                        }
                    }

                    if (bOIDExist)
                    {
                        Int32 returnLength = returnOID.Length;

                        Int32 alertSeverityOIDLength =
                            SnmpDefs.kOID_PRTALERT_SEVERITYLEVEL.Length;

                        String lastIncoming = "";

                        try
                        {
                            lastIncoming = returnOID.Substring(alertSeverityOIDLength,
                                                               returnLength - alertSeverityOIDLength);
                            //lastIncoming could already be remembered so end 
                            // this while loop when else clause activates.
                            if (lastIncoming.Equals(next_oid))
                            {
                                bOIDExist = false;
                            }
                            else
                            {
                                next_oid = lastIncoming;
                            }
                        }
                        catch(ArgumentOutOfRangeException)
                        {
                            // We've encountered an OID whose length is shorter
                            // than alertSeverityOIDLength. Consider no more OIDs
                            // to exist and  exit this loop, as next() should never return an 
                            // OID that is shorter than the previous (because we're walking multiple 
                            // columns of a single row instead of multiple rows of a single column).
                           
                            bOIDExist = false;
                        }
                    }
                }
                catch (DeviceQueryUnsupportedOidException)
                {
                   // Failures here end the walk with NoDataAddedException. States already written
                   // to trapHash elements during earlier rows remain in place.
                   throw new NoDataAddedException("Caught Unsupported OID Exception");
                }
                catch (DeviceQueryException)
                {
                    // abort level retrieval
                    throw new NoDataAddedException("Caught DeviceQueryException");
                }
            } while (bOIDExist);
        }

        /// <summary>
        /// Walks the alert table looking only for a black low-toner alert that matches the caller's
        /// severity, group and code. If one is found, it sets both level and control panel state to
        /// low; otherwise it sets the level alone to OK. Query failures raise NoDataAddedException
        /// before either element is written.
        /// </summary>
        protected internal virtual void queryTrapTable_BiStateToner(TrackedInfo tonerInfoElement, 
                           String mySeverityLevel, String myAlertGroup, 
                           String myTonerLow)
        {
            Boolean bOIDExist;
            Boolean lowToner = false;
            String next_oid = "";

            do
            {
                bOIDExist = false;

                try
                {
                    String result = SnmpDefs.kOID_PRTALERT_SEVERITYLEVEL;

                    result = QueryTableRowObject(
                                    result + next_oid,"kOID_PRTALERT_SEVERITYLEVEL");

                  String alertSeverity = result.Substring(result.IndexOf(':'));
                    alertSeverity = alertSeverity.Substring(1,
                                alertSeverity.Length - 1 - 1);
                    
                    // result is cut down to the bare OID before the look-ahead; it is the same
                    // value the other walkers keep in returnOID.
                    result = result.Substring(1, result.IndexOf(':') - 1);

                    if (alertSeverity == null)
                    {
                        return;
                    }

                    String returnOID = result;

                    String lastOID = QueryTableRowObject(
                                            returnOID,
                                            "kOID_PRTALERT_SEVERITYLEVEL");

                    lastOID = lastOID.Substring(1, lastOID.IndexOf(':') - 1);

                    // Keep walking while the next OID is still in the severity column
                    if (lastOID.StartsWith(SnmpDefs.kOID_PRTALERT_SEVERITYLEVEL))
                    {
                        bOIDExist = true;
                    }

                    if (alertSeverity.Equals(mySeverityLevel))
                    {
                        String alertGroup = GetNextValue(
                                                SnmpDefs.kOID_PRTALERT_GROUP,
                                                next_oid);

                        if (alertGroup.Equals(myAlertGroup))
                        {
                            String alertCode = GetNextValue(
                                                    SnmpDefs.kOID_PRTALERT_CODE,
                                                    next_oid);

                            String alertGroupIndex = GetNextValue(
                                                        SnmpDefs.kOID_PRTALERT_GROUPINDEX, 
                                                        next_oid);

                            if (alertCode.Equals(myTonerLow))
                            {
                                if (alertGroupIndex.Equals(
                                                SnmpDefs.kALERT_BLACK))
                                {
                                    lowToner = true;
                                }
                            }
                        }
                    }

                    if (bOIDExist)
                    {
                        Int32 returnLength = returnOID.Length;

                        Int32 alertSeverityOIDLength =
                            SnmpDefs.kOID_PRTALERT_SEVERITYLEVEL.Length;

                        String lastIncoming = "";

                        try
                        {
                        lastIncoming = returnOID.Substring(alertSeverityOIDLength,
                                                           returnLength - alertSeverityOIDLength);
                            //lastIncoming could already be remembered so end 
                            // this while loop when else clause activates.
                            if (lastIncoming.Equals(next_oid))
                            {
                                bOIDExist = false;
                            }
                            else
                            {
                                next_oid = lastIncoming;
                            }
                        }
                        catch (ArgumentOutOfRangeException)
                        {
                            // We've encountered an OID whose length is shorter
                            // than alertSeverityOIDLength. Consider no more OIDs
                            // to exist and  exit this loop, as next() should never return an 
                            // OID that is shorter than the previous (because we're walking multiple 
                            // columns of a single row instead of multiple rows of a single column).

                            bOIDExist = false;
                        }
                    }
                }
                catch (DeviceQueryUnsupportedOidException)
                {
                    throw new NoDataAddedException("Caught Unsupported OID Exception");
                }
                catch (DeviceQueryException)
                {
                    // abort level retrieval
                    throw new NoDataAddedException("Caught DeviceQueryException Exception");
                }
            } while (bOIDExist);

            if (lowToner)
            {
                AddTextInfo(tonerInfoElement,
                            ApplianceDefs.kTONERLEVEL_ELEMENT,
                            SnmpDefs.kALERT_LOW);

                AddTextInfo(tonerInfoElement,
                            ApplianceDefs.kTONERCONTROLPANELSTATE_ELEMENT,
                            SnmpDefs.kALERT_LOW);
            }
            else
            {
                AddTextInfo(tonerInfoElement,
                            ApplianceDefs.kTONERLEVEL_ELEMENT,
                            SnmpDefs.kALERT_OK);
            }
        }

        /// <summary>
        /// Requires at least four bytes and the kVALID_STATUS_MASK bit in the byte at validIndex.
        /// When both hold, it records the authentication byte and returns whether its
        /// genuine-cartridge mask bit is set. Otherwise nothing is recorded and false is returned.
        /// </summary>
        protected internal virtual Boolean authenticateCartridge(
                                                    TrackedInfo infoElement, 
                                                    sbyte[] byteResult, 
                                                    Int32 length,
                                                    Int32 validIndex, 
                                                    Int32 authIndex,
                                                    Int32 kvalid_status_mask)
        {
            Boolean result = false;
            if ((byteResult.Length >= 4) &&
                isCollectionBitSet(byteResult[validIndex], SnmpDefs.kVALID_STATUS_MASK))
            {
                if ((byteResult[authIndex] & SnmpDefs.kGENUINE_HP) != 0)
                {
                    result = true;
                }

                // The byte is cast to Byte before formatting, so a value such as (sbyte)-127 is
                // stored as "129" rather than a negative number.
                AddTextInfo(infoElement,
                            ApplianceDefs.kCARTRIDGE_AUTHENTICATION_ELEMENT,
                            Convert.ToString((Byte)byteResult[authIndex]));
            }

            return result;
        }

        /// <summary>
        /// When bitsTocheck shares any bit with mask, sets the control panel state of the first
        /// element listed for color in trapHash, keeping an existing OUT state. The hashtable must
        /// hold a non-empty ArrayList for color, otherwise the lookup throws.
        /// </summary>
        protected internal virtual void decodeConsumableBitsAndSetControlPanelState(
                                                        System.Collections.Hashtable trapHash,
                                                        String color,
                                                        Int32 bitsTocheck,
                                                        String alertCode,
                                                        sbyte mask)
        {
            if ((bitsTocheck & mask) != 0)
            {
                TrackedInfo consumableInfo =
                    (TrackedInfo)((ArrayList)trapHash[color])[0];

                String state = "";
                TrackedInfo element = consumableInfo.getElement(ApplianceDefs.kTONERCONTROLPANELSTATE_ELEMENT);
                if (element != null)
                    state = element.Value;

                if (!SnmpDefs.kALERT_OUT.Equals(state))
                {
                   AddTextInfo(consumableInfo,
                               ApplianceDefs.kTONERCONTROLPANELSTATE_ELEMENT,
                               alertCode);
                }
            }
        }

        /// <summary>
        /// Applies a table of bit alerts to infoElement. Each alerts row gives a byte index into
        /// byteResult and a mask; the usageStrings row with the same index gives the element name
        /// and the state string to store when the bit is set. An existing OUT value is kept.
        /// Nothing happens for results shorter than four bytes.
        /// </summary>
        protected internal virtual void decodeByteResults_AddTextInfoElement(
                                                            TrackedInfo infoElement,
                                                            sbyte[] byteResult,
                                                            sbyte[][] alerts,
                                                            String[][] usageStrings)
        {
            if (byteResult.Length >= 4)
            {
                Int32 usageStringOffset = 0;
                Int32 statusMaskOffset = 1;

                Int32 usageOffset = 0;
                Int32 stateOffset = 1;

                for (Int32 alert = 0; alert < alerts.Length; alert++)
                {
                    Int32 byteResultEvaluate =
                             (Int32)byteResult[alerts[alert][usageStringOffset]];
                    sbyte  stateMask = alerts[alert][statusMaskOffset];

                    if ((byteResultEvaluate & stateMask) != 0)
                    {
                        String state = "";
                        TrackedInfo element = infoElement.getElement(usageStrings[alert][usageOffset]);
                        if (element != null)
                            state = element.Value;

                        // If this alert is already present as "out", 
                        // keep the out.

                        if (!SnmpDefs.kALERT_OUT.Equals(state))
                        {
                            AddTextInfo(infoElement,
                                        usageStrings[alert][usageOffset],
                                        usageStrings[alert][stateOffset]);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Returns the index of the first matching mask, searching byte 3 first, then byte 2 with 8
        /// added, then byte 1 with 16 added; byte 0 is not searched. For masks {0x01, 0x02} with
        /// byte 3 = 0 and byte 2 = 0x02, the result is "9". Returns null for short arrays or when
        /// no mask matches.
        /// </summary>
        protected internal virtual String decodeByteResults_GetColorBit(
                                                        sbyte[] byteResult,
                                                        sbyte[] bitMasks)
        {
            if (byteResult.Length >= 4)
            {
                Int32 byteArrayThird = (Int32)byteResult[3];

                for (Int32 color = 0; color < bitMasks.Length; color++)
                {
                    sbyte colorBitMask = bitMasks[color];

                    if (isCollectionBitSet(byteArrayThird, colorBitMask))
                    {
                        return Convert.ToString(color);
                    }
                }
                Int32 byteArraySecond = (Int32)byteResult[2];

                for (Int32 color = 0; color < bitMasks.Length; color++)
                {
                    sbyte colorBitMask = bitMasks[color];

                    if (isCollectionBitSet(byteArraySecond, colorBitMask))
                    {
                        color += 8;
                        return Convert.ToString(color);
                    }
                }

                Int32 byteArrayFirst = (Int32)byteResult[1];

                for (Int32 color = 0; color < bitMasks.Length; color++)
                {
                    sbyte colorBitMask = bitMasks[color];

                    if (isCollectionBitSet(byteArrayFirst, colorBitMask))
                    {
                        color += 16;
                        return Convert.ToString(color);
                    }
                }
            }
            return null;
        }

        /// <summary>
        /// Reads up to four bytes as a big-endian integer, right-aligning shorter input, so {0x01,
        /// 0x02} gives 258. Longer input is cut to its first four bytes. BitConverter reads in host
        /// order and NetworkToHostOrder swaps on little-endian hosts, so the bytes are read as
        /// big-endian on any platform.
        /// </summary>
        protected internal Int32 convertBytesToInt(sbyte[] bytes)
        {
            byte[] convertedBytes = Array.ConvertAll(bytes, e => (byte)e);
            byte[] destination = new byte[4];
            int len = Math.Min(convertedBytes.Length, destination.Length);
            Array.Copy(convertedBytes, 0, destination, destination.Length - len, len);

            return System.Net.IPAddress.NetworkToHostOrder(BitConverter.ToInt32(destination, 0));
        }

        /// <summary>
        /// Queries expansion slots from 1 upward and stops at the first slot whose type query
        /// fails. Empty slots return true, so the walk continues past them; kMAX_NUMBER_EIO_SLOT
        /// bounds the loop.
        /// </summary>
        protected internal virtual void queryEioInfo(Pile eioPile)
        {
            Boolean foundInfo;
            Int32 eioslotNumber = 1;

            do
            {
                foundInfo = queryEioInfo(eioPile, Convert.ToString(eioslotNumber));

                if (!foundInfo)
                    break;

            } while (eioslotNumber++ <= SnmpDefs.kMAX_NUMBER_EIO_SLOT);
        }

        /// <summary>
        /// Reads one slot. A failed type query returns false, and an empty-slot type returns true
        /// with nothing added. Otherwise the model and manufacturer strings are read on a
        /// best-effort basis, empty on failure, and one element with slot, type, model and
        /// manufacturer is added.
        /// </summary>
        protected internal virtual Boolean queryEioInfo(
            Pile eioPile, 
            String eioSlotNumber)
        {

            String eioType = SnmpDefs.kEMPTY_EIO_SLOT;

            try
            {
                String oid = 
                            SnmpDefs.kOID_HP_EIO +
                            eioSlotNumber +
                            SnmpDefs.kOID_HP_EIO_TYPE;


                eioType = QueryIntegerObject(oid, false,
                    "kOID_HP_EIO" + eioSlotNumber + "kOID_HP_EIO_TYPE");
            }
            catch (System.Exception)
            {
                return false;
            }

            // If we get back the special case type, we're done
            if (eioType.ToUpperInvariant().Equals(SnmpDefs.kEMPTY_EIO_SLOT.ToUpperInvariant()))
            {
                // Returning true for an empty slot lets the caller's loop go on to the next slot.
                return true;
            }


            String eioModelName = "";
            // Only bother with the rest if EIO is installed. IF an exception is
            // encountered, carry on, since not all devices always provide
            // all info
            try
            {
                String oid = 
                            SnmpDefs.kOID_HP_EIO +
                            eioSlotNumber +
                            SnmpDefs.kOID_HP_EIO_MODEL_NAME;


                eioModelName = QueryStringObject(oid, false,
                    "kOID_HP_EIO" + eioSlotNumber + "kOID_HP_EIO_MODEL_NAME");
            }
            catch (System.Exception)
            {
            }

            String eioManufacInfo = "";
            try
            {
                String oid =
                            SnmpDefs.kOID_HP_EIO +
                            eioSlotNumber +
                            SnmpDefs.kOID_HP_EIO_MANUFACT_INFO;


                eioManufacInfo = QueryStringObject(oid, false,
                    "kOID_HP_EIO" + eioSlotNumber + "kOID_HP_EIO_MANUFACT_INFO");
            }
            catch (System.Exception)
            {
            }

            TrackedInfo eioInfo = CreateEioInfo();

            AddTextInfo(eioInfo, ApplianceDefs.kEIO_SLOT_ELEMENT,
                        eioSlotNumber);
            AddTextInfo(eioInfo, ApplianceDefs.kEIO_TYPE_ELEMENT,
                        eioType);
            AddTextInfo(eioInfo, ApplianceDefs.kEIO_MODEL_NAME_ELEMENT,
                        eioModelName);
            AddTextInfo(eioInfo, ApplianceDefs.kEIO_MANUF_INFO_ELEMENT,
                        eioManufacInfo);

            eioPile.addElement(eioInfo);
            return true;
        }

        /// <summary>
        /// Returns true only when the impression-based duplex OID answers exactly "2". Any other
        /// answer, or an unsupported OID, gives false, while other query errors propagate. The
        /// device is queried on every call, and the duplex helpers call this once per count or
        /// unit.
        /// </summary>
        protected Boolean ImpressionBasedDuplexCountsAreEnabled()
        {
            Boolean doubleCheck = false;
            try
            {
                if (QueryIntegerObject(SnmpDefs.kOID_IMPRESSION_BASED_DUPLEX_COUNT_SUPPORTED,
                                       false, SnmpDefs.kOID_IMPRESSION_BASED_DUPLEX_COUNT_SUPPORTED)
                                .Equals ("2"))
                {
                    doubleCheck = true;
                }
            }
            catch (DeviceQueryUnsupportedOidException)
            {
            }

            return doubleCheck;
        }
        /// <summary>
        /// Collects seven cartridge verification values for one cartridge index. Each query is
        /// isolated, so a NoDataAddedException from one is logged and the rest still run.
        /// Per-cartridge OIDs are built as base + "." + index + ".0", so index 2 gives base.2.0;
        /// the firmware date code OID is used as given, with no index.
        /// </summary>
        protected void RetrieveCartridgeVerificationInfo(TrackedInfo tonerInfoElement, String cartridgeColorIndex)
        {
            try
            {
                queryOnlineCartridgeVerificationDigitalSignature(
                                                    tonerInfoElement, 
                                                    SnmpDefs.kOID_OCV_CONSUMABLE_MANUFACTURER_DIGITAL_SIGNATURE + "." + cartridgeColorIndex + ".0", 
                                                    ApplianceDefs.kCONSUMABLE_STATUS_MANUFACTURING_DIGITAL_SIGNATURE_ELEMENT);
            }
            catch (NoDataAddedException exception)
            {
                // Only NoDataAddedException is caught. Any other exception from a helper ends the
                // method and skips the remaining values.
                Log.Log("Encountered exception." + ((!String.IsNullOrEmpty(exception.Message))?"Message = " + exception.Message:""));
            }

            try
            {
                queryOnlineCartridgeVerificationCartridgeModel(
                                                    tonerInfoElement, 
                                                    SnmpDefs.kOID_OCV_CONSUMABLE_STATUS_CARTRIDGE_MODEL + "." + cartridgeColorIndex + ".0",
                                                    ApplianceDefs.kCONSUMABLE_STATUS_CARTRIDGE_MODEL_ELEMENT);
            }
            catch (NoDataAddedException exception)
            {
                Log.Log("Encountered exception." + ((!String.IsNullOrEmpty(exception.Message)) ? "Message = " + exception.Message : ""));
            }

            try
            {
                queryOnlineCartridgeVerificationTotalCapacity(
                                                    tonerInfoElement, 
                                                    SnmpDefs.kOID_OCV_CONSUMABLE_STATUS_TOTAL_CAPACITY + "." + cartridgeColorIndex + ".0",
                                                    ApplianceDefs.kCONSUMABLE_STATUS_TOTAL_CAPACITY_ELEMENT);
            }
            catch (NoDataAddedException exception)
            {
                Log.Log("Encountered exception." + ((!String.IsNullOrEmpty(exception.Message)) ? "Message = " + exception.Message : ""));
            }

            try
            {
                queryOnlineCartridgeVerificationManufacturingDate(
                                                    tonerInfoElement, 
                                                    SnmpDefs.kOID_OCV_CONSUMABLE_STATUS_MANUFACTURING_DATE + "." + cartridgeColorIndex + ".0",
                                                    ApplianceDefs.kCONSUMABLE_STATUS_MANUFACTURING_DATE_ELEMENT);
            }
            catch (NoDataAddedException exception)
            {
                Log.Log("Encountered exception." + ((!String.IsNullOrEmpty(exception.Message)) ? "Message = " + exception.Message : ""));
            }

            try
            {
                queryOnlineCartridgeVerificationSerialNumber(
                                                    tonerInfoElement, 
                                                    SnmpDefs.kOID_OCV_CONSUMABLE_STATUS_SERIAL_NUMBER + "." + cartridgeColorIndex + ".0",
                                                    ApplianceDefs.kCONSUMABLE_STATUS_SERIAL_NUMBER_ELEMENT);
            }
            catch (NoDataAddedException exception)
            {
                Log.Log("Encountered exception." + ((!String.IsNullOrEmpty(exception.Message)) ? "Message = " + exception.Message : ""));
            }

            try
            {
                queryOnlineCartridgeVerificationCurrentState(
                                                    tonerInfoElement,
                                                    SnmpDefs.kOID_OCV_CONSUMABLE_CURRENT_STATE + "." + cartridgeColorIndex + ".0",
                                                    ApplianceDefs.kCONSUMABLE_CURRENT_STATE_ELEMENT);
            }
            catch (NoDataAddedException exception)
            {
                Log.Log("Encountered exception." + ((!String.IsNullOrEmpty(exception.Message)) ? "Message = " + exception.Message : ""));
            }

            try
            {
                queryOnlineCartridgeVerificationFirmwareDateCode(tonerInfoElement, SnmpDefs.kOID_OCV_FIRMWARE_DATE_CODE, ApplianceDefs.kFIRMWARE_DATE_CODE_ELEMENT);
            }
            catch (NoDataAddedException exception)
            {
                Log.Log("Encountered exception." + ((!String.IsNullOrEmpty(exception.Message)) ? "Message = " + exception.Message : ""));
            }
        }
        /// <summary>
        /// Each private wrapper forwards to the shared helper for its value kind. The ASCII string
        /// helper serves the firmware date code, model, manufacturing date, serial number and
        /// signature.
        /// </summary>
        private void queryOnlineCartridgeVerificationFirmwareDateCode(TrackedInfo tonerInfoElement, String oid, String elementName)
        {
            QueryOnlineCartridgeVerificationAsciiString(tonerInfoElement, oid, elementName);
        }

        private void queryOnlineCartridgeVerificationCartridgeModel(TrackedInfo tonerInfoElement, String oid, String elementName)
        {
            QueryOnlineCartridgeVerificationAsciiString(tonerInfoElement, oid, elementName);
        }
        private void queryOnlineCartridgeVerificationTotalCapacity(TrackedInfo tonerInfoElement, String oid, String elementName)
        {
            // Capacity is the only value forwarded to the integer helper.
            QueryOnlineCartridgeVerificationInteger(tonerInfoElement, oid, elementName);
        }

        private void queryOnlineCartridgeVerificationManufacturingDate(TrackedInfo tonerInfoElement, String oid, String elementName)
        {
            QueryOnlineCartridgeVerificationAsciiString(tonerInfoElement, oid, elementName);
        }
        private void queryOnlineCartridgeVerificationSerialNumber(TrackedInfo tonerInfoElement, String oid, String elementName)
        {
            QueryOnlineCartridgeVerificationAsciiString(tonerInfoElement, oid, elementName);
        }

        private void queryOnlineCartridgeVerificationDigitalSignature(TrackedInfo tonerInfoElement, String oid, String elementName)
        {
            QueryOnlineCartridgeVerificationAsciiString(tonerInfoElement, oid, elementName);
        }

        private void queryOnlineCartridgeVerificationCurrentState(TrackedInfo tonerInfoElement, String oid, String elementName)
        {
            // The current state is read through the hex helper.
            QueryOnlineCartridgeVerificationHex(tonerInfoElement, oid, elementName);
        }
    }
}
