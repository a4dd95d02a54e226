using System;
using System.Configuration;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using IXVEVO.Ralvidor.CommunicationLibrary;
using IXVEVO.Ralvidor.CommunicationLibrary.Snmp;
using IXVEVO.Ralvidor.CommunicationLibrary.Snmp.Composite;
using NetToolWorks.Snmp;
using SnmpErrorStatus = IXVEVO.Ralvidor.CommunicationLibrary.Snmp.SnmpErrorStatus;
using Xunit;

namespace Tests
{
    /// <summary>
    /// Debian's snmpd on 127.0.0.1 and a free port, with a v2c community and a SHA/AES authPriv v3 user.
    /// 016 is pointed at it through its SnmpPort setting.
    /// </summary>
    public sealed class SnmpdFixture : IDisposable
    {
        public const string Community = "public";
        public const string User = "privuser";
        public const string AuthPassword = "authpass123";
        public const string PrivPassword = "privpass123";
        public const string SysDescr = "Printer stand-in agent";

        private readonly Process snmpd;
        private readonly string directory;

        public SnmpdFixture()
        {
            int port;
            using (var probe = new UdpClient(new IPEndPoint(IPAddress.Loopback, 0)))
            {
                port = ((IPEndPoint)probe.Client.LocalEndPoint).Port;
            }

            directory = Path.Combine(Path.GetTempPath(), "snmpd-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(directory);
            string config = Path.Combine(directory, "snmpd.conf");
            File.WriteAllText(config, string.Join("\n",
                "agentAddress udp:127.0.0.1:" + port,
                "rocommunity " + Community + " 127.0.0.1",
                "createUser " + User + " SHA \"" + AuthPassword + "\" AES \"" + PrivPassword + "\"",
                "rouser " + User + " priv",
                "sysDescr " + SysDescr,
                ""));
            var start = new ProcessStartInfo("snmpd", "-f -C -Lf " + Path.Combine(directory, "snmpd.log") + " -c " + config + " --persistentDir=" + directory)
            {
                UseShellExecute = false,
                RedirectStandardOutput = true,
                RedirectStandardError = true
            };
            start.EnvironmentVariables["MIBS"] = string.Empty;
            start.EnvironmentVariables["MIBDIRS"] = directory;
            snmpd = Process.Start(start);
            snmpd.OutputDataReceived += (s, e) => { };
            snmpd.ErrorDataReceived += (s, e) => { };
            snmpd.BeginOutputReadLine();
            snmpd.BeginErrorReadLine();
            WaitUntilAnswering(port);

            SetSetting("SnmpPort", port);
            SetSetting("DefaultTimeoutMilliseconds", 1000);
            SetSetting("DefaultNumberRetries", 0);
            SetSetting("DefaultPingTimeoutMilliseconds", 1000);
        }

        public void Dispose()
        {
            if (!snmpd.HasExited)
            {
                snmpd.Kill();
                snmpd.WaitForExit(5000);
            }

            Directory.Delete(directory, true);
        }

        /// <summary>016's settings are internal to it; ApplicationSettingsBase's indexer sets them.</summary>
        private static void SetSetting(string name, int value)
        {
            Type settingsType = typeof(CompositeSnmp).Assembly.GetType("IXVEVO.Ralvidor.CommunicationLibrary.Settings");
            var settings = (ApplicationSettingsBase)settingsType.GetProperty("Default").GetValue(null);
            settings[name] = value;
        }

        private static void WaitUntilAnswering(int port)
        {
            byte[] request = new SnmpVersion2C { Community = Community, PDU = new GetPdu { RequestID = 1, Variables = { new SnmpNullVariable("1.3.6.1.2.1.1.1.0") } } }.Encode();
            using (var client = new UdpClient(new IPEndPoint(IPAddress.Loopback, 0)))
            {
                client.Client.ReceiveTimeout = 200;
                for (int attempt = 0; attempt < 50; attempt++)
                {
                    client.Send(request, request.Length, new IPEndPoint(IPAddress.Loopback, port));
                    try
                    {
                        IPEndPoint from = null;
                        client.Receive(ref from);
                        return;
                    }
                    catch (SocketException)
                    {
                        Thread.Sleep(100);
                    }
                }
            }

            throw new InvalidOperationException("snmpd did not start on port " + port);
        }
    }

