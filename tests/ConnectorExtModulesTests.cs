using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using CloudStandIn;
using IXVEVO.IndependentDiscovery;
using IXVEVO.Ralvidor.Common.Api.Proxy;
using IXVEVO.Ralvidor.Common.Api.Proxy.Poller;
using IXVEVO.Ralvidor.Common.DependencyInjection;
using IXVEVO.Ralvidor.Common.Plugins;
using IXVEVO.Ralvidor.Common.Utility;
using IXVEVO.Ralvidor.Common.Utility.Limiters;
using IXVEVO.Ralvidor.Connector.Base;
using IXVEVO.Ralvidor.Connector.Base.DependencyInjection;
using IXVEVO.Ralvidor.Connector.Ext.Credentials;
using IXVEVO.Ralvidor.Connector.Ext.DeviceAnnouncementListener;
using IXVEVO.Ralvidor.Connector.Ext.DeviceComm;
using IXVEVO.Ralvidor.Connector.Ext.Discovery;
using IXVEVO.Ralvidor.Connector.Ext.Firmware;
using IXVEVO.Ralvidor.Connector.Ext.Persist;
using IXVEVO.Ralvidor.Connector.Ext.Poller;
using IXVEVO.Ralvidor.Connector.Ext.SDA;
using Newtonsoft.Json.Linq;
using Unity;
using Unity.Extension;
using Unity.Injection;
using Unity.Lifetime;
using Xunit;

namespace Tests
{
    /// <summary>
    /// Starts 017's base registrations plus 018's registrations for the device monitor, discovery and
    /// device cache modules, as ExtendedProxyContainerExtension writes them, through ContainerResolution as the
    /// service does, pointed at the cloud stand-in. The discovery engine (002's DiscoveryFacade) is
    /// not built, so a recording facade stands in for it.
    /// </summary>
    public sealed class ExtModulesFixture : IDisposable
    {
        private readonly ExtModulesContainer container;

        public ExtModulesFixture()
        {
            DataDirectory = Path.Combine(Path.GetTempPath(), "ext-modules-tests-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(DataDirectory);
            Environment.SetEnvironmentVariable("XDG_DATA_HOME", DataDirectory);
            IXVEVO.Ralvidor.Common.Diagnostic.InstrumentationFactory.CreateTracer(typeof(ExtModulesFixture));
            var appender = new log4net.Appender.FileAppender { File = Path.Combine(DataDirectory, "test.log"), Layout = new log4net.Layout.PatternLayout("%date %-5level %logger - %message%newline%exception") };
            appender.ActivateOptions();
            log4net.Config.BasicConfigurator.Configure(log4net.LogManager.GetRepository("IXVEVO.Ralvidor.Common.Diagnostics"), appender);

            // The device libraries find their log configuration beside the test assembly, not
            // beside its shadow copy.
            var baseDirectory = AppDomain.CurrentDomain.BaseDirectory.TrimEnd('/') + "/";
            MelteRo.EapDeviceManager.InitializeDirectories(baseDirectory, baseDirectory, Path.Combine(DataDirectory, "eap") + "/");

            StandIn = new CloudStandInServer(0);
            StandIn.Start();
            StandIn.Give("PUT", "standin/settings", new JObject
            {
                ["ConnectorId"] = "connector-ext",
                ["AskForWorkInterval"] = "1",
                ["PostWorkResultInterval"] = "1",
                ["InitialPollingSpreadInterval"] = "00:00:00",
                ["DiscoveryResultsCount"] = "10",
                ["MVDeviceOids"] = new JArray(),
                ["JamServicesUri"] = StandIn.BaseAddress
            });

            var data = new CloudProxyData(ConfigFile.Instance, new LocalNetworkInfo());
            data.RalvidorLocation = StandIn.BaseAddress;
            data.ConnectorGuid = Guid.NewGuid();
            data.AuthorizationKey = Encoding.UTF8.GetBytes("test-authorization-key");
            ConfigFile.Instance.SetConfigItem("WebUIUrls", "http://127.0.0.1:" + TestPorts.FreePort() + "/");
            ConfigFile.Instance.SetConfigItem("WebApiPort", TestPorts.FreePort().ToString());
            ConfigFile.Instance.SetConfigItem("MonitorPort", TestPorts.FreePort().ToString());
            ConfigFile.Instance.SetConfigItem("UdpPort", FreeUdpPort().ToString());

            DeviceListPath = Path.Combine(DataDirectory, "list", "devices.txt");
            ResultsDirectory = Path.Combine(DataDirectory, "results");
            ConfigFile.Instance.SetConfigItem("DeviceListUri", new Uri(DeviceListPath).AbsoluteUri);
            ConfigFile.Instance.SetConfigItem("DeviceResultsUri", new Uri(ResultsDirectory + Path.DirectorySeparatorChar).AbsoluteUri);
            ConfigFile.Instance.SetConfigItem("DeviceResultsUriInterval", "1");

            container = new ExtModulesContainer();
            Started = new ContainerResolution().ResolveContainerModules(new[] { "ext-modules-tests" }, container);
            Started.RunningTask.Wait(TimeSpan.FromSeconds(30));
        }

        public CloudStandInServer StandIn { get; }

        public IContainerResolutionData Started { get; }

        public string DataDirectory { get; }

        public string DeviceListPath { get; }

        public string ResultsDirectory { get; }

        public T Resolve<T>() => container.Resolve<T>();

        private static int FreeUdpPort()
        {
            using (var probe = new UdpClient(new IPEndPoint(IPAddress.Any, 0)))
            {
                return ((IPEndPoint)probe.Client.LocalEndPoint).Port;
            }
        }

        public JArray Requests() => (JArray)StandIn.Read("standin/requests");

        public JArray Results() => (JArray)StandIn.Read("standin/results");

        public void Dispose()
        {
            foreach (var module in Started.Modules ?? Enumerable.Empty<IConnectorModule>())
            {
                try { module.Stop(); } catch (Exception) { }
            }

            StandIn.Dispose();
        }
    }

