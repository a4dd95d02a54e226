using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using System.Threading;
using IXVEVO.NordaVo.ManagementConsole.Client.Common;
using IXVEVO.NordaVo.ManagementConsole.Client.Common.NotificationPayLoad;
using IXVEVO.NordaVo.ManagementConsole.Client.CommunicationManagerContract.DataContract;
using IXVEVO.NordaVo.ManagementConsole.Client.ConfigManager;
using IXVEVO.NordaVo.ManagementConsole.Client.DuplexClient;
using IXVEVO.NordaVo.ManagementConsole.Client.LicenseManager;
using IXVEVO.NordaVo.ManagementConsole.ClientService;
using ManagementServerStandIn;
using Microsoft.Practices.Prism.Events;
using Microsoft.Win32;
using Xunit;
using TaskConfig = IXVEVO.NordaVo.ManagementConsole.Client.Controller.ServiceReference.TaskConfig;
using ClientCommunicationManager = IXVEVO.NordaVo.ManagementConsole.Client.CommunicationManager.CommunicationManager;
using NotificationManager = IXVEVO.NordaVo.ManagementConsole.Client.NotificationManager.NotificationManager;

namespace Tests
{
    /// <summary>
    /// The client service (006) built as its Program builds it, in its trial state, against the
    /// management-server stand-in on a free port. The registry key is the tests' own, seeded unregistered.
    /// </summary>
    public sealed class ClientServiceFixture : IDisposable
    {
        public const string RegistryPath = @"SOFTWARE\IXVEVO\NordaVoServiceTests\Client";

        public ClientServiceFixture()
        {
            ResetClient();

            // The service reads its endpoints from its configuration, which Mono reads once per
            // domain: the service runs in a domain of its own whose configuration names the
            // stand-in's free port.
            Server = new ManagementServer(0);
            string baseDirectory = AppDomain.CurrentDomain.BaseDirectory.TrimEnd('/') + "/";
            string configFile = Path.Combine(baseDirectory, "ClientService.test.config");
            Server.StartDuplex(0);
            File.WriteAllText(configFile, Regex.Replace(File.ReadAllText(Path.Combine(baseDirectory, "ClientService.config")), @"http://127\.0\.0\.1:\d+/(NordaVo\w+Service)", Server.BaseAddress + "$1").Replace("http://127.0.0.1:8089/", Server.DuplexAddress));
            Server.Start();
            domain = AppDomain.CreateDomain("ClientService", null, new AppDomainSetup { ApplicationBase = baseDirectory, ConfigurationFile = configFile });
            Service = (ServiceDomain)domain.CreateInstanceAndUnwrap(typeof(ServiceDomain).Assembly.FullName, typeof(ServiceDomain).FullName);
            Service.Start();
        }

        /// <summary>
        /// The client's registry values as an unregistered trial install ten days old has them, and no queued commands.
        /// </summary>
        internal static void ResetClient()
        {
            using (RegistryKey key = Registry.LocalMachine.CreateSubKey(RegistryPath))
            {
                foreach (string name in key.GetValueNames())
                {
                    key.DeleteValue(name);
                }

                key.SetValue("Registered", "N");
                key.SetValue("JAMRegistered", "N");
                key.SetValue("InstallTypeSWOnly", "1");
                key.SetValue("TrialPeriod", "30");
                key.SetValue("TimeRemaining", "0");
                key.SetValue("InstallDate", DateTime.Now.AddDays(-10).ToString("M/d/yyyy", CultureInfo.InvariantCulture));
                foreach (string name in new[] { "RegistrationKey", "InstanceID", "CustomerID", "AuthorizationKey", "Proxy", "BITSCredential", "BITSDomain" })
                {
                    key.SetValue(name, string.Empty);
                }

                key.SetValue("NordaVoVersion", "1.0.0");
                key.SetValue("JAMVersion", string.Empty);
                key.SetValue("Installation_Status", "Not_Installed");
                key.SetValue("Backup_Restore_Status", "Default");
            }

            Registry.LocalMachine.CreateSubKey(@"SOFTWARE\IXVEVO\NordaVoServiceTests\Public").Close();
            File.Delete(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "COMMANDLIBRARY", "CommandQueue.xml"));
        }

