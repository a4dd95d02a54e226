using MelteRo.Steps.MpsBilling;
using MelteRo.Steps.MpsBilling.Core;
using MelteRo.Steps.MpsBilling.Printers.Common;
using MelteRo.Steps.MpsBilling.Protocols;
using EapNetworkLib;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Runtime.CompilerServices;
using System.Text;

namespace MelteRo.Steps.MpsBilling.Printers
{
	public abstract partial class DeviceTemplate : IDevice
	{
		/// <summary>
		/// Must run before any query helper, because every Query is built from the credentials,
		/// DeviceAddress and SnmpManager set here. A second call replaces the piles and clears
		/// OidsListToQuery, dropping anything gathered earlier.
		/// </summary>
		public void Init(EapNetworkLib.NetLibDeviceCredentials creds, EapNetworkLib.DeviceAddress deviceAddress)
		{
			credentials = creds;
			DeviceAddress = deviceAddress;
			Log = new MelteRo.Steps.MpsBilling.Core.ApplianceLogger(typeof(DeviceTemplate));
			CreatePiles();
			CreateSnmpMgr();
			OidsListToQuery = new List<Tuple<EapNetworkLib.SnmpGetOperationType, string>>();
		}

		/// <summary>
		/// Each category gets a fresh empty Pile, so nothing carries over from an earlier Init.
		/// </summary>
		private void CreatePiles()
		{
			TonerInfoPile = new Pile();
			ConsumablesPile = new Pile();
			PageCountsPile = new Pile();
			DeviceLogPile = new Pile();
			EioInfoPile = new Pile();
		}

		/// <summary>
		/// Adds a total page count child, tagged with a page-count-source attribute, to
		/// pageCountsElement. When the OID is unsupported the child is simply not added; other
		/// exceptions propagate.
		/// </summary>
		protected void QueryEnginePageCount(TrackedInfo pageCountsElement)
		{
			try
			{
				string str = QueryIntegerObject(MelteRo.Steps.MpsBilling.Protocols.SnmpDefs.kOID_TOTAL_PAGE_COUNT, "kOID_TOTAL_PAGE_COUNT");
				TrackedInfo trackedInfo = new TrackedInfo()
				{
					Value = str
				};
				trackedInfo.setAttribute(MelteRo.Steps.MpsBilling.Printers.Common.ApplianceDefs.kPAGECOUNTSOURCE_ATTRIBUTE, MelteRo.Steps.MpsBilling.Printers.Common.ApplianceDefs.kATTR_PAGECOUNT);
				pageCountsElement.setElement(MelteRo.Steps.MpsBilling.Printers.Common.ApplianceDefs.kTOTALPAGECOUNT_ELEMENT, trackedInfo);
			}
			catch (MelteRo.Steps.MpsBilling.Core.EapMpsBillingDeviceQueryUnsupportedOidException)
			{
			}
		}

		/// <summary>
		/// These hooks are empty by default, so a derived device overrides only the categories it
		/// supports.
		/// </summary>
		protected internal virtual void DoTonerInfoQueries()
		{
		}

		protected internal virtual void DoConsumableQueries()
		{
		}

		protected internal virtual void DoPageCountQueries()
		{
		}

		protected internal virtual void DoDeviceLogQueries()
		{
		}

		protected internal virtual void DoEioInfoQueries()
		{
		}

		protected internal virtual string QueryFloatObject(string oidToQuery, string debugInfo)
		{
			string fwVersion = QueryFloatObject(oidToQuery, true, debugInfo);
			return fwVersion;
		}

		/// <summary>
		/// Builds a Query with type code 4 and sets the Integer OID type on the setting it passed
		/// in. It returns the string that Read gives.
		/// </summary>
		protected internal virtual string QueryFloatObject(string oidToQuery, bool retryUnsupportedOid, string debugInfo)
		{
			EapNetworkLib.SnmpSetting snmpSetting = CreateSnmpSetting(oidToQuery);
			IQuery query = new MelteRo.Steps.MpsBilling.Core.Query(SnmpManager, debugInfo, 4, snmpSetting, credentials, DeviceAddress);
			snmpSetting.Oidtype = EapNetworkLib.SnmpOidType.Integer;
			return query.Read();
		}

		protected string QueryCounter32Object(string oidToQuery, string debugInfo)
		{
			string fwVersion = QueryCounter32Object(oidToQuery, true, debugInfo);
			return fwVersion;
		}

		/// <summary>
		/// Works like QueryIntegerObject, but afterwards copies the query's timeout into
		/// timeoutMillis, so every SnmpSetting that CreateSnmpSetting builds later uses that
		/// timeout.
		/// </summary>
		protected string QueryCounter32Object(string oidToQuery, bool retryUnsupportedOid, string debugInfo)
		{
			EapNetworkLib.SnmpSetting snmpSetting = CreateSnmpSetting(oidToQuery);
			IQuery query = new MelteRo.Steps.MpsBilling.Core.Query(SnmpManager, debugInfo, 3, snmpSetting, credentials, DeviceAddress);
			snmpSetting.Oidtype = EapNetworkLib.SnmpOidType.Integer;
			string str = query.Read();
			SetTimeoutMillis(query.GetQueryTimeoutMillis());
			return str;
		}

