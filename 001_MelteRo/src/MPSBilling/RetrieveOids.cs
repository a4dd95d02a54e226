/*
 * Builds the lists of SNMP requests that a caller sends to a printer or multifunction device; each
 * entry pairs an operation type (a single get, or a walk over a table) with an OID string. Most
 * lists are fixed static readonly fields built once when the type is initialized. The methods
 * build lists on each call, either from a table of OIDs and column indexes that the caller passes
 * in, or by joining SnmpDefs prefixes and suffixes around a slot or color index. Three paper-size
 * methods end their result with the entries of ImpressionBasedDuplexCountsAreEnabledOids. readonly
 * only fixes the field reference: every caller shares the same mutable List, so adding to or
 * removing from one changes what all later callers get.
 */
using System;
using System.Collections.Generic;
using EapNetworkLib;
using MPSBilling.Printers.Common;
using MPSBilling.Protocols;

namespace MPSBilling
{
    /// <summary>
    /// this class conatins list of oids that are used to query SNMP enabled device.
    /// </summary>
    internal static class RetrieveOids
    {
        #region static fields
        /// <summary>
        /// Holds one get of the letter simplex count OID and nothing else. Because the field is a
        /// shared mutable List, callers should read it and not add to it.
        /// </summary>
        internal static readonly List<Tuple<SnmpGetOperationType, string>> PaperSizeCountSupportedOids = new List<Tuple<SnmpGetOperationType, string>>
                        {
                            Tuple.Create( SnmpGetOperationType.SnmpGet, SnmpDefs.kOID_LETTER_SIMPLEX_COUNT )
                        };

        /// <summary>
        /// Returns OIDs used to check whether the disk total page count is supported
        /// </summary>
        internal static readonly List<Tuple<SnmpGetOperationType, string>> DiskTotalPageCountSupportedOids = new List<Tuple<SnmpGetOperationType, string>>
                        {
                            Tuple.Create( SnmpGetOperationType.SnmpGet, SnmpDefs.kOID_TOTAL_DISK_PAGE_COUNT )
                        };

        /// <summary>
        /// Holds the same single OID as DiskTotalPageCountSupportedOids, but as a separate List
        /// instance, so changing one list leaves the other as it is.
        /// </summary>
        internal static readonly List<Tuple<SnmpGetOperationType, string>> QueryDiskTotalPageCountOids = new List<Tuple<SnmpGetOperationType, string>>
                        {
                            Tuple.Create( SnmpGetOperationType.SnmpGet, SnmpDefs.kOID_TOTAL_DISK_PAGE_COUNT )
                        };

        /// <summary>
        /// Shared one-entry tail: QueryAllPaperSizePageCountsOids, QueryPaperSizeComboPageCounts
        /// and QuerySumMonoColorPaperSizeCountsOids copy its entries onto the end of their results
        /// with AddRange. Any entry added here would therefore show up at the end of all three
        /// results. QueryDuplexPageCountOids holds the same OID in its own list, so it is not
        /// affected.
        /// </summary>
        internal static readonly List<Tuple<SnmpGetOperationType, string>> ImpressionBasedDuplexCountsAreEnabledOids = 
            new List<Tuple<SnmpGetOperationType, string>>
                        {
                            Tuple.Create( SnmpGetOperationType.SnmpGet, SnmpDefs.kOID_IMPRESSION_BASED_DUPLEX_COUNT_SUPPORTED )
                        };


        #endregion


        #region internal methods

        /// <summary>
        /// Each row of oidArray describes one paper size, and the five int parameters give the
        /// column that holds each OID within a row. Every row is expected to be at least as long as
        /// the largest index passed; a null row throws NullReferenceException and a short row
        /// throws IndexOutOfRangeException. The result lists a row's requests together and in row
        /// order, so where a given count sits in the list depends on which optional pairs the
        /// earlier rows skipped.
        /// </summary>
        internal static List<Tuple<SnmpGetOperationType, string>> QueryAllPaperSizePageCountsOids( string[][] oidArray,
                                                                                       int KPaperTotalCharge,
                                                                                       int KPaperSimplexCount,
                                                                                       int KPaperSimplexUnit,
                                                                                       int KPaperDuplexCount,
                                                                                       int KPaperDuplexUnit )
        {
            // Built fresh on each call, so callers may change the returned list freely.
            var ret = new List<Tuple<SnmpGetOperationType, string>>();
            // An empty oidArray skips the loop, so the result holds only the one entry from the
            // shared tail.
            for ( var i = 0; i < oidArray.Length; i++ )
            {
                // The total-charge column is added for every row without a null check, unlike the
                // simplex and duplex columns below.
                ret.Add( Tuple.Create( SnmpGetOperationType.SnmpGet, oidArray[ i ][ KPaperTotalCharge ] ) );

                // Count and unit are added as a pair or not at all: if either one is null, both
                // are left out. Example: a row with a simplex count OID but a null simplex unit
                // adds no simplex entries.
                if ( oidArray[ i ][ KPaperSimplexCount ] != null
                     &&
                     oidArray[ i ][ KPaperSimplexUnit ] != null )
                {
                    // Within a pair the count goes before the unit.
                    ret.Add( Tuple.Create( SnmpGetOperationType.SnmpGet, oidArray[ i ][ KPaperSimplexCount ] ) );
                    ret.Add( Tuple.Create( SnmpGetOperationType.SnmpGet, oidArray[ i ][ KPaperSimplexUnit ] ) );
                }
                // Same all-or-nothing rule for the duplex pair, checked on its own. Example: two
                // rows, the first with all five OIDs and the second with a null duplex count, give
                // 5 plus 3 entries, plus 1 from the tail, for 9.
                if ( oidArray[ i ][ KPaperDuplexCount ] != null
                     &&
                     oidArray[ i ][ KPaperDuplexUnit ] != null )
                {
                    ret.Add( Tuple.Create( SnmpGetOperationType.SnmpGet, oidArray[ i ][ KPaperDuplexCount ] ) );
                    ret.Add( Tuple.Create( SnmpGetOperationType.SnmpGet, oidArray[ i ][ KPaperDuplexUnit ] ) );
                }
            }
            // The shared tail always goes last, after all the rows, even when oidArray is empty.
            ret.AddRange( ImpressionBasedDuplexCountsAreEnabledOids );
            return ret;
        }

        /// <summary>
        /// Adds three gets per row with no null checks, so a null cell becomes a request with a
        /// null OID string. The parameter order is simplex count, duplex count, simplex unit, and
        /// the entries are added in that same order, not count then unit as in
        /// QueryAllPaperSizePageCountsOids. Example: four rows give 4 × 3 = 12 entries plus 1 from
        /// the tail, for 13.
        /// </summary>
        internal static List<Tuple<SnmpGetOperationType, string>> QueryPaperSizeComboPageCounts( string[][] oidArray,
                                                                                      int KComboSimplexCount,
                                                                                      int KComboDuplexCount,
                                                                                      int KComboSimplexUnit )
        {
            var ret = new List<Tuple<SnmpGetOperationType, string>>();
            // The column indexes are applied to every row, so every row must be long enough for
            // all three indexes.
            for ( var i = 0; i < oidArray.Length; i++ )
            {
                ret.Add( Tuple.Create( SnmpGetOperationType.SnmpGet, oidArray[ i ][ KComboSimplexCount ] ) );
                ret.Add( Tuple.Create( SnmpGetOperationType.SnmpGet, oidArray[ i ][ KComboDuplexCount ] ) );
                ret.Add( Tuple.Create( SnmpGetOperationType.SnmpGet, oidArray[ i ][ KComboSimplexUnit ] ) );
            }
            // The entries of the shared tail are copied, not the list itself, so the returned list
            // is separate from the static field.
            ret.AddRange( ImpressionBasedDuplexCountsAreEnabledOids );
            return ret;
        }

