using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Net.Sockets;
using System.Security.Cryptography.X509Certificates;
using System.Text;
using IXVEVO.Ralvidor.Common.DependencyInjection;
using IXVEVO.Ralvidor.Connector.Monitor;
using IXVEVO.Ralvidor.Connector.Monitor.DependencyInjection;
using Newtonsoft.Json.Linq;
using Org.BouncyCastle.Asn1.X509;
using Org.BouncyCastle.Crypto;
using Org.BouncyCastle.Crypto.Operators;
using Org.BouncyCastle.Math;
using Org.BouncyCastle.OpenSsl;
using Org.BouncyCastle.Pkcs;
using Org.BouncyCastle.X509;
using Unity;
using Unity.Extension;
using Unity.Injection;
using Xunit;
using X509Certificate = Org.BouncyCastle.X509.X509Certificate;

namespace Tests
{
    /// <summary>
    /// The monitor service (019) started as Program.Main builds it, its web app on a free
    /// 127.0.0.1 port (setting MonitorPort), called over HTTP.
    /// </summary>
    public class MonitorServiceTests : IClassFixture<MonitorServiceTests.MonitorFixture>
    {
        // The project's test CA "Dev-Int" (embedded in 019 as resource Dev-Int) and its key, made for the tests.
        const string DevIntCertificate = @"-----BEGIN CERTIFICATE-----
MIIDYjCCAkqgAwIBAgIUPSJgN4ijcYZ9Uzd80YXXcHT4TCMwDQYJKoZIhvcNAQEL
BQAwOTEWMBQGA1UECgwNUmFsdmlkb3IgVGVzdDEfMB0GA1UEAwwWUmFsdmlkb3Ig
VGVzdCBEZXYgUm9vdDAeFw0yNjEyMTMyMzU1MTJaFw00MTEyMDkyMzU1MTJaMDgx
FjAUBgNVBAoMDVJhbHZpZG9yIFRlc3QxHjAcBgNVBAMMFVJhbHZpZG9yIFRlc3Qg
RGV2IEludDCCASIwDQYJKoZIhvcNAQEBBQADggEPADCCAQoCggEBALi17GT0NrEX
7pk5xxHC37YZ25WnfbeS+g1I2G3xFmiwj0nGAraRRvtAUcOiIwLpW3Pt9yIeraPF
Y01fUG+ZHEhIOx7pc4W110+plFMhk7FuBLWSBu4EzWWiIeUzmp2nnV0VRf2ST94T
UT0GqToIjfKZFQCSLF/tbc0yFpumbxoaVtVTHyAWPoXri0+R2Z+G4uxZkfe2D+cF
FFH1uyszSz0S4MWO0FPONKni85Emluo8yGwCCp5eBD38aQ44kG90DdCIEK4+mvSM
DK3q7+EMBGJzUaR2p4seh0nD9sywqeqs/xDDU/xqibE02xIteNy2DT8bq2viJTi1
VpovsKRP6RcCAwEAAaNjMGEwDwYDVR0TAQH/BAUwAwEB/zAOBgNVHQ8BAf8EBAMC
AQYwHQYDVR0OBBYEFMdfQLNUHsIzee+SvoxgYAk2h6gKMB8GA1UdIwQYMBaAFDta
IRZpNlXX7A0pSIUxtbhGPpvOMA0GCSqGSIb3DQEBCwUAA4IBAQB2cgDh9iIrr6fr
TjImyNEO+DB9Xi4QfolGNlv4P2DO6HV7QO2ySFqo3MmxE76lpjD/02yv9l/Eb5o9
84FYJWMImrfPkt4ADJZx7U5fBOAiIrne2axTLYk5z1btzZLn4S360fcZTHRdzKJa
GmrdBzrSAnRHiECIsG+mhPdWJ/+t30qMY4F7Y8+hWnBC8soYs9GsHQ8iTzo5Uo7w
LFYz8zmqvDlwD14GfbvdOGpKz8lng53vRnjIk0FImtsjAIx44cGKel3sZoEPCG/f
wPGUIRiQxsK/m5sD/Lp3LXhbfv8BoFz51fZa7fhDD/RA3/Le2ngbrupcAXXa8B+R
W9qTAdts
-----END CERTIFICATE-----";
        const string DevIntKey = @"-----BEGIN PRIVATE KEY-----
MIIEvQIBADANBgkqhkiG9w0BAQEFAASCBKcwggSjAgEAAoIBAQC4texk9DaxF+6Z
OccRwt+2GduVp323kvoNSNht8RZosI9JxgK2kUb7QFHDoiMC6Vtz7fciHq2jxWNN
X1BvmRxISDse6XOFtddPqZRTIZOxbgS1kgbuBM1loiHlM5qdp51dFUX9kk/eE1E9
Bqk6CI3ymRUAkixf7W3NMhabpm8aGlbVUx8gFj6F64tPkdmfhuLsWZH3tg/nBRRR
9bsrM0s9EuDFjtBTzjSp4vORJpbqPMhsAgqeXgQ9/GkOOJBvdA3QiBCuPpr0jAyt
6u/hDARic1GkdqeLHodJw/bMsKnqrP8Qw1P8aomxNNsSLXjctg0/G6tr4iU4tVaa
L7CkT+kXAgMBAAECggEAEFWKK51LDtsabvNkjsYIaX6c4/2VSPwW38De3s4QmL5w
VWpMyB9Nwx87e8zlQrcnLrfPAHXtDgwBDZENuGi2TxAQJlonrJ3ZhgJtivJvsKOV
iAb7VOYY0dGGJNIs7J8rc9VTRKrBJFbZ+scRhP/Hqbnu2QeUJAGHkbtJs4cC0TB3
IoiJkyRB7ILbccYNOm8wYaDl+3EG8pwz5knGuVDsx9Es9QfIlHIT9v+Y6ws0VWmk
TFWgAB9+AfctrR1RPSdH4VN4j/rYETDvOr2Zp9Sij+WItdbVSmsLLMEdjFtcJENN
bybgj9+wm/Jkf2nC1JxleCJnsxxIiumhkCRkHY7slQKBgQD/eMwrsG+y5Tz5a5zT
dDZaG29gUrHZ0A6q39L5UIuulebIhFok/mIZ5fWrmrI/paGFaadiGfFIuhpyiMkV
X6+8iqdX55qRNA3soc3rOFXxnbLLH7xs2+RfDFCHHZl6tH80QRGzaK+rO9EddLDk
+D8IXuQyuHR6EmLGIEUd/yquEwKBgQC5F61al6fpcAOJffEMa5EUAsA0Dx4fiKIQ
jLg8RfbrOYRFvjPTO69cVenLkUtxXlwnBvORUOBH/BEnmw7cSTCaqQ0Nsvz/s4GH
quXaCTFL4b8yERrT/r6U0wFTezE5V/7DIJqEB96gi5BhD5gWEtXxCooJYuGR1JL9
l3KLqwppbQKBgQCjMP77SZGQrW7txRhA2xN9K9lRpoGFqao07RVPvWv88jSiEimj
R/xSntr367HBhoRPPNZ3jCrdUkRitY394UnZHpkXRhMufhoG9rUbdLkxxpLXvkYX
I8AWFz+5j+biwzoenxI3kL/mmidSsZ/uI8XgCv2qiLme4O/HsAV2y/DvkQKBgA5g
GmSo1q+4tW2eTHRsfk4RkJ/6dJp6YCvs4fo8bNsEEpPgG+JSBmKjgY7/794UOBAH
6C7nGyQ8HZD36AWP4aiBbLQdrKynYm4JBeUTRbLhC5p13aGNbXvdj4LOVJphjTXW
eGm8uru5WzNOpL9CIz+fU+06ss5Ctk/fzVOvqxVZAoGAZ40VxSSpX17mOYGIckFO
j3zRorD/yBrb6AFbnlKbfuLv8Wa5cMcf7cS/86rX66KZkDxoPwNyOvXfb8R/l6G8
tpQYbNfrZs3SAKpS3epRS4ddrNfjVY/3j2ccCDxl2h9ypwccTwfOJs+Qhq6wcdpZ
ZWuVDXiH838dg9QRxEF/DIE=
-----END PRIVATE KEY-----";

