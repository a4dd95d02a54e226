/*
 * Declares a public controller type with no members, so it holds no state.
 */
using IXVEVO.NordaVo.ManagementConsole.Client.Common;
using IXVEVO.NordaVo.ManagementConsole.Client.Controller.ServiceReference;
using System.Net.Http;
using System.Windows;

namespace IXVEVO.NordaVo.ManagementConsole.Client.Controller
{
    public class ManageJAMOperationsController
    {
    }
}
