using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using CloudStandIn;
using IXVEVO.Ralvidor.Common.Utility;
using IXVEVO.Ralvidor.Connector.Base;
using IXVEVO.Ralvidor.Connector.Base.DependencyInjection;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Org.BouncyCastle.Asn1.X509;
using Org.BouncyCastle.Crypto.Generators;
using Org.BouncyCastle.Crypto.Operators;
using Org.BouncyCastle.Math;
using Org.BouncyCastle.Security;
using Org.BouncyCastle.X509;
using Xunit;

namespace Tests
{
    /// <summary>
    /// Starts the connector's modules as the service does (017's own container and
    /// ContainerResolution), pointed at the cloud stand-in, with the work of each job queued on the
    /// stand-in before the start.
    /// </summary>
    public sealed class ConnectorFixture : IDisposable
    {
        public const string SettingsWork = "settings-work";
        public const string RetrieveSettingsWork = "retrieve-settings-work";
        public const string UpdateSettingsWork = "update-settings-work";
        public const string UpdateSettingsDescriptorWork = "update-settings-descriptor-work";
        public const string CheckDnsWork = "check-dns-work";
        public const string RetrieveLogFilesWork = "retrieve-log-files-work";
        public const string UnknownWork = "unknown-work";
        public const string RestartWork = "restart-work";
        public const string UpgradeWork = "upgrade-work";

        private readonly MinimalContainer container;
        private readonly IContainerResolutionData started;

