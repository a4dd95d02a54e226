#region Using Directives

using System;
using System.Globalization;
using System.Linq;
using System.Text;
using EapNetworkLib;
using MPSBilling.Printers.Common;
using MPSBilling.Protocols;
using SnmpSetting = EapNetworkLib.SnmpSetting;

#endregion

namespace MPSBilling.Core
{
	/// <summary>
	/// Wraps one SNMP request for one OID and converts the raw reply into the type selected by
	/// RmType, retrying failed requests with a growing wait.
	/// </summary>
	public class Query : AbstractQuery
	{
		#region FIELDS

		/// <summary>
		/// Static, so all Query instances share this logger.
		/// </summary>
		private static readonly ApplianceLogger Log = new ApplianceLogger(typeof (Query));

		// Is it Get (0) or Get Next (1)?
		private const int KTypeGet = 0;
		/// <summary>
		/// These values are passed to DoSnmpGet and pick SnmpGetOperationType.Get or GetNext.
		/// </summary>
		private const int KTypeGetNext = 1;

		private readonly string debugString;

		protected SnmpManager SnmpMgr;

		#endregion FIELDS

		#region CONSTRUCTORS

		/// <summary>
		/// Constructor takes a SNMP Operation and adds the objects to query list.
		/// For Get NEXT Operation.
		/// </summary>
		/// <param name="snmpMgrIn"></param>
		/// <param name="debugInfo"></param>
		/// <param name="requestedReturnValueType"></param>
		/// <param name="ex3Port"></param>
		/// <param name="snmpSetting"></param>
		/// <param name="credentials"></param>
		/// <param name="deviceAddress"></param>
		public Query(SnmpManager snmpMgrIn, string debugInfo, int requestedReturnValueType, int ex3Port, SnmpSetting snmpSetting, NetLibDeviceCredentials credentials, DeviceAddress deviceAddress)
			: base(requestedReturnValueType, ex3Port, snmpSetting, credentials, deviceAddress)
		{
			SnmpMgr = snmpMgrIn;
			debugString = debugInfo;
		}

		#endregion CONSTRUCTORS

		#region PUBLIC METHODS

		/// <summary>
		/// This method will perform appropriate Query depending upon requestType i.e. GET or GET NEXT.
		/// Correct response type is also returned.
		/// </summary>
		/// <returns>
		/// depending upon response type will return
		/// 1. String
		/// 2. Stream
		/// 3. Integer
		/// </returns>
		///
		public override string Read()
		{
			// 1. Get OID raw values
			ReadRawData();

			// 2. Convert raw values to proper type and return it.
			switch (RmType)
			{
				// An RmType with no case here returns the raw value from ReadRawData unconverted.
				case 3:
					ReadAsInteger();
					break;
				case 6:
					ReadAsString();
					break;
				case 7:
					ReadAsAsciiString();
					break;
				case 4:
					ReadAsFloat();
					break;
				case 8:
					ReadAsCounter32();
					break;
			}

			return Value;
		}

		/// <summary>
		/// This method will perform appropriate Query depending upon requestType i.e. GET or GET NEXT.
		/// Returns type byte[].
		/// </summary>
		/// <returns>Returns type byte[].</returns>
		public override sbyte[] ReadBytes()
		{
			// ValueBytes changes only on an Octetstring reply, so after any other reply type this
			// returns bytes left by an earlier read.
			ReadRawData();
			return ValueBytes;
		}

		/// <summary>
		/// This method will perform appropriate Query depending upon requestType i.e. GET or GET NEXT.
		/// Returns type byte[].
		/// </summary>
		/// <returns>Returns type byte[].</returns>
		public override sbyte[] ReadGetNextBytes()
		{
			ReadGetNextRawData();
			return ValueBytes;
		}

		/// <summary>
		/// Unlike Read, this applies no type conversion and sets neither Value nor ValueBytes; it
		/// only formats the returned OID and value as "[oid:value]".
		/// </summary>
		public override string ReadNext()
		{
			DoSnmpGet(KTypeGetNext);

			return "[" + ReturnedSnmpOid + ":" + ReturnedSnmpValue + "]";
		}

		#endregion PUBLIC METHODS

		#region PRIVATE METHODS

		#region CONVERTERS