    public class CommunicationLibraryTests : IClassFixture<SnmpdFixture>
    {
        private const string SysDescrOid = "1.3.6.1.2.1.1.1.0";
        private const string SysObjectIdOid = "1.3.6.1.2.1.1.2.0";
        private const string IfDescrColumn = "1.3.6.1.2.1.2.2.1.2";
        private static readonly DeviceAddress Agent = new DeviceAddress { HostAddress = "127.0.0.1" };

        private static SnmpGetRequest[] SystemRequests
        {
            get
            {
                return new[]
                {
                    new SnmpGetRequest { ObjectIdentifier = SysDescrOid, ObjectIdentifierType = SnmpOidType.OctetString },
                    new SnmpGetRequest { ObjectIdentifier = SysObjectIdOid, ObjectIdentifierType = SnmpOidType.ObjectIdentifier }
                };
            }
        }

        private static void AssertSystemValues(SnmpGetResponse[] responses)
        {
            Assert.Equal(2, responses.Length);
            Assert.Equal(SnmpOidType.OctetString, responses[0].ObjectIdentifierType);
            Assert.Equal(SnmpdFixture.SysDescr, Encoding.UTF8.GetString((byte[])responses[0].SnmpVariable.Value));
            Assert.Equal(SnmpOidType.ObjectIdentifier, responses[1].ObjectIdentifierType);
            Assert.Equal("1.3.6.1.4.1.8072.3.2.10", responses[1].SnmpVariable.Value);
        }

        [Fact]
        public async Task V2cReadsSystemValuesAndInterfaceTable()
        {
            var snmp = new CompositeSnmp();
            var credentials = new SnmpCredentials { Community = SnmpdFixture.Community };

            AssertSystemValues((await snmp.GetVariableBindingValuesAsync(Agent, credentials, SystemRequests)).ToArray());

            SnmpTableGetResponse table = (await snmp.GetTableValuesAsync(Agent, credentials, new[] { new SnmpTableGetRequest { TableObjectId = IfDescrColumn } }, 1000, 0)).Single();
            string[] interfaces = table.SnmpGetResponses.Select(r => Encoding.UTF8.GetString((byte[])r.SnmpVariable.Value)).ToArray();
            Assert.Contains("lo", interfaces);
            Assert.All(table.SnmpGetResponses, r => Assert.StartsWith(IfDescrColumn + ".", r.SnmpVariable.ObjectIdentifier));
        }

        [Fact]
        public async Task V2cWalksATableOfSeveralDozenRowsWithItsTimeout()
        {
            // snmpd's sysORTable: 3 columns of about 10 rows each, one get-next a row.
            var credentials = new SnmpCredentials { Community = SnmpdFixture.Community };

            var walk = new CompositeSnmp().GetTableValuesAsync(Agent, credentials, new[] { new SnmpTableGetRequest { TableObjectId = "1.3.6.1.2.1.1.9" } }, 1000, 0);

            Assert.Same(walk, await Task.WhenAny(walk, Task.Delay(10000)));
            Assert.True((await walk).Single().SnmpGetResponses.Count() >= 24);
        }

