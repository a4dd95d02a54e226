/*
 * Picks the v1 or v2c decoder for raw bytes by reading the BER-encoded version field, and hands
 * out empty message objects for each version. Parsing the rest of the bytes is left to the
 * decoders; the factory only finds and inspects the version byte.
 */
using System;

namespace IXVEVO.Ralvidor.CommunicationLibrary.Snmp.NetToolWorksAdapter
{
    internal class NtwV1V2CMessageFactory : IV1V2CMessageFactory
    {
        /// <summary>
        /// Offset of the version byte when the outer sequence length and version fields use short
        /// forms; a long-form outer length shifts it by its extra length bytes. Shorter arrays
        /// throw IndexOutOfRangeException.
        /// </summary>
        private const int VersionIndex = 4;

        /// <summary>
        /// Adds any long-form length bytes to the base offset. A length byte of 0x2A is short form
        /// and gives index 4. A length byte of 0x82 means two extra length bytes (0x82 &amp; 0x7F =
        /// 2), so the version is read at index 6.
        /// </summary>
        private static int GetVersionIndex(byte[] bytes)
        {
            int lengthByte = bytes[1];
            int extraLengthBytes = (lengthByte & 0x80) != 0 ? lengthByte & 0x7F : 0;
            return VersionIndex + extraLengthBytes;
        }

        // ReSharper disable TooManyDeclarations
        public V1V2CRequestMessage CreateRequest(byte[] bytes)
        {
            // A null array, or a version byte other than 0 (v1) or 1 (v2c), falls through to the
            // ArgumentException below.
            if (bytes != null)
            {
                byte version = bytes[GetVersionIndex(bytes)];
                switch (version)
                {
                    case 0:
                        {
                            return new NtwV1MessageDecoder().CreateRequestMessage(bytes);
                        }
                    case 1:
                        {
                            return new NtwV2CMessageDecoder().CreateRequestMessage(bytes);
                        }
                }
            }

            throw new ArgumentException("bytes do not contain a supported SNMP version.", "bytes");
        }

        public V1V2CResponseMessage CreateResponse(byte[] responseMessage)
        {
            // Same version dispatch as CreateRequest, but through each decoder's response path.
            if (responseMessage != null)
            {
                byte version = responseMessage[GetVersionIndex(responseMessage)];
                switch (version)
                {
                    case 0:
                        {
                            return new NtwV1MessageDecoder().CreateResponseMessage(responseMessage);
                        }
                    case 1:
                        {
                            return new NtwV2CMessageDecoder().CreateResponseMessage(responseMessage);
                        }
                }
            }

            throw new ArgumentException("bytes do not contain a supported SNMP version.", "responseMessage");
        }

        /// <summary>
        /// Returns an empty message; the caller fills in its fields before calling ToBytes.
        /// </summary>
        public V1V2CRequestMessage CreateV1Request()
        {
            return new NtwV1RequestMessage();
        }

        public V1V2CResponseMessage CreateV1Response()
        {
            return new NtwV1ResponseMessage();
        }

        public V1V2CRequestMessage CreateV2CRequest()
        {
            return new NtwV2CRequestMessage();
        }

        public V1V2CResponseMessage CreateV2CResponse()
        {
            return new NtwV2CResponseMessage();
        }
    }
}
