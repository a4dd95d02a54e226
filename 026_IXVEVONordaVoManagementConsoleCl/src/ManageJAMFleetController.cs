using IXVEVO.NordaVo.ManagementConsole.Client.Common;
using IXVEVO.NordaVo.ManagementConsole.Client.Common.Constants;
using IXVEVO.NordaVo.ManagementConsole.Client.Common.ModelObjects;
using IXVEVO.NordaVo.ManagementConsole.Client.Common.Utils;
using IXVEVO.NordaVo.ManagementConsole.Client.Controller.Constants;
using IXVEVO.NordaVo.ManagementConsole.Client.Controller.ServiceReference;
using IXVEVO.NordaVo.MC.Logging;
using System.ServiceModel;
using System.Net.Http;


namespace IXVEVO.NordaVo.ManagementConsole.Client.Controller
{
    /// <summary>
    /// Stateless, so it needs no coordination between callers.
    /// </summary>
    public class ManageJAMFleetController
    {
    }
}
