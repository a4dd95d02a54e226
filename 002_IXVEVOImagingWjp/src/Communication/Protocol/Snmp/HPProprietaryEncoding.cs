namespace IXVEVO.Imaging.Wjp.Communication.Protocol.Snmp
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Text;

    /// <summary>
    /// IXVEVO custom encoding.
    /// </summary>
    public class HPProprietaryEncoding
    {
        /// <summary>
        /// IXVEVO has 2 Bytes at the beginning of the respons from a device identifying what type of encoding was used.
        /// </summary>
        private const string Latin2Bytes = "00-4E", Latin5Bytes = "00-AE", LatinCyrillicBytes = "01-4E", Utf8Bytes = "FD-E8", USUnicodeBytes = "02-4E", Kana8Bytes = "01-0B", OEBytes = "00-0E", Roman8Bytes = "01-15";

        /// <summary>
        /// A dictionary containing the Encoding Bytes and the Windows Encodings they are associated with.
        /// </summary>
        private static readonly Dictionary<string, Encoding> encodingBytesToWindowsEncoding = new Dictionary<string, Encoding> 
        {
            { "01-0B", Encoding.Default },
            { "00-4E", Encoding.GetEncoding(28592) },
            { "00-AE", Encoding.GetEncoding(28599) },
            { "01-4E", Encoding.GetEncoding(28595) },
            { "00-0E", Encoding.Default },
            { "01-15", Encoding.Default },
            { "02-4E", Encoding.Unicode },
            { "FD-E8", Encoding.UTF8 }
        };

        /// <summary>
        /// Determines if the bytes are encoded using IXVEVO proprietary encoding.
        /// </summary>
        /// <param name="bytes">Bytes to be evaluated.</param>
        /// <returns>Determination of whether or not the encoding is proprietary.</returns>
        public static bool IsProprietaryEncoding(byte[] bytes)
        {
            // The key is the first two bytes in BitConverter's hex form, such as "00-4E", so
            // arrays shorter than two bytes are never proprietary.
            return ((bytes.Length >= 2) && encodingBytesToWindowsEncoding.ContainsKey(BitConverter.ToString(bytes, 0, 2)));
        }

        /// <summary>
        /// Returns the Windows Encoding corresponding to the byte encoding indicator.
        /// </summary>
        /// <param name="bytes">The bytes the encoding indicator is in.</param>
        /// <returns>the Windows Encoding.</returns>
        public static System.Text.Encoding GetWindowsEncoding(byte[] bytes)
        {
            // Default is returned for arrays shorter than two bytes and for an unknown prefix,
            // because TryGetValue sets its out value to null on a miss.
            Encoding encoding = System.Text.Encoding.Default;
            // The Windows code pages 28592, 28599 and 28595 come from Encoding.GetEncoding, which
            // throws if the code page is unavailable when the type loads.
            if ((bytes.Length >= 2) && (!encodingBytesToWindowsEncoding.TryGetValue(BitConverter.ToString(bytes, 0, 2), out encoding)))
            {
                encoding = System.Text.Encoding.Default;
            }
            return encoding;
        }
    }
}