		/// <summary>
		/// This method reads raw response string and converts it to integer value.
		/// </summary>
		private void ReadAsInteger()
		{
			// The parse only validates Value; on success Value keeps its original text.
			try
			{
				int rawInt = int.Parse(Value, CultureInfo.InvariantCulture);
				EapNetworkLib.EapLog.EapMPSBillingLog.Debug("ReadAsInteger: " + rawInt);
			}
				// from int.Parse
			catch (FormatException fe)
			{
				// Function could not convert it to integer so fix the value at zero
				Value = "0";
				// The error message carries the prefix-shortened OID from restrictOidString.
				string OidMsg = restrictOidString(RequestedOid);
				string Msg = ErrorDefs.BuildErrorStr("3", "2",
				                                     ApplianceDefs.kMINOR_ERROR_DEVQUERY,
				                                     ApplianceDefs.kLOCAL_ERROR_QUERY_BAD_INTEGER);
				// Value is set to "0" before the throw, so a caller that catches the exception
				// sees "0" in Value.
				Msg += " " + (ApplianceDefs.kLOCAL_ERROR_DEF_BAD_INTEGER).ToUpperInvariant() + OidMsg;
				throw new DeviceQueryGeneralException(Msg);
			}
		}

		/// <summary>
		/// This method reads raw response string and converts it to float value.
		/// </summary>
		private void ReadAsFloat()
		{
			try
			{
				// This decodes ValueBytes rather than Value, because the float arrives as raw
				// octets.
				Value = DecodeFloatNumber(ValueBytes);
				EapNetworkLib.EapLog.EapMPSBillingLog.Debug("ReadAsFloat: " + Value);
			}
			catch (ArgumentException ae)
			{
				// Function could not convert it to float so fix the value at zero
				Value = "0.0";
				string OidMsg = restrictOidString(RequestedOid);
				string Msg = ErrorDefs.BuildErrorStr("3", "2",
				                                     ApplianceDefs.kMINOR_ERROR_DEVQUERY,
				                                     ApplianceDefs.kLOCAL_ERROR_QUERY_BAD_FLOAT);
				Msg += " " + (ApplianceDefs.kLOCAL_ERROR_DEF_BAD_FLOAT).ToUpperInvariant() + OidMsg;
				throw new DeviceQueryGeneralException(Msg);
			}
		}

		private string DecodeFloatNumber(sbyte[] encoded)
		{
			try
			{
				// Each sbyte is reinterpreted as a byte, so -1 becomes 0xFF.
				byte[] encodedBytes = Array.ConvertAll(encoded, e => (byte) e);

				// If we copy to a longer array, we need to make sure those values at the beginning
				// are filled with zeroes.

				byte[] fourBytes = new byte[4];

				// Short input is right-aligned with leading zeroes, and anything past four bytes
				// is dropped. For example, {0x3F, 0x80} becomes 00 00 3F 80.
				int valuesCopied = Math.Min(encodedBytes.Length, fourBytes.Length);
				Array.Copy(encodedBytes, 0, fourBytes, fourBytes.Length - valuesCopied, valuesCopied);
				// The reply is read as most-significant byte first; reversing it suits the
				// little-endian BitConverter. For example, 3F 80 00 00 gives 1.0, formatted as
				// "1.0".
				Array.Reverse(fourBytes);

				float rawFloat = BitConverter.ToSingle(fourBytes, 0);
				return rawFloat.ToString("F1", CultureInfo.InvariantCulture);
			}
			catch (ArgumentOutOfRangeException aoore)
			{
				// All three handlers rethrow as ArgumentException because ReadAsFloat catches only
				// that type.
				Log.Log("decodeFloatNumber - Null Pointer Exception. OID: " + RequestedOid);
				throw new ArgumentException("Encoded string is null", aoore);
			}
			catch (ArgumentNullException ane)
			{
				Log.Log("decodeFloatNumber - Null Pointer Exception. OID: " + RequestedOid);
				throw new ArgumentException("Encoded string is null", ane);
			}
			catch (ArgumentException ae)
			{
				Log.Log("decodeFloatNumber - Null Pointer Exception. OID: " + RequestedOid);
				throw new ArgumentException("Encoded string is null", ae);
			}
		}

