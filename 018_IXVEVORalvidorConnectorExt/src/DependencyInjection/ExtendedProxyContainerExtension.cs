/*
 * Configures a Unity container with every service, connector module and work handler that the
 * extended connector uses, through one Unity container extension. Initialize calls a series of
 * private and public Register methods, and each one maps interfaces to concrete classes on the
 * shared Container. Registrations with no lifetime manager give a new instance on each resolve,
 * and those with a ContainerControlledLifetimeManager give one shared instance per container. Work
 * handlers, connector modules and polling processors are registered under string names, so several
 * implementations of one interface can exist together and be picked by name or enumerated with
 * ResolveAll.
 */
using IXVEVO.Ralvidor.Common.Plugins;
using IXVEVO.Ralvidor.Connector.Base;
using IXVEVO.Ralvidor.Connector.Ext.AssessAndRemediate;
using IXVEVO.Ralvidor.Connector.Ext.Certificates;
using IXVEVO.Ralvidor.Connector.Ext.CloudConnect;
using IXVEVO.Ralvidor.Connector.Ext.Credentials;
using IXVEVO.Ralvidor.Connector.Ext.DeviceAnnouncementListener;
using IXVEVO.Ralvidor.Connector.Ext.DeviceComm;
using IXVEVO.Ralvidor.Connector.Ext.Diagnostics;
using IXVEVO.Ralvidor.Connector.Ext.Discovery;
using IXVEVO.Ralvidor.Connector.Ext.Firmware;
using IXVEVO.Ralvidor.Connector.Ext.Persist;
using IXVEVO.Ralvidor.Connector.Ext.PrintQuality;
using IXVEVO.Ralvidor.Connector.Ext.Poller;
using IXVEVO.Ralvidor.Connector.Ext.RealTimeEvents;
using IXVEVO.Ralvidor.Connector.Ext.RemoteEws;
using IXVEVO.Ralvidor.Connector.Ext.SDA;
using IXVEVO.Ralvidor.Connector.Ext.SmartUX;
using IXVEVO.Ralvidor.Connector.Ext.Unregister;
using Unity;
using Unity.Extension;
using Unity.Injection;
using Unity.Lifetime;
using System.Collections.Generic;
using IXVEVO.Ralvidor.Connector.Ext.Signaling;
using IXVEVO.Ralvidor.Common.AvatarClient;
using IXVEVO.Ralvidor.Common.Utility;
using IXVEVO.Ralvidor.Common.Utility.Limiters;
using IXVEVO.Ralvidor.Common.DependencyInjection;
using IXVEVO.Ralvidor.Common.Diagnostic;
using IXVEVO.IndependentDiscovery;

namespace IXVEVO.Ralvidor.Connector.Ext.DependencyInjection
{
    /// <summary>
    /// Extension class to register the Extended Proxy stuff
    /// </summary>
    public class ExtendedProxyContainerExtension : UnityContainerExtension
    {
        #region Protected Methods

        /// <summary>
        /// Initializes this instance.
        /// </summary>
        protected override void Initialize()
        {
            // RegisterType does not build objects, so most of these calls could run in any order.
            // Order matters in two places. When the same interface and name are registered twice,
            // the later call wins: IDeviceManager is mapped both here and in
            // RegisterDiagnosticTests. RegisterPollingWorkProcessor, reached through
            // RegisterWorkTypes, resolves instances while registering, so it can only use
            // registrations made before it runs.
            RegisterDeviceComm();  // 1st
            RegisterDiscovery();   // 2nd
            RegisterDeviceCache(); // 3rd
            RegisterCredentialStore();
            RegisterWpp();   
            RegisterWorkTypes(); //4th
            RegisterDeviceRestart();
            RegisterJamCredentials();
            RegisterCredentialsSync();
            RegisterFirmwareUpgrade();
            RegisterDeviceAnnouncement();
            RegisterSda();
            RegisterRemoteEws();
            RegisterSmartUX();
            RegisterAssessAndRemediate();
            RegisterRealTimeEventsHandler();
            RegisterDeviceChangeNotification();
            RegisterDiagnosticTests();
            RegisterUnregister();
            RegisterCloudConnect();
            RegisterPrintQuality();
        }

