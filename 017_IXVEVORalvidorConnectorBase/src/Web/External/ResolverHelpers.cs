using System.Net.Http;
using System.Web.Http;
using IXVEVO.Ralvidor.Common.Diagnostic;
using IXVEVO.Ralvidor.Common.Utility;
using System;
using System.Web.Http.Controllers;
using System.Web.Http.Dispatcher;

namespace IXVEVO.Ralvidor.Connector.Base.Web.External
{
    /// <summary>
    /// This internal class contains helpers related to the TypedControllerResolver and TypedDirectRouteProvider.
    /// </summary>
    public static class ResolverHelpers
    {
        /// <summary>
        /// A fresh configuration for each call, restricted to controllers of type T.
        /// </summary>
        internal static HttpConfiguration CreateTypedConfiguration<T>() where T : IHttpController
        {
            HttpConfiguration config = new HttpConfiguration();

            // The resolver limits which controllers can be dispatched, and the provider limits
            // which attribute routes get registered.
            config.Services.Replace(typeof(IHttpControllerTypeResolver), new TypedHttpControllerTypeResolver<T>());
            config.MapHttpAttributeRoutes(new TypedDirectRouteProvider<T>());

            return config;
        }
    }
}
