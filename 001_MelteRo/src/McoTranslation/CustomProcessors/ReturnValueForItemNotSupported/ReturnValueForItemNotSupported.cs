using static EapNetworkLib.EapLog;
using System;
using System.Globalization;
using System.Linq;
using System.Text;

namespace McoTranslation.CustomProcessors.ReturnValueForItemNotSupported
{
    using global::McoCommonLib.MCObjectModel;

    /// <summary>
    /// This class gives The Value for Double and other type of Mcos
    /// In scenario like Message already present in Tray or Sheet completion Counter becomes Zero
    /// This where this is useful and gives the double value like if 0.0
    /// </summary>
    public static class ReturnValueForItemNotSupported
    {
        /// <summary>
        /// Checkeds the item supported value.
        /// </summary>
        /// <param name="subMcoName">Name of the sub mco.</param>
        /// <returns>
        /// Value For Double 
        /// </returns>
        public static double CheckedItemSupportedValue(Mco subMcoName)
        {
            // A missing value counts as zero, and nothing is logged.
            if (subMcoName.Value == null)
            {
                return 0.0;
            }

            // Only these three exact, case-sensitive markers take the fallback path. Any other
            // text goes to the invariant-culture parse.
            if (subMcoName.Value.ToString() != "ItemNotSupported" &&
               subMcoName.Value.ToString() != "NoSuchObjectException" &&
               subMcoName.Value.ToString() != "McoNotSupported")
            {
                // With the invariant culture, "1.5" parses as 1.5 whatever the machine culture is.
                // A comma decimal such as "1,5" does not.
                return TryConvertToDouble(subMcoName, CultureInfo.InvariantCulture);
            }
            else
            {
                return TryConvertToDouble(subMcoName);
            }
        }
        /// <summary>
        /// Checkeds the item supported value.
        /// </summary>
        /// <param name="subMcoName">Name of the sub mco.</param>
        /// <returns>
        /// Value For Double 
        /// </returns>
        public static double CheckedItemSupportedValueForHextoDouble(Mco subMcoName)
        {
            if (subMcoName.Value == null)
            {
                return 0.0;
            }

            if (subMcoName.Value.ToString() != "ItemNotSupported" &&
               subMcoName.Value.ToString() != "NoSuchObjectException" &&
               subMcoName.Value.ToString() != "McoNotSupported")
            {
                // Here the value's text is read as raw bytes of a single-precision float, not
                // parsed as a number.
                return TryConvertHextoDouble(subMcoName);
            }
            else
            {
                return TryConvertToDouble(subMcoName);
            }
        }


        /// <summary>
        /// Tries the convert hextodouble.
        /// </summary>
        /// <param name="subMco">The sub MCO.</param>
        /// <returns>Double</returns>
        private static double TryConvertHextoDouble(Mco subMco)
        {
            var floatbytes = Encoding.Default.GetBytes(subMco.Value.ToString());
            // BitConverter is Endian dependent, so to reverse bytes, we need to be sure
            // the architecture is little endian.
            if (BitConverter.IsLittleEndian)
            {
                // Reversing the bytes makes the first text byte the most significant byte of the
                // float on little-endian machines.
                floatbytes = Enumerable.Reverse(floatbytes).ToArray();
            }
            try
            {
                // Only the first four bytes are used, and the float is widened to double. Fewer
                // than four bytes throws, which is caught and gives 0.0.
                return BitConverter.ToSingle(floatbytes, 0);
            }
            catch (Exception)
            {
                return 0.0;
            }
        }
        private static string ProcessNullForItemNotSupported(string value)
        {
            // Exact, case-sensitive match. Other markers pass through unchanged.
            if (value.Equals("ItemNotSupported"))            
                 value = null;
            return value;
        }
        private static double TryConvertToDouble(Mco mco)
        {
            string value = ProcessNullForItemNotSupported(mco.Value.ToString());
            try
            {                
                // A null string converts to 0.0 here, so the "ItemNotSupported" marker never
                // reaches the catch. This overload catches only FormatException, so other
                // exceptions propagate.
                return Convert.ToDouble(value);
            }
            catch (FormatException)
            {
                McoTranslationLog.Warn(string.Format("value={0}, message=The value passed could not be converted to a double.  Returning 0.0.", value ?? "NULL"));
            }

            return 0.0;
        }

        private static double TryConvertToDouble(Mco mco, IFormatProvider cultureInfo)
        {
            var value = mco.Value;
            try
            {
                // Uses the object overload, so non-string IConvertible values such as integers
                // convert directly. A type that does not implement IConvertible throws
                // InvalidCastException.
                return Convert.ToDouble(value, cultureInfo);
            }
            catch (FormatException)
            {
                McoTranslationLog.Warn(string.Format("value={0}, message=The value passed is not a double.  Returning 0.0.", value ?? "NULL"));
            }
            catch (InvalidCastException)
            {
                McoTranslationLog.Warn(string.Format("value={0}, message=The value passed could not be converted to a double.  Returning 0.0.", value ?? "NULL"));
            }
            catch (OverflowException)
            {
                // Overflow, for example a string beyond double's range, is logged and mapped to
                // 0.0 like the other failures.
                McoTranslationLog.Warn(string.Format("value={0}, message=The value passed is a number that is less than MinValue or greater than MaxValue.  Returning 0.0.", value ?? "NULL"));
            }

            return 0.0;
        }
    }
}
