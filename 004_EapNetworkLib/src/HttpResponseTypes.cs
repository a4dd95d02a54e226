/*
 * Turns an HttpResponseMessage into a detached result object. The base class copies the status,
 * reason phrase, success flag and response headers. The byte and string subclasses then read the
 * body into Content in their constructors. Only responseMessage.Headers is copied, so content
 * headers such as Content-Type do not appear in Headers.
 */
using System.Collections.Generic;
using System.Net;
using System.Net.Http;
using System.Net.Http.Headers;

namespace EapNetworkLib
{
    public abstract class EapHttpResponseMessage<T>
    {
        protected EapHttpResponseMessage( HttpResponseMessage responseMessage )
        {
            this.IsSuccessStatusCode = responseMessage.IsSuccessStatusCode;
            this.Headers = GetResponseHeaders( responseMessage.Headers );
            this.ReasonPhrase = responseMessage.ReasonPhrase;
            this.StatusCode = responseMessage.StatusCode;
        }

        public Dictionary<string, IEnumerable<string>> Headers { get; }

        public bool IsSuccessStatusCode { get; }

        public string ReasonPhrase { get; }

        public HttpStatusCode StatusCode { get; }

        public T Content { get; protected set; }

        /// <summary>
        /// Each header's values are copied into a new List, so the dictionary keeps no reference to
        /// the response's live header collection. A null collection yields an empty dictionary.
        /// </summary>
        private static Dictionary<string, IEnumerable<string>> GetResponseHeaders( HttpResponseHeaders responseHeaders )
        {
            if( responseHeaders == null )
            {
                return new Dictionary<string, IEnumerable<string>>();
            }

            var dict = new Dictionary<string, IEnumerable<string>>();

            foreach( var header in responseHeaders )
            {
                dict.Add( header.Key, new List<string>( header.Value ) );
            }

            return dict;
        }
    }

    public class HttpByteArrayResponseMessage : EapHttpResponseMessage<byte[]>
    {
        public HttpByteArrayResponseMessage( HttpResponseMessage responseMessage ) : base( responseMessage )
        {
            this.Content = responseMessage.GetByteContent();
        }
    }

    public class HttpStringResponseMessage : EapHttpResponseMessage<string>
    {
        public HttpStringResponseMessage( HttpResponseMessage responseMessage ) : base( responseMessage )
        {
            this.Content = responseMessage.GetStringContent();
        }
    }
}
