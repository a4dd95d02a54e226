/*
 * Relays HTTP requests to devices through one shared WppClient. InternalWppClient takes a device's
 * cloud id from the request URL, rewrites the URL to localhost with the same scheme, port and
 * path, and passes it to the client with credentials from WppAuthSettings. The client and the auth
 * settings are static: the first instance creates them under a lock, and they are disposed when
 * the instance count falls back to zero. WppSettings, WppAuthSettings and WppSettingsConverter
 * read retries, proxy, service address and credentials from process environment variables, mostly
 * on every access. WppTracer routes the client's trace lines into the library log.
 */
using IXVEVO.JamServices.Libraries.Wpp;
using System;
using System.Net;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using WppClient = IXVEVO.JamServices.Libraries.Wpp.WppClient;
using EapNetworkLib;

namespace EapNetworkLib.Wpp
{
    /// <summary>
    /// This class makes internal Wpp calls to send data to local devices.
    /// </summary>
    public class InternalWppClient : IInternalHttpClient
    {
        public InternalWppClient(IWebProxy proxy)
        {
            Cookies = new CookieContainer();

            // Only the instance that builds the client supplies the proxy. Later instances'
            // proxies are ignored until the count reaches zero and a new client is built.
            lock (wppClientLock)
            {
                if (wppClient == null)
                {
                    var settings = new WppSettings(proxy);
                    wppAuthSettings = new WppAuthSettings();
                    var tracer = new WppTracer();
                    wppClient = new WppClient(settings, tracer);
                }
                // Incremented even when the client already existed, so each instance must be
                // disposed once for the shared client ever to be released.
                instanceCount++;
            }
        }

        public CookieContainer Cookies { get; }

        /// <summary>
        /// Send data using Wpp.
        /// </summary>
        /// <param name="request">The HttpRequestMessage with contents for Wpp to send.</param>
        /// <param name="token">A token for cancellation.</param>
        /// <returns>The response from sending data using Wpp.</returns>

        public async Task<HttpResponseMessage> SendAsync(HttpRequestMessage request, CancellationToken token)
        {
            string deviceId = DeviceAddress.GetCloudId(request.RequestUri.OriginalString);
            string localUrl = $"{request.RequestUri.Scheme}://localhost:{request.RequestUri.Port}{request.RequestUri.PathAndQuery}";
            // An empty or whitespace cloud id means nothing is sent and a 400 response is returned
            // instead.
            if (!string.IsNullOrWhiteSpace(deviceId))
            {
                // The caller's request object is changed in place, so its RequestUri no longer
                // holds the original address after this call.
                request.RequestUri = new Uri(localUrl);
                return await wppClient.SendHttpAsync(deviceId, request, wppAuthSettings, token).ConfigureAwait(false);
            }
            else
            {
                // Bad Request.
                return new HttpResponseMessage(HttpStatusCode.BadRequest);
            }
        }

        public async Task<HttpResponseMessage> GetOtpAsync(HttpRequestMessage request, CancellationToken token)
        {
            // Unlike SendAsync, the cloud id is not checked here and the URL is not rewritten.
            string deviceId = DeviceAddress.GetCloudId(request.RequestUri.OriginalString);
            return await wppClient.GetOtpKeyAsync(deviceId, wppAuthSettings, null, token).ConfigureAwait(false);
        }

        private static readonly object wppClientLock = new object();

        private static WppAuthSettings wppAuthSettings;
        private static WppClient wppClient;
        private static int instanceCount;
        private bool disposed;

        /// <summary>
        /// Dispose this class.
        /// </summary>
        public void Dispose()
        {
            // The shared static client is disposed and cleared only when the last instance is disposed.
            lock (wppClientLock)
            {
                if (disposed)
                {
                    return;
                }
                // This per-instance flag stops a second Dispose from decrementing the shared count
                // twice.
                disposed = true;
                // Once the client is cleared, the next constructor call sees null and builds a
                // fresh client and fresh auth settings.
                if (--instanceCount == 0)
                {
                    wppClient?.Dispose();
                    wppClient = null;
                }
            }
        }
    }

    /// <summary>
    /// This class traces information and sends it to EAP logging.
    /// </summary>
    public class WppTracer : ITracerSupport
    {
        private static readonly IEapLogger Log = EapLog.WppClientLog;

        public WppTracer()
        {
            try
            {
                // If the DNS lookup fails for any reason, the machine name is used instead, so
                // construction does not throw here.
                HostName = Dns.GetHostName();
            }
            catch (Exception)
            {
                HostName = Environment.MachineName;
            }
        }

