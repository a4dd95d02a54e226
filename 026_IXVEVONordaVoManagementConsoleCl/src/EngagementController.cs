using IXVEVO.NordaVo.ManagementConsole.Client.Common;
using IXVEVO.NordaVo.ManagementConsole.Client.Common.Constants;
using IXVEVO.NordaVo.ManagementConsole.Client.Common.Events;
using IXVEVO.NordaVo.ManagementConsole.Client.Common.ModelObjects;
using IXVEVO.NordaVo.ManagementConsole.Client.Common.Utils;
using IXVEVO.NordaVo.ManagementConsole.Client.Controller.Constants;
using IXVEVO.NordaVo.MC.Logging;
using Microsoft.Practices.Prism.Events;
using System.Windows.Controls;
using IXVEVO.NordaVo.ManagementConsole.Client.Common.Utils;
using IXVEVO.NordaVo.ManagementConsole.Client.Common.Constants;
using IXVEVO.NordaVo.ManagementConsole.Client.Common.ModelObjects;
using System.Windows;
using IXVEVO.NordaVo.ManagementConsole.Client.Common.HttpClient;
using IXVEVO.NordaVo.MC.Security.Cryptography;
using IXVEVO.NordaVo.ManagementConsole.Client.Controller.Constants;

namespace IXVEVO.NordaVo.ManagementConsole.Client.Controller
{
    /// <summary>
    /// Holds no fields. Separate instances cannot disagree about anything, because there is nothing
    /// to hold.
    /// </summary>
    public class EngagementController
    {
        #region Constructor


        /// <summary>
        /// Does nothing, so it is safe to call repeatedly and has no ordering requirement against
        /// other setup.
        /// </summary>
        public EngagementController()
        {

        }

        #endregion
    }
}
