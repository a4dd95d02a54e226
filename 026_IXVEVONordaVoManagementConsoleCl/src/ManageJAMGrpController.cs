/*
 * Declares a public controller type that holds no members.
 */
using IXVEVO.NordaVo.ManagementConsole.Client.Common;
using Newtonsoft.Json;
using System.Windows;

namespace IXVEVO.NordaVo.ManagementConsole.Client.Controller
{
    public class ManageJAMGrpController
    {
    }
}
