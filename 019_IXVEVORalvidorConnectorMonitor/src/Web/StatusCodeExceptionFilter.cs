using IXVEVO.Ralvidor.Common.Diagnostic;
using IXVEVO.Ralvidor.Common.Utility;
using System;
using System.Collections.Generic;
using System.Net;
using System.Net.Http;
using System.Web.Http;
using System.Web.Http.Filters;

namespace IXVEVO.Ralvidor.Connector.Monitor.Web
{
    /// <summary>
    /// Maps exception types to HTTP status codes by exact type, so a subclass is matched only when
    /// listed itself. Anything unmapped becomes 500 unless it is an HttpResponseException.
    /// </summary>
    [AttributeUsage(AttributeTargets.Method)]
    public sealed class StatusCodeExceptionFilter : ExceptionFilterAttribute
    {
        private static readonly ITracer Tracer = InstrumentationFactory.CreateTracer(typeof(StatusCodeExceptionFilter));
        private readonly IDictionary<Type, HttpStatusCode> map = new Dictionary<Type, HttpStatusCode>();
        private readonly IDictionary<Type, HttpStatusCode> postMap = new Dictionary<Type, HttpStatusCode>();

        public StatusCodeExceptionFilter()
        {
            // ArgumentNullException and ArgumentOutOfRangeException are listed separately because
            // the lookup does not follow inheritance from ArgumentException.
            MapType<ArgumentException>(HttpStatusCode.BadRequest);
            MapType<ArgumentNullException>(HttpStatusCode.BadRequest);
            MapType<ArgumentOutOfRangeException>(HttpStatusCode.BadRequest);
            MapType<FormatException>(HttpStatusCode.BadRequest);
            MapPostType<ArgumentException>(HttpStatusCode.BadRequest);
        }

        public override void OnException(HttpActionExecutedContext actionExecutedContext)
        {
            Guard.ArgumentNotNull(actionExecutedContext, nameof(actionExecutedContext));
            var exception = actionExecutedContext.Exception;

            HttpResponseException existingException = exception as HttpResponseException;
            var request = actionExecutedContext.Request;
            var statusCode = HttpStatusCode.InternalServerError;

            // Check first for the special, POST case
            if (HttpMethod.Post == actionExecutedContext.Request.Method && postMap.ContainsKey(exception.GetType()))
            {
                statusCode = postMap[exception.GetType()];
            }
            else if (map.ContainsKey(exception.GetType()))
            {
                statusCode = map[exception.GetType()];
            }
            else if (existingException != null)
            {
                // An HttpResponseException keeps its own status code, but only when its type is
                // not in either map.
                statusCode = existingException.Response.StatusCode;
            }

            Tracer.WarningMsg("source=StatusCodeExceptionFilter, request=OnException, message=Exception in Web API, method={0}, uri={1}. Remapped to status code={2}", exception, request.Method, request.RequestUri, statusCode);
            actionExecutedContext.Response = actionExecutedContext.Request.CreateResponse(statusCode, actionExecutedContext.Request);
            base.OnException(actionExecutedContext);
        }

        /// <summary>
        /// Dictionary.Add throws on a duplicate type, so each type can be mapped only once per map.
        /// </summary>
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