        /// <summary>
        /// Walks three parallel tables with the same row index. comboArray sets the loop length, so
        /// monoArray and colorArray need at least as many rows or the loop throws
        /// IndexOutOfRangeException. The unit parameters come before the count parameters here,
        /// which is the reverse of QueryAllPaperSizePageCountsOids; pass them by name or check the
        /// order when calling.
        /// </summary>
        internal static List<Tuple<SnmpGetOperationType, string>> QuerySumMonoColorPaperSizeCountsOids( string[][] comboArray,
                                                                                            string[][] monoArray,
                                                                                            string[][] colorArray,
                                                                                            int KPaperTotalCharge,
                                                                                            int KPaperSimplexUnit,
                                                                                            int KPaperSimplexCount,
                                                                                            int KPaperDuplexUnit,
                                                                                            int KPaperDuplexCount )
        {
            var returnValues = new List<Tuple<SnmpGetOperationType, string>>();
            for ( var i = 0; i < comboArray.Length; i++ )
            {
                // Total charge always comes from the combo table and is added without a null
                // check.
                returnValues.Add( Tuple.Create( SnmpGetOperationType.SnmpGet, comboArray[ i ][ KPaperTotalCharge ] ) );

                // The simplex group is added only when the mono count, the mono unit and the color
                // count are all non-null. The color unit column is neither checked nor queried.
                if ( monoArray[ i ][ KPaperSimplexCount ] != null && monoArray[ i ][ KPaperSimplexUnit ] != null
                     && colorArray[ i ][ KPaperSimplexCount ] != null)
                {
                    // The order within a group is mono unit, mono count, then color count, so the
                    // unit comes before the count here.
                    returnValues.Add( Tuple.Create( SnmpGetOperationType.SnmpGet, monoArray[ i ][ KPaperSimplexUnit ] ) );
                    returnValues.Add( Tuple.Create( SnmpGetOperationType.SnmpGet, monoArray[ i ][ KPaperSimplexCount ] ) );
                    returnValues.Add( Tuple.Create( SnmpGetOperationType.SnmpGet, colorArray[ i ][ KPaperSimplexCount ]) );

                }
                // The duplex group follows the same three-way null check and order, and is checked
                // apart from the simplex group. Example: one row with every cell filled gives 1
                // total + 3 simplex + 3 duplex + 1 from the tail, for 8 entries.
                if ( monoArray[ i ][ KPaperDuplexCount ] != null && monoArray[ i ][ KPaperDuplexUnit ] != null
                     && colorArray[ i ][ KPaperDuplexCount ] != null)
                {
                    returnValues.Add( Tuple.Create( SnmpGetOperationType.SnmpGet, monoArray[ i ][ KPaperDuplexUnit ] ) );
                    returnValues.Add( Tuple.Create( SnmpGetOperationType.SnmpGet, monoArray[ i ][ KPaperDuplexCount ] ) );
                    returnValues.Add( Tuple.Create( SnmpGetOperationType.SnmpGet, colorArray[ i ][ KPaperDuplexCount ] ) );
                }
            }
            // The shared tail is added once after all rows, not once per row.
            returnValues.AddRange( ImpressionBasedDuplexCountsAreEnabledOids );
            return returnValues;
        }

        /// <summary>
        /// Builds seven gets for one cartridge. The first six join a base OID, ".", the index
        /// string and ".0"; for example, index "2" gives base.2.0. The index string is used as it
        /// is, with no check, and in C# a null index joins as an empty string, which gives base..0.
        /// The seventh entry, the firmware date code, takes no index, so every cartridge's list
        /// ends with the same OID.
        /// </summary>
        internal static List<Tuple<SnmpGetOperationType, string>> RetrieveCartridgeVerificationInfoOids( string cartridgeColorIndex )
        {
            return new List<Tuple<SnmpGetOperationType, string>>
                                   {
                                       Tuple.Create( SnmpGetOperationType.SnmpGet, SnmpDefs.kOID_OCV_CONSUMABLE_MANUFACTURER_DIGITAL_SIGNATURE + "." + cartridgeColorIndex + ".0" ),
                                       Tuple.Create( SnmpGetOperationType.SnmpGet, SnmpDefs.kOID_OCV_CONSUMABLE_STATUS_CARTRIDGE_MODEL + "." + cartridgeColorIndex + ".0" ),
                                       Tuple.Create( SnmpGetOperationType.SnmpGet, SnmpDefs.kOID_OCV_CONSUMABLE_STATUS_TOTAL_CAPACITY + "." + cartridgeColorIndex + ".0" ),
                                       Tuple.Create( SnmpGetOperationType.SnmpGet, SnmpDefs.kOID_OCV_CONSUMABLE_STATUS_MANUFACTURING_DATE + "." + cartridgeColorIndex + ".0" ),
                                       Tuple.Create( SnmpGetOperationType.SnmpGet, SnmpDefs.kOID_OCV_CONSUMABLE_STATUS_SERIAL_NUMBER + "." + cartridgeColorIndex + ".0" ),
                                       Tuple.Create( SnmpGetOperationType.SnmpGet, SnmpDefs.kOID_OCV_CONSUMABLE_CURRENT_STATE + "." + cartridgeColorIndex + ".0" ),
                                       // Firmware date code
                                       Tuple.Create( SnmpGetOperationType.SnmpGet, SnmpDefs.kOID_OCV_FIRMWARE_DATE_CODE ),
                                   };
        }

        /// <summary>
        /// Goes through color indexes from 1 up to and including kMAX_COLORS; a value of 0 or less
        /// returns an empty list. Each index adds the colors and levels OIDs, plus part number and
        /// serial number when includeAll is true, and a color's entries stay together in that
        /// order. Example: kMAX_COLORS = 4 gives 8 entries, or 16 with includeAll.
        /// </summary>
        internal static List<Tuple<SnmpGetOperationType, string>> TonerInfoForEachCartridgeOids( int kMAX_COLORS, bool includeAll )
        {
            var returnValues = new List<Tuple<SnmpGetOperationType, string>>();
            for ( var colorIndex = 1; colorIndex <= kMAX_COLORS; colorIndex++ )
            {
                // The int index is written into the string between prefix and postfix with no
                // separator added, so any dots have to come from the SnmpDefs constants.
                returnValues.Add( Tuple.Create( SnmpGetOperationType.SnmpGet, SnmpDefs.kOID_PREFIX_AGENT_SUPPLYx +
                                                      colorIndex +
                                                      SnmpDefs.kOID_POSTFIX_AGENT_SUPPLYx_COLORS ) );
                returnValues.Add( Tuple.Create( SnmpGetOperationType.SnmpGet, SnmpDefs.kOID_PREFIX_AGENT_SUPPLYx +
                                                      colorIndex +
                                                      SnmpDefs.kOID_POSTFIX_AGENT_SUPPLYx_LEVELS ) );
                if ( includeAll )
                {
                    returnValues.Add( Tuple.Create( SnmpGetOperationType.SnmpGet, SnmpDefs.kOID_PREFIX_AGENT_SUPPLYx +
                                                          colorIndex +
                                                          SnmpDefs.kOID_POSTFIX_AGENT_SUPPLYx_PART_NUM ) );
                    returnValues.Add( Tuple.Create( SnmpGetOperationType.SnmpGet, SnmpDefs.kOID_PREFIX_AGENT_SUPPLYx +
                                                          colorIndex +
                                                          SnmpDefs.kOID_POSTFIX_AGENT_SUPPLYx_SERIAL_NUM ) );
                }
            }
            return returnValues;
        }

