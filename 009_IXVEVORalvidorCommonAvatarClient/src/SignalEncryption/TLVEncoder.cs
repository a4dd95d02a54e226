namespace IXVEVO.Ralvidor.Common.AvatarClient.SignalEncryption
{
	using System;
    using System.Diagnostics.CodeAnalysis;

    using IXVEVO.Ralvidor.Common.AvatarClient.RestEntities.Signaling;
    using IXVEVO.Ralvidor.Common.Diagnostic;

    /// <summary>
	/// The tlvencoder.
	/// </summary>
    public static class TLVEncoder
    {
        /// <summary>
        /// The tracer.
        /// </summary>
        [SuppressMessage("Microsoft.Performance", "CA1823", Justification = "Used in stats to log progress")]
        private static readonly ITracer tracer = InstrumentationFactory.CreateTracer("TLVEncoder", typeof(TLVEncoder));

        /// <summary>
        /// The generate tlv.
        /// </summary>
        /// <param name="fieldType">
        /// The key value.
        /// </param>
        /// <param name="value">
        /// The value.
        /// </param>
        /// <returns>
        /// The <see cref="byte[]"/>.
        /// </returns>
        public static byte[] GenerateTLV(FieldType fieldType, byte[] value)
        {
            SignalingUtilities.CheckForNull(fieldType, "fieldType");
            SignalingUtilities.CheckForNull(value, "value");

            byte[] key;
            byte[] temp;
            // Numeric fields drop their leading zero bytes, so the header records only the
            // significant length. For example, {0, 0, 1, 44} becomes {1, 44} with length 2.
            if (fieldType == FieldType.CollectionId
                   || fieldType == FieldType.ReturnCode || fieldType == FieldType.EpocTimeLastValidReplyReceived
                   || fieldType == FieldType.EpocTimeCurrentReply || fieldType == FieldType.CurrentEpocTime
                   || fieldType == FieldType.ApplicationFlags)
            {
                temp = GetRequiredBytes(value);
                key = GetKey(fieldType, temp.Length);
                tracer.VerboseMsg("fieldType was CollectionID, ReturnCode, " +
                                  "EpocTimeLastValidReplyReceived, EpocTimeCurrentReply, CurrentEpocTime, " +
                                  "or ApplicationFlags ");
            }
            else if (fieldType == FieldType.Version)
            {
                key = GetKey(fieldType, FieldType.Version.MaxLength);
                temp = value;
                tracer.VerboseMsg("fieldType was Version");
            }
            else if (fieldType == FieldType.Command)
            {
                key = GetKey(fieldType, 1);
                temp = GetRequiredBytes(value);
                tracer.VerboseMsg("fieldType was Command");
            }
            else
            {
                // Other types keep the value as given; GetKey rejects a value longer than the
                // type's MaxLength.
                key = GetKey(fieldType, value.Length);
                temp = value;
                tracer.VerboseMsg("fieldType was default");
            }

            return SignalingUtilities.CombineByteArrays(key, temp);
        }

        /// <summary>
        /// The get key. Takes a signal type and length in bytes, returns a byte array.
        /// </summary>
        /// <param name="fieldType">
        /// The key value.
        /// </param>
        /// <param name="length">
        /// The length.
        /// </param>
        /// <returns>
        /// The <see cref="byte[]"/>.
        /// </returns>
        public static byte[] GetKey(FieldType fieldType, int length)
        {
            SignalingUtilities.CheckForNull(fieldType, "fieldType");

            if (length < 0)
            {
                throw new ArgumentException("Length must not be negitive");
            }

            ulong unsignedLength = (ulong)length;
            // EncryptedBlock may exceed its MaxLength of 16. The extended header carries 9 length
            // bits, so lengths up to 511 round-trip through TLVParser.
            if (fieldType != FieldType.EncryptedBlock
                && length > fieldType.MaxLength)
            {
                throw new ArgumentException(
                    string.Format(
                        System.Globalization.CultureInfo.CurrentCulture,
                            "The field length has been exceeded for the field type {0}, length: {1}",
                            new object[] { fieldType.BinaryValue, length }));
            }

            // Short form, used for lengths 0 to 5. For example, ReturnCode (4) with length 1 gives
            // (4 << 3) | 1 = 0x21.
            if (length <= FieldType.ShortFormatLength)
            {
                // short form: type in the upper five bits, length in the lower three
                ulong simpleValue = ((ulong)fieldType.BinaryValue << 3) | unsignedLength;
                return new[] { (byte)(simpleValue & 0xFFul) };
            }

            // extended form: type, the 0x6 marker and the length spread over two bytes
            ulong res = ((ulong)((fieldType.BinaryValue << 3) | 0x6) << 8) | unsignedLength;
            return new[] { (byte)((res >> 8) & 0xFFul), (byte)(res & 0xFFul) };
        }

        /// <summary>
        /// The get required bytes.
        /// </summary>
        /// <param name="inputBytes">
        /// The input bytes.
        /// </param>
        /// <returns>
        /// The <see cref="byte[]"/>.
        /// </returns>
        private static byte[] GetRequiredBytes(byte[] inputBytes)
        {
            for (int offset = 0; offset < inputBytes.Length; offset++)
            {
                if ((inputBytes[offset] & 0xFF) > 0)
                {
                    int length = inputBytes.Length - offset;
                    var fieldLength = new byte[length];
                    Array.Copy(inputBytes, offset, fieldLength, 0, length);
                    return fieldLength;
                }
            }

            // Empty or all-zero input becomes a single zero byte, so these fields never have zero
            // length.
            return new byte[] { 0 };
        }
    }
}
