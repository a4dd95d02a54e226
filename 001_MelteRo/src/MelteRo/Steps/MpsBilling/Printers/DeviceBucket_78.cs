/*
 * Collects page counts and per-color toner and printhead state from one kind of networked printer
 * over SNMP, on top of the SolvoZo base. Each Do*Queries method runs once per instance, guarded by
 * its queried flag, and fills a Pile that replaces the previous one. The toner query first reads
 * status registers to learn which slots are missing, incorrect or failed, out or low. It then
 * walks up to kMAX_COLORS supply slots and printhead slots, names each color bitmask through
 * createColorString, and merges everything reported for the same name into one TrackedInfo.
 * queryRegister turns binary replies into int bitmasks, and PopulateListWithSnmpGetOids lists the
 * OIDs this class reads.
 */
using MelteRo.Steps.MpsBilling.Core;
using MelteRo.Steps.MpsBilling.Printers.Common;
using MelteRo.Steps.MpsBilling.Protocols;
using EapNetworkLib;
using System;
using System.Collections;
using System.Globalization;
using System.Linq;

namespace MelteRo.Steps.MpsBilling.Printers
{
    /// <summary>
    /// Holds no per-instance state of its own; only the static color table and slot count are added
    /// to what SolvoZo provides.
    /// </summary>
    public class DeviceBucket_78 : SolvoZo
    {
        public DeviceBucket_78(NetLibDeviceCredentials credentials, DeviceAddress deviceAddress) : base(credentials, deviceAddress) { }

        /// <summary>
        /// Does its work only while PageCountsQueried is false, so later calls keep the existing
        /// PageCountsPile. Only a single total print counter is collected, and QueryEnginePageCount
        /// fills it.
        /// </summary>
        protected internal override void DoPageCountQueries()
        {
            if (!PageCountsQueried)
            {
                PageCountsPile = new Pile();

                // Note: MPS Billing uses page counts for print alerts. Thus, it is important to get the page count for the device.
                TrackedInfo pageCounter = CreatePageCounts(ApplianceDefs.kATTR_PRINT, ApplianceDefs.kATTR_ALL, ApplianceDefs.kATTR_TOTAL);

                // If this query throws, the method exits before the counter is added and before
                // the flag is set, so the next call starts over with a new pile.
                QueryEnginePageCount(pageCounter);

                PageCountsPile.addElement(pageCounter);

                PageCountsQueried = true;
            }
        }

        // These are the specific OID values we are querying to get toner status:
        private static readonly string[] bucketLevelOidsToQuery = new string[]
        {
            SnmpDefs.HP_RESTRICTED+SnmpDefs.kOID_ENGINE_STATUS2_OJ,
            SnmpDefs.HP_RESTRICTED+SnmpDefs.kOID_CARTRIDGE_MISSING,
            SnmpDefs.HP_RESTRICTED+SnmpDefs.kOID_CARTRIDGE_INCORRECT,
            SnmpDefs.HP_RESTRICTED+SnmpDefs.kOID_CARTRIDGE_FAILED,
            SnmpDefs.HP_RESTRICTED+SnmpDefs.kOID_CARTRIDGE_OUT_OJ,
            SnmpDefs.HP_RESTRICTED+SnmpDefs.kOID_CARTRIDGE_LOW,
        };

        /// <summary>
        /// Maps each single-color bit to its color attribute name. createColorString looks bits up
        /// here, so a set bit that is missing from this table ends the scan of a mask. The table is
        /// static, so every instance reads the same one.
        /// </summary>
        protected internal static Hashtable _colorHash;    // static definitions for color bits
        //this const determines how many oids will be generated with each instance
        protected internal static int kMAX_COLORS = 4; // number of colors supported
        /// <summary>
        /// Fills the color table before the type is first used. Bits 0 to 3 map to cyan, magenta,
        /// yellow and black in that order, which gives four named bits, the same count as
        /// kMAX_COLORS.
        /// </summary>
        static DeviceBucket_78()
        {
            _colorHash = Hashtable.Synchronized(new Hashtable(17));
            _colorHash[SnmpDefs.kINT_BIT_0] = ApplianceDefs.kATTR_CYAN;
            _colorHash[SnmpDefs.kINT_BIT_1] = ApplianceDefs.kATTR_MAGENTA;
            _colorHash[SnmpDefs.kINT_BIT_2] = ApplianceDefs.kATTR_YELLOW;
            _colorHash[SnmpDefs.kINT_BIT_3] = ApplianceDefs.kATTR_BLACK;
        }

