/*
 * Turns a content-type choice, given either as enum values or as a header string such as
 * "Application/JSON; charset=UTF-8", into a media type and an optional charset, then rebuilds a
 * header value from them. Both lookups go through the two read-only dictionaries, which are the
 * single list of supported values; the string parser maps text back to enum keys through the same
 * dictionaries, so adding an entry there extends both directions.
 */
namespace EapNetworkLib
{
    using System.Collections.Generic;
    using System.Linq;
    using System.Net.Http.Headers;

    public class EapHttpContentType
    {
        /// <summary>
        /// The None members have no dictionary entries, so passing None to a constructor makes the
        /// indexer throw KeyNotFoundException.
        /// </summary>
        public enum SupportedCharset
        {
            None,              // default
            Utf8
        }

        public enum SupportedMediaType
        {
            None,              // default
            ApplicationJson,
            ApplicationSoapXml,
            TextXml,
            ApplicationXml,
            ApplicationForm
        }

        private const string CharSetUtf8 = "utf-8";

        // Supported MediaTypes
        private const string MediaTypeApplicationJson = "application/json";

        private const string MediaTypeApplicationSoapXml = "application/soap+xml";
        private const string MediaTypeTextXml = "text/xml";
        private const string MediaTypeApplicationXml = "application/xml";
        private const string MediaTypeApplicationForm = "application/x-www-form-urlencoded";

        private static readonly IReadOnlyDictionary<SupportedCharset, string> SupportedCharsets = new Dictionary<SupportedCharset, string>
        {
            {SupportedCharset.Utf8, CharSetUtf8}
        };

        private static readonly IReadOnlyDictionary<SupportedMediaType, string> SupportedMediaTypes =
            new Dictionary<SupportedMediaType, string>
            {
                {SupportedMediaType.ApplicationJson, MediaTypeApplicationJson},
                {SupportedMediaType.ApplicationSoapXml, MediaTypeApplicationSoapXml},
                {SupportedMediaType.TextXml, MediaTypeTextXml},
                {SupportedMediaType.ApplicationXml, MediaTypeApplicationXml},
                {SupportedMediaType.ApplicationForm, MediaTypeApplicationForm}
            };

        /// <summary>
        /// Leaves Charset null, which makes MediaTypeHeaderValue omit the charset parameter.
        /// </summary>
        private EapHttpContentType(SupportedMediaType mediaType)
        {
            MediaType = SupportedMediaTypes[mediaType];
        }

        private EapHttpContentType(SupportedMediaType mediaType, SupportedCharset characterSet)
        {
            Charset = SupportedCharsets[characterSet];
            MediaType = SupportedMediaTypes[mediaType];
        }

        private static EapHttpContentType Create(SupportedMediaType mediaType)
        {
            return new EapHttpContentType(mediaType);
        }

        public static EapHttpContentType Create(SupportedMediaType mediaType, SupportedCharset charset)
        {
            return new EapHttpContentType(mediaType, charset);
        }

        /// <summary>
        /// Returns null for null input and throws ArgumentException when no part names a supported
        /// media type, even if a charset was recognised.
        /// </summary>
        public static EapHttpContentType Create(string semiColonDelimitedContentType)
        {
            if (semiColonDelimitedContentType == null)
            {
                return null;
            }

            // Each ';'-separated part is later trimmed and lowercased, so "Application/JSON;
            // charset=UTF-8" yields "application/json" and "charset=utf-8", matching
            // ApplicationJson and Utf8.
            var typeParts = new List<string>(semiColonDelimitedContentType.Split(';'));
            SupportedMediaType mediaType = SupportedMediaType.None;
            SupportedCharset charset = SupportedCharset.None;
            var mediaTypeKvp =
                SupportedMediaTypes.FirstOrDefault(
                    kvp => typeParts.Any(p => p.Trim().ToLowerInvariant() == kvp.Value));
            // A default pair has key None and a null value; no entry uses None, so equality with
            // default means nothing matched.
            if (!mediaTypeKvp.Equals(default(KeyValuePair<SupportedMediaType, string>)))
            {
                mediaType = mediaTypeKvp.Key;
            }

            // Accepts the bare "utf-8" or "charset=utf-8"; a part with spaces around '=' does not
            // match.
            var charsetKvp = SupportedCharsets.FirstOrDefault(kvp => typeParts.Any(p => p.Trim().ToLowerInvariant() == kvp.Value || p.Trim().ToLowerInvariant() == "charset=" + kvp.Value));
            if (!charsetKvp.Equals(default(KeyValuePair<SupportedCharset, string>)))
            {
                charset = charsetKvp.Key;
            }

            if (mediaType != SupportedMediaType.None && charset != SupportedCharset.None)
            {
                return Create(mediaType, charset);
            }

            if (mediaType != SupportedMediaType.None)
            {
                return Create(mediaType);
            }

            throw new System.ArgumentException("Unsupported ContentType string", nameof(semiColonDelimitedContentType));
        }

        public string MediaType { get; }

        public MediaTypeHeaderValue MediaTypeHeaderValue
        {
            get
            {
                // Builds a new header object on each read.
                var headerValue = new MediaTypeHeaderValue(MediaType);
                if (!string.IsNullOrEmpty(Charset))
                {
                    headerValue.CharSet = Charset;
                }

                return headerValue;
            }
        }

        private string Charset { get; }
    }
}
