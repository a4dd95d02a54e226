/*
 * Runs as one shared WCF service object inside the tray application. It hosts a named-pipe
 * endpoint, unique to the current user and session, on which the server pushes status,
 * notification and command-result messages, and it writes those into the main window's controls.
 * Each outgoing request builds a short-lived channel factory to the fixed server pipe, makes one
 * call, and releases the channel through CloseChannel. When the registry marks a software-only
 * install, the constructor also opens a duplex channel to the server callback pipe and sends a
 * heartbeat. A dispatcher timer retries that connection while it is down, and the channel's Opened
 * and Faulted events stop and restart the timer.
 */
using Cassia;
using IXVEVO.NordaVo.ManagementConsole.Client.CommunicationManagerContract.DataContract;
using IXVEVO.NordaVo.ManagementConsole.Client.CommunicationManagerContract.ServiceContracts;
using IXVEVO.NordaVo.ManagementConsole.Client.Common;
using IXVEVO.NordaVo.ManagementConsole.ExceptionAndLogging;
using IXVEVO.NordaVo.MC.Client.CommunicationManagerContractForServerCallbackTrayPipes.ServiceContracts;
using System;
using System.Configuration;
using System.ServiceModel;
using System.Windows;
using System.Windows.Threading;

namespace IXVEVO.NordaVo.ManagementConsole.ClientSystemTray
{
    /// <summary>
    ///  Communication Manager
    /// </summary>
    [ServiceBehavior(ConcurrencyMode = ConcurrencyMode.Reentrant, InstanceContextMode = InstanceContextMode.Single)]
    public sealed class CommunicationManager : IDisposable, IServerToClientMessagesServiceContract
    {
        #region delegates

        private delegate void ConnectToServerPipeDelegate();
        #endregion

        #region Private Variables
        /// <summary>
        /// Volatile so the unlocked first check in CommunicationManagerInstance sees either null or
        /// a reference published after construction finished.
        /// </summary>
        private static volatile CommunicationManager instance;
        /// <summary>
        /// Guards creation of the single instance only; it plays no part in the connection logic.
        /// </summary>
        private static object syncRootForCommunicationManagerInstance = new object();
        /// <summary>
        /// Serializes ConnectToServerPipe, so the constructor and timer ticks cannot both find the
        /// proxy dead and each build a duplex channel.
        /// </summary>
        private static object syncLockProxyConnectionCode = new object();

        /// <summary>
        /// Created only for software-only installs and null otherwise, which is why every use first
        /// checks it for null.
        /// </summary>
        private DispatcherTimer checkConnectionTimer = null;

        /// <summary>
        /// Hosts this very object. Its endpoint address carries the user and session, so each
        /// session on the machine listens on its own pipe.
        /// </summary>
        private ServiceHost clientHost = null;
        /// <summary>
        /// Duplex channel to the server callback pipe. It stays null until the first connection
        /// attempt, and IsServerProxyAlive treats null as dead.
        /// </summary>
        private IClientPipes pipeProxy = null;
        private ChannelFactory<IClientPipes> pipeFactory = null;
        /// <summary>
        /// Read once from the registry in the constructor. It gates the whole duplex connection
        /// path, both at start-up and on every retry.
        /// </summary>
        private bool isInstallTypeSoftwareOnly = false;

        /// <summary>
        /// Instance of IServerCallBack
        /// </summary>
        private ServerToClientMessagesServiceContractCallBack serverToClientMessagesServiceContractCallBack = null;

        /// <summary>
        /// User account of the current terminal session. It is combined with sessionId for the
        /// endpoint suffix and for the heartbeat name.
        /// </summary>
        private string clientName = string.Empty;
        /// <summary>
        /// Session number as text. For user1 in session 3, the combined suffix is "user13".
        /// </summary>
        private string sessionId = string.Empty;
        #endregion

        #region private constructor

