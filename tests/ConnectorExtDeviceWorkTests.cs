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
using IXVEVO.Ralvidor.Common.Api.Proxy;
using IXVEVO.Ralvidor.Common.Api.Proxy.Firmware;
using IXVEVO.Ralvidor.Common.DependencyInjection;
using IXVEVO.Ralvidor.Common.Utility;
using IXVEVO.Ralvidor.Common.Utility.Limiters;
using IXVEVO.Ralvidor.Connector.Base;
using IXVEVO.Ralvidor.Connector.Base.DependencyInjection;
using IXVEVO.Ralvidor.Connector.Base.Web;
using IXVEVO.Ralvidor.Connector.Ext.Credentials;
using IXVEVO.Ralvidor.Connector.Ext.DeviceAnnouncementListener;
using IXVEVO.Ralvidor.Connector.Ext.DeviceComm;
using IXVEVO.Ralvidor.Connector.Ext.DependencyInjection;
using IXVEVO.Ralvidor.Connector.Ext.Discovery;
using IXVEVO.Ralvidor.Connector.Ext.Firmware;
using IXVEVO.Ralvidor.Connector.Ext.Persist;
using IXVEVO.Ralvidor.Connector.Ext.RealTimeEvents;
using IXVEVO.Ralvidor.Connector.Ext.SmartUX;
using Newtonsoft.Json.Linq;
using Unity;
using Unity.Extension;
using Unity.Lifetime;
using Xunit;

namespace Tests
{
    /// <summary>
    /// The connector's modules started as the service starts them (017's ContainerResolution over 018's
    /// ExtendedContainer), pointed at the cloud stand-in, and the printer stand-in (snmpd and LEDM on 127.0.0.1) as the
    /// printer; the work of each job is queued on the cloud stand-in and its result read back from it.
    /// </summary>
    public abstract class ConnectorExtFixture : IDisposable
    {
        private readonly ExtendedContainer container;
        private readonly IContainerResolutionData started;