		protected string QueryIntegerObject(string oidToQuery, string debugInfo)
		{
			string fwVersion = QueryIntegerObject(oidToQuery, true, debugInfo);
			return fwVersion;
		}

		protected internal virtual string QueryIntegerObject(string oidToQuery, bool retryUnsupportedOid, string debugInfo)
		{
			EapNetworkLib.SnmpSetting snmpSetting = CreateSnmpSetting(oidToQuery);
			IQuery query = new MelteRo.Steps.MpsBilling.Core.Query(SnmpManager, debugInfo, 3, snmpSetting, credentials, DeviceAddress);
			snmpSetting.Oidtype = EapNetworkLib.SnmpOidType.Integer;
			return query.Read();
		}

		protected internal virtual string QueryStringObject(string oidToQuery, string debugInfo)
		{
			return QueryStringObject(oidToQuery, true, debugInfo);
		}

		/// <summary>
		/// Uses type code 6 with the OctetString OID type. QueryAsciiStringObject below differs
		/// only in using type code 7.
		/// </summary>
		protected internal virtual string QueryStringObject(string oidToQuery, bool retryUnsupportedOid, string debugInfo)
		{
			EapNetworkLib.SnmpSetting snmpSetting = CreateSnmpSetting(oidToQuery);
			IQuery query = new MelteRo.Steps.MpsBilling.Core.Query(SnmpManager, debugInfo, 6, snmpSetting, credentials, DeviceAddress);
			snmpSetting.Oidtype = EapNetworkLib.SnmpOidType.OctetString;
			return query.Read();
		}

		protected internal virtual string QueryAsciiStringObject(string oidToQuery, string debugInfo)
		{
			EapNetworkLib.SnmpSetting snmpSetting = CreateSnmpSetting(oidToQuery);
			IQuery query = new MelteRo.Steps.MpsBilling.Core.Query(SnmpManager, debugInfo, 7, snmpSetting, credentials, DeviceAddress);
			snmpSetting.Oidtype = EapNetworkLib.SnmpOidType.OctetString;
			return query.Read();
		}

		/// <summary>
		/// Binary reads pass the OID type into CreateSnmpSetting up front and return raw signed
		/// bytes. The GetNext variant below differs only in calling ReadGetNextBytes instead of
		/// ReadBytes.
		/// </summary>
		protected internal virtual sbyte[] QueryBinaryObject(string oidToQuery, string debugInfo)
		{
			IQuery query = new MelteRo.Steps.MpsBilling.Core.Query(SnmpManager, debugInfo, 2, CreateSnmpSetting(oidToQuery, EapNetworkLib.SnmpOidType.OctetString), credentials, DeviceAddress);
			return query.ReadBytes();
		}

		protected internal virtual sbyte[] QueryGetNexBinaryObject(string oidToQuery, string debugInfo)
		{
			IQuery query = new MelteRo.Steps.MpsBilling.Core.Query(SnmpManager, debugInfo, 2, CreateSnmpSetting(oidToQuery, EapNetworkLib.SnmpOidType.OctetString), credentials, DeviceAddress);
			return query.ReadGetNextBytes();
		}

		/// <summary>
		/// Wraps the value in a new TrackedInfo, stores it under key on appendTo, and returns the
		/// child so callers can set attributes on it.
		/// </summary>
		protected internal virtual TrackedInfo AddTextInfo(TrackedInfo appendTo, string key, string valueRenamed)
		{
			TrackedInfo trackedInfo = new TrackedInfo()
			{
				Value = valueRenamed
			};
			appendTo.setElement(key, trackedInfo);
			return trackedInfo;
		}

		/// <summary>
		/// Returns a detached page-counts entry carrying the three classifying attributes. The
		/// caller adds the counts and places the entry in a pile, as SumIndividualPaperSizeCounts
		/// does.
		/// </summary>
		protected internal virtual TrackedInfo CreatePageCounts(string hardCopyOutputType, string markingType, string mediaType)
		{
			TrackedInfo trackedInfo = new TrackedInfo();
			trackedInfo.setAttribute(MelteRo.Steps.MpsBilling.Printers.Common.ApplianceDefs.kHARDCOPYOUTPUTTYPE_ATTRIBUTE, hardCopyOutputType);
			trackedInfo.setAttribute(MelteRo.Steps.MpsBilling.Printers.Common.ApplianceDefs.kMARKINGTYPE_ATTRIBUTE, markingType);
			trackedInfo.setAttribute(MelteRo.Steps.MpsBilling.Printers.Common.ApplianceDefs.kMEDIATYPE_ATTRIBUTE, mediaType);
			return trackedInfo;
		}

		protected internal virtual TrackedInfo CreateLaserJetOnlineCartidgeVerificationSupplyData()
		{
			TrackedInfo trackedInfo = new TrackedInfo();
			trackedInfo.setElement("LaserJetOnlineCartridgeVerificationSupplyData", "");
			return trackedInfo;
		}

