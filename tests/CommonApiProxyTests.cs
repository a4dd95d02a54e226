using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Net.Http.Formatting;
using System.Text;
using IXVEVO.Ralvidor.Common.Api.Proxy;
using IXVEVO.Ralvidor.Common.Api.Proxy.Firmware;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Xunit;

namespace Tests
{
    public class CommonApiProxyTests
    {
        [Fact]
        public void ApiKeyMatchesOnlyItsOwnHashForItsOwnConnector()
        {
            var connector = Guid.NewGuid();
            string stored = new ProxyApiKey("key-from-registration").ToHashedString(connector);

            Assert.NotEqual("key-from-registration", stored);
            Assert.True(new ProxyApiKey("key-from-registration").MatchesHashedKey(stored, connector));
            Assert.False(new ProxyApiKey("key-from-registration-2").MatchesHashedKey(stored, connector));
            Assert.False(new ProxyApiKey("key-from-registration").MatchesHashedKey(stored, Guid.NewGuid()));
            Assert.False(new ProxyApiKey("key-from-registration").MatchesHashedKey(null, connector));
        }

        [Fact]
        public void MalformedKeysThrowTheExceptionsTheWebAppTurnsIntoARefusal()
        {
            Assert.ThrowsAny<ArgumentException>(() => new ProxyApiKey(" "));
            Assert.Throws<FormatException>(() => new ProxyApiKey("k").MatchesHashedKey("not base64!", Guid.NewGuid()));
        }

        [Fact]
        public async System.Threading.Tasks.Task WorkResultRoundTripsThroughTheJsonThatPostAsJsonAsyncSends()
        {
            var log = ServerLogMessageResponseBuilder.CreateServerLogMessageResponse("JAMCUP1", "Connector started");
            log.AddCustomData("conn_version", "4.1");
            var sent = new WorkResult("wr.server_log_msg.default", new Dictionary<string, string> { { "CorrelationId", "c1" } }, log);

            string json;
            using (var content = new ObjectContent<WorkResult>(sent, new JsonMediaTypeFormatter()))
            {
                json = await content.ReadAsStringAsync();
            }

            Assert.DoesNotContain("k__BackingField", json);
            var received = JsonConvert.DeserializeObject<WorkResult>(json);
            Assert.Equal("wr.server_log_msg.default", received.Descriptor);
            Assert.True(received.DescriptorSpecified);
            Assert.Null(received.WorkType);
            Assert.Equal("c1", received.CorrelationData["CorrelationId"]);
            var response = ((JObject)received.Response).ToObject<ServerLogMessageResponse>();
            Assert.Equal("JAMCUP1", response.ET);
            Assert.Equal("4.1", response.CustomData["conn_version"]);

            var typed = JsonConvert.DeserializeObject<WorkResult>(JsonConvert.SerializeObject(new WorkResult(WorkType.CheckDns, null, null)));
            Assert.Equal("CheckDns", typed.WorkType);
            Assert.False(typed.DescriptorSpecified);
        }

        [Fact]
        public void SuppressedResponsesCarryNoIPAddressAndLeaveTheOriginalAlone()
        {
            var identifier = new DeviceIdentifier
            {
                DeviceIdentity = new DeviceIdentity { DeviceId = 7 },
                Addressing = new Addressing { IPAddress = "10.1.2.3", IPv6Address = "fe80::1", HostName = "printer1", AddressType = AddressType.IPv4 }
            };
            var response = DeviceResponse.CreateFailedResponse(identifier);

            Assert.Same(response, response.CreateIPAddressSuppressedResponse(false));
            var suppressed = response.CreateIPAddressSuppressedResponse(true);
            Assert.Null(suppressed.DeviceIdentifier.Addressing.IPAddress);
            Assert.Null(suppressed.DeviceIdentifier.Addressing.IPv6Address);
            Assert.Equal("printer1", suppressed.DeviceIdentifier.Addressing.HostName);
            Assert.Equal(7, suppressed.GetDeviceId());
            Assert.Equal("10.1.2.3", response.DeviceIdentifier.Addressing.IPAddress);

            var discovery = new DiscoveryResponse { Devices = new[] { new DiscoveredDevice { IPAddress = "10.1.2.3", VerifiedIPAddress = "10.1.2.3", SerialNumber = "S1" } } };
            var device = discovery.CreateIPAddressSuppressedResponse(true).Devices.Single();
            Assert.Null(device.IPAddress);
            Assert.Null(device.VerifiedIPAddress);
            Assert.Equal("S1", device.SerialNumber);
        }

