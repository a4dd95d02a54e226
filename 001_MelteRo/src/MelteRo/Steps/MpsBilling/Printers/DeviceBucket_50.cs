/*
 * Queries a printer over SNMP for page counts, toner cartridge details and EIO info, building each
 * into its own Pile only once per instance, guarded by a Queried flag. The constructor builds
 * three paper-size tables from one shared list of media sizes and registers the trap-table OIDs to
 * query. Page counts are added to the pile in a fixed order: mono, then color, then an all-prints
 * element. The all-prints element gets dimplex totals only when both the mono and color dimplex
 * counts came back. Toner info fills four cartridge elements through independent queries, merges
 * control panel alerts from the trap table, then adds the cartridges to the pile.
 */
using MelteRo.Steps.MpsBilling.Core;
using MelteRo.Steps.MpsBilling.Printers.Common;
using MelteRo.Steps.MpsBilling.Protocols;
using System.Collections;
using EapNetworkLib;
using System.Collections.Generic;

#pragma warning disable 1591

namespace MelteRo.Steps.MpsBilling.Printers
{
    /// <summary>
    ///    "LJ 4014MFP" "LJ 4515" "LJ 4100MFP" "LJ 4300N"
    ///    "LJ 4345XS" "LJ 4350" "LJ 8150" "LJ 8150MFP" "LJ 4345MFP"
    ///    "LJ Enterprise 500 M551" "LJ Enterprise 500 M575" "Color LaserJet Enterprise M551"
    ///    "Color LaserJet Enterprise M575"
    ///    "HP LaserJet Enterprise M4555"
    /// </summary>
    public class DeviceBucket_50 : SolvoZo
    {
        #region Arrays for Combined mono, color page counts

        // combined
        private readonly string[][] comboPaperSizes;

        // mono
        private readonly string[][] monoPaperSizes;

        // color
        private readonly string[][] colorPaperSizes;

        #endregion

        /// <summary>
        /// The three readonly paper-size tables can only be assigned here, so they are complete
        /// before DoPageCountQueries reads them.
        /// </summary>
        public DeviceBucket_50(NetLibDeviceCredentials credentials, DeviceAddress deviceAddress) : base(credentials, deviceAddress)
        {
            // This one media size list feeds all three tables, so the combined, mono and color
            // tables follow the same order.
            string[] mediaSizes =
            {
        ApplianceDefs.kATTR_EXEC_1, ApplianceDefs.kATTR_LETTER_2, ApplianceDefs.kATTR_LEGAL_3,
        ApplianceDefs.kATTR_85X13_10, ApplianceDefs.kATTR_55X85_15, ApplianceDefs.kATTR_16K_17,
        ApplianceDefs.kATTR_JEXEC_18, ApplianceDefs.kATTR_A5_25, ApplianceDefs.kATTR_A4_26,
        ApplianceDefs.kATTR_JISB5_45, ApplianceDefs.kATTR_JPOSTD_72, ApplianceDefs.kATTR_MONARCH_80,
        ApplianceDefs.kATTR_COM10_81, ApplianceDefs.kATTR_INTDL_90, ApplianceDefs.kATTR_INTC5_91,
        ApplianceDefs.kATTR_INTB5_100, ApplianceDefs.kATTR_CUSTOM_101, ApplianceDefs.kATTR_UNKNOWN_32767
        };

            // Build paper size arrays for the combined, mono and color page counts
            this.comboPaperSizes = BuildPaperSizeArray(mediaSizes, CombinedTotalPaperSizeOids, 2);
            // The mono and color tables pass 6 as the third argument to BuildPaperSizeArray, while
            // the combined table passes 2. Each uses its own OID source.
            this.monoPaperSizes = BuildPaperSizeArray(mediaSizes, MonoPaperSizeOids, 6);
            this.colorPaperSizes = BuildPaperSizeArray(mediaSizes, ColorPaperSizeOids, 6);

            // Adds RetrieveOids.QueryTrapTableToner to the inherited OidsListToQuery list as soon
            // as the object is built.
            this.PopulateListWithSnmpTableGetOids();
        }

