/*
 * Queries an SNMP-managed device for one combined print page-count record and one black toner
 * record, each stored in a fresh Pile. Each Do...Queries method runs once per instance, guarded by
 * its queried flag, which is set after the pile is filled. Toner data is gathered in stages: first
 * the level and model number, then a binary consumable-state object whose low bit is decoded into
 * a control-panel state. That state can then replace an unknown toner level. Failures in each
 * stage are swallowed so the later stages still run.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using MelteRo.Steps.MpsBilling.Core;
using MelteRo.Steps.MpsBilling.Protocols;
using MelteRo.Steps.MpsBilling.Printers.Common;
using EapNetworkLib;

namespace MelteRo.Steps.MpsBilling.Printers 
{
	public class DeviceBucket_64 : SolvoZo
	{
		/// <summary>
		/// OIDs for the black toner level and maximum, the first supply description and the first
		/// consumable-state object, the same values DoTonerInfoQueries reads.
		/// </summary>
		private static readonly string[] bucketLevelOidsToQuery = new[]
		{
			SnmpDefs.kOID_BLACK_TONER_LEVEL, SnmpDefs.kOID_BLACK_MAX_TONER_LEVEL, String.Concat(SnmpDefs.kOID_PRTMARKERSUPPLIESDESCRIP, "1"),
			String.Concat(SnmpDefs.kOID_CONSUMABLE_CURRENT_STATE, "1.0")
		};

		public DeviceBucket_64(NetLibDeviceCredentials credentials, DeviceAddress deviceAddress) : base(credentials, deviceAddress)
		{
		}

		/// <summary>
		/// Executing device specific methods
		/// </summary>
		protected internal override void DoPageCountQueries()
		{
			if (!PageCountsQueried)
			{
				PageCountsPile = new Pile();

				// One print/all/total record collects both engine and duplex counts, and it joins
				// the pile only after both queries have written into it.
				var printTrackedInfo = CreatePageCounts(ApplianceDefs.kATTR_PRINT, ApplianceDefs.kATTR_ALL, ApplianceDefs.kATTR_TOTAL);
				QueryEnginePageCount(printTrackedInfo);
				queryDuplexPageCount(printTrackedInfo);
				PageCountsPile.addElement(printTrackedInfo);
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
					try
					{
						// The level and the model number sit in separate try blocks, so a missing
						// level does not skip the model-number query.
						queryToner_Ink_Levels(tonerLevel, SnmpDefs.kOID_BLACK_TONER_LEVEL, SnmpDefs.kOID_BLACK_MAX_TONER_LEVEL);
					}
					catch (EapMpsBillingNoDataAddedException) {  }

					try
					{
						QueryConsumableModelNumber(tonerLevel, SnmpDefs.kOID_PRTMARKERSUPPLIESDESCRIP + "1", ApplianceDefs.kCARTRIDGE_MODEL_NUMBER_ELEMENT, "kOID_PRTMARKERSUPPLIESDESCRIP" + "1");
					}
					catch (EapMpsBillingNoDataAddedException)  { }
				}
				catch (EapMpsBillingNoDataAddedException)  { }

				try
				{
					sbyte[] queryResults = QueryBinaryObject(SnmpDefs.kOID_CONSUMABLE_CURRENT_STATE + "1.0", "kOID_CONSUMABLE_CURRENT_STATE" + "1.0");

					// Parallel arrays: the flag pair at each index pairs with the output pair at
					// the same index, so the byte at kTWO tested against the low mask yields a low
					// control-panel state.
					sbyte[][] byteResultsFlags = { new[] { (sbyte)SnmpDefs.kTWO, SnmpDefs.kLOW_MASK } };
					string[][] outputDataElements = { new[] { ApplianceDefs.kTONERCONTROLPANELSTATE_ELEMENT, SnmpDefs.kALERT_LOW } };

					// Decoding happens only when authenticateCartridge accepts the state bytes
					// against the valid-status mask; any exception here, including a failed query,
					// leaves the record with no control-panel state.
					if (authenticateCartridge(tonerLevel, queryResults, queryResults.Length, SnmpDefs.kZERO, SnmpDefs.kTHREE, SnmpDefs.kVALID_STATUS_MASK))
					{
						decodeByteResults_AddTextInfoElement(tonerLevel, queryResults, byteResultsFlags, outputDataElements);
					}
				}
				catch (Exception)  { }

				if (tonerLevel.getElement(ApplianceDefs.kTONERCONTROLPANELSTATE_ELEMENT) != null)
				{

					//Only capture the status of "Low" if the verifier confirmed the toner authenticity.
					if (tonerLevel.getElement(ApplianceDefs.kTONERCONTROLPANELSTATE_ELEMENT).Value.Equals(SnmpDefs.kALERT_LOW) & cartridgeVerified)
					{
						// A low control-panel state replaces only an unknown toner level, so a
						// level the device reported is kept.
						if (tonerLevel.getElement(ApplianceDefs.kTONERLEVEL_ELEMENT).Value.Equals(SnmpDefs.kALERT_UNKNOWN))
							tonerLevel.getElement(ApplianceDefs.kTONERLEVEL_ELEMENT).Value = SnmpDefs.kALERT_LOW;
					}
					TonerInfoPile.addElement(tonerLevel);
				}
				else if (cartridgeVerified)
				{
					TonerInfoPile.addElement(tonerLevel);
				}


				TonerInfosQueried = true;
			}
		}

		/// <summary>
		/// This method prepares the parameter list for the snmp query operations.
		/// </summary>
		private void PopulateListWithSnmpGetOids()
		{
			// Batches the toner OIDs as plain SNMP gets, followed by the engine and duplex
			// page-count OID tuples.
			OidsListToQuery.AddRange(bucketLevelOidsToQuery.Select(x => Tuple.Create(SnmpGetOperationType.SnmpGet, x)));
			OidsListToQuery.AddRange(RetrieveOids.QueryEnginePageCountOids);
			OidsListToQuery.AddRange(RetrieveOids.QueryDuplexPageCountOids);
		}
	}
}