        /// <summary>
        /// Private Constructor
        /// </summary>
        private CommunicationManager()
        {
            // Any failure below is logged and swallowed. The singleton is still created, but it
            // may have no open host and no retry timer.
            try
            {
                NordaVoExceptionAndLogger.Log(NordavoLogCategory.Informational, "Begin::ClientSystemTray:CommunicationManager()");
                // A fresh instance always has a null host, so this block runs exactly once per
                // instance.
                if (clientHost == null)
                {

                    // Cassia's terminal services manager reports the session this process runs in.
                    ITerminalServicesManager manager = new TerminalServicesManager();
                    clientName = manager.CurrentSession.UserAccount.Value;
                    sessionId = manager.CurrentSession.SessionId.ToString();
                    string clientEndpointName = "net.pipe://localhost/Client" + clientName + sessionId; 
                    // Passing this instance makes the host serve the existing object, as
                    // InstanceContextMode.Single requires. The base address array is empty because
                    // the endpoint address below is absolute.
                    clientHost = new ServiceHost(this, new Uri[] {});
                    // Binding settings come from the configuration entry named MCNamedPipeBinding.
                    clientHost.AddServiceEndpoint(typeof(IServerToClientMessagesServiceContract), new NetNamedPipeBinding("MCNamedPipeBinding"), clientEndpointName);
                    clientHost.Open();
                    isInstallTypeSoftwareOnly = false;
                    // The registry value is upper-cased and trimmed, so " 1 " counts as
                    // software-only. Any other value leaves the flag false, and no timer or duplex
                    // channel is created.
                    isInstallTypeSoftwareOnly = (Client.Common.RegistryClass.RegClassInstance.GetRegistryFieldValue("InstallTypeSWOnly").ToUpper().Trim() == "1") ? true : false;

                    if (isInstallTypeSoftwareOnly)
                    {
                        // Default of 5000 milliseconds when DuplexConnectionTimer is absent. A
                        // non-numeric setting makes Convert.ToInt32 throw into the outer catch
                        // before the timer exists.
                        int iTimerPeriod = 5000;
                        if (ConfigurationManager.AppSettings["DuplexConnectionTimer"] != null)
                        {
                            iTimerPeriod = Convert.ToInt32(ConfigurationManager.AppSettings["DuplexConnectionTimer"].ToString());
                        }
                        checkConnectionTimer = new DispatcherTimer();
                        checkConnectionTimer.Tick += new EventHandler(CheckConnectionTimerElapsed);
                        // The setting is read as milliseconds: a value of 5000 gives one retry
                        // tick every five seconds.
                        checkConnectionTimer.Interval = new TimeSpan(0, 0, 0, 0, iTimerPeriod);
                        // The timer starts before the first attempt, so retries are already
                        // scheduled if that attempt fails. A successful open stops the timer
                        // again.
                        checkConnectionTimer.Start();
                        // First attempt runs immediately instead of waiting for the first tick.
                        ConnectToServerPipe();
                    }
                }
                NordaVoExceptionAndLogger.Log(NordavoLogCategory.Informational, "End::ClientSystemTray:CommunicationManager()");
            }
            catch (Exception ex)
            {
                NordaVoExceptionAndLogger.Log(NordavoLogCategory.Exception, "Error::ClientSystemTray:CommunicationManager():" + ex.Message);
                NordaVoExceptionAndLogger.HandleException(ex, NordaVoExceptionPolicy.LogOnlyPolicy);
            }
        }
        #endregion


        #region Public Methods

