using IXVEVO.Ralvidor.Common.Diagnostic;
using IXVEVO.Ralvidor.Common.Utility;
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;
using System.Web.Http.Filters;

namespace IXVEVO.Ralvidor.Connector.Base.Web
{
    /// <summary>
    /// Logs every non-success response at warning level together with its body. Successful
    /// responses pass through untouched.
    /// </summary>
    internal sealed class TraceFailureFilter : ActionFilterAttribute
    {
        #region Fields

        private static readonly ITracer Tracer = InstrumentationFactory.CreateTracer("WebAPI", typeof(TraceFailureFilter));

        #endregion

        #region Methods

        public override async Task OnActionExecutedAsync(HttpActionExecutedContext actionExecutedContext, CancellationToken cancellationToken)
        {
            Guard.ArgumentNotNull(actionExecutedContext, "actionExecutedContext");

            HttpResponseMessage response = actionExecutedContext.Response;
            if (response != null)
            {
                if (!response.IsSuccessStatusCode)
                {
                    System.Net.HttpStatusCode statusCode = response.StatusCode;
                    // The literal "null" separates a missing body from an empty one in the log.
                    string content = response.Content != null ? await response.Content.ReadAsStringAsync() : "null"; // for debugging

                    Tracer.WarningMsg("Responding with statusCode={0} {1}, content={2}", null, (int)statusCode, statusCode, content);
                }
            }

            // The base is called after logging, so the filter chain still continues for failed
            // responses.
            await base.OnActionExecutedAsync(actionExecutedContext, cancellationToken);
        }

        #endregion
    }
}
