namespace IXVEVO.Ralvidor.Common.AvatarClient.SignalEncryption
{
    #region Using Directives

    using System;
    using System.IO;
    using System.Text;
    using System.Threading.Tasks;

    using IXVEVO.Ralvidor.Common.AvatarClient.RestEntities.Signaling;

    #endregion

    /// <summary>
    /// The TLV parser.
    /// </summary>
    public static class TLVParser
    {
        /// <summary>
        /// The parse response.
        /// </summary>
        /// <param name="response">
        /// The response.
        /// </param>
        /// <param name="signatureKeyValue">
        /// The signature key value.
        /// </param>
        /// <returns>
        /// The <see cref="SignalResponse"/>.
        /// </returns>
        public static async Task<SignalResponse> ParseResponseAsync(byte[] response, byte[] signatureKeyValue)
        {
            // First loop through the response and extract all the blocks for decryption.
            using (var extractedBlocks = await ExtractBlocksAsync(response))
            {
                // A ReturnCode in the clear part of the response is returned as is, and the
                // encrypted part is never decrypted.
                if (extractedBlocks.SignalResponse.ReturnCode != null)
                {
                    return extractedBlocks.SignalResponse;
                }

                byte[] encryptedBytes = extractedBlocks.EncryptedBaos.ToArray();
                byte[] authenticatedBytes = extractedBlocks.AuthenticatesBaos.ToArray();
                // Encoding.GetBytes throws ArgumentNullException on null, so a response with no
                // CollectionId field fails here.
                byte[] collectionIdBytes = Encoding.UTF8.GetBytes(extractedBlocks.SignalResponse.CollectionId);
                byte[] epocTimeCurrentReplyBytes = SignalingUtilities.ToBigEndian(BitConverter.GetBytes(extractedBlocks.SignalResponse.ReplyTimestamp));
                // The IV comes from the clear CollectionId and EpocTimeCurrentReply fields, so
                // both must be present before the encrypted block.
                byte[] final = SignalingUtilities.CreateIV(collectionIdBytes, epocTimeCurrentReplyBytes);
                // The AAD covers every byte up to and including the encrypted block header, and
                // the tag comes from the SignatureGcm field. A mismatch in any of these makes
                // decryption throw.
                byte[] decypheredBytes = AesGcmCipher.Decrypt(signatureKeyValue, final, authenticatedBytes, encryptedBytes, extractedBlocks.Tag.ToArray());

                await PopulateSignalResponseWithFlagsAndContentAsync(decypheredBytes, extractedBlocks.SignalResponse);
                return extractedBlocks.SignalResponse;
            }
        }

        /// <summary>
        /// Extracts encrypted blocks and other headers.
        /// </summary>
        /// <param name="responseBytes">
        /// The response bytes.
        /// </param>
        /// <returns>
        /// The <see cref="ExtractedBlocks"/>.
        /// </returns>
        private static async Task<ExtractedBlocks> ExtractBlocksAsync(byte[] responseBytes)
        {
            var result = new ExtractedBlocks();

            for (int offset = 0; offset < responseBytes.Length; ) // loop conditions handles increment
            {
                FieldInfo fieldInfo = GetFieldInfo(responseBytes, offset);
                if (fieldInfo.FieldType.BinaryValue == FieldType.EncryptedBlock.BinaryValue)
                {
                    // For authenticated bytes, we need the full TLV data (not just value)
                    int lengthToSkip = offset + 2;

                    // This assumes a 2-byte header and writes everything from byte 0 up to the
                    // encrypted value. For example, a header at offset 20 authenticates the first
                    // 22 bytes.
                    await result.AuthenticatesBaos.WriteAsync(responseBytes, 0, lengthToSkip);
                    await result.EncryptedBaos.WriteAsync(fieldInfo.Value, 0, fieldInfo.ValueLength);
                }
                else if (fieldInfo.FieldType.BinaryValue == FieldType.SignatureGcm.BinaryValue)
                {
                    await result.Tag.WriteAsync(fieldInfo.Value, 0, fieldInfo.ValueLength);
                }

                // Every field also passes through here, so the clear Version, CollectionId and
                // timestamps are captured.
                result.SignalResponse.SetMemberFromFieldInfo(fieldInfo);

                // Set the offset to the index of the header for the next field
                offset += fieldInfo.ComputeOffset() + fieldInfo.ValueLength;
            }

            return result;
        }

