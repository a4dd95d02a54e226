/*
 * Runs one SNMP request against a device and turns the reply into a string of the requested kind.
 * Every read calls DoSnmpGet, which sets the get or get-next operation on the shared SnmpSetting.
 * It then asks the ISnmpManager for the value and copies the reply's type, OID, value and bytes
 * into the inherited Returned fields. ReadRawData moves that reply into Value, and into ValueBytes
 * for octet strings. Read then picks a converter by RmType, which checks or rewrites Value in
 * place. Failures are logged and rethrown as the project's own exception types, with known OID
 * prefixes replaced by local labels in the text.
 */
using MelteRo.Steps.MpsBilling.Printers.Common;
using MelteRo.Steps.MpsBilling.Protocols;
using EapNetworkLib;
using static EapNetworkLib.EapLog;
using System;
using System.Text;


namespace MelteRo.Steps.MpsBilling.Core
{
    public class Query : AbstractQuery
    {
        private readonly string debugString;

        /// <summary>
        /// Selector values for DoSnmpGet; any other value leaves the operation on SnmpSetting as it
        /// was.
        /// </summary>
        private const int KTypeGet = 0;
        private const int KTypeGetNext = 1;

        private readonly ISnmpManager snmpMgr;

        public Query(ISnmpManager snmpMgrIn, string debugInfo, int requestedReturnValueType,
                     SnmpSetting snmpSetting, NetLibDeviceCredentials credentials, DeviceAddress deviceAddress)
            : base(requestedReturnValueType, snmpSetting, credentials, deviceAddress)
        {
            // A null manager is replaced with a new SnmpManager, so snmpMgr is never null after
            // construction.
            snmpMgr = snmpMgrIn ?? new SnmpManager();
            debugString = debugInfo;
        }

        override public string DebugString()
        {
            return debugString;
        }


        /// <summary>
        /// Return types not listed in the switch give back the raw reply text. NumberResult and
        /// Counter32Result only check that Value parses as an int and keep its text. The string and
        /// float types replace Value.
        /// </summary>
        public override string Read()
        {
            ReadRawData();

            switch (RmType)
            {
                case ReturnMethodType.NumberResult: ReadAsInteger(); break;
                case ReturnMethodType.AsciiStringResult: ReadAsString(); break;
                case ReturnMethodType.AsciiStringCleanResult: ReadAsAsciiString(); break;
                case ReturnMethodType.FloatResult: ReadAsFloat(); break;
                case ReturnMethodType.Counter32Result: ReadAsCounter32(); break;
            }

            return Value;
        }

        /// <summary>
        /// ValueBytes is refreshed only when the reply is an OctetString; for other reply types
        /// whatever ValueBytes held before is returned.
        /// </summary>
        public override sbyte[] ReadBytes()
        {
            ReadRawData();

            return ValueBytes;
        }

        public override sbyte[] ReadGetNextBytes()
        {
            ReadGetNextRawData();

            return ValueBytes;
        }

        /// <summary>
        /// Leaves Value untouched and formats the returned OID and value in brackets, e.g.
        /// "[1.3.6.1.2.1.1.1.0:abc]".
        /// </summary>
        public override string ReadNext()
        {
            DoSnmpGet(KTypeGetNext);

            return "[" + ReturnedSnmpOid + ":" + ReturnedSnmpValue + "]";
        }

        /// <summary>
        /// A reply such as "12a" fails int.Parse, so Value is set to "0" and the call ends in
        /// EapMpsBillingDeviceQueryGeneralException. On success Value keeps its original text.
        /// </summary>
        private void ReadAsInteger()
        {
            try
            {
                int tempval = int.Parse(Value, System.Globalization.CultureInfo.InvariantCulture);
                EapMpsBillingLog.Debug("ReadAsInteger: " + tempval);
            }
            catch (FormatException ex)
            {
                Value = "0";

                String usableOid = restrictOidString(RequestedOid);

                EapMpsBillingLog.Error("src=Query, method=ReadAsInteger, address=" + DeviceAddress?.HostAddress +
                                 ", message=SNMP get value " + Value + " is not an integer, oid=" + usableOid +
                                 ", exception=" + ex.Message);

                throw new EapMpsBillingDeviceQueryGeneralException("Error converting " + Value + " to an integer");
            }
        }

