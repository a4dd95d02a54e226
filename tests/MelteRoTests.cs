using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Threading;
using System.Xml.Linq;
using EapNetworkLib;
using McoCommonLib;
using McoCommonLib.MCObjectModel;
using McoTranslation.CustomProcessors.A4EquivalentImpressionsCounts;
using McoTranslation.CustomProcessors.AccessControlPermissionsCdm;
using McoTranslation.CustomProcessors.AccessControlPermissionsJedi;
using McoTranslation.CustomProcessors.ControlPanelDisplayText;
using McoTranslation.CustomProcessors.CountTotals;
using McoTranslation.CustomProcessors.DefaultLighterDarker;
using McoTranslation.CustomProcessors.ImpressionsCountsByMediaSize;
using McoTranslation.CustomProcessors.IpSec;
using McoTranslation.CustomProcessors.IpsecFeatureJedi;
using McoTranslation.CustomProcessors.ReturnValueForItemNotSupported;
using McoTranslation.CustomProcessors.ScanToCopy;
using McoTranslation.CustomProcessors.SheetCountsByMediaSize;
using McoTranslation.CustomProcessors.TotalPrintModeImpressionsCounts;
using McoTranslation.Message;
using MelteRo;
using MelteRo.Binding;
using Xunit;

namespace Tests
{
    /// <summary>
    /// MelteRo (001) with its XML repository (040): the MCO device request job and its response processors, typed
    /// configuration item values read through BindingItems.xml, and package tickets built from PackageDocumentDescriptions.xml.
    /// One class, so the singletons that load the XML data once see the data written here first.
    /// </summary>
    public class MelteRoTests
    {
        private static readonly string DataDirectory = CreateDataDirectory();

