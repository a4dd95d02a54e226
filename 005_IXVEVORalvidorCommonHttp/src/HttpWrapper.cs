/*
 * Wraps HttpWebRequest and HttpWebResponse behind interfaces: a caller sets up the request through
 * the request wrapper, then gets a response wrapper from GetResponse or GetResponseAsync. Both
 * response paths turn a WebException that carries a server response, such as a 404 or 500 status,
 * into an ordinary response wrapper, so callers check StatusCode instead of catching. Exceptions
 * without a response, such as a failed connection, are rethrown. Every property forwards straight
 * to the inner object and keeps no state of its own, and the response wrapper releases the inner
 * response on Dispose.
 */
using System;
using System.IO;
using System.Net;
using System.Threading.Tasks;
using System.Diagnostics.CodeAnalysis;

namespace IXVEVO.Ralvidor.Common.Http
{
    /// <summary>
    /// HttpWebRequestWrapper implements IHttpWebRequestWrapper as a wrapper around HttpWebRequest.
    /// </summary>
    [ExcludeFromCodeCoverage]
    public class HttpWebRequestWrapper : IHttpWebRequestWrapper
    {
        /// <summary>
        /// The inner HttpWebRequest.
        /// </summary>
        private HttpWebRequest httpWebRequest;

        /// <summary>
        /// Initializes a new instance of the <see cref="HttpWebRequestWrapper"/> class.
        /// </summary>
        /// <param name="uri">URI of the request.</param>
        public HttpWebRequestWrapper(Uri uri)
        {
            // WebRequest.Create returns an HttpWebRequest only for http and https URIs, so for
            // other schemes the cast throws InvalidCastException.
            this.httpWebRequest = (HttpWebRequest)WebRequest.Create(uri);
        }

        /// <summary>
        /// Holds the given request itself, so changes made through this wrapper or through the
        /// caller's reference act on the same object.
        /// </summary>
        public HttpWebRequestWrapper(HttpWebRequest httpWebRequest)
        {
            this.httpWebRequest = httpWebRequest;
        }

        public Uri Uri
        {
            get { return this.httpWebRequest.RequestUri; }
        }

        public string Accept
        {
            get { return this.httpWebRequest.Accept; }
            set { this.httpWebRequest.Accept = value; }
        }

        public string Method
        {
            get { return this.httpWebRequest.Method; }
            set { this.httpWebRequest.Method = value; }
        }

        public IWebProxy Proxy
        {
           get { return this.httpWebRequest.Proxy; }
           set { this.httpWebRequest.Proxy = value; }
        }

        public WebHeaderCollection Headers
        {
            get { return this.httpWebRequest.Headers; }
        }

        public long ContentLength
        {
            get { return this.httpWebRequest.ContentLength; }
            set { this.httpWebRequest.ContentLength = value; }
        }

        public string ContentType
        {
            get { return this.httpWebRequest.ContentType; }
            set { this.httpWebRequest.ContentType = value; }
        }

        public string UserAgent
        {
            get { return this.httpWebRequest.UserAgent; }
            set { this.httpWebRequest.UserAgent = value; }
        }

        public bool Expect100Continue
        {
            // The ServicePoint is shared by requests to the same endpoint, so setting this also
            // changes the behaviour of other requests to that host.
            get { return this.httpWebRequest.ServicePoint.Expect100Continue; }
            set { this.httpWebRequest.ServicePoint.Expect100Continue = value; }
        }

        public Stream GetRequestStream()
        {
            // Per HttpWebRequest, ContentLength, ContentType and headers must be set before this
            // call, because they cannot be changed once the request has started.
            return this.httpWebRequest.GetRequestStream();
        }

        public IHttpWebResponseWrapper GetResponse()
        {
            IHttpWebResponseWrapper httpWebResponse = null;
            try
            {
               httpWebResponse = new HttpWebResponseWrapper(this.httpWebRequest.GetResponse());
            }

            catch (WebException webException)
            {
              // A WebException with a Response means the server replied with an error status;
              // wrapping it lets the caller read the status and body like a success.
              if (webException.Response != null)
              {
                httpWebResponse = new HttpWebResponseWrapper(webException.Response);
              }
              else
              {
                // A bare throw keeps the original stack trace of the network failure.
                throw;
              }
            }

            return httpWebResponse;
        }

