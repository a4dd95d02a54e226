using System;
using System.Collections.Generic;
using System.Net;
using System.Net.Http;
using System.Web.Http;
using System.Web.Http.Filters;
using IXVEVO.Ralvidor.Common.Diagnostic;
using IXVEVO.Ralvidor.Common.Utility;

namespace IXVEVO.Ralvidor.Connector.Base.Web
{
    /// <summary>
    ///   Maps exceptions thrown by an action method to HTTP status codes.
    /// </summary>
    [AttributeUsage(System.AttributeTargets.Method)]
    public sealed class StatusCodeExceptionFilter : ExceptionFilterAttribute
    {

        private static readonly ITracer Tracer = InstrumentationFactory.CreateTracer(typeof(StatusCodeExceptionFilter));
        /// <summary>
        /// Keys are matched by exact exception type, not by inheritance, so each ArgumentException
        /// subclass needs its own entry. Unmapped types become 500.
        /// </summary>
        private readonly IDictionary<Type, HttpStatusCode> map = new Dictionary<Type, HttpStatusCode>();
        /// <summary>
        /// For POST requests this map is checked first, and its entries take precedence over map.
        /// </summary>
        private readonly IDictionary<Type, HttpStatusCode> postMap = new Dictionary<Type, HttpStatusCode>();
        public StatusCodeExceptionFilter()
        {
            MapType<UnauthorizedAccessException>(HttpStatusCode.Forbidden);
            MapType<ArgumentException>(HttpStatusCode.BadRequest);
            MapType<ArgumentNullException>(HttpStatusCode.BadRequest);
            MapType<ArgumentOutOfRangeException>(HttpStatusCode.BadRequest);
            MapType<FormatException>(HttpStatusCode.BadRequest);
            MapPostType<ArgumentException>(HttpStatusCode.BadRequest);
        }

        public override void OnException(HttpActionExecutedContext actionExecutedContext)
        {
            Guard.ArgumentNotNull(actionExecutedContext, nameof(actionExecutedContext));

            Exception exception = actionExecutedContext.Exception;
            HttpResponseException httpException = exception as HttpResponseException;
            HttpRequestMessage request = actionExecutedContext.Request;
            HttpStatusCode status = HttpStatusCode.InternalServerError;

            // Only a WebException whose message is exactly "Unable to connect" becomes 410 Gone.
            // This case returns before the warning is logged.
            if ((exception is WebException) && (exception.Message.Equals("Unable to connect")))
            {
                actionExecutedContext.Response = new HttpResponseMessage(HttpStatusCode.Gone);
                base.OnException(actionExecutedContext);
                return;
            }

            if (HttpMethod.Post == actionExecutedContext.Request.Method && postMap.ContainsKey(exception.GetType()))
            {
                status = postMap[exception.GetType()];
            }
            else if (map.ContainsKey(exception.GetType()))
            {
                status = map[exception.GetType()];
            }
            else if (httpException != null)
            {
                // An HttpResponseException keeps its status code, but its body is dropped because
                // a new response is built below.
                status = httpException.Response.StatusCode;
            }

            Tracer.WarningMsg("Exception in Web API, method={0}, uri={1}. Remapped to status code={2}", exception, request.Method, request.RequestUri, status);

            actionExecutedContext.Response = new HttpResponseMessage(status) { RequestMessage = actionExecutedContext.Request };
            base.OnException(actionExecutedContext);
        }

        private void MapType<T>(HttpStatusCode statusCode)
        {
            map.Add(typeof(T), statusCode);
        }

        private void MapPostType<T>(HttpStatusCode statusCode)
        {
            postMap.Add(typeof(T), statusCode);
        }

    }
}
