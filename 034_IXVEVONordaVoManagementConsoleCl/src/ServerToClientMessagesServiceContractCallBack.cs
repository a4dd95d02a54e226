/*
 * Receives server callbacks for the tray client and passes each one, unchanged, to the matching
 * method on CommunicationManager.CommunicationManagerInstance. Every one of the six callbacks has
 * the same shape: write a verbose Begin entry, forward the argument, then write a verbose End
 * entry. The End entry appears only when the forwarded call returns normally, so a Begin with no
 * End in the log marks a failure. On any exception, the message is logged at Error level and the
 * exception goes to NordaVoExceptionAndLogger.HandleException with RethrowExceptionPolicy. No
 * state is kept in this class.
 */
using System;
using System.Linq;
using IXVEVO.NordaVo.ManagementConsole.Client.CommunicationManagerContract.DataContract;
using IXVEVO.NordaVo.MC.Client.CommunicationManagerContractForServerCallbackTrayPipes.ServiceContracts;
using IXVEVO.NordaVo.ManagementConsole.ClientSystemTray;
using IXVEVO.NordaVo.ManagementConsole.ExceptionAndLogging;
using System.Web;

namespace IXVEVO.NordaVo.ManagementConsole.ClientSystemTray
{
    /// <summary>
    /// Class used to host ServerCallback to receive ClientMessage from Notification Manager
    /// </summary>
    public class ServerToClientMessagesServiceContractCallBack : IServerToClientMessagesServiceContractCallBack
    {
        /// <summary>
        /// Function hosted from server for Web Service Connectivity
        /// </summary>
        /// <param name="notificationDataContract"></param>
        public void SendNotificationMessage(BalloonNotificationDataContract notificationDataContract)
        {
            // The try covers the logging as well as the forward, so a failure in the Begin log
            // call takes the same error path.
            try
            {
                NordaVoExceptionAndLogger.Log(NordavoLogCategory.Verbose, "Begin::ServerToClientMessagesServiceContractCallBack:SendNotificationMessage(BalloonNotificationDataContract notificationDataContract)");
                // The notification contract is handed on as is; no translation or null check
                // happens here, so a null argument reaches the manager.
                CommunicationManager.CommunicationManagerInstance.SendNotificationMessage(notificationDataContract);

                NordaVoExceptionAndLogger.Log(NordavoLogCategory.Verbose, "End::ServerToClientMessagesServiceContractCallBack:SendNotificationMessage(BalloonNotificationDataContract notificationDataContract)");
            }
            catch (Exception ex)
            {
                // The error text names the class but not the method, and the same string is
                // written for every callback; the preceding Begin entry shows which one failed.
                NordaVoExceptionAndLogger.Log(NordavoLogCategory.Error, "Error::ClientSystemTray:ServerToClientMessagesServiceContractCallBack():" + ex.Message);
                // Only ex.Message goes into the log line above; the exception object itself is
                // passed here.
                NordaVoExceptionAndLogger.HandleException(ex, NordaVoExceptionPolicy.RethrowExceptionPolicy);
            }
        }

        /// <summary>
        /// Function hosted from server for Web Service Connectivity
        /// </summary>
        /// <param name="messagetext"></param>
        public void RegistrationStatusMessage(string  messagetext )
        {
            try
            {
                NordaVoExceptionAndLogger.Log(NordavoLogCategory.Verbose, "Begin::ServerToClientMessagesServiceContractCallBack:RegistrationStatusMessage(string messagetext)");
                // The status text is forwarded without trimming or empty checks, so an empty or
                // null message reaches the manager unchanged.
                CommunicationManager.CommunicationManagerInstance.RegistrationStatusMessage(messagetext);

                NordaVoExceptionAndLogger.Log(NordavoLogCategory.Verbose, "End::ServerToClientMessagesServiceContractCallBack:RegistrationStatusMessage(string messagetext)");
            }
            catch (Exception ex)
            {
                NordaVoExceptionAndLogger.Log(NordavoLogCategory.Error, "Error::ClientSystemTray:ServerToClientMessagesServiceContractCallBack():" + ex.Message);
                NordaVoExceptionAndLogger.HandleException(ex, NordaVoExceptionPolicy.RethrowExceptionPolicy);
            }
        }