    public sealed class ExtModulesContainer : BaseContainer
    {
        public override void AddDefaultModules()
        {
            // Applied last added first, as ExtendedContainer does: the base registrations first.
            AddModule(new ExtModulesContainerModule());
            AddModule(new BaseProxyContainerModule());
        }
    }

    public sealed class ExtModulesContainerModule : IContainerModule
    {
        public UnityContainerExtension Extension { get; } = new ExtModulesRegistrations();
    }

    /// <summary>
    /// The lines of ExtendedProxyContainerExtension these modules need, as written there;
    /// the poller's timing is shortened and the discovery engine is the recording facade.
    /// </summary>
    public sealed class ExtModulesRegistrations : UnityContainerExtension
    {
        protected override void Initialize()
        {
            Container.RegisterType<IMcoRequestBuilder, McoRequestBuilder>()
                .RegisterType<IEapDeviceUtility, EapDeviceUtility>()
                .RegisterType<IEapBindingManager, EapBindingManager>()
                .RegisterType<IEapDeviceManager, EapDeviceManagerWrapper>(new ContainerControlledLifetimeManager())
                .RegisterType<IItemLimiter<DeviceIdentifierMatcher>, DeviceLimiter>(new ContainerControlledLifetimeManager())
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

            Container.RegisterType<IDiscoveryWorkExecutor, DiscoveryWorkExecutor>()
                .RegisterType<IDeviceListFileFactory, DeviceListFileFactory>()
                .RegisterType<IDiscoveryFacade, RecordingDiscoveryFacade>(new ContainerControlledLifetimeManager())
                .RegisterType<IDiscoveryScheduleManager, DiscoveryScheduleManager>()
                .RegisterType<IScheduledDiscoveryDS, ScheduledDiscoveryDS>()
                .RegisterType<IDiscoveryManager, DiscoveryManager>(new ContainerControlledLifetimeManager())
                .RegisterType<IDiscoveryAddressHelper, DiscoveryAddressHelper>()
                .RegisterType<IConnectorModule, DiscoveryScheduleModule>("ScheduleDiscovery")
                .RegisterType<IConnectorModule, DiscoveryConnectorModule>("Discovery");

            Container.RegisterType<IDeviceCache, DeviceCache>(new ContainerControlledLifetimeManager())
                .RegisterType<IConnectorModule, DeviceCacheSynchronizer>("deviceCacheSynchronizer");

            // Registered before the processors: the eager ResolveAll below builds them now.
            Container.RegisterType<ICredentialsDS, CredentialsDS>()
                .RegisterType<ICredentialStore, CredentialStore>();

            Container.RegisterType<IXVEVO.JamServices.Libraries.Wpp.ITracerSupport, IXVEVO.Ralvidor.Connector.Ext.RemoteEws.TracerSupport>(new ContainerControlledLifetimeManager())
                .RegisterType<IXVEVO.JamServices.Libraries.Wpp.IWppAuthSettings, IXVEVO.Ralvidor.Connector.Ext.RemoteEws.WppAuthSettings>(new ContainerControlledLifetimeManager())
                .RegisterType<IXVEVO.JamServices.Libraries.Wpp.IWppSettingsSource, IXVEVO.Ralvidor.Connector.Ext.RemoteEws.WppSettingsSource>(new ContainerControlledLifetimeManager())
                .RegisterType<IXVEVO.JamServices.Libraries.Wpp.IWppClient, IXVEVO.JamServices.Libraries.Wpp.WppClient>(new ContainerControlledLifetimeManager())
                .RegisterType<IXVEVO.Ralvidor.Connector.Ext.Wpp.IJamServicesWppClient, IXVEVO.Ralvidor.Connector.Ext.Wpp.JamServicesWppClient>(new ContainerControlledLifetimeManager());

            Container.RegisterType<IFirmwareUpgradeUtility, FirmwareUpgradeUtility>();

            Container.RegisterType<IRetryWorkMap, RetryWorkMap>()
                .RegisterType<IDevicePollingWorkManager, DevicePollingWorkManager>()
                .RegisterType<IDevicePollerConfig, ShortDevicePollerConfig>()
                .RegisterType<IConnectorModule, DevicePoller>("devicePoller")
                .RegisterType<IConnectorModule, DeviceListUriModule>("deviceListUri")
                .RegisterType<IConnectorModule, DeviceListResultsUriModule>("deviceListResultsUri")
                .RegisterType<IConnectorModule, PollingSettingsSynchronizer>("pollingSettingsSynchronizer")
                .RegisterType<IPollingSettingsSynchronizer, PollingSettingsSynchronizer>()
                .RegisterType<IPollingWorkRepository, PollingWorkCache>(new ContainerControlledLifetimeManager())
                .RegisterType<IDevicePollingWorkRepository, DevicePollingWorkCache>(new ContainerControlledLifetimeManager())
                .RegisterType<IDevicePollingStateRepository, DevicePollingStateCache>(new ContainerControlledLifetimeManager())
                .RegisterType<IDeviceAnnouncementUtility, DeviceAnnouncementUtility>()
                .RegisterType<IPollingWorkProcessorUtility, PollingWorkProcessorUtility>()
                .RegisterType<IPollingWorkProcessor, DevicePollingWorkProcessor>("DevicePollingWorkProcessor");
            Container.RegisterType<IEnumerable<IPollingWorkProcessor>, List<IPollingWorkProcessor>>(new InjectionConstructor(Container.ResolveAll<IPollingWorkProcessor>()));

            Container.RegisterType<IUdpListener, UdpListener>()
                .RegisterType<IConnectorModule, SdaListenerModule>("SdaListener");
        }
    }

