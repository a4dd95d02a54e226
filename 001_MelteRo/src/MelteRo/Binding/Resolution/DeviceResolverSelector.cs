/*
 * Chooses a resolver for a device access by asking each factory in list order and creating a
 * resolver from the first that accepts. A null access or no accepting factory yields a
 * NullDeviceResolver instead of null.
 */
using System.Collections.Generic;
using System.Linq;

namespace MelteRo.Binding.Resolution
{
    internal class DeviceResolverSelector : IDeviceResolverSelector
    {
        private readonly IReadOnlyList<IDeviceResolverFactory> factories;

        public DeviceResolverSelector(IReadOnlyList<IDeviceResolverFactory> resolverFactories)
        {
            // A null list is treated as empty, so every access then falls back to
            // NullDeviceResolver.
            this.factories = resolverFactories ?? new List<IDeviceResolverFactory>();
        }

        public IDeviceResolver SelectDeviceResolver(DeviceAccess access)
        {
            // Checked before any factory runs because SnmpDeviceResolverFactory.CanResolve reads
            // access.Address without a null check.
            if (access == null)
            {
                return new NullDeviceResolver();
            }

            // First match wins, so list order sets priority between factories whose tests overlap.
            var factory = factories.FirstOrDefault(f => f.CanResolve(access));

            if (factory != null)
            {
                return factory.Create();
            }

            IDeviceResolver resolver = new NullDeviceResolver();

            return resolver;
        }
    }
}