        const string Subject = "OU=IXVEVO Jetadvantage Management Connector, O=IXVEVO Inc., C=US";

        readonly MonitorFixture monitor;

        public MonitorServiceTests(MonitorFixture monitor)
        {
            this.monitor = monitor;
        }

        /// <summary>
        /// One service for all tests: Web API scans the loaded assemblies when a server first runs,
        /// and under Mono a second scan fails on TaskScheduler's EventRecord-typed members once that
        /// assembly is loaded.
        /// </summary>
        public sealed class MonitorFixture : IDisposable
        {
            readonly string dataFolder = Path.Combine(Path.GetTempPath(), "monitor-" + Guid.NewGuid());
            readonly StartableMonitorService service;

            public MonitorFixture()
            {
                // The settings file sits under LocalApplicationData, which Mono takes from XDG_DATA_HOME.
                Environment.SetEnvironmentVariable("XDG_DATA_HOME", dataFolder);
                var settingsFolder = Directory.CreateDirectory(Path.Combine(dataFolder, "IXVEVO", "JamcMonitor")).FullName;
                var port = TestPorts.FreePort();
                File.WriteAllText(Path.Combine(settingsFolder, "IXVEVO.Ralvidor.Connector.Monitor.Settings.xml"),
                    "<Settings><Setting><Name>Initializer</Name><Value>" + Convert.ToBase64String(Guid.NewGuid().ToByteArray()) + "</Value></Setting>" +
                    "<Setting><Name>MonitorPort</Name><Value>" + port + "</Value></Setting></Settings>");
                Client.BaseAddress = new Uri("http://127.0.0.1:" + port + "/");
                service = new StartableMonitorService();
                service.Start();
            }