    /// <summary>
    /// DevicePollerConfig with the start delay and the interval shortened.
    /// </summary>
    public sealed class ShortDevicePollerConfig : IDevicePollerConfig
    {
        private readonly DevicePollerConfig config = new DevicePollerConfig();
        public TimeSpan Interval => TimeSpan.FromSeconds(1);
        public TimeSpan InitialDelay => TimeSpan.FromSeconds(1);
        public int MaximumOverdueWorkCount => config.MaximumOverdueWorkCount;
        public TimeSpan DeviceManagerTaskWaitTime => config.DeviceManagerTaskWaitTime;
        public TimeSpan BaseRequeueTime => config.BaseRequeueTime;
        public TimeSpan MaximumRequeueTime => config.MaximumRequeueTime;
        public double RequeueTimeMultiplier => config.RequeueTimeMultiplier;
    }

    /// <summary>
    /// Stands in for the discovery engine (002's DiscoveryFacade, not built): records each start
    /// and reports the discovery complete with no devices found.
    /// </summary>
    public sealed class RecordingDiscoveryFacade : IDiscoveryFacade
    {
        public static readonly List<string> Starts = new List<string>();

        public int NotificationSlice { get; set; }
        public bool RefreshConfigurationItems { get; set; }
        public bool EnablePCConnectDiscovery { get; set; }

        public void StartDiscovery(Guid discoveryId, IPRangeCollection ipCollection, DiscoveryCredentials dc, IDiscoveryObject callbackObj)
            => StartDiscovery(discoveryId, ipCollection, dc, callbackObj, null, null);

