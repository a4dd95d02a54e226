using System;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Text;
using System.Threading;
using CloudStandIn;
using IXVEVO.Ralvidor.Common.Api.Proxy;
using IXVEVO.Ralvidor.Common.AvatarClient;
using IXVEVO.Ralvidor.Common.Utility;
using IXVEVO.Ralvidor.Connector.Base;
using IXVEVO.Ralvidor.Connector.Ext.Poller;
using IXVEVO.Ralvidor.Connector.Ext.Signaling;
using Newtonsoft.Json.Linq;
using Unity;
using Xunit;

namespace Tests
{
    /// <summary>
    /// The connector's cloud signal loop (018 SignalingConnector, SignalChecker, SignalingDiagnostic
    /// over 009's clients), against the cloud stand-in.
    /// </summary>
    public sealed class SignalingTests : IDisposable
    {
        private static readonly HttpClient Client = new HttpClient();
        private static readonly string DataDirectory;
        private readonly CloudStandInServer standIn;
        private readonly CloudProxyData data;
        private readonly UnityContainer container = new UnityContainer();

        static SignalingTests()
        {
            DataDirectory = Path.Combine(Path.GetTempPath(), "signaling-tests-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(DataDirectory);
            Environment.SetEnvironmentVariable("XDG_DATA_HOME", DataDirectory);
        }

        public SignalingTests()
        {
            standIn = new CloudStandInServer(0);
            standIn.Start();
            File.Delete(DirectoryFinder.GetDynamicConfigDirectory(SignalingConnector.ConfigFileName));

            // A registered connector with cloud signaling on, pointed at the stand-in.
            data = new CloudProxyData(ConfigFile.Instance, new LocalNetworkInfo());
            data.RalvidorLocation = standIn.BaseAddress;
            data.ConnectorGuid = Guid.NewGuid();
            data.AuthorizationKey = Encoding.UTF8.GetBytes("test-authorization-key");
            data.SignalingId = null;
            ConfigFile.Instance.SetConfigItem("CloudSignaling", "True");

            container.RegisterInstance<ICloudProxyData>(data)
                .RegisterType<IConnectorStateQuery, ConnectorStateQuery>()
                .RegisterType<IRalvidorJsonClientConfig, RalvidorJsonClientConfig>()
                .RegisterFactory<ICommunicationAuditLogger>(c => new CommunicationAuditLogger(data))
                .RegisterType<IRalvidorJsonClient, RalvidorJsonClient>()
                .RegisterType<IDevicePollingStateRepository, DevicePollingStateCache>()
                .RegisterType<IDevicePollingWorkRepository, DevicePollingWorkCache>()
                .RegisterType<IPollingWorkRepository, PollingWorkCache>()
                .RegisterType<IPollingSettingsSynchronizer, PollingSettingsSynchronizer>();

            // As 018's ExtendedProxyContainerExtension registers them.
            container.RegisterType<ISignalChecker, SignalChecker>();
            container.RegisterType<IConnectorModule, SignalingConnector>("signaling");
            container.RegisterType<IConnectionDiagnostic, SignalingDiagnostic>("signalingDiagnostic");

            // The configuration the cloud hands out: bit 0 signals the device cache, bit 1 the
            // polling instructions; a round each second.
            Give("PUT", "standin/connectivity", new JObject
            {
                ["version"] = "1.0",
                ["descriptor"] = 7,
                ["collection_id"] = "c1",
                ["signal_interval"] = 1,
                ["services"] = new JArray("deviceCache", "pollingInstructions"),
                ["links"] = new JArray(
                    new JObject { ["rel"] = "self", ["href"] = standIn.BaseAddress + "ProxyAPI/Connectivity" },
                    new JObject { ["rel"] = "signal", ["href"] = standIn.BaseAddress + "ProxyAPI/Signal" })
            });
        }

        public void Dispose()
        {
            container.Dispose();
            standIn.Dispose();
        }

        [Fact]
        public void SignalLoop_KeepsTheConfigAndRunsTheSignaledServiceOnce()
        {
            Give("POST", "standin/signal", new JObject { ["flag"] = 1, ["bits"] = new JArray(1) });
            using (var connector = container.Resolve<IConnectorModule>("signaling"))
            {
                connector.StartAsync();

                // The signal for bit 1 makes the connector fetch its polling instructions.
                Assert.True(WaitFor(() => CountRequests("/ProxyAPI/Settings/PollingInstructions?reason=signal") == 1, 20));
                Assert.Equal(ConnectorModuleStatus.Started, connector.Status);

                // The profile named the connector's services; the configuration got is kept.
                var profile = JObject.Parse((string)Requests().First(r => (string)r["Path"] == "/ProxyAPI/Connectivity")["Body"]);
                Assert.Equal(data.ConnectorGuid.ToString("N"), (string)profile["entity_id"]);
                Assert.Contains("pollingInstructions", profile["services"].Select(s => (string)s));
                var kept = JObject.Parse(File.ReadAllText(DirectoryFinder.GetDynamicConfigDirectory(SignalingConnector.ConfigFileName)));
                Assert.Equal(7, (int)kept["descriptor"]);

                // Acknowledged, the signal is not run again in the next rounds.
                int rounds = CountRequests("/ProxyAPI/Signal");
                Assert.True(WaitFor(() => CountRequests("/ProxyAPI/Signal") >= rounds + 2, 10));
                Assert.Equal(1, CountRequests("/ProxyAPI/Settings/PollingInstructions?reason=signal"));
                connector.Stop();
            }
        }

        [Fact]
        public void SignalLoop_PostsTheProfileAgainWhenTheCloudDoesNotKnowTheKeptConfigsEntity()
        {
            // A configuration kept from before; the stand-in has not met this entity yet.
            File.WriteAllText(DirectoryFinder.GetDynamicConfigDirectory(SignalingConnector.ConfigFileName), new JObject
            {
                ["descriptor"] = 3,
                ["collection_id"] = "c0",
                ["signal_interval"] = 1,
                ["services"] = new JArray("deviceCache", "pollingInstructions"),
                ["links"] = new JArray(new JObject { ["rel"] = "signal", ["href"] = standIn.BaseAddress + "ProxyAPI/Signal" })
            }.ToString());
            Give("POST", "standin/signal", new JObject { ["flag"] = 1, ["bits"] = new JArray(1) });
            using (var connector = container.Resolve<IConnectorModule>("signaling"))
            {
                connector.StartAsync();
                Assert.True(WaitFor(() => CountRequests("/ProxyAPI/Settings/PollingInstructions?reason=signal") == 1, 20));
                var paths = Requests().Select(r => (string)r["Path"]).ToList();
                Assert.Equal("/ProxyAPI/Signal", paths.First());
                Assert.Contains("/ProxyAPI/Connectivity", paths);
                connector.Stop();
            }
        }

        [Fact]
        public void SignalingDiagnostic_PassesWhileTheSignalEndpointAnswersAndFailsWhenItCannot()
        {
            using (var connector = container.Resolve<IConnectorModule>("signaling"))
            {
                connector.StartAsync();
                Assert.True(WaitFor(() => CountRequests("/ProxyAPI/Signal") >= 1, 20));
                connector.Stop();
            }

            var diagnostic = container.Resolve<IConnectionDiagnostic>("signalingDiagnostic");
            var passed = diagnostic.RunTest();
            Assert.Equal(ConnectionDiagnosisResultState.Passed, passed.State);

            standIn.Dispose();
            var failed = diagnostic.RunTest();
            Assert.Equal(ConnectionDiagnosisResultState.Failed, failed.State);
            Assert.Equal(ConnectionDiagnosisResultError.CommunicationFailure, failed.Error);
        }

        private void Give(string method, string path, JToken body)
        {
            var request = new HttpRequestMessage(new HttpMethod(method), standIn.BaseAddress + path)
            {
                Content = new StringContent(body.ToString(), Encoding.UTF8, "application/json")
            };
            Client.SendAsync(request).Result.EnsureSuccessStatusCode();
        }

        private JArray Requests()
        {
            return JArray.Parse(Client.GetStringAsync(standIn.BaseAddress + "standin/requests").Result);
        }

        private int CountRequests(string path)
        {
            return Requests().Count(r => (string)r["Path"] == path);
        }

        private static bool WaitFor(Func<bool> condition, int seconds)
        {
            var deadline = DateTime.UtcNow.AddSeconds(seconds);
            while (DateTime.UtcNow < deadline)
            {
                if (condition())
                {
                    return true;
                }

                Thread.Sleep(200);
            }

            return condition();
        }
    }
}
