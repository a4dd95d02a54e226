using System;
using System.CodeDom.Compiler;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Security;
using System.Security.Cryptography.X509Certificates;
using System.Threading;
using DownloadHostStandIn;
using IXVEVO.NordaVo.ManagementConsole.Client.Common;
using IXVEVO.NordaVo.ManagementConsole.Client.Common.NotificationPayLoad;
using IXVEVO.NordaVo.ManagementConsole.Client.Downloader;
using Microsoft.CSharp;
using Microsoft.Practices.Prism.Events;
using Microsoft.Win32;
using SharpBits.Base;
using Xunit;
using ConfigManager = IXVEVO.NordaVo.ManagementConsole.Client.ConfigManager.ConfigurationManager;
using Notifications = IXVEVO.NordaVo.ManagementConsole.Client.NotificationManager.NotificationManager;

namespace Tests
{
    /// <summary>
    /// 027's download job as the server's version announcement starts it: a BITS job
    /// NordaVoJob_&lt;version&gt; fetches the package from the download-host stand-in (HTTPS on
    /// 127.0.0.1, named localhost as DownloadDomain allows), and the package is accepted only when
    /// its SHA-512 equals FileCheckSum. The stand-in's self-made certificate is trusted by this
    /// process alone. Needs MONO_IOMAP=all (the code builds paths with backslashes).
    /// </summary>
    public class DownloaderJobTests : IDisposable
    {
        private const string RegistryPath = @"SOFTWARE\NORDAVOSCRATCHTESTS";
        private static readonly string Base = AppDomain.CurrentDomain.BaseDirectory;
        private static readonly string Served = Path.Combine(Base, "SERVED");
        private readonly DownloadHost host;

        public DownloaderJobTests()
        {
            DownloaderTests.PrepareClient();
            File.Delete(Path.Combine(Base, "DOWNLOADS", "Pack.exe"));
            Directory.CreateDirectory(Served);
            WritePackage(Path.Combine(Served, "Pack.exe"));

            host = new DownloadHost(Served, 0);
            host.Start();
            ServicePointManager.ServerCertificateValidationCallback = TrustHost;
        }

        public void Dispose()
        {
            ServicePointManager.ServerCertificateValidationCallback = null;
            host.Dispose();
            TestRegistry.DeleteKey(RegistryPath);
        }

        [Fact]
        public void AnnouncedPackageWithItsChecksumIsDownloadedAndUnpacked()
        {
            string checksum = IXVEVO.NordaVo.ManagementConsole.Security.Common.GetChecksum(Path.Combine(Served, "Pack.exe"));

            VersionInfo version = Announce("https://localhost:" + host.Port + "/Pack.exe", checksum);

            Assert.True(version.DownloadStatus == VersionExecutionStatus.Completed, version.DownloadStatus + " " + version.DownloadErrorInfo);
            Assert.Equal("NordaVoJob_1.1", version.JobName);
            Assert.Equal(new[] { "/Pack.exe" }, host.Requests);
            Assert.Equal(File.ReadAllBytes(Path.Combine(Served, "Pack.exe")), File.ReadAllBytes(Path.Combine(Base, "DOWNLOADS", "Pack.exe")));
            Assert.True(File.Exists(Path.Combine(Base, "DOWNLOADS", "Pack", "Setup.exe")), "the package was not run to unpack itself");
            Assert.DoesNotContain(new BitsManager().EnumJobs(JobOwner.CurrentUser).Values, j => j.DisplayName == "NordaVoJob_1.1");
        }

        [Fact]
        public void PackageWithAnotherChecksumOrFromAnotherHostIsRefused()
        {
            string checksum = IXVEVO.NordaVo.ManagementConsole.Security.Common.GetChecksum(Path.Combine(Served, "Pack.exe"));

            VersionInfo changed = Announce("https://localhost:" + host.Port + "/Pack.exe", "0" + checksum.Substring(1));
            Assert.True(changed.DownloadStatus == VersionExecutionStatus.Error, changed.DownloadStatus.ToString());
            Assert.Equal(NotificationErrorType.ChecksumError, changed.DownloadErrorInfo);
            Assert.False(Directory.Exists(Path.Combine(Base, "DOWNLOADS", "Pack")), "a package with a wrong checksum was run");

            // The same host under its address, which DownloadDomain (localhost) does not name.
            VersionInfo foreign = Announce("https://127.0.0.1:" + host.Port + "/Pack.exe", checksum);
            Assert.True(foreign.DownloadStatus == VersionExecutionStatus.Failed, foreign.DownloadStatus.ToString());
            Assert.Equal(NotificationErrorType.InvalidDownloadSite, foreign.DownloadErrorInfo);
            Assert.Single(host.Requests);
        }

