using System.ServiceModel;
using IXVEVO.NordaVo.ManagementConsole.Client.CommunicationManagerContract.DataContract;

namespace IXVEVO.NordaVo.ManagementConsole.Client.CommunicationManagerContract.ServiceContracts
{

    /// <summary>
    /// Receiver of messages is the client side.
    /// Dispatchers: WPF, Services
    /// Receivers: Not Implemented
    /// </summary>
    [ServiceContract(SessionMode = System.ServiceModel.SessionMode.Allowed)]
    public interface IClientToServerMessagesServiceContract
    {

        /// <summary>
        /// Every operation here is one-way, so the caller gets no reply or fault back; results
        /// arrive only through separate callback messages.
        /// </summary>
        [OperationContract(IsOneWay = true)]
        void SendRegistrationKeyToServer(JAMRegistrationDetailDataContract registrationContract);

        /// <summary>
        /// Takes no arguments; the server's answer comes back as a separate message on the
        /// server-to-client contract, not as a return value.
        /// </summary>
        [OperationContract(IsOneWay = true)]
        void GetJAMRegistrationDetailfromServer();

        /// <summary>
        /// Answered asynchronously, like the registration detail request, through a separate
        /// message rather than a return value.
        /// </summary>
        [OperationContract(IsOneWay = true)]
        void GetJAMVersionStatefromServer();

        [OperationContract(IsOneWay = true)]
        void UpdateJAMProxyDetailsToServer();

        /// <summary>
        /// Both name and data are plain strings; any typed value must be turned into text by the
        /// sender.
        /// </summary>
        [OperationContract(IsOneWay = true)]
        void NotifyRegistryChange(string valueName, string valueData);

        /// <summary>
        /// Send user decision to proceed installation
        /// </summary>
        [OperationContract(IsOneWay = true)]
        void NotifyproceedInstallation(bool installNow);

        /// <summary>
        /// Send waiting time decided by user for JAM installation
        /// </summary>
        [OperationContract(IsOneWay = true)]
        void NotifywaitingtimeofInstallation(double interval);

        /// <summary>
        /// Identify whether close button is clicked on Okay/Cancel balloon and gets entered values of that
        /// </summary>
        [OperationContract(IsOneWay = true)]
        void OkayCancelBalloonNotificationResponse(OkayCancelBalloonNotificationResponseDataContract okayCancelContract);

        /// <summary>
        /// One-way, so a failed delivery of this status is not seen by the command runner; the
        /// result file name may be empty when nothing was written.
        /// </summary>
        [OperationContract(IsOneWay = true)]
        void NotifyCommandExecutionStatus(bool isSuccess, string commandGuid, string message, string resultFileName);

        /// <summary>
        /// Expects a fully qualified path, since the receiver is in another process and cannot
        /// resolve a path relative to the sender.
        /// </summary>
        [OperationContract(IsOneWay = true)]
        void NotifyUploadfile(string fullyQualifiedFile);
        [OperationContract(IsOneWay = true)]
        void NotifyStartingExecution();
    }
}