        /// <summary>
        /// Get CommunicationManager instance
        /// </summary>
        /// <returns>instance of client message instance</returns>
        public static CommunicationManager CommunicationManagerInstance
        {
            // Double-checked locking: the lock is taken only while no instance exists yet.
            get
            {
                if (instance == null)
                {
                    lock (syncRootForCommunicationManagerInstance)
                    {
                        if (instance == null)
                        {
                            NordaVoExceptionAndLogger.Log(NordavoLogCategory.Informational, "NotificationManager:NotificationManagerInstance:Creating Notification Manager Instance");
                            // The constructor swallows its own exceptions, so an instance whose
                            // hosting failed is still stored, and later calls do not try to build
                            // it again.
                            instance = new CommunicationManager();
                            NordaVoExceptionAndLogger.Log(NordavoLogCategory.Informational, "NotificationManager:NotificationManagerInstance:Created Notification Manager Instance");
                        }
                    }
                }

                return instance;
            }
        }
        /// <summary>
        /// Send Registration Key To Server.
        /// </summary>
        public void SendRegistrationKeyToServer(string registrationKey, string instanceName, string serverType, string contact1, string contact2)
        {
            // Every call builds its own factory to the fixed server pipe. The using block disposes
            // the factory after the call and after CloseChannel.
            using (ChannelFactory<IClientToServerMessagesServiceContract> ChannelFactory = new ChannelFactory<IClientToServerMessagesServiceContract>(new NetNamedPipeBinding("MCNamedPipeBinding"), new EndpointAddress("net.pipe://localhost/Server")))
            {
                // CreateChannel does not open the channel. WCF opens it implicitly on the first
                // operation call.
                IClientToServerMessagesServiceContract clientToServerMessagesProxy = ChannelFactory.CreateChannel();
                try
                {
                    // Only the registration key, instance name, server type and the two contacts
                    // carry caller values. All Jam fields are sent as empty strings.
                    JAMRegistrationDetailDataContract jamRegistrationDetailDataContract = new JAMRegistrationDetailDataContract();
                    jamRegistrationDetailDataContract.DCRegistrationkey = registrationKey;
                    jamRegistrationDetailDataContract.JamRegistrationkey = string.Empty;
                    jamRegistrationDetailDataContract.JamFirstName = string.Empty;
                    jamRegistrationDetailDataContract.JamLastName = string.Empty;
                    jamRegistrationDetailDataContract.JamEmail = string.Empty;
                    jamRegistrationDetailDataContract.JamPhone = string.Empty;
                    jamRegistrationDetailDataContract.JamNotes = string.Empty;
                    jamRegistrationDetailDataContract.InstanceName = instanceName;
                    jamRegistrationDetailDataContract.ServerTypeId = serverType;
                    jamRegistrationDetailDataContract.Contact = contact1;
                    jamRegistrationDetailDataContract.Contact2 = contact2;
                    clientToServerMessagesProxy.SendRegistrationKeyToServer(jamRegistrationDetailDataContract);
                }
                catch (EndpointNotFoundException)
                {
                    // Unlike the other outgoing methods, this one tells the user the pipe is
                    // missing and then rethrows. It needs Application.Current.MainWindow to be
                    // set.
                    MessageBox.Show(Application.Current.MainWindow, "Client Service not found or not running.", Application.Current.MainWindow.Title, MessageBoxButton.OK, MessageBoxImage.Error, MessageBoxResult.Cancel);
                    throw;
                }
                catch (Exception ex)
                {
                    // Any other failure is logged under LogOnlyPolicy and rethrown to the caller.
                    NordaVoExceptionAndLogger.HandleException(ex, NordaVoExceptionPolicy.LogOnlyPolicy);
                    throw;
                }
                finally
                {
                    // Runs after success and after either catch. If CloseChannel itself throws
                    // here, that exception replaces the one being rethrown.
                    CloseChannel((ICommunicationObject)clientToServerMessagesProxy);
                }
            }
        }
        /// <summary>
        /// Get JAM Registration Detail
        /// </summary>
        public void GetJAMRegistrtationDetailfromServer()
        {
            // Same per-call pattern as SendRegistrationKeyToServer, but a missing server pipe is
            // not reported to the user.
            using (ChannelFactory<IClientToServerMessagesServiceContract> ChannelFactory = new ChannelFactory<IClientToServerMessagesServiceContract>(new NetNamedPipeBinding("MCNamedPipeBinding"), new EndpointAddress("net.pipe://localhost/Server")))
            {
                IClientToServerMessagesServiceContract clientToServerMessagesProxy = ChannelFactory.CreateChannel();
                try
                {
                    clientToServerMessagesProxy.GetJAMRegistrationDetailfromServer();
                }
                catch (EndpointNotFoundException)
                {
                    // A missing server endpoint is treated as nothing to do: no log and no
                    // rethrow. The finally block still releases the channel.
                    return;
                }
                catch (Exception ex)
                {
                    NordaVoExceptionAndLogger.HandleException(ex, NordaVoExceptionPolicy.LogOnlyPolicy);
                    throw;
                }
                finally
                {
                    CloseChannel((ICommunicationObject)clientToServerMessagesProxy);
                }
            }
        }
        /// <summary>
        /// Get JAM Version State
        /// </summary>
        public void GetJAMVersionStatefromServer()
        {
            // Same per-call pattern: a missing server pipe returns quietly, and other errors are
            // logged and rethrown.
            using (ChannelFactory<IClientToServerMessagesServiceContract> ChannelFactory = new ChannelFactory<IClientToServerMessagesServiceContract>(new NetNamedPipeBinding("MCNamedPipeBinding"), new EndpointAddress("net.pipe://localhost/Server")))
            {
                IClientToServerMessagesServiceContract clientToServerMessagesProxy = ChannelFactory.CreateChannel();
                try
                {
                    clientToServerMessagesProxy.GetJAMVersionStatefromServer();
                }
                catch (EndpointNotFoundException)
                {
                    return;
                }
                catch (Exception ex)
                {
                    NordaVoExceptionAndLogger.HandleException(ex, NordaVoExceptionPolicy.LogOnlyPolicy);
                    throw;
                }
                finally
                {
                    CloseChannel((ICommunicationObject)clientToServerMessagesProxy);
                }
            }
        }
        /// <summary>
        /// Update JAM Proxy Detail to Server
        /// </summary>
        public void UpdateJAMProxyDetailsToServer()
        {
            // Same per-call pattern: the request carries no arguments, and a missing server pipe
            // returns quietly.
            using (ChannelFactory<IClientToServerMessagesServiceContract> ChannelFactory = new ChannelFactory<IClientToServerMessagesServiceContract>(new NetNamedPipeBinding("MCNamedPipeBinding"), new EndpointAddress("net.pipe://localhost/Server")))
            {
                IClientToServerMessagesServiceContract clientToServerMessagesProxy = ChannelFactory.CreateChannel();
                try
                {
                    clientToServerMessagesProxy.UpdateJAMProxyDetailsToServer();
                }
                catch (EndpointNotFoundException)
                {
                    return;
                }
                catch (Exception ex)
                {
                    NordaVoExceptionAndLogger.HandleException(ex, NordaVoExceptionPolicy.LogOnlyPolicy);
                    throw;
                }
                finally
                {
                    CloseChannel((ICommunicationObject)clientToServerMessagesProxy);
                }
            }
        }
        /// <summary>
        /// NotifyproceedInstallation
        /// </summary>
        /// <param name="installNow"></param>
        public void NotifyproceedInstallation(bool installNow)
        {
            // Sends the caller's installNow choice to the server using the same per-call channel
            // pattern.
            using (ChannelFactory<IClientToServerMessagesServiceContract> ChannelFactory = new ChannelFactory<IClientToServerMessagesServiceContract>(new NetNamedPipeBinding("MCNamedPipeBinding"), new EndpointAddress("net.pipe://localhost/Server")))
            {
                IClientToServerMessagesServiceContract clientToServerMessagesProxy = ChannelFactory.CreateChannel();
                try
                {
                    clientToServerMessagesProxy.NotifyproceedInstallation(installNow);
                }
                catch (EndpointNotFoundException)
                {
                    return;
                }
                catch (Exception ex)
                {
                    NordaVoExceptionAndLogger.HandleException(ex, NordaVoExceptionPolicy.LogOnlyPolicy);
                    throw;
                }
                finally
                {
                    CloseChannel((ICommunicationObject)clientToServerMessagesProxy);
                }
            }
        }
        /// <summary>
        /// NotifywaitingTimeofInstallation
        /// </summary>
        /// <param name="waitingTime"></param>
        public void NotifywaitingTimeofInstallation(double waitingTime)
        {
            // Sends the waiting time unchanged. A missing server pipe is ignored, and other errors
            // are logged and rethrown.
            using (ChannelFactory<IClientToServerMessagesServiceContract> ChannelFactory = new ChannelFactory<IClientToServerMessagesServiceContract>(new NetNamedPipeBinding("MCNamedPipeBinding"), new EndpointAddress("net.pipe://localhost/Server")))
            {
                IClientToServerMessagesServiceContract clientToServerMessagesProxy = ChannelFactory.CreateChannel();
                try
                {
                    clientToServerMessagesProxy.NotifywaitingtimeofInstallation(waitingTime);
                }
                catch (EndpointNotFoundException)
                {
                    return;
                }
                catch (Exception ex)
                {
                    NordaVoExceptionAndLogger.HandleException(ex, NordaVoExceptionPolicy.LogOnlyPolicy);
                    throw;
                }
                finally
                {
                    CloseChannel((ICommunicationObject)clientToServerMessagesProxy);
                }
            }
        }


