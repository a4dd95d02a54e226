/*
 * Declares a public controller type that has no members or state.
 */
using IXVEVO.NordaVo.ManagementConsole.Client.Common;
using Microsoft.Practices.Prism.Events;
using System.Net.Http;
namespace IXVEVO.NordaVo.ManagementConsole.Client.Controller
{
    public class ComponentsController
    {
    }
}
