using IXVEVO.NordaVo.ManagementConsole.Client.Common;
using IXVEVO.NordaVo.ManagementConsole.Client.Common.Constants;
using IXVEVO.NordaVo.ManagementConsole.Client.Common.ModelObjects;
using System.Windows;
using IXVEVO.NordaVo.ManagementConsole.Client.Common.HttpClient;
using IXVEVO.NordaVo.ManagementConsole.Client.Controller.Constants;

namespace IXVEVO.NordaVo.ManagementConsole.Client.Controller
{
    /// <summary>
    /// Keeps no price data, so instances can be created and discarded freely.
    /// </summary>
    public class DeviceAssetPriceController
    {
        #region Constructor

        /// <summary>
        /// Has an empty body, so no HTTP client or configuration is touched when this is created.
        /// </summary>
        public DeviceAssetPriceController()
        {

        }

        #endregion

    }
}
