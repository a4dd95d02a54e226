using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using EapNetworkLib;
using Xunit;

namespace Tests
{
    /// <summary>
    /// 004 EapNetworkLib's REST managers against a printer's web server stood in on 127.0.0.1.
    /// </summary>
    public class EapNetworkLibTests : IClassFixture<PrinterWebStandIn>
    {
        private readonly PrinterWebStandIn printer;
        private readonly DeviceAddress device = new DeviceAddress { HostAddress = "127.0.0.1" };

        public EapNetworkLibTests(PrinterWebStandIn printer)
        {
            this.printer = printer;

            // As MelteRo's EapDeviceManager.InitializeDirectories does: the config beside the program, logs in a folder.
            EapLog.InitializeLogging(AppDomain.CurrentDomain.BaseDirectory, Path.Combine(Path.GetTempPath(), "eapnetworklib-tests"));
        }

        [Fact]
        public void XmlRestReadsTheValueAtTheXPathOfTheDevicesDocument()
        {
            printer.Resources["/DevMgmt/ProductConfigDyn.xml"] = Tuple.Create("text/xml",
                "<prdcfgdyn:ProductConfigDyn xmlns:prdcfgdyn=\"http://example.test/prdcfgdyn\" xmlns:dd=\"http://example.test/dd\">" +
                "<prdcfgdyn:ProductInformation><dd:MakeAndModel>Test LaserJet 400</dd:MakeAndModel><dd:Tray>A4</dd:Tray><dd:Tray>Letter</dd:Tray></prdcfgdyn:ProductInformation>" +
                "</prdcfgdyn:ProductConfigDyn>");
            var manager = new XmlRestManager();

            var model = manager.GetSettingValue(device, Xml("/DevMgmt/ProductConfigDyn.xml", "//dd:MakeAndModel"));
            var trays = manager.GetSettingValue(device, Xml("/DevMgmt/ProductConfigDyn.xml", "//dd:Tray"));
            var missing = manager.GetSettingValue(device, Xml("/DevMgmt/ProductConfigDyn.xml", "//dd:SerialNumber"));

            Assert.Equal("Test LaserJet 400", model);
            Assert.Equal("A4|Letter", trays);
            Assert.Null(missing);
        }

        [Fact]
        public void JsonRestReadsTheValueAtTheJsonPathOfTheDevicesDocument()
        {
            printer.Resources["/cdm/system/v1/identity"] = Tuple.Create("application/json",
                "{\"version\":\"1.0.0\",\"makeAndModel\":{\"name\":\"Test LaserJet 400\"},\"trays\":[{\"id\":\"A4\"},{\"id\":\"Letter\"}]}");
            var manager = new JsonRestManager();

            Assert.Equal("Test LaserJet 400", manager.GetSettingValue(device, Json("/cdm/system/v1/identity", "$.makeAndModel.name")));
            Assert.Equal("A4|Letter", manager.GetSettingValue(device, Json("/cdm/system/v1/identity", "$.trays[*].id")));
            Assert.Null(manager.GetSettingValue(device, Json("/cdm/system/v1/identity", "$.serialNumber")));
        }

        [Fact]
        public void JsonWrappedInAnXmlStringIsReadWithItsCharactersAsSent()
        {
            // A PC-connected device answers with the JSON as the text of a serialized string element.
            printer.Resources["/cdm/system/v1/wrapped"] = Tuple.Create("application/xml",
                "<string xmlns=\"http://schemas.microsoft.com/2003/10/Serialization/\">{\"location\":\"R&amp;D &lt;lab 2&gt;\"}</string>");

            Assert.Equal("R&D <lab 2>", new JsonRestManager().GetSettingValue(device, Json("/cdm/system/v1/wrapped", "$.location")));
            Assert.Equal("{\"location\":\"R&D <lab 2>\"}", new XmlRestManager().ParsePCConnectedDeviceResponse(printer.Resources["/cdm/system/v1/wrapped"].Item2));
        }

        [Fact]
        public void ResourceTheDeviceDoesNotHaveGivesResourceNotFound()
        {
            // MelteRo's GetJsonRest/GetXmlRest steps turn this into EapItemNotSupportedException.
            Assert.Throws<EapResourceNotFoundException>(() => new XmlRestManager().GetSettingValue(device, Xml("/DevMgmt/Unknown.xml", "//x")));
            Assert.Throws<EapResourceNotFoundException>(() => new JsonRestManager().GetSettingValue(device, Json("/cdm/unknown/v1", "$.x")));
        }