        /// <summary>
        /// Function hosted from server for Web Service Connectivity
        /// </summary>
        /// <param name="messagetext"></param>
        public void JAMRegistrationStatusMessage(string messagetext)
        {
            try
            {
                // The Begin and End text here is identical to RegistrationStatusMessage's, so in
                // the log the two callbacks can only be told apart by context.
                NordaVoExceptionAndLogger.Log(NordavoLogCategory.Verbose, "Begin::ServerToClientMessagesServiceContractCallBack:RegistrationStatusMessage(string messagetext)");
                // Forwards to the JAM-specific status handler, a separate manager method from the
                // one RegistrationStatusMessage calls.
                CommunicationManager.CommunicationManagerInstance.JAMRegistrationStatusMessage(messagetext);

                NordaVoExceptionAndLogger.Log(NordavoLogCategory.Verbose, "End::ServerToClientMessagesServiceContractCallBack:RegistrationStatusMessage(string messagetext)");
            }
            catch (Exception ex)
            {
                NordaVoExceptionAndLogger.Log(NordavoLogCategory.Error, "Error::ClientSystemTray:ServerToClientMessagesServiceContractCallBack():" + ex.Message);
                NordaVoExceptionAndLogger.HandleException(ex, NordaVoExceptionPolicy.RethrowExceptionPolicy);
            }
        }

        /// <summary>
        /// Function hosted from server for Web Service Connectivity
        /// </summary>
        /// <param name="jamRegistrationDetailDataContract"></param>
        public void JAMRegistrationDetailMessage(JAMRegistrationDetailDataContract jamRegistrationDetailDataContract)
        {
            try
            {
                // These log entries also reuse the RegistrationStatusMessage text, as do the ones
                // in JAMVersionStateMessage.
                NordaVoExceptionAndLogger.Log(NordavoLogCategory.Verbose, "Begin::ServerToClientMessagesServiceContractCallBack:RegistrationStatusMessage(string messagetext)");
                // The detail contract object is forwarded as is.
                CommunicationManager.CommunicationManagerInstance.JAMRegistrationDetailMessage(jamRegistrationDetailDataContract);

                NordaVoExceptionAndLogger.Log(NordavoLogCategory.Verbose, "End::ServerToClientMessagesServiceContractCallBack:RegistrationStatusMessage(string messagetext)");
            }
            catch (Exception ex)
            {
                NordaVoExceptionAndLogger.Log(NordavoLogCategory.Error, "Error::ClientSystemTray:ServerToClientMessagesServiceContractCallBack():" + ex.Message);
                NordaVoExceptionAndLogger.HandleException(ex, NordaVoExceptionPolicy.RethrowExceptionPolicy);
            }
        }

        /// <summary>
        /// Function hosted from server for Web Service Connectivity
        /// </summary>
        /// <param name="jamRegistrationDetailDataContract"></param>
        public void JAMVersionStateMessage(JAMRegistrationDetailDataContract jamRegistrationDetailDataContract)
        {
            try
            {
                NordaVoExceptionAndLogger.Log(NordavoLogCategory.Verbose, "Begin::ServerToClientMessagesServiceContractCallBack:RegistrationStatusMessage(string messagetext)");
                // Takes the same JAMRegistrationDetailDataContract type as
                // JAMRegistrationDetailMessage but goes to a different manager method, so the
                // callback that is invoked, not the payload type, decides the handling.
                CommunicationManager.CommunicationManagerInstance.JAMVersionStateMessage(jamRegistrationDetailDataContract);

                NordaVoExceptionAndLogger.Log(NordavoLogCategory.Verbose, "End::ServerToClientMessagesServiceContractCallBack:RegistrationStatusMessage(string messagetext)");
            }
            catch (Exception ex)
            {
                NordaVoExceptionAndLogger.Log(NordavoLogCategory.Error, "Error::ClientSystemTray:ServerToClientMessagesServiceContractCallBack():" + ex.Message);
                NordaVoExceptionAndLogger.HandleException(ex, NordaVoExceptionPolicy.RethrowExceptionPolicy);
            }
        }

        /// <summary>
        /// Function hosted from server for Web Service Connectivity
        /// </summary>
        /// <param name="notificationDataContract"></param>
        public void SendNotificationMessageFromCommandInterpreter(BalloonNotificationDataContractForCommandInterpreter notificationDataContract)
        {
            try
            {
                // Unlike the other callbacks, this log text omits the parameter list and names
                // only the method.
                NordaVoExceptionAndLogger.Log(NordavoLogCategory.Verbose, "Begin::ServerToClientMessagesServiceContractCallBack:SendNotificationMessageFromCommandInterpreter()");
                // The command-interpreter variant of the balloon contract goes to its own manager
                // method rather than to SendNotificationMessage.
                CommunicationManager.CommunicationManagerInstance.SendNotificationMessageFromCommandInterpreter(notificationDataContract);

                NordaVoExceptionAndLogger.Log(NordavoLogCategory.Verbose, "End::ServerToClientMessagesServiceContractCallBack:SendNotificationMessageFromCommandInterpreter()");
            }
            catch (Exception ex)
            {
                NordaVoExceptionAndLogger.Log(NordavoLogCategory.Error, "Error::ClientSystemTray:ServerToClientMessagesServiceContractCallBack():" + ex.Message);

                NordaVoExceptionAndLogger.HandleException(ex, NordaVoExceptionPolicy.RethrowExceptionPolicy);
            }
        }
    }
}
