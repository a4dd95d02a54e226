using System;
using System.Collections.Generic;
using System.Text;
using NetToolWorks.Snmp;

namespace IXVEVO.Imaging.Wjp.Communication.Protocol.Snmp
{
    /// <summary>
    /// Represents a <see cref="SnmpOctetStringVariable"/> containing proprietary IXVEVO encodings. 
    /// </summary>
    public class HPProprietaryOctetString
    {
        #region Constants

        /// <summary>
        /// The number bytes used to encode the object.
        /// </summary>
        private const int EncodingBytesCount = 2;
        #endregion

        #region Members

        /// <summary>
        /// Stores the encoded bytes for the object.
        /// </summary>
        private byte[] encodedBytes;

        #endregion

        /// <summary>
        /// Creates a new instance of <see cref="HPProprietaryOctetString"/>.
        /// </summary>
        /// <param name="ntwOctetString"><see cref="SnmpOctetStringVariable"/> that store... 
        /// the encoded bytes from a variable containing a <see cref="SnmpOctetStringVariable"/></param>
        /// <returns>A new instance of <see cref="HPProprietaryOctetString"/></returns>
        public static HPProprietaryOctetString Create(SnmpOctetStringVariable ntwOctetString)
        {
            // Both null checks run before the private constructor, which reads ObjectIdentifier
            // and ValueByteArray without checking them itself.
            if (ntwOctetString == null)
            {
                throw new ArgumentNullException("ntwOctetString");
            }
            if (ntwOctetString.ObjectIdentifier == null)
            {
                throw new System.ArgumentNullException("ntwOctetString.ObjectIdentifier");
            }

            return new HPProprietaryOctetString(ntwOctetString);
        }

        /// <summary>
        /// Gets the Object Identifier the instance.
        /// </summary>
        public string ObjectIdentifier
        {
            get { return this.objectIdentifier; }
        }

        /// <summary>
        /// Gets the encoded bytes as a byte array.
        /// </summary>
        public byte[] ValueByteArray
        {
            // Callers get a fresh array on every read, so changing the returned bytes never alters
            // this instance or its hash code.
            get
            {
                // Perform a deep copy of our bytes(don't want the bytes to change)
                byte[] copyValueByteArray = new byte[encodedBytes.Length];
                this.encodedBytes.CopyTo(copyValueByteArray, 0);
                return copyValueByteArray;
            }
        }

        /// <summary>
        /// Converts the object into a string.
        /// </summary>
        /// <returns>The string representation of the object</returns>
        public override string ToString()
        {
            // Decodes with the encoding picked from the two prefix bytes; with no recognised
            // prefix this is the system default code page.
            return this.encoding.GetString(this.encodedBytes);
        }

        /// <summary>
        /// Implementation of object.Equals() used to compare HPProprietaryOctetString instances.
        /// </summary>
        /// <param name="obj">Object to be compared.</param>
        /// <returns>True, if objects are equal.</returns>
        public override bool Equals(System.Object obj)
        {
            bool areEqual = false;
            HPProprietaryOctetString compareObj = obj as HPProprietaryOctetString;

            // A null obj would also make compareObj null; this branch only makes that case
            // explicit.
            if (obj == null)
            {
                areEqual = false;
            }
            else if (compareObj == null)
            {
                areEqual = false;
            }
            else if (BytesAreEqual(compareObj) && EncodingsAreEqual(compareObj) && IdentifiersAreEqual(compareObj))
            {
                areEqual = true;
            }
            
            return areEqual;
        }

        /// <summary>
        /// Implementation of object.GetHashCode() used to create a hash code for a HPProprietaryOctetString instance.
        /// </summary>
        /// <returns>The hashed value for this object.</returns>
        public override int GetHashCode()
        {
            // Hashes the hex text of the bytes rather than the array reference, so two instances
            // holding equal bytes hash alike, matching Equals.
            return this.objectIdentifier.GetHashCode() ^ BitConverter.ToString(this.encodedBytes).GetHashCode() ^ this.encoding.GetHashCode();
        }
        #region Private

