namespace IXVEVO.Ralvidor.Common.PostcardClient.Utils.Cipher
{
    /// <summary>
    /// CipherData for byte arrays
    /// </summary>
    public class ByteArrayCipherData
        : CipherData
    {
        /// <summary>
        /// Holds the array reference as given. It is null until SetCipherData runs, and later
        /// changes made by the caller show through.
        /// </summary>
        private byte[] cipherData;

        /// <summary>
        /// getCipherData.
        /// </summary>
        /// <returns>byte[].</returns>
        public override byte[] GetCipherData()
        {
            return this.cipherData;
        }

        /// <summary>
        /// setCipherData.
        /// </summary>
        /// <param name="cipherData">cipherData.</param>
        public void SetCipherData(byte[] cipherData)
        {
            this.cipherData = cipherData;
        }
    }
}
