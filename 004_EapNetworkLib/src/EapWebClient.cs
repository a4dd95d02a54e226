/*
 * Sends HTTP requests through an internal client and applies per-host certificate rules during the
 * TLS handshake. Each public send method first records the request's TlsValidationInformation
 * under its host in a static map. A single process-wide certificate callback, installed by the
 * first instance, consults that map. Registered hosts go through chain building with configurable
 * revocation checks, and any callback that already existed is chained after it. Send blocks on the
 * async client with a per-request timeout and follows 301, 302, 303 and 307 redirects recursively,
 * refusing loops, other authorities and downgrades to http. Failures are turned into
 * EapWebProtocolException, EapWebException or EapNetworkException.
 */
using EapNetworkLib;
using System;
using System.Collections.Generic;
using System.Configuration;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Net.Security;
using System.Net.Sockets;
using System.Security.Cryptography.X509Certificates;
using System.Threading;
using System.Threading.Tasks;

namespace EapNetworkLib
{
    /// <summary>
    /// Comprises all the required application side functionality needed for EAP web operations.
    /// </summary>
    public sealed class EapWebClient : IEapWebClient
    {
        /// <summary>
        /// Fallback in seconds for both timeouts read from configuration.
        /// </summary>
        public const int DefaultHttpTimeout = 60;
        private static readonly IEapLogger Log = EapLog.EapNetworkLibLog;
        /// <summary>
        /// Static and reassigned by every constructor, so it holds the value read by the most
        /// recently constructed client.
        /// </summary>
        public static int HttpTimeout = 60;

        // Web request timeout value, representing maximum waiting time for http/https traffic
        private readonly int eapCrlUrlTimeout;

        /// <summary>
        /// Built from the supplied factory or from InternalHttpClientFactory.Instance, bound to the
        /// base address given to the constructor.
        /// </summary>
        private readonly IInternalHttpClient webClient;

        /// <summary>
        /// Guards both the creation of deviceTlsValidationFlags and every read or write of it,
        /// because the callback runs on handshake threads while send methods update the map.
        /// </summary>
        private static readonly object DeviceTlsValidationFlagsLock = new object();

        // Map of devices due to improved performance compared to static single device TLS validation.
        private static Dictionary<string, TlsValidationInformation> deviceTlsValidationFlags;

        /// <summary>
        /// Order matters: process-wide ServicePointManager settings and the one-time certificate
        /// callback come first, then configured timeouts, then the client. GetCrlTimeout and
        /// GetHttpTimeout open configuration outside their try blocks, so a failure there surfaces
        /// from this constructor.
        /// </summary>
        public EapWebClient( string address, IInternalHttpClientFactory httpClientFactory = null, IWebProxy webProxy = null )
        {
            InitializeServicePointManager();
            InitializeTlsValidationDelegate();

            this.eapCrlUrlTimeout = this.GetCrlTimeout();
            this.webClient = httpClientFactory == null ? InternalHttpClientFactory.Instance.Create( address, webProxy ) : httpClientFactory.Create( address, webProxy );
            HttpTimeout = GetHttpTimeout();
        }

        /// <summary>
        /// Runs on every construction and resets these process-wide settings each time, enabling
        /// TLS 1.0, 1.1 and 1.2 and turning off Expect: 100-continue.
        /// </summary>
        private static void InitializeServicePointManager()
        {
            ServicePointManager.Expect100Continue = false;
            ServicePointManager.SecurityProtocol = SecurityProtocolType.Tls | SecurityProtocolType.Tls11 | SecurityProtocolType.Tls12;
        }