        [Fact]
        public void DownloadedPackageIsHandedToTheExecuter()
        {
            string checksum = IXVEVO.NordaVo.ManagementConsole.Security.Common.GetChecksum(Path.Combine(Served, "Pack.exe"));
            VersionInfo handed = null;
            Action<VersionInfo> executer = v => handed = v;
            Notifications.NotificationManagerInstance.Subscribe(executer, ThreadOption.PublisherThread, true);
            try
            {
                VersionInfo version = Announce("https://localhost:" + host.Port + "/Pack.exe", checksum);

                var watch = Stopwatch.StartNew();
                while (handed == null && watch.Elapsed < TimeSpan.FromSeconds(20))
                {
                    Thread.Sleep(100);
                }

                Assert.True(handed != null, "the downloaded version was not handed to the executer");
                Assert.Same(version, handed);
            }
            finally
            {
                Notifications.NotificationManagerInstance.Unsubscribe(executer);
            }
        }

        /// <summary>
        /// Announces versions 1.0 (installed) and 1.1 the way the server's version list arrives, and
        /// waits until the download of 1.1 has ended one way or the other.
        /// </summary>
        private static VersionInfo Announce(string url, string checksum)
        {
            Directory.CreateDirectory(Path.Combine(Base, "DOWNLOADS"));
            if (Directory.Exists(Path.Combine(Base, "DOWNLOADS", "Pack")))
            {
                Directory.Delete(Path.Combine(Base, "DOWNLOADS", "Pack"), true);
            }

            File.Delete(Path.Combine(Base, "DOWNLOADS", "Pack.exe"));
            Assert.NotNull(Downloader.DownloaderInstance);
            ConfigManager.ConfigurationManagerInstance.NordaVoVersionDetail.ClearVersionInfoList(true);
            string xml = "<NordavoVersions>"
                + DownloaderTests.Version("1.0", "https://localhost/old.exe", string.Empty)
                + DownloaderTests.Version("1.1", url, checksum)
                + "</NordavoVersions>";
            Notifications.NotificationManagerInstance.Publish(new StringValuePayload { StringPayloadEnum = StringValuePayloadEnum.UpdateXmlDownloadPayload, StringValue = xml });

            var watch = Stopwatch.StartNew();
            while (watch.Elapsed < TimeSpan.FromSeconds(60))
            {
                VersionInfo version = ConfigManager.ConfigurationManagerInstance.NordaVoVersionDetail.VersionInfoList.SingleOrDefault();
                if (version != null && (version.DownloadStatus == VersionExecutionStatus.Completed || version.DownloadStatus == VersionExecutionStatus.Error))
                {
                    return version;
                }

                Thread.Sleep(100);
            }

            return ConfigManager.ConfigurationManagerInstance.NordaVoVersionDetail.VersionInfoList.Single();
        }

        /// <summary>
        /// The update package is a self-extracting program run as "Pack.exe -y -o&lt;folder&gt;". The
        /// Windows one can't run here, so the package served is a managed program that Mono runs and
        /// that unpacks Setup.exe into &lt;folder&gt;/Pack the same way.
        /// </summary>
        internal static void WritePackage(string path)
        {
            const string Source = "class Pack { static void Main(string[] args) {"
                + " string folder = System.IO.Path.Combine(System.Array.Find(args, a => a.StartsWith(\"-o\")).Substring(2).Trim('\"'), \"Pack\");"
                + " System.IO.Directory.CreateDirectory(folder); System.IO.File.WriteAllText(System.IO.Path.Combine(folder, \"Setup.exe\"), string.Empty); } }";
            using (var compiler = new CSharpCodeProvider())
            {
                CompilerResults results = compiler.CompileAssemblyFromSource(new CompilerParameters { GenerateExecutable = true, OutputAssembly = path }, Source);
                Assert.False(results.Errors.HasErrors, string.Join(Environment.NewLine, results.Output.Cast<string>()));
            }
        }

        private bool TrustHost(object sender, X509Certificate certificate, X509Chain chain, SslPolicyErrors errors)
        {
            return errors == SslPolicyErrors.None
                || (errors == SslPolicyErrors.RemoteCertificateChainErrors && certificate != null && certificate.GetCertHashString() == host.Certificate.GetCertHashString());
        }
    }
}
