/*
 * Turns values returned by device work into SNMP response variables and flags the ones that are
 * errors. One overload uses an explicit type name to pick the variable kind. The other picks the
 * handling from the OID itself. Both send failures through CreateError, whose error form depends
 * on the SNMP version.
 */
using IXVEVO.Ralvidor.CommunicationLibrary.Snmp;
using System;
using System.Globalization;

namespace IXVEVO.Ralvidor.Connector.Ext.SDA.Converters
{
    public static class SnmpSdaResultConverter
    {
        /// <summary>
        /// Builds the variable from the type name. An unknown type name falls back to an octet
        /// string and is not an error.
        /// </summary>
        public static SnmpSdaResult CreateResponseVariable(string oid, string oidType, string value, SnmpVersion version, bool hasError)
        {
            // A null value becomes empty so the logging and conversions below never see null.
            if (value == null)
            {
                value = string.Empty;
            }

            // && binds tighter than ||, so this reads: blank type, or (Version1 and an earlier
            // error). Either case produces an error result.
            if (string.IsNullOrWhiteSpace(oidType) || version.Equals(SnmpVersion.Version1) && hasError)
            {
                oidType = "NotSupported";
            }

            var result = new SnmpSdaResult { HasError = false };
            switch (oidType)
            {
                case "NotSupported":
                    Resources.Tracer.DebugMsg("et=SDA, msg=Unsupported Oid, oid=" + oid + ", value=" + value);
                    result = CreateError(oid, version);
                    break;
                case "String":
                    Resources.Tracer.DebugMsg("et=SDA, msg=String Oid, oid=" + oid + ", value=" + value);
                    result.SnmpVariable = Resources.MessageClient.VariableFactory.CreateOctetString(oid, value);
                    break;
                case "SignedInteger":
                    try
                    {
                        Resources.Tracer.DebugMsg("et=SDA, msg=SignedInteger Oid, oid=" + oid + ", value=" + value);
                        // A blank value yields a NoSuchObject variable, but HasError stays false,
                        // so it does not count as a failure.
                        result.SnmpVariable = string.IsNullOrWhiteSpace(value) ?
                            Resources.MessageClient.VariableFactory.CreateNoSuchObjectException(oid) :
                            Resources.MessageClient.VariableFactory.CreateInteger(oid, Convert.ToInt32(value, CultureInfo.InvariantCulture));
                    }
                    catch (FormatException)
                    {
                        // Text that is not numeric, such as "abc", becomes an error result instead
                        // of throwing.
                        result = CreateError(oid, version);
                    }

                    break;
                case "UnsignedInteger":
                    try
                    {
                        Resources.Tracer.DebugMsg("et=SDA, msg=UnsignedInteger Oid, oid=" + oid + ", value=" + value);
                        result.SnmpVariable = string.IsNullOrWhiteSpace(value) ?
                            Resources.MessageClient.VariableFactory.CreateNoSuchObjectException(oid) :
                            Resources.MessageClient.VariableFactory.CreateUnsignedInteger(oid, Convert.ToUInt32(value, CultureInfo.InvariantCulture));
                    }
                    catch (FormatException)
                    {
                        result = CreateError(oid, version);
                    }

                    break;
                default:
                    Resources.Tracer.InfoMsg("et=SDA, msg=Unknown Oid Type, oid=" + oid + ", value=" + value);
                    result.SnmpVariable = Resources.MessageClient.VariableFactory.CreateOctetString(oid, value);
                    break;
            }

            return result;
        }

        /// <summary>
        /// The value is interpreted according to which OID it answers. The "NOTSUPPORTED" and
        /// "NOTFOUND" marker values, like an earlier Version1 error, become errors.
        /// </summary>
        public static SnmpSdaResult CreateResponseVariable(string oid, string value, SnmpVersion version, bool hasError)
        {
            var result = new SnmpSdaResult { HasError = false };
            if (value == null)
            {
                value = string.Empty;
            }

            if (value == "NOTSUPPORTED" || value == "NOTFOUND" || version.Equals(SnmpVersion.Version1) && hasError)
            {
                return CreateError(oid, version);
            }

            // The OIDs listed in this group return their value as an octet string without change.
            switch (oid)
            {
                case "1.3.6.1.4.1.11.2.3.9.4.2.1.1.3.6.0":
                case "1.3.6.1.4.1.11.2.3.9.4.2.1.1.3.3.0":
                case "1.3.6.1.4.1.11.2.3.9.4.2.1.1.3.2.0":
                case "1.3.6.1.4.1.11.2.3.9.4.2.1.1.3.1.0":
                case "1.3.6.1.2.1.1.1.0":
                case "1.3.6.1.4.1.11.2.3.9.1.1.7.0":
                    result.SnmpVariable = Resources.MessageClient.VariableFactory.CreateOctetString(oid, value);
                    break;
                case "1.3.6.1.2.1.43.12.1.1.4.1.2":
                    string color = string.Empty;
                    // A value that contains "color" in any letter case is reported as "cyan". Any
                    // other value is reported as an empty string.
                    if (value.ToUpperInvariant().Contains("COLOR"))
                    {
                        color = "cyan";
                    }

                    result.SnmpVariable = Resources.MessageClient.VariableFactory.CreateOctetString(oid, color);
                    break;
                case "1.3.6.1.4.1.11.2.3.9.4.2.1.1.2.17.0":
                    DateTime time;
                    if (DateTime.TryParse(value, CultureInfo.InvariantCulture, DateTimeStyles.None, out time))
                    {
                        string year = time.ToString("yy", CultureInfo.InvariantCulture);
                        string day = time.ToString("dd", CultureInfo.InvariantCulture);
                        // DayOfWeek counts Sunday as 0, so Sunday becomes 1 and Saturday 7.
                        int dayOfWeek = (int)time.DayOfWeek + 1;
                        string hours = time.ToString("HH", CultureInfo.InvariantCulture);
                        string minutes = time.ToString("mm", CultureInfo.InvariantCulture);
                        string seconds = time.ToString("ss", CultureInfo.InvariantCulture);

                        // The month is not padded, but the day is. A Sunday value at 14:07:09 ends
                        // with ",01,14,07,09". A value that cannot be parsed is an error.
                        string returnValue = string.Format("{0},{1},{2},0{3},{4},{5},{6}", year, time.Month, day, dayOfWeek, hours, minutes, seconds);
                        result.SnmpVariable = Resources.MessageClient.VariableFactory.CreateOctetString(oid, Resources.GetByteArray(returnValue));
                    }
                    else
                    {
                        result = CreateError(oid, version);
                    }

                    break;
                default:
                    Resources.Tracer.InfoMsg("et=SDA, msg=Non Cased Response Oid, oid=" + oid + ", value=" + value);
                    result.SnmpVariable = Resources.MessageClient.VariableFactory.CreateOctetString(oid, value);
                    break;
            }

            return result;
        }

        /// <summary>
        /// Version1 reports an error as a Null variable, while other versions report NoSuchObject.
        /// HasError is always set.
        /// </summary>
        private static SnmpSdaResult CreateError(string oid, SnmpVersion version)
        {
            if (version == SnmpVersion.Version1)
            {
                return new SnmpSdaResult { HasError = true, SnmpVariable = Resources.MessageClient.VariableFactory.CreateNull(oid) };
            }
            else
            {
                return new SnmpSdaResult { HasError = true, SnmpVariable = Resources.MessageClient.VariableFactory.CreateNoSuchObjectException(oid) };
            }
        }
    }
}
