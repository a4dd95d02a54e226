using IXVEVO.NordaVo.ManagementConsole.Client.Common.Constants;
using IXVEVO.NordaVo.ManagementConsole.Client.Common;
using Microsoft.Practices.Prism.Events;
using IXVEVO.NordaVo.ManagementConsole.Client.Common.Constants;
using IXVEVO.NordaVo.ManagementConsole.Client.Common.ModelObjects;
using IXVEVO.NordaVo.ManagementConsole.Client.Common.Utils;
using System.Windows;
using IXVEVO.NordaVo.ManagementConsole.Client.Controller.Constants;

namespace IXVEVO.NordaVo.ManagementConsole.Client.Controller
{
    /// <summary>
    /// Stateless, so repeated construction has no effect beyond allocating the object.
    /// </summary>
    public class PricingController
    {
        #region Constructor


        /// <summary>
        /// Performs no setup and needs no arguments or prior initialization.
        /// </summary>
        public PricingController()
        {

        }

        #endregion



    }
}