        /// <summary>
        /// Uses the same scheme as TonerInfoForEachCartridgeOids but with the AGENTx prefix and
        /// suffixes: colors and test status for each index, plus usage count when includeAll is
        /// true. So it adds two or three entries per index. Example: kMAX_COLORS = 4 gives 8
        /// entries, or 12 with includeAll; a value of 0 or less gives an empty list.
        /// </summary>
        internal static List<Tuple<SnmpGetOperationType, string>> TonerInfoForEachPrintHeadOids( int kMAX_COLORS, bool includeAll )
        {
            var returnValues = new List<Tuple<SnmpGetOperationType, string>>();
            for ( var colorIndex = 1; colorIndex <= kMAX_COLORS; colorIndex++ )
            {
                returnValues.Add( Tuple.Create( SnmpGetOperationType.SnmpGet, SnmpDefs.kOID_PREFIX_AGENTx +
                                                      colorIndex +
                                                      SnmpDefs.kOID_POSTFIX_AGENTx_COLORS ) );
                returnValues.Add( Tuple.Create( SnmpGetOperationType.SnmpGet, SnmpDefs.kOID_PREFIX_AGENTx +
                                                      colorIndex +
                                                      SnmpDefs.kOID_POSTFIX_AGENTx_TEST_STATUS ) );
                if ( includeAll )
                {
                    returnValues.Add( Tuple.Create( SnmpGetOperationType.SnmpGet, SnmpDefs.kOID_PREFIX_AGENTx +
                                                          colorIndex +
                                                          SnmpDefs.kOID_POSTFIX_AGENTx_USAGE_COUNT ) );
                }
            }
            return returnValues;
        }

        /// <summary>
        /// Joins the three-OID groups from QueryEioInfoOidsBySlotNumber for each slot, lowest slot
        /// first.
        /// </summary>
        internal static List<Tuple<SnmpGetOperationType, string>> QueryEioInfoOids()
        {
            var returnValues = new List<Tuple<SnmpGetOperationType, string>>();
            // Slot numbers start at 1.
            var eioNumber = 1;

            // A do-while runs its body before the first check, so slot 1 is always queried, even
            // when kMAX_NUMBER_EIO_SLOT is below 1.
            do
            {
                returnValues.AddRange( QueryEioInfoOidsBySlotNumber( Convert.ToString( eioNumber ) ) );
            } while ( eioNumber++ <= SnmpDefs.kMAX_NUMBER_EIO_SLOT );
            return returnValues;
        }

        /// <summary>
        /// Puts the slot string directly between kOID_HP_EIO and each suffix, with no separator
        /// added, and returns the type, model name and manufacturer info OIDs in that order. The
        /// slot string is not checked, and a null joins as empty.
        /// </summary>
        internal static List<Tuple<SnmpGetOperationType, string>> QueryEioInfoOidsBySlotNumber( string eioSlotNumber )
        {
            return new List<Tuple<SnmpGetOperationType, string>>
                         {
                             Tuple.Create( SnmpGetOperationType.SnmpGet, SnmpDefs.kOID_HP_EIO + eioSlotNumber +
                                                 SnmpDefs.kOID_HP_EIO_TYPE ),
                             Tuple.Create( SnmpGetOperationType.SnmpGet, SnmpDefs.kOID_HP_EIO + eioSlotNumber +
                                                 SnmpDefs.kOID_HP_EIO_MODEL_NAME ),
                             Tuple.Create( SnmpGetOperationType.SnmpGet, SnmpDefs.kOID_HP_EIO + eioSlotNumber +
                                                 SnmpDefs.kOID_HP_EIO_MANUFACT_INFO )
                         };
        }

