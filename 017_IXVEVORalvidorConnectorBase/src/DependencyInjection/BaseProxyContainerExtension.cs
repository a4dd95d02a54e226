/*
 * Registers the connector's services in a Unity container when the extension is initialized.
 * Initialize first maps core service interfaces and file system wrappers, then calls helpers that
 * add loggers, crypto, certificate validators, connection diagnostics, web UI, web API, work
 * handlers and the log monitor. Registrations without a lifetime manager are transient, while
 * those given a ContainerControlledLifetimeManager are shared per container. IConnectorModule,
 * IWorkHandler and IConnectionDiagnostic each get several implementations under distinct names,
 * which is what lets ResolveAll return all of them; the diagnostics list is resolved at once, the
 * work handler list only on demand.
 */
namespace IXVEVO.Ralvidor.Connector.Base.DependencyInjection
{
    using System.Collections.Generic;
    using ConnectorUpgrade;
    using Crypto;
    using FeatureEnablement;
    using IXVEVO.Ralvidor.Common.Utility;
    using IXVEVO.Ralvidor.Connector.Base.Web;
    using Microsoft.AspNet.SignalR.Hubs;
    using Unity;
    using Unity.Extension;
    using Unity.Injection;
    using Unity.Lifetime;
    using SDA;
    using Web.External;

    internal class BaseProxyContainerExtension : UnityContainerExtension
    {
        protected override void Initialize()
        {
            using (new ContainerControlledLifetimeManager())
            {
                this.Container.RegisterType<ICloudProxyData, CloudProxyData>();
            }

            // IConnector is a container singleton, and the "connector" factory resolves
            // IConnector, so that module and every IConnector consumer get the same object; the
            // same holds for DirectServicesClient, RalvidorJsonClient and FirmwareCache as
            // singletons. ConfigFile.Instance is registered as an existing object rather than
            // built by the container.
            this.Container.RegisterType<IConnectorUpgradeV2Utility, ConnectorUpgradeV2Utility>()
                .RegisterType<IFeatureEnablementManager, FeatureEnablementManager>()
                .RegisterType<IRealTimeEventUtility, RealTimeEventUtility>()
                .RegisterType<IMonitorHttpClient, MonitorHttpClient>()
                .RegisterType<IConnector, Connector>(new ContainerControlledLifetimeManager())
                .RegisterType<IConnectorHost, ConnectorHost>()
                .RegisterType<IConnectorStateQuery, ConnectorStateQuery>()
                .RegisterType<IConnectorDiagnostics, ConnectorDiagnostics>()
                .RegisterType<IJamServicesClient, JamServicesClient>()
                .RegisterType<IXmlFileLoader, XmlFileLoader>()
                .RegisterType<IDirectServicesClient, DirectServicesClient>(new ContainerControlledLifetimeManager())
                .RegisterType<IRalvidorJsonClient, RalvidorJsonClient>(new ContainerControlledLifetimeManager())
                .RegisterType<IRalvidorJsonClientConfig, RalvidorJsonClientConfig>()
                .RegisterType<IHttpWebRequestFactory, HttpWebRequestFactory>()
                .RegisterType<IValidator, ConnectorValidator>()
                .RegisterType<ILocalNetworkInfo, LocalNetworkInfo>()
                .RegisterType<IFirmwareCache, FirmwareCache>(new ContainerControlledLifetimeManager())
                .RegisterInstance<IConfigFile>(ConfigFile.Instance)
                .RegisterFactory<IConnectorModule>("connector", c => c.Resolve<IConnector>());

            // File system access goes through these wrapper interfaces; all four are transient, so
            // each resolve creates a new wrapper.
            this.Container.RegisterType<IDirectory, DirectoryWrapper>()
                .RegisterType<IFile, FileWrapper>()
                .RegisterType<IZipFile, ZipFileWrapper>()
                .RegisterType<IDirectoryInfoFactory, DirectoryInfoFactory>();

            this.RegisterLoggers();
            this.RegisterCrypto();
            this.RegisterValidators();

            this.RegisterDiagnostics();

            this.RegisterWebUI();
            this.RegisterExternalWebApi();

            // RegisterWorkTypes and RegisterCloudConfigWorkTypes both add IWorkHandler
            // registrations, each under its own name, so none replaces another.
            this.RegisterWorkTypes();

            this.RegisterCloudConfigWorkTypes();

            this.RegisterLogFileManager();
        }

        private void RegisterLoggers()
        {
            this.Container.RegisterType<ICloudProxyAuditLogger, CloudProxyAuditLogger>()
                .RegisterType<ICommunicationAuditLogger, CommunicationAuditLogger>();
        }

        private void RegisterCrypto()
        {
            this.Container.RegisterType<ICertificateStore, CertificateStoreCore>()
                .RegisterType<ICertificateChainWebRequest, CertificateChainWebRequestCore>()
                .RegisterType<ICertificateExtensions, CertificateExtensionsCore>()
                .RegisterType<ICertificateChainValidation, CertificateChainValidationCore>()
                .RegisterType<IX509ChainOperations, X509ChainOperationsCore>()
                .RegisterType<ICrlCache, CrlCache>()
                .RegisterType<IFileSignatureValidator, FileSignatureValidator>()
                .RegisterType<ISetupCertificateValidation, SetupCertificateValidation>();
        }

        private void RegisterValidators()
        {
            this.Container.RegisterType<IServerCertificateValidator, ServerCertificateValidator>()
                .RegisterType<ICertificateValidator, CertificateValidator>();
        }

