/*
 * Answers only for the test name "Dns" and builds that test from the resolver given at
 * construction.
 */
using System;

namespace IXVEVO.Ralvidor.Connector.Ext.Diagnostics.Dns
{
    public class DnsDiagnosticTestFactory : IDiagnosticTestFactory
    {
        IDnsResolver resolver;

        public DnsDiagnosticTestFactory(IDnsResolver dnsResolver)
        {
            this.resolver = dnsResolver;
        }

        public bool CanCreate(string name)
        {
            // Ordinal, case-sensitive comparison, so "dns" or null yields false.
            return string.Equals(name, "Dns");
        }

        public DeviceDiagnosticTest Create()
        {
            return DnsTest.Create(this.resolver);
        }
    }
}
