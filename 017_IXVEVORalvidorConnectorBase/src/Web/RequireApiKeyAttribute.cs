using System;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Web.Http.Controllers;

using IXVEVO.Ralvidor.Common.Utility;

namespace IXVEVO.Ralvidor.Connector.Base.Web
{
    /// <summary>
    /// Used to specify an action method that can be accessed with api key
    /// </summary>
    [AttributeUsage(System.AttributeTargets.Method)]
    public sealed class RequireApiKeyAttribute : AllowAccessFilterAttribute
    {
        /// <summary>
        /// Holds the HeaderName to look for the ApiKey
        /// </summary>
        public const string HeaderName = "X-API-KEY";

        /// <summary>
        /// This is shared by every use of the attribute. While it is unset, every request is
        /// rejected with 401.
        /// </summary>
        public static Func<string, bool> ValidateApiKey { get; set; }

        public override void OnAuthorization(HttpActionContext actionContext)
        {
            Guard.ArgumentNotNull(actionContext, nameof(actionContext));

            var actionContextRequest = actionContext.Request;
            var isAuthorized = false;

            if (null != actionContextRequest)
            {

                var headers = actionContextRequest.Headers;
                if (headers != null && headers.Contains(HeaderName))
                {
                    // When the header repeats, only its first value is checked.
                    var apiKey = headers.GetValues(HeaderName).FirstOrDefault();
                    if (ValidateApiKey != null)
                    {
                        isAuthorized = ValidateApiKey(apiKey);
                    }
                }
            }

            // A missing request, a missing header or a failed check all end in 401, which keeps
            // the action from running.
            if (!isAuthorized)
            {
                actionContext.Response = new HttpResponseMessage(HttpStatusCode.Unauthorized);
                actionContext.Response.RequestMessage = actionContextRequest;
            }
            base.OnAuthorization(actionContext);
        }

    }
}
