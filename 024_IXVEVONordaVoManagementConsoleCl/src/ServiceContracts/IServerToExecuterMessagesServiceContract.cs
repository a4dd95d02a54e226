using System.ServiceModel;
using IXVEVO.NordaVo.ManagementConsole.Client.CommunicationManagerContract.DataContract;

namespace IXVEVO.NordaVo.ManagementConsole.Client.CommunicationManagerContract.ServiceContracts
{
    /// <summary>
    /// Server to Executer messaging service contract
    /// Dispatchers: Services
    /// Receivers: Executer
    /// </summary>
    [ServiceContract(SessionMode = System.ServiceModel.SessionMode.Allowed)]
    public interface IServerToExecuterMessagesServiceContract
    {
        /// <summary>
        /// One-way and untyped: the parameter string goes through as sent, so its format has to be
        /// agreed by both ends.
        /// </summary>
        [OperationContract(IsOneWay = true)]
        void SendStartExecuterServiceNotification(string parameters);
        /// <summary>
        /// Send command to execute on executer service
        /// </summary>
        /// <param name="externalCommandExecuterDataContract">DataContract for command exectution</param>
        [OperationContract(IsOneWay = true)]
        void SendExternalCommandToExecute(ExternalCommandExecuterDataContract externalCommandExecuterDataContract);

        /// <summary>
        /// Takes a service name only; a success or failure outcome cannot come back over this
        /// one-way call.
        /// </summary>
        [OperationContract(IsOneWay = true)]
        void StartService(string serviceName);

        [OperationContract(IsOneWay = true)]
        void StopService(string serviceName);
    }
}
