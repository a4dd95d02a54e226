/*
 * Reads billing data from a printer over SNMP OIDs from SnmpDefs, for four colours that each carry
 * two print heads. Page counts form one print/all/total record, filled from the letter-size
 * simplex counter. Toner data first reads the firmware version and ranks it against the reference
 * parts kDJ4000_FW_VERSION_B, M, F and E. That ranking picks queryPrintHeadConsumption or
 * queryPrintHeadConsumption_NoDivision, or skips head consumption if the version can't be read or
 * parsed. Each colour then fills one TrackedInfo with ink level, part number, cartridge serial
 * number, and per-head status and consumption, and each query is guarded on its own.
 */
using EapNetworkLib;
using MelteRo.Steps.MpsBilling.Core;
using MelteRo.Steps.MpsBilling.Protocols;
using MelteRo.Steps.MpsBilling.Printers.Common;
using System;

namespace MelteRo.Steps.MpsBilling.Printers
{
    public class DeviceBucket_36 : SolvoZo
    {
        /// <summary>
        /// Constructor.
        /// </summary>
        /// <param name="credentials">Device credentials.</param>
        /// <param name="deviceAddress">Device Address.</param>
        public DeviceBucket_36(NetLibDeviceCredentials credentials, DeviceAddress deviceAddress)
            : base(credentials, deviceAddress)
        {
        }


        /// <summary>
        /// Queries the device for all page counts associated with the device.
        /// </summary>
        protected internal override void DoPageCountQueries()
        {
            // Runs only while the flag is false; the flag is set after the record is added, so if
            // the query throws, the flag stays false and the next call starts again with a fresh
            // pile.
            if (!PageCountsQueried)
            {
                // A new pile replaces any earlier one, so a completed run leaves exactly one
                // page-count record.
                PageCountsPile   = new Pile();
                TrackedInfo info = CreatePageCounts(ApplianceDefs.kATTR_PRINT, ApplianceDefs.kATTR_ALL, 
                                                    ApplianceDefs.kATTR_TOTAL);
                // The total print count is filled from the letter-size simplex counter alone; no
                // engine or duplex counter is read here.
                queryLetterSizeEquivalenceCount(info, SnmpDefs.kOID_LETTER_SIMPLEX_COUNT, "kOID_LETTER_SIMPLEX_COUNT");
                PageCountsPile.addElement(info);
                PageCountsQueried = true;
            }
        }