        public ManagementServer Server { get; }

        private readonly AppDomain domain;

        public ServiceDomain Service { get; }

        public static string RegistryValue(string name)
        {
            // Mono keeps a key's values in a file that a write in another domain truncates and writes again: a read at that
            // moment finds the key empty (it never is here, ResetClient seeds it), and reads again.
            for (int attempt = 0; ; attempt++)
            {
                using (RegistryKey key = Registry.LocalMachine.OpenSubKey(RegistryPath))
                {
                    if (key.ValueCount > 0 || attempt == 50)
                    {
                        return (string)key.GetValue(name);
                    }
                }

                Thread.Sleep(20);
            }
        }

        public static void WaitFor(Func<bool> condition, int seconds)
        {
            DateTime end = DateTime.UtcNow.AddSeconds(seconds);
            while (!condition() && DateTime.UtcNow < end)
            {
                Thread.Sleep(100);
            }
        }

        public void Dispose()
        {
            Server.Dispose();
        }
    }

    /// <summary>
    /// The client service inside its own domain: built as Program.Main builds it, and the
    /// notifications and contract calls the tests make there.
    /// </summary>
    public sealed class ServiceDomain : MarshalByRefObject
    {
        private readonly List<string> balloons = new List<string>();
        private NordaVoClientService service;

        public void Start()
        {
            NotificationManager.NotificationManagerInstance.Subscribe<BalloonNotificationPayload>(p => { lock (balloons) { balloons.Add(p.Message); } }, ThreadOption.PublisherThread, true, p => p != null);
            service = new NordaVoClientService();
        }

        public string[] Balloons()
        {
            lock (balloons)
            {
                return balloons.ToArray();
            }
        }

        /// <summary>What the heartbeat timer publishes once the instance is registered.</summary>
        public void PublishCommandUpdater()
        {
            NotificationManager.NotificationManagerInstance.Publish(new StringValuePayload { StringPayloadEnum = StringValuePayloadEnum.CommandUpdater, StringValue = string.Empty });
        }

        /// <summary>What the heartbeat timer publishes after CommandUpdater once the instance is registered.</summary>
        public void PublishProvisioningAndSchedulerStart()
        {
            NotificationManager.NotificationManagerInstance.Publish(new StringValuePayload { StringPayloadEnum = StringValuePayloadEnum.ProvisioningUpdater, StringValue = string.Empty });
            NotificationManager.NotificationManagerInstance.Publish(new StringValuePayload { StringPayloadEnum = StringValuePayloadEnum.StartScheduler, StringValue = "HeartbeatTimer" });
        }

        /// <summary>What the Controller publishes when the duplex flags turn on (connect) or off.</summary>
        public void PublishDuplex(bool connect)
        {
            DuplexClient client = DuplexClient.DuplexClientInstance;
            NotificationManager.NotificationManagerInstance.Publish(new StringValuePayload { StringPayloadEnum = connect ? StringValuePayloadEnum.DuplexConnect : StringValuePayloadEnum.DuplexDisConnect, StringValue = string.Empty });
        }

        public void EditRegistry(string name, string value)
        {
            RegistryClass.RegClassInstance.EditFieldValue(name, value);
        }

        /// <summary>The day slots and duplex flags the ConfigurationManager holds.</summary>
        public string ServerConfig()
        {
            var config = ConfigurationManager.ConfigurationManagerInstance.ServerConfig;
            return string.Join(" ", config.Scheduler.DaySchedules.Select(d => d.DayId + "@" + d.Time)) + " duplex=" + (config.IsInternalDuplexEnabled || config.IsExternalDuplexEnabled);
        }

        public int MaximumDownloadCount()
        {
            return ConfigurationManager.ConfigurationManagerInstance.ServerConfig.FileVersionChecker.MaximumDownloadCount;
        }

        public void SendRegistrationKeyToServer(string key)
        {
            ClientCommunicationManager.CommunicationManagerInstance.SendRegistrationKeyToServer(new JAMRegistrationDetailDataContract { DCRegistrationkey = key, InstanceName = "host1" });
        }

        public void NotifyCommandExecutionStatus(bool isSuccess, string guid, string message)
        {
            ClientCommunicationManager.CommunicationManagerInstance.NotifyCommandExecutionStatus(isSuccess, guid, message, string.Empty);
        }

        public bool IsRegistered()
        {
            return LicenseManager.LicenseManagerInstance.IsRegistered;
        }

        public string Unprotect(string value)
        {
            return Utility.UtilityInstance.GetData(value);
        }

        public int RemoveOldFiles(string folder, DateTime lastModified, string extension)
        {
            return Utility.UtilityInstance.RemoveOldFiles(new[] { folder }, lastModified, new[] { extension });
        }

        public override object InitializeLifetimeService()
        {
            return null;
        }
    }

    [CollectionDefinition("ClientService")]
    public class ClientServiceCollection : ICollectionFixture<ClientServiceFixture>
    {
    }

    [Collection("ClientService")]
    public class ClientServiceTests
    {
        private readonly ClientServiceFixture fixture;

        public ClientServiceTests(ClientServiceFixture fixture)
        {
            this.fixture = fixture;
        }

        private static string ReadLog()
        {
            using (var log = new StreamReader(new FileStream(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Tests.log"), FileMode.Open, FileAccess.Read, FileShare.ReadWrite)))
            {
                return log.ReadToEnd();
            }
        }

        private static int Logged(string text)
        {
            return Regex.Matches(ReadLog(), Regex.Escape(text)).Count;
        }

        [Fact]
        public void TrialCountsDownFromTheRegistryAndTellsTheDaysLeft()
        {
            // Installed 10 days ago with a 30-day trial: about 20 days are left.
            ClientServiceFixture.WaitFor(() => fixture.Service.Balloons().Any(m => m.Contains("trial period")), 10);
            string message = fixture.Service.Balloons().LastOrDefault(m => m.Contains("trial period"));

            Assert.NotNull(message);
            int days = int.Parse(Regex.Match(message, @"expire in (\d+) days").Groups[1].Value);
            Assert.InRange(days, 19, 20);
            double remaining = double.Parse(ClientServiceFixture.RegistryValue("TimeRemaining"), CultureInfo.InvariantCulture);
            Assert.InRange(remaining / 86400, 19, 20.01);
            // The balloon is raised before the log listener has written the same message.
            ClientServiceFixture.WaitFor(() => ReadLog().Contains("will expire in " + days + " days"), 10);
            Assert.Contains("will expire in " + days + " days", ReadLog());

            Assert.Equal("N", ClientServiceFixture.RegistryValue("Registered"));
        }

        [Fact]
        public void HeartbeatReachesTheServerAndItsNotificationCommandIsProcessedAndReported()
        {
            string guid = Guid.NewGuid().ToString();
            fixture.Server.GiveCommands("<NordaVoCommandQueue><Commands><Command Guid=\"" + guid + "\" UniqueId=\"u-" + guid + "\" Name=\"UPDATEAUTHKEY\" Parameters=\"auth-key-7\" /></Commands></NordaVoCommandQueue>");
            int heartbeats = fixture.Server.Heartbeats.Count;

            fixture.Service.PublishCommandUpdater();

            ClientServiceFixture.WaitFor(() => HasStatus(guid, UpdateCommandStatusPayload.PayLoadCommandStatus.ProcessCompleted), 40);
            Assert.True(fixture.Server.Heartbeats.Count > heartbeats);
            Assert.True(HasStatus(guid, UpdateCommandStatusPayload.PayLoadCommandStatus.ProcessCompleted));
            Assert.Equal("auth-key-7", fixture.Service.Unprotect(ClientServiceFixture.RegistryValue("AuthorizationKey")));

            // The next call carries the new key in its cookie.
            fixture.Service.PublishCommandUpdater();
            ClientServiceFixture.WaitFor(() => fixture.Server.Heartbeats.Any(h => h[2].Contains("AuthorizationKey~auth-key-7|")), 10);
            Assert.Contains(fixture.Server.Heartbeats, h => h[2].Contains("AuthorizationKey~auth-key-7|"));
        }

        [Fact]
        public void RegistrationIsRefusedAndTheTrialGoesOn()
        {
            fixture.Service.SendRegistrationKeyToServer("REG-KEY-1");

            Assert.Contains("REG-KEY-1", fixture.Server.Registrations);
            Assert.Equal("N", ClientServiceFixture.RegistryValue("Registered"));
            Assert.Equal(string.Empty, ClientServiceFixture.RegistryValue("RegistrationKey"));
            Assert.False(fixture.Service.IsRegistered());
            int count = fixture.Service.Balloons().Length;
            ClientServiceFixture.WaitFor(() => fixture.Service.Balloons().Skip(count).Any(m => m.Contains("trial period")), 10);
            Assert.Contains(fixture.Service.Balloons().Skip(count), m => m.Contains("trial period"));
        }

        [Fact]
        public void CommandStatusFromTheExecuterReachesTheServer()
        {
            string guid = Guid.NewGuid().ToString();
            fixture.Service.NotifyCommandExecutionStatus(false, guid, "exited with code 3");

            ClientServiceFixture.WaitFor(() => HasStatus(guid, UpdateCommandStatusPayload.PayLoadCommandStatus.ProcessFailed), 10);
            Assert.True(HasStatus(guid, UpdateCommandStatusPayload.PayLoadCommandStatus.ProcessFailed));
        }

        [Fact]
        public void ServerTaskConfigurationReachesTheClientRestartsTheSchedulesAndTurnsTheDuplexChannelThatCarriesCommands()
        {
            string serverConfigFile = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "CONFIG", "ServerConfig.xml");
            string shipped = File.ReadAllText(serverConfigFile);
            string daily = string.Join(" ", Enumerable.Range(0, 7).Select(d => d + "@03:00")), guid = Guid.NewGuid().ToString();
            int restarts = Logged("End::TaskChecker:RestartScheduler"), errors = Logged("Exception::Controller:GetTaskConfig()");
            fixture.Service.EditRegistry("InstanceID", "instance-1");
            fixture.Service.EditRegistry("Registered", "Y");
            try
            {
                // A daily schedule with duplex on: it is held, saved, the schedules restart and the duplex channel connects to
                // the server's hub, where a command the server pushes is processed and its status reported.
                fixture.Server.GiveTaskConfig(new TaskConfig { ServerConfig = ServerConfigXml("Y") });
                fixture.Service.PublishProvisioningAndSchedulerStart();
                Assert.Equal(daily + " duplex=True", fixture.Service.ServerConfig());
                Assert.Contains("<Day Id=\"6\" DayName=\"Saturday\" Time=\"03:00\" />", File.ReadAllText(serverConfigFile));
                ClientServiceFixture.WaitFor(() => Logged("End::TaskChecker:RestartScheduler") > restarts && fixture.Server.DuplexConnections.ContainsKey("instance-1"), 10);
                Assert.True(Logged("End::TaskChecker:RestartScheduler") > restarts);
                Assert.True(fixture.Server.SendMessage("instance-1", "<NordaVoCommandQueue><Commands><Command Guid=\"" + guid + "\" UniqueId=\"u-" + guid + "\" Name=\"UPDATEAUTHKEY\" Parameters=\"auth-key-9\" /></Commands></NordaVoCommandQueue>"));
                ClientServiceFixture.WaitFor(() => HasStatus(guid, UpdateCommandStatusPayload.PayLoadCommandStatus.ProcessCompleted), 40);
                Assert.True(HasStatus(guid, UpdateCommandStatusPayload.PayLoadCommandStatus.ProcessCompleted));
                Assert.Equal("auth-key-9", fixture.Service.Unprotect(ClientServiceFixture.RegistryValue("AuthorizationKey")));

                // Duplex off: the channel is closed.
                fixture.Server.GiveTaskConfig(new TaskConfig { ServerConfig = ServerConfigXml("N") });
                fixture.Service.PublishProvisioningAndSchedulerStart();
                ClientServiceFixture.WaitFor(() => fixture.Server.DuplexConnections.IsEmpty, 10);
                Assert.True(fixture.Server.DuplexConnections.IsEmpty);

                // A document the client can't read is logged, and the configuration it holds stays.
                fixture.Server.GiveTaskConfig(new TaskConfig { ServerConfig = "<ServerConfig><Scheduler>" });
                fixture.Service.PublishProvisioningAndSchedulerStart();
                Assert.Equal(daily + " duplex=False", fixture.Service.ServerConfig());
                ClientServiceFixture.WaitFor(() => Logged("Exception::Controller:GetTaskConfig()") > errors, 10);
                Assert.True(Logged("Exception::Controller:GetTaskConfig()") > errors);
            }
            finally
            {
                fixture.Service.EditRegistry("Registered", "N");
                fixture.Service.EditRegistry("InstanceID", string.Empty);
                File.WriteAllText(serverConfigFile, shipped);
            }
        }

        [Fact]
        public void ServerConfigWithATwoDigitMaximumDownloadCountIsHeldWhole()
        {
            string serverConfigFile = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "CONFIG", "ServerConfig.xml");
            string shipped = File.ReadAllText(serverConfigFile);
            try
            {
                fixture.Server.GiveTaskConfig(new TaskConfig { ServerConfig = ServerConfigXml("N").Replace("<MaximumDownloadCount>3<", "<MaximumDownloadCount>25<") });
                fixture.Service.PublishProvisioningAndSchedulerStart();
                Assert.Equal(25, fixture.Service.MaximumDownloadCount());
            }
            finally
            {
                File.WriteAllText(serverConfigFile, shipped);
            }
        }

        [Fact]
        public void DuplexChannelThatCannotConnectRetriesUntilADisconnectAndTriesAgainAtTheNextConnect()
        {
            const string failed = "Exception::DuplexClient:StartDuplexThread()", refused = "Exception::DuplexClient:StartConnection()";
            // A client of its own (with a registry key of its own), whose duplex address nobody serves, retrying every second.
            string baseDirectory = AppDomain.CurrentDomain.BaseDirectory, config = Path.Combine(baseDirectory, "ClientService.duplex.config");
            File.WriteAllText(config, File.ReadAllText(Path.Combine(baseDirectory, "ClientService.test.config")).Replace(fixture.Server.DuplexAddress, "http://127.0.0.1:" + TestPorts.FreePort() + "/")
                .Replace("\"DuplexRetryTime\" value=\"60000\"", "\"DuplexRetryTime\" value=\"1000\"").Replace("NordaVoServiceTests", "NordaVoDuplexTests"));
            using (RegistryKey key = Registry.LocalMachine.CreateSubKey(@"SOFTWARE\IXVEVO\NordaVoDuplexTests\Client"))
            {
                key.SetValue("Registered", "N");
                key.SetValue("InstanceID", "instance-2");
                key.SetValue("Proxy", string.Empty);
            }

            AppDomain domain = AppDomain.CreateDomain("DuplexClient", null, new AppDomainSetup { ApplicationBase = baseDirectory, ConfigurationFile = config });
            var client = (ServiceDomain)domain.CreateInstanceAndUnwrap(typeof(ServiceDomain).Assembly.FullName, typeof(ServiceDomain).FullName);
            int failures = Logged(failed), refusals = Logged(refused);
            try
            {
                client.PublishDuplex(true);
                ClientServiceFixture.WaitFor(() => Logged(failed) >= failures + 2, 10);
                Assert.True(Logged(failed) >= failures + 2);

                // The disconnect, in the second between two tries, ends the retries.
                client.PublishDuplex(false);
                Thread.Sleep(500);
                failures = Logged(failed);
                Thread.Sleep(2500);
                Assert.Equal(failures, Logged(failed));

                // The next connect tries again on a thread of its own, and retries.
                client.PublishDuplex(true);
                ClientServiceFixture.WaitFor(() => Logged(failed) >= failures + 2, 10);
                Assert.True(Logged(failed) >= failures + 2);
                Assert.Equal(refusals, Logged(refused));
            }
            finally
            {
                client.PublishDuplex(false);
                TestRegistry.DeleteKey(@"SOFTWARE\IXVEVO\NordaVoDuplexTests");
            }
        }

        [Fact]
        public void HeartbeatCommandSendsAHeartbeatAtOnceAndTheCommandBehindItRuns()
        {
            string heartbeat = Guid.NewGuid().ToString(), next = Guid.NewGuid().ToString();
            fixture.Server.GiveCommands(CommandXml(heartbeat, "HEARTBEAT", string.Empty));
            fixture.Server.GiveCommands(CommandXml(next, "UPDATEAUTHKEY", "auth-key-8"));
            int heartbeats = fixture.Server.Heartbeats.Count;

            fixture.Service.PublishCommandUpdater();

            // The HEARTBEAT command's own heartbeat brings the command behind it.
            ClientServiceFixture.WaitFor(() => HasStatus(next, UpdateCommandStatusPayload.PayLoadCommandStatus.ProcessCompleted), 60);
            Assert.True(HasStatus(heartbeat, UpdateCommandStatusPayload.PayLoadCommandStatus.ProcessCompleted));
            Assert.True(HasStatus(next, UpdateCommandStatusPayload.PayLoadCommandStatus.ProcessCompleted));
            Assert.True(fixture.Server.Heartbeats.Count >= heartbeats + 2);
        }

        [Fact]
        public void CommandThatReportsNothingIsEndedAtItsTimeOutAndTheQueueGoesOn()
        {
            string library = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "COMMANDLIBRARY", "CommandLibrary.xml");
            string shipped = File.ReadAllText(library);
            string jam = Guid.NewGuid().ToString(), next = Guid.NewGuid().ToString();
            try
            {
                File.WriteAllText(library, Regex.Replace(shipped, "(UPDATEJAMCONFIG\"[^>]*CommandProcessingTimeOutInSeconds=\")\\d+", "${1}1"));
                fixture.Server.GiveCommands(CommandXml(jam, "UPDATEJAMCONFIG", "jam-config"));
                fixture.Service.PublishCommandUpdater();
                ClientServiceFixture.WaitFor(() => HasStatus(jam, UpdateCommandStatusPayload.PayLoadCommandStatus.CommandAccepted), 20);
                Thread.Sleep(3000);

                fixture.Server.GiveCommands(CommandXml(next, "UPDATEAUTHKEY", "auth-key-6"));
                fixture.Service.PublishCommandUpdater();

                ClientServiceFixture.WaitFor(() => HasStatus(next, UpdateCommandStatusPayload.PayLoadCommandStatus.ProcessCompleted), 40);
                Assert.True(HasStatus(jam, UpdateCommandStatusPayload.PayLoadCommandStatus.ProcessTimedOut));
                Assert.True(HasStatus(next, UpdateCommandStatusPayload.PayLoadCommandStatus.ProcessCompleted));
            }
            finally
            {
                File.WriteAllText(library, shipped);
            }
        }

        [Fact]
        public void CommandThatWaitedForTheUserWhenTheServiceStoppedIsRepickedAtTheNextStart()
        {
            string guid = Guid.NewGuid().ToString(), queue = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "COMMANDLIBRARY", "CommandQueue.xml");
            File.Delete(queue);
            // The first start waits a day for the users' answer and is left so, with the queue as a stop leaves it
            // (unloading its domain may crash Mono's test host).
            ServiceDomain stopped = StartAgain(86400);
            fixture.Server.GiveCommands(CommandXml(guid, "UPDATEAUTHKEY", "auth-key-5"));
            stopped.PublishCommandUpdater();
            ClientServiceFixture.WaitFor(() => Regex.IsMatch(File.ReadAllText(queue), "Guid=\"" + guid + "\"[^>]*Status=\"1\""), 20);
            Assert.Matches("Guid=\"" + guid + "\"[^>]*Status=\"1\"", File.ReadAllText(queue));

            StartAgain(1);

            ClientServiceFixture.WaitFor(() => HasStatus(guid, UpdateCommandStatusPayload.PayLoadCommandStatus.ProcessCompleted), 40);
            Assert.True(HasStatus(guid, UpdateCommandStatusPayload.PayLoadCommandStatus.Repicked));
            Assert.True(HasStatus(guid, UpdateCommandStatusPayload.PayLoadCommandStatus.ProcessCompleted));
            Assert.Equal("auth-key-5", fixture.Service.Unprotect(ClientServiceFixture.RegistryValue("AuthorizationKey")));
        }

        [Fact]
        public void OldLogCleaningDeletesOnlyFilesOfTheGivenExtensionInALogsFolder()
        {
            string folder = Path.Combine(Path.GetTempPath(), "client-logs-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(folder);
            try
            {
                string log = Path.Combine(folder, "client.log");
                string notes = Path.Combine(folder, "notes.txt");
                foreach (string file in new[] { log, notes })
                {
                    File.WriteAllText(file, "old");
                    File.SetLastWriteTime(file, DateTime.Now.AddMonths(-3));
                }

                Assert.Equal(1, fixture.Service.RemoveOldFiles(folder, DateTime.Now.AddMonths(-1), "log"));
                Assert.False(File.Exists(log));
                Assert.True(File.Exists(notes));
            }
            finally
            {
                Directory.Delete(folder, true);
            }
        }

        [Fact]
        public void RestartThatTheSystemLogShowsCompletedIsReportedAtTheNextStart()
        {
            string library = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "COMMANDLIBRARY", "CommandLibrary.xml");
            string shipped = File.ReadAllText(library), guid = Guid.NewGuid().ToString();
            string eventLog = Path.Combine(Path.GetTempPath(), "client-eventlog-" + Guid.NewGuid().ToString("N"));
            try
            {
                // Mono's file-backed event log holds the machine's start-up event (6005), written after the restart began.
                Environment.SetEnvironmentVariable("MONO_EVENTLOG_TYPE", "local:" + eventLog);
                System.Diagnostics.EventLog.CreateEventSource("NordaVoTests", "System");
                System.Diagnostics.EventLog.WriteEntry("NordaVoTests", "The Event log service was started.", System.Diagnostics.EventLogEntryType.Information, 6005);
                File.WriteAllText(library, shipped.Replace("</Commands>", "<Command Name=\"RESTARTSERVER\" Message=\"Restart\" Trigger=\"SHELL\" FileName=\"restart.bat\" CheckSum=\"\" CommandProcessingTimeOutInSeconds=\"300\" /></Commands>"));
                File.WriteAllText(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "COMMANDLIBRARY", "CommandQueue.xml"), "<NordaVoCommandQueue><Commands><Command Id=\"1\" Guid=\"" + guid + "\" UniqueId=\"u-" + guid
                    + "\" Name=\"RESTARTSERVER\" Parameters=\"\" Status=\"3\" ProcessStartUTCTime=\"" + DateTime.UtcNow.AddMinutes(-1).ToString("o") + "\" /></Commands></NordaVoCommandQueue>");

                StartAgain(1);

                ClientServiceFixture.WaitFor(() => HasStatus(guid, UpdateCommandStatusPayload.PayLoadCommandStatus.SuccessWithResultFile), 40);
                Assert.True(HasStatus(guid, UpdateCommandStatusPayload.PayLoadCommandStatus.SuccessWithResultFile));
            }
            finally
            {
                Environment.SetEnvironmentVariable("MONO_EVENTLOG_TYPE", null);
                File.WriteAllText(library, shipped);
                Directory.Delete(eventLog, true);
            }
        }

        [Fact]
        public void RepickedCommandWithoutANameEndsAsFailed()
        {
            string guid = Guid.NewGuid().ToString(), queue = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "COMMANDLIBRARY", "CommandQueue.xml");
            File.WriteAllText(queue, "<NordaVoCommandQueue><Commands><Command Id=\"1\" Guid=\"" + guid + "\" UniqueId=\"u-" + guid + "\" Parameters=\"\" Status=\"1\" ProcessStartUTCTime=\"\" /></Commands></NordaVoCommandQueue>");

            StartAgain(1);

            // Its Error status ends it (Failed, 6) and lets the queue go on; it is not left re-picked (9) for good.
            ClientServiceFixture.WaitFor(() => Regex.IsMatch(File.ReadAllText(queue), "Guid=\"" + guid + "\"[^>]*Status=\"6\""), 40);
            Assert.Matches("Guid=\"" + guid + "\"[^>]*Status=\"6\"", File.ReadAllText(queue));
        }

        /// <summary>The client service started once more, in a domain of its own, waiting the given seconds for the users' answer.</summary>
        private static ServiceDomain StartAgain(int waitSeconds)
        {
            string baseDirectory = AppDomain.CurrentDomain.BaseDirectory, config = Path.Combine(baseDirectory, "ClientService.wait" + waitSeconds + ".config");
            File.WriteAllText(config, File.ReadAllText(Path.Combine(baseDirectory, "ClientService.test.config")).Replace("\"PopupWaiTimeInSeconds\" value=\"1\"", "\"PopupWaiTimeInSeconds\" value=\"" + waitSeconds + "\"")
                // The trial's clock of this start stays still: it would rewrite the key every second beside the fixture's service.
                .Replace("\"LicenseManagerClockInterval\" value=\"1000\"", "\"LicenseManagerClockInterval\" value=\"86400000\""));
            AppDomain domain = AppDomain.CreateDomain("ClientService" + waitSeconds, null, new AppDomainSetup { ApplicationBase = baseDirectory, ConfigurationFile = config });
            var service = (ServiceDomain)domain.CreateInstanceAndUnwrap(typeof(ServiceDomain).Assembly.FullName, typeof(ServiceDomain).FullName);
            service.Start();
            return service;
        }

        private static string CommandXml(string guid, string name, string parameters)
        {
            return "<NordaVoCommandQueue><Commands><Command Guid=\"" + guid + "\" UniqueId=\"u-" + guid + "\" Name=\"" + name + "\" Parameters=\"" + parameters + "\" /></Commands></NordaVoCommandQueue>";
        }

        private static string ServerConfigXml(string duplex)
        {
            return "<ServerConfig><UnRegistered>N</UnRegistered><IsAutoUpdateRequired>N</IsAutoUpdateRequired><MaximumDownloadCount>3</MaximumDownloadCount>"
                + "<IsChangeWindowOn>N</IsChangeWindowOn><IsInternalDuplexEnabled>" + duplex + "</IsInternalDuplexEnabled><IsExternalDuplexEnabled>N</IsExternalDuplexEnabled>"
                + "<Scheduler><Heartbeat Period=\"60000\" /><Days>" + string.Concat(Enumerable.Range(0, 7).Select(d => "<Day Id=\"" + d + "\" DayName=\"" + (DayOfWeek)d + "\" Time=\"03:00\" />")) + "</Days></Scheduler></ServerConfig>";
        }

        private bool HasStatus(string guid, UpdateCommandStatusPayload.PayLoadCommandStatus status)
        {
            return fixture.Server.CommandStatuses.ToArray().Any(s => !string.IsNullOrEmpty(s[0])
                && (string)System.Xml.Linq.XElement.Parse(s[0]).Attribute("Guid") == guid
                && (string)System.Xml.Linq.XElement.Parse(s[0]).Attribute("Status") == ((int)status).ToString());
        }
    }
}
