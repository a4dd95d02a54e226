/*
 * Wraps a string-bodied HTTP response from a JSON REST call, exposing its body as a replaceable
 * Result and its headers as a dictionary rebuilt on every read.
 */
using System.Collections.Generic;
using System.Linq;

namespace EapNetworkLib
{
    /// <summary>
    /// A statically castable object to respond to Json rest operations.
    /// </summary>
    public class JsonRestResponse
    {
        private readonly EapHttpResponseMessage<string> response;

        public JsonRestResponse(EapHttpResponseMessage<string> httpResponse)
        {
            this.Result = httpResponse.Content;
            this.response = httpResponse;
        }

        public Dictionary<string, object> ResponseHeaders
        {
            get
            {
                if (this.response == null)
                    return null;

                // A new dictionary is built on each read, so changes made to it never reach the
                // wrapped response.
                var headers = new Dictionary<string, object>();
                foreach (var key in this.response.Headers.Keys)
                    headers.Add(key, string.Join(",", this.response.Headers[key]));

                return headers;
            }
        }

        public string Result { get; private set; }

        /// <summary>
        /// Replaces only Result; ResponseHeaders still come from the original response.
        /// </summary>
        public void UpdateResult(string updatedResult)
        {
            this.Result = updatedResult;
        }
    }
}