        /// <summary>
        /// Only the first constructed instance gets past the null check, so the lambda below
        /// captures that instance's `this`. Its CRL timeout is then used for every validation in
        /// the process.
        /// </summary>
        private void InitializeTlsValidationDelegate()
        {
            lock( DeviceTlsValidationFlagsLock )
            {
                // Application is setting its delegate or initialization is already complete
                if( deviceTlsValidationFlags != null )
                {
                    return;
                }

                deviceTlsValidationFlags = new Dictionary<string, TlsValidationInformation>();
                // Any callback already installed is kept and chained inside the new one rather
                // than discarded.
                RemoteCertificateValidationCallback applicationCallback = null;

                if( ServicePointManager.ServerCertificateValidationCallback != null )
                {
                    applicationCallback = ServicePointManager.ServerCertificateValidationCallback;
                }
                else
                {
                    ServicePointManager.Expect100Continue = false;
                    ServicePointManager.SecurityProtocol = SecurityProtocolType.Tls | SecurityProtocolType.Tls11 | SecurityProtocolType.Tls12;
                }

                ServicePointManager.ServerCertificateValidationCallback = ( sender, certificate, chain, errors ) =>
                {
                    if( !IsRegisteredHost( sender ) )
                    {
                        // Hosts not registered by this client keep the application or platform validation
                        return applicationCallback != null
                            ? applicationCallback( sender, certificate, chain, errors )
                            : errors == SslPolicyErrors.None;
                    }

                    // Host-specific validation runs first. If it fails, the handshake is rejected
                    // and the chained application callback is never asked.
                    bool isValid = this.RunDatCertValidation( certificate, sender, errors );

                    if( !isValid )
                    {
                        return false;
                    }

                    // Once host validation passes, a chained application callback still has the
                    // final say and can reject the certificate.
                    if( applicationCallback != null )
                    {
                        isValid = applicationCallback( sender, certificate, chain, errors );
                    }

                    // AppCallback runs right after DMP callback
                    return isValid;
                };
            }
        }

        /// <summary>
        /// Determines the certificate revocation mode to be used during TLS validation.
        /// </summary>
        /// <returns>Returns X509RevocationMode.Online by default, or an alternative value defined in the config file.</returns>
        public X509RevocationMode UseRevocationMode()
        {
            // Online is returned unless configuration says otherwise, including when reading
            // configuration throws.
            X509RevocationMode revocationMode = X509RevocationMode.Online;

            try
            {
                // The configuration is reopened on each call, and the callback calls this for
                // every validation of an enforced host.
                Configuration config =
                    ConfigurationManager.OpenExeConfiguration( this.GetType().Assembly.Location );
                string alternativeMode = ( ( AppSettingsSection ) config.GetSection( "appSettings" ) ).Settings[ "useRevocationMode" ]?.Value;

                if( alternativeMode != null )
                {
                    // The comparison ignores case. "offline" gives Offline and "NOCHECK" gives
                    // NoCheck. Any other text, such as "none", leaves Online.
                    revocationMode =
                        alternativeMode.Equals( "NoCheck", StringComparison.OrdinalIgnoreCase ) ? X509RevocationMode.NoCheck :
                        alternativeMode.Equals( "Offline", StringComparison.OrdinalIgnoreCase ) ? X509RevocationMode.Offline :
                                                                                                  revocationMode;
                }

                // Logs the raw setting, which is null when the key is absent.
                Log.Debug( "RevocationMode is " + alternativeMode );
            }
            catch( Exception ex )
            {
                // Exceptions are logged and swallowed so a bad configuration cannot break
                // certificate validation; the default Online is returned.
                Log.Error( "src=EapWebClient, method=AddCache, message=Exception encountered processing MelteRo.dll.config, ExceptionMessage=" + ex.Message );
            }

            return revocationMode;
        }

