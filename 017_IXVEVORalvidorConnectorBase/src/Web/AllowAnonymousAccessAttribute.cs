using System.Net.Http;
using IXVEVO.Ralvidor.Connector.Base;
using IXVEVO.Ralvidor.Common.Utility;
using System.Web.Http.Controllers;

namespace IXVEVO.Ralvidor.Connector.Base.Web
{
    /// <summary>
    /// Attribute class used as a marker for anonymous access to controllers and methods,
    /// and allows for flexibility with regards to future authorization requirements.
    /// This attribute has no members and implements methods that do nothing, but due
    /// to its usage and purpose it should not be removed as it or an associated class type
    /// implementing <see cref="AllowAccessFilterAttribute"/> base class.
    /// Access to APIs can still be controlled with <see cref="RequireApiKey"/>.
    /// </summary>
    [System.AttributeUsage(System.AttributeTargets.Method)]
    public sealed class AllowAnonymousAccessAttribute : AllowAccessFilterAttribute
    {
        /// <summary>
        /// This authorization <see cref="System.Web.Http.Filters.AuthorizationFilterAttribute"/>  method does nothing except to
        /// allow a <see cref="HttpRequestMessage"/> access to MVC/WebAPI controllers and methods.
        /// </summary>
        /// <param name="actionContext">The action context.</param>
        public override void OnAuthorization(HttpActionContext actionContext)
        {
            // Nothing is set on actionContext.Response, so the request always proceeds past this
            // filter.
            Guard.ArgumentNotNull(actionContext, "actionContext");
            // The base implementation adds no restriction, so this attribute marks an action as
            // anonymous without blocking anything.
            base.OnAuthorization(actionContext);
        }
    }
}