        /// <summary>
        /// Gets the trace level reported to Wpp.
        /// </summary>
        public TracerLevel Level => TracerLevel.Debug;


        public bool LogWithFormatting => false;

        public void WriteLine(string msg)
        {
            // Every trace line is logged at Info level, whatever level it was written for.
            Log.Info(msg);
        }

        public string HostName { get; private set; }
    }

    /// <summary>
    /// This class provides the settings for Wpp.
    /// </summary>
    public class WppSettings : IWppSettingsSource
    {
        private static readonly IEapLogger Log = EapLog.WppClientLog;
        private IWebProxy webProxy = null;
        private static readonly object proxyLock = new object();

        /// <summary>
        /// A non-null proxy passed here takes precedence over the http_proxy variable for the life
        /// of this settings object.
        /// </summary>
        public WppSettings(IWebProxy proxy)
        {
            this.webProxy = proxy;
        }

        public double[] WppRetryPolicy
        {
            get
            {
                // For example, "1, 2.5,5" gives [1, 2.5, 5]. "1,x" gives null because one part
                // fails to parse, and an unset variable also gives null.
                return WppSettingsConverter.GetPolicyArray(GetEnvironmentVariable("WPP_RETRY_POLICY"));
            }
        }

        public TimeSpan WppRetryDelay
        {
            get
            {
                // The value is in seconds; an unset or unparsable value gives 3 seconds.
                return TimeSpan.FromSeconds(WppSettingsConverter.GetDoubleValue("wppRetryDelay", GetEnvironmentVariable("WPP_RETRY_DELAY"), 3d));
            }
        }

        public int WppRetries
        {
            get
            {
                // An unset or unparsable value gives 12.
                return WppSettingsConverter.GetIntValue("wppRetries", GetEnvironmentVariable("WPP_RETRIES"), 12);
            }
        }

        public TimeSpan WppInvalidCloudIdCacheTimeout => TimeSpan.FromMinutes(9d);

        public TimeSpan WppEntityCacheTimeout => TimeSpan.FromDays(1d);

        /// <summary>
        /// Returns an empty string, not null, when the variable is unset, because
        /// GetEnvironmentVariable below returns "".
        /// </summary>
        public string JamServicesUri => GetEnvironmentVariable("JAM_SERVICES_URI");

        public TracerLevel LogLevel => TracerLevel.Debug;

        public IWebProxy WebProxy
        {
            get 
            {
                // Only the cached value is read under the lock. The proxy is built outside it, and
                // whichever thread stores last sets the cached value.
                lock (proxyLock)
                {
                    if (webProxy != null)
                    {
                        return webProxy;
                    }
                }
                // When http_proxy is unset, nothing is cached, so each later read checks the
                // environment again.
                IWebProxy proxy = null;
                var httpProxy = Environment.GetEnvironmentVariable("http_proxy");
                var noProxy = Environment.GetEnvironmentVariable("no_proxy");
                if (!string.IsNullOrWhiteSpace(httpProxy))
                {
                    var hostsForProxyToBypass = new string[0];
                    if (!httpProxy.StartsWith("http://", StringComparison.OrdinalIgnoreCase) &&
                        !httpProxy.StartsWith("https://", StringComparison.OrdinalIgnoreCase))
                    {
                        httpProxy = "http://" + httpProxy;
                    }

                    if (!string.IsNullOrWhiteSpace(noProxy))
                    {
                        // Entries are split on commas without trimming, so any space after a comma
                        // stays part of the next bypass entry.
                        hostsForProxyToBypass = noProxy.Split(',');
                    }

                    // The true argument makes local addresses bypass the proxy.
                    proxy = new WebProxy(new Uri(httpProxy), true, hostsForProxyToBypass);
                    lock (proxyLock)
                    {
                        webProxy = proxy;
                    }
                }

                return proxy;

            }
        }

        /// <summary>
        /// Gets the value of a process environment variable.
        /// </summary>
        /// <param name="name">The environment variable name.</param>
        /// <returns>The environment variable value, or an empty string if it is not set.</returns>
        private string GetEnvironmentVariable(string name)
        {
            // Whitespace-only values count as unset. Set values are logged at Debug together with
            // their name.
            string output = "";
            string value = Environment.GetEnvironmentVariable(name, EnvironmentVariableTarget.Process);
            if (!string.IsNullOrWhiteSpace(value))
            {
                output = value;
                Log.Debug(name + "=" + output);
            }
            return output;
        }
    }