        /// <summary>
        /// Execute DAT Cert validation logic, checking all TLS signing chain certificates.
        /// Return true for !devices.contains(HttpRequest.sender.URI.Host) - non-DAT device or TLS validation is disabled.
        /// </summary>
        /// <param name="certificate">TLS certificate</param>
        /// <param name="sender">Transparent object with the remote URI</param>
        /// <param name="errors">Certificate validation errors</param>
        /// <returns></returns>
        private bool RunDatCertValidation( X509Certificate certificate, object sender, SslPolicyErrors errors )
        {
            // The certificate is accepted when the sender is not an HttpWebRequest, since there is
            // no host to look up.
            var request = sender as HttpWebRequest;

            if( request == null )
            {
                return true;
            }

            // Lookups use the host only, so two ports on one host share a single entry.
            string address = request.RequestUri.Host;
            TlsValidationInformation validationInformation;

            lock( DeviceTlsValidationFlagsLock )
            {
                deviceTlsValidationFlags.TryGetValue( address, out validationInformation );
            }

            // A host with no entry, or whose entry has Enforce false, is accepted here without
            // building a chain.
            if( validationInformation == null || validationInformation.Enforce == false )
            {
                return true;
            }

            var cert = new X509Certificate2( certificate );
            // Revocation is checked for every certificate in the chain, using the configured mode.
            // eapCrlUrlTimeout is read as seconds, so a setting of 15 allows 15 seconds to fetch
            // revocation data.
            var chain = new X509Chain
            {
                ChainPolicy =
                {
                    RevocationFlag = X509RevocationFlag.EntireChain,
                    RevocationMode = this.UseRevocationMode(),
                    UrlRetrievalTimeout = new TimeSpan( 0, 0, this.eapCrlUrlTimeout )
                }
            };

            // The boolean result of Build is not used; the decision rests on ChainStatus and on
            // the handshake's SslPolicyErrors.
            chain.Build( cert );

            bool certCheckFailure = false;

            // Each status other than NoError is logged and marks the chain as failed. An empty
            // ChainStatus counts as success.
            foreach( X509ChainStatus status in chain.ChainStatus )
            {
                if( status.Status != X509ChainStatusFlags.NoError )
                {
                    Log.DebugFormat( "EapWebClient: Certificate validation chain error: {0}", status.StatusInformation );
                    certCheckFailure = true;
                }
            }

            // Success needs both a clean chain from this custom build and no SslPolicyErrors from
            // the platform.
            if( !certCheckFailure && errors == SslPolicyErrors.None )
            {
                Log.DebugFormat( "EapWebClient: Certificate validation succeeded for address {0}.", address );
                return true;
            }

            // A chain failure rejects the certificate whatever the policy errors are, so the
            // name-mismatch exception below applies only to otherwise clean chains.
            if( certCheckFailure )
            {
                Log.DebugFormat( "EapWebClient: Certificate validation failed for address {0}.", address );
                return false;
            }

            if( errors != SslPolicyErrors.None )
            {
                // The name-mismatch bit is tested on its own, so other flags set in errors do not
                // stop the alternative-name comparison.
                if( ( errors & SslPolicyErrors.RemoteCertificateNameMismatch ) == SslPolicyErrors.RemoteCertificateNameMismatch )
                {
                    // S5's cert subject is device FQDN, but subjectAltName contains addr. 
                    Log.Debug( "EapWebClient: Encountered RemoteCertificateNameMismatch SslPolicyError" );

                    foreach( string san in validationInformation.SubjectAlternativeNames )
                    {
                        // The certificate's simple name is compared, ignoring case, with each
                        // alternative name supplied for the host. The first match accepts the
                        // certificate.
                        if( string.Equals( cert.GetNameInfo( X509NameType.SimpleName, false ), san, StringComparison.OrdinalIgnoreCase ) )
                        {
                            Log.DebugFormat( "EapWebClient: Certificate validation succeeded for address {0}, SAN {1}", address, san );
                            return true;
                        }
                    }
                }

                Log.DebugFormat( "EapWebClient: Certificate validation failed for address {0}.  ({1}:{2})", address, sender, errors );
                return false;
            }

            Log.DebugFormat( "EapWebClient: Certificate validation is disabled for address {0}.", address );
            return true;
        }

        /// <summary>
        /// A host counts as registered whenever it has an entry, even one with Enforce false. Such
        /// hosts bypass the plain platform check in the callback and go through
        /// RunDatCertValidation.
        /// </summary>
        private static bool IsRegisteredHost( object sender )
        {
            var request = sender as HttpWebRequest;

            lock( DeviceTlsValidationFlagsLock )
            {
                return request != null && deviceTlsValidationFlags.ContainsKey( request.RequestUri.Host );
            }
        }

        /// <summary>
        /// An existing entry is replaced, so the callback uses the settings of the most recent
        /// request to that host. A request with Enforce false therefore turns checking off for
        /// later handshakes to the same host.
        /// </summary>
        private static void UpdateTlsValidationFlag( Uri addressUri, TlsValidationInformation validateTlsCertificate )
        {
            var address = addressUri.Host;

            lock( DeviceTlsValidationFlagsLock )
            {
                if( deviceTlsValidationFlags.ContainsKey( address ) )
                {
                    deviceTlsValidationFlags.Remove( address );
                }

                deviceTlsValidationFlags.Add( address, validateTlsCertificate );
            }
        }