        private void RegisterDiagnostics()
        {
            // The names keep both registrations; a second unnamed IConnectionDiagnostic
            // registration would replace the first instead of adding to it.
            this.Container.RegisterType<IConnectionDiagnostic, InternetConnectionDiagnostic>("InternetConnectionDiagnostic");
            this.Container.RegisterType<IConnectionDiagnostic, WebProxyDiagnostic>("WebProxyDiagnostic");

            // ResolveAll runs here, while Initialize is still executing, so the list handed to the
            // List constructor holds only the diagnostics registered above; a diagnostic
            // registered later would not appear when IEnumerable<IConnectionDiagnostic> is
            // resolved.
            this.Container.RegisterType<IEnumerable<IConnectionDiagnostic>, List<IConnectionDiagnostic>>(
                new InjectionConstructor(this.Container.ResolveAll<IConnectionDiagnostic>()));
        }

        private void RegisterWebUI()
        {
            // Named IConnectorModule registrations such as "webUI" sit alongside "connector",
            // "webApi", "workRequestor", "workResultResponder" and "LogMonitor"; Unity's
            // ResolveAll returns only named registrations, so each module needs its own name.
            this.Container.RegisterType<IConnectorModule, WebApp>("webUI")
                .RegisterType<IWebAppConfig, WebAppConfig>(new ContainerControlledLifetimeManager())
                .RegisterType<IWebAppShutdown, WebAppShutdown>(new ContainerControlledLifetimeManager());
        }

        private void RegisterExternalWebApi()
        {
            // IWebApiConfig, IWebApiShutdown and IWorkStreamManager are per-container singletons,
            // while MainHub and MainHubActivator are transient.
            this.Container.RegisterType<IMainHub, MainHub>()
                .RegisterType<IHubActivator, MainHubActivator>()
                .RegisterType<IConnectorModule, WebApi>("webApi")
                .RegisterType<IWebApiConfig, WebApiConfig>(new ContainerControlledLifetimeManager())
                .RegisterType<IWebApiShutdown, WebApiShutdown>(new ContainerControlledLifetimeManager())
                .RegisterType<IWorkStreamManager, WorkStreamManager>(new ContainerControlledLifetimeManager());
        }

        private void RegisterWorkTypes()
        {
            this.Container.RegisterType<IConnectorModule, WorkRequestor>("workRequestor")
                .RegisterType<IWorkRequestorConfig, WorkRequestorConfig>();

            // Unlike the diagnostics list, this factory calls ResolveAll only when
            // IEnumerable<IWorkHandler> is resolved, so handlers registered after this line,
            // including those from the helpers below and from RegisterCloudConfigWorkTypes, are
            // included.
            this.Container.RegisterFactory<IEnumerable<IWorkHandler>>(c => c.ResolveAll<IWorkHandler>());

            // The "workResultResponder" module resolves the singleton IWorkResultResponder, so it
            // shares one instance with any direct consumer of that interface.
            this.Container.RegisterType<IWorkResultResponderConfig, WorkResultResponderConfig>()
                .RegisterType<IWorkResultResponder, WorkResultResponder>(new ContainerControlledLifetimeManager())
                .RegisterFactory<IConnectorModule>("workResultResponder", c => c.Resolve<IWorkResultResponder>());

            this.RegisterConnectorWorkTypes();
            this.RegisterGetSettingsWorkTypes();
            this.RegisterRetrieveLogFileWorkTypes();
            this.RegisterCheckDnsWorkType();
        }

        private void RegisterConnectorWorkTypes()
        {
            // When OSPlatform.IsDocker() returns true, the upgrade and restart handlers are never
            // registered, so the resolved IWorkHandler list does not contain them.
            if (!OSPlatform.IsDocker())
            {
                this.Container.RegisterType<IWorkHandler, ConnectorUpgradeV2WorkHandler>("ConnectorUpgradeV2");
                this.Container.RegisterType<IWorkHandler, ConnectorRestart.ConnectorRestartWorkHandler>("ConnectorRestart");
            }
        }

        private void RegisterGetSettingsWorkTypes()
        {
            this.Container.RegisterType<GetSettings.ISettingsSynchronizer, GetSettings.SettingsSynchronizer>()
                .RegisterType<IWorkHandler, GetSettings.GetSettingsWorkHandler>("Settings");
        }

        private void RegisterRetrieveLogFileWorkTypes()
        {
            this.Container.RegisterType<IWorkHandler, RetrieveLogFiles.RetrieveLogFilesWorkHandler>("RetrieveLogFiles");
        }

        private void RegisterCheckDnsWorkType()
        {
            this.Container.RegisterType<IDomainNameResolution, DomainNameResolution>()
                .RegisterType<IWorkHandler, CheckDns.CheckDnsWorkHandler>("CheckDns");
        }

        private void RegisterCloudConfigWorkTypes()
        {
            this.Container.RegisterType<IWorkHandler, ConnectorConfig.RetrieveSettingsWorkHandler>("RetrieveConnectorSettings")
                .RegisterType<IWorkHandler, ConnectorConfig.UpdateSettingsWorkHandler>("UpdateConnectorSettings");
        }

        private void RegisterLogFileManager()
        {
            this.Container.RegisterType<IDateTimeProvider, DateTimeProvider>()
                .RegisterType<IConnectorModule, LogMonitor>("LogMonitor");
        }
    }
}