        /// <summary>
        ///    Retrieves a printer's page counts: mono, color and total page counts with their
        ///    one/two sided counts, and the combined mono/color paper size counts.
        /// </summary>
		protected internal override void DoPageCountQueries()
		{
			// Once PageCountsQueried is set, later calls return at once and keep the existing
			// pile, so the device is queried only once.
			if ( !PageCountsQueried )
			{
				// A fresh pile is made only on the first run, so an earlier run's elements are
				// never mixed in.
				PageCountsPile = new Pile();

				// One variable is reused for the mono, color and all-prints elements. Each is
				// added to the pile before the variable is reassigned.
				TrackedInfo pileElement;

				// mono counts;
				pileElement = this.CreatePageCounts(ApplianceDefs.kATTR_PRINT,
													ApplianceDefs.kATTR_MONOCHROME,
													ApplianceDefs.kATTR_TOTAL);

                // The mono total comes from kOID_USAGE_PRINTER_MONO_TOTAL_CHARGE. The OID's name
                // is passed as a string beside it.
                this.queryDiskTotalPageCount(pileElement,
                    SnmpDefs.kOID_USAGE_PRINTER_MONO_TOTAL_CHARGE,
                    "kOID_USAGE_PRINTER_MONO_TOTAL_CHARGE");

                // query mono sided page counts, kPRINT_DIMPLEX_ONE_SIDED, kPRINT_DIMPLEX_TWO_SIDED
                int totalMonoDimplex = queryMonoDimplexPageCounts(pileElement);
				// The mono element is added only after its total and one/two-sided counts are set.
				// totalMonoDimplex is kept for the all-prints step below.
				PageCountsPile.addElement(pileElement);

				// color counts;
				pileElement = this.CreatePageCounts(ApplianceDefs.kATTR_PRINT,
													ApplianceDefs.kATTR_COLOR,
													ApplianceDefs.kATTR_TOTAL);

                // The color element is built the same way as the mono one, using the color total
                // charge OID.
                this.queryDiskTotalPageCount(pileElement,
                    SnmpDefs.kOID_USAGE_PRINTER_COLOR_TOTAL_CHARGE,
                    "kOID_USAGE_PRINTER_COLOR_TOTAL_CHARGE");

                // query color sided page counts, kPRINT_DIMPLEX_ONE_SIDED, kPRINT_DIMPLEX_TWO_SIDED
                int totalColorDimplex = this.queryColorDimplexPageCounts(pileElement);
				// totalColorDimplex is kept with totalMonoDimplex so the all-prints element can
				// test both.
				PageCountsPile.addElement(pileElement);

				// The all-prints element comes last because it depends on both dimplex results
				// gathered above.
				pileElement = this.CreatePageCounts(ApplianceDefs.kATTR_PRINT,
													ApplianceDefs.kATTR_ALL,
													ApplianceDefs.kATTR_TOTAL);

                // This overload takes no OID arguments, unlike the mono and color calls, so the
                // total comes from the base class's default query.
                this.queryDiskTotalPageCount(pileElement);

                // If mono & color kPRINT_DIMPLEX_ONE_SIDED, kPRINT_DIMPLEX_TWO_SIDED values recieved, total is them
                if (-1 != totalMonoDimplex && -1 != totalColorDimplex)
                {
                    // Runs only when neither result is -1. For example, mono 120 and color 80 are
                    // both passed on, but if the color count came back -1 this step is skipped and
                    // the element gets no dimplex totals.
                    this.addTotalDimplexPageCounts(pileElement, totalMonoDimplex, totalColorDimplex);
                }
				// Page count elements are added in the order mono, color, all. The paper-size
				// query below is then handed the same pile along with all three tables.
				PageCountsPile.addElement(pileElement);

                // Combined mono/color page count data
                querySumMonoColorPaperSizeCounts(PageCountsPile, this.comboPaperSizes, this.monoPaperSizes, this.colorPaperSizes);

				// The flag is set last, so if an exception escapes earlier, the next call rebuilds
				// the pile from scratch.
				PageCountsQueried = true;
            }
		}