        /// <summary>
        /// Registers the WPP client stack. The library's tracer, auth-settings and settings-source
        /// interfaces are backed by the RemoteEws classes.
        /// </summary>
        private void RegisterWpp()
        {
            // Every type in this chain is a container-wide singleton, so the WppClient and the
            // JamServices wrapper share one settings source and one auth-settings instance.
            Container.RegisterType<IXVEVO.JamServices.Libraries.Wpp.ITracerSupport, Connector.Ext.RemoteEws.TracerSupport>(new ContainerControlledLifetimeManager())
                .RegisterType<IXVEVO.JamServices.Libraries.Wpp.IWppAuthSettings, Connector.Ext.RemoteEws.WppAuthSettings>(new ContainerControlledLifetimeManager())
                .RegisterType<IXVEVO.JamServices.Libraries.Wpp.IWppSettingsSource, Connector.Ext.RemoteEws.WppSettingsSource>(new ContainerControlledLifetimeManager())
                .RegisterType<IXVEVO.JamServices.Libraries.Wpp.IWppClient, IXVEVO.JamServices.Libraries.Wpp.WppClient>(new ContainerControlledLifetimeManager())
                .RegisterType<Connector.Ext.Wpp.IJamServicesWppClient, Connector.Ext.Wpp.JamServicesWppClient>(new ContainerControlledLifetimeManager());

        }
        /// <summary>
        /// Registers the communication helper.
        /// </summary>
        private void RegisterDeviceComm()
        {
            // No lifetime manager is given, so each resolve of these builders and utilities gets a
            // new object.
            Container.RegisterType<IMcoRequestBuilder, McoRequestBuilder>()
                .RegisterType<IEapDeviceUtility, EapDeviceUtility>()
                .RegisterType<IEapBindingManager, EapBindingManager>();

            // EapDeviceManagerWrapper is registered with a ContainerControlledLifetimeManager, so
            // all consumers of IEapDeviceManager get the same wrapper instance.
            using (var lifetimeManager = new ContainerControlledLifetimeManager())
            {
                Container.RegisterType<IEapDeviceManager, EapDeviceManagerWrapper>(lifetimeManager);
            }

            // The device limiter, rate limiter, DoNotCall and DeviceListDeviceManager are
            // singletons, so every component that resolves them shares one instance. The remaining
            // mappings in the chain are transient. DeviceMonitorModule is keyed by the name
            // "DeviceMonitor".
            Container.RegisterType<IItemLimiter<DeviceIdentifierMatcher>, DeviceLimiter>(new ContainerControlledLifetimeManager())
                .RegisterType<IItemRateLimiter<DeviceIdentifierMatcher>, DeviceRateLimiter>(new ContainerControlledLifetimeManager())
                .RegisterType<IDoNotCall, DoNotCall>(new ContainerControlledLifetimeManager())
                .RegisterType<ICommunicationHelper, CommunicationHelper>()
                .RegisterType<IDeviceTokenClient, DeviceTokenClient>()
                .RegisterType<ICredentialsHelper, CredentialsHelper>()
                .RegisterType<ICommunicationStrategyFactory, CommunicationStrategyFactory>()
                .RegisterType<IConnectorModule, DeviceMonitorModule>("DeviceMonitor")
                .RegisterType<IDeviceWorkExecutor, DeviceWorkExecutor>()
                .RegisterType<IDeviceListDeviceManager, DeviceListDeviceManager>(new ContainerControlledLifetimeManager())
                .RegisterType<ISdaHolderDs, SdaHolderDs>()
                .RegisterType<IDeviceListDeviceDS, DeviceListDeviceDS>()
                .RegisterType<IDeviceDS, DeviceDS>()
                .RegisterType<IIsvCredManager, IsvCredManager>()
                .RegisterType<IDeviceResultManager, DeviceResultManager>()
                .RegisterType<IDeviceManager, DeviceManager>()
                .RegisterType<ITranslator, Translator>();
        }

        /// <summary>
        /// RegisterRemoteEWS
        /// </summary>
        public void RegisterRemoteEws()
        {
            // RemoteEws work handler and module share the name "RemoteEws". This causes no clash,
            // because Unity keys each registration by both interface and name.
            Container.RegisterType<IRemoteEwsSerializableTypeConverter, RemoteEwsSerializableTypeConverter>()
                .RegisterType<IWorkHandler, RemoteEwsWorkHandler>("RemoteEws")
                .RegisterType<IConnectorModule, RemoteEwsModule>("RemoteEws"); // Registering the name is important when you employ the property injection
                                                                               // on the module. When you are Resolving, it does not pick the MulitpleObjects resolver
        }

        /// <summary>
        /// Method to register the Smart UX
        /// </summary>
        public void RegisterSmartUX()
        {
            // The handler is stored under the key "SmartUX". Anything that resolves IWorkHandler
            // by name must use that exact string.
            Container.RegisterType<IWorkHandler, SmartUXWorkHandler>("SmartUX");
        }

