using IXVEVO.Ralvidor.Common.Api.Proxy;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Web.Http;

namespace IXVEVO.Ralvidor.Connector.Base.Web
{
    /// <summary>
    ///   Controller to provide access to cloud service connection tests.
    /// </summary>
    [RoutePrefix("api/diagnostics")]
    public class DiagnosticsController : BaseInternalController
    {
        /// <summary>
        ///   The connection proxy instance.
        /// </summary>
        private readonly IConnector proxy;

        /// <summary>
        ///   Initializes a new instance of the <see cref="DiagnosticsController" /> class.
        /// </summary>
        /// <param name="proxy"> The proxy. </param>
        public DiagnosticsController(IConnector proxy)
        {
            this.proxy = proxy;
        }

        /// <summary>
        /// Get available tests
        /// </summary>
        [Route("")]
        [AllowAnonymousAccess]
        public DiagnosticsTests Get()
        {
            return new DiagnosticsTests();
        }

        /// <summary>
        /// Get information about the test.
        /// </summary>
        /// <param name="testName">Name of test.</param>
        /// <returns>
        /// Status of test.
        /// </returns>
        [Route("{testName}")]
        [AllowAnonymousAccess]
        public DiagnosticsResult Get(string testName)
        {
            DiagnosticsTest test;
            IList<ConnectionDiagnosisResult> results = new List<ConnectionDiagnosisResult>();
            // The match is case-insensitive. TryParse also accepts numeric strings, so "0" maps to
            // a value even if no member has that name.
            if (!System.Enum.TryParse(testName, true, out test))
            {
                throw new HttpResponseException(HttpStatusCode.NotFound);
            }

            // An enum value with no case here leaves results empty, and the result is reported as
            // Failure.
            switch (test)
            {
                case DiagnosticsTest.ConfigurationTest:
                    results = proxy.ConfigurationResults;
                    break;
                case DiagnosticsTest.ConnectionTest:
                    results = proxy.ConnectionResults;
                    break;
                case DiagnosticsTest.RegistrationTest:
                    results = proxy.RegistrationResults;
                    break;
            }

            var result = new DiagnosticsResult {Name = test.ToString()};

            // Only the first result is reported. A null or empty list counts as Failure with no
            // Action.
            var firstResult = results != null && results.Count >= 1 ? results.FirstOrDefault() : null;
            if (null != firstResult)
            {
                result.Result = firstResult.State.ToString();
                // An Unknown error gives no suggested action, so Action stays null.
                result.Action = firstResult.Error != ConnectionDiagnosisResultError.Unknown ? firstResult.Error.ToString() : null;
            }
            else
            {
                result.Result = ConnectionDiagnosisResultState.Failure.ToString();
            }

            return result;
        }
    }
}