        public async Task<IHttpWebResponseWrapper> GetResponseAsync()
        {
            IHttpWebResponseWrapper httpWebResponse = null;
            try
            {
               // FromAsync adapts the Begin/End pair to a Task. EndGetResponse throws on await, so
               // error responses reach the same catch as in GetResponse.
               httpWebResponse = new HttpWebResponseWrapper(
                 await Task.Factory.FromAsync(httpWebRequest.BeginGetResponse, httpWebRequest.EndGetResponse, null)
               );
            }

            catch (WebException webException)
            {
              if (webException.Response != null)
              {
                httpWebResponse = new HttpWebResponseWrapper(webException.Response);
              }
              else
              {
                throw;
              }
            }

            return httpWebResponse;
        }

        /// <summary>
        /// Assigning a new request redirects every later property read, write and GetResponse call
        /// to that request.
        /// </summary>
        public HttpWebRequest Request
        {
            get
            {
                return httpWebRequest;
            }
            set
            {
                httpWebRequest = value;
            }
        }
    }

    /// <summary>
    /// HttpWebResponseWrapper implements IHttpWebResponseWrapper as a wrapper around HttpWebResponse.
    /// </summary>
    [ExcludeFromCodeCoverage]
    public class HttpWebResponseWrapper : IHttpWebResponseWrapper
    {
        /// <summary>
        /// The inner HttpWebResponse.
        /// </summary>
        private HttpWebResponse httpWebResponse;

        public HttpWebResponseWrapper(WebResponse response)
        {
           // The as cast leaves the field null, instead of throwing here, when the response is not
           // an HttpWebResponse.
           this.httpWebResponse = response as HttpWebResponse;
        }

        /// <summary>
        /// See MSDN documentation for HttpWebResponse.StatusCode.
        /// </summary>
        public HttpStatusCode StatusCode
        {
            get { return this.httpWebResponse.StatusCode; }
        }

        /// <summary>
        /// See MSDN documentation for HttpWebResponse.GetResponseStream.
        /// </summary>
        public Stream GetResponseStream()
        {
            return this.httpWebResponse.GetResponseStream();
        }

        /// <summary>
        /// See MSDN documentation for HttpWebResponse.ContentEncoding.
        /// </summary>
        public string ContentEncoding
        {
            get { return this.httpWebResponse.ContentEncoding; }
        }

        /// <summary>
        /// See MSDN documentation for HttpWebResponse.ContentLength.
        /// </summary>
        public long ContentLength
        {
            get { return this.httpWebResponse.ContentLength; }
        }

        /// <summary>
        /// See MSDN documentation for HttpWebResponse.Headers.
        /// </summary>
        public WebHeaderCollection Headers
        {
            get { return this.httpWebResponse.Headers; }
        }

        /// <summary>
        /// See MSDN documentation for HttpWebResponse.ProtocolVersion.
        /// </summary>
        public Version ProtocolVersion
        {
            get { return this.httpWebResponse.ProtocolVersion; }
        }

        /// <summary>
        /// See MSDN documentation for HttpWebResponse.StatusDescription.
        /// </summary>
        public string StatusDescription
        {
            get { return this.httpWebResponse.StatusDescription; }
        }

        /// <summary>
        /// See MSDN documentation for HttpWebResponse.Close.
        /// </summary>
        public void Close()
        {
            // Releases the inner response but leaves the field set, unlike Dispose, which also
            // clears it.
            this.httpWebResponse.Close();
        }

        public void Dispose()
        {
            Dispose(true);
            // Follows the standard dispose pattern so that a subclass can extend cleanup by
            // overriding Dispose(bool).
            GC.SuppressFinalize(this);
        }

        protected virtual void Dispose(bool disposing)
        {
            // The null check makes repeated Dispose calls harmless: the first call disposes the
            // response and clears the field, and later calls skip the block.
            if (disposing && this.httpWebResponse != null)
            {
                this.httpWebResponse.Dispose();
                this.httpWebResponse = null;
            }
        }
    }
}