        /// <summary>
        /// OkayCancelBalloonNotificationResponse
        /// </summary>
        /// <param name="isOkaySelected"></param>
        /// <param name="commandGuid"></param>
        public void OkayCancelBalloonNotificationResponse(bool isOkaySelected, string commandGuid)
        {
            // A null commandGuid throws here before any channel exists. An empty or whitespace
            // guid sends nothing at all.
            if (!string.IsNullOrEmpty(commandGuid.Trim()))
            {

                using (ChannelFactory<IClientToServerMessagesServiceContract> ChannelFactory = new ChannelFactory<IClientToServerMessagesServiceContract>(new NetNamedPipeBinding("MCNamedPipeBinding"), new EndpointAddress("net.pipe://localhost/Server")))
                {
                    IClientToServerMessagesServiceContract clientToServerMessagesProxy = ChannelFactory.CreateChannel();
                    try
                    {
                        OkayCancelBalloonNotificationResponseDataContract dataContract = new OkayCancelBalloonNotificationResponseDataContract();
                        dataContract.IsOkaySelected = isOkaySelected;
                        // The guid goes in StringValue next to the OK/Cancel flag, so the server
                        // can match the answer to its command.
                        dataContract.StringValue = commandGuid;
                        clientToServerMessagesProxy.OkayCancelBalloonNotificationResponse(dataContract);
                    }
                    catch (EndpointNotFoundException)
                    {
                        return;
                    }
                    catch (Exception ex)
                    {
                        NordaVoExceptionAndLogger.HandleException(ex, NordaVoExceptionPolicy.LogOnlyPolicy);
                        throw;
                    }
                    finally
                    {
                        CloseChannel((ICommunicationObject)clientToServerMessagesProxy);
                    }
                }
            }
        }


