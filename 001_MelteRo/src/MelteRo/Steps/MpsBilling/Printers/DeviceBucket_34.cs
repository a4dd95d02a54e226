/*
 * Gathers billing data for one device type over SNMP: page counts, per-colour toner and cartridge
 * details, transfer and fuser consumables, and EIO information. Each Do*Queries override runs its
 * queries only once per instance, guarded by a Queried flag. It builds a fresh Pile and fills it
 * with TrackedInfo entries created and filled by base-class helpers. The constructor prepares
 * three paper-size tables used by the page-count pass and adds the toner trap-table OIDs to the
 * base list. The page-count pass feeds the mono and colour duplex results into the combined total.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using MelteRo.Steps.MpsBilling.Core;
using MelteRo.Steps.MpsBilling.Printers.Common;
using MelteRo.Steps.MpsBilling.Protocols;
using EapNetworkLib;

namespace MelteRo.Steps.MpsBilling.Printers
{
	/// <summary>
	/// This class contains all protocol queries for one device(nethead with Bucket number) type.  
	/// You must modify this file for each new device type that is to be supported.
	/// </summary>
	public class DeviceBucket_34 : SolvoZo
	{
		/// <summary>
		/// Built from CombinedTotalPaperSizeOids and handed with the other two tables to
		/// querySumMonoColorPaperSizeCounts at the end of the page-count pass.
		/// </summary>
		private readonly String[][] comboPaperSizes;

		private readonly String[][] monoPaperSizes;

		private readonly String[][] colorPaperSizes;


        /// <summary>
        /// Initializes a new instance of the <see cref="DeviceBucket_34" /> class.
        /// </summary>
        /// <param name="credentials">The credentials.</param>
        /// <param name="deviceAddress">The device address.</param>
		public DeviceBucket_34(NetLibDeviceCredentials credentials, DeviceAddress deviceAddress)
			: base(credentials, deviceAddress)
		{
			// One shared list of paper-size attributes feeds all three table builds, so a size
			// added here is offered to the combined, mono and colour tables alike.
			String[] paperSizeOids = {ApplianceDefs.kATTR_EXEC_1, ApplianceDefs.kATTR_LETTER_2, 
                ApplianceDefs.kATTR_LEGAL_3, ApplianceDefs.kATTR_85X13_10, ApplianceDefs.kATTR_11X17_11, 
                ApplianceDefs.kATTR_55X85_15, ApplianceDefs.kATTR_16K_17, ApplianceDefs.kATTR_JEXEC_18, 
                ApplianceDefs.kATTR_8K_19, ApplianceDefs.kATTR_A6_24, ApplianceDefs.kATTR_A5_25, 
                ApplianceDefs.kATTR_A4_26, ApplianceDefs.kATTR_A3_27, ApplianceDefs.kATTR_ISORA3_39, 
                ApplianceDefs.kATTR_JISB6_44, ApplianceDefs.kATTR_JISB5_45, ApplianceDefs.kATTR_JISB4_46, 
                ApplianceDefs.kATTR_JPOSTD_72, ApplianceDefs.kATTR_MONARCH_80, ApplianceDefs.kATTR_COM10_81,
                ApplianceDefs.kATTR_INTDL_90, ApplianceDefs.kATTR_INTC5_91, ApplianceDefs.kATTR_INTB5_100, 
                ApplianceDefs.kATTR_CUSTOM_101, ApplianceDefs.kATTR_TABLOID_EXTRA_120, ApplianceDefs.kATTR_LETTER_R_258, 
                ApplianceDefs.kATTR_A4_R_282, ApplianceDefs.kATTR_UNKNOWN_32767};

			// The combined table passes 2 where the mono and colour tables pass 6; the three
			// builds otherwise differ only in which base OID set they pair with the shared list.
			comboPaperSizes = BuildPaperSizeArray(paperSizeOids, CombinedTotalPaperSizeOids, 2);
			monoPaperSizes = BuildPaperSizeArray(paperSizeOids, MonoPaperSizeOids, 6);
			colorPaperSizes = BuildPaperSizeArray(paperSizeOids, ColorPaperSizeOids, 6);

			//Call the stub method to the OIDs to the
			//Master List located in the base class.
			//You must call this method for the pull protocol to send the oids
			PopulateListWithSnmpTableGetOids();
		}//constructor()


        /// <summary>
        /// Does the page count queries.
        /// </summary>
		protected internal override void DoPageCountQueries()
		{
			// The flag is set only as the last step, so if an exception escapes partway through,
			// the next call starts over with a new pile; once set, later calls keep the earlier
			// results.
			if (!PageCountsQueried)
			{
				// A new Pile replaces anything a failed earlier attempt left behind.
				PageCountsPile = new Pile();

				// FIRST QUERY EOIDs/OIDs AND HOLD MONO/COLOR/COMBINED TOTAL PAGE COUNTS
				TrackedInfo trackInfo = CreatePageCounts(ApplianceDefs.kATTR_PRINT, ApplianceDefs.kATTR_MONOCHROME, ApplianceDefs.kATTR_TOTAL);
				// The mono total reads a specific charge OID; the string argument is the OID's
				// name, passed alongside it.
				queryDiskTotalPageCount(trackInfo, SnmpDefs.kOID_USAGE_PRINTER_MONO_TOTAL_CHARGE, "kOID_USAGE_PRINTER_MONO_TOTAL_CHARGE");
				// The returned count is kept only to decide, further down, whether the combined
				// duplex counts can be derived.
				int monoCount = queryMonoDimplexPageCounts(trackInfo);
				PageCountsPile.addElement(trackInfo);

				trackInfo = CreatePageCounts(ApplianceDefs.kATTR_PRINT, ApplianceDefs.kATTR_COLOR, ApplianceDefs.kATTR_TOTAL);
				queryDiskTotalPageCount(trackInfo, SnmpDefs.kOID_USAGE_PRINTER_COLOR_TOTAL_CHARGE, "kOID_USAGE_PRINTER_COLOR_TOTAL_CHARGE");
				int colorCount = queryColorDimplexPageCounts(trackInfo);
				PageCountsPile.addElement(trackInfo);

				trackInfo = CreatePageCounts(ApplianceDefs.kATTR_PRINT, ApplianceDefs.kATTR_ALL, ApplianceDefs.kATTR_TOTAL);
				// Unlike the mono and colour entries, the combined total call passes no OID, so
				// the base overload chooses what to read.
				queryDiskTotalPageCount(trackInfo);
				// Combined duplex counts are added only when neither per-colour query returned -1.
				// For example, mono 120 and colour 80 are both passed on; if mono is -1, the step
				// is skipped and the ALL entry carries only its disk total.
				if (-1 != monoCount && -1 != colorCount)
				{
					addTotalDimplexPageCounts(trackInfo, monoCount, colorCount);
				}
				PageCountsPile.addElement(trackInfo);

				// Runs after all three total entries are in the pile, which it receives along with
				// the three paper-size tables.
				querySumMonoColorPaperSizeCounts(PageCountsPile, comboPaperSizes, monoPaperSizes, colorPaperSizes);
				PageCountsQueried = true;
			}
		}//DoPageCountQueries()


        /// <summary>
        /// Does the toner information queries.
        /// </summary>
		protected internal override void DoTonerInfoQueries()
		{
			// The 15-second wake-up wait sits inside this guard, so only the first call pays it.
			if (!TonerInfosQueried)
			{
                // wake up unit and snmp agent. Need this for MTN printers, 
				// when sleeping, they do not respond to SMNP requests.
				ThreadManager.Sleep(15000, "phase=item execution, step=wait for wakeup during usage toner info collection");

				TonerInfoPile = new Pile();

				// All four colour entries are created before any query, and every one of them is
				// added to the pile at the end, even when all of its queries yielded nothing.
				TrackedInfo blackInfo = CreateTonerInfo(ApplianceDefs.kATTR_BLACK);
				TrackedInfo cyanInfo = CreateTonerInfo(ApplianceDefs.kATTR_CYAN);
				TrackedInfo magentaInfo = CreateTonerInfo(ApplianceDefs.kATTR_MAGENTA);
				TrackedInfo yellowInfo = CreateTonerInfo(ApplianceDefs.kATTR_YELLOW);

				try
				{
					//Black
					try
					{
						// Each query has its own try so a missing field does not stop the
						// remaining ones; only EapMpsBillingNoDataAddedException is caught, so
						// other exceptions leave the method.
						queryToner_Ink_Levels(blackInfo, SnmpDefs.kOID_BLACK_TONER_LEVEL, SnmpDefs.kOID_BLACK_MAX_TONER_LEVEL);
					}//try
					catch (EapMpsBillingNoDataAddedException) { }

					try
					{
						queryConsumStatManufactDate(blackInfo, SnmpDefs.kOID_BLACK_CART_MANUFACTURE_DATE, ApplianceDefs.kCARTRIDGE_MANUFACTURE_DATE_ELEMENT, "kOID_BLACK_CART_MANUFACTURE_DATE");
					}//try
					catch (EapMpsBillingNoDataAddedException) { }

					try
					{
						// The suffix is the supply index. Black uses 1, cyan 2, magenta 3 and
						// yellow 4, and the same index is used for the verification call, the
						// trap-table keys and the consumable-state OIDs below.
						QueryConsumableModelNumber(blackInfo, SnmpDefs.kOID_PRTMARKERSUPPLIESDESCRIP + "1", ApplianceDefs.kCARTRIDGE_MODEL_NUMBER_ELEMENT, "kOID_PRTMARKERSUPPLIESDESCRIP1");
					}//try
					catch (EapMpsBillingNoDataAddedException) { }

					try
					{
						queryConsumStatCartSerialNum(blackInfo, SnmpDefs.kOID_BLACK_CART_SERIAL_NUMBER, ApplianceDefs.kCARTRIDGE_SERIAL_NUMBER_ELEMENT, "kOID_BLACK_CART_SERIAL_NUMBER");
					}//try
					catch (EapMpsBillingNoDataAddedException) { }

					try
					{
						RetrieveCartridgeVerificationInfo(blackInfo, "1");
					}//try
					catch (EapMpsBillingNoDataAddedException) { }

				}//try
				catch (EapMpsBillingNoDataAddedException) { }

				//Cyan
				try
				{
					queryToner_Ink_Levels(cyanInfo, SnmpDefs.kOID_CYAN_TONER_LEVEL, SnmpDefs.kOID_CYAN_MAX_TONER_LEVEL);
				}//try
				catch (EapMpsBillingNoDataAddedException) { }

				try
				{
					queryConsumStatManufactDate(cyanInfo, SnmpDefs.kOID_CYAN_CART_MANUFACTURE_DATE, ApplianceDefs.kCARTRIDGE_MANUFACTURE_DATE_ELEMENT, "kOID_CYAN_CART_MANUFACTURE_DATE");
				}//try
				catch (EapMpsBillingNoDataAddedException) { }

				try
				{
					QueryConsumableModelNumber(cyanInfo, SnmpDefs.kOID_PRTMARKERSUPPLIESDESCRIP + "2", ApplianceDefs.kCARTRIDGE_MODEL_NUMBER_ELEMENT, "kOID_PRTMARKERSUPPLIESDESCRIP2");
				}//try
				catch (EapMpsBillingNoDataAddedException) { }

				try
				{
					queryConsumStatCartSerialNum(cyanInfo, SnmpDefs.kOID_CYAN_CART_SERIAL_NUMBER, ApplianceDefs.kCARTRIDGE_SERIAL_NUMBER_ELEMENT, "kOID_CYAN_CART_SERIAL_NUMBER");
				}//try
				catch (EapMpsBillingNoDataAddedException) { }

				try
				{
					RetrieveCartridgeVerificationInfo(cyanInfo, "2");
				}//try
				catch (EapMpsBillingNoDataAddedException) { }

				//Magenta
				try
				{
					queryToner_Ink_Levels(magentaInfo, SnmpDefs.kOID_MAGENTA_TONER_LEVEL, SnmpDefs.kOID_MAGENTA_MAX_TONER_LEVEL);
				}//try
				catch (EapMpsBillingNoDataAddedException) { }

				try
				{
					queryConsumStatManufactDate(magentaInfo, SnmpDefs.kOID_MAGENTA_CART_MANUFACTURE_DATE, ApplianceDefs.kCARTRIDGE_MANUFACTURE_DATE_ELEMENT, "kOID_MAGENTA_CART_MANUFACTURE_DATE");
				}//try
				catch (EapMpsBillingNoDataAddedException) { }

				try
				{
					QueryConsumableModelNumber(magentaInfo, SnmpDefs.kOID_PRTMARKERSUPPLIESDESCRIP + "3", ApplianceDefs.kCARTRIDGE_MODEL_NUMBER_ELEMENT, "kOID_PRTMARKERSUPPLIESDESCRIP3");
				}//try
				catch (EapMpsBillingNoDataAddedException) { }

				try
				{
					queryConsumStatCartSerialNum(magentaInfo, SnmpDefs.kOID_MAGENTA_CART_SERIAL_NUMBER, ApplianceDefs.kCARTRIDGE_SERIAL_NUMBER_ELEMENT, "kOID_MAGENTA_CART_SERIAL_NUMBER");
				}//try
				catch (EapMpsBillingNoDataAddedException) { }

				try
				{
					RetrieveCartridgeVerificationInfo(magentaInfo, "3");
				}//try
				catch (EapMpsBillingNoDataAddedException) { }

				//Yellow
				try
				{
					queryToner_Ink_Levels(yellowInfo, SnmpDefs.kOID_YELLOW_TONER_LEVEL, SnmpDefs.kOID_YELLOW_MAX_TONER_LEVEL);
				}//try
				catch (EapMpsBillingNoDataAddedException) { }

				try
				{
					queryConsumStatManufactDate(yellowInfo, SnmpDefs.kOID_YELLOW_CART_MANUFACTURE_DATE, ApplianceDefs.kCARTRIDGE_MANUFACTURE_DATE_ELEMENT, "kOID_YELLOW_CART_MANUFACTURE_DATE");
				}//try
				catch (EapMpsBillingNoDataAddedException) { }

				try
				{
					QueryConsumableModelNumber(yellowInfo, SnmpDefs.kOID_PRTMARKERSUPPLIESDESCRIP + "4", ApplianceDefs.kCARTRIDGE_MODEL_NUMBER_ELEMENT, "kOID_PRTMARKERSUPPLIESDESCRIP4");
				}//try
				catch (EapMpsBillingNoDataAddedException) { }

				try
				{
					queryConsumStatCartSerialNum(yellowInfo, SnmpDefs.kOID_YELLOW_CART_SERIAL_NUMBER, ApplianceDefs.kCARTRIDGE_SERIAL_NUMBER_ELEMENT, "kOID_YELLOW_CART_SERIAL_NUMBER");
				}//try
				catch (EapMpsBillingNoDataAddedException) { }

				try
				{
					RetrieveCartridgeVerificationInfo(yellowInfo, "4");
				}//try
				catch (EapMpsBillingNoDataAddedException) { }

				try
				{
					// Maps each supply index string to a one-element list holding that colour's
					// TrackedInfo. The table goes to queryTrapTable_Toner together with the
					// toner-low and toner-out alert codes.
					Hashtable trapTableApplianceInfoTables = Hashtable.Synchronized(new Hashtable());
					ArrayList blackArray = ArrayList.Synchronized(new ArrayList(1));
					ArrayList cyanArray = ArrayList.Synchronized(new ArrayList(1));
					ArrayList magentaArray = ArrayList.Synchronized(new ArrayList(1));
					ArrayList yellowArray = ArrayList.Synchronized(new ArrayList(1));

					blackArray.Add(blackInfo);
					cyanArray.Add(cyanInfo);
					magentaArray.Add(magentaInfo);
					yellowArray.Add(yellowInfo);

					trapTableApplianceInfoTables["1"] = blackArray;
					trapTableApplianceInfoTables["2"] = cyanArray;
					trapTableApplianceInfoTables["3"] = magentaArray;
					trapTableApplianceInfoTables["4"] = yellowArray;

					queryTrapTable_Toner(trapTableApplianceInfoTables, SnmpDefs.kALERT_TONER_LOW_12, SnmpDefs.kALERT_TONER_OUT_13);
				}//try
				catch (EapMpsBillingNoDataAddedException) { }


				try
				{
					// Appending "1.0" through "4.0" selects each colour's index plus instance
					// zero. All four reads finish before any authentication starts.
					sbyte[] blackMTNValue = QueryBinaryObject(SnmpDefs.kOID_CONSUMABLE_CURRENT_STATE + "1.0", "kOID_CONSUMABLE_CURRENT_STATE1.0");
					sbyte[] cyanMTNValue = QueryBinaryObject(SnmpDefs.kOID_CONSUMABLE_CURRENT_STATE + "2.0", "kOID_CONSUMABLE_CURRENT_STATE2.0");
					sbyte[] magentaMTNValue = QueryBinaryObject(SnmpDefs.kOID_CONSUMABLE_CURRENT_STATE + "3.0", "kOID_CONSUMABLE_CURRENT_STATE3.0");
					sbyte[] yellowMTNValue = QueryBinaryObject(SnmpDefs.kOID_CONSUMABLE_CURRENT_STATE + "4.0", "kOID_CONSUMABLE_CURRENT_STATE4.0");

					// The length comes from the returned array itself. Because the surrounding
					// catch takes every exception type, a null result or failure in any read or
					// call skips the remaining authentications while the colour entries are still
					// added to the pile.
					authenticateCartridge(blackInfo, blackMTNValue, blackMTNValue.Length, SnmpDefs.kZERO, SnmpDefs.kTHREE, SnmpDefs.kVALID_STATUS_MASK);
					authenticateCartridge(cyanInfo, cyanMTNValue, cyanMTNValue.Length, SnmpDefs.kZERO, SnmpDefs.kTHREE, SnmpDefs.kVALID_STATUS_MASK);
					authenticateCartridge(magentaInfo, magentaMTNValue, magentaMTNValue.Length, SnmpDefs.kZERO, SnmpDefs.kTHREE, SnmpDefs.kVALID_STATUS_MASK);
					authenticateCartridge(yellowInfo, yellowMTNValue, yellowMTNValue.Length, SnmpDefs.kZERO, SnmpDefs.kTHREE, SnmpDefs.kVALID_STATUS_MASK);
				}
				catch (Exception) { }


				// Add toner info in series
				//Black
				TonerInfoPile.addElement(blackInfo);
				//Cyan
				TonerInfoPile.addElement(cyanInfo);
				//Magenta
				TonerInfoPile.addElement(magentaInfo);
				//Yellow
				TonerInfoPile.addElement(yellowInfo);

				// The flag is set after the pile holds all four colours.
				TonerInfosQueried = true;
			}
		}//DoTonerInfoQueries()


        /// <summary>
        /// Does the consumable queries.
        /// </summary>
		protected internal override void DoConsumableQueries()
		{
			// Same run-once guard as the other passes.
			if (!ConsumablesQueried)
			{
				ConsumablesPile = new Pile();

				TrackedInfo trackInfo;

				//transfer
				try
				{
					// The entry is created inside the try. If either query throws, the addElement
					// call is skipped and the transfer entry is left out of the pile, unlike the
					// toner entries, which are always added.
					trackInfo = CreateConsumable(ApplianceDefs.kATTR_TRANSFER);

					// Supply index 5 is the transfer unit; the fuser below uses index 6.
					QueryConsumableModelNumber(trackInfo, SnmpDefs.kOID_PRTMARKERSUPPLIESDESCRIP + "5", ApplianceDefs.kCONSUMABLE_MODEL_NUMBER_ELEMENT, "kOID_PRTMARKERSUPPLIESDESCRIP5");

					// Takes the level and maximum-capacity OIDs for the same index, each paired
					// with its name string.
					queryMaintenanceKitsCheckForNeg2(trackInfo, SnmpDefs.kOID_PRTMARKERSUPPLIESLEVEL + "5", SnmpDefs.kOID_PRTMARKERSUPPLIESMAXCAPACITY + "5", "kOID_PRTMARKERSUPPLIESLEVEL5", "kOID_PRTMARKERSUPPLIESMAXCAPACITY5");

					ConsumablesPile.addElement(trackInfo);
				}//try
				catch (EapMpsBillingNoDataAddedException) { }

				//fuser
				try
				{
					trackInfo = CreateConsumable(ApplianceDefs.kATTR_FUSER);
					QueryConsumableModelNumber(trackInfo, SnmpDefs.kOID_PRTMARKERSUPPLIESDESCRIP + "6", ApplianceDefs.kCONSUMABLE_MODEL_NUMBER_ELEMENT, "kOID_PRTMARKERSUPPLIESDESCRIP6");

					// Same query as the transfer step, using the index-6 level and capacity OIDs.
					queryMaintenanceKitsCheckForNeg2(trackInfo, SnmpDefs.kOID_PRTMARKERSUPPLIESLEVEL + "6", SnmpDefs.kOID_PRTMARKERSUPPLIESMAXCAPACITY + "6", "kOID_PRTMARKERSUPPLIESLEVEL6", "kOID_PRTMARKERSUPPLIESMAXCAPACITY6");

					ConsumablesPile.addElement(trackInfo);
				}//try
				catch (EapMpsBillingNoDataAddedException) { }

				// The flag is set even when both entries were dropped, so an empty consumables
				// pile is not queried again.
				ConsumablesQueried = true;
			}
		}//DoConsumableQueries()


        /// <summary>
        /// Does the eio information queries.
        /// </summary>
		protected internal override void DoEioInfoQueries()
		{
			if (!EioInfoQueried)
			{
				EioInfoPile = new Pile();

				// queryEioInfo fills the supplied pile itself; this override only creates the pile
				// and sets the flag.
				queryEioInfo(EioInfoPile);

				EioInfoQueried = true;
			}//if
		}


		/// <summary>
		/// Adds the trap-table OIDs from RetrieveOids.QueryTrapTableToner to the base
		/// OidsListToQuery. The constructor calls it, so the list is extended once per instance,
		/// before any query method can run.
		/// </summary>
		private void PopulateListWithSnmpTableGetOids()
		{
			OidsListToQuery.AddRange(RetrieveOids.QueryTrapTableToner);
		}

	}//class DeviceBucket_34
}//ns