        [Fact]
        public async Task V2cTableWalkRetriedAfterATimeoutAddsNoRowTwice()
        {
            // A relay in front of snmpd drops the third and fourth requests: a row's v2c get-next and its v1 retry.
            var settings = (ApplicationSettingsBase)typeof(CompositeSnmp).Assembly.GetType("IXVEVO.Ralvidor.CommunicationLibrary.Settings").GetProperty("Default").GetValue(null);
            int agentPort = (int)settings["SnmpPort"];
            using (var relay = new UdpClient(new IPEndPoint(IPAddress.Loopback, 0)))
            using (var agent = new UdpClient(new IPEndPoint(IPAddress.Loopback, 0)) { Client = { ReceiveTimeout = 2000 } })
            {
                Task.Run(() =>
                {
                    for (int n = 1; ; n++)
                    {
                        try
                        {
                            IPEndPoint from = null, to = null;
                            byte[] request = relay.Receive(ref from);
                            if (n == 3 || n == 4) continue;
                            agent.Send(request, request.Length, new IPEndPoint(IPAddress.Loopback, agentPort));
                            byte[] answer = agent.Receive(ref to);
                            relay.Send(answer, answer.Length, from);
                        }
                        catch (Exception) { return; }
                    }
                });
                settings["SnmpPort"] = ((IPEndPoint)relay.Client.LocalEndPoint).Port;
                try
                {
                    var table = (await new CompositeSnmp().GetTableValuesAsync(Agent, new SnmpCredentials { Community = SnmpdFixture.Community }, new[] { new SnmpTableGetRequest { TableObjectId = "1.3.6.1.2.1.1.9.1.2" } }, 300, 1)).Single();
                    string[] oids = table.SnmpGetResponses.Select(r => r.SnmpVariable.ObjectIdentifier).ToArray();

                    Assert.True(oids.Length >= 8, string.Join(" ", oids));
                    Assert.Equal(oids.Distinct(), oids);
                }
                finally
                {
                    settings["SnmpPort"] = agentPort;
                }
            }
        }

        [Fact]
        public async Task V2cWithWrongCommunityTimesOutAndIsReportedAsACredentialFault()
        {
            // snmpd drops requests with an unknown community; the v2c get, its v1 retry and then the ping
            // (which succeeds) make the code report the credentials as rejected.
            var credentials = new SnmpCredentials { Community = "not-the-community" };
            var watch = Stopwatch.StartNew();

            await Assert.ThrowsAsync<SnmpCredentialException>(() => new CompositeSnmp().GetVariableBindingValuesAsync(Agent, credentials, SystemRequests, 500, 0));

            Assert.True(watch.ElapsedMilliseconds >= 1000, "both the v2c and the v1 request wait for their timeout");
        }

        [Fact]
        public async Task V3AuthPrivReadsTheSameValuesAndRejectsAWrongPassword()
        {
            var snmp = new CompositeSnmp();
            var credentials = new SnmpCredentials
            {
                V3Credential = new SnmpV3Credential(SnmpdFixture.User, SnmpV3AuthenticationAlgorithm.SHA, SnmpV3PrivacyAlgorithm.AES, SnmpdFixture.AuthPassword, SnmpdFixture.PrivPassword, string.Empty)
            };

            AssertSystemValues((await snmp.GetVariableBindingValuesAsync(Agent, credentials, SystemRequests)).ToArray());

            var wrong = new SnmpCredentials
            {
                V3Credential = new SnmpV3Credential(SnmpdFixture.User, SnmpV3AuthenticationAlgorithm.SHA, SnmpV3PrivacyAlgorithm.AES, "wrongpass123", SnmpdFixture.PrivPassword, string.Empty)
            };
            await Assert.ThrowsAsync<SnmpCredentialException>(() => snmp.GetVariableBindingValuesAsync(Agent, wrong, SystemRequests));
        }
    }

    /// <summary>
    /// Encoding and decoding against packets that net-snmp's own tools sent and received (snmpget -d against snmpd 5.9.3).
    /// </summary>
    public class SnmpCodecTests
    {
        // snmpget -v1 -c public 1.3.6.1.2.1.1.1.0
        private const string V1GetRequest = "302902010004067075626C6963A01C020473FCA115020100020100300E300C06082B060102010101000500";
        private const string V1GetResponse = "304802010004067075626C6963A23B020473FCA115020100020100302D302B06082B06010201010100041F54657374206167656E7420666F722074686520534E4D50206C696272617279";

