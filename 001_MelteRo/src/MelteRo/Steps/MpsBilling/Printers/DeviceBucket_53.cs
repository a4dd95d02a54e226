/*
 * Builds toner, drum consumable and page count records for one device type through the SolvoZo
 * base class; each Do...Queries override runs once and then sets its Queried flag. Toner levels
 * are read per color, and a color's record is added only if its level query completes. The page
 * count is a fixed zero rather than a device reading. The static OID list covers the four color
 * level pairs plus supply index "5", which the drum consumable query reads.
 */
using System;

using MelteRo.Steps.MpsBilling.Core;
using MelteRo.Steps.MpsBilling.Printers.Common;
using MelteRo.Steps.MpsBilling.Protocols;
using EapNetworkLib;

using System.Collections.Generic;
using System.Linq;

namespace MelteRo.Steps.MpsBilling.Printers
{
	public class DeviceBucket_53 : SolvoZo
	{
		/// <summary>
		/// Eleven OIDs: a level and a max level for each of the four colors, then level, max
		/// capacity and description at supply index "5", the same suffix that DoConsumableQueries
		/// appends.
		/// </summary>
		private static readonly string[] bucketLevelOidsToQuery = new string[]
		{
			SnmpDefs.kOID_BLACK_TONER_LEVEL,
            SnmpDefs.kOID_BLACK_MAX_TONER_LEVEL,
			SnmpDefs.kOID_CYAN_TONER_LEVEL,
            SnmpDefs.kOID_CYAN_MAX_TONER_LEVEL,
			SnmpDefs.kOID_MAGENTA_TONER_LEVEL,
            SnmpDefs.kOID_MAGENTA_MAX_TONER_LEVEL,
			SnmpDefs.kOID_YELLOW_TONER_LEVEL,
            SnmpDefs.kOID_YELLOW_MAX_TONER_LEVEL,
			SnmpDefs.kOID_PRTMARKERSUPPLIESLEVEL + "5",
			SnmpDefs.kOID_PRTMARKERSUPPLIESMAXCAPACITY + "5",
			SnmpDefs.kOID_PRTMARKERSUPPLIESDESCRIP + "5"
		};

		public DeviceBucket_53(NetLibDeviceCredentials credentials, DeviceAddress deviceAddress)
			: base(credentials, deviceAddress)
		{
		}

		#region DoXXXInfoQueries Methods


		protected internal override void DoPageCountQueries()
		{
			if (!PageCountsQueried)
			{
				PageCountsPile = new Pile(); // initialize the PageCountsPile
				TrackedInfo thePageCounts = CreatePageCounts(
					ApplianceDefs.kATTR_PRINT,
					ApplianceDefs.kATTR_ALL,
					ApplianceDefs.kATTR_TOTAL);

				// Use a dummy page count.
				TrackedInfo total = new TrackedInfo { Value ="0"};
				// The total is a fixed "0" tagged with the page count source attribute. No SNMP
				// value is read, so this record reports zero whatever the device has printed.
				total.setAttribute(ApplianceDefs.kPAGECOUNTSOURCE_ATTRIBUTE, ApplianceDefs.kATTR_PAGECOUNT);
				thePageCounts.setElement(ApplianceDefs.kTOTALPAGECOUNT_ELEMENT, total);

				PageCountsPile.addElement(thePageCounts);

				// mark that we've already queried the Page Counts
				PageCountsQueried = true;
			}
		}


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

				// succeededBlack becomes true only if the level query returns normally, so an
				// EapMpsBillingNoDataAddedException leaves it false and keeps black out of the
				// pile.
				try
				{
					queryToner_Ink_Levels(theTonerInfoBlack, SnmpDefs.kOID_BLACK_TONER_LEVEL, SnmpDefs.kOID_BLACK_MAX_TONER_LEVEL);
					succeededBlack = true;
				}
				catch (EapMpsBillingNoDataAddedException) { }

