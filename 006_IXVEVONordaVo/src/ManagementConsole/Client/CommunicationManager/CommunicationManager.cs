namespace IXVEVO.NordaVo.ManagementConsole.Client.CommunicationManager
{
    using System;
    using System.Configuration;
    using System.ServiceModel;
    using Cassia;
    using IXVEVO.NordaVo.ManagementConsole.Client.Common;
    using IXVEVO.NordaVo.ManagementConsole.Client.Common.NotificationPayLoad;
    using IXVEVO.NordaVo.ManagementConsole.Client.CommunicationManagerContract.DataContract;
    using IXVEVO.NordaVo.ManagementConsole.Client.CommunicationManagerContract.ServiceContracts;
    using IXVEVO.NordaVo.ManagementConsole.Client.Controller.ServiceReference;
    using IXVEVO.NordaVo.ManagementConsole.ExceptionAndLogging;
    using IXVEVO.NordaVo.MC.Client.CommunicationManagerContractForServerCallbackTrayPipes.CommunicationManagerImplementations;
    using IXVEVO.NordaVo.MC.Client.CommunicationManagerContractForServerCallbackTrayPipes.ServiceContracts;
    using Microsoft.Practices.Prism.Events;

    /// <summary>
    /// The client service's end of the local pipes. It hosts IClientToServerMessagesServiceContract at
    /// net.pipe://localhost/Server for the tray, the command line and the executer service, and turns
    /// their messages into notifications; it forwards what the components publish for the users to
    /// the trays (net.pipe://localhost/Client&lt;user&gt;&lt;session&gt;, or the callback pipe of
    /// software-only installs) and what they publish for the executer to net.pipe://localhost/ExecuterClient.
    /// </summary>
    [ServiceBehavior(ConcurrencyMode = ConcurrencyMode.Reentrant, InstanceContextMode = InstanceContextMode.Single)]
    public sealed class CommunicationManager : IClientToServerMessagesServiceContract
    {
        private static volatile CommunicationManager instance;

        private static object syncRootForCommunicationManagerInstance = new object();

        /// <summary>
        /// Host of the server pipe.
        /// </summary>
        private ServiceHost serverHost = null;

        private delegate void OpenPipeDelegate();

        /// <summary>
        /// Initializes a new instance of the CommunicationManager class.
        /// </summary>
        private CommunicationManager()
        {
            try
            {
                NordaVoExceptionAndLogger.Log(NordavoLogCategory.TRACE, "Begin::CommunicationManager:CommunicationManager()");
                NotificationManager.NotificationManager notificationManager = NotificationManager.NotificationManager.NotificationManagerInstance;
                notificationManager.Subscribe<BalloonNotificationPayload>(this.SendNotificationMessage, ThreadOption.BackgroundThread, true, p => p != null);
                notificationManager.Subscribe<BalloonNotificationPayloadForCommandInterpreter>(this.SendNotificationMessageFromCommandInterpreter, ThreadOption.BackgroundThread, true, p => p != null);
                notificationManager.Subscribe<ExternalCommandExecuterPayLoad>(this.SendExternalCommandToExecute, ThreadOption.BackgroundThread, true, p => p != null);
                notificationManager.Subscribe<StringValuePayload>(this.SendStartExecuterServiceNotification, ThreadOption.BackgroundThread, true, p => p != null && p.StringPayloadEnum == StringValuePayloadEnum.UpdatePackPath);
                notificationManager.Subscribe<StringValuePayload>(this.SendRebootNotification, ThreadOption.BackgroundThread, true, p => p != null && p.StringPayloadEnum == StringValuePayloadEnum.RebootSystemPostInstall);
                this.serverHost = new ServiceHost(this);
                new OpenPipeDelegate(this.OpenPipe).BeginInvoke(null, null);
                NordaVoExceptionAndLogger.Log(NordavoLogCategory.TRACE, "End::CommunicationManager:CommunicationManager()");
            }
            catch (Exception ex)
            {
                NordaVoExceptionAndLogger.Log(NordavoLogCategory.ERROR, "Error::CommunicationManager:CommunicationManager():" + ex.Message);
                NordaVoExceptionAndLogger.HandleException(ex, NordaVoExceptionPolicy.LOG_AND_SUPPRESS);
            }
        }

        /// <summary>
        /// Gets the communication manager instance.
        /// </summary>
        public static CommunicationManager CommunicationManagerInstance
        {
            get
            {
                if (instance == null)
                {
                    lock (syncRootForCommunicationManagerInstance)
                    {
                        if (instance == null)
                        {
                            instance = new CommunicationManager();
                        }
                    }
                }

                return instance;
            }
        }

        #region IClientToServerMessagesServiceContract

        /// <summary>
        /// Registers this instance with the management server with the key the user entered. On
        /// success the registration is stored in the registry and the licence manager is told; the
        /// server's answer goes to the trays either way.
        /// </summary>
        public void SendRegistrationKeyToServer(JAMRegistrationDetailDataContract registrationContract)
        {
            NordaVoClientServiceClient client = null;
            try
            {
                NordaVoExceptionAndLogger.Log(NordavoLogCategory.INFO, "Begin::CommunicationManager:SendRegistrationKeyToServer()");
                ClientRegistrationInfo registrationInfo = new ClientRegistrationInfo
                {
                    RegistrationKey = registrationContract.DCRegistrationkey,
                    InstanceName = registrationContract.InstanceName,
                    ServerTypeId = registrationContract.ServerTypeId,
                    Contact = registrationContract.Contact,
                    Contact2 = registrationContract.Contact2,
                    CurrentVersion = RegistryValue("NordaVoVersion"),
                    InstallTypeSWOnlyMode = RegistryValue("InstallTypeSWOnly") == "1" ? 1 : 0
                };
                client = new NordaVoClientServiceClient();
                RegistrationStatus status = client.RegisterClientInstance(registrationInfo, Environment.UserName);
                client.Close();
                if (status != null && status.IsRegistered)
                {
                    RegistryClass.RegClassInstance.EditFieldValue("RegistrationKey", registrationContract.DCRegistrationkey);
                    RegistryClass.RegClassInstance.EditFieldValue("CustomerID", status.CustomerId ?? string.Empty);
                    RegistryClass.RegClassInstance.EditFieldValue("InstanceID", status.InstanceId ?? string.Empty);
                    RegistryClass.RegClassInstance.EditFieldValue("AuthorizationKey", string.IsNullOrEmpty(status.AuthorizationKey) ? string.Empty : Utility.UtilityInstance.SetData(status.AuthorizationKey));
                    RegistryClass.RegClassInstance.EditFieldValue("Registered", "Y");
                    NotificationManager.NotificationManager.NotificationManagerInstance.Publish(new StringValuePayload { StringPayloadEnum = StringValuePayloadEnum.LicenseNotification, StringValue = string.Empty });
                }

                string message = status == null ? "Registration failed." : status.Message;
                NordaVoExceptionAndLogger.Log(NordavoLogCategory.INFO, "CommunicationManager:SendRegistrationKeyToServer(): " + message);
                this.SendToClients(c => c.RegistrationStatusMessage(message), c => c.RegistrationStatusMessage(message));
                NordaVoExceptionAndLogger.Log(NordavoLogCategory.INFO, "End::CommunicationManager:SendRegistrationKeyToServer()");
            }
            catch (Exception ex)
            {
                client?.Abort();
                NordaVoExceptionAndLogger.Log(NordavoLogCategory.ERROR, "Error::CommunicationManager:SendRegistrationKeyToServer():" + ex.Message);
                this.SendToClients(c => c.RegistrationStatusMessage("Registration failed: " + ex.Message), c => c.RegistrationStatusMessage("Registration failed: " + ex.Message));
            }
        }

        /// <summary>
        /// Sends the trays the registration details of this instance.
        /// </summary>
        public void GetJAMRegistrationDetailfromServer()
        {
            JAMRegistrationDetailDataContract detail = this.GetJAMRegistrationDetail();
            this.SendToClients(c => c.JAMRegistrationDetailMessage(detail), c => c.JAMRegistrationDetailMessage(detail));
        }

        /// <summary>
        /// Sends the trays the version and state of this instance.
        /// </summary>
        public void GetJAMVersionStatefromServer()
        {
            JAMRegistrationDetailDataContract detail = this.GetJAMRegistrationDetail();
            this.SendToClients(c => c.JAMVersionStateMessage(detail), c => c.JAMVersionStateMessage(detail));
        }

        /// <summary>
        /// Asks the controller for the task configuration again, which carries the proxy set here.
        /// </summary>
        public void UpdateJAMProxyDetailsToServer()
        {
            this.Publish(StringValuePayloadEnum.ProvisioningUpdater, string.Empty);
        }

        /// <summary>
        /// A registry value the installer or a command changed: the component watching it is told.
        /// </summary>
        public void NotifyRegistryChange(string valueName, string valueData)
        {
            NordaVoExceptionAndLogger.Log(NordavoLogCategory.INFO, "CommunicationManager:NotifyRegistryChange(): " + valueName);
            switch (valueName)
            {
                case "Installation_Status":
                    this.Publish(StringValuePayloadEnum.InstallationRegistryValue, valueData);
                    break;
                case "Backup_Restore_Status":
                    this.Publish(StringValuePayloadEnum.BackupRestoreRegistryValue, valueData);
                    break;
                case "Reboot":
                    this.Publish(StringValuePayloadEnum.RebootSystem, valueData);
                    break;
            }
        }

        public void NotifyproceedInstallation(bool installNow)
        {
            this.Publish(StringValuePayloadEnum.ProceedInstallation, installNow ? "INSTALL_NOW" : string.Empty);
        }

        public void NotifywaitingtimeofInstallation(double interval)
        {
            this.Publish(StringValuePayloadEnum.WaitingTimeofInstallation, interval.ToString());
        }

        public void OkayCancelBalloonNotificationResponse(OkayCancelBalloonNotificationResponseDataContract okayCancelContract)
        {
            NotificationManager.NotificationManager.NotificationManagerInstance.Publish(new OkayCancelResponsePayLoad
            {
                IsOkaySelected = okayCancelContract.IsOkaySelected,
                StringValue = okayCancelContract.StringValue
            });
        }

        /// <summary>
        /// A command file ended (reported by the executer service or by the command line): its
        /// status goes to the command queue and the server.
        /// </summary>
        public void NotifyCommandExecutionStatus(bool isSuccess, string commandGuid, string message, string resultFileName)
        {
            NordaVoExceptionAndLogger.Log(NordavoLogCategory.INFO, "CommunicationManager:NotifyCommandExecutionStatus(): " + commandGuid + " " + isSuccess);
            UpdateCommandStatusPayload payload = new UpdateCommandStatusPayload();
            payload.Guid = commandGuid;
            payload.Message = message;
            payload.ResultFileName = resultFileName;
            payload.CommandStatus = !isSuccess
                ? UpdateCommandStatusPayload.PayLoadCommandStatus.Failed
                : string.IsNullOrEmpty(resultFileName) ? UpdateCommandStatusPayload.PayLoadCommandStatus.Success : UpdateCommandStatusPayload.PayLoadCommandStatus.SuccessWithResultFile;
            NotificationManager.NotificationManager.NotificationManagerInstance.Publish(payload);
        }

        public void NotifyUploadfile(string fullyQualifiedFile)
        {
            this.Publish(StringValuePayloadEnum.UploadFile, fullyQualifiedFile);
        }

        public void NotifyStartingExecution()
        {
            this.Publish(StringValuePayloadEnum.NotifyBackAfterStartingExecution, string.Empty);
        }

        #endregion

        #region Published notifications

        private void SendNotificationMessage(BalloonNotificationPayload payload)
        {
            NordaVoExceptionAndLogger.Log(NordavoLogCategory.INFO, "CommunicationManager:SendNotificationMessage(): " + payload.Message);
            BalloonNotificationDataContract contract = new BalloonNotificationDataContract
            {
                NotificationType = payload.NotificationType == BalloonPayloadNotificationType.Error
                    ? BalloonDataContractNotificationType.Error
                    : payload.NotificationType == BalloonPayloadNotificationType.Warning ? BalloonDataContractNotificationType.Warning : BalloonDataContractNotificationType.Information,
                Message = payload.Message,
                GeneralpanelVisibleTrueFalse = payload.GeneralpanelVisibleTrueFalse,
                HideCloseButton = payload.HideCloseButton
            };
            this.SendToClients(c => c.SendNotificationMessage(contract), c => c.SendNotificationMessage(contract));
        }

        private void SendNotificationMessageFromCommandInterpreter(BalloonNotificationPayloadForCommandInterpreter payload)
        {
            NordaVoExceptionAndLogger.Log(NordavoLogCategory.INFO, "CommunicationManager:SendNotificationMessageFromCommandInterpreter(): " + payload.Message);
            BalloonNotificationDataContractForCommandInterpreter contract = new BalloonNotificationDataContractForCommandInterpreter
            {
                NotificationType = payload.NotificationType == CommandInterpreterBalloonPayloadNotificationType.Error
                    ? CommandInterpreterContractBalloonPayloadNotificationType.Error
                    : payload.NotificationType == CommandInterpreterBalloonPayloadNotificationType.Warning ? CommandInterpreterContractBalloonPayloadNotificationType.Warning : CommandInterpreterContractBalloonPayloadNotificationType.Information,
                Message = payload.Message,
                CommandGuid = payload.CommandGuid
            };
            this.SendToClients(c => c.SendNotificationMessageFromCommandInterpreter(contract), c => c.SendNotificationMessageFromCommandInterpreter(contract));
        }

        private void SendRebootNotification(StringValuePayload payload)
        {
            this.SendNotificationMessage(new BalloonNotificationPayload { NotificationType = BalloonPayloadNotificationType.Warning, Message = payload.StringValue, GeneralpanelVisibleTrueFalse = true });
        }

        private void SendExternalCommandToExecute(ExternalCommandExecuterPayLoad payload)
        {
            NordaVoExceptionAndLogger.Log(NordavoLogCategory.INFO, "CommunicationManager:SendExternalCommandToExecute(): " + payload.CommandName);
            ExternalCommandExecuterDataContract contract = new ExternalCommandExecuterDataContract
            {
                FileName = payload.FileName,
                CommandGuid = payload.CommandGuid,
                Parameters = payload.Parameters,
                CommandInvokeType = payload.CommandInvokeType,
                CommandName = payload.CommandName
            };
            try
            {
                this.SendToExecuter(e => e.SendExternalCommandToExecute(contract));
            }
            catch (Exception ex)
            {
                this.NotifyCommandExecutionStatus(false, payload.CommandGuid, "Executer service not reached: " + ex.Message, string.Empty);
            }
        }

        private void SendStartExecuterServiceNotification(StringValuePayload payload)
        {
            try
            {
                this.SendToExecuter(e => e.SendStartExecuterServiceNotification(payload.StringValue));
            }
            catch (Exception)
            {
            }
        }

        #endregion

        #region Pipes

        private void OpenPipe()
        {
            try
            {
                NordaVoExceptionAndLogger.Log(NordavoLogCategory.TRACE, "Begin::CommunicationManager:OpenPipe()");
                this.serverHost.AddServiceEndpoint(typeof(IClientToServerMessagesServiceContract), new NetNamedPipeBinding("MCNamedPipeBinding"), "net.pipe://localhost/Server");
                this.serverHost.Open();
                NordaVoExceptionAndLogger.Log(NordavoLogCategory.TRACE, "End::CommunicationManager:OpenPipe()");
            }
            catch (Exception ex)
            {
                NordaVoExceptionAndLogger.Log(NordavoLogCategory.ERROR, "Error::CommunicationManager:OpenPipe():" + ex.Message);
                NordaVoExceptionAndLogger.HandleException(ex, NordaVoExceptionPolicy.LOG_AND_SUPPRESS);
            }
        }

        /// <summary>
        /// Sends a message to every tray: through the callback pipe in software-only installs,
        /// otherwise to the pipe of each logged-in user's session.
        /// </summary>
        private void SendToClients(Action<IServerToClientMessagesServiceContract> send, Action<IServerToClientMessagesServiceContractCallBack> sendCallBack)
        {
            try
            {
                if (RegistryValue("InstallTypeSWOnly") == "1")
                {
                    CommunicationManagerCallBack.CommunicationManagerCallBackInstance.SendToClients(sendCallBack);
                    return;
                }

                using (ITerminalServer server = new TerminalServicesManager().GetLocalServer())
                {
                    server.Open();
                    foreach (ITerminalServicesSession session in server.GetSessions())
                    {
                        if (session.UserAccount == null)
                        {
                            continue;
                        }

                        string address = "net.pipe://localhost/Client" + session.UserAccount.Value + session.SessionId;
                        try
                        {
                            using (ChannelFactory<IServerToClientMessagesServiceContract> factory = new ChannelFactory<IServerToClientMessagesServiceContract>(new NetNamedPipeBinding("MCNamedPipeBinding"), new EndpointAddress(address)))
                            {
                                IServerToClientMessagesServiceContract channel = factory.CreateChannel();
                                try
                                {
                                    send(channel);
                                }
                                finally
                                {
                                    CloseChannel((ICommunicationObject)channel);
                                }
                            }
                        }
                        catch (Exception ex)
                        {
                            NordaVoExceptionAndLogger.Log(NordavoLogCategory.ERROR, "Error::CommunicationManager:SendToClients(): " + address + ": " + ex.Message);
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                NordaVoExceptionAndLogger.Log(NordavoLogCategory.ERROR, "Error::CommunicationManager:SendToClients():" + ex.Message);
            }
        }

        /// <summary>
        /// Sends a message to the executer service; a failure is logged and thrown.
        /// </summary>
        private void SendToExecuter(Action<IServerToExecuterMessagesServiceContract> send)
        {
            try
            {
                using (ChannelFactory<IServerToExecuterMessagesServiceContract> factory = new ChannelFactory<IServerToExecuterMessagesServiceContract>(new NetNamedPipeBinding("MCNamedPipeBinding"), new EndpointAddress("net.pipe://localhost/ExecuterClient")))
                {
                    IServerToExecuterMessagesServiceContract channel = factory.CreateChannel();
                    try
                    {
                        send(channel);
                    }
                    finally
                    {
                        CloseChannel((ICommunicationObject)channel);
                    }
                }
            }
            catch (Exception ex)
            {
                NordaVoExceptionAndLogger.Log(NordavoLogCategory.ERROR, "Error::CommunicationManager:SendToExecuter():" + ex.Message);
                throw;
            }
        }

        private static void CloseChannel(ICommunicationObject channel)
        {
            if (channel.State == CommunicationState.Faulted)
            {
                channel.Abort();
            }
            else
            {
                channel.Close();
            }
        }

        #endregion

        private JAMRegistrationDetailDataContract GetJAMRegistrationDetail()
        {
            return new JAMRegistrationDetailDataContract
            {
                DCRegistrationkey = RegistryValue("RegistrationKey"),
                JamVersion = RegistryValue("NordaVoVersion"),
                JamStatus = RegistryValue("JAMRegistered"),
                InstanceName = Environment.MachineName
            };
        }

        private void Publish(StringValuePayloadEnum payloadEnum, string value)
        {
            NotificationManager.NotificationManager.NotificationManagerInstance.Publish(new StringValuePayload { StringPayloadEnum = payloadEnum, StringValue = value });
        }

        private static string RegistryValue(string name)
        {
            try
            {
                return (RegistryClass.RegClassInstance.GetRegistryFieldValue(name) ?? string.Empty).Trim();
            }
            catch (Exception)
            {
                return string.Empty;
            }
        }
    }
}
