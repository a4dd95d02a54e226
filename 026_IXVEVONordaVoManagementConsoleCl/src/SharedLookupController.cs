using IXVEVO.NordaVo.ManagementConsole.Client.Common;
using IXVEVO.NordaVo.ManagementConsole.Client.Common.Constants;
using IXVEVO.NordaVo.ManagementConsole.Client.Common.Events;
using IXVEVO.NordaVo.ManagementConsole.Client.Common.HttpClient;
using IXVEVO.NordaVo.ManagementConsole.Client.Common.ModelObjects;
using IXVEVO.NordaVo.ManagementConsole.Client.Common.Utils;
using IXVEVO.NordaVo.ManagementConsole.Client.Controller.Constants;
using IXVEVO.NordaVo.MC.Logging;
using IXVEVO.NordaVo.MC.MgtSMCCommon;
using IXVEVO.NordaVo.MC.MgtSMCCommon.Events;
using Microsoft.Practices.Prism.Events;
using System.ComponentModel.Composition;
using System.Net.Http;
using System.Security.Claims;
using System.Security.Principal;
using System.Windows;

namespace IXVEVO.NordaVo.ManagementConsole.Client.Controller
{    
    /// <summary>
    /// Has no members, so it neither caches lookups nor shares them across callers.
    /// </summary>
    public class SharedLookupController
    {
        
    }
}
