namespace IXVEVO.Ralvidor.Common.AvatarClient
{
    using System;

    /// <summary>
    /// Byte helpers of the signal protocol: its numbers travel big-endian.
    /// </summary>
    public static class SignalingUtilities
    {
        /// <summary>
        /// Throws <see cref="ArgumentNullException"/> when the value is null.
        /// </summary>
        public static void CheckForNull(object value, string name)
        {
            if (value == null)
            {
                throw new ArgumentNullException(name);
            }
        }

        /// <summary>
        /// Returns the bytes of the first array followed by those of the second.
        /// </summary>
        public static byte[] CombineByteArrays(byte[] first, byte[] second)
        {
            CheckForNull(first, "first");
            CheckForNull(second, "second");
            var combined = new byte[first.Length + second.Length];
            Buffer.BlockCopy(first, 0, combined, 0, first.Length);
            Buffer.BlockCopy(second, 0, combined, first.Length, second.Length);
            return combined;
        }

        /// <summary>
        /// The initialisation vector of a signal reply: the collection id followed by the reply's time.
        /// </summary>
        public static byte[] CreateIV(byte[] collectionId, byte[] replyTime)
        {
            return CombineByteArrays(collectionId, replyTime);
        }

        /// <summary>
        /// Puts bytes of this machine's order into network (big-endian) order.
        /// </summary>
        public static byte[] ToBigEndian(byte[] bytes)
        {
            CheckForNull(bytes, "bytes");
            var result = (byte[])bytes.Clone();
            if (BitConverter.IsLittleEndian)
            {
                Array.Reverse(result);
            }

            return result;
        }

        /// <summary>
        /// Reads a big-endian unsigned number of up to four bytes.
        /// </summary>
        public static int ToInt(byte[] bytes)
        {
            return (int)ToLong(bytes);
        }

        /// <summary>
        /// Reads a big-endian number of up to eight bytes.
        /// </summary>
        public static long ToLong(byte[] bytes)
        {
            CheckForNull(bytes, "bytes");
            long value = 0;
            foreach (byte b in bytes)
            {
                value = (value << 8) | b;
            }

            return value;
        }
    }
}
