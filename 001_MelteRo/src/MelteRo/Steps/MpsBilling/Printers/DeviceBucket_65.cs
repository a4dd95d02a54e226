/*
 * Queries a device for page counts, toner status and EIO information, filling each set into its
 * own Pile once per instance. The paper-size table is built once in the constructor and reused by
 * every page-count pass. The toner pass gathers level, manufacture date, model, serial number and
 * verification data. It then decodes the binary consumable-state object into a low or out
 * control-panel state. The record is added when the cartridge flag is set or when a control-panel
 * state was found.
 */
using System;
using MelteRo.Steps.MpsBilling.Core;
using EapNetworkLib;
using MelteRo.Steps.MpsBilling.Printers.Common;
using MelteRo.Steps.MpsBilling.Protocols;

namespace MelteRo.Steps.MpsBilling.Printers 
{
	public class DeviceBucket_65 : SolvoZo
	{
		private readonly string[][] paperSizes;

		public DeviceBucket_65(NetLibDeviceCredentials credentials, DeviceAddress deviceAddress) : base(credentials, deviceAddress)
		{
			var strings = new[]
			{
				ApplianceDefs.kATTR_LETTER_2, ApplianceDefs.kATTR_LEGAL_3, ApplianceDefs.kATTR_A4_26, ApplianceDefs.kATTR_EXEC_1, ApplianceDefs.kATTR_COM10_81,
				ApplianceDefs.kATTR_MONARCH_80, ApplianceDefs.kATTR_INTC5_91, ApplianceDefs.kATTR_INTDL_90, ApplianceDefs.kATTR_JISB5_45, ApplianceDefs.kATTR_INTB5_100,
				ApplianceDefs.kATTR_CUSTOM_101, ApplianceDefs.kATTR_JPOSTD_72, ApplianceDefs.kATTR_A5_25, ApplianceDefs.kATTR_16K_17, ApplianceDefs.kATTR_85X13_10,
				ApplianceDefs.kATTR_55X85_15, ApplianceDefs.kATTR_UNKNOWN_32767
			};
			// Pairs the size names, which end with the unknown-size entry, with MonoPaperSizeOids;
			// queryAllPaperSizePageCounts reuses the result on each page-count pass.
			paperSizes = BuildPaperSizeArray(strings, MonoPaperSizeOids, 6);
		}

		/// <summary>
		/// Executing device specific methods
		/// </summary>
		protected internal override void DoPageCountQueries()
		{
			if (!PageCountsQueried)
			{
				PageCountsPile = new Pile();
				// Only disk-total and mono/duplex counts go into this record; the paper-size,
				// scan, copy, digital-send and fax counts go straight into the pile, and this
				// record is appended last.
				var completePrintPageCounts = CreatePageCounts(ApplianceDefs.kATTR_PRINT, ApplianceDefs.kATTR_ALL, ApplianceDefs.kATTR_TOTAL);

				queryDiskTotalPageCount(completePrintPageCounts);
				queryMonoDimplexPageCounts(completePrintPageCounts);
				queryAllPaperSizePageCounts(PageCountsPile, ApplianceDefs.kATTR_ALL, paperSizes, false);
				queryMopyScanCounts(PageCountsPile);
				queryTotalCopyPrintedCount(PageCountsPile);
				queryCopyJobScanCount(PageCountsPile);
				queryDigitalSendCount(PageCountsPile);
				queryInFaxCounts(PageCountsPile);

				PageCountsPile.addElement(completePrintPageCounts);
				PageCountsQueried = true;
			}
		}