        /// <summary>
        /// Runs at most once per instance. It reads the status masks, then per-slot supply color
        /// codes and levels, then per-slot printhead color codes and test status. Next it adds low
        /// and out control panel states, and finally copies the merged entries into TonerInfoPile.
        /// </summary>
        protected internal override void DoTonerInfoQueries()
        {
            if (!TonerInfosQueried)
            {
                TonerInfoPile = new Pile();

                // Keyed by color name, so a supply slot, a printhead and the low or out passes
                // that report the same color all update one TrackedInfo.
                Hashtable colorTableTonerInfos = Hashtable.Synchronized(new Hashtable(6));

                // query the toner information out from the printer
                // builds up and interprets the strings, then makes a TonerInfo for each color present
                int bucketLevelAlerts = 0;
                // bucketLevelAlerts gathers the slots reported missing, incorrect or failed, and
                // those slots are skipped by the supply, low and out passes. bucketMissingAlerts
                // holds the cartridge-out mask and maxLowColorDetected the cartridge-low mask,
                // with one bit per slot.
                int bucketMissingAlerts = 0;
                int maxLowColorDetected = 0;

                // One try covers every status read. If a read throws, the masks read before it
                // keep their values and the rest stay 0. For example, a failure on the low
                // register leaves maxLowColorDetected at 0, so the low pass does nothing.
                try // Top level level - Low, Out, Missing, etc..
                {
                    // Engine status bits decide which detail registers are read. Bits 1, 2 and 3
                    // gate the missing, incorrect and failed registers, and bit 0 gates the out
                    // register.
                    int restrictedAlerts = queryRegister(SnmpDefs.HP_RESTRICTED + SnmpDefs.kOID_ENGINE_STATUS2_OJ, "kOID_ENGINE_STATUS2_OJ");

                    if ((restrictedAlerts & SnmpDefs.kINT_BIT_1) == SnmpDefs.kINT_BIT_1)
                    {
                        // OR-ing merges the three registers, so a slot flagged by any one of them
                        // is excluded from the later per-slot passes.
                        bucketLevelAlerts |= queryRegister(
                            SnmpDefs.HP_RESTRICTED + SnmpDefs.kOID_CARTRIDGE_MISSING, "kOID_CARTRIDGE_MISSING");
                    }
                    if ((restrictedAlerts & SnmpDefs.kINT_BIT_2) == SnmpDefs.kINT_BIT_2)
                    {
                        bucketLevelAlerts |= queryRegister(
                            SnmpDefs.HP_RESTRICTED + SnmpDefs.kOID_CARTRIDGE_INCORRECT, "kOID_CARTRIDGE_INCORRECT");
                    }
                    if ((restrictedAlerts & SnmpDefs.kINT_BIT_3) == SnmpDefs.kINT_BIT_3)
                    {
                        bucketLevelAlerts |= queryRegister(
                            SnmpDefs.HP_RESTRICTED + SnmpDefs.kOID_CARTRIDGE_FAILED, "kOID_CARTRIDGE_FAILED");
                    }
                    if ((restrictedAlerts & SnmpDefs.kINT_BIT_0) == SnmpDefs.kINT_BIT_0)
                    {
                        bucketMissingAlerts = queryRegister(
                            SnmpDefs.HP_RESTRICTED + SnmpDefs.kOID_CARTRIDGE_OUT_OJ, "kOID_CARTRIDGE_OUT_OJ");
                    }

                    // Read unconditionally, unlike the other detail registers.
                    maxLowColorDetected = queryRegister(
                        SnmpDefs.HP_RESTRICTED + SnmpDefs.kOID_CARTRIDGE_LOW, "kOID_CARTRIDGE_LOW");

                }
                catch (Exception)
                {
                    // Tolerable failure: support for this feature is optional
                }

                // only if necessary do we look for individual color cartridges - checking colors state and levels
                int[] colorsSupported = new int[kMAX_COLORS];
                // colorLevel is the 1-based slot number placed inside the OID, and colorFlag is
                // that slot's bit in the alert masks: slot 3 gives colorFlag 4 and fills
                // colorsSupported[2].
                for (var colorLevel = 1; colorLevel <= kMAX_COLORS; colorLevel++)
                {
                    string toner_level = null;
                    var colorFlag = 1 << (colorLevel - 1);
                    // Slots flagged missing, incorrect or failed are not queried at all, so their
                    // colorsSupported entry stays 0.
                    if ((colorFlag & bucketLevelAlerts) != colorFlag)
                    {
                        // An unsupported color OID ends the whole supply loop and leaves later
                        // slots at 0 in colorsSupported. Any other query failure skips only this
                        // slot.
                        try
                        {
                            var theColor = queryRegister(
                                 SnmpDefs.kOID_PREFIX_AGENT_SUPPLYx + colorLevel + SnmpDefs.kOID_POSTFIX_AGENT_SUPPLYx_COLORS,
                                 "kOID_PREFIX_AGENT_SUPPLYx" + colorLevel + "kOID_POSTFIX_AGENT_SUPPLYx_COLORS");

                            // Saved for the low and out passes, which name colors from this array.
                            // A slot never reached here keeps 0, and createColorString turns 0
                            // into null.
                            colorsSupported[colorLevel - 1] = theColor;

                            try
                            {
                                // Record toner levels for each color cartridge present in the device
                                toner_level = QueryIntegerObject(
                                    SnmpDefs.kOID_PREFIX_AGENT_SUPPLYx + colorLevel + SnmpDefs.kOID_POSTFIX_AGENT_SUPPLYx_LEVELS,
                                    "kOID_PREFIX_AGENT_SUPPLYx" + colorLevel + "kOID_POSTFIX_AGENT_SUPPLYx_LEVELS");

                                try
                                {
                                    // "45" stays "45", "100" becomes kALERT_OK, and "101" or "-1"
                                    // become kALERT_UNKNOWN. Non-numeric text also becomes
                                    // kALERT_UNKNOWN through the FormatException catch.
                                    int lvl = Int32.Parse(toner_level, CultureInfo.InvariantCulture);
                                    if (lvl > 100 || lvl < 0)
                                    {
                                        toner_level = SnmpDefs.kALERT_UNKNOWN;
                                    }
                                    else if (lvl == 100)
                                    {
                                        toner_level = SnmpDefs.kALERT_OK;
                                    }
                                }
                                catch (FormatException)
                                {
                                    toner_level = SnmpDefs.kALERT_UNKNOWN;
                                }
                            }
                            catch (EapMpsBillingDeviceQueryUnsupportedOidException up)
                            {
                                // A level OID the device lacks is only logged. toner_level stays
                                // null, and the color entry is still created below, just without a
                                // level.
                                EapLog.EapMpsBillingLog.Debug(String.Format("src=DeviceBucket_78, method=DoTonerInfoQueries, address={0}, " +
                                    "message=Unable to query supply part number, oid={1}, exception={2}", Address,
                                    SnmpDefs.kOID_PREFIX_AGENT_SUPPLYx + colorLevel + SnmpDefs.kOID_POSTFIX_AGENT_SUPPLYx_LEVELS, up.Message));
                                // Some SNMPv1 agents may return a universal NOSUCH_INSTANCE value rather than a specific agent error value.
                            }

                            // The code is decoded after the level read, so a code that decodes to
                            // null discards the level just read and creates no entry.
                            var theColorString = createColorString(theColor);
                            if (theColorString == null)
                            {
                                continue;
                            }
                            TrackedInfo trackedPrinter = null;
                            // Reuses the entry when an earlier slot already reported the same
                            // color name, so both slots' levels land on one TrackedInfo.
                            if (colorTableTonerInfos.ContainsKey(theColorString))
                            {
                                trackedPrinter = (TrackedInfo)colorTableTonerInfos[theColorString];
                            }
                            else
                            {
                                trackedPrinter = CreateTonerInfo(theColorString);
                                colorTableTonerInfos[theColorString] = trackedPrinter;
                            }

                            // Add the toner level information to the element that's accessible from the 'General' tab in Eris.UI
                            if (toner_level != null)
                            {
                                AddTextInfo(trackedPrinter, ApplianceDefs.kTONERLEVEL_ELEMENT, toner_level);
                            }
                        }
                        catch (EapMpsBillingDeviceQueryUnsupportedOidException)
                        {
                            // Looks like this printer does not support the HP toner OIDs.  Stop querying.
                            break;
                        }
                        catch (EapMpsBillingDeviceQueryException)
                        {
                            // Let's try the next color cartridge
                        }
                    }
                }

                // only if necessary do we look for individual printhead states - only need states, not levels
                for (var colorLevel = 1; colorLevel <= kMAX_COLORS; colorLevel++)
                {
                    // Unlike the supply pass, this pass does not skip slots flagged in
                    // bucketLevelAlerts, and its color codes are not saved into colorsSupported.
                    // They affect only this pass's entries.
                    try
                    {   // Also add the status information to the element that's accessible from the 'General' tab in Eris.UI;
                        // Cartridges have either toner level, or printhead status - not both. - so I'll either get a color,
                        // or an undefined OID.
                        string testStatus = null;
                        // An unsupported OID here ends the printhead pass. Other query errors move
                        // on to the next slot.
                        var colorCode = queryRegister(
                            SnmpDefs.kOID_PREFIX_AGENTx + colorLevel + SnmpDefs.kOID_POSTFIX_AGENTx_COLORS,
                            "kOID_PREFIX_AGENTx" + colorLevel + "kOID_POSTFIX_AGENTx_COLORS");

                        var colorString = createColorString(colorCode);
                        if (colorString == null)
                        {
                            continue;
                        }
                        try
                        {
                            testStatus = QueryIntegerObject(
                                SnmpDefs.kOID_PREFIX_AGENTx + colorLevel + SnmpDefs.kOID_POSTFIX_AGENTx_TEST_STATUS,
                                "kOID_PREFIX_AGENTx" + colorLevel + "kOID_POSTFIX_AGENTx_TEST_STATUS");
                        }
                        catch (EapMpsBillingDeviceQueryUnsupportedOidException unsupportedoid)
                        {
                            // A missing test status OID is only logged. The color entry is still
                            // created or reused below, but gets no status text.
                            EapLog.EapMpsBillingLog.Verbose(String.Format("src=DeviceBucket_78, method=DoTonerInfoQueries, address={0}, " +
                                "message=Unable to query print head status, ", Address) +
                                "oid=" + SnmpDefs.kOID_PREFIX_AGENTx + colorLevel + SnmpDefs.kOID_POSTFIX_AGENTx_TEST_STATUS +
                                ", exception=" + unsupportedoid.Message);
                        }

                        // Continue on
                        TrackedInfo trackedPrinter = null;
                        // A printhead whose color matches a supply slot adds its status to that
                        // supply's entry instead of making a new one.
                        if (colorTableTonerInfos.ContainsKey(colorString))
                        {
                            trackedPrinter = (TrackedInfo)colorTableTonerInfos[colorString];
                        }
                        else
                        {
                            trackedPrinter = CreateTonerInfo(colorString);
                            colorTableTonerInfos[colorString] = trackedPrinter;
                        }

                        if (testStatus != null)
                        {
                            AddTextInfo(trackedPrinter, ApplianceDefs.kPRINT_HEAD_STATUS_ELEMENT, testStatus);
                        }

                    }
                    catch (EapMpsBillingDeviceQueryUnsupportedOidException)
                    {
                        // This printer does not support printheads, switch over
                        break;
                    }
                    catch (EapMpsBillingDeviceQueryException)
                    {
                        // query of an OID had an error, like device not there, however try the remaining printheads
                    }
                }

                // Assign controlPanelStates for cartridges/printheads with Low/Out levels however only if needed
                for (int colorBitNo = 0; maxLowColorDetected != 0 && kMAX_COLORS > colorBitNo; colorBitNo++)
                {
                    // The loop condition checks maxLowColorDetected first, so a zero mask runs no
                    // iterations. Example: with low bits 0 and 2 set and no level alerts, the
                    // colors decoded from colorsSupported[0] and colorsSupported[2] get
                    // kALERT_LOW.
                    int colorBit = 1 << colorBitNo;

                    if ((bucketLevelAlerts & colorBit) != colorBit)
                    {
                        // The name comes from the slot's stored supply code, not from the bit
                        // position. A slot whose code is unknown or was never read gets no state.
                        var colorString = createColorString(colorsSupported[colorBitNo]);
                        if (colorString != null && (maxLowColorDetected & colorBit) == colorBit)
                        {
                            TrackedInfo trackedPrinter = null;
                            if (colorTableTonerInfos.ContainsKey(colorString))
                            {
                                trackedPrinter = (TrackedInfo)colorTableTonerInfos[colorString];
                            }
                            else
                            {
                                trackedPrinter = CreateTonerInfo(colorString);
                                colorTableTonerInfos[colorString] = trackedPrinter;
                            }

                            AddTextInfo(trackedPrinter, ApplianceDefs.kTONERCONTROLPANELSTATE_ELEMENT, SnmpDefs.kALERT_LOW);
                        }
                    }
                }

                // Same walk as the low pass, but driven by the cartridge-out mask. A slot set in
                // both masks gets kALERT_LOW and then kALERT_OUT added to
                // kTONERCONTROLPANELSTATE_ELEMENT.
                for (int colorBitNo = 0; bucketMissingAlerts != 0 && kMAX_COLORS > colorBitNo; colorBitNo++)
                {
                    int colorBit = 1 << colorBitNo;
                    if ((bucketLevelAlerts & colorBit) != colorBit)
                    {
                        var colorString = createColorString(colorsSupported[colorBitNo]);
                        if (colorString != null && (bucketMissingAlerts & colorBit) == colorBit)
                        {
                            TrackedInfo trackedPrinter = null;
                            if (colorTableTonerInfos.ContainsKey(colorString))
                            {
                                trackedPrinter = (TrackedInfo)colorTableTonerInfos[colorString];
                            }
                            else
                            {
                                trackedPrinter = CreateTonerInfo(colorString);
                                colorTableTonerInfos[colorString] = trackedPrinter;
                            }

                            AddTextInfo(trackedPrinter, ApplianceDefs.kTONERCONTROLPANELSTATE_ELEMENT, SnmpDefs.kALERT_OUT);
                        }
                    }
                }
                // Hashtable enumeration order is unspecified, so the order of TonerInfoPile does
                // not follow slot order.
                var enumerator = colorTableTonerInfos.Keys.GetEnumerator();
                while (enumerator.MoveNext())
                {
                    var tonerColor = (string)enumerator.Current;
                    TonerInfoPile.addElement((TrackedInfo)colorTableTonerInfos[tonerColor]);
                }

                // Set only after every pass finishes. An exception that escapes earlier leaves it
                // false, so the next call rebuilds TonerInfoPile.
                TonerInfosQueried = true;
            }
        }