        private int GetCrlTimeout()
        {
            int timeoutValue = DefaultHttpTimeout;
            Configuration config =
                ConfigurationManager.OpenExeConfiguration( this.GetType().Assembly.Location );
            // A missing key gives null, and TryParse fails on null, so the default is used.
            var configValue = ( ( AppSettingsSection ) config.GetSection( "appSettings" ) ).Settings[ "eapCRLURLTimeout" ]?.Value;

            try
            {
                // TryParse sets the out value to 0 on failure, so the default is restored here.
                // "abc" gives 60, while "30" gives 30.
                if( !int.TryParse( configValue, out timeoutValue ) )
                {
                    timeoutValue = DefaultHttpTimeout;
                }
            }
            catch( Exception e )
            {
                Log.DebugFormat( "EapWebClient: CRL timeout exception: {0}.", e.Message );
            }

            return timeoutValue;
        }

        private int GetHttpTimeout()
        {
            int timeoutValue = DefaultHttpTimeout;
            Configuration config =
                ConfigurationManager.OpenExeConfiguration( this.GetType().Assembly.Location );
            // Same parsing as GetCrlTimeout, but for the "httpTimeout" key. The result goes into
            // the static HttpTimeout.
            var configValue = ( ( AppSettingsSection ) config.GetSection( "appSettings" ) ).Settings[ "httpTimeout" ]?.Value;

            try
            {
                if( !int.TryParse( configValue, out timeoutValue ) )
                {
                    timeoutValue = DefaultHttpTimeout;
                }
            }
            catch( Exception e )
            {
                Log.DebugFormat( "EapWebClient: Http timeout exception: {0}.", e.Message );
            }

            return timeoutValue;
        }

        /// <summary>
        /// Gets the cookies.
        /// </summary>
        /// <value>The cookies.</value>
        public CookieContainer Cookies
        {
            get
            {
                // Exposes the internal client's container directly, so cookies added or received
                // through it are shared with that client.
                return this.webClient.Cookies;
            }
        }

        /// <summary>
        /// Sends an HTTP request to the specified Universal Resource Identifier (URI) and returns the response body as bytes. 
        /// </summary>
        /// <param name="request">Eap request message contain http request message.</param>
        /// <returns>EapHttpResponseMessage object holding the response.</returns>
        public EapHttpResponseMessage< byte[] > DownloadData( EapHttpRequestMessage request )
        {
            // The host's validation info must be registered before sending, because the
            // certificate callback reads it during the handshake that Send starts.
            UpdateTlsValidationFlag( request.RequestUri, request.TlsValidationInformation );
            // The wrapper reads the body as bytes when it is constructed; Send has already thrown
            // on non-success codes, so only successful responses reach it.
            return new HttpByteArrayResponseMessage( this.Send( request ) );
        }

        /// <summary>
        /// Sends an HTTP request to the specified Universal Resource Identifier (URI) and returns the response body as a string. 
        /// </summary>
        /// <param name="request">Eap request message contain http request message.</param>
        /// <returns>EapHttpResponseMessage object holding the response.</returns>
        public EapHttpResponseMessage< string > DownloadString( EapHttpRequestMessage request )
        {
            UpdateTlsValidationFlag( request.RequestUri, request.TlsValidationInformation );
            return new HttpStringResponseMessage( this.Send( request ) );
        }

        /// <summary>
        /// Sends an HTTP request to the specified Universal Resource Identifier (URI) and returns the response body as bytes. 
        /// </summary>
        /// <param name="request">Eap request message contain http request message.</param>
        /// <returns>EapHttpResponseMessage object holding the response.</returns>
        public EapHttpResponseMessage< byte[] > UploadData( EapHttpRequestMessage request )
        {
            UpdateTlsValidationFlag( request.RequestUri, request.TlsValidationInformation );
            return new HttpByteArrayResponseMessage( this.Send( request ) );
        }

        /// <summary>
        /// Sends an HTTP request to the specified Universal Resource Identifier (URI) and returns the response body as a string. 
        /// </summary>
        /// <param name="request">Eap request message contain http request message.</param>
        /// <returns>EapHttpResponseMessage object holding the response.</returns>
        public EapHttpResponseMessage< string > UploadString( EapHttpRequestMessage request )
        {
            UpdateTlsValidationFlag( request.RequestUri, request.TlsValidationInformation );
            return new HttpStringResponseMessage( this.Send( request ) );
        }

