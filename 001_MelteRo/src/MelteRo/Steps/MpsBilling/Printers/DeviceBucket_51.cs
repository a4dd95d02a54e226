/*
 * Builds the page count, toner and EIO records for one device type from SNMP queries run through
 * the SolvoZo base class. Each Do...Queries override fills its pile once and then sets a Queried
 * flag, so later calls reuse the result. Toner data for the four colors is gathered one query at a
 * time, and any single query may add nothing without stopping the rest. A trap table keyed by
 * marker index "1" to "4" then hands the same four records to the trap-table query. The
 * constructor registers the trap-table OIDs in OidsListToQuery, and a separate helper holds the
 * plain GET OIDs: the static bucket list, the page count lists and the cartridge verification OIDs
 * for each marker index.
 */
using System;
using System.Collections;

using MelteRo.Steps.MpsBilling.Core;
using MelteRo.Steps.MpsBilling.Printers.Common;
using MelteRo.Steps.MpsBilling.Protocols;
using EapNetworkLib;

using System.Collections.Generic;
using System.Linq;

namespace MelteRo.Steps.MpsBilling.Printers
{


    /// <summary>
    /// Summary description for 51.
    /// </summary> 
    public class DeviceBucket_51 : SolvoZo
    {
        /// <summary>
        /// OIDs for this device type: two usage totals first, then five per color in the fixed
        /// order level, max level, manufacture date, supply description and serial number, which
        /// gives 2 + 4 × 5 = 22 entries. The description suffixes "1" to "4" are the same marker
        /// indexes passed to RetrieveCartridgeVerificationInfo and used as trap-table keys, so they
        /// must stay in step.
        /// </summary>
        private static readonly string[] bucketLevelOidsToQuery = new string[]
        {
            SnmpDefs.kOID_USAGE_PRINTER_MONO_TOTAL_CHARGE,
            SnmpDefs.kOID_USAGE_PRINTER_COLOR_TOTAL_CHARGE,
            SnmpDefs.kOID_BLACK_TONER_LEVEL,
            SnmpDefs.kOID_BLACK_MAX_TONER_LEVEL,
            SnmpDefs.kOID_BLACK_CART_MANUFACTURE_DATE,
            SnmpDefs.kOID_PRTMARKERSUPPLIESDESCRIP + "1",
            SnmpDefs.kOID_BLACK_CART_SERIAL_NUMBER,
            SnmpDefs.kOID_CYAN_TONER_LEVEL,
            SnmpDefs.kOID_CYAN_MAX_TONER_LEVEL,
            SnmpDefs.kOID_CYAN_CART_MANUFACTURE_DATE,
            SnmpDefs.kOID_PRTMARKERSUPPLIESDESCRIP + "2",
            SnmpDefs.kOID_CYAN_CART_SERIAL_NUMBER,
            SnmpDefs.kOID_MAGENTA_TONER_LEVEL,
            SnmpDefs.kOID_MAGENTA_MAX_TONER_LEVEL,
            SnmpDefs.kOID_MAGENTA_CART_MANUFACTURE_DATE,
            SnmpDefs.kOID_PRTMARKERSUPPLIESDESCRIP + "3",
            SnmpDefs.kOID_MAGENTA_CART_SERIAL_NUMBER,
            SnmpDefs.kOID_YELLOW_TONER_LEVEL,
            SnmpDefs.kOID_YELLOW_MAX_TONER_LEVEL,
            SnmpDefs.kOID_YELLOW_CART_MANUFACTURE_DATE,
            SnmpDefs.kOID_PRTMARKERSUPPLIESDESCRIP + "4",
            SnmpDefs.kOID_YELLOW_CART_SERIAL_NUMBER
        };



        /// <summary>
        /// Runs after the base constructor, so OidsListToQuery has to be non-null by then; only the
        /// trap-table OIDs are added here.
        /// </summary>
        public DeviceBucket_51(NetLibDeviceCredentials credentials, DeviceAddress deviceAddress)
            : base(credentials, deviceAddress)
        {
            PopulateListWithSnmpTableGetOids();
        }

