/*
 * Maps a two-byte prefix at the start of a byte array to a .NET text encoding. The first two bytes
 * are formatted by BitConverter.ToString as hyphenated hex, so { 0x12, 0x34 } gives "12-34", and
 * that text is looked up in a fixed table.
 */
using System;
using System.Collections.Generic;
using System.Text;

namespace EapNetworkLib
{
    internal class HPProprietaryEncoding
    {
        private static readonly Dictionary<string, Encoding> EncodingBytesToWindowsEncoding =
            new Dictionary<string, Encoding>
            {
                {"01-0B", Encoding.Default}, // Default encoding
                {"00-4E", Encoding.GetEncoding(28592)}, // Latin-2 LatinRoman2
                {"00-AE", Encoding.GetEncoding(28599)}, // Latin-5 LatinRoman5
                {"01-4E", Encoding.GetEncoding(28595)}, // LatinCyrillic
                {"00-0E", Encoding.Default},   // Japanese OE
                {"01-15", Encoding.Default},   // Japanese Roman8
                {"02-4E", Encoding.Unicode},   // USUnicode
                {"FD-E8", Encoding.UTF8}    // UTF8
            };

        private const string Latin2Bytes = "00-4E";
        private const string Latin5Bytes = "00-AE";
        private const string LatinCyrillicBytes = "01-4E";
        private const string Utf8Bytes = "FD-E8";
        private const string USUnicodeBytes = "02-4E";
        private const string Kana8Bytes = "01-0B";
        private const string OEBytes = "00-0E";
        private const string Roman8Bytes = "01-15";

        public HPProprietaryEncoding()
        {
        }

        /// <summary>
        /// True only when the first two bytes match a table key; an array shorter than two bytes
        /// makes BitConverter.ToString throw.
        /// </summary>
        public bool IsProprietaryEncoding(byte[] bytes)
        {
            return EncodingBytesToWindowsEncoding.ContainsKey(BitConverter.ToString(bytes, 0, 2));
        }

        /// <summary>
        /// Falls back to Encoding.Default for any unknown prefix, so callers use
        /// IsProprietaryEncoding to tell a real match from the fallback.
        /// </summary>
        public Encoding GetWindowsEncoding(byte[] bytes)
        {
            Encoding codePage;

            if (!EncodingBytesToWindowsEncoding.TryGetValue(BitConverter.ToString(bytes, 0, 2), out codePage))
            {
                codePage = Encoding.Default;
            }

            return codePage;
        }
    }
}
