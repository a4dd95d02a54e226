using System.Security.Principal;
using System.Threading;
using System.Web.Http.Controllers;
using System.Web.Http.Filters;
using IXVEVO.Ralvidor.Common.Utility;

namespace IXVEVO.Ralvidor.Connector.Base.Web
{
    /// <summary>
    /// Attribute class used as a marker for anonymous access to controllers and methods,
    /// and allows for flexibility with regards to future authorization requirements.
    /// </summary>
    public abstract class AllowAccessFilterAttribute : AuthorizationFilterAttribute
    {
        /// <summary>
        /// Gets the principal.
        /// </summary>
        /// <param name="actionContext">The action context.</param>
        /// <returns>An <see cref="IPrincipal"/> containing the current <see cref="Thread"/> <see cref="IPrincipal"/></returns>
        protected static IPrincipal GetPrincipal(HttpActionContext actionContext)
        {
            // The action context is only checked for null; the principal always comes from the
            // current thread, not from the request.
            Guard.ArgumentNotNull(actionContext, "actionContext");
            return Thread.CurrentPrincipal;
        }
    }
}