		/// <summary>
		/// Counter32 values above int.MaxValue fail int.Parse and end up in the error path.
		/// </summary>
		private void ReadAsCounter32()
		{
			try
			{
				// A value that is too large throws OverflowException, which is not caught here and
				// passes to the caller.
				int rawInt = int.Parse(Value, CultureInfo.InvariantCulture);
				EapNetworkLib.EapLog.EapMPSBillingLog.Debug("ReadAsInteger: " + rawInt);
			}
				// from int.Parse
			catch (FormatException fe)
			{
				// Function could not convert it to integer so fix the value at zero
				Value = "0";
				string OidMsg = restrictOidString(RequestedOid);
				string Msg = ErrorDefs.BuildErrorStr("3", "2",
				                                     ApplianceDefs.kMINOR_ERROR_DEVQUERY,
				                                     ApplianceDefs.kLOCAL_ERROR_QUERY_BAD_COUNTER32);
				Msg += " " + (ApplianceDefs.kLOCAL_ERROR_DEF_BAD_COUNTER32) + ", " + OidMsg;
				throw new DeviceQueryGeneralException(Msg);
			}
		}

		/// <summary>
		/// This method reads raw response string and converts it to String.
		/// </summary>
		private void ReadAsString()
		{
			// The first 2 bytes of the string ( this is in HEX ) is simply the encoded
			// number of bytes in the string, so we strip these out in order to get the
			// true string value.
			string str;
			// A Value of two characters or fewer cannot hold both the length prefix and any text,
			// so it is reported as an invalid string.
			if (2 < Value.Length)
			{
				str = Value.Substring(2);
				str = str.Trim();
				// Everything from the first NUL onward is dropped, so "AB\0CD" becomes "AB".
				int strIndex = str.IndexOf('\0');
				if (strIndex != -1)
				{
					str = str.Substring(0, strIndex);
				}
				str = str.ToUpper();
				// This runs after ToUpper, so characters that upper-case into the range ' '..'~'
				// are kept.
				str = ConvertToValidText(str);
			}
			else
			{
				string Msg = ErrorDefs.BuildErrorStr("3", "2",
				                                     ApplianceDefs.kMINOR_ERROR_DEVQUERY,
				                                     ApplianceDefs.kLOCAL_ERROR_INVALID_STRING);
				string OidMsg = restrictOidString(RequestedOid);
				Msg += " " + (ApplianceDefs.kLOCAL_ERROR_DEF_INVALID_STRING + OidMsg);
				throw new DeviceQueryGeneralException(Msg);
			}
			EapNetworkLib.EapLog.EapMPSBillingLog.Debug("      readAsString: " + str);
			Value = str;
		}

		/// <summary>
		/// Keeps only printable ASCII (space through '~') from the first 4000 characters, so the
		/// result is never longer than 4000.
		/// </summary>
		private static string ConvertToValidText(string inputStr)
		{
			var newStr = new StringBuilder("").ToString();
			int len = inputStr.Length;
			if (len > 4000)
			{
				len = 4000; // string is too long
			}
			for (int i = 0; i < len; i++)
			{
				char c = inputStr[i];
				if (c >= ' ' && c <= '~')
				{
					newStr += c;
				}
			}
			return newStr;
		}

		/// <summary>
		/// This method reads raw response string and converts it to string.
		/// </summary>
		private void ReadAsAsciiString()
		{
			// strip null characters
			string str = Value;
			// Only leading and trailing NULs and spaces are trimmed here; interior NULs are
			// removed later by ConvertToValidText.
			str = str.Trim(new[] {'\0', ' '});
			str = str.ToUpper();
			str = ConvertToValidText(str);
			EapNetworkLib.EapLog.EapMPSBillingLog.Debug("ReadAsAsciiString: " + str);
			Value = str;
		}

		/// <summary>
		/// This method reads raw response string.
		/// </summary>
		private void ReadRawData()
		{
			DoSnmpGet(KTypeGet);
			Value = ReturnedSnmpValue;
			// ValueBytes is assigned only for octet strings, which ReadAsFloat and ReadBytes
			// depend on.
			if (ReturnedSnmpType == SnmpOidType.Octetstring)
			{
				// binary value
				ValueBytes = ReturnedSnmpValueBytes;
			}
		}

		/// <summary>
		/// This method reads raw response string.
		/// </summary>
		private void ReadGetNextRawData()
		{
			DoSnmpGet(KTypeGetNext);
			Value = ReturnedSnmpValue;
			if (ReturnedSnmpType == SnmpOidType.Octetstring)
			{
				// binary value
				ValueBytes = ReturnedSnmpValueBytes;
			}
		}

		#endregion CONVERTERS

		#region OTHER

