/*
 * Sends a configurable GET or POST to each known device address, trying each available set of
 * admin credentials in turn. ExecuteAsync builds one result per non-empty address and passes each
 * to RunHttpGetTest. That method gathers credentials, assembles the URL from the Scheme, Port,
 * Resource and UrlParameters parameters, puts the address into the body and records one case per
 * credential source. Credentials come from the test's own Credentials, or, when those lack an
 * admin entry, from the credentials helper for the device found in the local device store. The
 * device found is kept in a field between calls.
 */
namespace IXVEVO.Ralvidor.Connector.Ext.Diagnostics.Http
{
    //The following disables to non-coding style violations. The doc comments are not intended to be externally published
    #pragma warning disable 1570,1591 

    using DeviceComm;
    using Persist;
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Text.RegularExpressions;
    using System.Threading.Tasks;

    /// <summary>
    /// This class makes an Http GET request against the specified device endpoint using the specified device credentials.
    /// </summary>
    public class HttpGetTest : HttpTest<HttpGetTest>
    {
        #region Test names
        public const string Name = "HttpGet";
        #endregion

        #region Parameters
        public const string SchemeParameter = "Scheme";
        public const string PortParameter = "Port";
        public const string ResourceParameter = "Resource";
        public const string UrlParametersParameter = "UrlParameters";
        public const string ContentTypeParameter = "ContentType";
        public const string RequestTypeParameter = "RequestType";
        public const string BodyParameter = "Body";

        public const string IncludeResponseParameter = "IncludeResponse";
        #endregion

        #region Errors
        public const string NoAddressError = "NoAddress";
        #endregion

        #region Details
        public const string NoAddressDetails = "Could not retrieve an IP address for the specified device";
        #endregion

        #region Values
        public const string Description = "Runs an Http GET operation against the specified device endpoint with the specified credentials.";
        public const string CredentialsNotFoundFormat = "No {0} credentials found for the device";
        #endregion

        public sealed override string TestDescription => Description;

        public sealed override string TestName => Name;

        private readonly ICredentialsHelper credentialsHelper;
        private readonly IDeviceDS deviceDS;

        /// <summary>
        /// Set by TryGetDSDevice and read by the credential lookup right after it; each address run
        /// looks the device up again.
        /// </summary>
        private DSDevice storedDevice = null;

        /// <summary>
        /// Pairs a user and password with the label that becomes the result key for the request
        /// made with them.
        /// </summary>
        private class AdminCredential
        {
            public string Source { get; }
            public string User { get; }
            public string Pass { get; }

            public AdminCredential(string source, string user, string pass)
            {
                Source = source;
                User = user;
                Pass = pass;
            }
        }

        private HttpGetTest(IHttpWebClientFactory webClientFactory, ICredentialsHelper credentialsHelper, IDeviceDS deviceDS) 
            : base(webClientFactory) 
        {
            this.credentialsHelper = credentialsHelper;
            this.deviceDS = deviceDS;
        }

        public static DeviceDiagnosticTest Create(IHttpWebClientFactory webClientFactory, ICredentialsHelper credentialsHelper, IDeviceDS deviceDS)
        {
            return new HttpGetTest(webClientFactory, credentialsHelper, deviceDS);
        }

        public async override Task<IEnumerable<DeviceDiagnosticTestResult>> ExecuteAsync(DeviceDiagnosticTestRequest request)
        {

            var results = new List<DeviceDiagnosticTestResult>();
            DeviceDiagnosticTestResult hostResult;

            if (!string.IsNullOrEmpty(Access.HostName))
            {
                hostResult = new DeviceDiagnosticTestResult
                {
                    Name = TestName + string.Format(NameExtensionFormat, "HostName"),
                    Description = TestDescription,
                    Retries = request.Retries,
                    Timeout = request.Timeout,
                    InputParameters = request.Parameters
                };

                await RunHttpGetTest(hostResult, request, Access.HostName);
                results.Add(hostResult);
            }

            if (!string.IsNullOrEmpty(Access.IPv4Address))
            {
                hostResult = new DeviceDiagnosticTestResult
                {
                    Name = TestName + string.Format(NameExtensionFormat, "IPv4Address"),
                    Description = TestDescription,
                    Retries = request.Retries,
                    Timeout = request.Timeout,
                    InputParameters = request.Parameters
                };

                await RunHttpGetTest(hostResult, request, Access.IPv4Address);
                results.Add(hostResult);
            }

            if (!string.IsNullOrEmpty(Access.IPv6Address))
            {
                hostResult = new DeviceDiagnosticTestResult
                {
                    Name = TestName + string.Format(NameExtensionFormat, "IPv6Address"),
                    Description = TestDescription,
                    Retries = request.Retries,
                    Timeout = request.Timeout,
                    InputParameters = request.Parameters
                };

                // Brackets the IPv6 literal so it forms a valid URI host; this bracketed form is
                // also what replaces the body placeholder.
                var v6Address = "[" + Access.IPv6Address + "]";

                await RunHttpGetTest(hostResult, request, v6Address);
                results.Add(hostResult);
            }

            return results;
        }

