/*
 * Declares a public controller type that holds no members.
 */
using IXVEVO.NordaVo.ManagementConsole.Client.Common;

namespace IXVEVO.NordaVo.ManagementConsole.Client.Controller
{
    public class ResourceFileController
    {

    }
}