		private string LoggingInfo(string operation)
		{
			return DeviceAddress + "  snmp " + operation + "  " + SnmpSetting.Oid + " : " + DebugString();
		}

		private void LogUniqueSnmpOidsAndOperations(SnmpSetting settings, string operation)
		{
			// Keys are trimmed OIDs, so the first operation recorded for an OID is the one kept.
			if (!ApplianceDefs.snmpOids.ContainsKey(settings.Oid.Trim()))
			{
				ApplianceDefs.snmpOids.Add(settings.Oid.Trim(), operation.Trim());
				EapNetworkLib.EapLog.EapMPSBillingLog.Debug(" Add OID: " + settings.Oid);
			}
		}

		/// <summary>
		/// This method performs SNMP queries. It perform both GET and GET NEXT operations.
		/// </summary>
		/// <param name="type">used to determine if Get or GetNext snmp operation should be done</param>
		private void DoSnmpGet(int type)
		{
			// Counts attempts. Setting it to kDEFAULT_QUERY_RETRIES ends the loop after success or
			// after a definitive error.
			int i = 0;
			string OidMsg = restrictOidString(RequestedOid);
			string operation = string.Empty;

			// Saved so the outer finally can undo the per-retry increases to QueryTimeoutMillis.
			int currentQueryTimeoutMillis = QueryTimeoutMillis;
			try
			{
				do
				{
					try
					{
						switch (type)
						{
							case KTypeGet:
								SnmpSetting.GetOperation = SnmpGetOperationType.Get;
								operation = " get ";
								break;
							case KTypeGetNext:
								SnmpSetting.GetOperation = SnmpGetOperationType.GetNext;
								operation = " getnext ";
								break;
						}
						EapNetworkLib.EapLog.EapMPSBillingLog.Debug(LoggingInfo(operation));

						if (ApplianceDefs.recordSnmpOidsRequested)
						{
							LogUniqueSnmpOidsAndOperations(SnmpSetting, operation);
						}

						SnmpSetting retval = SnmpMgr.GetSetting(DeviceAddress, SnmpSetting);
						// A null reply leaves i unchanged, so it is retried like a failure but
						// never throws; after the last attempt the Returned* fields keep older
						// values.
						if (retval != null)
						{
							ReturnedSnmpType = retval.Oidtype;
							ReturnedSnmpOid = retval.Oid;
							ReturnedSnmpValue = retval.Value;
							// The reply bytes are reinterpreted as signed bytes to match the
							// sbyte[] API.
							ReturnedSnmpValueBytes = Array.ConvertAll(retval.ValueByteArray, x => (SByte) x);
							i = SnmpDefs.kDEFAULT_QUERY_RETRIES;
						}
					}
					catch (EapNetworkTimeoutException)
					{
						EapNetworkLib.EapLog.EapMPSBillingLog.Debug("      snmp timeout ");
						// Only the final attempt turns a timeout into an error; it is reported as
						// an unsupported OID.
						if (i == SnmpDefs.kDEFAULT_QUERY_RETRIES)
						{
							string Msg = ErrorDefs.BuildErrorStr("2", "2",
							                                     ApplianceDefs.kMINOR_ERROR_DEVQUERY,
							                                     ApplianceDefs.kLOCAL_ERROR_UNSUPPORTED_OID);
							Msg += " " + (ApplianceDefs.kLOCAL_ERROR_DEF_UNSUPPORTED_OID + OidMsg);
							throw new DeviceQueryUnsupportedOidException(Msg);
						}
						//else, will retry
					}
					catch (SnmpSettingException snse)
					{
						// A NoSuchName or NoSuchInstance reply is treated as final: it fails at
						// once with no retries.
						if (snse.InnerException != null &&
						    (snse.InnerException.Message.Contains("NoSuchName") ||
						     snse.InnerException.Message.Contains("NoSuchInstance")) ||
						    snse.Message.Contains("NoSuchName") || snse.Message.Contains("NoSuchInstance"))
						{
							EapNetworkLib.EapLog.EapMPSBillingLog.Debug("      snmp NoSuchName or NoSuchInstance ");
							i = SnmpDefs.kDEFAULT_QUERY_RETRIES;
							string Msg = ErrorDefs.BuildErrorStr("2", "2",
							                                     ApplianceDefs.kMINOR_ERROR_DEVQUERY,
							                                     ApplianceDefs.kLOCAL_ERROR_UNSUPPORTED_OID);
							Msg += " " + (ApplianceDefs.kLOCAL_ERROR_DEF_UNSUPPORTED_OID + OidMsg);
							throw new DeviceQueryUnsupportedOidException(Msg);
						}

						EapNetworkLib.EapLog.EapMPSBillingLog.Debug("      snmp exception ");
						if (i == SnmpDefs.kDEFAULT_QUERY_RETRIES)
						{
							string Msg = ErrorDefs.BuildErrorStr("3", "2",
							                                     ApplianceDefs.kMINOR_ERROR_DEVQUERY,
							                                     ApplianceDefs.kLOCAL_ERROR_SNMP_FAILED_ERROR);
							Msg += " " + (ApplianceDefs.kLOCAL_ERROR_DEF_SNMPGET_FAILED + ": " + OidMsg);
							throw new DeviceQueryUnsupportedOidException(Msg);
						}
						//else, will retry
					}
					catch (Exception)
					{
						EapNetworkLib.EapLog.EapMPSBillingLog.Debug("      general exception ");
						if (i == SnmpDefs.kDEFAULT_QUERY_RETRIES)
						{
							string Msg = ErrorDefs.BuildErrorStr("3", "2",
							                                     ApplianceDefs.kMINOR_ERROR_DEVQUERY,
							                                     ApplianceDefs.kLOCAL_ERROR_SNMP_FAILED_ERROR);
							Msg += " " + (ApplianceDefs.kLOCAL_ERROR_DEF_SNMPGET_FAILED + ": " + OidMsg);
							throw new DeviceQueryUnsupportedOidException(Msg);
						}
						//else, will retry
					}
					finally
					{
						// Runs on success too, but i has already been set to the limit then, so no
						// sleep happens.
						if (i < SnmpDefs.kDEFAULT_QUERY_RETRIES)
						{
							// If it is a retry attempt wait for a bit before retrying
							int queryTimeoutMillis = (i + 1)*QueryTimeoutMillis;
							// wait a maximum of the max wait value
							queryTimeoutMillis = Math.Min(queryTimeoutMillis, SnmpDefs.MAX_RETRIES_WAIT_MILLISECS);
							// increase timeout each time
							QueryTimeoutMillis = queryTimeoutMillis;
							System.Threading.Thread.Sleep(queryTimeoutMillis);
						}
					}
				} while (i++ < SnmpDefs.kDEFAULT_QUERY_RETRIES);
			}
			finally
			{
				// restore original timeout for next query
				QueryTimeoutMillis = currentQueryTimeoutMillis;
			}
		}