        /// <summary>
        /// Method to register PQ work
        /// </summary>
        public void RegisterPrintQuality()
        {
            // The registration key "InitiatePrintQualityOperation" is not the same as the method
            // name. Lookups must use the key exactly as written here.
            Container.RegisterType<IWorkHandler, PrintQualityWorkHandler>("InitiatePrintQualityOperation");
        }

        /// <summary>
        /// Method to register the assess and remediate
        /// </summary>
        public void RegisterAssessAndRemediate()
        {
            // Registered under the key "AssessAndRemediate".
            Container.RegisterType<IWorkHandler, AssessAndRemediateWorkHandler>("AssessAndRemediate");
        }

        /// <summary>
        /// Method to register the DeviceChangeNotification workhandler 
        /// </summary>
        public void RegisterDeviceChangeNotification()
        {
            // Registered under the key "DeviceChangeNotification".
            Container.RegisterType<IWorkHandler, DeviceChangeNotificationWorkHandler>("DeviceChangeNotification");
        }
        /// <summary>
        /// Method to register the real time event eventing workhandlers
        /// </summary>
        public void RegisterRealTimeEventsHandler()
        {
            // EventNotification is registered as a container-wide singleton, so every consumer of
            // IEventNotification shares one instance.
            using (var lifetimeManager = new ContainerControlledLifetimeManager())
            {
                Container.RegisterType<IEventNotification, EventNotification>(lifetimeManager);
            }
            // Both handlers below are named IWorkHandler registrations, each keyed by its own
            // class name.
            Container.RegisterType<IWorkHandler, RealTimeEventsWorkHandler>("RealTimeEventsWorkHandler");
            Container.RegisterType<IWorkHandler, InvalidDeviceNotificationWorkHandler>("InvalidDeviceNotificationWorkHandler");
        }

        /// <summary>
        /// Registers credential storage. Both mappings are transient, so each resolve creates a new
        /// CredentialsDS and a new CredentialStore.
        /// </summary>
        private void RegisterCredentialStore()
        {
            Container.RegisterType<ICredentialsDS, CredentialsDS>()
                .RegisterType<ICredentialStore, CredentialStore>();
        }

        /// <summary>
        /// Registers the discovery.
        /// </summary>
        private void RegisterDiscovery()
        {
            // Four named discovery work handlers and two named connector modules are added here.
            // Only DiscoveryManager is a singleton. Every other discovery service is created fresh
            // on each resolve.
            Container.RegisterType<IDiscoveryWorkExecutor, DiscoveryWorkExecutor>()
                .RegisterType<IWorkHandler, DiscoveryWorkHandler>("Discovery")
                .RegisterType<IWorkHandler, CancelDiscoveryWorkHandler>("CancelDiscovery")
                .RegisterType<IWorkHandler, HostNameDiscoveryWorkHandler>("HostNameDiscovery")
                .RegisterType<IWorkHandler, ImportDeviceResolutionWorkHandler>("ImportDeviceResolution")
                .RegisterType<IDeviceListFileFactory, DeviceListFileFactory>()
                .RegisterType<IDiscoveryFacade, DiscoveryFacade>()
                .RegisterType<IDiscoveryScheduleManager, DiscoveryScheduleManager>()
                .RegisterType<IScheduledDiscoveryDS, ScheduledDiscoveryDS>()
                .RegisterType<IDiscoveryManager, DiscoveryManager>(new ContainerControlledLifetimeManager())
                .RegisterType<IDiscoveryAddressHelper, DiscoveryAddressHelper>()
                .RegisterType<IConnectorModule, DiscoveryScheduleModule>("ScheduleDiscovery")
                .RegisterType<IConnectorModule, DiscoveryConnectorModule>("Discovery");
        }

        /// <summary>
        /// Registers the TCP-based device announcement listener module and the packet reader and
        /// listener wrapper it is given as transient types.
        /// </summary>
        private void RegisterDeviceAnnouncement()
        {
            Container.RegisterType<IConnectorModule, DeviceListenerModule>("DeviceListener")
                .RegisterType<IPacketReader, PacketReader>()
                .RegisterType<ITcpListener, TcpListenerWrapper>();
        }


        /// <summary>
        /// Registers the device cache together with the module and work handler keyed to it.
        /// </summary>
        private void RegisterDeviceCache()
        {
            // DeviceCache is a singleton. This makes it the one cache instance seen by both the
            // "deviceCacheSynchronizer" module and the "deviceCache" work handler. The lowercase
            // names are matched exactly as written.
            Container.RegisterType<IDeviceCache, DeviceCache>(new ContainerControlledLifetimeManager())
                .RegisterType<IConnectorModule, DeviceCacheSynchronizer>("deviceCacheSynchronizer")
                .RegisterType<IWorkHandler, DeviceCacheWorkHandler>("deviceCache");

        }


