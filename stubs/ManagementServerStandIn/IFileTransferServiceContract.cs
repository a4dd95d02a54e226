// Stands in for the management server: the server side of its NordaVoFileTransferService contract
// (the client's ServiceReference.NordaVoFileTransferService).
using System.ServiceModel;
using IXVEVO.NordaVo.ManagementConsole.Client.Controller.ServiceReference;

namespace ManagementServerStandIn
{
    [ServiceContract(Name = "NordaVoFileTransferService", Namespace = ManagementServer.ContractNamespace)]
    public interface IFileTransferServiceContract
    {
        [OperationContract(Action = ManagementServer.ContractNamespace + "/NordaVoFileTransferService/UploadFile", ReplyAction = ManagementServer.ContractNamespace + "/NordaVoFileTransferService/UploadFileResponse")]
        UploadFileResponse UploadFile(RemoteFileInfo request);
    }
}