        /// <summary>
        /// RegistrationStatusMessage
        /// </summary>
        /// <param name="messagetext">Registration status message</param>
        public void RegistrationStatusMessage(string messagetext)
        {
            // The cast sits outside the try, so a main window of another type throws straight back
            // to the WCF caller.
            MainWindow mainWindow = (MainWindow)Application.Current.MainWindow;
            try
            {
                NordaVoExceptionAndLogger.Log(NordavoLogCategory.Informational, "Begin::ServerToClientMessagesServiceContract:RegistrationStatusMessage(string messagetext)");
                if ((mainWindow != null) && (mainWindow.DataContextsObj != null))
                {
                    // Empty or whitespace text is shown as registered, with the current server
                    // status, and both key fields are locked. A null messagetext throws at Trim
                    // and lands in the catch.
                    if (messagetext.Trim() == string.Empty)
                    {
                        mainWindow.DataContextsObj.Status = "Registered; Status:" + mainWindow.GetServerStatus();
                        mainWindow.txtRegistrationkey.IsEnabled = false;
                        mainWindow.txtCustomerID.IsEnabled = false;
                    }
                    else
                    {
                        // Any other text is shown as given, with the server status appended. The
                        // key fields are reopened and the button reads Apply.
                        mainWindow.DataContextsObj.Status = messagetext + "; Status:" + mainWindow.GetServerStatus();
                        mainWindow.txtRegistrationkey.IsEnabled = true;
                        mainWindow.txtCustomerID.IsEnabled = true;
                        mainWindow.RegisterButton.Content = "Apply";
                    }
                    // These controls are enabled in both branches, so the window is usable again
                    // after any reply.
                    mainWindow.ProxySetting.IsEnabled = true;
                    mainWindow.Command.IsEnabled = true;
                    mainWindow.btnServiceRestart.IsEnabled = true;
                    mainWindow.RegisterButton.IsEnabled = true;
                    mainWindow.Status.IsEnabled = true;
                }
                NordaVoExceptionAndLogger.Log(NordavoLogCategory.Informational, "End::ServerToClientMessagesServiceContract:RegistrationStatusMessage(string messagetext)");
            }
            catch (Exception ex)
            {
                NordaVoExceptionAndLogger.HandleException(ex, NordaVoExceptionPolicy.LogOnlyPolicy);
                // On failure the user sees an error box, and the same controls are re-enabled,
                // except RegisterButton.
                MessageBox.Show(Application.Current.MainWindow, "Error occurred while registering", "IXVEVO Device Connect Management Console Utility", MessageBoxButton.OK, MessageBoxImage.Error, MessageBoxResult.Cancel);
                if (mainWindow != null)
                {
                    mainWindow.ProxySetting.IsEnabled = true;
                    mainWindow.Command.IsEnabled = true;
                    mainWindow.btnServiceRestart.IsEnabled = true;
                    mainWindow.Status.IsEnabled = true;
                }
            }
        }
        /// <summary>
        /// JAMRegistrationStatusMessage
        /// </summary>
        /// <param name="messagetext">JAM registration status message</param>
        public void JAMRegistrationStatusMessage(string messagetext)
        {
            MainWindow mainWindow = (MainWindow)Application.Current.MainWindow;
            try
            {
                NordaVoExceptionAndLogger.Log(NordavoLogCategory.Informational, "Begin::ServerToClientMessagesServiceContract:JAMRegistrationStatusMessage(string messagetext)");
                if ((mainWindow != null) && (mainWindow.DataContextsObj != null))
                {
                    // Compared after upper-casing and trimming, so " ok " counts. The stored
                    // status is always the normalized "OK".
                    if (messagetext.ToUpper().Trim() == "OK")
                    {
                        mainWindow.DataContextsObj.JAMStatus = "OK";
                        mainWindow.RegisterButton.Content = "Apply";
                    }
                    else
                    {
                        // Any other text is stored verbatim, and the registration key and customer
                        // ID fields are locked.
                        mainWindow.DataContextsObj.JAMStatus = messagetext;
                        mainWindow.txtRegistrationkey.IsEnabled = false;
                        mainWindow.txtCustomerID.IsEnabled = false;
                        mainWindow.RegisterButton.Content = "Apply";
                    }
                    mainWindow.ProxySetting.IsEnabled = true;
                    mainWindow.Command.IsEnabled = true;
                    mainWindow.Status.IsEnabled = true;
                    mainWindow.btnServiceRestart.IsEnabled = true;
                }
                NordaVoExceptionAndLogger.Log(NordavoLogCategory.Informational, "End::ServerToClientMessagesServiceContract:JAMRegistrationStatusMessage(string messagetext)");
            }
            catch (Exception ex)
            {
                NordaVoExceptionAndLogger.HandleException(ex, NordaVoExceptionPolicy.LogOnlyPolicy);
                MessageBox.Show(Application.Current.MainWindow, "Error Occurred while registering JAMC", "IXVEVO Device Connect Management Console Utility", MessageBoxButton.OK, MessageBoxImage.Error, MessageBoxResult.Cancel);
                if (mainWindow != null)
                {
                    mainWindow.ProxySetting.IsEnabled = true;
                    mainWindow.Command.IsEnabled = true;
                    mainWindow.btnServiceRestart.IsEnabled = true;
                    // In this error path Status is disabled, while the normal path above enables
                    // it.
                    mainWindow.Status.IsEnabled = false;
                }
            }
        }

