/*
 * Declares a public controller type that has no fields, methods or constructor.
 */
using IXVEVO.NordaVo.ManagementConsole.Client.Common;
using IXVEVO.NordaVo.ManagementConsole.Client.Controller.ServiceReference;
using System.ServiceModel;
using System.Net.Http;


namespace IXVEVO.NordaVo.ManagementConsole.Client.Controller
{
    public class ManageJAMFleetController
    {
    }
}