		/// <summary>
		/// Retreives a printer's toner infos
		///		ie, pain level, toner levels, estimated mono/color job impressions, serial numbers, model numbers...
		/// </summary>
		/// 
		protected internal override void DoTonerInfoQueries()
		{
			// Do this only once;
			if ( !TonerInfosQueried )
			{
				// Created once, guarded by TonerInfosQueried, just like the page count pile.
				TonerInfoPile = new Pile();

                // All four cartridge elements exist before any query runs, so the trap-table step
                // further down can reach each one even when its own queries give no data.
                TrackedInfo blackCart
                    = this.CreateTonerInfo(ApplianceDefs.kATTR_BLACK);
                TrackedInfo cyanCart
                    = this.CreateTonerInfo(ApplianceDefs.kATTR_CYAN);
                TrackedInfo magentaCart
                    = this.CreateTonerInfo(ApplianceDefs.kATTR_MAGENTA);
                TrackedInfo yellowCart
                    = this.CreateTonerInfo(ApplianceDefs.kATTR_YELLOW);

                bool addBlackCart = false;
                try
                {
                    addBlackCart = true;
                    // Each query has its own try, so an EapMpsBillingNoDataAddedException from one
                    // does not skip the remaining queries for the same cartridge. Other exception
                    // types still propagate.
                    try
                    {
                        // Both the current-level OID and the max-level OID for black toner are
                        // passed to the same call.
                        this.queryToner_Ink_Levels(blackCart,
                                SnmpDefs.kOID_BLACK_TONER_LEVEL,
                                SnmpDefs.kOID_BLACK_MAX_TONER_LEVEL);
                    }
                    catch (EapMpsBillingNoDataAddedException)
                    {}
                    try
                    {
                        // The manufacture date is stored under kCARTRIDGE_MANUFACTURE_DATE_ELEMENT
                        // on the cartridge element.
                        this.queryConsumStatManufactDate(blackCart,
                                SnmpDefs.kOID_BLACK_CART_MANUFACTURE_DATE,
                                ApplianceDefs.kCARTRIDGE_MANUFACTURE_DATE_ELEMENT,
                                "kCARTRIDGE_MANUFACTURE_DATE_ELEMENT");
                    }
                    catch (EapMpsBillingNoDataAddedException)
                    {}
                    try
                    {
                        // The model number OID is the supplies description OID with the supply
                        // index appended. Index "1" is black here; cyan, magenta and yellow use
                        // "2", "3" and "4".
                        this.QueryConsumableModelNumber(blackCart,
                                SnmpDefs.kOID_PRTMARKERSUPPLIESDESCRIP + "1",
                                ApplianceDefs.kCARTRIDGE_MODEL_NUMBER_ELEMENT,
                                "kOID_PRTMARKERSUPPLIESDESCRIP1");
                    }
                    catch (EapMpsBillingNoDataAddedException)
                    {}
                    try
                    {
                        // The serial number comes from a black-specific OID and is stored under
                        // kCARTRIDGE_SERIAL_NUMBER_ELEMENT.
                        this.queryConsumStatCartSerialNum(blackCart,
                                SnmpDefs.kOID_BLACK_CART_SERIAL_NUMBER,
                                ApplianceDefs.kCARTRIDGE_SERIAL_NUMBER_ELEMENT,
                                "kOID_BLACK_CART_SERIAL_NUMBER");
                    }
                    catch (EapMpsBillingNoDataAddedException)
                    {}
                    try
                    {
                        // Uses the same supply index "1" as the model number query above and the
                        // trap-table key below.
                        this.RetrieveCartridgeVerificationInfo(blackCart,
                        "1");
                    }
                    catch (EapMpsBillingNoDataAddedException)
                    {}
                }
                catch (EapMpsBillingNoDataAddedException)
                {
                }

                // The cyan block repeats the black sequence with cyan OIDs and supply index "2".
                bool addCyanCart = false;
                try
                {
                    addCyanCart = true;
                    try
                    {
                        this.queryToner_Ink_Levels(cyanCart,
                                SnmpDefs.kOID_CYAN_TONER_LEVEL,
                                SnmpDefs.kOID_CYAN_MAX_TONER_LEVEL);
                    }
                    catch (EapMpsBillingNoDataAddedException)
                    {}
                    try
                    {
                        this.queryConsumStatManufactDate(cyanCart,
                                SnmpDefs.kOID_CYAN_CART_MANUFACTURE_DATE,
                                ApplianceDefs.kCARTRIDGE_MANUFACTURE_DATE_ELEMENT,
                                "kOID_CYAN_CART_MANUFACTURE_DATE");
                    }
                    catch (EapMpsBillingNoDataAddedException)
                    {}
                    try
                    {
                        this.QueryConsumableModelNumber(cyanCart,
                                SnmpDefs.kOID_PRTMARKERSUPPLIESDESCRIP + "2",
                                ApplianceDefs.kCARTRIDGE_MODEL_NUMBER_ELEMENT,
                                "kOID_PRTMARKERSUPPLIESDESCRIP2");
                    }
                    catch (EapMpsBillingNoDataAddedException)
                    {}
                    try
                    {
                        this.queryConsumStatCartSerialNum(cyanCart,
                                SnmpDefs.kOID_CYAN_CART_SERIAL_NUMBER,
                                ApplianceDefs.kCARTRIDGE_SERIAL_NUMBER_ELEMENT,
                                "kOID_CYAN_CART_SERIAL_NUMBER");
                    }
                    catch (EapMpsBillingNoDataAddedException)
                    {}
                    try
                    {
                        this.RetrieveCartridgeVerificationInfo(cyanCart,
                        "2");
                    }
                    catch (EapMpsBillingNoDataAddedException)
                    {}
                }
                catch (EapMpsBillingNoDataAddedException)
                {
                }

                // The magenta block repeats the same sequence with magenta OIDs and supply index
                // "3".
                bool addMagentaCart = false;
                try
                {
                    addMagentaCart = true;
                    try
                    {
                        this.queryToner_Ink_Levels(magentaCart,
                                SnmpDefs.kOID_MAGENTA_TONER_LEVEL,
                                SnmpDefs.kOID_MAGENTA_MAX_TONER_LEVEL);
                    }
                    catch (EapMpsBillingNoDataAddedException)
                    {}
                    try
                    {
                        this.queryConsumStatManufactDate(magentaCart,
                                SnmpDefs.kOID_MAGENTA_CART_MANUFACTURE_DATE,
                                ApplianceDefs.kCARTRIDGE_MANUFACTURE_DATE_ELEMENT,
                                "kOID_MAGENTA_CART_MANUFACTURE_DATE");
                    }
                    catch (EapMpsBillingNoDataAddedException)
                    {}
                    try
                    {
                        this.QueryConsumableModelNumber(magentaCart,
                                SnmpDefs.kOID_PRTMARKERSUPPLIESDESCRIP + "3",
                                ApplianceDefs.kCARTRIDGE_MODEL_NUMBER_ELEMENT,
                                "kOID_PRTMARKERSUPPLIESDESCRIP3");
                    }
                    catch (EapMpsBillingNoDataAddedException)
                    {}
                    try
                    {
                        this.queryConsumStatCartSerialNum(magentaCart,
                                SnmpDefs.kOID_MAGENTA_CART_SERIAL_NUMBER,
                                ApplianceDefs.kCARTRIDGE_SERIAL_NUMBER_ELEMENT,
                                "kOID_MAGENTA_CART_SERIAL_NUMBER");
                    }
                    catch (EapMpsBillingNoDataAddedException)
                    {}
                    try
                    {
                        this.RetrieveCartridgeVerificationInfo(magentaCart,
                        "3");
                    }
                    catch (EapMpsBillingNoDataAddedException)
                    {}
                }
                catch (EapMpsBillingNoDataAddedException)
                {
                }

                // The yellow block repeats the same sequence with yellow OIDs and supply index
                // "4".
                bool addYellowCart = false;
                try
                {
                    addYellowCart = true;
                    try
                    {
                        this.queryToner_Ink_Levels(yellowCart,
                                SnmpDefs.kOID_YELLOW_TONER_LEVEL,
                                SnmpDefs.kOID_YELLOW_MAX_TONER_LEVEL);
                    }
                    catch (EapMpsBillingNoDataAddedException)
                    {}
                    try
                    {
                        this.queryConsumStatManufactDate(yellowCart,
                                SnmpDefs.kOID_YELLOW_CART_MANUFACTURE_DATE,
                                ApplianceDefs.kCARTRIDGE_MANUFACTURE_DATE_ELEMENT,
                                "kOID_YELLOW_CART_MANUFACTURE_DATE");
                    }
                    catch (EapMpsBillingNoDataAddedException)
                    {}
                    try
                    {
                        this.QueryConsumableModelNumber(yellowCart,
                                SnmpDefs.kOID_PRTMARKERSUPPLIESDESCRIP + "4",
                                ApplianceDefs.kCARTRIDGE_MODEL_NUMBER_ELEMENT,
                                "kOID_PRTMARKERSUPPLIESDESCRIP4");
                    }
                    catch (EapMpsBillingNoDataAddedException)
                    {}
                    try
                    {
                        this.queryConsumStatCartSerialNum(yellowCart,
                                SnmpDefs.kOID_YELLOW_CART_SERIAL_NUMBER,
                                ApplianceDefs.kCARTRIDGE_SERIAL_NUMBER_ELEMENT,
                                "kOID_YELLOW_CART_SERIAL_NUMBER");
                    }
                    catch (EapMpsBillingNoDataAddedException)
                    {}
                    try
                    {
                        this.RetrieveCartridgeVerificationInfo(yellowCart,
                        "4");
                    }
                    catch (EapMpsBillingNoDataAddedException)
                    {}
                }
                catch (EapMpsBillingNoDataAddedException)
                {
                }

                // Get control panel alert data via queries;
                try
                {
                    // The table maps each supply index string to a list of the cartridge elements
                    // that the trap-table query may update.
                    Hashtable pileTable = Hashtable.Synchronized(new Hashtable());

                    // Each list holds just the one cartridge element for its color, so a capacity
                    // of 1 is enough.
                    ArrayList blackArray = ArrayList.Synchronized(new ArrayList(1));
                    ArrayList cyanArray = ArrayList.Synchronized(new ArrayList(1));
                    ArrayList magentaArray = ArrayList.Synchronized(new ArrayList(1));
                    ArrayList yellowArray = ArrayList.Synchronized(new ArrayList(1));

                    blackArray.Add(blackCart);
                    cyanArray.Add(cyanCart);
                    magentaArray.Add(magentaCart);
                    yellowArray.Add(yellowCart);

                    // Keys "1" to "4" match the indexes used for the model number and verification
                    // queries, so alerts reach the matching cartridge element.
                    pileTable["1"] = blackArray;
                    pileTable["2"] = cyanArray;
                    pileTable["3"] = magentaArray;
                    pileTable["4"] = yellowArray;

                    // Passes the toner-low and toner-out alert constants. If this throws
                    // EapMpsBillingNoDataAddedException, the cartridges keep only what the earlier
                    // queries set.
                    this.queryTrapTable_Toner(pileTable,
                        SnmpDefs.kALERT_TONER_LOW_12,
                        SnmpDefs.kALERT_TONER_OUT_13);
                }
                catch (EapMpsBillingNoDataAddedException)
                { }

                // A cartridge is added when its add flag is true. Otherwise it is added only if
                // the trap-table step gave it a kTONERCONTROLPANELSTATE_ELEMENT.
                if (addBlackCart)
                {
                    // Cartridges go into the pile in a fixed order: black, cyan, magenta, yellow.
                    TonerInfoPile.addElement(blackCart);
                }
                else if (null != blackCart.getElement(ApplianceDefs.kTONERCONTROLPANELSTATE_ELEMENT))
                {
                    TonerInfoPile.addElement(blackCart);
                }

                if (addCyanCart)
                {
                    TonerInfoPile.addElement(cyanCart);
                }
                else if (null != cyanCart.getElement(ApplianceDefs.kTONERCONTROLPANELSTATE_ELEMENT))
                {
                    TonerInfoPile.addElement(cyanCart);
                }

                if (addMagentaCart)
                {
                    TonerInfoPile.addElement(magentaCart);
                }
                else if (null != magentaCart.getElement(ApplianceDefs.kTONERCONTROLPANELSTATE_ELEMENT))
                {
                    TonerInfoPile.addElement(magentaCart);
                }

                if (addYellowCart)
                {
                    TonerInfoPile.addElement(yellowCart);
                }
                else if (null != yellowCart.getElement(ApplianceDefs.kTONERCONTROLPANELSTATE_ELEMENT))
                {
                    TonerInfoPile.addElement(yellowCart);
                }

				// Set after all four cartridges are handled, so later calls reuse this pile.
				TonerInfosQueried = true;
			}
		}

        /// <summary>
        /// Retrieves a printer's Eio Infos
        /// </summary>
        protected internal override void DoEioInfoQueries()
        {
            // Follows the same run-once pattern as the page count and toner queries, using
            // EioInfoQueried.
            if (!EioInfoQueried)
            {
                EioInfoPile = new Pile();

                // queryEioInfo fills the new pile directly; this method adds nothing else to it.
                this.queryEioInfo(EioInfoPile);

                EioInfoQueried = true;
            }
        }

        private void PopulateListWithSnmpTableGetOids()
        {
            // These are the only OIDs this class adds to the inherited list, and it does so from
            // the constructor.
            this.OidsListToQuery.AddRange(RetrieveOids.QueryTrapTableToner);
        }
    }
}