        /// <summary>
        /// JAMRegistrationDetailMessage
        /// </summary>
        /// <param name="jamRegistrationDetailDataContract">JAM Registration Detail</param>
        public void JAMRegistrationDetailMessage(JAMRegistrationDetailDataContract jamRegistrationDetailDataContract)
        {
            MainWindow mainWindow = (MainWindow)Application.Current.MainWindow;
            try
            {
                NordaVoExceptionAndLogger.Log(NordavoLogCategory.Informational, "Begin::ServerToClientMessagesServiceContract:JAMRegistrationDetailMessage(string messagetext)");
                if ((mainWindow != null) && (mainWindow.DataContextsObj != null))
                {
                    // The registry flag JAMRegistered counts as set only when it trims and
                    // upper-cases to "Y".
                    bool isRegistered = Client.Common.RegistryClass.RegClassInstance.GetRegistryFieldValue("JAMRegistered").Trim().ToUpper() == "Y";
                }
                NordaVoExceptionAndLogger.Log(NordavoLogCategory.Informational, "End::ServerToClientMessagesServiceContract:JAMRegistrationDetailMessage(string messagetext)");

            }
            catch (Exception ex)
            {
                NordaVoExceptionAndLogger.Log(NordavoLogCategory.Exception, "Exception::ServerToClientMessagesServiceContract:JAMRegistrationDetailMessage" + ex.Message);
                NordaVoExceptionAndLogger.HandleException(ex, NordaVoExceptionPolicy.LogOnlyPolicy);
            }
        }
        /// <summary>
        /// JAMVersionStateMessage
        /// </summary>
        /// <param name="jamRegistrationDetailDataContract">JAM Registration Detail</param>
        public void JAMVersionStateMessage(JAMRegistrationDetailDataContract jamRegistrationDetailDataContract)
        {
            NordaVoExceptionAndLogger.Log(NordavoLogCategory.Informational, "Begin::ServerToClientMessagesServiceContract:JAMVersionStateMessage(JAMRegistrationDetailDataContract jamRegistrationDetailDataContract)");
            // There is no null check of the main window here. A null window or contract raises an
            // exception that the catch below logs.
            MainWindow mainWindow = (MainWindow)Application.Current.MainWindow;
            try
            {
                // Both status codes are compared upper-cased and are shown as "Not Registered".
                // Any other status is shown exactly as sent.
                if (jamRegistrationDetailDataContract.JamStatus.ToUpper() == "INVALIDREGISTRATIONKEY" || jamRegistrationDetailDataContract.JamStatus.ToUpper() == "NOTREGISTERED")
                {
                    mainWindow.DataContextsObj.JAMStatus = "Not Registered";
                }
                else
                {
                    mainWindow.DataContextsObj.JAMStatus = jamRegistrationDetailDataContract.JamStatus;
                }
                // When the service status field reads "JAM SERVICE NOT FOUND" in any case, the
                // version box is cleared instead of showing the reported version.
                if (mainWindow.TxtJAMServiceStatus.Text.Trim().ToUpper() == "JAM SERVICE NOT FOUND")
                {
                    mainWindow.txtJAMinstalledVersion.Text = string.Empty;
                }
                else
                {
                    mainWindow.txtJAMinstalledVersion.Text = jamRegistrationDetailDataContract.JamVersion;
                }
                NordaVoExceptionAndLogger.Log(NordavoLogCategory.Informational, "End::ServerToClientMessagesServiceContract:JAMVersionStateMessage(JAMRegistrationDetailDataContract jamRegistrationDetailDataContract)");
            }
            catch (Exception ex)
            {
                NordaVoExceptionAndLogger.Log(NordavoLogCategory.Exception, "Exception::ServerToClientMessagesServiceContract:JAMVersionStateMessage(JAMRegistrationDetailDataContract jamRegistrationDetailDataContract)" + ex.Message);
                NordaVoExceptionAndLogger.HandleException(ex, NordaVoExceptionPolicy.LogOnlyPolicy);
            }
        }
        /// <summary>
        /// SendNotificationMessage
        /// </summary>
        /// <param name="notificationDataContract">Notification Data Context</param>
        public void SendNotificationMessage(BalloonNotificationDataContract notificationDataContract)
        {
            NordaVoExceptionAndLogger.Log(NordavoLogCategory.Informational, "Begin::ServerToClientMessagesServiceContract:SendNotificationMessage(BalloonNotificationDataContract notificationDataContract)");
            MainWindow mainWindow = (MainWindow)Application.Current.MainWindow;
            CommunicationManagerTranslator translator = new CommunicationManagerTranslator();
            // The translator maps the data-contract notification type onto the popup's
            // NotificationType.
            NotificationType notificationType = translator.BaloonDataContractNotificationTypeToPopup(notificationDataContract.NotificationType);
            // There is no try/catch in this method, so any exception from the translator or popup
            // goes back to the WCF caller.
            PopupUtil.PopupUtilInstance.ShowNotification(notificationDataContract.Message, notificationType, notificationDataContract.GeneralpanelVisibleTrueFalse, false, notificationDataContract.HideCloseButton);
            NordaVoExceptionAndLogger.Log(NordavoLogCategory.Informational, "End::ServerToClientMessagesServiceContract:SendNotificationMessage(BalloonNotificationDataContract notificationDataContract)");
        }