        /// <summary>
        /// Sends an Otp request to the specified Universal Resource Identifier (URI) and returns the response body as an HttpStringResponseMessage.
        /// </summary>
        /// <param name="requestMessage">Eap request message contain http request message.</param>
        /// <returns>EapHttpResponseMessage object holding the response.</returns>
        /// <exception cref="AggregateException"> If the task is cancelled AggregateException will be thrown with inner exception TaskCanceledException
        /// Else AggregateException will have exception type depending on http call excetions.
        /// </exception>
        public EapHttpResponseMessage<string> CallOtpServiceKey( EapHttpRequestMessage requestMessage )
        {            
            // This path does not go through Send, so it neither follows redirects nor turns
            // non-success codes into exceptions.
            UpdateTlsValidationFlag( requestMessage.RequestUri, requestMessage.TlsValidationInformation );
            var cts = new CancellationTokenSource();
            // requestMessage.Timeout is read as seconds. A value of 10 cancels the token after 10
            // seconds, both for the task start and inside GetOtpAsync.
            cts.CancelAfter( TimeSpan.FromSeconds( requestMessage.Timeout ) );

            // Result blocks the calling thread and wraps any failure or cancellation in an
            // AggregateException, which is passed to the caller unchanged.
            return new HttpStringResponseMessage( Task.Run( () => this.webClient.GetOtpAsync( requestMessage.Message, cts.Token ), cts.Token ).Result );
        }

        /// <summary>
        /// locations collects the lowercased URLs already requested in one redirect chain and is
        /// passed along through the recursive calls. The first caller leaves it null.
        /// </summary>
        private HttpResponseMessage Send( EapHttpRequestMessage requestMessage, List<string> locations = null )
        {
            if( locations == null )
            {
                locations = new List<string>();
            }

            try
            {
                var cts = new CancellationTokenSource();
                // Each hop creates its own token, so every redirect hop gets the full timeout
                // again rather than sharing one deadline.
                cts.CancelAfter( TimeSpan.FromSeconds( requestMessage.Timeout ) );

                // Result rethrows task failures, including timeouts from the token, as
                // AggregateException, which the catch below converts.
                HttpResponseMessage response = Task.Run( () => this.webClient.SendAsync( requestMessage.Message, cts.Token ), cts.Token ).Result;

                // A redirect recurses; any other non-success code throws EapWebProtocolException;
                // success returns the response. Exceptions that are not AggregateException, such
                // as these or EapNetworkException from redirect checks, bypass the catch and
                // propagate unchanged.
                return this.Redirected( response ) ? this.Redirect( requestMessage, locations, response ) : 
                    !response.IsSuccessStatusCode ? throw new EapWebProtocolException( response, requestMessage.AuthenticationType ) : response;
            }
            catch( AggregateException ae )
            {
                // The failure is logged before conversion; EapWebException then classifies it into
                // Status and Reason.
                Log.Error( ae.InnerExceptionsToString() );
                throw new EapWebException( ae );
            }
        }

        private HttpResponseMessage Redirect( EapHttpRequestMessage requestMessage, List<string> locations, HttpResponseMessage response )
        {
            // The current URL is recorded lowercased before the next target is checked, so a
            // redirect back to it, in any letter case, is refused.
            locations.Add( requestMessage.RequestUri.ToString().ToLowerInvariant() );

            Uri redirectLocation = GetRedirectLocation( requestMessage, locations, response );
            EapHttpRequestMessage redirectionRequestMessage = CreateRedirectionRequest( redirectLocation, response );
            // The redirect request is built fresh, so the original timeout is copied over
            // explicitly.
            redirectionRequestMessage.Timeout = requestMessage.Timeout;

            Log.Info( $"address={requestMessage.RequestUri.Host}, message=Attempting HTTP redirection from {requestMessage.RequestUri} to {redirectLocation}" );

            // Recursion stops when a hop returns a non-redirect response or when
            // GetRedirectLocation throws.
            return this.Send( redirectionRequestMessage, locations );
        }

        private bool Redirected( HttpResponseMessage response )
        {
            // Covers 301, 302, 303 and 307.
            return response.StatusCode == HttpStatusCode.MovedPermanently ||
                   response.StatusCode == HttpStatusCode.MovedPermanently ||
                   response.StatusCode == HttpStatusCode.Found ||
                   response.StatusCode == HttpStatusCode.SeeOther ||
                   response.StatusCode == HttpStatusCode.TemporaryRedirect;
        }

