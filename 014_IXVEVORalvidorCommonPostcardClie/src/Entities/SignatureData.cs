namespace IXVEVO.Ralvidor.Common.PostcardClient.Entities
{
    /// <summary>
    /// Holds the data, key and signature used for signature verification
    /// </summary>
    public class SignatureData
    {
        private byte[] Data;

        private byte[] Key;

        private byte[] SignatureTobeVerified;

        /// <summary>
        /// Gets the data
        /// </summary>
        public byte[] GetData()
        {
            // The getters and setters pass the same array reference, unlike PostcardEntity's
            // secret. A change made through the array by either side is seen by the other. Each
            // field stays null until its setter is called.
            return Data;
        }

        /// <summary>
        /// Sets the data
        /// </summary>
        public void SetData(byte[] newData)
        {
            Data = newData;
        }

        /// <summary>
        /// Gets the key
        /// </summary>
        public byte[] GetKey()
        {
            return Key;
        }

        /// <summary>
        /// Sets the key
        /// </summary>
        public void SetKey(byte[] newKey)
        {
            Key = newKey;
        }

        /// <summary>
        /// Gets the signature to be verified
        /// </summary>
        public byte[] GetSignatureToBeVerified()
        {
            return SignatureTobeVerified;
        }

        /// <summary>
        /// Sets the signature to be verified
        /// </summary>
        public void SetSignatureToBeVerified(byte[] signatureToBeVerified)
        {
            SignatureTobeVerified = signatureToBeVerified;
        }
    }
}
