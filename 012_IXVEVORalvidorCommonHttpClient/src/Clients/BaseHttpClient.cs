/*
 * Sends HTTP requests through a new HttpClient and handler built for each call, and records the
 * request, the response and any failure in an HttpResult rather than throwing. The five-argument
 * CallAsync fills in the credentials given at construction, and RunCall then builds the request in
 * a fixed order: authentication, constructor header actions, the Cookie check, the body, then
 * per-call request actions. The send goes through the virtual Send. When the credentials are an
 * ISession that reports the first result as expired, the call runs once more with a buffered copy
 * of the body.
 */
namespace IXVEVO.Ralvidor.Common.HttpClient.Clients
{
    using System;
    using System.Collections.Generic;
    using System.Globalization;
    using System.Linq;
    using System.Net;
    using System.Net.Http;
    using System.Net.Http.Headers;
    using System.Threading;
    using System.Threading.Tasks;
    using Credentials;
    using Diagnostic;
    using Exceptions;
    using Utility.Misc;
    using ICredentials = Credentials.ICredentials;

    /// <summary>
    /// Subclasses can log through Tracer and replace the send step by overriding Send; every other
    /// setting is fixed at construction.
    /// </summary>
    public class BaseHttpClient : IHttpCaller
    {
        private readonly ICredentials defaultCredentials;
        /// <summary>
        /// Applied to each request's headers in array order, after authentication and before the
        /// Cookie check.
        /// </summary>
        private readonly Action<HttpRequestHeaders>[] headerActions;
        private readonly TimeSpan timeout;
        private readonly IWebProxy webProxy;

        /// <summary>
        /// Passes null default credentials, so calls that don't supply credentials add no
        /// authentication.
        /// </summary>
        public BaseHttpClient(
            TimeSpan timeout, 
            ITracer tracer,
            IWebProxy webProxy,
            params Action<HttpRequestHeaders>[] headerMods)
            : this(null, timeout, tracer, webProxy, headerMods)
        {
        }

        public BaseHttpClient(
            ICredentials defaultCredentials,
            TimeSpan timeout,
            ITracer tracer,
            IWebProxy webProxy,
            params Action<HttpRequestHeaders>[] headerMods)
        {
            if (tracer == null)
            {
                throw new ArgumentNullException("tracer");
            }

            this.defaultCredentials = defaultCredentials;
            this.timeout = timeout;
            this.Tracer = tracer;
            this.webProxy = webProxy;
            // A null params array becomes empty, and ToArray copies the actions, so later changes
            // to the caller's array leave this client unchanged.
            headerActions = (headerMods ?? Enumerable.Empty<Action<HttpRequestHeaders>>()).ToArray();
        }

        protected ITracer Tracer { get; private set; }

        public Task<HttpResult> CallAsync(
            HttpMethod verb,
            Destination destination,
            HttpContent content,
            CancellationToken cancellationToken,
            params Action<HttpRequestMessage>[] requestMods)
        {
            // The credentials chosen at construction may be null, in which case RunCall skips
            // authentication.
            return this.CallAsync(verb, destination, defaultCredentials, content, cancellationToken, requestMods);
        }

        public async Task<HttpResult> CallAsync(
            HttpMethod verb,
            Destination destination,
            ICredentials credentials,
            HttpContent content,
            CancellationToken cancellationToken,
            params Action<HttpRequestMessage>[] requestMods)
        {
            // Only ISession credentials can trigger a retry; any other credentials, or null, leave
            // session null and the call runs once.
            var session = credentials as ISession;
            HttpContent retryContent = null;
            if (session != null && content != null)
            {
                // The first request disposes its content, so a buffered copy is kept for a retry.
                retryContent = CopyContent(content, await content.ReadAsByteArrayAsync());
            }

            HttpResult retVal = await this.RunCall(verb, destination, credentials, content, cancellationToken, requestMods);
            // There is at most one retry, and its result is returned even if it is also expired.
            // The retry builds a new request and calls the same credentials' AddAuthentication
            // again. With no body, retryContent stays null, so the retry also sends none.
            if (session != null && session.IsSessionExpired(retVal))
            {
                retVal = await this.RunCall(verb, destination, credentials, retryContent, cancellationToken, requestMods);
            }

            return retVal;
        }

        /// <summary>
        /// Carries every content header, such as Content-Type, over to the buffered bytes;
        /// TryAddWithoutValidation adds the values as they stand without parsing them.
        /// </summary>
        private static HttpContent CopyContent(HttpContent content, byte[] body)
        {
            var copy = new ByteArrayContent(body);
            foreach (KeyValuePair<string, IEnumerable<string>> header in content.Headers)
            {
                copy.Headers.TryAddWithoutValidation(header.Key, header.Value);
            }

            return copy;
        }

