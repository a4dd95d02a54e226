using IXVEVO.NordaVo.ManagementConsole.Client.Common;
using IXVEVO.NordaVo.ManagementConsole.Client.Common.Constants;
using IXVEVO.NordaVo.ManagementConsole.Client.Common.Events;
using IXVEVO.NordaVo.ManagementConsole.Client.Common.HttpClient;
using IXVEVO.NordaVo.ManagementConsole.Client.Common.ModelObjects;
using IXVEVO.NordaVo.ManagementConsole.Client.Common.Utils;
using IXVEVO.NordaVo.ManagementConsole.Client.Controller.Constants;
using IXVEVO.NordaVo.ManagementConsole.Client.Controller.ServiceReference;
using IXVEVO.NordaVo.MC.Logging;
using IXVEVO.NordaVo.MC.Security.Cryptography;
using Microsoft.Practices.Prism.Events;
using System.ServiceModel;
using System.Windows;
using IXVEVO.NordaVo.ManagementConsole.Client.Common.Constants;
using System.Windows;
using IXVEVO.NordaVo.ManagementConsole.Client.Common.Constants;
using IXVEVO.NordaVo.ManagementConsole.Client.Controller.Constants;


namespace IXVEVO.NordaVo.ManagementConsole.Client.Controller
{
    /// <summary>
    /// Keeps no credentials or session data, so disposing of or recreating an instance loses
    /// nothing.
    /// </summary>
    public class AuthenticationController
    {

        #region Constructor

        /// <summary>
        /// Performs no setup. Any authentication state must live elsewhere, because none is kept
        /// here.
        /// </summary>
        public AuthenticationController()
        {

        }

        #endregion
    }
}
