using IXVEVO.NordaVo.ManagementConsole.Client.Common;
using IXVEVO.NordaVo.ManagementConsole.Client.Common.Constants;
using IXVEVO.NordaVo.ManagementConsole.Client.Common.Events;
using IXVEVO.NordaVo.ManagementConsole.Client.Common.ModelObjects;
using IXVEVO.NordaVo.ManagementConsole.Client.Common.Utils;
using IXVEVO.NordaVo.ManagementConsole.Client.Controller.Constants;
using IXVEVO.NordaVo.ManagementConsole.Client.Controller.ServiceReference;
using IXVEVO.NordaVo.MC.Logging;
using System.Net.Http;
using System.Windows;

namespace IXVEVO.NordaVo.ManagementConsole.Client.Controller
{
    /// <summary>
    /// Holds no operation types. Those are fetched through GetOperationTypes on the customer
    /// service.
    /// </summary>
    public class ManageJAMOperationsController
    {
    }
}