        // snmpget -v2c -c public 1.3.6.1.2.1.1.1.0 1.3.6.1.2.1.1.2.0
        private const string V2GetRequest = "303702010104067075626C6963A02A020459EBD7FE020100020100301C300C06082B060102010101000500300C06082B060102010102000500";
        private const string V2GetResponse = "306002010104067075626C6963A253020459EBD7FE0201000201003045302B06082B06010201010100041F54657374206167656E7420666F722074686520534E4D50206C696272617279301606082B06010201010200060A2B06010401BF0803020A";

        // snmpgetnext -v2c -c public 1.3.6.1.2.1.1.3
        private const string V2GetNextRequest = "302802010104067075626C6963A11B0204658D61D5020100020100300D300B06072B0601020101030500";
        private const string V2GetNextResponse = "302B02010104067075626C6963A21E0204658D61D50201000201003010300E06082B0601020101030043020F85";

        // snmpset -v2c -c public 1.3.6.1.2.1.1.6.0 s NewPlace (read-only community: noAccess)
        private const string V2SetRequest = "303102010104067075626C6963A32402045A39CC2F0201000201003016301406082B0601020101060004084E6577506C616365";
        private const string V2SetResponse = "303102010104067075626C6963A22402045A39CC2F0201060201013016301406082B0601020101060004084E6577506C616365";

        [Theory]
        [InlineData(V1GetRequest, V1GetResponse, SnmpOperation.Get, SysDescr, SnmpOidType.OctetString, "Test agent for the SNMP library", SnmpErrorStatus.NoError)]
        [InlineData(V2GetRequest, V2GetResponse, SnmpOperation.Get, SysDescr, SnmpOidType.OctetString, "Test agent for the SNMP library", SnmpErrorStatus.NoError)]
        [InlineData(V2GetNextRequest, V2GetNextResponse, SnmpOperation.GetNext, "1.3.6.1.2.1.1.3", SnmpOidType.TimeTicks, "3973", SnmpErrorStatus.NoError)]
        [InlineData(V2SetRequest, V2SetResponse, SnmpOperation.Set, "1.3.6.1.2.1.1.6.0", SnmpOidType.OctetString, "NewPlace", SnmpErrorStatus.NoAccess)]
        public void MessageFactoryDecodesAndReencodesNetSnmpPackets(string requestHex, string responseHex, SnmpOperation operation, string requestOid, SnmpOidType responseType, string responseValue, SnmpErrorStatus status)
        {
            IV1V2CMessageFactory factory = new SnmpV1V2MessageClient().MessageFactory;
            byte[] requestBytes = Bytes(requestHex);
            byte[] responseBytes = Bytes(responseHex);

            V1V2CRequestMessage request = factory.CreateRequest(requestBytes);
            Assert.Equal("public", request.Community);
            Assert.Equal(operation, request.Operation);
            Assert.Equal(requestOid, request.Variables.First().ObjectIdentifier);
            Assert.Equal(requestBytes, request.ToBytes());

            V1V2CResponseMessage response = factory.CreateResponse(responseBytes);
            Assert.Equal(request.MessageId, response.MessageId);
            Assert.Equal(status, response.Error.Status);
            ISnmpVariable first = response.Variables.First();
            Assert.Equal(responseType, first.SnmpOidType);
            Assert.Equal(responseValue, first.Value is byte[] bytes ? Encoding.UTF8.GetString(bytes) : Convert.ToString(first.Value));
            Assert.Equal(responseBytes, response.ToBytes());
        }


        // A v1 response over 127 bytes has a long-form outer length, which moves the version byte.
        [Fact]
        public void MessageFactoryKeepsTheVersionOfAV1ResponseLongerThan127Bytes()
        {
            var v1 = new SnmpVersion1 { Community = "public", PDU = new ResponsePdu { RequestID = 7 } };
            v1.PDU.Variables.Add(new SnmpOctetStringVariable(SysDescr, new string('a', 200)));
            byte[] responseBytes = v1.Encode();

            V1V2CResponseMessage response = new SnmpV1V2MessageClient().MessageFactory.CreateResponse(responseBytes);

            Assert.Equal(responseBytes, response.ToBytes());
        }