				// *************
				// cyan toner
				// track status
				bool succeededCyan = false;

				try
				{
					queryToner_Ink_Levels(theTonerInfoCyan, SnmpDefs.kOID_CYAN_TONER_LEVEL, SnmpDefs.kOID_CYAN_MAX_TONER_LEVEL);
					succeededCyan = true;
				}
				catch (EapMpsBillingNoDataAddedException) { }

				// *************
				// magenta toner
				// track status
				bool succeededMagenta = false;

				try
				{
					queryToner_Ink_Levels(theTonerInfoMagenta, SnmpDefs.kOID_MAGENTA_TONER_LEVEL, SnmpDefs.kOID_MAGENTA_MAX_TONER_LEVEL);
					succeededMagenta = true;
				}
				catch (EapMpsBillingNoDataAddedException) { }

				// *************
				//yellow toner
				// track status
				bool succeededYellow = false;

				try
				{
					queryToner_Ink_Levels(theTonerInfoYellow, SnmpDefs.kOID_YELLOW_TONER_LEVEL, SnmpDefs.kOID_YELLOW_MAX_TONER_LEVEL);
					succeededYellow = true;
				}
				catch (EapMpsBillingNoDataAddedException) { }


				// Records are added in color order, skipping any that failed: if only the cyan
				// query threw, the pile holds black, magenta and yellow.
				if (succeededBlack)
				{
					TonerInfoPile.addElement(theTonerInfoBlack);
				}

				if (succeededCyan)
				{
					TonerInfoPile.addElement(theTonerInfoCyan);
				}

				if (succeededMagenta)
				{
					TonerInfoPile.addElement(theTonerInfoMagenta);
				}

				if (succeededYellow)
				{
					TonerInfoPile.addElement(theTonerInfoYellow);
				}

				// mark that we've already queried the toner info
				TonerInfosQueried = true;
			}
		}


		/// <summary>
		/// Model number and levels for supply index "5" share one try block. If the model number
		/// query throws, the level query is skipped. If either throws
		/// EapMpsBillingNoDataAddedException, the drum record is not added and ConsumablesPile
		/// stays empty.
		/// </summary>
		protected internal override void DoConsumableQueries()
		{
			if (!ConsumablesQueried)
			{
				// initialize the Consumables pile
				ConsumablesPile = new Pile();

				// create a consumable element
				TrackedInfo theConsumableInfo = CreateConsumable(ApplianceDefs.kATTR_DRUM);

				try
				{
					QueryConsumableModelNumber(theConsumableInfo,
											   SnmpDefs.kOID_PRTMARKERSUPPLIESDESCRIP + "5",
											   ApplianceDefs.kCONSUMABLE_MODEL_NUMBER_ELEMENT, "kOID_PRTMARKERSUPPLIESDESCRIP5");
					queryMaintenanceKitsCheckForNeg2(theConsumableInfo,
											   SnmpDefs.kOID_PRTMARKERSUPPLIESLEVEL + "5",
											   SnmpDefs.kOID_PRTMARKERSUPPLIESMAXCAPACITY + "5",
											   "kOID_PRTMARKERSUPPLIESLEVEL5", "kOID_PRTMARKERSUPPLIESMAXCAPACITY5");
					ConsumablesPile.addElement(theConsumableInfo);
				}
				catch (EapMpsBillingNoDataAddedException)
				{
				}

				// Set even when no drum record was added, so a later call does not query again.
				ConsumablesQueried = true;
			}
		}

		#endregion


		#region Helper Functions

		/// <summary>
		/// Wraps each bucket OID in an SnmpGet tuple and appends it to OidsListToQuery.
		/// </summary>
		private void PopulateListWithSnmpGetOids()
		{
			OidsListToQuery.AddRange(
				bucketLevelOidsToQuery.Select(
					x
						=> Tuple.Create(SnmpGetOperationType.SnmpGet, x)));
		}

		#endregion

	}
}
