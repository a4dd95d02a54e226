// Stand-in for DTF's QDatabase (over msi.dll): an installer database opened read-only, whose Property
// table is read from the file itself: the string pool (_StringPool, _StringData) and the table's
// two string columns, stored one column after the other.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;

namespace Microsoft.Deployment.WindowsInstaller.Linq
{
    public class QDatabase : IDisposable
    {
        private const string Digits = "0123456789ABCDEFGHIJKLMNOPQRSTUVWXYZabcdefghijklmnopqrstuvwxyz._";

        private readonly CompoundFile storage;
        private readonly Dictionary<string, string> streamNames;

        public QDatabase(string filePath, DatabaseOpenMode openMode)
        {
            storage = new CompoundFile(new FileStream(filePath, FileMode.Open, FileAccess.Read, FileShare.Read));
            streamNames = storage.StreamNames.ToDictionary(DecodeStreamName, name => name);
        }

        public IEnumerable<PropertyRow> Properties
        {
            get
            {
                int referenceSize;
                var strings = ReadStrings(out referenceSize);
                var table = ReadTable("Property") ?? new byte[0];
                int rows = table.Length / (2 * referenceSize);
                var result = new List<PropertyRow>(rows);
                for (int row = 0; row < rows; row++)
                {
                    result.Add(new PropertyRow
                    {
                        Property = strings[ReadReference(table, row * referenceSize, referenceSize)],
                        Value = strings[ReadReference(table, (rows + row) * referenceSize, referenceSize)],
                    });
                }

                return result;
            }
        }

        public void Dispose()
        {
            storage.Dispose();
        }

        /// <summary>
        /// Stream names are packed: a character from 0x3800 holds two of the 64 name characters, one
        /// from 0x4800 holds one, and 0x4840 marks a table.
        /// </summary>
        private static string DecodeStreamName(string name)
        {
            var decoded = new StringBuilder();
            foreach (char c in name)
            {
                if (c >= 0x3800 && c < 0x4800)
                {
                    decoded.Append(Digits[(c - 0x3800) & 0x3F]).Append(Digits[((c - 0x3800) >> 6) & 0x3F]);
                }
                else if (c >= 0x4800 && c < 0x4840)
                {
                    decoded.Append(Digits[c - 0x4800]);
                }
                else if (c == 0x4840)
                {
                    decoded.Append('!');
                }
                else
                {
                    decoded.Append(c);
                }
            }

            return decoded.ToString();
        }

        private static int ReadReference(byte[] table, int offset, int size)
        {
            return table[offset] | table[offset + 1] << 8 | (size == 3 ? table[offset + 2] << 16 : 0);
        }

        private byte[] ReadTable(string name)
        {
            string streamName;
            return streamNames.TryGetValue("!" + name, out streamName) ? storage.ReadStream(streamName) : null;
        }

        /// <summary>
        /// The strings by id (id 0 is no string). The pool starts with the code page, whose top bit
        /// says that string references take three bytes instead of two; then a length and a reference
        /// count for each id, the text of all of them standing one after another in _StringData. A
        /// zero length with a non-zero count marks a long string, whose length the next entry holds
        /// (low word, then high word).
        /// </summary>
        private List<string> ReadStrings(out int referenceSize)
        {
            var pool = ReadTable("_StringPool");
            var data = ReadTable("_StringData");
            if (pool == null || data == null || pool.Length < 4)
            {
                throw new InstallerException("The installer database has no string pool.");
            }

            int codePage = BitConverter.ToInt32(pool, 0) & 0x7FFFFFFF;
            referenceSize = (pool[3] & 0x80) != 0 ? 3 : 2;
            var encoding = codePage == 0 ? Encoding.UTF8 : Encoding.GetEncoding(codePage);

            var strings = new List<string> { null };
            int offset = 0;
            for (int entry = 4; entry + 4 <= pool.Length; entry += 4)
            {
                int length = BitConverter.ToUInt16(pool, entry);
                int references = BitConverter.ToUInt16(pool, entry + 2);
                if (length == 0 && references != 0 && entry + 8 <= pool.Length)
                {
                    entry += 4;
                    length = BitConverter.ToUInt16(pool, entry + 2) << 16 | BitConverter.ToUInt16(pool, entry);
                }

                strings.Add(encoding.GetString(data, offset, length));
                offset += length;
            }

            return strings;
        }
    }
}
