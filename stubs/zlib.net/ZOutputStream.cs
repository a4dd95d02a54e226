// Stand-in for the zlib.net library (namespace zlib), which no registry serves: only the ZOutputStream members
// that 014's ZipCompressor calls. It writes and reads real zlib data (RFC 1950: header, deflate, Adler-32) with the
// framework's DeflateStream.
using System;
using System.IO;
using System.IO.Compression;

namespace zlib
{
    /// <summary>
    /// Made with a compression level it deflates what is written to it into the output stream as zlib data;
    /// made without one it inflates the zlib data written to it. The work is done by <see cref="finish"/>.
    /// </summary>
    public class ZOutputStream : Stream
    {
        private readonly Stream output;
        private readonly int level = -1;
        private readonly MemoryStream written = new MemoryStream();
        private bool finished;

        public ZOutputStream(Stream output)
        {
            this.output = output;
        }

        public ZOutputStream(Stream output, int level)
        {
            this.output = output;
            this.level = level;
        }

        public override bool CanRead => false;

        public override bool CanSeek => false;

        public override bool CanWrite => true;

        public override long Length => written.Length;

        public override long Position
        {
            get => written.Position;
            set => throw new NotSupportedException();
        }

        public override void Write(byte[] buffer, int offset, int count)
        {
            if (finished) throw new InvalidOperationException("The stream is finished.");
            written.Write(buffer, offset, count);
        }

        public void finish()
        {
            if (finished) return;
            finished = true;
            byte[] data = written.ToArray();
            if (level >= 0) Deflate(data); else Inflate(data);
            output.Flush();
        }

        private void Deflate(byte[] data)
        {
            output.WriteByte(0x78);
            output.WriteByte(level <= 1 ? (byte)0x01 : (byte)0x9C);
            using (var deflate = new DeflateStream(output, level <= 1 ? CompressionLevel.Fastest : CompressionLevel.Optimal, true))
            {
                deflate.Write(data, 0, data.Length);
            }
            uint adler = Adler32(data, 0, data.Length);
            output.Write(new[] { (byte)(adler >> 24), (byte)(adler >> 16), (byte)(adler >> 8), (byte)adler }, 0, 4);
        }

        private void Inflate(byte[] data)
        {
            if (data.Length < 6 || (data[0] & 0x0F) != 8 || ((data[0] << 8) | data[1]) % 31 != 0 || (data[1] & 0x20) != 0)
                throw new IOException("inflating: incorrect header check");
            var inflated = new MemoryStream();
            using (var inflate = new DeflateStream(new MemoryStream(data, 2, data.Length - 2), CompressionMode.Decompress))
            {
                inflate.CopyTo(inflated);
            }
            byte[] plain = inflated.ToArray();
            int end = data.Length - 4;
            uint expected = (uint)(data[end] << 24 | data[end + 1] << 16 | data[end + 2] << 8 | data[end + 3]);
            if (Adler32(plain, 0, plain.Length) != expected) throw new IOException("inflating: incorrect data check");
            output.Write(plain, 0, plain.Length);
        }

        private static uint Adler32(byte[] data, int offset, int count)
        {
            uint a = 1, b = 0;
            for (int i = offset; i < offset + count; i++)
            {
                a = (a + data[i]) % 65521;
                b = (b + a) % 65521;
            }
            return (b << 16) | a;
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing) finish();
            base.Dispose(disposing);
        }

        public override void Flush()
        {
        }

        public override int Read(byte[] buffer, int offset, int count) => throw new NotSupportedException();

        public override long Seek(long offset, SeekOrigin origin) => throw new NotSupportedException();

        public override void SetLength(long value) => throw new NotSupportedException();
    }
}