        public void StartDiscovery(Guid discoveryId, IPRangeCollection ipCollection, DiscoveryCredentials dc, IDiscoveryObject callbackObj, IDictionary<string, OidType> oidCollection, IEnumerable<string> hpSupportedDeviceModelCollection)
        {
            lock (Starts) { Starts.Add("range:" + string.Join(",", ipCollection.Select(r => r.StartIpAddress + "-" + r.EndIpAddress))); }
            callbackObj.DiscoveryComplete(discoveryId, DiscoveryResult.Succeeded, 0);
        }

        public void StartDiscovery(Guid discoveryId, string ldapTree, bool skipAd, int numberOfRouterHops, DiscoveryCredentials dc, IDiscoveryObject callbackObj)
            => StartDiscovery(discoveryId, ldapTree, skipAd, numberOfRouterHops, dc, callbackObj, null, null);

        public void StartDiscovery(Guid discoveryId, string ldapTree, bool skipAd, int numberOfRouterHops, DiscoveryCredentials dc, IDiscoveryObject callbackObj, IDictionary<string, OidType> oidCollection, IEnumerable<string> hpSupportedDeviceModelCollection)
        {
            lock (Starts) { Starts.Add("auto:hops=" + numberOfRouterHops); }
            callbackObj.DiscoveryComplete(discoveryId, DiscoveryResult.Succeeded, 0);
        }

        public void CancelDiscovery(Guid discoveryId) { }
        public void CancelAllDiscovery() { }
        public void Cleanup() { }
    }

    public class ConnectorExtModulesTests : IClassFixture<ExtModulesFixture>
    {
        private readonly ExtModulesFixture fixture;

        public ConnectorExtModulesTests(ExtModulesFixture fixture)
        {
            this.fixture = fixture;
        }

        private static bool WaitFor(Func<bool> condition, TimeSpan timeout)
        {
            var deadline = DateTime.UtcNow + timeout;
            while (DateTime.UtcNow < deadline)
            {
                if (condition()) return true;
                Thread.Sleep(250);
            }

            return condition();
        }

        [Fact]
        public void EveryModuleStarts()
        {
            var modules = fixture.Started.Modules.ToList();
            foreach (var type in new[] { typeof(DevicePoller), typeof(DeviceCacheSynchronizer), typeof(DeviceMonitorModule), typeof(DiscoveryConnectorModule), typeof(DiscoveryScheduleModule), typeof(DeviceListUriModule), typeof(DeviceListResultsUriModule), typeof(SdaListenerModule) })
            {
                var module = modules.Single(m => m.GetType() == type);
                Assert.Equal(ConnectorModuleStatus.Started, module.Status);
            }
        }

        [Fact]
        public void DeviceListFile_IsDiscoveredAndResultsFileWritten()
        {
            Directory.CreateDirectory(Path.GetDirectoryName(fixture.DeviceListPath));
            File.WriteAllText(fixture.DeviceListPath, "10.254.254.1\n10.254.254.2 # second printer\nnot-an-address\n");

            Assert.True(WaitFor(() => { lock (RecordingDiscoveryFacade.Starts) return RecordingDiscoveryFacade.Starts.Contains("range:10.254.254.1-10.254.254.1,10.254.254.2-10.254.254.2"); }, TimeSpan.FromSeconds(30)),
                "the listed addresses were not discovered: " + string.Join(" | ", RecordingDiscoveryFacade.Starts));

            var results = Path.Combine(fixture.ResultsDirectory, "JAMC_Troubleshooting.json");
            Assert.True(WaitFor(() => File.Exists(results), TimeSpan.FromSeconds(90)), "no results file");
            var written = JArray.Parse(File.ReadAllText(results));
            Assert.Equal(new[] { "10.254.254.1", "10.254.254.2" }, written.Select(r => (string)r["IPAddress"] ?? (string)r["IpAddress"]).OrderBy(a => a));
        }

        [Fact]
        public void ScheduledDiscovery_Fires()
        {
            var manager = fixture.Resolve<IDiscoveryScheduleManager>();
            var schedule = manager.CreateSchedule(new DeviceDiscoverySettings { DiscoveryType = DiscoveryType.Auto, Recurrence = DiscoveryRecurrence.Once });
            Assert.NotNull(schedule);

            Assert.True(WaitFor(() => { lock (RecordingDiscoveryFacade.Starts) return RecordingDiscoveryFacade.Starts.Any(s => s.StartsWith("auto:")); }, TimeSpan.FromSeconds(30)));
            Assert.True(WaitFor(() => manager.GetSchedules().Single(s => s.ScheduleId == schedule.ScheduleId).Info.LastRun != null, TimeSpan.FromSeconds(5)));
            Assert.Null(manager.GetSchedules().Single(s => s.ScheduleId == schedule.ScheduleId).Info.NextRun);
        }