		public override int GetQueryTimeoutMillis()
		{
			return QueryTimeoutMillis;
		}

		private string restrictOidString(string myOid)
		{
			// Replaces a known OID prefix with a short label, so error text shows the label
			// followed by the rest of the OID. Only the first matching prefix is applied.
			if (myOid.StartsWith(SnmpDefs.HP_RESTRICTED))
			{
				myOid = myOid.Substring(SnmpDefs.HP_RESTRICTED.Length);
				myOid = ApplianceDefs.kLOCAL_ERROR_DEF_HP_RESTRICTED + myOid;
			}
			else if (myOid.StartsWith(SnmpDefs.HP_RESTRICTED_STD))
			{
				myOid = myOid.Substring(SnmpDefs.HP_RESTRICTED_STD.Length);
				myOid = ApplianceDefs.kLOCAL_ERROR_DEF_HP_RESTRICTED_STD + myOid;
			}
			else if (myOid.StartsWith(SnmpDefs.HP_RESTRICTED_HR))
			{
				myOid = myOid.Substring(SnmpDefs.HP_RESTRICTED_HR.Length);
				myOid = ApplianceDefs.kLOCAL_ERROR_DEF_HP_RESTRICTED_HR + myOid;
			}
			else if (myOid.StartsWith(SnmpDefs.CANON_RESTRICTED))
			{
				myOid = myOid.Substring(SnmpDefs.CANON_RESTRICTED.Length);
				myOid = ApplianceDefs.kLOCAL_ERROR_DEF_CANON_RESTRICTED + myOid;
			}
			return myOid;
		}

		#endregion OTHER

		#endregion PRIVATE METHODS

		#region UNIT TESTING HOOKS

		// Provides a readable debugging string (unit test support)
		public override string DebugString()
		{
			return debugString;
		}

		#endregion
	}
}
