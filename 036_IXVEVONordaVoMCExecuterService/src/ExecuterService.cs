namespace IXVEVO.NordaVo.MC.ExecuterService
{
    using System;
    using System.ServiceProcess;
    using IXVEVO.NordaVo.ManagementConsole.ExceptionAndLogging;

    /// <summary>
    /// Service class for the executer service. It hosts the CommunicationManager, which opens the
    /// executer pipe the client service sends installations and external commands to.
    /// </summary>
    public class ExecuterService : ServiceBase
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="ExecuterService"/> class.
        /// </summary>
        public ExecuterService()
        {
            this.ServiceName = "IXVEVO.NordaVo.MC.ExecuterService";
        }

        /// <summary>
        /// Creates the communication manager, which opens the executer pipe.
        /// </summary>
        /// <param name="args">Data passed by the start command.</param>
        protected override void OnStart(string[] args)
        {
            try
            {
                NordaVoExceptionAndLogger.Log(NordavoLogCategory.INFO, "Begin::ExecuterService:OnStart()");
                CommunicationManager communicationManager = CommunicationManager.CommunicationManagerInstance;
                NordaVoExceptionAndLogger.Log(NordavoLogCategory.INFO, "End::ExecuterService:OnStart()");
            }
            catch (Exception ex)
            {
                NordaVoExceptionAndLogger.Log(NordavoLogCategory.ERROR, "Error::ExecuterService:OnStart():" + ex.Message);
                NordaVoExceptionAndLogger.HandleException(ex, NordaVoExceptionPolicy.LOG_AND_SUPPRESS);
            }
        }
    }
}