		/// <summary>
		/// Executing device specific methods
		/// </summary>
		protected internal override void DoTonerInfoQueries()
		{
			if (!TonerInfosQueried)
			{
				TonerInfoPile = new Pile();
				TrackedInfo tonerLevel = CreateTonerInfo(ApplianceDefs.kATTR_BLACK);

				bool cartridgeVerified = false;
				try
				{
					cartridgeVerified = true;
					// Each attribute query has its own try, so one missing value does not skip the
					// rest.
					try
					{
					   queryToner_Ink_Levels(tonerLevel, SnmpDefs.kOID_BLACK_TONER_LEVEL, SnmpDefs.kOID_BLACK_MAX_TONER_LEVEL);
					}
					catch (EapMpsBillingNoDataAddedException)  { }

					try
					{
						queryConsumStatManufactDate(tonerLevel, SnmpDefs.kOID_BLACK_CART_MANUFACTURE_DATE, ApplianceDefs.kCARTRIDGE_MANUFACTURE_DATE_ELEMENT, "kOID_BLACK_CART_MANUFACTURE_DATE");
					}
					catch (EapMpsBillingNoDataAddedException)  { }

					try
					{
						QueryConsumableModelNumber(tonerLevel, SnmpDefs.kOID_PRTMARKERSUPPLIESDESCRIP + "1", ApplianceDefs.kCARTRIDGE_MODEL_NUMBER_ELEMENT, "kOID_PRTMARKERSUPPLIESDESCRIP" + "1");
					}
					catch (EapMpsBillingNoDataAddedException)  { }

					try
					{
						queryConsumStatCartSerialNum(tonerLevel, SnmpDefs.kOID_BLACK_CART_SERIAL_NUMBER, ApplianceDefs.kCARTRIDGE_SERIAL_NUMBER_ELEMENT, "kOID_BLACK_CART_SERIAL_NUMBER");
					}
					catch (EapMpsBillingNoDataAddedException)  { }

					try
					{
						RetrieveCartridgeVerificationInfo(tonerLevel, "1");
					}
					catch (EapMpsBillingNoDataAddedException)  { }
				}
				catch (EapMpsBillingNoDataAddedException)  { }
				

				try
				{
					sbyte[] queryResults = QueryBinaryObject(SnmpDefs.kOID_CONSUMABLE_CURRENT_STATE + "1.0", "kOID_CONSUMABLE_CURRENT_STATE" + "1.0");
					// The two flag pairs map to outputs by position: the low mask yields a low
					// state and the out mask an out state, both written to the same control-panel
					// element.
					sbyte[][] byteResultsFlags = { new[] { (sbyte)SnmpDefs.kTWO, SnmpDefs.kLOW_MASK }, new[] { (sbyte)SnmpDefs.kTWO, SnmpDefs.kOUT_MASK } };
					string[][] outputDataElements = { new[] { ApplianceDefs.kTONERCONTROLPANELSTATE_ELEMENT, SnmpDefs.kALERT_LOW }, new[] { ApplianceDefs.kTONERCONTROLPANELSTATE_ELEMENT, SnmpDefs.kALERT_OUT } };

					// Decoding runs only when authenticateCartridge accepts the state bytes
					// against the valid-status mask; any exception, including one from the query,
					// leaves the record with no control-panel state.
					if (authenticateCartridge(tonerLevel, queryResults, queryResults.Length, SnmpDefs.kZERO, SnmpDefs.kTHREE, SnmpDefs.kVALID_STATUS_MASK))
					{
						decodeByteResults_AddTextInfoElement(tonerLevel, queryResults, byteResultsFlags, outputDataElements);
					}
				}
				catch (Exception)  { }

				//If a bucket query succeeds the queried flag needs to be set to true,
				//Even if there is no data. The bucket was able to properly query, 
				//there just wasn't data available to populate.
				if (cartridgeVerified)
				{
					TonerInfoPile.addElement(tonerLevel);
				}
				else if (tonerLevel.getElement(ApplianceDefs.kTONERCONTROLPANELSTATE_ELEMENT) != null)
				{
					TonerInfoPile.addElement(tonerLevel);
				}

				// The flag is set whether or not the record was added, so a later call does not
				// repeat the queries.
				TonerInfosQueried = true;
			}
		}

		/// <summary>
		/// Executing device specific methods
		/// </summary>
		protected internal override void DoEioInfoQueries()
		{
			// Fills a fresh pile with EIO data once; later calls return without querying.
			if (!EioInfoQueried)
			{
				EioInfoPile = new Pile();
				queryEioInfo(EioInfoPile);
				EioInfoQueried = true;
			}
		}
	}
}