        #region DoXXXInfoQueries Methods


        /// <summary>
        /// Produces two page count records in this order: the all-pages total, built from the
        /// engine and duplex queries, and the color total. Neither query is wrapped in a catch, so
        /// an exception leaves PageCountsQueried false, and the next call starts again with a new
        /// PageCountsPile.
        /// </summary>
        protected internal override void DoPageCountQueries()
        {
            if (!PageCountsQueried)
            {
                PageCountsPile = new Pile(); // initialize the PageCountsPile
                TrackedInfo thePageCounts = CreatePageCounts(
                    ApplianceDefs.kATTR_PRINT,
                    ApplianceDefs.kATTR_ALL,
                    ApplianceDefs.kATTR_TOTAL);

                QueryEnginePageCount(thePageCounts);
                queryDuplexPageCount(thePageCounts);
                PageCountsPile.addElement(thePageCounts);

                // The variable is reused for the second record; the first is already in the pile,
                // so reassigning it does not lose it.
                thePageCounts = CreatePageCounts(
                    ApplianceDefs.kATTR_PRINT,
                    ApplianceDefs.kATTR_COLOR,
                    ApplianceDefs.kATTR_TOTAL);

                queryColorPageCount(thePageCounts);
                PageCountsPile.addElement(thePageCounts);

                // note that the page counts queries have been run
                PageCountsQueried = true;
            }
        }


