using System;

namespace MelteRo
{
	public static class SerialNumber
	{
		/// <param name="serialNumber">
		/// A value of null or empty string will return false.
		/// <para></para>
		/// <paramref name="serialNumber"/> will not be trimmed before comparison. Values such as " " or " XXXXXXXXXX" will return true 
		/// because they start with a blank space.
		/// </param>
		/// <returns><see langword="true"/> if the value of <paramref name="serialNumber"/> has the known invalid serial values;
		/// otherwise, <see langword="false"/>.
		/// </returns>
		public static bool IsInvalid(string serialNumber)
		{
			// Whitespace-only input is caught by IsNullOrWhiteSpace, and a leading space alone
			// marks the value invalid. "N/A" is compared case-sensitively, while the other
			// placeholders ignore case, so "n/a" counts as valid.
			var retVal = string.IsNullOrWhiteSpace(serialNumber)
			             || serialNumber.StartsWith(" ", StringComparison.Ordinal)
			             || serialNumber.Equals("N/A")
			             || serialNumber.Equals("XXXXXXXXXX", StringComparison.OrdinalIgnoreCase)
			             || serialNumber.Equals("S4601LXXXXX", StringComparison.OrdinalIgnoreCase)
			             || serialNumber.Equals("AAAA000000", StringComparison.OrdinalIgnoreCase) // TW
			             || serialNumber.Equals("AAXXYY9999", StringComparison.OrdinalIgnoreCase) // China
			             || serialNumber.Equals("Y4601LXXXXX", StringComparison.OrdinalIgnoreCase) // Asia, RDX, 139
			             || serialNumber.Equals("XXXXXXXXXXX", StringComparison.OrdinalIgnoreCase) // VCO
			             || serialNumber.Equals("AAAAAAAAAA", StringComparison.OrdinalIgnoreCase) // NZ
			             || serialNumber.Equals("YYYYA00000", StringComparison.OrdinalIgnoreCase) // India
                         || serialNumber.Equals("ZYYYYX0SYX", StringComparison.OrdinalIgnoreCase); // QA serial number

            return retVal;
        }
	}
}
