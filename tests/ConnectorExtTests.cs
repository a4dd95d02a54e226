namespace Tests
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Runtime.Remoting.Messaging;
    using System.Runtime.Remoting.Proxies;
    using System.Threading.Tasks;
    using IXVEVO.Ralvidor.Common.Api.Proxy;
    using IXVEVO.Ralvidor.Common.DependencyInjection;
    using IXVEVO.Ralvidor.CommunicationLibrary.Snmp;
    using IXVEVO.Ralvidor.Connector.Base;
    using IXVEVO.Ralvidor.Connector.Base.Web;
    using IXVEVO.Ralvidor.Connector.Ext;
    using IXVEVO.Ralvidor.Connector.Ext.Credentials;
    using IXVEVO.Ralvidor.Connector.Ext.DeviceComm;
    using IXVEVO.Ralvidor.Connector.Ext.Discovery;
    using IXVEVO.Ralvidor.Connector.Ext.Persist;
    using IXVEVO.Ralvidor.Connector.Ext.Snmp;
    using IXVEVO.Ralvidor.Connector.Ext.Web;
    using Xunit;
    using DeviceCredentials = IXVEVO.Ralvidor.Common.Api.Proxy.DeviceCredentials;

    /// <summary>
    /// Jobs of the connector extension (018): its local routes' storage in LiteDB and the
    /// conversions between the cloud contract and the device libraries.
    /// </summary>
    [Collection("ConnectorData.db")]
    public class ConnectorExtTests
    {
        [Fact]
        public void DeviceStore_UpdatesADeviceInPlaceAndRemovesIt()
        {
            var store = new DeviceDS(Inert<IWorkResultResponder>.Create(), Inert<ICloudProxyData>.Create());
            var serial = "SN" + Guid.NewGuid().ToString("N").Substring(0, 10);
            var first = new DSDevice
            {
                IntrinsicAttribute = new DeviceIntrinsicAttribute("Model 42", serial),
                DeviceIdentity = new DeviceIdentity { SerialNumber = serial, DeviceId = 4242 },
                Addressing = new Addressing { IPAddress = "127.0.0.1" },
                P9100Enabled = "true"
            };
            Assert.True(store.UpsertDevice(first));

            var second = new DSDevice
            {
                IntrinsicAttribute = new DeviceIntrinsicAttribute("Model 42", serial),
                DeviceIdentity = new DeviceIdentity { SerialNumber = serial },
                Addressing = new Addressing { IPAddress = "127.0.0.2" }
            };
            Assert.True(store.UpsertDevice(second));

            var stored = store.GetDevice("Model 42", serial);
            Assert.Equal("127.0.0.2", stored.Addressing.IPAddress);
            Assert.Equal(4242, stored.DeviceIdentity.DeviceId);
            Assert.Equal("true", stored.P9100Enabled);
            Assert.Single(store.RetrieveDevices(), d => d.IntrinsicAttribute.IntrinsicId == serial);

            store.RemoveDevice(stored);
            Assert.Null(store.GetDevice("Model 42", serial));
        }

        [Fact]
        public void DeviceStore_FindsAWppDeviceByItsCloudId()
        {
            var store = new DeviceDS(Inert<IWorkResultResponder>.Create(), Inert<ICloudProxyData>.Create());
            var ids = new[] { "cloudA" + Guid.NewGuid().ToString("N"), "cloudB" + Guid.NewGuid().ToString("N") };
            var devices = ids.Select(id => new DSDevice
            {
                IntrinsicAttribute = new DeviceIntrinsicAttribute("Model 42", id),
                DeviceIdentity = new DeviceIdentity { SerialNumber = id },
                Addressing = new Addressing { HostName = "wpp." + id }
            }).ToList();
            devices.ForEach(d => store.UpsertDevice(d));

            Assert.Equal(ids[1], store.GetDeviceByWppDeviceCloudId(ids[1])?.DeviceIdentity.SerialNumber);
            devices.ForEach(store.RemoveDevice);
        }

        [Fact]
        public void DeviceListStore_RemovesEveryListedDevice_PastOneThatIsNotStored()
        {
            var store = new DeviceListDeviceDS();
            var ips = new[] { "absent", "a", "b" }.Select(s => s + Guid.NewGuid().ToString("N")).ToList();
            store.UpsertDevices(ips.Skip(1).Select(ip => new DSDeviceListDevice { IPAddress = ip }).ToList());

            store.RemoveDevices(ips.Select(ip => new DSDeviceListDevice { IPAddress = ip }).ToList());

            Assert.DoesNotContain(store.RetrieveDevices(), d => ips.Contains(d.IPAddress));
        }

        [Fact]
        public void Discovery_WithAnEmptyRangeList_FailsAndLeavesNoJobListed()
        {
            var manager = Discovery(Inert<ICredentialStore>.Create());

            Assert.Null(manager.Start(new DiscoveryRequest { Ranges = new List<DiscoveryRange>() }));
            Assert.Empty(manager.GetLocalJobs());
        }

        [Fact]
        public void Discovery_AddsTheStoredCredentialsWithoutChangingTheCallersList()
        {
            var stored = new List<DeviceCredentials> { new DeviceCredentials() };
            var manager = Discovery(Inert<ICredentialStore>.Create(call => call.MethodName == "GetCredentials" ? stored : null));
            var request = new DiscoveryRequest { Ranges = new List<DiscoveryRange>(), Credentials = new List<DeviceCredentials> { new DeviceCredentials() } };

            manager.Start(request);

            Assert.Single(request.Credentials);
        }

        private static DiscoveryManager Discovery(ICredentialStore credentialStore)
        {
            return new DiscoveryManager(Inert<IXVEVO.IndependentDiscovery.IDiscoveryFacade>.Create(), Inert<IEapBindingManager>.Create(),
                Inert<ICloudProxyData>.Create(), credentialStore, Inert<IWorkResultResponder>.Create(), Inert<IDeviceListDeviceManager>.Create());
        }

        [Fact]
        public void CredentialsRoute_StoresReadsAndDeletesTheLocalCredentials()
        {
            var store = new CredentialStore(new CredentialsDS(), Inert<IDeviceDS>.Create());
            var controller = new CredentialsController(store, Inert<IWebAppShutdown>.Create(), Inert<IEapDeviceManager>.Create());
            var credentials = new DeviceCredentials
            {
                SnmpV1V2Read = new SnmpV1V2Read { Password = "community-" + Guid.NewGuid().ToString("N") },
                Admin = new AdminCredentials { UserName = "admin", Password = "secret" }
            };

            controller.Put(DSDevice.DeviceDocIdLocal, credentials);
            var stored = controller.Get(DSDevice.DeviceDocIdLocal);

            Assert.Equal(credentials.SnmpV1V2Read.Password, stored.SnmpV1V2Read.Password);
            Assert.Equal("secret", stored.Admin.Password);

            controller.Delete(DSDevice.DeviceDocIdLocal);
            var gone = Assert.Throws<System.Web.Http.HttpResponseException>(() => controller.Get(DSDevice.DeviceDocIdLocal));
            Assert.Equal(System.Net.HttpStatusCode.NotFound, gone.Response.StatusCode);
        }

        [Fact]
        public void GlobalCloudCredentials_StoredEmpty_AreDeleted()
        {
            var store = new CredentialStore(new CredentialsDS(), Inert<IDeviceDS>.Create());
            var community = "community-" + Guid.NewGuid().ToString("N");
            store.StoreCredentials(DSDevice.DeviceDocIdGlobal, new DeviceCredentials { SnmpV1V2Read = new SnmpV1V2Read { Password = community } }, DSCredentialsType.Cloud);

            Assert.True(store.StoreCredentials(DSDevice.DeviceDocIdGlobal, new DeviceCredentials(), DSCredentialsType.Cloud));

            Assert.Null(store.GetCredentials(DSDevice.DeviceDocIdGlobal, DSCredentialsType.Cloud));
        }

        [Fact]
        public void CredentialsRoute_DeletingAKindThatIsNotStored_Succeeds()
        {
            var store = new CredentialStore(new CredentialsDS(), Inert<IDeviceDS>.Create());
            var controller = new CredentialsController(store, Inert<IWebAppShutdown>.Create(), Inert<IEapDeviceManager>.Create());
            controller.Delete(DSDevice.DeviceDocIdLocal);

            controller.Delete(DSDevice.DeviceDocIdLocal, "v3");

            var gone = Assert.Throws<System.Web.Http.HttpResponseException>(() => controller.Get(DSDevice.DeviceDocIdLocal));
            Assert.Equal(System.Net.HttpStatusCode.NotFound, gone.Response.StatusCode);
        }

        [Fact]
        public void CloudCredentialsDelete_WithNothingStored_StoresNothing()
        {
            var credentialsDS = new CredentialsDS();
            credentialsDS.DeleteCredentials(DSDevice.DeviceDocIdGlobal, DSCredentialsType.Cloud);
            var store = new CredentialStore(credentialsDS, Inert<IDeviceDS>.Create());

            Assert.True(store.DeleteCredentials(DSDevice.DeviceDocIdGlobal, DSCredentialsType.Cloud, new DeviceCredentialsRequest
            {
                Credentials = new DeviceCredentials { SnmpV1V2Read = new SnmpV1V2Read { Password = "public" } }
            }));

            Assert.Null(credentialsDS.RetrieveCredentials(DSDevice.DeviceDocIdGlobal, DSCredentialsType.Cloud));
        }

        [Fact]
        public void ScheduledDiscoveryRoute_CreatesListsAndDeletesASchedule()
        {
            var manager = new DiscoveryScheduleManager(Inert<IDiscoveryManager>.Create(), new ScheduledDiscoveryDS(),
                Inert<ICloudProxyData>.Create(), Inert<IWorkResultResponder>.Create(), Inert<IDeviceDS>.Create());
            var controller = new ScheduledDiscoveryController(manager);

            var id = controller.Post(new DeviceDiscoverySettings
            {
                DiscoveryType = DiscoveryType.Specified,
                Recurrence = DiscoveryRecurrence.Daily,
                AddressRanges = new List<IPAddressRange> { new IPAddressRange { StartAddress = "127.0.0.1", EndAddress = "127.0.0.3" } }
            });

            var listed = controller.Get().Results.Single(s => s.ScheduleId == id.ScheduleId);
            Assert.Equal(DiscoveryType.Specified, listed.Settings.DiscoveryType);
            Assert.Equal("127.0.0.3", listed.Settings.AddressRanges.Single().EndAddress);
            Assert.NotNull(listed.Info.NextRun);

            controller.Delete(id.ScheduleId);
            Assert.DoesNotContain(controller.Get().Results, s => s.ScheduleId == id.ScheduleId);
        }

        [Fact]
        public void ScheduledDiscoveryRoute_RefusesAOneTimeSchedule()
        {
            var controller = new ScheduledDiscoveryController(Inert<IDiscoveryScheduleManager>.Create());

            Assert.Throws<ArgumentException>(() => controller.Post(new DeviceDiscoverySettings
            {
                DiscoveryType = DiscoveryType.Auto,
                Recurrence = DiscoveryRecurrence.Once
            }));
        }

        [Theory]
        [InlineData("md5", MelteRo.DeviceCredentials.SnmpV3AuthenticationProtocolType.MD5)]
        [InlineData("SHA1", MelteRo.DeviceCredentials.SnmpV3AuthenticationProtocolType.SHA)]
        [InlineData("", MelteRo.DeviceCredentials.SnmpV3AuthenticationProtocolType.MD5)]
        public void SnmpV3Credentials_KeepTheAuthenticationProtocolTheCloudGave(string given, MelteRo.DeviceCredentials.SnmpV3AuthenticationProtocolType expected)
        {
            Assert.Equal(expected, EapTypeConvert.ConvertToEapAuthenticationProtocolType(given));
        }

        [Theory]
        [InlineData("DES", MelteRo.DeviceCredentials.SnmpV3PrivacyProtocolType.DES)]
        [InlineData("aes", MelteRo.DeviceCredentials.SnmpV3PrivacyProtocolType.AES)]
        public void SnmpV3Credentials_KeepThePrivacyProtocolTheCloudGave(string given, MelteRo.DeviceCredentials.SnmpV3PrivacyProtocolType expected)
        {
            Assert.Equal(expected, EapTypeConvert.ConvertToEapPrivacyProtocolType(given));
        }

        [Fact]
        public void SupportedDeviceResult_ConvertsToASuccessStatus()
        {
            Assert.Equal(IXVEVO.Ralvidor.Common.Plugins.ConfigItemResultStatus.Success, ConvertDeviceResult.ToOverallConfigItemResultStatus(MelteRo.DeviceResultCode.DeviceSupported));
            Assert.Equal(IXVEVO.Ralvidor.Common.Plugins.DeviceResultStatus.Success, ConvertDeviceResult.ToDeviceResultStatus(MelteRo.DeviceResultCode.DeviceSupported, MelteRo.DeviceResultReason.None));
        }

        [Fact]
        public void SnmpGetDiagnostic_ReportsAddressesAndGaugesAsText()
        {
            var factory = new SnmpV1V2MessageClient().VariableFactory;

            var address = VariableBindingConverter.ConvertToVariableBinding(new SnmpGetResponse
            {
                ObjectIdentifierType = SnmpOidType.IPAddress,
                SnmpVariable = factory.CreateIPAddress("1.3.6.1.2.1.4.20.1.1.0", "192.0.2.7")
            });
            var gauge = VariableBindingConverter.ConvertToVariableBinding(new SnmpGetResponse
            {
                ObjectIdentifierType = SnmpOidType.Gauge32,
                SnmpVariable = factory.CreateGauge32("1.3.6.1.2.1.2.2.1.5.1", 100000000u)
            });

            Assert.Equal("192.0.2.7", address.value);
            Assert.Equal(type.IpAddressString, address.type);
            Assert.Equal("100000000", gauge.value);
            Assert.Equal(type.UnsignedInt32, gauge.type);
        }

        [Fact]
        public void ServiceStart_ThatFails_WithAResponderButNoWorkRequestor_Throws()
        {
            using (var extension = new FailingStartExtension())
            {
                Assert.ThrowsAny<Exception>(() => extension.ServiceStart(new string[0]));
            }
        }

        /// <summary>
        /// A service start whose container resolution fails, over a container that holds the
        /// work result responder and nothing else.
        /// </summary>
        private sealed class FailingStartExtension : ExtServiceExtension
        {
            public FailingStartExtension() : base(new ResponderOnlyContainer())
            {
                CR = Inert<IContainerResolution>.Create();
            }
        }

        private sealed class ResponderOnlyContainer : IContainer
        {
            public void AddDefaultModules() { }
            public T Resolve<T>() => (T)Resolve(typeof(T));
            public object Resolve(Type type) => type == typeof(IWorkResultResponder)
                ? Inert<IWorkResultResponder>.Create()
                : throw new ContainerException(type + " is not registered.", null);
            public IEnumerable<T> ResolveAll<T>() => new T[0];
            public IEnumerable<object> ResolveAll(Type type) => new object[0];
            public bool IsRegistered(Type type) => type == typeof(IWorkResultResponder);
            public void Dispose() { }
        }

        /// <summary>
        /// An object for an interface the job under test receives but does not use: every call
        /// returns what the given answer gives for it or else the default of its type (a completed
        /// task for tasks).
        /// </summary>
        private class Inert<T> : RealProxy
        {
            private readonly Func<IMethodCallMessage, object> answer;

            private Inert(Func<IMethodCallMessage, object> answer) : base(typeof(T))
            {
                this.answer = answer;
            }

            public static T Create(Func<IMethodCallMessage, object> answer = null)
            {
                return (T)new Inert<T>(answer).GetTransparentProxy();
            }

            public override IMessage Invoke(IMessage msg)
            {
                var call = (IMethodCallMessage)msg;
                var returnType = ((System.Reflection.MethodInfo)call.MethodBase).ReturnType;
                object result = this.answer?.Invoke(call);
                if (result != null)
                {
                    return new ReturnMessage(result, null, 0, call.LogicalCallContext, call);
                }

                if (returnType == typeof(Task))
                {
                    result = Task.FromResult(0);
                }
                else if (returnType.IsGenericType && returnType.GetGenericTypeDefinition() == typeof(Task<>))
                {
                    var inner = returnType.GetGenericArguments()[0];
                    result = typeof(Task).GetMethod("FromResult").MakeGenericMethod(inner)
                        .Invoke(null, new[] { inner.IsValueType ? Activator.CreateInstance(inner) : null });
                }
                else if (returnType.IsValueType && returnType != typeof(void))
                {
                    result = Activator.CreateInstance(returnType);
                }

                return new ReturnMessage(result, null, 0, call.LogicalCallContext, call);
            }
        }
    }
}
