/*
 * Wraps an HttpRequestMessage together with the authentication and TLS-check details the client
 * needs. Create builds the inner message, adds an Authorization header chosen from the
 * credentials, and records whether TLS validation is required.
 */
namespace EapNetworkLib
{
    using System;
    using System.Collections.Generic;
    using System.Net.Http;
    using System.Net.Http.Headers;

    public class EapHttpRequestMessage
    {
        public int Timeout { get; set; } = EapWebClient.HttpTimeout;

        private EapHttpRequestMessage(
            HttpRequestMessage requestMessage,
            HttpCredentials credentials = null,
            bool enforceTlsValidation = false,
            List<string> subjectAlternativeNames = null)
        {
            Message = requestMessage;

            // OAuth wins when both kinds are present. With neither, no Authorization header is set
            // and AuthenticationType keeps its default.
            if (credentials?.OAuthCredentials != null)
            {
                EapLog.EapNetworkLibLog.Info(
                    $"Adding OAuth authorization header to http request to {requestMessage.RequestUri}");

                AuthenticationType = AuthenticationType.Bearer;
                Message.Headers.Authorization = credentials.OAuthCredentials.ToAuthorizationHeader();
            }
            else if (credentials?.BasicAuthCredentials != null)
            {
                AuthenticationType = AuthenticationType.Basic;
                Message.Headers.Authorization = credentials.BasicAuthCredentials.ToAuthorizationHeader();
            }

            TlsValidationInformation = new TlsValidationInformation(enforceTlsValidation, subjectAlternativeNames);
        }

        public static EapHttpRequestMessage Create(
            HttpMethod method,
            string requestUri,
            NetLibDeviceCredentials credentials = null)
        {
            // With null credentials, TLS validation is off and no subject alternative names are
            // passed; an HttpCredentials object is still built.
            return new EapHttpRequestMessage(
                new HttpRequestMessage(method, requestUri),
                new HttpCredentials(credentials),
                credentials?.RequireValidTLSCertificate ?? false,
                credentials?.SubjectAlternativeNames);
        }

        public AuthenticationType AuthenticationType { get; }

        public HttpContent Content
        {
            get { return Message.Content; }
            set { Message.Content = value; }
        }

        public HttpRequestHeaders Headers
        {
            get { return Message.Headers; }
            set { CopyHeaders(value); }
        }

        public HttpMethod Method { get { return Message.Method; } }

        public Uri RequestUri
        {
            get { return Message.RequestUri; }
            set { Message.RequestUri = value; }
        }

        public TlsValidationInformation TlsValidationInformation { get; }

        internal HttpRequestMessage Message { get; }

        private void CopyHeaders(HttpRequestHeaders headers)
        {
            // Replacing the headers also drops the Authorization header added by the constructor,
            // unless the new set carries one.
            Message.Headers.Clear();
            foreach (var kvp in headers)
            {
                Message.Headers.Add(kvp.Key, kvp.Value);
            }
        }
    }
}
