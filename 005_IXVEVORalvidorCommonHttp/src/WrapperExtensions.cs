using System;
using System.Globalization;
using System.IO;

namespace IXVEVO.Ralvidor.Common.Http
{
    /// <summary>
    /// WrapperExtensions consists of extension methods for the HTTP Wrappers, and should be used instead
    /// of those wrappers.
    /// </summary>
    public static class WrapperExtensions
    {
        /// <summary>
        /// 64 * 1024 * 1024 = 67,108,864 bytes. The product stays inside int range before it widens
        /// to long.
        /// </summary>
        internal const long MAX_CONTENT_BYTES = 64 * 1024 * 1024;

        public static byte[] ContentBytes(this IHttpWebResponseWrapper wrapper)
        {
            // A null wrapper yields null rather than throwing.
            byte[] contentBytes = null;

            if (wrapper != null)
            {
                // Only the declared length is checked here. An unknown length is reported as -1, which
                // passes this test, and the copy then enforces the same maximum while reading.
                if (wrapper.ContentLength > WrapperExtensions.MAX_CONTENT_BYTES)
                {
                    throw new InvalidDataException(string.Format(CultureInfo.InvariantCulture, "Content length exceeds maximum of {0} bytes.", WrapperExtensions.MAX_CONTENT_BYTES));
                }

                contentBytes = ContentBytes(wrapper.GetResponseStream());
            }

            return contentBytes;
        }

        private static byte[] ContentBytes(Stream contentStream)
        {
            byte[] contentBytes = null;

            // A null stream yields null, while an empty stream yields a zero-length array.
            if (contentStream != null)
            {
                using (MemoryStream memoryStream = new MemoryStream())
                {
                    byte[] buffer = new byte[81920];
                    int read;
                    while ((read = contentStream.Read(buffer, 0, buffer.Length)) > 0)
                    {
                        if (memoryStream.Length + read > WrapperExtensions.MAX_CONTENT_BYTES)
                        {
                            contentStream.Close();
                            throw new InvalidDataException(string.Format(CultureInfo.InvariantCulture, "Content length exceeds maximum of {0} bytes.", WrapperExtensions.MAX_CONTENT_BYTES));
                        }

                        memoryStream.Write(buffer, 0, read);
                    }
                    // The response stream is closed here after copying, so the caller does not
                    // have to close it.
                    contentStream.Close();
                    memoryStream.Seek(0, SeekOrigin.Begin);
                    contentBytes = memoryStream.ToArray();
                }
            }

            return contentBytes;
        }
     }
}