        [Fact]
        public void DeviceErrorsAreTypedByStatus()
        {
            printer.Resources["/DevMgmt/Locked.xml"] = Tuple.Create("status:401", "");
            printer.Resources["/DevMgmt/Broken.xml"] = Tuple.Create("status:500", "");

            Assert.Throws<EapUnauthorizedAccessException>(() => new XmlRestManager().GetSettingValue(device, Xml("/DevMgmt/Locked.xml", "//x")));
            Assert.Throws<EapInternalServerErrorException>(() => new XmlRestManager().GetSettingValue(device, Xml("/DevMgmt/Broken.xml", "//x")));
        }

        [Fact]
        public void CloudAttachedDeviceIsReachedThroughWpp()
        {
            using (var cloud = new JamServicesStandIn())
            {
                Environment.SetEnvironmentVariable("JAM_SERVICES_URI", cloud.BaseUri);
                cloud.Devices["cloud-json"] = "online";
                cloud.DeviceReplies["cloud-json /cdm/system/v1/identity"] = Tuple.Create("application/json", "{\"makeAndModel\":{\"name\":\"Cloud LaserJet\"}}");
                var wppDevice = new DeviceAddress { HostAddress = "wpp.pc1.7627.cloud-json" };

                var value = new JsonRestManager().GetSettingValue(wppDevice, new JsonRestSetting("/cdm/system/v1/identity", "$.makeAndModel.name") { DeviceCredentials = new NetLibDeviceCredentials() });

                Assert.Equal("Cloud LaserJet", value);
                Assert.Equal(1, cloud.Count("POST /databridge/cloud-json"));
                Environment.SetEnvironmentVariable("JAM_SERVICES_URI", null);
            }
        }

        [Fact]
        public void JsonRestSetLogsAPrivateRequestedValueMasked()
        {
            printer.Resources["/cdm/security/v1/password"] = Tuple.Create("application/json", "{\"password\":\"old-secret\"}");
            var setting = Json("/cdm/security/v1/password", "$.password");
            setting.ObfuscatePasswords = true;
            setting.Value = "new-secret";

            var lines = DebugLog.Capture(() => new JsonRestManager().SetSettingValue(device, setting));

            Assert.Contains(lines, l => l.Contains("Requested value = "));
            Assert.DoesNotContain(lines, l => l.Contains("secret"));
        }

        [Fact]
        public void JsonRestPutBuildsEveryMissingSegmentOfThePath()
        {
            var ticket = Newtonsoft.Json.Linq.JObject.Parse("{\"network\":{\"name\":\"x\"}}");

            var payload = new JsonRestManager().FramePayloadForPut(ticket, "on", "network.ipv4.dhcp.option.enabled", 0);

            Assert.Equal("{\"network\":{\"name\":\"x\",\"ipv4\":{\"dhcp\":{\"option\":{\"enabled\":\"on\"}}}}}", Newtonsoft.Json.JsonConvert.SerializeObject(payload));
        }

        [Fact]
        public void FormItemIsTheFieldOfThatName()
        {
            var form = new EapNetworkLib.Html.HtmlAgilityPackAdaptor.AgilityHtmlDocumentBuilder().GetHtmlDocument("<form action=\"/set\"><input name=\"contact\" value=\"ops\"></form>").Forms.Single();

            Assert.Equal("input", ((HtmlAgilityPack.HtmlNode)form.Item("contact")).Name);
        }

        private XmlRestSetting Xml(string path, string xpath)
        {
            return new XmlRestSetting(path, xpath) { Scheme = "http", Port = printer.Port, DeviceCredentials = new NetLibDeviceCredentials() };
        }

        private JsonRestSetting Json(string path, string jpath)
        {
            return new JsonRestSetting(path, jpath) { Scheme = "http", Port = printer.Port, DeviceCredentials = new NetLibDeviceCredentials() };
        }
    }

    /// <summary>
    /// The debug lines that EapNetworkLib's log gets while an action runs.
    /// </summary>
    public static class DebugLog
    {
        public static string[] Capture(Action action)
        {
            var logger = (log4net.Repository.Hierarchy.Logger)log4net.LogManager.GetLogger("EapNetworkLib").Logger;
            var memory = new log4net.Appender.MemoryAppender();
            var level = logger.Level;
            logger.Level = log4net.Core.Level.Debug;
            logger.AddAppender(memory);
            try
            {
                action();
            }
            finally
            {
                logger.RemoveAppender(memory);
                logger.Level = level;
            }

            return memory.GetEvents().Select(e => e.RenderedMessage).ToArray();
        }
    }

