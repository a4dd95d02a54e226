using System.ServiceModel;
using IXVEVO.NordaVo.ManagementConsole.Client.CommunicationManagerContract.DataContract;

namespace IXVEVO.NordaVo.ManagementConsole.Client.CommunicationManagerContract.ServiceContracts
{
    /// <summary>
    /// This interface receives messages from Server to Client
    /// Dispatchers: WPF
    /// Receivers: Services
    /// </summary>
    [ServiceContract(SessionMode = System.ServiceModel.SessionMode.Allowed)]
    public interface IServerToClientMessagesServiceContract
    {
        /// <summary>
        /// This method receives notification message from server
        /// </summary>
        /// <param name="notificationDataContract">Balloon data contract</param>
        [OperationContract(IsOneWay = true)]
        void SendNotificationMessage(BalloonNotificationDataContract notificationDataContract);

        /// <summary>
        /// Carries only text, so receivers cannot tell success from failure except by reading the
        /// message.
        /// </summary>
        [OperationContract(IsOneWay = true)]
        void RegistrationStatusMessage(string messagetext);

        [OperationContract(IsOneWay = true)]
        void JAMRegistrationStatusMessage(string messagetext);

        [OperationContract(IsOneWay = true)]
        void JAMVersionStateMessage(JAMRegistrationDetailDataContract jamRegistrationDetailDataContract);

        /// <summary>
        /// Shares its data contract with the version state message; which fields are filled depends
        /// on which message is sent.
        /// </summary>
        [OperationContract(IsOneWay = true)]
        void JAMRegistrationDetailMessage(JAMRegistrationDetailDataContract jamRegistrationDetailDataContract);
        /// <summary>
        /// This method received commandGuid too unlike method SendNotificationMessage
        /// </summary>
        /// <param name="notificationDataContract"></param>
        [OperationContract(IsOneWay = true)]
        void SendNotificationMessageFromCommandInterpreter(BalloonNotificationDataContractForCommandInterpreter notificationDataContract);

       /// <summary>
       /// The command result travels as an XML string that is not checked by the contract; the
       /// error code meaning is left to sender and receiver.
       /// </summary>
       [OperationContract(IsOneWay = true)]
        void NotifyCommandExecutionStatusToTray(int errorCode,
                                                     string commandName,
                                                     IXVEVO.NordaVo.ManagementConsole.Client.Common.CommandInvokeType commandInvokeType,
                                                     string commandResultXML);

    }
}
