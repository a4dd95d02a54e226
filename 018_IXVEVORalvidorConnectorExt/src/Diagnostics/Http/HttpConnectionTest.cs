/*
 * Checks each known device address (host name, IPv4, IPv6) for TLS support by trying a handshake
 * with each of five protocol settings. It records the device certificate's expiry as a separate
 * case and finishes with an HTTPS GET. Results are gathered into one object per address. Its case
 * dictionary is shared with the certificate callback, so the callback, the protocol loop and the
 * GET all add entries to it under distinct keys. Handshakes go through validators made by the
 * injected validator factory, and the GET runs through the inherited request helpers using the web
 * client factory passed to the base class.
 */
namespace IXVEVO.Ralvidor.Connector.Ext.Diagnostics.Http
{
    //The following disables to non-coding style violations. The doc comments are not intended to be externally published
    #pragma warning disable 1570,1591 
    using System;
    using System.Collections.Generic;
    using System.Diagnostics;
    using System.Net.Security;
    using System.Net.Sockets;
    using System.Security.Authentication;
    using System.Security.Cryptography.X509Certificates;
    using System.Threading.Tasks;
    using DeviceComm;

    public sealed class HttpConnectionTest : HttpTest<HttpConnectionTest>
    {
        /// <summary>
        /// The name that the factory's CanCreate matches to pick this test.
        /// </summary>
        public const string Name = "HttpConnection";

        public sealed override string TestDescription => Description;

        public sealed override string TestName => Name;

        /// <summary>
        /// Key of the certificate-expiry case, which the validation callback adds at most once per
        /// address result.
        /// </summary>
        public const string CertificateCaseName = "Certificate";

        #region Error messages
        public const string CertificateExpired = "CertificateExpired";
        public const string ConnectionRefused = "ConnectionRefused";
        public const string ConnectionRefusedDetailsFormat = "Address {0} refused connection via TLS version {1}";
        #endregion

        public const string CertificateNotExpired = "CertificateNotExpired";
        public const string DotNetNegotiated = "NetNegotiated";
        public const string HttpsProtocolSuccessDetailsFormat = "Successfully connected to {0} with HTTPS protocol version {1}";
        public const string Ssl3CaseName = "Ssl3";
        public const string SslProtocolNotSupported = "NotSupported";
        public const string SslProtocolSupported = "Supported";
        public const string Tls11CaseName = "Tls11";
        public const string Tls12CaseName = "Tls12";
        public const string TlsCaseName = "Tls";

        #region Values
        public const string HttpOnlyCaseName = "HttpOnly";
        public const string Description = "Determine if we can establish an HTTP connection to the device using the various Ssl protocols and check the device certificate for expiration.";
        #endregion


        /// <summary>
        /// Source of a fresh validator for every protocol attempt in RunSslConnect.
        /// </summary>
        private readonly ISslStreamValidatorFactory sslStreamValidatorFactory;

        /// <summary>
        /// Private, so instances come only from Create, which returns them as the base diagnostic
        /// type.
        /// </summary>
        private HttpConnectionTest(ISslStreamValidatorFactory sslStreamValidatorFactory, IHttpWebClientFactory webClientFactory)
            : base(webClientFactory)
        {
            this.sslStreamValidatorFactory = sslStreamValidatorFactory;
        }

        public static DeviceDiagnosticTest Create(ISslStreamValidatorFactory sslStreamValidatorFactory, IHttpWebClientFactory webClientFactory)
        {
            return new HttpConnectionTest(sslStreamValidatorFactory, webClientFactory);
        }