        /// <summary>
        /// Registers the device restart handler under the key "DeviceRestart".
        /// </summary>
        private void RegisterDeviceRestart()
        {
            Container.RegisterType<IWorkHandler, DeviceRestartWorkHandler>("DeviceRestart");
        }

        /// <summary>
        /// Method to register the JamCredentialsWorkHandler 
        /// </summary>
        private void RegisterJamCredentials()
        {
            Container.RegisterType<IWorkHandler, JamCredentialsWorkHandler>("JamCredentials");
        }

        /// <summary>
        /// The key is "CredentialSync", singular, which differs from the method name.
        /// </summary>
        private void RegisterCredentialsSync()
        {
            Container.RegisterType<IWorkHandler, CredentialsSyncWorkHandler>("CredentialSync");
        }

        /// <summary>
        /// Method to the FirmwareWorkHandler
        /// </summary>
        private void RegisterFirmwareUpgrade()
        {
            // Two firmware work handlers are registered, "FirmwareWorkHandler" and
            // "FirmwareKickPullWorkHandler", along with the transient download, platform and
            // upgrade services around them.
            Container.RegisterType<IFirmwareDownload, FirmwareDownload>()
                .RegisterType<IPlatformManager, PlatformManager>()
                .RegisterType<IWorkHandler, FirmwareWorkHandler>("FirmwareWorkHandler")
                .RegisterType<IFirmwareUpgradeUtility, FirmwareUpgradeUtility>()
                .RegisterType<IFirmwareUpgrade, PrinterFirmwareUpgrader>()
                .RegisterType<IFirmwareKickPullDownload, FirmwareKickPullDownload>()
                .RegisterType<IWorkHandler, FirmwareKickPullWorkHandler>("FirmwareKickPullWorkHandler");
        }

        /// <summary>
        /// Method to register the Sda Listener
        /// </summary>
        private void RegisterSda()
        {
            // The UDP listener and the "SdaListener" module are registered on every platform.
            Container.RegisterType<IUdpListener, UdpListener>()
                .RegisterType<IConnectorModule, SdaListenerModule>("SdaListener");

            // When OSPlatform.IsMono() returns true, "CsrResultWorkHandler" and "CheckCertificate"
            // are never registered. In that case a named resolve of either fails, and ResolveAll
            // does not return them.
            if (!OSPlatform.IsMono())//WCF is not supported in Linux
            {
                Container.RegisterType<IWorkHandler, CsrResultWorkHandler>("CsrResultWorkHandler")
                .RegisterType<IConnectorModule, CheckCertificateModule>("CheckCertificate");
            }

        }


        /// <summary>
        /// Register the Work proessors
        /// </summary>
        private void RegisterPollingWorkProcessor()
        {
            // The polling utility is transient. Each polling processor is a named
            // IPollingWorkProcessor registration, so ResolveAll can find every one of them.
            Container.RegisterType<IPollingWorkProcessorUtility, PollingWorkProcessorUtility>()
                .RegisterType<IPollingWorkProcessor, RealTimeEventingPollingWorkProcessor>("RealTimeEventingPollingWorkProcessor");

            // The processors are registered separately from the chain, each under its class name
            // as its key.
            Container.RegisterType<IPollingWorkProcessor, DevicePollingWorkProcessor>("DevicePollingWorkProcessor");
            Container.RegisterType<IPollingWorkProcessor, MVDevicePollingWorkProcessor>("MVDevicePollingWorkProcessor");
            Container.RegisterType<IPollingWorkProcessor, ARPollingWorkProcessor>("ARPollingWorkProcessor");

            //------------------------------------------------------------------------------------
            // Registering the Ienumerable of IPollingWorkProcessors
            //------------------------------------------------------------------------------------
            Container.RegisterType<IEnumerable<IPollingWorkProcessor>, List<IPollingWorkProcessor>>(new InjectionConstructor(Container.ResolveAll<IPollingWorkProcessor>()));
        }

