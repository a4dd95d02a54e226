/*
 * Converts between the string form of setting values and the SNMP representations of the
 * NetToolWorks library. On the read side, ToString decodes octet-string variables into hex,
 * integer, real-number or HP-specific text and otherwise falls back to the library's own text. On
 * the write side, ToIntegerStringBytes, ToRealNumberStringBytes and ToHexByteArray produce the
 * big-endian byte forms those decoders read, so a value can round-trip. The ToNtw overloads map
 * the credential protocol enums onto the library's algorithm enums. Every member is static and
 * they share no state.
 */
namespace EapNetworkLib
{
    using static EapLog;
    using static NetLibDeviceCredentials;
    using NetToolWorks.Snmp;
    using System;
    using System.Globalization;
    using System.Linq;
    using System.Net;
    using System.Text;

    /// <summary>
    /// Extension methods for manipulating data used with client SNMP operations.
    /// </summary>
    public static class SnmpExtensions
    {
        #region SnmpVariableType

        /// <summary>
        /// Converts an ntw snmp variable to a string according using the specified string conversion type. Defaults to the ntw ToString
        /// method.
        /// </summary>
        /// <param name="variable"></param>
        /// <param name="type"></param>
        /// <returns></returns>
        public static string ToString(this SnmpVariable variable, SnmpOidType type)
        {
            // Stays null unless a typed conversion below succeeds, and a null result is what sends
            // control to the generic fallback at the end.
            string result = null;

            // Only octet-string variables get special handling. Any other SnmpOidType, a Type
            // other than OctetString, or a failed cast leaves result null.
            switch (type)
            {
                case SnmpOidType.HexString:
                    if (variable.Type == SnmpVariableType.OctetString)
                    {
                        // Type can report OctetString while the object is another class; the as
                        // cast then gives null, a warning is logged and the fallback text is used.
                        SnmpOctetStringVariable snmpOctetVariable = variable as SnmpOctetStringVariable;
                        if (snmpOctetVariable != null)
                        {
                            // Example: bytes 0x0A 0x1B become "0A-1B" from BitConverter and "0A1B"
                            // once the dashes are removed.
                            result = BitConverter.ToString(snmpOctetVariable.ValueByteArray);
                            result = result.Replace("-", string.Empty);
                        }
                        else
                        {
                            EapNetworkLibLog.Warn("src=SnmpExtensions method=ToString message=DAT " +
                            string.Format("SnmpOidType {0}, requires NetToolWork Type={1} but actual type={2}", type, variable.Type, variable.GetType()));
                        }
                    }

                    break;

                case SnmpOidType.IntegerString:
                    if (variable.Type == SnmpVariableType.OctetString)
                    {
                        byte[] addrBytes = new byte[4];
                        SnmpOctetStringVariable snmpOctetVariable = variable as SnmpOctetStringVariable;
                        if (snmpOctetVariable != null)
                        {
                            // Right-aligns at most four bytes in a zeroed buffer, so shorter
                            // values get leading zeros and longer ones keep only their first four
                            // bytes. Example: 0x01 0x02 becomes 00 00 01 02.
                            int byteCount = Math.Min(snmpOctetVariable.ValueByteArray.Length, addrBytes.Length);
                            Array.Copy(snmpOctetVariable.ValueByteArray, 0, addrBytes, addrBytes.Length - byteCount, byteCount);

                            int value = BitConverter.ToInt32(addrBytes, 0);
                            // BitConverter reads host order and NetworkToHostOrder restores the
                            // big-endian meaning on either kind of host, so 00 00 01 02 gives
                            // "258" and an empty array gives "0".
                            value = IPAddress.NetworkToHostOrder(value);
                            result = value.ToString(CultureInfo.InvariantCulture);
                        }
                        else
                        {
                            EapNetworkLibLog.Warn("src=SnmpExtensions method=ToString message=DAT " +
                            string.Format("SnmpOidType {0}, requires NetToolWork Type={1} but actual type={2}", type, variable.Type, variable.GetType()));
                        }
                    }

                    break;

                case SnmpOidType.RealNumberString:
                    if (variable.Type == SnmpVariableType.OctetString)
                    {
                        SnmpOctetStringVariable snmpOctetVariable = variable as SnmpOctetStringVariable;
                        byte[] realNumBytes = new byte[4];
                        if (snmpOctetVariable != null)
                        {
                            int byteCount = Math.Min(snmpOctetVariable.ValueByteArray.Length, realNumBytes.Length);
                            Array.Copy(snmpOctetVariable.ValueByteArray, 0, realNumBytes, realNumBytes.Length - byteCount, byteCount);
                            // Reversal lets BitConverter.ToSingle read the big-endian bytes on a
                            // little-endian host. Example: 3F 80 00 00 becomes 00 00 80 3F, which
                            // gives "1".
                            Array.Reverse(realNumBytes);
                            result = BitConverter.ToSingle(realNumBytes, 0).ToString(CultureInfo.InvariantCulture);
                        }
                        else
                        {
                            EapNetworkLibLog.Warn("src=SnmpExtensions method=ToString message=DAT " +
                            string.Format("SnmpOidType {0}, requires NetToolWork Type={1} but actual type={2}", type, variable.Type, variable.GetType()));
                        }

                    }

                    break;


                case SnmpOidType.HPProprietaryOctetString:
                    if (variable.Type == SnmpVariableType.OctetString)
                    {
                        SnmpOctetStringVariable snmpOctetVariable = variable as SnmpOctetStringVariable;
                        if (snmpOctetVariable != null)
                        {
                            result = HPProprietaryOctetString.Create(snmpOctetVariable).ToString();
                        }
                        else
                        {
                            EapNetworkLibLog.Warn("src=SnmpExtensions method=ToString message=DAT " +
                             string.Format("SnmpOidType {0}, requires NetToolWork Type={1} but actual type={2}", type, variable.Type, variable.GetType()));
                        }
                    }

                    break;
            }

            if (result != null)
            {
                return result;
            }

            // These two types are reported by their enum name, such as "NoSuchObject"; every other
            // variable uses the library's own ToString.
            if (variable.Type == SnmpVariableType.NoSuchInstance || variable.Type == SnmpVariableType.NoSuchObject)
            {
                result = variable.Type.ToString();
            }
            else
            {
                result = variable.ToString();
            }

            return result;
        }