        public ConnectorFixture()
        {
            DataDirectory = Path.Combine(Path.GetTempPath(), "connector-base-tests-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(DataDirectory);
            Environment.SetEnvironmentVariable("XDG_DATA_HOME", DataDirectory);
            IXVEVO.Ralvidor.Common.Diagnostic.InstrumentationFactory.CreateTracer(typeof(ConnectorFixture));
            var appender = new log4net.Appender.FileAppender { File = Path.Combine(DataDirectory, "test.log"), Layout = new log4net.Layout.PatternLayout("%date %-5level %logger - %message%newline%exception") };
            appender.ActivateOptions();
            log4net.Config.BasicConfigurator.Configure(log4net.LogManager.GetRepository("IXVEVO.Ralvidor.Common.Diagnostics"), appender);

            StandIn = new CloudStandInServer(0);
            StandIn.Start();
            StandIn.Give("PUT", "standin/settings", new JObject
            {
                ["ConnectorId"] = "connector-17",
                ["AskForWorkInterval"] = "1",
                ["PostWorkResultInterval"] = "1",
                ["InitialPollingSpreadInterval"] = "00:00:00",
                ["SnmpTimeout"] = "2000",
                ["SnmpRetry"] = "2",
                ["DiscoveryRouterHops"] = "1",
                ["DiscoveryResultsCount"] = "10",
                ["MVDeviceOids"] = new JArray(),
                ["JamServicesUri"] = StandIn.BaseAddress,
                ["PollingRetryReasons"] = "DeviceConnectFailed"
            });

            // The connector is registered through its own configuration (the stand-in grants no
            // registration), and points at the stand-in.
            var data = new CloudProxyData(ConfigFile.Instance, new LocalNetworkInfo());
            data.RalvidorLocation = StandIn.BaseAddress;
            data.ConnectorGuid = Guid.NewGuid();
            data.AuthorizationKey = Encoding.UTF8.GetBytes("test-authorization-key");
            WebUIAddress = "http://127.0.0.1:" + TestPorts.FreePort() + "/";
            ConfigFile.Instance.SetConfigItem("WebUIUrls", WebUIAddress);
            ConfigFile.Instance.SetConfigItem("WebApiPort", TestPorts.FreePort().ToString());
            // No monitor service listens here.
            ConfigFile.Instance.SetConfigItem("MonitorPort", TestPorts.FreePort().ToString());
            File.WriteAllText(DirectoryFinder.GetDynamicConfigDirectory("Local.txt"), string.Empty);
            File.WriteAllText(DirectoryFinder.GetDynamicTracingDirectory("IXVEVO.JAMC.Service.log"), "a line of the service log");

            QueueWork("ConnectorSettings", SettingsWork, null, new JObject { ["RequestUrl"] = "/ProxyAPI/Settings/ConnectorConfig" });
            QueueWork("GetConnectorSettings", RetrieveSettingsWork, null, new JObject { ["RequestedSettings"] = new JArray("SnmpTimeout") });
            QueueWork("UpdateConnectorSettings", UpdateSettingsWork, null, new JObject { ["Settings"] = new JObject { ["FirmwareImageCacheSizeInGB"] = "7" } });
            QueueWork("UpdateConnectorSettings", UpdateSettingsDescriptorWork, "wr.update_settings.test", new JObject { ["Settings"] = new JObject { ["ConnectorId"] = "another-id" } });
            QueueWork("CheckDns", CheckDnsWork, null, new JObject());
            QueueWork("RetrieveLogFiles", RetrieveLogFilesWork, null, new JObject
            {
                ["CustomerId"] = "customer-1",
                ["Date"] = "",
                ["Files"] = new JArray(Path.Combine("IXVEVO", "JAMC", "tracing", "IXVEVO.JAMC.Service.log"))
            });
            QueueWork("Discovery", UnknownWork, null, new JObject());
            QueueWork("ConnectorRestart", RestartWork, null, new JObject());
            QueueWork("ConnectorUpgradeV2", UpgradeWork, null, new JObject { ["Version"] = "9.9.9", ["InstallerUrl"] = "/ProxyAPI/Installers/missing.exe" });

            container = new MinimalContainer();
            started = new ContainerResolution().ResolveContainerModules(new[] { "connector-base-tests" }, container);
            started.RunningTask.Wait(TimeSpan.FromSeconds(30));

            // The connector module leaves Starting once it has synced with the cloud.
            var deadline = DateTime.UtcNow.AddSeconds(60);
            using (var client = new HttpClient())
            {
                while (DateTime.UtcNow < deadline)
                {
                    try
                    {
                        var state = JObject.Parse(client.GetStringAsync(WebUIAddress + "api/state").Result);
                        if ((string)state["status"] != "Starting" && (string)state["status"] != "Unavailable")
                        {
                            break;
                        }
                    }
                    catch (AggregateException)
                    {
                    }

                    Thread.Sleep(250);
                }
            }
        }

        public CloudStandInServer StandIn { get; }

        public string DataDirectory { get; }

        public string WebUIAddress { get; }

        /// <summary>
        /// The results the connector posted for the work of that correlation id, waiting for the
        /// first one and for any that follow it.
        /// </summary>
        public List<JObject> ResultsFor(string correlationId)
        {
            var deadline = DateTime.UtcNow.AddSeconds(90);
            while (true)
            {
                var results = StandIn.Read("standin/results").Children<JObject>()
                    .Where(r => (string)r["CorrelationData"]?["CorrelationId"] == correlationId)
                    .ToList();
                if (results.Count > 0 || DateTime.UtcNow > deadline)
                {
                    // A result posted twice arrives right after the first one.
                    Thread.Sleep(1000);
                    return StandIn.Read("standin/results").Children<JObject>()
                        .Where(r => (string)r["CorrelationData"]?["CorrelationId"] == correlationId)
                        .ToList();
                }

                Thread.Sleep(500);
            }
        }

        public List<JObject> CloudCalls(string method, string path)
        {
            return StandIn.Read("standin/requests").Children<JObject>()
                .Where(r => (string)r["Method"] == method && ((string)r["Path"]).StartsWith(path, StringComparison.OrdinalIgnoreCase))
                .ToList();
        }

        public void Dispose()
        {
            foreach (var module in started.Modules)
            {
                module.Stop();
            }

            container.Dispose();
            StandIn.Dispose();
            try
            {
                Directory.Delete(DataDirectory, true);
            }
            catch (IOException)
            {
            }
        }

        private void QueueWork(string workType, string correlationId, string descriptor, JObject request)
        {
            var correlationData = new JObject { ["CorrelationId"] = correlationId };
            if (descriptor != null)
            {
                correlationData["Descriptor"] = descriptor;
            }

            StandIn.Give("POST", "standin/work", new JObject
            {
                ["WorkType"] = workType,
                ["CorrelationData"] = correlationData,
                ["Request"] = request
            });
        }
    }

    internal static class StandInExtensions
    {
        private static readonly HttpClient Client = new HttpClient();

        public static void Give(this CloudStandInServer standIn, string method, string path, JToken body)
        {
            var request = new HttpRequestMessage(new HttpMethod(method), standIn.BaseAddress + path)
            {
                Content = new StringContent(body.ToString(), Encoding.UTF8, "application/json")
            };
            Client.SendAsync(request).Result.EnsureSuccessStatusCode();
        }

        public static JToken Read(this CloudStandInServer standIn, string path)
        {
            return JToken.Parse(Client.GetStringAsync(standIn.BaseAddress + path).Result);
        }
    }

