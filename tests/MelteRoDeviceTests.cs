using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using System.Xml.Linq;
using EapXmlRepository;
using EapNetworkLib;
using McoCommonLib.MCObjectModel;
using McoTranslation.Message;
using MelteRo;
using MelteRo.Binding;
using MelteRo.Pipes;
using Xunit;

namespace Tests
{
    /// <summary>
    /// MelteRo (001) with its shipped data (XForm, BindingItems, SupportedDevices, MCO definitions) against the
    /// printer stand-in (snmpd and LEDM over HTTP on 127.0.0.1): MCO device requests as the connector makes them
    /// (get, set, an item the model does not support, a wrong community), MCO validation and the supported models.
    /// </summary>
    public class MelteRoDeviceTests : IClassFixture<MelteRoDeviceTests.Printer>
    {
        private const string Model = "IXVEVO StandIn MFP M500";

        private readonly Printer printer;

        public MelteRoDeviceTests(Printer printer)
        {
            this.printer = printer;
        }

        [Fact]
        public void Get_ReadsItemsOverSnmpAndLedm()
        {
            McoDeviceResponse response = Run(RequestOperationType.Get, "public", new Mco("DeviceName"), new Mco("SerialNumber"), new Mco("DeviceAnnouncementEnable"));

            Assert.Equal(DeviceResultCode.DeviceSupported, response.DeviceResultCode);
            Assert.Equal(ResponseResultCode.Success, response.ResponseResultCode);
            Assert.Equal(Model, response.ResolvedDeviceInformation.ModelName);
            Assert.Equal(printer.StandIn.SerialNumber, response.ResolvedDeviceInformation.SerialNumber);
            Assert.Equal(printer.StandIn.DeviceName, Value(response, "DeviceName"));
            Assert.Equal(printer.StandIn.SerialNumber, Value(response, "SerialNumber"));
            Assert.Equal("Disabled", Value(response, "DeviceAnnouncementEnable"));
        }

        [Fact]
        public void Set_WritesItemsThatALaterGetReads()
        {
            string location = "Lab " + Guid.NewGuid().ToString("N").Substring(0, 6);

            McoDeviceResponse set = Run(RequestOperationType.Set, "public",
                new Mco("DeviceLocation", location), new Mco("DeviceAnnouncementConfigServer", "config.example.test"));
            McoDeviceResponse get = Run(RequestOperationType.Get, "public", new Mco("DeviceLocation"), new Mco("DeviceAnnouncementConfigServer"));

            Assert.All(set.McoResponses.Values, r => Assert.Equal(McoResultCode.Success, r.ResultCode));
            Assert.Equal(location, Value(get, "DeviceLocation"));
            Assert.Equal("config.example.test", Value(get, "DeviceAnnouncementConfigServer"));
        }

        [Fact]
        public void ItemTheModelDoesNotSupport_IsNotSupported()
        {
            McoDeviceResponse response = Run(RequestOperationType.Get, "public", new Mco("FaxHeaderName"), new Mco("DeviceContact"));

            Assert.Equal(McoResultCode.McoNotSupported, Result(response, "FaxHeaderName").ResultCode);
            Assert.Equal(McoResultCode.Success, Result(response, "DeviceContact").ResultCode);
            Assert.Equal(printer.StandIn.Contact, Value(response, "DeviceContact"));
        }

        [Fact]
        public void WrongCommunity_IsASnmpReadAuthenticationFailure()
        {
            McoDeviceResponse response = Run(RequestOperationType.Get, "not-the-community", new Mco("DeviceName"));

            Assert.Equal(DeviceResultCode.SnmpReadAuthenticationFailure, response.DeviceResultCode);
            Assert.Equal(CredentialAuthenticationResponse.Failed, response.DeviceAuthenticationResponse.SnmpV1ReadResponse);
        }

        [Fact]
        public void Validation_ChecksEachMcoAgainstTheModelsDefinitions()
        {
            var request = new McoValidationRequest { ModelName = Model, ValidationFor = ValidationType.Set };
            request.AddMcos(new[]
            {
                new Mco("DeviceName", "front desk"),
                new Mco("DeviceAnnouncementEnable", "Sometimes"),
                new Mco("SerialNumber", "X1"),
                new Mco("NoSuchItem", "1"),
            });

            var response = (McoValidationResponse)request.GetResponse();

            Assert.Equal(McoResultCode.Success, Result(response, "DeviceName").ResultCode);
            Assert.Equal(McoResultCode.Failed, Result(response, "DeviceAnnouncementEnable").ResultCode);
            Assert.Equal(McoResultReason.ReadOnlyMco, Result(response, "SerialNumber").ResultReason);
            Assert.Equal(McoResultCode.McoNotFound, Result(response, "NoSuchItem").ResultCode);
        }

        [Fact]
        public void Validation_FailsAListWhoseEarlierValueIsNotAllowed()
        {
            var request = new McoValidationRequest { ModelName = Model, ValidationFor = ValidationType.Set };
            request.AddMcos(new[]
            {
                new Mco("DeviceAnnouncementEnable", new List<object> { "Sometimes", "Enabled" }),
                new Mco("DeviceAnnouncementConfigServer", new List<string> { new string('a', 300), "config.example.test" }),
            });

            var response = (McoValidationResponse)request.GetResponse();

            Assert.Equal(McoResultCode.Failed, Result(response, "DeviceAnnouncementEnable").ResultCode);
            Assert.Equal(McoResultCode.Failed, Result(response, "DeviceAnnouncementConfigServer").ResultCode);
        }

