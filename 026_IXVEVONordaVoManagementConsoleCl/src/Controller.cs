namespace IXVEVO.NordaVo.ManagementConsole.Client.Controller
{
    using IXVEVO.NordaVo.ManagementConsole.Client.Common;
    using IXVEVO.NordaVo.ManagementConsole.Client.Common.NotificationPayLoad;
    using IXVEVO.NordaVo.ManagementConsole.Client.ConfigManager;
    using IXVEVO.NordaVo.ManagementConsole.Client.Controller.ServiceReference;
    using IXVEVO.NordaVo.ManagementConsole.ExceptionAndLogging;
    using Microsoft.Practices.Prism.Events;
    using System;
    using System.IO;
    using System.Linq;
    using System.ServiceModel;
    using System.Xml.Linq;

    /// <summary>
    /// The client's link to the management server (the NordaVoClientService and
    /// NordaVoFileTransferService endpoints of the configuration). One instance per process; on
    /// creation it takes over what the other components publish for the server:
    /// - CommandUpdater (Heartbeat timer): the heartbeat call; the commands it brings back go to
    ///   the command queue as NotifyCommandInQueueToUser, and the version list it brings back
    ///   (NordavoVersion elements) to the downloader as UpdateXmlDownloadPayload;
    /// - UpdateCommandStatusPayload and CommandResult: UpdateCommandStatus;
    /// - NotificationInfo: NotifyInfoOrError;
    /// - UploadFile (a file path): UploadFile;
    /// - ProvisioningUpdater (Heartbeat timer, proxy change): GetTaskConfig; its server configuration
    ///   goes to the ConfigurationManager as SendServerConfig, and a change of the duplex flags to the
    ///   DuplexClient as DuplexConnect or DuplexDisConnect;
    /// - StartScheduler (Heartbeat timer): ReStartScheduler, for the TaskChecker;
    /// - a server command's HeartBeat (= CommandUpdater) or UserLoggedIn (= ProvisioningUpdater, then
    ///   ReStartScheduler): the same work, and the command's status for its Guid;
    /// - HPMessage (a server message on the duplex channel, command XML): the command queue, as
    ///   NotifyCommandInQueueToUser.
    /// </summary>
    public class Controller
    {
        private static volatile Controller instance;

        private static object syncRootForControllerInstance = new object();

        /// <summary>
        /// The heartbeat status the server returned last; it goes back with the next heartbeat.
        /// </summary>
        private HeartBeatStatus heartBeatStatus;

        private Controller()
        {
            try
            {
                NordaVoExceptionAndLogger.Log(NordavoLogCategory.General, "Begin::Controller:Controller()");
                var notificationManager = NotificationManager.NotificationManager.NotificationManagerInstance;
                notificationManager.Subscribe<StringValuePayload>(this.SendHeartbeat, ThreadOption.BackgroundThread, true, p => p != null && p.StringPayloadEnum == StringValuePayloadEnum.CommandUpdater);
                // Only the command line publishes CommandResult, and UploadFile when the client service is not found: on its thread, so both
                // are sent before its Main returns. The service's pipe call NotifyUploadfile (OperationContext set) leaves its upload to a
                // background thread, as the service's single instance takes no other pipe call until that call returns.
                notificationManager.Subscribe<StringValuePayload>(this.SendCommandResult, ThreadOption.PublisherThread, true, p => p != null && p.StringPayloadEnum == StringValuePayloadEnum.CommandResult);
                notificationManager.Subscribe<StringValuePayload>(this.UploadFile, ThreadOption.BackgroundThread, true, p => p != null && p.StringPayloadEnum == StringValuePayloadEnum.UploadFile && OperationContext.Current != null);
                notificationManager.Subscribe<StringValuePayload>(this.UploadFile, ThreadOption.PublisherThread, true, p => p != null && p.StringPayloadEnum == StringValuePayloadEnum.UploadFile && OperationContext.Current == null);
                notificationManager.Subscribe<UpdateCommandStatusPayload>(this.SendCommandStatus, ThreadOption.BackgroundThread, true, p => p != null);
                notificationManager.Subscribe<NotificationInfo>(this.SendNotification, ThreadOption.BackgroundThread, true, p => p != null);

                // On the publisher's thread, so the heartbeat's StartScheduler that follows restarts the schedules from the new configuration.
                notificationManager.Subscribe<StringValuePayload>(this.GetTaskConfig, ThreadOption.PublisherThread, true, p => p != null && p.StringPayloadEnum == StringValuePayloadEnum.ProvisioningUpdater);
                notificationManager.Subscribe<StringValuePayload>(p => Publish(StringValuePayloadEnum.ReStartScheduler, p.StringValue), ThreadOption.PublisherThread, true, p => p != null && p.StringPayloadEnum == StringValuePayloadEnum.StartScheduler);
                notificationManager.Subscribe<StringValuePayload>(p => Publish(StringValuePayloadEnum.NotifyCommandInQueueToUser, p.StringValue), ThreadOption.BackgroundThread, true, p => p != null && p.StringPayloadEnum == StringValuePayloadEnum.HPMessage);
                NordaVoExceptionAndLogger.Log(NordavoLogCategory.General, "End::Controller:Controller()");
            }
            catch (Exception ex)
            {
                NordaVoExceptionAndLogger.Log(NordavoLogCategory.Error, "Exception::Controller:Controller():" + ex.Message);
                throw;
            }
        }

        public static Controller ControllerInstance
        {
            get
            {
                if (instance == null)
                {
                    lock (syncRootForControllerInstance)
                    {
                        if (instance == null)
                        {
                            instance = new Controller();
                        }
                    }
                }

                return instance;
            }
        }

        /// <summary>
        /// Unprotects a value stored protected in the registry (such as AuthorizationKey).
        /// </summary>
        public string GetData(string input)
        {
            return Utility.UtilityInstance.GetData(input);
        }

        private static string Registry(string name)
        {
            try
            {
                return RegistryClass.RegClassInstance.GetRegistryFieldValue(name).Trim();
            }
            catch (Exception)
            {
                return string.Empty;
            }
        }

        private static int InstallTypeSWOnly
        {
            get { return Registry("InstallTypeSWOnly") == "1" ? 1 : 0; }
        }

        private static string UserId
        {
            get { return Environment.UserName; }
        }

        private static void Publish(StringValuePayloadEnum what, string value)
        {
            NotificationManager.NotificationManager.NotificationManagerInstance.Publish(new StringValuePayload { StringPayloadEnum = what, StringValue = value });
        }

        /// <summary>
        /// The status of the server command a payload came from (its Guid; none for the timer's):
        /// completed, or failed with the reason.
        /// </summary>
        private static void ReportStatus(StringValuePayload payload, Exception error)
        {
            if (!string.IsNullOrEmpty(payload.CommandInterpreterGuid))
            {
                NotificationManager.NotificationManager.NotificationManagerInstance.Publish(new UpdateCommandStatusPayload { Guid = payload.CommandInterpreterGuid, CommandStatus = error == null ? UpdateCommandStatusPayload.PayLoadCommandStatus.ProcessCompleted : UpdateCommandStatusPayload.PayLoadCommandStatus.ProcessFailed, Message = error == null ? "Process Completed" : error.Message });
            }
        }

        private static void Close(ICommunicationObject client)
        {
            if (client.State == CommunicationState.Faulted)
            {
                client.Abort();
            }
            else
            {
                client.Close();
            }
        }

        private void SendHeartbeat(StringValuePayload payload)
        {
            NordaVoExceptionAndLogger.Log(NordavoLogCategory.General, "Begin::Controller:SendHeartbeat()");
            NordaVoClientServiceClient client = null;
            try
            {
                client = new NordaVoClientServiceClient();
                string commandXml = string.Empty;
                HeartBeatStatus status = this.heartBeatStatus;
                client.Heartbeat(Registry("RegistrationKey"), Registry("NordaVoVersion"), InstallTypeSWOnly, UserId, Registry("JAMVersion"), ref commandXml, ref status);
                this.heartBeatStatus = status;
                Close(client);
                if (!string.IsNullOrWhiteSpace(commandXml))
                {
                    NotificationManager.NotificationManager.NotificationManagerInstance.Publish(new StringValuePayload
                    {
                        StringPayloadEnum = StringValuePayloadEnum.NotifyCommandInQueueToUser,
                        StringValue = commandXml
                    });

                    // The server's version list comes back in the same XML; it goes to the downloader.
                    if (XDocument.Parse(commandXml).Descendants("NordavoVersion").Any())
                    {
                        NotificationManager.NotificationManager.NotificationManagerInstance.Publish(new StringValuePayload
                        {
                            StringPayloadEnum = StringValuePayloadEnum.UpdateXmlDownloadPayload,
                            StringValue = commandXml
                        });
                    }
                }

                ReportStatus(payload, null);
                NordaVoExceptionAndLogger.Log(NordavoLogCategory.General, "End::Controller:SendHeartbeat()");
            }
            catch (Exception ex)
            {
                client?.Abort();
                ReportStatus(payload, ex);
                NordaVoExceptionAndLogger.Log(NordavoLogCategory.Error, "Exception::Controller:SendHeartbeat():" + ex.Message);
                NordaVoExceptionAndLogger.HandleException(ex, NordaVoExceptionPolicy.LogAndNotify);
            }
        }

        /// <summary>
        /// Asks the server for the task configuration and hands its ServerConfig document to the
        /// ConfigurationManager, which reloads on a change (a document it can't read is logged there
        /// and rethrown here, and the configuration it holds stays); then tells the DuplexClient to
        /// connect or disconnect when the duplex flags changed.
        /// </summary>
        private void GetTaskConfig(StringValuePayload payload)
        {
            NordaVoExceptionAndLogger.Log(NordavoLogCategory.General, "Begin::Controller:GetTaskConfig()");
            NordaVoClientServiceClient client = null;
            try
            {
                client = new NordaVoClientServiceClient();
                TaskConfig taskConfig = client.GetTaskConfig(Registry("RegistrationKey"), new ClientHostServer(), new JAMConfigNodeInfo[0], new DiscoveryConfigInfo());
                Close(client);
                ServerConfig serverConfig = ConfigurationManager.ConfigurationManagerInstance.ServerConfig;
                bool duplex = serverConfig.IsInternalDuplexEnabled || serverConfig.IsExternalDuplexEnabled;
                Publish(StringValuePayloadEnum.SendServerConfig, taskConfig?.ServerConfig ?? string.Empty);
                if (duplex != (serverConfig.IsInternalDuplexEnabled || serverConfig.IsExternalDuplexEnabled))
                {
                    Publish(duplex ? StringValuePayloadEnum.DuplexDisConnect : StringValuePayloadEnum.DuplexConnect, string.Empty);
                }

                if (!string.IsNullOrEmpty(payload.CommandInterpreterGuid))
                {
                    Publish(StringValuePayloadEnum.ReStartScheduler, "TASKCHECK");
                }

                ReportStatus(payload, null);
                NordaVoExceptionAndLogger.Log(NordavoLogCategory.General, "End::Controller:GetTaskConfig()");
            }
            catch (Exception ex)
            {
                client?.Abort();
                ReportStatus(payload, ex);
                NordaVoExceptionAndLogger.Log(NordavoLogCategory.Error, "Exception::Controller:GetTaskConfig():" + ex.Message);
                NordaVoExceptionAndLogger.HandleException(ex, NordaVoExceptionPolicy.LogAndNotify);
            }
        }

        /// <summary>
        /// Sends a command's status as &lt;Command Guid Status Message ResultFileName/&gt;, with the
        /// result file's XML (from the CommandResults folder of the command library) as results.
        /// </summary>
        private void SendCommandStatus(UpdateCommandStatusPayload payload)
        {
            string results = string.Empty;
            if (!string.IsNullOrWhiteSpace(payload.ResultFileName))
            {
                string resultFile = AppDomain.CurrentDomain.BaseDirectory + System.Configuration.ConfigurationManager.AppSettings["CommandLibraryPath"] + "\\CommandResults\\" + Path.GetFileName(payload.ResultFileName.Trim());
                if (File.Exists(resultFile))
                {
                    results = XDocument.Load(resultFile).ToString(SaveOptions.DisableFormatting);
                }
            }

            var command = new XElement(
                "Command",
                new XAttribute("Guid", payload.Guid ?? string.Empty),
                new XAttribute("Status", (int)payload.CommandStatus),
                new XAttribute("Message", payload.Message ?? string.Empty),
                new XAttribute("ResultFileName", payload.ResultFileName ?? string.Empty));
            UpdateCommandStatus(command.ToString(SaveOptions.DisableFormatting), results);
        }

        private void SendCommandResult(StringValuePayload payload)
        {
            UpdateCommandStatus(string.Empty, payload.CommandResultXmlString ?? string.Empty);
        }

        private void UpdateCommandStatus(string commandXml, string results)
        {
            NordaVoExceptionAndLogger.Log(NordavoLogCategory.General, "Begin::Controller:UpdateCommandStatus()");
            NordaVoClientServiceClient client = null;
            try
            {
                client = new NordaVoClientServiceClient();
                client.UpdateCommandStatus(commandXml, results, UserId);
                Close(client);
                NordaVoExceptionAndLogger.Log(NordavoLogCategory.General, "End::Controller:UpdateCommandStatus()");
            }
            catch (Exception ex)
            {
                client?.Abort();
                NordaVoExceptionAndLogger.Log(NordavoLogCategory.Error, "Exception::Controller:UpdateCommandStatus():" + ex.Message);
                NordaVoExceptionAndLogger.HandleException(ex, NordaVoExceptionPolicy.LogAndNotify);
            }
        }

        private void SendNotification(NotificationInfo notification)
        {
            NordaVoExceptionAndLogger.Log(NordavoLogCategory.General, "Begin::Controller:SendNotification()");
            NordaVoClientServiceClient client = null;
            try
            {
                client = new NordaVoClientServiceClient();
                Translator translator = Translator.TranslatorInstance;
                var taskInfo = new TaskInfoContract
                {
                    ModuleName = translator.ConvertModuleEnumToModuleContractEnum(notification.ModuleName),
                    ErrorInfo = translator.ConvertNotificationErrorEnumToContractEnum(notification.ErrorInfo),
                    NotificationEventType = translator.ConvertNotificationEventEnumToContractEnum(notification.NotificationEventType),
                    NotificationInfoType = translator.ConvertNotificationInfoEnumToContractEnum(notification.NotificationInfoType),
                    Message = notification.Message,
                    VersionNumber = notification.VersionNumber
                };
                client.NotifyInfoOrError(taskInfo, UserId);
                Close(client);
                NordaVoExceptionAndLogger.Log(NordavoLogCategory.General, "End::Controller:SendNotification()");
            }
            catch (Exception ex)
            {
                client?.Abort();
                NordaVoExceptionAndLogger.Log(NordavoLogCategory.Error, "Exception::Controller:SendNotification():" + ex.Message);
                NordaVoExceptionAndLogger.HandleException(ex, NordaVoExceptionPolicy.LogAndNotify);
            }
        }

        private void UploadFile(StringValuePayload payload)
        {
            NordaVoExceptionAndLogger.Log(NordavoLogCategory.General, "Begin::Controller:UploadFile()");
            NordaVoFileTransferServiceClient client = null;
            try
            {
                client = new NordaVoFileTransferServiceClient();
                int instanceId;
                int.TryParse(Registry("InstanceID"), out instanceId);
                using (FileStream file = File.OpenRead(payload.StringValue))
                {
                    client.UploadFile(Path.GetFileName(payload.StringValue), instanceId, file.Length, UserId, file);
                }

                Close(client);
                NordaVoExceptionAndLogger.Log(NordavoLogCategory.General, "End::Controller:UploadFile()");
            }
            catch (Exception ex)
            {
                client?.Abort();
                NordaVoExceptionAndLogger.Log(NordavoLogCategory.Error, "Exception::Controller:UploadFile():" + ex.Message);
                NordaVoExceptionAndLogger.HandleException(ex, NordaVoExceptionPolicy.LogAndNotify);
            }
        }
    }
}