        private static string CreateDataDirectory()
        {
            string dataRoot = Path.Combine(Path.GetTempPath(), "melte-tests-" + Guid.NewGuid().ToString("N")) + Path.DirectorySeparatorChar;
            string directory = Path.Combine(dataRoot, "eap", "xml") + Path.DirectorySeparatorChar;
            Directory.CreateDirectory(directory);
            File.WriteAllText(directory + "BindingItems.xml",
                @"<ozbind:BindingItems xmlns:ozbind='urn:test:binding' xmlns:ozdevice='urn:test:device'>
                    <ozbind:ConfigurationItem ozbind:Id='Copies'>
                      <ozbind:ValueType>Int</ozbind:ValueType>
                      <ozbind:ValueContents>List</ozbind:ValueContents>
                    </ozbind:ConfigurationItem>
                    <ozbind:ConfigurationItem ozbind:Id='Duplex'>
                      <ozbind:ValueType>Bool</ozbind:ValueType>
                      <ozbind:ValueContents>Value</ozbind:ValueContents>
                      <ozbind:ItemDependencies><ozbind:ItemDependency>Copies</ozbind:ItemDependency></ozbind:ItemDependencies>
                    </ozbind:ConfigurationItem>
                  </ozbind:BindingItems>");
            File.WriteAllText(directory + "PackageDocumentDescriptions.xml",
                @"<PackageDocumentDescriptions xmlns='urn:test:packages'>
                    <Package id='Margins'>
                      <Document id='Set' default='true'><m:Margins xmlns:m='urn:test:device'><m:To><ValueHint name='ToHeader' type='StringType'/></m:To><m:Top><ValueHint name='TopMargin' type='StringType'/></m:Top><m:Bottom><ValueHint name='BottomMargin' type='StringType'/></m:Bottom><m:Tray><ValueHint name='Trays' type='StringListType'/></m:Tray></m:Margins></Document>
                    </Package>
                  </PackageDocumentDescriptions>");
            EapDeviceManager.InitializeDirectories(AppDomain.CurrentDomain.BaseDirectory, dataRoot, Path.Combine(dataRoot, "log") + Path.DirectorySeparatorChar);
            return dataRoot;
        }

        [Fact]
        public void McoDeviceRequest_RunsOnTheDeviceManagerAndCompletes()
        {
            Assert.NotNull(DataDirectory);
            var request = new McoDeviceRequest(
                new DeviceInformation { DeviceAddress = "127.0.0.1", DeviceCredentials = new DeviceCredentials(), RequestOperationType = RequestOperationType.Get },
                new List<Mco> { new Mco("DeviceName") })
            { Options = new RequestOptions { EnablePrePing = false } };
            Guid completedId = Guid.Empty;
            request.DeviceRequestHandler.McoDeviceRequestCompleted += (sender, e) => completedId = e.McoDeviceRequestId;

            Assert.True(request.GetResponseAsync(CancellationToken.None).Wait(60000));

            Assert.Equal(request.Id, completedId);
            McoDeviceResponse response = request.GetRequestedMcoDeviceResponse();
            Assert.NotNull(response);
            Assert.Contains(response.McoResponses.Keys, mco => mco.Name == "DeviceName");
        }

        [Fact]
        public void McoDevicesRequest_NewWayReportsAFailedDeviceRequest()
        {
            var request = new McoDevicesRequest();
            request.AddMco(new Mco("DeviceName"));
            request.AddDevice(new DeviceInformation { DeviceCredentials = new DeviceCredentials() });

            Assert.Throws<EapException>(() => request.NewwayGetResponseAsync().GetAwaiter().GetResult());
        }

        [Fact]
        public void ConfigItemTypedValue_FollowsTheBindingItemTypes()
        {
            var copies = new ConfigItem("Copies", "1|2|3");
            var duplex = new ConfigItem("Duplex", "True");

            Assert.Equal(new List<object> { 1, 2, 3 }, (List<object>)copies.TypedValue);
            Assert.Equal(true, duplex.TypedValue);
            MelteRo.Binding.ItemConfigOz duplexItem;
            Assert.True(MelteRo.Binding.BindingFactory.Instance.GetConfigItem("Duplex", out duplexItem));
            Assert.True(duplexItem.IsDependentItem);
            Assert.Equal(new[] { "Copies" }, duplexItem.ItemDependencies);
        }

        [Fact]
        public void SetXmlTicket_FillsThePackageDocument()
        {
            var device = new DeviceAddress { HostAddress = "127.0.0.1" };
            var settings = new List<XmlRestSetting>
            {
                new XmlRestSetting("/margins", "/m:Margins/m:Top", null, "Margins.Set.TopMargin", "10"),
                new XmlRestSetting("/margins", "/m:Margins/m:Tray", null, "Margins.Set.Trays", "A4|Letter"),
            };

            XDocument ticket = new XmlRestManager().GenerateSetXmlTicket(device, settings);

            XNamespace m = "urn:test:device";
            Assert.Equal("10", ticket.Root.Element(m + "Top").Value);
            Assert.Equal(string.Empty, ticket.Root.Element(m + "Bottom").Value);
            Assert.Equal(new[] { "A4", "Letter" }, ticket.Root.Elements(m + "Tray").Select(e => e.Value));
            Assert.Equal("https://127.0.0.1:443/margins", ticket.Root.Element(m + "To").Value);
        }

        private static McoDeviceResponse CountTotalsResponse()
        {
            var response = new McoDeviceResponse();
            response.AddMcoResponse(new Mco("CountTotals", null, McoType.Complex), new McoResponseResult());
            foreach (var counter in new[] { new Mco("TotalAutoSensePrintModeImpressionsCounts", "12"), new Mco("TotalImpressionsCounts", "30") })
            {
                counter.Metadata = new McoMetadata(CapabilityValueType.Double);
                response.AddMcoResponse(counter, new McoResponseResult(McoResultCode.Success, McoResultReason.None));
            }
            return response;
        }

        [Fact]
        public void CountTotals_GathersEveryCounterWhenTheEntryComesEmpty()
        {
            McoDeviceResponse fleetAware = CountTotalsResponse();
            Assert.True(new CountTotalsMcoResponseProcessorForFleetAware(fleetAware, RequestOperationType.Get).Process("CountTotals"));
            McoDeviceResponse oz = CountTotalsResponse();
            Assert.True(new CountTotalsMcoResponseProcessorForOZ(oz, RequestOperationType.Get).Process("CountTotals"));

            foreach (McoDeviceResponse response in new[] { fleetAware, oz })
            {
                var totals = (List<Mco>)response.McoResponses.Keys.Single(m => m.Name == "CountTotals").Value;
                Assert.Equal(new[] { "TotalAutoSensePrintModeImpressionsCounts", "TotalImpressionsCounts" }, totals.Select(m => m.Name));
                Assert.Equal(12.0, totals[0].Value);
                Assert.Equal(30.0, Convert.ToDouble(totals[1].Value));
                Assert.Equal(new[] { "CountTotals" }, response.McoResponses.Keys.Select(m => m.Name));
            }
        }

        [Fact]
        public void ImpressionsByPrintMode_SumsEachCounterOfTheImpressionsEntry()
        {
            Func<string, double, Mco> counter = (name, value) =>
            {
                var mco = new Mco(name, value);
                ReturnMetadata.GetMetaDataForDouble(mco);
                return mco;
            };
            var impressions = new Mco("Impressions", new Collection<List<Mco>>
            {
                new List<Mco> { counter("BlankSides", 2), counter("ColorImpressions", 10), counter("MonochromeImpressions", 30), counter("TotalImpressions", 40) },
                new List<Mco> { counter("BlankSides", 3), counter("ColorImpressions", 5), counter("MonochromeImpressions", 15), counter("TotalImpressions", 20) },
            }, McoType.Complex);
            ReturnMetadata.GetMetaDataForMcoCollectionSet(impressions);
            var byPrintMode = new Mco("ImpressionsCountsByPrintMode", new List<Mco> { impressions }, McoType.Complex);
            ReturnMetadata.GetMetaDataForMcoSet(byPrintMode);
            var total = new Mco("TotalPrintModeImpressionsCounts", new List<Mco>(), McoType.Complex);
            var response = new McoDeviceResponse();
            response.AddMcoResponse(total, new McoResponseResult { ResultCode = McoResultCode.Success });
            response.AddMcoResponse(byPrintMode, new McoResponseResult { ResultCode = McoResultCode.Success });

            Assert.True(new TPMicMcoResponseProcessor(response, RequestOperationType.Get).Process(total.Name));

            var counters = ((List<Mco>)total.Value).ToDictionary(mco => mco.Name, mco => mco.Value);
            Assert.Equal(5.0, counters["ImpressionsBlankSides"]);
            Assert.Equal(15.0, counters["ImpressionsColorImpressions"]);
            Assert.Equal(45.0, counters["ImpressionsMonochromeImpressions"]);
            Assert.Equal(60.0, counters["ImpressionsTotalImpressions"]);
        }

        [Fact]
        public void ManagementContractId_ReadsLevelAndVersionInEitherOrderAndAnyCulture()
        {
            CultureInfo culture = Thread.CurrentThread.CurrentCulture;
            Thread.CurrentThread.CurrentCulture = new CultureInfo("de-DE");
            try
            {
                var versionBeforeLevel = DeviceClassManagementContract.Create("MCType:MF|MCVersion:1.1|MCLevel:CDM");
                var levelBeforeVersion = DeviceClassManagementContract.Create("MCType:PR|MCLevel:EN|MCVersion:2.5");

                Assert.NotNull(versionBeforeLevel);
                Assert.Equal(ManagementContractType.MF, versionBeforeLevel.ManagementContractType);
                Assert.Equal(ManagementContractLevel.CDM, versionBeforeLevel.ManagementContractLevel);
                Assert.Equal(1.1m, versionBeforeLevel.Version);
                Assert.Equal("MCType:MF|MCVersion:1.1|MCLevel:CDM", versionBeforeLevel.McidNormalized);
                Assert.Equal(ManagementContractLevel.EN, levelBeforeVersion.ManagementContractLevel);
                Assert.Equal(2.5m, levelBeforeVersion.Version);
            }
            finally
            {
                Thread.CurrentThread.CurrentCulture = culture;
            }
        }

        [Fact]
        public void McoGetRequest_NeedsAFamilyOrAModel()
        {
            var response = (McoGetResponse)new McoGetRequest(MCFamily.Unknown, null).GetResponse();

            Assert.Equal(ResponseResultCode.Failed, response.ResponseResultCode);
            Assert.Equal(ResponseResultReason.UnknownMCFamilyAndEmptyOrNullDeviceModelName, response.ResponseResultReason);
            Assert.Empty(response.Mcos);
        }

        [Fact]
        public void ImpressionsByMediaSizeResponse_CountsEachSizeFromItsOwnCounters()
        {
            var response = new McoDeviceResponse();
            var sizes = new Collection<List<Mco>>
            {
                new List<Mco> { new Mco("MediaSizeName", "A4"), new Mco("SimplexMono", "100"), new Mco("DuplexMono", "40") },
                new List<Mco> { new Mco("MediaSizeName", "Letter"), new Mco("SimplexMono", "10") },
            };
            var impressions = new Mco("ImpressionsCountsByMediaSize", null, McoType.Complex);
            response.AddMcoResponse(impressions, new McoResponseResult());
            response.AddMcoResponse(new Mco("ImpressionsCountsHelper", new List<Mco> { new Mco("Counters", sizes, McoType.Complex) }, McoType.Complex), new McoResponseResult());
            response.AddMcoResponse(new Mco("ImpressionBasedDuplexCountSupported", "True"), new McoResponseResult());

            Assert.True(new IcbmsMcoResponseProcessorForOZ(response, RequestOperationType.Get).Process("ImpressionsCountsByMediaSize"));

            var rows = (Collection<List<Mco>>)((List<Mco>)impressions.Value).Single(mco => mco.Name == "Impressions").Value;
            Assert.Equal(new[] { 140.0, 10.0 }, rows.Select(row => (double)row.Single(mco => mco.Name == "MonochromeImpressions").Value));
        }

        [Fact]
        public void SheetCountsByMediaSizeResponse_DropsOnlyTheSizesWithoutCounts()
        {
            var sizes = new Collection<List<Mco>>
            {
                new List<Mco> { new Mco("MediaSizeName", "A4"), new Mco("Sheets", "100") },
                new List<Mco> { new Mco("MediaSizeName", "A5") },
                new List<Mco> { new Mco("MediaSizeName", "Letter"), new Mco("Sheets", "10") },
            };
            var sheetCounts = new Mco("SheetCountsByMediaSize", new List<Mco> { new Mco("Sheets", sizes, McoType.Complex) }, McoType.Complex);
            var response = new McoDeviceResponse();
            response.AddMcoResponse(sheetCounts, Success());

            Assert.True(new SheetCountsByMediaSizeMcoResponseProcessorForDI(response, RequestOperationType.Get).Process("SheetCountsByMediaSize"));

            var rows = (Collection<List<Mco>>)((List<Mco>)sheetCounts.Value)[0].Value;
            Assert.Equal(new[] { "A4", "Letter" }, rows.Select(row => (string)row[0].Value));
        }

        [Fact]
        public void ControlPanelDisplayTextResponse_ConvertsItsOwnItemAndLeavesTheOthers()
        {
            var total = new Mco("TotalImpressionsCounts", 30.0);
            var displayText = new Mco("ControlPanelDisplayText", "Ready");
            var response = new McoDeviceResponse();
            response.AddMcoResponse(total, Success());
            response.AddMcoResponse(displayText, Success());

            Assert.True(new ControlPanelDisplayTextResponseProcessor(response, RequestOperationType.Get).Process("ControlPanelDisplayText"));

            Assert.Equal(30.0, total.Value);
            Assert.Equal("Ready", displayText.Value);
        }

        [Fact]
        public void ScanToCopyResponse_ReportsTheCopyCountAsSet()
        {
            var processor = new ScanToCopyResponseProcessor(new McoDeviceResponse(), RequestOperationType.Get);

            Dictionary<string, string> preset = processor.xmlParse(
                "<Preset><ScanSettings><NumberOfCopies>3</NumberOfCopies></ScanSettings><CopySettings><LighterDarker>3</LighterDarker></CopySettings></Preset>");

            Assert.Equal("3", preset["NoOfCopies"]);
            Assert.Equal("4", preset["Darkness"]);
        }

        [Fact]
        public void DefaultLighterDarker_ASetValueOnAnOlderModelReadsBackAsSet()
        {
            MCInfo olderModel = MCInfo.CreateMCInfoFromString("MCType:MF|MCLevel:DI|MCVersion:1.5");
            var lighterDarker = new Mco("DefaultLighterDarker", "5");
            var request = new McoDeviceRequest(
                new DeviceInformation { DeviceAddress = "127.0.0.1", DeviceCredentials = new DeviceCredentials(), RequestOperationType = RequestOperationType.Set },
                new List<Mco> { lighterDarker }) { MCInfo = olderModel };
            Assert.True(new DldMcoRequestProcessorForDI(request, RequestOperationType.Set).Process("DefaultLighterDarker"));

            var stored = new Mco("DefaultLighterDarker", lighterDarker.Value);
            var response = new McoDeviceResponse { MCInfo = olderModel };
            response.AddMcoResponse(stored, Success());
            Assert.True(new DldMcoResponseProcessorForDI(response, RequestOperationType.Get).Process("DefaultLighterDarker"));

            Assert.Equal("1", lighterDarker.Value);
            Assert.Equal("5", stored.Value);
        }

        [Fact]
        public void A4ImpressionsResponse_DerivesMonoWhenTheDeviceGivesNoMonoValue()
        {
            var counts = new List<Mco>
            {
                new Mco("ImpressionsTotalImpressions", "100", McoType.Simple),
                new Mco("ImpressionsColorImpressions", "40", McoType.Simple),
                new Mco("ImpressionsMonochromeImpressions", null, McoType.Simple),
            };
            var response = new McoDeviceResponse();
            response.AddMcoResponse(new Mco("A4EquivalentImpressions", counts, McoType.Complex), Success());
            response.AddMcoResponse(new Mco("ColourSupport", "True", McoType.Simple), Success());

            Assert.True(new A4EquivalentImpressionsMcoResponseProcessorForFleetAware(response, RequestOperationType.Get).Process("A4EquivalentImpressions"));

            Assert.Equal(60, counts.Single(mco => mco.Name == "ImpressionsMonochromeImpressions").Value);
        }

        [Fact]
        public void JediAccessControlResponse_ListsAPermissionSharedByReadOnlyRolesOnce()
        {
            var builtIn = new Collection<List<Mco>> { Role("deviceUser", "copy") };
            var response = new McoDeviceResponse();
            response.AddMcoResponse(new Mco("AccessControlPermissions", null, McoType.Complex), Success());
            response.AddMcoResponse(new Mco("AccessControlPermissionsForBuiltInRoles", builtIn, McoType.Complex), Success());
            response.AddMcoResponse(new Mco("AccessControlPermissionsForCustomRoles", new Collection<List<Mco>>(), McoType.Complex), Success());
            response.AddMcoResponse(new Mco("AccessControlPermissionsForAdmin",
                new Collection<List<Mco>> { Role("deviceAdministrator", "copy", "print"), Role("serviceID", "print") }, McoType.Complex), Success());

            Assert.True(new AccessControlResponseProcessor(response, RequestOperationType.Get).Process("AccessControlPermissions"));

            var userPermissions = (Collection<List<Mco>>)builtIn[0].Single(mco => mco.Name == "Permissions").Value;
            Assert.Equal(new[] { "copy=True", "print=False" }, userPermissions.Select(pair => pair[0].Value + "=" + pair[1].Value));
        }

        [Fact]
        public void IpSecProcessors_ReportAFailureInsteadOfSuccess()
        {
            var ipSec = new Mco("IPSec", new List<Mco> { new Mco("IPsecState", "enabled") }, McoType.Complex);
            var request = new McoDeviceRequest(
                new DeviceInformation { DeviceAddress = "127.0.0.1", DeviceCredentials = new DeviceCredentials(), RequestOperationType = RequestOperationType.Set },
                new List<Mco> { ipSec });
            // The IPsec objects are looked up in the DistributedEnterpriseInkMfp catalog, which holds none of them here.
            Assert.False(new IpSecRequestProcessor(request, RequestOperationType.Set).Process("IPSec"));

            Func<string, Mco> template = name => new Mco("ServiceTemplate", new Collection<Mco> { new Mco("ServiceTemplateName", name), new Mco("ID", "5") }, McoType.Complex);
            var response = new McoDeviceResponse();
            response.AddMcoResponse(new Mco("IPsecState", "enabled"), Success());
            response.AddMcoResponse(new Mco("IPsecServiceTemplates", new Collection<Mco> { template("Web"), template("Web") }, McoType.Complex), Success());
            Assert.False(new IpSecResponseProcessor(response, RequestOperationType.Set).Process("IPSec"));
        }

        [Fact]
        public void CdmPermissionMapping_SharePointMapsToAWellFormedIdentifierAndBack()
        {
            Guid identifier;
            Assert.True(Guid.TryParseExact(AccessControlRequestProcessorForCdm.PermissionMapping("HP_saveToSharePoint_v1"), "D", out identifier));
            Assert.Equal("HP_saveToSharePoint_v1", AccessControlRequestProcessorForCdm.PermissionMapping("dad496ae-3663-46ea-80a6-62fc7c85de25"));
        }

        [Fact]
        public void JediIpsecJsonResponse_AServiceTemplateCarriesOnlyItsOwnServiceIds()
        {
            const string Template = "<ipsec:ServiceTemplate><dd:ServiceTemplateName>{0}</dd:ServiceTemplateName><dd:ServiceTemplateType>custom</dd:ServiceTemplateType>{1}</ipsec:ServiceTemplate>";
            string policy = "<xdm:Device xmlns:xdm='http://www.hp.com/schemas/imaging/con/xdm/1.1/' xmlns:dd='http://www.hp.com/schemas/imaging/con/dictionaries/1.0/' xmlns:ipsec='http://www.hp.com/schemas/imaging/con/ipsec/2006/08/14/'>"
                + "<xdm:Information><xdm:Component id='jd2000'><ipsec:AccessControlPolicy><dd:PolicyStatus>enabled</dd:PolicyStatus><ipsec:ServiceTemplates>"
                + string.Format(Template, "Web", "<dd:ServiceId>1</dd:ServiceId><dd:ServiceId>2</dd:ServiceId>")
                + string.Format(Template, "Mail", "<dd:ServiceId>3</dd:ServiceId>")
                + "</ipsec:ServiceTemplates></ipsec:AccessControlPolicy></xdm:Component></xdm:Information></xdm:Device>";
            var details = new Mco("IpsecDetails", policy);
            details.AddParameter("IPSecConfigurationValue", "");
            var response = new McoDeviceResponse();
            response.AddMcoResponse(details, Success());

            Assert.True(new IpsecResponseProcessorForJedi(response, RequestOperationType.Get).Process("IpSecConfig"));

            var config = response.McoResponses.Single(r => r.Key.Name == "IpSecConfig");
            Assert.Equal(McoResultCode.Success, config.Value.ResultCode);
            var template = Newtonsoft.Json.JsonConvert.DeserializeObject<MelteRo.Steps.IPSecConfig.IPSec>((string)config.Key.Value).IPsecServiceTemplates.ServiceTemplate;
            Assert.Equal("Mail", template.ServiceTemplateName);
            Assert.Equal(new[] { "3" }, template.ServiceId);
        }

        private static List<Mco> Role(string deviceRole, params string[] permissions)
        {
            return new List<Mco>
            {
                new Mco("RoleType", "", McoType.Simple),
                new Mco("DeviceRole", deviceRole, McoType.Simple),
                new Mco("Permissions", new Collection<Mco>(permissions.Select(name => new Mco("Permission", name, McoType.Simple)).ToList()), McoType.Complex)
                {
                    Metadata = new McoMetadata(McoCommonLib.CapabilityValueType.McoCollection)
                },
            };
        }

        private static McoResponseResult Success()
        {
            return new McoResponseResult { ResultCode = McoResultCode.Success, ResultReason = McoResultReason.None };
        }
    }
}