        /// <summary>
        /// SendNotificationMessage
        /// </summary>
        /// <param name="notificationDataContract">Notification Data Context</param>
        public void SendNotificationMessageFromCommandInterpreter(BalloonNotificationDataContractForCommandInterpreter notificationDataContract)
        {
            NordaVoExceptionAndLogger.Log(NordavoLogCategory.Informational, "Begin::ServerToClientMessagesServiceContract:SendNotificationMessageFromCommandInterpreter()");
            CommunicationManagerTranslator translator = new CommunicationManagerTranslator();
            // Same type translation as SendNotificationMessage, but the message is shown in the
            // OK/Cancel popup.
            NotificationType notificationType = translator.BaloonDataContractNotificationTypeToPopup(notificationDataContract.NotificationType);
            // The command guid from the server is handed to the popup along with the message.
            PopupUtil.PopupUtilInstance.ShowOkCancelNotification(notificationDataContract.Message, notificationType, notificationDataContract.CommandGuid, false);
            NordaVoExceptionAndLogger.Log(NordavoLogCategory.Informational, "End::ServerToClientMessagesServiceContract:SendNotificationMessageFromCommandInterpreter()");
        }

        /// <summary>
        /// Acts only when errorCode is 0 and the execute button is disabled. Any other combination
        /// changes nothing except the two log lines.
        /// </summary>
        public void NotifyCommandExecutionStatusToTray(int errorCode, string commandName, CommandInvokeType commandInvokeType, string commandResultXML)
        {
            MainWindow mainWindow = (MainWindow)Application.Current.MainWindow;
            NordaVoExceptionAndLogger.Log(NordavoLogCategory.Informational, "Begin::ServerToClientMessagesServiceContract:NotifyCommandExecutionStatusToTray()");
            // A null main window throws here, since nothing above checks it.
            if (errorCode == 0 && !mainWindow.btnCommandExecute.IsEnabled)
            {
                mainWindow.IsDiagnosticExecuted = false;
                mainWindow.pnldiagnostics.IsEnabled = true;

                // Restores the execute button text and hides the progress indicator before
                // ShowResult runs.
                mainWindow.btnCommandExecute.Content = "Execute";
                mainWindow.circularBar.Visibility = Visibility.Hidden;

                // Results are shown only after the diagnostics panel is re-enabled.
                mainWindow.ShowResult();
                // The diagnostics timer is stopped and closed only if it is still enabled.
                if (mainWindow.DiagExecutiontimer.Enabled)
                {
                    mainWindow.DiagExecutiontimer.Stop();
                    mainWindow.DiagExecutiontimer.Enabled = false;
                    mainWindow.DiagExecutiontimer.Close();
                }
            }
            NordaVoExceptionAndLogger.Log(NordavoLogCategory.Informational, "End::ServerToClientMessagesServiceContract:NotifyCommandExecutionStatusToTray()");
        }
        #endregion

        #region IDisposable implementation