    /// <summary>
    /// Stand-in for a printer's embedded web server: serves the documents a test puts in Resources (content type
    /// and body; "status:NNN" answers that status) and 404 for any other path.
    /// </summary>
    public class PrinterWebStandIn : IDisposable
    {
        private readonly HttpListener listener = new HttpListener();

        public PrinterWebStandIn()
        {
            var probe = new TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            Port = ((IPEndPoint)probe.LocalEndpoint).Port;
            probe.Stop();

            listener.Prefixes.Add($"http://127.0.0.1:{Port}/");
            listener.Start();
            Task.Run(Serve);
        }

        public int Port { get; }

        public ConcurrentDictionary<string, Tuple<string, string>> Resources { get; } = new ConcurrentDictionary<string, Tuple<string, string>>();

        private async Task Serve()
        {
            while (listener.IsListening)
            {
                HttpListenerContext context;
                try { context = await listener.GetContextAsync(); }
                catch (Exception) { return; }

                var response = context.Response;
                byte[] body = new byte[0];
                if (!Resources.TryGetValue(context.Request.Url.AbsolutePath, out var resource))
                {
                    response.StatusCode = 404;
                }
                else if (resource.Item1.StartsWith("status:"))
                {
                    response.StatusCode = int.Parse(resource.Item1.Substring(7));
                }
                else
                {
                    response.ContentType = resource.Item1;
                    body = Encoding.UTF8.GetBytes(resource.Item2);
                }

                response.ContentLength64 = body.Length;
                response.OutputStream.Write(body, 0, body.Length);
                response.Close();
            }
        }

        public void Dispose()
        {
            listener.Stop();
            listener.Close();
        }
    }

    /// <summary>
    /// 004 SnmpManager (UDP transport, NetToolWorks.Snmp stand-in codec) against snmpd on 127.0.0.1.
    /// </summary>
    public class EapNetworkLibSnmpTests : IClassFixture<SnmpAgentStandIn>
    {
        private readonly DeviceAddress device = new DeviceAddress { HostAddress = "127.0.0.1" };

        public EapNetworkLibSnmpTests(SnmpAgentStandIn agent)
        {
            EapLog.InitializeLogging(AppDomain.CurrentDomain.BaseDirectory, Path.Combine(Path.GetTempPath(), "eapnetworklib-tests"));
        }

        private static SnmpSetting V2c(string oid, SnmpGetOperationType operation = SnmpGetOperationType.SnmpGet)
        {
            return new SnmpSetting(oid, SnmpVersionType.SnmpVersion2C, SnmpOidType.OctetString, null)
            {
                GetOperation = operation,
                Timeout = SnmpTimeout.CreateWithMilliseconds(2000),
                DeviceCredentials = new NetLibDeviceCredentials { SnmpReadCommunityName = "public", SnmpReadWriteCommunityName = "private" }
            };
        }

        [Fact]
        public void GetReadsTheAgentsValue()
        {
            Assert.Equal(SnmpAgentStandIn.Description, new SnmpManager().GetSettingValue(device, V2c("1.3.6.1.2.1.1.1.0")));
        }

        [Fact]
        public void GetNextReadsTheFollowingObject()
        {
            var next = new SnmpManager().GetSetting(device, V2c("1.3.6.1.2.1.1.1", SnmpGetOperationType.SnmpGetNext));

            Assert.Equal("1.3.6.1.2.1.1.1.0", next.Oid);
            Assert.Equal(SnmpAgentStandIn.Description, next.Value);
        }

        [Fact]
        public void BatchGetNextReadsTheFollowingObject()
        {
            var values = new SnmpManager().GetSettingValue(device, new List<SnmpSetting> { V2c("1.3.6.1.2.1.1.1", SnmpGetOperationType.SnmpGetNext) });

            Assert.Contains(values, s => s.Oid == "1.3.6.1.2.1.1.1.0" && s.Value == SnmpAgentStandIn.Description);
        }