        /// <summary>
        /// Returns each variable of the collection as "oid:value" on its own line.
        /// </summary>
        /// <param name="collection"></param>
        /// <returns></returns>
        public static string ToValueString(this SnmpVariableCollection collection)
        {
            string result = string.Empty;

            foreach (SnmpVariable variable in collection)
            {
                // Uses each variable's default ToString, not the typed conversion above. Every
                // line, the last included, ends with Environment.NewLine; an empty collection
                // gives an empty string.
                result += variable.ObjectIdentifier + ":" + ((variable) + Environment.NewLine);
            }

            return result;
        }

        /// <summary>
        /// Encodes a decimal integer as big-endian bytes without leading zero bytes, the inverse of
        /// the IntegerString read. Null or empty gives an empty array; unparsable text throws
        /// SnmpSettingException.
        /// </summary>
        public static byte[] ToIntegerStringBytes(this string value)
        {
            if (string.IsNullOrEmpty(value))
            {
                return new byte[0];
            }

            int intValue;
            if (!int.TryParse(value, out intValue))
            {
                throw new SnmpSettingException("Invalid integer string (" + value + ")");
            }

            // Network order first makes GetBytes put the most significant byte first on any host.
            intValue = IPAddress.HostToNetworkOrder(intValue);
            byte[] bytes = BitConverter.GetBytes(intValue);
            // Example: "258" gives 00 00 01 02, so the cut is at index 2 and the result is 01 02.
            // For "0" no byte is non-zero, the cut moves to the last byte and a single 00 remains.
            // "-1" keeps all four FF bytes.
            int c = Array.FindIndex(bytes, entry => entry != 0);
            if (c < 0)
            {
                c = bytes.Length - 1;
            }

            Array.Copy(bytes, c, bytes, 0, bytes.Length - c);
            Array.Resize(ref bytes, bytes.Length - c);
            return bytes;
        }

        /// <summary>
        /// Converts a real number string into its four bytes with the most significant byte first.
        /// </summary>
        /// <param name="value">The specific value.</param>
        /// <returns>
        /// The Byte Array.
        /// </returns>
        public static byte[] ToRealNumberStringBytes(this string value)
        {
            // Null or empty gives an empty array. The text is parsed with the invariant culture.
            // Example: "1" gives 0x3F 0x80 0x00 0x00.
            if (string.IsNullOrEmpty(value))
            {
                return new byte[0];
            }

            float floatValue;
            // Thousands separators are allowed, so "1,000" parses to 1000.
            if (!float.TryParse(value, NumberStyles.Float | NumberStyles.AllowThousands, CultureInfo.InvariantCulture, out floatValue))
            {
                throw new SnmpSettingException("Invalid integer string (" + value + ")");
            }

            byte[] bytes = BitConverter.GetBytes(floatValue); 
            // GetBytes gives host order; reversing matches the reversal in the RealNumberString
            // read.
            Array.Reverse(bytes);
            return bytes;
        }

