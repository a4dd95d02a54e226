namespace IXVEVO.Ralvidor.Common.Utility {
    using System;

    /// <summary>
    /// This is a class to support common serial number methods used 
    /// when sorting out serial numbers.
    /// </summary>
    public static class SerialNumber {
        /// <summary>
        /// This is a function to determine if the passed 
        /// in serial number is valid. 
        /// </summary>
        /// <param name="serialNumber">The serial number to test</param>
        /// <returns>True when is invalid (not a serial number) and false 
        /// if it is a serial number.</returns>
        public static bool IsInvalid(string serialNumber) {
            // True means blank or a known placeholder. A leading space rejects the value even if
            // the rest is valid; a trailing space does not. "N/A" compares ordinally and
            // case-sensitively, so "n/a" is not treated as invalid; the other placeholders ignore
            // case.
            return
               string.IsNullOrWhiteSpace(serialNumber)
               || serialNumber.StartsWith(" ", StringComparison.Ordinal)
               || serialNumber.Equals("N/A")
               || serialNumber.Equals("XXXXXXXXXX", StringComparison.OrdinalIgnoreCase)
               || serialNumber.Equals("S4601LXXXXX", StringComparison.OrdinalIgnoreCase)
               || serialNumber.Equals("AAAA000000", StringComparison.OrdinalIgnoreCase)
               || serialNumber.Equals("AAXXYY9999", StringComparison.OrdinalIgnoreCase)
               || serialNumber.Equals("Y4601LXXXXX", StringComparison.OrdinalIgnoreCase)
               || serialNumber.Equals("XXXXXXXXXXX", StringComparison.OrdinalIgnoreCase)
               || serialNumber.Equals("AAAAAAAAAA", StringComparison.OrdinalIgnoreCase)
               || serialNumber.Equals("YYYYA00000", StringComparison.OrdinalIgnoreCase)
               || serialNumber.Equals("ZYYYYX0SYX", StringComparison.OrdinalIgnoreCase);
        }
    }
}