        [Fact]
        public void WalkReadsTheWholeSubtree()
        {
            var values = new SnmpManager().GetValues(device, new List<SnmpSetting> { V2c("1.3.6.1.2.1.1", SnmpGetOperationType.SnmpWalk) });

            Assert.Contains(SnmpAgentStandIn.Description, values);
            Assert.Contains(SnmpAgentStandIn.Location, values);
            Assert.True(values.Count >= 7, string.Join(" | ", values));
        }

        [Fact]
        public void SetWritesTheValueAndVerifiesIt()
        {
            var manager = new SnmpManager();
            var contact = V2c("1.3.6.1.2.1.1.4.0");
            contact.Value = "ops@example.test " + Guid.NewGuid().ToString("N").Substring(0, 6);

            manager.SetSettingValue(device, contact);
            manager.WriteBackCache(device);
            manager.ClearCache();

            Assert.Equal(contact.Value, new SnmpManager().GetSettingValue(device, V2c("1.3.6.1.2.1.1.4.0")));
        }

        [Fact]
        public void V3GetAuthenticatesAndDecrypts()
        {
            var setting = new SnmpSetting("1.3.6.1.2.1.1.1.0", SnmpVersionType.SnmpVersion3, SnmpOidType.OctetString, null)
            {
                Timeout = SnmpTimeout.CreateWithMilliseconds(2000),
                DeviceCredentials = new NetLibDeviceCredentials
                {
                    SnmpV3Username = "testv3",
                    SnmpV3AuthenticationProtocol = NetLibDeviceCredentials.SnmpV3AuthenticationProtocolType.SHA,
                    SnmpV3AuthenticationPassword = "authpass123",
                    SnmpV3PrivacyProtocol = NetLibDeviceCredentials.SnmpV3PrivacyProtocolType.AES,
                    SnmpV3PrivacyPassword = "privpass123",
                    SnmpV3ContextName = string.Empty
                }
            };

            Assert.Equal(SnmpAgentStandIn.Description, new SnmpManager().GetSettingValue(device, setting));
        }

        [Fact]
        public void UnknownObjectIsNoSuchName()
        {
            var e = Assert.Throws<SnmpSettingException>(() => new SnmpManager().GetSettingValue(device, V2c("1.3.6.1.2.1.1.99.0")));

            // What MelteRo's SNMP steps turn into EapItemNotSupportedException.
            Assert.True(e.NoSuchNameToItemNotSupported());
        }

        [Fact]
        public void WrongCommunityTimesOut()
        {
            var setting = V2c("1.3.6.1.2.1.1.1.0");
            setting.Timeout = SnmpTimeout.CreateWithMilliseconds(300);
            setting.TotalAttempts = 1;
            setting.DeviceCredentials.SnmpReadCommunityName = "wrong";

            Assert.Throws<EapSnmpTimeoutException>(() => new SnmpManager().GetSettingValue(device, setting));
        }
    }

    /// <summary>
    /// 004 PjlManager and TcpEventTrapper against a printer's raw TCP side stood in on 127.0.0.1.
    /// </summary>
    public class EapNetworkLibRawTcpTests
    {
        public EapNetworkLibRawTcpTests()
        {
            EapLog.InitializeLogging(AppDomain.CurrentDomain.BaseDirectory, Path.Combine(Path.GetTempPath(), "eapnetworklib-tests"));
        }

        [Fact]
        public void PjlReplyIsReturnedAsTheDeviceSentIt()
        {
            // Stand-in for the printer's PJL port: echoes the command, then the value the test gives.
            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            int defaultPort = PjlManager.DefaultPort;
            PjlManager.DefaultPort = ((IPEndPoint)listener.LocalEndpoint).Port;
            var printer = Task.Run(() =>
            {
                using (var client = listener.AcceptTcpClient())
                {
                    var stream = client.GetStream();
                    var request = new byte[256];
                    int n = stream.Read(request, 0, request.Length);
                    var reply = Encoding.ASCII.GetBytes(Encoding.ASCII.GetString(request, 0, n) + "\"Test LaserJet 400\"\r\n\f");
                    stream.Write(reply, 0, reply.Length);
                    Thread.Sleep(500);
                }
            });

            try
            {
                var value = new PjlManager().GetSettingValue(new DeviceAddress { HostAddress = "127.0.0.1" }, new PjlSetting("@PJL INFO ID\r\n"));

                Assert.Equal("@PJL INFO ID\r\n\"Test LaserJet 400\"\r\n\f", value);
                printer.Wait(5000);
            }
            finally
            {
                PjlManager.DefaultPort = defaultPort;
                listener.Stop();
            }
        }

