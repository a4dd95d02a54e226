using System;
using System.Collections.Generic;

namespace IXVEVO.Ralvidor.Common.PostcardClient.Entities
{
    /// <summary>
    /// Defines content types supported by the Postcard.
    /// </summary>
    public sealed class ContentType
    {
        /// <summary>
        /// Json application type.
        /// </summary>
        public static readonly ContentType ApplicationJson = new ContentType("application/json");

        /// <summary>
        /// XML application type.
        /// </summary>
        public static readonly ContentType ApplicationXml = new ContentType("application/xml");

        /// <summary>
        /// IPP application type.
        /// </summary>
        public static readonly ContentType ApplicationIpp = new ContentType("application/ipp");

        /// <summary>
        /// Text application type
        /// </summary>
        public static readonly ContentType ApplicationText = new ContentType("application/text");

        /// <summary>
        /// Other application type or not listed hereby.
        /// </summary>
        public static readonly ContentType ApplicationOther = new ContentType("application/other");

        /// <summary>
        /// Postcard service intruction vendor specific type.
        /// </summary>
        public static readonly ContentType ApplicationServiceInstruction =
            new ContentType("application/vnd.hpi.eprint.postcard.service_instruction+json");

        /// <summary>
        /// Gets the Content Type as a sting.
        /// </summary>
        public string Value { get; private set; }

        /// <summary>
        /// Intializes the content type with string.
        /// </summary>
        /// <param name="value">content type string</param>
        private ContentType(string value)
        {
            // The constructor is private, so the static fields are the only instances and callers
            // may compare them by reference.
            this.Value = value;
        }

        /// <summary>
        /// Wraps a string type content type to this type
        /// </summary>
        /// <param name="contentType">Content type string</param>
        /// <returns>Instance of PostcardContentType if Content type specified in string is known to this API. Else ApplicationOther is returned</returns>
        public static ContentType GetContentType(string contentType)
        {
            // Matching is ordinal and ignores case, so "Application/JSON" returns ApplicationJson.
            // Null, empty or unlisted strings return ApplicationOther. So does "application/other"
            // itself, and the result cannot tell the two apart.
            List<ContentType> list = new List<ContentType>();
            list.Add(ContentType.ApplicationJson);
            list.Add(ContentType.ApplicationXml);
            list.Add(ContentType.ApplicationIpp);
            list.Add(ContentType.ApplicationText);
            list.Add(ContentType.ApplicationOther);
            list.Add(ContentType.ApplicationServiceInstruction);
            foreach (ContentType postcardContentType in list)
            {
                // The first match wins. The Value strings are all distinct, so list order does not
                // change the result.
                if (!string.IsNullOrEmpty(contentType) && postcardContentType.Value.Equals(contentType, StringComparison.OrdinalIgnoreCase))
                {
                    return postcardContentType;
                }
            }

            return ContentType.ApplicationOther;
        }
    }
}
