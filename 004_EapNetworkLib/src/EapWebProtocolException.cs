/*
 * Carries a non-success HTTP response as an exception: the body read as text, the reason phrase,
 * the status and the request URI, with the authentication type used. Uri is null when the response
 * has no request message.
 */
using System;
using System.Net;
using System.Net.Http;

namespace EapNetworkLib
{
    public class EapWebProtocolException : Exception
    {
        public EapWebProtocolException(HttpResponseMessage response, AuthenticationType authenticationType = AuthenticationType.Basic)
        {
            this.AuthenticationType = authenticationType;
            this.Content = response.GetStringContent();
            this.Reason = response.ReasonPhrase;
            this.Status = response.StatusCode;
            this.Uri = response.RequestMessage?.RequestUri;
        }

        public AuthenticationType AuthenticationType { get;  }

        public string Content { get; }

        public string Reason { get; }

        public HttpStatusCode Status { get; }

        public Uri Uri { get; }
    }
}
