/*
 * Reads billing data from a printer family that also scans and copies, using object IDs from
 * SnmpDefs. Page counts go into PageCountsPile in a fixed order: mono total, colour total, flatbed
 * scan total, copier counts, flatbed-to-copy scans and flatbed-to-folder scans. Toner handling
 * matches the colour-printer pattern. Level, model and serial queries are made per colour, then
 * one state buffer per cartridge is decoded into low or out alerts on the same records before they
 * are added to TonerInfoPile. Each method sets a queried flag at its end, so repeat calls return
 * early.
 */
using System;
using EapNetworkLib;
using MelteRo.Steps.MpsBilling.Printers.Common;
using MelteRo.Steps.MpsBilling.Core;
using MelteRo.Steps.MpsBilling.Protocols;

namespace MelteRo.Steps.MpsBilling.Printers
{
    /// <summary>
    /// Overrides only the two query steps of SolvoZo. The piles, the flags and every query helper
    /// come from the base class.
    /// </summary>
    public class DeviceBucket_63 : SolvoZo
    {
        /// <summary>
        /// Passes both arguments straight to the base class.
        /// </summary>
        public DeviceBucket_63(NetLibDeviceCredentials credentials, DeviceAddress deviceAddress) 
			: base(credentials, deviceAddress)
		{
		}

