/*
 * Turns byte arrays into zlib-compressed bytes and back using one shared pattern. The input is
 * read from a memory stream, pushed through a zlib output stream by CopyStream, finished, and
 * collected from a second memory stream. The direction depends only on which ZOutputStream
 * constructor is used. Null or empty input and any failure while copying both surface as
 * PostcardException.
 */
using System;
using System.IO;
using IXVEVO.Ralvidor.Common.Diagnostic;
using IXVEVO.Ralvidor.Common.PostcardClient.Exceptions;

namespace IXVEVO.Ralvidor.Common.PostcardClient.Utils.Compression
{
    /// <summary>
    /// Compresses and uncompresses byte arrays using the zlib.net library
    /// </summary>
    public class ZipCompressor
        : ICompressor
    {
        /// <summary>
        /// Static, so one tracer serves every instance for enter, exit and error messages.
        /// </summary>
        private static ITracer tracer = InstrumentationFactory.CreateTracer(typeof(ZipCompressor));

        /// <summary>
        /// Compresses a byte array containing serialized data.
        /// </summary>
        /// <param name="array">Input array with serialized data</param>
        /// <returns>Compressed byte array</returns>
        public byte[] CompressByteArray(byte[] array)
        {
            tracer.DebugMsg("CompressByteArray Enter");
            byte[] outArray = null;
            // This check sits before the try block, so its PostcardException is thrown as is and
            // is not wrapped again by the catch below.
            if (array == null || array.Length == 0)
            {
                tracer.ErrorMsg("invalid array");
                throw new PostcardException("invalid array");
            }
            try
            {
                using (MemoryStream stream = new MemoryStream(array))
                {
                    using (MemoryStream zout = new MemoryStream())
                    {
                        // The level argument 1 makes the stream deflate at zlib's fastest,
                        // least-compressing setting.
                        using (zlib.ZOutputStream zos = new zlib.ZOutputStream(zout, 1))
                        {
                            CopyStream(stream, zos);
                            // finish writes the last deflate block; reading zout before it would
                            // return truncated output.
                            zos.finish();
                            outArray = zout.ToArray();
                        }
                    }
                }
            }
            catch (Exception e)
            {
                tracer.ErrorMsg("An error occurred during compression.", e);
                // Wraps any stream or zlib error and keeps the original as the inner exception.
                throw new PostcardException("An error occurred during compression.", e);
            }
            tracer.DebugMsg("CompressByteArray Exit");
            return outArray;
        }

        /// <summary>
        /// Uncompresses a byte array
        /// </summary>
        /// <param name="array">A compressed event array </param>
        /// <returns>Byte array of serialized data</returns>
        public byte[] UncompressByteArray(byte[] array)
        {
            tracer.DebugMsg("UncompressByteArray Enter");
            byte[] outArray = null;
            if (array == null || array.Length == 0)
            {
                tracer.ErrorMsg("invalid array");
                throw new PostcardException("invalid array");
            }
            try
            {
                using (MemoryStream stream = new MemoryStream(array))
                {
                    stream.Position = 0;
                    using (MemoryStream zout = new MemoryStream())
                    {
                        // Without a level, this constructor makes the stream inflate what is
                        // written to it, so copying the compressed input in yields the original
                        // bytes.
                        using (zlib.ZOutputStream zos = new zlib.ZOutputStream(zout))
                        {
                            CopyStream(stream, zos);
                            // Pushes any inflated bytes the stream still holds into zout before
                            // they are collected.
                            zos.finish();
                            outArray = zout.ToArray();
                        }
                    }
                }
            }
            catch (Exception e)
            {
                tracer.ErrorMsg("An error occurred during decompression.", e);
                throw new PostcardException("An error occurred during decompression.", e);
            }
            tracer.DebugMsg("UncompressByteArray Exit");
            return outArray;
        }

        /// <summary>
        /// Copies one stream to another
        /// </summary>
        /// <param name="input">Input stream</param>
        /// <param name="output">Output stream</param>
        private static void CopyStream(Stream input, Stream output)
        {
            // Copies in chunks of up to 2000 bytes until Read returns 0; a 4500-byte input is
            // written as 2000, 2000 and 500.
            byte[] buffer = new byte[2000];
            int len;
            while ((len = input.Read(buffer, 0, 2000)) > 0)
            {
                output.Write(buffer, 0, len);
            }
            output.Flush();
        }
    }
}