            public HttpClient Client { get; } = new HttpClient();

            public void Dispose()
            {
                service.Stop();
                service.Dispose();
                Client.Dispose();
                Directory.Delete(dataFolder, true);
            }
        }

        [Fact]
        public void CertificateCheckAnswersACsrForAGoodIdAnd400ForABadOne()
        {
            Assert.Equal(HttpStatusCode.BadRequest, Post("api/certificateCheck", new { correlationId = "nope" }).Item1);

            var id = Guid.NewGuid().ToString();
            var (status, body) = Post("api/certificateCheck", new { correlationId = id });

            Assert.Equal(HttpStatusCode.Created, status);
            Assert.Equal("CertificateNeeded", (string)body["status"]);
            Assert.Equal(id, (string)body["correlationId"]);
            var csr = new Pkcs10CertificationRequest(Convert.FromBase64String((string)body["csr"]));
            Assert.True(csr.Verify());
            Assert.Contains("OU=IXVEVO Jetadvantage Management Connector", csr.GetCertificationRequestInfo().Subject.ToString());
        }

        [Fact]
        public void CertificateInstallsACertificateSignedForTheCsrByTheTestCa()
        {
            var id = Guid.NewGuid().ToString();
            var csr = new Pkcs10CertificationRequest(Convert.FromBase64String((string)Post("api/certificateCheck", new { correlationId = id }).Item2["csr"]));

            // Signing failed upstream: acknowledged, nothing installed.
            Assert.Equal(HttpStatusCode.Accepted, Post("api/certificate", new { CorrelationId = id, Status = "failure" }).Item1);

            // Signed by a CA that is not embedded: rejected.
            var (foreignStatus, _) = Post("api/certificate", new { CorrelationId = id, Status = "success", Certificate = Sign(csr, SelfSignedCa(), out _) });
            Assert.Equal(HttpStatusCode.BadRequest, foreignStatus);

            var pem = Sign(csr, DevIntCa(), out var thumbprint);
            try
            {
                var (status, body) = Post("api/certificate", new { CorrelationId = id, Status = "success", Certificate = pem });

                // The certificate and the key saved with the CSR reach the LocalMachine\My store. Binding it
                // to the connector port goes through Windows' httpapi.dll, which Mono lacks, so there the
                // installation answers 500 InstallationFailed after the certificate is stored.
                Assert.NotNull(FindInstalled(thumbprint));
                if (Type.GetType("Mono.Runtime") != null)
                {
                    Assert.Equal(HttpStatusCode.InternalServerError, status);
                    Assert.Contains("InstallationFailed", (string)body["message"]);
                }
                else
                {
                    Assert.Equal(HttpStatusCode.OK, status);
                }
            }
            finally
            {
                var store = new X509Store(StoreName.My, StoreLocation.LocalMachine);
                store.Open(OpenFlags.ReadWrite);
                var installed = FindInstalled(thumbprint);
                if (installed != null)
                {
                    store.Remove(installed);
                }
                store.Close();
            }
        }