        protected ConnectorExtFixture(string name, string readCommunity, string writeCommunity)
        {
            DataDirectory = Path.Combine(Path.GetTempPath(), name + "-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(DataDirectory);
            Environment.SetEnvironmentVariable("XDG_DATA_HOME", DataDirectory);
            Environment.SetEnvironmentVariable("XDG_CONFIG_HOME", DataDirectory);
            IXVEVO.Ralvidor.Common.Diagnostic.InstrumentationFactory.CreateTracer(GetType());
            var appender = new log4net.Appender.FileAppender { File = Path.Combine(DataDirectory, "test.log"), Layout = new log4net.Layout.PatternLayout("%date %-5level %logger - %message%newline%exception") };
            appender.ActivateOptions();
            log4net.Config.BasicConfigurator.Configure(log4net.LogManager.GetRepository("IXVEVO.Ralvidor.Common.Diagnostics"), appender);

            Printer = new PrinterStandIn.PrinterStandIn { ReadCommunity = readCommunity, WriteCommunity = writeCommunity };
            Printer.SetResource(PrinterStandIn.Program.DeviceAnnouncementPath, PrinterStandIn.Program.DeviceAnnouncement);
            Printer.Start();
            Environment.SetEnvironmentVariable("SNMP_PORT", Printer.SnmpPort.ToString());
            Environment.SetEnvironmentVariable("HTTP_PORT", Printer.HttpPort.ToString());
            Environment.SetEnvironmentVariable("HTTPS_PORT", Printer.HttpsPort.ToString());
            TrustThePrintersCertificate();
            var settings = (System.Configuration.ApplicationSettingsBase)typeof(IXVEVO.Ralvidor.CommunicationLibrary.Snmp.Composite.CompositeSnmp).Assembly
                .GetType("IXVEVO.Ralvidor.CommunicationLibrary.Settings").GetProperty("Default").GetValue(null);
            settings["SnmpPort"] = Printer.SnmpPort;

            Cloud = new CloudStandInServer(0);
            Cloud.Start();
            Cloud.Give("PUT", "standin/settings", new JObject
            {
                ["ConnectorId"] = "connector-18",
                ["AskForWorkInterval"] = "1",
                ["PostWorkResultInterval"] = "1",
                ["InitialPollingSpreadInterval"] = "00:00:00",
                ["SnmpTimeout"] = "2000",
                ["SnmpRetry"] = "1",
                ["DiscoveryRouterHops"] = "1",
                ["DiscoveryResultsCount"] = "10",
                ["MVDeviceOids"] = new JArray(),
                ["JamServicesUri"] = Cloud.BaseAddress,
                ["PollingRetryReasons"] = "DeviceConnectFailed"
            });

            var data = new CloudProxyData(ConfigFile.Instance, new LocalNetworkInfo());
            data.RalvidorLocation = Cloud.BaseAddress;
            data.ConnectorGuid = Guid.NewGuid();
            data.AuthorizationKey = Encoding.UTF8.GetBytes("test-authorization-key");
            WebUIAddress = "http://127.0.0.1:" + TestPorts.FreePort() + "/";
            ConfigFile.Instance.SetConfigItem("WebUIUrls", WebUIAddress);
            ConfigFile.Instance.SetConfigItem("WebApiPort", TestPorts.FreePort().ToString());
            ConfigFile.Instance.SetConfigItem("MonitorPort", TestPorts.FreePort().ToString());
            ConfigFile.Instance.SetConfigItem("EnableDefaultAutoDiscovery", "False");

            QueueWork();

            container = new ExtendedContainer();
            started = new ContainerResolution().ResolveContainerModules(new[] { name }, container);
            started.RunningTask.Wait(TimeSpan.FromSeconds(30));
        }

        public PrinterStandIn.PrinterStandIn Printer { get; }

        /// <summary>
        /// Trusts the printer's self-signed certificate for the user (XDG_CONFIG_HOME: the data directory) as the README
        /// says, with cert-sync --user: the connector's device requests accept no other.
        /// </summary>
        private void TrustThePrintersCertificate()
        {
            string pem = Path.Combine(DataDirectory, "printer.pem");
            File.WriteAllText(pem, Printer.CertificatePem());
            using (var certSync = System.Diagnostics.Process.Start(new System.Diagnostics.ProcessStartInfo("cert-sync", "--quiet --user " + pem) { UseShellExecute = false }))
            {
                certSync.WaitForExit();
            }
        }

        public CloudStandInServer Cloud { get; }

        public string DataDirectory { get; }

        public string WebUIAddress { get; }

        /// <summary>
        /// Queues, before the modules start, the work the fixture's tests read the results of.
        /// </summary>
        protected virtual void QueueWork()
        {
        }

        public T Resolve<T>()
        {
            return container.Resolve<T>();
        }

        public void Queue(string correlationId, string workType, JObject request)
        {
            Cloud.Give("POST", "standin/work", new JObject
            {
                ["WorkType"] = workType,
                ["CorrelationData"] = new JObject { ["CorrelationId"] = correlationId },
                ["Request"] = request
            });
        }

        /// <summary>
        /// The first result the connector posted for the work queued under that correlation id (any, for null) that matches
        /// (work queued after a poll waits for the next one, AskForWorkInterval: a minute).
        /// </summary>
        public JObject ResultFor(string correlationId, Func<JObject, bool> match = null)
        {
            var deadline = DateTime.UtcNow.AddSeconds(180);
            while (DateTime.UtcNow < deadline)
            {
                var result = Cloud.Read("standin/results").Children<JObject>()
                    .FirstOrDefault(r => (correlationId == null || (string)r.SelectToken("CorrelationData.CorrelationId") == correlationId) && (match == null || match(r)));
                if (result != null)
                {
                    return result;
                }

                Thread.Sleep(500);
            }

            throw new TimeoutException("No result for " + correlationId);
        }

        public static JObject Device(string readCommunity, string writeCommunity)
        {
            return new JObject
            {
                ["Addressing"] = new JObject { ["IPAddress"] = "127.0.0.1" },
                ["DeviceCredentials"] = new JObject
                {
                    ["SnmpV1V2Read"] = new JObject { ["Password"] = readCommunity },
                    ["SnmpV1V2ReadWrite"] = new JObject { ["Password"] = writeCommunity }
                }
            };
        }

        /// <summary>
        /// Puts the printer in the device cache as the cloud's device list does (ChangeDeviceList), under a cloud id.
        /// </summary>
        public void CacheThePrinter(long deviceId, bool addressingVerified = false)
        {
            Resolve<IDeviceCache>().UpdateDevice(new CacheDevice
            {
                DeviceIdentity = new DeviceIdentity { DeviceId = deviceId, ModelName = Printer.Model, SerialNumber = Printer.SerialNumber },
                Addressing = new Addressing { IPAddress = "127.0.0.1", AddressingVerified = addressingVerified },
                Manufacturer = "IXVEVO",
                IsActiveDevice = true,
                DeviceCredentials = new DeviceCredentials
                {
                    SnmpV1V2Read = new SnmpV1V2Read { Password = Printer.ReadCommunity },
                    SnmpV1V2ReadWrite = new SnmpV1V2ReadWrite { Password = Printer.WriteCommunity }
                }
            });
        }

        public void Handle(WorkType workType, string correlationId, JObject request, Dictionary<string, string> correlationData = null)
        {
            correlationData = correlationData ?? new Dictionary<string, string>();
            correlationData["CorrelationId"] = correlationId;
            Resolve<IEnumerable<IWorkHandler>>().Single(h => h.WorkType == workType).HandleAsync(new Work(workType, correlationData, request), CancellationToken.None).Wait();
        }

        public void Dispose()
        {
            foreach (var module in started.Modules)
            {
                module.Stop();
            }

            container.Dispose();
            Cloud.Dispose();
            Printer.Dispose();
            Environment.SetEnvironmentVariable("SNMP_PORT", null);
            Environment.SetEnvironmentVariable("HTTP_PORT", null);
            Environment.SetEnvironmentVariable("HTTPS_PORT", null);
            try
            {
                Directory.Delete(DataDirectory, true);
            }
            catch (IOException)
            {
            }
        }
    }

