/*
 * Expands a run-length encoded byte array back into raw bytes. The loop reads one control byte at
 * a time, and the top two bits of that byte pick a form: a run of zeros, a run of one repeated
 * byte, or a literal copy of the bytes that follow. When both top bits are set, a long form reads
 * a 2- or 4-byte big-endian count instead. RequireBytes guards each read past the control byte,
 * and populateBytes writes the runs into a shared MemoryStream that becomes the result.
 */
namespace IXVEVO.Ralvidor.Common.AvatarClient.SignalEncryption
{
    #region Using Directives

    using System;
    using System.IO;
    using System.Threading.Tasks;

    #endregion

    /// <summary>
    /// The GreedyRunLengthEncoder.
    /// </summary>
    public static class GreedyRunLengthEncoder
    {
        /// <summary>
        /// The decode.
        /// </summary>
        /// <param name="data">
        /// The data.
        /// </param>
        /// <returns>The decoded bytes.</returns>
        public static async Task<byte[]> Decode(byte[] data)
        {
            using (var byteArrayOutputStream = new MemoryStream())
            {
                for (int i = 0; i < data.Length; i++)
                {
                    bool isRegularForm = false;
                    int repeatCount = 0;
                    byte value = 0;

                    byte decodingData = (byte)(data[i] & 0xFF);

                    // The top two bits select the form, and the low six bits hold the count minus
                    // one, so 0x43 0x07 decodes to four 0x07 bytes.
                    switch (decodingData & 0xC0)
                    {
                        case 0x00:
                            repeatCount = decodingData & 0x3F;
                            value = 0;
                            break;
                        // The run value is the next byte. i is advanced past it so that the loop's
                        // own i++ lands on the next control byte.
                        case 0x40:
                            repeatCount = decodingData & 0x3F;
                            RequireBytes(data, i, 1);
                            value = (byte)(data[i + 1] & 0xFF);
                            i++;
                            break;
                        // For a literal, i is left on the byte after the control byte, and the
                        // copy below starts there. So 0x81 A B emits A B.
                        case 0x80:
                            repeatCount = decodingData & 0x3F;
                            RequireBytes(data, i, 1);
                            value = (byte)(data[i + 1] & 0xFF);
                            i++;
                            isRegularForm = true;
                            break;
                        case 0xC0:
                            // In the long form, bits 4-5 choose the count width and bits 2-3
                            // choose zero fill, byte fill or literal.
                            int decodeFormat = decodingData & 0xF0;
                            int decodeType = decodingData & 0x0C;

                            switch (decodeFormat)
                            {
                                // With 0xC0, a 16-bit count follows. With 0xD0, a 32-bit count
                                // follows. For the other high nibbles no count bytes are read, so
                                // the count becomes 1 after the increment.
                                case 0xC0:
                                    RequireBytes(data, i, 2);
                                    repeatCount = ((data[i + 1] << 8) + data[i + 2]);
                                    i += 2;
                                    break;
                                case 0xD0:
                                    RequireBytes(data, i, 4);
                                    repeatCount = ((data[i + 1] << 24) + (data[i + 2] << 16)) + (data[i + 3] << 8) + data[i + 4];
                                    i += 4;
                                    break;
                            }

                            switch (decodeType)
                            {
                                case 0x00:
                                    value = 0;
                                    break;
                                case 0x04:
                                    RequireBytes(data, i, 1);
                                    value = data[i + 1];
                                    i++;
                                    break;
                                case 0x08:
                                    RequireBytes(data, i, 1);
                                    value = data[i + 1];
                                    i++;
                                    isRegularForm = true;
                                    break;
                            }

                            break;
                    }

                    // Stored counts are one less than the run length. A 4-byte count of 0xFFFFFFFF
                    // reads as -1 and becomes 0 here, which makes the check throw.
                    repeatCount++;
                    if (repeatCount <= 0)
                    {
                        throw new ArgumentException("Invalid repeat count in encoded data");
                    }

                    if (isRegularForm)
                    {
                        // The literal needs repeatCount bytes from i to the end of data, counting
                        // i itself.
                        if (repeatCount > data.Length - i)
                        {
                            throw new ArgumentException("Encoded data is shorter than the declared run length");
                        }

                        var temp = new byte[repeatCount];
                        
                        Array.Copy(data, i, temp, 0, repeatCount);
                        await byteArrayOutputStream.WriteAsync(temp, 0, temp.Length);

                        // This leaves i on the last copied byte, so the for loop's increment moves
                        // to the next control byte.
                        i = i + repeatCount - 1;
                    }
                    else
                    {
                        await populateBytes(byteArrayOutputStream, value, repeatCount);
                    }
                }

                return byteArrayOutputStream.ToArray();
            }
        }

        /// <summary>
        /// Ensures that the given number of bytes follow the current index.
        /// </summary>
        /// <param name="data">
        /// The data.
        /// </param>
        /// <param name="index">
        /// The current index.
        /// </param>
        /// <param name="count">
        /// The number of bytes required after the index.
        /// </param>
        private static void RequireBytes(byte[] data, int index, int count)
        {
            // Here data.Length - 1 - index is the number of bytes after index. For a 2-byte array
            // at index 0, one byte is available, so a count of 1 passes.
            if (count > data.Length - 1 - index)
            {
                throw new ArgumentException("Encoded data is truncated");
            }
        }

        /// <summary>
        /// The populate bytes.
        /// </summary>
        /// <param name="bos">
        /// The bos.
        /// </param>
        /// <param name="b">
        /// The b.
        /// </param>
        /// <param name="times">
        /// The times.
        /// </param>
        /// <returns>
        /// Returns a Task if continued asynchronous execution is requested.
        /// </returns>
        private static async Task populateBytes(MemoryStream bos, byte b, int times)
        {
            // The buffer holds times copies of b and is written in one call. A count from the
            // 4-byte form can make this allocation very large.
            var temp = new byte[times];

            for (int i = 0; i < times; i++)
            {
                temp[i] = b;
            }

            await bos.WriteAsync(temp, 0, times);
        }
    }
}
