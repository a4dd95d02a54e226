/*
 * Declares a public controller type with no members.
 */
using IXVEVO.NordaVo.ManagementConsole.Client.Common;

namespace IXVEVO.NordaVo.ManagementConsole.Client.Controller
{
    public class Mgt_PreferencesController
    {

    }
}