        /// <summary>
        /// Uses a fixed local table of 13 paper sizes: letter, legal, 11x17, A4, A3, 16K, JEXEC,
        /// 8K, A5, JISB5, JISB4, 55X85 and custom. Column 0 is a page-size attribute from
        /// ApplianceDefs; it is used only to pick out one row and is never sent. The other four
        /// columns are total charge, printed media count, printed media charge and copied media
        /// count. Four fixed mono page-count OIDs are added after the table.
        /// </summary>
        internal static List<Tuple<SnmpGetOperationType, string>> QueryHawksTotalPaperSizeCountsOids()
        {
            var returnValues = new List<Tuple<SnmpGetOperationType, string>>();
            var oidArray = new[]
                               {
                                   new[]
                                       {
                                           ApplianceDefs.kATTR_LETTER_2, 
                                           SnmpDefs.kOID_LETTER_TOTAL_CHARGE,
                                           SnmpDefs.kOID_LETTER_PRINTED_MEDIA_COUNT,
                                           SnmpDefs.kOID_LETTER_PRINTED_MEDIA_CHARGE,
                                           SnmpDefs.kOID_LETTER_COPIED_MEDIA_COUNT
                                       },
                                   new[] 
                                       {
                                           ApplianceDefs.kATTR_LEGAL_3,
                                           SnmpDefs.kOID_LEGAL_TOTAL_CHARGE,
                                           SnmpDefs.kOID_LEGAL_PRINTED_MEDIA_COUNT,
                                           SnmpDefs.kOID_LEGAL_PRINTED_MEDIA_CHARGE,
                                           SnmpDefs.kOID_LEGAL_COPIED_MEDIA_COUNT
                                       },
                                   new[] 
                                       {
                                           ApplianceDefs.kATTR_11X17_11,
                                           SnmpDefs.kOID_11X17_TOTAL_CHARGE,
                                           SnmpDefs.kOID_11X17_PRINTED_MEDIA_COUNT,
                                           SnmpDefs.kOID_11X17_PRINTED_MEDIA_CHARGE,
                                           SnmpDefs.kOID_11X17_COPIED_MEDIA_COUNT
                                       },
                                   new[] 
                                       {
                                           ApplianceDefs.kATTR_A4_26,
                                           SnmpDefs.kOID_A4_TOTAL_CHARGE,
                                           SnmpDefs.kOID_A4_PRINTED_MEDIA_COUNT,
                                           SnmpDefs.kOID_A4_PRINTED_MEDIA_CHARGE,
                                           SnmpDefs.kOID_A4_COPIED_MEDIA_COUNT
                                       },
                                   new[] 
                                       {
                                           ApplianceDefs.kATTR_A3_27,
                                           SnmpDefs.kOID_A3_TOTAL_CHARGE,
                                           SnmpDefs.kOID_A3_PRINTED_MEDIA_COUNT,
                                           SnmpDefs.kOID_A3_PRINTED_MEDIA_CHARGE,
                                           SnmpDefs.kOID_A3_COPIED_MEDIA_COUNT
                                       },
                                   new[] 
                                       {
                                           ApplianceDefs.kATTR_16K_17,
                                           SnmpDefs.kOID_16K_TOTAL_CHARGE,
                                           SnmpDefs.kOID_16K_PRINTED_MEDIA_COUNT,
                                           SnmpDefs.kOID_16K_PRINTED_MEDIA_CHARGE,
                                           SnmpDefs.kOID_16K_COPIED_MEDIA_COUNT
                                       },
                                   new[] 
                                       {
                                           ApplianceDefs.kATTR_JEXEC_18,
                                           SnmpDefs.kOID_JEXEC_TOTAL_CHARGE,
                                           SnmpDefs.kOID_JEXEC_PRINTED_MEDIA_COUNT,
                                           SnmpDefs.kOID_JEXEC_PRINTED_MEDIA_CHARGE,
                                           SnmpDefs.kOID_JEXEC_COPIED_MEDIA_COUNT
                                       },
                                   new[] 
                                       {
                                           ApplianceDefs.kATTR_8K_19,
                                           SnmpDefs.kOID_8K_TOTAL_CHARGE,
                                           SnmpDefs.kOID_8K_PRINTED_MEDIA_COUNT,
                                           SnmpDefs.kOID_8K_PRINTED_MEDIA_CHARGE,
                                           SnmpDefs.kOID_8K_COPIED_MEDIA_COUNT
                                       },
                                   new[] 
                                       {
                                           ApplianceDefs.kATTR_A5_25,
                                           SnmpDefs.kOID_A5_TOTAL_CHARGE,
                                           SnmpDefs.kOID_A5_PRINTED_MEDIA_COUNT,
                                           SnmpDefs.kOID_A5_PRINTED_MEDIA_CHARGE,
                                           SnmpDefs.kOID_A5_COPIED_MEDIA_COUNT
                                       },
                                    new[] 
                                        {
                                            ApplianceDefs.kATTR_JISB5_45,
                                            SnmpDefs.kOID_JISB5_TOTAL_CHARGE,
                                            SnmpDefs.kOID_JISB5_PRINTED_MEDIA_COUNT,
                                            SnmpDefs.kOID_JISB5_PRINTED_MEDIA_CHARGE,
                                            SnmpDefs.kOID_JISB5_COPIED_MEDIA_COUNT
                                        },
                                    new[] 
                                        {
                                            ApplianceDefs.kATTR_JISB4_46,
                                            SnmpDefs.kOID_JISB4_TOTAL_CHARGE,
                                            SnmpDefs.kOID_JISB4_PRINTED_MEDIA_COUNT,
                                            SnmpDefs.kOID_JISB4_PRINTED_MEDIA_CHARGE,
                                            SnmpDefs.kOID_JISB4_COPIED_MEDIA_COUNT
                                        },
                                    new[] 
                                        {
                                            ApplianceDefs.kATTR_55X85_15,
                                            SnmpDefs.kOID_55X85_TOTAL_CHARGE,
                                            SnmpDefs.kOID_55X85_PRINTED_MEDIA_COUNT,
                                            SnmpDefs.kOID_55X85_PRINTED_MEDIA_CHARGE,
                                            SnmpDefs.kOID_55X85_COPIED_MEDIA_COUNT
                                        },
                                    new[] 
                                        {
                                            ApplianceDefs.kATTR_CUSTOM_101,
                                            SnmpDefs.kOID_CUSTOM_TOTAL_CHARGE,
                                            SnmpDefs.kOID_CUSTOM_PRINTED_MEDIA_COUNT,
                                            SnmpDefs.kOID_CUSTOM_PRINTED_MEDIA_CHARGE,
                                            SnmpDefs.kOID_CUSTOM_COPIED_MEDIA_COUNT
                                        },
                               };
            // The names below say simplex and duplex, but they point into the table above. Index 2
            // is the printed media count, index 3 the printed media charge and index 4 the copied
            // media count. The names do not describe the columns they select.
            var pageSizeIndex = 0;
            var totalChargeIndex = 1;
            var simplexCountIndex = 2;
            var simplexUnitIndex = 3;
            var duplexCountIndex = 4;
            // Rows are handled in table order, so the results for each paper size come in the
            // order the rows are listed.
            for ( var i = 0; i < oidArray.Length; ++i )
            {
                // Total charge is added for every row.
                returnValues.Add( Tuple.Create( SnmpGetOperationType.SnmpGet, oidArray[ i ][ totalChargeIndex ] ) );
                // Only the row whose page-size attribute equals kATTR_55X85_15 skips columns 2 and
                // 3; for that row the printed media count and charge are never requested.
                if ( !oidArray[ i ][ pageSizeIndex ].Equals( ApplianceDefs.kATTR_55X85_15 ) )
                {
                    returnValues.Add( Tuple.Create( SnmpGetOperationType.SnmpGet, oidArray[ i ][ simplexCountIndex ] ) );
                    returnValues.Add( Tuple.Create( SnmpGetOperationType.SnmpGet, oidArray[ i ][ simplexUnitIndex ] ) );
                }
                // Column 4 is added for every row, the 55X85 row included, after any columns 2 and
                // 3.
                returnValues.Add( Tuple.Create( SnmpGetOperationType.SnmpGet, oidArray[ i ][ duplexCountIndex ] ) );
            }
            // Collect duplex and simplex mono page counts
            returnValues.Add( Tuple.Create( SnmpGetOperationType.SnmpGet, SnmpDefs.kOID_DUPLEX_1_TO_2_MONO_PAGE_COUNT ) );
            // These fixed OIDs come after all table rows. Count: 12 rows × 4 + 2 for the 55X85 row
            // = 50, plus these 4, for 54 entries.
            returnValues.Add( Tuple.Create( SnmpGetOperationType.SnmpGet, SnmpDefs.kOID_DUPLEX_2_TO_2_MONO_PAGE_COUNT ) );
            returnValues.Add( Tuple.Create( SnmpGetOperationType.SnmpGet, SnmpDefs.kOID_SIMPLEX_1_TO_1_MONO_PAGE_COUNT ) );
            returnValues.Add( Tuple.Create( SnmpGetOperationType.SnmpGet, SnmpDefs.kOID_SIMPLEX_2_TO_1_MONO_PAGE_COUNT ) );
            // A new list is returned on each call; the local table is rebuilt each time and is
            // never exposed.
            return returnValues;
        }

        /// <summary>
        /// For each item, adds the description OID and then the level OID, each built by putting
        /// the item directly after the given prefix with no separator. Example: items "1" and "2"
        /// give description1, level1, description2, level2, so the requests alternate between the
        /// two prefixes. An empty array gives an empty list; a null array throws
        /// NullReferenceException when foreach starts.
        /// </summary>
        internal static List<Tuple<SnmpGetOperationType, string>> SharpGetConsumablesOids( string[] valuesArray,
                                                                              string koid_sharp_prtmarkersippliesdescrip,
                                                                              string koid_sharp_prtmarkersupplieslevel )
        {
            var returnValues = new List<Tuple<SnmpGetOperationType, string>>();

            foreach (var item in valuesArray)
            {
                returnValues.Add( Tuple.Create( SnmpGetOperationType.SnmpGet, koid_sharp_prtmarkersippliesdescrip + item ) );
                returnValues.Add( Tuple.Create( SnmpGetOperationType.SnmpGet, koid_sharp_prtmarkersupplieslevel + item ) );
            }
            return returnValues;
        }

