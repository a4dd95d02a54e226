/*
 * Declares an internal controller type with no members, visible only within its own assembly.
 */
using IXVEVO.NordaVo.ManagementConsole.Client.Common;
using System.Net.Http;
using System.Web.Http;
using Newtonsoft.Json;
using System.Web.Http.Results;


namespace IXVEVO.NordaVo.ManagementConsole.Client.Controller.Common
{
    class APIsController
    {
    }
}