        // snmpbulkget -v2c -c public -Cn0 -Cr2 ifSpeed ifInOctets
        private const string V2BulkRequest = "303902010104067075626C6963A52C0204222A5F05020100020102301E300D06092B06010201020201050500300D06092B060102010202010A0500";
        private const string V2BulkResponse = "306402010104067075626C6963A2570204222A5F0502010002010030493012060A2B0601020102020105014204009896803011060A2B060102010202010A0141032734F4300F060A2B060102010202010502420100300F060A2B060102010202010A02410100";

        // snmptrap -v1 -c public 1.3.6.1.4.1.8072 127.0.0.1 6 17 1234 sysName.0 s printer
        private const string V1Trap = "303D02010004067075626C6963A43006072B06010401BF0840047F000001020106020111430204D23015301306082B0601020101050004077072696E746572";

        // snmptrap -v2c / snmpinform -v2c -c public 1234 coldStart sysName.0 s printer
        private const string V2Trap = "305902010104067075626C6963A74C02043968910B020100020100303E300E06082B06010201010300430204D23017060A2B06010603010104010006092B0601060301010501301306082B0601020101050004077072696E746572";
        private const string V2Inform = "305902010104067075626C6963A64C020475BC5E02020100020100303E300E06082B06010201010300430204D23017060A2B06010603010104010006092B0601060301010501301306082B0601020101050004077072696E746572";

        // snmpget -v3 -l authPriv -u privuser -a SHA -A authpass123 -x AES -X privpass123 sysDescr.0:
        // the engine discovery report, then the encrypted request and response
        private const string V3DiscoveryReport = "30710201033011020435A9DFA2020300FFE30401000201030421301F041180001F888030D8800B82311F6B000000000201010201280400040004003036041180001F888030D8800B82311F6B000000000400A81F02046B686E880201000201003011300F060A2B060106030F01010400410103";
        private const string V3AuthPrivRequest = "30818C0201033011020435A9DFA1020300FFE3040107020103043D303B041180001F888030D8800B82311F6B0000000002010102012804087072697675736572040C2B8FCE819D1B6C9DC508A4F904087517FF830EDA4BA90435CD3B79554F41AFD55F36DB827EBF67F908546D5318D55A9877AE62D01767C054BAF280C2879A7713CEB297F7D329DCBBF5EB7AF5FF";
        private const string V3AuthPrivResponse = "3081AB0201033011020435A9DFA1020300FFE3040103020103043D303B041180001F888030D8800B82311F6B0000000002010102012804087072697675736572040C58A0B2CA2954F65F05088503040849EA748FC97885B704546A4ED15A80C558A48E2D8F7F1D4BE035730017F7448C393BFEF8A2640B8012B4F8A6F29DE5E211E2B0C6F6BB9D414020F35BE0B2AED338DC32F4D2DCD5446067D7F4AE4B43D2E14F416E4C52D726C5752435FAA6";