        /// <summary>
        /// Queries the device for the toner information
        /// </summary>
        protected internal override void DoTonerInfoQueries()
        {
            // The whole toner pass runs only while TonerInfosQueried is false.
            if (!TonerInfosQueried)
            {
                // Starts by assuming old firmware and a successful read; firmwareVersion starts
                // empty, so a failed read reaches IsNewFirmwareVersion with an empty string.
                bool useNewFwVersion                  = false;
                bool firmwareVersionQueriedSuccessful = true;
                string firmwareVersion                = "";

                try
                {
                    firmwareVersion = GetFwVersion();
                }
                catch (Exception)
                {
                    // Any exception from the read is swallowed, so ink level, part number, serial
                    // number and head status are still queried.
                    firmwareVersionQueriedSuccessful = false;
                }
                try
                {
                    // An empty or dotless version, or one that ends right after a dot while
                    // earlier parts tie, makes IsNewFirmwareVersion throw. The catch clears the
                    // success flag, so a failed read and an unparseable version both end with no
                    // head consumption queried.
                    useNewFwVersion = IsNewFirmwareVersion(firmwareVersion);
                }
                catch (EapMpsBillingNoDataAddedException)
                {
                    firmwareVersionQueriedSuccessful = false;
                }

                // Records go into this pile only at the end, after all four colours have been
                // queried.
                TonerInfoPile            = new Pile();

                // 1st target printer
                TrackedInfo info01       = CreateTonerInfo(ApplianceDefs.kATTR_BLACK);
                TrackedInfo info02       = CreateTonerInfo(ApplianceDefs.kATTR_CYAN);
                TrackedInfo info03       = CreateTonerInfo(ApplianceDefs.kATTR_MAGENTA);
                TrackedInfo info04       = CreateTonerInfo(ApplianceDefs.kATTR_YELLOW);

                // BLACK
                bool foundValidPrinter01 = false;
                try 
                {
                    // The outer catch ends this colour's remaining queries when an
                    // EapMpsBillingNoDataAddedException escapes an inner step; the other colours
                    // still run.
                    foundValidPrinter01 = true;
                    try
                    {
                        // Black reads supply 3 and print-head agents 5 and 6; cyan uses supply 4
                        // with agents 7 and 8, magenta supply 2 with agents 3 and 4, and yellow
                        // supply 1 with agents 1 and 2. Each call is guarded alone, so one OID
                        // without data doesn't skip the rest.
                        queryInkLevel(info01, SnmpDefs.kOID_AGENT_SUPPLY3_LEVEL, "kOID_AGENT_SUPPLY3_LEVEL");
                    } catch (EapMpsBillingNoDataAddedException)  {}
                    try
                    {
                        queryPartNumber(info01, SnmpDefs.kOID_AGENT_SUPPLY3_PART_NUMBER, ApplianceDefs.kCARTRIDGE_MODEL_NUMBER_ELEMENT, "kOID_AGENT_SUPPLY3_PART_NUMBER");
                    } catch (EapMpsBillingNoDataAddedException)  {}
                    try
                    {
                       queryConsumStatCartSerialNum(info01, SnmpDefs.kOID_AGENT_SUPPLY3_SERIAL_NUMBER, ApplianceDefs.kCARTRIDGE_SERIAL_NUMBER_ELEMENT, "kOID_AGENT_SUPPLY3_SERIAL_NUMBER");
                    } catch (EapMpsBillingNoDataAddedException)  {}
                    try
                    {
                        // The first head's status is stored before the cleaner check below,
                        // because that check looks up this element to overwrite it.
                        queryPrintHeadStatus(info01, SnmpDefs.kOID_PH_AGENT5_TEST_STATUS, ApplianceDefs.kPRINT_HEAD_STATUS_ELEMENT, "kOID_PH_AGENT5_TEST_STATUS");
                    } catch (EapMpsBillingNoDataAddedException)  {}
                    // Only black checks cleaner status. This call has no try of its own, so an
                    // EapMpsBillingNoDataAddedException from it goes to the outer catch and skips
                    // every later black query, including the whole second head.
                    if (queryPrintHeadCleanerStatus(SnmpDefs.kOID_CLEANER_USER_REPORTED_STATUS_BLACK_1,
                                                          SnmpDefs.kTHREE, "kOID_CLEANER_USER_REPORTED_STATUS_BLACK_1"))
                    {
                        TrackedInfo PrintHeadStatus1 = info01.getElement(ApplianceDefs.kPRINT_HEAD_STATUS_ELEMENT);
                        // If no first-head status element is found, the cleaner result is dropped.
                        if (PrintHeadStatus1 != null)
                        {
                            // A reported cleaner state overrides whatever head status was read.
                            PrintHeadStatus1.Value = SnmpDefs.kREPLACE_PH_CLEANER;
                        }
                    }
                    // Firmware ranked new or equal reads consumption with
                    // queryPrintHeadConsumption, and older firmware uses the _NoDivision variant.
                    // If the version was unreadable or unparseable, neither runs and consumption
                    // is not queried for this head.
                    if (useNewFwVersion)
                    {
                        try
                        {
                            queryPrintHeadConsumption(info01, SnmpDefs.kOID_PH_AGENT5_TOTAL_USAGE_COUNT, ApplianceDefs.kPRINT_HEAD_CONSUMPTION_ELEMENT, "kOID_PH_AGENT5_TOTAL_USAGE_COUNT");
                        }
                        catch (EapMpsBillingNoDataAddedException)
                        {
                        }
                    }
                    else
                    {
                        if (firmwareVersionQueriedSuccessful)
                        {
                            try
                            {
                                queryPrintHeadConsumption_NoDivision(info01, SnmpDefs.kOID_PH_AGENT5_TOTAL_USAGE_COUNT,
                                                                  ApplianceDefs.kPRINT_HEAD_CONSUMPTION_ELEMENT, "kOID_PH_AGENT5_TOTAL_USAGE_COUNT");
                            }
                            catch (EapMpsBillingNoDataAddedException)
                            {
                            }
                        }
                    }
                    try
                    {
                        // The second head fills the _2ND_ status and consumption elements of the
                        // same TrackedInfo, so each colour record carries both heads.
                        queryPrintHeadStatus(info01, SnmpDefs.kOID_PH_AGENT6_TEST_STATUS, ApplianceDefs.kPRINT_HEAD_STATUS_2ND_ELEMENT, "kOID_PH_AGENT6_TEST_STATUS");
                    } catch (EapMpsBillingNoDataAddedException)  {}
                    // Same cleaner rule as the first head, using the BLACK_2 OID and the
                    // second-head status element.
                    if (queryPrintHeadCleanerStatus(SnmpDefs.kOID_CLEANER_USER_REPORTED_STATUS_BLACK_2,
                                                          SnmpDefs.kTHREE, "kOID_CLEANER_USER_REPORTED_STATUS_BLACK_2"))
                    {
                        TrackedInfo PrintHeadStatus2 = info01.getElement(ApplianceDefs.kPRINT_HEAD_STATUS_2ND_ELEMENT);
                        if (PrintHeadStatus2 != null)
                        {
                            PrintHeadStatus2.Value = SnmpDefs.kREPLACE_PH_CLEANER;
                        }
                    }
                    if (useNewFwVersion)
                    {
                        try
                        {
                            queryPrintHeadConsumption(info01, SnmpDefs.kOID_PH_AGENT6_TOTAL_USAGE_COUNT, ApplianceDefs.kPRINT_HEAD_CONSUMPTION_2ND_ELEMENT, "kOID_PH_AGENT6_TOTAL_USAGE_COUNT");
                        }
                        catch (EapMpsBillingNoDataAddedException) { }
                    }
                    else
                    {
                        if (firmwareVersionQueriedSuccessful)
                        {
                            try
                            {
                                queryPrintHeadConsumption_NoDivision(info01, SnmpDefs.kOID_PH_AGENT6_TOTAL_USAGE_COUNT,
                                                                   ApplianceDefs.kPRINT_HEAD_CONSUMPTION_2ND_ELEMENT, "kOID_PH_AGENT6_TOTAL_USAGE_COUNT");
                            }
                            catch (EapMpsBillingNoDataAddedException) {}
                        }
                    }
                } catch (EapMpsBillingNoDataAddedException) 
                { }

                // CYAN
                bool foundValidPrinter02 = false;
                try 
                {
                    foundValidPrinter02 = true;
                    try
                    {
                        // Cyan follows the black steps for both heads, without the cleaner checks.
                        queryInkLevel(info02, SnmpDefs.kOID_AGENT_SUPPLY4_LEVEL, "kOID_AGENT_SUPPLY4_LEVEL");
                    } catch (EapMpsBillingNoDataAddedException)  {}
                    try
                    {
                        queryPartNumber(info02, SnmpDefs.kOID_AGENT_SUPPLY4_PART_NUMBER, ApplianceDefs.kCARTRIDGE_MODEL_NUMBER_ELEMENT, "kOID_AGENT_SUPPLY4_PART_NUMBER");
                    } catch (EapMpsBillingNoDataAddedException)  {}
                    try
                    {
                       queryConsumStatCartSerialNum(info02, SnmpDefs.kOID_AGENT_SUPPLY4_SERIAL_NUMBER, ApplianceDefs.kCARTRIDGE_SERIAL_NUMBER_ELEMENT, "kOID_AGENT_SUPPLY4_SERIAL_NUMBER");
                    } catch (EapMpsBillingNoDataAddedException)  {}
                    try
                    {
                        queryPrintHeadStatus(info02, SnmpDefs.kOID_PH_AGENT7_TEST_STATUS, ApplianceDefs.kPRINT_HEAD_STATUS_ELEMENT, "kOID_PH_AGENT7_TEST_STATUS");
                    } catch (EapMpsBillingNoDataAddedException)  {}
                    // Same firmware choice as for black: new or equal firmware, older firmware, or
                    // no consumption query at all.
                    if (useNewFwVersion)
                    {
                        try
                        {
                            queryPrintHeadConsumption(info02, SnmpDefs.kOID_PH_AGENT7_TOTAL_USAGE_COUNT, ApplianceDefs.kPRINT_HEAD_CONSUMPTION_ELEMENT, "kOID_PH_AGENT7_TOTAL_USAGE_COUNT");
                        }
                        catch (EapMpsBillingNoDataAddedException){}
                    }
                    else
                    {
                        if (firmwareVersionQueriedSuccessful)
                        {
                            try
                            {
                                queryPrintHeadConsumption_NoDivision(info02, SnmpDefs.kOID_PH_AGENT7_TOTAL_USAGE_COUNT,
                                                                   ApplianceDefs.kPRINT_HEAD_CONSUMPTION_ELEMENT, "kPRINT_HEAD_CONSUMPTION_ELEMENT");
                            }
                            catch (EapMpsBillingNoDataAddedException) {}
                        }
                    }
                    try
                    {
                        queryPrintHeadStatus(info02, SnmpDefs.kOID_PH_AGENT8_TEST_STATUS, ApplianceDefs.kPRINT_HEAD_STATUS_2ND_ELEMENT, "kOID_PH_AGENT8_TEST_STATUS");
                    } catch (EapMpsBillingNoDataAddedException)  {}
                    if (useNewFwVersion)
                    {
                        try
                        {
                            queryPrintHeadConsumption(info02, SnmpDefs.kOID_PH_AGENT8_TOTAL_USAGE_COUNT, ApplianceDefs.kPRINT_HEAD_CONSUMPTION_2ND_ELEMENT, "kOID_PH_AGENT8_TOTAL_USAGE_COUNT");
                        }
                        catch (EapMpsBillingNoDataAddedException) {}
                    }
                    else
                    {
                        if (firmwareVersionQueriedSuccessful)
                        {
                            try
                            {
                                queryPrintHeadConsumption_NoDivision(info02, SnmpDefs.kOID_PH_AGENT8_TOTAL_USAGE_COUNT,
                                                                   ApplianceDefs.kPRINT_HEAD_CONSUMPTION_2ND_ELEMENT, "kPRINT_HEAD_CONSUMPTION_2ND_ELEMENT");
                            }
                            catch (EapMpsBillingNoDataAddedException) {}
                        }                    
                    }

                } catch (EapMpsBillingNoDataAddedException) 
                { }

                // MAGENTA
                bool foundValidPrinter03 = false;
                try 
                {
                    foundValidPrinter03 = true;
                    try
                    {
                        // Magenta follows the same steps as cyan.
                        queryInkLevel(info03, SnmpDefs.kOID_AGENT_SUPPLY2_LEVEL, "kOID_AGENT_SUPPLY2_LEVEL");
                    } catch (EapMpsBillingNoDataAddedException)  {}
                    try
                    {
                        queryPartNumber(info03, SnmpDefs.kOID_AGENT_SUPPLY2_PART_NUMBER, ApplianceDefs.kCARTRIDGE_MODEL_NUMBER_ELEMENT, "kOID_AGENT_SUPPLY2_PART_NUMBER");
                    } catch (EapMpsBillingNoDataAddedException)  {}
                    try
                    {
                       queryConsumStatCartSerialNum(info03, SnmpDefs.kOID_AGENT_SUPPLY2_SERIAL_NUMBER, ApplianceDefs.kCARTRIDGE_SERIAL_NUMBER_ELEMENT, "kOID_AGENT_SUPPLY2_SERIAL_NUMBER");
                    } catch (EapMpsBillingNoDataAddedException)  {}
                    try
                    {
                        queryPrintHeadStatus(info03, SnmpDefs.kOID_PH_AGENT3_TEST_STATUS, ApplianceDefs.kPRINT_HEAD_STATUS_ELEMENT, "kOID_PH_AGENT3_TEST_STATUS");
                    } catch (EapMpsBillingNoDataAddedException)  {}
                    if (useNewFwVersion)
                    {
                        try
                        {
                            queryPrintHeadConsumption(info03, SnmpDefs.kOID_PH_AGENT3_TOTAL_USAGE_COUNT, ApplianceDefs.kPRINT_HEAD_CONSUMPTION_ELEMENT, "kOID_PH_AGENT3_TOTAL_USAGE_COUNT");
                        }
                        catch (EapMpsBillingNoDataAddedException) {}
                    }
                    else
                    {
                        if (firmwareVersionQueriedSuccessful)
                        {
                            try
                            {
                                queryPrintHeadConsumption_NoDivision(info03, SnmpDefs.kOID_PH_AGENT3_TOTAL_USAGE_COUNT,
                                                                   ApplianceDefs.kPRINT_HEAD_CONSUMPTION_ELEMENT, "kOID_PH_AGENT3_TOTAL_USAGE_COUNT");
                            }
                            catch (EapMpsBillingNoDataAddedException) {}
                        }
                    }
                    try
                    {
                        queryPrintHeadStatus(info03, SnmpDefs.kOID_PH_AGENT4_TEST_STATUS, ApplianceDefs.kPRINT_HEAD_STATUS_2ND_ELEMENT, "kOID_PH_AGENT4_TEST_STATUS");
                    } catch (EapMpsBillingNoDataAddedException)  {}
                    if (useNewFwVersion)
                    {
                        try
                        {
                            queryPrintHeadConsumption(info03, SnmpDefs.kOID_PH_AGENT4_TOTAL_USAGE_COUNT, ApplianceDefs.kPRINT_HEAD_CONSUMPTION_2ND_ELEMENT, "kOID_PH_AGENT4_TOTAL_USAGE_COUNT");
                        }
                        catch (EapMpsBillingNoDataAddedException) {}
                    }
                    else
                    {
                        if (firmwareVersionQueriedSuccessful)
                        {
                            try
                            {
                                queryPrintHeadConsumption_NoDivision(info03, SnmpDefs.kOID_PH_AGENT4_TOTAL_USAGE_COUNT,
                                                                   ApplianceDefs.kPRINT_HEAD_CONSUMPTION_2ND_ELEMENT, "kOID_PH_AGENT4_TOTAL_USAGE_COUNT");
                            }
                            catch (EapMpsBillingNoDataAddedException) {}
                        }
                    }
                } catch (EapMpsBillingNoDataAddedException)  {}

                // YELLOW
                bool foundValidPrinter04 = false;
                try 
                {
                    foundValidPrinter04 = true;
                    try
                    {
                        // Yellow follows the same steps as cyan.
                        queryInkLevel(info04, SnmpDefs.kOID_AGENT_SUPPLY1_LEVEL, "kOID_AGENT_SUPPLY1_LEVEL");
                    } catch (EapMpsBillingNoDataAddedException)  {}
                    try
                    {
                        queryPartNumber(info04, SnmpDefs.kOID_AGENT_SUPPLY1_PART_NUMBER, ApplianceDefs.kCARTRIDGE_MODEL_NUMBER_ELEMENT, "kOID_AGENT_SUPPLY1_PART_NUMBER");
                    } catch (EapMpsBillingNoDataAddedException)  {}
                    try
                    {
                       queryConsumStatCartSerialNum(info04, SnmpDefs.kOID_AGENT_SUPPLY1_SERIAL_NUMBER, ApplianceDefs.kCARTRIDGE_SERIAL_NUMBER_ELEMENT, "kOID_AGENT_SUPPLY1_SERIAL_NUMBER");
                    } catch (EapMpsBillingNoDataAddedException)  {}
                    try
                    {
                        queryPrintHeadStatus(info04, SnmpDefs.kOID_PH_AGENT1_TEST_STATUS, ApplianceDefs.kPRINT_HEAD_STATUS_ELEMENT, "kOID_PH_AGENT1_TEST_STATUS");
                    } catch (EapMpsBillingNoDataAddedException)  {}
                    if (useNewFwVersion)
                    {
                        try
                        {
                            queryPrintHeadConsumption(info04, SnmpDefs.kOID_PH_AGENT1_TOTAL_USAGE_COUNT, ApplianceDefs.kPRINT_HEAD_CONSUMPTION_ELEMENT, "kPRINT_HEAD_CONSUMPTION_ELEMENT");
                        }
                        catch (EapMpsBillingNoDataAddedException) {}
                    }
                    else
                    {
                        if (firmwareVersionQueriedSuccessful)
                        {
                            try
                            {
                                queryPrintHeadConsumption_NoDivision(info04, SnmpDefs.kOID_PH_AGENT1_TOTAL_USAGE_COUNT,
                                                                   ApplianceDefs.kPRINT_HEAD_CONSUMPTION_ELEMENT, "kPRINT_HEAD_CONSUMPTION_ELEMENT");
                            }
                            catch (EapMpsBillingNoDataAddedException) {}
                        }
                    }
                    try
                    {
                        queryPrintHeadStatus(info04, SnmpDefs.kOID_PH_AGENT2_TEST_STATUS, ApplianceDefs.kPRINT_HEAD_STATUS_2ND_ELEMENT, "kOID_PH_AGENT2_TEST_STATUS");
                    } catch (EapMpsBillingNoDataAddedException)  {}
                    if (useNewFwVersion)
                    {
                        try
                        {
                            queryPrintHeadConsumption(info04, SnmpDefs.kOID_PH_AGENT2_TOTAL_USAGE_COUNT, ApplianceDefs.kPRINT_HEAD_CONSUMPTION_2ND_ELEMENT, "kPRINT_HEAD_CONSUMPTION_2ND_ELEMENT");
                        }
                        catch (EapMpsBillingNoDataAddedException) {}
                    }
                    else
                    {
                        if (firmwareVersionQueriedSuccessful)
                        {
                            try
                            {
                                queryPrintHeadConsumption_NoDivision(info04, SnmpDefs.kOID_PH_AGENT2_TOTAL_USAGE_COUNT,
                                                                   ApplianceDefs.kPRINT_HEAD_CONSUMPTION_2ND_ELEMENT, "kPRINT_HEAD_CONSUMPTION_2ND_ELEMENT");
                            }
                            catch (EapMpsBillingNoDataAddedException) {}
                        }
                    }
                } catch (EapMpsBillingNoDataAddedException) 
                { }

                // limit report to sub-units that are installed
                if (foundValidPrinter01) { TonerInfoPile.addElement(info01); }
                // Records are appended in the order black, cyan, magenta, yellow.
                if (foundValidPrinter02) { TonerInfoPile.addElement(info02); }
                if (foundValidPrinter03) { TonerInfoPile.addElement(info03); }
                if (foundValidPrinter04) { TonerInfoPile.addElement(info04); }

                // The pass is marked done even when every query lacked data, so later calls don't
                // repeat the reads. An exception from a query other than
                // EapMpsBillingNoDataAddedException leaves the flag false.
                TonerInfosQueried = true;
            }
        }


