using IXVEVO.NordaVo.ManagementConsole.Client.Common;
using IXVEVO.NordaVo.ManagementConsole.Client.Common.ModelObjects;
using IXVEVO.NordaVo.ManagementConsole.Client.Common.Utils;
using IXVEVO.NordaVo.ManagementConsole.Client.Controller.Constants;
using static IXVEVO.NordaVo.ManagementConsole.Client.Common.Utils.CommonEnums;

namespace IXVEVO.NordaVo.ManagementConsole.Client.Controller
{
    /// <summary>
    /// Has no members and keeps no resource cache, so it keeps nothing between uses.
    /// </summary>
    public class ResourceFileController
    {

    }
}