    [CollectionDefinition("connector")]
    public class ConnectorCollection : ICollectionFixture<ConnectorFixture>
    {
    }

    [Collection("connector")]
    public class ConnectorBaseTests
    {
        private static readonly HttpClient Client = new HttpClient();
        private readonly ConnectorFixture fixture;

        public ConnectorBaseTests(ConnectorFixture fixture)
        {
            this.fixture = fixture;
        }

        private HttpResponseMessage Get(string path)
        {
            return Client.GetAsync(fixture.WebUIAddress + path).Result;
        }

        private static JToken Json(HttpResponseMessage response)
        {
            return JToken.Parse(response.Content.ReadAsStringAsync().Result);
        }

        [Fact]
        public void WebUI_answers_ping_health_and_state()
        {
            var ping = Get("ping");
            Assert.Equal(HttpStatusCode.OK, ping.StatusCode);

            var state = Get("api/state");
            Assert.Equal(HttpStatusCode.OK, state.StatusCode);
            var status = (string)Json(state)["status"];
            Assert.False(string.IsNullOrEmpty(status));

            // Health is 200 only while the connector is Running, Registered or Paused.
            var health = Get("health");
            bool healthy = status == "Running" || status == "Registered" || status == "Paused";
            Assert.Equal(healthy ? HttpStatusCode.OK : HttpStatusCode.InternalServerError, health.StatusCode);
        }

        [Fact]
        public void WebUI_posts_settings_to_the_cloud_and_reads_them_back()
        {
            var posted = Client.PostAsync(fixture.WebUIAddress + "api/settings", new StringContent(
                new JObject { ["registrationKey"] = "registration-key-17", ["notes"] = "printer room 4", ["useProxy"] = false }.ToString(), Encoding.UTF8, "application/json")).Result;
            Assert.Equal(HttpStatusCode.OK, posted.StatusCode);

            var settings = Json(Get("api/settings"));
            Assert.Equal("printer room 4", (string)settings["notes"]);
            Assert.Contains(fixture.CloudCalls("PUT", "/ProxyAPI/Proxies/CloudProxyInformation"),
                call => ((string)call["Body"]).Contains("printer room 4"));
        }

        [Fact]
        public void WebUI_runs_the_diagnostics()
        {
            var tests = Json(Get("api/diagnostics"))["tests"].Select(t => (string)t).ToList();
            Assert.Equal(new[] { "ConfigurationTest", "ConnectionTest", "RegistrationTest" }, tests);

            var configuration = Json(Get("api/diagnostics/ConfigurationTest"));
            Assert.Equal("ConfigurationTest", (string)configuration["name"]);
            Assert.False(string.IsNullOrEmpty((string)configuration["result"]));
            Assert.Equal(HttpStatusCode.NotFound, Get("api/diagnostics/NoSuchTest").StatusCode);
        }

        [Fact]
        public void WebUI_serves_its_page_and_english_strings()
        {
            var page = Get("index.html");
            Assert.Equal(HttpStatusCode.OK, page.StatusCode);
            Assert.Equal("DENY", page.Headers.GetValues("X-Frame-Options").Single());
            Assert.Contains("api/state", Get("app.js").Content.ReadAsStringAsync().Result);

            var strings = Json(Get("api/strings"));
            Assert.Equal("Connector state", (string)strings["stateTitle"]);
        }

        [Fact]
        public void WebUI_serves_the_api_document_and_its_page()
        {
            var paths = Json(Get("swagger/docs/v1"))["paths"];
            Assert.Equal("Returns the name of the service to show that it answers requests.", (string)paths["/ping"]["get"]["summary"]);
            Assert.Equal("body", (string)paths["/api/settings"]["post"]["parameters"][0]["in"]);
            Assert.Equal(HttpStatusCode.NotFound, Get("swagger/docs/v9").StatusCode);
            Assert.Contains("<td>/api/settings</td>", Get("swagger/ui/index").Content.ReadAsStringAsync().Result);
        }

        [Fact]
        public void ConnectorSettings_work_syncs_the_cloud_settings_and_posts_its_result()
        {
            var result = Assert.Single(fixture.ResultsFor(ConnectorFixture.SettingsWork));
            Assert.Equal("ConnectorSettings", (string)result["WorkType"]);
            Assert.Equal("Success", (string)result["Response"]["State"]["Result"]);
            Assert.NotEmpty(fixture.CloudCalls("PUT", "/ProxyAPI/Settings/UpdateConnectorConfig"));
        }

