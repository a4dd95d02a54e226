using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Configuration;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using EapNetworkLib;
using McoTranslation.Message;
using MelteRo;
using MelteRo.Pipes;
using MelteRo.Steps;
using Org.BouncyCastle.Asn1.X509;
using Org.BouncyCastle.Crypto;
using Org.BouncyCastle.Crypto.Generators;
using Org.BouncyCastle.Crypto.Operators;
using Org.BouncyCastle.Math;
using Org.BouncyCastle.Pkcs;
using Org.BouncyCastle.Security;
using Org.BouncyCastle.X509;
using Xunit;

namespace Tests
{
    /// <summary>
    /// MelteRo (001) steps run on a pipeline as PipelineFactory builds them from a transform (primitive, operand,
    /// parameters): Zebra printer settings, files and certificates over SGD/ZPL (against a label printer of the test's
    /// on a free port), the backup's callback address, the CSR subject-alternative-name check and the certificate usage
    /// lookup; and the WS event
    /// subscription, from transforms in the XML data, up to the device indication it raises.
    /// parameters): Zebra printer settings and files over SGD/ZPL (against a label printer of the test's on a free
    /// port), the backup's callback address and job polling, the microcontroller version check for retained jobs and
    /// the CSR subject-alternative-name check; and the WS event subscription, from transforms in the XML data, up to
    /// the device indication it raises.
    /// </summary>
    public class MelteRoStepsTests
    {
        static MelteRoStepsTests()
        {
            // As the program starts the library: logging and the XML data (transforms for the event subscription).
            string dataRoot = Path.Combine(Path.GetTempPath(), "melte-steps-" + Guid.NewGuid().ToString("N")) + Path.DirectorySeparatorChar;
            string directory = Path.Combine(dataRoot, "eap", "xml") + Path.DirectorySeparatorChar;
            Directory.CreateDirectory(directory);
            File.WriteAllText(directory + "XForm.xml",
                @"<xform:TransformEngineObjects xmlns:xform='urn:ixvevo:eap:xform' xmlns:xparam='urn:ixvevo:eap:xparam'>
                    <xform:Transforms>
                      <xform:Transform XFormId='SubscribeDeviceEvents'>
                        <xform:PipelineInputs><xparam:Parameter xparam:Name='package'>DeviceAlerts</xparam:Parameter></xform:PipelineInputs>
                        <xform:PipelineSteps>
                          <xform:PipelineStep><xform:Primitive>RegisterEventWs</xform:Primitive><xform:Operand>NotifyDeviceEvent</xform:Operand></xform:PipelineStep>
                        </xform:PipelineSteps>
                      </xform:Transform>
                      <xform:Transform XFormId='UnsubscribeDeviceEvents'>
                        <xform:PipelineSteps>
                          <xform:PipelineStep><xform:Primitive>UnRegisterEventWs</xform:Primitive></xform:PipelineStep>
                        </xform:PipelineSteps>
                      </xform:Transform>
                      <xform:Transform XFormId='NotifyDeviceEvent'>
                        <xform:PipelineInputs>
                          <xparam:Parameter xparam:Name='xmlDocName'>Event</xparam:Parameter>
                          <xparam:Parameter xparam:Name='xmlDocRootTag'>DeviceEvents</xparam:Parameter>
                        </xform:PipelineInputs>
                        <xform:PipelineSteps>
                          <xform:PipelineStep><xform:Primitive>CreateXmlDoc</xform:Primitive></xform:PipelineStep>
                          <xform:PipelineStep><xform:Primitive>GetEventParameter</xform:Primitive><xform:Operand>DeviceEvent</xform:Operand></xform:PipelineStep>
                          <xform:PipelineStep><xform:Primitive>AddXmlChild</xform:Primitive></xform:PipelineStep>
                          <xform:PipelineStep><xform:Primitive>GetXmlDoc</xform:Primitive><xform:Operand>ReturnAsString</xform:Operand></xform:PipelineStep>
                          <xform:PipelineStep><xform:Primitive>FireEvent</xform:Primitive></xform:PipelineStep>
                        </xform:PipelineSteps>
                      </xform:Transform>
                    </xform:Transforms>
                  </xform:TransformEngineObjects>");
            File.WriteAllText(directory + "XFormParams.xml", "<xparam:Parameters xmlns:xparam='urn:ixvevo:eap:xparam'/>");
            File.WriteAllText(directory + "BindingItems.xml", "<ozbind:BindingItems xmlns:ozbind='urn:ixvevo:eap:binding' xmlns:ozdevice='urn:ixvevo:eap:device'/>");
            EapDeviceManager.InitializeDirectories(AppDomain.CurrentDomain.BaseDirectory, dataRoot, Path.Combine(dataRoot, "log") + Path.DirectorySeparatorChar);
        }

        private static Pipeline PipelineWith(string primitive, string operand, ConfigItem item, object lastResult = null, Dictionary<string, object> parameters = null)
        {
            var pipeline = new Pipeline(new DeviceAccess("127.0.0.1", new DeviceCredentials()), new ConfigItemRequest(item), new RequestOptions());
            if (parameters != null)
            {
                pipeline.AddParameters(parameters);
            }

            PipelineStep step = new PipelineStepPrimitiveFactory().Create(primitive);
            step.Initialize(pipeline);
            step.Operand = operand;
            pipeline.AddStep(step);
            pipeline.LastResult = lastResult;
            return pipeline;
        }

        [Fact]
        public void ZebraSgdCommand_ReadsAndWritesThePrinterSetting()
        {
            using (var printer = new LabelPrinter())
            {
                printer.Settings["ip.snmp.enable"] = "off";

                Pipeline get = PipelineWith("SGDCommandsForZebra", "ip.snmp.enable", new ConfigItem("SnmpEnable"));
                Assert.Equal("off", get.Execute());
                Assert.Equal(McoResultCode.Success, get.ConfigItemResponse.Result);

                Pipeline set = PipelineWith("SGDCommandsForZebra", "ip.snmp.enable", new ConfigItem("SnmpEnable", "on"), "on",
                    new Dictionary<string, object> { { "ValueToSet", "on" } });
                set.Execute();
                Assert.Equal(McoResultCode.Success, set.ConfigItemResponse.Result);
                Assert.Equal("on", printer.Settings["ip.snmp.enable"]);
            }
        }

        [Fact]
        public void ZebraSgdCommand_FailsForAnUnknownSettingAndAValueThePrinterKeeps()
        {
            using (var printer = new LabelPrinter())
            {
                Pipeline unknown = PipelineWith("SGDCommandsForZebra", "no.such.setting", new ConfigItem("Unknown"));
                unknown.Execute();
                Assert.Equal(McoResultCode.McoNotSupported, unknown.ConfigItemResponse.Result);

                printer.Settings["device.friendly_name"] = "ZT410";
                printer.ReadOnly.Add("device.friendly_name");
                Pipeline set = PipelineWith("SGDCommandsForZebra", "device.friendly_name", new ConfigItem("FriendlyName", "Label1"), null,
                    new Dictionary<string, object> { { "ValueToSet", "Label1" } });
                set.Execute();
                Assert.Equal(McoResultCode.Failed, set.ConfigItemResponse.Result);
                Assert.Equal(McoResultReason.SetVerifyFailed, set.ConfigItemResponse.ResultReason);
            }
        }

        [Fact]
        public void ZebraDownloadFiles_StoresTheFileAndFindsItOnDriveE()
        {
            using (var printer = new LabelPrinter())
            {
                byte[] content = Encoding.ASCII.GetBytes("^XA^FO50,50^FDlabel^FS^XZ");
                Pipeline pipeline = PipelineWith("DownloadFilesZebra", null, new ConfigItem("Files", "x"), Convert.ToBase64String(content),
                    new Dictionary<string, object> { { "fileName", "E:LABEL.ZPL" } });

                pipeline.Execute();

                Assert.Equal(McoResultCode.Success, pipeline.ConfigItemResponse.Result);
                Assert.Equal(content, printer.Files["E:LABEL.ZPL"]);

                Pipeline noDrive = PipelineWith("DownloadFilesZebra", null, new ConfigItem("Files", "x"), Convert.ToBase64String(content),
                    new Dictionary<string, object> { { "fileName", "R:OTHER.ZPL" } });
                noDrive.Execute();
                Assert.Equal(McoResultReason.SetVerifyFailed, noDrive.ConfigItemResponse.ResultReason);
            }
        }

        [Fact]
        public void CertificateForZebra_LeavesNoPfxBehindWhenThePrinterCannotBeReached()
        {
            var closed = new TcpListener(IPAddress.Loopback, 0);
            closed.Start();
            Environment.SetEnvironmentVariable("ZEBRA_ZPL_PORT", ((IPEndPoint)closed.LocalEndpoint).Port.ToString());
            closed.Stop();
            try
            {
                byte[] pfx = SelfSignedPfx("secret");
                Pipeline pipeline = PipelineWith("CertificateForZebra", null, new ConfigItem("Certificate", "x"), Convert.ToBase64String(pfx),
                    new Dictionary<string, object> { { "ConnectionType", "Wired" }, { "password", "secret" } });

                pipeline.Execute();

                Assert.Equal(McoResultCode.Failed, pipeline.ConfigItemResponse.Result);
                Assert.DoesNotContain(Directory.GetFiles(Environment.CurrentDirectory),
                    name => new FileInfo(name).Length == pfx.Length && File.ReadAllBytes(name).SequenceEqual(pfx));
            }
            finally
            {
                Environment.SetEnvironmentVariable("ZEBRA_ZPL_PORT", null);
            }
        }

        [Fact]
        public void CreateBackup_SendsTheCallbackAddressOfTheSetting()
        {
            Configuration config = ConfigurationManager.OpenExeConfiguration(typeof(PipelineStep).Assembly.Location);
            config.AppSettings.Settings.Remove("BackupCallbackAddress");
            config.AppSettings.Settings.Add("BackupCallbackAddress", "http://127.0.0.1:7627/AsyncFunctionSink");
            config.Save();
            var device = new RecordingWebClient();
            Pipeline pipeline = PipelineWith("CreateBackup", null, new ConfigItem("Backup", "x"), null,
                new Dictionary<string, object> { { "encryptioncode", "secret" }, { "uncpath", @"\\host\share" } });
            ((PipelineStepCreateBackup)pipeline.GetStep(0)).WebClientFactory = device;

            pipeline.Execute();

            Assert.Contains("<Address xmlns=\"http://schemas.xmlsoap.org/ws/2004/08/addressing\">http://127.0.0.1:7627/AsyncFunctionSink</Address>", device.Posted.First());
            Assert.DoesNotContain("203.0.113.8", device.Posted.First());
        }

        [Fact]
        public void CreateBackupForDI_WaitsTillTheDeviceReportsTheJobCompleted()
        {
            var device = new BackupJobDevice("Processing", "Processing", "Completed");
            Pipeline pipeline = PipelineWith("CreateBackupForDI", null, new ConfigItem("Backup", "x"), null,
                new Dictionary<string, object> { { "url", "/DevMgmt/BackupRestoreMgmt/Jobs" }, { "password", "secret" } });
            ((PipelineStepCreateBackupForDI)pipeline.GetStep(0)).WebClientFactory = device;

            Assert.Equal("Completed", pipeline.Execute());
            Assert.Equal(McoResultCode.Success, pipeline.ConfigItemResponse.Result);
            Assert.Equal(3, device.JobPageReads);
        }

        [Fact]
        public void CheckMCVersionForRetainJob_OrdersMicrocontrollerVersionsByNumber()
        {
            Pipeline newer = PipelineWith("CheckMCVersionForRetainJob", null, new ConfigItem("StoredJobTimeout", "3 DAYS"), null,
                new Dictionary<string, object> { { "MCV", "10.0" }, { "ValueToSet", "3 DAYS" } });
            Assert.Equal("3 DAYS", newer.Execute());
            Assert.Equal(McoResultCode.Success, newer.ConfigItemResponse.Result);

            Pipeline inRange = PipelineWith("CheckMCVersionForRetainJob", null, new ConfigItem("StoredJobTimeout", "3 DAYS"), null,
                new Dictionary<string, object> { { "MCV", "4.0" }, { "ValueToSet", "3 DAYS" } });
            inRange.Execute();
            Assert.Equal(McoResultReason.ValueNotSupported, inRange.ConfigItemResponse.ResultReason);
        }

        [Fact]
        public void DecodeSanInCsr_TellsWhetherTheRequestHasSubjectAlternativeNames()
        {
            const string withSans = @"-----BEGIN CERTIFICATE REQUEST-----
MIH/MIGlAgEAMBIxEDAOBgNVBAMMB3ByaW50ZXIwWTATBgcqhkjOPQIBBggqhkjO
PQMBBwNCAAT5+L9o0D8dxk6vgmatxgonRiePQRcdO52BjH44/+QDWR6vG3N3oqFT
zj3K8LlfYGExyQlXHeldioxWJ8gFKVxdoDEwLwYJKoZIhvcNAQkOMSIwIDAeBgNV
HREEFzAVgg1wcmludGVyLmxvY2FshwR/AAABMAoGCCqGSM49BAMCA0kAMEYCIQDQ
eY6ojRcmeO3q5Pz1knJmVMBJjIoPiNpsee0bKf0kswIhAOE2DKIXoH4mlXUdFMYE
8femRZd/a0JMw64+ecfx2O3X
-----END CERTIFICATE REQUEST-----";
            const string withoutSans = @"-----BEGIN CERTIFICATE REQUEST-----
MIHMMHQCAQAwEjEQMA4GA1UEAwwHcHJpbnRlcjBZMBMGByqGSM49AgEGCCqGSM49
AwEHA0IABPn4v2jQPx3GTq+CZq3GCidGJ49BFx07nYGMfjj/5ANZHq8bc3eioVPO
PcrwuV9gYTHJCVcd6V2KjFYnyAUpXF2gADAKBggqhkjOPQQDAgNIADBFAiBsZl0F
Aujo4vnpm+cxbd/BEzlbXY0cO31QmSRz+QSJEQIhAJJGp+ELiFeHNtaFxEvx6vs4
+vuyUKE5KYlEDZ2KU8hq
-----END CERTIFICATE REQUEST-----";

            Assert.Equal(true, PipelineWith("DecodeSanInCsr", null, new ConfigItem("Csr"), withSans).Execute());
            Assert.Equal(false, PipelineWith("DecodeSanInCsr", null, new ConfigItem("Csr"), withoutSans).Execute());
            Pipeline garbage = PipelineWith("DecodeSanInCsr", null, new ConfigItem("Csr"), "<html>no request</html>");
            garbage.Execute();
            Assert.Equal(McoResultCode.Failed, garbage.ConfigItemResponse.Result);
        }

        [Fact]
        public void FirewallConfigForCdm_DropsWhatTheCapabilitiesReportAsFalse()
        {
            const string configuration = "{\"version\":\"1.0.0\",\"advancedSettings\":{\"ipv4Enabled\":true}," +
                "\"firewallRules\":[{\"ruleScope\":\"all\",\"ruleConfiguration\":{\"action\":\"allow\"}}]}";
            Pipeline pipeline = PipelineWith("FirewallConfigForCdm", "SetOperation", new ConfigItem("FirewallConfiguration"), configuration,
                new Dictionary<string, object> { { "FirewallCapability", "{\"advancedFirewallSettingsSupported\":false,\"customRuleScopeSupported\":false}" } });

            var sent = Newtonsoft.Json.Linq.JObject.Parse((string)pipeline.Execute());

            Assert.Null(sent["version"]);
            Assert.Null(sent["advancedSettings"]);
            Assert.Null(sent["firewallRules"][0]["ruleScope"]);
            Assert.Equal("allow", (string)sent["firewallRules"][0]["ruleConfiguration"]["action"]);
        }

        [Fact]
        public void Pipeline_RunsTheStepsAfterALabelGivenTwice()
        {
            // A duration read from the device, written back, and read again; the first two steps share a label.
            var pipeline = new Pipeline(new DeviceAccess("127.0.0.1", new DeviceCredentials()), new ConfigItemRequest(new ConfigItem("SessionIdleTimeout")), new RequestOptions());
            string[][] steps = { new[] { "Get", "Convert" }, new[] { "$Set", "Convert" }, new[] { "Get", null } };
            foreach (string[] operandAndLabel in steps)
            {
                PipelineStep step = new PipelineStepPrimitiveFactory().Create("ConvertToSeconds");
                step.Initialize(pipeline);
                step.Operand = operandAndLabel[0];
                step.LabelName = operandAndLabel[1];
                pipeline.AddStep(step);
            }
            pipeline.LastResult = "PT2M5S";

            Assert.Equal("125", pipeline.Execute());
        }

        [Fact]
        public void CertDeviceidentityusageCdm_FindsNoSelectedCertificateWhenNoThumbprintsWereRead()
        {
            Pipeline pipeline = PipelineWith("CertDeviceidentityusageCdm", null, new ConfigItem("CertificateUsage"), null,
                new Dictionary<string, object> { { "url", "/cdm/certificate/v1/certificates" }, { "selectorValue", "0a1b2c" } });

            Assert.Equal(string.Empty, pipeline.Execute());
            Assert.Equal(McoResultCode.Success, pipeline.ConfigItemResponse.Result);
        }

        [Fact]
        public void SetSnmpV3CredentialsCdm_FailsWhenTheDeviceReadsBackOtherAlgorithms()
        {
            var parameters = new Dictionary<string, object>
            {
                { "url", "/cdm/snmp/v1/snmpV3Config" }, { "username", "admin3" }, { "authPassword", "authsecret" },
                { "privacyPassword", "privsecret" }, { "authProtocol", "SHA" }, { "privacyProtocol", "AES" }
            };
            var keeping = new CdmDevice("{\"snmpV3Config\":{\"enabled\":\"true\",\"authenticationAlgorithm\":\"md5\",\"privacyAlgorithm\":\"des\"}}", false);
            Pipeline kept = PipelineWith("SetSnmpV3CredentialsCdm", null, new ConfigItem("SnmpV3Credentials", "x"), "x", parameters);
            ((PipelineStepSetSnmpV3CredentialsCdm)kept.GetStep(0)).XmlRest = keeping;

            kept.Execute();

            Assert.Equal(McoResultCode.Failed, kept.ConfigItemResponse.Result);
            Assert.Equal(McoResultReason.SetVerifyFailed, kept.ConfigItemResponse.ResultReason);

            // Algorithms named with their key size are read back as the device stores them.
            parameters["authProtocol"] = "SHA256";
            parameters["privacyProtocol"] = "AES256";
            var applying = new CdmDevice("{}", true);
            Pipeline applied = PipelineWith("SetSnmpV3CredentialsCdm", null, new ConfigItem("SnmpV3Credentials", "x"), "x", parameters);
            ((PipelineStepSetSnmpV3CredentialsCdm)applied.GetStep(0)).XmlRest = applying;

            applied.Execute();

            Assert.Equal(McoResultCode.Success, applied.ConfigItemResponse.Result);
        }

        [Fact]
        public void EmailServerSetCdm_SetsThePasswordOfTheDefaultServerOnly()
        {
            const string servers = "{\"servers\":[{\"isDefault\":\"false\",\"serverUsage\":{\"email\":\"false\",\"fax\":\"true\"},\"credential\":{\"password\":\"fax\"}}," +
                "{\"isDefault\":\"true\",\"smtpServerId\":\"s2\",\"serverAddress\":\"smtp.test\",\"serverUsage\":{\"email\":\"true\"},\"credential\":{\"password\":\"old\"}}]}";
            Pipeline pipeline = PipelineWith("EmailServerSetCdm", "digitalSend", new ConfigItem("EmailPassword-DigitalSend", "0:new"), servers,
                new Dictionary<string, object>
                {
                    { "ServersOnDeviceAtStarting", servers }, { "url", "/cdm/email/v1/smtpServers" }, { "valueToSet", "0:new" },
                    { "jsonPath", "servers[?(@.isDefault == 'true' && @.serverUsage.email == 'true')].credential.password" }
                });
            ((PipelineStepEmailServerSetCdm)pipeline.GetStep(0)).XmlRest = new CdmDevice(servers, false);

            var sent = Newtonsoft.Json.Linq.JObject.Parse((string)pipeline.Execute());

            Assert.Equal("fax", (string)sent["servers"][0]["credential"]["password"]);
            Assert.Equal("new", (string)sent["servers"][1]["credential"]["password"]);
        }

        [Fact]
        public void SetMcoValueToJson_SendsAnEmptyListForAnEmptyCollectionSet()
        {
            var metadata = new McoCommonLib.MCObjectModel.McoMetadata(McoCommonLib.CapabilityValueType.McoCollectionSet)
            {
                Identifier = new McoCommonLib.MCObjectModel.McoIdentifier(new McoCommonLib.Identifier { Value = "CdmPath:lan:network.lans" })
            };
            metadata.Capabilities["SelectorMcos"] = null;
            var item = new ConfigItem("Lans", new List<object>());
            item.AddParameter("McoMetadata", metadata);
            item.AddParameter("IsComplex", true);
            Pipeline pipeline = PipelineWith("SetMcoValueToJson", null, item, "{\"network\":{\"lans\":[{\"name\":\"a\"}]}}", new Dictionary<string, object>
            {
                { "McoItems", new List<ConfigItemRequest> { new ConfigItemRequest(item) } }, { "listForEachItemValue", "ticketName" }, { "ticketName", "lan" }
            });

            Assert.Empty(Newtonsoft.Json.Linq.JObject.Parse((string)pipeline.Execute())["lans"]);
        }

        [Fact]
        public void SetMcoValueToJson_SetsAnExactValueAtAPathTheTicketDoesNotHoldYet()
        {
            var metadata = new McoCommonLib.MCObjectModel.McoMetadata(McoCommonLib.CapabilityValueType.String)
            {
                Identifier = new McoCommonLib.MCObjectModel.McoIdentifier(new McoCommonLib.Identifier { Value = "CdmPath:net:network.hostName" })
            };
            var item = new ConfigItem("HostName", "printer1");
            item.AddParameter("McoMetadata", metadata);
            item.AddParameter("McoAttributes", new List<McoCommonLib.MCObjectModel.McoAttribute> { McoCommonLib.MCObjectModel.McoAttribute.UseExactJsonValueToSet });
            Pipeline pipeline = PipelineWith("SetMcoValueToJson", null, item, "{\"network\":{\"ipv4\":{\"enabled\":true}}}", new Dictionary<string, object>
            {
                { "McoItems", new List<ConfigItemRequest> { new ConfigItemRequest(item) } }, { "listForEachItemValue", "ticketName" }, { "ticketName", "net" }
            });

            var sent = Newtonsoft.Json.Linq.JObject.Parse((string)pipeline.Execute());

            Assert.Equal("printer1", (string)sent["network"]["hostName"]);
            Assert.True((bool)sent["network"]["ipv4"]["enabled"]);
        }

        [Fact]
        public void JsonToXml_KeepsTheApostrophesAndDoubleQuotesOfAString()
        {
            Pipeline pipeline = PipelineWith("JsonToXml", null, new ConfigItem("Note"), "{\"note\":\"it's \\\"on\\\"\",\"path\":\"C:\\\\\"}");

            Assert.Equal("<root><note>it's \"on\"</note><path>C:\\</path></root>", pipeline.Execute());
            Assert.NotEqual(McoResultCode.Failed, pipeline.ConfigItemResponse.Result);
        }

        [Fact]
        public void AdaptorConfigCdm_ReadsAPcConnectedDevicesWrappedJsonWithItsCharactersAsSent()
        {
            var access = new DeviceAccess("127.0.0.1", new DeviceCredentials()) { PcConnectedAccess = new PCConnectedAccess() };
            var pipeline = new Pipeline(access, new ConfigItemRequest(new ConfigItem("Location")), new RequestOptions());
            pipeline.AddParameters(new Dictionary<string, object> { { "jsonPath", "location" } });
            PipelineStep step = new PipelineStepPrimitiveFactory().Create("AdaptorConfigCdm");
            step.Initialize(pipeline);
            pipeline.AddStep(step);
            pipeline.LastResult = "<string xmlns=\"http://schemas.microsoft.com/2003/10/Serialization/\">"
                + "{\"eth0\":{\"ipv4\":{\"address\":{\"ip\":\"127.0.0.1\"}},\"location\":\"R&amp;D &lt;lab 2&gt;\"}}</string>";

            Assert.Equal("R&D <lab 2>", pipeline.Execute());
        }

        [Fact]
        public void SetAndVerifyMcoValueJson_KeepTheTicketWhenNoListForEachItemValueIsGiven()
        {
            foreach (string primitive in new[] { "SetMcoValueToJson", "VerifyMcoValueFromJson" })
            {
                Pipeline pipeline = PipelineWith(primitive, null, new ConfigItem("Lans"), "{}",
                    new Dictionary<string, object> { { "McoItems", new List<ConfigItemRequest>() } });

                Assert.Equal("{}", pipeline.Execute());
            }
        }

        [Fact]
        public void SubscriptionOperationsAndGetIPsec_KeepAnAnswerThatHoldsTheText404()
        {
            using (var device = new WebDevice("{\"events\":[{\"sequenceNumber\":1404}]}"))
            {
                Pipeline events = PipelineWith("SubscriptionOperations", null, new ConfigItem("RetrieveRealTimeEvent"), null, new Dictionary<string, object>
                {
                    { "url", "/cdm/eventing/v1/events" }, { "inputValue", "sub1" }, { "sequenceNumber", "1403" }, { "port", device.Port }
                });
                Assert.Equal(device.Body, events.Execute());

                Pipeline rules = PipelineWith("GetIPsec", null, new ConfigItem("RetrieveOrDeleteIPSecRules"), null, new Dictionary<string, object>
                {
                    { "url", "/IPsec/PolicyRules" }, { "inputValue", "Config" }, { "ID", "7" }, { "port", device.Port }
                });
                Assert.Equal(device.Body, rules.Execute());
            }
        }

        [Fact]
        public void GetIPsec_ReadsTheRuleOfTheIdGivenAlone()
        {
            using (var device = new WebDevice("<PolicyRule/>"))
            {
                Pipeline rule = PipelineWith("GetIPsec", null, new ConfigItem("RetrieveOrDeleteIPSecRules"), null,
                    new Dictionary<string, object> { { "url", "/IPsec/PolicyRules" }, { "ID", "7" }, { "port", device.Port } });

                Assert.Equal(device.Body, rule.Execute());
                Assert.Equal(new[] { "/IPsec/PolicyRules/Config/7" }, device.Paths);
            }
        }

        [Fact]
        public void SmartUX_ListsNoSolutionIdentifiersWhenTheDeviceHasNoButtons()
        {
            Pipeline pipeline = PipelineWith("SmartUX", "ListSolutionIdentifiersOXPd", new ConfigItem("SolutionIdentifiers"),
                "<Body><GetTopLevelButtonRecordsResponse><GetTopLevelButtonRecordsResult/></GetTopLevelButtonRecordsResponse></Body>");

            Assert.Equal(string.Empty, pipeline.Execute());
            Assert.Equal(McoResultCode.Success, pipeline.ConfigItemResponse.Result);
        }

        [Fact]
        public void GetSSIDList_DecodesEveryNetworkNameInOrder()
        {
            // "HomeNet", an unnamed network, and the Japanese name of UTF-8 bytes E6 97 A5 E6 9C AC.
            Pipeline pipeline = PipelineWith("GetSSIDList", null, new ConfigItem("SsidList"), "486F6D654E6574|00|E697A5E69CAC");

            Assert.Equal("HomeNet|Unnamed Network|\u65E5\u672C", pipeline.Execute());
        }

        [Fact]
        public void LostMessageNotification_SendsNoBodyLeftFromAnEarlierDevice()
        {
            var step = (PipelineStepLostMessageNotification)PipelineWith("LostMessageNotification", null, new ConfigItem("LostMessaging", "x")).GetStep(0);
            Assert.Contains("\"lostMessagingEnabled\":\"True\"", step.JsonStructure("true", null, "7", "DI"));

            // An EN device needs the message list; without one nothing is built for it.
            Assert.Equal(string.Empty, step.JsonStructure("true", null, "7", "EN"));
        }

        [Fact]
        public void RegisterAuthenticationAgent_FailsForADomainOutOfFormat()
        {
            var parameters = new Dictionary<string, object>
            {
                { "dictionaryKeyNames", "AgentId|Name|Domain|WebAppDomain" }, { "AgentId", Guid.NewGuid().ToString() }, { "Name", "Badge" },
                { "LocalizedName", "Badge" }, { "LocalizedDescription", "Badge sign-in" }, { "EnablePrePromptCheck", "true" },
                { "EnableSignoutNotification", "false" }, { "SignoutNotificationMaxRetries", "3" }, { "SignoutNotificationRetryInterval", "60" },
                { "WebAppUri", "https://auth.example.test/app" }, { "AuthUri", "https://auth.example.test/agent" }, { "AuthConnectionTimeout", "30" },
                { "AuthResponseTimeout", "30" }, { "UserName", "agent" }, { "Password", "secret" }, { "WebAppUserName", "app" },
                { "WebAppPassword", "secret" }, { "Domain", "1234" }
            };
            Pipeline pipeline = PipelineWith("RegisterAuthenticationAgent", null, new ConfigItem("AuthenticationAgent", "x"), "x", parameters);

            pipeline.Execute();

            Assert.Equal(McoResultCode.Failed, pipeline.ConfigItemResponse.Result);
            Assert.Equal(McoResultReason.InvalidInput, pipeline.ConfigItemResponse.ResultReason);
        }

        [Fact]
        public void SnmpV3CredentialsZebra_FailsWhenThePrinterJsonPortCannotBeReached()
        {
            // Nothing listens on 127.0.0.1:9200, the printer's fixed JSON port, so the user is never created; the
            // socket error goes on to the device request, as the step's other errors do.
            using (var printer = new LabelPrinter())
            {
                printer.Settings["ip.snmpv3"] = "off";
                Pipeline pipeline = PipelineWith("SnmpV3CredentialsZebra", null, new ConfigItem("SnmpV3Credentials", "x"), null,
                    new Dictionary<string, object>
                    {
                        { "username", "fleet" }, { "authPassword", "authsecret" }, { "authProtocol", "SHA" },
                        { "privacyPassword", "privsecret" }, { "privacyProtocol", "AES" }, { "protectedModePassword", "1234" }
                    });

                Assert.Throws<SocketException>(() => pipeline.Execute());
                Assert.Equal(McoResultCode.Failed, pipeline.ConfigItemResponse.Result);
            }
        }

        [Fact]
        public void StatisticsAgent_ReportsAnEmptyAgentIdAsInvalidInput()
        {
            Pipeline pipeline = PipelineWith("StatisticsAgent", "CheckAgentId", new ConfigItem("StatisticsAgent", "x"), "x",
                new Dictionary<string, object> { { "AgentId", string.Empty } });

            pipeline.Execute();

            Assert.Equal(McoResultCode.Failed, pipeline.ConfigItemResponse.Result);
            Assert.Equal(McoResultReason.InvalidInput, pipeline.ConfigItemResponse.ResultReason);
        }

        [Fact]
        public void SetVerifyBootloaderSnmp_KeepsThePasswordOutOfTheDetailsOfAWriteBackTimeout()
        {
            var credentials = new DeviceCredentials { BootLoaderPassword = "Boot-Secret-7" };
            var pipeline = new Pipeline(new DeviceAccess("127.0.0.1", credentials), new ConfigItemRequest(new ConfigItem("BootLoaderPassword", "Boot-Secret-7")),
                new RequestOptions { IgnoreDSSManagementServer = true });
            pipeline.ConfigItemResponse.DeviceResponse = new DeviceResponse(null);
            var step = (PipelineStepSetVerifyBootloaderSnmp)new PipelineStepPrimitiveFactory().Create("SetVerifyBootloaderSnmp");
            step.Initialize(pipeline);
            step.Operand = "BootLoaderPassword";
            step.SnmpManager = new TimingOutSnmp();
            pipeline.AddStep(step);
            pipeline.LastResult = "Boot-Secret-7";

            pipeline.Execute();

            Assert.Equal(McoResultCode.Failed, pipeline.ConfigItemResponse.Result);
            var details = pipeline.ConfigItemResponse.ResultDetails;
            Assert.DoesNotContain(details.AllKeys.SelectMany(key => details.GetValues(key)), detail => detail.Contains("Boot-Secret-7"));
        }

        [Fact]
        public void VerifySCNUsingSnmpSet_MatchesTheWriteCommunityAndLeavesTheContactAsItWas()
        {
            using (var printer = new PrinterStandIn.PrinterStandIn())
            {
                printer.Start(41200, 41201, 41202, 41203);
                Environment.SetEnvironmentVariable("SNMP_PORT", printer.SnmpPort.ToString());
                try
                {
                    Pipeline pipeline = PipelineWith("VerifySCNUsingSnmpSet", null, new ConfigItem("SnmpSetCommunityName"), null,
                        new Dictionary<string, object> { { "matchValue", printer.WriteCommunity } });

                    Assert.Equal("SET_Match", pipeline.Execute());
                    var get = new System.Diagnostics.ProcessStartInfo("snmpget", $"-v2c -c {printer.ReadCommunity} -Oqv 127.0.0.1:{printer.SnmpPort} 1.3.6.1.2.1.1.4.0")
                    {
                        RedirectStandardOutput = true,
                        UseShellExecute = false
                    };
                    using (var process = System.Diagnostics.Process.Start(get))
                    {
                        Assert.Equal(printer.Contact, process.StandardOutput.ReadToEnd().Trim().Trim('"'));
                    }
                }
                finally
                {
                    Environment.SetEnvironmentVariable("SNMP_PORT", null);
                }
            }
        }

        [Fact]
        public void VerifyEventResponse_FailsWhenTheResponseHoldsNoEventCategory()
        {
            Pipeline pipeline = PipelineWith("VerifyEventResponse", "EntityEventHistory", new ConfigItem("RetrieveSubscriptionDetails"), null,
                new Dictionary<string, object> { { "verifyPath", "$.eventCategory" }, { "deviceResponse", "{\"subscriptionId\":\"7\"}" } });

            pipeline.Execute();

            Assert.Equal(McoResultCode.Failed, pipeline.ConfigItemResponse.Result);
        }

        [Fact]
        public void EventSubscription_RaisesTheDeviceIndicationForEachEventTillUnsubscribed()
        {
            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            string sinkUri = "http://127.0.0.1:" + ((IPEndPoint)listener.LocalEndpoint).Port + "/DeviceEventSink";
            listener.Stop();
            var indications = new BlockingCollection<DeviceIndicationEventArgs>();
            EventHandler<DeviceIndicationEventArgs> handler = (sender, e) => indications.Add(e);
            EapDeviceManager.Instance.DeviceIndication += handler;
            var access = new DeviceAccess("127.0.0.1", new DeviceCredentials());
            try
            {
                IPipeline subscribe = PipelineFactory.Instance.BuildInternalPipeline("SubscribeDeviceEvents", access, new RequestOptions());
                subscribe.Parameters.Add("sinkUri", sinkUri);
                subscribe.Execute();
                Assert.Equal(McoResultCode.Success, subscribe.ConfigItemResponse.Result);

                HttpResponseMessage reply = PostEvent(sinkUri, "<Alert xmlns='urn:test:alerts'>paper jam</Alert>");

                Assert.Equal(HttpStatusCode.OK, reply.StatusCode);
                Assert.True(indications.TryTake(out DeviceIndicationEventArgs indication, 10000));
                Assert.Equal(IPAddress.Loopback, indication.DeviceAddress);
                Assert.Equal("paper jam", System.Xml.Linq.XElement.Parse(indication.XmlEventPayload).Value);

                PipelineFactory.Instance.BuildInternalPipeline("UnsubscribeDeviceEvents", access, new RequestOptions()).Execute();
                Assert.Null(SubscriptionManager.Instance.GetSubscription(IPAddress.Loopback));
                PostEvent(sinkUri, "<Alert xmlns='urn:test:alerts'>toner low</Alert>");
                Assert.False(indications.TryTake(out indication, 1000));
            }
            finally
            {
                EapDeviceManager.Instance.DeviceIndication -= handler;
            }
        }

        /// <summary>A PFX holding a self-signed certificate and its private key, as a user installs on a printer.</summary>
        private static byte[] SelfSignedPfx(string password)
        {
            var keyGenerator = new RsaKeyPairGenerator();
            keyGenerator.Init(new KeyGenerationParameters(new SecureRandom(), 2048));
            AsymmetricCipherKeyPair keys = keyGenerator.GenerateKeyPair();
            var generator = new X509V3CertificateGenerator();
            generator.SetSerialNumber(BigInteger.One);
            generator.SetIssuerDN(new X509Name("CN=printer"));
            generator.SetSubjectDN(new X509Name("CN=printer"));
            generator.SetNotBefore(DateTime.UtcNow.AddDays(-1));
            generator.SetNotAfter(DateTime.UtcNow.AddDays(1));
            generator.SetPublicKey(keys.Public);
            X509Certificate certificate = generator.Generate(new Asn1SignatureFactory("SHA256WITHRSA", keys.Private));
            Pkcs12Store store = new Pkcs12StoreBuilder().Build();
            store.SetKeyEntry("printer", new AsymmetricKeyEntry(keys.Private), new[] { new X509CertificateEntry(certificate) });
            using (var stream = new MemoryStream())
            {
                store.Save(stream, password.ToCharArray(), new SecureRandom());
                return stream.ToArray();
            }
        }

        /// <summary>Sends a WS event (SOAP 1.2, WS-Addressing 2004/08) as a printer does.</summary>
        private static HttpResponseMessage PostEvent(string sinkUri, string body)
        {
            string envelope = "<s:Envelope xmlns:s='http://www.w3.org/2003/05/soap-envelope' xmlns:a='http://schemas.xmlsoap.org/ws/2004/08/addressing'>"
                + "<s:Header><a:Action s:mustUnderstand='1'>http://www.hp.com/schemas/imaging/con/service/devicealerts/2009/06/16/DeviceEvent</a:Action>"
                + "<a:To s:mustUnderstand='1'>" + sinkUri + "</a:To></s:Header><s:Body>" + body + "</s:Body></s:Envelope>";
            using (var client = new HttpClient())
            {
                return client.PostAsync(sinkUri, new StringContent(envelope, Encoding.UTF8, "application/soap+xml")).Result;
            }
        }

        /// <summary>A device's web service that records the tickets posted to it and answers each with a fault.</summary>
        private sealed class RecordingWebClient : IEapWebClientFactory, IEapWebClient
        {
            public ConcurrentQueue<string> Posted { get; } = new ConcurrentQueue<string>();

            public CookieContainer Cookies { get; } = new CookieContainer();

            public IEapWebClient Create(string address, IInternalHttpClientFactory factory = null, IWebProxy proxy = null) => this;

            public EapHttpResponseMessage<string> UploadString(EapHttpRequestMessage request)
            {
                Posted.Enqueue(request.Content.ReadAsStringAsync().Result);
                return new HttpStringResponseMessage(new HttpResponseMessage(HttpStatusCode.InternalServerError) { Content = new StringContent("<Fault/>") });
            }

            public EapHttpResponseMessage<byte[]> DownloadData(EapHttpRequestMessage request) => throw new NotSupportedException();

            public EapHttpResponseMessage<string> DownloadString(EapHttpRequestMessage request) => throw new NotSupportedException();

            public EapHttpResponseMessage<byte[]> UploadData(EapHttpRequestMessage request) => throw new NotSupportedException();

            public EapHttpResponseMessage<string> CallOtpServiceKey(EapHttpRequestMessage requestMessage) => throw new NotSupportedException();
        }

        /// <summary>A device whose SNMP write-back times out after the set was queued.</summary>
        private sealed class TimingOutSnmp : INetworkManagerSnmp
        {
            public void ClearSnmpCache(DeviceAddress address) => throw new NotSupportedException();

            public string GetSnmpValue(IPipeline pipeline, string oid, string oidtype) => throw new NotSupportedException();

            public string GetSnmpValue(IPipeline pipeline, string oid, string oidtype, NetLibDeviceCredentials credentialsOverride) => throw new NotSupportedException();

            public List<SnmpSetting> GetSnmpVarbindValues(IPipeline pipeline, List<SnmpSetting> snmpVarbind) => throw new NotSupportedException();

            public SnmpSetting CreateSnmpSetting(IPipeline pipeline, string oid, string oidtype) => throw new NotSupportedException();

            public void SetSnmpValue(IPipeline pipeline, string oid, string oidType, string value, bool verifySet, bool ignoreExceptions)
            {
            }

            public void SetSnmpValue(IPipeline pipeline, string oid, string oidType, string value, NetLibDeviceCredentials credentialsOverride) => throw new NotSupportedException();

            public void SetSnmpValue(IPipeline pipeline, string oid, string oidType, string value, bool verifySet, bool ignoreExceptions, int setDelay) => throw new NotSupportedException();

            public void SnmpWriteBackCache(DeviceAddress address) => throw new EapSnmpTimeoutException("timed out");
        }

        /// <summary>
        /// A device's CDM resource: reads give its document, and a write replaces the document when the device applies
        /// what it is sent.
        /// </summary>
        private sealed class CdmDevice : INetworkManagerXmlRest
        {
            private readonly bool applies;

            private string document;

            public CdmDevice(string document, bool applies)
            {
                this.document = document;
                this.applies = applies;
            }

            public EapHttpResponseMessage<string> GetRawData(IPipeline pipeline, string url) =>
                new HttpStringResponseMessage(new HttpResponseMessage(HttpStatusCode.OK) { Content = new StringContent(document) });

            public EapHttpResponseMessage<string> SetRawData(IPipeline pipeline, string url, string setTicket)
            {
                if (applies)
                {
                    document = setTicket;
                }

                return new HttpStringResponseMessage(new HttpResponseMessage(HttpStatusCode.OK) { Content = new StringContent(string.Empty) });
            }

            public string GetXmlRestValue(IPipeline pipeline, string url, XmlSelectionParams selParams, HttpRequestOptions options, string getTicket) => throw new NotSupportedException();

            public void SetXmlRestValue(IPipeline pipeline, string url, XmlSelectionParams selParams, HttpRequestOptions options, string getTicket, string setTicket, string value) => throw new NotSupportedException();

            public XmlRestResponse SetXmlRestValueNow(IPipeline pipeline, string url, XmlSelectionParams selParams, HttpRequestOptions options, string getTicket, string setTicket, string value) => throw new NotSupportedException();

            public XmlRestResponse XmlRestWriteBackCache(DeviceAddress device) => throw new NotSupportedException();

            public EapHttpResponseMessage<string> SetRawData(IPipeline pipeline, string url, int timeOut, MultipartFormDataContent setTicket) => throw new NotSupportedException();

            public EapHttpResponseMessage<byte[]> GetRawDataByte(IPipeline pipeline, string url) => throw new NotSupportedException();
        }

        /// <summary>
        /// A device's backup job: the POST is answered with the job's Location, and each read of the job page gives
        /// the next of the given job states (the last one stays).
        /// </summary>
        private sealed class BackupJobDevice : IEapWebClientFactory, IEapWebClient
        {
            private readonly Queue<string> states;

            public BackupJobDevice(params string[] states)
            {
                this.states = new Queue<string>(states);
            }

            public int JobPageReads { get; private set; }

            public CookieContainer Cookies { get; } = new CookieContainer();

            public IEapWebClient Create(string address, IInternalHttpClientFactory factory = null, IWebProxy proxy = null) => this;

            public EapHttpResponseMessage<string> UploadString(EapHttpRequestMessage request)
            {
                var response = new HttpResponseMessage(HttpStatusCode.Created) { Content = new StringContent(string.Empty) };
                response.Headers.TryAddWithoutValidation("Location", "http://{device_name}:8080/DevMgmt/BackupRestoreMgmt/Jobs/1");
                return new HttpStringResponseMessage(response);
            }

            public EapHttpResponseMessage<string> DownloadString(EapHttpRequestMessage request)
            {
                JobPageReads++;
                string state = states.Count > 1 ? states.Dequeue() : states.Peek();
                return new HttpStringResponseMessage(new HttpResponseMessage(HttpStatusCode.OK)
                {
                    Content = new StringContent("<j:Job xmlns:j=\"http://www.hp.com/schemas/imaging/con/ledm/jobs/2009/04/30\"><j:JobState>" + state + "</j:JobState></j:Job>")
                });
            }

            public EapHttpResponseMessage<byte[]> DownloadData(EapHttpRequestMessage request) => throw new NotSupportedException();

            public EapHttpResponseMessage<byte[]> UploadData(EapHttpRequestMessage request) => throw new NotSupportedException();

            public EapHttpResponseMessage<string> CallOtpServiceKey(EapHttpRequestMessage requestMessage) => throw new NotSupportedException();
        }

        /// <summary>A device's web server on 127.0.0.1 and a free port: it answers every GET with the body given and keeps the paths asked for.</summary>
        private sealed class WebDevice : IDisposable
        {
            private readonly HttpListener listener = new HttpListener();

            public WebDevice(string body)
            {
                Body = body;
                var free = new TcpListener(IPAddress.Loopback, 0);
                free.Start();
                Port = ((IPEndPoint)free.LocalEndpoint).Port;
                free.Stop();
                listener.Prefixes.Add("http://127.0.0.1:" + Port + "/");
                listener.Start();
                new Thread(Serve) { IsBackground = true }.Start();
            }

            public string Body { get; }

            public int Port { get; }

            public ConcurrentQueue<string> Paths { get; } = new ConcurrentQueue<string>();

            public void Dispose() => listener.Close();

            private void Serve()
            {
                try
                {
                    while (true)
                    {
                        HttpListenerContext context = listener.GetContext();
                        Paths.Enqueue(context.Request.Url.AbsolutePath);
                        byte[] bytes = Encoding.UTF8.GetBytes(Body);
                        context.Response.OutputStream.Write(bytes, 0, bytes.Length);
                        context.Response.Close();
                    }
                }
                catch (HttpListenerException)
                {
                }
                catch (ObjectDisposedException)
                {
                }
            }
        }

        /// <summary>
        /// A label printer's port 9100 on 127.0.0.1 and a free port (ZEBRA_ZPL_PORT points the connections at it):
        /// it answers SGD getvar and "do file.dir", keeps setvar values (except read-only ones) and files sent with
        /// ZPL ~DY, and deletes them on ^ID.
        /// </summary>
        private sealed class LabelPrinter : IDisposable
        {
            private readonly TcpListener listener = new TcpListener(IPAddress.Loopback, 0);

            public LabelPrinter()
            {
                listener.Start();
                Environment.SetEnvironmentVariable("ZEBRA_ZPL_PORT", ((IPEndPoint)listener.LocalEndpoint).Port.ToString());
                new Thread(Accept) { IsBackground = true }.Start();
            }

            public ConcurrentDictionary<string, string> Settings { get; } = new ConcurrentDictionary<string, string>();

            public HashSet<string> ReadOnly { get; } = new HashSet<string>();

            public ConcurrentDictionary<string, byte[]> Files { get; } = new ConcurrentDictionary<string, byte[]>();

            public void Dispose()
            {
                listener.Stop();
                Environment.SetEnvironmentVariable("ZEBRA_ZPL_PORT", null);
            }

            private void Accept()
            {
                try
                {
                    while (true)
                    {
                        TcpClient client = listener.AcceptTcpClient();
                        new Thread(() => Serve(client)) { IsBackground = true }.Start();
                    }
                }
                catch (SocketException)
                {
                }
                catch (ObjectDisposedException)
                {
                }
            }

            private void Serve(TcpClient client)
            {
                using (client)
                using (NetworkStream stream = client.GetStream())
                {
                    var pending = new List<byte>();
                    var buffer = new byte[4096];
                    int count;
                    try
                    {
                        while ((count = stream.Read(buffer, 0, buffer.Length)) > 0)
                        {
                            pending.AddRange(buffer.Take(count));
                            while (TakeCommand(pending, stream))
                            {
                            }
                        }
                    }
                    catch (IOException)
                    {
                    }
                }
            }

            /// <summary>Handles the first whole command in the bytes received, and tells whether there was one.</summary>
            private bool TakeCommand(List<byte> pending, NetworkStream stream)
            {
                string text = Encoding.ASCII.GetString(pending.ToArray());
                if (text.StartsWith("~DY"))
                {
                    string[] header = text.Split(new[] { ',' }, 6);
                    if (header.Length < 6)
                    {
                        return false;
                    }

                    int size = int.Parse(header[3]);
                    int start = text.Length - header[5].Length;
                    if (pending.Count < start + size)
                    {
                        return false;
                    }

                    Files[header[0].Substring(3) + "." + header[2]] = pending.Skip(start).Take(size).ToArray();
                    pending.RemoveRange(0, start + size);
                    return true;
                }

                int end = text.IndexOf(text.StartsWith("^XA") ? "^XZ" : "\r\n", StringComparison.Ordinal);
                if (end < 0)
                {
                    return false;
                }

                string command = text.Substring(0, end);
                pending.RemoveRange(0, end + (text.StartsWith("^XA") ? 3 : 2));
                string[] quoted = command.Split('"').Where((part, index) => index % 2 == 1).ToArray();
                string answer = null;
                if (command.StartsWith("! U1 getvar"))
                {
                    answer = Settings.TryGetValue(quoted[0], out string value) ? value : "?";
                }
                else if (command.StartsWith("! U1 setvar") && !ReadOnly.Contains(quoted[0]))
                {
                    Settings[quoted[0]] = quoted[1];
                }
                else if (command.StartsWith("! U1 do") && quoted[0] == "file.dir")
                {
                    string drive = quoted[1].Substring(0, 2);
                    answer = "- DIR " + quoted[1] + "\r\n" + string.Concat(Files.Keys.Where(name => name.StartsWith(drive)).Select(name => "* " + name + "  " + Files[name].Length + "\r\n"));
                }
                else if (command.StartsWith("^XA^ID"))
                {
                    Files.TryRemove(command.Substring(6, command.IndexOf("^FS", StringComparison.Ordinal) - 6), out _);
                }

                if (answer != null)
                {
                    byte[] bytes = Encoding.ASCII.GetBytes("\"" + answer + "\"");
                    stream.Write(bytes, 0, bytes.Length);
                }

                return true;
            }
        }
    }
}
