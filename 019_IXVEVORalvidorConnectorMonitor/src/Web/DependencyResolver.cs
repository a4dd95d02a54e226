/*
 * Adapts the dependency container to Web API's resolver interface, so controllers and their
 * dependencies come from the container, with no separate per-request scope.
 */
using System;
using System.Collections.Generic;
using System.Web.Http;
using System.Web.Http.Dependencies;
using IXVEVO.Ralvidor.Common.DependencyInjection;
using IXVEVO.Ralvidor.Common.Utility;

namespace IXVEVO.Ralvidor.Connector.Monitor.Web
{
    class DependencyResolver : IDependencyResolver
    {
        readonly IContainer container;

        public DependencyResolver(IContainer container)
        {
            this.container = container;
        }

        public object GetService(Type serviceType)
        {
            Guard.ArgumentNotNull(serviceType, "serviceType");

            object instance = null;
            // Unregistered types give null, which lets Web API fall back to its own default
            // services. ApiController subclasses are resolved even when they are not registered,
            // so controllers can be built from the container.
            if (container.IsRegistered(serviceType) || serviceType.IsSubclassOf(typeof(ApiController)))
            {
                instance = container.Resolve(serviceType);
            }

            return instance;
        }

        public IEnumerable<object> GetServices(Type serviceType)
        {
            // A ContainerException is swallowed, and the empty array is returned in its place.
            IEnumerable<object> instances = new object[0];
            try
            {
                instances = container.ResolveAll(serviceType);
            }
            catch (ContainerException)
            {
            }

            return instances;
        }

        public IDependencyScope BeginScope()
        {
            // Returns itself, so every request shares the root container, and its Dispose does
            // nothing, so ending a request never disposes the container.
            return this;
        }

        public void Dispose()
        {
        }
    }
}
