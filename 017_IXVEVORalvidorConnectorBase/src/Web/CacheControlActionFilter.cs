using System.Net.Http.Headers;
using System.Web.Http.Filters;
using IXVEVO.Ralvidor.Common.Utility;

namespace IXVEVO.Ralvidor.Connector.Base.Web
{
    /// <summary>
    /// An ActionFilterAttribute that sets appropriate headers in the HttpResponse to insure no caching.
    /// </summary>
    internal sealed class CacheControlActionFilter : ActionFilterAttribute
    {
        /// <summary>
        /// Occurs after the WebApi OnActionExecuted method
        /// </summary>
        /// <param name="actionExecutedContext">Provides access to the HttpActionContext.</param>
        public override void OnActionExecuted(HttpActionExecutedContext actionExecutedContext)
        {
            Guard.ArgumentNotNull(actionExecutedContext, "actionExecutedContext");

            // When the action threw, Response can be null, so the header is set only when a
            // response exists.
            var headers = actionExecutedContext.Response == null
                ? null
                : actionExecutedContext.Response.Headers;
            if (headers != null)
            {
                // This assignment replaces any Cache-Control value the action may have set.
                headers.CacheControl = new CacheControlHeaderValue
                {
                    NoCache = true
                };
            }
            
            // The base call comes after the header change, so the header is already in place for
            // anything that runs later in the pipeline.
            base.OnActionExecuted(actionExecutedContext);
        }
    }
}
