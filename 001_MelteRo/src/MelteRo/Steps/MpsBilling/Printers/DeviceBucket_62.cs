/*
 * Reads billing data from one printer family, using object IDs from SnmpDefs, into two piles the
 * base class holds: page counts and per-colour toner records. DoPageCountQueries records the mono
 * engine total first and then tries the colour total, which may be missing. DoTonerInfoQueries
 * fills black, cyan, magenta and yellow records with level, model number and serial number. It
 * then reads one state buffer per cartridge and turns its bits into low or out alerts before
 * adding the records to TonerInfoPile. Each method sets a queried flag at its end, so later calls
 * return at once and keep the first result.
 */
using System;
using EapNetworkLib;
using MelteRo.Steps.MpsBilling.Printers.Common;
using MelteRo.Steps.MpsBilling.Core;
using MelteRo.Steps.MpsBilling.Protocols;

namespace MelteRo.Steps.MpsBilling.Printers
{
	/// <summary>
	/// Overrides only the two query steps of SolvoZo. The piles, the queried flags and every query
	/// helper used here are inherited from it.
	/// </summary>
	public class DeviceBucket_62 : SolvoZo
	{
		/// <summary>
		/// Passes the credentials and address straight to the base class and adds no state of its
		/// own.
		/// </summary>
		public DeviceBucket_62(NetLibDeviceCredentials credentials, DeviceAddress deviceAddress) 
			: base(credentials, deviceAddress)
		{
		}

		protected internal override void DoPageCountQueries()
		{
			// Once this flag is set, the pile from the first call is kept, and the device is not
			// asked again.
			if (PageCountsQueried)
				return;

			// A new pile replaces any earlier one, so counts from an unfinished earlier call are
			// dropped.
			PageCountsPile = new Pile();

			// No exception is caught around the mono total, so a failure here leaves the method
			// early with PageCountsQueried still false.
			var monototal = CreatePageCounts(ApplianceDefs.kATTR_PRINT, ApplianceDefs.kATTR_ALL, ApplianceDefs.kATTR_TOTAL);
			QueryEnginePageCount(monototal);
			PageCountsPile.addElement(monototal); 

			// The colour total is optional. If the OID is unsupported or the query adds no data,
			// the addElement below is skipped, and the pile holds only the mono total.
			try
			{
				var colortotal = CreatePageCounts(ApplianceDefs.kATTR_PRINT, ApplianceDefs.kATTR_COLOR, ApplianceDefs.kATTR_TOTAL);
				queryColorPageCount(colortotal);
				PageCountsPile.addElement(colortotal);
			} 
			catch (EapMpsBillingDeviceQueryUnsupportedOidException) { } // Leave blank on not found
			catch (EapMpsBillingNoDataAddedException) { } // Leave blank if not found

			// This is reached only when the mono query succeeded, whatever happened with the
			// colour total.
			PageCountsQueried = true;
		}

		protected internal override void DoTonerInfoQueries()
		{
			if (TonerInfosQueried)
				return;

			// A new pile so that a repeat run after a failure does not add the same colours twice.
			TonerInfoPile = new Pile();

			// All four records are made first so the state-buffer step further down can add alerts
			// to the same objects that are later put into the pile.
			var kTrackedInfo = CreateTonerInfo(ApplianceDefs.kATTR_BLACK);
			var cTrackedInfo = CreateTonerInfo(ApplianceDefs.kATTR_CYAN);
			var mTrackedInfo = CreateTonerInfo(ApplianceDefs.kATTR_MAGENTA);
			var yTrackedInfo = CreateTonerInfo(ApplianceDefs.kATTR_YELLOW);

			bool kPresent = false;
			try
			{
				kPresent = true;

				// Each sub-query has its own try, so a missing level does not stop the model and
				// serial queries for the same colour.
				try
				{
					queryToner_Ink_Levels(kTrackedInfo, SnmpDefs.kOID_BLACK_TONER_LEVEL, SnmpDefs.kOID_BLACK_MAX_TONER_LEVEL);
				}
				catch (EapMpsBillingNoDataAddedException) { } // if not found, leave blank

				try
				{
					// The description OID index 1 pairs with black here. Cyan, magenta and yellow
					// use 2, 3 and 4, the same order as the consumable state suffixes further
					// down.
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

			// Same three queries as black, with cyan OIDs and description index 2.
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

			// Same three queries with magenta OIDs and description index 3.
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

			// Same three queries with yellow OIDs and description index 4.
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
				// All four buffers are fetched before any decoding. If one fetch throws, the catch
				// below skips alert decoding for all four colours.
				var kStateBuf = QueryBinaryObject(SnmpDefs.kOID_CONSUMABLE_CURRENT_STATE + "1.0", "kOID_CONSUMABLE_CURRENT_STATE1.0");
				var cStateBuf = QueryBinaryObject(SnmpDefs.kOID_CONSUMABLE_CURRENT_STATE + "2.0", "kOID_CONSUMABLE_CURRENT_STATE2.0");
				var mStateBuf = QueryBinaryObject(SnmpDefs.kOID_CONSUMABLE_CURRENT_STATE + "3.0", "kOID_CONSUMABLE_CURRENT_STATE3.0");
				var yStateBuf = QueryBinaryObject(SnmpDefs.kOID_CONSUMABLE_CURRENT_STATE + "4.0", "kOID_CONSUMABLE_CURRENT_STATE4.0");

				// Each pair holds a tag and a bit mask and lines up by position with a row of
				// elements. Low maps to ALERT_LOW, and both out and past-out map to ALERT_OUT.
				sbyte[][] maskTagPairs = new [] { new sbyte[] { (sbyte)SnmpDefs.kTWO, SnmpDefs.kLOW_MASK }, 
					new sbyte[] { (sbyte)SnmpDefs.kTWO, SnmpDefs.kOUT_MASK }, 
					new sbyte[] { (sbyte)SnmpDefs.kTWO, SnmpDefs.kPASTOUT_MASK } };
				string[][] elements = new [] { new [] { ApplianceDefs.kTONERCONTROLPANELSTATE_ELEMENT, SnmpDefs.kALERT_LOW },  
					new [] { ApplianceDefs.kTONERCONTROLPANELSTATE_ELEMENT, SnmpDefs.kALERT_OUT }, 
					new [] { ApplianceDefs.kTONERCONTROLPANELSTATE_ELEMENT, SnmpDefs.kALERT_OUT} };

				// Decoding runs only when authenticateCartridge accepts the buffer, given its
				// length, kZERO, kTHREE and kVALID_STATUS_MASK.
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
			// if a control-panel state element was recorded for it.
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

			// Set at the end, after all four colours have been handled.
			TonerInfosQueried = true;
		}
	}
}
