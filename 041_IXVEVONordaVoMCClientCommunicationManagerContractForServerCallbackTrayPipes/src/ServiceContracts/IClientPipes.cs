using System.ServiceModel;

namespace IXVEVO.NordaVo.MC.Client.CommunicationManagerContractForServerCallbackTrayPipes.ServiceContracts
{
    /// <summary>
    /// Duplex pipe of software-only installs: the tray opens it to the client service and says
    /// who it is; the service sends the tray's messages back on the callback contract.
    /// Dispatchers: WPF
    /// Receivers: Services
    /// </summary>
    [ServiceContract(SessionMode = SessionMode.Required, CallbackContract = typeof(IServerToClientMessagesServiceContractCallBack))]
    public interface IClientPipes
    {
        /// <summary>
        /// Registers the calling tray (user name and session) for callbacks.
        /// </summary>
        [OperationContract(IsOneWay = true)]
        void ClientCallbackHeartBeat(string clientName);
    }
}
