using System;
using System.Threading.Tasks;
using System.Threading;
using System.Web.Http;
using System.Linq;
using System.Collections.Generic;
using System.Web.Http.Filters;
using IXVEVO.Ralvidor.Common.Diagnostic;
using IXVEVO.Ralvidor.Common.Utility;
using System.Web.Http.Controllers;
using System.Net;
using System.Text.RegularExpressions;
using Newtonsoft.Json;

namespace IXVEVO.Ralvidor.Connector.Base.Web
{
    internal sealed class ValidateRequestHostFilter : ActionFilterAttribute
    {
        #region Fields

        private static readonly ITracer Tracer = InstrumentationFactory.CreateTracer(typeof(ValidateRequestHostFilter));

        #endregion


        #region Constructors and Finalizer

        public ValidateRequestHostFilter(IEnumerable<string> remoteHosts)
        {
            if (remoteHosts != null)
            {
                // A pattern exists only when the wildcard binding on port 12350 is registered.
                // Otherwise it stays null and only localhost is accepted.
                allowedPattern = remoteHosts.Contains("http://+:12350/") ? @"http://[\w-\.]+:12350/" : null;
            }
        }

        private readonly string allowedPattern;

        #endregion


        #region Methods

        public override async Task OnActionExecutingAsync(HttpActionContext actionContext, CancellationToken cancellationToken)
        {
            Guard.ArgumentNotNull(actionContext, "actionContext");
            
            var request = actionContext.Request;
            // A request without a Host header is rejected with 400 before any host checks run.
            if (request == null || request.Headers?.Host == null)
            {
                Tracer.WarningMsg("Missing host in the request headers");
                throw new HttpResponseException(HttpStatusCode.BadRequest);
            }

            // The localhost shortcut needs a port, so a bare "localhost" host must pass the
            // pattern instead.
            var hostToCheck = request.Headers.Host;
            //Always allow localhost
            if (!hostToCheck.StartsWith("localhost:", StringComparison.OrdinalIgnoreCase) &&
                !hostToCheck.StartsWith("127.0.0.1:"))
            {
                // otherwise the host must match the allowed pattern
                if (allowedPattern != null)
                {
                    var uri = new Uri(Uri.UriSchemeHttp + "://" + hostToCheck);

                    var match = Regex.Match(uri.AbsoluteUri, allowedPattern, RegexOptions.IgnoreCase);

                    if (!match.Success)
                    {
                        throw new HttpResponseException(HttpStatusCode.NotFound);
                    }
                }
                else
                {
                    // With no pattern, every host other than localhost is rejected with 404.
                    throw new HttpResponseException(HttpStatusCode.NotFound);
                }
            }

            await base.OnActionExecutingAsync(actionContext, cancellationToken);
        }

        #endregion
    }
}