		/// <summary>
		/// The consumable and toner builders each set a single identifying attribute; the device
		/// log and EIO builders below start empty.
		/// </summary>
		protected internal virtual TrackedInfo CreateTonerInfo(string tonerColor)
		{
			TrackedInfo trackedInfo = new TrackedInfo();
			trackedInfo.setAttribute(MelteRo.Steps.MpsBilling.Printers.Common.ApplianceDefs.kTONERCOLOR_ATTRIBUTE, tonerColor);
			return trackedInfo;
		}

		protected internal virtual TrackedInfo CreateConsumable(string maintenanceKitType)
		{
			TrackedInfo trackedInfo = new TrackedInfo();
			trackedInfo.setAttribute(MelteRo.Steps.MpsBilling.Printers.Common.ApplianceDefs.kMAINTENANCE_KIT_TYPE_ATTRIBUTE, maintenanceKitType);
			return trackedInfo;
		}

		protected internal virtual TrackedInfo CreateDeviceLog()
		{
			return new TrackedInfo();
		}

		protected internal virtual TrackedInfo CreateEioInfo()
		{
			return new TrackedInfo();
		}

		/// <summary>
		/// Stores a toner level element as a percentage string or an alert constant. Example: level
		/// 30 with max 200 gives 30*100/200 = 15, stored as "15". A negative level, a max of 0 or
		/// less, or a percentage above 100 stores kALERT_UNKNOWN. Unsupported OIDs and no-data
		/// failures skip the element, but a non-numeric reply makes int.Parse throw
		/// FormatException, which is not caught.
		/// </summary>
		protected virtual void queryToner_Ink_Levels(TrackedInfo tonerInfoElement, string levelOidToQuery, string maxOidToQuery)
		{
			AddDataIgnoreNoSuchAndNoData(() => {
				string empty;
				int num = int.Parse(QueryIntegerObject(levelOidToQuery, "tonerLevelValue"));
				int num1 = num;
				// The max OID is read only when the level is non-negative.
				if (0 <= num)
				{
					num = int.Parse(QueryIntegerObject(maxOidToQuery, "maxOID"));
					if (num <= 0)
					{
						empty = MelteRo.Steps.MpsBilling.Protocols.SnmpDefs.kALERT_UNKNOWN;
					}
					else
					{
						// Integer division truncates, so level 1 of max 3 gives 33.
						int num2 = num1 * 100 / num;
						num1 = num2;
						if (100 >= num2 && 0 <= num1)
						{
							empty = Convert.ToString(num1);
						}
						else
						{
							empty = MelteRo.Steps.MpsBilling.Protocols.SnmpDefs.kALERT_UNKNOWN;
						}
					}
				}
				else
				{
					empty = MelteRo.Steps.MpsBilling.Protocols.SnmpDefs.kALERT_UNKNOWN;
				}
				// num1 holds the percentage when one was computed and the raw level otherwise; a
				// value of exactly 100 replaces the string with kALERT_OK.
				if (num1 == 100)
				{
					empty = MelteRo.Steps.MpsBilling.Protocols.SnmpDefs.kALERT_OK;
				}
				AddTextInfo(tonerInfoElement, MelteRo.Steps.MpsBilling.Printers.Common.ApplianceDefs.kTONERLEVEL_ELEMENT, empty);
			});
		}

		/// <summary>
		/// Appends index to the OID and extracts the part of the reply after the first colon.
		/// </summary>
		protected string GetNextValue(string oidToQuery, string index)
		{
			string str = QueryTableRowObject((oidToQuery + index), "getnext");
			// Keeps the text from the first ':' onward, then drops that colon and the final
			// character. Example: "x:42;" becomes ":42;" and then "42". A reply without ':' makes
			// IndexOf return -1, and Substring throws ArgumentOutOfRangeException.
			string str1 = str.Substring(str.IndexOf(':'));
			str1 = str1.Substring(1, str1.Length - 1 - 1);
			return str1;
		}

		/// <summary>
		/// Reads with type code 2 through ReadNext; GetNextValue parses the string it returns.
		/// </summary>
		protected virtual string QueryTableRowObject(string oidToQuery, string debugInfo)
		{
			IQuery query = new MelteRo.Steps.MpsBilling.Core.Query(SnmpManager, debugInfo, 2, CreateSnmpSetting(oidToQuery), credentials, DeviceAddress);
			return query.ReadNext();
		}