        /// <summary>
        /// Dispose 
        /// </summary>
        public void Dispose()
        {
            // Releases the host, then tells the garbage collector that no finalization is needed.
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        #endregion


        #region private method








        /// <summary>
        /// Disposes the object
        /// </summary>
        /// <param name="disposing">Indicating whether dispose is called from function or destructor</param>
        private void Dispose(bool disposing)
        {
            // Only the explicit disposing path touches the host.
            if (disposing)
            {
                if (clientHost != null)
                {
                    // Close is attempted only when the host is not already closed. Abort then runs
                    // on it in every case.
                    if (clientHost.State != CommunicationState.Closed)
                    {
                        clientHost.Close();
                    }

                    clientHost.Abort();
                }


            }
        }

        /// <summary>
        /// Each tick retries the connection. ConnectToServerPipe does nothing while the proxy still
        /// counts as alive.
        /// </summary>
        private void CheckConnectionTimerElapsed(object sender, EventArgs e)
        {
            ConnectToServerPipe();
        }

        /// <summary>
        /// The proxy counts as alive only when it exists and is Opened or Opening. Created,
        /// Closing, Closed and Faulted all trigger a rebuild.
        /// </summary>
        private bool IsServerProxyAlive()
        {
            bool isServerProxyAlive = true;

            if (pipeProxy == null)
            {
                isServerProxyAlive = false;
            }
            else
            {
                if (((IClientChannel)pipeProxy).State != CommunicationState.Opened && ((IClientChannel)pipeProxy).State != CommunicationState.Opening)
                {
                    isServerProxyAlive = false;
                }
            }

            return isServerProxyAlive;
        }
        /// <summary>
        /// ConnectToServerPipe
        /// </summary>
        private void ConnectToServerPipe()
        {
            try
            {
                // The lock is held across the liveness check and the rebuild, and the finally
                // block releases it.
                System.Threading.Monitor.Enter(syncLockProxyConnectionCode);
                if (!IsServerProxyAlive())
                {
                    // The heartbeat name is the same user-plus-session string used for this
                    // client's endpoint suffix.
                    string machineName = clientName + sessionId;
                    if (isInstallTypeSoftwareOnly)
                    {
                        // The callback object is created once and reused for every rebuilt duplex
                        // channel.
                        if (serverToClientMessagesServiceContractCallBack == null)
                        {
                            serverToClientMessagesServiceContractCallBack = new ServerToClientMessagesServiceContractCallBack();
                        }
                        // Uses a default NetNamedPipeBinding, not the configured
                        // MCNamedPipeBinding used elsewhere.
                        pipeFactory = new DuplexChannelFactory<IClientPipes>(serverToClientMessagesServiceContractCallBack, new NetNamedPipeBinding(), new EndpointAddress("net.pipe://localhost/ServerCallBackPipe"));

                        // Handlers are attached before Open, so both the Opened event and later
                        // faults reach this object.
                        pipeProxy = pipeFactory.CreateChannel();
                        ((IClientChannel)pipeProxy).Faulted += new EventHandler(PipeProxyFaulted);
                        ((IClientChannel)pipeProxy).Opened += new EventHandler(PipeProxyOpened);

                        try
                        {
                            ((IClientChannel)pipeProxy).Open();
                            // Retries stop once Open succeeds. PipeProxyOpened stops the timer as
                            // well.
                            if (checkConnectionTimer != null)
                            {
                                checkConnectionTimer.Stop();
                            }
                            // Identifies this client to the server by user and session. If Open or
                            // this call throws, the inner catch swallows it, the timer keeps
                            // running, and the next tick tries again.
                            pipeProxy.ClientCallbackHeartBeat(machineName);
                        }
                        catch
                        {
                        }
                    }
                }
            }
            catch (Exception)
            {
            }
            finally
            {
                // Always releases the lock taken at the top of the method.
                System.Threading.Monitor.Exit(syncLockProxyConnectionCode);
            }
        }

        /// <summary>
        /// Fires when the duplex channel opens and halts the retry timer.
        /// </summary>
        private void PipeProxyOpened(object sender, EventArgs e)
        {
            if (checkConnectionTimer != null)
            {
                checkConnectionTimer.Stop();
            }
        }
        /// <summary>
        /// When the duplex channel faults, its handlers are detached and the factory reference is
        /// dropped. The timer restarts, and on the next tick IsServerProxyAlive sees the Faulted
        /// state and rebuilds the channel.
        /// </summary>
        private void PipeProxyFaulted(object sender, EventArgs e)
        {
            IClientChannel channel = sender as IClientChannel;
            if (channel != null)
            {
                channel.Faulted -= new EventHandler(PipeProxyFaulted);
                channel.Opened -= new EventHandler(PipeProxyOpened);
                channel = null;
            }
            pipeFactory = null;
            if (checkConnectionTimer != null)
            {
                checkConnectionTimer.Start();
            }
        }
        /// <summary>
        /// Called from the finally block of every outgoing request, to release that request's
        /// channel.
        /// </summary>
        private void CloseChannel(ICommunicationObject channel)
        {
            try
            {
                // A graceful Close is attempted only on an opened channel. Channels in any other
                // state skip straight to the finally block.
                if (channel.State == CommunicationState.Opened)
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
            }
            catch (Exception ex)
            {
                NordaVoExceptionAndLogger.HandleException(ex, NordaVoExceptionPolicy.LogOnlyPolicy);
                // A failed Close is logged and rethrown, and the finally block still runs.
                throw;
            }
            finally
            {
                // Abort and Dispose run on every path, even after a clean Close.
                channel.Abort();
                ((IDisposable)channel).Dispose();
                channel = null;
            }
        }
        #endregion
    }
}
