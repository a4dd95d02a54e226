namespace IXVEVO.Ralvidor.Common.Utility
{
    using System;
    using System.Globalization;

    /// <summary>
    /// The device firmware date code parser.
    /// </summary>
    public static class DeviceFirmwareDateCodeParser
    {
        #region Constants

        /// <summary>
        /// The default firmware date code format.
        /// </summary>
        public static readonly string DefaultFirmwareDateCodeFormat = "yyyyMMdd";
        #endregion

        #region Public Methods

        /// <summary>
        /// Parses a firmware date code from a device.
        /// </summary>
        /// <param name="dateTimeValue">Device provided date code.</param>
        /// <returns>
        /// Null if the value cannot be parsed, else a UTC date time instance.
        /// </returns>
        public static DateTime? Parse(string dateTimeValue)
        {
            DateTime? results = null;

            if (!string.IsNullOrEmpty(dateTimeValue))
            {
                DateTime working;

                // The general parse is tried first, so values it accepts never reach the yyyyMMdd
                // format.
                if (
                    DateTime.TryParse(
                        dateTimeValue,
                        DateTimeFormatInfo.InvariantInfo,
                        DateTimeStyles.AllowWhiteSpaces,
                        out working))
                {
                    results = working;
                }

                else if (
                    DateTime.TryParseExact(
                        dateTimeValue,
                        DefaultFirmwareDateCodeFormat,
                        DateTimeFormatInfo.InvariantInfo,
                        DateTimeStyles.AllowWhiteSpaces,
                        out working))
                {
                    results = working;
                }
            }

            // For "20190415_abc" the part before the first underscore, "20190415", is parsed
            // again.
            if (!results.HasValue && !string.IsNullOrEmpty(dateTimeValue) && dateTimeValue.Contains("_"))
            {
                dateTimeValue = dateTimeValue.Substring(0, dateTimeValue.IndexOf("_", StringComparison.Ordinal));
                results = Parse(dateTimeValue);
            }

            // Kind is set to UTC without converting, so the clock value is kept as parsed.
            return results.HasValue ? DateTime.SpecifyKind(results.Value, DateTimeKind.Utc) : default(DateTime?);
        }

        #endregion
    }
}