    public sealed class DeviceWorkFixture : ConnectorExtFixture
    {
        public const string ReadCommunity = "fleet-ro";
        public const string WriteCommunity = "fleet-rw";
        public const string ReadWork = "read-work";
        public const string WriteWork = "write-work";
        public const string WrongCommunityWork = "wrong-community-work";
        public const string ValuelessSetWork = "valueless-set-work";
        public const string MVWork = "mv-work";
        public const string SmartUXWork = "smartux-work";

        public DeviceWorkFixture()
            : base("connector-ext-device-tests", ReadCommunity, WriteCommunity)
        {
        }

        public string Location { get; private set; }

        protected override void QueueWork()
        {
            Location = "Lab " + Guid.NewGuid().ToString("N").Substring(0, 6);
            Queue(ReadWork, "Device", new JObject
            {
                ["DeviceIdentifier"] = Device(ReadCommunity, WriteCommunity),
                ["ConfigItems"] = new JArray(
                    new JObject { ["Name"] = "DeviceName", ["Operation"] = "Get" },
                    new JObject { ["Name"] = "SerialNumber", ["Operation"] = "Get" })
            });
            Queue(WriteWork, "Device", new JObject
            {
                ["DeviceIdentifier"] = Device(ReadCommunity, WriteCommunity),
                ["ConfigItems"] = new JArray(new JObject { ["Name"] = "DeviceLocation", ["Operation"] = "Set", ["Value"] = Location })
            });
            Queue(ValuelessSetWork, "Device", new JObject
            {
                ["DeviceIdentifier"] = Device(ReadCommunity, WriteCommunity),
                ["ConfigItems"] = new JArray(
                    new JObject { ["Name"] = "DeviceLocation", ["Operation"] = "Set", ["Value"] = Location },
                    new JObject { ["Name"] = "DeviceAnnouncementEnable", ["Operation"] = "Set" })
            });
            Queue(WrongCommunityWork, "Device", new JObject
            {
                ["DeviceIdentifier"] = Device("not-the-community", "not-the-community"),
                ["ConfigItems"] = new JArray(new JObject { ["Name"] = "DeviceName", ["Operation"] = "Get" })
            });
            Queue(MVWork, "MVGetDeviceDataRequest", new JObject
            {
                ["DeviceIdentifier"] = Device(ReadCommunity, WriteCommunity),
                ["MVSnmpItems"] = new JArray(new JObject { ["Name"] = "contact", ["Oids"] = new JArray("1.3.6.1.2.1.1.4.0", "1.3.6.1.2.1.43.5.1.1.17.1") })
            });

            Queue(SmartUXWork, "SmartUX", new JObject
            {
                ["DeviceIdentifier"] = Device(ReadCommunity, WriteCommunity),
                ["ConfigItems"] = new JArray(new JObject { ["Name"] = "DeviceContact", ["Operation"] = "Get" })
            });
        }
    }

