using System;
using System.IO;
using System.Net;
using IXVEVO.Ralvidor.Common.Diagnostic;
using IXVEVO.Ralvidor.Common.Utility;

namespace IXVEVO.Ralvidor.Connector.Base.Crypto
{
    /// <summary>
    /// A helper class to represent a certificate chain request to a target and return it to the caller
    /// </summary>
    public class CertificateChainWebRequestCore : ICertificateChainWebRequest
    {
        #region Private Members

        /// <summary>
        /// The tracer to be used for logging
        /// </summary>
        private static readonly ITracer tracer = InstrumentationFactory.CreateTracer(typeof(CertificateChainWebRequestCore));

        /// <summary>
        /// The maximum number of bytes read from a web response
        /// </summary>
        private const long s_MaxWebRequestBufferSize = 64L * 1024L * 1024L; // 64MB

        /// <summary>
        /// The size of the chunks in which a web response is read
        /// </summary>
        private const int s_ReadChunkSize = 81920;

        #endregion

        #region constructors

        /// <summary>
        /// Class constructor - no op
        /// </summary>
        public CertificateChainWebRequestCore()
        {
        }

        #endregion

        #region Public Methods

        /// <summary>
        /// Method that acquires the contents of the target URI
        /// </summary>
        /// <param name="uriTarget">The target URI that we are going to attempt to download</param>
        /// <param name="proxy">The IWebProxy object to be used to make the connection through</param>
        /// <returns>The content of the uri as a byte-array</returns>
        /// <exception cref="ArgumentNullException">If any of the parameters are null</exception>
        /// <exception cref="WebException">If the request to the target URI fails</exception>
        public byte[] GetUriTargetContent(Uri uriTarget, IWebProxy proxy)
        {
            // proxy may be null, in which case the request keeps its default proxy setting.
            Guard.ArgumentNotNull(uriTarget, "uriTarget");
            byte[] downloadedContent = null;
            WebResponse response = null;

            try
            {
                // Non-HTTP schemes (for example ldap or file) give a request of another type, so
                // the cast yields null and the method returns null without throwing.
                HttpWebRequest request = WebRequest.Create(uriTarget) as HttpWebRequest;
                if (request == null)
                {
                    tracer.ErrorMsg("Could not typecast into HttpWebRequest");
                    return downloadedContent; 
                }

                // if a proxy is specified, then we use it
                if (proxy != null)
                {
                    // The cast is for logging only; a proxy of any other IWebProxy type is still
                    // applied below, just without its address in the log.
                    WebProxy webProxy = proxy as WebProxy;
                    if (webProxy != null)
                    {
                        tracer.InfoMsg("Using Proxy " + webProxy.Address + " to obtain certificate");
                    }
                    request.Proxy = proxy;
                }

                // GetResponse throws WebException on HTTP error statuses as well as on connection
                // failures.
                response = request.GetResponse();
                Stream responseStream = response.GetResponseStream();
                if (responseStream != null)
                {
                    // The 64MB limit stops a large non-certificate body from being read fully into
                    // memory.
                    downloadedContent = ReadContentBytes(responseStream, s_MaxWebRequestBufferSize);
                    if (downloadedContent == null)
                    {
                        tracer.ErrorMsg("The response from " + uriTarget.ToString() + " exceeded the maximum of " + s_MaxWebRequestBufferSize + " bytes");
                    }
                }
                else
                {
                    tracer.ErrorMsg("Error obtaining the response stream when reading from " + uriTarget.ToString());
                }
            }
            catch (WebException webEx)
            {
                tracer.ErrorMsg("Error getting Certificate from Uri " + uriTarget.ToString(), webEx);
                // The exception is logged and rethrown, so callers see the failure; the finally
                // block still closes the response.
                throw;
            }
            finally
            {
                if (response != null)
                {
                    // Closing the response frees the connection whether the body was read, over
                    // the limit or never obtained.
                    response.Close();
                }
            }

            return downloadedContent;
        }

        #endregion

        #region Private Methods

        /// <summary>
        /// Reads the stream into a byte-array, closing the stream afterwards
        /// </summary>
        /// <param name="contentStream">The stream from which we'll read</param>
        /// <param name="maxContentBytes">The maximum number of bytes that will be read</param>
        /// <returns>The bytes read, or null if the stream holds more than the maximum number of bytes</returns>
        private static byte[] ReadContentBytes(Stream contentStream, long maxContentBytes)
        {
            // Both the source stream and the buffer are disposed on every path, including the
            // early return for oversized content.
            using (contentStream)
            using (MemoryStream memoryStream = new MemoryStream())
            {
                byte[] buffer = new byte[s_ReadChunkSize];
                int read;
                while ((read = contentStream.Read(buffer, 0, buffer.Length)) > 0)
                {
                    // The check runs before writing, so the buffer never grows past the limit; for
                    // example with a 64MB limit a body of exactly 64MB is returned, and one byte
                    // more gives null.
                    if (memoryStream.Length + read > maxContentBytes)
                    {
                        return null;
                    }
                    memoryStream.Write(buffer, 0, read);
                }

                return memoryStream.ToArray();
            }
        }

        #endregion
    }
}