		/// <summary>
		/// Turns both unsupported-OID and general query failures into
		/// EapMpsBillingNoDataAddedException, carrying the host address, OID and original message.
		/// A caller inside AddDataIgnoreNoSuchAndNoData therefore skips the element instead of
		/// failing. Address?.HostAddress keeps the message buildable when Address is null.
		/// </summary>
		protected void QueryConsumableModelNumber(TrackedInfo infoElement, string oidToQuery, string element, string debugInfo)
		{
			try
			{
				AddTextInfo(infoElement, element, QueryAsciiStringObject(oidToQuery, debugInfo));
			}
			catch (MelteRo.Steps.MpsBilling.Core.EapMpsBillingDeviceQueryUnsupportedOidException eapMpsBillingDeviceQueryUnsupportedOidException)
			{
				MelteRo.Steps.MpsBilling.Core.EapMpsBillingDeviceQueryUnsupportedOidException str = eapMpsBillingDeviceQueryUnsupportedOidException;
				throw new MelteRo.Steps.MpsBilling.Core.EapMpsBillingNoDataAddedException(string.Concat("src=DeviceTemplate, method=QueryConsumableModelNumber, address=", Address?.HostAddress, ", oid=", oidToQuery, ", exception=", str.Message));
			}
			catch (MelteRo.Steps.MpsBilling.Core.EapMpsBillingDeviceQueryException eapMpsBillingDeviceQueryException)
			{
				MelteRo.Steps.MpsBilling.Core.EapMpsBillingDeviceQueryException str1 = eapMpsBillingDeviceQueryException;
				throw new MelteRo.Steps.MpsBilling.Core.EapMpsBillingNoDataAddedException(string.Concat("src=DeviceTemplate, method=QueryConsumableModelNumber, address=", Address?.HostAddress, ", oid=", oidToQuery, ", exception=", str1.Message));
			}
		}

		/// <summary>
		/// Stores the reply as lowercase hex, two digits per byte. Signed bytes format as their
		/// two's-complement value, so {0x0A, -1} becomes "0aff". A null reply still adds the
		/// element, with an empty string. The OID also serves as the debug label.
		/// </summary>
		protected void QueryOnlineCartridgeVerificationHex(TrackedInfo infoElement, string oidToQuery, string element)
		{
			try
			{
				string empty = "";
				sbyte[] numArray = QueryBinaryObject(oidToQuery, oidToQuery);
				// The length test always passes for a non-null array, so an empty array yields an
				// empty string.
				if (numArray != null && (int)numArray.Length >= 0)
				{
					StringBuilder stringBuilder = new StringBuilder();
					sbyte[] numArray1 = numArray;
					foreach (sbyte n in numArray1)
					{
						stringBuilder.Append(string.Format("{0:x2}", n));
					}
					empty = stringBuilder.ToString();
				}
				AddTextInfo(infoElement, element, empty);
			}
			catch (MelteRo.Steps.MpsBilling.Core.EapMpsBillingDeviceQueryUnsupportedOidException eapMpsBillingDeviceQueryUnsupportedOidException)
			{
				// Each failure is logged at debug level before being rethrown as the no-data
				// exception, so the cause stays visible even when the caller swallows it.
				EapNetworkLib.EapLog.EapMpsBillingLog.Debug("src=DeviceTemplate, method=QueryOnlineCartridgeVerificationHex, address=" + Address?.HostAddress + ", oid=" + oidToQuery + ", exception=" + eapMpsBillingDeviceQueryUnsupportedOidException.Message);
				MelteRo.Steps.MpsBilling.Core.EapMpsBillingDeviceQueryUnsupportedOidException eapMpsBillingDeviceQueryUnsupportedOidException1 = eapMpsBillingDeviceQueryUnsupportedOidException;
				throw new MelteRo.Steps.MpsBilling.Core.EapMpsBillingNoDataAddedException(string.Concat("src=DeviceTemplate, method=QueryOnlineCartridgeVerificationHex, address=", Address?.HostAddress, ", oid=", oidToQuery, ", exception=", eapMpsBillingDeviceQueryUnsupportedOidException1.Message));
			}
			catch (MelteRo.Steps.MpsBilling.Core.EapMpsBillingDeviceQueryException eapMpsBillingDeviceQueryException)
			{
				EapNetworkLib.EapLog.EapMpsBillingLog.Debug("src=DeviceTemplate, method=QueryOnlineCartridgeVerificationHex, address=" + Address?.HostAddress + ", oid=" + oidToQuery + ", exception=" + eapMpsBillingDeviceQueryException.Message);
				MelteRo.Steps.MpsBilling.Core.EapMpsBillingDeviceQueryException eapMpsBillingDeviceQueryException1 = eapMpsBillingDeviceQueryException;
				throw new MelteRo.Steps.MpsBilling.Core.EapMpsBillingNoDataAddedException(string.Concat("src=DeviceTemplate, method=QueryOnlineCartridgeVerificationHex, address=", Address?.HostAddress, ", oid=", oidToQuery, ", exception=", eapMpsBillingDeviceQueryException1.Message));
			}
		}

