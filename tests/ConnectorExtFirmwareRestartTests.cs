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
    /// The connector started against a printer that keeps its default communities, with no work queued.
    /// </summary>
    public sealed class FirmwareRestartFixture : ConnectorExtFixture
    {
        public const string ReadCommunity = "public";
        public const string WriteCommunity = "private";

        public FirmwareRestartFixture()
            : base("connector-ext-firmware-restart-tests", ReadCommunity, WriteCommunity)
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
            device["DeviceIdentity"] = new JObject { ["DeviceId"] = 4343, ["ModelName"] = fixture.Printer.Model, ["SerialNumber"] = fixture.Printer.SerialNumber };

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

            // The reboot monitor sees the printer back and completes the restart.
            var done = fixture.ResultFor("restart-printer", r => (string)r["Response"]["State"]["Result"] != "Accepted");
            Assert.True("Success" == (string)done["Response"]["State"]["Result"], done.ToString());
        }

        [Fact]
        public void Discovery_FindsThePrinterAndReportsItToTheCloud()
        {
            new IXVEVO.Imaging.Wjp.Communication.Protocol.Snmp.Snmp(new IXVEVO.Imaging.Wjp.Communication.Throttle.IPThrottle()).DefaultPort = fixture.Printer.SnmpPort;

            var handler = fixture.Resolve<IEnumerable<IWorkHandler>>().Single(h => h.WorkType == WorkType.Discovery);
            handler.HandleAsync(new Work(WorkType.Discovery, new Dictionary<string, string> { ["CorrelationId"] = "discovery-work" }, new JObject
            {
                ["JobId"] = 31,
                ["Ranges"] = new JArray(new JObject { ["StartIP"] = "127.0.0.1", ["EndIP"] = "127.0.0.1" }),
                ["Credentials"] = new JArray(new JObject { ["SnmpV1V2Read"] = new JObject { ["Password"] = FirmwareRestartFixture.ReadCommunity } })
            }), CancellationToken.None).Wait();
            var found = fixture.ResultFor("discovery-work", r => r["Response"]["Devices"]?.HasValues == true);

            var device = found["Response"]["Devices"].Single();
            Assert.Equal(fixture.Printer.Model.ToUpperInvariant(), (string)device["ModelName"]);
            Assert.Equal(fixture.Printer.SerialNumber, (string)device["SerialNumber"]);
            Assert.Equal(fixture.Printer.MacAddress, (string)device["MacAddress"]);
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
                Handle(WorkType.FirmwareKickPull, "kickpull-work", new JObject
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
        /// Puts the printer in the device cache as the cloud's device cache would (device id 4646), and returns its identifier.
        /// </summary>
        private JObject CacheThePrinter()
        {
            const long deviceId = 4646;
            var device = FirmwareRestartFixture.Device(FirmwareRestartFixture.ReadCommunity, FirmwareRestartFixture.WriteCommunity);
            device["DeviceIdentity"] = new JObject { ["DeviceId"] = deviceId, ["ModelName"] = fixture.Printer.Model, ["SerialNumber"] = fixture.Printer.SerialNumber };
            var cached = device.ToObject<CacheDevice>();
            cached.Manufacturer = "IXVEVO";
            cached.IsActiveDevice = true;
            fixture.Resolve<IDeviceCache>().UpdateDevice(cached);
            return device;
        }

        /// <summary>
        /// Runs work through its handler in the connector's container, as the work requestor hands it over.
        /// </summary>
        private void Handle(WorkType workType, string correlationId, JObject request)
        {
            fixture.Resolve<IEnumerable<IWorkHandler>>().Single(h => h.WorkType == workType)
                .HandleAsync(new Work(workType, new Dictionary<string, string> { ["CorrelationId"] = correlationId }, request), CancellationToken.None).Wait();
        }

        [Fact]
        public void FirmwarePush_ReadiesThePrinterAndItInstallsTheImageSentToItsRawPort()
        {
            var device = CacheThePrinter();
            fixture.Printer.SetResource(PrinterStandIn.PrinterStandIn.FirmwareUpgradePath, PrinterStandIn.PrinterStandIn.FirmwareUpgrade.Replace(">Normal<", ">Recovery<"));
            byte[] image = Encoding.ASCII.GetBytes("\u001b%-12345X@PJL COMMENT VERSION=2026.03.1 DATECODE=20260301\r\n@PJL UPGRADE SIZE=120000\r\n")
                .Concat(Enumerable.Range(0, 120000).Select(i => (byte)(i % 249))).ToArray();
            string file = Path.Combine(fixture.DataDirectory, "push-test.bdl");
            File.WriteAllBytes(file, image);

            Environment.SetEnvironmentVariable("RAW_PORT", fixture.Printer.RawPort.ToString());
            try
            {
                Handle(WorkType.FirmwareUpgrade, "push-work", new JObject
                {
                    ["DeviceIdentifier"] = device,
                    ["FirmwareInfo"] = new JObject { ["ImageFileName"] = "push-test.bdl", ["Version"] = "2026.03.1", ["Size"] = image.Length.ToString(), ["SourceUrl"] = new Uri(file).AbsoluteUri }
                });
            }
            finally
            {
                Environment.SetEnvironmentVariable("RAW_PORT", null);
            }

            var result = fixture.ResultFor("push-work");

            Assert.True((int)UpgradeReason.InProgress == (int)result["Response"]["Reason"], result.ToString());
            Assert.Equal(image, fixture.Printer.InstalledImage);
            Assert.Equal("2026.03.1", fixture.Printer.FirmwareVersion);
        }

        [Fact]
        public void RealTimeEvent_TheEventIsReadFromThePrinterAndPosted()
        {
            CacheThePrinter();
            int sequenceNumber = fixture.Printer.AddEvent("Alerts", "paper jam in tray 2");

            Handle(WorkType.RealTimeEventNotification, "event-work", new JObject
            {
                ["DeviceId"] = 4646,
                ["Events"] = new JArray(new JObject { ["SequenceNumber"] = sequenceNumber, ["EventCategory"] = "Alerts" })
            });
            JObject result = null;
            for (var deadline = DateTime.UtcNow.AddSeconds(60); result == null && DateTime.UtcNow < deadline; Thread.Sleep(500))
            {
                result = fixture.Cloud.Read("standin/results").Children<JObject>().FirstOrDefault(r => (string)r["WorkType"] == "RealTimeEventNotification" && (string)r["CorrelationData"]?["DeviceId"] == "4646");
            }

            Assert.NotNull(result);
            Assert.Equal("Success", (string)result["Response"]["State"]["Result"]);
            var details = JObject.Parse((string)Item(result, "RetrieveRealTimeEvent")["Value"]);
            Assert.Equal("paper jam in tray 2", (string)details["details"]);
            Assert.Equal(sequenceNumber, (int)details["sequenceNumber"]);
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