        /// <summary>
        /// Scans bits from lowest to highest until the shift overflows to 0 after bit 31. It
        /// returns null for 0 or when the lowest set bit has no name, one name for one known bit,
        /// and two names joined by "And" for two known bits. The pair is ordered by CompareOrdinal
        /// rather than by bit position.
        /// </summary>
        protected internal string createColorString(int colorAsInt)
        {
            // Supplies may combine two colors - combine them into one name
            string[] addColor = new string[2];
            for (var colorBit = 1; colorBit != 0; colorBit <<= 1)
            {
                if ((colorAsInt & colorBit) == colorBit)
                {
                    int colorFlag = colorBit;
                    if (!_colorHash.ContainsKey(colorFlag))
                    {
                        // Names already found below this bit are kept, and all higher bits are
                        // ignored.
                        break; // shouldn't have more colors than we can handle
                    }
                    else if (addColor[0] == null)
                    {
                        addColor[0] = (string)_colorHash[colorFlag];
                    }
                    else
                    {
                        addColor[1] = (string)_colorHash[colorFlag];
                    }
                }
            }
            if (addColor[1] == null)
            {
                return addColor[0];
            }
            else if (String.CompareOrdinal(addColor[0], addColor[1]) > 0)
            {
                return addColor[1] + "And" + addColor[0];
            }
            else
            {
                return addColor[0] + "And" + addColor[1];
            }
        }