    [CollectionDefinition("connector-ext-device")]
    public class DeviceWorkCollection : ICollectionFixture<DeviceWorkFixture>
    {
    }

    [Collection("connector-ext-device")]
    public class ConnectorExtDeviceWorkTests
    {
        private readonly DeviceWorkFixture fixture;

        public ConnectorExtDeviceWorkTests(DeviceWorkFixture fixture)
        {
            this.fixture = fixture;
        }

        private static JToken Item(JObject result, string name)
        {
            return result["Response"]["ConfigItems"].Children<JObject>().Single(i => (string)i["Name"] == name);
        }

        [Fact]
        public void DeviceWork_ReadsTwoItemsAndWritesOneOnThePrinter()
        {
            var read = fixture.ResultFor(DeviceWorkFixture.ReadWork);
            var write = fixture.ResultFor(DeviceWorkFixture.WriteWork);

            Assert.Equal("Device", (string)read["WorkType"]);
            Assert.Equal("Success", (string)read["Response"]["State"]["Result"]);
            Assert.Equal(fixture.Printer.DeviceName, (string)Item(read, "DeviceName")["Value"]);
            Assert.Equal(fixture.Printer.SerialNumber, (string)Item(read, "SerialNumber")["Value"]);
            Assert.Equal("Success", (string)write["Response"]["State"]["Result"]);
            Assert.Equal("Success", (string)Item(write, "DeviceLocation")["State"]["Result"]);
            Assert.Equal(fixture.Location, SnmpGet("1.3.6.1.2.1.1.6.0"));
        }

        [Fact]
        public void DeviceWork_SetWithAnItemWithoutValue_FailsThatItemAndWritesTheOther()
        {
            var result = fixture.ResultFor(DeviceWorkFixture.ValuelessSetWork);

            Assert.Equal("Success", (string)Item(result, "DeviceLocation")["State"]["Result"]);
            Assert.Equal("Failed", (string)Item(result, "DeviceAnnouncementEnable")["State"]["Result"]);
        }

        [Fact]
        public void DeviceWork_WithAWrongCommunity_ReportsTheCredentialFailure()
        {
            var result = fixture.ResultFor(DeviceWorkFixture.WrongCommunityWork);

            Assert.Equal("Fail", (string)result["Response"]["State"]["Result"]);
            Assert.Equal("Failed", (string)result["Response"]["State"]["ResultDetails"]["SnmpV1ReadResponse"][0]);
            Assert.Null((string)Item(result, "DeviceName")["Value"]);
        }

        [Fact]
        public void MVDeviceWork_ReadsTheItemsOidsFromThePrinter()
        {
            var result = fixture.ResultFor(DeviceWorkFixture.MVWork);

            Assert.Equal("MVDeviceResponse", (string)result["WorkType"]);
            Assert.Equal("Success", (string)result["Response"]["State"]["Result"]);
            Assert.Equal(new[] { fixture.Printer.Contact, fixture.Printer.SerialNumber }, result["Response"]["State"]["ResultDetails"]["contact"].Values<string>().Select(v => Encoding.UTF8.GetString(Convert.FromBase64String(v))));
        }

        [Fact]
        public void SmartUXWork_RunsItsItemsOnThePrinter()
        {
            var result = fixture.ResultFor(DeviceWorkFixture.SmartUXWork);

            Assert.Equal("SmartUX", (string)result["WorkType"]);
            Assert.Equal("Success", (string)result["Response"]["State"]["Result"]);
            Assert.Equal(fixture.Printer.Contact, (string)Item(result, "DeviceContact")["Value"]);
        }

