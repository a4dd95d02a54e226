/*
 * Provides shared SNMP query helpers that device subclasses use to gather several kinds of data:
 * page counts, scan and fax totals, toner and maintenance levels, and waste-unit status. Each
 * result is written as a TrackedInfo element, either into a Pile or into the element passed in.
 * Most page counters use OIDs built at run time. loadHrDeviceTable first reads the hrDeviceTable
 * into HrDeviceMap; getDynamicOid then looks up a row by its description and appends that row's
 * index, a counter class and a counter type to a base OID. loadHrDeviceTable must therefore run
 * before any method that calls getDynamicOid, or the lookup throws. Unsupported OIDs are mostly
 * swallowed so one missing counter does not stop the rest.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using MPSBilling.Printers.Common;
using MPSBilling.Protocols;
 

namespace MPSBilling
{
	
	/// <summary>
	/// HrDeviceMap is per-instance state: loadHrDeviceTable fills it, and getDynamicOid and
	/// getDeviceIndex read it.
	/// </summary>
	public abstract class SharpTemplate:DeviceTemplate
	{
		/// <summary>
		/// Upper bound on the hrDeviceTable rows that loadHrDeviceTable reads; it queries rows 1
		/// through 25 and stops earlier at the first failing row.
		/// </summary>
		private const int KMaxDeviceTableSize = 25;
		/// <summary>
		/// These descriptions are keys into HrDeviceMap, so each must equal the device's
		/// hrDeviceDescr text exactly; the dictionary uses the default case-sensitive string
		/// comparison.
		/// </summary>
		private const string KDeviceDescrFax = "FACSIMILE EXPANSION KIT";
		private const string KDeviceDescrNetworkScanner = "NETWORK SCANNER";
		private const string KDeviceDescrCopier = "COPIER";
		private const string KDeviceDescrMultiFunctionalDevice = "MULTI-FUNCTIONAL DEVICE";
		
		/// <summary>
		/// The supply-table prefixes end with a dot so getWasteConsumable can append a unit index
		/// directly.
		/// </summary>
		public static readonly System.String KOidSharpPrtMarkerSuppliesDescrip = "1.3.6.1.2.1.43.11.1.1.6.1.";
		public static readonly System.String KOidSharpPrtMarkerSuppliesLevel = "1.3.6.1.2.1.43.11.1.1.9.1.";
		public static readonly System.String KOidSharpPrtMarkerSuppliesMaxCapacity = "1.3.6.1.2.1.43.11.1.1.8.1.";
		
		/// <summary>
		/// These two prefixes have no trailing dot, so loadHrDeviceTable inserts one before the row
		/// number.
		/// </summary>
		public static readonly System.String KOidSharpHrDeviceDescr = "1.3.6.1.2.1.25.3.2.1.3";
		public static readonly System.String KOidSharpHrDeviceIndex = "1.3.6.1.2.1.25.3.2.1.1";
		/// <summary>
		/// Base OID for getDynamicOid, which appends the device index, counter class and counter
		/// type to it.
		/// </summary>
		public static readonly System.String KOidSharpPageCounterBase = "1.3.6.1.4.1.2385.1.1.19.2.1.3";
		
		/// <summary>
		/// Pairs of model name and model number; getModelNumber compares against element 0 ignoring
		/// case and returns element 1.
		/// </summary>
		readonly System.String[][] modelNameToNumberTable = new []
		                                                    	{
		                                                    		new []{ "HP Color MFP S951dn", "F1J60A" },
		                                                    		new []{ "HP Color MFP S962dn", "F1J61A" },
		                                                    		new []{ "HP Color MFP S970dn", "F1J62A" },
		                                                    		new []{ "HP MFP S956dn", "F1J63A" }
		                                                    	};
		
		// counter types
		protected static readonly int KCounterTypeDocument = 4;
		
		// HRDeviceDescr index
		private readonly Dictionary<string, int> HrDeviceMap = new Dictionary<string, int>();
		
		// constructor 
		protected SharpTemplate(EapNetworkLib.NetLibDeviceCredentials credentials,
		                             EapNetworkLib.DeviceAddress address):base(credentials, address)
		{
		}
		
		/// <summary>
		/// Reads the total counter and stores it with setElement under the total page count key,
		/// replacing any element already there. Query exceptions are not caught here and reach the
		/// caller.
		/// </summary>
		protected void  querySharpEnginePageCount(TrackedInfo pageCountsElement)
		{
			TrackedInfo totalPageCountElement = new TrackedInfo { Value = QueryIntegerObject(SnmpDefs.kOID_CANON_TOTAL1_COUNT, SnmpDefs.kOID_CANON_TOTAL1_COUNT) };
			totalPageCountElement.setAttribute(ApplianceDefs.kPAGECOUNTSOURCE_ATTRIBUTE, ApplianceDefs.kATTR_PAGECOUNT);
			pageCountsElement.setElement(ApplianceDefs.kTOTALPAGECOUNT_ELEMENT, totalPageCountElement);
		}
		
		/// <summary>
		/// Adds the duplex total only when the device supports the OID; an unsupported OID leaves
		/// the element unchanged.
		/// </summary>
		protected void  querySharpDuplexPageCount(TrackedInfo pageCountsElement)
		{
			try
			{
				AddTextInfo(pageCountsElement, MPSBilling.Printers.Common.ApplianceDefs.kTOTALDUPLEXCOUNT_ELEMENT, QueryIntegerObject(SnmpDefs.kOID_CANON_DUPLEX_COUNT, SnmpDefs.kOID_CANON_DUPLEX_COUNT));
			}
			catch (DeviceQueryUnsupportedOidException)
			{
			}
		}
		
		/// <summary>
		/// Adds two print color elements, one per counter type index, both read from the
		/// multi-functional device row. Nothing is caught here, so a missing row or failed query on
		/// the second counter leaves only the first element added.
		/// </summary>
		protected void  querySharpColorPageCounts(Pile root)
		{
			TrackedInfo newPageCountsElement;
			
			string oidToQuery = getDynamicOid(KDeviceDescrMultiFunctionalDevice, KCounterTypeDocument, 8255);
			newPageCountsElement = CreatePageCounts(ApplianceDefs.kATTR_PRINT, ApplianceDefs.kATTR_COLOR, ApplianceDefs.kATTR_COLOR_LARGE);
			querySharpPageCount(newPageCountsElement, oidToQuery);
			root.addElement(newPageCountsElement);
			
			string oidToQuery2 = getDynamicOid(KDeviceDescrMultiFunctionalDevice, KCounterTypeDocument, 12351);
			newPageCountsElement = CreatePageCounts(ApplianceDefs.kATTR_PRINT, ApplianceDefs.kATTR_COLOR, ApplianceDefs.kATTR_COLOR_SMALL);
			querySharpPageCount(newPageCountsElement, oidToQuery2);
			root.addElement(newPageCountsElement);
		}
		
		/// <summary>
		/// Same pattern as the color method, using the monochrome counter type indices.
		/// </summary>
		protected void  querySharpBlackPageCounts(Pile root)
		{
			TrackedInfo newPageCountsElement;
			
			string oidToQuery = getDynamicOid(KDeviceDescrMultiFunctionalDevice, KCounterTypeDocument, 8253);
			newPageCountsElement = CreatePageCounts(ApplianceDefs.kATTR_PRINT, ApplianceDefs.kATTR_MONOCHROME, ApplianceDefs.kATTR_BLACK_LARGE);
			querySharpPageCount(newPageCountsElement, oidToQuery);
			root.addElement(newPageCountsElement);
			
			string oidToQuery2 = getDynamicOid(KDeviceDescrMultiFunctionalDevice, KCounterTypeDocument, 12349);
			newPageCountsElement = CreatePageCounts(ApplianceDefs.kATTR_PRINT, ApplianceDefs.kATTR_MONOCHROME, ApplianceDefs.kATTR_BLACK_SMALL);
			querySharpPageCount(newPageCountsElement, oidToQuery2);
			root.addElement(newPageCountsElement);
		}
		
		/// <summary>
		/// Adds a copy total and, when a second counter differs from it, splits the copy count into
		/// mono and color. Either value failing to parse as a number raises
		/// DeviceQueryGeneralException.
		/// </summary>
		protected void  querySharpCopyTotal(Pile root)
		{
			string value_Renamed;
			
			TrackedInfo newPageCountsElement;
			string oidToQuery = getDynamicOid(KDeviceDescrCopier, KCounterTypeDocument, 60);
			newPageCountsElement = CreatePageCounts(ApplianceDefs.kATTR_COPY, ApplianceDefs.kATTR_ALL, ApplianceDefs.kATTR_TOTAL);
			value_Renamed = QueryCounter32Object(oidToQuery, oidToQuery);
			
			double documentPageCnt;
			try
			{
				documentPageCnt = int.Parse(value_Renamed, CultureInfo.InvariantCulture);
			}
			catch (System.FormatException)
			{
				throw new DeviceQueryGeneralException();
			}
			// The first counter is written as the all-colors copy total, with the page-count
			// source attribute.
			AddTextInfo(newPageCountsElement, MPSBilling.Printers.Common.ApplianceDefs.kTOTALPAGECOUNT_ELEMENT, System.Convert.ToString(documentPageCnt)).setAttribute(MPSBilling.Printers.Common.ApplianceDefs.kPAGECOUNTSOURCE_ATTRIBUTE, MPSBilling.Printers.Common.ApplianceDefs.kATTR_PAGECOUNT);
			root.addElement(newPageCountsElement);
			
			string oidToQuery2 = getDynamicOid(KDeviceDescrCopier, KCounterTypeDocument, 61);
			value_Renamed = QueryCounter32Object(oidToQuery2, oidToQuery2);
			double copyTotalPageCnt;
			try
			{
				copyTotalPageCnt = double.Parse(value_Renamed, CultureInfo.InvariantCulture);
			}
			catch (System.FormatException)
			{
				throw new DeviceQueryGeneralException();
			}
			
			
			// Example: counter 60 reads 1000 and counter 61 reads 700. Mono then gets 700, marked
			// as an image count, and color gets 1000 - 700 = 300. When the two values are equal,
			// neither extra element is added.
			if (!documentPageCnt.Equals(copyTotalPageCnt))
			{
				newPageCountsElement = CreatePageCounts(ApplianceDefs.kATTR_COPY, ApplianceDefs.kATTR_MONOCHROME, ApplianceDefs.kATTR_TOTAL);
				AddTextInfo(newPageCountsElement, MPSBilling.Printers.Common.ApplianceDefs.kTOTALPAGECOUNT_ELEMENT, System.Convert.ToString(copyTotalPageCnt)).setAttribute(MPSBilling.Printers.Common.ApplianceDefs.kPAGECOUNTSOURCE_ATTRIBUTE, MPSBilling.Printers.Common.ApplianceDefs.kATTR_IMAGECOUNT);
				root.addElement(newPageCountsElement);
				
				newPageCountsElement = CreatePageCounts(ApplianceDefs.kATTR_COPY, ApplianceDefs.kATTR_COLOR, ApplianceDefs.kATTR_TOTAL);
				AddTextInfo(newPageCountsElement, MPSBilling.Printers.Common.ApplianceDefs.kTOTALPAGECOUNT_ELEMENT, System.Convert.ToString(documentPageCnt - copyTotalPageCnt)).setAttribute(MPSBilling.Printers.Common.ApplianceDefs.kPAGECOUNTSOURCE_ATTRIBUTE, MPSBilling.Printers.Common.ApplianceDefs.kATTR_PAGECOUNT);
				PageCountsPile.addElement(newPageCountsElement);
			}
		}
		
		/// <summary>
		/// Empty: adds no incoming fax counts.
		/// </summary>
		protected void  querySharpInFaxCounts(Pile root)
		{
		}
		
		/// <summary>
		/// Returns the invalid alert for every alert code.
		/// </summary>
		protected string getTonerColor(int mfpAlertCode)
		{
			return MPSBilling.Protocols.SnmpDefs.kALERT_INVALID;
		}
		
		/// <summary>
		/// A mask matches only when all of its bits are set in the alert code; for example, code
		/// 0x30 with toner mask 0x10 yields out. A mask of 0 always matches, so a call with a zero
		/// mask returns out. Otherwise the result is low.
		/// </summary>
		protected string getTonerAlert(int mfpAlertCode, int tonerOutMask, int bufferOutMask)
		{
			string val;
			if ((mfpAlertCode & tonerOutMask) == tonerOutMask || (mfpAlertCode & bufferOutMask) == bufferOutMask)
			{
				val = MPSBilling.Protocols.SnmpDefs.kALERT_OUT;
			}
			else
			{
				val = MPSBilling.Protocols.SnmpDefs.kALERT_LOW;
			}
			return val;
		}
		
		/// <summary>
		/// Returns false for every alert code.
		/// </summary>
		protected bool isTonerWasteBottleAlert(int mfpAlertCode)
		{
			return false;
		}
		
		/// <summary>
		/// Walks three parallel arrays row by row: comboArray[i] supplies the total OID, and
		/// monoArray[i] and colorArray[i] supply the simplex and duplex count and unit OIDs. For
		/// each row with a positive total, it fills a mono element, a color element and a combined
		/// element holding their sum. All three are added to root only if at least one simplex or
		/// duplex query succeeded. monoArray and colorArray need at least as many rows as
		/// comboArray.
		/// </summary>
		protected void  querySumMonoColorPaperSizeCounts(Pile root, System.String[][] comboArray, System.String[][] monoArray, System.String[][] colorArray)
		{
			for (int i = 0; i < comboArray.Length; i++)
			{
				bool simplexQueries = false;
				bool duplexQueries = false;
				TrackedInfo comboPageCountsElement = CreatePageCounts(ApplianceDefs.kATTR_PRINT, ApplianceDefs.kATTR_ALL, comboArray[i][KPaperAttr]);
				TrackedInfo monoPageCountsElement = CreatePageCounts(ApplianceDefs.kATTR_PRINT, ApplianceDefs.kATTR_MONOCHROME, monoArray[i][KPaperAttr]);
				TrackedInfo colorPageCountsElement = CreatePageCounts(ApplianceDefs.kATTR_PRINT, ApplianceDefs.kATTR_COLOR, colorArray[i][KPaperAttr]);
				
				try
				{
					float comboPageCount = (queryTotalPaperSizeCount(comboArray[i][KPaperTotalCharge], false));
					// queryTotalPaperSizeCount clamps negatives to 0, so this skips rows whose
					// total is zero or negative. It also skips NaN, because the comparison is
					// false for it.
					if (!(0f < comboPageCount))
					{
						continue;
					}
				}
				catch (DeviceQueryUnsupportedOidException)
				{
					continue;
				}
				
				try
				{
					// If any of these three entries is null, the whole block is skipped, including
					// duplex, which is nested inside it.
					if (monoArray[i][KPaperSimplexCount] != null && monoArray[i][KPaperSimplexUnit] != null && colorArray[i][KPaperSimplexCount] != null)
					{
						
						// The unit is read once from the mono array and reused for the mono, color
						// and combined elements.
						string valueSimplexUnit = QueryFloatObject(monoArray[i][KPaperSimplexUnit], false, "kPAPER_SIMPLEX_UNIT");
						
						int monoSimplexPageCount = - 1;
						int colorSimplexPageCount = - 1;
						int comboSimplexPageCount = - 1;
						
						// mono
						try
						{
							monoSimplexPageCount = queryPaperSizeCount(monoPageCountsElement, monoArray[i][KPaperSimplexCount], ApplianceDefs.kSIMPLEXCOUNT_ELEMENT);
							AddTextInfo(monoPageCountsElement, ApplianceDefs.kSIMPLEXUNIT_ELEMENT, valueSimplexUnit);
							
							// A negative mono count contributes 0 to the combined count, and an
							// unsupported mono OID also starts it at 0, so color can still be
							// added. Example: mono -1 and color 40 give a combined count of 40.
							if (monoSimplexPageCount >= 0)
							{
								comboSimplexPageCount = monoSimplexPageCount;
							}
							else
							{
								comboSimplexPageCount = 0;
							}
							
							simplexQueries = true;
						}
						catch (DeviceQueryUnsupportedOidException)
						{
							comboSimplexPageCount = 0;
						}
						
						// color
						try
						{
							colorSimplexPageCount = queryPaperSizeCount(colorPageCountsElement, colorArray[i][KPaperSimplexCount], ApplianceDefs.kSIMPLEXCOUNT_ELEMENT);
							AddTextInfo(colorPageCountsElement, ApplianceDefs.kSIMPLEXUNIT_ELEMENT, valueSimplexUnit);
							
							// A negative color count is left out of the sum.
							if (colorSimplexPageCount >= 0)
							{
								comboSimplexPageCount += colorSimplexPageCount;
							}
							
							simplexQueries = true;
						}
						catch (DeviceQueryUnsupportedOidException)
						{
						}
						
						if (simplexQueries)
						{
							AddTextInfo(comboPageCountsElement, ApplianceDefs.kSIMPLEXCOUNT_ELEMENT, comboSimplexPageCount.ToString());
							AddTextInfo(comboPageCountsElement, ApplianceDefs.kSIMPLEXUNIT_ELEMENT, valueSimplexUnit);
						}
						
						try
						{
							if (monoArray[i][KPaperDuplexCount] != null && monoArray[i][KPaperDuplexUnit] != null && colorArray[i][KPaperDuplexCount] != null)
							{
								
								string valueDuplexUnit = QueryFloatObject(monoArray[i][KPaperDuplexUnit], false, "");

								// When the device counts duplex by impressions,
								// queryPaperSizeCount halves each duplex count and the unit is
								// doubled here. Example: 500 impressions become 250, and a unit of
								// 0.5 becomes 1, so count times unit stays 250.
								if (impressionBasedDuplexCountsAreEnabled())
								{
									// A unit string that is not a number throws FormatException,
									// which none of the surrounding handlers catch.
									var temp = float.Parse(valueDuplexUnit, CultureInfo.InvariantCulture);
									temp *= 2;
									valueDuplexUnit = temp.ToString(CultureInfo.InvariantCulture);
								}

								int comboDuplexPageCount = - 1;
								try
								{
									// The duplex results reuse the simplex count variables,
									// because the simplex values are no longer needed at this
									// point.
									monoSimplexPageCount = queryPaperSizeCount(monoPageCountsElement, monoArray[i][KPaperDuplexCount], ApplianceDefs.kDUPLEXCOUNT_ELEMENT);
									AddTextInfo(monoPageCountsElement, ApplianceDefs.kDUPLEXUNIT_ELEMENT, valueDuplexUnit);
									
									if (monoSimplexPageCount >= 0)
									{
										comboDuplexPageCount = monoSimplexPageCount;
									}
									else
									{
										comboDuplexPageCount = 0;
									}
									
									duplexQueries = true;
								}
								catch (DeviceQueryUnsupportedOidException)
								{
									comboDuplexPageCount = 0;
								}

								try
								{
									colorSimplexPageCount = queryPaperSizeCount(colorPageCountsElement, colorArray[i][KPaperDuplexCount], ApplianceDefs.kDUPLEXCOUNT_ELEMENT);
									AddTextInfo(colorPageCountsElement, ApplianceDefs.kDUPLEXUNIT_ELEMENT, valueDuplexUnit);
									
									if (colorSimplexPageCount >= 0)
									{
										comboDuplexPageCount += colorSimplexPageCount;
									}
									
									duplexQueries = true;
								}
								catch (DeviceQueryUnsupportedOidException)
								{
								}
								
								if (duplexQueries)
								{
									AddTextInfo(comboPageCountsElement, ApplianceDefs.kDUPLEXCOUNT_ELEMENT, comboDuplexPageCount.ToString(CultureInfo.InvariantCulture));
									AddTextInfo(comboPageCountsElement, ApplianceDefs.kDUPLEXUNIT_ELEMENT, valueDuplexUnit);
								}
							}
						}
						catch (DeviceQueryUnsupportedOidException)
						{
						}
						
					}
					
					
				}
				catch (DeviceQueryUnsupportedOidException)
				{
				}
				
				// A row whose simplex and duplex queries were all unsupported adds nothing, even
				// though its total was positive.
				if (simplexQueries || duplexQueries)
				{
					root.addElement(comboPageCountsElement);
					root.addElement(monoPageCountsElement);
					root.addElement(colorPageCountsElement);
				}
			}
		}
		
		/// <summary>
		/// Reads an integer counter and records it under countType, then returns it. Duplex counts
		/// on impression-based devices are first halved by integer division, so 501 becomes 250.
		/// Negative values are stored and returned unchanged.
		/// </summary>
		protected int queryPaperSizeCount(TrackedInfo pageCounts, string oidToQuery, string countType)
		{
			int iPageCnt = int.Parse(QueryIntegerObject(oidToQuery, false, oidToQuery), CultureInfo.InvariantCulture);
			if (countType.Equals(ApplianceDefs.kDUPLEXCOUNT_ELEMENT) && impressionBasedDuplexCountsAreEnabled())
			{
				iPageCnt /= 2;
			}
			AddTextInfo(pageCounts, countType, iPageCnt.ToString());
			return iPageCnt;
		}
		
		/// <summary>
		/// Parses the float counter and clamps negatives to 0; retryUnsupportedOid is passed
		/// through to QueryFloatObject.
		/// </summary>
		protected float queryTotalPaperSizeCount(string oidTotalCount, bool retryUnsupportedOid)
		{
			float fPageCount = float.Parse(QueryFloatObject(oidTotalCount, retryUnsupportedOid, oidTotalCount), CultureInfo.InvariantCulture);
			if (0f > fPageCount)
			{
				fPageCount = 0;
			}
			return fPageCount;
		}

		/// <summary>
		/// Queries the device on every call, with no caching, and returns true only when the reply
		/// is exactly "2". An unsupported OID means false; any other query exception reaches the
		/// caller.
		/// </summary>
		protected bool impressionBasedDuplexCountsAreEnabled() {
			bool value = false;
			try {
				var result = QueryIntegerObject(SnmpDefs.kOID_IMPRESSION_BASED_DUPLEX_COUNT_SUPPORTED, false, SnmpDefs.kOID_IMPRESSION_BASED_DUPLEX_COUNT_SUPPORTED);
				if (result.Equals("2")) {
					value = true;
				}
			} catch (DeviceQueryUnsupportedOidException ) {

			}

			return value;
		}
		
		
		/// <summary>
		/// Empty override: adds no EIO data.
		/// </summary>
		protected override internal void  DoEioInfoQueries()
		{
		}
		
		/// <summary>
		/// Stores the Counter32 reply string as it is, without parsing, and marks it as a
		/// page-count source.
		/// </summary>
		protected void  querySharpPageCount(TrackedInfo newPageCountsElement, string oid)
		{
			string value_Renamed;
			value_Renamed = QueryCounter32Object(oid, oid);
			AddTextInfo(newPageCountsElement, MPSBilling.Printers.Common.ApplianceDefs.kTOTALPAGECOUNT_ELEMENT, value_Renamed).setAttribute(MPSBilling.Printers.Common.ApplianceDefs.kPAGECOUNTSOURCE_ATTRIBUTE, MPSBilling.Printers.Common.ApplianceDefs.kATTR_PAGECOUNT);
		}
		
		/// <summary>
		/// Turns a supply level and maximum into a percentage string or an alert word and adds it
		/// as the toner level. Unsupported OIDs and other query failures become
		/// NoDataAddedException.
		/// </summary>
		protected override internal void  queryToner_Ink_Levels(TrackedInfo tonerInfoElement, string levelOidToQuery, string maxOidToQuery)
		{
			try
			{
				int tonerLevel = int.Parse(QueryIntegerObject(levelOidToQuery, levelOidToQuery));
				
				int computedTonerLevel = tonerLevel;
				string strValue = "";
				
				if (0 <= tonerLevel)
				{
					int tonerMaxLevel = int.Parse(QueryIntegerObject(maxOidToQuery, maxOidToQuery));
					if (tonerMaxLevel > 0)
					{
						// Integer percentage, rounded down: level 450 with maximum 600 gives 75. A
						// result above 100 or below 0 becomes unknown.
						computedTonerLevel = (tonerLevel * 100) / tonerMaxLevel;
						if (100 < computedTonerLevel || 0 > computedTonerLevel)
						{
							strValue = (computedTonerLevel == - 3) ? MPSBilling.Protocols.SnmpDefs.kALERT_LOW : MPSBilling.Protocols.SnmpDefs.kALERT_UNKNOWN;
						}
						else
						{
							strValue = computedTonerLevel.ToString(CultureInfo.InvariantCulture);
						}
					}
					else
					{
						strValue = MPSBilling.Protocols.SnmpDefs.kALERT_UNKNOWN;
					}
				}
				else
				{
					// A negative level skips the maximum query: -3 maps to low and any other
					// negative value to unknown.
					strValue = (computedTonerLevel == - 3)?MPSBilling.Protocols.SnmpDefs.kALERT_LOW:MPSBilling.Protocols.SnmpDefs.kALERT_UNKNOWN;
				}
				
				// Exactly 100 is reported as OK instead of the number. This also happens when the
				// raw level is 100 and the maximum is 0 or negative, because computedTonerLevel
				// still holds the raw level then.
				if (100 == computedTonerLevel)
				{
					strValue = MPSBilling.Protocols.SnmpDefs.kALERT_OK;
				}
				
				AddTextInfo(tonerInfoElement, MPSBilling.Printers.Common.ApplianceDefs.kTONERLEVEL_ELEMENT, strValue);
			}
			catch (DeviceQueryUnsupportedOidException)
			{
				throw new NoDataAddedException("Caught Unsupported OID Exception");
			}
			catch (DeviceQueryException)
			{
				throw new NoDataAddedException("Caught Query Exception");
			}
		}
		
		/// <summary>
		/// Maps the level directly, without using a maximum: 100 or more is out, 0 to 99 is the
		/// number itself, -3 is low and -1 is failure. Anything else, such as -2, is unknown.
		/// </summary>
		protected void  queryMaintenanceKitsCheckForNeg2(TrackedInfo consumableElement, string levelOidToQuery, string maxOidToQuery, bool invertLogic)
		{
			try
			{
				int tonerLvl = int.Parse(QueryIntegerObject(levelOidToQuery, levelOidToQuery));
				string strValue;
				if (tonerLvl >= 100)
				{
					strValue = MPSBilling.Protocols.SnmpDefs.kALERT_OUT;
				}
				else if (tonerLvl >= 0)
				{
					strValue = tonerLvl.ToString(CultureInfo.InvariantCulture);
				}
				else if (tonerLvl == - 3)
				{
					strValue = MPSBilling.Protocols.SnmpDefs.kALERT_LOW;
				}
				else if (tonerLvl == - 1)
				{
					strValue = MPSBilling.Protocols.SnmpDefs.kALERT_FAILURE;
				}
				else
				{
					strValue = MPSBilling.Protocols.SnmpDefs.kALERT_UNKNOWN;
				}
				
				AddTextInfo(consumableElement, MPSBilling.Printers.Common.ApplianceDefs.kMAINTENANCE_KIT_ELEMENT, strValue);
			}
			catch (DeviceQueryUnsupportedOidException)
			{
				throw new NoDataAddedException("Caught Unsupported OID Exception");
			}
			catch (DeviceQueryException)
			{
				throw new NoDataAddedException("Caught DeviceQueryException Exception");
			}
		}
		
		/// <summary>
		/// Reads the description and level of the supply at unitIndex, maps the level to an alert
		/// word and adds a collection-unit consumable to ConsumablesPile. Any exception, including
		/// a parse failure, is logged and no element is added.
		/// </summary>
		protected void  getWasteConsumable(System.String unitIndex)
		{
			try
			{
				string consumableDescription;
				string jobCountValue;
				string tonerLevelAsString;
				TrackedInfo newConsumableElement;
				
				newConsumableElement = CreateConsumable(ApplianceDefs.kATTR_COLLECTION_UNIT);
				consumableDescription = QueryAsciiStringObject(KOidSharpPrtMarkerSuppliesDescrip + unitIndex, KOidSharpPrtMarkerSuppliesDescrip + unitIndex);
				jobCountValue = QueryIntegerObject(KOidSharpPrtMarkerSuppliesLevel + unitIndex, KOidSharpPrtMarkerSuppliesLevel + unitIndex);
				int jobCountInt = int.Parse(jobCountValue, CultureInfo.InvariantCulture);
				// Only 0, -1, -3 and 100 map to specific alerts; every other level, such as 50, is
				// unknown.
				switch (jobCountInt)
				{
					case 0: 
						tonerLevelAsString = MPSBilling.Protocols.SnmpDefs.kALERT_OUT;
						break;
					
					case - 1: 
						tonerLevelAsString = MPSBilling.Protocols.SnmpDefs.kALERT_OUT;
						break;
					
					case - 3: 
						tonerLevelAsString = MPSBilling.Protocols.SnmpDefs.kALERT_LOW;
						break;
					
					case 100: 
						tonerLevelAsString = MPSBilling.Protocols.SnmpDefs.kALERT_OK;
						break;
					
					default: 
						tonerLevelAsString = MPSBilling.Protocols.SnmpDefs.kALERT_UNKNOWN;
						break;
					
				}
				
				AddTextInfo(newConsumableElement, MPSBilling.Printers.Common.ApplianceDefs.kCONSUMABLE_MODEL_NUMBER_ELEMENT, consumableDescription);
				AddTextInfo(newConsumableElement, MPSBilling.Printers.Common.ApplianceDefs.kMAINTENANCE_KIT_ELEMENT, tonerLevelAsString);
				ConsumablesPile.addElement(newConsumableElement);
			}
			catch (DeviceQueryUnsupportedOidException ex)
			{
				Log.Log("Waste kit not found. OID=" + KOidSharpPrtMarkerSuppliesDescrip + unitIndex + "  " + ex.Message);
			}
			catch (DeviceQueryException unex)
			{
				Log.Log("Waste kit not found. OID=" + KOidSharpPrtMarkerSuppliesDescrip + unitIndex + "  " + unex.Message);
			}
			catch (System.Exception ex)
			{
				Log.Log("Waste kit not found. OID=" + KOidSharpPrtMarkerSuppliesDescrip + unitIndex + "  " + ex.Message);
			}
		}
		
		/// <summary>
		/// Compares the device's model name with each table entry, ignoring case, and returns the
		/// paired number, or "Unknown" when nothing matches.
		/// </summary>
		public string getModelNumber()
		{
			string val = "Unknown";
			string modelName = GetModelName().ToUpperInvariant();
			foreach (var modelNameAndNumberArr in modelNameToNumberTable)
			{
				var upperModelName = modelNameAndNumberArr[0].ToUpperInvariant();
				if (modelName.Equals(upperModelName))
				{
					val = modelNameAndNumberArr[1];
					break;
				}
			}
			return val;
		}
		
		/// <remarks>Uses data from the hrDeviceTable which is: OID= 1.3.6.1.2.1.25.3.2 </remarks>
		protected void  loadHrDeviceTable()
		{
			// Reads the description and index of rows 1 to KMaxDeviceTableSize and maps each
			// description to its index. Any exception ends the scan, keeping the rows read so far.
			// A repeated description keeps the index from the later row.
			int loadCount = 0;
			for (int descrIndex = 0; descrIndex < KMaxDeviceTableSize; descrIndex++)
			{
				try
				{
					// query device device
					string deviceDescr = QueryAsciiStringObject(KOidSharpHrDeviceDescr + "." + (descrIndex + 1), KOidSharpHrDeviceDescr + "." + (descrIndex + 1));
					
					// query device index
					int deviceIndex = int.Parse(QueryCounter32Object(KOidSharpHrDeviceIndex + "." + (descrIndex + 1), KOidSharpHrDeviceIndex + "." + (descrIndex + 1)), CultureInfo.InvariantCulture);
					
					// add to dictionary table
					HrDeviceMap[deviceDescr] = deviceIndex;
					Log.Log("   " + deviceDescr + " -> " + deviceIndex);
					loadCount++;
				}
				catch (DeviceQueryGeneralException ex)
				{
					Log.Log("Encountered exception." + (!string.IsNullOrEmpty(ex.Message) ? "Message = " + ex.Message : ""));
					break;
				}
				catch (DeviceQueryUnsupportedOidException ex)
				{
					Log.Log("Encountered exception." + (!string.IsNullOrEmpty(ex.Message) ? "Message = " + ex.Message : ""));
					break;
				}
				catch (System.Exception ex)
				{
					Log.Log("Encountered exception." + (!string.IsNullOrEmpty(ex.Message) ? "Message = " + ex.Message : ""));
					break;
				}
			}
			Log.Log("HrDeviceTable loaded with " + loadCount + " entries.");
		}
		
		/// <remarks>
		/// NOTE: When calling this function it is expected that the "HrDeviceMap" 
		/// variable is populated using loadHrDeviceTable()
		/// </remarks>
		protected string getDynamicOid(string deviceIndexDescr, int counterClassIndex, int counterTypeIndex)
		{
			// Example: if HrDeviceMap maps the copier description to 2, counter class 4 and type
			// 60 give the base OID followed by .2.4.60.
			string dynamicOid = KOidSharpPageCounterBase + "." +
				getDeviceIndex(deviceIndexDescr) + "." +
				counterClassIndex + "." +
				counterTypeIndex;
			
			return dynamicOid;
		}
		
		protected int getDeviceIndex(System.String description)
		{
			// The dictionary indexer throws KeyNotFoundException for a description that
			// loadHrDeviceTable did not load.
			return HrDeviceMap[description];
		}
		
		
		// DigitalSend group functions
		protected void  querySharpDigitalSendTotal(Pile root)
		{
			// USE NETWORKD SCANNER INDEX 
			try
			{
				// Any failure, including a missing scanner row, is logged and nothing is added.
				TrackedInfo newPageCountsElement;
				string oidToQuery = getDynamicOid(KDeviceDescrNetworkScanner, KCounterTypeDocument, 50);
				newPageCountsElement = CreatePageCounts(ApplianceDefs.kATTR_DIGITAL_SEND, ApplianceDefs.kATTR_ALL, ApplianceDefs.kATTR_TOTAL);
				querySharpPageCount(newPageCountsElement, oidToQuery);
				root.addElement(newPageCountsElement);
			}
			catch (Exception ex)
			{
				Log.Log("Encountered exception." + (!string.IsNullOrEmpty(ex.Message) ? "Message = " + ex.Message : ""));
			}
		}

		/// <summary>
		/// Receive and send totals are read in separate try blocks, so one failing still lets the
		/// other be added.
		/// </summary>
		protected void  querySharpFaxTotal(Pile root)
		{
			// USE FACSIMILE EXPANSION KIT INDEX 
			try
			{
				TrackedInfo newPageCountsElement;
				string oidToQuery = getDynamicOid(KDeviceDescrFax, KCounterTypeDocument, 61);
				newPageCountsElement = CreatePageCounts(ApplianceDefs.kATTR_FAXREC, ApplianceDefs.kATTR_ALL, ApplianceDefs.kATTR_TOTAL);
				querySharpPageCount(newPageCountsElement, oidToQuery);
				root.addElement(newPageCountsElement);

			}
			catch (Exception ex)
			{
				Log.Log("Encountered exception." + (!string.IsNullOrEmpty(ex.Message) ? "Message = " + ex.Message : ""));
			}
			
			// TX
			try
			{
				TrackedInfo newPageCountsElement;
				string oidToQuery = getDynamicOid(KDeviceDescrFax, KCounterTypeDocument, 51);
				newPageCountsElement = CreatePageCounts(ApplianceDefs.kATTR_FAXSEND, ApplianceDefs.kATTR_ALL, ApplianceDefs.kATTR_TOTAL);
				querySharpPageCount(newPageCountsElement, oidToQuery);
				root.addElement(newPageCountsElement);
			}
			catch (Exception ex)
			{
				Log.Log("Encountered exception." + (!string.IsNullOrEmpty(ex.Message) ? "Message = " + ex.Message : ""));
			}
		}
		
		/// <summary>
		/// The mono and color scan totals each fail independently and are only logged.
		/// </summary>
		protected void  querySharpScanTotal(Pile root)
		{
			// USE NETWORK SCANNER INDEX 
			
			// scan mono
			try
			{
				TrackedInfo newPageCountsElement;
				string oidToQuery = getDynamicOid(KDeviceDescrNetworkScanner, KCounterTypeDocument, 51);
				newPageCountsElement = CreatePageCounts(ApplianceDefs.kATTR_SCAN, ApplianceDefs.kATTR_MONOCHROME, ApplianceDefs.kATTR_TOTAL);
				querySharpPageCount(newPageCountsElement, oidToQuery);
				root.addElement(newPageCountsElement);
			}
			catch (Exception ex)
			{
				Log.Log("Encountered exception." + (!string.IsNullOrEmpty(ex.Message) ? "Message = " + ex.Message : ""));
			}
			
			// scan color
			try
			{
				TrackedInfo newPageCountsElement;
				string oidToQuery = getDynamicOid(KDeviceDescrNetworkScanner, KCounterTypeDocument, 53);
				newPageCountsElement = CreatePageCounts(ApplianceDefs.kATTR_SCAN, ApplianceDefs.kATTR_COLOR, ApplianceDefs.kATTR_TOTAL);
				querySharpPageCount(newPageCountsElement, oidToQuery);
				root.addElement(newPageCountsElement);
			}
			catch (Exception ex)
			{
				Log.Log("Encountered exception." + (!string.IsNullOrEmpty(ex.Message) ? "Message = " + ex.Message : ""));
			}
			
			// total scan count
			System.String pageCount = "";
			try
			{
				// Only an unsupported OID is caught here, and it ends the method without a total
				// element. Other failures, including a missing scanner row, reach the caller.
				var oidToQuery = getDynamicOid(KDeviceDescrNetworkScanner, KCounterTypeDocument, 501);
				pageCount = QueryIntegerObject(oidToQuery, oidToQuery);
			}
			catch (DeviceQueryUnsupportedOidException ex)
			{
				Log.Log("Encountered exception." + (!string.IsNullOrEmpty(ex.Message) ? "Message = " + ex.Message : ""));
				return ;
			}
			
			// The total is stored as returned, with no page-count source attribute.
			TrackedInfo trackedInfo = CreatePageCounts(ApplianceDefs.kATTR_SCAN, ApplianceDefs.kATTR_ALL, ApplianceDefs.kATTR_TOTAL);
			
			AddTextInfo(trackedInfo, MPSBilling.Printers.Common.ApplianceDefs.kTOTALPAGECOUNT_ELEMENT, pageCount);
			
			root.addElement(trackedInfo);
		}
	}
}
