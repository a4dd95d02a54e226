// Stand-in for NetToolWorks.Snmp: BER (X.690) reader used by the SNMP message codec.
using System;

namespace NetToolWorks.Snmp
{
    /// <summary>
    /// Reads consecutive BER elements from a buffer.
    /// </summary>
    internal sealed class BerReader
    {
        private readonly byte[] data;
        private int position;
        private readonly int end;

        internal BerReader(byte[] data) : this(data, 0, data.Length)
        {
        }

        private BerReader(byte[] data, int offset, int end)
        {
            this.data = data;
            this.position = offset;
            this.end = end;
        }

        internal bool HasMore
        {
            get { return this.position < this.end; }
        }

        internal byte PeekTag()
        {
            this.Need(1);
            return this.data[this.position];
        }

        /// <summary>Reads one element; returns its tag, its content and the offset of the content in the buffer.</summary>
        internal byte[] Read(out byte tag, out int contentOffset)
        {
            this.Need(2);
            tag = this.data[this.position++];
            int length = this.data[this.position++];
            if ((length & 0x80) != 0)
            {
                int count = length & 0x7F;
                if (count == 0 || count > 4)
                {
                    throw new SnmpException("Unsupported BER length encoding.");
                }

                this.Need(count);
                length = 0;
                for (int i = 0; i < count; i++)
                {
                    length = (length << 8) | this.data[this.position++];
                }
            }

            this.Need(length);
            contentOffset = this.position;
            var content = new byte[length];
            Array.Copy(this.data, this.position, content, 0, length);
            this.position += length;
            return content;
        }

        internal byte[] Read(byte expectedTag)
        {
            byte tag;
            int offset;
            byte[] content = this.Read(out tag, out offset);
            if (tag != expectedTag)
            {
                throw new SnmpException(string.Format("Expected BER tag 0x{0:X2} but found 0x{1:X2}.", expectedTag, tag));
            }

            return content;
        }

        /// <summary>Reads an element of the given tag and returns a reader over its content (same buffer, so offsets stay absolute).</summary>
        internal BerReader ReadSequence(byte expectedTag)
        {
            byte tag;
            int offset;
            byte[] content = this.Read(out tag, out offset);
            if (tag != expectedTag)
            {
                throw new SnmpException(string.Format("Expected BER tag 0x{0:X2} but found 0x{1:X2}.", expectedTag, tag));
            }

            return new BerReader(this.data, offset, offset + content.Length);
        }

        internal long ReadInteger()
        {
            return Ber.DecodeInteger(this.Read(Ber.Integer));
        }

        internal byte[] ReadOctetString()
        {
            return this.Read(Ber.OctetString);
        }

        private void Need(int count)
        {
            if (count < 0 || this.position + count > this.end)
            {
                throw new SnmpException("Truncated BER data.");
            }
        }
    }
}
