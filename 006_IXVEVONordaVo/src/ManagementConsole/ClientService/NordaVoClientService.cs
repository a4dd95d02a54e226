using IXVEVO.NordaVo.ManagementConsole.Client.Common;
using NotificationPayLoad = IXVEVO.NordaVo.ManagementConsole.Client.Common.NotificationPayLoad;
using IXVEVO.NordaVo.ManagementConsole.Client.CommandInterpreter;
using IXVEVO.NordaVo.ManagementConsole.Client.CommunicationManager;
using IXVEVO.NordaVo.ManagementConsole.Client.ConfigManager;
using IXVEVO.NordaVo.ManagementConsole.Client.Controller;
using IXVEVO.NordaVo.ManagementConsole.Client.Downloader;
using IXVEVO.NordaVo.ManagementConsole.Client.DuplexClient;
using IXVEVO.NordaVo.ManagementConsole.Client.Executer;
using IXVEVO.NordaVo.ManagementConsole.Client.LicenseManager;
using IXVEVO.NordaVo.ManagementConsole.Client.NotificationManager;
using IXVEVO.NordaVo.ManagementConsole.Client.Scheduler;
using IXVEVO.NordaVo.ManagementConsole.ExceptionAndLogging;
using System;
using System.ServiceProcess;
using IXVEVO.NordaVo.MC.Client.CommunicationManagerContractForServerCallbackTrayPipes.CommunicationManagerImplementations;
namespace IXVEVO.NordaVo.ManagementConsole.ClientService
{
    /// <summary>
    /// Service class for the client service. It's responsible for the internal working of the client service.
    /// Initializes the client components and publishes the start-up notifications.
    /// </summary>
    public class NordaVoClientService : ServiceBase
    {
        private bool userloggedoff = false;

        /// <summary>
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        /// <summary>
        /// Initializes a new instance of the <see cref="NordaVoClientService"/> class.
        /// </summary>
        public NordaVoClientService()
        {
            try
            {
                // InitializeComponent sets ServiceName to HPNordaVoClientService, which must match
                // the name the installer registers.
                InitializeComponent();
                // This runs in the constructor, before ServiceBase.Run and OnStart, so every
                // component singleton exists before OnStart publishes notifications.
                Initialize();

            }
            catch (Exception Ex)
            {
                NordaVoExceptionAndLogger.Log(NordavoLogCategory.ERROR, "Exception::NordaVoClientService:NordaVoClientService():Exception occurred while intializing the NordaVoClientService class");
                // If the policy rethrows, the exception escapes the constructor and Main never
                // reaches ServiceBase.Run.
                NordaVoExceptionAndLogger.HandleException(Ex, NordaVoExceptionPolicy.LogAndRethrow);
            }
        }