        /// <summary>
        /// Twenty-five gets, one per paper size. QueryColorDimplexPageCountsOids lists the same
        /// sizes in the same order, so position k names the same size in both lists; add or remove
        /// sizes in both together to keep them lined up.
        /// </summary>
        internal static readonly List<Tuple<SnmpGetOperationType, string>> QueryMonoDimplexPageCountsOids = new List<Tuple<SnmpGetOperationType, string>>
                       {
                           Tuple.Create( SnmpGetOperationType.SnmpGet, SnmpDefs.kOID_LETTER_MONO_DIMPLEX_COUNT ),
                           Tuple.Create( SnmpGetOperationType.SnmpGet, SnmpDefs.kOID_LETTER_R_MONO_DIMPLEX_COUNT ),
                           Tuple.Create( SnmpGetOperationType.SnmpGet, SnmpDefs.kOID_LEGAL_MONO_DIMPLEX_COUNT ),
                           Tuple.Create( SnmpGetOperationType.SnmpGet, SnmpDefs.kOID_A4_MONO_DIMPLEX_COUNT ), 
                           Tuple.Create( SnmpGetOperationType.SnmpGet, SnmpDefs.kOID_A4_R_MONO_DIMPLEX_COUNT ),
                           Tuple.Create( SnmpGetOperationType.SnmpGet, SnmpDefs.kOID_A3_MONO_DIMPLEX_COUNT ),
                           Tuple.Create( SnmpGetOperationType.SnmpGet, SnmpDefs.kOID_EXEC_MONO_DIMPLEX_COUNT ),
                           Tuple.Create( SnmpGetOperationType.SnmpGet, SnmpDefs.kOID_11X17_MONO_DIMPLEX_COUNT ),
                           Tuple.Create( SnmpGetOperationType.SnmpGet, SnmpDefs.kOID_16K_MONO_DIMPLEX_COUNT ), 
                           Tuple.Create( SnmpGetOperationType.SnmpGet, SnmpDefs.kOID_JEXEC_MONO_DIMPLEX_COUNT ),
                           Tuple.Create( SnmpGetOperationType.SnmpGet, SnmpDefs.kOID_8K_MONO_DIMPLEX_COUNT ), 
                           Tuple.Create( SnmpGetOperationType.SnmpGet, SnmpDefs.kOID_A5_MONO_DIMPLEX_COUNT ), 
                           Tuple.Create( SnmpGetOperationType.SnmpGet, SnmpDefs.kOID_JISB5_MONO_DIMPLEX_COUNT ),
                           Tuple.Create( SnmpGetOperationType.SnmpGet, SnmpDefs.kOID_ISOB5_MONO_DIMPLEX_COUNT ),
                           Tuple.Create( SnmpGetOperationType.SnmpGet, SnmpDefs.kOID_85X13_MONO_DIMPLEX_COUNT ),
                           Tuple.Create( SnmpGetOperationType.SnmpGet, SnmpDefs.kOID_55X85_MONO_DIMPLEX_COUNT ),
                           Tuple.Create( SnmpGetOperationType.SnmpGet, SnmpDefs.kOID_JISB4_MONO_DIMPLEX_COUNT ),
                           Tuple.Create( SnmpGetOperationType.SnmpGet, SnmpDefs.kOID_CUSTOM_MONO_DIMPLEX_COUNT ),
                           Tuple.Create( SnmpGetOperationType.SnmpGet, SnmpDefs.kOID_ISORA3_MONO_DIMPLEX_COUNT ),
                           Tuple.Create( SnmpGetOperationType.SnmpGet, SnmpDefs.kOID_ISO_SRA3_MONO_DIMPLEX_COUNT ),
                           Tuple.Create( SnmpGetOperationType.SnmpGet, SnmpDefs.kOID_TABLOID_EXTRA_MONO_DIMPLEX_COUNT ),
                           Tuple.Create( SnmpGetOperationType.SnmpGet, SnmpDefs.kOID_8K_270X390_MONO_DIMPLEX_COUNT ),
                           Tuple.Create( SnmpGetOperationType.SnmpGet, SnmpDefs.kOID_8K_260X368_MONO_DIMPLEX_COUNT ),
                           Tuple.Create( SnmpGetOperationType.SnmpGet, SnmpDefs.kOID_16K_195X270_MONO_DIMPLEX_COUNT ),
                           Tuple.Create( SnmpGetOperationType.SnmpGet, SnmpDefs.kOID_16K_184X260_MONO_DIMPLEX_COUNT ),
                       };

        /// <summary>
        /// The color counterpart of QueryMonoDimplexPageCountsOids, with 25 entries in matching
        /// size order, from letter first to 16K_184X260 last.
        /// </summary>
        internal static readonly List<Tuple<SnmpGetOperationType, string>> QueryColorDimplexPageCountsOids = new List<Tuple<SnmpGetOperationType, string>>
                        {
                            Tuple.Create( SnmpGetOperationType.SnmpGet, SnmpDefs.kOID_LETTER_COLOR_DIMPLEX_COUNT ),
                            Tuple.Create( SnmpGetOperationType.SnmpGet, SnmpDefs.kOID_LETTER_R_COLOR_DIMPLEX_COUNT ),
                            Tuple.Create( SnmpGetOperationType.SnmpGet, SnmpDefs.kOID_LEGAL_COLOR_DIMPLEX_COUNT ),
                            Tuple.Create( SnmpGetOperationType.SnmpGet, SnmpDefs.kOID_A4_COLOR_DIMPLEX_COUNT ), 
                            Tuple.Create( SnmpGetOperationType.SnmpGet, SnmpDefs.kOID_A4_R_COLOR_DIMPLEX_COUNT ),
                            Tuple.Create( SnmpGetOperationType.SnmpGet, SnmpDefs.kOID_A3_COLOR_DIMPLEX_COUNT ),
                            Tuple.Create( SnmpGetOperationType.SnmpGet, SnmpDefs.kOID_EXEC_COLOR_DIMPLEX_COUNT ),
                            Tuple.Create( SnmpGetOperationType.SnmpGet, SnmpDefs.kOID_11X17_COLOR_DIMPLEX_COUNT ),
                            Tuple.Create( SnmpGetOperationType.SnmpGet, SnmpDefs.kOID_16K_COLOR_DIMPLEX_COUNT ), 
                            Tuple.Create( SnmpGetOperationType.SnmpGet, SnmpDefs.kOID_JEXEC_COLOR_DIMPLEX_COUNT ),
                            Tuple.Create( SnmpGetOperationType.SnmpGet, SnmpDefs.kOID_8K_COLOR_DIMPLEX_COUNT ), 
                            Tuple.Create( SnmpGetOperationType.SnmpGet, SnmpDefs.kOID_A5_COLOR_DIMPLEX_COUNT ), 
                            Tuple.Create( SnmpGetOperationType.SnmpGet, SnmpDefs.kOID_JISB5_COLOR_DIMPLEX_COUNT ),
                            Tuple.Create( SnmpGetOperationType.SnmpGet, SnmpDefs.kOID_ISOB5_COLOR_DIMPLEX_COUNT ),
                            Tuple.Create( SnmpGetOperationType.SnmpGet, SnmpDefs.kOID_85X13_COLOR_DIMPLEX_COUNT ),
                            Tuple.Create( SnmpGetOperationType.SnmpGet, SnmpDefs.kOID_55X85_COLOR_DIMPLEX_COUNT ),
                            Tuple.Create( SnmpGetOperationType.SnmpGet, SnmpDefs.kOID_JISB4_COLOR_DIMPLEX_COUNT ),
                            Tuple.Create( SnmpGetOperationType.SnmpGet, SnmpDefs.kOID_CUSTOM_COLOR_DIMPLEX_COUNT ),
                            Tuple.Create( SnmpGetOperationType.SnmpGet, SnmpDefs.kOID_ISORA3_COLOR_DIMPLEX_COUNT ),
                            Tuple.Create( SnmpGetOperationType.SnmpGet, SnmpDefs.kOID_ISO_SRA3_COLOR_DIMPLEX_COUNT ),
                            Tuple.Create( SnmpGetOperationType.SnmpGet, SnmpDefs.kOID_TABLOID_EXTRA_COLOR_DIMPLEX_COUNT ),
                            Tuple.Create( SnmpGetOperationType.SnmpGet, SnmpDefs.kOID_8K_270X390_COLOR_DIMPLEX_COUNT ),
                            Tuple.Create( SnmpGetOperationType.SnmpGet, SnmpDefs.kOID_8K_260X368_COLOR_DIMPLEX_COUNT ),
                            Tuple.Create( SnmpGetOperationType.SnmpGet, SnmpDefs.kOID_16K_195X270_COLOR_DIMPLEX_COUNT ),
                            Tuple.Create( SnmpGetOperationType.SnmpGet, SnmpDefs.kOID_16K_184X260_COLOR_DIMPLEX_COUNT ),
                       };
        /// <summary>
        /// One get of the total copy count.
        /// </summary>
        internal static readonly List<Tuple<SnmpGetOperationType, string>> QueryTotalCopyPrintedCountOids = new List<Tuple<SnmpGetOperationType, string>>
                                              {
                                                  Tuple.Create( SnmpGetOperationType.SnmpGet, SnmpDefs.kOID_TOTAL_COPY_COUNT ),
                                              };

