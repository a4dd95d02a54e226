// Stands in for the management server: the server side of its NordaVoClientService contract
// (the client's ServiceReference.NordaVoClientService), with synchronous operations only.
using System.ServiceModel;
using IXVEVO.NordaVo.ManagementConsole.Client.Controller.ServiceReference;

namespace ManagementServerStandIn
{
    [ServiceContract(Name = "NordaVoClientService", Namespace = ManagementServer.ContractNamespace)]
    public interface IClientServiceContract
    {
        [OperationContract(Action = ManagementServer.ContractNamespace + "/NordaVoClientService/Heartbeat", ReplyAction = ManagementServer.ContractNamespace + "/NordaVoClientService/HeartbeatResponse")]
        HeartbeatResponse Heartbeat(HeartbeatRequest request);

        [OperationContract(Action = ManagementServer.ContractNamespace + "/NordaVoClientService/GetTaskConfig", ReplyAction = ManagementServer.ContractNamespace + "/NordaVoClientService/GetTaskConfigResponse")]
        TaskConfig GetTaskConfig(string registrationKey, ClientHostServer clientHostServerInstance, JAMConfigNodeInfo[] jamconfigInfo, DiscoveryConfigInfo discoveryconfigInfo);

        [OperationContract(Action = ManagementServer.ContractNamespace + "/NordaVoClientService/RegisterClient", ReplyAction = ManagementServer.ContractNamespace + "/NordaVoClientService/RegisterClientResponse")]
        RegistrationStatus RegisterClient(string registrationKey, int customerId, string currentVersion, int installTypeSWOnlyMode, string userid);

        [OperationContract(Action = ManagementServer.ContractNamespace + "/NordaVoClientService/JAMRegisterClient", ReplyAction = ManagementServer.ContractNamespace + "/NordaVoClientService/JAMRegisterClientResponse")]
        bool JAMRegisterClient(string jamregistrationKey, string jamFirstName, string jamLastName, string jamEmailId, string jamPhone, string jamNote, string connectorId, string connectorGUID);

        [OperationContract(Action = ManagementServer.ContractNamespace + "/NordaVoClientService/NotifyInfoOrError", ReplyAction = ManagementServer.ContractNamespace + "/NordaVoClientService/NotifyInfoOrErrorResponse")]
        void NotifyInfoOrError(TaskInfoContract taskInfoContract, string userid);

        [OperationContract(Action = ManagementServer.ContractNamespace + "/NordaVoClientService/UpdateCommandStatus", ReplyAction = ManagementServer.ContractNamespace + "/NordaVoClientService/UpdateCommandStatusResponse")]
        void UpdateCommandStatus(string commandXML, string commandResults, string userid);

        [OperationContract(Action = ManagementServer.ContractNamespace + "/NordaVoClientService/GetJAMRegistrationKeyforClient", ReplyAction = ManagementServer.ContractNamespace + "/NordaVoClientService/GetJAMRegistrationKeyforClientResponse")]
        string GetJAMRegistrationKeyforClient(int customerId);

        [OperationContract(Action = ManagementServer.ContractNamespace + "/NordaVoClientService/RegisterClientInstance", ReplyAction = ManagementServer.ContractNamespace + "/NordaVoClientService/RegisterClientInstanceResponse")]
        RegistrationStatus RegisterClientInstance(ClientRegistrationInfo clientRegistrationInfo, string userid);
    }
}
