/*
 * Provides the HTTP request path shared by the diagnostic tests. RunHttpRequest times a GET or
 * POST and turns the response into a CaseResult. It relies on SubmitRequestAsync to send the
 * request through a fresh web client and to turn any thrown exception into an error on the same
 * case. The type parameter only selects the tracer category, so each derived test logs under its
 * own type.
 */
namespace IXVEVO.Ralvidor.Connector.Ext.Diagnostics.Http
{
    //The following disables to non-coding style violations. The doc comments are not intended to be externally published
    #pragma warning disable 1570,1591 

    using DeviceComm;
    using System;
    using System.Diagnostics;
    using System.Net;
    using System.Net.Http;
    using System.Text;
    using System.Threading.Tasks;
    using Common.Diagnostic;
    using Persist;

    /// <summary>
    /// A base class for building device diagnostic tests for EAP.
    /// </summary>
    /// <typeparam name="T">Any class that inherits from this one</typeparam>
    public abstract class HttpTest<T> : BaseHttpTest
    {
        private readonly IHttpWebClientFactory clientFactory;

        /// <summary>
        /// Created once per instance at construction, named after T rather than the runtime type.
        /// </summary>
        private readonly ITracer _Tracer = Common.Diagnostic.InstrumentationFactory.CreateTracer(typeof(T));
        protected ITracer Tracer => _Tracer;

        protected IHttpWebClientFactory WebClientFactory => clientFactory;

        protected HttpTest(IHttpWebClientFactory clientFactory)
        {
            this.clientFactory = clientFactory;
        }

        /// <summary>
        /// Performs the actual Http operation
        /// </summary>
        /// <param name="address">The address of the device to communicate with</param>
        /// <param name="requestType">The request type to be processed</param>
        /// <returns>the results of the operation</returns>
        protected async Task<CaseResult> RunHttpRequest(string address, string requestType, bool storeResponse)
        {
            return await RunHttpRequest(address, requestType, storeResponse, null, null);
        }

        /// <summary>
        /// The shorter overloads pass nulls for user, password, content type and body, so every
        /// call ends up in the full overload.
        /// </summary>
        protected async Task<CaseResult> RunHttpRequest(string address, string requestType, bool storeResponse, string user, string pass)
        {
            return await RunHttpRequest(address, requestType, storeResponse, user, pass, (string)null, (string)null);
        }

        /// <summary>
        /// The case starts as failed and becomes passed only for a 2xx status. Every case is named
        /// HttpGet, whichever method is used.
        /// </summary>
        protected async Task<CaseResult> RunHttpRequest(string address, string requestType, bool storeResponse, string user, string pass, string contentType, string body)
        {
            var caseResult = new CaseResult
            {
                Name = HttpGetCaseName,
                Elapsed = 0,
                Error = None,
                Result = FailedResult
            };

            var stopWatch = new Stopwatch();
            stopWatch.Start();

            // 'post' in any case becomes POST; anything else, including an empty string, becomes
            // GET, so SubmitRequestAsync can compare exactly.
            requestType = requestType.ToUpperInvariant() == "POST" ? "POST" : "GET";

            var response = await SubmitRequestAsync(caseResult, address, requestType, user, pass, contentType, body);

            if (response != null)
            {
                if (response.IsSuccessStatusCode)
                {
                    if (storeResponse)
                    {
                        if (response.Content != null)
                        {
                            var content = await response.Content.ReadAsStringAsync();
                            // The body is stored Base64-encoded from its UTF-8 bytes, e.g. 'ok'
                            // becomes 'b2s='.
                            caseResult.Value = Convert.ToBase64String(Encoding.UTF8.GetBytes(content));
                        }
                        else
                        {
                            caseResult.Value = EmptyContentValue;
                        }
                    }
                    caseResult.Result = PassedResult;
                }
                else
                {
                    // The enum name of the status, e.g. NotFound for 404; a code not defined in
                    // HttpStatusCode gives null.
                    caseResult.Error = Enum.GetName(typeof(HttpStatusCode), response.StatusCode);
                }

                // Details are written for success and failure alike, e.g. GET request against
                // '<address>' responded with '404: NotFound'.
                caseResult.Details = string.Format(
                    DetailsFormat,
                    requestType,
                    address,
                    ((int) response.StatusCode).ToString(),
                    response.StatusCode.ToString());
            }

            stopWatch.Stop();
            caseResult.Elapsed = stopWatch.ElapsedMilliseconds;

            return caseResult;
        }


        /// <summary>
        /// When sending throws, it first sets Error and Details on caseResult and then returns
        /// null, so callers test for null and leave the failure as recorded. A WebException is
        /// reported by its status name and message. Any other exception is reported as
        /// UnhandledError, using the innermost exception's type and message together with the outer
        /// type.
        /// </summary>
        protected async Task<HttpResponseMessage> SubmitRequestAsync(CaseResult caseResult, string address, string requestType, string user, string pass, string contentType, string body)
        {
            HttpResponseMessage response = null;
            try
            {
                var webClient = WebClientFactory.Create();
                if (requestType == "POST")
                    response = await webClient.PostAsync(address, user, pass, contentType, body);
                else
                    response = await webClient.GetAsync(address, user, pass);
            }
            catch (WebException ex)
            {
                caseResult.Error = Enum.GetName(typeof(WebExceptionStatus), ex.Status);
                caseResult.Details = ex.Message;
                Tracer.ErrorMsg(string.Format("{0} request against {1} threw a WebException: {2}, {3}={4}", requestType, address, ex.Message, Access.MainAccessType, Access.MainAccess));
            }
            catch (Exception ex)
            {
                caseResult.Error = UnhandledError;
                Exception baseEx = ex.GetBaseException();
                // For example, an HttpRequestException wrapping a SocketException gives: Caught
                // exception SocketException (HttpRequestException) with message: followed by the
                // socket message.
                caseResult.Details = string.Format(UnhandledErrorFormat, baseEx.GetType().Name, ex.GetType().Name, baseEx.Message);
                Tracer.ErrorMsg(string.Format("{0} request against {1} threw an Exception: {2}, {3}={4}", requestType, address, ex.Message, Access.MainAccessType, Access.MainAccess));
            }
            return response;
        }
    }
}

#pragma warning restore 1570,1591