        [Fact]
        public void GetConnectorSettings_work_posts_the_requested_setting()
        {
            var result = Assert.Single(fixture.ResultsFor(ConnectorFixture.RetrieveSettingsWork));
            Assert.Equal("GetConnectorSettings", (string)result["WorkType"]);
            Assert.NotNull(result["Response"]["Settings"]["SnmpTimeout"]);
        }

        [Fact]
        public void UpdateConnectorSettings_work_writes_the_setting_and_posts_once()
        {
            var result = Assert.Single(fixture.ResultsFor(ConnectorFixture.UpdateSettingsWork));
            Assert.Equal("UpdateConnectorSettings", (string)result["WorkType"]);
            Assert.Equal("Success", (string)result["Response"]["State"]["Result"]);
            Assert.Equal("7", ConfigFile.Instance.GetConfigItem("FirmwareImageCacheSizeInGB", null, false));

            // A setting the cloud may not change is refused; with a descriptor the result goes to
            // the descriptor only.
            var described = Assert.Single(fixture.ResultsFor(ConnectorFixture.UpdateSettingsDescriptorWork));
            Assert.Equal("wr.update_settings.test", (string)described["Descriptor"]);
            Assert.Equal("OneOrMoreInvalidValues", (string)described["Response"]["State"]["Reason"]);
            Assert.NotEqual("another-id", ConfigFile.Instance.GetConfigItem("ConnectorId", null, false));
        }

        [Fact]
        public void CheckDns_work_posts_its_dns_result()
        {
            var result = Assert.Single(fixture.ResultsFor(ConnectorFixture.CheckDnsWork));
            Assert.Equal("CheckDns", (string)result["WorkType"]);
            Assert.NotNull(result["Response"]["DnsResultType"]);
        }

        [Fact]
        public void RetrieveLogFiles_work_uploads_the_files_and_posts_their_names()
        {
            var result = Assert.Single(fixture.ResultsFor(ConnectorFixture.RetrieveLogFilesWork));
            Assert.Equal("Success", (string)result["Response"]["State"]["Result"]);
            Assert.Contains(result["Response"]["FilesDownloaded"], f => ((string)f).EndsWith("IXVEVO.JAMC.Service.log"));

            var uploads = fixture.CloudCalls("PUT", "/ProxyAPI/UploadLogFile").Select(c => JObject.Parse((string)c["Body"])).ToList();
            var log = Assert.Single(uploads, u => ((string)u["FileName"]).EndsWith("IXVEVO.JAMC.Service.log"));
            Assert.Equal("a line of the service log", Encoding.ASCII.GetString(Convert.FromBase64String((string)log["Content"])));
        }

        [Fact]
        public void Work_of_a_type_no_handler_takes_gets_the_unknown_work_result()
        {
            var result = Assert.Single(fixture.ResultsFor(ConnectorFixture.UnknownWork));
            Assert.Equal("wr.server_log_msg.default", (string)result["Descriptor"]);
            Assert.Contains("Discovery", result["Response"].ToString());
        }

        [Fact]
        public void Restart_and_upgrade_work_report_failure_when_they_cannot_start()
        {
            var restart = Assert.Single(fixture.ResultsFor(ConnectorFixture.RestartWork));
            Assert.Equal("ConnectorRestart", (string)restart["WorkType"]);
            var upgrade = Assert.Single(fixture.ResultsFor(ConnectorFixture.UpgradeWork));
            Assert.Equal("ConnectorUpgradeV2", (string)upgrade["WorkType"]);

            // Both arrive together: restart and upgrade exclude each other, so the one that runs
            // second may find the other in hand (Busy).
            var outcomes = new[] { (string)restart["Response"]["OperationResult"], (string)upgrade["Response"]["OperationResult"] };
            Assert.All(outcomes, o => Assert.Contains(o, new[] { "Failed", "Busy" }));
            Assert.Contains("Failed", outcomes);

            // Nothing is left for the next start to report, and a new restart may be taken.
            var data = new CloudProxyData(ConfigFile.Instance, new LocalNetworkInfo());
            Assert.Null(data.RestartOperationId);
            Assert.Null(data.UpgradeTargetVersion);
            Assert.True(new ConnectorStateQuery(data).TrySetIsRestartingConnector());
        }

