/*
 * Declares a public controller whose only member is an empty parameterless constructor.
 */
using IXVEVO.NordaVo.ManagementConsole.Client.Common;
using System.Windows;

namespace IXVEVO.NordaVo.ManagementConsole.Client.Controller
{
    public class DeviceAssetPriceController
    {
        #region Constructor

        public DeviceAssetPriceController()
        {

        }

        #endregion

    }
}
