using IXVEVO.NordaVo.ManagementConsole.Client.Common;
using IXVEVO.NordaVo.ManagementConsole.Client.Common.Constants;
using IXVEVO.NordaVo.ManagementConsole.Client.Common.Utils;
using IXVEVO.NordaVo.ManagementConsole.Client.Controller.Constants;
using IXVEVO.NordaVo.ManagementConsole.Client.Controller.ServiceReference;
using IXVEVO.NordaVo.MC.Logging;
using System.ServiceModel;
using IXVEVO.NordaVo.ManagementConsole.Client.Common.Constants;
using Microsoft.Practices.Prism.Events;
using System.Windows;
using IXVEVO.NordaVo.ManagementConsole.Client.Controller.Constants;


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