        private void ReadAsFloat()
        {
            try
            {
                // DecodeFloatNumber reports any decoding failure as ArgumentException, which is
                // what this catch expects.
                Value = DecodeFloatNumber(ValueBytes);

                EapMpsBillingLog.Debug("src=Query, method=ReadAsFloat, " +
                                            "address=" + DeviceAddress?.HostAddress +
                                            ", value=" + Value);
            }
            catch (ArgumentException ex)
            {
                Value = "0.0"; // Needed if exception occurs below

                String usableOid = restrictOidString(RequestedOid);

                EapMpsBillingLog.Error(
                                      "src=Query, method=ReadAsFloat, " +
                                      "address=" + DeviceAddress?.HostAddress +
                                      ", message=" + ex.Message +
                                      ", oid=" + usableOid +
                                      ", value=" + ValueBytes
                                      );

                throw new EapMpsBillingDeviceQueryGeneralException("Error converting " + ValueBytes + " to a float");
            }
        }

        /// <summary>
        /// Treats the first four bytes as a big-endian IEEE single. For example
        /// {0x41,0x20,0x00,0x00} is reversed to {0x00,0x00,0x20,0x41}, which BitConverter reads on
        /// a little-endian host as 10.0. The result is formatted as "10.0".
        /// </summary>
        private String DecodeFloatNumber(sbyte[] encoded)
        {
            try
            {
                // convert our signed byte data to unsigned byte arrays
                byte[] unsignedBytes = Array.ConvertAll(encoded, sb => (byte)sb);

                // create a float starting with 4 byte's which default to 0x00
                byte[] dataBuffer = { 0x00, 0x00, 0x00, 0x00 };

                // assume source array is smaller than 4 elements and copy it into backside
                int count = Math.Min(unsignedBytes.Length, dataBuffer.Length);
                // Fewer than four bytes are right-aligned behind zero padding, so two bytes fill
                // positions 2 and 3. More than four bytes copy only the first four.
                Array.Copy(unsignedBytes, 0, dataBuffer, dataBuffer.Length - count, count);

                // byte order must be reversed for the decoder
                Array.Reverse(dataBuffer);

                // decode the bytes as an IEEE float
                float decodedFloat = BitConverter.ToSingle(dataBuffer, 0);

                // cast it to a string for consumption in more code
                return decodedFloat.ToString("F1", System.Globalization.CultureInfo.InvariantCulture);
            }
            catch (Exception ex)
            {
                EapMpsBillingLog.Error("src=Query, method=DecodeFloatNumber, " +
                                   "address=" + DeviceAddress?.HostAddress +
                                   ", message=Error decoding a floating point number" +
                                   ", exception=" + ex.Message
                    );

                throw (new ArgumentException("Error decoding a floating point number from a byte array"));
            }
        }

        private void ReadAsCounter32()
        {
            try
            {
                // Same check as ReadAsInteger: the text must parse as an int and is left unchanged
                // on success.
                int tempval = int.Parse(Value, System.Globalization.CultureInfo.InvariantCulture);
                EapMpsBillingLog.Debug("src=Query, method=ReadAsCounter32, address=" + DeviceAddress?.HostAddress + ", value=" + tempval);
            }
            catch (FormatException ex)
            {
                Value = "0";
                String usableOid = restrictOidString(RequestedOid);

                EapMpsBillingLog.Error("src=Query, method=ReadAsCounter32, address=" + DeviceAddress?.HostAddress + ", message=Error converting " + Value + " to an integer, oid=" + usableOid + 
                                       ", exception=" + ex.Message);
                throw new EapMpsBillingDeviceQueryGeneralException("Error converting " + Value + " to an integer");
            }
        }

        /// <summary>
        /// Example: "XYhello\0junk" becomes "hello\0junk" after dropping two characters. It is cut
        /// at the first null to "hello", then upper-cased and filtered to "HELLO".
        /// </summary>
        private void ReadAsString()
        {
           // Get the raw bytes, then chop off the first 2 characters to find the actual string
            
            string str;
            // A reply of two characters or fewer cannot hold any text after the dropped prefix, so
            // it is logged and thrown as a general query error.
            if (2 < Value.Length)
            {
                str = Value.Substring(2);
                str = str.Trim();
                //Null char might occur more the once in a string, and there might be chars after
                //that that we don't need. We just want everything up to the first null.
                int nullIndex = str.IndexOf('\0');
                if (nullIndex != -1)
                {
                    str = str.Substring(0, nullIndex);
                }
                str = str.ToUpper();
                //strip control characters and extended ascii characters
                str = ConvertToValidText(str);
            }
            else
            {
                EapMpsBillingLog.Error("src=Query, method=ReadAsString, address=" + DeviceAddress?.HostAddress +
                                       ", message=Error parsing symbol set from string " + Value);
                throw new EapMpsBillingDeviceQueryGeneralException("Error parsing symbol set from string " + Value);
            }
            EapMpsBillingLog.Debug("src=Query, method=ReadAsString, address=" + DeviceAddress?.HostAddress + ", message=String read is " + str);
            Value = str;
        }
        
