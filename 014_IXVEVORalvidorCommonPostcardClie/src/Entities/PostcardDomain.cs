using System;
using System.Collections.Generic;

namespace IXVEVO.Ralvidor.Common.PostcardClient.Entities
{
    /// <summary>
    /// Closed set of three domains. The constructor is private, so instances can be compared by
    /// reference.
    /// </summary>
    public sealed class PostcardDomain
    {
        /// <summary>
        /// Postcard domain for device
        /// </summary>
        public static readonly PostcardDomain CertificateDevice = new PostcardDomain("certificate_device");

        /// <summary>
        /// Postcard domain for entity
        /// </summary>
        public static readonly PostcardDomain CertificateEntity = new PostcardDomain("certificate_entity");

        /// <summary>
        /// Postcard domain for model
        /// </summary>
        public static readonly PostcardDomain CertificateModel = new PostcardDomain("certificate_model");

        /// <summary>
        /// Gets the Value.
        /// </summary>
        public string Value { get; private set; }

        /// <summary>
        /// The constructor
        /// </summary>
        /// <param name="value">The Value.</param>
        private PostcardDomain(string value)
        {
            this.Value = value;
        }

        /// <summary>
        /// Creates a Postcard domain from the known domain set.
        /// </summary>
        /// <param name="value">The value</param>
        /// <returns>The Domain.</returns>
        public static PostcardDomain FromValue(string value)
        {
            // Unlike the other lookups there is no fallback: a null, empty or unmatched value
            // throws ArgumentException. Matching is ordinal and ignores case, so
            // "CERTIFICATE_MODEL" returns CertificateModel.
            List<PostcardDomain> list = new List<PostcardDomain>();
            list.Add(PostcardDomain.CertificateDevice);
            list.Add(PostcardDomain.CertificateEntity);
            list.Add(PostcardDomain.CertificateModel);
            foreach (PostcardDomain postcardDomain in list)
            {
                if (postcardDomain.Value.Equals(value, StringComparison.OrdinalIgnoreCase))
                {
                    return postcardDomain;
                }
            }
            throw new ArgumentException(value);
        }
    }
}
