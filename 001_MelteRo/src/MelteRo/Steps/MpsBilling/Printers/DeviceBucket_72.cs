using System;
using System.Collections;
using System.Globalization;
using System.Linq;
using MelteRo.Steps.MpsBilling.Core;
using MelteRo.Steps.MpsBilling.Printers.Common;
using MelteRo.Steps.MpsBilling.Protocols;
using EapNetworkLib;
using static EapNetworkLib.EapLog;

namespace MelteRo.Steps.MpsBilling.Printers
{
    /// <summary>
    /// HP specific printer queries for Consumable Usage Volumes.
    /// </summary>
    public class DeviceBucket_72 : SolvoZo
    {
        private static readonly string[] bucketLevelOidsToQuery = new[]
        {
            SnmpDefs.HP_RESTRICTED + SnmpDefs.kOID_ENGINE_STATUS2_OJ,
            SnmpDefs.HP_RESTRICTED + SnmpDefs.kOID_CARTRIDGE_MISSING,
            SnmpDefs.HP_RESTRICTED + SnmpDefs.kOID_CARTRIDGE_INCORRECT,
            SnmpDefs.HP_RESTRICTED + SnmpDefs.kOID_CARTRIDGE_FAILED,
            SnmpDefs.HP_RESTRICTED + SnmpDefs.kOID_CARTRIDGE_OUT_OJ,
            SnmpDefs.HP_RESTRICTED + SnmpDefs.kOID_CARTRIDGE_LOW
        };

        // base class level stuff
        protected internal static Hashtable _colorHash;
        protected internal static int kMAX_COLORS = 4;

        /// <summary>
        /// Each single colour bit maps to one colour name; bits 0 to 3 are cyan, magenta, yellow
        /// and black.
        /// </summary>
        static DeviceBucket_72()
        {
            // mapping table of color bits to color names
            _colorHash = Hashtable.Synchronized(new Hashtable(17));
            _colorHash[SnmpDefs.kINT_BIT_0] = ApplianceDefs.kATTR_CYAN;
            _colorHash[SnmpDefs.kINT_BIT_1] = ApplianceDefs.kATTR_MAGENTA;
            _colorHash[SnmpDefs.kINT_BIT_2] = ApplianceDefs.kATTR_YELLOW;
            _colorHash[SnmpDefs.kINT_BIT_3] = ApplianceDefs.kATTR_BLACK;
        }

        /// <summary>
        /// Device bucket_72: Collects page count, supply level, and print head status information via SNMP
        /// </summary>
        /// <param name="credentials">Contains community and encoding details used to communicate with the printer.</param>
        /// <param name="deviceAddress">The printer address: ip address or hostname; port number, timeout, and retry count</param>
        public DeviceBucket_72(NetLibDeviceCredentials credentials, DeviceAddress deviceAddress)
            : base(credentials, deviceAddress)
        {
        }

        /// <summary>
        /// Common device queries for getting the page counts.
        /// </summary>
        protected internal override void DoPageCountQueries()
        {
            // Queries run once per instance; later calls reuse the pile filled the first time.
            if (!PageCountsQueried)
            {
                PageCountsPile = new Pile();
                TrackedInfo pageCount = CreatePageCounts(ApplianceDefs.kATTR_PRINT, ApplianceDefs.kATTR_ALL, ApplianceDefs.kATTR_TOTAL);
                queryDeskJetPageCount(pageCount);
                PageCountsPile.addElement(pageCount);

                PageCountsQueried = true;
            }
        }

