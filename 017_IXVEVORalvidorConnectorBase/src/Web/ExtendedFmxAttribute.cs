using System;
using System.Net;
using System.Net.Http;
using System.Web.Http.Controllers;
using IXVEVO.Ralvidor.Common.Utility;
using IXVEVO.Ralvidor.Connector.Base;

namespace IXVEVO.Ralvidor.Connector.Base.Web
{
    /// <summary>
    /// Authorization attribute for Extended FMX. This essentially calls the
    /// function that is defined in the <see cref="CustomerSettingAccess"/> property to check whether
    /// the Extended FMX feature is turned on for the current customer or not.
    /// </summary>
    [AttributeUsage(AttributeTargets.Method)]
    public sealed class ExtendedFMXAttribute : AllowAccessFilterAttribute
    {
        /// <summary>
        /// Gets or sets the customer setting access function.
        /// </summary>
        /// <value>
        /// The customer setting access.
        /// </value>
        public static Func<bool> CustomerSettingAccess { get; set; }

        /// <summary>
        /// Checks authorization by calling the <see cref="CustomerSettingAccess"/> function
        /// </summary>
        /// <param name="actionContext">The action context.</param>
        public override void OnAuthorization(HttpActionContext actionContext)
        {
            Guard.ArgumentNotNull(actionContext, "actionContext");

            HttpRequestMessage request = actionContext.Request;
            // The flag defaults to false, so both a missing request and an unset
            // CustomerSettingAccess deny access.
            bool? extendedFmxOn = false;
            if (request != null)
            {
                if (CustomerSettingAccess != null)
                {
                    extendedFmxOn = CustomerSettingAccess();
                }
            }

            if (extendedFmxOn == false)
            {
                // Setting Response stops the action from running and returns 401 at once.
                actionContext.Response = new HttpResponseMessage(HttpStatusCode.Unauthorized);
                actionContext.Response.RequestMessage = request;
            }

            // The base call still runs after a denial and does not clear the 401 response.
            base.OnAuthorization(actionContext);
        }
    }
}