        [Fact]
        public void ResponseStatesAreReadFromTheirNames()
        {
            Assert.False(DeviceResponse.CreateFailedResponse(null).IsSuccessResponse());
            Assert.True(DeviceResponse.CreateCanceledResponse(null).IsCanceled());
            Assert.True(new DeviceResponse { State = new State { Result = "Success" } }.IsSuccessResponse());
            Assert.Equal(IXVEVO.Ralvidor.Common.Plugins.DeviceResultStatus.Pending, new State { Result = "no such status" }.ResultAsEnum());
            Assert.Equal("Running", new DiscoveryResponse { Status = "running" }.StatusAsEnum().ToString());
        }

        [Fact]
        public void AddressingTellsHowADeviceIsAttachedAndWhichAddressToUse()
        {
            Assert.True(new Addressing { HostName = "usb.pc1.8080.abc" }.IsUsbConnectedDevice());
            Assert.True(Addressing.IsWppConnectedDevice("wpp.cloud42"));
            Assert.Equal("cloud42", new Addressing { HostName = "wpp.cloud42" }.CloudId());
            Assert.True(new Addressing { HostName = "printer1" }.IsNetworkConnectedDevice());
            Assert.Equal("10.0.0.5", new Addressing { IPAddress = "10.0.0.5", HostName = "printer1" }.Address);
            Assert.Equal("printer1", new Addressing { IPAddress = "10.0.0.5", HostName = "printer1", UseHostName = true }.Address);
            Assert.Equal("fe80::1", new Addressing { IPAddress = "10.0.0.5", IPv6Address = "fe80::1", AddressType = AddressType.IPv6 }.Address);
        }

        [Fact]
        public void CacheKeysOfTheSameDeviceAreEqual()
        {
            var cache = new Dictionary<CacheDeviceKey, string> { { new CacheDeviceKey("Model A", "SN1", true), "device" } };
            Assert.True(cache.ContainsKey(new CacheDeviceKey("Model A", "SN1", true)));
            Assert.False(cache.ContainsKey(new CacheDeviceKey("Model A", "SN1", false)));
        }

        [Fact]
        public void DeviceConfigValuesFromJsonBecomeListsAndDictionaries()
        {
            var request = JsonConvert.DeserializeObject<DeviceRequest>(
                "{\"ConfigItems\":[{\"Name\":\"a\",\"Value\":[1,{\"k\":\"v\"}]},{\"Name\":\"b\",\"Value\":{\"x\":2}},{\"Name\":\"c\",\"ConfigItemType\":\"Collection\",\"Value\":[3]}]}");

            request.ConvertJArraysToListOfObjects();
            request.ConvertObjectsToDictionaries();

            var items = request.ConfigItems.ToList();
            var list = Assert.IsType<List<object>>(items[0].Value);
            Assert.Equal(1L, list[0]);
            Assert.Equal("v", Assert.IsType<Dictionary<string, object>>(list[1])["k"]);
            Assert.Equal(2L, Assert.IsType<Dictionary<string, object>>(items[1].Value)["x"]);
            Assert.IsType<JArray>(items[2].Value);
        }

        [Fact]
        public void AWrappedBundleIsReadBackByTheParser()
        {
            string bundle = Path.Combine(Path.GetTempPath(), Guid.NewGuid() + ".bdl");
            File.WriteAllBytes(bundle, Encoding.ASCII.GetBytes("BUNDLE-DATA"));
            string wrapped = null;
            try
            {
                wrapped = PJLWrapper.CreatePJLWrapper(bundle, new FirmwareImageInfo(FirmwareType.Software, bundle, "2.5.1", new DateTime(2024, 3, 1), null, null));
                using (var stream = File.OpenRead(wrapped))
                {
                    Assert.True(PJLFirmwareParser.TryParseImage(stream, out FirmwareImageInfo info));
                    Assert.Equal("2.5.1", info.Version);
                    Assert.Equal(new DateTime(2024, 3, 1), info.DateCode);
                    Assert.Equal("11", info.Size);
                }

                using (var stream = new MemoryStream(Encoding.ASCII.GetBytes("not a firmware image")))
                {
                    Assert.False(PJLFirmwareParser.TryParseImage(stream, out FirmwareImageInfo none));
                    Assert.Null(none);
                }
            }
            finally
            {
                File.Delete(bundle);
                if (wrapped != null)
                {
                    File.Delete(wrapped);
                }
            }
        }
    }
}