        /// <summary>
        /// One get of the copy-job scan count.
        /// </summary>
        internal static readonly List<Tuple<SnmpGetOperationType, string>> QueryCopyJobScanCountOids = new List<Tuple<SnmpGetOperationType, string>>
                                              {
                                                  Tuple.Create( SnmpGetOperationType.SnmpGet, SnmpDefs.kOID_COPY_JOB_SCAN_COUNT ),
                                              };

        /// <summary>
        /// One get of the total send-job count.
        /// </summary>
        internal static readonly List<Tuple<SnmpGetOperationType, string>> QueryDigitalSendCountOids = new List<Tuple<SnmpGetOperationType, string>>
                                              {
                                                  Tuple.Create( SnmpGetOperationType.SnmpGet, SnmpDefs.kOID_TOTAL_SEND_JOB_COUNT ),
                                              };

        /// <summary>
        /// Two gets, in this order: the fax print page count, then the fax upload page count.
        /// </summary>
        internal static readonly List<Tuple<SnmpGetOperationType, string>> QueryInFaxCountsOids = new List<Tuple<SnmpGetOperationType, string>>
                       {
                           Tuple.Create( SnmpGetOperationType.SnmpGet, SnmpDefs.kOID_FAX_PRINT_PAGE_COUNT ),
                           Tuple.Create( SnmpGetOperationType.SnmpGet, SnmpDefs.kOID_FAX_UPLOAD_PAGE_COUNT ),
                       };
        /// <summary>
        /// One get of the total page count OID. QueryCalculateColorPageCountOids also starts with
        /// this OID.
        /// </summary>
        internal static readonly List<Tuple<SnmpGetOperationType, string>> QueryEnginePageCountOids = new List<Tuple<SnmpGetOperationType, string>>
                                              {
                                                  Tuple.Create( SnmpGetOperationType.SnmpGet, SnmpDefs.kOID_TOTAL_PAGE_COUNT ),
                                              };

        /// <summary>
        /// The duplex page count, followed by the same impression-based duplex OID as the shared
        /// tail. It is kept in its own list, so changes to
        /// ImpressionBasedDuplexCountsAreEnabledOids do not reach this one.
        /// </summary>
        internal static readonly List<Tuple<SnmpGetOperationType, string>> QueryDuplexPageCountOids = new List<Tuple<SnmpGetOperationType, string>>
                                              {
                                                  Tuple.Create( SnmpGetOperationType.SnmpGet, SnmpDefs.kOID_DUPLEX_PAGE_COUNT ),
                                                  Tuple.Create( SnmpGetOperationType.SnmpGet, SnmpDefs.kOID_IMPRESSION_BASED_DUPLEX_COUNT_SUPPORTED )
                                              };

        /// <summary>
        /// Two gets: the scanner flatbed page count, then the scanner ADF page count.
        /// </summary>
        internal static readonly List<Tuple<SnmpGetOperationType, string>> QueryScannerCountsOids = new List<Tuple<SnmpGetOperationType, string>>
                       {
                           Tuple.Create( SnmpGetOperationType.SnmpGet, SnmpDefs.kOID_SCANNER_FLATBED_PAGE_COUNT ),
                           Tuple.Create( SnmpGetOperationType.SnmpGet, SnmpDefs.kOID_SCANNER_ADF_PAGE_COUNT ),
                       };

        /// <summary>
        /// One get of the copier print page count. QueryAllCopierCountOids starts with the same OID
        /// and adds the color one after it.
        /// </summary>
        internal static readonly List<Tuple<SnmpGetOperationType, string>> QueryCopierCountOids = new List<Tuple<SnmpGetOperationType, string>>
                                              {
                                                  Tuple.Create( SnmpGetOperationType.SnmpGet, SnmpDefs.kOID_COPIER_PRINT_PAGE_COUNT ),
                                              };
        /// <summary>
        /// Two gets: flatbed scan first, then ADF scan. These come from kOID_FLATBED_SCAN and
        /// kOID_ADF_SCAN, which are different constants from those in the scanner, copy and
        /// to-folder scan lists.
        /// </summary>
        internal static readonly List<Tuple<SnmpGetOperationType, string>> QueryMopyScanCountsOids = new List<Tuple<SnmpGetOperationType, string>>
                                              {
                                                  Tuple.Create( SnmpGetOperationType.SnmpGet, SnmpDefs.kOID_FLATBED_SCAN ),
                                                  Tuple.Create( SnmpGetOperationType.SnmpGet, SnmpDefs.kOID_ADF_SCAN ),
                                              };

        /// <summary>
        /// Two gets: the copier flatbed page count, then the copier ADF page count.
        /// </summary>
        internal static readonly List<Tuple<SnmpGetOperationType, string>> QueryCopyScanCountsOids = new List<Tuple<SnmpGetOperationType, string>>
                       {
                           Tuple.Create( SnmpGetOperationType.SnmpGet, SnmpDefs.kOID_COPIER_FLATBED_PAGE_COUNT ),
                           Tuple.Create( SnmpGetOperationType.SnmpGet, SnmpDefs.kOID_COPIER_ADF_PAGE_COUNT ),
                       };

        /// <summary>
        /// Three gets, in this order: the fax ADF scan count, the fax download page count and the
        /// fax flatbed scan count. The download count sits between the two scan counts.
        /// </summary>
        internal static readonly List<Tuple<SnmpGetOperationType, string>> QueryOutFaxCountsOids = new List<Tuple<SnmpGetOperationType, string>>
                                              {
                                                  Tuple.Create( SnmpGetOperationType.SnmpGet, SnmpDefs.kOID_FAX_ADF_SCAN_COUNT ),
                                                  Tuple.Create( SnmpGetOperationType.SnmpGet, SnmpDefs.kOID_FAX_DOWNLOAD_PAGE_COUNT ),
                                                  Tuple.Create( SnmpGetOperationType.SnmpGet, SnmpDefs.kOID_FAX_FLATBED_SCAN_COUNT ),
                                              };

        /// <summary>
        /// Two gets: the scan flatbed page count, then the scan ADF page count, from the SCAN
        /// constants rather than the SCANNER ones.
        /// </summary>
        internal static readonly List<Tuple<SnmpGetOperationType, string>> QueryToFolderScanCountsOids = new List<Tuple<SnmpGetOperationType, string>>
                       {
                           Tuple.Create( SnmpGetOperationType.SnmpGet, SnmpDefs.kOID_SCAN_FLATBED_PAGE_COUNT ),
                           Tuple.Create( SnmpGetOperationType.SnmpGet, SnmpDefs.kOID_SCAN_ADF_PAGE_COUNT ),
                       };

        /// <summary>
        /// One get of the color page count.
        /// </summary>
        internal static readonly List<Tuple<SnmpGetOperationType, string>> QueryColorPageCountOids = new List<Tuple<SnmpGetOperationType, string>>
                                              {
                                                  Tuple.Create( SnmpGetOperationType.SnmpGet, SnmpDefs.kOID_COLOR_PAGE_COUNT ),
                                              };

        /// <summary>
        /// The copier print page count first, then the copier color print page count.
        /// </summary>
        internal static readonly List<Tuple<SnmpGetOperationType, string>> QueryAllCopierCountOids = new List<Tuple<SnmpGetOperationType, string>>
                                              {
                                                  Tuple.Create( SnmpGetOperationType.SnmpGet, SnmpDefs.kOID_COPIER_PRINT_PAGE_COUNT ),
                                                  Tuple.Create( SnmpGetOperationType.SnmpGet, SnmpDefs.kOID_COPIER_PRINT_COLOR_PAGE_COUNT )
                                              };

