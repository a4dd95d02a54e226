using System;
using System.Collections.ObjectModel;
using System.Net;
using System.Net.Http;
using System.Net.Http.Formatting;
using System.Web.Http.Controllers;
using System.Web.Http.Filters;
using IXVEVO.Ralvidor.Common.Diagnostic;
using IXVEVO.Ralvidor.Common.Utility;

namespace IXVEVO.Ralvidor.Connector.Base.Web
{
    /// <summary>
    /// Requires the action to have an authorization attribute describing access.
    /// </summary>
    internal sealed class RequireAllowAccessAttributeFilter : AuthorizationFilterAttribute
    {
        private static readonly ITracer Tracer = InstrumentationFactory.CreateTracer(typeof(RequireAllowAccessAttributeFilter));

        public override void OnAuthorization(HttpActionContext actionContext)
        {
            Guard.ArgumentNotNull(actionContext, "actionContext");

            // Every action must carry some AllowAccessFilterAttribute, such as
            // RequireApiKeyAttribute. Without one the request gets 500 and the action does not
            // run.
            Collection<AllowAccessFilterAttribute> attributes = actionContext.ActionDescriptor.GetCustomAttributes<AllowAccessFilterAttribute>();
            if (attributes.Count < 1)
            {
                Tracer.ErrorMsg("Controller action ({0}.{1}) must have an attribute describing access.", null,
                    actionContext.ActionDescriptor.ControllerDescriptor.ControllerName,
                    actionContext.ActionDescriptor.ActionName);

                // Setting Response stops the pipeline. The JSON body holds only the fixed message;
                // the controller and action names go to the log.
                actionContext.Response = new HttpResponseMessage(HttpStatusCode.InternalServerError);
                actionContext.Response.RequestMessage = actionContext.Request;
                actionContext.Response.Content = new ObjectContent<string>("Controller action must have an attribute describing access.", new JsonMediaTypeFormatter());
            }

            base.OnAuthorization(actionContext);
        }
    }
}