        /// <summary>
        /// Given a string, remove all ctrl and extended ascii characters and return what remains
        /// </summary>
        /// <param name="inputStr"> the input string to go check </param>
        private static string ConvertToValidText(String inputStr)
        {
            string cleanStr = new StringBuilder("").ToString();

            // Limit the length of very long strings returned by some printers
            int maxLength = (inputStr.Length > 4000) ? 4000 : inputStr.Length;

            for (int i = 0; i < maxLength; i++)
            {
                char c = inputStr[i];
                // string between 0x20 and 0x7E string are safe to strip the extended ascii and control chars
                if (c >= 32 && c <= 126) // ' ' through ~
                {
                    cleanStr += c;
                }
            }

            // returns everything not stripped out
            return cleanStr;
        }
        /// <summary>
        /// Unlike ReadAsString, keeps the whole reply and does not stop at a null.
        /// </summary>
        private void ReadAsAsciiString()
        {
            string str = Value;
            // Only nulls and spaces at either end are trimmed. Nulls and other control characters
            // inside the text are dropped later by ConvertToValidText, and the text after them is
            // kept.
            str = str.Trim(new char[] { '\0', ' ' });
            str = str.ToUpper();

            str = ConvertToValidText(str);

            EapMpsBillingLog.Debug("src=Query, method=ReadAsAsciiString, address=" + DeviceAddress?.HostAddress + ", message=String read is " + str);

            Value = str;
        }

        /// <summary>
        /// Fills Value from the reply. ValueBytes is replaced only for octet strings, since those
        /// are the replies whose bytes ReadAsFloat and ReadBytes use.
        /// </summary>
        private void ReadRawData()
        {
            DoSnmpGet(KTypeGet);
            Value = ReturnedSnmpValue;

            if (ReturnedSnmpType == SnmpOidType.OctetString)
            {
                ValueBytes = ReturnedSnmpValueBytes;
            }
        }

        /// <summary>
        /// Same as ReadRawData but with a get-next request, so the reply may come from the OID
        /// following the requested one.
        /// </summary>
        private void ReadGetNextRawData()
        {
            DoSnmpGet(KTypeGetNext);
            Value = ReturnedSnmpValue;

            if (ReturnedSnmpType == SnmpOidType.OctetString)
            {
                ValueBytes = ReturnedSnmpValueBytes;
            }
        }

        private string LoggingInfo(string operation)
        {
            return "src=Query, method=LoggingInfo, address=" + DeviceAddress?.HostAddress +
                   ", message=Snmp " + operation + " operation" +
                   ", oid=" + SnmpSetting.Oid +
                   ", value=" + debugString;
        }

        /// <summary>
        /// Records each distinct trimmed OID once in the static ApplianceDefs.snmpOids map. A
        /// repeated OID keeps the operation stored the first time it was seen.
        /// </summary>
        private void LogUniqueSnmpOidsAndOperations(SnmpSetting settings, String operation)
        {

            if (!ApplianceDefs.snmpOids.ContainsKey(settings.Oid.Trim()))
            {
                ApplianceDefs.snmpOids.Add(settings.Oid.Trim(), operation.Trim());
                EapMpsBillingLog.Debug("src=Query, method=LogUniqueSnmpOidsAndOperations, " +
                                       "address=" + DeviceAddress?.HostAddress +
                                       ", message=Added OID" +
                                       ", oid=" + settings.Oid);
            }
        }