        /// <summary>
        /// Decodes pairs of hex digits, the inverse of ToHexString; "0a1B" gives 0x0A 0x1B because
        /// either letter case is accepted.
        /// </summary>
        public static byte[] ToHexByteArray(this string value)
        {
            if (string.IsNullOrEmpty(value))
            {
                return new byte[0];
            }

            // Each byte needs two characters, so an odd length is rejected before any parsing.
            if (value.Length % 2 > 0)
            {
                throw new SnmpSettingException("Hex string length is not an even number");
            }

            byte[] bytes = new byte[value.Length / 2];
            // Parse failures are rethrown as SnmpSettingException with the original kept as the
            // inner exception.
            try
            {
                for (int i = 0; i < value.Length; i += 2)
                {
                    bytes[i / 2] = Convert.ToByte(value.Substring(i, 2), 16);
                }
            }
            catch (ArgumentOutOfRangeException ex)
            {
                throw new SnmpSettingException("Value must be an ASCII encoded hex string", ex);
            }
            catch (FormatException ex)
            {
                throw new SnmpSettingException("Value must be an ASCII encoded hex string", ex);
            }

            return bytes;
        }

        public static string ToHexString(this byte[] array)
        {
            // Gives uppercase digits with no separators.
            return BitConverter.ToString(array).Replace("-", "");
        }

        #endregion

        #region SnmpAlgorithm Types

        /// <summary>
        /// Converts SnmpV3AuthenticationProtocolTypeEnum into NetToolWorks.Snmp.AuthenticationAlgorithm
        /// </summary>
        /// <param name="protocol"></param>
        /// <returns></returns>
        public static SnmpAuthenticationAlgorithm ToNtw(this SnmpV3AuthenticationProtocolType protocol)
        {
            // Convert from the credential key enum to the library specific enum type
            SnmpAuthenticationAlgorithm snmpAuth = SnmpAuthenticationAlgorithm.MD5;
            // SHA maps to SHA1. A value with no case keeps the starting MD5, so no input throws.
            switch (protocol)
            {
                case SnmpV3AuthenticationProtocolType.MD5:
                    snmpAuth = SnmpAuthenticationAlgorithm.MD5;
                    break;
                case SnmpV3AuthenticationProtocolType.SHA:
                    snmpAuth = SnmpAuthenticationAlgorithm.SHA1;
                    break;
                case SnmpV3AuthenticationProtocolType.SHA256:
                    snmpAuth = SnmpAuthenticationAlgorithm.SHA256;
                    break;
                case SnmpV3AuthenticationProtocolType.SHA384:
                    snmpAuth = SnmpAuthenticationAlgorithm.SHA384;
                    break;
                case SnmpV3AuthenticationProtocolType.SHA512:
                    snmpAuth = SnmpAuthenticationAlgorithm.SHA512;
                    break;
            }

            return snmpAuth;
        }

        /// <summary>
        /// Converts from SnmpV3PrivacyProtocolTypeEnum to NetToolWorks.Snmp.PrivacyAlgorithm
        /// </summary>
        /// <param name="protocol"></param>
        /// <returns></returns>
        public static SnmpPrivacyAlgorithm ToNtw(this SnmpV3PrivacyProtocolType protocol)
        {
            // Convert from the credential key enum to the library specific enum type
            SnmpPrivacyAlgorithm snmpPrivacy = SnmpPrivacyAlgorithm.DES;
            // AES maps to AES128. A value with no case keeps the starting DES.
            switch (protocol)
            {
                case SnmpV3PrivacyProtocolType.DES:
                    snmpPrivacy = SnmpPrivacyAlgorithm.DES;
                    break;
                case SnmpV3PrivacyProtocolType.AES:
                    snmpPrivacy = SnmpPrivacyAlgorithm.AES128;
                    break;
                case SnmpV3PrivacyProtocolType.AES256:
                    snmpPrivacy = SnmpPrivacyAlgorithm.AES256;
                    break;

            }

            return snmpPrivacy;
        }


        #endregion
    }
}