    public class WppAuthSettings : IWppAuthSettings
    {
        private static readonly IEapLogger Log = EapLog.WppClientLog;

        /// <summary>
        /// The variable is read and parsed on every access; a value that is not a GUID makes
        /// Guid.Parse throw FormatException.
        /// </summary>
        private Guid ConnectorGuid
        {
            get
            {
                Guid result = Guid.Empty;
                var value = Environment.GetEnvironmentVariable("CONNECTOR_GUID", EnvironmentVariableTarget.Process);
                if (!string.IsNullOrWhiteSpace(value))
                {
                    result = Guid.Parse(value);
                    Log.Debug($"CONNECTOR_GUID={result}");
                }
                return result;
            }
        }

        /// <summary>
        /// The variable is decoded on every access. An unset variable gives an empty array, and
        /// invalid Base64 makes Convert.FromBase64String throw FormatException.
        /// </summary>
        private byte[] AuthorizationKey
        {
            get
            {
                var result = new byte[0];
                var value = Environment.GetEnvironmentVariable("AUTHORIZATION_KEY", EnvironmentVariableTarget.Process);
                if (!string.IsNullOrWhiteSpace(value))
                {
                    // do not write key value to logs.
                    Log.Debug("AUTHORIZATION_KEY=<hidden>");
                    result = Convert.FromBase64String(value);
                }
                return result;
            }
        }

        public AuthenticationHeaderValue HeaderValue
        {
            get
            {
                // A header is produced only when CONNECTOR_GUID holds a non-empty GUID; otherwise
                // the result is null.
                if ((AuthorizationKey != null) && (ConnectorGuid != Guid.Empty))
                {
                    var scheme = AuthenticationSchemes.Basic.ToString();
                    // The credential is guid:key, where the key is re-encoded to Base64 from its
                    // decoded bytes. The whole pair is then Base64 encoded again as the Basic
                    // scheme requires.
                    var basicAuthenticationValue = Convert.ToBase64String(Encoding.UTF8.GetBytes(ConnectorGuid.ToString() + ":" + Convert.ToBase64String(AuthorizationKey)));
                    return new AuthenticationHeaderValue(scheme, basicAuthenticationValue); ;
                }

                return null;
            }
        }
    }

    /// <summary>
    /// This class is responsible for converting environment variable values to useful variables.
    /// </summary>
    public static class WppSettingsConverter
    {
        /// <summary>
        /// Gets policy array.
        /// </summary>
        /// <param name="policy">The environment variable.</param>
        /// <returns>The policy array.</returns>
        public static double[] GetPolicyArray(string policy)
        {
            if (!string.IsNullOrWhiteSpace(policy))
            {
                var policyValues = new System.Collections.Generic.List<double>();
                foreach (var part in policy.Split(','))
                {
                    // double.TryParse without a culture argument uses the current culture, so the
                    // decimal separator follows the machine settings.
                    if (double.TryParse(part.Trim(), out var number))
                    {
                        policyValues.Add(number);
                    }
                    else
                    {
                        return null;
                    }
                }

                if (policyValues.Count > 0)
                {
                    return policyValues.ToArray();
                }
            }

            return null;
        }

        /// <summary>
        /// Gets integer value.
        /// </summary>
        /// <param name="name">The name of the environment variable.</param>
        /// <param name="value">The environment variable.</param>
        /// <param name="defaultValue">The default value.</param>
        /// <returns>The value.</returns>
        public static int GetIntValue(string name, string value, int defaultValue)
        {
            // Surrounding whitespace is trimmed, so "  15 " gives 15, while "abc" or an empty
            // value gives defaultValue.
            if (string.IsNullOrWhiteSpace(value))
            {
                return defaultValue;
            }
            else if (int.TryParse(value.Trim(), out var result))
            {
                return result;
            }
            else
            {
                return defaultValue;
            }
        }

        /// <summary>
        /// Gets double value.
        /// </summary>
        /// <param name="name">The name of the environment variable.</param>
        /// <param name="value">The environment variable.</param>
        /// <param name="defaultValue">The default value.</param>
        /// <returns>The value.</returns>
        public static double GetDoubleValue(string name, string value, double defaultValue)
        {
            // Parses the same way as GetIntValue but as a double, again using the current culture,
            // and falls back to defaultValue.
            if (string.IsNullOrWhiteSpace(value))
            {
                return defaultValue;
            }
            else if (double.TryParse(value.Trim(), out var result))
            {
                return result;
            }
            else
            {
                return defaultValue;
            }
        }
    }
}
