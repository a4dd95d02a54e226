using IXVEVO.NordaVo.ManagementConsole.Client.Common;
using IXVEVO.NordaVo.ManagementConsole.Client.Common.Constants;
using IXVEVO.NordaVo.ManagementConsole.Client.Common.ModelObjects;
using IXVEVO.NordaVo.ManagementConsole.Client.Common.Utils;
using IXVEVO.NordaVo.MC.Logging;
using Microsoft.Practices.Prism.Events;
using System.Windows;
using IXVEVO.NordaVo.ManagementConsole.Client.Common.Events;
using IXVEVO.NordaVo.ManagementConsole.Client.Common.HttpClient;
using IXVEVO.NordaVo.ManagementConsole.Client.Controller.Constants;


namespace IXVEVO.NordaVo.ManagementConsole.Client.Controller
{
    /// <summary>
    /// Has no fields, so separate instances share nothing and need no coordination between callers.
    /// </summary>
    public class AllConnectorController
    {

        #region Constructor

        /// <summary>
        /// Takes no dependencies and does no work, so it can be constructed anywhere, including
        /// before services are configured.
        /// </summary>
        public AllConnectorController()
        {

        }

        #endregion

    }
}
