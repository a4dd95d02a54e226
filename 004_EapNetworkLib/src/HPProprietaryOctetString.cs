/*
 * Wraps an SNMP octet string value whose bytes may start with a two-byte encoding prefix. It keeps
 * the object identifier, the payload bytes with any known prefix and trailing zero removed, and
 * the encoding to decode them with. Create checks the input, and the private constructor splits
 * the bytes using HPProprietaryEncoding. ToString decodes the kept bytes, and Equals compares the
 * bytes and the identifier.
 */
using NetToolWorks.Snmp;
using System;
using System.Linq;
using System.Text;

namespace EapNetworkLib
{
    public class HPProprietaryOctetString
    {
        /// <summary>
        /// A null variable and a null object identifier are both reported as ArgumentNullException
        /// under the same parameter name.
        /// </summary>
        public static HPProprietaryOctetString Create(SnmpOctetStringVariable ntwOctetString)
        {
            if (ntwOctetString == null)
            {
                throw new ArgumentNullException("ntwOctetString");
            }

            if (ntwOctetString.ObjectIdentifier == null)
            {
                throw new ArgumentNullException("ntwOctetString");
            }

            return new HPProprietaryOctetString(ntwOctetString);
        }

        public override string ToString()
        {
            return encoding.GetString(encodedBytes);
        }

        /// <summary>
        /// Compares the hex text of both byte arrays and the identifiers; an argument that is not
        /// of this type is treated like null.
        /// </summary>
        public override bool Equals(object obj)
        {
            bool retVal = false;
            var other = obj as HPProprietaryOctetString;

            if (encodedBytes == null && other != null) return false;
            if (encodedBytes != null && other == null) return false;
            if (encodedBytes == null && other == null) return true;

            if (BytesAreEqual(other) && EncodingsAreEqual(other) && IdentifiersAreEqual(other))
            {
                retVal = true;
            }

            return retVal;
        }

        /// <summary>
        /// Combines the identifier, the hex text of the bytes and the encoding by XOR.
        /// </summary>
        public override int GetHashCode()
        {
            return objectIdentifier.GetHashCode()
                ^ BitConverter.ToString(encodedBytes).GetHashCode()
                ^ encoding.GetHashCode();
        }

        private const int EncodingBytesCount = 2;

        private static readonly HPProprietaryEncoding hpProprietaryEncoding = new HPProprietaryEncoding();

        private readonly Encoding encoding = Encoding.Default;
        private readonly byte[] encodedBytes;
        private readonly string objectIdentifier;

        private HPProprietaryOctetString(SnmpOctetStringVariable ntwOctetString)
        {
            objectIdentifier = ntwOctetString.ObjectIdentifier;

            // For an empty Value the bytes come from ToIntegerStringBytes. A null result becomes
            // an empty array, and an empty result stops here with the default encoding. Any other
            // result is overwritten by the byte-array path below.
            if (ntwOctetString.Value == string.Empty)
            {
                encodedBytes = ntwOctetString.Value.ToIntegerStringBytes();

                if (encodedBytes == null)
                {
                    encodedBytes = new byte[0];
                    return;
                }

                if (!encodedBytes.Any())
                    return;
            }

            var stringBytes = new byte[ntwOctetString.ValueByteArray.Length];
            ntwOctetString.ValueByteArray.CopyTo(stringBytes, 0);

            // Too few bytes for an encoding prefix: keep every byte with the default encoding.
            if (stringBytes.Length < EncodingBytesCount)
            {
                encodedBytes = stringBytes;
                return;
            }

            // Unknown prefixes give Encoding.Default, and in that case the bytes are kept whole
            // below.
            encoding = hpProprietaryEncoding.GetWindowsEncoding(stringBytes);

            // Encoding bytes + Null termination byte
            int bytesToRemove = EncodingBytesCount;

            if (ByteArrayIsNullTerminated(ntwOctetString.ValueByteArray))
            {
                bytesToRemove++;
            }

            // Worked case: with a known prefix, the bytes { p0, p1, 0x61, 0x62, 0x00 } have length
            // 5 and a trailing zero, so bytesToRemove is 3 and GetRange(2, 2) keeps 0x61 0x62.
            if (hpProprietaryEncoding.IsProprietaryEncoding(stringBytes))
            {
                encodedBytes = stringBytes
                    .ToList()
                    .GetRange(
                        EncodingBytesCount, 
                        ntwOctetString.ValueByteArray.Length - bytesToRemove)
                    .ToArray();
            }
            else
            {
                encodedBytes = stringBytes;
            }
        }

        /// <summary>
        /// Checks only the last byte; the caller has already ensured at least two bytes.
        /// </summary>
        private static bool ByteArrayIsNullTerminated(byte[] bytes)
        {
            return bytes[bytes.Length - 1] == 0;
        }
        
        private bool BytesAreEqual(HPProprietaryOctetString other)
        {
            return BitConverter.ToString(encodedBytes)
                .Equals(BitConverter.ToString(other.encodedBytes));
        }

        private bool EncodingsAreEqual(HPProprietaryOctetString other)
        {
            // If byte arrays are equal, encodings are equal
            return BytesAreEqual(other);
        }

        private bool IdentifiersAreEqual(HPProprietaryOctetString other)
        {
            return string.Equals(objectIdentifier, other.objectIdentifier);
        }

    }
}