        /// <summary>
        /// When implemented in a derived class, executes when a Start command is sent to the service by the Service Control Manager (SCM) or when the operating system starts (for a service that starts automatically). Specifies actions to take when the service starts.
        /// </summary>
        /// <param name="args">Data passed by the start command.</param>
        protected override void OnStart(string[] args)
        {
            try
            {
                NordaVoExceptionAndLogger.Log(NordavoLogCategory.INFO, "Begin::NordaVoClientService:OnStart()");
                // The match is exact and case-sensitive after trimming, so only "Y" counts as
                // registered. A null value would throw at Trim and land in the catch below.
                if (RegistryClass.RegClassInstance.GetRegistryFieldValue("Registered").Trim() == "Y")
                {
                    NotificationPayLoad.StringValuePayload javastrobj = new NotificationPayLoad.StringValuePayload();
                    javastrobj.StringPayloadEnum = NotificationPayLoad.StringValuePayloadEnum.STARTJAVAAPP;
                    javastrobj.StringValue = string.Empty;
                    // The app start notice is always published before the wizard and plugin
                    // notices.
                    NotificationManager.NotificationManagerInstance.Publish<NotificationPayLoad.StringValuePayload>(javastrobj);
                    // This check runs only on registered devices. Only "N" triggers the wizard and
                    // plugin, so an empty or other value skips both.
                    if (RegistryClass.RegClassInstance.GetRegistryFieldValue("JAMRegistered").Trim() == "N")
                    {
                        NotificationPayLoad.StringValuePayload strobj2 = new NotificationPayLoad.StringValuePayload();
                        strobj2.StringPayloadEnum = NotificationPayLoad.StringValuePayloadEnum.STARTJAMSETTINGWIZARD;
                        strobj2.StringValue = string.Empty;
                        NotificationManager.NotificationManagerInstance.Publish<NotificationPayLoad.StringValuePayload>(strobj2);
                        NotificationPayLoad.StringValuePayload strobj3 = new NotificationPayLoad.StringValuePayload();
                        strobj3.StringPayloadEnum = NotificationPayLoad.StringValuePayloadEnum.LOADWEPPLUGIN;
                        strobj3.StringValue = string.Empty;
                        NotificationManager.NotificationManagerInstance.Publish<NotificationPayLoad.StringValuePayload>(strobj3);
                    }
                }
                NordaVoExceptionAndLogger.Log(NordavoLogCategory.INFO, "End::NordaVoClientService:OnStart()");
            }
            catch (Exception Ex)
            {
                NordaVoExceptionAndLogger.Log(NordavoLogCategory.ERROR, "Exception::NordaVoClientService:OnStart():Exception occurred while starting the NordaVoClientService");
                NordaVoExceptionAndLogger.HandleException(Ex, NordaVoExceptionPolicy.LogAndRethrow);
            }
        }

        /// <summary>
        /// When implemented in a derived class, executes when a Stop command is sent to the service by the Service Control Manager (SCM). Specifies actions to take when a service stops running.
        /// </summary>
        protected override void OnStop()
        {

        }

        /// <summary>
        /// Initializes this instance.
        /// Creates the instances of the client component classes.
        /// </summary>
        private void Initialize()
        {
            try
            {
                NordaVoExceptionAndLogger.Log(NordavoLogCategory.INFO, "Begin::NordaVoClientService:Initialize()");
                // The locals only force each singleton to be created, in this order. License,
                // controller, notification and communication come before configuration,
                // scheduling, execution and download.
                LicenseManager licManager = LicenseManager.LicenseManagerInstance;
                Controller controller = Controller.ControllerInstance;
                NotificationManager notMgr = NotificationManager.NotificationManagerInstance;
                CommunicationManager commMgr = CommunicationManager.CommunicationManagerInstance;
                // The tray-pipe callback singleton is created only when InstallTypeSWOnly trims to
                // "1".
                if(RegistryClass.RegClassInstance.GetRegistryFieldValue("InstallTypeSWOnly").ToUpper().Trim() == "1")
                {
                    CommunicationManagerCallBack communicationManagerCallBack =IXVEVO.NordaVo.MC.Client.CommunicationManagerContractForServerCallbackTrayPipes.CommunicationManagerImplementations.CommunicationManagerCallBack.CommunicationManagerCallBackInstance;
                }
                
                ConfigurationManager cfgManager = ConfigurationManager.ConfigurationManagerInstance;
                Scheduler scheduler = Scheduler.SchedulerInstance;
                Executer exe = Executer.ExecuterInstance;
                // Executer is the only component given an explicit Initialize call here.
                exe.Initialize();
                Downloader downloader = Downloader.DownloaderInstance;
                DuplexClient duplexClient = DuplexClient.DuplexClientInstance;
                CommandQueue cmdq = CommandQueue.CommandQueueInstance;
                NordaVoExceptionAndLogger.Log(NordavoLogCategory.INFO, "End::NordaVoClientService:Initialize()");
            }
            catch
            {
                NordaVoExceptionAndLogger.Log(NordavoLogCategory.ERROR, "Exception::NordaVoClientService:Initialize():Exception occurred while intializing the NordaVoClientService class");
                // A bare throw keeps the original stack trace for the constructor's handler.
                throw;
            }
        }

        /// <summary> 
        /// Clean up any resources being used.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Component Designer generated code
        /// <summary> 
        /// Required method for Designer support - do not modify 
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.ServiceName = "HPNordaVoClientService";
        }

        #endregion
    }
}
