/*
 * Maps encryption names to one of two shared instances, Aes128 or None.
 */
using System;
using System.Collections.Generic;

namespace IXVEVO.Ralvidor.Common.PostcardClient.Entities
{
    /// <summary>
    /// Defines Encryption supported by Postcard
    /// </summary>
    public sealed class PostcardEncryption
    {
        /// <summary>
        /// AES 128 encryption.
        /// </summary>
        public static readonly PostcardEncryption Aes128 = new PostcardEncryption("aes_128");

        /// <summary>
        /// No encryption.
        /// </summary>
        public static readonly PostcardEncryption None = new PostcardEncryption("none");
        public string Value { get; private set; }
        /// <summary>
        /// Private, so Aes128 and None are the only instances and may be compared by reference.
        /// </summary>
        private PostcardEncryption(string value)
        {
            this.Value = value;
        }
        public static PostcardEncryption GetEncryption(string encryption)
        {
            List<PostcardEncryption> list = new List<PostcardEncryption>();
            list.Add(PostcardEncryption.Aes128);
            list.Add(PostcardEncryption.None);
            foreach (PostcardEncryption postcardEncryption in list)
            {
                // The match ignores case, so "AES_128" yields Aes128; null or empty input skips
                // every entry.
                if (!string.IsNullOrEmpty(encryption) && postcardEncryption.Value.Equals(encryption, StringComparison.OrdinalIgnoreCase))
                {
                    return postcardEncryption;
                }
            }

            // Unknown names such as "aes_256" fall back to None rather than throwing, unlike
            // PostcardDomain.FromValue.
            return PostcardEncryption.None;
        }
    }
}