        /// <summary>
        /// Builds one result for each non-empty address, in the order host name, IPv4, IPv6. An
        /// empty address is skipped entirely, so a device with no addresses yields an empty list.
        /// Within each result the protocol cases come first and the HttpOnly case last.
        /// </summary>
        public override async Task<IEnumerable<DeviceDiagnosticTestResult>> ExecuteAsync(DeviceDiagnosticTestRequest request)
        {
            var results = new List<DeviceDiagnosticTestResult>();
            DeviceDiagnosticTestResult hostResults;

            if (!string.IsNullOrEmpty(Access.HostName))
            {
                hostResults = new DeviceDiagnosticTestResult
                {
                    Name = TestName + string.Format(NameExtensionFormat, "HostName"),
                    Description = TestDescription,
                    InputParameters = request.Parameters,
                    Retries = request.Retries,
                    Timeout = request.Timeout
                };

                // Fills hostResults in place; the returned value is the same object, so it is not
                // used here.
                await RunSslConnect(hostResults, request, Access.HostName);

                // GET without storing the body; a failure is recorded in the case rather than
                // thrown, because the request helper catches exceptions.
                hostResults.Results.Add(HttpOnlyCaseName, await RunHttpRequest("https://" + Access.HostName, "GET", false));
                results.Add(hostResults);
            }

            if (!string.IsNullOrEmpty(Access.IPv4Address))
            {
                hostResults = new DeviceDiagnosticTestResult
                {
                    Name = TestName + string.Format(NameExtensionFormat, "IPv4Address"),
                    Description = TestDescription,
                    InputParameters = request.Parameters,
                    Retries = request.Retries,
                    Timeout = request.Timeout
                };

                await RunSslConnect(hostResults, request, Access.IPv4Address);

                hostResults.Results.Add(HttpOnlyCaseName, await RunHttpRequest("https://" + Access.IPv4Address, "GET", false));
                results.Add(hostResults);
            }

            if (!string.IsNullOrEmpty(Access.IPv6Address))
            {
                hostResults = new DeviceDiagnosticTestResult
                {
                    Name = TestName + string.Format(NameExtensionFormat, "IPv6Address"),
                    Description = TestDescription,
                    InputParameters = request.Parameters,
                    Retries = request.Retries,
                    Timeout = request.Timeout
                };

                // The raw IPv6 literal goes to the handshake, while the URL below wraps it in
                // brackets, as a URI host requires.
                await RunSslConnect(hostResults, request, Access.IPv6Address);

                hostResults.Results.Add(HttpOnlyCaseName, await RunHttpRequest("https://[" + Access.IPv6Address + "]", "GET", false));
                results.Add(hostResults);
            }

            return results;
        }

        /// <summary>
        /// Returns a validator callback bound to one address's result. Every protocol handshake may
        /// invoke it, so it records the certificate case at most once per result; a second Add with
        /// the same key would throw. It returns true in every case, so policy errors do not stop
        /// the handshake and each protocol case reflects only whether that protocol connected.
        /// </summary>
        private static RemoteCertificateValidationCallback CertificateValidationCallback(DeviceDiagnosticTestResult result)
        {
            return delegate(object sender, X509Certificate certificate, X509Chain chain, SslPolicyErrors errors)
            {

                // With no certificate there is nothing to date, so this handshake adds no
                // Certificate case; a later handshake may still add one.
                if (certificate == null)
                {
                    return true;
                }

                if (result.Results.ContainsKey(CertificateCaseName))
                {
                    return true;
                }

                var caseResult = new CaseResult
                {
                    Name = CertificateCaseName,
                    Elapsed = 0,
                    Details = string.Empty,
                    Value = null,
                    Error = None,
                    Result = FailedResult
                };

                // The stopwatch times only the expiry parse and comparison, not the handshake.
                var stopWatch = new Stopwatch();
                stopWatch.Start();
                string expirationString = certificate.GetExpirationDateString();
                // GetExpirationDateString gives the expiry in local time as text, which is parsed
                // back and compared with local now. An expiry one day in the past yields
                // CertificateExpired with FailedResult; a future date yields PassedResult with
                // CertificateNotExpired.
                DateTime expiration = DateTime.Parse(expirationString);

                if (expiration.Ticks < DateTime.Now.Ticks)
                {
                    caseResult.Error = CertificateExpired;
                    caseResult.Details = "Certificate is expired.  Expiration date is " + expirationString;
                }
                else
                {
                    caseResult.Result = PassedResult;
                    caseResult.Value = CertificateNotExpired;
                    caseResult.Details = "Expiration date is " + expirationString;
                }
                stopWatch.Stop();
                caseResult.Elapsed = stopWatch.ElapsedMilliseconds;

                result.Results.Add(CertificateCaseName, caseResult);
                return true;
            };
        }

        /// <summary>
        /// Maps the combined flag value used for the last attempt to the NetNegotiated label.
        /// Single protocols keep their enum names, such as Ssl3 or Tls12, and these labels become
        /// the case keys.
        /// </summary>
        private static string GetProtocolString(SslProtocols protocol)
        {
            return protocol == (SslProtocols.Tls11 | SslProtocols.Tls12 | SslProtocols.Default)
                ? DotNetNegotiated
                : protocol.ToString();
        }