        /// <summary>
        /// The populate signal response with flags and content.
        /// </summary>
        /// <param name="bytes">
        /// The bytes.
        /// </param>
        /// <param name="signalResponse">
        /// The signal response.
        /// </param>
        private static async Task PopulateSignalResponseWithFlagsAndContentAsync(byte[] bytes, SignalResponse signalResponse)
        {
            // Each CollectionContent is keyed by the most recent ApplicationFlags value before it.
            // Two contents under the same flags make Dictionary.Add throw ArgumentException.
            byte[] applicationFlag = null;
            for (int offset = 0; offset < bytes.Length;)
            {
                var fieldInfo = GetFieldInfo(bytes, offset);

                byte fieldType = (byte)fieldInfo.FieldType.BinaryValue;
                if (fieldType == FieldType.ReturnCode.BinaryValue)
                {
                    var returnCode = SignalReturnCode.GetReturnCode(SignalingUtilities.ToInt(fieldInfo.Value));
                    signalResponse.ReturnCode = returnCode;
                }
                else if (fieldType == FieldType.ApplicationFlags.BinaryValue)
                {
                    // Get a copy of this value
                    applicationFlag = new byte[fieldInfo.ValueLength];
                    Array.Copy(fieldInfo.Value, 0, applicationFlag, 0, fieldInfo.ValueLength);
                }
                else if (fieldType == FieldType.CollectionContent.BinaryValue)
                {
                    byte[] decodedContent = await GreedyRunLengthEncoder.Decode(fieldInfo.Value);
                    signalResponse.CollectionBitmap.Add(SignalingUtilities.ToInt(applicationFlag), decodedContent);
                }

                // Set the offset to the index of the header for the next bytes.
                offset += fieldInfo.ComputeOffset() + fieldInfo.ValueLength;
            }
        }

        /// <summary>
        /// The get field info.
        /// </summary>
        /// <param name="responseBytes">
        /// The response bytes.
        /// </param>
        /// <param name="offset">
        /// The offset.
        /// </param>
        /// <returns>
        /// The <see cref="FieldInfo"/>.
        /// </returns>
        /// <exception cref="ArgumentException">
        /// Exception thrown from here.
        /// </exception>
        private static FieldInfo GetFieldInfo(byte[] responseBytes, int offset)
        {
            byte value = responseBytes[offset];
            var result = new FieldInfo();

            // The top five bits hold the type; for example, 0x21 gives type 4, which is
            // ReturnCode, with length 1.
            FieldType fieldType = FieldType.GetFieldType(((value & 0XF8) >> 3) & 0XFF);
            int valueLength;

            // The mask leaves bits 1 and 2, so the value exceeds 5 only when both are set, that
            // is, low bits 6 or 7: the extended header.
            if ((value & 6 & 255) > 5)
            {
                if (responseBytes.Length - offset < 2)
                {
                    throw new ArgumentException("Extended header should be 2 bytes, but actual length is: " + responseBytes.Length);
                }

                // The length is bit 0 of the first byte followed by the second byte. For example,
                // 0x87 0x2C gives 0x12C = 300.
                valueLength = SignalingUtilities.ToInt(new[] { (byte)(responseBytes[offset] & 0x1), (byte)(responseBytes[offset + 1] & 0xFF) });
            }
            else
            {
                valueLength = value & 0x7 & 0xFF;
            }

            result.FieldType = fieldType;
            result.ValueLength = valueLength;

            // Types 20 to 31 and any other unlisted value map to Unknown, which stops the whole
            // parse.
            if (result.FieldType == FieldType.Unknown)
            {
                throw new ArgumentException("Field type should not be unknown");
            }

            // Checks the header plus value fit in the buffer before copying, so a truncated
            // message throws ArgumentException instead of reading past the end.
            if ((responseBytes.Length - (offset + result.ComputeOffset() + result.ValueLength)) < 0)
            {
                throw new ArgumentException("response bytes not long enough for header value");
            }

            offset += result.ComputeOffset();
            var fieldLength = new byte[result.ValueLength];
            Array.Copy(responseBytes, offset, fieldLength, 0, result.ValueLength);
            result.Value = fieldLength;
            return result;
        }

        /// <summary>
        /// The ExtractedBlocks class
        /// It's responsibility is to serve as a container for data as extracted from a raw TLV message.
        /// </summary>
        private class ExtractedBlocks : IDisposable
        {
            /// <summary>
            /// Initializes a new instance of the <see cref="ExtractedBlocks"/> class. 
            /// </summary>
            public ExtractedBlocks()
            {
                // AAD, ciphertext and tag are gathered separately, each in the order its fields
                // appear.
                this.AuthenticatesBaos = new MemoryStream();
                this.EncryptedBaos = new MemoryStream();
                this.Tag = new MemoryStream();
                this.SignalResponse = new SignalResponse();
            }

            /// <summary>
            /// Gets the AuthenticatesBaos
            /// </summary>
            public MemoryStream AuthenticatesBaos { get; private set; }

            /// <summary>
            /// Gets the EncryptedBaos
            /// </summary>
            public MemoryStream EncryptedBaos { get; private set; }

            /// <summary>
            /// Gets the Tag
            /// </summary>
            public MemoryStream Tag { get; private set; }

            /// <summary>
            /// Gets the SignalResponse
            /// </summary>
            public SignalResponse SignalResponse { get; private set; }

            /// <summary>
            /// Implements the IDisposable's Dispose() method
            /// </summary>
            public void Dispose()
            {
                // Only the streams are closed. SignalResponse holds no stream, so
                // ParseResponseAsync can still return it after disposal.
                this.AuthenticatesBaos.Close();
                this.EncryptedBaos.Close();
                this.Tag.Close();
            }
        }
    }
}