        /// <summary>
        /// Creates one toner record per color and runs each color's queries: levels, manufacture
        /// date, model number from the supply description, serial number and cartridge
        /// verification. The toner trap-table query runs next, and then the records go into
        /// TonerInfoPile in the order black, cyan, magenta, yellow. Each query has its own catch
        /// for EapMpsBillingNoDataAddedException, so a value the device does not report is skipped
        /// and the next query still runs. Any other exception escapes and leaves TonerInfosQueried
        /// false.
        /// </summary>
        protected internal override void DoTonerInfoQueries()
        {
            if (!TonerInfosQueried)
            {
                // initialize the TonerInfo pile
                TonerInfoPile = new Pile();

                // initialize the elements that we will store in the pile for the toner info
                TrackedInfo theTonerInfoBlack = CreateTonerInfo(ApplianceDefs.kATTR_BLACK);
                TrackedInfo theTonerInfoCyan = CreateTonerInfo(ApplianceDefs.kATTR_CYAN);
                TrackedInfo theTonerInfoMagenta = CreateTonerInfo(ApplianceDefs.kATTR_MAGENTA);
                TrackedInfo theTonerInfoYellow = CreateTonerInfo(ApplianceDefs.kATTR_YELLOW);

                // *************
                // black toner
                // track status
                bool succeededBlack = false;
                // The flag is set to true here, before any query, so the black record is added to
                // the pile further down even when every black query threw
                // EapMpsBillingNoDataAddedException.
                succeededBlack = true;

                try
                {
                    queryToner_Ink_Levels(theTonerInfoBlack, SnmpDefs.kOID_BLACK_TONER_LEVEL, SnmpDefs.kOID_BLACK_MAX_TONER_LEVEL);
                }
                catch (EapMpsBillingNoDataAddedException) {}

                try
                {
                    queryConsumStatManufactDate(theTonerInfoBlack, SnmpDefs.kOID_BLACK_CART_MANUFACTURE_DATE,
                                      ApplianceDefs.kCARTRIDGE_MANUFACTURE_DATE_ELEMENT, nameof(SnmpDefs.kOID_BLACK_CART_MANUFACTURE_DATE));
                }
                catch (EapMpsBillingNoDataAddedException) {}

                try
                {
                    // The suffix "1" selects the supply description entry for black. The last
                    // argument is written as a string because the OID is built by concatenation
                    // and has no constant for nameof to name.
                    QueryConsumableModelNumber(theTonerInfoBlack, SnmpDefs.kOID_PRTMARKERSUPPLIESDESCRIP + "1",
                                               ApplianceDefs.kCARTRIDGE_MODEL_NUMBER_ELEMENT, "kOID_PRTMARKERSUPPLIESDESCRIP1");
                }
                catch(EapMpsBillingNoDataAddedException) {}

                try
                {
                    queryConsumStatCartSerialNum(theTonerInfoBlack, SnmpDefs.kOID_BLACK_CART_SERIAL_NUMBER,
                                             ApplianceDefs.kCARTRIDGE_SERIAL_NUMBER_ELEMENT, nameof(SnmpDefs.kOID_BLACK_CART_SERIAL_NUMBER));
                }
                catch (EapMpsBillingNoDataAddedException) { }

                try
                {
                    // "1" is the black marker index, matching the description suffix above and the
                    // trap-table key "1".
                    RetrieveCartridgeVerificationInfo(theTonerInfoBlack, "1");
                }
                catch (EapMpsBillingNoDataAddedException) {}

                // *************
                // cyan toner
                // track status
                bool succeededCyan = false;
                // Set before the cyan queries, as for black, so the cyan record is kept whatever
                // those queries add.
                succeededCyan = true;

                try
                {
                    queryToner_Ink_Levels(theTonerInfoCyan, SnmpDefs.kOID_CYAN_TONER_LEVEL, SnmpDefs.kOID_CYAN_MAX_TONER_LEVEL);
                } catch (EapMpsBillingNoDataAddedException) {}

                try
                {
                    queryConsumStatManufactDate(theTonerInfoCyan, SnmpDefs.kOID_CYAN_CART_MANUFACTURE_DATE,
                                                ApplianceDefs.kCARTRIDGE_MANUFACTURE_DATE_ELEMENT, nameof(ApplianceDefs.kCARTRIDGE_MANUFACTURE_DATE_ELEMENT));
                }
                catch (EapMpsBillingNoDataAddedException) { }

                try
                {
                    QueryConsumableModelNumber(theTonerInfoCyan, SnmpDefs.kOID_PRTMARKERSUPPLIESDESCRIP + "2",
                                               ApplianceDefs.kCARTRIDGE_MODEL_NUMBER_ELEMENT, "kOID_PRTMARKERSUPPLIESDESCRIP2");
                } catch (EapMpsBillingNoDataAddedException) {}

                try
                {
                    queryConsumStatCartSerialNum(theTonerInfoCyan, SnmpDefs.kOID_CYAN_CART_SERIAL_NUMBER,
                                                 ApplianceDefs.kCARTRIDGE_SERIAL_NUMBER_ELEMENT, nameof(SnmpDefs.kOID_CYAN_CART_SERIAL_NUMBER));
                }
                catch (EapMpsBillingNoDataAddedException) {}

				try
				{
					RetrieveCartridgeVerificationInfo(theTonerInfoCyan, "2");
				}
				catch (EapMpsBillingNoDataAddedException) {}

				// *************
                // magenta toner
                // track status
                bool succeededMagenta = false;
                succeededMagenta = true;

                try
                {
                    queryToner_Ink_Levels(theTonerInfoMagenta, SnmpDefs.kOID_MAGENTA_TONER_LEVEL, SnmpDefs.kOID_MAGENTA_MAX_TONER_LEVEL);
                } catch (EapMpsBillingNoDataAddedException) {}

                try
                {
                    queryConsumStatManufactDate(theTonerInfoMagenta, SnmpDefs.kOID_MAGENTA_CART_MANUFACTURE_DATE,
                                                ApplianceDefs.kCARTRIDGE_MANUFACTURE_DATE_ELEMENT, nameof(SnmpDefs.kOID_MAGENTA_CART_MANUFACTURE_DATE));
                }
                catch (EapMpsBillingNoDataAddedException) { }

                try
                {
                    QueryConsumableModelNumber(theTonerInfoMagenta, SnmpDefs.kOID_PRTMARKERSUPPLIESDESCRIP + "3",
                                               ApplianceDefs.kCARTRIDGE_MODEL_NUMBER_ELEMENT, "kOID_PRTMARKERSUPPLIESDESCRIP3");
                }
                catch (EapMpsBillingNoDataAddedException) {}

                try
                {
                    queryConsumStatCartSerialNum(theTonerInfoMagenta, SnmpDefs.kOID_MAGENTA_CART_SERIAL_NUMBER,
                                                 ApplianceDefs.kCARTRIDGE_SERIAL_NUMBER_ELEMENT, nameof(SnmpDefs.kOID_MAGENTA_CART_SERIAL_NUMBER));
                }
                catch (EapMpsBillingNoDataAddedException) { }

                try
                {
                    RetrieveCartridgeVerificationInfo(theTonerInfoMagenta, "3");
                }
                catch (EapMpsBillingNoDataAddedException) {}

                // *************
                //yellow toner
                // track status
                bool succeededYellow = false;
                succeededYellow = true;

                try
                {
                    queryToner_Ink_Levels(theTonerInfoYellow, SnmpDefs.kOID_YELLOW_TONER_LEVEL, SnmpDefs.kOID_YELLOW_MAX_TONER_LEVEL);
                } catch (EapMpsBillingNoDataAddedException) { }

                try
                {
                    queryConsumStatManufactDate(theTonerInfoYellow, SnmpDefs.kOID_YELLOW_CART_MANUFACTURE_DATE,
                                                ApplianceDefs.kCARTRIDGE_MANUFACTURE_DATE_ELEMENT, nameof(SnmpDefs.kOID_YELLOW_CART_MANUFACTURE_DATE));
                }
                catch (EapMpsBillingNoDataAddedException) { }

                try
                {
                    QueryConsumableModelNumber(theTonerInfoYellow, SnmpDefs.kOID_PRTMARKERSUPPLIESDESCRIP + "4",
                                               ApplianceDefs.kCARTRIDGE_MODEL_NUMBER_ELEMENT, "kOID_PRTMARKERSUPPLIESDESCRIP4");
                }
                catch (EapMpsBillingNoDataAddedException) { }

                try
                {
                    queryConsumStatCartSerialNum(theTonerInfoYellow, SnmpDefs.kOID_YELLOW_CART_SERIAL_NUMBER,
                                                 ApplianceDefs.kCARTRIDGE_SERIAL_NUMBER_ELEMENT, nameof(SnmpDefs.kOID_YELLOW_CART_SERIAL_NUMBER));
                }
                catch (EapMpsBillingNoDataAddedException) { }

                try
                {
                    RetrieveCartridgeVerificationInfo(theTonerInfoYellow, "4");
                }
                catch (EapMpsBillingNoDataAddedException) {}

				// Maps each marker index to a one-element list holding that color's record, so the
				// trap-table query works on the same TrackedInfo objects filled above. Keys "1" to
				// "4" must match the indexes used for each color.
				Hashtable tonerTrapTable = Hashtable.Synchronized(new Hashtable());

			    ArrayList tonerBlackList = ArrayList.Synchronized(new ArrayList(1));
			    ArrayList tonerCyanList = ArrayList.Synchronized(new ArrayList(1));
			    ArrayList tonerMagentaList = ArrayList.Synchronized(new ArrayList(1));
			    ArrayList tonerYellowList = ArrayList.Synchronized(new ArrayList(1));

			    tonerBlackList.Add(theTonerInfoBlack);
			    tonerCyanList.Add(theTonerInfoCyan);
			    tonerMagentaList.Add(theTonerInfoMagenta);
			    tonerYellowList.Add(theTonerInfoYellow);

			    tonerTrapTable["1"] = tonerBlackList;
			    tonerTrapTable["2"] = tonerCyanList;
			    tonerTrapTable["3"] = tonerMagentaList;
			    tonerTrapTable["4"] = tonerYellowList;
				

				try
                {
                    // Runs after the per-color queries and before the records go into the pile,
                    // and is passed the toner-low and toner-out alert codes. If it throws
                    // EapMpsBillingNoDataAddedException, the four records are still kept.
                    queryTrapTable_Toner(tonerTrapTable, SnmpDefs.kALERT_TONER_LOW_12, SnmpDefs.kALERT_TONER_OUT_13);

                }
                catch(EapMpsBillingNoDataAddedException) {}


                // The flag set before the black queries decides here; the control panel state
                // element is checked only when that flag is false.
                if (succeededBlack) {
                    TonerInfoPile.addElement(theTonerInfoBlack);
                } else if (theTonerInfoBlack.getElement(ApplianceDefs.kTONERCONTROLPANELSTATE_ELEMENT) != null) {
                    TonerInfoPile.addElement(theTonerInfoBlack);
                }

                if (succeededCyan)
                {
                    TonerInfoPile.addElement(theTonerInfoCyan);
                } else if(theTonerInfoCyan.getElement(ApplianceDefs.kTONERCONTROLPANELSTATE_ELEMENT) != null) {
                    TonerInfoPile.addElement(theTonerInfoCyan);
                }

			    if (succeededMagenta){
				    TonerInfoPile.addElement(theTonerInfoMagenta);
                } else if (theTonerInfoMagenta.getElement(ApplianceDefs.kTONERCONTROLPANELSTATE_ELEMENT) != null) {
                    TonerInfoPile.addElement(theTonerInfoMagenta);
                }

                if (succeededYellow)
                {
                    TonerInfoPile.addElement(theTonerInfoYellow);
                } else if(theTonerInfoYellow.getElement(ApplianceDefs.kTONERCONTROLPANELSTATE_ELEMENT) != null) {
                    TonerInfoPile.addElement(theTonerInfoYellow);
                }

                // mark that we've already queried the toner info
                TonerInfosQueried = true;
            }
        }