		/// <summary>
		/// Same failure handling as the hex variant, but stores the ASCII string read with type
		/// code 7.
		/// </summary>
		protected void QueryOnlineCartridgeVerificationAsciiString(TrackedInfo infoElement, string oidToQuery, string element)
		{
			try
			{
				AddTextInfo(infoElement, element, QueryAsciiStringObject(oidToQuery, oidToQuery));
			}
			catch (MelteRo.Steps.MpsBilling.Core.EapMpsBillingDeviceQueryUnsupportedOidException eapMpsBillingDeviceQueryUnsupportedOidException)
			{
				EapNetworkLib.EapLog.EapMpsBillingLog.Debug("src=DeviceTemplate, method=QueryOnlineCartridgeVerificationAsciiString, address=" + Address?.HostAddress + ", oid=" + oidToQuery + ", exception=" + eapMpsBillingDeviceQueryUnsupportedOidException.Message);
				MelteRo.Steps.MpsBilling.Core.EapMpsBillingDeviceQueryUnsupportedOidException eapMpsBillingDeviceQueryUnsupportedOidException1 = eapMpsBillingDeviceQueryUnsupportedOidException;
				throw new MelteRo.Steps.MpsBilling.Core.EapMpsBillingNoDataAddedException(string.Concat("src=DeviceTemplate, method=QueryOnlineCartridgeVerificationAsciiString, address=", Address?.HostAddress, ", oid=", oidToQuery, ", exception=", eapMpsBillingDeviceQueryUnsupportedOidException1.Message));
			}
			catch (MelteRo.Steps.MpsBilling.Core.EapMpsBillingDeviceQueryException eapMpsBillingDeviceQueryException)
			{
				EapNetworkLib.EapLog.EapMpsBillingLog.Debug("src=DeviceTemplate, method=QueryOnlineCartridgeVerificationAsciiString, address=" + Address?.HostAddress + ", oid=" + oidToQuery + ", exception=" + eapMpsBillingDeviceQueryException.Message);
				MelteRo.Steps.MpsBilling.Core.EapMpsBillingDeviceQueryException eapMpsBillingDeviceQueryException1 = eapMpsBillingDeviceQueryException;
				throw new MelteRo.Steps.MpsBilling.Core.EapMpsBillingNoDataAddedException(string.Concat("src=DeviceTemplate, method=QueryOnlineCartridgeVerificationAsciiString, address=", Address?.HostAddress, ", oid=", oidToQuery, ", exception=", eapMpsBillingDeviceQueryException1.Message));
			}
		}

		/// <summary>
		/// Same pattern using QueryStringObject with type code 6.
		/// </summary>
		protected internal void QueryOnlineCartridgeVerificationString(TrackedInfo infoElement, string oidToQuery, string element)
		{
			try
			{
				AddTextInfo(infoElement, element, QueryStringObject(oidToQuery, oidToQuery));
			}
			catch (MelteRo.Steps.MpsBilling.Core.EapMpsBillingDeviceQueryUnsupportedOidException eapMpsBillingDeviceQueryUnsupportedOidException)
			{
				EapNetworkLib.EapLog.EapMpsBillingLog.Debug("src=DeviceTemplate, method=QueryOnlineCartridgeVerificationString, address=" + Address?.HostAddress + ", oid=" + oidToQuery + ", exception=" + eapMpsBillingDeviceQueryUnsupportedOidException.Message);
				MelteRo.Steps.MpsBilling.Core.EapMpsBillingDeviceQueryUnsupportedOidException eapMpsBillingDeviceQueryUnsupportedOidException1 = eapMpsBillingDeviceQueryUnsupportedOidException;
				throw new MelteRo.Steps.MpsBilling.Core.EapMpsBillingNoDataAddedException(string.Concat("src=DeviceTemplate, method=QueryOnlineCartridgeVerificationString, address=", Address?.HostAddress, ", oid=", oidToQuery, ", exception=", eapMpsBillingDeviceQueryUnsupportedOidException1.Message));
			}
			catch (MelteRo.Steps.MpsBilling.Core.EapMpsBillingDeviceQueryException eapMpsBillingDeviceQueryException)
			{
				EapNetworkLib.EapLog.EapMpsBillingLog.Debug("src=DeviceTemplate, method=QueryOnlineCartridgeVerificationString, address=" + Address?.HostAddress + ", oid=" + oidToQuery + ", exception=" + eapMpsBillingDeviceQueryException.Message);
				MelteRo.Steps.MpsBilling.Core.EapMpsBillingDeviceQueryException eapMpsBillingDeviceQueryException1 = eapMpsBillingDeviceQueryException;
				throw new MelteRo.Steps.MpsBilling.Core.EapMpsBillingNoDataAddedException(string.Concat("src=DeviceTemplate, method=QueryOnlineCartridgeVerificationString, address=", Address?.HostAddress, ", oid=", oidToQuery, ", exception=", eapMpsBillingDeviceQueryException1.Message));
			}
		}

