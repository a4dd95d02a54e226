namespace IXVEVO.Ralvidor.Common.PostcardClient.Entities
{
    /// <summary>
    /// Represents the Entity-Signature element of the Postcard Package
    /// </summary>
    public class PostcardSignature
    {
        /// <summary>
        /// Gets or sets Hash
        /// </summary>
        public string Hash
        {
            // This class has no JsonProperty attributes, unlike Signatures, so serialization would
            // use the property names as declared.
            get;
            set;
        }

        /// <summary>
        /// Gets or sets Signature Value
        /// </summary>
        public string Signature
        {
            get;
            set;
        }
    }
}