        /// <summary>
        /// This method returns true if the firmware version is the same as or newer than the DJ4000 reference firmware version and false if it is older.
        /// </summary>
        /// <remarks>
        /// A part that cannot be parsed as a number is compared as -1.
        /// </remarks>
        /// <param name="myString">String that contains the Firmware Version of the DJ 4000.</param>
        /// <returns>Boolean that indicates if the firmware version is newer of older than the DJ4000.</returns>
        private static bool IsNewFirmwareVersion(string myString)
        {
            int myDotLocation;
            int myInt;
            int index = 0;
            int myStringLenght = myString.Length;

            // Parts are compared in order against B, M, F and E. The first part that differs from
            // its reference decides the result, and a version that ties on every compared part
            // returns true.
            myDotLocation = myString.IndexOf('.');
            if (myDotLocation != -1)
            {
                myInt = GetIntegerValue(new System.Text.StringBuilder(myString.Substring(0, myDotLocation)).ToString());
                if (SnmpDefs.kDJ4000_FW_VERSION_B < myInt) { return true; }
                if (SnmpDefs.kDJ4000_FW_VERSION_B > myInt) { return false; }
            }
            else
            {
                // Any string without a dot, including the empty string, ends here.
                throw new EapMpsBillingNoDataAddedException("src=DeviceBucket_36, method=IsNewFirmwareVersion, message=Firmware version format not supported (First part), value=" + myString);
            }

            // index holds the absolute start of the next part; each step adds the dot's position
            // within the remainder, plus one to step past the dot.
            index = index + myDotLocation + 1;
            System.Text.StringBuilder nextPortion;
            // A dot as the last character leaves nothing to read, so "1." throws the second-part
            // error once the first part ties.
            if (index < myStringLenght)
            {
                // Next portion of the string
                nextPortion = new System.Text.StringBuilder(myString.Substring(index, myStringLenght - index));
                String myString2 = nextPortion.ToString();
                myDotLocation = myString2.IndexOf('.');
                if (myDotLocation != -1)
                {
                    myInt = GetIntegerValue(new System.Text.StringBuilder(myString2.Substring(0, myDotLocation)).ToString());
                    // The second part is compared with kDJ4000_FW_VERSION_M; a tie falls through
                    // to the next part.
                    if (SnmpDefs.kDJ4000_FW_VERSION_M < myInt) { return true; }
                    if (SnmpDefs.kDJ4000_FW_VERSION_M > myInt) { return false; }
                }
            }
            else
            {
                // Reached when the first part ties and the string ends at its dot.
                throw new EapMpsBillingNoDataAddedException("src=DeviceBucket_36, method=IsNewFirmwareVersion, message=Firmware version format not supported (Second part), value=" + myString);
            }

            index = index + myDotLocation + 1;
            if (index < myStringLenght)
            {
                // Next portion of the string
                nextPortion = new System.Text.StringBuilder(myString.Substring(index, myStringLenght - index));
                String myString3 = nextPortion.ToString();
                myDotLocation = myString3.IndexOf('.');
                if (myDotLocation != -1)
                {
                    myInt = GetIntegerValue(new System.Text.StringBuilder(myString3.Substring(0, myDotLocation)).ToString());
                    // The third part is compared with kDJ4000_FW_VERSION_F; a tie falls through.
                    if (SnmpDefs.kDJ4000_FW_VERSION_F < myInt) { return true; }
                    if (SnmpDefs.kDJ4000_FW_VERSION_F > myInt) { return false; }
                }
            }
            else
            {
                // Reached with earlier ties when the third part is empty at the end, e.g. "1.2.3."
                // reaches index 6, which equals the length.
                throw new EapMpsBillingNoDataAddedException("src=DeviceBucket_36, method=IsNewFirmwareVersion, message=Firmware version format not supported (Third part), value=" + myString);
            }

            index = index + myDotLocation + 1;
            if (index < myStringLenght)
            {
                // Next portion of the string
                nextPortion = new System.Text.StringBuilder(myString.Substring(index, myStringLenght - index));
                String myString4 = nextPortion.ToString();
                myDotLocation = myString4.IndexOf('.');
                // A dot after the fourth part means more parts follow; only the text before it is
                // compared, so a fifth part never changes the result.
                if (myDotLocation != -1)
                {
                    myInt = GetIntegerValue(new System.Text.StringBuilder(myString4.Substring(0, myDotLocation)).ToString());
                    if (SnmpDefs.kDJ4000_FW_VERSION_E < myInt) { return true; }
                    if (SnmpDefs.kDJ4000_FW_VERSION_E > myInt) { return false; }
                } else {
                    // it means that myDotLocation == -1, this is possible because there is no 4th number
                    myInt = GetIntegerValue(myString4);
                    // The whole remainder is parsed here, so text such as "7b" fails to parse and
                    // counts as -1 against E.
                    if (SnmpDefs.kDJ4000_FW_VERSION_E < myInt )  { return true; }
                    if (SnmpDefs.kDJ4000_FW_VERSION_E > myInt ) { return false; }
                }
            }
            else
            {
                // Reached when the earlier parts tie and the string ends right after the third
                // part's dot.
                throw new EapMpsBillingNoDataAddedException("src=DeviceBucket_36, method=IsNewFirmwareVersion, message=Firmware version format not supported (Last part), value=" + myString);
            }

            // at the end if versions are the same, this print head supports both.

            return true;
            
        }

        /// <summary>
        /// Wraps int.TryParse, so a part that isn't a whole number in Int32 range, such as "", "4a"
        /// or "99999999999", yields -1 instead of throwing.
        /// </summary>
        private static int GetIntegerValue(string str)
        {
            int result;
            if (!int.TryParse(str, out result))
            {
                result = -1;
            }
            return result;
        }
    }
}