		/// <summary>
		/// Same pattern using an integer read; the value is stored exactly as the returned string.
		/// </summary>
		protected void QueryOnlineCartridgeVerificationInteger(TrackedInfo infoElement, string oidToQuery, string element)
		{
			try
			{
				AddTextInfo(infoElement, element, QueryIntegerObject(oidToQuery, oidToQuery));
			}
			catch (MelteRo.Steps.MpsBilling.Core.EapMpsBillingDeviceQueryUnsupportedOidException eapMpsBillingDeviceQueryUnsupportedOidException)
			{
				EapNetworkLib.EapLog.EapMpsBillingLog.Debug("src=DeviceTemplate, method=QueryOnlineCartridgeVerificationInteger, address=" + Address?.HostAddress + ", oid=" + oidToQuery + ", exception=" + eapMpsBillingDeviceQueryUnsupportedOidException.Message);
				MelteRo.Steps.MpsBilling.Core.EapMpsBillingDeviceQueryUnsupportedOidException eapMpsBillingDeviceQueryUnsupportedOidException1 = eapMpsBillingDeviceQueryUnsupportedOidException;
				throw new MelteRo.Steps.MpsBilling.Core.EapMpsBillingNoDataAddedException(string.Concat("src=DeviceTemplate, method=QueryOnlineCartridgeVerificationInteger, address=", Address?.HostAddress, ", oid=", oidToQuery, ", exception=", eapMpsBillingDeviceQueryUnsupportedOidException1.Message));
			}
			catch (MelteRo.Steps.MpsBilling.Core.EapMpsBillingDeviceQueryException eapMpsBillingDeviceQueryException)
			{
				EapNetworkLib.EapLog.EapMpsBillingLog.Debug("src=DeviceTemplate, method=QueryOnlineCartridgeVerificationInteger, address=" + Address?.HostAddress + ", oid=" + oidToQuery + ", exception=" + eapMpsBillingDeviceQueryException.Message);
				MelteRo.Steps.MpsBilling.Core.EapMpsBillingDeviceQueryException eapMpsBillingDeviceQueryException1 = eapMpsBillingDeviceQueryException;
				throw new MelteRo.Steps.MpsBilling.Core.EapMpsBillingNoDataAddedException(string.Concat("src=DeviceTemplate, method=QueryOnlineCartridgeVerificationInteger, address=", Address?.HostAddress, ", oid=", oidToQuery, ", exception=", eapMpsBillingDeviceQueryException1.Message));
			}
		}

		/// <summary>
		/// Runs addData and swallows only unsupported-OID and no-data exceptions, so one missing
		/// value does not abort a whole pass. Any other exception, including parse errors,
		/// propagates.
		/// </summary>
		protected void AddDataIgnoreNoSuchAndNoData(Action addData)
		{
			try
			{
				addData();
			}
			catch (MelteRo.Steps.MpsBilling.Core.EapMpsBillingDeviceQueryUnsupportedOidException)
			{
			}
			catch (MelteRo.Steps.MpsBilling.Core.EapMpsBillingNoDataAddedException)
			{
			}
		}

		/// <summary>
		/// Lazy cache: gotFwVersion is set only when the query succeeds. After an unsupported-OID
		/// reply, every call queries again and returns whatever fwVersion already holds.
		/// </summary>
		public virtual string GetFwVersion()
		{
			if (!gotFwVersion)
			{
				QueryFwVersion();
			}
			return fwVersion;
		}

		private void SetFwVersion(string firmwareVersion)
		{
			fwVersion = firmwareVersion;
			gotFwVersion = true;
		}

		private void QueryFwVersion()
		{
			try
			{
				string str = string.Empty;
				// One specific firmware OID constant is read with query type 2, and any other
				// DeviceFirmwareVersionOid with type 6. The OID doubles as the debug label.
				if (DeviceFirmwareVersionOid.Equals(MelteRo.Steps.MpsBilling.Protocols.SnmpDefs.kOID_CANON_FW_VERSION))
				{
					str = QueryFwVersion(DeviceFirmwareVersionOid, 2, DeviceFirmwareVersionOid);
				}
				else
				{
					str = QueryFwVersion(DeviceFirmwareVersionOid, 6, DeviceFirmwareVersionOid);
				}
				SetFwVersion(str);
			}
			catch (MelteRo.Steps.MpsBilling.Core.EapMpsBillingDeviceQueryUnsupportedOidException)
			{
			}
		}

		private string QueryFwVersion(string brandOid, int queryType, string debugInfo)
		{
			IQuery query = new MelteRo.Steps.MpsBilling.Core.Query(SnmpManager, debugInfo, queryType, CreateSnmpSetting(brandOid), credentials, DeviceAddress);
			string readString = query.Read();
			return readString;
		}

		/// <summary>
		/// Cached the same way as the firmware version. The date code is always read from one fixed
		/// OID, and an unsupported OID leaves gotFwDateCode false, so the next call retries.
		/// </summary>
		public virtual string GetFwDateCode()
		{
			if (!gotFwDateCode)
			{
				QueryFwDateCode();
			}
			return fwDateCode;
		}

		private void SetFwDateCode(string firmwareDateCode)
		{
			fwDateCode = firmwareDateCode;
			gotFwDateCode = true;
		}

		private void QueryFwDateCode()
		{
			try
			{
				string str = QueryFwDateCode(MelteRo.Steps.MpsBilling.Protocols.SnmpDefs.kOID_HP_FW_DATECODE, 6, "kOID_HP_FW_DATECODE");
				SetFwDateCode(str);
			}
			catch (MelteRo.Steps.MpsBilling.Core.EapMpsBillingDeviceQueryUnsupportedOidException)
			{
			}
		}