        /// <summary>
        /// Holds no color-count OID: it asks for the total page count and then the mono page count,
        /// in that order.
        /// </summary>
        internal static readonly List<Tuple<SnmpGetOperationType, string>> QueryCalculateColorPageCountOids = new List<Tuple<SnmpGetOperationType, string>>
                                              {
                                                  Tuple.Create( SnmpGetOperationType.SnmpGet, SnmpDefs.kOID_TOTAL_PAGE_COUNT ),
                                                  Tuple.Create( SnmpGetOperationType.SnmpGet, SnmpDefs.kOID_MONO_PAGE_COUNT ),
                                              };

        /// <summary>
        /// One get of the mono page count; it is also the second entry of
        /// QueryCalculateColorPageCountOids.
        /// </summary>
        internal static readonly List<Tuple<SnmpGetOperationType, string>> QueryMonoPageCountOids = new List<Tuple<SnmpGetOperationType, string>>
                                              {
                                                  Tuple.Create( SnmpGetOperationType.SnmpGet, SnmpDefs.kOID_MONO_PAGE_COUNT ),
                                              };

        /// <summary>
        /// Four gets from three OID families: the scanner ADF count, the scan ADF count, the copier
        /// ADF count, and last the copier print page count.
        /// </summary>
        internal static readonly List<Tuple<SnmpGetOperationType, string>> QueryAllInOneCountsOids = new List<Tuple<SnmpGetOperationType, string>>
                       {
                           Tuple.Create( SnmpGetOperationType.SnmpGet, SnmpDefs.kOID_SCANNER_ADF_PAGE_COUNT ),
                           Tuple.Create( SnmpGetOperationType.SnmpGet, SnmpDefs.kOID_SCAN_ADF_PAGE_COUNT ),
                           Tuple.Create( SnmpGetOperationType.SnmpGet, SnmpDefs.kOID_COPIER_ADF_PAGE_COUNT ),
                           Tuple.Create( SnmpGetOperationType.SnmpGet, SnmpDefs.kOID_COPIER_PRINT_PAGE_COUNT ),
                       };

        /// <summary>
        /// One get of the DeskJet total page count, a separate OID from kOID_TOTAL_PAGE_COUNT.
        /// </summary>
        internal static readonly List<Tuple<SnmpGetOperationType, string>> QueryDeskJetPageCountOids = new List<Tuple<SnmpGetOperationType, string>>
                                              {
                                                  Tuple.Create( SnmpGetOperationType.SnmpGet, SnmpDefs.kOID_DESKJET_TOTAL_PAGE_COUNT )
                                              };

		/// <summary>
		/// Four walks over the standard printer alert columns: severity level, group, code and
		/// group index. They are marked SnmpWalk, not SnmpGet, so each one covers a whole column of
		/// alert rows rather than one value.
		/// </summary>
		internal static readonly List<Tuple<SnmpGetOperationType, string>> QueryTrapTableToner = new List<Tuple<SnmpGetOperationType, string>>
		                                                                                    {
		                                                                                        Tuple.Create(SnmpGetOperationType.SnmpWalk, SnmpDefs.kOID_PRTALERT_SEVERITYLEVEL),
		                                                                                        Tuple.Create(SnmpGetOperationType.SnmpWalk, SnmpDefs.kOID_PRTALERT_GROUP),
		                                                                                        Tuple.Create(SnmpGetOperationType.SnmpWalk, SnmpDefs.kOID_PRTALERT_CODE),
		                                                                                        Tuple.Create(SnmpGetOperationType.SnmpWalk, SnmpDefs.kOID_PRTALERT_GROUPINDEX)
		                                                                                    };
        /// <summary>
        /// Has exactly the same four walks in the same order as QueryTrapTableToner, but as a
        /// separate list instance, so either list can be changed without affecting the other.
        /// </summary>
        internal static readonly List<Tuple<SnmpGetOperationType, string>> QueryTrapTableBiStateToner = new List<Tuple<SnmpGetOperationType, string>>
                                                                                    {
                                                                                        Tuple.Create(SnmpGetOperationType.SnmpWalk, SnmpDefs.kOID_PRTALERT_SEVERITYLEVEL),
                                                                                        Tuple.Create(SnmpGetOperationType.SnmpWalk, SnmpDefs.kOID_PRTALERT_GROUP),
                                                                                        Tuple.Create(SnmpGetOperationType.SnmpWalk, SnmpDefs.kOID_PRTALERT_CODE),
                                                                                        Tuple.Create(SnmpGetOperationType.SnmpWalk, SnmpDefs.kOID_PRTALERT_GROUPINDEX)
                                                                                    };

        /// <summary>
        /// The QueryTrapTableToner walks plus a fifth walk over the alert description column, added
        /// last.
        /// </summary>
        internal static readonly List<Tuple<SnmpGetOperationType, string>> Query4550ControlPanelAlertOids = new List<Tuple<SnmpGetOperationType, string>>
                                                                                         {
                                                                                             Tuple.Create(SnmpGetOperationType.SnmpWalk, SnmpDefs.kOID_PRTALERT_SEVERITYLEVEL),
                                                                                             Tuple.Create(SnmpGetOperationType.SnmpWalk, SnmpDefs.kOID_PRTALERT_GROUP),
                                                                                             Tuple.Create(SnmpGetOperationType.SnmpWalk, SnmpDefs.kOID_PRTALERT_CODE),
                                                                                             Tuple.Create(SnmpGetOperationType.SnmpWalk, SnmpDefs.kOID_PRTALERT_GROUPINDEX),
                                                                                             Tuple.Create(SnmpGetOperationType.SnmpWalk, SnmpDefs.kOID_PRTALERT_DESCRIPTION)
                                                                                         };

        /// <summary>
        /// Four walks: severity level, group, code, then description. Unlike
        /// Query4550ControlPanelAlertOids it has no group-index walk.
        /// </summary>
        internal static readonly List<Tuple<SnmpGetOperationType, string>> Query45008500ControlPanelAlertOids = new List<Tuple<SnmpGetOperationType, string>>
                                                                                         {
                                                                                             Tuple.Create(SnmpGetOperationType.SnmpWalk, SnmpDefs.kOID_PRTALERT_SEVERITYLEVEL),
                                                                                             Tuple.Create(SnmpGetOperationType.SnmpWalk, SnmpDefs.kOID_PRTALERT_GROUP),
                                                                                             Tuple.Create(SnmpGetOperationType.SnmpWalk, SnmpDefs.kOID_PRTALERT_CODE),
                                                                                             Tuple.Create(SnmpGetOperationType.SnmpWalk, SnmpDefs.kOID_PRTALERT_DESCRIPTION)
                                                                                         };

        /// <summary>
        /// The same four alert columns as QueryTrapTableToner, but each uses its _CLJ8550 constant
        /// instead of the standard printer alert OID.
        /// </summary>
        internal static readonly List<Tuple<SnmpGetOperationType, string>> Query8550ControlPanelAlertOids = new List<Tuple<SnmpGetOperationType, string>>
                                                                                         {
                                                                                             Tuple.Create(SnmpGetOperationType.SnmpWalk, SnmpDefs.kOID_PRTALERT_SEVERITYLEVEL_CLJ8550),
                                                                                             Tuple.Create(SnmpGetOperationType.SnmpWalk, SnmpDefs.kOID_PRTALERT_GROUP_CLJ8550),
                                                                                             Tuple.Create(SnmpGetOperationType.SnmpWalk, SnmpDefs.kOID_PRTALERT_CODE_CLJ8550),
                                                                                             Tuple.Create(SnmpGetOperationType.SnmpWalk, SnmpDefs.kOID_PRTALERT_GROUPINDEX_CLJ8550)
                                                                                         };