        /// <summary>
        /// Stores the Encoding.
        /// </summary>
        private System.Text.Encoding encoding = System.Text.Encoding.Default;

        /// <summary>
        /// stores the Object Identifier.
        /// </summary>
        private string objectIdentifier = string.Empty;

        /// <summary>
        /// Creates a new instance of <see cref="HPProprietaryOctetString"/>.
        /// </summary>
        /// <param name="ntwOctetString"><see cref="SnmpOctetStringVariable"/> that store... 
        /// the encoded bytes from a variable containing a <see cref="SnmpOctetStringVariable"/>.</param>
        private HPProprietaryOctetString(SnmpOctetStringVariable ntwOctetString)
        {
            this.objectIdentifier = ntwOctetString.ObjectIdentifier;
            // Works on a copy so the source variable's array is not shared with this instance.
            byte[] rawValueByteArray = new byte[ntwOctetString.ValueByteArray.Length];
            ntwOctetString.ValueByteArray.CopyTo(rawValueByteArray, 0);
            
            this.encoding = HPProprietaryEncoding.GetWindowsEncoding(rawValueByteArray);

            // Two prefix bytes are always dropped; a trailing zero byte adds one more to the count
            // trimmed from the end.
            int encodingBytesCount = EncodingBytesCount;

            if (ByteArrayIsNullTerminated(ntwOctetString.ValueByteArray))
            {
                encodingBytesCount++;
            }

            // Prefix and terminator are stripped only when the first two bytes match a known
            // prefix; otherwise every byte, including any trailing zero, is kept as is.
            if (HPProprietaryEncoding.IsProprietaryEncoding(rawValueByteArray))
            {
                // Example: 00-4E 41 42 00 has length 5, so three bytes are trimmed and GetRange(2,
                // 2) keeps 41 42. A two-byte array ending in zero, such as 00-0E 00, gives a count
                // of -1 and GetRange throws.
                this.encodedBytes = new List<byte>(rawValueByteArray).GetRange(EncodingBytesCount, ntwOctetString.ValueByteArray.Length - encodingBytesCount).ToArray();
            }
            else
            {
                this.encodedBytes = rawValueByteArray;
            }
        }

        /// <summary>
        /// Determines if the byteArray ends with a null. 
        /// </summary>
        /// <param name="bytes">The byte[] to be checked.</param>
        /// <returns>True, if the array is null terminated; False, if it is not.</returns>
        private static bool ByteArrayIsNullTerminated(byte[] bytes)
        {
           // An empty array counts as not terminated.
           return (bytes.Length >= 1 && bytes[bytes.Length - 1] == 0);
        }

        /// <summary>
        /// Determines if the encoded bytes in two HPProprietaryOctetString are equal.
        /// </summary>
        /// <param name="other">The other HPOctetString to compare the bytes to.</param>
        /// <returns>True, if the encodedBytes are equal.</returns>
        private bool BytesAreEqual(HPProprietaryOctetString other)
        {
            return BitConverter.ToString(this.encodedBytes).Equals(BitConverter.ToString(other.encodedBytes));
        }

        /// <summary>
        /// Determines if the encodings in two HPProprietaryOctetString are equal.
        /// </summary>
        /// <param name="other">The other HPOctetString to compare the encodings to.</param>
        /// <returns>True, if the encodings are equal.</returns>
        private bool EncodingsAreEqual(HPProprietaryOctetString other)
        {
            // Compares instances by reference; this holds because every encoding comes from the
            // shared lookup table or Encoding.Default.
            return object.ReferenceEquals(this.encoding, other.encoding);
        }

        /// <summary>
        /// Determines if the object identifiers in two HPProprietaryOctetString are equal.
        /// </summary>
        /// <param name="other">The other HPOctetString to compare the object identifiers to.</param>
        /// <returns>True, if the object identifiers are equal.</returns>
        private bool IdentifiersAreEqual(HPProprietaryOctetString other)
        {
            return string.Equals(this.objectIdentifier, other.objectIdentifier);
        }
        #endregion
    }
}
