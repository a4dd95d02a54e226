namespace Tests
{
    using System;
    using System.Collections.Generic;
    using System.Collections.Specialized;
    using System.IO;
    using System.IO.Compression;
    using System.Linq;
    using System.Net;
    using System.Net.Http;
    using System.Net.Http.Headers;
    using System.Net.Sockets;
    using System.Text;
    using IXVEVO.Ralvidor.Common.Api.Proxy;
    using IXVEVO.Ralvidor.Common.Utility;
    using IXVEVO.Ralvidor.CommunicationLibrary.Snmp;
    using IXVEVO.Ralvidor.Connector.Base;
        using IXVEVO.Ralvidor.Connector.Base.SDA;
    using IXVEVO.Ralvidor.Connector.Base.SDA.Models;
    using IXVEVO.Ralvidor.Connector.Base.Web;
    using IXVEVO.Ralvidor.Connector.Base.Web.External;
    using IXVEVO.Ralvidor.Connector.Ext.DependencyInjection;
using IXVEVO.Ralvidor.Connector.Ext.Persist;
    using IXVEVO.Ralvidor.Connector.Ext.Web.SDA.Models;
    using Microsoft.AspNet.SignalR.Client;
    using Microsoft.AspNet.SignalR.Hubs;
    using Xunit;

    /// <summary>
    /// The connector's web UI app (internal routes) and external web API, started from
    /// 018's container, as the service starts them.
    /// </summary>
    public sealed class SdaFixture : IDisposable
    {
        private readonly ExtendedContainer container = new ExtendedContainer();
        private readonly List<IConnectorModule> modules = new List<IConnectorModule>();

        public SdaFixture()
        {
            DataDirectory = Path.Combine(Path.GetTempPath(), "connector-sda-tests-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(DataDirectory);
            Environment.SetEnvironmentVariable("XDG_DATA_HOME", DataDirectory);
            IXVEVO.Ralvidor.Common.Diagnostic.InstrumentationFactory.CreateTracer(typeof(SdaFixture));
            var appender = new log4net.Appender.FileAppender { File = Path.Combine(DataDirectory, "test.log"), Layout = new log4net.Layout.PatternLayout("%date %-5level %logger - %message%newline%exception") };
            appender.ActivateOptions();
            log4net.Config.BasicConfigurator.Configure(log4net.LogManager.GetRepository("IXVEVO.Ralvidor.Common.Diagnostics"), appender);

            // The agents' installer, where the software version routes look for it: beside the
            // folder the connector's assembly was loaded from.
            var binDirectory = Path.GetDirectoryName(typeof(IXVEVO.Ralvidor.Connector.Ext.Web.SDA.External.SoftwareVersionController).Assembly.Location);
            AgentDirectory = Path.Combine(binDirectory, "..", "IXVEVO Smart Device Agent");
            Directory.CreateDirectory(AgentDirectory);
            File.Copy(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "SdaAgentUpgrade.msi"), Path.Combine(AgentDirectory, "HPSmartDeviceAgentUpgrade.msi"), true);

            WebUIAddress = "http://127.0.0.1:" + TestPorts.FreePort() + "/";
            int apiPort = TestPorts.FreePort();
            WebApiAddress = "http://127.0.0.1:" + apiPort + "/";
            ConfigFile.Instance.SetConfigItem("WebUIUrls", WebUIAddress);
            ConfigFile.Instance.SetConfigItem("WebApiPort", apiPort.ToString());
            File.WriteAllText(DirectoryFinder.GetDynamicConfigDirectory("Local.txt"), string.Empty);

            container.AddDefaultModules();
            container.Resolve<IWebAppConfig>().Container = container;
            container.Resolve<IWebApiConfig>().Container = container;
            // The "webUI" and "webApi" modules.
            modules.Add(container.Resolve<WebApp>());
            modules.Add(container.Resolve<WebApi>());
            foreach (var module in modules)
            {
                module.StartAsync();
            }

            Announcements = container.Resolve<ISdaHolderDs>();
        }

        public string DataDirectory { get; }

        public string AgentDirectory { get; }

        public string WebUIAddress { get; }

        public string WebApiAddress { get; }

        public ISdaHolderDs Announcements { get; }

        public ExtendedContainer Container => container;

        /// <summary>
        /// An agent that announced a printer with these protocols and holds its work stream open.
        /// </summary>
        public AgentStandIn ConnectAgent(string sdaDeviceId, params string[] protocols)
        {
            Announcements.AddSdaDevice(sdaDeviceId, new DeviceAnnouncement { SupportedProtocols = protocols.ToList() });
            var agent = new AgentStandIn();
            agent.Hub = (IMainHub)HubConnections.Connect<MainHub>("connection-" + sdaDeviceId, agent, new NameValueCollection { { MainHub.SdaIdParameter, sdaDeviceId } });
            return agent;
        }

        public void Dispose()
        {
            foreach (var module in modules)
            {
                module.Stop();
            }

            container.Dispose();
            try
            {
                Directory.Delete(DataDirectory, true);
                Directory.Delete(AgentDirectory, true);
            }
            catch (IOException)
            {
            }
        }
    }

    /// <summary>
    /// A Smart Device Agent on its hub connection: takes the work the connector sends (as the
    /// hub's dynamic client calls pass it: typed as a WorkRequest) and answers it on the hub with
    /// what the test gives.
    /// </summary>
    public class AgentStandIn
    {
        public IMainHub Hub { get; set; }

        public List<WorkRequest> Requests { get; } = new List<WorkRequest>();

        public Func<WorkRequest, WorkResponse> Answer { get; set; }

        public void snmphttp(WorkRequest request)
        {
            Requests.Add(request);
            Hub.SnmpHttpResult((SnmpHttpWorkResponse)Answer(request));
        }

        public void ledmhttp(WorkRequest request)
        {
            Requests.Add(request);
            Hub.LedmHttpMessageResult((LedmHttpWorkResponse)Answer(request));
        }

        public void pml(WorkRequest request)
        {
            Requests.Add(request);
            Hub.PmlMessageResult((PmlWorkResponse)Answer(request));
        }

        public void http(WorkRequest request)
        {
            Requests.Add(request);
            Hub.HttpMessageResult((HttpWorkResponse)Answer(request));
        }

        public void httppost(WorkRequest request)
        {
            Requests.Add(request);
            Hub.HttpMessageResult((HttpWorkResponse)Answer(request));
        }
    }

    /// <summary>
    /// The USB agent routes: the EAP library's SNMP and HTTP requests for a USB printer, relayed
    /// through the agent's work stream and answered from what the agent sends back; and the
    /// version of the agent installer the connector offers.
    /// </summary>
    public class ConnectorExtSdaTests : IClassFixture<SdaFixture>
    {
        private const string SysDescr = "1.3.6.1.2.1.1.1.0";
        private const string HrDeviceDescr = "1.3.6.1.2.1.25.3.2.1.3.1";
        private static readonly SnmpV1V2MessageClient Snmp = new SnmpV1V2MessageClient();
        private readonly SdaFixture fixture;

        public ConnectorExtSdaTests(SdaFixture fixture)
        {
            this.fixture = fixture;
        }

        [Fact]
        public void SnmpRoute_ReadsLedmObjectsThroughTheAgentAndKeepsTheOthersInPlace()
        {
            var agent = fixture.ConnectAgent("ledm000000000001", "LEDM", "SNMP");
            agent.Answer = request => new LedmHttpWorkResponse
            {
                WorkItemId = request.WorkItemId,
                ValueCollection = ((LedmHttpWorkRequest)request).ConversionRequest
                    .Select(c => new LedmSnmpConverted { Oid = c.Oid, OidValue = "Test printer 1" }).ToList()
            };

            var response = PostSnmp("ledm000000000001", GetRequest(SnmpVersion.Version2C, SysDescr, HrDeviceDescr));

            var asked = Assert.IsType<LedmHttpWorkRequest>(agent.Requests.Single());
            Assert.Equal(new[] { SysDescr }, asked.ConversionRequest.Select(c => c.Oid));
            Assert.Equal(77, response.MessageId);
            Assert.Equal("public", response.Community);
            var variables = response.Variables.ToList();
            Assert.Equal(SysDescr, variables[0].ObjectIdentifier.TrimStart('.'));
            Assert.Equal("Test printer 1", ValueText(variables[0]));
            // The object the agent was not asked for keeps its place in the answer.
            Assert.Equal(HrDeviceDescr, variables[1].ObjectIdentifier.TrimStart('.'));
            Assert.NotEqual("Test printer 1", ValueText(variables[1]));
        }

        [Fact]
        public void SnmpRoute_AnswersAV1RequestWithNoLedmObjectWithoutTheAgent()
        {
            var agent = fixture.ConnectAgent("ledm000000000002", "LEDM");

            var response = PostSnmp("ledm000000000002", GetRequest(SnmpVersion.Version1, HrDeviceDescr));

            Assert.Empty(agent.Requests);
            Assert.Equal(SnmpOidType.NoSuchObjectException, response.Variables.Single().SnmpOidType);
        }

        [Fact]
        public void SnmpRoute_PassesRawSnmpToTheAgentAndItsAnswerBack()
        {
            var agent = fixture.ConnectAgent("snmp000000000001", "SNMP");
            agent.Answer = request =>
            {
                var asked = Snmp.MessageFactory.CreateRequest(Convert.FromBase64String(((SnmpHttpWorkRequest)request).Content));
                var answer = Snmp.MessageFactory.CreateV2CResponse();
                answer.Community = asked.Community;
                answer.MessageId = asked.MessageId;
                answer.Error = Snmp.ErrorFactory.Create(0, SnmpErrorStatus.NoError);
                answer.Variables = asked.Variables.Select(v => Snmp.VariableFactory.CreateOctetString(v.ObjectIdentifier, "from the printer")).ToList();
                return new SnmpHttpWorkResponse { WorkItemId = request.WorkItemId, StatusCode = HttpStatusCode.OK, Content = Convert.ToBase64String(answer.ToBytes()) };
            };

            var response = PostSnmp("snmp000000000001", GetRequest(SnmpVersion.Version2C, SysDescr));

            Assert.Equal("POST", ((SnmpHttpWorkRequest)agent.Requests.Single()).Method);
            Assert.Equal(77, response.MessageId);
            Assert.Equal("from the printer", ValueText(response.Variables.Single()));
        }

        [Fact]
        public void SnmpRoute_ReadsPmlObjectsThroughTheAgentAndMarksTheFirstFailureInV1()
        {
            var agent = fixture.ConnectAgent("pml0000000000001", "PML");
            agent.Answer = request => new PmlWorkResponse
            {
                WorkItemId = request.WorkItemId,
                ValueCollection = new List<PmlSnmpData>
                {
                    new PmlSnmpData { Oid = SysDescr, ContentType = "SignedInteger", Value = "42" },
                    new PmlSnmpData { Oid = HrDeviceDescr, ContentType = "NotSupported", Value = null }
                }
            };

            var response = PostSnmp("pml0000000000001", GetRequest(SnmpVersion.Version1, SysDescr, HrDeviceDescr));

            var asked = Assert.IsType<PmlWorkRequest>(agent.Requests.Single());
            Assert.Equal(new[] { SysDescr, HrDeviceDescr }, asked.OidList.Select(o => o.TrimStart('.')));
            Assert.Equal("Get", asked.Operation);
            var variables = response.Variables.ToList();
            Assert.Equal(42, Convert.ToInt32(variables[0].Value));
            Assert.Equal(SnmpOidType.Null, variables[1].SnmpOidType);
            Assert.Equal(SnmpErrorStatus.NoSuchName, response.Error.Status);
            Assert.Equal(2, response.Error.Index);
        }

        [Fact]
        public void HttpRoute_RelaysAGetThroughTheAgentAndReturnsTheUnpackedBody()
        {
            var agent = fixture.ConnectAgent("http000000000001", "LEDM");
            agent.Answer = request => new HttpWorkResponse { WorkItemId = request.WorkItemId, StatusCode = HttpStatusCode.OK, Content = Pack("<ProductConfigDyn/>") };

            using (var client = new HttpClient())
            {
                var request = new HttpRequestMessage(HttpMethod.Get, fixture.WebUIAddress + "usb/http000000000001/http?resourcePath=DevMgmt/ProductConfigDyn.xml");
                request.Headers.Authorization = new AuthenticationHeaderValue("Basic", "YWRtaW46c2VjcmV0");
                var response = client.SendAsync(request).Result;

                Assert.Equal(HttpStatusCode.OK, response.StatusCode);
                Assert.Equal("<ProductConfigDyn/>", response.Content.ReadAsStringAsync().Result);
            }

            var asked = Assert.IsType<HttpWorkRequest>(agent.Requests.Single());
            Assert.Equal("GET", asked.Method);
            Assert.Equal("/DevMgmt/ProductConfigDyn.xml", asked.Path);
            Assert.Equal("Basic YWRtaW46c2VjcmV0", asked.RequestHeaders["Authorization"]);
        }

        [Fact]
        public void HttpRoute_RelaysAPostBodyWithItsContentType()
        {
            var agent = fixture.ConnectAgent("http000000000002", "LEDM");
            agent.Answer = request => new HttpWorkResponse { WorkItemId = request.WorkItemId, StatusCode = HttpStatusCode.Created, Content = Pack("done") };

            using (var client = new HttpClient())
            {
                var content = new StringContent("<Job/>", Encoding.UTF8, "text/plain");
                var response = client.PostAsync(fixture.WebUIAddress + "usb/http000000000002/http?resourcePath=/Jobs/JobList&resourceHost=localhost:8080", content).Result;

                Assert.Equal(HttpStatusCode.Created, response.StatusCode);
                Assert.Equal("done", response.Content.ReadAsStringAsync().Result);
            }

            var asked = Assert.IsType<HttpPostWorkRequest>(agent.Requests.Single());
            Assert.Equal("<Job/>", Encoding.ASCII.GetString(Convert.FromBase64String(asked.Content)));
            Assert.Equal("text/plain; charset=utf-8", asked.ContentHeaders["ContentType"]);
            Assert.Equal("localhost:8080", asked.Host);
            Assert.Equal("/Jobs/JobList", asked.Path);
        }

        [Fact]
        public void Announcement_HandsOutAnIdWithWhichAnAgentConnectsOverHttpAndAnswersTheRelayRoutes()
        {
            new CloudProxyData(ConfigFile.Instance, new LocalNetworkInfo()).AuthorizationKey = Encoding.UTF8.GetBytes("test-authorization-key");
            ConfigFile.Instance.SetConfigItem("EnableDeviceAnnouncement", "True");
            string deviceId;
            using (var client = new HttpClient())
            {
                var announcement = "{\"HostName\":\"pc-1\",\"Manufacturer\":\"IXVEVO\",\"Model\":\"IXVEVO StandIn MFP M500\",\"SerialNumber\":\"SN-USB-1\",\"SupportedProtocols\":[\"ledm\"]}";
                var response = client.PostAsync(fixture.WebApiAddress + "usb/deviceAnnouncement", new StringContent(announcement, Encoding.UTF8, "application/json")).Result;
                Assert.Equal(HttpStatusCode.Created, response.StatusCode);
                deviceId = (string)Newtonsoft.Json.Linq.JObject.Parse(response.Content.ReadAsStringAsync().Result)["deviceId"];
            }

            // The agent as the agents connect: the SignalR 2 client on the external API, named by its id.
            string url = fixture.WebUIAddress + "usb/" + deviceId + "/http?resourcePath=DevMgmt/ProductConfigDyn.xml";
            using (var agent = new HubConnection(fixture.WebApiAddress, "sdaId=" + deviceId))
            using (var client = new HttpClient())
            {
                var hub = agent.CreateHubProxy("MainHub");
                hub.On<HttpWorkRequest>("http", request => hub.Invoke("HttpMessageResult", new HttpWorkResponse { WorkItemId = request.WorkItemId, StatusCode = HttpStatusCode.OK, Content = Pack("<ProductConfigDyn>" + request.Path + "</ProductConfigDyn>") }));
                agent.Start().Wait();

                Assert.Equal("<ProductConfigDyn>/DevMgmt/ProductConfigDyn.xml</ProductConfigDyn>", client.GetStringAsync(url).Result);
                Assert.Equal(HttpStatusCode.BadRequest, client.GetAsync(fixture.WebUIAddress + "usb/" + deviceId + "0/http?resourcePath=DevMgmt/ProductConfigDyn.xml").Result.StatusCode);
                agent.Stop();
                Assert.Equal(HttpStatusCode.Gone, client.GetAsync(url).Result.StatusCode);
            }
        }

        [Fact]
        public void ResolutionRoute_AnswersAStoredDeviceWithNoSdaModelFromTheAnnouncementAndLeavesTheCachedDeviceWhole()
        {
            var store = fixture.Container.Resolve<IDeviceDS>();
            Assert.True(store.UpsertDevice(new DSDevice
            {
                IntrinsicAttribute = new DeviceIntrinsicAttribute("IXVEVO StandIn MFP M500", "SN-RES-1"),
                DeviceIdentity = new DeviceIdentity { SerialNumber = "SN-RES-1", ModelName = "IXVEVO StandIn MFP M500" },
                SdaDeviceId = "resl000000000001",
                SdaProtocols = "LEDM"
            }));
            fixture.ConnectAgent("resl000000000001", "LEDM", "SNMP");

            using (var client = new HttpClient())
            {
                var answer = Newtonsoft.Json.Linq.JObject.Parse(client.GetStringAsync(fixture.WebUIAddress + "usb/resl000000000001/resolutionInformation").Result);

                // The stored announcement's protocols, and no model: a blank SdaModel takes the announcement path.
                Assert.Equal(new[] { "LEDM", "SNMP" }, answer["protocols"].ToObject<string[]>());
                Assert.Equal(Newtonsoft.Json.Linq.JTokenType.Null, answer["model"].Type);
            }

            var cached = store.GetCachedDevices(false).Single(d => d.SdaDeviceId == "resl000000000001");
            Assert.Equal("IXVEVO StandIn MFP M500", cached.DeviceIdentity?.ModelName);
        }

        [Fact]
        public void SoftwareVersionRoute_ReadsTheInstallersProductVersion()
        {
            using (var client = new HttpClient())
            {
                Assert.Equal("\"4.2.17\"", client.GetStringAsync(fixture.WebApiAddress + "software/version").Result);
                // No installer stands in the v2 folder.
                Assert.Equal("\"1.0\"", client.GetStringAsync(fixture.WebApiAddress + "v2/software/version").Result);
            }
        }

        private static byte[] GetRequest(SnmpVersion version, params string[] oids)
        {
            var request = version == SnmpVersion.Version1 ? Snmp.MessageFactory.CreateV1Request() : Snmp.MessageFactory.CreateV2CRequest();
            request.Community = "public";
            request.MessageId = 77;
            request.Operation = SnmpOperation.Get;
            request.Error = Snmp.ErrorFactory.Create(0, SnmpErrorStatus.NoError);
            request.Variables = oids.Select(oid => Snmp.VariableFactory.CreateNull(oid)).ToList();
            return request.ToBytes();
        }

        private V1V2CResponseMessage PostSnmp(string sdaDeviceId, byte[] message)
        {
            using (var client = new HttpClient())
            {
                var content = new ByteArrayContent(message);
                content.Headers.ContentType = new MediaTypeHeaderValue("application/octet-stream");
                var response = client.PostAsync(fixture.WebUIAddress + "usb/" + sdaDeviceId + "/snmp", content).Result;
                Assert.Equal(HttpStatusCode.OK, response.StatusCode);
                return Snmp.MessageFactory.CreateResponse(response.Content.ReadAsByteArrayAsync().Result);
            }
        }

        private static string ValueText(ISnmpVariable variable)
        {
            var bytes = variable.Value as byte[];
            return bytes != null ? Encoding.UTF8.GetString(bytes) : variable.Value?.ToString();
        }

        /// <summary>
        /// A body as the agent sends it: the length of the text, then the text deflated.
        /// </summary>
        private static string Pack(string text)
        {
            var bytes = Encoding.UTF8.GetBytes(text);
            using (var packed = new MemoryStream())
            {
                packed.Write(BitConverter.GetBytes(bytes.Length), 0, 4);
                using (var deflate = new DeflateStream(packed, CompressionMode.Compress, true))
                {
                    deflate.Write(bytes, 0, bytes.Length);
                }

                return Convert.ToBase64String(packed.ToArray());
            }
        }
    }
}
