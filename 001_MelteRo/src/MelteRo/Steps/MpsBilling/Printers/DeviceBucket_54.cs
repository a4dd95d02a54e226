/*
 * Reads billing data from a printer with four ink supplies and two printheads per supply, and
 * fills the page-count and toner piles inherited from SolvoZo. Each Do method checks a queried
 * flag and returns at once if it is set. Otherwise it replaces the pile with a new one, fills one
 * TrackedInfo per item through the SNMP query helpers, adds the records to the pile, and sets the
 * flag last. A query that throws EapMpsBillingNoDataAddedException is swallowed so the queries
 * after it still run. Any other exception leaves the flag false, so a later call starts again with
 * a fresh pile.
 */
using MelteRo.Steps.MpsBilling.Protocols;
using MelteRo.Steps.MpsBilling.Core;
using MelteRo.Steps.MpsBilling.Printers.Common;
using Newtonsoft.Json;

namespace MelteRo.Steps.MpsBilling.Printers
{
    /// <summary>
    /// Printer template with four ink supplies and two printheads per supply.
    /// </summary>
    /// <seealso cref="MelteRo.Steps.MpsBilling.Printers.SolvoZo" />
    public class DeviceBucket_54 : SolvoZo
    {
        /// <summary>
        /// Passes the credentials and device address straight to SolvoZo; this class adds no state
        /// of its own, only the two query overrides.
        /// </summary>
        public DeviceBucket_54(EapNetworkLib.NetLibDeviceCredentials credentials, EapNetworkLib.DeviceAddress deviceAddress) : base(credentials, deviceAddress){
        }