        /// <summary>
        /// This is the real "meat" of the code, responsible for initiating calls.
        /// </summary>
        private async Task<HttpResult> RunCall(
            HttpMethod verb,
            Destination destination,
            ICredentials credentials,
            HttpContent content,
            CancellationToken cancellationToken,
            IEnumerable<Action<HttpRequestMessage>> requestMods)
        {
            // These two checks throw, unlike every later failure, which is stored in the result
            // instead.
            if (verb == null)
            {
                throw new ArgumentNullException("verb");
            }

            if (destination == null)
            {
                throw new ArgumentNullException("destination");
            }

            var retVal = new HttpResult();

            // A new handler and client for each call let redirect, proxy and cookie settings
            // differ from call to call; both are disposed when the call ends.
            using (var handler = new HttpClientHandler())
            {
                using (var client = new System.Net.Http.HttpClient(handler))
                {
                    client.BaseAddress = destination.BaseAddress;
                    client.Timeout = timeout;
                    handler.AllowAutoRedirect = destination.AutoRedirect;
                    if (webProxy != null)
                    {
                        handler.Proxy = webProxy;
                        handler.UseProxy = true;
                    }
                    else
                    {
                        // With no proxy given, proxy use is turned off rather than left to the
                        // handler's default system proxy.
                        handler.Proxy = null;
                        handler.UseProxy = false;
                    }

                    using (var request = new HttpRequestMessage(verb, destination.FullAddress))
                    {
                        // Any exception in this block, including one thrown by the credentials or
                        // by an action, ends the call early: the result gets the request data
                        // captured so far plus the exception, and nothing is sent.
                        try
                        {
                            if (credentials != null)
                            {
                                await credentials.AddAuthentication(request, cancellationToken);
                            }

                            // The acception of cookies is disabled if manually added.
                            // In other words, the HTTP client automatically adds its own cookies if
                            // this property is true.
                            foreach (Action<HttpRequestHeaders> headerMod in headerActions)
                            {
                                headerMod(request.Headers);
                            }

                            // This check runs after authentication as well, so a Cookie header
                            // added by the credentials also turns off the handler's cookie
                            // container.
                            if (request.Headers.Any(h => h.Key == "Cookie"))
                            {
                                handler.UseCookies = false;
                            }

                            // GET and DELETE never carry a body here; any content passed with them
                            // is ignored.
                            if (content != null &&
                                verb != HttpMethod.Get &&
                                verb != HttpMethod.Delete)
                            {
                                request.Content = content;
                            }

                            // Request actions run last, after the body is attached, so an action
                            // can change both the request headers and the content headers.
                            foreach (Action<HttpRequestMessage> requestMod in requestMods)
                            {
                                requestMod(request);
                            }
                        }
                        catch (Exception ex)
                        {
                            // NOTE: We set Exception to be a network-layer exception.
                            await retVal.SetRequestData(request);
                            retVal.Exception = ex;
                            return retVal;
                        }

                        // Request data is recorded before sending, so it is present even when the
                        // send fails.
                        await retVal.SetRequestData(request);

                        try
                        {
                            using (Task<HttpResponseMessage> responseTask = this.Send(client, handler, request, cancellationToken))
                            {
                                await retVal.SetResponseData(await responseTask);
                            }
                        }
                        catch (Exception ex)
                        {
                            // Send errors, timeouts from the configured Timeout and cancellation
                            // all end up here and are stored, not thrown.
                            retVal.Exception = ex;
                        }
                    }
                }
            }

            return retVal;
        }

        /// <summary>
        /// This function is the single place that SendAsync is called.
        /// </summary>
        protected virtual Task<HttpResponseMessage> Send(
            System.Net.Http.HttpClient client,
            HttpClientHandler handler,
            HttpRequestMessage request, 
            CancellationToken cancellationToken)
        {
            if (client == null)
            {
                throw new ArgumentNullException("client");
            }

            if (handler == null)
            {
                throw new ArgumentNullException("handler");
            }

            if (request == null)
            {
                throw new ArgumentNullException("request");
            }

            this.Tracer.DebugMsg(string.Format(CultureInfo.InvariantCulture, "Using hander allow redirect = {0}, webproxy = {1}",
                    handler.AllowAutoRedirect, handler.UseProxy));

            // RunCall awaits whatever task is returned, so an override can return its own response
            // instead of sending.
            return client.SendAsync(request, cancellationToken);
        }

        public static void AddAcceptLanguageCurrentThreadCulture(HttpRequestHeaders headers)
        {
            if (headers == null)
            {
                throw new ArgumentNullException("headers");
            }

            // Reads the culture of the thread that runs the action at send time, e.g. "fr-FR", and
            // adds it with no quality value. Its signature matches Action<HttpRequestHeaders>, so
            // it can be passed directly as a header action.
            headers.AcceptLanguage.Add(new StringWithQualityHeaderValue(Thread.CurrentThread.CurrentCulture.ToString()));
        }

        public static void AddAcceptLanguage(HttpRequestHeaders headers, CultureInfo culture)
        {
            if (headers == null)
            {
                throw new ArgumentNullException("headers");
            }

            if (culture == null)
            {
                throw new ArgumentNullException("culture");
            }

            // Takes two arguments, so it needs a lambda that fixes the culture before it can be
            // used as a header action.
            headers.AcceptLanguage.Add(new StringWithQualityHeaderValue(culture.ToString()));
        }

        public static void AddAccept(HttpRequestHeaders headers, string mediaType)
        {
            if (headers == null)
            {
                throw new ArgumentNullException("headers");
            }

            if (string.IsNullOrEmpty(mediaType))
            {
                // An empty media type also throws ArgumentNullException, not ArgumentException.
                throw new ArgumentNullException("mediaType");
            }

            headers.Accept.Add(new MediaTypeWithQualityHeaderValue(mediaType));
        }
    }
}
