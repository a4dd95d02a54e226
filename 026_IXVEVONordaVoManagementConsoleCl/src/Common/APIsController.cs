using IXVEVO.NordaVo.ManagementConsole.Client.Common;
using IXVEVO.NordaVo.ManagementConsole.Client.Common.Constants;
using IXVEVO.NordaVo.ManagementConsole.Client.Controller.Constants;
using System.Net.Http;
using IXVEVO.NordaVo.ManagementConsole.Client.Common.ModelObjects;
using System.Web.Http;
using Newtonsoft.Json;
using IXVEVO.NordaVo.ManagementConsole.Client.Common.Utils;
using IXVEVO.NordaVo.ManagementConsole.Client.Common.HttpClient;
using System.Web.Http.Results;


namespace IXVEVO.NordaVo.ManagementConsole.Client.Controller.Common
{
    /// <summary>
    /// Internal to this assembly and without members, so nothing outside can depend on it.
    /// </summary>
    class APIsController
    {
    }
}