		private string QueryFwDateCode(string brandOid, int queryType, string debugInfo)
		{
			IQuery query = new MelteRo.Steps.MpsBilling.Core.Query(SnmpManager, debugInfo, queryType, CreateSnmpSetting(brandOid), credentials, DeviceAddress);
			string readString = query.Read();
			return readString;
		}

		public virtual string GetModelNumber()
		{
			if (!gotModelNumber)
			{
				QueryModelNumber();
			}
			return modelNumber;
		}

		private void SetModelNumber(string deviceModelNumber)
		{
			modelNumber = deviceModelNumber;
			gotModelNumber = true;
		}

		/// <summary>
		/// Unlike the firmware getters, this marks the model number as fetched even when the OID is
		/// unsupported, caching "" so the device is not asked again. Other exceptions propagate
		/// with the flag still unset.
		/// </summary>
		private void QueryModelNumber()
		{
			string str = "";
			try
			{
				str = QueryModelNumber(MelteRo.Steps.MpsBilling.Protocols.SnmpDefs.kOID_MODEL_NUMBER, "kOID_MODEL_NUMBER");
			}
			catch (MelteRo.Steps.MpsBilling.Core.EapMpsBillingDeviceQueryUnsupportedOidException)
			{
			}
			SetModelNumber(str);
		}

		/// <summary>
		/// Also writes modelNumber directly; SetModelNumber then assigns the same value and sets
		/// the flag.
		/// </summary>
		private string QueryModelNumber(string brandOid, string debugInfo)
		{
			IQuery query = new MelteRo.Steps.MpsBilling.Core.Query(SnmpManager, debugInfo, 6, CreateSnmpSetting(brandOid), credentials, DeviceAddress);
			modelNumber = query.Read();
			return modelNumber;
		}

		/// <summary>
		/// Affects only SnmpSettings created afterwards; settings already built keep their timeout.
		/// </summary>
		public void SetTimeoutMillis(int timeout)
		{
			timeoutMillis = timeout;
		}

		/// <summary>
		/// Collapses per-paper-size page counts into one print/all entry per media type and appends
		/// those entries to the same pile. An entry counts when its media type appears in
		/// supportedPaperSizes and it has a total page count. Its simplex and duplex counts are
		/// added into a PageCountTotals keyed by media type. Example: two media X entries with
		/// simplex 10 and 5 and duplex 2 and 3 produce one new entry with simplex "15" and duplex
		/// "5".
		/// </summary>
		public void SumIndividualPaperSizeCounts(Pile pageCountPile, string[] supportedPaperSizes)
		{
			int length = (int)supportedPaperSizes.Length;
			Hashtable hashtable = Hashtable.Synchronized(new Hashtable());
			// Walks the pile's own enumerator. Entries with no media type, or with the unknown
			// marker attribute, are skipped and left untouched.
			while (pageCountPile.hasMoreElements())
			{
				TrackedInfo trackedInfo = pageCountPile.nextElement();
				string attribute = trackedInfo.getAttribute(MelteRo.Steps.MpsBilling.Printers.Common.ApplianceDefs.kMEDIATYPE_ATTRIBUTE);
				if (attribute == null || attribute.Equals(MelteRo.Steps.MpsBilling.Printers.Common.ApplianceDefs.kATTR_UNKNOWN_32767))
				{
					continue;
				}
				// Each branch ends in break after the first matching paper size, so a size listed
				// twice still counts an entry once.
				for (int i = 0; i < length; i++)
				{
					if (supportedPaperSizes[i].Equals(attribute) && trackedInfo.getElement(MelteRo.Steps.MpsBilling.Printers.Common.ApplianceDefs.kTOTALPAGECOUNT_ELEMENT) != null)
					{
						// Removing the total means a later pass will not sum this entry again. The
						// original entry keeps its simplex and duplex elements.
						trackedInfo._elements.Remove(MelteRo.Steps.MpsBilling.Printers.Common.ApplianceDefs.kTOTALPAGECOUNT_ELEMENT);
						TrackedInfo element = trackedInfo.getElement(MelteRo.Steps.MpsBilling.Printers.Common.ApplianceDefs.kSIMPLEXCOUNT_ELEMENT);
						TrackedInfo trackedInfo1 = trackedInfo.getElement(MelteRo.Steps.MpsBilling.Printers.Common.ApplianceDefs.kSIMPLEXUNIT_ELEMENT);
						string value;
						string str;
						// A count is used only when both its count and unit elements are present;
						// otherwise that side is null.
						if (element != null && trackedInfo1 != null)
						{
							value = element.Value;
							str = trackedInfo1.Value;
						}
						else
						{
							value = null;
							str = null;
						}
						TrackedInfo trackedInfo2 = trackedInfo.getElement(MelteRo.Steps.MpsBilling.Printers.Common.ApplianceDefs.kDUPLEXCOUNT_ELEMENT);
						TrackedInfo element1 = trackedInfo.getElement(MelteRo.Steps.MpsBilling.Printers.Common.ApplianceDefs.kDUPLEXUNIT_ELEMENT);
						string value1;
						string str1;
						if (trackedInfo2 != null && element1 != null)
						{
							value1 = trackedInfo2.Value;
							str1 = element1.Value;
						}
						else
						{
							value1 = null;
							str1 = null;
						}
						// The first entry for a media type fixes the units. Later entries only add
						// their values, and their units are ignored.
						DeviceTemplate.PageCountTotals pageCountTotal = (DeviceTemplate.PageCountTotals)hashtable[attribute];
						if (pageCountTotal != null)
						{
							if (value != null)
							{
								pageCountTotal.UpdateSimplexValue(value);
							}
							if (value1 == null)
							{
								break;
							}
							pageCountTotal.UpdateDuplexValue(value1);
							break;
						}
						else
						{
							pageCountTotal = new DeviceTemplate.PageCountTotals(attribute, value, value1, str, str1);
							hashtable[attribute] = pageCountTotal;
							break;
						}
					}
				}
			}
			// Hashtable order is unspecified, so the appended totals come out in no set order.
			IEnumerator enumerator = hashtable.Values.GetEnumerator();
			while (enumerator.MoveNext())
			{
				DeviceTemplate.PageCountTotals current = (DeviceTemplate.PageCountTotals)enumerator.Current;
				if (current != null)
				{
					TrackedInfo trackedInfo3 = CreatePageCounts(MelteRo.Steps.MpsBilling.Printers.Common.ApplianceDefs.kATTR_PRINT, MelteRo.Steps.MpsBilling.Printers.Common.ApplianceDefs.kATTR_ALL, current.Type);
					// Each side has its own try, so an exception on one side does not stop the
					// other side or the append below.
					try
					{
						AddTextInfo(trackedInfo3, MelteRo.Steps.MpsBilling.Printers.Common.ApplianceDefs.kSIMPLEXCOUNT_ELEMENT, current.SimplexValueString);
						AddTextInfo(trackedInfo3, MelteRo.Steps.MpsBilling.Printers.Common.ApplianceDefs.kSIMPLEXUNIT_ELEMENT, current.SimplexUnit);
					}
					catch (Exception)
					{
					}
					try
					{
						AddTextInfo(trackedInfo3, MelteRo.Steps.MpsBilling.Printers.Common.ApplianceDefs.kDUPLEXCOUNT_ELEMENT, current.DuplexValueString);
						AddTextInfo(trackedInfo3, MelteRo.Steps.MpsBilling.Printers.Common.ApplianceDefs.kDUPLEXUNIT_ELEMENT, current.DuplexUnit);
					}
					catch (Exception)
					{
					}
					pageCountPile.addElement(trackedInfo3);
				}
			}
		}