        /// <summary>
        /// Reads the OID as a binary object and converts the bytes to an int bitmask with
        /// convertBytesToInt. Query exceptions are not caught here, so each caller's catch decides
        /// whether a failure skips a slot, ends a loop or is ignored.
        /// </summary>
        protected internal int queryRegister(string oid, string debugInfo)
        {
            var bytes = QueryBinaryObject(oid, debugInfo);
            return convertBytesToInt(bytes);
        }

        /// <summary>
        /// Appends the six status OIDs as plain SnmpGet entries, then the RetrieveOids per-slot
        /// sets for kMAX_COLORS cartridges and printheads, then the engine page-count OIDs. It only
        /// appends, so calling it twice repeats every entry.
        /// </summary>
        private void PopulateListWithSnmpGetOids()
        {

            OidsListToQuery.AddRange(bucketLevelOidsToQuery.Select(x => Tuple.Create(SnmpGetOperationType.SnmpGet, x)));

            OidsListToQuery.AddRange(RetrieveOids.TonerInfoForEachCartridgeOids(kMAX_COLORS, false));

            OidsListToQuery.AddRange(RetrieveOids.TonerInfoForEachPrintHeadOids(kMAX_COLORS, false));

            OidsListToQuery.AddRange(RetrieveOids.QueryEnginePageCountOids);
        }

    }
}