        [Fact]
        public void SupportedModels_ListTheFamilysModels()
        {
            var family = (MCSupportedDeviceResponse)new MCSupportedDeviceRequest(MCFamily.EnterpriseMfp).GetResponse();
            var model = (MCSupportedDeviceResponse)new MCSupportedDeviceRequest("IXVEVO StandIn MFP M600").GetResponse();
            var unknown = (MCSupportedDeviceResponse)new MCSupportedDeviceRequest("Some Other Printer").GetResponse();

            Assert.Equal(new[] { "IXVEVO StandIn MFP M500", "IXVEVO StandIn MFP M600" }, family.SupportedDevices.Select(d => d.ModelName).OrderBy(n => n));
            Assert.Equal(MCFamily.EnterpriseMfp, model.SupportedDevices.Single().MCFamily);
            Assert.Equal(ResponseResultReason.NotMCSupportedDevice, unknown.ResponseResultReason);
        }

        [Fact]
        public void ManagementContract_OfATypeNotKnownIsNone()
        {
            Assert.Null(DeviceClassManagementContract.Create("MCT:VL1;MCL:EN;MCV:1.0;"));
            Assert.Equal(ManagementContractType.PR, DeviceClassManagementContract.Create("MCT:PR;MCL:EN;MCV:1.0;").ManagementContractType);
        }

        [Fact]
        public void DeviceClass_WithAManagementContractLoadsFromPrefixedXml()
        {
            XNamespace device = "urn:ixvevo:eap:device";
            var deviceClass = new XElement(device + "DeviceClass", new XElement(device + "DeviceClassType", "Printer"),
                new XElement(device + "DeviceClassManagementContract", new XElement(device + "MCLevel", "EN"), new XElement(device + "MCType", "MF"), new XElement(device + "MCVersion", "1.0")));
            var nsMgr = new System.Xml.XmlNamespaceManager(new System.Xml.NameTable());
            nsMgr.AddNamespace("ozdevice", device.NamespaceName);

            var spec = new DeviceClassSpecification(deviceClass, nsMgr, new XPathBuilder("ozdevice"));

            Assert.Equal(ManagementContractType.MF, spec.ManagementContract.ManagementContractType);
        }

        [Fact]
        public void NetworkManager_TakesThePasswordCheckFlagFromTheConfig()
        {
            // A copy of the test's folder whose MelteRo.dll.config turns the check on, loaded in a domain of its own.
            string folder = Path.Combine(Path.GetTempPath(), "melte-password-check-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(folder);
            foreach (string file in Directory.GetFiles(AppDomain.CurrentDomain.BaseDirectory))
            {
                File.Copy(file, Path.Combine(folder, Path.GetFileName(file)));
            }
            string config = Path.Combine(folder, "MelteRo.dll.config");
            File.WriteAllText(config, File.ReadAllText(config).Replace("\"usePasswordCheck\" value=\"false\"", "\"usePasswordCheck\" value=\"true\""));
            AppDomain domain = AppDomain.CreateDomain("password-check", null, new AppDomainSetup { ApplicationBase = folder });
            try
            {
                domain.DoCallBack(ReadPasswordCheck);
                Assert.True((bool)domain.GetData("usePasswordCheck"));
            }
            finally
            {
                AppDomain.Unload(domain);
                Directory.Delete(folder, true);
            }
        }

        private static void ReadPasswordCheck()
        {
            AppDomain.CurrentDomain.SetData("usePasswordCheck", NetworkManager.usePasswordCheck);
        }

        private static McoDeviceResponse Run(RequestOperationType operation, string community, params Mco[] mcos)
        {
            var device = new DeviceInformation
            {
                DeviceAddress = "127.0.0.1",
                DeviceCredentials = new DeviceCredentials { SnmpGetCommunityName = community, SnmpSetCommunityName = community == "public" ? "private" : community },
                RequestOperationType = operation,
            };
            var request = new McoDeviceRequest(device, mcos, false)
            {
                Options = new RequestOptions { EnablePrePing = true, VerifyReadAccess = true, SnmpTimeout = SnmpTimeout.CreateWithMilliseconds(1500), RetryLimit = 0 }
            };

            Assert.True(request.GetResponseAsync(CancellationToken.None).Wait(120000));
            return request.GetRequestedMcoDeviceResponse();
        }

        private static McoResponseResult Result(McoResponse response, string name)
        {
            return response.McoResponses.Single(r => r.Key.Name == name).Value;
        }

        private static object Value(McoResponse response, string name)
        {
            return response.McoResponses.Single(r => r.Key.Name == name).Key.Value;
        }

        /// <summary>
        /// The printer stand-in on free ports, with SNMP_PORT and HTTP_PORT pointing MelteRo at it.
        /// </summary>
        public sealed class Printer : IDisposable
        {
            public Printer()
            {
                string baseDirectory = AppDomain.CurrentDomain.BaseDirectory.TrimEnd(Path.DirectorySeparatorChar) + Path.DirectorySeparatorChar;
                EapDeviceManager.InitializeDirectories(baseDirectory, baseDirectory, Path.Combine(Path.GetTempPath(), "melte-device-tests") + Path.DirectorySeparatorChar);
                StandIn = new PrinterStandIn.PrinterStandIn();
                StandIn.SetResource(PrinterStandIn.Program.DeviceAnnouncementPath, PrinterStandIn.Program.DeviceAnnouncement);
                StandIn.Start();
                Environment.SetEnvironmentVariable("SNMP_PORT", StandIn.SnmpPort.ToString());
                Environment.SetEnvironmentVariable("HTTP_PORT", StandIn.HttpPort.ToString());
            }

            public PrinterStandIn.PrinterStandIn StandIn { get; }

            public void Dispose()
            {
                Environment.SetEnvironmentVariable("SNMP_PORT", null);
                Environment.SetEnvironmentVariable("HTTP_PORT", null);
                StandIn.Dispose();
            }
        }
    }
}