        [Fact]
        public void DecodesAndReencodesBulkTrapInformAndV3Packets()
        {
            var bulk = new SnmpVersion2C();
            bulk.Decode(Bytes(V2BulkRequest));
            var bulkPdu = Assert.IsType<GetBulkPdu>(bulk.PDU);
            Assert.Equal(0, bulkPdu.NonRepeaters);
            Assert.Equal(2, bulkPdu.MaxRepetitions);
            Assert.Equal(Bytes(V2BulkRequest), bulk.Encode());
            bulk.Decode(Bytes(V2BulkResponse));
            Assert.Equal(
                new[] { SnmpVariableType.Gauge32, SnmpVariableType.Counter32, SnmpVariableType.Gauge32, SnmpVariableType.Counter32 },
                bulk.PDU.Variables.Select(v => v.Type).ToArray());
            Assert.Equal("Gauge32", bulk.PDU.Variables[0].Type.ToString());
            Assert.Equal(Bytes(V2BulkResponse), bulk.Encode());

            var v1 = new SnmpVersion1();
            v1.Decode(Bytes(V1Trap));
            var trap = Assert.IsType<TrapPdu>(v1.PDU);
            Assert.Equal(new object[] { "1.3.6.1.4.1.8072", "127.0.0.1", 6, 17, 1234u }, new object[] { trap.Enterprise, trap.AgentAddress, trap.GenericTrap, trap.SpecificTrap, trap.TimeStamp });
            Assert.Equal("printer", ((SnmpOctetStringVariable)trap.Variables.Single()).Value);
            Assert.Equal(Bytes(V1Trap), v1.Encode());

            foreach (var notification in new[] { Tuple.Create(V2Trap, PduType.V2Trap), Tuple.Create(V2Inform, PduType.Inform) })
            {
                var v2 = new SnmpVersion2C();
                v2.Decode(Bytes(notification.Item1));
                Assert.Equal(notification.Item2, v2.PDU.Type);
                Assert.Equal("1.3.6.1.6.3.1.1.5.1", ((SnmpObjectIdentifierVariable)v2.PDU.Variables[1]).Value);
                Assert.Equal(Bytes(notification.Item1), v2.Encode());
            }

            var report = new SnmpVersion3();
            report.Decode(Bytes(V3DiscoveryReport));
            Assert.IsType<ReportPdu>(report.PDU);
            Assert.Equal("1.3.6.1.6.3.15.1.1.4.0", report.PDU.Variables.Single().ObjectIdentifier);
            byte[] engineId = report.Header.AuthoritiveEngineInformation.EngineID;
            Assert.Equal(17, engineId.Length);

            var secured = new SnmpVersion3();
            secured.Header.AuthenticationAlgorithm = SnmpAuthenticationAlgorithm.SHA1;
            secured.Header.PrivacyAlgorithm = SnmpPrivacyAlgorithm.AES;
            secured.Decode(Bytes(V3AuthPrivRequest), "authpass123", "privpass123");
            Assert.Equal(new[] { SysDescr }, secured.PDU.Variables.Select(v => v.ObjectIdentifier));
            Assert.Equal("privuser", secured.Header.Username);
            secured.Decode(Bytes(V3AuthPrivResponse), "authpass123", "privpass123");
            Assert.Equal("Test agent for the SNMP library", ((SnmpOctetStringVariable)secured.PDU.Variables.Single()).Value);
            Assert.Equal(engineId, secured.Header.Context.EngineID);

            // A digest made with another password is refused, as is a tampered message.
            Assert.Throws<NetToolWorks.Snmp.SnmpException>(() => secured.Decode(Bytes(V3AuthPrivResponse), "otherpass123", "privpass123"));
            byte[] tampered = Bytes(V3AuthPrivResponse);
            tampered[tampered.Length - 1] ^= 1;
            Assert.Throws<NetToolWorks.Snmp.SnmpException>(() => secured.Decode(tampered, "authpass123", "privpass123"));

            // What this library encodes with the keys, net-snmp's own decoding rules read back the same way.
            secured.Header.MessageFlags = SnmpMessageFlags.Authentication | SnmpMessageFlags.Privacy | SnmpMessageFlags.Reportable;
            byte[] encoded = secured.Encode("authpass123", "privpass123");
            var again = new SnmpVersion3();
            again.Header.AuthenticationAlgorithm = SnmpAuthenticationAlgorithm.SHA1;
            again.Header.PrivacyAlgorithm = SnmpPrivacyAlgorithm.AES;
            again.Decode(encoded, "authpass123", "privpass123");
            Assert.Equal("Test agent for the SNMP library", ((SnmpOctetStringVariable)again.PDU.Variables.Single()).Value);
        }

        private const string SysDescr = "1.3.6.1.2.1.1.1.0";

        internal static byte[] Bytes(string hex)
        {
            return Enumerable.Range(0, hex.Length / 2).Select(i => Convert.ToByte(hex.Substring(i * 2, 2), 16)).ToArray();
        }
    }
}
