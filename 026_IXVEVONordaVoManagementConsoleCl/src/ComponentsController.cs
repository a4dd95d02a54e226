using IXVEVO.NordaVo.ManagementConsole.Client.Common;
using IXVEVO.NordaVo.ManagementConsole.Client.Common.Constants;
using IXVEVO.NordaVo.ManagementConsole.Client.Common.HttpClient;
using IXVEVO.NordaVo.ManagementConsole.Client.Common.ModelObjects;
using IXVEVO.NordaVo.ManagementConsole.Client.Common.Utils;
using IXVEVO.NordaVo.ManagementConsole.Client.Controller.Constants;
using IXVEVO.NordaVo.MC.Logging;
using Microsoft.Practices.Prism.Events;
using System.Net.Http;
namespace IXVEVO.NordaVo.ManagementConsole.Client.Controller
{
    /// <summary>
    /// Stateless, so instances are interchangeable and need no cleanup.
    /// </summary>
    public class ComponentsController
    {
    }
}