        [Fact]
        public void PollingInstructions_LeadToAPoll()
        {
            var instruction = new PollingInstruction
            {
                PollingInstructionType = PollingInstructionType.Discovery,
                IntervalInSeconds = 3600,
                CorrelationData = new Dictionary<string, string> { ["Source"] = "test" },
                PollingData = JObject.FromObject(new { DevicePollingWorkId = 1, DeviceIds = new[] { 7777 }, ConfigItems = new[] { new { Name = "SysUpTime", Operation = "Read" } } })
            };
            fixture.Resolve<IPollingWorkRepository>().SaveAsync(new[] { instruction }, false).Wait();

            // Device 7777 is in no cache: the processor reports it missing to the cloud.
            Assert.True(WaitFor(() => fixture.Results().Any(r => (string)r["WorkType"] == "DeviceCacheMissingDeviceResponse"), TimeSpan.FromSeconds(30)),
                fixture.Results().ToString());
        }
        [Fact]
        public void UpdateDeviceCacheEvent_ReloadsTheCacheFromTheCloud()
        {
            int before = fixture.Requests().Count(r => ((string)r["Path"]).StartsWith("/ProxyAPI/DeviceCache", StringComparison.OrdinalIgnoreCase));
            fixture.Resolve<IDeviceCache>().PublishUpdateDeviceCacheEvent();

            Assert.True(WaitFor(() => fixture.Requests().Count(r => (string)r["Method"] == "GET" && ((string)r["Path"]).StartsWith("/ProxyAPI/DeviceCache", StringComparison.OrdinalIgnoreCase)) > before, TimeSpan.FromSeconds(15)));
        }

        [Fact]
        public void RebootMonitorPastItsTimeout_MarksTheDeviceLostAndReportsFailure()
        {
            var store = fixture.Resolve<IDeviceDS>();
            var serial = "SN" + Guid.NewGuid().ToString("N").Substring(0, 10);
            var device = new DSDevice
            {
                IntrinsicAttribute = new DeviceIntrinsicAttribute("Model 42", serial),
                DeviceIdentity = new DeviceIdentity { SerialNumber = serial, ModelName = "Model 42", DeviceId = 4343 },
                Addressing = new Addressing { IPAddress = "127.0.0.1" }
            };
            Assert.True(store.UpsertDevice(device));
            var correlation = new Dictionary<string, string> { ["CustomerId"] = "customer-9", ["SysUpTime"] = "360000" };
            Assert.True(store.InsertRebootMonitor(store.GetDevice("Model 42", serial).ToDeviceIdentifier(), correlation, TimeSpan.FromSeconds(30), TimeSpan.FromMilliseconds(1), WorkType.DiscoveryMonitor));

            IXVEVO.Ralvidor.Connector.Base.ConnectorContext.EventRouter.PublishEvent(new RebootDeviceMonitorEvent());

            Assert.True(WaitFor(() => store.GetDevice("Model 42", serial).IsLost, TimeSpan.FromSeconds(15)));
            Assert.Null(store.GetDevice("Model 42", serial).Reboot);
            Assert.True(WaitFor(() => fixture.Results().Any(r => (string)r["WorkType"] == "DiscoveryMonitor" && r.ToString().Contains("customer-9")), TimeSpan.FromSeconds(15)), fixture.Results().ToString());
            var result = fixture.Results().Last(r => (string)r["WorkType"] == "DiscoveryMonitor");
            Assert.Contains("RebootModeDeviceMonitorFailure", result.ToString());
            Assert.Contains("\"Failed\"", result.ToString());
        }

        [Fact]
        public void SdaPing_IsAnsweredWithTheWebApiPort()
        {
            var port = int.Parse(ConfigFile.Instance.GetConfigItem("UdpPort", null));
            using (var agent = new UdpClient(new IPEndPoint(IPAddress.Loopback, 0)))
            {
                var ping = Encoding.UTF8.GetBytes("ping");
                agent.Send(ping, ping.Length, new IPEndPoint(IPAddress.Loopback, port));
                var receive = agent.ReceiveAsync();
                Assert.True(receive.Wait(TimeSpan.FromSeconds(10)));
                Assert.Equal(ConfigFile.Instance.GetConfigItem("WebApiPort", null), Encoding.UTF8.GetString(receive.Result.Buffer));
            }
        }
    }
}
