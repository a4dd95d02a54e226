// Stand-in part for msi.dll's storage layer: reads the streams of an OLE compound file (the container
// format of an installer database): header, sector allocation table, directory and mini stream.
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;

namespace Microsoft.Deployment.WindowsInstaller
{
    internal class CompoundFile : IDisposable
    {
        private const uint EndOfChain = 0xFFFFFFFE;
        private static readonly byte[] Signature = { 0xD0, 0xCF, 0x11, 0xE0, 0xA1, 0xB1, 0x1A, 0xE1 };

        private readonly Stream file;
        private readonly int sectorSize;
        private readonly int miniSectorSize;
        private readonly uint miniStreamCutoff;
        private readonly List<uint> fat = new List<uint>();
        private readonly List<uint> miniFat = new List<uint>();
        private readonly Dictionary<string, KeyValuePair<uint, long>> streams = new Dictionary<string, KeyValuePair<uint, long>>();
        private readonly byte[] miniStream;

        public CompoundFile(Stream file)
        {
            this.file = file;
            var header = new byte[512];
            if (file.Read(header, 0, header.Length) != header.Length || !StartsWith(header, Signature))
            {
                throw new InstallerException("The file is not an installer database.");
            }

            sectorSize = 1 << BitConverter.ToUInt16(header, 0x1E);
            miniSectorSize = 1 << BitConverter.ToUInt16(header, 0x20);
            miniStreamCutoff = BitConverter.ToUInt32(header, 0x38);

            // The sectors of the allocation table: 109 listed in the header, the rest in a chain of
            // further list sectors, each ending with the number of the next.
            var fatSectors = new List<uint>();
            for (int i = 0; i < 109; i++)
            {
                fatSectors.Add(BitConverter.ToUInt32(header, 0x4C + i * 4));
            }

            uint listSector = BitConverter.ToUInt32(header, 0x44);
            for (uint n = BitConverter.ToUInt32(header, 0x48); n > 0 && listSector < EndOfChain; n--)
            {
                var sector = ReadSector(listSector);
                for (int i = 0; i < sectorSize / 4 - 1; i++)
                {
                    fatSectors.Add(BitConverter.ToUInt32(sector, i * 4));
                }

                listSector = BitConverter.ToUInt32(sector, sectorSize - 4);
            }

            uint fatSectorCount = BitConverter.ToUInt32(header, 0x2C);
            for (int i = 0; i < fatSectorCount; i++)
            {
                AddEntries(fat, ReadSector(fatSectors[i]));
            }

            AddEntries(miniFat, ReadChain(BitConverter.ToUInt32(header, 0x3C), long.MaxValue));

            var directory = ReadChain(BitConverter.ToUInt32(header, 0x30), long.MaxValue);
            KeyValuePair<uint, long> root = default(KeyValuePair<uint, long>);
            for (int offset = 0; offset + 128 <= directory.Length; offset += 128)
            {
                int nameLength = BitConverter.ToUInt16(directory, offset + 0x40);
                byte type = directory[offset + 0x42];
                var entry = new KeyValuePair<uint, long>(BitConverter.ToUInt32(directory, offset + 0x74), (long)BitConverter.ToUInt64(directory, offset + 0x78));
                if (type == 5)
                {
                    root = entry;
                }
                else if (type == 2 && nameLength >= 2)
                {
                    streams[Encoding.Unicode.GetString(directory, offset, nameLength - 2)] = entry;
                }
            }

            // Small streams live in 64-byte sectors inside the root entry's stream.
            miniStream = ReadChain(root.Key, root.Value);
        }

        /// <summary>
        /// The names of the streams, as stored.
        /// </summary>
        public IEnumerable<string> StreamNames => streams.Keys;

        public byte[] ReadStream(string name)
        {
            KeyValuePair<uint, long> entry;
            if (!streams.TryGetValue(name, out entry))
            {
                return null;
            }

            if (entry.Value >= miniStreamCutoff)
            {
                return ReadChain(entry.Key, entry.Value);
            }

            var data = new byte[entry.Value];
            uint sector = entry.Key;
            for (long done = 0; done < data.Length; done += miniSectorSize)
            {
                Buffer.BlockCopy(miniStream, (int)sector * miniSectorSize, data, (int)done, (int)Math.Min(miniSectorSize, data.Length - done));
                sector = miniFat[(int)sector];
            }

            return data;
        }

        public void Dispose()
        {
            file.Dispose();
        }

        private static bool StartsWith(byte[] data, byte[] prefix)
        {
            for (int i = 0; i < prefix.Length; i++)
            {
                if (data[i] != prefix[i])
                {
                    return false;
                }
            }

            return true;
        }

        private static void AddEntries(List<uint> table, byte[] sector)
        {
            for (int i = 0; i + 4 <= sector.Length; i += 4)
            {
                table.Add(BitConverter.ToUInt32(sector, i));
            }
        }

        private byte[] ReadSector(uint sector)
        {
            var data = new byte[sectorSize];
            file.Position = (sector + 1L) * sectorSize;
            int read = 0;
            while (read < data.Length)
            {
                int n = file.Read(data, read, data.Length - read);
                if (n == 0)
                {
                    throw new InstallerException("The installer database is truncated.");
                }

                read += n;
            }

            return data;
        }

        private byte[] ReadChain(uint sector, long length)
        {
            using (var data = new MemoryStream())
            {
                while (sector < EndOfChain && data.Length < length)
                {
                    data.Write(ReadSector(sector), 0, sectorSize);
                    sector = fat[(int)sector];
                }

                if (length != long.MaxValue)
                {
                    data.SetLength(length);
                }

                return data.ToArray();
            }
        }
    }
}