        /// <summary>
        /// Adds cases to result in place, making one request per credential. If the tested types
        /// all resolve, the request count is their number plus one for the default. With no passed
        /// credentials and no stored device, a single request with empty user and password is made
        /// and keyed by the test name.
        /// </summary>
        private async Task RunHttpGetTest(DeviceDiagnosticTestResult result, DeviceDiagnosticTestRequest request, string address)
        {
            // Missing parameters come back as empty strings, and an empty request type ends up as
            // GET in RunHttpRequest.
            var requestType = GetRequestParameter(request, RequestTypeParameter);
            var requestContentType = GetRequestParameter(request, ContentTypeParameter);
            var requestIncludeResponse = GetRequestIncludeResponse(request);
            var requestBody = GetRequestBody(request, address);

            var adminCreds = new List<AdminCredential>();

            // Stored credentials are sought only when no admin credentials were passed and the
            // device resolves; the null-conditional also covers Credentials itself being null.
            if (Credentials?.Admin == null && TryGetDSDevice())
            {
                foreach (var type in TestedCredTypes)
                {
                    var creds = await credentialsHelper.GetCredentialsForRequest(null, storedDevice, type);

                    if (creds?.Admin != null)
                    {
                        adminCreds.Add(new AdminCredential(type.ToString(), creds.Admin.UserName, creds.Admin.Password));
                    }
                    else
                    {
                        // A type with no admin credentials gets a NotTested case under its own
                        // name instead of a request.
                        result.Results.Add(type.ToString(), new CaseResult()
                        {
                            Name = TestName,
                            Result = NotTestedResult,
                            Details = string.Format(CredentialsNotFoundFormat, type.ToString())
                        });
                    }
                }

                // A fixed admin user with an empty password is tried last whenever the
                // stored-credential path is taken, even if no stored type resolved.
                adminCreds.Add(new AdminCredential("Default", "admin", ""));
            }
            else if (Credentials?.Admin != null)
            {
                adminCreds.Add(new AdminCredential("PassedCreds", Credentials.Admin.UserName, Credentials.Admin.Password));
            }

            var constructedAddress = GetRequestedAdress(request, address);

            if (adminCreds.Count > 0)
            {
                foreach (var cred in adminCreds)
                {
                    var testResult = await RunHttpRequest(constructedAddress, requestType, requestIncludeResponse, cred.User, cred.Pass, requestContentType, requestBody);
                    result.Results.Add(cred.Source, testResult);
                }
            }
            else
            {
                var testResult = await RunHttpRequest(constructedAddress, requestType, requestIncludeResponse, "", "", requestContentType, requestBody);
                result.Results.Add(Name, testResult);
            }
        }

        /// <summary>
        /// Resolves Access.DeviceId, which must parse as a 64-bit integer, to a stored device. A
        /// null id returns false without tracing; an unparsable id, or one with no stored device,
        /// is traced and returns false.
        /// </summary>
        private bool TryGetDSDevice()
        {
            if (Access.DeviceId != null)
            {
                //get cloud id as a long and try to retrieve the device from the local DS
                long cId;
                if (!Int64.TryParse(Access.DeviceId, out cId))
                {
                    Tracer.ErrorMsg($"In HttpGet test, validated DeviceId={Access.DeviceId} is not a long, {Access.MainAccessType}={Access.MainAccess}");
                    return false;
                }

                storedDevice = deviceDS.GetDeviceByCloudId(cId);
                if (storedDevice == null)
                {
                    Tracer.ErrorMsg($"In HttpGet test, validated DeviceId={Access.DeviceId} did not resolve to a device, {Access.MainAccessType}={Access.MainAccess}");
                    return false;
                }

                return true;
            }

            return false;
        }

