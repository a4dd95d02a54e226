/*
 * Declares an internal controller type with no members, reachable only within its own assembly.
 */
using IXVEVO.NordaVo.ManagementConsole.Client.Common;
using IXVEVO.NordaVo.ManagementConsole.Client.Controller.ServiceReference;
using Microsoft.Practices.Prism.Events;
using System.Net.Http;
using System.ServiceModel;
using System.Windows;

namespace IXVEVO.NordaVo.ManagementConsole.Client.Controller
{
    class JAMController
    {
    }
}