        [Fact]
        public void ConnectorRestartIsScheduledForAGoodIdAnd400ForABadOne()
        {
            Assert.Equal(HttpStatusCode.BadRequest, Post("internalAPI/ConnectorRestart", new { Delay = 5 }).Item1);

            // Under Mono the restart itself, a second later, throws NotImplementedException (ServiceController), which is logged.
            var id = Guid.NewGuid().ToString();
            var (status, body) = Post("internalAPI/ConnectorRestart", new { CorrelationId = id, Delay = 1 });

            Assert.Equal(HttpStatusCode.OK, status);
            Assert.Equal("RestartScheduled", (string)body["status"]);
        }

        [Fact]
        public void ScheduledTaskRefusesAnInstallerThatIsNotTheConnectors()
        {
            var (status, body) = Post("internalAPI/ScheduledTask", new { CorrelationId = Guid.NewGuid().ToString(), Delay = 30, InstallerLocation = typeof(MonitorServiceTests).Assembly.Location, InstallerArguments = "" });

            Assert.Equal(HttpStatusCode.BadRequest, status);
            Assert.Contains("Installer is not a connector upgrade installer.", (string)body["message"]);
        }

        [Fact]
        public void ScheduledTaskCleanAnswersWhatTheCleanerFound()
        {
            var (status, body) = Post("internalAPI/ScheduledTask/Clean", new { CorrelationId = Guid.NewGuid().ToString() });

            Assert.Equal(HttpStatusCode.OK, status);
            Assert.Contains("does not exist", (string)body["result"]);
        }

        /// <summary>
        /// 018's ExtendedContainer lists its modules before the base module, and they resolve, while
        /// registering, types whose dependencies the base module registers.
        /// </summary>
        [Fact]
        public void AModuleMayResolveAtRegistrationWhatALaterListedModuleRegisters()
        {
            using (var container = new OrderedContainer())
            {
                container.AddDefaultModules();

                var handlers = container.Resolve<IEnumerable<IHandler>>();

                Assert.IsType<Handler>(Assert.Single(handlers));
                Assert.True(container.IsRegistered(typeof(IDependency)));
            }
        }

        (HttpStatusCode, JObject) Post(string route, object data)
        {
            var content = new StringContent(JObject.FromObject(data).ToString(), Encoding.UTF8, "application/json");
            using (var response = monitor.Client.PostAsync(route, content).Result)
            {
                var text = response.Content.ReadAsStringAsync().Result;
                return (response.StatusCode, text.StartsWith("{") ? JObject.Parse(text) : new JObject());
            }
        }

        static X509Certificate2 FindInstalled(string thumbprint)
        {
            var store = new X509Store(StoreName.My, StoreLocation.LocalMachine);
            try
            {
                store.Open(OpenFlags.OpenExistingOnly);
                return store.Certificates.Cast<X509Certificate2>().FirstOrDefault(c => c.Thumbprint == thumbprint);
            }
            catch (Exception)
            {
                return null;
            }
            finally
            {
                store.Close();
            }
        }

