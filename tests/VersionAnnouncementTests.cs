using System;
using System.CodeDom.Compiler;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Net;
using System.Text.RegularExpressions;
using System.Threading;
using DownloadHostStandIn;
using IXVEVO.NordaVo.ManagementConsole.Client.Common;
using IXVEVO.NordaVo.ManagementConsole.Client.Common.NotificationPayLoad;
using IXVEVO.NordaVo.ManagementConsole.ClientService;
using ManagementServerStandIn;
using Microsoft.CSharp;
using Microsoft.Win32;
using Xunit;
using ConfigManager = IXVEVO.NordaVo.ManagementConsole.Client.ConfigManager.ConfigurationManager;
using NotificationManager = IXVEVO.NordaVo.ManagementConsole.Client.NotificationManager.NotificationManager;

namespace Tests
{
    /// <summary>
    /// The client service (006) as its Program builds it, unregistered, against the management-server
    /// stand-in, which announces a version list with its heartbeat answer, and the download-host
    /// stand-in (HTTPS on 127.0.0.1, the service's DownloadDomain). The heartbeat timer asks only
    /// when registered, so the test starts from the first class past that check: the
    /// CommandUpdater notification the timer publishes. Needs MONO_IOMAP=all.
    /// </summary>
    public sealed class VersionAnnouncementTests : IDisposable
    {
        private const string RegistryPath = @"SOFTWARE\IXVEVO\NordaVoServiceTests\Client";
        private static readonly string Base = AppDomain.CurrentDomain.BaseDirectory.TrimEnd('/') + "/";
        private readonly ManagementServer server;
        private readonly DownloadHost host;
        private readonly ServiceInDomain service;

        public VersionAnnouncementTests()
        {
            ClientServiceFixture.ResetClient();
            using (RegistryKey key = Registry.LocalMachine.OpenSubKey(RegistryPath, true))
            {
                key.SetValue("Reinstall", "0");
            }

            File.Delete(Path.Combine(Base, "CONFIG", "NordaVoVersionStatus.xml"));
            if (Directory.Exists(Path.Combine(Base, "DOWNLOADS")))
            {
                Directory.Delete(Path.Combine(Base, "DOWNLOADS"), true);
            }

            Directory.CreateDirectory(Path.Combine(Base, "SERVED"));
            DownloaderJobTests.WritePackage(Path.Combine(Base, "SERVED", "Pack.exe"));
            host = new DownloadHost(Path.Combine(Base, "SERVED"), 0);
            host.Start();

            server = new ManagementServer(0);
            string configFile = Path.Combine(Base, "ClientService.test.config");
            // bitsadmin (CRL flag) and signtool are Windows programs that don't run here: as in
            // DownloaderJobTests, those two settings are off; https, DownloadDomain and the checksum stay checked.
            string config = Regex.Replace(File.ReadAllText(Path.Combine(Base, "ClientService.config")), @"http://127\.0\.0\.1:\d+/(NordaVo\w+Service)", server.BaseAddress + "$1");
            config = Regex.Replace(config, @"key=""(CheckCRLforBITS|CheckForSingatureValidation)"" value=""true""", @"key=""$1"" value=""false""");
            File.WriteAllText(configFile, config);
            server.Start();
            AppDomain domain = AppDomain.CreateDomain("ClientService", null, new AppDomainSetup { ApplicationBase = Base, ConfigurationFile = configFile });
            service = (ServiceInDomain)domain.CreateInstanceAndUnwrap(typeof(ServiceInDomain).Assembly.FullName, typeof(ServiceInDomain).FullName);
            service.Start(host.Certificate.GetCertHashString());
        }

        public void Dispose()
        {
            server.Dispose();
            host.Dispose();
        }

        [Fact]
        public void VersionTheServerAnnouncesIsFetchedByTheDownloadJob()
        {
            string checksum = IXVEVO.NordaVo.ManagementConsole.Security.Common.GetChecksum(Path.Combine(Base, "SERVED", "Pack.exe"));
            server.GiveVersions("<NordavoVersions>"
                + DownloaderTests.Version("1.0.0", "https://127.0.0.1:" + host.Port + "/old.exe", string.Empty)
                + DownloaderTests.Version("1.1.0", "https://127.0.0.1:" + host.Port + "/Pack.exe", checksum)
                + "</NordavoVersions>");

            service.PublishCommandUpdater();

            string[] state = null;
            DateTime end = DateTime.UtcNow.AddSeconds(60);
            while (DateTime.UtcNow < end)
            {
                state = service.Version("1.1.0");
                if (state != null && state[1] != VersionExecutionStatus.NotInitiated.ToString() && state[1] != VersionExecutionStatus.InProgress.ToString())
                {
                    break;
                }

                Thread.Sleep(200);
            }

            Assert.NotEmpty(server.Heartbeats);
            Assert.True(state != null, "the announced version did not reach the downloader");
            Assert.Equal("NordaVoJob_1.1.0", state[0]);
            Assert.Equal(new[] { "/Pack.exe" }, host.Requests);
            Assert.Equal(File.ReadAllBytes(Path.Combine(Base, "SERVED", "Pack.exe")), File.ReadAllBytes(Path.Combine(Base, "DOWNLOADS", "Pack.exe")));
            Assert.True(state[1] == VersionExecutionStatus.Completed.ToString(), string.Join(" ", state));
            Assert.Equal("N", ClientServiceFixture.RegistryValue("Registered"));
        }
    }

    /// <summary>The client service in its own domain (its configuration names the stand-ins).</summary>
    public sealed class ServiceInDomain : MarshalByRefObject
    {
        private NordaVoClientService service;

        public void Start(string trustedCertificateHash)
        {
            // Only the download host's self-made certificate is trusted, in this domain alone.
            ServicePointManager.ServerCertificateValidationCallback = (s, certificate, chain, errors) => errors == System.Net.Security.SslPolicyErrors.None || (certificate != null && certificate.GetCertHashString() == trustedCertificateHash);
            service = new NordaVoClientService();
        }

        /// <summary>What the heartbeat timer publishes once the instance is registered.</summary>
        public void PublishCommandUpdater()
        {
            NotificationManager.NotificationManagerInstance.Publish(new StringValuePayload { StringPayloadEnum = StringValuePayloadEnum.CommandUpdater, StringValue = string.Empty });
        }

        /// <summary>Job name, download status and error of a version in the client's list.</summary>
        public string[] Version(string number)
        {
            VersionInfo version = ConfigManager.ConfigurationManagerInstance.NordaVoVersionDetail.VersionInfoList.ToArray().FirstOrDefault(v => v != null && v.VersionNumber == number);
            return version == null ? null : new[] { version.JobName, version.DownloadStatus.ToString(), version.DownloadErrorInfo.ToString() };
        }

        public override object InitializeLifetimeService()
        {
            return null;
        }
    }
}