		/// <summary>
		/// Each call builds a new setting with the timeout current at that moment.
		/// </summary>
		private EapNetworkLib.SnmpSetting CreateSnmpSetting(string oid)
		{
			return new EapNetworkLib.SnmpSetting()
			{
				Oid = oid,
				Timeout = EapNetworkLib.SnmpTimeout.CreateWithMilliseconds(timeoutMillis)
			};
		}

		private EapNetworkLib.SnmpSetting CreateSnmpSetting(string oid, EapNetworkLib.SnmpOidType oidType)
		{
			EapNetworkLib.SnmpSetting snmpSetting = CreateSnmpSetting(oid);
			snmpSetting.Oidtype = oidType;
			return snmpSetting;
		}

		/// <summary>
		/// Running totals for one media type. A side whose count or unit was missing at
		/// construction stays 0 with a null unit, and its ValueString then reads "0".
		/// </summary>
		private sealed class PageCountTotals
		{
			private int simplexValue;

			private int duplexValue;

			public string SimplexUnit
			{
				get;
			}

			public string DuplexUnit
			{
				get;
			}

			public string Type
			{
				get;
			}

			public string SimplexValueString
			{
				get
				{
					return this.simplexValue.ToString(CultureInfo.InvariantCulture);
				}
			}

			public string DuplexValueString
			{
				get
				{
					return this.duplexValue.ToString(CultureInfo.InvariantCulture);
				}
			}

			/// <summary>
			/// Counts are parsed with the invariant culture, and non-numeric text throws
			/// FormatException.
			/// </summary>
			public PageCountTotals(string mediaType, string simplex, string duplex, string sUnit, string dUnit)
			{
				this.Type = mediaType;
				if (simplex != null && sUnit != null)
				{
					this.simplexValue = int.Parse(simplex, CultureInfo.InvariantCulture);
					this.SimplexUnit = sUnit;
				}
				if (duplex != null && dUnit != null)
				{
					this.duplexValue = int.Parse(duplex, CultureInfo.InvariantCulture);
					this.DuplexUnit = dUnit;
				}
			}

			/// <summary>
			/// Parses newValue under the current culture, unlike the constructor, and adds it to
			/// the running total.
			/// </summary>
			public void UpdateDuplexValue(string newValue)
			{
				int num = this.duplexValue + int.Parse(newValue);
				this.duplexValue = num;
			}

			public void UpdateSimplexValue(string newValue)
			{
				int num = this.simplexValue + int.Parse(newValue);
				this.simplexValue = num;
			}
		}
	}
}