        [Fact]
        public void DefaultStrategy_SkipsEmptySourcesAndUsesTheCommonCredentials()
        {
            foreach (var id in new[] { DeviceWorkFixture.ReadWork, DeviceWorkFixture.WriteWork, DeviceWorkFixture.WrongCommunityWork, DeviceWorkFixture.MVWork, DeviceWorkFixture.SmartUXWork })
            {
                fixture.ResultFor(id);
            }

            var store = fixture.Resolve<ICredentialStore>();
            var settings = fixture.Resolve<ICloudProxyData>();
            store.StoreCredentials(DSDevice.DeviceDocIdLocal, new DeviceCredentials
            {
                SnmpV1V2Read = new SnmpV1V2Read { Password = DeviceWorkFixture.ReadCommunity },
                SnmpV1V2ReadWrite = new SnmpV1V2ReadWrite { Password = DeviceWorkFixture.WriteCommunity }
            }, DSCredentialsType.Local);
            settings.LegacyCommStrategy = false;
            try
            {
                var response = fixture.Resolve<IDeviceWorkExecutor>().PerformDeviceWorkAsync(new DeviceRequest
                {
                    DeviceIdentifier = new DeviceIdentifier { Addressing = new Addressing { IPAddress = "127.0.0.1" } },
                    ConfigItems = new List<ConfigItem> { new ConfigItem { Name = "DeviceName", Operation = DeviceItemOperation.Get } }
                }, CancellationToken.None).Result;

                Assert.Equal("Success", response.State.Result);
                Assert.Equal(fixture.Printer.DeviceName, response.ConfigItems.Single().Value);
                Assert.Contains("COM=Default", response.PerformanceMetrics);
            }
            finally
            {
                settings.LegacyCommStrategy = true;
                store.StoreCredentials(DSDevice.DeviceDocIdLocal, new DeviceCredentials(), DSCredentialsType.Local);
            }
        }

        [Fact]
        public void CancelDiscoveryWork_CancelsTheRunningCloudJob()
        {
            var manager = fixture.Resolve<IDiscoveryManager>();
            var localJobId = manager.Start(new Dictionary<string, string>(), new DiscoveryRequest
            {
                JobId = 77,
                Ranges = new List<DiscoveryRange> { new DiscoveryRange { StartIP = "127.0.0.1", EndIP = "127.0.0.1" } }
            }, (c, r) => { });
            var handler = fixture.Resolve<IEnumerable<IWorkHandler>>().Single(h => h.WorkType == WorkType.CancelDiscovery);
            Assert.Contains(manager.GetCloudJobs().Values, j => j.JobId == 77);

            handler.HandleAsync(new Work(WorkType.CancelDiscovery, new Dictionary<string, string> { ["CorrelationId"] = "cancel-work" }, new JObject { ["JobId"] = 77 }), CancellationToken.None).Wait();
            var result = fixture.ResultFor("cancel-work");

            Assert.NotNull(localJobId);
            Assert.DoesNotContain(manager.GetCloudJobs().Values, j => j.JobId == 77);
            Assert.Equal("CancelDiscovery", (string)result["WorkType"]);
            Assert.Equal("Done", (string)result["Response"]["Status"]);
        }

        [Fact]
        public void DeviceRestartWork_ReachesTheRestartHandlerAndPostsItsResult()
        {
            var handler = fixture.Resolve<IEnumerable<IWorkHandler>>().Single(h => h.WorkType == WorkType.DiscoveryMonitor);
            var restartDevice = DeviceWorkFixture.Device(DeviceWorkFixture.ReadCommunity, DeviceWorkFixture.WriteCommunity);
            restartDevice["DeviceIdentity"] = new JObject { ["DeviceId"] = 4242 };

            handler.HandleAsync(new Work(WorkType.DiscoveryMonitor, new Dictionary<string, string> { ["CorrelationId"] = "restart-work" }, new JObject
            {
                ["CustomerId"] = "customer-1",
                ["DeviceId"] = restartDevice
            }), CancellationToken.None).Wait();
            var result = fixture.ResultFor("restart-work");

            Assert.IsType<DeviceRestartWorkHandler>(handler);
            Assert.Equal("DiscoveryMonitor", (string)result["WorkType"]);
            Assert.Equal(4242, (long)result["Response"]["DeviceId"]["DeviceIdentity"]["DeviceId"]);
        }

