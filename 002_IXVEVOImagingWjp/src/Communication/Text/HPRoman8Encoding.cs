/*
 * Provides a single-byte text encoding that maps each byte to one char through a 256-entry table,
 * and each char back to a byte through a dictionary built from that table. The static constructor
 * builds the one table, wraps it in an instance and registers it under its upper-cased name, which
 * GetEncoding looks up without regard to case. The Encoding overrides check array bounds and then
 * convert one code unit at a time, so byte and char counts are always equal. Chars missing from
 * the table encode to the unknownChar byte, and bytes with no entry decode to unknownChar.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Text;

namespace IXVEVO.Imaging.Wjp.Communication.Text
{
    public class HPRoman8Encoding : Encoding
    {
        #region private members

        /// <summary>
        /// Indexed by byte value, so it must hold 256 entries: ConstructCharToByteMaps reads
        /// indexes 0 through 255 and Decode accepts any byte.
        /// </summary>
        private readonly char[] byteToCharMap;
        private string name;

        #endregion

        #region public members

        public string Name
        {
            get
            {
                return name;
            }
        }

        /// <summary>
        /// Filled by the static constructor alongside encodingMap; AllNames hands out a copy, so
        /// callers cannot change this array.
        /// </summary>
        private static string[] allNames;

        public static string[] AllNames
        {
            get
            {
                return (string[])allNames.Clone();
            }
        }

        public static HPRoman8Encoding GetEncoding(string name)
        {
            // The non-generic IDictionary indexer returns null for a missing key instead of
            // throwing, so unknown names reach the NotSupportedException below;
            // "hproman8-printer0" matches as well, and a null name fails at ToUpper before any
            // lookup.
            HPRoman8Encoding encoding = (HPRoman8Encoding)encodingMap[name.ToUpper(CultureInfo.InvariantCulture)];
            if (encoding == null)
            {
                throw new NotSupportedException("No HPRoman8 encoding named " + name + " found.");
            }
            return encoding;
        }

        #endregion

        #region static declarations

        private static readonly IDictionary encodingMap;

        /// <summary>
        /// Used both as the char that unmapped bytes decode to and, cast to a byte, as the byte
        /// that unmapped chars encode to.
        /// </summary>
        private static readonly char unknownChar;

        #endregion

        #region static initializers

        /// <summary>
        /// Reverse lookup built from byteToCharMap. When a char appears at several byte positions,
        /// it keeps the lowest byte index, except that printable ASCII keeps its own byte.
        /// </summary>
        private readonly Dictionary<char, byte> charToIndexDictionary = new Dictionary<char, byte>();

        static HPRoman8Encoding()
        {
            encodingMap = new Dictionary<string, HPRoman8Encoding>();
            // Must be set before GetPrinter0Map runs below, because that method fills every slot
            // with unknownChar; until this line the field still holds '\0'.
            unknownChar = (char)16; // Use DLE for unmapped characters.

            allNames = new string[1];
            // allIds refers to the same array as allNames, so writing allIds[0] fills the public
            // name list; the length of 1 matches the single encoding registered here.
            string[] allIds = allNames;

            string name;
            char[] charmap;

            // printer0
            name = "HPRoman8-printer0";
            allIds[0] = name;
            charmap = GetPrinter0Map();
            encodingMap.Add(name.ToUpper(CultureInfo.InvariantCulture), new HPRoman8Encoding(name, charmap));
        }
        private HPRoman8Encoding(string name, char[] byteToCharMap)
        {
            this.name = name;
            this.byteToCharMap = byteToCharMap;
            ConstructCharToByteMaps();
        }

        /// <summary>
        /// Bytes are walked in ascending order, so a repeated char keeps the first byte it appears
        /// at; e.g. unknownChar fills 0x02, 0x10 and the other unassigned slots, so it is recorded
        /// at 0x02 and Encode of that char returns 0x02.
        /// </summary>
        private void ConstructCharToByteMaps()
        {
            for (int index = 0; index <= 255; index++)
            {
                char ch = byteToCharMap[index];
                if (!charToIndexDictionary.ContainsKey(ch))
                {
                    charToIndexDictionary.Add(ch, (byte)index);
                }
                else if (ch == index && index >= 0x20 && index <= 0x7E)
                {
                    // Printable ASCII encodes to its own byte.
                    charToIndexDictionary[ch] = (byte)index;
                }
                else
                {
                    if (ch != byteToCharMap[charToIndexDictionary[ch]])
                        throw new ArgumentException("Character already exists in dictionary with different value: " + ch.ToString());
                }
            }
        }

        private byte Encode(char character)
        {
            byte index;
            // Chars absent from the dictionary, such as '€', fall through to the unknownChar byte,
            // so Encode never throws and such chars decode back only as unknownChar.
            if (charToIndexDictionary.TryGetValue(character, out index))
            {
                return index;
            }
            return (byte)unknownChar;
        }

        private char Decode(byte byteValue)
        {
            char hpChar = byteToCharMap[byteValue];
            // The printer0 table holds '\0' only at byte 0, so this keeps byte 0 as NUL and turns
            // a zero slot at any other byte into unknownChar.
            if ((hpChar == 0) && (byteValue != 0))
            {
                hpChar = unknownChar;
            }
            return hpChar;
        }

        #endregion

        #region Overrides of Encoding

        public override int GetByteCount(char[] chars, int index, int count)
        {
            ValidateParameters(chars, index, count, "GetByteCount");
            // One byte per UTF-16 code unit, so a surrogate pair counts as two bytes, each encoded
            // on its own.
            return count;
        }

        public override int GetBytes(char[] chars, int charIndex, int charCount,
                                     byte[] bytes, int byteIndex)
        {
            ValidateParameters(chars, charIndex, charCount, "GetBytes");
            // With a count of 0 this only checks that bytes is not null and that byteIndex is
            // between 0 and bytes.Length; room for charCount bytes is checked next.
            ValidateParameters(bytes, byteIndex, 0, "GetBytes");
            // Example: byteIndex 3 with charCount 5 needs 8 bytes, so a 7-byte array is rejected
            // before anything is written.
            if ((byteIndex + charCount) > bytes.Length)
            {
                throw new ArgumentException("Byte array passed to GetBytes is too short");
            }
            for (int i = 0; i < charCount; i++)
            {
                bytes[byteIndex + i] = Encode(chars[charIndex + i]);
            }
            return charCount;
        }

        public override int GetMaxByteCount(int charCount)
        {
            return charCount;
        }

        public override int GetCharCount(byte[] bytes, int index, int count)
        {
            ValidateParameters(bytes, index, count, "GetCharCount");
            return count;
        }

        public override int GetChars(byte[] bytes, int byteIndex, int byteCount,
                                     char[] chars, int charIndex)
        {
            ValidateParameters(bytes, byteIndex, byteCount, "GetChars");
            // As in GetBytes, the zero count checks only null and the start index; the capacity
            // test follows.
            ValidateParameters(chars, charIndex, 0, "GetChars");
            if ((charIndex + byteCount) > chars.Length)
            {
                throw new ArgumentException("Character array passed to GetChars is too short");
            }
            for (int i = 0; i < byteCount; i++)
            {
                chars[charIndex + i] = Decode(bytes[byteIndex + i]);
            }
            return byteCount;
        }

        public override int GetMaxCharCount(int byteCount)
        {
            return byteCount;
        }

        #endregion

        /// <summary>
        /// Shared bounds check for all four overrides: an array of length 10 with index 8 and count
        /// 3 fails because 8 + 3 exceeds 10, while index 10 with count 0 passes.
        /// </summary>
        private static void ValidateParameters(Array array, int index, int count,
                                               string methodName)
        {
            if (array == null)
            {
                throw new ArgumentNullException("Null array passed to " + methodName);
            }
            if (index < 0)
            {
                throw new ArgumentOutOfRangeException("Negative index passed to " + methodName);
            }
            if (count < 0)
            {
                throw new ArgumentOutOfRangeException("Negative count passed to " + methodName);
            }
            if ((index + count) > array.Length)
            {
                throw new ArgumentOutOfRangeException("index+count > length in " + methodName);
            }
        }



        /// <summary>
        /// Every slot starts as unknownChar and only the supported ones are then overwritten; bytes
        /// never assigned, such as 0x7F through 0x9F and 0xFF, keep unknownChar.
        /// </summary>
        private static char[] GetPrinter0Map()
        {
            char[] map = new char[256];
            int index;
            for (index = 0; index < 256; index++)
            {
                map[index] = unknownChar;
            }

            // Some control codes we do actually support
            map[0x00] = '\u0000'; // 0 Control-@
            map[0x01] = '\u0001'; // 1 Control-A
            map[0x15] = '\u0015'; // 21 Control-U
            map[0x16] = '▲'; // 22 Control-V
            map[0x17] = '▼'; // 23 Control-W
            map[0x1E] = '√'; // 30 Control-^
            // This '?' also sits at 0x3F from the ASCII loop; ConstructCharToByteMaps first
            // records it at 0x1F, then replaces that with 0x3F, so encoding '?' gives 0x3F while
            // decoding 0x1F still gives '?'.
            map[0x1F] = '?'; // 31 Control-_
            // ASCII chars which are shared.
            for (index = 0x20; index <= 0x7E; index++)
            {
                // Bytes 0x20 to 0x7E decode to the same code point, and the reverse map encodes
                // those chars back to these same bytes.
                map[index] = (char)index;
            }
            // IXVEVO extended characters. 
            map[0xA0] = '\u00A0';
            map[0xA1] = 'À';
            map[0xA2] = 'Â';
            map[0xA3] = 'È';
            map[0xA4] = 'Ê';
            map[0xA5] = 'Ë';
            map[0xA6] = 'Î';
            map[0xA7] = 'Ï';
            map[0xA8] = '´';
            map[0xA9] = 'ˋ';
            map[0xAA] = 'ˆ';
            map[0xAB] = '¨';
            map[0xAC] = '˜';
            map[0xAD] = 'Ù';
            map[0xAE] = 'Û';
            map[0xAF] = '₤';
            map[0xB0] = '¯';
            map[0xB1] = 'Ý';
            map[0xB2] = 'ý';
            map[0xB3] = '°';
            map[0xB4] = 'Ç';
            map[0xB5] = 'ç';
            map[0xB6] = 'Ñ';
            map[0xB7] = 'ñ';
            map[0xB8] = '¡';
            map[0xB9] = '¿';
            map[0xBA] = '¤';
            map[0xBB] = '£';
            map[0xBC] = '¥';
            map[0xBD] = '§';
            map[0xBE] = 'ƒ';
            map[0xBF] = '¢';
            map[0xC0] = 'â';
            map[0xC1] = 'ê';
            map[0xC2] = 'ô';
            map[0xC3] = 'û';
            map[0xC4] = 'á';
            map[0xC5] = 'é';
            map[0xC6] = 'ó';
            map[0xC7] = 'ú';
            map[0xC8] = 'à';
            map[0xC9] = 'è';
            map[0xCA] = 'ò';
            map[0xCB] = 'ù';
            map[0xCC] = 'ä';
            map[0xCD] = 'ë';
            map[0xCE] = 'ö';
            map[0xCF] = 'ü';
            map[0xD0] = 'Å';
            map[0xD1] = 'î';
            map[0xD2] = 'Ø';
            map[0xD3] = 'Æ';
            map[0xD4] = 'å';
            map[0xD5] = 'í';
            map[0xD6] = 'ø';
            map[0xD7] = 'æ';
            map[0xD8] = 'Ä';
            map[0xD9] = 'ì';
            map[0xDA] = 'Ö';
            map[0xDB] = 'Ü';
            map[0xDC] = 'É';
            map[0xDD] = 'ï';
            map[0xDE] = 'ß';
            map[0xDF] = 'Ô';
            map[0xE0] = 'Á';
            map[0xE1] = 'Ã';
            map[0xE2] = 'ã';
            map[0xE3] = 'Ð';
            map[0xE4] = 'ð';
            map[0xE5] = 'Í';
            map[0xE6] = 'Ì';
            map[0xE7] = 'Ó';
            map[0xE8] = 'Ò';
            map[0xE9] = 'Õ';
            map[0xEA] = 'õ';
            map[0xEB] = 'Š';
            map[0xEC] = 'š';
            map[0xED] = 'Ú';
            map[0xEE] = 'Ÿ';
            map[0xEF] = 'ÿ';
            map[0xF0] = 'Þ';
            map[0xF1] = 'þ';
            map[0xF2] = '·';
            map[0xF3] = 'µ';
            map[0xF4] = '¶';
            map[0xF5] = '¾';
            map[0xF6] = '—';
            map[0xF7] = '¼';
            map[0xF8] = '½';
            map[0xF9] = 'ª';
            map[0xFA] = 'º';
            map[0xFB] = '«';
            map[0xFC] = '■';
            map[0xFD] = '»';
            map[0xFE] = '±';
            return map;
        }
    }
}
