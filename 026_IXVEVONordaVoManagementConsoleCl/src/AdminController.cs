/*
 * Declares a public controller type that holds no members or state.
 */
using IXVEVO.NordaVo.ManagementConsole.Client.Common;
using System.Windows;

namespace IXVEVO.NordaVo.ManagementConsole.Client.Controller
{
    public class AdminController
    {

    }
}