        [Fact]
        public void FirmwarePush_SendsTheCachedImageToThePrintersPort()
        {
            var cache = fixture.Resolve<IFirmwareCache>();
            byte[] image = Enumerable.Range(0, 200000).Select(i => (byte)(i % 251)).ToArray();
            Assert.True(cache.RegisterImageAsync("push-test.bdl.pjl", image.Length, CancellationToken.None).Result);
            File.WriteAllBytes(cache.FileNameForImage("push-test.bdl.pjl"), image);
            var printerPort = new TcpListener(IPAddress.Loopback, 0);
            printerPort.Start();
            int port = ((IPEndPoint)printerPort.LocalEndpoint).Port;
            var received = Task.Run(() =>
            {
                using (var client = printerPort.AcceptTcpClient())
                using (var buffer = new MemoryStream())
                {
                    client.GetStream().CopyTo(buffer);
                    return buffer.ToArray();
                }
            });

            var job = new FirmwareJob(new FirmwareImageInfo { ImageFileName = "push-test.bdl.pjl" }, null, null, "127.0.0.1", AddressType.IPv4);
            bool sent = fixture.Resolve<IFirmwareUpgrade>().SendFirmwareToDeviceAsync(job, new PrinterStreamFactory("127.0.0.1", AddressType.IPv4, TimeSpan.FromSeconds(30), port)).Result;
            printerPort.Stop();

            Assert.True(sent);
            Assert.Equal(image, received.Result);
            Assert.Equal(4, job.fileBlocks);
        }

        [Fact]
        public void PrintQualityWork_SendsThePrintDataOverHttps_AndPostsTheScanArchive()
        {
            fixture.CacheThePrinter(6002);

            fixture.Handle(WorkType.InitiatePrintQualityWork, "printquality-work", new JObject
            {
                ["testRunMetadata"] = "run-1",
                ["deviceId"] = 6002,
                ["printData"] = new JObject { ["MimeType"] = "application/pdf", ["Base64Representation"] = "JVBERi0xLjQK" }
            }, new Dictionary<string, string> { ["DeviceId"] = "6002" });

            var result = fixture.ResultFor("printquality-work");

            Assert.True("Success" == (string)result["Response"]["result"], result.ToString());
            byte[] archive = Convert.FromBase64String((string)result["Response"]["printData"]["Base64Representation"]);
            Assert.Equal("run-1", (string)fixture.Printer.PrintData["testRunMetadata"]);
            Assert.Equal("application/x-tar", (string)result["Response"]["printData"]["MimeType"]);
            Assert.Equal("scan-1", Encoding.ASCII.GetString(archive, 0, 6));
            Assert.Equal("%PDF-1.4\n", Encoding.ASCII.GetString(archive, 512, 9));
        }

        [Fact]
        public void DiagnosticsWork_WithAnEmptyTestList_PostsEmptyTestList()
        {
            fixture.Handle(WorkType.DeviceDiagnostics, "diagnostics-no-tests", new JObject { ["Tests"] = new JArray() },
                new Dictionary<string, string> { ["ConnectorOperationId"] = "1", ["Descriptor"] = "wr.connector.op.diagnostics" });

            var result = fixture.ResultFor("diagnostics-no-tests");

            Assert.True("EmptyTestList" == (string)result["Response"]["OperationResult"], result.ToString());
        }

        [Fact]
        public void PrintQualityWork_WithoutADeviceId_PostsDeviceNotFound()
        {
            fixture.Handle(WorkType.InitiatePrintQualityWork, "printquality-no-device", new JObject { ["testRunMetadata"] = "run-2" });

            var result = fixture.ResultFor("printquality-no-device");

            Assert.True("DeviceNotFound" == (string)result["Response"]["result"], result.ToString());
        }

        [Fact]
        public void PrintQualityWork_ForADeviceNotStored_PostsDeviceNotFound()
        {
            fixture.Handle(WorkType.InitiatePrintQualityWork, "printquality-unknown-device", new JObject { ["testRunMetadata"] = "run-3" },
                new Dictionary<string, string> { ["DeviceId"] = "6999" });

            var result = fixture.ResultFor("printquality-unknown-device");

            Assert.True("DeviceNotFound" == (string)result["Response"]["result"], result.ToString());
        }

