using IXVEVO.NordaVo.ManagementConsole.Client.Common;
using IXVEVO.NordaVo.ManagementConsole.Client.Common.Constants;
using IXVEVO.NordaVo.ManagementConsole.Client.Common.HttpClient;
using IXVEVO.NordaVo.ManagementConsole.Client.Common.ModelObjects;
using IXVEVO.NordaVo.ManagementConsole.Client.Common.Utils;
using IXVEVO.NordaVo.ManagementConsole.Client.Common.Utils;
using IXVEVO.NordaVo.ManagementConsole.Client.Controller.Constants;
using IXVEVO.NordaVo.ManagementConsole.Client.Controller.ServiceReference;
using IXVEVO.NordaVo.MC.Logging;
using System.Net.Http;
using System.Net.Http.Formatting;
using System.ServiceModel;

namespace IXVEVO.NordaVo.ManagementConsole.Client.Controller.Common
{
    /// <summary>
    /// Internal and without members. Customer operations go through the NordaVoCustomerManagerService
    /// contract, not through this type.
    /// </summary>
    class CustomerController
    {
    }
}