        /// <summary>
        /// Registers the signal work handlers
        /// </summary>
        private void RegisterWorkTypes()
        {
            // RegisterPollingWorkProcessor comes last. As a result, the polling, device and
            // announcement registrations made just before it are already in place when it calls
            // ResolveAll.
            this.RegisterDeviceWorkTypes();
            this.RegisterPollingWorkTypes();
            this.RegisterDeviceAnnouncements();
            this.RegisterPollingWorkProcessor();
        }
        /// <summary>
        /// registers the polling work types
        /// </summary>
        private void RegisterPollingWorkTypes()
        {
            // PollingSettingsSynchronizer is mapped twice: as the "pollingSettingsSynchronizer"
            // module and as IPollingSettingsSynchronizer. Both mappings are transient, so the two
            // lookups return separate instances.
            Container.RegisterType<IRetryWorkMap, RetryWorkMap>()
                .RegisterType<IDevicePollingWorkManager, DevicePollingWorkManager>()
                .RegisterType<ISignalChecker, SignalChecker>()
                .RegisterType<IDevicePollerConfig, DevicePollerConfig>()
                .RegisterType<IConnectorModule, DevicePoller>("devicePoller")
                .RegisterType<IConnectorModule, DeviceListUriModule>("deviceListUri")
                .RegisterType<IConnectorModule, DeviceListResultsUriModule>("deviceListResultsUri")
                .RegisterType<IWorkHandler, PollingWorkHandler>("polling")
                .RegisterType<IConnectorModule, PollingSettingsSynchronizer>("pollingSettingsSynchronizer")
                .RegisterType<IPollingSettingsSynchronizer, PollingSettingsSynchronizer>();

            using (new ContainerControlledLifetimeManager())
            {
                // Registering the signaling module
                Container.RegisterType<IConnectorModule, SignalingConnector>("signaling");
            }

            // Registering the Signaling Diagnostic
            Container.RegisterType<IConnectionDiagnostic, SignalingDiagnostic>("signalingDiagnostic");

            // The three polling caches below are each given their own
            // ContainerControlledLifetimeManager. Each repository interface therefore resolves to
            // a single shared cache instance.
            using (var lifetimeManager = new ContainerControlledLifetimeManager())
            {
                Container.RegisterType<IPollingWorkRepository, PollingWorkCache>(lifetimeManager);
            }

            using (var lifetimeManager = new ContainerControlledLifetimeManager())
            {
                Container.RegisterType<IDevicePollingWorkRepository, DevicePollingWorkCache>(lifetimeManager);
            }

            using (var lifetimeManager = new ContainerControlledLifetimeManager())
            {
                Container.RegisterType<IDevicePollingStateRepository, DevicePollingStateCache>(lifetimeManager);
            }
        }
        /// <summary>
        /// Registers the device work types.
        /// </summary>
        private void RegisterDeviceWorkTypes()
        {
            // Device and multi-value device handlers are keyed "device" and "mvdevice". Both are
            // transient.
            Container.RegisterType<IWorkHandler, DeviceWorkHandler>("device");
            Container.RegisterType<IWorkHandler, MVDeviceWorkHandler>("mvdevice");
        }

        /// <summary>
        /// Registers the device announcements
        /// </summary>
        private void RegisterDeviceAnnouncements()
        {
            // DeviceAnnouncementUtility is registered here so that it exists before
            // RegisterPollingWorkProcessor resolves the processors.
            Container.RegisterType<IDeviceAnnouncementUtility, DeviceAnnouncementUtility>();
        }

        /// <summary>
        /// Method to register the diagnostic test handler
        /// </summary>
        private void RegisterDiagnosticTests()
        {
            // DiagnosticTestWorkHandler is mapped both as IDiagnosticTestWorkHandler and as the
            // "Diagnostics" work handler. Both mappings are transient, so the two lookups give
            // distinct objects. IDeviceManager is mapped to the same DeviceManager as in
            // RegisterDeviceComm, so the later registration leaves the effective mapping
            // unchanged.
            Container.RegisterType<IDiagnosticTestWorkExecutor, DiagnosticTestWorkExecutor>()
                .RegisterType<IDiagnosticTestWorkHandler, DiagnosticTestWorkHandler>()
                .RegisterType<IDeviceManager, DeviceManager>()
                .RegisterType<IWorkHandler, DiagnosticTestWorkHandler>("Diagnostics");
        }

        /// <summary>
        /// Register the work handler for unregistering the connector
        /// </summary>
        private void RegisterUnregister()
        {
            // The unregister handler is keyed "UnregisterConnector".
            Container.RegisterType<IWorkHandler, UnregisterConnectorWorkHandler>("UnregisterConnector");
            using (new ContainerControlledLifetimeManager())
            {
                Container.RegisterType<IUnregisterConnector, UnregisterConnector>();
            }
        }
        /// <summary>
        /// Registers the cloud connect handler under the key "CloudConnect".
        /// </summary>
        private void RegisterCloudConnect()
        {
            Container.RegisterType<IWorkHandler, CloudConnectWorkHandler>("CloudConnect");
        }
        #endregion
    }
}
