using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using IXVEVO.NordaVo.ManagementConsole.Client.Common;
using IXVEVO.NordaVo.ManagementConsole.Client.Common.NotificationPayLoad;
using IXVEVO.NordaVo.ManagementConsole.Client.Downloader;
using Microsoft.Win32;
using SharpBits.Base;
using Xunit;
using ConfigManager = IXVEVO.NordaVo.ManagementConsole.Client.ConfigManager.ConfigurationManager;

namespace Tests
{
    /// <summary>
    /// 027's update check: a version list from the server is accepted only for https URLs whose
    /// host is in DownloadDomain ("localhost" in App.config), and a file already downloaded is
    /// used only when its SHA-512 matches FileCheckSum; otherwise a download job is started.
    /// Needs MONO_IOMAP=all (the code builds paths with backslashes).
    /// </summary>
    public class DownloaderTests : IDisposable
    {
        private const string RegistryPath = @"SOFTWARE\NORDAVOSCRATCHTESTS";
        private static readonly string Base = AppDomain.CurrentDomain.BaseDirectory;

        public DownloaderTests()
        {
            PrepareClient();
        }

        /// <summary>
        /// The client's registry values and server configuration, as an unregistered client with auto-update on and no
        /// version announced yet has them.
        /// </summary>
        internal static void PrepareClient()
        {
            using (RegistryKey key = Registry.LocalMachine.CreateSubKey(RegistryPath + @"\CLIENT"))
            {
                key.SetValue("NordaVoVersion", "1.0");
                key.SetValue("Reinstall", "0");
                key.SetValue("Registered", "N");
                key.SetValue("BITSCredential", string.Empty);
                key.SetValue("BITSDomain", string.Empty);
                key.SetValue("Proxy", string.Empty);
            }

            Directory.CreateDirectory(Path.Combine(Base, "CONFIG"));
            File.Delete(Path.Combine(Base, "CONFIG", "NordaVoVersionStatus.xml"));
            File.WriteAllText(
                Path.Combine(Base, "CONFIG", "ServerConfig.xml"),
                "<ServerConfig><UnRegistered>false</UnRegistered><IsAutoUpdateRequired>true</IsAutoUpdateRequired><Heartbeat Period=\"60000\"/>"
                + "<MaximumDownloadCount>3</MaximumDownloadCount><IsChangeWindowOn>false</IsChangeWindowOn></ServerConfig>");
            Directory.CreateDirectory(Path.Combine(Base, "DOWNLOADS"));
        }

        public void Dispose()
        {
            Registry.LocalMachine.DeleteSubKeyTree(RegistryPath, false);
        }

        private static VersionInfo Check(string url, string checksum)
        {
            ConfigManager.ConfigurationManagerInstance.NordaVoVersionDetail.VersionInfoList = null;
            string xml = "<NordavoVersions>"
                + Version("1.0", "https://localhost/old.exe", string.Empty)
                + Version("1.1", url, checksum)
                + "</NordavoVersions>";
            Downloader.DownloaderInstance.CheckForUpdates(new StringValuePayload { StringPayloadEnum = StringValuePayloadEnum.UpdateXmlDownloadPayload, StringValue = xml });
            return ConfigManager.ConfigurationManagerInstance.NordaVoVersionDetail.VersionInfoList.Single();
        }

        internal static string Version(string number, string url, string checksum)
        {
            return "<NordavoVersion><VersionNumber>" + number + "</VersionNumber><VersionName>v" + number + "</VersionName><DownloadUrl>" + url
                + "</DownloadUrl><ReleaseDate>2026-12-01</ReleaseDate><VersionSequenceNo>" + number.Replace(".", string.Empty)
                + "</VersionSequenceNo><FileCheckSum>" + checksum + "</FileCheckSum><InstallTimeout>30</InstallTimeout></NordavoVersion>";
        }

        private static int ClosedPort()
        {
            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            int port = ((IPEndPoint)listener.LocalEndpoint).Port;
            listener.Stop();
            return port;
        }

        [Fact]
        public void OnlyHttpsUrlsOfTheAllowedDomainAreAccepted()
        {
            foreach (string url in new[] { "http://localhost/pack.exe", "https://updates.example.org/pack.exe", "https://localhost.example.org/pack.exe", "ftp://localhost/pack.exe" })
            {
                VersionInfo version = Check(url, "00");
                Assert.True(version.DownloadStatus == VersionExecutionStatus.Failed, url);
                Assert.Equal(NotificationErrorType.InvalidDownloadSite, version.DownloadErrorInfo);
                Assert.True(string.IsNullOrEmpty(version.FileDetailList.Single().RemoteName));
            }
        }

        [Fact]
        public void DownloadedFileIsUsedOnlyWhenItsChecksumMatches()
        {
            // The package is a self-extracting program run with -y -o<folder>; here a script.
            string url = "https://localhost:" + ClosedPort() + "/pack.sh";
            string file = Path.Combine(Base, "DOWNLOADS", "pack.sh");
            File.WriteAllText(file, "#!/bin/sh\nexit 0\n");
            Process.Start("chmod", "+x \"" + file + "\"").WaitForExit();
            string checksum = IXVEVO.NordaVo.ManagementConsole.Security.Common.GetChecksum(file);

            VersionInfo matching = Check(url, checksum);
            Assert.True(matching.DownloadStatus == VersionExecutionStatus.Completed);
            Assert.DoesNotContain(new BitsManager().EnumJobs(JobOwner.CurrentUser).Values, j => j.DisplayName == "NordaVoJob_1.1");

            VersionInfo changed = Check(url, "0" + checksum.Substring(1));
            Assert.True(changed.DownloadStatus == VersionExecutionStatus.InProgress);
            BitsJob job = new BitsManager().EnumJobs(JobOwner.CurrentUser).Values.Single(j => j.DisplayName == "NordaVoJob_1.1");
            job.Cancel();
        }
    }
}