        /// <summary>
        /// Gets the page count.
        /// </summary>
        /// <remarks>
        ///  The result is returned in "this" object, i.e. within member "PageCountsPile".
        /// </remarks>
        protected internal override void DoPageCountQueries()
        {
            // Makes the method idempotent: once counts have been read, further calls keep the
            // existing PageCountsPile and do not query the device again.
            if (PageCountsQueried) return;
            // A new pile replaces any earlier one, so counts left over from an earlier failed
            // attempt are dropped before the query runs.
            PageCountsPile = new Pile();
            // One page-count record tagged print, all, total; it is the only entry this model puts
            // in the pile.
            var aTrackedInfo = CreatePageCounts(ApplianceDefs.kATTR_PRINT,
                ApplianceDefs.kATTR_ALL,
                ApplianceDefs.kATTR_TOTAL);
            // The total comes from the letter-size simplex equivalence counter. Unlike the toner
            // queries, a NoDataAdded exception here is not caught, so it propagates and leaves
            // PageCountsQueried false.
            queryLetterSizeEquivalenceCount(aTrackedInfo, SnmpDefs.kOID_LETTER_SIMPLEX_COUNT, "kOID_LETTER_SIMPLEX_COUNT");
            PageCountsPile.addElement(aTrackedInfo);
            PageCountsQueried = true;
        }
        /// <summary>
        /// Gets the toner information.
        /// </summary>
        /// <remarks>
        ///  The list of toner information is returned in "this" object, i.e. within member "TonerInfoPile" of <see cref="SolvoZo"/>.
        /// </remarks>
        protected internal override void DoTonerInfoQueries()
        {
            // Same run-once guard as the page counts, keyed on TonerInfosQueried.
            if (TonerInfosQueried) return;
            TonerInfoPile = new Pile();                                                            // Reset the TrackedInfo items.
            // Supply indexes do not follow the color order. Black reads supply 3 with printhead
            // agents 5 and 6, cyan supply 4 with agents 7 and 8, magenta supply 2 with agents 3
            // and 4, and yellow supply 1 with agents 1 and 2.
            TrackedInfo aBlackPrintCartridgeInfo = CreateTonerInfo(ApplianceDefs.kATTR_BLACK);        // create black cartridge object
            TrackedInfo aColorPrintCartridgeInfo = CreateTonerInfo(ApplianceDefs.kATTR_CYAN);         // create cyan cartridge object
            TrackedInfo aMagentaPrintCartridgeInfo = CreateTonerInfo(ApplianceDefs.kATTR_MAGENTA);      // create magenta cartridge object
            TrackedInfo aYellowPrintCartridgeInfo = CreateTonerInfo(ApplianceDefs.kATTR_YELLOW);       // create yellow cartridge object
            // Each color has its own flag, which decides at the end whether that color's
            // TrackedInfo goes into the pile.
            bool blackPensValid = false;
            try
            {
                // The flag is set before any query runs, so the black record is added even if
                // every query below yields no data; a true flag does not mean a value was read.
                blackPensValid = true;
                // Each query is wrapped on its own, so a missing value such as an absent serial
                // number does not stop the queries after it.
                try
                {
                    // Ink level of the black supply, read from supply 3.
                    queryInkLevel(aBlackPrintCartridgeInfo, SnmpDefs.kOID_AGENT_SUPPLY3_LEVEL, "kOID_AGENT_SUPPLY3_LEVEL");
                }
                catch (EapMpsBillingNoDataAddedException)
                {
                    //continue
                }
                try
                {
                    // Part number and serial number go into the cartridge model and serial
                    // elements of the same record.
                    queryPartNumber(aBlackPrintCartridgeInfo, SnmpDefs.kOID_AGENT_SUPPLY3_PART_NUMBER, ApplianceDefs.kCARTRIDGE_MODEL_NUMBER_ELEMENT, "kOID_AGENT_SUPPLY3_PART_NUMBER");
                }
                catch (EapMpsBillingNoDataAddedException)
                {
                    //continue
                }
                try
                {
                    queryConsumStatCartSerialNum(aBlackPrintCartridgeInfo, SnmpDefs.kOID_AGENT_SUPPLY3_SERIAL_NUMBER, ApplianceDefs.kCARTRIDGE_SERIAL_NUMBER_ELEMENT, "kOID_AGENT_SUPPLY3_SERIAL_NUMBER");
                }
                catch (EapMpsBillingNoDataAddedException)
                {
                    //continue
                }
                try
                {
                    // First printhead: its test status goes into the primary status element, and
                    // its usage count below goes into the primary consumption element.
                    queryPrintHeadStatus(aBlackPrintCartridgeInfo, SnmpDefs.kOID_PH_AGENT5_TEST_STATUS, ApplianceDefs.kPRINT_HEAD_STATUS_ELEMENT, "kOID_PH_AGENT5_TEST_STATUS");
                }
                catch (EapMpsBillingNoDataAddedException)
                {
                    //continue
                }
                // Runs after the status query so that a status element can exist to overwrite.
                // When the cleaner check, given the OID and kTHREE, returns true, the first head's
                // status value becomes kREPLACE_PH_CLEANER. This call is not wrapped, so a
                // NoDataAdded exception from it reaches the outer catch and skips the remaining
                // black queries.
                if (queryPrintHeadCleanerStatus(SnmpDefs.kOID_CLEANER_USER_REPORTED_STATUS_BLACK_1, SnmpDefs.kTHREE, "kOID_CLEANER_USER_REPORTED_STATUS_BLACK_1"))
                {
                    var status = aBlackPrintCartridgeInfo.getElement(ApplianceDefs.kPRINT_HEAD_STATUS_ELEMENT);
                    // If the status query added no element, there is nothing to overwrite and the
                    // cleaner result is dropped.
                    if (status != null)
                    {
                        status.Value = SnmpDefs.kREPLACE_PH_CLEANER;
                    }
                }

                try
                {
                    // Usage count of the first black head, stored under the primary consumption
                    // element.
                    queryPrintHeadConsumption(aBlackPrintCartridgeInfo, SnmpDefs.kOID_PH_AGENT5_TOTAL_USAGE_COUNT, ApplianceDefs.kPRINT_HEAD_CONSUMPTION_ELEMENT, "kPRINT_HEAD_CONSUMPTION_ELEMENT");
                }
                catch (EapMpsBillingNoDataAddedException)
                {
                    //continue
                }
                try
                {
                    // The second printhead uses the _2ND_ elements, so both heads of one supply
                    // sit side by side in the same TrackedInfo.
                    queryPrintHeadStatus(aBlackPrintCartridgeInfo, SnmpDefs.kOID_PH_AGENT6_TEST_STATUS, ApplianceDefs.kPRINT_HEAD_STATUS_2ND_ELEMENT, "kOID_PH_AGENT6_TEST_STATUS");
                }
                catch (EapMpsBillingNoDataAddedException)
                {
                    //continue
                }
                // Same cleaner override for the second black head, applied to the second status
                // element; only the black supply has these cleaner checks.
                if (queryPrintHeadCleanerStatus(SnmpDefs.kOID_CLEANER_USER_REPORTED_STATUS_BLACK_2, SnmpDefs.kTHREE, "kOID_CLEANER_USER_REPORTED_STATUS_BLACK_2"))
                {
                    var status = aBlackPrintCartridgeInfo.getElement(ApplianceDefs.kPRINT_HEAD_STATUS_2ND_ELEMENT);
                    if (status != null)
                    {
                        status.Value = SnmpDefs.kREPLACE_PH_CLEANER;
                    }
                }

                try
                {
                    // Usage count of the second black head, stored in the second consumption
                    // element.
                    queryPrintHeadConsumption(aBlackPrintCartridgeInfo, SnmpDefs.kOID_PH_AGENT6_TOTAL_USAGE_COUNT, ApplianceDefs.kPRINT_HEAD_CONSUMPTION_2ND_ELEMENT, "kOID_PH_AGENT6_TOTAL_USAGE_COUNT");
                }
                catch (EapMpsBillingNoDataAddedException)
                {
                    //continue
                }
            }
            catch (EapMpsBillingNoDataAddedException)
            {
                //continue
            }
            // Cyan follows the black pattern with supply 4 and agents 7 and 8, but has no cleaner
            // override.
            bool cyanPensValid = false;
            try
            {
                cyanPensValid = true;
                try
                {
                    queryInkLevel(aColorPrintCartridgeInfo, SnmpDefs.kOID_AGENT_SUPPLY4_LEVEL, "kOID_AGENT_SUPPLY4_LEVEL");
                }
                catch (EapMpsBillingNoDataAddedException)
                {
                    //continue
                }
                try
                {
                    queryPartNumber(aColorPrintCartridgeInfo, SnmpDefs.kOID_AGENT_SUPPLY4_PART_NUMBER, ApplianceDefs.kCARTRIDGE_MODEL_NUMBER_ELEMENT, "kOID_AGENT_SUPPLY4_PART_NUMBER");
                }
                catch (EapMpsBillingNoDataAddedException)
                {
                    //continue
                }
                try
                {
                    queryConsumStatCartSerialNum(aColorPrintCartridgeInfo, SnmpDefs.kOID_AGENT_SUPPLY4_SERIAL_NUMBER, ApplianceDefs.kCARTRIDGE_SERIAL_NUMBER_ELEMENT, "kOID_AGENT_SUPPLY4_SERIAL_NUMBER");
                }
                catch (EapMpsBillingNoDataAddedException)
                {
                    //continue
                }
                try
                {
                    queryPrintHeadStatus(aColorPrintCartridgeInfo, SnmpDefs.kOID_PH_AGENT7_TEST_STATUS, ApplianceDefs.kPRINT_HEAD_STATUS_ELEMENT, "kOID_PH_AGENT7_TEST_STATUS");
                }
                catch (EapMpsBillingNoDataAddedException)
                {
                    //continue
                }
                try
                {
                    queryPrintHeadConsumption(aColorPrintCartridgeInfo, SnmpDefs.kOID_PH_AGENT7_TOTAL_USAGE_COUNT, ApplianceDefs.kPRINT_HEAD_CONSUMPTION_ELEMENT, "kOID_PH_AGENT7_TOTAL_USAGE_COUNT");
                }
                catch (EapMpsBillingNoDataAddedException)
                {
                    //continue
                }
                try
                {
                    queryPrintHeadStatus(aColorPrintCartridgeInfo, SnmpDefs.kOID_PH_AGENT8_TEST_STATUS, ApplianceDefs.kPRINT_HEAD_STATUS_2ND_ELEMENT, "kOID_PH_AGENT8_TEST_STATUS");
                }
                catch (EapMpsBillingNoDataAddedException)
                {
                    //continue
                }
                try
                {
                    queryPrintHeadConsumption(aColorPrintCartridgeInfo, SnmpDefs.kOID_PH_AGENT8_TOTAL_USAGE_COUNT, ApplianceDefs.kPRINT_HEAD_CONSUMPTION_2ND_ELEMENT, "kOID_PH_AGENT8_TOTAL_USAGE_COUNT");
                }
                catch (EapMpsBillingNoDataAddedException)
                {
                    //continue
                }
            }
            catch (EapMpsBillingNoDataAddedException)
            {
                //continue
            }
            // Magenta: supply 2, with printhead agents 3 and 4.
            bool magentaPensValid = false;
            try
            {
                magentaPensValid = true;
                try
                {
                    queryInkLevel(aMagentaPrintCartridgeInfo, SnmpDefs.kOID_AGENT_SUPPLY2_LEVEL, "kOID_AGENT_SUPPLY2_LEVEL");
                }
                catch (EapMpsBillingNoDataAddedException)
                {
                    //continue
                }
                try
                {
                    queryPartNumber(aMagentaPrintCartridgeInfo, SnmpDefs.kOID_AGENT_SUPPLY2_PART_NUMBER, ApplianceDefs.kCARTRIDGE_MODEL_NUMBER_ELEMENT, "kOID_AGENT_SUPPLY2_PART_NUMBER");
                }
                catch (EapMpsBillingNoDataAddedException)
                {
                    //continue
                }
                try
                {
                    queryConsumStatCartSerialNum(aMagentaPrintCartridgeInfo, SnmpDefs.kOID_AGENT_SUPPLY2_SERIAL_NUMBER, ApplianceDefs.kCARTRIDGE_SERIAL_NUMBER_ELEMENT, "kOID_AGENT_SUPPLY2_SERIAL_NUMBER");
                }
                catch (EapMpsBillingNoDataAddedException)
                {
                    //continue
                }
                try
                {
                    queryPrintHeadStatus(aMagentaPrintCartridgeInfo, SnmpDefs.kOID_PH_AGENT3_TEST_STATUS, ApplianceDefs.kPRINT_HEAD_STATUS_ELEMENT, "kOID_PH_AGENT3_TEST_STATUS");
                }
                catch (EapMpsBillingNoDataAddedException)
                {
                    //continue
                }
                try
                {
                    queryPrintHeadConsumption(aMagentaPrintCartridgeInfo, SnmpDefs.kOID_PH_AGENT3_TOTAL_USAGE_COUNT, ApplianceDefs.kPRINT_HEAD_CONSUMPTION_ELEMENT, "kOID_PH_AGENT3_TOTAL_USAGE_COUNT");
                }
                catch (EapMpsBillingNoDataAddedException)
                {
                    //continue
                }
                try
                {
                    queryPrintHeadStatus(aMagentaPrintCartridgeInfo, SnmpDefs.kOID_PH_AGENT4_TEST_STATUS, ApplianceDefs.kPRINT_HEAD_STATUS_2ND_ELEMENT, "kOID_PH_AGENT4_TEST_STATUS");
                }
                catch (EapMpsBillingNoDataAddedException)
                {
                    //continue
                }
                try
                {
                    queryPrintHeadConsumption(aMagentaPrintCartridgeInfo, SnmpDefs.kOID_PH_AGENT4_TOTAL_USAGE_COUNT, ApplianceDefs.kPRINT_HEAD_CONSUMPTION_2ND_ELEMENT, "kOID_PH_AGENT4_TOTAL_USAGE_COUNT");
                }
                catch (EapMpsBillingNoDataAddedException)
                {
                    //continue
                }
            }
            catch (EapMpsBillingNoDataAddedException)
            {
                //continue
            }
            // Yellow: supply 1, with printhead agents 1 and 2.
            bool yellowPensValid = false;
            try
            {
                yellowPensValid = true;
                try
                {
                    queryInkLevel(aYellowPrintCartridgeInfo, SnmpDefs.kOID_AGENT_SUPPLY1_LEVEL, "kOID_AGENT_SUPPLY1_LEVEL");
                }
                catch (EapMpsBillingNoDataAddedException)
                {
                    //continue
                }
                
                try
                {
                    queryPartNumber(aYellowPrintCartridgeInfo, SnmpDefs.kOID_AGENT_SUPPLY1_PART_NUMBER, ApplianceDefs.kCARTRIDGE_MODEL_NUMBER_ELEMENT, "kOID_AGENT_SUPPLY1_PART_NUMBER");
                }
                catch (EapMpsBillingNoDataAddedException)
                {
                    //continue
                }
                
                try
                {
                    queryConsumStatCartSerialNum(aYellowPrintCartridgeInfo, SnmpDefs.kOID_AGENT_SUPPLY1_SERIAL_NUMBER, ApplianceDefs.kCARTRIDGE_SERIAL_NUMBER_ELEMENT, "kOID_AGENT_SUPPLY1_SERIAL_NUMBER");
                }
                catch (EapMpsBillingNoDataAddedException)
                {
                    //continue
                }
                
                try
                {
                    queryPrintHeadStatus(aYellowPrintCartridgeInfo, SnmpDefs.kOID_PH_AGENT1_TEST_STATUS, ApplianceDefs.kPRINT_HEAD_STATUS_ELEMENT, "kOID_PH_AGENT1_TEST_STATUS");
                }
                catch (EapMpsBillingNoDataAddedException)
                {
                    //continue
                }
                
                try
                {
                    queryPrintHeadConsumption(aYellowPrintCartridgeInfo, SnmpDefs.kOID_PH_AGENT1_TOTAL_USAGE_COUNT, ApplianceDefs.kPRINT_HEAD_CONSUMPTION_ELEMENT, "kOID_PH_AGENT1_TOTAL_USAGE_COUNT");
                }
                catch (EapMpsBillingNoDataAddedException)
                {
                    //continue
                }
                
                try
                {
                    queryPrintHeadStatus(aYellowPrintCartridgeInfo, SnmpDefs.kOID_PH_AGENT2_TEST_STATUS, ApplianceDefs.kPRINT_HEAD_STATUS_2ND_ELEMENT, "kOID_PH_AGENT2_TEST_STATUS");
                }
                catch (EapMpsBillingNoDataAddedException)
                {
                    //continue
                }
                try
                {
                    queryPrintHeadConsumption(aYellowPrintCartridgeInfo, SnmpDefs.kOID_PH_AGENT2_TOTAL_USAGE_COUNT, ApplianceDefs.kPRINT_HEAD_CONSUMPTION_2ND_ELEMENT, "kOID_PH_AGENT2_TOTAL_USAGE_COUNT");
                }
                catch (EapMpsBillingNoDataAddedException)
                {
                    //continue
                }
            }
            catch (EapMpsBillingNoDataAddedException)
            {
                //continue
            }
            // Records are added in the fixed order black, cyan, magenta, yellow, whatever the
            // supply indexes behind them.
            if (blackPensValid) TonerInfoPile.addElement(aBlackPrintCartridgeInfo);
            if (cyanPensValid) TonerInfoPile.addElement(aColorPrintCartridgeInfo);
            if (magentaPensValid) TonerInfoPile.addElement(aMagentaPrintCartridgeInfo);
            if (yellowPensValid) TonerInfoPile.addElement(aYellowPrintCartridgeInfo);
            // Set last, so an exception other than NoDataAdded that escapes above leaves the reset
            // pile in place and lets the next call query again.
            TonerInfosQueried = true;
        }
    }
}