        /// <summary>
        /// Fills a fresh EioInfoPile through queryEioInfo and then sets EioInfoQueried. An
        /// exception from that call leaves the flag false, so the next call starts over with a new
        /// pile.
        /// </summary>
        protected internal override void DoEioInfoQueries()
        {
            if (!EioInfoQueried)
            {
                EioInfoPile = new Pile();
                queryEioInfo(EioInfoPile);

                // note that the EIO info queries have been run
                EioInfoQueried = true;
            }
        }

        #endregion

        #region Helper Functions

        /// <summary>
        /// Registers each bucket OID as a plain SnmpGet tuple, then appends the page count OID
        /// lists for the queries in DoPageCountQueries. It also adds the cartridge verification
        /// OIDs for marker indexes "1" to "4", the indexes read in DoTonerInfoQueries.
        /// </summary>
        private void PopulateListWithSnmpGetOids()
        {
            OidsListToQuery.AddRange(
                bucketLevelOidsToQuery.Select(
                    x
                        => Tuple.Create(SnmpGetOperationType.SnmpGet, x)));

            OidsListToQuery.AddRange(RetrieveOids.QueryEnginePageCountOids);
            OidsListToQuery.AddRange(RetrieveOids.QueryDuplexPageCountOids);
            OidsListToQuery.AddRange(RetrieveOids.QueryColorPageCountOids);

            OidsListToQuery.AddRange(RetrieveOids.RetrieveCartridgeVerificationInfoOids("1"));
            OidsListToQuery.AddRange(RetrieveOids.RetrieveCartridgeVerificationInfoOids("2"));
            OidsListToQuery.AddRange(RetrieveOids.RetrieveCartridgeVerificationInfoOids("3"));
            OidsListToQuery.AddRange(RetrieveOids.RetrieveCartridgeVerificationInfoOids("4"));
        }

        /// <summary>
        /// Adds the trap-table toner OIDs; called from the constructor, so they are in the list
        /// once the object is built.
        /// </summary>
        private void PopulateListWithSnmpTableGetOids()
        {
            OidsListToQuery.AddRange(RetrieveOids.QueryTrapTableToner);
        }


        #endregion

    }
}