        [Fact]
        public void RemoteEwsWork_HandsTheVerifiedDeviceToTheRemoteEwsModule()
        {
            fixture.CacheThePrinter(6003, addressingVerified: true);

            fixture.Handle(WorkType.StartRemoteEwsSession, "rews-work", new JObject { ["DeviceId"] = 6003, ["RemoteEwsHost"] = fixture.Cloud.BaseAddress + "rews" });
            var received = fixture.ResultFor(null, r => (string)r.SelectToken("Response.Title") == "OnEvent()" && (long?)r.SelectToken("Response.DeviceId") == 6003);

            Assert.Equal("REWS1", (string)received["Response"]["ET"]);
            Assert.Equal(fixture.Printer.SerialNumber, (string)received["Response"]["SerialNumber"]);

            // The session: a request for the printer's EWS (HTTPS; the stand-in's port in the query) pushed through the
            // cloud's relay comes back answered (the fixture has Mono trust the printer's certificate).
            var connected = fixture.ResultFor(null, r => (string)r.SelectToken("Response.Title") == "PerformRemoteEwsWork()");
            Assert.Equal("Success", (string)connected["Response"]["Status"]);
            fixture.Cloud.Give("POST", "standin/rews/6003", new JObject { ["CorrelationId"] = "ews-1", ["Query"] = ":" + fixture.Printer.HttpsPort + PrinterStandIn.Program.DeviceAnnouncementPath, ["Method"] = "GET", ["Headers"] = new JObject() });
            JToken answer = null;
            for (int i = 0; i < 60 && answer == null; i++, Thread.Sleep(500))
            {
                answer = fixture.Cloud.Read("standin/rews").FirstOrDefault();
            }

            var response = JObject.Parse((string)answer["Data"]);
            Assert.Equal("ews-1", (string)response["CorrelationId"]);
            Assert.Equal(200, (int)response["StatusCode"]);
            Assert.Contains("DeviceAnnouncement", Encoding.UTF8.GetString(Convert.FromBase64String((string)response["Body"])));
        }

        /// <summary>
        /// Reads an object from the printer stand-in with Debian's snmpget.
        /// </summary>
        private string SnmpGet(string oid)
        {
            var start = new System.Diagnostics.ProcessStartInfo("snmpget", $"-v2c -c {DeviceWorkFixture.ReadCommunity} -Oqv 127.0.0.1:{fixture.Printer.SnmpPort} {oid}")
            {
                RedirectStandardOutput = true,
                UseShellExecute = false
            };
            using (var process = System.Diagnostics.Process.Start(start))
            {
                string output = process.StandardOutput.ReadToEnd();
                process.WaitForExit();
                return output.Trim().Trim('"');
            }
        }

        [Fact]
        public void RealTimeEvents_PostedToTheEventSink_ReachTheRealTimeEventsHandler()
        {
            var controller = fixture.Resolve<RealTimeEventsController>();

            var response = controller.Post(new RealTimeEvent
            {
                Token = "JAMSUBSCRIPTION:42",
                Events = new List<Event> { new Event { SequenceNumber = 1, EventCategory = "Alerts" } }
            });

            Assert.Equal(HttpStatusCode.NoContent, response.StatusCode);
        }
    }

    /// <summary>
    /// Work that reaches the printer with the credentials the connector holds for it: the printer keeps its default
    /// communities (a request of HTTP items that fails SNMP read access with a first, default community is not tried
    /// with the next ones).
    /// </summary>
    [Collection("connector-ext-firmware-restart")]
    public class ConnectorExtCloudConnectTests
    {
        private readonly FirmwareRestartFixture fixture;

        public ConnectorExtCloudConnectTests(FirmwareRestartFixture fixture)
        {
            this.fixture = fixture;
        }

        [Fact]
        public void CloudConnectWork_EnablesTheWebServices_AndPostsThePrintersPostcard()
        {
            fixture.CacheThePrinter(6001);

            fixture.Handle(WorkType.CloudConnect, "cloudconnect-work", new JObject { ["CustomerId"] = 7, ["DeviceId"] = 6001, ["OperationId"] = 31, ["RequestId"] = "cloudconnect-request" });
            var result = fixture.ResultFor("cloudconnect-work");

            Assert.Equal("CloudConnect", (string)result["CorrelationData"]["JobType"]);
            Assert.True("Success" == (string)result["Response"]["OperationResult"], result.ToString());
            Assert.Equal("JAM", fixture.Printer.RegistrationTriggeredBy);
            Assert.Equal(fixture.Printer.SerialNumber, (string)JObject.Parse((string)result["Response"]["Postcard"])["serialNumber"]);
        }
    }
}
