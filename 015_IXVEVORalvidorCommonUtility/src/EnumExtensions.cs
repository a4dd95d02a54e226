namespace IXVEVO.Ralvidor.Common.Utility {
    using System;

    /// <summary>
    /// This class contains extensions function to the System.Enum class.
    /// </summary>
    public static class EnumExtensions {
        /// <summary>
        /// Parses the value as the enum type (case sensitive); returns null when it cannot be parsed.
        /// </summary>
        public static TEnum? TryParse<TEnum>(object value) where TEnum : struct {
            TEnum result;

            // Case-sensitive. A non-string value makes the cast throw InvalidCastException, and
            // null parses as a failure.
            if (Enum.TryParse( (string)value, out result)) {
                return result;
            }
            return null;
        }
        public static TEnum? TryParse<TEnum>(this string value) where TEnum : struct {
            TEnum result = default(TEnum);

            // This overload ignores case, so "red" matches Red; a string argument selects this
            // overload over the object one.
            if (Enum.TryParse(value, true, out result)) {
                return result;
            }
            return null;
        }
    }
}
