using System;
using System.IO;
using System.Net;
using System.Threading.Tasks;

namespace IXVEVO.Ralvidor.Common.Http
{
    /// <summary>
    /// IHttpWebRequestWrapper defines a simple wrapper around HttpWebRequest, which will make
    /// mocking during unit testing easier.
    /// </summary>
    public interface IHttpWebRequestWrapper
    {
        /// <summary>
        /// See MSDN documentation for HttpWebRequest.RequestUri.
        /// </summary>
        Uri Uri { get; }

        /// <summary>
        /// See MSDN documentation for HttpWebRequest.Accept.
        /// </summary>
        string Accept { get; set; }

        /// <summary>
        /// See MSDN documentation for HttpWebRequest.Method.
        /// </summary>
        string Method { get; set; }

        /// <summary>
        /// See MSDN documentation for HttpWebRequest.Proxy.
        /// </summary>
        IWebProxy Proxy { get; set; }

        /// <summary>
        /// See MSDN documentation for HttpWebRequest.Headers.
        /// </summary>
        WebHeaderCollection Headers { get; }

        /// <summary>
        /// See MSDN documentation for HttpWebRequest.ContentLength.
        /// </summary>
        long ContentLength { get; set; }

        /// <summary>
        /// See MSDN documentation for HttpWebRequest.ContentType.
        /// </summary>
        string ContentType { get; set; }

        /// <summary>
        /// See MSDN documentation for HttpWebRequest.UserAgent.
        /// </summary>
        string UserAgent { get; set; }

        /// <summary>
        /// See MSDN documentation for HttpWebRequest.ServicePoint.Expect100Continue.
        /// </summary>
        bool Expect100Continue { get; set; }

        /// <summary>
        /// See MSDN documentation for HttpWebRequest.GetRequestStream.
        /// </summary>
        Stream GetRequestStream();

        /// <summary>
        /// See MSDN documentation for HttpWebRequest.GetResponse.
        /// </summary>
        IHttpWebResponseWrapper GetResponse();

        /// <summary>
        /// Asynchronous form of GetResponse. An error status completes the task with a wrapper
        /// instead of faulting it, and the task faults only when no response was received.
        /// </summary>
        Task<IHttpWebResponseWrapper> GetResponseAsync();

        /// <summary>
        /// Gives direct access to the underlying HttpWebRequest. Code that uses it is tied to the
        /// real network type, not a test fake.
        /// </summary>
        HttpWebRequest Request { get; set; }
    }

    /// <summary>
    /// IHttpWebResponseWrapper defines a simple wrapper around HttpWebResponse, which will make
    /// mocking during unit testing easier.
    /// </summary>
    public interface IHttpWebResponseWrapper : IDisposable
    {
        /// <summary>
        /// See MSDN documentation for HttpWebResponse.StatusCode.
        /// </summary>
        HttpStatusCode StatusCode { get; }

        /// <summary>
        /// See MSDN documentation for HttpWebResponse.GetResponseStream.
        /// </summary>
        Stream GetResponseStream();

        /// <summary>
        /// See MSDN documentation for HttpWebResponse.ContentEncoding.
        /// </summary>
        string ContentEncoding { get; }

        /// <summary>
        /// See MSDN documentation for HttpWebResponse.ContentLength.
        /// </summary>
        long ContentLength { get; }

        /// <summary>
        /// See MSDN documentation for HttpWebResponse.Headers.
        /// </summary>
        WebHeaderCollection Headers { get; }

        /// <summary>
        /// See MSDN documentation for HttpWebResponse.ProtocolVersion.
        /// </summary>
        Version ProtocolVersion { get; }

        /// <summary>
        /// See MSDN documentation for HttpWebResponse.StatusDescription.
        /// </summary>
        string StatusDescription { get; }

        /// <summary>
        /// See MSDN documentation for HttpWebResponse.Close.
        /// </summary>
        void Close();
    }
}