        [Fact]
        public void Revocation_list_is_read_without_crypt32()
        {
            var keys = new Org.BouncyCastle.Crypto.Generators.RsaKeyPairGenerator();
            keys.Init(new Org.BouncyCastle.Crypto.KeyGenerationParameters(new SecureRandom(), 1024));
            var pair = keys.GenerateKeyPair();
            var issuer = new X509Name("CN=Test CA");
            var crl = new X509V2CrlGenerator();
            crl.SetIssuerDN(issuer);
            crl.SetThisUpdate(DateTime.UtcNow);
            crl.SetNextUpdate(DateTime.UtcNow.AddDays(1));
            crl.AddCrlEntry(new BigInteger("00C1A2", 16), DateTime.UtcNow, CrlReason.KeyCompromise);
            crl.AddExtension(X509Extensions.FreshestCrl, false, new CrlDistPoint(new[]
            {
                new DistributionPoint(new DistributionPointName(new GeneralNames(
                    new GeneralName(GeneralName.UniformResourceIdentifier, "http://127.0.0.1/delta.crl"))), null, null)
            }));
            var encoded = crl.Generate(new Asn1SignatureFactory("SHA256WithRSA", pair.Private)).GetEncoded();

            var list = new X509CertificateRevocationList(encoded);

            Assert.Equal("00C1A2", Assert.Single(list.RevocationEntries).SerialNumber);
            Assert.True(list.HasDeltaCertificateRevocationList);
            Assert.Equal(new Uri("http://127.0.0.1/delta.crl"), list.DeltaCertificateRevocationListUri);
            Assert.Throws<System.ComponentModel.Win32Exception>(() => new X509CertificateRevocationList(new byte[] { 1, 2, 3 }));
        }

        [Fact]
        public void External_api_started_on_a_port_in_use_ends_its_task_faulted()
        {
            // The fixture's external API already listens on WebApiPort.
            var api = new IXVEVO.Ralvidor.Connector.Base.Web.External.WebApi(new IXVEVO.Ralvidor.Connector.Base.Web.External.WebApiConfig(new CloudProxyData(ConfigFile.Instance, new LocalNetworkInfo())), null);
            try
            {
                Assert.ThrowsAny<Exception>(() => api.StartAsync().Wait(TimeSpan.FromSeconds(10)));
            }
            finally
            {
                api.Stop();
            }
        }

        [Fact]
        public void Base_and_delta_revocation_lists_of_one_host_are_each_downloaded()
        {
            var keys = new RsaKeyPairGenerator();
            keys.Init(new Org.BouncyCastle.Crypto.KeyGenerationParameters(new SecureRandom(), 1024));
            var pair = keys.GenerateKeyPair();
            Func<string, byte[]> list = serial =>
            {
                var crl = new X509V2CrlGenerator();
                crl.SetIssuerDN(new X509Name("CN=Test CA"));
                crl.SetThisUpdate(DateTime.UtcNow);
                crl.SetNextUpdate(DateTime.UtcNow.AddDays(1));
                crl.AddCrlEntry(new BigInteger(serial, 16), DateTime.UtcNow, CrlReason.KeyCompromise);
                return crl.Generate(new Asn1SignatureFactory("SHA256WithRSA", pair.Private)).GetEncoded();
            };
            var lists = new Dictionary<string, byte[]> { ["/base.crl"] = list("0A01"), ["/delta.crl"] = list("0B02") };

            string address = "http://127.0.0.1:" + TestPorts.FreePort() + "/";
            using (var listener = new HttpListener())
            {
                listener.Prefixes.Add(address);
                listener.Start();
                Task.Run(() =>
                {
                    while (listener.IsListening)
                    {
                        var context = listener.GetContext();
                        var body = lists[context.Request.Url.AbsolutePath];
                        context.Response.OutputStream.Write(body, 0, body.Length);
                        context.Response.Close();
                    }
                });

                var reader = new CrlReader(new IXVEVO.Ralvidor.Connector.Base.Crypto.CrlCache(new CloudProxyData(ConfigFile.Instance, new LocalNetworkInfo())));
                Assert.Equal("0A01", Assert.Single(reader.Read(new Uri(address + "base.crl")).RevocationEntries).SerialNumber);
                Assert.Equal("0B02", Assert.Single(reader.Read(new Uri(address + "delta.crl")).RevocationEntries).SerialNumber);
            }
        }

        private class CrlReader : CertificateValidator
        {
            public CrlReader(IXVEVO.Ralvidor.Connector.Base.Crypto.ICrlCache cache) : base(null, new HttpWebRequestFactory(), cache)
            {
            }

            public X509CertificateRevocationList Read(Uri address)
            {
                return GetCrlFromUri(address, null, null);
            }
        }
    }
}
