using IXVEVO.NordaVo.ManagementConsole.Client.Common;
using IXVEVO.NordaVo.ManagementConsole.Client.Controller.ServiceReference;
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