        /// <summary>
        /// Common device queries for getting the toner level, toner control panel state and print head status information.
        /// </summary>
        protected internal override void DoTonerInfoQueries()
        {
            // Toner queries run once per instance; the flag is set only after the pile is filled.
            if (!TonerInfosQueried)
            {
                TonerInfoPile = new Pile();

                // create the structure to collect results in
                Hashtable aTonerHash = Hashtable.Synchronized(new Hashtable(6));

                // using mapping table above, create strings to represent the colors and kinds of tonerInfo
                int cartridgeRegisterValue = 0;
                int stateCartridgeOut = 0;
                int stateLowTonerWarning = 0;
                // Any failure here leaves the maps at whatever was read so far, and the remaining
                // loops still run with those partial values.
                try
                {
                    // query cartridge slots not supported or not installed bit map
                    int supportedIMS = queryRegister(SnmpDefs.HP_RESTRICTED + SnmpDefs.kOID_ENGINE_STATUS2_OJ, "kOID_ENGINE_STATUS2_OJ");
                    // Each problem map is only read when its support bit is set; unset maps leave
                    // their bits at 0, so those agents are treated as present.
                    if ((supportedIMS & SnmpDefs.kINT_BIT_1) == SnmpDefs.kINT_BIT_1)
                    {
                        cartridgeRegisterValue |= queryRegister(SnmpDefs.HP_RESTRICTED + SnmpDefs.kOID_CARTRIDGE_MISSING, "kOID_CARTRIDGE_MISSING");
                    }
                    if ((supportedIMS & SnmpDefs.kINT_BIT_2) == SnmpDefs.kINT_BIT_2)
                    {
                        cartridgeRegisterValue |= queryRegister(SnmpDefs.HP_RESTRICTED + SnmpDefs.kOID_CARTRIDGE_INCORRECT, "kOID_CARTRIDGE_INCORRECT");
                    }
                    if ((supportedIMS & SnmpDefs.kINT_BIT_3) == SnmpDefs.kINT_BIT_3)
                    {
                        cartridgeRegisterValue |= queryRegister(SnmpDefs.HP_RESTRICTED + SnmpDefs.kOID_CARTRIDGE_FAILED, "kOID_CARTRIDGE_FAILED");
                    }

                    // query cartridge out bit map
                    if ((supportedIMS & SnmpDefs.kINT_BIT_0) == SnmpDefs.kINT_BIT_0)
                    {
                        stateCartridgeOut |= queryRegister(SnmpDefs.HP_RESTRICTED + SnmpDefs.kOID_CARTRIDGE_OUT_OJ, "kOID_CARTRIDGE_OUT_OJ");
                    }

                    // query low toner warning state
                    stateLowTonerWarning |= queryRegister(SnmpDefs.HP_RESTRICTED + SnmpDefs.kOID_CARTRIDGE_LOW, "kOID_CARTRIDGE_LOW");
                }
                catch (Exception)
                {
                }

                // handle toner agents
                int[] aAgentColors = new int[kMAX_COLORS];
                for (int agent = 1; agent <= kMAX_COLORS; agent++)
                {
                    string levelType = null; // page counts or typical life remain
                    // Agent 1 tests bit 0, agent 4 tests bit 3 (value 8).
                    int skipRest = 1 << (agent - 1);
                    // Agents whose bit is set in the missing, incorrect or failed map are not
                    // queried here; bit 0 is agent 1, bit 3 is agent 4.
                    if ((skipRest & cartridgeRegisterValue) != skipRest)
                    {
                        try
                        {
                            int agentInt = queryRegister(SnmpDefs.kOID_PREFIX_AGENT_SUPPLYx + agent.ToString() + SnmpDefs.kOID_POSTFIX_AGENT_SUPPLYx_COLORS, "kOID_PREFIX_AGENT_SUPPLYx" + agent.ToString() + "kOID_POSTFIX_AGENT_SUPPLYx_COLORS");
                            aAgentColors[agent - 1] = agentInt; // save this away for the other queries dependent on which agent this is
                            try
                            {
                                levelType = QueryIntegerObject(SnmpDefs.kOID_PREFIX_AGENT_SUPPLYx + agent.ToString() + SnmpDefs.kOID_POSTFIX_AGENT_SUPPLYx_LEVELS, "kOID_PREFIX_AGENT_SUPPLYx" + agent.ToString() + "kOID_POSTFIX_AGENT_SUPPLYx_LEVELS");

                                // Interpret a supply level reading of 100 as OK, 
                                // and convert levels (other than exactly 100) greater than 100 to "unknown"
                                try
                                {
                                    int levelTypeAsInt = int.Parse(levelType, CultureInfo.InvariantCulture);

                                    // Readings above 100 or below 0 become unknown; exactly 100
                                    // becomes OK; 0 through 99 are kept as the numeric text.
                                    if (levelTypeAsInt > 100 || levelTypeAsInt < 0)
                                    {
                                        levelType = SnmpDefs.kALERT_UNKNOWN;
                                    }
                                    else if (levelTypeAsInt == 100)
                                    {
                                        levelType = SnmpDefs.kALERT_OK;
                                    }
                                }
                                catch (FormatException)
                                {
                                    // value is not an integer
                                    levelType = SnmpDefs.kALERT_UNKNOWN;
                                }
                            }
                            catch (EapMpsBillingDeviceQueryUnsupportedOidException ee)
                            {
                                EapMpsBillingLog.Debug(string.Format("src=DeviceBucket_72, method=DoTonerInfoQueries, address={0}, message=Unable to query supply part number, oid={1}, exception={2}", Address, SnmpDefs.kOID_PREFIX_AGENT_SUPPLYx + agent.ToString() + SnmpDefs.kOID_POSTFIX_AGENT_SUPPLYx_LEVELS, ee.Message));
                                // can't record life remaining for this agent, do not throw exception
                            }

                            // convert collection of color bits into a string
                            string colorAsString = createColorString(agentInt);
                            if (colorAsString == null)
                            {
                                continue;
                            }

                            // find or create the elements for this color
                            TrackedInfo colorElements;
                            if (aTonerHash.ContainsKey(colorAsString))
                            {
                                colorElements = (TrackedInfo)aTonerHash[colorAsString];
                            }
                            else
                            {
                                colorElements = CreateTonerInfo(colorAsString);
                                aTonerHash[colorAsString] = colorElements;
                            }

                            // Adding tonerlevel element;
                            if (levelType != null)
                            {
                                AddTextInfo(colorElements, ApplianceDefs.kTONERLEVEL_ELEMENT, levelType);
                            }
                        }
                        catch (EapMpsBillingDeviceQueryUnsupportedOidException)
                        {
                            // An unsupported supply OID means no further agents exist, so the loop
                            // stops rather than trying the rest.
                            break; // no more agentx's to query
                        }
                        catch (EapMpsBillingDeviceQueryException)
                        {
                        }
                    }
                }

                // gather information from the toner agents not able to be queried because cartridge is missing, incorrect.
                for (int agent = 1; agent <= kMAX_COLORS; agent++)
                {
                    try
                    {
                        string printHeadStatus = null; // result of print head status query
                        int agentInt = queryRegister(SnmpDefs.kOID_PREFIX_AGENTx + agent.ToString() + SnmpDefs.kOID_POSTFIX_AGENTx_COLORS, "kOID_PREFIX_AGENTx" + agent.ToString() + "kOID_POSTFIX_AGENTx_COLORS");
                        string colorAsString = createColorString(agentInt);
                        if (colorAsString == null)
                        {
                            continue;
                        }

                        try
                        {
                            printHeadStatus = QueryIntegerObject(SnmpDefs.kOID_PREFIX_AGENTx + agent.ToString() + SnmpDefs.kOID_POSTFIX_AGENTx_TEST_STATUS, "kOID_PREFIX_AGENTx" + agent.ToString() + "kOID_POSTFIX_AGENTx_TEST_STATUS");
                        }
                        catch (EapMpsBillingDeviceQueryUnsupportedOidException ee)
                        {
                            EapMpsBillingLog.Verbose(string.Format("src=DeviceBucket_72, method=DoTonerInfoQueries, address={0}, message=Unable to query print head status, ", Address) + "oid=" + SnmpDefs.kOID_PREFIX_AGENTx + agent.ToString() + SnmpDefs.kOID_POSTFIX_AGENTx_TEST_STATUS + ", exception=" + ee.Message);
                            // print head may only support types 1,2,4,8,15,32 on some printers
                            // don't stop, skip to the next AgentX
                        }

                        // find or create the elements for this color
                        TrackedInfo colorElements;
                        if (aTonerHash.ContainsKey(colorAsString))
                        {
                            colorElements = (TrackedInfo)aTonerHash[colorAsString];
                        }
                        else
                        {
                            colorElements = CreateTonerInfo(colorAsString);
                            aTonerHash[colorAsString] = colorElements;
                        }

                        if (printHeadStatus != null) AddTextInfo(colorElements, ApplianceDefs.kPRINT_HEAD_STATUS_ELEMENT, printHeadStatus);
                    }
                    catch (EapMpsBillingDeviceQueryUnsupportedOidException)
                    {
                        // An unsupported agent OID ends this scan; later agents are not queried.
                        break; // no more agentx's to query
                    }
                    catch (EapMpsBillingDeviceQueryException)
                    {
                    }
                } // end for agent

                //  gather toner control panel state and print head state info on remaining cartridges
                for (int mask = 0; stateLowTonerWarning != 0 && kMAX_COLORS > mask; mask++)
                {
                    int bitValue = 1<<mask;
                    if ((cartridgeRegisterValue & bitValue) != bitValue)
                    {
                        // Uses the agent colour saved by the first loop; an agent that was skipped
                        // or failed there still holds 0, which has no colour name, so it is
                        // skipped here.
                        string colorAsString = createColorString(aAgentColors[mask]);

                        if ((stateLowTonerWarning & bitValue) == bitValue && colorAsString != null)
                        {
                            // toner level below threshold
                            TrackedInfo colorElements = null;
                            if (aTonerHash.ContainsKey(colorAsString))
                            {
                                colorElements = (TrackedInfo)aTonerHash[colorAsString];
                            }
                            else
                            {
                                colorElements = CreateTonerInfo(colorAsString);
                                aTonerHash[colorAsString] = colorElements;
                            }
                            AddTextInfo(colorElements, ApplianceDefs.kTONERCONTROLPANELSTATE_ELEMENT, SnmpDefs.kALERT_LOW);
                        }
                    }
                }

                // Runs after the low loop, so an agent that is both low and out gets both control
                // panel states added, low first.
                for (int mask = 0; stateCartridgeOut != 0 && kMAX_COLORS > mask; mask++)
                {
                    int bitValue = 1<<mask;
                    if ((cartridgeRegisterValue & bitValue) != bitValue)
                    {
                        string colorAsString = createColorString(aAgentColors[mask]);

                        if ((stateCartridgeOut & bitValue) == bitValue && colorAsString != null)
                        {
                            // cartridge is out
                            TrackedInfo colorElements = null;
                            if (aTonerHash.ContainsKey(colorAsString))
                            {
                                colorElements = (TrackedInfo)aTonerHash[colorAsString];
                            }
                            else
                            {
                                colorElements = CreateTonerInfo(colorAsString);
                                aTonerHash[colorAsString] = colorElements;
                            }
                            AddTextInfo(colorElements, ApplianceDefs.kTONERCONTROLPANELSTATE_ELEMENT, SnmpDefs.kALERT_OUT);
                        }
                    }
                }

                // potentially add multiple tonerInfos
                IEnumerator eTonerKeys = aTonerHash.Keys.GetEnumerator();
                // Hashtable key order is not defined, so toner entries are added to the pile in no
                // fixed colour order.
                while (eTonerKeys.MoveNext())
                {
                    string oneColor = (string)eTonerKeys.Current;
                    TonerInfoPile.addElement((TrackedInfo)aTonerHash[oneColor]);
                }

                TonerInfosQueried = true;
            } // end if not queried already
        }

