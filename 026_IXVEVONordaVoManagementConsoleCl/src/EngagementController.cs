/*
 * Declares a public controller with only an explicit parameterless constructor, whose empty body
 * sets no state.
 */
using IXVEVO.NordaVo.ManagementConsole.Client.Common;
using Microsoft.Practices.Prism.Events;
using System.Windows.Controls;
using System.Windows;

namespace IXVEVO.NordaVo.ManagementConsole.Client.Controller
{
    public class EngagementController
    {
        #region Constructor


        public EngagementController()
        {

        }

        #endregion
    }
}
