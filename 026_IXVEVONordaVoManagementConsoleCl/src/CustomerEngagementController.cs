/*
 * Declares a public controller whose sole member is an explicit parameterless constructor with an
 * empty body, so instances carry no state.
 */
using IXVEVO.NordaVo.ManagementConsole.Client.Common;
using Microsoft.Practices.Prism.Events;
using System.Windows;
using IXVEVO.NordaVo.ManagementConsole.Client.Controller.ServiceReference;

namespace IXVEVO.NordaVo.ManagementConsole.Client.Controller
{
    public class CustomerEngagementController
    {
        #region Constructor


        public CustomerEngagementController()
        {

        }

        #endregion



    }
}
