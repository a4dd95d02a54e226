using System.ServiceModel;
using IXVEVO.NordaVo.ManagementConsole.Client.CommunicationManagerContract.DataContract;

namespace IXVEVO.NordaVo.MC.Client.CommunicationManagerContractForServerCallbackTrayPipes.ServiceContracts
{
    /// <summary>
    /// Callback side of IClientPipes: the messages the client service sends to a tray.
    /// Dispatchers: Services
    /// Receivers: WPF
    /// </summary>
    public interface IServerToClientMessagesServiceContractCallBack
    {
        [OperationContract(IsOneWay = true)]
        void SendNotificationMessage(BalloonNotificationDataContract notificationDataContract);

        [OperationContract(IsOneWay = true)]
        void RegistrationStatusMessage(string messagetext);

        [OperationContract(IsOneWay = true)]
        void JAMRegistrationStatusMessage(string messagetext);

        [OperationContract(IsOneWay = true)]
        void JAMRegistrationDetailMessage(JAMRegistrationDetailDataContract jamRegistrationDetailDataContract);

        [OperationContract(IsOneWay = true)]
        void JAMVersionStateMessage(JAMRegistrationDetailDataContract jamRegistrationDetailDataContract);

        [OperationContract(IsOneWay = true)]
        void SendNotificationMessageFromCommandInterpreter(BalloonNotificationDataContractForCommandInterpreter notificationDataContract);
    }
}
