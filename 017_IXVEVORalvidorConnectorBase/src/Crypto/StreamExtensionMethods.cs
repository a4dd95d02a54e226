namespace IXVEVO.Ralvidor.Connector.Base.Crypto
{
    using System.IO;
    using IXVEVO.Ralvidor.Common.Utility;

    /// <summary>
    /// Extension methods for the 'Stream' class.
    /// </summary>
    public static class StreamExtensionMethods
    {
        /// <summary>
        /// Extrension method that copies one stream to another.
        /// </summary>
        /// <param name="input">input</param>
        /// <param name="output">output</param>
        /// <param name="maxBufferSize">The maximum buffer size to use when copying</param>
        public static void CopyTo(this Stream input, Stream output, long maxBufferSize)
        {
            Guard.ArgumentNotNull(input, "input");
            Guard.ArgumentNotNull(output, "output");

            // The whole maxBufferSize is allocated as one buffer; it sets the chunk size only and
            // does not limit how many bytes are copied in total.
            byte[] buffer = new byte[maxBufferSize];
            int read;
            // Copies until Read returns 0, so a stream that never ends never returns.
            while ((read = input.Read(buffer, 0, buffer.Length)) > 0)
            {
                output.Write(buffer, 0, read);
            }
        }

        /// <summary>
        /// Extension method that reads all the bytes of a .NET stream (usually a network stream), closes the stream
        /// and returns the bytes in a byte-array
        /// </summary>
        /// <param name="contentStream">The stream from which we'll read to build a byte-array</param>
        /// <param name="maxBufferSize">The maximum buffer size to use when copying</param>
        /// <returns>The array of bytes read from the stream or null if the stream is null </returns>
        public static byte[] ContentBytes(this Stream contentStream, long maxBufferSize)
        {
            byte[] bytes = null;
            // A null stream gives null rather than an exception; an empty stream gives an empty
            // array.
            if (contentStream != null)
            {
                using (MemoryStream memoryStream = new MemoryStream())
                {
                    contentStream.CopyTo(memoryStream, maxBufferSize);
                    contentStream.Close();
                    // ToArray returns the whole content whatever the position, so this seek does
                    // not change the result.
                    memoryStream.Seek(0L, SeekOrigin.Begin);
                    bytes = memoryStream.ToArray();
                }
            }

            return bytes;
        }
    }
}