        /// <summary>
        /// Tries a handshake with each protocol setting in turn and adds one case per setting to
        /// result, keyed by its label. A failure in one setting is recorded and the loop moves on.
        /// Each case starts as failed and becomes passed only when ValidateAsync completes without
        /// throwing.
        /// </summary>
        private async Task<DeviceDiagnosticTestResult> RunSslConnect(DeviceDiagnosticTestResult result, DeviceDiagnosticTestRequest request, string Address)
        {

            // The last entry combines flags, so that one attempt lets the handshake settle on any
            // of those versions instead of forcing a single one.
            var protocols = new List<SslProtocols>
            {
                SslProtocols.Ssl3,
                SslProtocols.Tls,
                SslProtocols.Tls11,
                SslProtocols.Tls12,
                SslProtocols.Tls11 | SslProtocols.Tls12 | SslProtocols.Default
            };

            foreach (var protocol in protocols)
            {
                var protocolString = GetProtocolString(protocol);

                var caseResult = new CaseResult
                {
                    Name = protocolString,
                    Elapsed = 0,
                    Value = null,
                    Details = string.Empty,
                    Error = None,
                    Result = FailedResult
                };

                var stopWatch = new Stopwatch();
                stopWatch.Start();

                try
                {
                    var sslValidator = sslStreamValidatorFactory.Create();
                    // The callback shares result, so a successful handshake may add the
                    // Certificate case before this protocol's own case is added.
                    await sslValidator.ValidateAsync(Address, protocol, request.Timeout, CertificateValidationCallback(result));
                    caseResult.Result = PassedResult;
                    caseResult.Value = SslProtocolSupported;
                    caseResult.Details = string.Format(HttpsProtocolSuccessDetailsFormat, Address, protocolString);
                }
                catch (SocketException ex)
                {
                    // Refused and timed-out sockets get their own error names; any other socket
                    // error is reported as UnhandledError, with the enum name of its code in the
                    // details.
                    if (ex.SocketErrorCode == SocketError.ConnectionRefused)
                    {
                        caseResult.Error = SocketError.ConnectionRefused.ToString();
                        caseResult.Details = string.Format(ConnectionRefusedDetailsFormat, Address, protocolString);
                    }
                    else if (ex.SocketErrorCode == SocketError.TimedOut)
                    {
                        caseResult.Error = SocketError.TimedOut.ToString();
                        caseResult.Details = string.Format("Address did not respond to a TLS request in {0} seconds.", request.Timeout);
                    }
                    else
                    {
                        caseResult.Error = UnhandledError;
                        var codeString = Enum.GetName(typeof(SocketError), ex.SocketErrorCode);
                        caseResult.Details = "Caught socket exception with error code " + codeString + " and message " + ex.Message;
                    }
                    Tracer.ErrorMsg(string.Format("SocketException validating certificate, {0}: {1}, {2}={3}", ex.ErrorCode, ex.Message, Access.MainAccessType, Access.MainAccess));
                }
                catch (AggregateException)
                {
                    // Aggregate and authentication exceptions are both recorded as the protocol
                    // not being supported, and neither is traced.
                    caseResult.Error = SslProtocolNotSupported;
                    caseResult.Details = "Failed to connect using TLS version " + protocolString;
                }
                catch (AuthenticationException)
                {
                    caseResult.Error = SslProtocolNotSupported;
                    caseResult.Details = "Failed to connect using TLS version " + protocolString;
                }
                catch (Exception ex)
                {
                    // Any other exception is recorded with its type and message and traced
                    // together with the device's main access for context.
                    caseResult.Error = UnhandledError;
                    caseResult.Details = "Caught exception " + ex.GetType().Name + " with message=" + ex.Message;
                    Tracer.ErrorMsg(string.Format("Exception validating certificate, {0}: {1}, {2}={3}", ex.GetType().Name, ex.Message, Access.MainAccessType, Access.MainAccess));
                }
                finally
                {
                    stopWatch.Stop();
                }

                // Elapsed covers the whole attempt, including a failed handshake, because the
                // stopwatch is stopped in finally.
                caseResult.Elapsed = stopWatch.ElapsedMilliseconds;

                // Add throws on a duplicate key; the five protocol labels are distinct from each
                // other and from Certificate and HttpOnly.
                result.Results.Add(protocolString, caseResult);
            }

            return result;
        }
    }
}

#pragma warning restore 1570,1591
