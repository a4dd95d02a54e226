/*
 * Runs a single HTTP GET against an address supplied in the request parameters rather than the
 * device's own addresses, and can check the response status against an expected code. ExecuteAsync
 * reads the parameters and takes one of three paths: a not-tested case, an exact status check
 * through TestExternalConnection, or a plain GET through the inherited RunHttpRequest that passes
 * on any success code. Every path returns a list holding one result, with one case keyed by the
 * test name.
 */
namespace IXVEVO.Ralvidor.Connector.Ext.Diagnostics.Http
{
    //The following disables to non-coding style violations. The doc comments are not intended to be externally published
    #pragma warning disable 1570,1591 

    using DeviceComm;
    using System.Collections.Generic;
    using System.Diagnostics;
    using System.Net;
    using System.Net.Http;
    using System.Threading.Tasks;

    /// <summary>
    /// The base class for Http Tests.  This class contains methods for making generic Http requests against a specified external endpoint.
    /// </summary>
    public class HttpExternalTest : HttpTest<HttpExternalTest>
    {
        #region Test names
        public const string Name = "HttpExternal";
        #endregion

        #region Parameters
        public const string AddressParameter = "Address";
        public const string NoAddressError = "NoAddress";
        public const string NoAddressDetails = "Test was not run since the address to test against was not specified.";
        public const string ExpectedResponseParameter = "ExpectedResponse";
        public const string ExpectedResponseDetailsFormat = "Received expected response of '{0}: {1}'";
        public const string UnexpectedResponseError = "UnexpectedResponse";
        public const string UnexpectedResponseDetailsFormat = "Expected response to be '{0}: {1}', but received '{2}: {3}' instead";
        #endregion

        #region Errors
        #endregion

        #region Values
        public const string Description = "Runs an Http operation against the specified external endpoint.";
        #endregion


        public sealed override string TestDescription => Description;

        public sealed override string TestName => Name;

        private HttpExternalTest(IHttpWebClientFactory webClientFactory) : base(webClientFactory) { }

        public static DeviceDiagnosticTest Create(IHttpWebClientFactory webClientFactory)
        {
            return new HttpExternalTest(webClientFactory);
        }

        /// <summary>
        /// When Address is missing or empty the case is NotTested and no request is made.
        /// </summary>
        public async override Task<IEnumerable<DeviceDiagnosticTestResult>> ExecuteAsync(DeviceDiagnosticTestRequest request)
        {
            var result = new DeviceDiagnosticTestResult
            {
                Name = TestName,
                Description = TestDescription,
                Retries = request.Retries,
                Timeout = request.Timeout,
                InputParameters = request.Parameters
            };

            string address;
            // TryGetValue leaves address null when the key is absent, and the empty check below
            // catches that as well.
            request.Parameters.TryGetValue(AddressParameter, out address);

            if (string.IsNullOrEmpty(address))
            {
                result.Results.Add(Name, new CaseResult
                {
                    Name = TestName,
                    Result = NotTestedResult,
                    Error = NoAddressError,
                    Details = NoAddressDetails
                });
            }
            else
            {
                string responseString;
                request.Parameters.TryGetValue(ExpectedResponseParameter, out responseString);

                if (!string.IsNullOrEmpty(responseString))
                {
                    HttpStatusCode response;
                    // Parsing ignores case and also accepts numbers, so 'notfound' and '404' both
                    // give NotFound. An unparsable value such as 'missing' falls back to a plain
                    // GET after a warning.
                    if (System.Enum.TryParse(responseString, true, out response))
                    {
                        result.Results.Add(Name, await TestExternalConnection(address, response));
                    }
                    else
                    {
                        Tracer.WarningMsg("Unable to parse ExpectedResponse=" + (responseString ?? "null") + " to a HttpStatusCode");
                        result.Results.Add(Name, await RunHttpRequest(address, "GET", false));
                    }
                }
                else
                {
                    result.Results.Add(Name, await RunHttpRequest(address, "GET", false));
                }
            }
            return new List<DeviceDiagnosticTestResult>() { result };
        }

        /// <summary>
        /// Makes a GET with no credentials and passes only when the status equals expectedResponse
        /// exactly. Unlike RunHttpRequest, a 404 passes if 404 is expected, and a 200 fails if
        /// something else is expected. If the request throws, SubmitRequestAsync has already filled
        /// Error and Details and the case stays failed.
        /// </summary>
        protected async Task<CaseResult> TestExternalConnection(string address, HttpStatusCode expectedResponse)
        {

            var caseResult = new CaseResult
            {
                Name = TestName,
                Elapsed = 0,
                Error = None,
                Result = FailedResult
            };

            var stopWatch = new Stopwatch();
            stopWatch.Start();

            var response = await SubmitRequestAsync(caseResult, address, "GET", null, null, null, null);
            if (response != null)
            {
                if (response.StatusCode == expectedResponse)
                {
                    caseResult.Result = PassedResult;
                    // The success format has only two placeholders, so only the expected code and
                    // name appear, e.g. Received expected response of '200: OK'.
                    caseResult.Details = string.Format(ExpectedResponseDetailsFormat,
                        ((int) expectedResponse).ToString(),
                        expectedResponse.ToString(),
                        ((int) response.StatusCode).ToString(),
                        response.StatusCode.ToString());
                }
                else
                {
                    caseResult.Error = UnexpectedResponseError;
                    // For example, expecting 200 OK and getting 404 gives: Expected response to be
                    // '200: OK', but received '404: NotFound' instead.
                    caseResult.Details = string.Format(UnexpectedResponseDetailsFormat,
                        ((int)expectedResponse).ToString(),
                        expectedResponse.ToString(),
                        ((int) response.StatusCode).ToString(),
                        response.StatusCode.ToString());
                }
            }

            // Elapsed includes the network request itself.
            stopWatch.Stop();
            caseResult.Elapsed = stopWatch.ElapsedMilliseconds;

            return caseResult;
        }
    }   
}

#pragma warning restore 1570,1591
