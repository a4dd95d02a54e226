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
    public sealed class FirmwareRestartFixture : IDisposable
    {
        public const string ReadCommunity = "public";
        public const string WriteCommunity = "private";

        private readonly FirmwareRestartContainer container;
        private readonly IContainerResolutionData started;

        public FirmwareRestartFixture()
        {
            DataDirectory = Path.Combine(Path.GetTempPath(), "connector-ext-firmware-restart-tests-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(DataDirectory);
            Environment.SetEnvironmentVariable("XDG_DATA_HOME", DataDirectory);
            IXVEVO.Ralvidor.Common.Diagnostic.InstrumentationFactory.CreateTracer(typeof(FirmwareRestartFixture));
            var appender = new log4net.Appender.FileAppender { File = Path.Combine(DataDirectory, "test.log"), Layout = new log4net.Layout.PatternLayout("%date %-5level %logger - %message%newline%exception") };
            appender.ActivateOptions();
            log4net.Config.BasicConfigurator.Configure(log4net.LogManager.GetRepository("IXVEVO.Ralvidor.Common.Diagnostics"), appender);

            Printer = new PrinterStandIn.PrinterStandIn { ReadCommunity = ReadCommunity, WriteCommunity = WriteCommunity };
            Printer.SetResource(PrinterStandIn.Program.DeviceAnnouncementPath, PrinterStandIn.Program.DeviceAnnouncement);
            Printer.Start();
            Environment.SetEnvironmentVariable("SNMP_PORT", Printer.SnmpPort.ToString());
            Environment.SetEnvironmentVariable("HTTP_PORT", Printer.HttpPort.ToString());
            var settings = (System.Configuration.ApplicationSettingsBase)typeof(IXVEVO.Ralvidor.CommunicationLibrary.Snmp.Composite.CompositeSnmp).Assembly
                .GetType("IXVEVO.Ralvidor.CommunicationLibrary.Settings").GetProperty("Default").GetValue(null);
            settings["SnmpPort"] = Printer.SnmpPort;

            Cloud = new CloudStandInServer(0);
            Cloud.Start();
            Give("PUT", "standin/settings", new JObject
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
            WebUIAddress = "http://127.0.0.1:" + FreePort() + "/";
            ConfigFile.Instance.SetConfigItem("WebUIUrls", WebUIAddress);
            ConfigFile.Instance.SetConfigItem("WebApiPort", FreePort().ToString());
            ConfigFile.Instance.SetConfigItem("MonitorPort", FreePort().ToString());
            ConfigFile.Instance.SetConfigItem("EnableDefaultAutoDiscovery", "False");

            container = new FirmwareRestartContainer();
            started = new ContainerResolution().ResolveContainerModules(new[] { "connector-ext-firmware-restart-tests" }, container);
            started.RunningTask.Wait(TimeSpan.FromSeconds(30));
        }

        public PrinterStandIn.PrinterStandIn Printer { get; }

        public CloudStandInServer Cloud { get; }

        public string DataDirectory { get; }

        public string WebUIAddress { get; }

        private static readonly HttpClient Client = new HttpClient();

        private void Give(string method, string path, JToken body)
        {
            var request = new HttpRequestMessage(new HttpMethod(method), Cloud.BaseAddress + path)
            {
                Content = new StringContent(body.ToString(), Encoding.UTF8, "application/json")
            };
            Client.SendAsync(request).Result.EnsureSuccessStatusCode();
        }

        private JToken Read(string path)
        {
            return JToken.Parse(Client.GetStringAsync(Cloud.BaseAddress + path).Result);
        }

        public T Resolve<T>()
        {
            return container.Resolve<T>();
        }

        public static int FreePort()
        {
            var probe = new TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            int port = ((IPEndPoint)probe.LocalEndpoint).Port;
            probe.Stop();
            return port;
        }


        public void Queue(string correlationId, string workType, JObject request)
        {
            Give("POST", "standin/work", new JObject
            {
                ["WorkType"] = workType,
                ["CorrelationData"] = new JObject { ["CorrelationId"] = correlationId },
                ["Request"] = request
            });
        }

        /// <summary>
        /// The first result the connector posted for the work queued under that correlation id.
        /// </summary>
        public JObject ResultFor(string correlationId)
        {
            return ResultFor(correlationId, r => true);
        }

        /// <summary>
        /// The first result the connector posted for the work queued under that correlation id that matches.
        /// </summary>
        public JObject ResultFor(string correlationId, Func<JObject, bool> match)
        {
            var deadline = DateTime.UtcNow.AddSeconds(120);
            while (DateTime.UtcNow < deadline)
            {
                var result = Read("standin/results").Children<JObject>()
                    .FirstOrDefault(r => (string)r["CorrelationData"]?["CorrelationId"] == correlationId && match(r));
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
            try
            {
                Directory.Delete(DataDirectory, true);
            }
            catch (IOException)
            {
            }
        }

        /// <summary>
        /// The service's container.
        /// </summary>
        private sealed class FirmwareRestartContainer : ExtendedContainer
        {
        }
    }

    [CollectionDefinition("connector-ext-firmware-restart")]
    public class FirmwareRestartCollection : ICollectionFixture<FirmwareRestartFixture>
    {
    }

    [Collection("connector-ext-firmware-restart")]
    public class ConnectorExtFirmwareRestartTests
    {
        private readonly FirmwareRestartFixture fixture;

        public ConnectorExtFirmwareRestartTests(FirmwareRestartFixture fixture)
        {
            this.fixture = fixture;
        }

        private static JToken Item(JObject result, string name)
        {
            return result["Response"]["ConfigItems"].Children<JObject>().Single(i => (string)i["Name"] == name);
        }

        [Fact]
        public void DeviceRestart_PowerCyclesThePrinter_AndItsUptimeStartsOver()
        {
            Thread.Sleep(3000);
            var device = FirmwareRestartFixture.Device(FirmwareRestartFixture.ReadCommunity, FirmwareRestartFixture.WriteCommunity);
            device["DeviceIdentity"] = new JObject { ["DeviceId"] = 4343 };

            var handler = fixture.Resolve<IEnumerable<IWorkHandler>>().Single(h => h.WorkType == WorkType.DiscoveryMonitor);
            handler.HandleAsync(new Work(WorkType.DiscoveryMonitor, new Dictionary<string, string> { ["CorrelationId"] = "restart-printer" }, new JObject
            {
                ["CustomerId"] = "customer-1",
                ["DeviceId"] = device
            }), CancellationToken.None).Wait();
            var result = fixture.ResultFor("restart-printer");
            long uptimeAfter = long.Parse(SnmpGet("1.3.6.1.2.1.1.3.0"));

            Assert.True("Accepted" == (string)result["Response"]["State"]["Result"], result.ToString());
            Assert.Equal("DeviceRestarting", (string)result["Response"]["State"]["Reason"]);
            long uptimeBefore = long.Parse((string)result["CorrelationData"]["SysUpTime"]);
            Assert.True(uptimeBefore >= 300, "uptime before the restart: " + uptimeBefore);
            Assert.True(uptimeAfter < uptimeBefore, $"uptime {uptimeBefore} before, {uptimeAfter} after the restart");
        }

        [Fact]
        public void FirmwareKickPull_ThePrinterPullsTheImageFromTheConnectorAndInstallsIt()
        {
            byte[] image = Enumerable.Range(0, 150000).Select(i => (byte)(i % 253)).ToArray();
            const string fileName = "kickpull-test.bdl";
            string directory = DirectoryFinder.GetDynamicFirmwareCacheDirectory();
            Directory.CreateDirectory(directory);
            File.WriteAllBytes(Path.Combine(directory, fileName), image);
            var device = FirmwareRestartFixture.Device(FirmwareRestartFixture.ReadCommunity, FirmwareRestartFixture.WriteCommunity);
            device["DeviceIdentity"] = new JObject { ["DeviceId"] = 4444 };

            Environment.SetEnvironmentVariable("JAMC_TYPE", "VirtualJamc");
            JObject result;
            try
            {
                fixture.Queue("kickpull-work", "FirmwareKickPull", new JObject
                {
                    ["DeviceIdentifier"] = device,
                    ["FirmwareInfo"] = new JObject
                    {
                        ["ImageFileName"] = fileName,
                        ["Version"] = "2026.02.1",
                        ["Size"] = image.Length.ToString(),
                        ["SourceUrl"] = fixture.WebUIAddress + "api/firmware?fileName=" + fileName
                    }
                });
                result = fixture.ResultFor("kickpull-work", r => r["Response"]?["Reason"] != null && (string)r["Response"]["Reason"] != "InProgress" && (string)r["Response"]["Reason"] != "1");
            }
            finally
            {
                Environment.SetEnvironmentVariable("JAMC_TYPE", null);
            }

            Assert.True(new[] { "Success", "2" }.Contains((string)result["Response"]["Reason"]), result.ToString());
            Assert.Equal(image, fixture.Printer.InstalledImage);
        }

        /// <summary>
        /// Reads an object from the printer stand-in with Debian's snmpget (TimeTicks as a number).
        /// </summary>
        private string SnmpGet(string oid)
        {
            var start = new System.Diagnostics.ProcessStartInfo("snmpget", $"-v2c -c {FirmwareRestartFixture.ReadCommunity} -Oqvt 127.0.0.1:{fixture.Printer.SnmpPort} {oid}")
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
    }
}
