using System;
using System.Collections.Generic;
using System.Web.Http;
using System.Web.Http.Dependencies;
using IXVEVO.Ralvidor.Common.DependencyInjection;
using IXVEVO.Ralvidor.Common.Utility;

namespace IXVEVO.Ralvidor.Connector.Base.Web
{
    /// <summary>
    /// Resolves Web API services and controllers from the dependency injection container.
    /// </summary>
    internal class DependencyResolver : IDependencyResolver
    {
        /// <summary>
        /// Contains the container for this resolver
        /// </summary>
        private readonly IContainer container;

        /// <summary>
        /// Constructs the resolver with the specified Web API container
        /// </summary>
        /// <param name="container">
        ///   The Web API container
        /// </param>
        public DependencyResolver(IContainer container)
        {
            this.container = container;
        }

        /// <summary>
        /// Gets the service from the specified type
        /// </summary>
        /// <param name="serviceType">The service type</param>
        /// <returns>The service</returns>
        public object GetService(Type serviceType)
        {
            Guard.ArgumentNotNull(serviceType, "serviceType");

            object result = null;
            // Controllers are resolved even when they are not registered, so the container has to
            // be able to build unregistered concrete types.
            if (container.IsRegistered(serviceType) || serviceType.IsSubclassOf(typeof(ApiController)))
            {
                // Returning null for any other type lets Web API fall back to its default
                // services.
                result = container.Resolve(serviceType);
            }

            return result;
        }

        /// <summary>
        /// Gets the services for the specified type.
        /// </summary>
        /// <param name="serviceType">The service type.</param>
        /// <returns>The services</returns>
        public IEnumerable<object> GetServices(Type serviceType)
        {
            IEnumerable<object> result = new object[0];
            try
            {
                // A container failure gives an empty list rather than an error, as Web API expects
                // for unknown service types.
                result = container.ResolveAll(serviceType);
            }
            catch (ContainerException)
            {
                // We will swallow the container exceptions here
            }

            return result;
        }

        /// <summary>
        /// Returns this resolver as the scope
        /// </summary>
        /// <returns>This resolver</returns>
        public IDependencyScope BeginScope()
        {
            // One shared resolver serves as every scope, so per-request scoping comes only from
            // how the container itself manages lifetimes.
            return this;
        }

        /// <summary>
        /// Dispose
        /// </summary>
        public void Dispose()
        {
        }
    }
}
