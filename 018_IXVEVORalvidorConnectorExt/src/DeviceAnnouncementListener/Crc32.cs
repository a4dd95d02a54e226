namespace IXVEVO.Ralvidor.Connector.Ext.DeviceAnnouncementListener
{
    /// <summary>
    /// CRC-32 (IEEE 802.3, reflected polynomial 0xEDB88320) of the bytes given to Update since
    /// the last Reset.
    /// </summary>
    public class Crc32
    {
        private static readonly uint[] Table = CreateTable();

        private uint crc;

        /// <summary>
        /// The checksum of the bytes so far.
        /// </summary>
        public long Value
        {
            get { return crc; }
        }

        public void Reset()
        {
            crc = 0;
        }

        public void Update(byte[] buffer)
        {
            uint value = ~crc;
            foreach (byte b in buffer)
            {
                value = Table[(value ^ b) & 0xFF] ^ (value >> 8);
            }

            crc = ~value;
        }

        private static uint[] CreateTable()
        {
            var table = new uint[256];
            for (uint n = 0; n < 256; n++)
            {
                uint c = n;
                for (int k = 0; k < 8; k++)
                {
                    c = (c & 1) != 0 ? 0xEDB88320 ^ (c >> 1) : c >> 1;
                }

                table[n] = c;
            }

            return table;
        }
    }
}
