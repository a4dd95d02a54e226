using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Threading;
using IXVEVO.NordaVo.ManagementConsole.Client.Common;
using IXVEVO.NordaVo.ManagementConsole.Client.Common.NotificationPayLoad;
using IXVEVO.NordaVo.ManagementConsole.Client.Common.NotificationPayLoads;
using IXVEVO.NordaVo.ManagementConsole.Client.Executer;
using Microsoft.Practices.Prism.Events;
using Microsoft.Win32;
using Xunit;
using ConfigManager = IXVEVO.NordaVo.ManagementConsole.Client.ConfigManager.ConfigurationManager;
using Notifications = IXVEVO.NordaVo.ManagementConsole.Client.NotificationManager.NotificationManager;

namespace Tests
{
    /// <summary>
    /// 029's install of a downloaded version, by the notifications that carry it: the downloader's
    /// VersionInfo starts it (no user is logged in here, so there is no wait for answers), the
    /// executer service's "execution started" and the installer's registry change end it. Setup.exe
    /// itself runs in the executer service (036) on Windows; here the test writes what it writes.
    /// </summary>
    public class ExecuterTests : IDisposable
    {
        private const string RegistryPath = @"SOFTWARE\NORDAVOSCRATCHTESTS";
        private static readonly string Base = AppDomain.CurrentDomain.BaseDirectory;

        public ExecuterTests()
        {
            using (RegistryKey key = Registry.LocalMachine.CreateSubKey(RegistryPath + @"\CLIENT"))
            {
                key.SetValue("NordaVoVersion", "1.0");
                key.SetValue("Registered", "N");
                key.SetValue("Proxy", string.Empty);
                key.SetValue("Installation_Status", Installation_Status.Not_Installed.ToString());
                key.SetValue("Backup_Restore_Status", Backup_Restore_Status.Default.ToString());
            }

            // Every day is an install day, as the server's schedule gives it.
            string serverConfig = "<ServerConfig><UnRegistered>false</UnRegistered><IsAutoUpdateRequired>true</IsAutoUpdateRequired><Heartbeat Period=\"60000\"/>"
                + "<MaximumDownloadCount>3</MaximumDownloadCount><IsChangeWindowOn>false</IsChangeWindowOn><Scheduler>"
                + string.Concat(Enumerable.Range(0, 7).Select(day => "<Day Id=\"" + day + "\" DayName=\"" + (DayOfWeek)day + "\" Time=\"06:00\"/>"))
                + "</Scheduler></ServerConfig>";
            Directory.CreateDirectory(Path.Combine(Base, "CONFIG"));
            File.WriteAllText(Path.Combine(Base, "CONFIG", "ServerConfig.xml"), serverConfig);
            Notifications.NotificationManagerInstance.Publish(new StringValuePayload { StringPayloadEnum = StringValuePayloadEnum.SendServerConfig, StringValue = serverConfig });
            Directory.CreateDirectory(Path.Combine(Base, "DOWNLOADS", "Pack"));
        }

        public void Dispose()
        {
            TestRegistry.DeleteKey(RegistryPath);
        }

