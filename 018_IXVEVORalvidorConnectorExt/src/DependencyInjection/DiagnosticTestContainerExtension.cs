namespace IXVEVO.Ralvidor.Connector.Ext.DependencyInjection
{
    using System.Collections.Generic;
    using IXVEVO.Ralvidor.Connector.Ext.Diagnostics;
    using IXVEVO.Ralvidor.Connector.Ext.Diagnostics.Dns;
    using IXVEVO.Ralvidor.Connector.Ext.Diagnostics.Http;
    using IXVEVO.Ralvidor.Connector.Ext.Diagnostics.Ping;
    using IXVEVO.Ralvidor.Connector.Ext.Diagnostics.Polling;
    using IXVEVO.Ralvidor.Connector.Ext.Diagnostics.Snmp;
    using Unity;
    using Unity.Extension;
    using Unity.Injection;

    /// <summary>
    /// Diagnostic test container extension.
    /// </summary>
    public class DiagnosticTestContainerExtension : UnityContainerExtension
    {
        /// <summary>
        /// Initialize.
        /// </summary>
        protected override void Initialize()
        {
            // DNS test factory
            this.Container.RegisterType<IDnsResolver, DnsResolver>();
            // Each factory needs its own name. ResolveAll returns only named registrations, so a
            // factory registered without a name would be left out of the list built at the end of
            // this method.
            this.Container.RegisterType<IDiagnosticTestFactory, DnsDiagnosticTestFactory>("DnsDiagnosticTestFactory");

            // HTTP/S diagnostic test factories
            this.Container.RegisterType<ISslStreamValidatorFactory, SslStreamValidatorFactory>();
            this.Container.RegisterType<IHttpWebClientFactory, HttpTestWebClientFactory>();

            // These factories must be registered above the final registration. That call runs
            // ResolveAll once, while this method runs, so any factory registered after it is never
            // in the injected list.
            this.Container.RegisterType<IDiagnosticTestFactory, HttpConnectionTestFactory>("HttpConnectionTestFactory");
            this.Container.RegisterType<IDiagnosticTestFactory, HttpGetTestFactory>("HttpGetTestFactory");
            this.Container.RegisterType<IDiagnosticTestFactory, HttpExternalTestFactory>("HttpExternalTestFactory");

            // Ping diagnostic test factory
            this.Container.RegisterType<IPing, Icmp>();
            this.Container.RegisterType<IDiagnosticTestFactory, PingTestFactory>("PingTestFactory");

            // Device polling work diagnostic test factory
            this.Container.RegisterType<IDiagnosticTestFactory, DevicePollingWorkDiagnosticTestFactory>("DevicePollingWorkDiagnosticTestFactory");

            // Snmp get device diagnostic test factory
            this.Container.RegisterType<IDiagnosticTestFactory, SnmpGetTestFactory>("SnmpGetTestFactory");

            // Device diagnostic test factory
            this.Container.RegisterType<IDeviceDiagnosticTestFactory, DeviceDiagnosticTestFactory>();
            this.Container.RegisterType<IDeviceAccessSelector, DeviceAccessSelector>();

            // This class implements GEMS9724 workflow where we try different access mode to access devices
            this.Container.RegisterType<IEnumerable<IDiagnosticTestFactory>, List<IDiagnosticTestFactory>>(new InjectionConstructor(this.Container.ResolveAll<IDiagnosticTestFactory>()));
        }
    }
}