        /// <summary>
        /// Signs the CSR's key with the subject the validator expects (CN first when printed).
        /// </summary>
        static string Sign(Pkcs10CertificationRequest csr, Tuple<X509Certificate, AsymmetricKeyParameter> ca, out string thumbprint)
        {
            var commonName = csr.GetCertificationRequestInfo().Subject.GetValueList(X509Name.CN)[0];
            var generator = new X509V3CertificateGenerator();
            generator.SetSerialNumber(BigInteger.ValueOf(DateTime.UtcNow.Ticks));
            generator.SetIssuerDN(ca.Item1.SubjectDN);
            generator.SetSubjectDN(new X509Name("C=US, O=IXVEVO Inc., OU=IXVEVO Jetadvantage Management Connector, CN=" + commonName));
            generator.SetNotBefore(DateTime.UtcNow.AddMinutes(-5));
            generator.SetNotAfter(DateTime.UtcNow.AddDays(1));
            generator.SetPublicKey(csr.GetPublicKey());
            var certificate = generator.Generate(new Asn1SignatureFactory("SHA256WITHRSA", ca.Item2));
            thumbprint = new X509Certificate2(certificate.GetEncoded()).Thumbprint;
            return "-----BEGIN CERTIFICATE-----\n" + Convert.ToBase64String(certificate.GetEncoded()) + "\n-----END CERTIFICATE-----";
        }

        static Tuple<X509Certificate, AsymmetricKeyParameter> DevIntCa()
        {
            var certificate = (X509Certificate)new PemReader(new StringReader(DevIntCertificate)).ReadObject();
            var key = (AsymmetricKeyParameter)new PemReader(new StringReader(DevIntKey)).ReadObject();
            return Tuple.Create(certificate, key);
        }

        static Tuple<X509Certificate, AsymmetricKeyParameter> SelfSignedCa()
        {
            var generator = new Org.BouncyCastle.Crypto.Generators.RsaKeyPairGenerator();
            generator.Init(new KeyGenerationParameters(new Org.BouncyCastle.Security.SecureRandom(), 2048));
            var keys = generator.GenerateKeyPair();
            var certificateGenerator = new X509V3CertificateGenerator();
            certificateGenerator.SetSerialNumber(BigInteger.One);
            certificateGenerator.SetIssuerDN(new X509Name("CN=Foreign CA"));
            certificateGenerator.SetSubjectDN(new X509Name("CN=Foreign CA"));
            certificateGenerator.SetNotBefore(DateTime.UtcNow.AddDays(-1));
            certificateGenerator.SetNotAfter(DateTime.UtcNow.AddDays(1));
            certificateGenerator.SetPublicKey(keys.Public);
            return Tuple.Create(certificateGenerator.Generate(new Asn1SignatureFactory("SHA256WITHRSA", keys.Private)), keys.Private);
        }

        public class StartableMonitorService : MonitorService
        {
            public StartableMonitorService() : base(new MonitorContainerFactory())
            {
            }

            public void Start()
            {
                OnStart(new string[0]);
            }

            public new void Stop()
            {
                OnStop();
            }
        }

        public interface IDependency
        {
        }

        public interface IHandler
        {
        }

        public class Dependency : IDependency
        {
        }

        public class Handler : IHandler
        {
            public Handler(IDependency dependency)
            {
            }
        }

        class HandlersExtension : UnityContainerExtension
        {
            protected override void Initialize()
            {
                Container.RegisterType<IHandler, Handler>("handler");
                Container.RegisterType<IEnumerable<IHandler>, List<IHandler>>(new InjectionConstructor(Container.ResolveAll<IHandler>()));
            }
        }

        class DependencyExtension : UnityContainerExtension
        {
            protected override void Initialize()
            {
                Container.RegisterType<IDependency, Dependency>();
            }
        }

        class Module : IContainerModule
        {
            public Module(UnityContainerExtension extension)
            {
                Extension = extension;
            }

            public UnityContainerExtension Extension { get; }
        }

        class OrderedContainer : BaseContainer
        {
            public override void AddDefaultModules()
            {
                AddModule(new Module(new HandlersExtension()));
                AddModule(new Module(new DependencyExtension()));
            }
        }
    }
}