        [Fact]
        public void InstallOfADownloadedVersionRecordsEachStepInTheRegistry()
        {
            VersionInfo version = StartInstall();

            // The executer service reports that Setup is running.
            Notifications.NotificationManagerInstance.Publish(new StringValuePayload { StringPayloadEnum = StringValuePayloadEnum.NotifyBackAfterStartingExecution, StringValue = string.Empty });
            Assert.True(WaitFor(() => RegistryValue("Installation_Status") == "InProgress"), RegistryValue("Installation_Status"));
            Assert.Equal("Not_Performed", RegistryValue("Backup_Restore_Status"));
            Assert.Equal((30 * 60 * 1000 * 2).ToString(), RegistryValue("InstallationTimeout"));
            Assert.True(version.ExecutionStatus == VersionExecutionStatus.InProgress);

            // Setup records its result and tells the service through the command line (-RC); the
            // server is told last.
            NotificationInfo reported = null;
            Action<NotificationInfo> server = info => reported = info.NotificationEventType == NotificationEventType.Success ? info : reported;
            Notifications.NotificationManagerInstance.Subscribe(server, ThreadOption.PublisherThread, true);
            try
            {
                SetRegistryValue("Installation_Status", "Installed");
                Notifications.NotificationManagerInstance.Publish(new StringValuePayload { StringPayloadEnum = StringValuePayloadEnum.InstallationRegistryValue, StringValue = "abcd" });
                Assert.True(WaitFor(() => reported != null), "the install was not reported to the server");
            }
            finally
            {
                Notifications.NotificationManagerInstance.Unsubscribe(server);
            }

            Assert.Equal("1.1", reported.VersionNumber);
            Assert.True(version.ExecutionStatus == VersionExecutionStatus.Completed, version.ExecutionStatus.ToString());
            Assert.Equal("Installed", RegistryValue("Installation_Status"));
        }

        [Fact]
        public void SetupTheExecuterServiceCannotStartIsRecordedAsFailed()
        {
            VersionInfo version = StartInstall();
            NotificationInfo reported = null;
            Action<NotificationInfo> server = info => reported = info.NotificationEventType == NotificationEventType.Error ? info : reported;
            Notifications.NotificationManagerInstance.Subscribe(server, ThreadOption.PublisherThread, true);
            try
            {
                // What the executer service (036) writes and sends when Setup does not start.
                SetRegistryValue("Backup_Restore_Status", "Default");
                SetRegistryValue("Installation_Status", "InstallationFailed");
                Notifications.NotificationManagerInstance.Publish(new StringValuePayload { StringPayloadEnum = StringValuePayloadEnum.InstallationRegistryValue, StringValue = "Installation package failed to execute|0" });

                Assert.True(WaitFor(() => RegistryValue("Installation_Status") == "Error"), RegistryValue("Installation_Status"));
                Assert.True(version.ExecutionStatus == VersionExecutionStatus.Error, version.ExecutionStatus.ToString());
                Assert.True(WaitFor(() => reported != null), "the failure was not reported to the server");
                Assert.Equal(NotificationErrorType.InstallationExecutionException, reported.ErrorInfo);
                Assert.Equal("1.1", reported.VersionNumber);
            }
            finally
            {
                Notifications.NotificationManagerInstance.Unsubscribe(server);
            }
        }

        [Fact]
        public void SetupThatFailedWhileTheServiceWasStoppedIsReportedAsFailedAfterTheRestart()
        {
            // Setup recorded its failure while the client service was stopped; the service starts again in a domain of its own.
            SetRegistryValue("Installation_Status", "Error");
            AppDomain domain = AppDomain.CreateDomain("Executer", null, new AppDomainSetup { ApplicationBase = Base, ConfigurationFile = AppDomain.CurrentDomain.SetupInformation.ConfigurationFile });
            var restarted = (RestartedService)domain.CreateInstanceAndUnwrap(typeof(RestartedService).Assembly.FullName, typeof(RestartedService).FullName);

            // Version 1.1, in progress when the service stopped, announced as a VersionInfo and as the downloader's "already in progress".
            Assert.Equal("InstallationExecutionException", restarted.ReportOfVersionInProgress(false));
            Assert.Equal("InstallationExecutionException", restarted.ReportOfVersionInProgress(true));
            Assert.Equal("Error", RegistryValue("Installation_Status"));
        }