        /// <summary>
        /// A mix of vendor and standard OIDs: the Canon alert severity, the standard alert group,
        /// then the Canon alert description and the Canon alert code.
        /// </summary>
        internal static readonly List<Tuple<SnmpGetOperationType, string>> QueryCanonTrapTableTonerOids = new List<Tuple<SnmpGetOperationType, string>>
                                                                                         {
                                                                                             Tuple.Create(SnmpGetOperationType.SnmpWalk, SnmpDefs.kOID_CANON_MFP_ALERT_SEVERITY),
                                                                                             Tuple.Create(SnmpGetOperationType.SnmpWalk, SnmpDefs.kOID_PRTALERT_GROUP),
                                                                                             Tuple.Create(SnmpGetOperationType.SnmpWalk, SnmpDefs.kOID_CANON_MFP_ALERT_DESCRIP),
                                                                                             Tuple.Create(SnmpGetOperationType.SnmpWalk, SnmpDefs.kOID_CANON_MFP_ALERT_CODE)
                                                                                         };
        /// <summary>
        /// Differs from QueryCanonTrapTableTonerOids only in the third walk, which is the standard
        /// alert code instead of the Canon description, so both the standard and the Canon alert
        /// code are walked.
        /// </summary>
        internal static readonly List<Tuple<SnmpGetOperationType, string>> QueryCanonTrapTableTonerBucket3003Oids = new List<Tuple<SnmpGetOperationType, string>>
                                                                                         {
                                                                                             Tuple.Create(SnmpGetOperationType.SnmpWalk, SnmpDefs.kOID_CANON_MFP_ALERT_SEVERITY),
                                                                                             Tuple.Create(SnmpGetOperationType.SnmpWalk, SnmpDefs.kOID_PRTALERT_GROUP),
                                                                                             Tuple.Create(SnmpGetOperationType.SnmpWalk, SnmpDefs.kOID_PRTALERT_CODE),
                                                                                             Tuple.Create(SnmpGetOperationType.SnmpWalk, SnmpDefs.kOID_CANON_MFP_ALERT_CODE)
                                                                                         };
        /// <summary>
        /// Twelve walks covering Canon and standard alert columns, the Canon status code and the
        /// printer detected-error state. kOID_CANON_MFP_ALERT_SEVERITY is both the first and the
        /// seventh entry, so there are 12 walks for 11 distinct OIDs.
        /// </summary>
        internal static readonly List<Tuple<SnmpGetOperationType, string>> QueryCanonTrapTableWasteTonerBottleOids = new List<Tuple<SnmpGetOperationType, string>>
                                                                                         {
                                                                     Tuple.Create( SnmpGetOperationType.SnmpWalk, SnmpDefs.kOID_CANON_MFP_ALERT_SEVERITY ),
                                                                     Tuple.Create( SnmpGetOperationType.SnmpWalk, SnmpDefs.kOID_PRTALERT_SEVERITYLEVEL ),
                                                                     Tuple.Create( SnmpGetOperationType.SnmpWalk, SnmpDefs.kOID_PRTALERT_TRAININGLEVEL ),
                                                                     Tuple.Create( SnmpGetOperationType.SnmpWalk, SnmpDefs.kOID_CANON_MFP_ALERT_DESCRIP ),
                                                                     Tuple.Create( SnmpGetOperationType.SnmpWalk, SnmpDefs.kOID_CANON_MFP_ALERT_CODE ),
                                                                     Tuple.Create( SnmpGetOperationType.SnmpWalk, SnmpDefs.kOID_CANON_MFP_STATUS_CODE ),
                                                                     Tuple.Create( SnmpGetOperationType.SnmpWalk, SnmpDefs.kOID_CANON_MFP_ALERT_SEVERITY ),
                                                                     Tuple.Create( SnmpGetOperationType.SnmpWalk, SnmpDefs.kOID_CANON_MFP_ALERT_TRAINING ),
                                                                     Tuple.Create( SnmpGetOperationType.SnmpWalk, SnmpDefs.kOID_PRTALERT_GROUP ),
                                                                     Tuple.Create( SnmpGetOperationType.SnmpWalk, SnmpDefs.kOID_PRTALERT_DESCRIPTION ),
                                                                     Tuple.Create( SnmpGetOperationType.SnmpWalk, SnmpDefs.kOID_PRTALERT_CODE ),
                                                                     Tuple.Create( SnmpGetOperationType.SnmpWalk, SnmpDefs.kOID_HR_PRINTER_DETECT_ERROR_STATE ),
                                                                                         };
        /// <summary>
        /// One get of the Canon total1 counter.
        /// </summary>
        internal static readonly List<Tuple<SnmpGetOperationType, string>> QueryCanonEnginePageCountOids = new List<Tuple<SnmpGetOperationType, string>>
                                              {
                                                  Tuple.Create( SnmpGetOperationType.SnmpGet, SnmpDefs.kOID_CANON_TOTAL1_COUNT ),
                                              };

        /// <summary>
        /// One get of the Canon duplex counter.
        /// </summary>
        internal static readonly List<Tuple<SnmpGetOperationType, string>> QueryCanonDuplexPageCountOids = new List<Tuple<SnmpGetOperationType, string>>
                                              {
                                                  Tuple.Create( SnmpGetOperationType.SnmpGet, SnmpDefs.kOID_CANON_DUPLEX_COUNT ),
                                              };

        /// <summary>
        /// Two gets: the Canon black large counter, then the black small counter.
        /// </summary>
        internal static readonly List<Tuple<SnmpGetOperationType, string>> QueryCanonBlackPageCountsOids = new List<Tuple<SnmpGetOperationType, string>>
                       {
                           Tuple.Create( SnmpGetOperationType.SnmpGet, SnmpDefs.kOID_CANON_BLACK_LARGE_COUNT ),
                           Tuple.Create( SnmpGetOperationType.SnmpGet, SnmpDefs.kOID_CANON_BLACK_SMALL_COUNT ),
                       };

        /// <summary>
        /// One get of the Canon copy total1 counter.
        /// </summary>
        internal static readonly List<Tuple<SnmpGetOperationType, string>> QueryCanonCopyTotalOids = new List<Tuple<SnmpGetOperationType, string>>
                                              {
                                                  Tuple.Create( SnmpGetOperationType.SnmpGet, SnmpDefs.kOID_CANON_COPY_TOTAL1_COUNT ),
                                              };

        /// <summary>
        /// One get of the Canon scan total counter.
        /// </summary>
        internal static readonly List<Tuple<SnmpGetOperationType, string>> QueryCanonScanTotalOids = new List<Tuple<SnmpGetOperationType, string>>
                                              {
                                                  Tuple.Create( SnmpGetOperationType.SnmpGet, SnmpDefs.kOID_CANON_SCAN_TOTAL_COUNT ),
                                              };

        /// <summary>
        /// One get of the Canon fax-received total1 counter.
        /// </summary>
        internal static readonly List<Tuple<SnmpGetOperationType, string>> QueryCanonInFaxCountsOids = new List<Tuple<SnmpGetOperationType, string>>
                                              {
                                                  Tuple.Create( SnmpGetOperationType.SnmpGet, SnmpDefs.kOID_CANON_FAX_REC_TOTAL1_COUNT ),
                                              };

        /// <summary>
        /// Two gets: the Canon color large counter, then the color small counter, in the same
        /// large-then-small order as QueryCanonBlackPageCountsOids.
        /// </summary>
        internal static readonly List<Tuple<SnmpGetOperationType, string>> QueryCanonColorPageCountsOids = new List<Tuple<SnmpGetOperationType, string>>
                       {
                           Tuple.Create( SnmpGetOperationType.SnmpGet, SnmpDefs.kOID_CANON_COLOR_LARGE_COUNT ),
                           Tuple.Create( SnmpGetOperationType.SnmpGet, SnmpDefs.kOID_CANON_COLOR_SMALL_COUNT ),
                       };

        #endregion
    }
}
