/*
 * Wraps an HTTP response that has string content. It exposes the body as a replaceable Result and
 * the headers flattened into a dictionary.
 */
using System.Collections.Generic;

namespace EapNetworkLib
{
    public class XmlRestResponse
    {
        private readonly EapHttpResponseMessage<string> response;

        public XmlRestResponse(EapHttpResponseMessage<string> httpResponse)
        {
            Result = httpResponse.Content;
            response = httpResponse;
        }

        public Dictionary<string, object> ResponseHeaders
        {
            get
            {
                if (response == null)
                {
                    return null;
                }

                // A new dictionary is built on every read, and each header's values are joined
                // with commas, so values "a" and "b" become "a,b".
                var translatedDictionary = new Dictionary<string, object>();
                foreach (var key in response.Headers.Keys)
                {
                    translatedDictionary.Add(key, string.Join(",", response.Headers[key]));
                }

                return translatedDictionary;
            }
        }

        public string Result { get; private set; }

        /// <summary>
        /// Replaces only Result, while ResponseHeaders still reads from the response passed to the
        /// constructor.
        /// </summary>
        public void UpdateResult(string updatedResult)
        {
            Result = updatedResult;
        }
    }
}
