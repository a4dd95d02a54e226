namespace IXVEVO.Ralvidor.Common.PostcardClient.Utils.Negotiators
{
    /// <summary>
    /// Holds a key in addition to data  and the signature to be verified.
    /// </summary>
    public class KeySignatureData : IXVEVO.Ralvidor.Common.PostcardClient.Entities.SignatureData
    {
        /// <summary>
        /// Copied from the matching PostcardKey. It stays null for data built by
        /// PopulatePostcardSignatureData.
        /// </summary>
        public string KeyId { get; set; }
    }
}
