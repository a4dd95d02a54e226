using IXVEVO.NordaVo.ManagementConsole.Client.Common;
using IXVEVO.NordaVo.ManagementConsole.Client.Common.Constants;
using IXVEVO.NordaVo.ManagementConsole.Client.Common.HttpClient;
using IXVEVO.NordaVo.ManagementConsole.Client.Common.ModelObjects;
using IXVEVO.NordaVo.ManagementConsole.Client.Common.Utils;
using IXVEVO.NordaVo.ManagementConsole.Client.Controller.Constants;

namespace IXVEVO.NordaVo.ManagementConsole.Client.Controller
{
    /// <summary>
    /// Keeps no preference values. Shared fleet settings live in GlobalFleetPrefs.Instance instead.
    /// </summary>
    public class Mgt_PreferencesController
    {

    }
}
