using IXVEVO.Ralvidor.Common.Diagnostic;
using IXVEVO.Ralvidor.Common.Utility;
using System.Collections.Generic;
using System.Web.Http.Controllers;
using System.Web.Http.Dispatcher;
using System.Web.Http.Routing;

namespace IXVEVO.Ralvidor.Connector.Base.Web.External
{
    /// <summary>
    /// The TypedDirectRouteProvider implements a custom DefaultDirectRouteProvider. This allows a fine grain control of the direct route discovery for api controllers.
    /// </summary>
    /// <typeparam name="TBaseController"></typeparam>
    public class TypedDirectRouteProvider<TBaseController> : DefaultDirectRouteProvider where TBaseController : IHttpController
    {
        #region Methods

        /// <summary>
        /// Gets the discovered direct routes for a given controller. First, validates that the controller is of the correct type. If not, return an empty list of route entries. Otherwise calls base
        /// to get the direct routes.
        /// </summary>
        /// <param name="controllerDescriptor"> <see cref="HttpControllerDescriptor"/>. </param>
        /// <param name="actionDescriptors"> <see cref="IReadOnlyList{HttpActionDescriptor}"/>. </param>
        /// <param name="constraintResolver"> <see cref="IInlineConstraintResolver"/>. </param>
        /// <returns> A collection of route entries <see cref="IReadOnlyList{RouteEntry}"/> </returns>
        public override IReadOnlyList<RouteEntry> GetDirectRoutes(HttpControllerDescriptor controllerDescriptor, IReadOnlyList<HttpActionDescriptor> actionDescriptors, IInlineConstraintResolver constraintResolver)
        {
            // Attribute routing calls this once for each controller it discovers. Rejecting a
            // controller here is what keeps its [Route] attributes out of the route table.
            Guard.ArgumentNotNull(controllerDescriptor, "controllerDescriptor");

            // IsAssignableFrom is true for TBaseController itself and for every type derived from
            // it.
            if (typeof(TBaseController).IsAssignableFrom(controllerDescriptor.ControllerType))
            {
                IReadOnlyList<RouteEntry> routeEntries = base.GetDirectRoutes(controllerDescriptor, actionDescriptors, constraintResolver);
                return routeEntries;
            }
            else
            {
                // An empty array rather than null, so the caller can enumerate the result without
                // a check. Such controllers get no attribute routes even when their actions carry
                // [Route].
                return new RouteEntry[0];
            }
        }
        #endregion
    }
}