        private static Uri GetRedirectLocation( EapHttpRequestMessage requestMessage, List<string> locations, HttpResponseMessage response )
        {
            // The Location header value may be absolute or relative.
            Uri redirectLocation = response.Headers.Location;

            if( redirectLocation == null )
            {
                throw new EapNetworkException( $"address={requestMessage.RequestUri.Host}, url={requestMessage.RequestUri}, message=The device returned a redirect status code without a redirect location." );
            }

            // This loop check runs on the raw header value; relative values are checked again
            // after they are resolved below.
            if( locations.Contains( redirectLocation.ToString().ToLowerInvariant() ) )
            {
                throw new EapNetworkException( $"address={requestMessage.RequestUri.Host}, url={requestMessage.RequestUri}, message=The device returned a redirect to the same location as the original request.  Stopping request." );
            }

            if( redirectLocation.IsAbsoluteUri )
            {
                // Authority includes the port. A redirect from "dev:443" to "dev:8443" or to
                // another host is refused, while differences in letter case are ignored.
                string originalRequestAuthority = requestMessage.RequestUri.Authority.ToLowerInvariant();
                string originalRequestSchema = requestMessage.RequestUri.Scheme;
                string redirectLocationAuthority = redirectLocation.Authority.ToLowerInvariant();
                string redirectLocationSchema = redirectLocation.Scheme;

                // Check for unsafe redirection.  The redirect request will go through the same checks, so no difficulty for redirect chains.
                if( !originalRequestAuthority.Equals( redirectLocationAuthority ) )
                {
                    throw new EapNetworkException( $"address={requestMessage.RequestUri.Host}, url={requestMessage.RequestUri}, message=The device returned an unsafe redirect location {redirectLocation}.  Stopping request." );
                }

                // Only a switch down to http is refused. A redirect from http to https is allowed,
                // and from https to http it throws.
                if( originalRequestSchema != redirectLocationSchema && redirectLocationSchema == "http" )
                {
                    throw new EapNetworkException( $"address={requestMessage.RequestUri.Host}, url={requestMessage.RequestUri}, message=The device returned an unsafe redirect location {redirectLocation}.  Stopping request." );
                }
            }
            else
            {
                string baseUri = requestMessage.RequestUri.GetLeftPart( UriPartial.Authority );
                redirectLocation = new Uri( baseUri + redirectLocation );

                if( locations.Contains( redirectLocation.ToString().ToLowerInvariant() ) )
                {
                    throw new EapNetworkException( $"address={requestMessage.RequestUri.Host}, url={requestMessage.RequestUri}, message=The device returned a redirect to the same location as the original request.  Stopping request." );
                }
            }

            return redirectLocation;
        }

        private static EapHttpRequestMessage CreateRedirectionRequest( Uri redirectLocation, HttpResponseMessage response )
        {
            // A 307 keeps the original method. 301, 302 and 303 are reissued as GET without a
            // body, so a POST answered with 303 becomes a GET.
            var redirectRequestMessage = response.StatusCode == HttpStatusCode.TemporaryRedirect 
                ? EapHttpRequestMessage.Create( response.RequestMessage.Method, redirectLocation.ToString(), null ) 
                : EapHttpRequestMessage.Create( HttpMethod.Get, redirectLocation.ToString(), null );

            if( response.StatusCode == HttpStatusCode.TemporaryRedirect && response.RequestMessage.Content != null )
            {
                // Only for 307 is the body re-read from the request that was sent and attached,
                // along with its content headers. Result blocks until the bytes are read.
                byte[] content = response.RequestMessage.Content.ReadAsByteArrayAsync().Result;
                redirectRequestMessage.Content = new ByteArrayContent( content );

                foreach( var header in response.RequestMessage.Content.Headers )
                {
                    redirectRequestMessage.Content.Headers.Add( header.Key, header.Value );
                }
            }

            if( response.RequestMessage.Headers == null )
            {
                return redirectRequestMessage;
            }

            // The request headers of the sent message are copied for every redirect code, so
            // authorization and similar headers carry over to the new URL.
            foreach( var header in response.RequestMessage.Headers )
            {
                redirectRequestMessage.Headers.Add( header.Key, header.Value );
            }

            return redirectRequestMessage;
        }
    }
}