        /// <summary>The client service after a restart: its executer has seen no version yet.</summary>
        public sealed class RestartedService : MarshalByRefObject
        {
            /// <summary>The error the server is told of when version 1.1 in progress is announced, or null.</summary>
            public string ReportOfVersionInProgress(bool alreadyInProgress)
            {
                var version = new VersionInfo { VersionNumber = "1.1", VersionName = "v1.1", InstallTimeout = "30", DownloadStatus = VersionExecutionStatus.Completed, ExecutionStatus = VersionExecutionStatus.InProgress };
                ConfigManager.ConfigurationManagerInstance.NordaVoVersionDetail.ClearVersionInfoList(true);
                ConfigManager.ConfigurationManagerInstance.NordaVoVersionDetail.VersionInfoList.Add(version);
                ConfigManager.ConfigurationManagerInstance.NordaVoVersionDetail.CreateVersionStatusXml();
                NotificationInfo reported = null;
                Action<NotificationInfo> server = info => reported = info.NotificationEventType == NotificationEventType.Error ? info : reported;
                Notifications.NotificationManagerInstance.Subscribe(server, ThreadOption.PublisherThread, true);
                Executer.ExecuterInstance.Initialize();
                try
                {
                    if (alreadyInProgress)
                    {
                        Notifications.NotificationManagerInstance.Publish(new VersionInfoPayload { StringPayloadEnum = StringValuePayloadEnum.InstallationAlreadyInProgress, VersionInfoObj = version });
                    }
                    else
                    {
                        Notifications.NotificationManagerInstance.Publish(version);
                    }

                    WaitFor(() => reported != null);
                    return reported?.ErrorInfo.ToString();
                }
                finally
                {
                    Notifications.NotificationManagerInstance.Unsubscribe(server);
                }
            }

            public override object InitializeLifetimeService()
            {
                return null;
            }
        }

        /// <summary>
        /// The downloader announces version 1.1, downloaded and unpacked into DOWNLOADS/Pack: the
        /// install is scheduled and the executer service is asked to run Setup in that folder.
        /// </summary>
        private static VersionInfo StartInstall()
        {
            string packFolder = Path.Combine(Base, "DOWNLOADS") + "\\Pack";
            var version = new VersionInfo
            {
                VersionNumber = "1.1",
                VersionName = "v1.1",
                InstallTimeout = "30",
                DownloadStatus = VersionExecutionStatus.Completed,
                ExecutionStatus = VersionExecutionStatus.Pending,
                FileDetailList = new List<FileDetail> { new FileDetail { RemoteName = "https://localhost/Pack.exe", LocalName = packFolder } }
            };
            ConfigManager.ConfigurationManagerInstance.NordaVoVersionDetail.ClearVersionInfoList(true);
            ConfigManager.ConfigurationManagerInstance.NordaVoVersionDetail.VersionInfoList.Add(version);
            ConfigManager.ConfigurationManagerInstance.NordaVoVersionDetail.CreateVersionStatusXml();
            string startedIn = null;
            Action<StringValuePayload> startExecuter = payload => startedIn = payload.StringValue;
            Notifications.NotificationManagerInstance.Subscribe(startExecuter, ThreadOption.PublisherThread, true, payload => payload.StringPayloadEnum == StringValuePayloadEnum.UpdatePackPath);
            Executer.ExecuterInstance.Initialize();
            try
            {
                Notifications.NotificationManagerInstance.Publish(version);
                Assert.True(WaitFor(() => startedIn != null), "the executer service was not asked to start the setup");
            }
            finally
            {
                Notifications.NotificationManagerInstance.Unsubscribe(startExecuter);
            }

            Assert.Equal(packFolder, startedIn);
            Assert.Equal("Scheduled", RegistryValue("Installation_Status"));
            return version;
        }

        private static bool WaitFor(Func<bool> condition)
        {
            var watch = Stopwatch.StartNew();
            while (!condition())
            {
                if (watch.Elapsed > TimeSpan.FromSeconds(20))
                {
                    return false;
                }

                Thread.Sleep(50);
            }

            return true;
        }

        private static string RegistryValue(string name)
        {
            using (RegistryKey key = Registry.LocalMachine.OpenSubKey(RegistryPath + @"\CLIENT"))
            {
                return key.GetValue(name) as string;
            }
        }

        private static void SetRegistryValue(string name, string value)
        {
            using (RegistryKey key = Registry.LocalMachine.CreateSubKey(RegistryPath + @"\CLIENT"))
            {
                key.SetValue(name, value);
            }
        }
    }
}