        // produces a string of 1 or 2 colors from a binary OR of those colors
        protected internal string createColorString(int colorAsInt)
        {
            // Holds at most two names; a third mapped bit overwrites the second slot, so only the
            // lowest set bit and the highest mapped set bit before the stop are kept.
            string[] aString = new string[2];
            // Walks every bit from 1 upward by doubling; after the sign bit the sum overflows to 0
            // and ends the loop. The first set bit with no colour name stops the scan, so only
            // bits below it are turned into names.
            for (int mask = 1; mask != 0; mask += mask)
            {
                if ((colorAsInt & mask) == mask)
                {
                    int bitValue = mask;
                    // convert scanned value to a color string
                    if (!_colorHash.ContainsKey(bitValue)) break;
                    if (aString[0] == null)
                    {
                        aString[0] = (string)_colorHash[bitValue];
                    }
                    else
                    {
                        aString[1] = (string)_colorHash[bitValue];
                    }
                }
            }

            // decide on which color comes first.
            if (aString[1] == null) return aString[0];

            // When two colours are named, the ordinally smaller name always comes first, so bits
            // read in either order give one key, e.g. cyan|magenta and magenta|cyan map to the
            // same entry.
            return 0 < string.CompareOrdinal(aString[0], aString[1])
                       ? aString[1] + "And" + aString[0]
                       : aString[0] + "And" + aString[1];
        }

        /// <summary>
        /// Reads the OID as raw bytes and converts them to a bit map, because the register is an
        /// unsigned 4-byte value.
        /// </summary>
        protected internal int queryRegister(string oid, string debugInfo)
        {
            // TYPE: variable binding
            // sbyte(Integer can't handle this type (of 4 bytes) because it is unsigned!)
            sbyte[] register = QueryBinaryObject(oid, debugInfo);

            return convertBytesToInt(register);
        }

        /// <summary>
        /// Lists the same OIDs the queries above use, with kMAX_COLORS agents for both the supply
        /// and print head tables.
        /// </summary>
        private void PopulateListWithSnmpGetOids()
        {
            OidsListToQuery.AddRange(bucketLevelOidsToQuery.Select(x => Tuple.Create(SnmpGetOperationType.SnmpGet, x)));
            OidsListToQuery.AddRange(RetrieveOids.TonerInfoForEachCartridgeOids(kMAX_COLORS, false));
            OidsListToQuery.AddRange(RetrieveOids.TonerInfoForEachPrintHeadOids(kMAX_COLORS, false));
            OidsListToQuery.AddRange(RetrieveOids.QueryDeskJetPageCountOids);
        }
    }
}
