using IXVEVO.NordaVo.ManagementConsole.Client.Common;
using IXVEVO.NordaVo.ManagementConsole.Client.Controller.ServiceReference;
using System.ServiceModel;
using Microsoft.Practices.Prism.Events;
using System.Windows;


namespace IXVEVO.NordaVo.ManagementConsole.Client.Controller
{
    /// <summary>
    /// Declares no members. The upload operation itself is defined on the NordaVoFileTransferService
    /// contract.
    /// </summary>
    public class NordaVoFileTransferController
    {
    }
}