        // Do SNMP GET or GETNEXT and restore the query timeout afterwards
        private void DoSnmpGet(int type)
        {
            var usableOid = restrictOidString(RequestedOid);
            string operation = string.Empty;
            // The timeout is captured before the request so that the finally block can restore it
            // whatever the outcome.
            int curQueryTimeout = QueryTimeoutMillis;

            try
            {
                switch (type)
                {
                    case KTypeGet:
                        // The operation is written into the shared SnmpSetting and stays there for
                        // later calls that use the same setting.
                        SnmpSetting.GetOperation = SnmpGetOperationType.SnmpGet;
                        operation = " get ";
                        break;

                    case KTypeGetNext:
                        SnmpSetting.GetOperation = SnmpGetOperationType.SnmpGetNext;
                        operation = " getnext ";
                        break;
                }

                EapMpsBillingLog.Debug(LoggingInfo(operation));

                // Recording is switched on by the static flag in ApplianceDefs, so it applies to
                // every Query at once.
                if (ApplianceDefs.recordSnmpOidsRequested)
                {
                    LogUniqueSnmpOidsAndOperations(SnmpSetting, operation);
                }

                SnmpSetting retval = snmpMgr.GetSetting(DeviceAddress, SnmpSetting);

                // A null reply leaves the Returned fields holding the values from the previous
                // call.
                if (retval != null)
                {
                    ReturnedSnmpType = retval.Oidtype;
                    ReturnedSnmpOid = retval.Oid;
                    ReturnedSnmpValue = retval.Value;

                    // The reply bytes are stored as signed bytes, the form that ReadBytes and
                    // DecodeFloatNumber take.
                    ReturnedSnmpValueBytes =
                        Array.ConvertAll(retval.ValueByteArray, x => (sbyte)x);
                }

                return;
            }
            catch (EapSnmpOverHttpTimeoutException)
            {
                // Each timeout or unsupported-transport case is logged and rethrown as a new
                // exception of the same type with a fixed message.
                EapMpsBillingLog.Warn("src=Query, method=DoSnmpGet, message=Snmp over HTTP request timed out after 60s, oid=" + 
                                      usableOid +
                                      " address=" + DeviceAddress?.HostAddress);
                throw new EapSnmpOverHttpTimeoutException("Snmp over HTTP request timed out after 60s.");
            }
            catch (EapSnmpOverWppNotSupportedException)
            {
                EapMpsBillingLog.Warn("src=Query, method=DoSnmpGet, message=Snmp over Wpp not supported, oid=" + 
                                      usableOid +
                                      " address=" + DeviceAddress?.HostAddress);
                throw new EapSnmpOverWppNotSupportedException("Snmp over Wpp not supported.");
            }
            catch (EapSnmpTimeoutException)
            {
                EapMpsBillingLog.Warn("src=Query, method=DoSnmpGet, address=" + DeviceAddress?.HostAddress + ", message=Network timeout encountered with timeout=" +
                                      QueryTimeoutMillis + " retries, oid=" + usableOid);
                throw new EapSnmpTimeoutException("Snmp timeout encountered with timeout=" + QueryTimeoutMillis);
            }
            catch (SnmpSettingException e)
            {
                // NoSuchName or NoSuchInstance in the exception's own message or in its inner
                // exception's message means the device lacks this OID. That case is reported as an
                // unsupported OID.
                if ((e.InnerException != null && (e.InnerException.Message.Contains("NoSuchName") || e.InnerException.Message.Contains("NoSuchInstance")))
                    || (e.Message.Contains("NoSuchName") || e.Message.Contains("NoSuchInstance")))
                {
                    EapMpsBillingLog.Debug("src=Query, method=DoSnmpGet, address=" + DeviceAddress?.HostAddress + ", message=Snmp NoSuchName or NoSuchInstance encountered, oid=" + usableOid);
                    throw new EapMpsBillingDeviceQueryUnsupportedOidException("Snmp NoSuchName or NoSuchInstance encountered for oid " + usableOid);
                }

                // Every other setting error is also reported as an unsupported OID, after two
                // debug entries.
                EapMpsBillingLog.Debug("src=Query, method=DoSnmpGet, address=" + DeviceAddress?.HostAddress +
                                 ", message=" + e.Message +
                                 ", oid=" + usableOid);

                EapMpsBillingLog.Debug("src=Query, method=DoSnmpGet, address=" + DeviceAddress?.HostAddress +
                           ", message=Unexpected SnmpSettingException encountered, oid=" + usableOid +
                           ", exception=" + e.Message);

                throw new EapMpsBillingDeviceQueryUnsupportedOidException("Unexpected SnmpSettingException encountered for oid=" + usableOid);
            }
            catch (Exception e)
            {
                // Exceptions thrown from the catch blocks above leave the try statement and are
                // not caught again here. This clause only handles other failures raised inside the
                // try.
                EapMpsBillingLog.Debug("src=Query, method=DoSnmpGet, address=" + DeviceAddress?.HostAddress +
                                       ", message=Unexpected SnmpSettingException encountered, oid=" + usableOid +
                                       ", exception=" + e.Message);

                throw new EapMpsBillingDeviceQueryUnsupportedOidException("Unexpected SnmpSettingException encountered for oid " + usableOid);
            }
            finally
            {
                // Runs on success and on every exception, undoing any change made to
                // QueryTimeoutMillis during the request.
                QueryTimeoutMillis = curQueryTimeout;
            }
        }

        public override int GetQueryTimeoutMillis()
        {
            return QueryTimeoutMillis;
        }

        /// <summary>
        /// Used only for log and exception text. The first of four SnmpDefs prefixes that matches
        /// is replaced by its ApplianceDefs label, and an OID with none of them is returned
        /// unchanged. RequestedOid must not be null here, because StartsWith is called on it.
        /// </summary>
        private string restrictOidString(string myOid)
        {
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
    }
}
