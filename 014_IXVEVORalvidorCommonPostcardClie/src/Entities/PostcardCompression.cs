using System;
using System.Collections.Generic;
using IXVEVO.Ralvidor.Common.PostcardClient.Utils.Compression;

namespace IXVEVO.Ralvidor.Common.PostcardClient.Entities
{
    /// <summary>
    /// Defines compression types supported by the Postcard.
    /// </summary>
    public abstract class PostcardCompression
    {
        /// <summary>
        /// The nested classes are private, so None and Gzip are the only instances. They can set
        /// Value because its private setter is visible to nested types.
        /// </summary>
        class CompressionNone : PostcardCompression
        {
            public CompressionNone(string value)
            {
                this.Value = value;
            }

            /// <summary>
            /// no compression for device for now
            /// </summary>
            /// <param name="array">byteArray wihout compression</param>
            /// <returns>no compression</returns>
            public override byte[] Compress(byte[] array)
            {
                return null;
            }

            /// <summary>
            /// no compression for device for now
            /// </summary>
            /// <param name="array">byteArray wihout compression</param>
            /// <returns>no compression</returns>
            public override byte[] Uncompress(byte[] array)
            {
                return null;
            }
        }

        class CompressionZip : PostcardCompression
        {
            /// <summary>
            /// Gzip is a single static instance, so every caller shares this one compressor.
            /// </summary>
            private readonly ICompressor compresssor = new ZipCompressor();

            public CompressionZip(string value)
            {
                this.Value = value;
            }

            /// <summary>
            /// gzip compresson for device for now
            /// </summary>
            /// <param name="array">byteArray to compress</param>
            /// <returns>compressed gzip byte array</returns>
            public override byte[] Compress(byte[] array)
            {
                return compresssor.CompressByteArray(array);
            }

            /// <summary>
            /// gzip uncompresson for device for now
            /// </summary>
            /// <param name="array">byteArray to uncompress</param>
            /// <returns>uncompressed gzip byte array</returns>
            public override byte[] Uncompress(byte[] array)
            {
                return compresssor.UncompressByteArray(array);
            }
        }

        /// <summary>
        /// GetCompression matches against these names, so renaming one changes which strings
        /// resolve to it.
        /// </summary>
        public static readonly PostcardCompression None = new CompressionNone("none");
        public static readonly PostcardCompression Gzip = new CompressionZip("gzip");

        public string Value { get; private set; }

        public abstract byte[] Compress(byte[] array);

        public abstract byte[] Uncompress(byte[] array);

        /// <summary>
        /// Matching is ordinal and ignores case. Null, empty or unknown names return None rather
        /// than throwing, so "GZIP" gives Gzip but "zip" gives None.
        /// </summary>
        public static PostcardCompression GetCompression(string compression)
        {
            List<PostcardCompression> list = new List<PostcardCompression>();
            list.Add(PostcardCompression.None);
            list.Add(PostcardCompression.Gzip);
            foreach (PostcardCompression postcardCompression in list)
            {
                if (!string.IsNullOrEmpty(compression) && postcardCompression.Value.Equals(compression, StringComparison.OrdinalIgnoreCase))
                {
                    return postcardCompression;
                }
            }

            return PostcardCompression.None;
        }
    }
}
