// Stand-in for the Zebra link-OS SDK's Zebra.Sdk.Comm.Connection, which no registry serves: the members that
// MelteRo's Zebra steps call (Open, Close, Write) and the reading that SGD and StoreFileUtil need.
using System;
using System.IO;

namespace Zebra.Sdk.Comm
{
    /// <summary>
    /// A connection to a printer over a byte stream. Subclasses open the stream; writing and reading go through it.
    /// Every failure to reach the printer is raised as a <see cref="ConnectionException"/>.
    /// </summary>
    public abstract class Connection
    {
        private Stream stream;

        /// <summary>How long a read waits for the first byte of an answer, in milliseconds.</summary>
        private const int MaxTimeoutForRead = 5000;

        /// <summary>How long a read waits for more bytes once an answer has begun, in milliseconds.</summary>
        private const int TimeToWaitForMoreData = 500;

        /// <summary>Opens the stream to the printer.</summary>
        public void Open()
        {
            if (stream != null)
            {
                return;
            }

            try
            {
                stream = OpenStream();
            }
            catch (Exception e) when (!(e is ConnectionException))
            {
                throw new ConnectionException(e.Message, e);
            }
        }

        /// <summary>Closes the stream; closing a closed connection does nothing.</summary>
        public void Close()
        {
            Stream s = stream;
            stream = null;
            s?.Dispose();
            CloseConnection();
        }

        /// <summary>Sends the bytes to the printer.</summary>
        public void Write(byte[] data)
        {
            if (stream == null)
            {
                throw new ConnectionException("The connection is not open");
            }

            try
            {
                stream.Write(data, 0, data.Length);
                stream.Flush();
            }
            catch (Exception e)
            {
                throw new ConnectionException(e.Message, e);
            }
        }

        /// <summary>
        /// Sends the bytes, then reads the printer's answer until <paramref name="isComplete"/> says it is whole, or no
        /// more bytes come within <see cref="TimeToWaitForMoreData"/>. No answer within
        /// <see cref="MaxTimeoutForRead"/> gives an empty array.
        /// </summary>
        internal byte[] SendAndWaitForResponse(byte[] data, Func<byte[], bool> isComplete)
        {
            Write(data);
            var answer = new MemoryStream();
            var buffer = new byte[4096];
            int timeout = MaxTimeoutForRead;
            try
            {
                while (!isComplete(answer.ToArray()) && WaitForData(timeout))
                {
                    int count = stream.Read(buffer, 0, buffer.Length);
                    if (count == 0)
                    {
                        break;
                    }

                    answer.Write(buffer, 0, count);
                    timeout = TimeToWaitForMoreData;
                }
            }
            catch (Exception e) when (!(e is ConnectionException))
            {
                throw new ConnectionException(e.Message, e);
            }

            return answer.ToArray();
        }

        protected abstract Stream OpenStream();

        /// <summary>Waits up to the given milliseconds for bytes (or the end of the stream) to read.</summary>
        protected abstract bool WaitForData(int milliseconds);

        protected virtual void CloseConnection()
        {
        }
    }
}
