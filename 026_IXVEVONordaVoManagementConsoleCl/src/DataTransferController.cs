using System.Windows;
using IXVEVO.NordaVo.ManagementConsole.Client.Common;
using IXVEVO.NordaVo.ManagementConsole.Client.Common.Constants;
using IXVEVO.NordaVo.ManagementConsole.Client.Common.Utils;
using IXVEVO.NordaVo.ManagementConsole.Client.Common.ModelObjects;
using System.IO.Packaging;

using Microsoft.Practices.Prism.Events;
using IXVEVO.NordaVo.ManagementConsole.Client.Common.HttpClient;
using System.Net.Http;
using IXVEVO.NordaVo.ManagementConsole.Client.Controller.Constants;
using IXVEVO.NordaVo.ManagementConsole.Client.Common.Events;

namespace IXVEVO.NordaVo.ManagementConsole.Client.Controller
{
    /// <summary>
    /// Declares no members, so no transfer state survives between uses.
    /// </summary>
    public class DataTransferController
    {

    }
}