        [Fact]
        public void TcpEventIsDeliveredAsTheDeviceSentIt()
        {
            int port;
            var probe = new TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            port = ((IPEndPoint)probe.LocalEndpoint).Port;
            probe.Stop();

            var events = new BlockingCollection<string>();
            TcpEventTrapper.Instance.Register(IPAddress.Loopback, info => events.Add((string)info.List[EventTrapper.ContentKey]), port);
            try
            {
                foreach (var message in new[] { "", "<event>paper low</event>" })
                {
                    using (var device = new TcpClient("127.0.0.1", port))
                    {
                        var bytes = Encoding.ASCII.GetBytes(message);
                        device.GetStream().Write(bytes, 0, bytes.Length);
                        device.Client.Shutdown(SocketShutdown.Send);
                        Assert.True(events.TryTake(out var received, 5000), "no event for \"" + message + "\"");
                        Assert.Equal(message, received);
                    }
                }
            }
            finally
            {
                TcpEventTrapper.Instance.Unregister();
            }
        }

        [Fact]
        public void UdpEventIsLoggedAsTheDeviceSentIt()
        {
            int port;
            using (var probe = new UdpClient(new IPEndPoint(IPAddress.Loopback, 0)))
            {
                port = ((IPEndPoint)probe.Client.LocalEndPoint).Port;
            }

            var events = new BlockingCollection<string>();
            UdpEventTrapper.Instance.Register(IPAddress.Loopback, info => events.Add((string)info.List[EventTrapper.ContentKey]), port);
            try
            {
                var lines = DebugLog.Capture(() =>
                {
                    using (var device = new UdpClient("127.0.0.1", port))
                    {
                        var bytes = Encoding.ASCII.GetBytes("<event>toner low</event>");
                        device.Send(bytes, bytes.Length);
                        Assert.True(events.TryTake(out var received, 5000), "no event");
                        Assert.Equal("<event>toner low</event>", received);
                    }
                });

                Assert.Contains(lines, l => l.EndsWith("UdpEventSink: Received: <event>toner low</event>"));
            }
            finally
            {
                UdpEventTrapper.Instance.Unregister();
            }
        }
    }

    /// <summary>
    /// Stand-in for a printer's SNMP agent: Debian's snmpd on 127.0.0.1 and a free UDP port, with a configuration
    /// written here (communities public/private); SNMP_PORT points EapNetworkLib at it.
    /// </summary>
    public class SnmpAgentStandIn : IDisposable
    {
        public const string Description = "Test printer stand-in";
        public const string Location = "Test lab";

        private readonly Process snmpd;
        private readonly string folder = Path.Combine(Path.GetTempPath(), "snmpd-" + Guid.NewGuid().ToString("N"));

        public SnmpAgentStandIn()
        {
            int port;
            using (var probe = new UdpClient(new IPEndPoint(IPAddress.Loopback, 0)))
            {
                port = ((IPEndPoint)probe.Client.LocalEndPoint).Port;
            }

            Directory.CreateDirectory(folder);
            var config = Path.Combine(folder, "snmpd.conf");
            File.WriteAllText(config,
                "rocommunity public 127.0.0.1\n" +
                "rwcommunity private 127.0.0.1\n" +
                $"sysDescr {Description}\n" +
                $"sysLocation {Location}\n" +
                "createUser testv3 SHA authpass123 AES privpass123\n" +
                "rouser testv3 priv\n");

            var log = Path.Combine(folder, "snmpd.log");
            snmpd = Process.Start(new ProcessStartInfo("/usr/sbin/snmpd", $"-f -C -c {config} -I -smux -M {folder} -Lf {log} -p {Path.Combine(folder, "snmpd.pid")} udp:127.0.0.1:{port}")
            {
                UseShellExecute = false,
                EnvironmentVariables = { ["SNMP_PERSISTENT_DIR"] = folder }
            });

            for (int i = 0; i < 100 && !(File.Exists(log) && File.ReadAllText(log).Contains("NET-SNMP version")); i++)
            {
                Thread.Sleep(100);
            }

            Environment.SetEnvironmentVariable("SNMP_PORT", port.ToString());
        }

        public void Dispose()
        {
            Environment.SetEnvironmentVariable("SNMP_PORT", null);
            if (!snmpd.HasExited)
            {
                snmpd.Kill();
                snmpd.WaitForExit(5000);
            }

            Directory.Delete(folder, true);
        }
    }
}
