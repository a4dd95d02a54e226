namespace IXVEVO.NordaVo.MC.ExecuterService
{
    using System;
    using System.Configuration;
    using System.Diagnostics;
    using System.ServiceModel;
    using System.ServiceProcess;
    using IXVEVO.NordaVo.ManagementConsole.Client.CommunicationManagerContract.DataContract;
    using IXVEVO.NordaVo.ManagementConsole.Client.CommunicationManagerContract.ServiceContracts;
    using IXVEVO.NordaVo.ManagementConsole.Client.Common;
    using IXVEVO.NordaVo.ManagementConsole.ExceptionAndLogging;

    /// <summary>
    /// CommunicationManager class created to share common methods between backend and UI(External) service for communication.
    /// </summary>
    [ServiceBehavior(ConcurrencyMode = ConcurrencyMode.Reentrant, InstanceContextMode = InstanceContextMode.Single)]
    public sealed class CommunicationManager : IServerToExecuterMessagesServiceContract
    {
        /// <summary>
        /// Member variable _instance of type CommunicationManager.
        /// </summary>
        private static volatile CommunicationManager instance;

        /// <summary>
        /// An object that is used to ensure that only a single action is taken on the singleton instance at any given time.
        /// </summary>
        private static object syncRootForCommunicationManagerInstance = new object();

        /// <summary>
        /// serviceHost is an object that defines service and send/recieve messages
        /// </summary>
        private ServiceHost clientHost = null;

        /// <summary>
        /// Signature used to run OpenPipe through BeginInvoke, so the host opens on a thread-pool
        /// thread rather than inside the constructor.
        /// </summary>
        private delegate void OpenPipeDelegate();

        /// <summary>
        /// Signature used to run RunScript through BeginInvoke with the installer folder as its one
        /// argument, so a long-running installer does not hold up the incoming WCF call.
        /// </summary>
        private delegate void RunScriptDelegate(string scriptParam);

        /// <summary>
        /// Initializes a new instance of the CommunicationManager class.
        /// </summary>
        private CommunicationManager()
        {
            // Any failure here is logged and suppressed, so the singleton getter still stores and
            // returns an instance, possibly one without an open host.
            try
            {
                NordaVoExceptionAndLogger.Log(NordavoLogCategory.TRACE, "Begin::ExecuterService:CommunicationManager()");
                // The field starts null in a fresh object, so this branch runs during
                // construction; the singleton getter limits construction to one instance per
                // process.
                if (this.clientHost == null)
                {
                    NordaVoExceptionAndLogger.Log(NordavoLogCategory.INFO, "::ExecuterService:CommunicationManager(): clientHost is null. Creating the object");
                    // The ServiceHost is built around this existing object, which WCF accepts only
                    // because the class is marked InstanceContextMode.Single; every incoming call
                    // is then served by this same instance.
                    this.clientHost = new ServiceHost(this);
                    NordaVoExceptionAndLogger.Log(NordavoLogCategory.INFO, "::ExecuterService:CommunicationManager(): clientHost is null. Calling delegate to open the executer pipe");
                    // Fire-and-forget: the constructor returns before the endpoint is open, and
                    // errors from AddServiceEndpoint or Open are only logged inside OpenPipe, so
                    // callers cannot tell whether the pipe is listening.
                    new OpenPipeDelegate(this.OpenPipe).BeginInvoke(null, null);
                    NordaVoExceptionAndLogger.Log(NordavoLogCategory.INFO, "::ExecuterService:CommunicationManager(): serverHost is null. Created the object");
                }

                NordaVoExceptionAndLogger.Log(NordavoLogCategory.TRACE, "End::ExecuterService:CommunicationManager()");
            }
            catch (Exception ex)
            {
                NordaVoExceptionAndLogger.Log(NordavoLogCategory.ERROR, "Error::ExecuterService:CommunicationManager():" + ex.Message);
                NordaVoExceptionAndLogger.HandleException(ex, NordaVoExceptionPolicy.LOG_AND_SUPPRESS);
            }
        }

        /// <summary>
        /// Gets the communication manager instance.
        /// </summary>
        /// <value>The communication manager instance.</value>
        public static CommunicationManager CommunicationManagerInstance
        {
            get
            {
                // Double-checked locking: the unlocked check skips the lock once the instance
                // exists, and the volatile field makes the published reference visible to other
                // threads.
                if (instance == null)
                {
                    lock (syncRootForCommunicationManagerInstance)
                    {
                        // Checked again under the lock because two threads can both pass the first
                        // check; without this, a second constructor call would build a second
                        // ServiceHost for the same pipe address.
                        if (instance == null)
                        {
                            NordaVoExceptionAndLogger.Log(NordavoLogCategory.INFO, "NotificationManager:NotificationManagerInstance:Creating Notification Manager Instance");
                            instance = new CommunicationManager();
                            NordaVoExceptionAndLogger.Log(NordavoLogCategory.INFO, "NotificationManager:NotificationManagerInstance:Created Notification Manager Instance");
                        }
                    }
                }

                return instance;
            }
        }

        /// <summary>
        /// Used to send an event when command execution finished.
        /// </summary>
        public void NotifyCommandExecutionStatus(bool isSuccess, string guid, string message, string resultFileName)
        {
            // A new factory and channel are created for each call and disposed afterwards; the
            // binding settings are read by name from the MCNamedPipeBinding configuration, and the
            // target is the server pipe.
            using (ChannelFactory<IClientToServerMessagesServiceContract> clientToServerMessagesServiceContractFactory = new ChannelFactory<IClientToServerMessagesServiceContract>(new NetNamedPipeBinding("MCNamedPipeBinding"), new EndpointAddress("net.pipe://localhost/Server")))
            {
                var serverToClientMessagesServiceContract = clientToServerMessagesServiceContractFactory.CreateChannel();
                try
                {
                    // Unlike the other notifications, this one has no logging and no outer catch,
                    // so every failure reaches the caller.
                    serverToClientMessagesServiceContract.NotifyCommandExecutionStatus(isSuccess, guid, message, resultFileName);
                }
                catch (EndpointNotFoundException)
                {
                    // A missing server pipe becomes a plain Exception with a readable message, and
                    // the original exception is not attached to it.
                    throw new Exception("Server pipe not found. Please check the availability of client service 'IXVEVO.NordaVo.MC.ClientService'.");
                }
                catch (Exception)
                {
                    throw;
                }
                finally
                {
                    // Runs on success and on failure, so the channel is closed or aborted before
                    // the using block disposes the factory.
                    this.CloseChannel((ICommunicationObject)serverToClientMessagesServiceContract);
                }
            }
        }

        /// <summary>
        /// Sent by client to notify registry change
        /// </summary>
        /// <param name="args">Arguements given to external client to update the flag/registry</param>
        public void NotifyRegistryChange(string[] args)
        {
            try
            {
                NordaVoExceptionAndLogger.Log(NordavoLogCategory.INFO, "Begin::ClientServiceInterfaceCommunicationManager:NotifyRegistryChange");
                using (ChannelFactory<IClientToServerMessagesServiceContract> clientToServerMessagesServiceContractFactory = new ChannelFactory<IClientToServerMessagesServiceContract>(new NetNamedPipeBinding("MCNamedPipeBinding"), new EndpointAddress("net.pipe://localhost/Server")))
                {
                    var serverToClientMessagesServiceContract = clientToServerMessagesServiceContractFactory.CreateChannel();
                    try
                    {
                        // Only args[1] and args[2] are sent, as field name and value, and args[0]
                        // is ignored. With the array built in RunScript, {"-RC",
                        // "Installation_Status", "Installation package failed to execute|0"}, the
                        // server receives Installation_Status and the message text. An array with
                        // fewer than three elements throws IndexOutOfRangeException, which the
                        // outer catch logs and rethrows.
                        serverToClientMessagesServiceContract.NotifyRegistryChange(args[1], args[2]);
                    }
                    catch (EndpointNotFoundException)
                    {
                        throw new Exception("Server pipe not found. Please check the availability of client service 'IXVEVO.NordaVo.MC.ClientService'.");
                    }
                    catch (Exception)
                    {
                        throw;
                    }
                    finally
                    {
                        this.CloseChannel((ICommunicationObject)serverToClientMessagesServiceContract);
                    }
                }

                NordaVoExceptionAndLogger.Log(NordavoLogCategory.INFO, "End::ClientServiceInterfaceCommunicationManager:NotifyRegistryChange");
            }
            catch (Exception ex)
            {
                // The error is written to the console, logged and passed through the suppress
                // policy, and is then still rethrown, so callers such as RunScript must catch it
                // themselves.
                Console.WriteLine(ex.Message);
                NordaVoExceptionAndLogger.Log(NordavoLogCategory.ERROR, "Error::ClientServiceInterfaceCommunicationManager:NotifyRegistryChange: " + ex.Message);
                NordaVoExceptionAndLogger.HandleException(ex, NordaVoExceptionPolicy.LOG_AND_SUPPRESS);
                throw ex;
            }
        }

        /// <summary>
        /// This method is invoked when the execution of the script begins
        /// </summary>
        public void NotifyStartingExecution()
        {
            try
            {
                NordaVoExceptionAndLogger.Log(NordavoLogCategory.TRACE, "Begin::ClientServiceInterfaceCommunicationManager:NotifyStartingExecution");
                using (ChannelFactory<IClientToServerMessagesServiceContract> clientToServerMessagesServiceContractFactory = new ChannelFactory<IClientToServerMessagesServiceContract>(new NetNamedPipeBinding("MCNamedPipeBinding"), new EndpointAddress("net.pipe://localhost/Server")))
                {
                    var serverToClientMessagesServiceContract = clientToServerMessagesServiceContractFactory.CreateChannel();
                    try
                    {
                        // Tells the server that the installer process has started; RunScript calls
                        // this right after Process.Start.
                        serverToClientMessagesServiceContract.NotifyStartingExecution();
                    }
                    catch (EndpointNotFoundException)
                    {
                        throw new Exception("Server pipe not found. Please check the availability of client service 'IXVEVO.NordaVo.MC.ClientService'.");
                    }
                    catch (Exception)
                    {
                        throw;
                    }
                    finally
                    {
                        this.CloseChannel((ICommunicationObject)serverToClientMessagesServiceContract);
                    }
                }

                NordaVoExceptionAndLogger.Log(NordavoLogCategory.TRACE, "End::ClientServiceInterfaceCommunicationManager:NotifyStartingExecution");
            }
            catch (Exception ex)
            {
                // Handled the same way as in NotifyRegistryChange: logged, then rethrown to the
                // caller.
                Console.WriteLine(ex.Message);
                NordaVoExceptionAndLogger.Log(NordavoLogCategory.ERROR, "Error::ClientServiceInterfaceCommunicationManager:NotifyStartingExecution: " + ex.Message);
                NordaVoExceptionAndLogger.HandleException(ex, NordaVoExceptionPolicy.LOG_AND_SUPPRESS);
                throw ex;
            }
        }

        /// <summary>
        /// Adds the executer's own endpoint and opens the host on the thread-pool thread started by
        /// the constructor, then logs the milliseconds between the UTC timestamps taken before and
        /// after.
        /// </summary>
        private void OpenPipe()
        {
            try
            {
                DateTime beginTime = DateTime.UtcNow;
                NordaVoExceptionAndLogger.Log(NordavoLogCategory.TRACE, "Begin::ExecuterService:OpenPipe():BeginTime- " + beginTime.ToString());
                // The endpoint has to be added before Open, because an opened ServiceHost no
                // longer accepts changes; this is the address where the server sends
                // IServerToExecuterMessagesServiceContract calls.
                this.clientHost.AddServiceEndpoint(typeof(IServerToExecuterMessagesServiceContract), new NetNamedPipeBinding("MCNamedPipeBinding"), "net.pipe://localhost/ExecuterClient");
                this.clientHost.Open();

                DateTime endTime = DateTime.UtcNow;
                TimeSpan timeTaken = endTime.Subtract(beginTime);
                NordaVoExceptionAndLogger.Log(NordavoLogCategory.TRACE, "End::ExecuterService:OpenPipe():EndTime- " + endTime.ToString() + " Time Taken : " + timeTaken.TotalMilliseconds.ToString());
            }
            catch (Exception ex)
            {
                // Errors from adding the endpoint or opening the host end here and are suppressed,
                // leaving the host unopened with no signal to other code.
                NordaVoExceptionAndLogger.Log(NordavoLogCategory.ERROR, "Error::ExecuterService:OpenPipe():" + ex.Message);
                NordaVoExceptionAndLogger.HandleException(ex, NordaVoExceptionPolicy.LOG_AND_SUPPRESS);
            }
        }

        /// <summary>
        /// Any orphan interface will be release to avoid hung problem
        /// </summary>
        /// <param name="channel"> ICommunicationObject communication object will pass in the argument</param>
        private void CloseChannel(ICommunicationObject channel)
        {
            try
            {
                // A faulted channel is aborted because calling Close on a faulted channel throws;
                // a healthy channel is closed so that pending work can finish normally.
                if (channel.State == CommunicationState.Faulted)
                {
                    channel.Abort();
                }
                else
                {
                    channel.Close();
                }
            }
            catch (Exception ex)
            {
                // A failed Close is logged and rethrown; when this runs from a caller's finally
                // block, it replaces any exception already in flight there.
                NordaVoExceptionAndLogger.HandleException(ex, NordaVoExceptionPolicy.LOG_AND_SUPPRESS);
                throw;
            }
            finally
            {
                // Runs in every case: Abort has no effect on a channel that is already closed, and
                // Dispose then releases the proxy.
                channel.Abort();
                ((IDisposable)channel).Dispose();
                channel = null;
            }
        }

        /// <summary>
        /// Send start install package notification method
        /// </summary>
        /// <param name="scriptParameters">Script parameters</param>
        public void SendStartExecuterServiceNotification(string scriptParameters)
        {
            try
            {
                NordaVoExceptionAndLogger.Log(NordavoLogCategory.TRACE, "Begin::ServerToClientMessagesServiceContract:SendStartExecuterServiceNotification()");
                // RunScript is queued asynchronously, so this WCF call returns at once; failures
                // inside RunScript are handled there and never reach this caller.
                new RunScriptDelegate(this.RunScript).BeginInvoke(scriptParameters, null, null);
                NordaVoExceptionAndLogger.Log(NordavoLogCategory.TRACE, "End::ServerToClientMessagesServiceContract:SendStartExecuterServiceNotification()");
            }
            catch (Exception ex)
            {
                NordaVoExceptionAndLogger.Log(NordavoLogCategory.ERROR, "Error::Executer:ServerToClientMessagesServiceContract(string scriptParameters):" + ex.Message);
                NordaVoExceptionAndLogger.HandleException(ex, NordaVoExceptionPolicy.LOG_AND_SUPPRESS);
            }
        }

        /// <summary>
        /// Sends external command to execute
        /// </summary>
        /// <param name="externalCommandExecuterDataContract">Object instance of type ExternalCommandExecuterDataContract</param>
        public void SendExternalCommandToExecute(ExternalCommandExecuterDataContract externalCommandExecuterDataContract)
        {
            // Runs the command synchronously on the WCF call. Because the instance is single and
            // reentrant, other incoming calls wait until this returns unless it makes an outgoing
            // call. A null contract or any error from the command is logged and suppressed, so the
            // sender gets no fault.
            try
            {
                NordaVoExceptionAndLogger.Log(NordavoLogCategory.INFO, "Begin::ServerToClientMessagesServiceContract:SendExternalCommandToExecute()");
                ExecuteExternalCommand executeExternalCommand = new ExecuteExternalCommand();

                string fileName = externalCommandExecuterDataContract.FileName;
                string commandName = externalCommandExecuterDataContract.CommandName;
                string commandGuid = externalCommandExecuterDataContract.CommandGuid;
                string parameters = externalCommandExecuterDataContract.Parameters;
                string commandInvokerType = externalCommandExecuterDataContract.CommandInvokeType.ToString();
                // The literal text [EMPTY] is passed as the arguments value rather than an empty
                // string.
                string arguments = "[EMPTY]";
                executeExternalCommand.ExecuteScript(commandName, fileName, commandGuid, parameters, commandInvokerType, arguments);

                NordaVoExceptionAndLogger.Log(NordavoLogCategory.INFO, "End::ServerToClientMessagesServiceContract:SendExternalCommandToExecute()");
            }
            catch (Exception ex)
            {
                NordaVoExceptionAndLogger.Log(NordavoLogCategory.ERROR, "Error::Executer:ServerToClientMessagesServiceContract:SendExternalCommandToExecute :" + ex.Message);
                NordaVoExceptionAndLogger.HandleException(ex, NordaVoExceptionPolicy.LOG_AND_SUPPRESS);
            }
        }

        /// <summary>
        /// This function is to start the service
        /// </summary>
        /// <param name="serviceName">Name of the service</param>
        public void StartService(string serviceName)
        {
            // The controller is created outside the try, so an error from its constructor
            // propagates without being logged here.
            ServiceController sc = new ServiceController(serviceName);
            try
            {
                NordaVoExceptionAndLogger.Log(NordavoLogCategory.TRACE, "Start::ServerToClientMessagesServiceContract::StartService()");
                sc.Start();
                // 30000 ms is a 30-second limit; if the service is not Running by then,
                // WaitForStatus throws a TimeoutException, which the catch logs and rethrows.
                TimeSpan timeOut = TimeSpan.FromMilliseconds(30000);
                sc.WaitForStatus(ServiceControllerStatus.Running, timeOut);
                NordaVoExceptionAndLogger.Log(NordavoLogCategory.TRACE, "End::ServerToClientMessagesServiceContract::StartService()");
            }
            catch (Exception ex)
            {
                // Logged at TRACE level rather than ERROR before the suppress policy runs, and the
                // exception is still rethrown to the caller.
                NordaVoExceptionAndLogger.Log(NordavoLogCategory.TRACE, "Error::ServerToClientMessagesServiceContract::StartService()");
                NordaVoExceptionAndLogger.HandleException(ex, NordaVoExceptionPolicy.LOG_AND_SUPPRESS);
                throw ex;
            }
        }

        /// <summary>
        /// This function is to stop the service
        /// </summary>
        /// <param name="serviceName">Name of the service</param>
        public void StopService(string serviceName)
        {
            ServiceController sc = new ServiceController(serviceName);
            try
            {
                NordaVoExceptionAndLogger.Log(NordavoLogCategory.TRACE, "Start::ServerToClientMessagesServiceContract::StopService()");
                sc.Stop();
                // Same 30-second wait, here for the Stopped state; Stop itself also throws if the
                // service cannot be stopped, for example when it is not running.
                TimeSpan timeOut = TimeSpan.FromMilliseconds(30000);
                sc.WaitForStatus(ServiceControllerStatus.Stopped, timeOut);
                NordaVoExceptionAndLogger.Log(NordavoLogCategory.TRACE, "End::ServerToClientMessagesServiceContract::StopService()");
            }
            catch (Exception ex)
            {
                NordaVoExceptionAndLogger.Log(NordavoLogCategory.TRACE, "Error::ServerToClientMessagesServiceContract::StopService()");
                NordaVoExceptionAndLogger.HandleException(ex, NordaVoExceptionPolicy.LOG_AND_SUPPRESS);
                throw ex;
            }
        }

        /// <summary>
        ///  This function is to execute exe file
        /// </summary>
        /// <param name="scriptParameters">scriptParameters</param>
        private void RunScript(string scriptParameters)
        {
            try
            {
                NordaVoExceptionAndLogger.Log(NordavoLogCategory.TRACE, "Begin::ServerToClientMessagesServiceContract:RunScript(string scriptParameters) ");

                string exePath = string.Empty;
                string installExeName = string.Empty;
                // InstallExeName must exist in appSettings: a missing key yields null, ToLower
                // then throws, and control goes to the failure path below.
                installExeName = ConfigurationManager.AppSettings["InstallExeName"].ToLower();
                exePath = scriptParameters + "\\" + installExeName;
                // Example: a scriptParameters value of C:\Pkg with InstallExeName Setup.EXE gives
                // the quoted file name "C:\Pkg\setup.exe", and the quoted folder "C:\Pkg" becomes
                // the single argument, so quoting keeps paths with spaces intact.
                exePath = string.Format("\"{0}\"", exePath);
                Process process = new Process();
                process.StartInfo.RedirectStandardOutput = false;
                NordaVoExceptionAndLogger.Log(NordavoLogCategory.TRACE, "Begin::ServerToClientMessagesServiceContract:RunScript(string scriptParameters)exePath:");
                process.StartInfo.FileName = exePath;
                scriptParameters = string.Format("\"{0}\"", scriptParameters);
                NordaVoExceptionAndLogger.Log(NordavoLogCategory.TRACE, "Begin::ServerToClientMessagesServiceContract:RunScript(string scriptParameters)parameters:");
                process.StartInfo.Arguments = scriptParameters;
                process.StartInfo.WindowStyle = ProcessWindowStyle.Hidden;
                process.StartInfo.CreateNoWindow = true;
                // With UseShellExecute false the file is started directly, without the shell;
                // CreateNoWindow, the hidden style and the unloaded user profile keep the run
                // silent under the account this process uses.
                process.StartInfo.UseShellExecute = false;
                process.StartInfo.LoadUserProfile = false;
                process.Start();
                // The server is notified only after Start succeeds; if this notification throws,
                // the catch below still marks the installation as failed even though the process
                // is already running.
                this.NotifyStartingExecution();
                // Blocks this thread-pool thread until the installer exits; the exit code is not
                // read, so only errors in launching or notifying reach the failure path.
                process.WaitForExit();
                NordaVoExceptionAndLogger.Log(NordavoLogCategory.TRACE, "End::ServerToClientMessagesServiceContract:RunScript(string scriptParameters)");
            }
            catch (Exception ex)
            {
                NordaVoExceptionAndLogger.Log(NordavoLogCategory.ERROR, "Error::ServerToClientMessagesServiceContract:RunScript(string scriptParameters):Exception occurred while Running exe file:" + ex.Message);

                NordaVoExceptionAndLogger.HandleException(ex, NordaVoExceptionPolicy.LOG_AND_SUPPRESS);

                try
                {
                    // On failure, Backup_Restore_Status is reset to Default and
                    // Installation_Status is set to InstallationFailed; nameof supplies the enum
                    // type names as the registry field names.
                    RegistryClass.RegClassInstance.EditFieldValue(
                                                                nameof(Backup_Restore_Status),
                                                                Backup_Restore_Status.Default.ToString());
                    RegistryClass.RegClassInstance.EditFieldValue(
                                                                nameof(Installation_Status),
                                                                Installation_Status.InstallationFailed.ToString());
                    // NotifyRegistryChange forwards only the last two entries, so the first one is
                    // never sent to the server.
                    string[] args = { "-RC", "Installation_Status", "Installation package failed to execute|0" };
                    this.NotifyRegistryChange(args);
                }
                catch (Exception exception)
                {
                    // Errors while recording the failure end here and are logged, including a
                    // rethrow from NotifyRegistryChange when the server pipe is missing, so
                    // RunScript never throws on its background thread.
                    NordaVoExceptionAndLogger.Log(NordavoLogCategory.ERROR, "Error::ServerToClientMessagesServiceContract:RunScript(string scriptParameters):Exception occurred while Handling exception" + exception.Message);
                    NordaVoExceptionAndLogger.HandleException(ex, NordaVoExceptionPolicy.LOG_AND_SUPPRESS);
                }
            }
        }
    }
}
