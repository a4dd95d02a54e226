// Stand-in for SignalR's DefaultDependencyResolver: factories registered by service type.
using System;
using System.Collections.Concurrent;

namespace Microsoft.AspNet.SignalR
{
    public class DefaultDependencyResolver
    {
        private readonly ConcurrentDictionary<Type, Func<object>> factories = new ConcurrentDictionary<Type, Func<object>>();

        public void Register(Type serviceType, Func<object> activator)
        {
            factories[serviceType] = activator;
        }

        /// <summary>A new object from the registered factory, or null when none is registered.</summary>
        public object GetService(Type serviceType)
        {
            return factories.TryGetValue(serviceType, out var factory) ? factory() : null;
        }
    }
}