        /// <summary>
        /// Defaults to true when the parameter is absent. When it is present, only the exact
        /// lowercase 'true' enables it, so 'True' or '1' turn it off.
        /// </summary>
        private static bool GetRequestIncludeResponse(DeviceDiagnosticTestRequest request)
        {
            string paramVal;
            if (!request.Parameters.TryGetValue(IncludeResponseParameter, out paramVal))
            {
                return true;
            }
            return paramVal == "true";
        }

        /// <summary>
        /// Joins scheme, host, port, resource and query in that order. For Scheme 'http', Port
        /// '8080', Resource 'status' and UrlParameters 'a=1', the host is followed by
        /// ':8080/status?a=1'. With an empty Resource the query gets a leading slash, giving
        /// '/?a=1' after the host.
        /// </summary>
        private static string GetRequestedAdress(DeviceDiagnosticTestRequest request, string baseAddress)
        {
            var scheme = GetRequestScheme(request);
            var port = GetRequestPort(request);
            var resource = GetRequestResource(request);
            var urlParameters = GetRequestUrlParameters(request);

            if (string.IsNullOrEmpty(resource) && !string.IsNullOrEmpty(urlParameters))
            {
                urlParameters = "/" + urlParameters;
            }

            var address = scheme + baseAddress + port + resource + urlParameters;
            return address;
        }

        /// <summary>
        /// An absent key and an empty value both give string.Empty, never null; the other helpers
        /// rely on this.
        /// </summary>
        private static string GetRequestParameter(DeviceDiagnosticTestRequest request, string ParamName)
        {
            if (!request.Parameters.TryGetValue(ParamName, out var paramValue) ||
                string.IsNullOrEmpty(paramValue))
            {
                return string.Empty;
            }

            return paramValue;
        }

        /// <summary>
        /// Replaces every occurrence of the placeholder text in the body with the address this run
        /// targets. A brace not followed by a count is literal in a .NET regex, so the pattern
        /// matches the text as written.
        /// </summary>
        private static string GetRequestBody(DeviceDiagnosticTestRequest request, string address)
        {
            var body = GetRequestParameter(request, BodyParameter);
            if (string.IsNullOrEmpty(body)) return body;

            return Regex.Replace(body, "{ADDRESS_PLACEHOLDER}", address);
        }

        /// <summary>
        /// For example, 'status' becomes '/status', while '/status' and an empty value are returned
        /// unchanged.
        /// </summary>
        private static string GetRequestResource(DeviceDiagnosticTestRequest request)
        {
            var resource = GetRequestParameter(request, ResourceParameter);

            // If the first character of the resource parameter is not a `/` prepend it because
            // it is required to build the request Uri.
            if (resource.StartsWith("/", StringComparison.Ordinal) || string.IsNullOrEmpty(resource))
            {
                return resource;
            }
            return "/" + resource;
        }

        /// <summary>
        /// For example, '8443' and ':8443' both give ':8443', and '80/x' is escaped to ':80%2Fx'.
        /// </summary>
        private static string GetRequestPort(DeviceDiagnosticTestRequest request)
        {
            var port = GetRequestParameter(request, PortParameter);

            if (string.IsNullOrEmpty(port))
            {
                return port;
            }

            //If the port parameter does not already start with a `:` then add one as that is required to build 
            //the request Uri. The port value itself is escaped so it can only ever form the port of the device address.
            var portValue = port.StartsWith(":", StringComparison.Ordinal) ? port.Substring(1) : port;

            return ":" + Uri.EscapeDataString(portValue);
        }

        private static string GetRequestScheme(DeviceDiagnosticTestRequest request)
        {
            var scheme = GetRequestParameter(request, SchemeParameter);
            var isHttps = scheme.IndexOf("https", StringComparison.OrdinalIgnoreCase) >= 0;

            //Test explicitly through TLS if the scheme is https or the scheme was not specified
            return (isHttps || string.IsNullOrEmpty(scheme)) ? "https://" : "http://";
        }

        /// <summary>
        /// The check looks for '?' anywhere in the value, so 'a=1' becomes '?a=1' while 'x?a=1' is
        /// kept as is.
        /// </summary>
        private static string GetRequestUrlParameters(DeviceDiagnosticTestRequest request)
        {
            var parameters = GetRequestParameter(request, UrlParametersParameter);

            //If the parameters parameter does not already start with a `?` then add one as that is required to build
            //the request Uri.
            if (parameters.Contains("?") || string.IsNullOrEmpty(parameters))
            {
                return parameters;
            }

            return "?" + parameters;
        }
    }
}

#pragma warning restore 1570,1591