		protected internal override void DoPageCountQueries()
		{
			// Returns early once counts are loaded, so callers can ask for them many times but the
			// device is queried only once.
			if (PageCountsQueried)
				return;

			// Starts a new pile so counts from an unfinished earlier call are not mixed in.
			PageCountsPile = new Pile();

			// None of the page-count queries in this method is wrapped in a try. The first
			// exception ends the method, and PageCountsQueried stays false, so a later call starts
			// again.
			var monototal = CreatePageCounts(ApplianceDefs.kATTR_PRINT, ApplianceDefs.kATTR_ALL, ApplianceDefs.kATTR_TOTAL);
			QueryEnginePageCount(monototal);
			PageCountsPile.addElement(monototal); 

			// Unlike the simpler colour devices, the colour total is required here. A missing
			// colour counter makes the whole page-count step fail.
			var colortotal = CreatePageCounts(ApplianceDefs.kATTR_PRINT, ApplianceDefs.kATTR_COLOR, ApplianceDefs.kATTR_TOTAL);
			queryColorPageCount(colortotal);
			PageCountsPile.addElement(colortotal);

			// Builds a count keyed by scan, all and total, reads the flatbed scan OID into its
			// total-page element and appends it to the pile in one call.
			queryIntegerObjectAndAddToPile(PageCountsPile, ApplianceDefs.kATTR_SCAN, ApplianceDefs.kATTR_ALL, ApplianceDefs.kATTR_TOTAL,
				ApplianceDefs.kTOTALPAGECOUNT_ELEMENT, SnmpDefs.kOID_SCANNER_FLATBED_PAGE_COUNT, "kOID_SCANNER_FLATBED_PAGE_COUNT");

			// Adds the copier counts to the same pile. Which entries it creates is decided inside
			// the helper.
			queryAllCopierCount(PageCountsPile);

			// Same pattern keyed by the to-copy attribute, read from the copier flatbed OID.
			queryIntegerObjectAndAddToPile(PageCountsPile, ApplianceDefs.kATTR_SCAN, ApplianceDefs.kATTR_ALL, ApplianceDefs.kATTR_TOCOPY,
				ApplianceDefs.kTOTALPAGECOUNT_ELEMENT, SnmpDefs.kOID_COPIER_FLATBED_PAGE_COUNT, "kOID_COPIER_FLATBED_PAGE_COUNT");

			// Same pattern keyed by the to-folder attribute, read from the scan flatbed OID.
			queryIntegerObjectAndAddToPile(PageCountsPile, ApplianceDefs.kATTR_SCAN, ApplianceDefs.kATTR_ALL, ApplianceDefs.kATTR_TOFOLDER,
				ApplianceDefs.kTOTALPAGECOUNT_ELEMENT, SnmpDefs.kOID_SCAN_FLATBED_PAGE_COUNT, "kOID_SCAN_FLATBED_PAGE_COUNT");

			// Reached only when all six count steps have finished without an exception.
			PageCountsQueried = true;
		}
		protected internal override void DoTonerInfoQueries()
		{

			if (TonerInfosQueried)
				return;

			// A new pile so a repeat run after a failure does not list a colour twice.
			TonerInfoPile = new Pile();

			// All four records exist before any query, so the state-buffer step below can add
			// alerts to them.
			var kTrackedInfo = CreateTonerInfo(ApplianceDefs.kATTR_BLACK);
			var cTrackedInfo = CreateTonerInfo(ApplianceDefs.kATTR_CYAN);
			var mTrackedInfo = CreateTonerInfo(ApplianceDefs.kATTR_MAGENTA);
			var yTrackedInfo = CreateTonerInfo(ApplianceDefs.kATTR_YELLOW);

			bool kPresent = false;
			try
			{
				kPresent = true;

				// Each query has its own try, so a missing level, model or serial leaves only that
				// value blank and the others are still read.
				try
				{
					queryToner_Ink_Levels(kTrackedInfo, SnmpDefs.kOID_BLACK_TONER_LEVEL, SnmpDefs.kOID_BLACK_MAX_TONER_LEVEL);
				}
				catch (EapMpsBillingNoDataAddedException) { } // if not found, leave blank

				try
				{
					// Description index 1 pairs with black. Cyan, magenta and yellow use 2, 3 and
					// 4, matching the state buffer suffixes below.
					QueryConsumableModelNumber(kTrackedInfo, SnmpDefs.kOID_PRTMARKERSUPPLIESDESCRIP + "1", ApplianceDefs.kCARTRIDGE_MODEL_NUMBER_ELEMENT, "kOID_PRTMARKERSUPPLIESDESCRIP1");
				}
				catch (EapMpsBillingNoDataAddedException) { } // if not found, leave blank

				try
				{
					queryConsumStatCartSerialNum(kTrackedInfo, SnmpDefs.kOID_BLACK_CART_SERIAL_NUMBER, ApplianceDefs.kCARTRIDGE_SERIAL_NUMBER_ELEMENT, "kOID_BLACK_CART_SERIAL_NUMBER");
				}
				catch (EapMpsBillingNoDataAddedException) { } // if not found, leave blank
			}
			catch (EapMpsBillingNoDataAddedException) { } // Leave blank on not found

			// Same three queries as black, with cyan OIDs and index 2.
			var cPresent = false;
			try 
			{
				cPresent = true;

				try
				{
					queryToner_Ink_Levels(cTrackedInfo, SnmpDefs.kOID_CYAN_TONER_LEVEL, SnmpDefs.kOID_CYAN_MAX_TONER_LEVEL);
				}
				catch (EapMpsBillingNoDataAddedException) { } // if not found, leave blank

				try
				{
					QueryConsumableModelNumber(cTrackedInfo, SnmpDefs.kOID_PRTMARKERSUPPLIESDESCRIP + "2", ApplianceDefs.kCARTRIDGE_MODEL_NUMBER_ELEMENT, "kOID_PRTMARKERSUPPLIESDESCRIP2");
				}
				catch (EapMpsBillingNoDataAddedException) { } // if not found, leave blank

				try
				{
					queryConsumStatCartSerialNum(cTrackedInfo, SnmpDefs.kOID_CYAN_CART_SERIAL_NUMBER, ApplianceDefs.kCARTRIDGE_SERIAL_NUMBER_ELEMENT, "kOID_CYAN_CART_SERIAL_NUMBER");
				}
				catch (EapMpsBillingNoDataAddedException) { } // if not found, leave blank
			}
			catch (EapMpsBillingNoDataAddedException) { } // Leave blank on not found

			// Same three queries with magenta OIDs and index 3.
			var mPresent = false;
			try 
			{
				mPresent = true;

				try
				{
					queryToner_Ink_Levels(mTrackedInfo, SnmpDefs.kOID_MAGENTA_TONER_LEVEL, SnmpDefs.kOID_MAGENTA_MAX_TONER_LEVEL);
				}
				catch (EapMpsBillingNoDataAddedException) { } // if not found, leave blank

				try
				{
					QueryConsumableModelNumber(mTrackedInfo, SnmpDefs.kOID_PRTMARKERSUPPLIESDESCRIP + "3", ApplianceDefs.kCARTRIDGE_MODEL_NUMBER_ELEMENT, "kOID_PRTMARKERSUPPLIESDESCRIP3");
				}
				catch (EapMpsBillingNoDataAddedException) { } // if not found, leave blank

				try
				{
					queryConsumStatCartSerialNum(mTrackedInfo, SnmpDefs.kOID_MAGENTA_CART_SERIAL_NUMBER, ApplianceDefs.kCARTRIDGE_SERIAL_NUMBER_ELEMENT, "kOID_MAGENTA_CART_SERIAL_NUMBER");
				}
				catch (EapMpsBillingNoDataAddedException) { } // if not found, leave blank
			}
			catch (EapMpsBillingNoDataAddedException) { } // Leave blank on not found

			// Same three queries with yellow OIDs and index 4.
			var yPresent = false;
			try 
			{
				yPresent = true;

				try
				{
					queryToner_Ink_Levels(yTrackedInfo, SnmpDefs.kOID_YELLOW_TONER_LEVEL, SnmpDefs.kOID_YELLOW_MAX_TONER_LEVEL);
				}
				catch (EapMpsBillingNoDataAddedException) { } // if not found, leave blank

				try
				{
					QueryConsumableModelNumber(yTrackedInfo, SnmpDefs.kOID_PRTMARKERSUPPLIESDESCRIP + "4", ApplianceDefs.kCARTRIDGE_MODEL_NUMBER_ELEMENT, "kOID_PRTMARKERSUPPLIESDESCRIP4");
				}
				catch (EapMpsBillingNoDataAddedException) { } // if not found, leave blank

				try
				{
					queryConsumStatCartSerialNum(yTrackedInfo, SnmpDefs.kOID_YELLOW_CART_SERIAL_NUMBER, ApplianceDefs.kCARTRIDGE_SERIAL_NUMBER_ELEMENT, "kOID_YELLOW_CART_SERIAL_NUMBER");
				}
				catch (EapMpsBillingNoDataAddedException) { } // if not found, leave blank
			}
			catch (EapMpsBillingNoDataAddedException) { } // Leave blank on not found  
				
			try
			{
				// All four buffers are fetched before decoding begins. If any fetch throws, no
				// colour gets alert elements.
				var kStateBuf = QueryBinaryObject(SnmpDefs.kOID_CONSUMABLE_CURRENT_STATE + "1.0", "kOID_CONSUMABLE_CURRENT_STATE1.0");
				var cStateBuf = QueryBinaryObject(SnmpDefs.kOID_CONSUMABLE_CURRENT_STATE + "2.0", "kOID_CONSUMABLE_CURRENT_STATE2.0");
				var mStateBuf = QueryBinaryObject(SnmpDefs.kOID_CONSUMABLE_CURRENT_STATE + "3.0", "kOID_CONSUMABLE_CURRENT_STATE3.0");
				var yStateBuf = QueryBinaryObject(SnmpDefs.kOID_CONSUMABLE_CURRENT_STATE + "4.0", "kOID_CONSUMABLE_CURRENT_STATE4.0");

				// The tag and mask pairs line up by position with the rows in elements. Low gives
				// ALERT_LOW, while out and past-out both give ALERT_OUT.
				sbyte[][] maskTagPairs = new [] { new sbyte[] { (sbyte)SnmpDefs.kTWO, SnmpDefs.kLOW_MASK }, 
					new sbyte[] { (sbyte)SnmpDefs.kTWO, SnmpDefs.kOUT_MASK }, 
					new sbyte[] { (sbyte)SnmpDefs.kTWO, SnmpDefs.kPASTOUT_MASK } };
				string[][] elements = new [] { new [] { ApplianceDefs.kTONERCONTROLPANELSTATE_ELEMENT, SnmpDefs.kALERT_LOW },  
					new [] { ApplianceDefs.kTONERCONTROLPANELSTATE_ELEMENT, SnmpDefs.kALERT_OUT }, 
					new [] { ApplianceDefs.kTONERCONTROLPANELSTATE_ELEMENT, SnmpDefs.kALERT_OUT} };

				// Alerts are decoded into a record only when authenticateCartridge accepts its
				// buffer, given kZERO, kTHREE and kVALID_STATUS_MASK.
				if (authenticateCartridge(kTrackedInfo, kStateBuf, kStateBuf.Length, SnmpDefs.kZERO, SnmpDefs.kTHREE, SnmpDefs.kVALID_STATUS_MASK))
				{
					decodeByteResults_AddTextInfoElement(kTrackedInfo, kStateBuf, maskTagPairs, elements);
				}

				if (authenticateCartridge(cTrackedInfo, cStateBuf, cStateBuf.Length, SnmpDefs.kZERO, SnmpDefs.kTHREE, SnmpDefs.kVALID_STATUS_MASK))
				{
					decodeByteResults_AddTextInfoElement(cTrackedInfo, cStateBuf, maskTagPairs, elements);
				}

				if (authenticateCartridge(mTrackedInfo, mStateBuf, mStateBuf.Length, SnmpDefs.kZERO, SnmpDefs.kTHREE, SnmpDefs.kVALID_STATUS_MASK))
				{
					decodeByteResults_AddTextInfoElement(mTrackedInfo, mStateBuf, maskTagPairs, elements);
				}

				if (authenticateCartridge(yTrackedInfo, yStateBuf, yStateBuf.Length, SnmpDefs.kZERO, SnmpDefs.kTHREE, SnmpDefs.kVALID_STATUS_MASK))
				{
					decodeByteResults_AddTextInfoElement(yTrackedInfo, yStateBuf, maskTagPairs, elements);
				}
			}
			catch (Exception) { } // Nothing was picked up here

			// A colour's record is added when its present flag is set. Otherwise it is added only
			// if a control-panel state element was set on it.
			if (kPresent)
				TonerInfoPile.addElement(kTrackedInfo);
			else if (kTrackedInfo.getElement(ApplianceDefs.kTONERCONTROLPANELSTATE_ELEMENT) != null)
				TonerInfoPile.addElement(kTrackedInfo);

			if (cPresent)
				TonerInfoPile.addElement(cTrackedInfo);
			else if(cTrackedInfo.getElement(ApplianceDefs.kTONERCONTROLPANELSTATE_ELEMENT) != null)
				TonerInfoPile.addElement(cTrackedInfo);

			if (mPresent)
				TonerInfoPile.addElement(mTrackedInfo);
			else if(mTrackedInfo.getElement(ApplianceDefs.kTONERCONTROLPANELSTATE_ELEMENT) != null)
				TonerInfoPile.addElement(mTrackedInfo);

			if (yPresent)
				TonerInfoPile.addElement(yTrackedInfo);
			else if(yTrackedInfo.getElement(ApplianceDefs.kTONERCONTROLPANELSTATE_ELEMENT) != null)
				TonerInfoPile.addElement(yTrackedInfo);

			// Set last, after the four colours have been handled.
			TonerInfosQueried = true;

		}
    }
}
